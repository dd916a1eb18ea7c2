namespace Talon.Controls
{
    partial class SettingWithSerialDataResultControl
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
            this.serialDataViewer1 = new SerialDataViewer();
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
            this.labelControlTitle.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(620, 23);
            this.labelControlTitle.TabIndex = 2;
            this.labelControlTitle.Text = "Serial port data";
            // 
            // serialDataViewer1
            // 
            this.serialDataViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.serialDataViewer1.Location = new System.Drawing.Point(0, 23);
            this.serialDataViewer1.Margin = new System.Windows.Forms.Padding(13, 16, 13, 16);
            this.serialDataViewer1.Name = "serialDataViewer1";
            this.serialDataViewer1.Size = new System.Drawing.Size(620, 214);
            this.serialDataViewer1.TabIndex = 3;
            this.serialDataViewer1.UseSkins = true;
            // 
            // SettingWithSerialDataResultControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.serialDataViewer1);
            this.Controls.Add(this.labelControlTitle);
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "SettingWithSerialDataResultControl";
            this.Size = new System.Drawing.Size(620, 237);
            this.Load += new System.EventHandler(this.SettingWithSerialDataResultControl_Load);
            this.ResumeLayout(false);
        }

        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private SerialDataViewer serialDataViewer1;
    }
}
