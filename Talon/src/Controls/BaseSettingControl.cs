/*
 * Builds one setting row: an optional icon on the left and a main panel that holds either a title
 * label over a current-value label (Text content) or one embedded ISettingComponent added through
 * LoadData (OtherControl content). The control's height is recomputed in the clickable
 * constructor, in LoadData, when the value label resizes, on Load, and when DelimiterLine toggles;
 * the delimiter reserves an 8-pixel band that OnPaint draws a line into. When a click callback is
 * given, each control added to the main panel after that gets a MouseClick handler that raises the
 * callback with Project, Identifier and HandledObject. If the handled object is a
 * ChannelConfigListViewModel, the control subscribes to its PropertyChanged, and CleanUp removes
 * that subscription.
 */
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using QuadaLor.Core;
using System;
using System.Drawing;
using System.Windows.Forms;
using Talon.ViewModels;

namespace Talon.Controls
{
    /// <summary>
    /// This would be a base-structure for setting-controls.
    /// </summary>
    public class BaseSettingControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Pixels added both to the top padding of the first child and to the control's height
        /// while DelimiterLine is on; OnPaint draws the line at y = 4, inside this band.
        /// </summary>
        private const int DelimiterLineHeight = 8;
        public enum ContentTypeEnum
        {
            Text,
            OtherControl
        }

        /// <summary>
        /// Starts as Text by default; only LoadData switches it to OtherControl, and CurrentValue,
        /// Caption, SettingControl, CleanUp and InvalidateSettingComponent branch on it.
        /// </summary>
        public ContentTypeEnum ContentType;
        /// <summary>
        /// Sent in click arguments, with Name used instead when it is null, and compared with
        /// "ChannelArrayWidth" when the view model reports a width change.
        /// </summary>
        public string Identifier;
        /// <summary>
        /// True only when the clickable constructor got a callback; the ControlAdded handler reads
        /// it, so only controls added after it is set are wired for clicks.
        /// </summary>
        private readonly bool Clickable;
        private readonly EventHandler<ClickEventArgs> ClickedCallback;
        private bool delimiterLine;
        /// <summary>
        /// Both labels are created only by the clickable constructor; with the other constructors
        /// they stay null, so members that touch them without a null check need that constructor.
        /// </summary>
        private readonly LabelControl labelCurrentValue;
        private readonly LabelControl labelTitle;
        private readonly bool LockChanges;

        /// <summary>
        /// Not assigned in this class; it is handed as-is to ClickEventArgs.
        /// </summary>
        internal IProject Project;
        internal object HandledObject;

        private System.ComponentModel.IContainer components;
        private PictureEdit pictureEditImage;
        private PanelControl panelControlMain;

        /// <summary>
        /// Constructs a setting control used as base for setting-controls.
        /// </summary>
        public BaseSettingControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Constructs a setting control used as base for setting-controls.
        /// </summary>
        /// <param name="identifier">The identification-string of this setting control.</param>
        /// <param name="obj">The object handled by this setting control.</param>
        /// <param name="locked">Whether changes to this setting are locked.</param>
        public BaseSettingControl(string identifier, object obj = null, bool locked = false)
            : this()
        {
            Identifier = identifier;
            HandledObject = obj;
            LockChanges = locked;
        }

        /// <summary>
        /// Context passed to the click callback so one handler can serve many rows.
        /// </summary>
        public class ClickEventArgs
        {
            public IProject Project;
            public string Identifier;
            public object HandledObject;

            public ClickEventArgs(IProject project, string identifier, object handledObject)
            {
                Project = project;
                Identifier = identifier;
                HandledObject = handledObject;
            }
        }

        /// <summary>
        /// Carries a proposed value of type T with the same context as ClickEventArgs, plus a
        /// result slot for checking the value.
        /// </summary>
        public class NewValueEventArgs<T>
        {
            public IProject Project;
            public T NewValue;
            public string Identifier;
            public object HandledObject;
            /// <summary>
            /// Only if the value should be proved before accepted.
            /// </summary>
            public ResultStatus result;

            public NewValueEventArgs(IProject project, string identifier, object handledObject, T newValue)
            {
                Project = project;
                Identifier = identifier;
                HandledObject = handledObject;
                NewValue = newValue;
            }
        }

