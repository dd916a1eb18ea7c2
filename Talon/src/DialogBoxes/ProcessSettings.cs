/*
 * Dialog that toggles two process options and writes each change straight into the
 * IProcessSettings object it was given. Load copies the stored values into the checkboxes before
 * change handlers start writing back.
 */
using DevExpress.XtraEditors;
using System;

namespace Talon.DialogBoxes
{
    public partial class ProcessSettings : XtraForm
    {
        private readonly IProcessSettings Settings;
        /// <summary>
        /// Stays false until Load has set Checked from Settings, so those programmatic changes do
        /// not write back to Settings.
        /// </summary>
        private bool EnableEvents;
        public ProcessSettings(IProcessSettings processSettings)
        {
            Settings = processSettings;
            InitializeComponent();
        }
        private void ProcessSettings_Load(object sender, EventArgs e)
        {
            checkEditShowTrace.Checked = Settings.ShowTracesDuringCollect;
            checkEditTraceFilters.Checked = Settings.ApplyFiltersDuringTraceCollect;
            EnableEvents = true;
        }
        private void CheckEditShowTrace_CheckedChanged(object sender, EventArgs e)
        {
            if (EnableEvents)
                Settings.ShowTracesDuringCollect = checkEditShowTrace.Checked;
        }
        private void CheckEditTraceFilters_CheckedChanged(object sender, EventArgs e)
        {
            if (EnableEvents)
                Settings.ApplyFiltersDuringTraceCollect = checkEditTraceFilters.Checked;
        }
    }
}
