using DevExpress.XtraEditors;
namespace Talon.Controls {
  partial class SettingWithOnOffControl {
    /// <summary> 
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary> 
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing) {
      if(disposing && (components != null)) {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      labelControlTitle = new LabelControl();
      toggleSwitch1 = new DevExpress.XtraEditors.ToggleSwitch();
      ((System.ComponentModel.ISupportInitialize)toggleSwitch1.Properties).BeginInit();
      SuspendLayout();
      // 
      // labelControlTitle
      // 
      labelControlTitle.Appearance.Options.UseTextOptions = true;
      labelControlTitle.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      labelControlTitle.AppearanceDisabled.Options.UseTextOptions = true;
      labelControlTitle.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      labelControlTitle.AppearanceHovered.Options.UseTextOptions = true;
      labelControlTitle.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      labelControlTitle.AppearancePressed.Options.UseTextOptions = true;
      labelControlTitle.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
      labelControlTitle.Dock = System.Windows.Forms.DockStyle.Top;
      labelControlTitle.Location = new System.Drawing.Point(0, 0);
      labelControlTitle.Name = "labelControlTitle";
      labelControlTitle.Size = new System.Drawing.Size(372, 13);
      labelControlTitle.TabIndex = 2;
      labelControlTitle.Text = "labelControl1";
      // 
      // toggleSwitch1
      // 
      toggleSwitch1.Anchor = System.Windows.Forms.AnchorStyles.None;
      toggleSwitch1.Location = new System.Drawing.Point(151, 18);
      toggleSwitch1.Name = "toggleSwitch1";
      toggleSwitch1.Properties.OffText = "Off";
      toggleSwitch1.Properties.OnText = "On";
      toggleSwitch1.Size = new System.Drawing.Size(70, 18);
      toggleSwitch1.TabIndex = 3;
      toggleSwitch1.Toggled += ToggleSwitch1_Toggled;
      // 
      // SettingWithOnOffControl
      // 
      AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      Controls.Add(toggleSwitch1);
      Controls.Add(labelControlTitle);
      Name = "SettingWithOnOffControl";
      Size = new System.Drawing.Size(372, 39);
      Load += SettingWithUpDownControl_Load;
      ((System.ComponentModel.ISupportInitialize)toggleSwitch1.Properties).EndInit();
      ResumeLayout(false);
    }

    #endregion
    private LabelControl labelControlTitle;
    private ToggleSwitch toggleSwitch1;
  }
}