        /// <summary>
        /// A clickable setting control shows a current value and an editor accessed by a click.
        /// </summary>
        /// <param name="identifier">The identification-string of this setting control.</param>
        /// <param name="title">The title of the setting.</param>
        /// <param name="currentValue">The current value of the setting shown on the control.</param>
        /// <param name="clickedCallback">The callback invoked when the control is clicked.</param>
        /// <param name="obj">The object handled by this setting control.</param>
        /// <param name="locked">Whether changes to this setting are locked.</param>
        public BaseSettingControl(string identifier, string title, string currentValue, EventHandler<ClickEventArgs> clickedCallback,
            object obj = null, bool locked = false)
            : this(identifier, obj, locked)
        {
            // The subscription keeps the ChannelArrayWidth label in step with
            // WidthBetweenOuterChannels; CleanUp must remove it, or the view model keeps this
            // control alive.
            var ccvm = HandledObject as ChannelConfigListViewModel;
            if (ccvm != null)
            {
                ccvm.PropertyChanged += HandledObject_PropertyChanged;
            }
            // Set before the labels are added so that the panel's ControlAdded handler hooks their
            // MouseClick.
            if (clickedCallback != null)
            {
                ClickedCallback = clickedCallback;
                Clickable = true;
            }
            labelCurrentValue = new LabelControl
            {
                Text = currentValue,
                AutoSizeMode = LabelAutoSizeMode.Vertical,
                Dock = DockStyle.Top,
                Font = this.Font
            };
            // Wrapping lets long values grow the label vertically; its SizeChanged handler then
            // pushes the new height up to the parents.
            labelCurrentValue.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            labelCurrentValue.SizeChanged += LabelCurrentValue_SizeChanged;
            Helper.SetLabelStyle(labelCurrentValue, 0, false, true);
            panelControlMain.Controls.Add(labelCurrentValue);
            labelTitle = new LabelControl
            {
                Text = title,
                AutoSizeMode = LabelAutoSizeMode.Vertical,
                Dock = DockStyle.Top
            };
            Helper.SetLabelStyle(labelTitle, 1, true, true);
            panelControlMain.Controls.Add(labelTitle);
            // The picture has no image at this point, so it is hidden; the Icon setter makes it
            // visible again.
            if (Icon == null)
            {
                pictureEditImage.Visible = false;
                pictureEditImage.SendToBack();
            }
            // Example: a value label with Bottom 40 and a panel margin of 5 on each side gives 40
            // + panel vertical padding + 10; delimiterLine is still false here, so the last term
            // adds 0.
            Height = labelCurrentValue.Bottom + panelControlMain.Padding.Vertical + panelControlMain.Margin.Vertical
                + (delimiterLine ? DelimiterLineHeight : 0);
        }

        /// <summary>
        /// Update place-setting-control.
        /// Adjust's Y-Location and Height.
        /// </summary>
        private void LabelCurrentValue_SizeChanged(object sender, EventArgs e)
        {
            // Walks up from the label, setting each parent's height to the child's Bottom. It
            // stops when a parent already fits, when there is no parent, or right after resizing a
            // BaseSettingControl. Example: the label grows to Bottom 60 inside the panel, so the
            // panel becomes 60 high, then this control takes the panel's Bottom and the loop ends.
            Control con = (Control)sender;
            Control par = con.Parent;
            do
            {
                if (par != null && con.Bottom != par.Height)
                {
                    par.Height = con.Bottom;
                    if (par is BaseSettingControl)//This type of control is usually not placed inside a control container.
                    // Enough to change it's own height, which is cosequently done by the line above.
                    {
                        par = null;
                        // In a do-while, continue jumps to the condition, and par being null ends
                        // the loop.
                        continue;
                    }
                    else
                    {
                        con = par;
                        par = par.Parent;
                    }
                }
                else
                    par = null;
            } while (par != null);
        }

        /// <summary>
        /// The default only records a value; the label's alignment changes only when the setter
        /// runs.
        /// </summary>
        private bool _alignCenter = true;

        /// <summary>
        /// Center alignment of <see cref="labelCurrentValue"/>.
        /// </summary>
        public bool AlignCenter
        {
            get
            {
                return _alignCenter;
            }
            set
            {
                _alignCenter = value;
                // Normal, hovered and pressed appearances are set together so the text keeps its
                // place while the mouse is over it or pressing it.
                labelCurrentValue.AppearanceHovered.TextOptions.HAlignment = labelCurrentValue.AppearancePressed.TextOptions.HAlignment =
                    labelCurrentValue.Appearance.TextOptions.HAlignment = _alignCenter ? HorzAlignment.Center : HorzAlignment.Near;
            }
        }

