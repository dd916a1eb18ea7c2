namespace Talon.StatusControls
{
    partial class DefaultModeControl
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
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SystemLoadControl));
            imageCollection1 = new DevExpress.Utils.ImageCollection(components);
            ((System.ComponentModel.ISupportInitialize)imageCollection1).BeginInit();
            SuspendLayout();
            // 
            // imageCollection1
            // 
            imageCollection1.ImageSize = new System.Drawing.Size(32, 32);
            imageCollection1.ImageStream = (DevExpress.Utils.ImageCollectionStreamer)resources.GetObject("imageCollection1.ImageStream");
            imageCollection1.Images.SetKeyName(0, "up green arraow 32x32.png");
            imageCollection1.Images.SetKeyName(1, "down green arraow 32x32.png");
            imageCollection1.Images.SetKeyName(2, "BlueCircle_32x32.png");
            // 
            // SystemLoadControl
            // 
            DoubleBuffered = true;
            Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            Name = "SystemLoadControl";
            Size = new System.Drawing.Size(19, 18);
            ((System.ComponentModel.ISupportInitialize)imageCollection1).EndInit();
            ResumeLayout(false);
        }

        #endregion

        private DevExpress.Utils.ImageCollection imageCollection1;
    }
}
