/*
 * A dialog for entering x and y offsets of a GPS/prism position, keeping the result in metres
 * while the edit boxes show values converted by the chosen unit system. The caller calls LoadData
 * with metre values, shows the form, then reads AdjustDistance. The Load handler puts the distance
 * unit into the input labels. The OK click converts the edited values back to metres before the
 * dialog closes.
 */
using System;
using System.Drawing;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using Talon.Properties;

namespace Talon.DialogBoxes
{
    public class GpsPositionAdjust : XtraForm
    {
        private CommonControls.UpDownNumericEdit upDownNumericEditXposAdjust;
        private LabelControl labelControlXposAdjust;
        private LabelControl labelControlYposAdjust;
        private CommonControls.UpDownNumericEdit upDownNumericEditYposAdjust;
        private SimpleButton simpleButtonOk;
        private SimpleButton simpleButtonCancel;
        private LabelControl labelControlInfo;
        private LabelControl labelControluExplanation;

        /// <summary>
        /// Set by LoadData and read by the OK handler. If LoadData is never called, OK converts
        /// using the enum's default value.
        /// </summary>
        private UnitSystemEnum UnitSystem;

        private System.ComponentModel.IContainer components = null;

        public GpsPositionAdjust()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Takes x and y in metres and shows them in the chosen unit; call before showing the
        /// dialog so OK converts back with the same unit system.
        /// </summary>
        public void LoadData(UnitSystemEnum unitSystemToUse, float x, float y)
        {
            // Must be set before the conversions below, which read it.
            UnitSystem = unitSystemToUse;
            // Stored as given so that Cancel leaves AdjustDistance in metres, unchanged; only OK
            // overwrites it.
            AdjustDistance = new PointF(x, y);
            x = (float) CoreService.ConvertToMeterOrFeetFromMeter(UnitSystem, x);
            y = (float) CoreService.ConvertToMeterOrFeetFromMeter(UnitSystem, y);
            upDownNumericEditXposAdjust.Value = (decimal) x;
            upDownNumericEditYposAdjust.Value = (decimal) y;
        }

        /// <summary>
        /// Runs when the form first loads, so it overwrites the label texts set in
        /// InitializeComponent.
        /// </summary>
        private void GpsPositionAdjust_Load(object sender, EventArgs e)
        {
            // Replaces the designer's fixed "(m)" label text with the current distance unit.
            labelControlXposAdjust.Text = string.Format(Resources.GpsPrismXposAdjust_Text,
                Constants.DistanceUnitStringMeterOrFeet);
            labelControlYposAdjust.Text = string.Format(Resources.GpsPrismYposAdjust_Text,
                Constants.DistanceUnitStringMeterOrFeet);
        }

