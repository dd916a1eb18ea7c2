using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using QuadaLor.Core;
using QuadaLor.Language;

using Talon.Properties;
using Resources = QuadaLor.Language.Resources;

namespace Talon.Controls
{
    /// <summary>
    /// Button in the measure panel that starts measuring, or stops it while a measurement runs.
    /// Its caption follows the measure state reported by the receiver manager.
    /// </summary>
    public class StartStopMeasureButton : SimpleButton
    {
        private IProject _project;
        private IReceiverManager _arrayController;

        public StartStopMeasureButton()
        {
            Text = Resources.StartMeasure_Text;
            Enabled = false;
        }

        /// <summary>
        /// Subscribes to the measure progress and the project directory; call once per control.
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            _project = project;
            _arrayController = arrayController;
            arrayController.StartAndStopMeasureProgressEvent += ArrayController_StartAndStopMeasureProgressEvent;
            project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;
            UpdateUI();
        }

        protected override async void OnClick(EventArgs e)
        {
            base.OnClick(e);
            if (_project == null || _arrayController == null || !_project.IsArraysOkAndConnected())
                return;

            MeasureEventArgs result;
            if (_project.ProjectStatus.MeasureOngoing)
            {
                result = await _arrayController.StopMeasureAsync(false);
            }
            else
            {
                // Null when the project has no channel configuration; passed on unchanged.
                bool[] activeStates = _project.ChannelConfiguration?.GetActiveStates();
                result = await _arrayController.StartMeasureAsync(StartMeasureCallback, activeStates,
                    Settings.Default.AllowMeasureWithoutPositioning, (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode);
            }

            if (result != null && result.ResultState == SuccessEnum.Error && !string.IsNullOrEmpty(result.Error))
            {
                XtraMessageBox.Show(result.Error, Resources.MeasureStartError_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            UpdateUI();
        }

        /// <summary>
        /// Asked by the receiver manager, off the UI thread, when the positioning is not ready: the
        /// user decides whether to measure anyway.
        /// </summary>
        private bool StartMeasureCallback(string issue)
        {
            if (InvokeRequired)
            {
                return (bool)Invoke(new Func<string, bool>(StartMeasureCallback), issue);
            }
            return XtraMessageBox.Show($"{issue}{Environment.NewLine}{Resources.M_DoYouWantToStartMeasureAnyway_Text}",
                Resources.MeasureSettingWarning_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes;
        }

        private void UpdateUI()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateUI));
                return;
            }
            bool measuring = _project.ProjectStatus.MeasureOngoing;
            Text = measuring ? Resources.StopMeasure_Text : Resources.StartMeasure_Text;
            Enabled = !string.IsNullOrEmpty(_project.ProjectDirectory);
        }

        private void ArrayController_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            UpdateUI();
        }

        private void Project_ProjectDirectoryChangedEvent()
        {
            UpdateUI();
        }
    }
}
