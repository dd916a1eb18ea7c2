/*
 * Runs the main form's startup and several of its panels, tool tips and keyboard shortcuts.
 * MainForm_Load adjusts the ribbon for the application mode and starts backgroundWorker1.
 * BackgroundWorker1_DoWork then loads settings, the project service, the configurations and,
 * outside OnlyForCombinedFiles mode, the receiver manager. BackgroundWorker1_RunWorkerCompleted
 * finishes the control setup once that work is done. The helper methods marshal onto the UI thread
 * when called from another thread. Most of them read _project and _raptorManager, so they rely on
 * the background work having assigned those fields.
 */
using CommonControls;

using CommonControls.Common;
using CommonControls.SidePanel;

using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.Utils.MVVM;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraBars.Ribbon.ViewInfo;

using QuadaLor.Core;
using QuadaLor.Core.NET;
using QuadaLor.Ethernet.NET;

using Microsoft.Extensions.DependencyInjection;

using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Editor;
using Talon.Properties;
using Talon.Viewer;

using RaptorData;

using ReceiverManager;
using ReceiverManager.SessionRestore;

using ProjectState = QuadaLor.Core.ProjectState;

using System.Diagnostics;
using System.Reflection;

namespace Talon;

public partial class MainFormRS : RibbonForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner {
    #region private/protected methods

    /// <summary>
    /// Opens the receiver list window, or refreshes it if it already exists, with the given array
    /// status and message.
    /// </summary>
    private void ShowReceiverList(List<ArrayStatusAndMessageInfo> status, string message)
    {
        // Calls from other threads are re-run on the UI thread, and any exception thrown by Invoke
        // is discarded.
        if (InvokeRequired)
        {
            try
            {
                Invoke(new Action(() => ShowReceiverList(status, message)));
            }
            catch { }

            return;
        }

        // With no message given, the text of the first status entry that is not Ok is shown
        // instead.
        if (string.IsNullOrEmpty(message) && status.Any(o => o.ArrayStatus != ArrayStatusEnum.Ok))
        {
            message = status.First(o => o.ArrayStatus != ArrayStatusEnum.Ok).StatusMessage;
        }

        // The window is built only once: the receivers to show and the control initialization are
        // set only here. A later call refreshes only the status, the help handler and the
        // displayed errors.
        if (_receiverListWindow == null)
        {
            _receiverListWindow = new ReceiverListForm();
            _receiverListWindow.FormClosed += ReceiverListWindow_ClosingPanel;
            var control = _receiverListWindow.ReceiverListControl;
            control.CheckAndDisplayErrors(status, message);

            control.SetReceiversToShow(_receiverViewList, _raptorManager);
            control.InitializeControl(_project, _raptorManager);

            _receiverListWindow.SetArrayStatusAndHandler(status, ArrayStatusHelpHandler);
            _receiverListWindow.Show();
            _receiverListWindow.BringToFront();
        }
        else
        {
            _receiverListWindow.SetArrayStatusAndHandler(status, ArrayStatusHelpHandler);
            _receiverListWindow.Show();
            _receiverListWindow.ReceiverListControl.CheckAndDisplayErrors(status, message);
            _receiverListWindow.BringToFront();
        }
    }


