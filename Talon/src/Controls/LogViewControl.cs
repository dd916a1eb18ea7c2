using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace Talon.Controls
{
    /// <summary>
    /// The log window of the main form: one line per entry, each with the time it was added,
    /// newest at the bottom. Must be called on the UI thread.
    /// </summary>
    public class LogViewControl : XtraUserControl
    {
        /// <summary>
        /// The oldest entries are dropped beyond this count.
        /// </summary>
        private const int MaximumEntries = 1000;

        private readonly ListBoxControl listBoxControlLog;

        public LogViewControl()
        {
            listBoxControlLog = new ListBoxControl
            {
                Dock = DockStyle.Fill,
                Name = "listBoxControlLog",
                SelectionMode = SelectionMode.MultiExtended
            };
            Controls.Add(listBoxControlLog);
            Name = "LogViewControl";
        }

        public void AddLogEntry(string message)
        {
            listBoxControlLog.BeginUpdate();
            while (listBoxControlLog.Items.Count >= MaximumEntries)
            {
                listBoxControlLog.Items.RemoveAt(0);
            }
            listBoxControlLog.Items.Add($"{DateTime.Now:HH:mm:ss} {message}");
            listBoxControlLog.TopIndex = listBoxControlLog.Items.Count - 1;
            listBoxControlLog.EndUpdate();
        }
    }
}
