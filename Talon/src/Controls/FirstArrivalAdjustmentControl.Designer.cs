namespace Talon.Controls
{
  partial class FirstArrivalAdjustmentControl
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

    #region Component Designer generated code

    private void InitializeComponent()
    {
      this.simpleButtonDecreaseSmall = new DevExpress.XtraEditors.SimpleButton();
      this.simpleButtonIncreaseSmall = new DevExpress.XtraEditors.SimpleButton();
      this.labelControlSignalPosition = new DevExpress.XtraEditors.LabelControl();
      this.simpleButtonIncreaseLarge = new DevExpress.XtraEditors.SimpleButton();
      this.simpleButtonDecreaseLarge = new DevExpress.XtraEditors.SimpleButton();
      this.SuspendLayout();
      // 
      // simpleButtonDecreaseSmall
      // 
      this.simpleButtonDecreaseSmall.AllowFocus = false;
      this.simpleButtonDecreaseSmall.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseSmall.Appearance.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseSmall.Appearance.Options.UseBackColor = true;
      this.simpleButtonDecreaseSmall.Appearance.Options.UseBorderColor = true;
      this.simpleButtonDecreaseSmall.AppearanceDisabled.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseSmall.AppearanceDisabled.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseSmall.AppearanceDisabled.Options.UseBackColor = true;
      this.simpleButtonDecreaseSmall.AppearanceDisabled.Options.UseBorderColor = true;
      this.simpleButtonDecreaseSmall.Dock = System.Windows.Forms.DockStyle.Left;
      this.simpleButtonDecreaseSmall.Enabled = false;
      this.simpleButtonDecreaseSmall.ImageOptions.Image = global::Talon.Properties.Resources.remove_32x32;
      this.simpleButtonDecreaseSmall.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.simpleButtonDecreaseSmall.Location = new System.Drawing.Point(159, 0);
      this.simpleButtonDecreaseSmall.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
      this.simpleButtonDecreaseSmall.LookAndFeel.UseDefaultLookAndFeel = false;
      this.simpleButtonDecreaseSmall.Name = "simpleButtonDecreaseSmall";
      this.simpleButtonDecreaseSmall.Size = new System.Drawing.Size(22, 21);
      this.simpleButtonDecreaseSmall.TabIndex = 11;
      this.simpleButtonDecreaseSmall.TabStop = false;
      this.simpleButtonDecreaseSmall.Click += new System.EventHandler(this.SimpleButtonChangeSignalPosition_Click);
      this.simpleButtonDecreaseSmall.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseDown);
      this.simpleButtonDecreaseSmall.MouseLeave += new System.EventHandler(this.SimpleButtonSignalPosition_MouseLeave);
      this.simpleButtonDecreaseSmall.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseUp);
      // 
      // simpleButtonIncreaseSmall
      // 
      this.simpleButtonIncreaseSmall.AllowFocus = false;
      this.simpleButtonIncreaseSmall.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseSmall.Appearance.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseSmall.Appearance.Options.UseBackColor = true;
      this.simpleButtonIncreaseSmall.Appearance.Options.UseBorderColor = true;
      this.simpleButtonIncreaseSmall.AppearanceDisabled.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseSmall.AppearanceDisabled.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseSmall.AppearanceDisabled.Options.UseBackColor = true;
      this.simpleButtonIncreaseSmall.AppearanceDisabled.Options.UseBorderColor = true;
      this.simpleButtonIncreaseSmall.Dock = System.Windows.Forms.DockStyle.Left;
      this.simpleButtonIncreaseSmall.Enabled = false;
      this.simpleButtonIncreaseSmall.ImageOptions.Image = global::Talon.Properties.Resources.add_32x32;
      this.simpleButtonIncreaseSmall.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.simpleButtonIncreaseSmall.Location = new System.Drawing.Point(137, 0);
      this.simpleButtonIncreaseSmall.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
      this.simpleButtonIncreaseSmall.LookAndFeel.UseDefaultLookAndFeel = false;
      this.simpleButtonIncreaseSmall.Name = "simpleButtonIncreaseSmall";
      this.simpleButtonIncreaseSmall.Size = new System.Drawing.Size(22, 21);
      this.simpleButtonIncreaseSmall.TabIndex = 10;
      this.simpleButtonIncreaseSmall.TabStop = false;
      this.simpleButtonIncreaseSmall.Click += new System.EventHandler(this.SimpleButtonChangeSignalPosition_Click);
      this.simpleButtonIncreaseSmall.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseDown);
      this.simpleButtonIncreaseSmall.MouseLeave += new System.EventHandler(this.SimpleButtonSignalPosition_MouseLeave);
      this.simpleButtonIncreaseSmall.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseUp);
      // 
      // labelControlSignalPosition
      // 
      this.labelControlSignalPosition.Appearance.Options.UseTextOptions = true;
      this.labelControlSignalPosition.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.labelControlSignalPosition.AppearanceHovered.Options.UseTextOptions = true;
      this.labelControlSignalPosition.AppearanceHovered.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.labelControlSignalPosition.AppearancePressed.Options.UseTextOptions = true;
      this.labelControlSignalPosition.AppearancePressed.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.labelControlSignalPosition.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
      this.labelControlSignalPosition.Dock = System.Windows.Forms.DockStyle.Left;
      this.labelControlSignalPosition.Location = new System.Drawing.Point(0, 0);
      this.labelControlSignalPosition.Name = "labelControlSignalPosition";
      this.labelControlSignalPosition.Size = new System.Drawing.Size(115, 21);
      this.labelControlSignalPosition.TabIndex = 9;
      this.labelControlSignalPosition.Text = "First arrival adjustment";
      // 
      // simpleButtonIncreaseLarge
      // 
      this.simpleButtonIncreaseLarge.AllowFocus = false;
      this.simpleButtonIncreaseLarge.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseLarge.Appearance.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseLarge.Appearance.Options.UseBackColor = true;
      this.simpleButtonIncreaseLarge.Appearance.Options.UseBorderColor = true;
      this.simpleButtonIncreaseLarge.AppearanceDisabled.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseLarge.AppearanceDisabled.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonIncreaseLarge.AppearanceDisabled.Options.UseBackColor = true;
      this.simpleButtonIncreaseLarge.AppearanceDisabled.Options.UseBorderColor = true;
      this.simpleButtonIncreaseLarge.Dock = System.Windows.Forms.DockStyle.Left;
      this.simpleButtonIncreaseLarge.Enabled = false;
      this.simpleButtonIncreaseLarge.ImageOptions.Image = global::Talon.Properties.Resources.add_largestep_32x32;
      this.simpleButtonIncreaseLarge.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.simpleButtonIncreaseLarge.Location = new System.Drawing.Point(115, 0);
      this.simpleButtonIncreaseLarge.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
      this.simpleButtonIncreaseLarge.LookAndFeel.UseDefaultLookAndFeel = false;
      this.simpleButtonIncreaseLarge.Name = "simpleButtonIncreaseLarge";
      this.simpleButtonIncreaseLarge.Size = new System.Drawing.Size(22, 21);
      this.simpleButtonIncreaseLarge.TabIndex = 12;
      this.simpleButtonIncreaseLarge.TabStop = false;
      this.simpleButtonIncreaseLarge.Click += new System.EventHandler(this.SimpleButtonChangeSignalPosition_Click);
      this.simpleButtonIncreaseLarge.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseDown);
      this.simpleButtonIncreaseLarge.MouseLeave += new System.EventHandler(this.SimpleButtonSignalPosition_MouseLeave);
      this.simpleButtonIncreaseLarge.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseUp);
      // 
      // simpleButtonDecreaseLarge
      // 
      this.simpleButtonDecreaseLarge.AllowFocus = false;
      this.simpleButtonDecreaseLarge.Appearance.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseLarge.Appearance.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseLarge.Appearance.Options.UseBackColor = true;
      this.simpleButtonDecreaseLarge.Appearance.Options.UseBorderColor = true;
      this.simpleButtonDecreaseLarge.AppearanceDisabled.BackColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseLarge.AppearanceDisabled.BorderColor = System.Drawing.Color.Transparent;
      this.simpleButtonDecreaseLarge.AppearanceDisabled.Options.UseBackColor = true;
      this.simpleButtonDecreaseLarge.AppearanceDisabled.Options.UseBorderColor = true;
      this.simpleButtonDecreaseLarge.Dock = System.Windows.Forms.DockStyle.Left;
      this.simpleButtonDecreaseLarge.Enabled = false;
      this.simpleButtonDecreaseLarge.ImageOptions.Image = global::Talon.Properties.Resources.remove_largestep_32x32;
      this.simpleButtonDecreaseLarge.ImageOptions.Location = DevExpress.XtraEditors.ImageLocation.MiddleCenter;
      this.simpleButtonDecreaseLarge.Location = new System.Drawing.Point(181, 0);
      this.simpleButtonDecreaseLarge.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
      this.simpleButtonDecreaseLarge.LookAndFeel.UseDefaultLookAndFeel = false;
      this.simpleButtonDecreaseLarge.Name = "simpleButtonDecreaseLarge";
      this.simpleButtonDecreaseLarge.Size = new System.Drawing.Size(22, 21);
      this.simpleButtonDecreaseLarge.TabIndex = 13;
      this.simpleButtonDecreaseLarge.TabStop = false;
      this.simpleButtonDecreaseLarge.Click += new System.EventHandler(this.SimpleButtonChangeSignalPosition_Click);
      this.simpleButtonDecreaseLarge.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseDown);
      this.simpleButtonDecreaseLarge.MouseLeave += new System.EventHandler(this.SimpleButtonSignalPosition_MouseLeave);
      this.simpleButtonDecreaseLarge.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SimpleButtonSignalPosition_MouseUp);
      // 
      // FirstArrivalAdjustmentControl
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.Controls.Add(this.simpleButtonDecreaseLarge);
      this.Controls.Add(this.simpleButtonDecreaseSmall);
      this.Controls.Add(this.simpleButtonIncreaseSmall);
      this.Controls.Add(this.simpleButtonIncreaseLarge);
      this.Controls.Add(this.labelControlSignalPosition);
      this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
      this.Name = "FirstArrivalAdjustmentControl";
      this.Size = new System.Drawing.Size(210, 21);
      this.Load += new System.EventHandler(this.FirstArrivalAdjustmentControl_Load);
      this.ResumeLayout(false);
    }

    #endregion

    private DevExpress.XtraEditors.SimpleButton simpleButtonDecreaseSmall;
    private DevExpress.XtraEditors.SimpleButton simpleButtonIncreaseSmall;
    private DevExpress.XtraEditors.LabelControl labelControlSignalPosition;
    private DevExpress.XtraEditors.SimpleButton simpleButtonIncreaseLarge;
    private DevExpress.XtraEditors.SimpleButton simpleButtonDecreaseLarge;
  }
}
