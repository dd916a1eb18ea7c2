namespace Talon.Controls
{
    partial class AboutBox
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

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

        #region Windows Form Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.labelControlVersion = new DevExpress.XtraEditors.LabelControl();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.labelControlCompanyInfo = new DevExpress.XtraEditors.LabelControl();
			this.hyperlinkLabelControlInternetPage = new DevExpress.XtraEditors.HyperlinkLabelControl();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// labelControlVersion
			// 
			this.labelControlVersion.Appearance.FontSizeDelta = 2;
			this.labelControlVersion.Appearance.Options.UseFont = true;
			this.labelControlVersion.Appearance.Options.UseTextOptions = true;
			this.labelControlVersion.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.labelControlVersion.AppearanceDisabled.FontSizeDelta = 2;
			this.labelControlVersion.AppearanceDisabled.Options.UseFont = true;
			this.labelControlVersion.AppearanceHovered.FontSizeDelta = 2;
			this.labelControlVersion.AppearanceHovered.Options.UseFont = true;
			this.labelControlVersion.AppearanceHovered.Options.UseTextOptions = true;
			this.labelControlVersion.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.labelControlVersion.AppearancePressed.FontSizeDelta = 2;
			this.labelControlVersion.AppearancePressed.Options.UseFont = true;
			this.labelControlVersion.AppearancePressed.Options.UseTextOptions = true;
			this.labelControlVersion.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.labelControlVersion.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControlVersion.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelControlVersion.Location = new System.Drawing.Point(0, 116);
			this.labelControlVersion.Name = "labelControlVersion";
			this.labelControlVersion.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.labelControlVersion.Size = new System.Drawing.Size(397, 22);
			this.labelControlVersion.TabIndex = 1;
			this.labelControlVersion.Text = "Version";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this.pictureBox1.Image = global::Talon.Properties.Resources.TALON2;
			this.pictureBox1.Location = new System.Drawing.Point(0, 0);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(397, 116);
			this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
			this.pictureBox1.TabIndex = 2;
			this.pictureBox1.TabStop = false;
			// 
			// labelControlCompanyInfo
			// 
			this.labelControlCompanyInfo.Appearance.Options.UseTextOptions = true;
			this.labelControlCompanyInfo.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.labelControlCompanyInfo.AppearanceHovered.Options.UseTextOptions = true;
			this.labelControlCompanyInfo.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.labelControlCompanyInfo.AppearancePressed.Options.UseTextOptions = true;
			this.labelControlCompanyInfo.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.labelControlCompanyInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.labelControlCompanyInfo.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelControlCompanyInfo.Location = new System.Drawing.Point(0, 138);
			this.labelControlCompanyInfo.Name = "labelControlCompanyInfo";
			this.labelControlCompanyInfo.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.labelControlCompanyInfo.Size = new System.Drawing.Size(397, 18);
			this.labelControlCompanyInfo.TabIndex = 1;
			this.labelControlCompanyInfo.Text = "Contoso AB. Copyright © 2023-2025. All rights reserved.";
			// 
			// hyperlinkLabelControlInternetPage
			// 
			this.hyperlinkLabelControlInternetPage.Appearance.Options.UseTextOptions = true;
			this.hyperlinkLabelControlInternetPage.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.hyperlinkLabelControlInternetPage.AppearanceHovered.Options.UseTextOptions = true;
			this.hyperlinkLabelControlInternetPage.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.hyperlinkLabelControlInternetPage.AppearancePressed.Options.UseTextOptions = true;
			this.hyperlinkLabelControlInternetPage.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.hyperlinkLabelControlInternetPage.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
			this.hyperlinkLabelControlInternetPage.Dock = System.Windows.Forms.DockStyle.Top;
			this.hyperlinkLabelControlInternetPage.Location = new System.Drawing.Point(0, 156);
			this.hyperlinkLabelControlInternetPage.Name = "hyperlinkLabelControlInternetPage";
			this.hyperlinkLabelControlInternetPage.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.hyperlinkLabelControlInternetPage.Size = new System.Drawing.Size(397, 18);
			this.hyperlinkLabelControlInternetPage.TabIndex = 3;
			this.hyperlinkLabelControlInternetPage.Text = "<href=https://www.vendor.example>www.vendor.example</href>";
			this.hyperlinkLabelControlInternetPage.HyperlinkClick += new DevExpress.Utils.HyperlinkClickEventHandler(this.HyperlinkLabelControlInternetPage_HyperlinkClick);
			// 
			// AboutBox
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.hyperlinkLabelControlInternetPage);
			this.Controls.Add(this.labelControlCompanyInfo);
			this.Controls.Add(this.labelControlVersion);
			this.Controls.Add(this.pictureBox1);
			this.Name = "AboutBox";
			this.Size = new System.Drawing.Size(397, 436);
			this.Load += new System.EventHandler(this.AboutBox_Load);
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl labelControlVersion;
        private System.Windows.Forms.PictureBox pictureBox1;
        private DevExpress.XtraEditors.LabelControl labelControlCompanyInfo;
        private DevExpress.XtraEditors.HyperlinkLabelControl hyperlinkLabelControlInternetPage;
    }
}
