namespace Talon.Controls
{
    partial class NewProjectControl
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
            this.panelControlProjectNameEdit = new DevExpress.XtraEditors.PanelControl();
            this.labelProjectName = new DevExpress.XtraEditors.LabelControl();
            this.textEditProjectName = new DevExpress.XtraEditors.TextEdit();
            this.labelPath = new DevExpress.XtraEditors.LabelControl();
            this.labelFullPath = new DevExpress.XtraEditors.LabelControl();
            this.buttonCreate = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlProjectNameEdit)).BeginInit();
            this.panelControlProjectNameEdit.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditProjectName.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlProjectNameEdit
            // 
            this.panelControlProjectNameEdit.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.panelControlProjectNameEdit.Controls.Add(this.labelProjectName);
            this.panelControlProjectNameEdit.Controls.Add(this.textEditProjectName);
            this.panelControlProjectNameEdit.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControlProjectNameEdit.Location = new System.Drawing.Point(0, 0);
            this.panelControlProjectNameEdit.Name = "panelControlProjectNameEdit";
            this.panelControlProjectNameEdit.Size = new System.Drawing.Size(571, 55);
            this.panelControlProjectNameEdit.TabIndex = 14;
            // 
            // labelProjectName
            // 
            this.labelProjectName.Location = new System.Drawing.Point(3, 20);
            this.labelProjectName.Name = "labelProjectName";
            this.labelProjectName.Size = new System.Drawing.Size(67, 13);
            this.labelProjectName.TabIndex = 1;
            this.labelProjectName.Text = "Project name:";
            // 
            // textEditProjectName
            // 
            this.textEditProjectName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textEditProjectName.Location = new System.Drawing.Point(78, 16);
            this.textEditProjectName.Name = "textEditProjectName";
            this.textEditProjectName.Properties.Padding = new System.Windows.Forms.Padding(3, 3, 3, 3);
            this.textEditProjectName.Size = new System.Drawing.Size(481, 26);
            this.textEditProjectName.TabIndex = 0;
            this.textEditProjectName.EditValueChanged += new System.EventHandler(this.TextEditProjectName_EditValueChanged);
            // 
            // labelPath
            // 
            this.labelPath.Location = new System.Drawing.Point(5, 64);
            this.labelPath.Name = "labelPath";
            this.labelPath.Size = new System.Drawing.Size(63, 13);
            this.labelPath.TabIndex = 15;
            this.labelPath.Text = "Project path:";
            // 
            // labelFullPath
            // 
            this.labelFullPath.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelFullPath.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelFullPath.Location = new System.Drawing.Point(78, 61);
            this.labelFullPath.Name = "labelFullPath";
            this.labelFullPath.Padding = new System.Windows.Forms.Padding(3);
            this.labelFullPath.Size = new System.Drawing.Size(409, 19);
            this.labelFullPath.TabIndex = 16;
            this.labelFullPath.Text = "-";
            // 
            // buttonCreate
            // 
            this.buttonCreate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonCreate.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonCreate.Enabled = false;
            this.buttonCreate.Location = new System.Drawing.Point(358, 276);
            this.buttonCreate.Name = "buttonCreate";
            this.buttonCreate.Size = new System.Drawing.Size(102, 29);
            this.buttonCreate.TabIndex = 9;
            this.buttonCreate.Text = "Create";
            this.buttonCreate.Click += new System.EventHandler(this.ButtonCreate_Click);
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(466, 276);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(102, 29);
            this.simpleButtonCancel.TabIndex = 9;
            this.simpleButtonCancel.Text = "Cancel";
            this.simpleButtonCancel.Click += new System.EventHandler(this.ButtonCreate_Click);
            // 
            // NewProjectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.buttonCreate);
            this.Controls.Add(this.labelPath);
            this.Controls.Add(this.labelFullPath);
            this.Controls.Add(this.panelControlProjectNameEdit);
            this.Name = "NewProjectControl";
            this.Size = new System.Drawing.Size(571, 308);
            this.Load += new System.EventHandler(this.NewProjectControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlProjectNameEdit)).EndInit();
            this.panelControlProjectNameEdit.ResumeLayout(false);
            this.panelControlProjectNameEdit.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.textEditProjectName.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private DevExpress.XtraEditors.PanelControl panelControlProjectNameEdit;
        private DevExpress.XtraEditors.LabelControl labelProjectName;
        private DevExpress.XtraEditors.TextEdit textEditProjectName;
        private DevExpress.XtraEditors.LabelControl labelPath;
        private DevExpress.XtraEditors.LabelControl labelFullPath;
        private DevExpress.XtraEditors.SimpleButton buttonCreate;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
    }
}
