/*
 * Builds a borderless, centred 420x260 splash window with a zoomed application image above a
 * centred name-and-version line.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Talon
{
    /// <summary>
    /// The splash form MainForm shows while the application starts (SplashScreenManager.ShowForm):
    /// the application image, its name and version, closed when start-up has finished.
    /// </summary>
    public class SplashForm : XtraForm
    {
        public SplashForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            BackColor = Color.White;
            // With no border, the client size is the whole window size.
            ClientSize = new Size(420, 260);

            // AutoSizeMode None keeps the fixed 24-pixel height, so the text can be centred across
            // the docked width.
            var labelVersion = new LabelControl
            {
                AutoSizeMode = LabelAutoSizeMode.None,
                Dock = DockStyle.Bottom,
                Height = 24,
                Text = $"{Properties.Resources.Application_Name} {Application.ProductVersion}"
            };
            labelVersion.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;

            var pictureBoxImage = new PictureBox
            {
                Dock = DockStyle.Fill,
                Image = Properties.Resources.TALON2,
                SizeMode = PictureBoxSizeMode.Zoom
            };

            // The label is added last, so WinForms docks it first and the Fill image takes only
            // the space above it.
            Controls.Add(pictureBoxImage);
            Controls.Add(labelVersion);
        }
    }
}
