namespace Talon.Controls
{
    partial class ContainerControlWithBackOk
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
            this.panelControlCenter = new DevExpress.XtraEditors.PanelControl();
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.panelControlCaption = new DevExpress.XtraEditors.PanelControl();
            this.labelControlSettingsCaption = new DevExpress.XtraEditors.LabelControl();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlCenter)).BeginInit();
            this.panelControlCenter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).BeginInit();
            this.panelControlCaption.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlCenter
            // 
            this.panelControlCenter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlCenter.Controls.Add(this.panelControlCaption);
            this.panelControlCenter.Controls.Add(this.panelControlButtons);
            this.panelControlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlCenter.Location = new System.Drawing.Point(0, 0);
            this.panelControlCenter.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelControlCenter.Name = "panelControlCenter";
            this.panelControlCenter.Size = new System.Drawing.Size(497, 265);
            this.panelControlCenter.TabIndex = 1;
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.simpleButtonCancel);
            this.panelControlButtons.Controls.Add(this.simpleButtonOk);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 205);
            this.panelControlButtons.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new System.Drawing.Size(497, 60);
            this.panelControlButtons.TabIndex = 0;
            this.panelControlButtons.Visible = false;
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(363, 9);
            this.simpleButtonCancel.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(125, 41);
            this.simpleButtonCancel.TabIndex = 1;
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.Click += new System.EventHandler(this.SimpleButtonBack_Click);
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonOk.Location = new System.Drawing.Point(220, 9);
            this.simpleButtonOk.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.Size = new System.Drawing.Size(125, 41);
            this.simpleButtonOk.TabIndex = 0;
            this.simpleButtonOk.Text = "OK";
            this.simpleButtonOk.Click += new System.EventHandler(this.SimpleButtonBack_Click);
            // 
            // panelControlCaption
            // 
            this.panelControlCaption.Appearance.BackColor = System.Drawing.SystemColors.HotTrack;
            this.panelControlCaption.Appearance.Options.UseBackColor = true;
            this.panelControlCaption.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlCaption.Controls.Add(this.labelControlSettingsCaption);
            this.panelControlCaption.Controls.Add(this.simpleButton1);
            this.panelControlCaption.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlCaption.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.panelControlCaption.LookAndFeel.UseDefaultLookAndFeel = false;
            this.panelControlCaption.Location = new System.Drawing.Point(0, 0);
            this.panelControlCaption.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelControlCaption.Name = "panelControlCaption";
            this.panelControlCaption.Size = new System.Drawing.Size(497, 47);
            this.panelControlCaption.TabIndex = 2;
            // 
            // labelControlSettingsCaption
            // 
            this.labelControlSettingsCaption.Appearance.ForeColor = System.Drawing.Color.White;
            this.labelControlSettingsCaption.Appearance.Options.UseForeColor = true;
            this.labelControlSettingsCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlSettingsCaption.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelControlSettingsCaption.Location = new System.Drawing.Point(42, 14);
            this.labelControlSettingsCaption.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelControlSettingsCaption.Name = "labelControlSettingsCaption";
            this.labelControlSettingsCaption.Padding = new System.Windows.Forms.Padding(13, 5, 5, 5);
            this.labelControlSettingsCaption.Size = new System.Drawing.Size(455, 33);
            this.labelControlSettingsCaption.TabIndex = 0;
            this.labelControlSettingsCaption.Text = "Caption";
            // 
            // simpleButton1
            // 
            this.simpleButton1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.simpleButton1.Appearance.Options.UseBackColor = true;
            this.simpleButton1.AppearanceHovered.BackColor = System.Drawing.Color.Transparent;
            this.simpleButton1.AppearanceHovered.Options.UseBackColor = true;
            this.simpleButton1.AppearancePressed.BackColor = System.Drawing.Color.Transparent;
            this.simpleButton1.AppearancePressed.Options.UseBackColor = true;
            this.simpleButton1.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButton1.Dock = System.Windows.Forms.DockStyle.Left;
            this.simpleButton1.ImageOptions.Image = global::Talon.Properties.Resources.backward_32x32;
            this.simpleButton1.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
            this.simpleButton1.Location = new System.Drawing.Point(0, 0);
            this.simpleButton1.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(42, 47);
            this.simpleButton1.TabIndex = 1;
            this.simpleButton1.TabStop = false;
            this.simpleButton1.Click += new System.EventHandler(this.SimpleButtonBack_Click);
            // 
            // ContainerControlWithBackOk
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControlCenter);
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "ContainerControlWithBackOk";
            this.Size = new System.Drawing.Size(497, 265);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlCenter)).EndInit();
            this.panelControlCenter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).EndInit();
            this.panelControlCaption.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
        private DevExpress.XtraEditors.PanelControl panelControlCenter;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOk;
        private DevExpress.XtraEditors.PanelControl panelControlCaption;
        private DevExpress.XtraEditors.LabelControl labelControlSettingsCaption;
        private DevExpress.XtraEditors.SimpleButton simpleButton1;
    }
}
