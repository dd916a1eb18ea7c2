namespace Talon.Controls
{
 partial class ContainerControlWithConfirmCancel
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
       this.panelControlCaption = new DevExpress.XtraEditors.PanelControl();
       this.labelControlSettingsCaption = new DevExpress.XtraEditors.LabelControl();
       this.simpleButtonAccept = new DevExpress.XtraEditors.SimpleButton();
       this.simpleButtonAbort = new DevExpress.XtraEditors.SimpleButton();
       ((System.ComponentModel.ISupportInitialize)(this.panelControlCenter)).BeginInit();
       this.panelControlCenter.SuspendLayout();
       ((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).BeginInit();
       this.panelControlCaption.SuspendLayout();
       this.SuspendLayout();
       // 
       // panelControlCenter
       // 
       this.panelControlCenter.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
       this.panelControlCenter.Controls.Add(this.panelControlCaption);
       this.panelControlCenter.Dock = System.Windows.Forms.DockStyle.Fill;
       this.panelControlCenter.Location = new System.Drawing.Point(0, 0);
       this.panelControlCenter.Margin = new System.Windows.Forms.Padding(5);
       this.panelControlCenter.Name = "panelControlCenter";
       this.panelControlCenter.Size = new System.Drawing.Size(497, 265);
       this.panelControlCenter.TabIndex = 1;
       // 
       // panelControlCaption
       // 
       this.panelControlCaption.Appearance.BackColor = System.Drawing.SystemColors.HotTrack;
       this.panelControlCaption.Appearance.Options.UseBackColor = true;
       this.panelControlCaption.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
       this.panelControlCaption.Controls.Add(this.labelControlSettingsCaption);
       this.panelControlCaption.Controls.Add(this.simpleButtonAccept);
       this.panelControlCaption.Controls.Add(this.simpleButtonAbort);
       this.panelControlCaption.Dock = System.Windows.Forms.DockStyle.Top;
       this.panelControlCaption.Location = new System.Drawing.Point(0, 0);
       this.panelControlCaption.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
       this.panelControlCaption.LookAndFeel.UseDefaultLookAndFeel = false;
       this.panelControlCaption.Margin = new System.Windows.Forms.Padding(5);
       this.panelControlCaption.Name = "panelControlCaption";
       this.panelControlCaption.Size = new System.Drawing.Size(497, 63);
       this.panelControlCaption.TabIndex = 2;
       // 
       // labelControlSettingsCaption
       // 
       this.labelControlSettingsCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 14.25F, System.Drawing.FontStyle.Bold);
       this.labelControlSettingsCaption.Appearance.ForeColor = System.Drawing.Color.White;
       this.labelControlSettingsCaption.Appearance.Options.UseFont = true;
       this.labelControlSettingsCaption.Appearance.Options.UseForeColor = true;
       this.labelControlSettingsCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
       this.labelControlSettingsCaption.Dock = System.Windows.Forms.DockStyle.Bottom;
       this.labelControlSettingsCaption.Location = new System.Drawing.Point(0, 30);
       this.labelControlSettingsCaption.Margin = new System.Windows.Forms.Padding(5);
       this.labelControlSettingsCaption.Name = "labelControlSettingsCaption";
       this.labelControlSettingsCaption.Padding = new System.Windows.Forms.Padding(13, 5, 5, 5);
       this.labelControlSettingsCaption.Size = new System.Drawing.Size(383, 33);
       this.labelControlSettingsCaption.TabIndex = 0;
       this.labelControlSettingsCaption.Text = "Caption";
       // 
       // simpleButtonAccept
       // 
       this.simpleButtonAccept.Appearance.BackColor = System.Drawing.Color.Transparent;
       this.simpleButtonAccept.Appearance.Options.UseBackColor = true;
       this.simpleButtonAccept.AppearanceHovered.BackColor = System.Drawing.Color.Transparent;
       this.simpleButtonAccept.AppearanceHovered.Options.UseBackColor = true;
       this.simpleButtonAccept.AppearancePressed.BackColor = System.Drawing.Color.Transparent;
       this.simpleButtonAccept.AppearancePressed.Options.UseBackColor = true;
       this.simpleButtonAccept.DialogResult = System.Windows.Forms.DialogResult.OK;
       this.simpleButtonAccept.Dock = System.Windows.Forms.DockStyle.Right;
       this.simpleButtonAccept.ImageOptions.Image = global::Talon.Properties.Resources.apply_44x44;
       this.simpleButtonAccept.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopLeft;
       this.simpleButtonAccept.ImageOptions.SvgImageSize = new System.Drawing.Size(40, 40);
       this.simpleButtonAccept.Location = new System.Drawing.Point(383, 0);
       this.simpleButtonAccept.Margin = new System.Windows.Forms.Padding(5);
       this.simpleButtonAccept.Name = "simpleButtonAccept";
       this.simpleButtonAccept.Size = new System.Drawing.Size(42, 63);
       this.simpleButtonAccept.TabIndex = 2;
       this.simpleButtonAccept.TabStop = false;
       this.simpleButtonAccept.Click += new System.EventHandler(this.SimpleButtonAccept_Click);
       // 
       // simpleButtonAbort
       // 
       this.simpleButtonAbort.Appearance.BackColor = System.Drawing.Color.Transparent;
       this.simpleButtonAbort.Appearance.Options.UseBackColor = true;
       this.simpleButtonAbort.AppearanceHovered.BackColor = System.Drawing.Color.Transparent;
       this.simpleButtonAbort.AppearanceHovered.Options.UseBackColor = true;
       this.simpleButtonAbort.AppearancePressed.BackColor = System.Drawing.Color.Transparent;
       this.simpleButtonAbort.AppearancePressed.Options.UseBackColor = true;
       this.simpleButtonAbort.DialogResult = System.Windows.Forms.DialogResult.Cancel;
       this.simpleButtonAbort.Dock = System.Windows.Forms.DockStyle.Right;
       this.simpleButtonAbort.ImageOptions.Image = global::Talon.Properties.Resources.cancel_44x44;
       this.simpleButtonAbort.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.TopRight;
       this.simpleButtonAbort.ImageOptions.SvgImageSize = new System.Drawing.Size(40, 40);
       this.simpleButtonAbort.Location = new System.Drawing.Point(425, 0);
       this.simpleButtonAbort.Margin = new System.Windows.Forms.Padding(5);
       this.simpleButtonAbort.Name = "simpleButtonAbort";
       this.simpleButtonAbort.Size = new System.Drawing.Size(72, 63);
       this.simpleButtonAbort.TabIndex = 1;
       this.simpleButtonAbort.TabStop = false;
       this.simpleButtonAbort.Click += new System.EventHandler(this.SimpleButtonAbort_Click);
       // 
       // ContainerControlWithConfirmCancel
       // 
       this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
       this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
       this.Controls.Add(this.panelControlCenter);
       this.Margin = new System.Windows.Forms.Padding(5);
       this.Name = "ContainerControlWithConfirmCancel";
       this.Size = new System.Drawing.Size(497, 265);
       ((System.ComponentModel.ISupportInitialize)(this.panelControlCenter)).EndInit();
       this.panelControlCenter.ResumeLayout(false);
       ((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).EndInit();
       this.panelControlCaption.ResumeLayout(false);
       this.ResumeLayout(false);

    }

    #endregion

    private DevExpress.XtraEditors.PanelControl panelControlCenter;
    private DevExpress.XtraEditors.PanelControl panelControlCaption;
    private DevExpress.XtraEditors.LabelControl labelControlSettingsCaption;
    private DevExpress.XtraEditors.SimpleButton simpleButtonAbort;
    private DevExpress.XtraEditors.SimpleButton simpleButtonAccept;
 }
}