        /// <summary>
        /// The currently chosen value of what the control is about.
        /// </summary>
        public string CurrentValue { get { return labelCurrentValue.Text; } set { if (ContentType == ContentTypeEnum.Text) { SetText(labelCurrentValue, value); } } }

        /// <summary>
        /// The guard applies the 8-pixel shift only on a real change, so repeated sets do not stack
        /// padding or height. Controls[0] is the main panel, the only direct child.
        /// </summary>
        public bool DelimiterLine
        {
            get
            {
                return delimiterLine;
            }
            set
            {
                if (delimiterLine != value)
                {
                    delimiterLine = value;
                    var padding = Controls[0].Padding;
                    if (delimiterLine)
                    {
                        Controls[0].Padding = new Padding(padding.Left, padding.Top + DelimiterLineHeight, padding.Right, padding.Bottom);
                        Height += DelimiterLineHeight;
                    }
                    else
                    {
                        Controls[0].Padding = new Padding(padding.Left, padding.Top - DelimiterLineHeight, padding.Right, padding.Bottom);
                        Height -= DelimiterLineHeight;
                    }
                    // Repaints so OnPaint draws or drops the line.
                    Invalidate();
                }
            }
        }

        /// <summary>
        /// The labels are null unless the clickable constructor created them, hence the checks.
        /// </summary>
        public override Color ForeColor { get { return base.ForeColor; } set { base.ForeColor = value; if (labelCurrentValue != null) labelCurrentValue.ForeColor = value; if (labelTitle != null) labelTitle.ForeColor = value; } }

        /// <summary>
        /// Only the value label follows the font; the title keeps what SetLabelStyle gave it.
        /// </summary>
        public override Font Font { get { return base.Font; } set { base.Font = value; if (labelCurrentValue != null) labelCurrentValue.Font = value; } }

        /// <summary>
        /// Shared by all instances; applied to the picture on each panel resize unless it is
        /// Size.Empty.
        /// </summary>
        public Image Icon { get { return pictureEditImage.Image; } set { pictureEditImage.Image = value; if (!pictureEditImage.Visible) pictureEditImage.Visible = true; } }

        /// <summary>
        /// Shared by all instances; applied to the picture on each panel resize unless it is
        /// Size.Empty.
        /// </summary>
        public static Size MaximumIconSize { set; get; }

        /// <summary>
        /// Description and title of the control. Only for contenttype Text!
        /// </summary>
        public string Caption { get { return labelTitle.Text; } set { if (ContentType == ContentTypeEnum.Text) { labelTitle.Text = value; } } }

        /// <summary>
        /// The setting-control on this base-setting. Only for contenttype OtherControl. Can be null!
        /// </summary>
        public ISettingComponent SettingControl { get { return ContentType == ContentTypeEnum.OtherControl ? panelControlMain.Controls[panelControlMain.Controls.Count - 1] as ISettingComponent : null; } }

        /// <summary>
        /// This should be called before disposed.
        /// </summary>
        public void CleanUp()
        {
            // Must run before disposal; it also lets an embedded setting component release its own
            // resources.
            var ccvm = HandledObject as ChannelConfigListViewModel;
            if (ccvm != null)
            {
                ccvm.PropertyChanged -= HandledObject_PropertyChanged;
            }
            if (ContentType == ContentTypeEnum.OtherControl)
            {
                SettingControl?.CleanUp();
            }
        }

        /// <summary>
        /// Enter any setting-control and its height will be adjusted.
        /// </summary>
        /// <param name="subControl"></param>
        public void LoadData(ISettingComponent subControl)
        {
            // Adds a given component only once. The client size grows or shrinks so the panel fits
            // the component plus padding. Example: a 300×40 component, zero panel padding and the
            // 610×68 panel give a difference of -310 and -28, so ClientSize becomes (Width - 310,
            // Height - 28).
            if (!this.panelControlMain.Controls.Contains((Control)subControl))
            {
                ContentType = ContentTypeEnum.OtherControl;
                var sizeDiff = new Size(((Control)subControl).Size.Width + panelControlMain.Padding.Horizontal, ((Control)subControl).Size.Height + panelControlMain.Padding.Vertical);
                ClientSize = new Size(Width + (sizeDiff.Width - panelControlMain.Width), Height + (sizeDiff.Height - panelControlMain.Height));
                panelControlMain.Controls.Add((Control)subControl);
                ((Control)subControl).Dock = DockStyle.Top;
                // After docking, the height is recomputed from the panel's Bottom, this control's
                // bottom padding and the delimiter band.
                Height = panelControlMain.Bottom + Padding.Bottom + (delimiterLine ? DelimiterLineHeight : 0);
            }
        }

