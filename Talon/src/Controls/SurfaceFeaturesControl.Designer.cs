namespace Talon.Controls
{
    partial class SurfaceFeaturesControl
    {
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonAddNewFeature;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem removeToolStripMenuItem;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCharacterMap;
        private DevExpress.XtraEditors.SimpleButton simpleButtonDelete;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SurfaceFeaturesControl));
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonDelete = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCharacterMap = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonAddNewFeature = new DevExpress.XtraEditors.SimpleButton();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.removeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.simpleButtonDelete);
            this.panelControlButtons.Controls.Add(this.simpleButtonCharacterMap);
            this.panelControlButtons.Controls.Add(this.simpleButtonAddNewFeature);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 0);
            this.panelControlButtons.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new System.Drawing.Size(807, 52);
            this.panelControlButtons.TabIndex = 0;
            // 
            // simpleButtonDelete
            // 
            this.simpleButtonDelete.AllowFocus = false;
            this.simpleButtonDelete.Dock = System.Windows.Forms.DockStyle.Left;
            this.simpleButtonDelete.Enabled = false;
            this.simpleButtonDelete.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("simpleButtonDelete.ImageOptions.Image")));
            this.simpleButtonDelete.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonDelete.Location = new System.Drawing.Point(128, 2);
            this.simpleButtonDelete.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.simpleButtonDelete.LookAndFeel.UseDefaultLookAndFeel = false;
            this.simpleButtonDelete.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.simpleButtonDelete.Name = "simpleButtonDelete";
            this.simpleButtonDelete.Size = new System.Drawing.Size(63, 48);
            this.simpleButtonDelete.TabIndex = 2;
            this.simpleButtonDelete.ToolTip = "Deletes the selected surface feature";
            this.simpleButtonDelete.Click += new System.EventHandler(this.simpleButtonDelete_Click);
            // 
            // simpleButtonCharacterMap
            // 
            this.simpleButtonCharacterMap.AllowFocus = false;
            this.simpleButtonCharacterMap.Dock = System.Windows.Forms.DockStyle.Left;
            this.simpleButtonCharacterMap.ImageOptions.Image = global::Talon.Properties.Resources.label_32x32;
            this.simpleButtonCharacterMap.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonCharacterMap.Location = new System.Drawing.Point(65, 2);
            this.simpleButtonCharacterMap.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.simpleButtonCharacterMap.LookAndFeel.UseDefaultLookAndFeel = false;
            this.simpleButtonCharacterMap.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.simpleButtonCharacterMap.Name = "simpleButtonCharacterMap";
            this.simpleButtonCharacterMap.Size = new System.Drawing.Size(63, 48);
            this.simpleButtonCharacterMap.TabIndex = 1;
            this.simpleButtonCharacterMap.ToolTip = "Displays the character map";
            this.simpleButtonCharacterMap.Visible = false;
            this.simpleButtonCharacterMap.Click += new System.EventHandler(this.SimpleButtonCharacterMap_Click);
            // 
            // simpleButtonAddNewFeature
            // 
            this.simpleButtonAddNewFeature.AllowFocus = false;
            this.simpleButtonAddNewFeature.Dock = System.Windows.Forms.DockStyle.Left;
            this.simpleButtonAddNewFeature.ImageOptions.Image = global::Talon.Properties.Resources.add_32x32;
            this.simpleButtonAddNewFeature.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonAddNewFeature.Location = new System.Drawing.Point(2, 2);
            this.simpleButtonAddNewFeature.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.simpleButtonAddNewFeature.LookAndFeel.UseDefaultLookAndFeel = false;
            this.simpleButtonAddNewFeature.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.simpleButtonAddNewFeature.Name = "simpleButtonAddNewFeature";
            this.simpleButtonAddNewFeature.Size = new System.Drawing.Size(63, 48);
            this.simpleButtonAddNewFeature.TabIndex = 0;
            this.simpleButtonAddNewFeature.Click += new System.EventHandler(this.SimpleButtonAddNewFeature_Click);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.removeToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(118, 26);
            // 
            // removeToolStripMenuItem
            // 
            this.removeToolStripMenuItem.Name = "removeToolStripMenuItem";
            this.removeToolStripMenuItem.Size = new System.Drawing.Size(117, 22);
            this.removeToolStripMenuItem.Text = "Remove";
            this.removeToolStripMenuItem.Click += new System.EventHandler(this.RemoveToolStripMenuItem_Click);
            // 
            // SurfaceFeaturesControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControlButtons);
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "SurfaceFeaturesControl";
            this.Size = new System.Drawing.Size(807, 479);
            this.Load += new System.EventHandler(this.SurfaceFeaturesControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
