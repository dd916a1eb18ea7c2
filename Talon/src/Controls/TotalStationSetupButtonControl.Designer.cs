namespace Talon.Controls
{
    partial class TotalStationSetupButtonControl
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.SimpleButton simpleButtonSetupTotalStation;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.simpleButtonSetupTotalStation = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // simpleButtonSetupTotalStation
            // 
            this.simpleButtonSetupTotalStation.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.False;
            this.simpleButtonSetupTotalStation.Appearance.Options.UseTextOptions = true;
            this.simpleButtonSetupTotalStation.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.simpleButtonSetupTotalStation.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonSetupTotalStation.ImageOptions.Image = Talon.Properties.Resources.deltacolorizermap_32x321;
            this.simpleButtonSetupTotalStation.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonSetupTotalStation.Location = new System.Drawing.Point(0, 0);
            this.simpleButtonSetupTotalStation.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonSetupTotalStation.Name = "simpleButtonSetupTotalStation";
            this.simpleButtonSetupTotalStation.Size = new System.Drawing.Size(250, 104);
            this.simpleButtonSetupTotalStation.TabIndex = 0;
            this.simpleButtonSetupTotalStation.Text = "Set Total station";
            this.simpleButtonSetupTotalStation.Click += SimpleButtonSetupTotalStation_Click;
            this.simpleButtonSetupTotalStation.Resize += SimpleButtonMarker_Resize;
            // 
            // TotalStationSetupButtonControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonSetupTotalStation);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "TotalStationSetupButtonControl";
            this.Size = new System.Drawing.Size(250, 104);
            this.Load += new System.EventHandler(this.MarkerControl_Load);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
