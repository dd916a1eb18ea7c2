/*
 * A column of measurement buttons in a DevExpress table layout that turns button presses into
 * ActionRequestedEvent values for its host and keeps button texts, row visibility and enabled
 * states in step with a project and a receiver manager. The constructor only builds the UI, and
 * LoadData must run before most members are used, because SetButtonState, the
 * StopManualTrigMeasure case of CloseButtonFunction and the event handlers all read _project.
 * LoadData subscribes to project and receiver-manager events. Close-button updates from those
 * events check InvokeRequired and re-post themselves to the UI thread. The Load handler sizes the
 * whole control from the close button's height.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Talon.DialogBoxes;
using QuadaLor.Core;
using QuadaLor.Language;
using QuadaLor.Core.NET;

namespace Talon.Controls
{
    public partial class MeasureControls : XtraUserControl
    {
        /// <summary>
        /// Buttons in the Measure tab.
        /// </summary>
        public enum ActionTypeEnum
        {
            /// <summary>
            /// AddMarker also selects the control that ShowToolTip anchors its hint to; Close is
            /// raised by the close button whatever text that button shows.
            /// </summary>
            AddMarker,
            Close,
            SurfaceFeatures,
            SwitchView,
            SwathList
        }

        /// <summary>
        /// Defines the close button function
        /// </summary>
        public enum CloseButtonFunctionEnum
        {
            /// <summary>
            /// Only the close button's caption depends on this value; SimpleButtonClose_Click
            /// always raises ActionTypeEnum.Close.
            /// </summary>
            CloseSwath,
            CloseProject,
            CloseCurrentView,
            StopManualTrigMeasure
        }

        #region Fields

        /// <summary>
        /// Null until LoadData runs. RefreshContent checks for null, but the check button and
        /// firmware handlers do not.
        /// </summary>
        IReceiverManager _arrayController = null;

        /// <summary>
        /// Cleared on every ShowToolTip call and set only for AddMarker.
        /// </summary>
        Control _controlWithToolTip = null;

        private IProject _project = null;

        /// <summary>
        /// The name of the current view in the main form
        /// </summary>
        private MainViewEnum _view = MainViewEnum.None;

        /// <summary>
        /// Starts at CloseProject, matching the caption InitLanguage sets. Because the setter skips
        /// equal values, assigning CloseProject first does not rewrite the text.
        /// </summary>
        CloseButtonFunctionEnum _closeButtonFuntion = CloseButtonFunctionEnum.CloseProject;

        /// <summary>
        /// Read only when a surface-feature click asks for the positioning state.
        /// </summary>
        private readonly IPositioningSystemService _posStatus;

        #endregion


        /// <summary>
        /// The host must subscribe; a surface-feature click with no subscriber shows a
        /// misconfiguration message instead.
        /// </summary>
        public event EventHandler<ActionTypeEnum>? ActionRequestedEvent;

        public MeasureControls(IPositioningSystemService posStatus)
        {
            InitializeComponent();
            InitLanguage();
            // _arrayController is still null here, so this call does nothing; the effective pass
            // is the one at the end of LoadData.
            RefreshContent();
            _posStatus = posStatus;
        }

        public CloseButtonFunctionEnum CloseButtonFunction
        {
            get
            { return _closeButtonFuntion; }

            set
            {
                // Setting the same value again does nothing, so the StopManualTrigMeasure caption
                // is worked out only once, at the moment of switching. Later changes come only
                // from the stop branch of ArrayController_StartAndStopMeasureProgressEvent.
                if (_closeButtonFuntion != value)
                {
                    _closeButtonFuntion = value;
                    switch (_closeButtonFuntion)
                    {
                        case CloseButtonFunctionEnum.CloseProject:
                            this.simpleButtonClose.Text = Resources.CloseProject_Text;
                            break;

                        case CloseButtonFunctionEnum.CloseSwath:
                            this.simpleButtonClose.Text = Resources.CloseSwath_Text;
                            break;

                        case CloseButtonFunctionEnum.CloseCurrentView:
                            this.simpleButtonClose.Text = Resources.CloseView_Text;
                            break;
                        case CloseButtonFunctionEnum.StopManualTrigMeasure:
                            // Needs _project from LoadData. The button reads "Stop measure" only
                            // if a measurement is already running when the mode is set.
                            if( _project.ProjectStatus.MeasureOngoing)
                            {
                                this.simpleButtonClose.Text = "Stop measure";
                            }
                            else
                            {
                                this.simpleButtonClose.Text = Resources.CloseSwath_Text;
                            }
                            
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Load all the data for this controls.
        /// </summary>
        /// <param name="project">The project</param>
        /// <param name="arrayController">The device manager</param>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            _arrayController = arrayController;

            // Measurement project
            _project = project;

            // Add event at the end of the measurement to restart the measurement
            arrayController.StartAndStopMeasureProgressEvent += ArrayController_StartAndStopMeasureProgressEvent;

            // These project subscriptions drive SetCloseButtonState, SetButtonState and the
            // total-station row.
            _project.ArrayStatusChanged += Project_ArrayStatusChanged;

            _project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;

            _project.PropertyChangedEvent += Project_PropertyChangedEvent;
            arrayController.PropertyChangedEvent += ArrayController_PropertyChangedEvent;
            // Runs after _project is assigned, because it reads PositioningSystem and
            // ProjectDirectory.
            SetButtonState();
            startStopMeasureButton1.LoadData(project, arrayController);
            swathListButton1.LoadData(project, arrayController);
            totalStationSetupButtonControl1.LoadData(project, arrayController);
            surfaceFeatureControl1.LoadData(project, arrayController);
            // Now that _arrayController is set, this applies the continuous-measure setting for
            // real.
            RefreshContent();
        }

        /// <summary>
        /// Shows or hides the table row that holds the auto-restart button, following the
        /// ShowControlsForContinuousMeasure setting. When the row is hidden, the method also turns
        /// ContinuousMeasure off, so auto-restart cannot stay active with no visible control.
        /// </summary>
        public void RefreshContent()
        {
            if (_arrayController is not null)
            {
                // Searches only the direct children of tablePanel1, by control name, and returns
                // quietly if nothing is found. The row index is looked up instead of fixed, so the
                // button can move between rows without changing this code.
                Control[] ret = tablePanel1.Controls.Find("checkButtonContinuousMeasure", false);
                if (ret is null || ret.Length == 0)
                    return;
                
                Control component = ret[0];
                int rowNumber = tablePanel1.GetRow(component);
                if (!Properties.Settings.Default.ShowControlsForContinuousMeasure)
                    _arrayController.ContinuousMeasure = false;

                tablePanel1.Rows[rowNumber].Visible = Properties.Settings.Default.ShowControlsForContinuousMeasure;
            }            
        }

        /// <summary>
        /// Tool  tip to show when an error occurs
        /// </summary>
        /// <param name="controlType"></param>
        /// <param name="toolTipText"></param>
        public void ShowToolTip(ActionTypeEnum controlType, string toolTipText)
        {

            // Only AddMarker maps to a control; any other value clears the field and shows no
            // hint.
            _controlWithToolTip = null;
            if (controlType == ActionTypeEnum.AddMarker)
                _controlWithToolTip = surfaceFeatureControl1;

            if (_controlWithToolTip != null)
            {
                // Hides any visible hint first so the new text replaces it.
                toolTipController1.HideHint();
                toolTipController1.ShowHint(toolTipText, _controlWithToolTip, DevExpress.Utils.ToolTipLocation.LeftTop);
            }
        }

        /// <summary>
        /// Change the the name and the details for the control refering to the target view
        /// </summary>
        /// <param name="view"></param>
        public void ViewChanged(MainViewEnum view)
        {
            // The stored view feeds the switch-view rule in SetButtonState.
            _view = view;
            SetButtonState();
        }

        #region Private


        /// <summary>
        /// Initializes all labels and captions of the user controls
        /// </summary>
        private void InitLanguage()
        {
            simpleButtonClose.Text = Resources.CloseProject_Text;
            simpleButtonSwitchView.Text = Resources.SwitchView_Text;
        }

        /// <summary>
        /// Updates the close buttons texts in the UI. When a measurement has been copleted it is 
        /// better to assume the user is going to start a new measurement and provide an obvious way
        /// of creating a new line to measure. However, when there is room for disambiguation the close
        /// button should say "close project"
        /// </summary>
        /// <param name="text"></param>
        private void SetCloseButtonState(string text)
        {
            // When called from another thread, the method queues itself on the button's UI thread
            // and returns at once, so the caption changes later. These calls set the text directly
            // and leave _closeButtonFuntion unchanged.
            if(simpleButtonClose.InvokeRequired)
            {
                simpleButtonClose.BeginInvoke(new Action(() => SetCloseButtonState(text)));
            }
            else
            {
                this.simpleButtonClose.Text = text;
            }
        }

        /// <summary>
        /// Sets the button state for the total station
        /// </summary>
        private void SetTotalStationInfoForProject()
        {
            // Same row lookup as RefreshContent. The total-station row is visible only when the
            // project uses a total station.
            Control[] ret = tablePanel1.Controls.Find("totalStationSetupButtonControl1", false);
            if (ret is null || ret.Length == 0)
                return;
            
            Control component = ret[0];
            int rowNumber = tablePanel1.GetRow(component);
            tablePanel1.Rows[rowNumber].Visible = _project.PositioningSystem == PositioningSystemEnum.TotalStation;

            if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
            {
                // A null or empty setup list gets the "set" caption; any existing setup gets the
                // "move" caption.
                if (_project.TotalStationSetups is null || _project.TotalStationSetups.Count == 0)
                    totalStationSetupButtonControl1.Text = Resources.SetTotalStation_Text;
                else
                    totalStationSetupButtonControl1.Text = Resources.MoveTotalStation_Text;
            }
        }

        private void SetButtonState()
        {
            SetTotalStationInfoForProject();
            // Switch view needs a non-empty project directory and one of three views: no view, the
            // map view, or the channel view with a positioning system. For example, ChannelView
            // with PositioningSystem None leaves the button disabled.
            this.simpleButtonSwitchView.Enabled =
                !string.IsNullOrEmpty(_project.ProjectDirectory)
                && (_view == MainViewEnum.None
                || (_view == MainViewEnum.ChannelView && _project.PositioningSystem != PositioningSystemEnum.None)
                || _view == MainViewEnum.MapView);
        }

        #endregion Private


        /// <summary>
        /// Dispose all data
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Events 

        #region Buttons
        /// <summary>
        /// Forwards the click; the host decides what to show.
        /// </summary>
        private void SwathListButton1_Click(object sender, EventArgs e)
        {
            ActionRequestedEvent?.Invoke(this, ActionTypeEnum.SwathList);
        }

        /// <summary>
        /// Change the name of the close button depend if there are an array on the local machine.
        /// </summary>
        /// <param name="arrayIndex"></param>
        /// <param name="state"></param>
        private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum state)
        {
            // AllOk always offers "close swath". Otherwise "close swath" is offered only when the
            // current swath has channels and channel 0 has recorded traces; if not, the button
            // falls back to "close project".
            if (state == ArrayStatusEnum.AllOk)
                SetCloseButtonState(Resources.CloseSwath_Text);
            else
            {
                if (_project.ChannelCountForCurrentSwath > 0 && _project.GetChannelData(0).LastTracesNumber > 0)
                    SetCloseButtonState(Resources.CloseSwath_Text);
                else
                    SetCloseButtonState(Resources.CloseProject_Text);
            }
        }

        private void SimpleButtonClose_Click(object sender, EventArgs e)
        {
            ActionRequestedEvent?.Invoke(this, ActionTypeEnum.Close);
        }

        /// <summary>
        /// Raised from the receiver manager. Off the UI thread, the handler re-posts itself with
        /// BeginInvoke and returns.
        /// </summary>
        private void ArrayController_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            if(this.simpleButtonClose.InvokeRequired)
            {
                this.simpleButtonClose.BeginInvoke(new Action(() => ArrayController_StartAndStopMeasureProgressEvent(arg1,arg2)));
                return;
            }
            switch (arg1)
            {
                case MeasureStartAndStopStatesEnum.MeasureStarted:
                case MeasureStartAndStopStatesEnum.MeasurePrepared:
                    // While a measurement is prepared or running, the close button stays usable
                    // only under manual triggering.
                    this.simpleButtonClose.Enabled = _project.TriggerSourceType==TriggerSourceEnum.Manual;
                    break;

                case MeasureStartAndStopStatesEnum.MeasureStopped:
                    // Once measuring stops, the "Stop measure" caption from StopManualTrigMeasure
                    // mode gives way to the close-swath text, and the button is always re-enabled.
                    if (CloseButtonFunction==CloseButtonFunctionEnum.StopManualTrigMeasure)
                    {
                        this.simpleButtonClose.Text = Resources.CloseSwath_Text;
                    }
                    this.simpleButtonClose.Enabled = true;
                    break;
            }
        }
        /// <summary>
        /// Add marker has failed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SurfaceFeatureControl1_ErrorRaised(object? sender, string e)
        {
            // Surface-feature errors appear as a hint anchored to surfaceFeatureControl1.
            ShowToolTip(ActionTypeEnum.AddMarker, e);
        }

        #endregion Buttons


        #region Events button click
        /// <summary>
        /// Change the view
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimpleButtonSwitchView_Click(object sender, EventArgs e)
        {
            ActionRequestedEvent?.Invoke(this, ActionTypeEnum.SwitchView);
        }

        /// <summary>
        /// Auto resize the controls
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void MeasureControls_Load(object sender, EventArgs e)
        {
            // Button height is the measured text height plus 1 plus vertical padding, raised to
            // the image height plus padding if the image is taller. The margin is the panel's
            // vertical padding plus the button's vertical margin. Example: text 14 px gives 14 + 1
            // + 6 = 21; a 32 px image lifts it to 38; with a margin of 6 + 3 = 9, each slot is 47
            // px, so the minimum height is 188 and the maximum 564.
            using (var graphics = CreateGraphics())
            {
                var closeTextSize = graphics.MeasureString(simpleButtonClose.Text, Font);
                var margin = tablePanel1.Padding.Vertical + simpleButtonClose.Margin.Vertical;
                var fullButtonHeight = (int)(closeTextSize.Height + 1f + simpleButtonClose.Padding.Vertical);
                if (simpleButtonClose.ImageOptions.Image != null)
                {
                    if (fullButtonHeight < simpleButtonClose.ImageOptions.Image.Height + simpleButtonClose.Padding.Vertical)
                    {
                        fullButtonHeight = simpleButtonClose.ImageOptions.Image.Height + simpleButtonClose.Padding.Vertical;
                    }
                }

                // Resize the measure control to show atleast 4 buttons
                MinimumSize = new Size(0, 4 * (fullButtonHeight + margin));

                // Allow the measure controls to get atleast 12 buttons if space is available
                MaximumSize = new Size(int.MaxValue, 12 * (fullButtonHeight + margin));
            }
        }

        /// <summary>
        /// A new directory can change whether switch view is allowed.
        /// </summary>
        private void Project_ProjectDirectoryChangedEvent()
        {
            SetButtonState();
        }

        /// <summary>
        /// On total station set up
        /// </summary>
        private void SimpleButtonTotalStation_Click(object sender, EventArgs e)
        {
            // On OK the new setups are assigned to the project before writing. If the write fails,
            // the error is logged and shown, but the in-memory setups are kept. The caption is
            // refreshed either way.
            TotalStationSetupForm dlgFrm = new TotalStationSetupForm();
            dlgFrm.LoadData(_project, _project.TotalStationSetups);

            if (dlgFrm.ShowDialog() == DialogResult.OK)
            {
                _project.TotalStationSetups = dlgFrm.TotalStationSetups;
                if( !_project.WriteTotalStationSetups(out var msg))
                {
                    Logger.WriteLog(LogLevelEnum.Error, msg);
                    MessageBox.Show(msg, Resources.TotalStationSetups_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                SetTotalStationInfoForProject();
            }
        }

        /// <summary>
        /// Only these two property names trigger a refresh; all others are ignored. The strings
        /// must match the names the project raises.
        /// </summary>
        private void Project_PropertyChangedEvent(string obj)
        {
            switch (obj)
            {
                case "PositioningSystem":
                case "TotalStationSetups":
                    SetButtonState();
                    break;
            }
        }

        #endregion Events button click

        #endregion Events

        #region Control Events

        /// <summary>
        /// marker true requests AddMarker. marker false requests the surface-feature view, but only
        /// when a positioning system is selected and _posStatus reports an external OK state;
        /// otherwise a warning is shown and nothing is raised.
        /// </summary>
        private void MarkerControl1_Clicked(object sender, bool marker)
        {
            if (ActionRequestedEvent != null)
            {
                if (marker)
                    ActionRequestedEvent?.Invoke(this, ActionTypeEnum.AddMarker);
                else
                {
                    if (_project.PositioningSystem == PositioningSystemEnum.None)
                        XtraMessageBox.Show(Resources.M_NoPositioningSystemActive_Text, Resources.PositionSystem_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    else if (_posStatus.IsStatusExternalOk)
                        ActionRequestedEvent.Invoke(this, ActionTypeEnum.SurfaceFeatures);
                    else
                        XtraMessageBox.Show(Resources.Error_CurrentPositioningStateNotOk_Text ?? "", Resources.PositionSystem_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
               }
                     
            }
            else
            {
                DevExpress.XtraEditors.XtraMessageBox.Show("There is no event handler attached to switch to the map object view!", "Map object misconfiguration");
            }
        }

        #endregion Control Events

        private void CheckButtonContinuousMeasure_CheckedChanged(object sender, EventArgs e)
        {
            // Writes the toggle straight to the receiver manager, so it relies on LoadData having
            // set _arrayController.
            _arrayController.ContinuousMeasure = (sender as CheckButton)!.Checked;
        }

        private void ArrayController_PropertyChangedEvent(string obj)
        {
            if(obj == nameof(IReceiverManager.FirmwareUpdateOngoing))
            {
                // Disabling the user control disables every button inside it for the length of the
                // firmware update.
                this.Enabled = !_arrayController.FirmwareUpdateOngoing;
            }
        }
    }
}