    /// <summary>
    /// Shows or hides a status bar tool tip for one swath, with its title, its length or duration,
    /// and its data size.
    /// </summary>
    private void ShowSwathInfoControl(bool enable, int swathNumber)
    {
        if (enable)
        {

            // If the project has no info for this swath, nothing is shown or hidden.
            var displaySwathInfo = _project.GetSwathInfo(swathNumber);
            if (displaySwathInfo != null)
            {
                _swathInfoToolTip = new SuperToolTip();
                var titleItem = new ToolTipTitleItem
                {
                    Text = string.Format("Swath {0}", swathNumber)
                };

                ToolTipItem lengthInfoItem = new ToolTipItem();
                // The length line depends on the trigger source: a distance converted to meters or
                // feet, or a time. For any other trigger source it stays empty.
                switch (_project.TriggerSourceType) {
                    case TriggerSourceEnum.GPSPositionDistance:
                        lengthInfoItem.Text = string.Format("{0} {1:N2}",
                            string.Format(Resources.SwathLength_Text, Constants.DistanceUnitStringMeterOrFeet),
                            Utility.ConvertToMeterOrFeetFromMeters(Constants.UnitSystem, displaySwathInfo.LengthOfSwath));
                        break;

                    case TriggerSourceEnum.TimeInSeconds:
                        lengthInfoItem.Text = string.Format("{0} {1:N2}", Resources.SwathTime_Text, displaySwathInfo.LengthOfSwath);
                        break;
                }


                var sizeNumber = 0;
                var sizeDescriptions = new string[] { "B", "kB", "MB", "GB", "TB" };

                var dataSize = displaySwathInfo.DataSize;

                // Divides by 1024 while the value is above 1024, moving one unit up each time. For
                // example, 3,500,000 is divided twice and ends near 3 with the label MB. A value
                // of exactly 1024 stays as 1024 B. Once past TB, the index steps back and dividing
                // stops, so larger sizes are shown in TB.
                while (dataSize > 1024)
                {
                    sizeNumber++;
                    if (sizeNumber >= sizeDescriptions.Length)
                    {
                        sizeNumber--;
                        break;
                    }
                    dataSize /= 1024;
                }

                var size = new ToolTipItem();

                size.Text = string.Format("{0} {1:N2}", string.Format(Resources.DataSize_Text, sizeDescriptions[sizeNumber]), dataSize);

                _swathInfoToolTip.Items.Add(titleItem);
                _swathInfoToolTip.Items.Add(lengthInfoItem);
                _swathInfoToolTip.Items.Add(size);

                var argsShow = new ToolTipControllerShowEventArgs
                {
                    SuperTip = _swathInfoToolTip,
                    ToolTipType = ToolTipType.SuperTip
                };

                // If this runs off the UI thread, the tool tip is built but not attached to the
                // item or shown.
                if (!StatusBar.InvokeRequired)
                {
                    var point = StatusBar.PointToScreen(barStaticItemSwathNumber.Links[0].Bounds.Location);

                    // We want the tool tip to appear ABOVE the field and not below it
                    toolTipController1.CalcSize -= ToolTipController1_CalcSizeAbove;
                    // Removing the handler before adding it keeps it subscribed only once, however
                    // often the tool tip is shown.
                    toolTipController1.CalcSize += ToolTipController1_CalcSizeAbove;

                    barStaticItemSwathNumber.SuperTip = _swathInfoToolTip;
                    toolTipController1.ShowHint(argsShow, point);
                }
            }
        }
        else
        {
            barStaticItemSwathNumber.SuperTip = null;
            toolTipController1.HideHint();
        }
    }


    /// <summary>
    /// Moves the tool tip up by its own height, so its bottom edge sits at the anchor point rather
    /// than its top edge.
    /// </summary>
    private void ToolTipController1_CalcSizeAbove(object sender, ToolTipControllerCalcSizeEventArgs e)
    {
        e.Position = new System.Drawing.Point(e.Position.X, e.Position.Y - e.Size.Height);
    }

