namespace Talon.Controls;

partial class SettingContainerListControl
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
        this.xtraScrollableControlMain = new DevExpress.XtraEditors.XtraScrollableControl();
        this.tablePanelMain = new DevExpress.Utils.Layout.TablePanel();
        this.panelControlCaption = new DevExpress.XtraEditors.PanelControl();
        this.labelControlSettingsCaption = new DevExpress.XtraEditors.LabelControl();
        this.xtraScrollableControlMain.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this.tablePanelMain)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).BeginInit();
        this.panelControlCaption.SuspendLayout();
        this.SuspendLayout();
        // 
        // xtraScrollableControlMain
        // 
        this.xtraScrollableControlMain.AllowTouchScroll = true;
        this.xtraScrollableControlMain.Appearance.BackColor = System.Drawing.SystemColors.ControlDarkDark;
        this.xtraScrollableControlMain.Appearance.Options.UseBackColor = true;
        this.xtraScrollableControlMain.Controls.Add(this.tablePanelMain);
        this.xtraScrollableControlMain.Dock = System.Windows.Forms.DockStyle.Fill;
        this.xtraScrollableControlMain.Location = new System.Drawing.Point(0, 47);
        this.xtraScrollableControlMain.Margin = new System.Windows.Forms.Padding(5);
        this.xtraScrollableControlMain.Name = "xtraScrollableControlMain";
        this.xtraScrollableControlMain.Size = new System.Drawing.Size(250, 218);
        this.xtraScrollableControlMain.TabIndex = 1;
        // 
        // tablePanelMain
        // 
        this.tablePanelMain.Appearance.BackColor = System.Drawing.Color.Red;
        this.tablePanelMain.Appearance.Options.UseBackColor = true;
        this.tablePanelMain.AutoSize = true;
        this.tablePanelMain.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 55F)});
        this.tablePanelMain.Dock = System.Windows.Forms.DockStyle.Top;
        this.tablePanelMain.Location = new System.Drawing.Point(0, 0);
        this.tablePanelMain.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
        this.tablePanelMain.LookAndFeel.UseDefaultLookAndFeel = false;
        this.tablePanelMain.Name = "tablePanelMain";
        this.tablePanelMain.Padding = new System.Windows.Forms.Padding(5);
        this.tablePanelMain.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F)});
        this.tablePanelMain.Size = new System.Drawing.Size(250, 20);
        this.tablePanelMain.TabIndex = 1;
        // 
        // panelControlCaption
        // 
        this.panelControlCaption.Appearance.BackColor = System.Drawing.SystemColors.HotTrack;
        this.panelControlCaption.Appearance.Options.UseBackColor = true;
        this.panelControlCaption.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
        this.panelControlCaption.Controls.Add(this.labelControlSettingsCaption);
        this.panelControlCaption.Dock = System.Windows.Forms.DockStyle.Top;
        this.panelControlCaption.Location = new System.Drawing.Point(0, 0);
        this.panelControlCaption.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
        this.panelControlCaption.LookAndFeel.UseDefaultLookAndFeel = false;
        this.panelControlCaption.Margin = new System.Windows.Forms.Padding(5);
        this.panelControlCaption.Name = "panelControlCaption";
        this.panelControlCaption.Size = new System.Drawing.Size(250, 47);
        this.panelControlCaption.TabIndex = 1;
        this.panelControlCaption.Visible = false;
        // 
        // labelControlSettingsCaption
        // 
        this.labelControlSettingsCaption.Appearance.ForeColor = System.Drawing.Color.White;
        this.labelControlSettingsCaption.Appearance.Options.UseForeColor = true;
        this.labelControlSettingsCaption.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
        this.labelControlSettingsCaption.Dock = System.Windows.Forms.DockStyle.Bottom;
        this.labelControlSettingsCaption.Location = new System.Drawing.Point(0, 14);
        this.labelControlSettingsCaption.Margin = new System.Windows.Forms.Padding(5);
        this.labelControlSettingsCaption.Name = "labelControlSettingsCaption";
        this.labelControlSettingsCaption.Padding = new System.Windows.Forms.Padding(13, 5, 5, 5);
        this.labelControlSettingsCaption.Size = new System.Drawing.Size(250, 33);
        this.labelControlSettingsCaption.TabIndex = 0;
        this.labelControlSettingsCaption.Text = "Caption";
        // 
        // SettingContainerListControl
        // 
        this.Appearance.BackColor = System.Drawing.SystemColors.AppWorkspace;
        this.Appearance.Options.UseBackColor = true;
        this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.xtraScrollableControlMain);
        this.Controls.Add(this.panelControlCaption);
        this.Margin = new System.Windows.Forms.Padding(5);
        this.Name = "SettingContainerListControl";
        this.Size = new System.Drawing.Size(250, 265);
        this.Load += new System.EventHandler(this.SettingContainerListControl_Load);
        this.Resize += new System.EventHandler(this.SettingsListControl_Resize);
        this.xtraScrollableControlMain.ResumeLayout(false);
        this.xtraScrollableControlMain.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this.tablePanelMain)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).EndInit();
        this.panelControlCaption.ResumeLayout(false);
        this.ResumeLayout(false);

    }

    #endregion

    private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControlMain;
    private DevExpress.XtraEditors.PanelControl panelControlCaption;
    private DevExpress.XtraEditors.LabelControl labelControlSettingsCaption;
    private DevExpress.Utils.Layout.TablePanel tablePanelMain;
}
