/*
 * Composes a numeric editor from a SpinEdit with a decrease button on its left and an increase
 * button on its right. The Resize handler keeps both buttons square and places them at the edges.
 * It gives the spin edit the width between them and picks arrow images for the new size. Button
 * clicks step Value by the spin edit's Increment, clamped to MinValue and, only when MaxValue is
 * above zero, to MaxValue. EnableEvents lets the Value setter silence the inner change handler, so
 * each programmatic change raises EditValueChanged once.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace CommonControls
{
    public class UpDownNumericEdit : XtraUserControl
    {
        private IContainer components;
        private SimpleButton simpleButtonDecrease;
        private SpinEdit spinEditValue;
        private SimpleButton simpleButtonIncrease;
        /// <summary>
        /// Both collections hold the add image at index 0 and the remove image at index 1; the
        /// increase and decrease buttons rely on that order.
        /// </summary>
        private ImageCollection imageCollection16x16;
        private ImageCollection imageCollection32x32;
            
        /// <summary>
        /// Raised by the Value setter after a real change, and by the spin edit's own edits while
        /// EnableEvents is true.
        /// </summary>
        public event EventHandler EditValueChanged;


        /// <summary>
        /// Gets the properties of the spinedit that is the control for the Value field in this control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public RepositoryItemSpinEdit Properties
        {
            // Returns the inner repository item itself, so MinValue, MaxValue and Increment set
            // here also govern the button clicks.
            get => spinEditValue.Properties;
        }


        /// <summary>
        /// Zero means the increase button applies no upper clamp; see SimpleButtonIncrease_Click.
        /// </summary>
        public decimal MaxValue
        {
            get => spinEditValue.Properties.MaxValue;
            set => spinEditValue.Properties.MaxValue = value;
        }


        public override string Text
        {
            get => spinEditValue.Text;
            set => spinEditValue.Text = value;
        }

        /// <summary>
        /// Gets or sets the Value of the control.
        /// </summary>
        public decimal Value
        {
            get => spinEditValue.Value;
            set
            {
                // Equal values return early, so assigning the current value raises nothing.
                if (spinEditValue.Value != value)
                {
                    // The old state is restored rather than set to true, so a change made while
                    // events are already off stays silent. Without the switch, the inner handler
                    // and CheckAndRaiseValueChangedEvent would both raise the event.
                    var oldState = EnableEvents;
                    EnableEvents = false;
                    spinEditValue.EditValue = value;
                    EnableEvents = oldState;
                    CheckAndRaiseValueChangedEvent();
                }
            }
        }

        /// <summary>
        /// If true the textbox is enabled where it is possible to enter values by typing.
        /// </summary>
        public bool TextEditEnabled
        {
            // Any edit style other than Standard reads as false.
            get => spinEditValue.Properties.TextEditStyle == TextEditStyles.Standard;
            set => spinEditValue.Properties.TextEditStyle = value ? TextEditStyles.Standard : TextEditStyles.DisableTextEditor;
        }


        /// <summary>
        /// Sets the number format of number edit accoring to number of decimals.
        /// </summary>
        /// <param name="decimals">If decimals is zero the field is a integer number.</param>
        public void SetNumericFormat(int decimals, decimal increment)
        {
            // With zero decimals the increment argument is ignored and the step is fixed at 1.
            if (decimals == 0)
            {
                // if integer
                spinEditValue.Properties.IsFloatValue = false;
                spinEditValue.Properties.Mask.EditMask = "N0";
                spinEditValue.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                spinEditValue.Properties.Mask.UseMaskAsDisplayFormat = true;
                spinEditValue.Properties.Increment = 1;
            }
            else
            {
                // if float
                spinEditValue.Properties.IsFloatValue = true;
                // The mask is N followed by the decimal count, so 2 gives N2 and 3.14159 shows as
                // 3.14.
                spinEditValue.Properties.Mask.EditMask = string.Format("N{0}", decimals);
                spinEditValue.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.Numeric;
                spinEditValue.Properties.Mask.UseMaskAsDisplayFormat = true;
                spinEditValue.Properties.Increment = increment;
            }
        }

        /// <summary>
        /// Returns the preferred (ideal) size for the control.
        /// </summary>
        public override Size GetPreferredSize(Size proposedSize)
        {
            // height depends on the spinedit, and the width should include the two buttons.
            Size ps = spinEditValue.GetPreferredSize(proposedSize);
            // Adds two squares of the spin edit's height for the buttons, so a preferred 96 x 30
            // edit gives 156 x 30, the control's designer size.
            ps.Width += ps.Height * 2;
            return ps;
        }

        public void PrintDebugInfo()
        {
            Console.WriteLine(string.Format("L:{0}; edit:{1}; R:{2}", simpleButtonDecrease.Size, spinEditValue.Size, simpleButtonIncrease.Size));
        }


        /// <summary>
        /// Set to false while the Value setter writes the spin edit, so the inner change handler
        /// does not raise a second event.
        /// </summary>
        private bool EnableEvents = true;

        public UpDownNumericEdit()
        {
            InitializeComponent();
        }


        private void CheckAndRaiseValueChangedEvent()
        {
            // Checks for subscribers and for EnableEvents, so callers need not check either.
            if (EditValueChanged != null && EnableEvents)
                EditValueChanged(this, new EventArgs());
        }



        private void CalculateButtonImageSizes(int buttonHeight)
        {
            SimpleButton simpleButton;
            // Images are replaced only above 8 px; otherwise the buttons keep their current
            // images.
            int imageSize = Helper.GetImageHeight(buttonHeight, 2);
            if (imageSize > 8)  // preventing negative values, and retaining some meaning.
            {
                // Pass 0 serves the increase button with collection index 0, and pass 1 the
                // decrease button with index 1.
                for (int i = 0; i < 2; i++)
                {
                    // Choosing the button
                    if (i == 0)
                        simpleButton = simpleButtonIncrease;    // i == 0 increase button
                    else 
                        simpleButton = simpleButtonDecrease;    // i == 1 decrease button
                    // Sizes up to 16 are scaled from the 16 px set and larger ones from the 32 px
                    // set. A 20 px image is therefore shrunk from 32 rather than enlarged from 16.
                    // Each pass builds a new Bitmap.
                    if (imageSize <= 16)
                        simpleButton.ImageOptions.Image = (Image)new Bitmap(imageCollection16x16.Images[i], imageSize, imageSize);
                    else
                        simpleButton.ImageOptions.Image = (Image)new Bitmap(imageCollection32x32.Images[i], imageSize, imageSize);
                }
            }

        }


        private void SimpleButtonDecrease_Click(object sender, EventArgs e)
        {
            // Clamps to MinValue instead of stepping below it: Value 0.5, Increment 1 and MinValue
            // 0 give 0. Assigning through Value raises EditValueChanged.
            if (Value - spinEditValue.Properties.Increment < spinEditValue.Properties.MinValue)
            {
                Value = spinEditValue.Properties.MinValue;
            }
            else
            {
                Value -= spinEditValue.Properties.Increment;
            }

        }


        private void SimpleButtonIncrease_Click(object sender, EventArgs e)
        {
            // The upper clamp applies only when MaxValue is above zero. MaxValue 10, Value 9.5 and
            // Increment 1 give 10, while MaxValue 0 lets the step through unclamped here.
            if (spinEditValue.Properties.MaxValue > 0 && (Value + spinEditValue.Properties.Increment > spinEditValue.Properties.MaxValue))
            {
                Value = spinEditValue.Properties.MaxValue;
            }
            else
            {
                Value += spinEditValue.Properties.Increment;
            }

        }


        /// <summary>
        /// Runs only for a control with this exact name. It grows the spin edit's client height to
        /// the measured height of the current text and never shrinks it.
        /// </summary>
        private void UpDownNumericEdit_Load(object sender, EventArgs e)
        {
            // If the name is equal to signal position the control needs to expand its height to fit the text in height. In horizontal it will be done when load.
            if (Name == "upDownNumericEditSignalPosition")
            {
                using (Graphics graphics = CreateGraphics())
                {
                    var strSize = graphics.MeasureString(this.Text, this.Font);
                    if (spinEditValue.ClientSize.Height < strSize.Height)
                    {
                        spinEditValue.ClientSize = new Size(spinEditValue.Width, (int)strSize.Height);
                    }
                    graphics.Dispose();
                }
            }
        }

        private void SpinEditValue_EditValueChanged(object sender, EventArgs e)
        {
            if (EnableEvents)
                CheckAndRaiseValueChangedEvent();
        }


        /// <summary>
        /// Both buttons share this handler. Below 35 px height they take the unscaled 16 px image,
        /// otherwise the 32 px one. Resize follows a size change with CalculateButtonImageSizes,
        /// which may replace these images with scaled copies.
        /// </summary>
        private void SimpleButton_SizeChanged(object sender, EventArgs e)
        {
            SimpleButton button = (SimpleButton)sender;
            if (button.Height < 35)
            {
                if (button == simpleButtonDecrease)
                    button.ImageOptions.Image = imageCollection16x16.Images[1];
                else
                    button.ImageOptions.Image = imageCollection16x16.Images[0];
            }
            else
            {
                if (button == simpleButtonDecrease)
                    button.ImageOptions.Image = imageCollection32x32.Images[1];
                else
                    button.ImageOptions.Image = imageCollection32x32.Images[0];
            }
        }



        /// <summary>
        /// The button side is a quarter of the width, capped by the height, and dropped to 0 below
        /// 10 px. For 156 x 30, 156/4 = 39 is capped to 30. The buttons become 30 x 30, the
        /// increase button sits at x 126 and the spin edit spans x 30 to 126. The spin edit's
        /// height follows the button side, not the control's height.
        /// </summary>
        private void UpDownNumericEdit_Resize(object sender, EventArgs e)
        {
            int buttonsize = Width/4;
            if (Height < buttonsize)
            {
                buttonsize = Height;
            }
            if (buttonsize < 10)
                buttonsize = 0;
            // Resizing the buttons fires SimpleButton_SizeChanged for each, before the scaled
            // images are set below.
            if (simpleButtonDecrease.Width != buttonsize) // check if the size has changed
            {
                simpleButtonDecrease.Width = simpleButtonDecrease.Height = simpleButtonIncrease.Width = simpleButtonIncrease.Height = buttonsize;
            }

            simpleButtonIncrease.Location = new Point(Width - buttonsize, 0);
            spinEditValue.Location = new Point(buttonsize, 0);
            spinEditValue.Size = new Size(Width - buttonsize*2, buttonsize);
            CalculateButtonImageSizes(buttonsize);
        }

        private void SpinEditValue_SizeChanged(object sender, EventArgs e)
        {
        }

        private void tableLayoutPanel1_Resize(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// components owns both image collections, so they are disposed with the control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starting positions match what the Resize handler computes for the initial 156 x 30 size.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UpDownNumericEdit));
            this.simpleButtonDecrease = new DevExpress.XtraEditors.SimpleButton();
            this.spinEditValue = new DevExpress.XtraEditors.SpinEdit();
            this.simpleButtonIncrease = new DevExpress.XtraEditors.SimpleButton();
            this.imageCollection16x16 = new DevExpress.Utils.ImageCollection(this.components);
            this.imageCollection32x32 = new DevExpress.Utils.ImageCollection(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.spinEditValue.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection16x16)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection32x32)).BeginInit();
            this.SuspendLayout();
            // 
            // simpleButtonDecrease
            // 
            this.simpleButtonDecrease.AllowFocus = false;
            this.simpleButtonDecrease.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("simpleButtonDecrease.ImageOptions.Image")));
            this.simpleButtonDecrease.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.simpleButtonDecrease.Location = new System.Drawing.Point(0, 0);
            this.simpleButtonDecrease.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.simpleButtonDecrease.LookAndFeel.UseDefaultLookAndFeel = false;
            this.simpleButtonDecrease.Margin = new System.Windows.Forms.Padding(0);
            this.simpleButtonDecrease.Name = "simpleButtonDecrease";
            this.simpleButtonDecrease.ShowFocusRectangle = DevExpress.Utils.DefaultBoolean.False;
            this.simpleButtonDecrease.Size = new System.Drawing.Size(30, 30);
            this.simpleButtonDecrease.TabIndex = 0;
            this.simpleButtonDecrease.TabStop = false;
            this.simpleButtonDecrease.SizeChanged += new System.EventHandler(this.SimpleButton_SizeChanged);
            this.simpleButtonDecrease.Click += new System.EventHandler(this.SimpleButtonDecrease_Click);
            // 
            // spinEditValue
            // 
            this.spinEditValue.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEditValue.Location = new System.Drawing.Point(30, 0);
            this.spinEditValue.Margin = new System.Windows.Forms.Padding(0);
            this.spinEditValue.Name = "spinEditValue";
            this.spinEditValue.Properties.AutoHeight = false;
            this.spinEditValue.Properties.Padding = new System.Windows.Forms.Padding(2);
            this.spinEditValue.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.spinEditValue.Size = new System.Drawing.Size(96, 30);
            this.spinEditValue.TabIndex = 1;
            this.spinEditValue.EditValueChanged += new System.EventHandler(this.SpinEditValue_EditValueChanged);
            this.spinEditValue.SizeChanged += new System.EventHandler(this.SpinEditValue_SizeChanged);
            // 
            // simpleButtonIncrease
            // 
            this.simpleButtonIncrease.AllowFocus = false;
            this.simpleButtonIncrease.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.simpleButtonIncrease.Appearance.Options.UseBackColor = true;
            this.simpleButtonIncrease.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("simpleButtonIncrease.ImageOptions.Image")));
            this.simpleButtonIncrease.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleLeft;
            this.simpleButtonIncrease.Location = new System.Drawing.Point(126, 0);
            this.simpleButtonIncrease.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
            this.simpleButtonIncrease.LookAndFeel.UseDefaultLookAndFeel = false;
            this.simpleButtonIncrease.Margin = new System.Windows.Forms.Padding(0);
            this.simpleButtonIncrease.Name = "simpleButtonIncrease";
            this.simpleButtonIncrease.Size = new System.Drawing.Size(30, 30);
            this.simpleButtonIncrease.TabIndex = 2;
            this.simpleButtonIncrease.TabStop = false;
            this.simpleButtonIncrease.SizeChanged += new System.EventHandler(this.SimpleButton_SizeChanged);
            this.simpleButtonIncrease.Click += new System.EventHandler(this.SimpleButtonIncrease_Click);
            // 
            // imageCollection16x16
            // 
            this.imageCollection16x16.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection16x16.ImageStream")));
            this.imageCollection16x16.Images.SetKeyName(0, "add_16x16.png");
            this.imageCollection16x16.Images.SetKeyName(1, "remove_16x16.png");
            // 
            // imageCollection32x32
            // 
            this.imageCollection32x32.ImageSize = new System.Drawing.Size(32, 32);
            this.imageCollection32x32.ImageStream = ((DevExpress.Utils.ImageCollectionStreamer)(resources.GetObject("imageCollection32x32.ImageStream")));
            this.imageCollection32x32.InsertImage(global::CommonControls.Properties.Resources.add_32x32, "add_32x32", typeof(global::CommonControls.Properties.Resources), 0);
            this.imageCollection32x32.Images.SetKeyName(0, "add_32x32");
            this.imageCollection32x32.Images.SetKeyName(1, "remove_32x32.png");
            // 
            // UpDownNumericEdit
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(96F, 96F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.simpleButtonIncrease);
            this.Controls.Add(this.simpleButtonDecrease);
            this.Controls.Add(this.spinEditValue);
            this.Name = "UpDownNumericEdit";
            this.Size = new System.Drawing.Size(156, 30);
            this.Load += new System.EventHandler(this.UpDownNumericEdit_Load);
            this.Resize += new System.EventHandler(this.UpDownNumericEdit_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.spinEditValue.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection16x16)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.imageCollection32x32)).EndInit();
            this.ResumeLayout(false);

        }
    }
}
