namespace Talon.StatusControls
{
    partial class ComputerUtilizationControl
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
            SuspendLayout();
            // 
            // ComputerUtilizationControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            Name = "ComputerUtilizationControl";
            Size = new System.Drawing.Size(19, 18);
            Click += new System.EventHandler(DirectionIndicatorControl_Click);
            ResumeLayout(false);
        }

        #endregion
    }
}
