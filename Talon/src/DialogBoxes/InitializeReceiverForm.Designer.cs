namespace Talon.DialogBoxes {
    partial class InitializeReceiverForm {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private DevExpress.XtraEditors.LabelControl labelControlReceiverType;
        private DevExpress.XtraEditors.SimpleButton simpleButtonSendToReceiver;
        private DevExpress.XtraEditors.LookUpEdit lookUpEditReceiverType;
        private DevExpress.XtraEditors.CheckEdit checkEditOnlyFirstReceiver;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.labelControlReceiverType = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonSendToReceiver = new DevExpress.XtraEditors.SimpleButton();
            this.lookUpEditReceiverType = new DevExpress.XtraEditors.LookUpEdit();
            this.checkEditOnlyFirstReceiver = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditReceiverType.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditOnlyFirstReceiver.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // labelControlReceiverType
            // 
            this.labelControlReceiverType.Location = new System.Drawing.Point(20, 21);
            this.labelControlReceiverType.Margin = new System.Windows.Forms.Padding(5);
            this.labelControlReceiverType.Name = "labelControlReceiverType";
            this.labelControlReceiverType.Size = new System.Drawing.Size(120, 23);
            this.labelControlReceiverType.TabIndex = 0;
            this.labelControlReceiverType.Text = "Receiver type:";
            // 
            // simpleButtonSendToReceiver
            // 
            this.simpleButtonSendToReceiver.Enabled = false;
            this.simpleButtonSendToReceiver.Location = new System.Drawing.Point(180, 84);
            this.simpleButtonSendToReceiver.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonSendToReceiver.Name = "simpleButtonSendToReceiver";
            this.simpleButtonSendToReceiver.Size = new System.Drawing.Size(212, 41);
            this.simpleButtonSendToReceiver.TabIndex = 2;
            this.simpleButtonSendToReceiver.Text = "Send to receiver(s)";
            this.simpleButtonSendToReceiver.Click += new System.EventHandler(this.SimpleButtonSendToReceiver_Click);
            // 
            // lookUpEditReceiverType
            // 
            this.lookUpEditReceiverType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.lookUpEditReceiverType.Location = new System.Drawing.Point(180, 16);
            this.lookUpEditReceiverType.Margin = new System.Windows.Forms.Padding(5);
            this.lookUpEditReceiverType.Name = "lookUpEditReceiverType";
            this.lookUpEditReceiverType.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lookUpEditReceiverType.Properties.DisplayMember = "Name";
            this.lookUpEditReceiverType.Properties.ShowHeader = false;
            this.lookUpEditReceiverType.Properties.ValueMember = "ID";
            this.lookUpEditReceiverType.Size = new System.Drawing.Size(295, 30);
            this.lookUpEditReceiverType.TabIndex = 1;
            this.lookUpEditReceiverType.EditValueChanged += new System.EventHandler(this.LookUpEditReceiverType_EditValueChanged);
            // 
            // checkEditOnlyFirstReceiver
            // 
            this.checkEditOnlyFirstReceiver.Location = new System.Drawing.Point(180, 54);
            this.checkEditOnlyFirstReceiver.Name = "checkEditOnlyFirstReceiver";
            this.checkEditOnlyFirstReceiver.Properties.Caption = "Apply only on first receiver";
            this.checkEditOnlyFirstReceiver.Size = new System.Drawing.Size(295, 27);
            this.checkEditOnlyFirstReceiver.TabIndex = 3;
            // 
            // InitializeReceiverForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(497, 136);
            this.Controls.Add(this.checkEditOnlyFirstReceiver);
            this.Controls.Add(this.simpleButtonSendToReceiver);
            this.Controls.Add(this.lookUpEditReceiverType);
            this.Controls.Add(this.labelControlReceiverType);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "InitializeReceiverForm";
            this.Text = "InitializeReceiverForm";
            this.Load += new System.EventHandler(this.InitializeReceiverForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.lookUpEditReceiverType.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditOnlyFirstReceiver.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
