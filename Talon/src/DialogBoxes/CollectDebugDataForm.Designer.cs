namespace Talon.DialogBoxes
{
    partial class CollectDebugDataForm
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
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.labelControlCollectStatus = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonClose = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Location = new System.Drawing.Point(14, 14);
            this.labelControlTitle.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(90, 13);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "Collect debug data";
            // 
            // labelControlCollectStatus
            // 
            this.labelControlCollectStatus.Location = new System.Drawing.Point(14, 58);
            this.labelControlCollectStatus.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.labelControlCollectStatus.Name = "labelControlCollectStatus";
            this.labelControlCollectStatus.Size = new System.Drawing.Size(55, 13);
            this.labelControlCollectStatus.TabIndex = 1;
            this.labelControlCollectStatus.Text = "Not started";
            // 
            // simpleButtonClose
            // 
            this.simpleButtonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.simpleButtonClose.Location = new System.Drawing.Point(163, 97);
            this.simpleButtonClose.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.simpleButtonClose.Name = "simpleButtonClose";
            this.simpleButtonClose.Size = new System.Drawing.Size(132, 43);
            this.simpleButtonClose.TabIndex = 3;
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.Click += new System.EventHandler(this.SimpleButtonClose_Click);
            // 
            // CollectDebugDataForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(308, 152);
            this.Controls.Add(this.simpleButtonClose);
            this.Controls.Add(this.labelControlCollectStatus);
            this.Controls.Add(this.labelControlTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Margin = new System.Windows.Forms.Padding(4, 3, 4, 3);
            this.Name = "CollectDebugDataForm";
            this.Text = "Collect Debug Data";
            this.Load += new System.EventHandler(this.CollectDebugDataForm_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private DevExpress.XtraEditors.LabelControl labelControlCollectStatus;
        private DevExpress.XtraEditors.SimpleButton simpleButtonClose;
    }
}