        /// <summary>
        /// Update all data shown on setting-controls with new data from device.
        /// </summary>
        public void RefreshData()
        {
            // When called off the UI thread, it queues itself through BeginInvoke and returns at
            // once, without waiting.
            if (panelControlMain.InvokeRequired)
            {
                panelControlMain.BeginInvoke((Action)delegate ()
                {
                    RefreshData();
                });
            }
            else
            {
                //When the BaseSettingControl is used, it's always added with InnerControls on the panelControlMain.
                foreach (var innerControl in panelControlMain.Controls)
                {
                    // Labels and the picture are skipped; only ISettingComponent children refresh.
                    if (innerControl is ISettingComponent isc)
                        isc.RefreshData();
                }
                Invalidate();
            }
        }

        /// <summary>
        /// Invalidate the setting-components placed on this control.
        /// </summary>
        public void InvalidateSettingComponent()
        {
            // Text rows have no setting components, so nothing is done for them.
            if (ContentType == ContentTypeEnum.OtherControl)
            {
                //When the BaseSettingControl is used, it's always added with InnerControl on the panelControlMain.
                foreach (var innerControl in panelControlMain.Controls)
                {
                    if (innerControl is ISettingComponent isc)
                        isc.InvalidateControl();
                }
            }
        }

        private void SetText(LabelControl control, string text)
        {
            // Same asynchronous marshaling as RefreshData; the label keeps its old text until the
            // UI thread runs the queued call.
            if (control.InvokeRequired)
            {
                control.BeginInvoke((Action)delegate ()
                {
                    SetText(control, text);
                });
            }
            else
            {
                control.Text = text;
            }
        }

        private void BaseSettingControl_Load(object sender, EventArgs e)
        {
            // The height becomes the largest Bottom among direct children.
            if (Icon == null)
                pictureEditImage.Visible = false;
            var height = 0;
            foreach (Control c in Controls)
            {
                if (c.Bottom > height)
                    height = c.Bottom;
            }
            Height = height;
        }

        private void PanelControlMain_Resize(object sender, EventArgs e)
        {
            // Caps the picture size and centres it vertically on this control's height. If it is
            // taller than the panel, it is squeezed to a square with the panel's height as its
            // side.
            if (MaximumIconSize != Size.Empty)
                pictureEditImage.MaximumSize = MaximumIconSize;
            pictureEditImage.Top = (Height / 2) - (pictureEditImage.Height / 2);
            if (pictureEditImage.Height > panelControlMain.Height)
                pictureEditImage.Size = new Size(panelControlMain.Height, panelControlMain.Height);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            //Delimiter line
            if (delimiterLine)
            {
                // Horizontal line from x = 5 to Width - 5, inside the delimiter band.
                using(Pen delimiterPen = new Pen(new SolidBrush(Constants.ColorBackgroundBehindTouchControls)))
                {
                    e.Graphics.DrawLine(delimiterPen, 5, 4, Width - 5, 4);
                }
            }
            if(LockChanges)
            {
                if (labelTitle != null)
                {
                    //find size of title str
                    var im = DevExpress.Images.ImageResourceCache.Default.GetImage("images/business%20objects/bopermission_16x16.png");
                    // The lock image is placed just right of the centred title text. Example:
                    // title Left 70, Width 500, text 100×20 gives x = 70 + 250 + 50 + 2 = 372 and
                    // y = 10 - 8 = 2, or 10 with the delimiter on.
                    var size = e.Graphics.MeasureString(labelTitle.Text, labelTitle.Font);
                    e.Graphics.DrawImageUnscaled(im,
                        (int)(labelTitle.Left + labelTitle.Width / 2 + size.Width / 2 + 2),
                        (int)(size.Height / 2 - 8 + ((delimiterLine) ? DelimiterLineHeight : 0)));
                }
            }
            // Custom drawing comes first, and base painting runs afterwards.
            base.OnPaint(e);
        }

