namespace Talon.Controls
{
    partial class SwathListWithHandlingControl
    {
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private Talon.Controls.SwathListControl swathListControl1;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOpen;
        private DevExpress.XtraEditors.SimpleButton simpleButtonDelete;
        private DevExpress.XtraEditors.SimpleButton simpleButtonClose;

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
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.swathListControl1 = new Talon.Controls.SwathListControl();
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonOpen = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonDelete = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonClose = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.FontSizeDelta = 4;
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            this.labelControlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTitle.Location = new System.Drawing.Point(0, 0);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlTitle.Size = new System.Drawing.Size(530, 29);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "Swath list";
            // 
            // swathListControl1
            // 
            this.swathListControl1.ColumnWidth = 300;
            this.swathListControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.swathListControl1.Location = new System.Drawing.Point(0, 29);
            this.swathListControl1.MultiColumn = true;
            this.swathListControl1.Name = "swathListControl1";
            this.swathListControl1.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.swathListControl1.Size = new System.Drawing.Size(530, 399);
            this.swathListControl1.TabIndex = 1;
            this.swathListControl1.SelectedIndexChanged += new System.EventHandler(this.SwathListControl1_SelectedIndexChanged);
            this.swathListControl1.SwathSelectedEvent += new System.EventHandler<RaptorData.SwathInfo>(this.SwathListControl1_SwathSelectedEvent);
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.simpleButtonClose);
            this.panelControlButtons.Controls.Add(this.simpleButtonDelete);
            this.panelControlButtons.Controls.Add(this.simpleButtonOpen);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 428);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new System.Drawing.Size(530, 40);
            this.panelControlButtons.TabIndex = 2;
            // 
            // simpleButtonOpen
            // 
            this.simpleButtonOpen.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.simpleButtonOpen.Enabled = false;
            this.simpleButtonOpen.Location = new System.Drawing.Point(209, 5);
            this.simpleButtonOpen.Name = "simpleButtonOpen";
            this.simpleButtonOpen.Size = new System.Drawing.Size(100, 30);
            this.simpleButtonOpen.TabIndex = 0;
            this.simpleButtonOpen.Text = "Open swath";
            this.simpleButtonOpen.Click += new System.EventHandler(this.SimpleButtonOpen_Click);
            // 
            // simpleButtonDelete
            // 
            this.simpleButtonDelete.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.simpleButtonDelete.Enabled = false;
            this.simpleButtonDelete.Location = new System.Drawing.Point(315, 5);
            this.simpleButtonDelete.Name = "simpleButtonDelete";
            this.simpleButtonDelete.Size = new System.Drawing.Size(100, 30);
            this.simpleButtonDelete.TabIndex = 1;
            this.simpleButtonDelete.Text = "Delete swaths";
            this.simpleButtonDelete.Click += new System.EventHandler(this.SimpleButtonDelete_Click);
            // 
            // simpleButtonClose
            // 
            this.simpleButtonClose.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right;
            this.simpleButtonClose.Location = new System.Drawing.Point(421, 5);
            this.simpleButtonClose.Name = "simpleButtonClose";
            this.simpleButtonClose.Size = new System.Drawing.Size(100, 30);
            this.simpleButtonClose.TabIndex = 2;
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.Click += new System.EventHandler(this.SimpleButtonClose_Click);
            // 
            // SwathListWithHandlingControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.swathListControl1);
            this.Controls.Add(this.panelControlButtons);
            this.Controls.Add(this.labelControlTitle);
            this.Name = "SwathListWithHandlingControl";
            this.Size = new System.Drawing.Size(530, 468);
            this.VisibleChanged += new System.EventHandler(this.SwathListWithHandlingControl_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
