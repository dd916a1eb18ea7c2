namespace Talon.Controls
{
    partial class SettingWithUpDownControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.upDownNumericEdit = new CommonControls.UpDownNumericEdit();
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEdit.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.Options.UseTextOptions = true;
            this.labelControlTitle.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTitle.AppearanceDisabled.Options.UseTextOptions = true;
            this.labelControlTitle.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTitle.AppearanceHovered.Options.UseTextOptions = true;
            this.labelControlTitle.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTitle.AppearancePressed.Options.UseTextOptions = true;
            this.labelControlTitle.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTitle.Location = new System.Drawing.Point(0, 0);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(372, 13);
            this.labelControlTitle.TabIndex = 2;
            this.labelControlTitle.Text = "labelControl1";
            // 
            // upDownNumericEdit
            // 
            this.upDownNumericEdit.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.upDownNumericEdit.Location = new System.Drawing.Point(122, 20);
            this.upDownNumericEdit.MaxValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.upDownNumericEdit.Name = "upDownNumericEdit";
            this.upDownNumericEdit.Properties.Appearance.FontSizeDelta = 1;
            this.upDownNumericEdit.Properties.Appearance.Options.UseFont = true;
            this.upDownNumericEdit.Properties.AutoHeight = false;
            this.upDownNumericEdit.Properties.Increment = new decimal(new int[] {
            1,
            0,
            0,
            65536});
            this.upDownNumericEdit.Properties.Padding = new System.Windows.Forms.Padding(2);
            this.upDownNumericEdit.Properties.SpinStyle = DevExpress.XtraEditors.Controls.SpinStyles.Vertical;
            this.upDownNumericEdit.Size = new System.Drawing.Size(129, 26);
            this.upDownNumericEdit.TabIndex = 1;
            this.upDownNumericEdit.TextEditEnabled = true;
            this.upDownNumericEdit.Value = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.upDownNumericEdit.EditValueChanged += new System.EventHandler(this.UpDownNumericEdit_EditValueChanged);
            // 
            // SettingWithUpDownControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControlTitle);
            this.Controls.Add(this.upDownNumericEdit);
            this.Name = "SettingWithUpDownControl";
            this.Size = new System.Drawing.Size(372, 49);
            this.Load += new System.EventHandler(this.SettingWithUpDownControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.upDownNumericEdit.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        private CommonControls.UpDownNumericEdit upDownNumericEdit;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
    }
}
