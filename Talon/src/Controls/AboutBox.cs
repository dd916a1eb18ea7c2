/*
 * Shows the version taken from the entry assembly's file version, plus a link that opens in the
 * system's default handler. As a menu page it never stops itself from being closed.
 */
using System;
using System.Windows.Forms;
using QuadaLor.Language;
using DevExpress.XtraEditors;

namespace Talon.Controls
{
    public partial class AboutBox : DevExpress.XtraEditors.XtraUserControl, IApplicationMenuControl
    {
        public AboutBox()
        {
            InitializeComponent();

            var appName = typeof(MainForm).Assembly.GetName();
            var fileName = System.Reflection.Assembly.GetEntryAssembly().Location;
            System.Diagnostics.FileVersionInfo fileVersionInfo = null;

            if (System.IO.File.Exists(fileName))
                fileVersionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);

            // When the executable file is not found, the label keeps its designer text. Otherwise
            // minor and build are padded to two digits after the localized prefix, so 2.3.7 shows
            // as 2.03.07.
            if (fileVersionInfo != null)
            {
                var text = $"{Resources.Version_Text} {fileVersionInfo.FileMajorPart}.{fileVersionInfo.FileMinorPart:D2}.{fileVersionInfo.FileBuildPart:D2}";
                this.labelControlVersion.Text = text;
            }
        }

        private void HyperlinkLabelControlInternetPage_HyperlinkClick(object sender, DevExpress.Utils.HyperlinkClickEventArgs e)
        {
            try
            {
                // Any failure to start the shell handler is swallowed, so a link click cannot
                // throw out of the UI.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(e.Link) { UseShellExecute = true });
            }
            catch (System.Exception)
            {
                // ignore
            }
        }

        private void AboutBox_Load(object sender, EventArgs e)
        {

        }

        public bool CanClose(out string message)
        {
            message = null;
            return true;
        }
    }
}
