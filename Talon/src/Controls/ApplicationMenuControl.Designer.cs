namespace Talon.Controls
{
    partial class ApplicationMenuControl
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ApplicationMenuControl));
            this.accordionControl1 = new DevExpress.XtraBars.Navigation.AccordionControl();
            this.accordionControlCloseMenu = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlPreferences = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlChannels = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlWheels = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlFirmware = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlFPGA = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlAbout = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.accordionControlClose = new DevExpress.XtraBars.Navigation.AccordionControlElement();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();
            this.panelControlLeft = new DevExpress.XtraEditors.PanelControl();
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlLeft)).BeginInit();
            this.panelControlLeft.SuspendLayout();
            this.SuspendLayout();
            // 
            // accordionControl1
            // 
            this.accordionControl1.Appearance.Item.Pressed.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(224)))), ((int)(((byte)(192)))));
            this.accordionControl1.Appearance.Item.Pressed.Options.UseBackColor = true;
            this.accordionControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.accordionControl1.Elements.AddRange(new DevExpress.XtraBars.Navigation.AccordionControlElement[] {
            this.accordionControlCloseMenu,
            this.accordionControlPreferences,
            this.accordionControlChannels,
            this.accordionControlWheels,
            this.accordionControlFirmware,
            this.accordionControlFPGA,
            this.accordionControlAbout,
            this.accordionControlClose});
            this.accordionControl1.Location = new System.Drawing.Point(0, 0);
            this.accordionControl1.LookAndFeel.SkinName = "Office 2019 Dark Gray";
            this.accordionControl1.LookAndFeel.UseDefaultLookAndFeel = false;
            this.accordionControl1.Name = "accordionControl1";
            this.accordionControl1.OptionsMinimizing.AllowMinimizeMode = DevExpress.Utils.DefaultBoolean.True;
            this.accordionControl1.ScrollBarMode = DevExpress.XtraBars.Navigation.ScrollBarMode.Hidden;
            this.accordionControl1.Size = new System.Drawing.Size(159, 528);
            this.accordionControl1.TabIndex = 0;
            this.accordionControl1.ElementClick += new DevExpress.XtraBars.Navigation.ElementClickEventHandler(this.accordionControl1_ElementClick);
            // 
            // accordionControlCloseMenu
            // 
            this.accordionControlCloseMenu.Expanded = true;
            this.accordionControlCloseMenu.Name = "accordionControlCloseMenu";
            this.accordionControlCloseMenu.Text = "Close menu";
            //
            // accordionControlPreferences
            //
            this.accordionControlPreferences.Expanded = true;
            this.accordionControlPreferences.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("accordionControlPreferences.ImageOptions.Image")));
            this.accordionControlPreferences.Name = "accordionControlPreferences";
            this.accordionControlPreferences.Style = DevExpress.XtraBars.Navigation.ElementStyle.Group;
            this.accordionControlPreferences.Text = "Preferences";
            this.accordionControlPreferences.Click += new System.EventHandler(this.accordionControlPreferences_Click);
            // 
            // accordionControlChannels
            // 
            this.accordionControlChannels.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("accordionControlChannels.ImageOptions.Image")));
            this.accordionControlChannels.Name = "accordionControlChannels";
            this.accordionControlChannels.Style = DevExpress.XtraBars.Navigation.ElementStyle.Group;
            this.accordionControlChannels.Text = "Channels";
            this.accordionControlChannels.Click += new System.EventHandler(this.accordionControlChannels_Click);
            // 
            // accordionControlWheels
            // 
            this.accordionControlWheels.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("accordionControlWheels.ImageOptions.Image")));
            this.accordionControlWheels.Name = "accordionControlWheels";
            this.accordionControlWheels.Style = DevExpress.XtraBars.Navigation.ElementStyle.Group;
            this.accordionControlWheels.Text = "Wheels";
            this.accordionControlWheels.Click += new System.EventHandler(this.accordionControlWheels_Click);
            // 
            // accordionControlFirmware
            // 
            this.accordionControlFirmware.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("accordionControlFirmware.ImageOptions.Image")));
            this.accordionControlFirmware.Name = "accordionControlFirmware";
            this.accordionControlFirmware.Style = DevExpress.XtraBars.Navigation.ElementStyle.Group;
            this.accordionControlFirmware.Text = "Firmware";
            this.accordionControlFirmware.Click += new System.EventHandler(this.accordionControlFirmware_Click);
            //
            // accordionControlFPGA
            //
            this.accordionControlFPGA.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("accordionControlFPGA.ImageOptions.Image")));
            this.accordionControlFPGA.Name = "accordionControlFPGA";
            this.accordionControlFPGA.Style = DevExpress.XtraBars.Navigation.ElementStyle.Group;
            this.accordionControlFPGA.Text = "Upgrade FPGA";
            this.accordionControlFPGA.Visible = false;
            this.accordionControlFPGA.Click += new System.EventHandler(this.accordionControlFPGA_Click);
            // 
            // accordionControlAbout
            // 
            this.accordionControlAbout.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("accordionControlAbout.ImageOptions.Image")));
            this.accordionControlAbout.Name = "accordionControlAbout";
            this.accordionControlAbout.Style = DevExpress.XtraBars.Navigation.ElementStyle.Group;
            this.accordionControlAbout.Text = "About";
            this.accordionControlAbout.Click += new System.EventHandler(this.accordionControlAbout_Click);
            // 
            // accordionControlClose
            // 
            this.accordionControlClose.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("accordionControlClose.ImageOptions.Image")));
            this.accordionControlClose.Name = "accordionControlClose";
            this.accordionControlClose.Style = DevExpress.XtraBars.Navigation.ElementStyle.Group;
            this.accordionControlClose.Text = "Close";
            this.accordionControlClose.Click += new System.EventHandler(this.accordionControlClose_Click);
            // 
            // panelControl1
            // 
            this.panelControl1.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControl1.Location = new System.Drawing.Point(159, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(327, 528);
            this.panelControl1.TabIndex = 1;
            // 
            // panelControlLeft
            // 
            this.panelControlLeft.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlLeft.Controls.Add(this.accordionControl1);
            this.panelControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelControlLeft.Location = new System.Drawing.Point(0, 0);
            this.panelControlLeft.Name = "panelControlLeft";
            this.panelControlLeft.Size = new System.Drawing.Size(159, 528);
            this.panelControlLeft.TabIndex = 0;
            // 
            // ApplicationMenuControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Controls.Add(this.panelControlLeft);
            this.Name = "ApplicationMenuControl";
            this.Size = new System.Drawing.Size(486, 528);
            ((System.ComponentModel.ISupportInitialize)(this.accordionControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlLeft)).EndInit();
            this.panelControlLeft.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraBars.Navigation.AccordionControl accordionControl1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlCloseMenu;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlPreferences;
        private DevExpress.XtraEditors.PanelControl panelControl1;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlChannels;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlWheels;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlAbout;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlClose;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlFirmware;
        private DevExpress.XtraBars.Navigation.AccordionControlElement accordionControlFPGA;
        private DevExpress.XtraEditors.PanelControl panelControlLeft;
    }
}
