namespace Talon.DialogBoxes
{
    partial class TotalStationWaitForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Timer timer1;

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
            this.components = new System.ComponentModel.Container();
            this.progressPanel1 = new DevExpress.XtraWaitForm.ProgressPanel();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlNoPositionReceived = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonContinueWaiting = new DevExpress.XtraEditors.SimpleButton();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // progressPanel1
            // 
            this.progressPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Caption = "Waiting for position";
            this.progressPanel1.Location = new System.Drawing.Point(12, 12);
            this.progressPanel1.Name = "progressPanel1";
            this.progressPanel1.ShowDescription = false;
            this.progressPanel1.Size = new System.Drawing.Size(246, 66);
            this.progressPanel1.TabIndex = 0;
            this.progressPanel1.Text = "Waiting for total station position";
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(245, 83);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(144, 30);
            this.simpleButtonCancel.TabIndex = 1;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // labelControlNoPositionReceived
            // 
            this.labelControlNoPositionReceived.Location = new System.Drawing.Point(12, 26);
            this.labelControlNoPositionReceived.Name = "labelControlNoPositionReceived";
            this.labelControlNoPositionReceived.Size = new System.Drawing.Size(275, 13);
            this.labelControlNoPositionReceived.TabIndex = 2;
            this.labelControlNoPositionReceived.Text = "No position received from total station. Continue waiting?";
            this.labelControlNoPositionReceived.Visible = false;
            // 
            // simpleButtonContinueWaiting
            // 
            this.simpleButtonContinueWaiting.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonContinueWaiting.Location = new System.Drawing.Point(95, 83);
            this.simpleButtonContinueWaiting.Name = "simpleButtonContinueWaiting";
            this.simpleButtonContinueWaiting.Size = new System.Drawing.Size(144, 30);
            this.simpleButtonContinueWaiting.TabIndex = 1;
            this.simpleButtonContinueWaiting.Text = "Continue waiting";
            this.simpleButtonContinueWaiting.Visible = false;
            this.simpleButtonContinueWaiting.Click += new System.EventHandler(this.SimpleButtonContinueWaiting_Click);
            // 
            // TotalStationWaitForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new System.Drawing.Size(401, 125);
            this.Controls.Add(this.labelControlNoPositionReceived);
            this.Controls.Add(this.simpleButtonContinueWaiting);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.progressPanel1);
            this.Name = "TotalStationWaitForm";
            this.Text = "Total Station";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TotalStationWaitForm_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraWaitForm.ProgressPanel progressPanel1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.LabelControl labelControlNoPositionReceived;
        private DevExpress.XtraEditors.SimpleButton simpleButtonContinueWaiting;
    }
}