        /// <summary>
        /// Holds metres in both cases: LoadData stores its raw arguments, and OK stores the
        /// converted edits.
        /// </summary>
        public PointF AdjustDistance { get; private set; }

        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            // Runs before the OK button's DialogResult closes the form, converting the edited
            // values back to metres.
            AdjustDistance = new PointF(
                (float) CoreService.ConvertToMeterFromMeterOrFeet(UnitSystem, (float) (float) upDownNumericEditXposAdjust.Value),
                (float) CoreService.ConvertToMeterFromMeterOrFeet(UnitSystem, (float) (float) upDownNumericEditYposAdjust.Value));
        }
        
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel are the form's Accept and Cancel buttons, so Enter and Escape close it
        /// with those results. Only OK's Click handler updates AdjustDistance.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlXposAdjust = new DevExpress.XtraEditors.LabelControl();
            this.labelControlYposAdjust = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlInfo = new DevExpress.XtraEditors.LabelControl();
            this.labelControluExplanation = new DevExpress.XtraEditors.LabelControl();
            this.upDownNumericEditYposAdjust = new CommonControls.UpDownNumericEdit();
            this.upDownNumericEditXposAdjust = new CommonControls.UpDownNumericEdit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEditYposAdjust.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEditXposAdjust.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlXposAdjust
            // 
            this.labelControlXposAdjust.Location = new System.Drawing.Point(20, 78);
            this.labelControlXposAdjust.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlXposAdjust.Name = "labelControlXposAdjust";
            this.labelControlXposAdjust.Size = new System.Drawing.Size(180, 23);
            this.labelControlXposAdjust.TabIndex = 1;
            this.labelControlXposAdjust.Text = "Adjust x position (m):";
            // 
            // labelControlYposAdjust
            // 
            this.labelControlYposAdjust.Location = new System.Drawing.Point(20, 133);
            this.labelControlYposAdjust.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlYposAdjust.Name = "labelControlYposAdjust";
            this.labelControlYposAdjust.Size = new System.Drawing.Size(180, 23);
            this.labelControlYposAdjust.TabIndex = 3;
            this.labelControlYposAdjust.Text = "Adjust y position (m):";
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonOk.Location = new System.Drawing.Point(217, 219);
            this.simpleButtonOk.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.Size = new System.Drawing.Size(125, 41);
            this.simpleButtonOk.TabIndex = 4;
            this.simpleButtonOk.Text = "OK";
            this.simpleButtonOk.Click += new System.EventHandler(this.SimpleButtonOk_Click);
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(352, 219);
            this.simpleButtonCancel.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(125, 41);
            this.simpleButtonCancel.TabIndex = 4;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // labelControlInfo
            // 
            this.labelControlInfo.Appearance.Options.UseTextOptions = true;
            this.labelControlInfo.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControlInfo.AppearanceHovered.Options.UseTextOptions = true;
            this.labelControlInfo.AppearanceHovered.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControlInfo.AppearancePressed.Options.UseTextOptions = true;
            this.labelControlInfo.AppearancePressed.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.labelControlInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlInfo.Location = new System.Drawing.Point(20, -12);
            this.labelControlInfo.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlInfo.Name = "labelControlInfo";
            this.labelControlInfo.Size = new System.Drawing.Size(457, 71);
            this.labelControlInfo.TabIndex = 1;
            this.labelControlInfo.Text = "Adjust GPS/Prism position in relation to position set during measure";
            // 
            // labelControluExplanation
            // 
            this.labelControluExplanation.Location = new System.Drawing.Point(20, 175);
            this.labelControluExplanation.Margin = new System.Windows.Forms.Padding(5);
            this.labelControluExplanation.Name = "labelControluExplanation";
            this.labelControluExplanation.Size = new System.Drawing.Size(250, 23);
            this.labelControluExplanation.TabIndex = 3;
            this.labelControluExplanation.Text = "positive Y = in travel direction";
            // 
            // upDownNumericEditYposAdjust
            // 
            this.upDownNumericEditYposAdjust.Location = new System.Drawing.Point(220, 122);
            this.upDownNumericEditYposAdjust.Margin = new System.Windows.Forms.Padding(5);
            this.upDownNumericEditYposAdjust.MaxValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.upDownNumericEditYposAdjust.Name = "upDownNumericEditYposAdjust";
            this.upDownNumericEditYposAdjust.Properties.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.upDownNumericEditYposAdjust.Properties.Mask.EditMask = "N3";
            this.upDownNumericEditYposAdjust.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.upDownNumericEditYposAdjust.Properties.Padding = new System.Windows.Forms.Padding(2);
            this.upDownNumericEditYposAdjust.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            this.upDownNumericEditYposAdjust.Size = new System.Drawing.Size(178, 34);
            this.upDownNumericEditYposAdjust.TabIndex = 2;
            this.upDownNumericEditYposAdjust.TextEditEnabled = true;
            this.upDownNumericEditYposAdjust.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // upDownNumericEditXposAdjust
            // 
            this.upDownNumericEditXposAdjust.Location = new System.Drawing.Point(220, 69);
            this.upDownNumericEditXposAdjust.Margin = new System.Windows.Forms.Padding(5);
            this.upDownNumericEditXposAdjust.MaxValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.upDownNumericEditXposAdjust.Name = "upDownNumericEditXposAdjust";
            this.upDownNumericEditXposAdjust.Properties.Increment = new decimal(new int[] {
            1,
            0,
            0,
            196608});
            this.upDownNumericEditXposAdjust.Properties.Mask.EditMask = "N3";
            this.upDownNumericEditXposAdjust.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.upDownNumericEditXposAdjust.Properties.Padding = new System.Windows.Forms.Padding(2);
            this.upDownNumericEditXposAdjust.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.None;
            this.upDownNumericEditXposAdjust.Size = new System.Drawing.Size(178, 34);
            this.upDownNumericEditXposAdjust.TabIndex = 0;
            this.upDownNumericEditXposAdjust.TextEditEnabled = true;
            this.upDownNumericEditXposAdjust.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            // 
            // GpsPositionAdjust
            // 
            this.AcceptButton = this.simpleButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new System.Drawing.Size(497, 264);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonOk);
            this.Controls.Add(this.labelControluExplanation);
            this.Controls.Add(this.labelControlYposAdjust);
            this.Controls.Add(this.upDownNumericEditYposAdjust);
            this.Controls.Add(this.labelControlInfo);
            this.Controls.Add(this.labelControlXposAdjust);
            this.Controls.Add(this.upDownNumericEditXposAdjust);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "GpsPositionAdjust";
            this.Text = "Gps/Prism Position Adjust";
            this.Load += new System.EventHandler(this.GpsPositionAdjust_Load);
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEditYposAdjust.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEditXposAdjust.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
