/*
 * Start-up, shutdown, the update timer and the handlers that keep the main window's views in step
 * with the project and the receiver manager. MainForm_Load starts a background worker that reads
 * settings, loads configurations, subscribes to project events and creates the receiver manager,
 * which is left null in combined-files mode. Its completion handler runs on the UI thread, builds
 * the status bar and other controls and only then starts the 200 ms timer, whose ticks read
 * receiver status once a minute. Project, manager and control events switch views through
 * SetActiveView and SetTools, refresh the status bar and size the side panel's measure controls.
 * Closing unsubscribes from the project, stops any measure and saves the window placement.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using CommonControls;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using Microsoft.Extensions.DependencyInjection;
using Prism.Events;
using QuadaLor.Core;
using RaptorData;
using ReceiverManager;
using Talon.Controls;
using Talon.DialogBoxes;
using Resources = QuadaLor.Language.Resources;
using Settings = Talon.Properties.Settings;

namespace Talon
{
    /// <summary>
    /// The members MainForm calls and its other pieces lack: start-up, closing, the update timer, the
    /// views, the side panel, the application menu and the handlers of the project, receiver manager
    /// and controls. Taken from MainFormRS where it has them, adapted to MainForm's controls.
    /// </summary>
    public partial class MainForm
    {
        #region Start-up and closing

        /// <summary>
        /// The speed item is hidden at once; in measure-only mode the title comes from the
        /// application resources, and the title label always mirrors the form text.
        /// </summary>
        private void MainForm_Load(object sender, EventArgs e)
        {
            barStaticItemSpeed.Visibility = BarItemVisibility.Never;

            if (Helper.ApplicationMode == ApplicationModeEnum.MeasureOnly)
            {
                Text = Properties.Resources.Application_Name;
            }

            labelControlTitle.Text = Text;

            // The heavy start-up runs on the worker. UI changes that depend on its results wait for
            // RunWorkerCompleted, which runs on the UI thread.
            backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// The check passes true, so a prompt appears only when the site reports a newer version.
        /// </summary>
        private void MainForm_Shown(object sender, EventArgs e)
        {
            // UpdateCheckInterval 0 means no automatic check.
            if (Settings.Default.UpdateCheckInterval > 0)
            {
                CheckForUpdatesAsync(true).ForgetTaskResultButNotExceptions();
            }
        }

        /// <summary>
        /// Runs on the worker thread. It only prepares data, events and objects; anything that
        /// changes visible controls waits for BackgroundWorker1_RunWorkerCompleted.
        /// </summary>
        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs eDoWork)
        {
            // This is Windows GUI - events will only happen when actions happen
            // so the strategy of this program is to store all data in the ProjectInfo and
            // have controls to present data as support to Talon class.
            var assemblyVersion = Assembly.GetEntryAssembly()?.GetName().Version;
            Logger.WriteLog(LogLevelEnum.Info, "");
            Logger.WriteLog(LogLevelEnum.Info, $"------- {assemblyVersion} -------");
            Logger.WriteLog(LogLevelEnum.Info, "");

            // The palette's maximum contrast follows the contrast track bar's maximum.
            Palette.MaxContrast = zoomTrackBarControlContrast.Properties.Maximum;

            // The timer is created here but started only when start-up completes, so no tick runs
            // before _project is set.
            _updateTimer = new System.Timers.Timer();
            _updateTimer.Interval = 200;
            // Tick counts come from the 200 ms interval: 800 / 200 = 4 ticks between position updates,
            // and 60000 / 200 = 300 ticks, one minute, between status reading requests.
            Constants.TimerTicksBetweenPositionUpdate = (int)(800 / _updateTimer.Interval);
            Constants.TimerTicksBetweenStatusReadingRequests = (int)(60000 / _updateTimer.Interval);
            _updateTimer.Elapsed += UpdateTimer_Elapsed;

            Constants.UnitSystem = Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;

            // The project is the container's IProject, used here as the concrete ProjectInfo.
            _project = (ProjectInfo)Program.ServiceProvider.GetRequiredService<IProject>();
            _project.PropertyChangedEvent += Project_PropertyChangedEvent;
            _project.ArrayStatusChanged += Project_ArrayStatusChanged;
            ReceiverManager.TotalStationManager.Project = _project;

            var settingsString = Settings.Default.SerialPortSetting;
            if (!string.IsNullOrEmpty(settingsString))
            {
                // Stored serial port settings are applied only when a settings string exists.
                CoreService.AssignSerialPortSettings(new SerialPortSettings(true) { SettingsAsString = settingsString });
            }

            _project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;
            _project.ProjectStatus.ValueChangedEvent += ProjectStatus_ValueChangedEvent;

            // Without a stored root, a Talon folder under Documents is created if needed and saved
            // as the project root.
            if (string.IsNullOrEmpty(Settings.Default.ProjectRootPath))
            {
                var rootFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), "Talon");
                if (!Directory.Exists(rootFolder))
                {
                    Directory.CreateDirectory(rootFolder);
                }
                Settings.Default.ProjectRootPath = rootFolder;
                Settings.Default.Save();
            }

            var defaultFilterQualityLevels = Settings.Default.DefaultGpsFixFilter;
            var enumValues = (GpsFixLevelsEnum[])Enum.GetValues(typeof(GpsFixLevelsEnum));

            // A missing filter, one whose length no longer matches the enum, or one with nothing
            // selected is reset to accept only RealTime fixes, and then saved.
            if (defaultFilterQualityLevels == null || defaultFilterQualityLevels.Length != enumValues.Length ||
                !defaultFilterQualityLevels.Any(o => o))
            {
                // The flags line up with Enum.GetValues order, so the reset array is true only at
                // the RealTimeKinematic position; the approved set built below then holds that
                // single index.
                defaultFilterQualityLevels = enumValues.Select(o => o == GpsFixLevelsEnum.RealTimeKinematic).ToArray();
                Settings.Default.DefaultGpsFixFilter = defaultFilterQualityLevels;
                Settings.Default.Save();
            }

            // Each true flag turns its array index into an approved fix level.
            GpsManager.ApprovedFixQualityLevels = new HashSet<int>(defaultFilterQualityLevels
                .Select((o, index) => new { Val = o, Index = index }).Where(o => o.Val).Select(o => o.Index));

            // A stored zero means unset and is replaced by 0.5.
            if (Settings.Default.DefaultMinimumDistanceBetweenTwoPositions == 0)
            {
                // Example: a stored 0 becomes 0.5, while a stored 0.2 is kept.
                Settings.Default.DefaultMinimumDistanceBetweenTwoPositions = 0.5;
                Settings.Default.Save();
            }

            try
            {
                // A failure here is logged and start-up continues without channel configurations.
                var channelConfigurations = Helper.LoadChannelConfigurations(Constants.FolderForChannelConfigurations, out var poleHeight);

                // A negative pole height means none was given, and the project value is left
                // unchanged.
                if (poleHeight >= 0)
                {
                    _project.PositionPoleHeight = poleHeight;
                }

                CoreService.SetChannelConfigurations(channelConfigurations);
            }
            catch (Exception exception)
            {
                Logger.WriteLog(LogLevelEnum.Error, $"Could not load channel configs:{exception.Message}!");
            }

            // Wheel and map object loading report problems through an out message, which is logged
            // as a warning without stopping start-up.
            var wheels = Helper.LoadWheelConfigurations(Constants.FolderForWheelConfigurations, out string startupErrorMessage);
            CoreService.SetWheels(wheels);
            if (!string.IsNullOrEmpty(startupErrorMessage))
            {
                Logger.WriteLog(LogLevelEnum.Warning, $"Error during startup of application:{startupErrorMessage}");
            }

            // Map object definitions are read with no project path.
            var mapObjects = ProjectFileDataHandler.ReadMapObjectDefinitions(null, out startupErrorMessage);
            CoreService.SetMapObjectDefinitions(mapObjects);
            if (!string.IsNullOrEmpty(startupErrorMessage))
            {
                Logger.WriteLog(LogLevelEnum.Warning, $"Error during startup of application:{startupErrorMessage}");
            }

            ReadAndAssignDefaultProjectProperties();

            // The receiver manager is created only outside combined-files mode. There _raptorManager
            // stays unset, which code that uses it must allow for.
            if (Helper.ApplicationMode != ApplicationModeEnum.OnlyForCombinedFiles)
            {
                // The manager gets IsPositioningSystemOk as its position check and the stored
                // receiver mode cast to its enum.
                _raptorManager = new ReceiverManager.ReceiverManager(_eth, _project, _positioningSystemService,
                    Program.ServiceProvider.GetRequiredService<IEventAggregator>(), IsPositioningSystemOk,
                    Program.ServiceProvider.GetRequiredService<IProjectSettingsService>(), _logger)
                {
                    ReceiverMode = (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode,
                };

                // Missed traces before a warning, the allowed wheel-to-GPS distance difference and
                // the soil velocity come from the settings.
                _raptorManager.SetMeasureSettingsToUse(
                    Settings.Default.MissedTracesInRowBeforeWarning,
                    Settings.Default.MaxiumDistanceDiffBetweenWheelAndGps,
                    Settings.Default.SoilVelocity);
                _raptorManager.IssueEvent += RaptorManager_IssueEvent;
                _raptorManager.StartAndStopMeasureProgressEvent += RaptorManager_StartAndStopMeasureProgressEvent;
            }
        }

        /// <summary>
        /// On a start-up exception the error is logged, the splash is closed, the message is shown
        /// and the form closes; nothing below runs.
        /// </summary>
        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs eRun)
        {
            if (eRun.Error != null)
            {
                Logger.WriteLog(LogLevelEnum.Error, "Start-up failed: " + eRun.Error.Message, eRun.Error);
                DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false, 0, this);
                XtraMessageBox.Show(this, eRun.Error.Message, Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
                return;
            }

            // The debug settings colour the centre panel, so they are applied on the UI thread.
            if (_raptorManager != null)
            {
                // ApplyDebugSettings writes to the receiver manager, so it is skipped in
                // combined-files mode.
                ApplyDebugSettings();
            }

            Logger.WriteLog(LogLevelEnum.Info, "Start initializing window controls");
            InitializeWindowsAndControls();

            if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
            {
                // Combined-files mode opens straight into the project overview.
                InitializeProjectOverviewControl();
            }

            Logger.WriteLog(LogLevelEnum.Info, "Window controls initialized. Finish initialization!");

            // The settings controls get the manager, which is null in combined-files mode.
            SettingsControlManager.ReceiverManager = _raptorManager;
            // The timer starts only now, after the project, manager and status bar controls exist.
            _updateTimer.Start();
            DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false, 500, this);
        }

        private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Open preferences are saved before anything is torn down.
            _appMenu?.GetPreferences()?.SaveData();
            // The timer stops first so no tick reads status while the manager closes.
            _updateTimer?.Stop();

            // The project is the container's singleton and outlives the form.
            if (_project != null)
            {
                _project.PropertyChangedEvent -= Project_PropertyChangedEvent;
                _project.ArrayStatusChanged -= Project_ArrayStatusChanged;
                _project.ProjectDirectoryChangedEvent -= Project_ProjectDirectoryChangedEvent;
                _project.ProjectStatus.ValueChangedEvent -= ProjectStatus_ValueChangedEvent;
            }

            if (_project != null && _project.ProjectStatus.MeasureOngoing)
            {
                // The stop is started and not awaited because the form is already closing; exceptions
                // from the task are still surfaced.
                _raptorManager?.StopMeasureAsync(true).ForgetTaskResultButNotExceptions();
            }

            // The manager is closed without waiting; the form does not hold its closing for it.
            _raptorManager?.CloseAsync().ForgetTaskResultButNotExceptions();

            // The Ethernet server is stopped last.
            _eth?.StopServer();

            // A minimized state is never persisted, so the next start does not open minimized.
            // Location and size are saved only in the normal state.
            if (WindowState != FormWindowState.Minimized)
            {
                Settings.Default.WindowsState = (int)WindowState;
                if (WindowState == FormWindowState.Normal)
                {
                    Settings.Default.WindowLocation = Location;
                    Settings.Default.WindowSize = Size;
                }

                Settings.Default.Save();
            }
        }

        /// <summary>
        /// Disposes the designer components before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion

        #region Timer and status

        /// <summary>
        /// System.Timers raises this on a pool thread. With the 200 ms interval and 300 ticks per
        /// status read, temperatures and battery are read about once a minute.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                // The timer is disabled while a tick runs so ticks cannot overlap.
                _updateTimer.Enabled = false;
                ++_timerTicksOccuredForStatusReading;
                // Status is read only every Constants.TimerTicksBetweenStatusReadingRequests ticks.
                if ((_timerTicksOccuredForStatusReading % Constants.TimerTicksBetweenStatusReadingRequests) == 0)
                {
                    // Temperatures are requested only with an open project, a receiver manager and
                    // no measure running; the battery text is refreshed every status period
                    // regardless.
                    if (_project.ProjectDirectory != null && _raptorManager != null && !_project.ProjectStatus.MeasureOngoing)
                    {
                        ReadTemperatureFromReceivers();
                    }

                    PrintBatteryLevelForMasterReceiver();
                    _timerTicksOccuredForStatusReading = 0;
                }

                _updateTimer.Enabled = true;
            }
            catch (Exception exception)
            {
                Logger.WriteLog(LogLevelEnum.Error, "Error when reading the receiver status.", exception);
                // After an error the timer is enabled again, so one failed read does not stop
                // later ones.
                _updateTimer.Enabled = true;
            }
        }

        private void Eth_StateChangedEvent(object sender, bool started)
        {
            // Ethernet start and stop are logged and change nothing else.
            Logger.WriteLog(LogLevelEnum.Info, started ? "Ethernet started" : "Ethernet stopped");
        }

        /// <summary>
        /// Used as a one-shot handler: it removes itself on the first battery report of that status
        /// object.
        /// </summary>
        private void ReceiverStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A battery report of the master receiver refreshes the battery text.
            if (e.PropertyName == nameof(ReceiverStatus.BatteryLevel))
            {
                ((ReceiverStatus)sender).PropertyChanged -= ReceiverStatus_PropertyChanged;
                PrintBatteryLevelForMasterReceiver();
            }
        }

        /// <summary>
        /// Only two issue types act; any other type is ignored.
        /// </summary>
        private void RaptorManager_IssueEvent(object sender, IssueInfo e)
        {
            switch (e.IssueType)
            {
                case IssueInfo.IssueTypeEnum.DistanceDiffIssue:
                    Logger.WriteLog(LogLevelEnum.Warning, "Position diff too much");
                    break;
                case IssueInfo.IssueTypeEnum.StatusEvent:
                    if (!string.IsNullOrEmpty(e.Message))
                    {
                        // The event may come from a non-UI thread, so the list box is changed
                        // through BeginInvoke, and each new line is scrolled into view.
                        listBoxControlLogMessages.BeginInvoke(new Action(() =>
                        {
                            listBoxControlLogMessages.Items.Add(e.Message);
                            listBoxControlLogMessages.MakeItemVisible(listBoxControlLogMessages.Items.Count - 1);
                            // The log list is capped at 100 entries by removing the oldest after each
                            // add.
                            if (listBoxControlLogMessages.Items.Count > 100)
                            {
                                listBoxControlLogMessages.Items.RemoveAt(0);
                            }
                        }));
                    }
                    break;
            }
        }

        /// <summary>
        /// Each measure state, not only a start, leads to a side panel update.
        /// </summary>
        private void RaptorManager_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum state, MeasureEventArgs e)
        {
            // A started measure shows the channel view; the side panel follows the measure state.
            if (state == MeasureStartAndStopStatesEnum.MeasureStarted)
            {
                _stopMeasurePending = false;
                if (_currentViewType != MainViewEnum.ChannelView && _currentViewType != MainViewEnum.MapView)
                {
                    // A channel view made before is reloaded once shown (a scan since then made new
                    // channel objects); one this start makes is loaded as it is made.
                    var channelViewExisted = _channelViewControl != null;
                    SetActiveView(MainViewEnum.ChannelView);
                    if (channelViewExisted)
                    {
                        CreateOrUpdateRadarViews();
                    }
                }
                else
                {
                    // With the channel or map view already shown, the radar views are created or
                    // reloaded in place.
                    CreateOrUpdateRadarViews();
                }
            }

            UpdateSidePanel();
        }

        #endregion

        #region Project events

        private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum status)
        {
            // The channel selector is refreshed for every array status, good or bad.
            _channelViewControl?.RefreshView(Talon.Controls.ChannelViewControl.RefreshEnum.RefreshSelector);

            // While a stop is already pending, further array faults do not abort again.
            if (status != ArrayStatusEnum.AllOk && !_stopMeasurePending && _project.ProjectStatus.MeasureOngoing)
            {
                _stopMeasurePending = true;
                Logger.WriteLog(LogLevelEnum.Warning, $"Array has errors and the measure is aborted. Array status:{status}");
                _raptorManager.StopMeasureAsync(true).ForgetTaskResultButNotExceptions();
                // The message box is queued with BeginInvoke so this handler returns without
                // waiting for the user.
                BeginInvoke(new Action(() => XtraMessageBox.Show(this, $"Connected array has errors! Measure aborted! Check array and restart measure! Reported error:{status}",
                    "Array error", MessageBoxButtons.OK, MessageBoxIcon.Error)));
            }

            _lastArrayStatus = status;
            // Only the first array's status changes refresh the master battery text.
            if (arrayIndex == 0)
            {
                PrintBatteryLevelForMasterReceiver();
            }
        }

        /// <summary>
        /// Properties are matched by name; other names are ignored.
        /// </summary>
        private void Project_PropertyChangedEvent(string propertyName)
        {
            switch (propertyName)
            {
                case "PositioningSystem":
                    if (_mapViewControl != null)
                    {
                        _mapViewControl.Clear(Talon.Controls.MapViewControl.MapItemTypeEnum.All);
                        SetMapModeFormCurrentPositioningSystem();
                    }

                    // The positioning system changes the map's content and the side panel, so both
                    // are redone.
                    UpdateSidePanel();
                    break;
                case "DeveloperMode":
                    if (_raptorManager != null)
                    {
                        ApplyDebugSettings();
                    }
                    break;
            }
        }

        private void ProjectStatus_ValueChangedEvent(StatusValueTypeEnum valueType, int value)
        {
            if (valueType == StatusValueTypeEnum.SwathNumber)
            {
                // Swath 0 means no swath is open, so it is shown as dashes.
                SetBarItemText(barStaticItemSwathNumber, value == 0 ? "Swath:--" : $"Swath:{value}");
            }
        }

        /// <summary>
        /// Marshals to the UI thread before touching the status bar.
        /// </summary>
        private void Project_ProjectDirectoryChangedEvent()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(Project_ProjectDirectoryChangedEvent));
                return;
            }

            // Without a project directory the caption reads "--None--".
            barStaticItemProjectName.Caption = _project.ProjectDirectory ?? "--None--";
            statusBarControl1.RefreshDataFromProject();

            // The receiver list is opened automatically when a project with receivers is opened and
            // any array reports a fault.
            if (_project.Receivers.Count > 0 && !string.IsNullOrEmpty(_project.ProjectDirectory) && !_project.Receivers.ArrayInformation.AreAllArraysOk)
            {
                ShowReceiverList(_project.Receivers.ArrayInformation.GetStatusForAllArrays(), null);
            }

            if (string.IsNullOrEmpty(_project.ProjectDirectory))
            {
                // Closing the project also clears the current position text.
                SetBarItemText(barStaticItemCurrentPosition, "");
            }
        }

        #endregion

        #region Views and tools

        //Loads control for start of project, NewOrContinueProjectControl
        private void ProjectControl_ProjectTypeSelection(NewOrContinueProjectControl.ProjectSelectionEnum obj)
        {
            // Set only when a project was actually opened; decides below whether the overview
            // tools or the project selection tools are shown.
            var openOrCreate = false;

            // Each choice ends by showing the overview tools when a project was opened and the
            // selection tools otherwise.
            switch (obj)
            {
                case NewOrContinueProjectControl.ProjectSelectionEnum.NewProject:
                    // New project shows its own tools and returns early.
                    SetTools(ToolTypeEnum.NewProject);
                    return;
                case NewOrContinueProjectControl.ProjectSelectionEnum.OpenProject:
                    try
                    {
                        var folderBrowserDialog = new XtraFolderBrowserDialog();
                        // Starts from the current project's folder, falling back to the configured
                        // root folder when no project is open.
                        var directoryList = _project.ProjectDirectory ?? Settings.Default.ProjectRootPath;

                        // GetDirectories returns paths that already start with the given folder,
                        // so Path.Combine yields the first subfolder's path; a missing root folder
                        // throws and ends in the warning below.
                        var folders = Directory.GetDirectories(directoryList);
                        if (folders != null && folders.Length > 0)
                        {
                            directoryList = Path.Combine(directoryList, folders[0]);
                        }

                        folderBrowserDialog.SelectedPath = directoryList;
                        if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                        {
                            // The project name is the selected folder's last path part.
                            OpenOrCreateProject(new MostRecentProject(Path.GetFileName(folderBrowserDialog.SelectedPath), folderBrowserDialog.SelectedPath));
                            openOrCreate = _project.ProjectDirectory != null;
                        }
                    }
                    catch
                    {
                        MessageBox.Show("Could not display browse dialog. Please try again!", "Dialog issue", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case NewOrContinueProjectControl.ProjectSelectionEnum.ContinueLastProject:
                    // The wait form opened here is closed below, on failure or at the end.
                    splashScreenManagerLoadComponent.ShowWaitForm();
                    ReadAndAssignDefaultProjectProperties();
                    if (!string.IsNullOrEmpty(Settings.Default.LastProjectDirectory) && Directory.Exists(Settings.Default.LastProjectDirectory))
                    {
                        OpenOrCreateProject(new MostRecentProject("", Settings.Default.LastProjectDirectory));

                        // A null directory after the call means the open did not succeed.
                        if (_project.ProjectDirectory != null)
                        {
                            if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
                            {
                                TotalStationManager.SetCoordinateOrientation(_project.CoordinateOrientationForTotalStation);
                            }

                            openOrCreate = true;
                        }
                    }
                    else
                    {
                        splashScreenManagerLoadComponent.CloseWaitForm();
                        XtraMessageBox.Show($"Last project open failure! Project folder {(string.IsNullOrEmpty(Settings.Default.LastProjectDirectory) ? "<No directory>" : Settings.Default.LastProjectDirectory)} doesn't exist!", "Project failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
                // After the trace dialog closes the selection tools are shown again, since no
                // project was opened.
                case NewOrContinueProjectControl.ProjectSelectionEnum.TraceView:
                    ShowTraceDialog();
                    break;
            }

            if (openOrCreate)
            {
                SetTools(ToolTypeEnum.ProjectOverviewTools);
            }
            else
            {
                SetTools(ToolTypeEnum.SelectProjectTools);
            }

            // Covers the wait form left open by a successful continue.
            if (splashScreenManagerLoadComponent.IsSplashFormVisible)
                splashScreenManagerLoadComponent.CloseWaitForm();
        }

        //Requested from MeasurePanelControl, MapViewControl and the menu controls
        private void MainForm_MeasurePanelCommandRequested(IProject project, ApplicationCommandEnum command, CommandArgs commandData)
        {
            // One handler serves the measure panel, the map view and the application menu, so
            // every command works on the form's own project.
            switch (command)
            {
                case ApplicationCommandEnum.TraceView:
                    ShowTraceDialog();
                    break;
                case ApplicationCommandEnum.ReceiverList:
                    ShowReceiverList(_project.Receivers.ArrayInformation.GetStatusForAllArrays(), null);
                    break;
                case ApplicationCommandEnum.CloseControls:
                    SetTools(string.IsNullOrEmpty(_project.ProjectDirectory) ? ToolTypeEnum.SelectProjectTools : ToolTypeEnum.ProjectOverviewTools);
                    break;
                case ApplicationCommandEnum.SurfaceFeatureManager:
                    // The surface feature form is modal; its FormClosing handler stores the edited
                    // definitions and is removed once the dialog returns.
                    var subSurfaceFeaturesForm = new Form();
                    subSurfaceFeaturesForm.Text = $"Surface features";
                    subSurfaceFeaturesForm.Icon = CommonControls.Helper.HostIcon;
                    var control = new SurfaceFeaturesControl();
                    control.LoadData(CoreService.DefinedMapObjects, _project.MapObjects);
                    subSurfaceFeaturesForm.ClientSize = control.Size;
                    subSurfaceFeaturesForm.Controls.Add(control);
                    subSurfaceFeaturesForm.FormClosing += SurfaceFeatureForm_FormClosing;
                    subSurfaceFeaturesForm.ShowDialog();
                    subSurfaceFeaturesForm.FormClosing -= SurfaceFeatureForm_FormClosing;
                    break;
                case ApplicationCommandEnum.CreateProject:
                    // Arguments: the project holding the entered settings and the directory to create.
                    if (CreateNewProject((ProjectInfo)commandData.Arguments[0], (string)commandData.Arguments[1], out string error))
                    {
                        ShowOrHideMeasureControls(true);
                    }
                    else
                    {
                        // Cancel tells the calling control that the project was not created, so it
                        // can keep its input.
                        commandData.Cancel = true;
                        XtraMessageBox.Show(this, error, Resources.Project_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
            }
        }

        private void SurfaceFeatureForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The surface feature form holds exactly one control, a SurfaceFeaturesControl.
            var surfaceFeatureObjectDefinitions = ((SurfaceFeaturesControl)((Form)sender).Controls[0]).GetMapObjectDefinitions();
            // A null result keeps the current definitions; otherwise they replace the defined ones
            // and are written to disk, where a write failure is only logged.
            if (surfaceFeatureObjectDefinitions != null)
            {
                CoreService.SetMapObjectDefinitions(surfaceFeatureObjectDefinitions);
                if (!ProjectFileDataHandler.WriteMapObjectDefinitions(null, CoreService.DefinedMapObjects, out var errorString))
                {
                    Logger.WriteLog(LogLevelEnum.Error, $"Could not write surface features to disk:{errorString}");
                }
            }
        }

        /// <summary>
        /// Puts the tool control into the centre panel (on the UI thread) in front of the views.
        /// </summary>
        private void SetToolInMeasurePanelUIThread(Control toolControl)
        {
            if (panelCenter.InvokeRequired)
            {
                panelCenter.BeginInvoke(new Action(() => SetToolInMeasurePanelUIThread(toolControl)));
                return;
            }

            // The control is added once; later calls only show, raise and focus it.
            if (!panelCenter.Controls.Contains(toolControl))
            {
                panelCenter.Controls.Add(toolControl);
            }

            toolControl.Visible = true;
            toolControl.BringToFront();
            toolControl.Focus();
        }

        /// <summary>
        /// Marshals to the UI thread, redoes the layout and repaints the centre panel.
        /// </summary>
        private void UpdatePanelCenterUIThread()
        {
            if (panelCenter.InvokeRequired)
            {
                panelCenter.BeginInvoke(new Action(UpdatePanelCenterUIThread));
                return;
            }

            PerformLayoutCalculations();
            panelCenter.Refresh();
        }

        private void PanelCenter_Resize(object sender, EventArgs e)
        {
            // Each resize of the centre panel redoes the layout.
            PerformLayoutCalculations();
        }

        /// <summary>
        /// Switch from channel view to map view and vice versa
        /// </summary>
        private void SwitchToNextView()
        {
            // Nothing happens without an open project.
            if (_project.ProjectDirectory != null)
            {
                // From no view or map view, the next view is channel view once there is a swath or at
                // least one receiver, otherwise map view. From channel view it is always map view.
                var nextView = (_currentViewType == MainViewEnum.None || _currentViewType == MainViewEnum.MapView)
                    ? (_project.ProjectStatus.Swath > 0 || _project.Receivers.Count > 0) ? MainViewEnum.ChannelView : MainViewEnum.MapView
                    : MainViewEnum.MapView;

                // Example: with no view, swath 0 and two receivers the next view is ChannelView;
                // with no swath and no receivers it is MapView. SetActiveView is skipped when the
                // view would not change.
                if (nextView != _currentViewType)
                {
                    SetActiveView(nextView);
                }
            }
        }

        private void ChannelViewControl_ChannelSelected(int channelIndex)
        {
            // The selected channel is shown in the status line.
            SetBarItemText(barStaticItem1, $"Channel:{channelIndex + 1}");
        }

        private void MapViewControl_SelectedSwathClicked(int swathNumber)
        {
            // A click is ignored while measuring, for swath 0 and for the swath already open.
            if (swathNumber > 0 && !_project.ProjectStatus.MeasureOngoing && swathNumber != _project.ProjectStatus.Swath)
            {
                OpenAndShowSwath(swathNumber);
            }
        }

        private void MapViewControl_MeasureStartEnableChanged(bool obj)
        {
            // The map decides whether a measure may start and the project stores it.
            _project.CanMeasureStart = obj;
        }

        private void SwathSelectedEvent(object sender, SwathInfo e)
        {
            // A null selection is ignored.
            if (e != null)
            {
                OpenAndShowSwath(e.SwathNumber);
            }
        }

        private void SwathDeleteEvent(object sender, List<ISwath> deletedSwaths)
        {
            // The open swath is cleared when it is among those just deleted; nothing of it is written.
            if (deletedSwaths != null && deletedSwaths.Any(o => o.SwathNumber == _project.ProjectStatus.Swath))
            {
                _project.ClearData();
                _project.ProjectStatus.Clear(ClearEnum.All);
                _channelViewControl?.CloseSwath();
                ShowSwathInfoControl(false, 0);
            }

            // The map is cleared after every delete, whether or not the open swath was among the
            // deleted ones.
            _mapViewControl?.Clear(Talon.Controls.MapViewControl.MapItemTypeEnum.All);
        }

        private void BarButtonItemDeleteSwath_ItemClick(object sender, ItemClickEventArgs e)
        {
            var deleteSwathForm = new DeleteSwathForm();
            deleteSwathForm.LoadData(_project);
            // Only a confirmed dialog passes its deleted swaths on.
            if (deleteSwathForm.ShowDialog() == DialogResult.OK)
            {
                SwathDeleteEvent(this, deleteSwathForm.DeletedSwaths);
            }
        }

        private void BarButtonItemCombineSwaths_ItemClick(object sender, ItemClickEventArgs e)
        {
            ((BarButtonItemLink)e.Link).ShowPopup();
        }

        private void BarButtonItemCreateCombinedFilesCurrentSwath_ItemClick(object sender, ItemClickEventArgs e)
        {
            CreateCombinedData(_project.ProjectStatus.Swath);
        }

        private void BarButtonItemCombineAllSwaths_ItemClick(object sender, ItemClickEventArgs e)
        {
            CreateCombinedData();
        }

        private void PopupMenuCombineSwaths_Popup(object sender, EventArgs e)
        {
            try
            {
                // Exceptions here are swallowed, which leaves both items in their previous state.
                barButtonItemCreateCombinedFilesCurrentSwath.Enabled = _project.ProjectStatus.Swath >= 1;
                barButtonItemCombineAllSwaths.Enabled = _project.ProjectDirectory != null;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the combine dialog for one swath (0, the default, for all swaths of the project).
        /// </summary>
        private void CreateCombinedData(int swath = 0)
        {
            CombineSwath combineSwath = new CombineSwath(_project, swath);
            combineSwath.ShowDialog();
        }

        private void SwathList_CloseEvent(object sender, EventArgs e)
        {
            // The swath list closes to no view and the tools matching whether a project is open.
            SetActiveView(MainViewEnum.None);
            SetTools(string.IsNullOrEmpty(_project.ProjectDirectory) ? ToolTypeEnum.SelectProjectTools : ToolTypeEnum.ProjectOverviewTools);
        }

        /// <summary>
        /// With enable, builds a tooltip from the swath's title, length and data size and puts it
        /// on the swath item; a swath with no info changes nothing. Without enable, the tooltip is
        /// removed and any shown hint hidden.
        /// </summary>
        private void ShowSwathInfoControl(bool enable, int swathNumber)
        {
            if (enable)
            {
                var displaySwathInfo = _project.GetSwathInfo(swathNumber);
                if (displaySwathInfo != null)
                {
                    _swathInfoToolTip = new SuperToolTip();
                    var titleItem = new ToolTipTitleItem
                    {
                        Text = string.Format("Swath {0}", swathNumber)
                    };

                    ToolTipItem lengthInfoItem = new ToolTipItem();
                    // Wheel triggering shows a length in metres or feet, time triggering the raw
                    // value; other trigger sources leave the length item empty.
                    switch (_project.TriggerSourceType)
                    {
                        case TriggerSourceEnum.Wheel:
                            lengthInfoItem.Text = string.Format("{0} {1:N2}",
                                string.Format(Properties.Resources.SwathLength_Text, Constants.DistanceUnitStringMeterOrFeet),
                                RaptorData.Utility.ConvertToMeterOrFeetFromMeters(Constants.UnitSystem, displaySwathInfo.LengthOfSwath));
                            break;

                        case TriggerSourceEnum.Time:
                            lengthInfoItem.Text = string.Format("{0} {1:N2}", Properties.Resources.SwathTime_Text, displaySwathInfo.LengthOfSwath);
                            break;
                    }

                    var sizeNumber = 0;
                    var sizeDescriptions = new string[] { "B", "kB", "MB", "GB", "TB" };
                    double dataSize = displaySwathInfo.DataSize;

                    // Scales the byte count by 1024 per step until it is 1024 or less, or the largest
                    // unit is reached.
                    while (dataSize > 1024 && sizeNumber < sizeDescriptions.Length - 1)
                    {
                        sizeNumber++;
                        dataSize /= 1024;
                    }

                    var size = new ToolTipItem
                    {
                        Text = string.Format("{0} {1:N2}", string.Format(Properties.Resources.DataSize_Text, sizeDescriptions[sizeNumber]), dataSize)
                    };

                    _swathInfoToolTip.Items.Add(titleItem);
                    _swathInfoToolTip.Items.Add(lengthInfoItem);
                    _swathInfoToolTip.Items.Add(size);

                    SetBarItemText(barStaticItemSwathNumber, $"Swath:{swathNumber}");
                    barStaticItemSwathNumber.SuperTip = _swathInfoToolTip;
                }
            }
            else
            {
                barStaticItemSwathNumber.SuperTip = null;
                toolTipController1.HideHint();
            }
        }

        /// <summary>
        /// Only the full and measure-only modes have measure controls in the side panel. In other
        /// modes nothing happens.
        /// </summary>
        private void ShowOrHideMeasureControls(bool show)
        {
            if (Helper.ApplicationMode == ApplicationModeEnum.Default || Helper.ApplicationMode == ApplicationModeEnum.MeasureOnly)
            {
                if (InvokeRequired)
                {
                    BeginInvoke((Action)(() => { ShowOrHideMeasureControls(show); }));
                    return;
                }

                // The dock panel is shown only when hidden and hidden only when visible; before
                // hiding, focus moves to the current tool control when there is one.
                if (show && dockPanel2.Visibility != DockVisibility.Visible)
                {
                    dockPanel2.Visibility = DockVisibility.Visible;
                }
                else if (!show && dockPanel2.Visibility == DockVisibility.Visible)
                {
                    if (_toolControl != null)
                    {
                        ((Control)_toolControl).Focus();
                    }

                    dockPanel2.Hide();
                }

                // The MeasureControls instance is created the first time the panel is shown. After
                // that it is only shown or hidden.
                if (_measureControlsForSidePanel == null && show)
                {
                    _measureControlsForSidePanel = new MeasureControls(_positioningSystemService)
                    {
                        Name = "MeasureControls"
                    };

                    // Layout is suspended while the control is set up and added, so the container
                    // lays out once.
                    controlContainer1.SuspendLayout();
                    _measureControlsForSidePanel.LoadData(_project, _raptorManager);
                    _measureControlsForSidePanel.Dock = DockStyle.Top;
                    // The initial close button action depends on whether a project is active.
                    // SetActiveView sets it again on every view change.
                    _measureControlsForSidePanel.CloseButtonFunction = _project.IsProjectActive ?
                        MeasureControls.CloseButtonFunctionEnum.CloseProject :
                        MeasureControls.CloseButtonFunctionEnum.CloseCurrentView;
                    _measureControlsForSidePanel.ActionRequestedEvent += MeasureControlsForSidePanel_ActionRequestedEvent;
                    controlContainer1.Controls.Add(_measureControlsForSidePanel);
                    _measureControlsForSidePanel.BringToFront();
                    controlContainer1.ResumeLayout();
                    // The new control is sized at once through UpdateSidePanel.
                    UpdateSidePanel();
                }
                else if (_measureControlsForSidePanel != null)
                {
                    // On later calls only the control's visibility follows the argument.
                    _measureControlsForSidePanel.Visible = show;
                }
            }
        }

        /// <summary>
        /// Marshals to the container's thread and then needs a project. The measure controls get
        /// the container height minus the heights of the other visible controls.
        /// </summary>
        private void UpdateSidePanel()
        {
            if (controlContainer1.InvokeRequired)
            {
                controlContainer1.BeginInvoke(new Action(() => UpdateSidePanel()));
            }
            else if (_project != null)
            {
                // Contrast and time gain belong to the radargram.
                panelControlDefaultSidePanelControls.Visible = _currentViewType == MainViewEnum.ChannelView;

                if (_project.ProjectStatus.MeasureOngoing)
                {
                    controlContainer1.Refresh();
                }

                var visibleOtherControlsHeight = 0;

                foreach (Control control in controlContainer1.Controls)
                {
                    if (control.Visible && control != _measureControlsForSidePanel)
                    {
                        visibleOtherControlsHeight += control.Height;
                    }
                }

                // Example: a 600 px container with 150 px of other visible controls gives 450;
                // with a 500 px minimum height it becomes 500, while a result of 40 is ignored.
                var height = controlContainer1.ClientSize.Height - visibleOtherControlsHeight;
                if (_measureControlsForSidePanel != null && height != _measureControlsForSidePanel.Height)
                {
                    // Heights under 50 are ignored, so the panel keeps its size. Otherwise the height
                    // is raised to at least the panel's minimum.
                    if (height >= 50)
                    {
                        if (height < _measureControlsForSidePanel.MinimumSize.Height)
                        {
                            height = _measureControlsForSidePanel.MinimumSize.Height;
                        }
                        _measureControlsForSidePanel.Height = height;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike UpdateSidePanel, this measures from the lowest bottom edge of the other visible
        /// controls and ignores a height below the minimum instead of raising it. Example: 600 px
        /// container, lowest bottom at 200 px, so 400 px is applied when the minimum is 400 or
        /// less.
        /// </summary>
        private void ControlContainer1_Layout(object sender, LayoutEventArgs e)
        {
            if (_measureControlsForSidePanel != null)
            {
                // The measure controls fill whatever height is left below the lowest other visible
                // control, or the whole container when no other control is visible.
                int lastBottom = 0;
                foreach (Control control in controlContainer1.Controls)
                {
                    if (control.Visible && control != _measureControlsForSidePanel && control.Bottom > lastBottom)
                    {
                        lastBottom = control.Bottom;
                    }
                }

                int height = controlContainer1.ClientSize.Height - lastBottom;
                if (height >= _measureControlsForSidePanel.MinimumSize.Height && height != _measureControlsForSidePanel.Height)
                {
                    _measureControlsForSidePanel.Height = height;
                }
            }
        }

        private void MeasureControlsForSidePanel_ActionRequestedEvent(object sender, MeasureControls.ActionTypeEnum e)
        {
            // Only the listed actions are handled; the close action depends on the function the
            // side panel currently shows.
            switch (e)
            {
                case MeasureControls.ActionTypeEnum.AddMarker:
                    AddMarkerAtCurrentSwathPosition();
                    break;
                case MeasureControls.ActionTypeEnum.Close:
                    switch (((MeasureControls)sender).CloseButtonFunction)
                    {
                        case MeasureControls.CloseButtonFunctionEnum.CloseCurrentView:
                            ShowSwathInfoControl(false, 0);
                            SetActiveView(MainViewEnum.None);
                            SetTools(string.IsNullOrEmpty(_project.ProjectDirectory) ? ToolTypeEnum.SelectProjectTools : ToolTypeEnum.ProjectOverviewTools);
                            break;
                        case MeasureControls.CloseButtonFunctionEnum.CloseSwath:
                            ShowSwathInfoControl(false, 0);
                            SetActiveView(MainViewEnum.None);
                            SetTools(ToolTypeEnum.ProjectOverviewTools);
                            break;
                        case MeasureControls.CloseButtonFunctionEnum.StopManualTrigMeasure:
                            // A manual-trigger measure is stopped without waiting and with false,
                            // unlike the abort on array faults.
                            _raptorManager?.StopMeasureAsync(false).ForgetTaskResultButNotExceptions();
                            break;
                        case MeasureControls.CloseButtonFunctionEnum.CloseProject:
                            if (_project.ProjectStatus.MeasureOngoing)
                            {
                                // A running measure is closed with the soil velocity converted to
                                // metres per microsecond before the project directory is cleared.
                                _project.CloseMeasure(CoreService.SoilVelicityAsMetersPerMicrosecond(Settings.Default.SoilVelocity), true);
                            }

                            // Clearing the directory leads to
                            // Project_ProjectDirectoryChangedEvent, which resets the project
                            // caption.
                            _project.SetProjectDirectory(null, false);
                            SetActiveView(MainViewEnum.None);
                            SetTools(ToolTypeEnum.SelectProjectTools);
                            break;
                    }
                    break;
                case MeasureControls.ActionTypeEnum.SurfaceFeatures:
                    // The map view is activated first so that the map control is available before the
                    // surface feature tool starts.
                    if (_currentViewType != MainViewEnum.MapView)
                    {
                        SetActiveView(MainViewEnum.MapView);
                    }
                    _mapViewControl?.StartNewMapObjectTool();
                    break;
                case MeasureControls.ActionTypeEnum.SwitchView:
                    SwitchToNextView();
                    break;
                case MeasureControls.ActionTypeEnum.SwathList:
                    SetActiveView(MainViewEnum.SwathList);
                    break;
            }
        }

        private void ZoomTrackBarControlContrast_EditValueChanged(object sender, EventArgs e)
        {
            // Both track bars feed LevelsChanged; the time gain bar drives the exponential time
            // gain only.
            LevelsChanged(LevelAdjustmentTypeEnum.Contrast, Convert.ToInt32(zoomTrackBarControlContrast.EditValue));
        }

        private void ZoomTrackBarControlTimeGain_EditValueChanged(object sender, EventArgs e)
        {
            LevelsChanged(LevelAdjustmentTypeEnum.TimeGainExponential, Convert.ToInt32(zoomTrackBarControlTimeGain.EditValue));
        }

        #endregion

        #region Measuring

        /// <summary>
        /// Asked by the receiver manager when the positioning is not usable: measure anyway?
        /// </summary>
        private bool StartMeasureCallback(string issue)
        {
            // Invoke blocks the calling thread until the user answers, so the answer reaches the
            // receiver manager as the return value.
            if (InvokeRequired)
            {
                return (bool)Invoke(new Func<string, bool>(StartMeasureCallback), issue);
            }

            return XtraMessageBox.Show(this, issue + Environment.NewLine + "Start measure anyway?", "Start measure",
                MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes;
        }

        private void ButtonTestMode_Click(object sender, EventArgs e)
        {
        }

        private void ButtonDisableKeepAliveAndAdditionalData_Click(object sender, EventArgs e)
        {
            // Without a receiver manager, as in combined-files mode, the button does nothing.
            if (_raptorManager == null)
            {
                return;
            }

            // Keep-alive checks are turned off locally before the receivers are told, so the missing
            // keep-alive messages are not reported as lost connections.
            _raptorManager.EnableKeepAliveChecks = false;
            ConnectControl.EnableKeepAliveAfterScan = false;
            ((SimpleButton)sender).Tag = true;

            // The command goes to every receiver in the project, whether or not it is connected.
            foreach (var item in _project.Receivers)
            {
                // A keep-alive interval of 0xFFFFFFFF turns the receiver's keep-alive messages off; sent
                // to every receiver with no wait for an answer.
                _raptorManager.PerformCommand(item, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL, AnswerWaitModeEnum.DoNotWait, new byte[] { 255, 255, 255, 255 }, false, 0);
            }
        }

        #endregion

        #region Dialogs

        /// <summary>
        /// Opens the trace window modally. For its duration keep-alive checks and the direction
        /// indicator are turned off, and afterwards the indicator is turned back on, while
        /// keep-alive checks are restored only if they were on before.
        /// </summary>
        private void ShowTraceDialog()
        {
            if (_traceViewCalibrationForm == null)
            {
                // While scanning, the call does nothing and shows no message.
                if (_raptorManager == null || _raptorManager.StateForScanning == StateForScanningEnum.None)
                {
                    var keepAliveChecks = _raptorManager?.EnableKeepAliveChecks ?? false;
                    if (_raptorManager != null)
                    {
                        _raptorManager.EnableKeepAliveChecks = false;
                    }

                    if (_directionIndicator != null)
                    {
                        _directionIndicator.Enable = false;
                    }

                    var currentMonitor = Screen.FromControl(this);
                    // The dialog cannot grow beyond the monitor the main form is on.
                    _traceForm = new TraceDialog
                    {
                        MaximumSize = currentMonitor.Bounds.Size
                    };
                    _traceForm.InitializeControl(_project, _raptorManager);
                    _traceForm.ShowDialog();

                    if (_directionIndicator != null)
                    {
                        _directionIndicator.Enable = true;
                    }
                    _traceForm = null;

                    if (keepAliveChecks)
                    {
                        _raptorManager.EnableKeepAliveChecks = true;
                    }
                }
            }
            else
            {
                MessageBox.Show("Cannot show trace window when single trace and calibration form is shown!",
                    "Trace window", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }

        private void TraceViewForm_TraceAndSampleSelected(uint traceNumber, int sample, bool selected)
        {
            // The trace and sample picked in the calibration form go to the log.
            Logger.WriteLog(LogLevelEnum.Info, $"Trace {traceNumber}, sample {sample} {(selected ? "selected" : "deselected")}");
        }

        private void TraceViewForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Both handlers are removed before the field is cleared, so the closed form keeps no
            // link to this window and a new calibration form can open.
            _traceViewCalibrationForm.TraceAndSampleSelected -= TraceViewForm_TraceAndSampleSelected;
            _traceViewCalibrationForm.FormClosed -= TraceViewForm_FormClosed;
            _traceViewCalibrationForm = null;
            // The calibration form may have changed the receivers' use mode; back to measuring.
            _project.SetReceiverUseMode(ProjectInfo.ReceiverUseEnum.Normal);
        }

        /// <summary>
        /// Deselections are not logged.
        /// </summary>
        private void RadargramForFirstShownChannel_TraceSelected(uint traceNumber, int sample, bool selected)
        {
            // Developer mode: the trace and sample picked in the radargram go to the log.
            if (selected)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Radargram trace {traceNumber}, sample {sample} selected");
            }
        }

        private void ShowReceiverList(List<ArrayStatusAndMessageInfo> status, string message)
        {
            // Marshals with a blocking Invoke; an exception during the marshal is swallowed and
            // the list is not shown.
            if (InvokeRequired)
            {
                try
                {
                    Invoke(new Action(() => ShowReceiverList(status, message)));
                }
                catch { }

                return;
            }

            // With no caller message, the status message of the first array entry that is not Ok is
            // shown.
            if (string.IsNullOrEmpty(message) && status.Any(o => o.ArrayStatus != ArrayStatusEnum.AllOk))
            {
                message = status.First(o => o.ArrayStatus != ArrayStatusEnum.AllOk).StatusMessage;
            }

            // The window is built and wired only once.
            if (_receiverListWindow == null)
            {
                _receiverListWindow = new ReceiverListForm();
                _receiverListWindow.FormClosed += ReceiverListWindow_ClosingPanel;
                var control = _receiverListWindow.ReceiverListControl;
                // The grid's rows are the project's receivers as they are now.
                _receiverViewList.Clear();
                foreach (var receiver in _project.ReceiverList)
                {
                    _receiverViewList.Add(new ReceiverViewInfo(receiver));
                }
                // Errors are displayed before the receivers and the project are handed to the
                // control.
                control.CheckAndDisplayErrors(status, message);

                control.SetReceiversToShow(_receiverViewList, _raptorManager);
                control.InitializeControl(_project, _raptorManager);

                _receiverListWindow.SetArrayStatusAndHandler(status, ArrayStatusHelpHandler);
                _receiverListWindow.Show(this);
                _receiverListWindow.BringToFront();
            }
            else
            {
                // An open window only gets the new status and errors; its receiver rows are not
                // rebuilt.
                _receiverListWindow.SetArrayStatusAndHandler(status, ArrayStatusHelpHandler);
                _receiverListWindow.Show();
                _receiverListWindow.ReceiverListControl.CheckAndDisplayErrors(status, message);
                _receiverListWindow.BringToFront();
            }
        }

        private void ReceiverListWindow_ClosingPanel(object sender, FormClosedEventArgs e)
        {
            ((ReceiverListForm)sender).FormClosed -= ReceiverListWindow_ClosingPanel;
            // Clearing the field lets the next ShowReceiverList build a fresh window.
            _receiverListWindow = null;
        }

        private void ShowCheckUpdateDialog(Version version, string url)
        {
            // Marshals to the UI thread; a Yes with an empty URL opens nothing.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => ShowCheckUpdateDialog(version, url)));
                return;
            }

            if (XtraMessageBox.Show(this, $"Version {version} is available.{Environment.NewLine}Open the download page?", "Check for updates",
                    MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes && !string.IsNullOrEmpty(url))
            {
                // UseShellExecute must be true to open a URL in the browser.
                System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo(url) { UseShellExecute = true });
            }
        }

        #endregion

        #region Application menu

        private void MenuButtonControl1_Click(object sender, EventArgs e)
        {
            // The menu is created once and shown over the form's client area.
            if (_appMenu == null)
            {
                _appMenu = new Talon.Controls.ApplicationMenuControl { Dock = DockStyle.Fill, Visible = false };
                _appMenu.CommandRequested = MainForm_MeasurePanelCommandRequested;
                _appMenu.MenuClickEvent += AppMenu_MenuClickEvent;
                Controls.Add(_appMenu);
            }

            _appMenu.LoadData(_project);
            _appMenu.Visible = true;
            _appMenu.BringToFront();
        }

        private void AppMenu_MenuClickEvent(object sender, Talon.Controls.ApplicationMenuControl.ControlTypeEnum e)
        {
            // Close shuts the whole form; the upgrade entries hide the menu before switching view.
            switch (e)
            {
                case Talon.Controls.ApplicationMenuControl.ControlTypeEnum.Close:
                    Close();
                    break;
                case Talon.Controls.ApplicationMenuControl.ControlTypeEnum.UpgradeFirmware:
                    _appMenu.Visible = false;
                    SetActiveView(MainViewEnum.UpgradeFirmware);
                    break;
                case Talon.Controls.ApplicationMenuControl.ControlTypeEnum.UpgradeFpga:
                    _appMenu.Visible = false;
                    SetActiveView(MainViewEnum.UpgradeFPGA);
                    break;
                case Talon.Controls.ApplicationMenuControl.ControlTypeEnum.CloseMenu:
                    _appMenu.Visible = false;
                    // Preferences take effect when the menu closes.
                    if (_appMenu.GetPreferences() != null)
                    {
                        _appMenu.GetPreferences().SaveData();
                        ReadAndAssignDefaultProjectProperties();
                        // Measure settings and receiver mode reach the manager only while the
                        // project has no swath; with swaths present the manager keeps its current
                        // values.
                        if (_raptorManager != null && !_project.DoesAnySwathExist)
                        {
                            _raptorManager.SetMeasureSettingsToUse(Settings.Default.MissedTracesInRowBeforeWarning, Settings.Default.MaxiumDistanceDiffBetweenWheelAndGps, Settings.Default.SoilVelocity);
                            _raptorManager.ReceiverMode = (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode;
                        }

                        _positioningSystemStatus?.NewData();
                        _overView?.RefreshContent();
                        _measureControlsForSidePanel?.RefreshContent();
                        // The global ground velocity follows the soil velocity setting.
                        Constants.VelocityGroundInMeterPerSecond = Settings.Default.SoilVelocity;
                    }

                    // Channel configurations and wheels deleted in the menu leave their files here.
                    Helper.SaveChannelConfigurations(null, CoreService.DefinedChannelConfigurations, out _);
                    Helper.SaveWheelConfigurations(null, CoreService.DefinedWheels, out _);
                    break;
            }
        }

        #endregion
    }
}