        /// <summary>
        /// Wired to the main panel's ControlAdded, so only the panel's children become clickable.
        /// </summary>
        private void BaseSettingControl_ControlAdded(object sender, ControlEventArgs e)
        {
            if (Clickable)
                e.Control.MouseClick += Control_MouseClick;
        }

        private void Control_MouseClick(object sender, MouseEventArgs e)
        {
            ClickedCallback?.Invoke(this, new ClickEventArgs(Project, Identifier ?? Name, HandledObject));
        }

        private void HandledObject_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Only this property and the ChannelArrayWidth row react. The width is converted from
            // meters to the current unit system and formatted with "N3", e.g. 1.2345 gives "1.235"
            // plus the unit text. The CurrentValue setter marshals the update to the UI thread.
            if (e.PropertyName == "WidthBetweenOuterChannels")
            {
                //Make sure it is the array width control
                if (Identifier == "ChannelArrayWidth")
                {
                    //Format the value to match the launch pad distance units
                    var width = QuadaLor.Core.CoreService
                        .ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, ((ChannelConfigListViewModel)HandledObject).WidthBetweenOuterChannels);
                    CurrentValue = width.ToString("N3") + " " + Constants.DistanceUnitStringMeterOrFeet;
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs from the parameterless constructor, which every other constructor chains to, so the
        /// panel and its ControlAdded and Resize hooks exist before the labels are added.
        /// </summary>
        private void InitializeComponent()
        {
            pictureEditImage = new PictureEdit();
            panelControlMain = new PanelControl();
            ((System.ComponentModel.ISupportInitialize)pictureEditImage.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)panelControlMain).BeginInit();
            panelControlMain.SuspendLayout();
            SuspendLayout();
            // 
            // pictureEditImage
            // 
            pictureEditImage.Dock = DockStyle.Left;
            pictureEditImage.Location = new Point(0, 0);
            pictureEditImage.Margin = new Padding(5, 5, 5, 5);
            pictureEditImage.Name = "pictureEditImage";
            pictureEditImage.Properties.Appearance.BackColor = Color.Transparent;
            pictureEditImage.Properties.Appearance.Options.UseBackColor = true;
            pictureEditImage.Properties.BorderStyle = BorderStyles.NoBorder;
            pictureEditImage.Properties.ReadOnly = true;
            pictureEditImage.Properties.ShowEditMenuItem = DefaultBoolean.False;
            pictureEditImage.Properties.ShowMenu = false;
            pictureEditImage.Properties.SizeMode = PictureSizeMode.Squeeze;
            pictureEditImage.Size = new Size(60, 68);
            pictureEditImage.TabIndex = 0;
            // 
            // panelControlMain
            // 
            panelControlMain.Appearance.BackColor = Color.Transparent;
            panelControlMain.Appearance.Options.UseBackColor = true;
            panelControlMain.BorderStyle = BorderStyles.NoBorder;
            panelControlMain.Controls.Add(pictureEditImage);
            panelControlMain.Dock = DockStyle.Fill;
            panelControlMain.Location = new Point(5, 5);
            panelControlMain.LookAndFeel.Style = LookAndFeelStyle.UltraFlat;
            panelControlMain.LookAndFeel.UseDefaultLookAndFeel = false;
            panelControlMain.Margin = new Padding(5, 5, 5, 5);
            panelControlMain.Name = "panelControlMain";
            panelControlMain.Size = new Size(610, 68);
            panelControlMain.TabIndex = 1;
            panelControlMain.ControlAdded += BaseSettingControl_ControlAdded;
            panelControlMain.Resize += PanelControlMain_Resize;
            // 
            // BaseSettingControl
            // 
            Appearance.BackColor = Color.Transparent;
            Appearance.Options.UseBackColor = true;
            AutoScaleDimensions = new SizeF(10F, 23F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(panelControlMain);
            LookAndFeel.Style = LookAndFeelStyle.UltraFlat;
            Margin = new Padding(5, 5, 5, 5);
            Name = "BaseSettingControl";
            Padding = new Padding(5, 5, 5, 5);
            Size = new Size(620, 78);
            Load += BaseSettingControl_Load;
            ((System.ComponentModel.ISupportInitialize)pictureEditImage.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)panelControlMain).EndInit();
            panelControlMain.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