    /// <summary>
    /// Shows the trace dialog modally, but only when the calibration form is closed and no scan is
    /// running. While scanning, nothing happens.
    /// </summary>
    private void ShowTraceDialog()
    {
        if (_traceViewCalibrationForm == null)
        {
            if (_raptorManager.StateForScanning == StateForScanningEnum.NotScanning)
            {
                // The keep-alive state is saved so it can be restored after the modal dialog. It
                // is turned back on only if it was on before.
                var keepAliveChecks = _raptorManager.EnableKeepAliveChecks;

                _raptorManager.EnableKeepAliveChecks = false;

                // The direction indicator is off while the dialog is open and is turned back on
                // when the dialog closes.
                if (_directionIndicator != null)
                {
                    _directionIndicator.Enable = false;
                }

                var currentMonitor = Screen.FromControl(this);

                // Make sure we're using controls that allow the screen to scale from the current display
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

    /// <summary>
    /// Switch from channel view to map view and vice versa
    /// </summary>
    private void SwitchToNextView()
    {
        // Nothing happens until a project directory is set.
        if (_project.ProjectDirectory != null)
        {
            // From no view or the map view, goes to the channel view when a swath has started or
            // receivers exist, and otherwise stays on the map view. From any other view, goes to
            // the map view.
            var nextView = (_currentViewType == MainViewEnum.None || _currentViewType == MainViewEnum.MapView)
                ? (_project.ProjectStatus.Swath > 0 || _project.Receivers.Count > 0) ? MainViewEnum.ChannelView : MainViewEnum.MapView
                : MainViewEnum.MapView;

            if (nextView != _currentViewType)
            {
                SetActiveView(nextView);
            }
        }
    }

    /// <summary>
    /// Sizes the measure controls to fill the side panel height that other visible controls leave
    /// free, and shows the debug panel only in developer mode.
    /// </summary>
    private void UpdateSidePanel()
    {
        if (controlContainer1.InvokeRequired)
        {
            // BeginInvoke queues the call on the UI thread and returns without waiting for it.
            controlContainer1.BeginInvoke(new Action(() => UpdateSidePanel()));
        }
        else if (_project != null)
        {
            panelControlDebugInfo.Visible = _project.DeveloperMode;

            if (_project.ProjectStatus.MeasureOngoing)
            {
                controlContainer1.Refresh();
            }

            var visibleOtherControlsHeight = 0;

            // Each visible control other than the measure controls overwrites the value, so the
            // last such control in collection order sets the height subtracted.
            foreach (Control control in controlContainer1.Controls)
            {
                if (control.Visible && control != _measureControlsForSidePanel)
                {
                    visibleOtherControlsHeight = control.Height;
                }
            }

            var height = controlContainer1.ClientSize.Height - visibleOtherControlsHeight;
            if (_measureControlsForSidePanel != null && height != _measureControlsForSidePanel.Height)
            {
                // A free height below 50 leaves the current height unchanged. A height of 50 or
                // more is raised to the control's minimum height if it is smaller. For example,
                // 120 free with a minimum of 200 gives 200.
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
    /// Adds a message to the log view, if one exists, on the UI thread. Invoke blocks the calling
    /// thread until the entry is added.
    /// </summary>
    private void WriteLogWindowEntry(LogLevelEnum logLevel, string message)
    {
        if (_logView == null)
        {
            return;
        }

        if (_logView.InvokeRequired)
        {
            var d = new WriteLogWindowEntryDelegate(WriteLogWindowEntry);
            object[] messageArray = { logLevel, message };
            _logView.Invoke(d, messageArray);
        }
        else
        {
            _logView.AddLogEntry(message);
        }
    }

    #endregion

    #region events

    /// <summary>
    /// Subscribes to Shown, adjusts the ribbon and status bar for the application mode, and starts
    /// the background startup work.
    /// </summary>
    private void MainForm_Load(object sender, System.EventArgs e)
    {
        Shown += MainForm_Shown;

        var lastProjectDirectory = Settings.Default.LastProjectDirectory;

        DevExpress.Utils.Drawing.Helpers.Win32SubclasserException.Allow = false;

        barStaticItemSpeed.Visibility = BarItemVisibility.Never;


        // OnlyForCombinedFiles hides the status bar, the receiver and configuration items and the
        // advanced page. In that mode the dock panel stays visible only when test tools are
        // enabled.
        switch (Helper.ApplicationMode)
        {
            case ApplicationModeEnum.OnlyForCombinedFiles:
                statusBarControl1.Visible = false;
                barCheckItemReceiverList.Visibility = BarItemVisibility.Never;
                barButtonItemTimeZero.Visibility = BarItemVisibility.Never;
                backstageViewTabItemChannelConfigurations.Visible = false;
                ribbonPageGroupConfigurations.Visible = false;
                ribbonPageAdvanced.Visible = false;
                Text = "Raptor Support";

                if (!Settings.Default.EnableTestTools)
                {
                    dockPanel2.Visibility = DevExpress.XtraBars.Docking.DockVisibility.Hidden;
                }

                break;

            case ApplicationModeEnum.MeasureOnly:
                // Inside this case the mode check is always false, so the start page is visible
                // exactly when test tools are enabled.
                ribbonPageStart.Visible = Settings.Default.EnableTestTools || (Helper.ApplicationMode != ApplicationModeEnum.MeasureOnly);
                ribbonControlMain.Minimized = true;
                Text = Resources.Application_Name;
                break;

            case ApplicationModeEnum.Default:
                ribbonControlMain.Minimized = true;
                break;


        }

        // DoWork runs on a worker thread. RunWorkerCompleted then continues the setup on the UI
        // thread that started it.
        backgroundWorker1.RunWorkerAsync();
    }
    private void MainForm_Shown(object sender, EventArgs e)
    {
        // The map view control is created only once the form has been shown.
        _mapViewControl = new Talon.Controls.MapViewControl(null, this, MainForm_MeasurePanelCommandRequested);
    }
    private void BackgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs eDoWork)
    {
        // This is Windows GUI - events will only happen when actions happen
        // so the strategy of this program is to store all data in the ProjectInfo and 
        // have controls to present data as support to Talon class.

        var assemblyVersion = Assembly.GetEntryAssembly().GetName().Version;
        Logger.WriteLog(LogLevelEnum.Info, "");
        Logger.WriteLog(LogLevelEnum.Info, $"------- {assemblyVersion} -------");
        Logger.WriteLog(LogLevelEnum.Info, "");
        // One flag is kept per warning category, indexed in the order the enum values are listed.
        _warningsShown = new bool[Enum.GetValues(typeof(WarningCategoryEnum)).Length];

        Palette.MaxContrast = zoomTrackBarControlContrast.Properties.Maximum;

        var mru = Settings.Default.MRU;
        if (mru != null && mru.Count > 0)
        {
            foreach (var file in mru)
            {
                _mostRecentUsedList.AddItem(new MostRecentProject(file), false);
            }
        }

        var assModel = typeof(MainForm).Assembly.GetName().Version;

        // With a 200 ms interval, positions update every 800 / 200 = 4 ticks and status reads are
        // requested every 60000 / 200 = 300 ticks. Changing the interval changes both counts.
        _updateTimer = new System.Timers.Timer();
        _updateTimer.Interval = 200;
        Constants.TimerTicksBetweenPositionUpdate = (int)(800 / _updateTimer.Interval);
        Constants.TimerTicksBetweenStatusReadingRequests = (int)(60000 / _updateTimer.Interval);

        _updateTimer.Elapsed += UpdateTimer_Elapsed;

        if (!DesignMode)
        {
            Constants.UnitSystem = Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;
        }

#pragma warning disable CA1416 // This call site is reachable on all platforms. 'ServiceProviderServiceExtensions.GetRequiredService<IProject>(IServiceProvider)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
        // The cast throws if the registered IProject implementation is not a ProjectInfo.
        _project = (ProjectInfo)Program.ServiceProvider.GetRequiredService<IProject>();
#pragma warning restore CA1416 // This call site is reachable on all platforms. 'ServiceProviderServiceExtensions.GetRequiredService<IProject>(IServiceProvider)' is unsupported on: 'ios', 'maccatalyst', 'tvos'
        _project.PropertyChangedEvent += Project_PropertyChangedEvent;
        _project.ArrayStatusChanged += Project_ArrayStatusChanged;
        ReceiverManager.TotalStationManager.Project = _project;

        var settingsString = Settings.Default.SerialPortSetting;
        // Serial port settings are applied only when a saved settings string exists.
        if (!string.IsNullOrEmpty(settingsString))
        {
            var settings
                = new SerialPortSettings(true)
                {
                    SettingsAsString = settingsString
                };

            CoreService.AssignSerialPortSettings(settings);
        }

        _project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;
        _project.ProjectStatus.ValueChangedEvent += ProjectStatus_ValueChangedEvent;

        // With no root path saved, MyDocuments\Talon is created if needed, then saved as the
        // project root.
        if (string.IsNullOrEmpty(Settings.Default.ProjectRootPath))
        {
            var rootFolder = System.Environment.GetFolderPath(System.Environment.SpecialFolder.MyDocuments);
            rootFolder = Path.Combine(rootFolder, "Talon");
            if (!Directory.Exists(rootFolder))
            {
                Directory.CreateDirectory(rootFolder);
            }
            Settings.Default.ProjectRootPath = rootFolder;
            Settings.Default.Save();
        }

        var defaultFilterQualityLevels = Settings.Default.DefaultGpsFixFilter;


        var enumValues = (GpsFixLevelsEnum[])Enum.GetValues(typeof(GpsFixLevelsEnum));


        // A saved filter that is missing, has the wrong length, or has no level selected is
        // replaced by one that selects only RealTime, and that filter is saved.
        if (defaultFilterQualityLevels == null || defaultFilterQualityLevels.Length != enumValues.Length ||
            !defaultFilterQualityLevels.Any(o => o))
        {
            defaultFilterQualityLevels = enumValues.Select(o => o == GpsFixLevelsEnum.RealTime).ToArray();
            Settings.Default.DefaultGpsFixFilter = defaultFilterQualityLevels;
            Settings.Default.Save();
        }

        // Turns the boolean mask into the set of positions marked true. For example, a mask of
        // false, false, true gives the set {2}.
        ReceiverManager.GpsManager.ApprovedFixQualityLevels
            = defaultFilterQualityLevels.Select((o, index) => new { Val = o, Index = index }).Where(o => o.Val).Select(
                o => o.Index).ToHashSet();

        var minimumDistanceBetweenTwoPositions = Settings.Default.DefaultMinimumDistanceBetweenTwoPositions;
        // A saved distance of zero is replaced by 0.5 and saved.
        if (Settings.Default.DefaultMinimumDistanceBetweenTwoPositions == 0)
        {
            Settings.Default.DefaultMinimumDistanceBetweenTwoPositions = 0.5;
            Settings.Default.Save();
        }

        string? channelConfigurationsImportErrorMessage = null;

        try
        {
            var channelConfigurations
                = Helper.LoadChannelConfigurations(Constants.FolderForChannelConfigurations, out var poleHeight);

            // A negative pole height from the loader leaves the project's pole height unchanged.
            if (poleHeight >= 0)
            {
                _project.PositionPoleHeight = poleHeight;
            }

            CoreService.SetChannelConfigurations(channelConfigurations);
        }
        catch (Exception exception)
        {
            // A failure while loading channel configurations is logged, and startup continues
            // without them.
            channelConfigurationsImportErrorMessage = exception.Message;
        }

        if (!string.IsNullOrEmpty(channelConfigurationsImportErrorMessage))
        {
            Logger.WriteLog(LogLevelEnum.Error, $"Could not load channel configs:{channelConfigurationsImportErrorMessage}!");
        }


        string startupErrorMessage;

        // Each loader call, and the later directory open, replaces startupErrorMessage, so the
        // final warning carries only the last message set.
        var wheels = Helper.LoadWheelConfigurations(Constants.FolderForWheelConfigurations, out startupErrorMessage);
        CoreService.SetWheels(wheels);

        var mapObjects = ProjectFileDataHandler.ReadMapObjectDefinitions(null, out startupErrorMessage);
        CoreService.SetMapObjectDefinitions(mapObjects);

        ReadAndAssignDefaultProjectProperties();

        // In OnlyForCombinedFiles mode, the last project directory is reopened if it still exists.
        // For total station projects, their coordinate orientation is also applied.
        if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
        {
            if (!string.IsNullOrEmpty(Settings.Default.LastProjectDirectory))
            {
                if (Directory.Exists(Settings.Default.LastProjectDirectory))
                {
                    var result = _project.SetProjectDirectory(Settings.Default.LastProjectDirectory, true);
                    if (result.IsError)
                    {
                        startupErrorMessage = result.Error;
                    }
                    if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
                    {
                        TotalStationManager.SetCoordinateOrientation(_project.CoordinateOrientationForTotalStation);
                    }
                }
            }
        }


        // The receiver manager is created only outside OnlyForCombinedFiles mode, so in that mode
        // DoWork leaves _raptorManager unassigned.
        if (Helper.ApplicationMode != ApplicationModeEnum.OnlyForCombinedFiles)
        {
            _raptorManager = new ReceiverManager.ReceiverManager(_eth, _project, null, null, null, null, null)
            {
                ReceiverMode = (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode,
            };

            _raptorManager.SetMeasureSettingsToUse(
                Settings.Default.MissedTracesInRowBeforeWarning,
                Settings.Default.MaxiumDistanceDiffBetweenWheelAndGps,
                Settings.Default.SoilVelocity);
            _raptorManager.IssueEvent += RaptorManager_IssueEvent;
        }

        if (!string.IsNullOrEmpty(startupErrorMessage))
        {
            Logger.WriteLog(LogLevelEnum.Warning, $"Error during startup of application:{startupErrorMessage}");
        }
    }

    /// <summary>
    /// Finishes startup on the UI thread. It sets the total station button, touch mode and the
    /// window controls, adds the preferences page and closes the splash screen.
    /// </summary>
    private void BackgroundWorker1_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs eRun)
    {
        // The total station button shows only outside OnlyForCombinedFiles mode and only for total
        // station projects.
        barButtonItemTotalStation.Visibility = (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles ||
            _project.PositioningSystem != PositioningSystemEnum.TotalStation)
            ? BarItemVisibility.Never
            : BarItemVisibility.Always;

        var useTouch = Settings.Default.TouchEnabled;
        // A touch setting of 2 is resolved from the hardware to 1 or 0. Only 1 turns on the touch
        // UI.
        if (useTouch == 2)
        {
            if (Helper.IsTouchEnabled())
            {
                useTouch = 1;
            }
            else
            {
                useTouch = 0;
            }
        }

        if (useTouch == 1)
        {
            ribbonControlMain.OptionsTouch.TouchUI = DefaultBoolean.True;
        }

        Logger.WriteLog(LogLevelEnum.Info, "Start initializing window controls");
        InitializeWindowsAndControls();

        if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
        {
            InitializeProjectOverviewControl();
        }

        Logger.WriteLog(LogLevelEnum.Info, "Window controls initialized. Finish initialization!");

        // Application startup should be finished before we initialize these settings which aren't used during startup.
        backstageViewClientControl1.Controls.Clear();


        backstageViewClientControl1.AddControl(
        new PreferencesControl { Dock = DockStyle.Fill, Name = "Preferences" });
 
        // In OnlyForCombinedFiles mode this passes the manager DoWork did not create.
        SettingsControlManager.ReceiverManager = _raptorManager;
        DevExpress.XtraSplashScreen.SplashScreenManager.CloseForm(false, 500, this);
    }
    private void MainForm_ResizeBegin(object sender, System.EventArgs e)
    {
        // Layout is suspended during the resize drag and resumed when the drag ends.
        SuspendLayout();
    }

    private void MainForm_ResizeEnd(object sender, System.EventArgs e)
    {
        ResumeLayout();
        // After a resize, the tool control is narrowed to the center panel width if it became
        // wider.
        if (_toolControl != null)
        {
            if (_toolControl.Width > panelCenter.Width)
            {
                _toolControl.Width = panelCenter.Width;
            }
        }
    }

    private void PopupMenuCombineSwaths_Popup(object sender, EventArgs e)
    {
        try
        {
            // Combining the current swath needs at least swath 1. Combining all swaths needs an
            // open project directory. Any exception leaves the items as they were.
            barButtonItemCreateCombinedFilesCurrentSwath.Enabled = _project.ProjectStatus.Swath >= 1;
            barButtonItemCombineAllSwaths.Enabled = _project.ProjectDirectory != null;
        }
        catch (Exception)
        {
        }
    }

    private void MainForm_KeyUp(object sender, KeyEventArgs e)
    {
        switch (e.KeyCode)
        {
            case Keys.Left:                     // ChannelView - Auto offset select up
                // Left and Right move the channel offset only in the channel view, and only while
                // commands are allowed.
                if (_currentViewType == MainViewEnum.ChannelView && _commandMode != CommandModeEnum.NoCommandsAllowed)
                {
                    _channelViewControl.SelectChannelOffset(-1);
                }
                break;

            case Keys.Right:                    // ChannelView - Auto offset select down
                if (_currentViewType == MainViewEnum.ChannelView && _commandMode != CommandModeEnum.NoCommandsAllowed)
                {
                    _channelViewControl.SelectChannelOffset(1);
                }
                break;

            case Keys.F4:                       // ChannelView - Manual offset select down
                // F4 needs only an existing channel view control, not the channel view to be
                // active.
                if (_channelViewControl != null && _commandMode != CommandModeEnum.NoCommandsAllowed)
                {
                    _channelViewControl.SelectChannelOffset(1);
                }
                break;

            case Keys.F2:                       // Connect or disconnect the array
                // Connecting or disconnecting is blocked during a measurement.
                if (_project.ProjectStatus.MeasureOngoing == false && _commandMode != CommandModeEnum.NoCommandsAllowed)
                {
                    ConnectOrDisconnectArray();
                }
                break;

            case Keys.D:                        // Debug/diagnostics
                // Ctrl+D opens the debug settings. On OK, the chosen logging bits are copied to
                // the constants, the form, the GPS manager, the trace view and the receiver
                // manager.
                if (e.Control)
                {
                    var debugSettingsDialogBox = new DebugSettingsForm
                    {
                        Owner = this
                    };
                    if (debugSettingsDialogBox.ShowDialog() == DialogResult.OK)
                    {
                        Constants.DebugLogLevel = (DebugLoggingLevelsEnum)debugSettingsDialogBox.LoggingOptions;
                        MainForm._debugLogLevel = (DebugLoggingLevelsEnum)debugSettingsDialogBox.LoggingOptions;

                        GpsManager.EnableLogging = (((int)MainForm._debugLogLevel & 128) != 0);

                        SingleTraceViewControl.DebugLogLevel = (DebugLoggingLevelsEnum)(((int)MainForm._debugLogLevel & CP_NOCLOSE_BUTTON) != 0 ? CP_NOCLOSE_BUTTON : 0);

                        if (_raptorManager != null)
                        {
                            // The receiver manager starts from no logging and receives only the
                            // five bits copied below.
                            _raptorManager.DebugLogLevel = DebugLoggingLevelsEnum.NoLogging;

                            _raptorManager.DebugLogLevel |= (DebugLoggingLevelsEnum)((int)MainForm._debugLogLevel & 1);
                            _raptorManager.DebugLogLevel |= (DebugLoggingLevelsEnum)((int)MainForm._debugLogLevel & 1024);
                            _raptorManager.DebugLogLevel |= (DebugLoggingLevelsEnum)((int)MainForm._debugLogLevel & 16);
                            _raptorManager.DebugLogLevel |= (DebugLoggingLevelsEnum)((int)MainForm._debugLogLevel & 4);
                            _raptorManager.DebugLogLevel |= (DebugLoggingLevelsEnum)((int)MainForm._debugLogLevel & 2);
                        }
                    }
                }
                break;

            case Keys.F6:                       // Add a marker at the current swath position
                AddMarkerAtCurrentSwathPosition();
                break;

            case Keys.T:
                // Ctrl+Alt+T toggles the test tools, saves the setting, and sets AllowTestCommands
                // to true on every toggle.
                if (e.Control && e.Alt)
                {
                    Settings.Default.EnableTestTools = !Settings.Default.EnableTestTools;
                    Settings.Default.Save();
                    Settings.Default.AllowTestCommands=true;
                    Settings.Default.Save();
                    panelControlTestTools.Visible = Settings.Default.EnableTestTools;
                    ribbonPageStart.Visible = Settings.Default.EnableTestTools || (Helper.ApplicationMode != ApplicationModeEnum.MeasureOnly);
                    // The dock panel is shown when test tools are turned on, but is not hidden
                    // when they are turned off.
                    if (dockPanel2.Visible == false && Settings.Default.EnableTestTools)
                    {
                        dockPanel2.Visible = true;
                    }
                }

                break;

            case Keys.H:
                if (e.Control && e.Alt)
                {
                    // Ctrl+Alt+H asks for a password, and the hidden features form opens only if
                    // LoadData accepts that password.
                    var passwordform = new PasswordForm();
                    if (passwordform.ShowDialog() == DialogResult.OK)
                    {
                        var config = new HiddenFeaturesConfigurationForm();
                        if(config.LoadData(passwordform.SuppliedPassword)){ config.ShowDialog(); }
                    }
                }
                break;
        }
    }
    #endregion
}
