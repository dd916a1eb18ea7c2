namespace CommonControls
{
    partial class SetReceiverIdForm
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

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlReceiverType = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.lookUpEditReceiverType = new DevExpress.XtraEditors.LookUpEdit();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlInfo = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditReceiverType.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlReceiverType
            // 
            this.labelControlReceiverType.Location = new System.Drawing.Point(20, 65);
            this.labelControlReceiverType.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlReceiverType.Name = "labelControlReceiverType";
            this.labelControlReceiverType.Size = new System.Drawing.Size(120, 23);
            this.labelControlReceiverType.TabIndex = 0;
            this.labelControlReceiverType.Text = "Receiver type:";
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonOk.Enabled = false;
            this.simpleButtonOk.Location = new System.Drawing.Point(44, 100);
            this.simpleButtonOk.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.Size = new System.Drawing.Size(212, 41);
            this.simpleButtonOk.TabIndex = 2;
            this.simpleButtonOk.Text = "OK";
            this.simpleButtonOk.Click += new System.EventHandler(this.SimpleButtonOk_Click);
            // 
            // lookUpEditReceiverType
            // 
            this.lookUpEditReceiverType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lookUpEditReceiverType.Location = new System.Drawing.Point(180, 60);
            this.lookUpEditReceiverType.Margin = new System.Windows.Forms.Padding(5);
            this.lookUpEditReceiverType.Name = "lookUpEditReceiverType";
            this.lookUpEditReceiverType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEditReceiverType.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("AntennaID", "ID", 20, DevExpress.Utils.FormatType.None, "", false, DevExpress.Utils.HorzAlignment.Default, DevExpress.Data.ColumnSortOrder.None, DevExpress.Utils.DefaultBoolean.Default),
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo("Name", "Name")});
            this.lookUpEditReceiverType.Properties.DisplayMember = "Name";
            this.lookUpEditReceiverType.Properties.ShowHeader = false;
            this.lookUpEditReceiverType.Properties.ValueMember = "ID";
            this.lookUpEditReceiverType.Size = new System.Drawing.Size(295, 30);
            this.lookUpEditReceiverType.TabIndex = 1;
            this.lookUpEditReceiverType.EditValueChanged += new System.EventHandler(this.LookUpEditReceiverType_EditValueChanged);
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(263, 100);
            this.simpleButtonCancel.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(212, 41);
            this.simpleButtonCancel.TabIndex = 2;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // labelControlInfo
            // 
            this.labelControlInfo.Location = new System.Drawing.Point(20, 14);
            this.labelControlInfo.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlInfo.Name = "labelControlInfo";
            this.labelControlInfo.Size = new System.Drawing.Size(240, 23);
            this.labelControlInfo.TabIndex = 3;
            this.labelControlInfo.Text = "Receiver xxx has wrong type";
            // 
            // SetReceiverIdForm
            // 
            this.AcceptButton = this.simpleButtonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new System.Drawing.Size(497, 155);
            this.Controls.Add(this.labelControlInfo);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonOk);
            this.Controls.Add(this.lookUpEditReceiverType);
            this.Controls.Add(this.labelControlReceiverType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "SetReceiverIdForm";
            this.Text = "InitializeReceiverForm";
            this.Load += new System.EventHandler(this.InitializeReceiverForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditReceiverType.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl labelControlReceiverType;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOk;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditReceiverType;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.LabelControl labelControlInfo;
    }
}
