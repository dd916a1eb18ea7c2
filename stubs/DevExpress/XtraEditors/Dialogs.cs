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
            return MessageBox.Show(text);
        }

        public static DialogResult Show(string text, string caption)
        {
            return MessageBox.Show(text, caption);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(text, caption, buttons, icon);
        }

        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
        {
            return MessageBox.Show(text, caption, buttons, icon, defaultButton);
        }

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
        {
            return MessageBox.Show(owner, text, caption, buttons, icon);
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
