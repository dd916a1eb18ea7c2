namespace Talon.Controls
{
    partial class OpenProjectControl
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
            this.panelControlProjectNameReadOnly = new DevExpress.XtraEditors.PanelControl();
            this.labelControlProjectNameValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelFullPath = new DevExpress.XtraEditors.LabelControl();
            this.labelPath = new DevExpress.XtraEditors.LabelControl();
            this.buttonOpen = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlProjectInfoValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlProjectInfoTitle = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.simpleButtonBrowse = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlProjectNameReadOnly)).BeginInit();
            this.panelControlProjectNameReadOnly.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlProjectNameReadOnly
            // 
            this.panelControlProjectNameReadOnly.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlProjectNameReadOnly.Controls.Add(this.labelControlProjectNameValue);
            this.panelControlProjectNameReadOnly.Controls.Add(this.labelControl1);
            this.panelControlProjectNameReadOnly.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlProjectNameReadOnly.Location = new System.Drawing.Point(0, 0);
            this.panelControlProjectNameReadOnly.Name = "panelControlProjectNameReadOnly";
            this.panelControlProjectNameReadOnly.Size = new System.Drawing.Size(514, 53);
            this.panelControlProjectNameReadOnly.TabIndex = 15;
            // 
            // labelControlProjectNameValue
            // 
            this.labelControlProjectNameValue.Location = new System.Drawing.Point(78, 22);
            this.labelControlProjectNameValue.Name = "labelControlProjectNameValue";
            this.labelControlProjectNameValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlProjectNameValue.TabIndex = 2;
            this.labelControlProjectNameValue.Text = "-";
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(5, 22);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(67, 13);
            this.labelControl1.TabIndex = 1;
            this.labelControl1.Text = "Project name:";
            // 
            // labelFullPath
            // 
            this.labelFullPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFullPath.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelFullPath.Location = new System.Drawing.Point(78, 56);
            this.labelFullPath.Name = "labelFullPath";
            this.labelFullPath.Padding = new System.Windows.Forms.Padding(3);
            this.labelFullPath.Size = new System.Drawing.Size(404, 19);
            this.labelFullPath.TabIndex = 16;
            this.labelFullPath.Text = "-";
            // 
            // labelPath
            // 
            this.labelPath.Location = new System.Drawing.Point(5, 59);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new System.Drawing.Size(63, 13);
            this.labelPath.TabIndex = 17;
            this.labelPath.Text = "Project path:";
            // 
            // buttonOpen
            // 
            this.buttonOpen.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonOpen.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOpen.Enabled = false;
            this.buttonOpen.Location = new System.Drawing.Point(297, 253);
            this.buttonOpen.Name = "buttonOpen";
            this.buttonOpen.Size = new System.Drawing.Size(102, 29);
            this.buttonOpen.TabIndex = 19;
            this.buttonOpen.Text = "Open";
            this.buttonOpen.Click += new System.EventHandler(this.ButtonOpen_Click);
            // 
            // labelControlProjectInfoValue
            // 
            this.labelControlProjectInfoValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelControlProjectInfoValue.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlProjectInfoValue.Location = new System.Drawing.Point(78, 81);
            this.labelControlProjectInfoValue.Name = "labelControlProjectInfoValue";
            this.labelControlProjectInfoValue.Padding = new System.Windows.Forms.Padding(3);
            this.labelControlProjectInfoValue.Size = new System.Drawing.Size(282, 19);
            this.labelControlProjectInfoValue.TabIndex = 21;
            this.labelControlProjectInfoValue.Text = "-";
            // 
            // labelControlProjectInfoTitle
            // 
            this.labelControlProjectInfoTitle.Location = new System.Drawing.Point(5, 84);
            this.labelControlProjectInfoTitle.Name = "labelControlProjectInfoTitle";
            this.labelControlProjectInfoTitle.Size = new System.Drawing.Size(59, 13);
            this.labelControlProjectInfoTitle.TabIndex = 20;
            this.labelControlProjectInfoTitle.Text = "Project info:";
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(409, 253);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(102, 29);
            this.simpleButtonCancel.TabIndex = 19;
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.Click += new System.EventHandler(this.ButtonOpen_Click);
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1_RunWorkerCompleted);
            // 
            // simpleButtonBrowse
            // 
            this.simpleButtonBrowse.DialogResult = System.Windows.Forms.DialogResult.None;
            this.simpleButtonBrowse.ImageOptions.Image = global::Talon.Properties.Resources.open2_32x321;
            this.simpleButtonBrowse.Location = new System.Drawing.Point(5, 115);
            this.simpleButtonBrowse.Name = "simpleButtonBrowse";
            this.simpleButtonBrowse.Size = new System.Drawing.Size(273, 50);
            this.simpleButtonBrowse.TabIndex = 19;
            this.simpleButtonBrowse.Text = "Browse";
            this.simpleButtonBrowse.Click += new System.EventHandler(this.SimpleButtonBrowse_Click);
            // 
            // OpenProjectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControlProjectInfoValue);
            this.Controls.Add(this.labelControlProjectInfoTitle);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonBrowse);
            this.Controls.Add(this.buttonOpen);
            this.Controls.Add(this.labelPath);
            this.Controls.Add(this.labelFullPath);
            this.Controls.Add(this.panelControlProjectNameReadOnly);
            this.Name = "OpenProjectControl";
            this.Size = new System.Drawing.Size(514, 285);
            this.Load += new System.EventHandler(this.OpenProjectControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlProjectNameReadOnly)).EndInit();
            this.panelControlProjectNameReadOnly.ResumeLayout(false);
            this.panelControlProjectNameReadOnly.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControlProjectNameReadOnly;
        private DevExpress.XtraEditors.LabelControl labelControlProjectNameValue;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.LabelControl labelFullPath;
        private DevExpress.XtraEditors.LabelControl labelPath;
        private DevExpress.XtraEditors.SimpleButton buttonOpen;
        private DevExpress.XtraEditors.LabelControl labelControlProjectInfoValue;
        private DevExpress.XtraEditors.LabelControl labelControlProjectInfoTitle;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonBrowse;
    }
}
