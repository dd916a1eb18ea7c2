namespace Talon.StatusControls
{
    partial class ComputerUtilizationControl
    {
        private System.ComponentModel.IContainer components = null;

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
            this.SuspendLayout();
            // 
            // ComputerUtilizationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.Name = "ComputerUtilizationControl";
            this.Size = new System.Drawing.Size(19, 18);
            this.Click += new System.EventHandler(this.DirectionIndicatorControl_Click);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
