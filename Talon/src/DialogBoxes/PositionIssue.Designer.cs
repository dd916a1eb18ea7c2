namespace Talon.DialogBoxes
{
    partial class PositionIssue
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.buttonWaitForPosition = new System.Windows.Forms.Button();
            this.buttonAbortMeasure = new System.Windows.Forms.Button();
            this.labelErrorMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // buttonWaitForPosition
            // 
            this.buttonWaitForPosition.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonWaitForPosition.DialogResult = System.Windows.Forms.DialogResult.Retry;
            this.buttonWaitForPosition.Location = new System.Drawing.Point(210, 111);
            this.buttonWaitForPosition.Name = "buttonWaitForPosition";
            this.buttonWaitForPosition.Size = new System.Drawing.Size(164, 38);
            this.buttonWaitForPosition.TabIndex = 0;
            this.buttonWaitForPosition.Text = "Wait for position";
            this.buttonWaitForPosition.UseVisualStyleBackColor = true;
            this.buttonWaitForPosition.Click += new System.EventHandler(this.buttonWaitForPosition_Click);
            // 
            // buttonAbortMeasure
            // 
            this.buttonAbortMeasure.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAbortMeasure.DialogResult = System.Windows.Forms.DialogResult.Abort;
            this.buttonAbortMeasure.Location = new System.Drawing.Point(30, 111);
            this.buttonAbortMeasure.Name = "buttonAbortMeasure";
            this.buttonAbortMeasure.Size = new System.Drawing.Size(164, 38);
            this.buttonAbortMeasure.TabIndex = 0;
            this.buttonAbortMeasure.Text = "Stop measure";
            this.buttonAbortMeasure.UseVisualStyleBackColor = true;
            this.buttonAbortMeasure.Click += new System.EventHandler(this.buttonAbortMeasure_Click);
            // 
            // labelErrorMessage
            // 
            this.labelErrorMessage.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.labelErrorMessage.Font = new System.Drawing.Font("Segoe UI", 10F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
            this.labelErrorMessage.Location = new System.Drawing.Point(12, 21);
            this.labelErrorMessage.Name = "labelErrorMessage";
            this.labelErrorMessage.Size = new System.Drawing.Size(362, 77);
            this.labelErrorMessage.TabIndex = 1;
            this.labelErrorMessage.Text = "No position close to current trace has been received.\\nEnsure that gps coordinate" +
    "s are coming and measure at least one more trace!";
            // 
            // PositionIssue
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 15F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(386, 156);
            this.Controls.Add(this.labelErrorMessage);
            this.Controls.Add(this.buttonAbortMeasure);
            this.Controls.Add(this.buttonWaitForPosition);
            this.Name = "PositionIssue";
            this.Text = "PositionIssue";
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button buttonWaitForPosition;
        private System.Windows.Forms.Button buttonAbortMeasure;
        private System.Windows.Forms.Label labelErrorMessage;
    }
}
