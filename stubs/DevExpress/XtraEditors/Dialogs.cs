// Stand-in for DevExpress.XtraEditors.XtraMessageBox, XtraOpenFileDialog, XtraFolderBrowserDialog and
// WindowsFormsSettings (DevExpress WinForms, not served by any package registry). The dialogs wrap
// the Windows Forms ones; WindowsFormsSettings.DefaultFont becomes the font of new XtraForms.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraEditors
{
    public static class XtraMessageBox
    {
        public static DialogResult Show(string text)
        {
            return Shown(() => MessageBox.Show(text));
        }

        public static DialogResult Show(string text, string caption)
        {
            return Shown(() => MessageBox.Show(text, caption));
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Shown(() => MessageBox.Show(text, caption, buttons, icon));
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return Shown(() => MessageBox.Show(text, caption, buttons, icon, defaultButton));
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return Shown(() => MessageBox.Show(owner, text, caption, buttons, icon));
        }

        // As on Windows, a Space clicks a button of the box only on a key-up that follows a key-down
        // the box saw: Mono's buttons click on every Space key-up, also that of the Space that opened it.
        private static DialogResult Shown(Func<DialogResult> show)
        {
            var filter = new SpaceUpFilter();
            Application.AddMessageFilter(filter);
            try
            {
                return show();
            }
            finally
            {
                Application.RemoveMessageFilter(filter);
            }
        }

        private sealed class SpaceUpFilter : IMessageFilter
        {
            private bool spaceDown;

            public bool PreFilterMessage(ref Message m)
            {
                spaceDown |= m.Msg == 0x100 && (Keys)(int)m.WParam == Keys.Space;
                return m.Msg == 0x101 && (Keys)(int)m.WParam == Keys.Space && !spaceDown;
            }
        }
    }

    public class XtraOpenFileDialog : System.ComponentModel.Component
    {
        public string FileName { get; set; } = string.Empty;

        public string Filter { get; set; } = string.Empty;

        public DialogResult ShowDialog()
        {
            using (var dialog = new OpenFileDialog { FileName = FileName, Filter = Filter })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    FileName = dialog.FileName;
                return result;
            }
        }
    }

    public class XtraFolderBrowserDialog : System.ComponentModel.Component
    {
        public string SelectedPath { get; set; } = string.Empty;

        public DialogResult ShowDialog()
        {
            using (var dialog = new FolderBrowserDialog { SelectedPath = SelectedPath })
            {
                DialogResult result = dialog.ShowDialog();
                if (result == DialogResult.OK)
                    SelectedPath = dialog.SelectedPath;
                return result;
            }
        }
    }

    public enum AnimationMode
    {
        Default,
        EnableAll,
        EnableFluentAnimation,
        DisableAll
    }

    public static class WindowsFormsSettings
    {
        public static AnimationMode AnimationMode { get; set; }

        /// <summary>The font XtraForms created from now on start with (null: the Windows Forms default).</summary>
        public static Font DefaultFont { get; set; }
    }
}
