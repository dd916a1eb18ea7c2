/*
 * Opens projects and swaths, switches the view shown in the center panel, places the tool
 * overlays, loads saved settings into the form, the project and global constants, and shows
 * receiver battery and temperature. The methods share _project, _raptorManager, _currentViewType,
 * _toolControl and view controls that are created on first use and kept afterwards. SetActiveView,
 * SetTools, SetBarItemText and the other UI setters can be called from any thread: they repost
 * themselves with BeginInvoke and then return. OpenOrCreateProject and OpenAndShowSwath end by
 * rebuilding the radar views, and opening a swath first stops receiver detection.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls;
using DevExpress.Map;
using DevExpress.Map.Initializer;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using RaptorData;
using ReceiverManager;
using XtraForm = DevExpress.XtraEditors.XtraForm;
using TalonLanguage = QuadaLor.Language.Resources;
using System.IO.Ports;
using System.Management;
using WindowsFirewallHelper;
using DevExpress.XtraGrid.Columns;
using Talon.Controls;
using DevExpress.Utils.Extensions;
using DevExpress.XtraSplashScreen;
using System.IO;

namespace Talon
{
    /// <summary>
    /// Implements the main application user interface.
    /// </summary>
    public partial class MainForm : XtraForm, ILevelAdjustmentOwner, ICommandController, IProcessSettings
    {

        #region ProjectHandling
        /// <summary>
        /// Closes the running measurement, clears the loaded data, then points the project at the
        /// new directory. An error code selects the message shown. Only a successful open is saved
        /// as the last directory. The map is reset whatever the outcome. On error the directory is
        /// set back to null and the swath is closed. Otherwise the first swath is opened and the
        /// views are rebuilt. A null projectInfo changes nothing.
        /// </summary>
        private void OpenOrCreateProject(MostRecentProject projectInfo)
        {
            if (projectInfo == null)
            {
                return;
            }

            // A measurement is closed only when a directory is already set, so the first open
            // after start-up skips this. The soil velocity setting is converted by CoreService
            // before it is passed on.
            if (_project.ProjectDirectory != null)
            {
                _project.CloseMeasure(CoreService.SoilVelicityAsMetersPerMicrosecond(Talon.Properties.Settings.Default.SoilVelocity), true);
            }

            // Data is cleared before SetProjectDirectory runs, so it is gone even when the new
            // directory then fails to open.
            _project.ClearData();

            // Passing null clears any COM port error shown by the settings controls.
            SettingsControlManager.SetErrorInfo(SettingsControlManager.ErrorCategoryEnum.ComPort, null);


            // Upgrade availability checks are requested only for a directory that already exists.
            // For a path not yet on disk, such as a new project, false is passed.
            bool upgradeAvailabilityChecks = true;

            if (!Directory.Exists(projectInfo.ProjectDirectory))
            {
                upgradeAvailabilityChecks = false;
            }

            var result = _project.SetProjectDirectory(projectInfo.ProjectDirectory, upgradeAvailabilityChecks);

            // Warnings and errors share these dialogs. Only error codes 1, 10 and 100 have a
            // message, and each is formatted with the directory and the returned error text. Any
            // other code shows nothing.
            if (result.IsError || result.IsWarning)
            {
                switch (result.ErrorCode)
                {
                    case 1:
                        MessageBox.Show(string.Format(TalonLanguage.Warning_ProjectFolder_String, projectInfo.ProjectDirectory, result.Error), TalonLanguage.Project_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                    case 10:
                        MessageBox.Show(string.Format(TalonLanguage.Error_NotAllProjectPropertiesHaveBeenRead_String,
                            projectInfo.ProjectDirectory, result.Error), TalonLanguage.Project_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;

                    case 100:
                        MessageBox.Show(string.Format(TalonLanguage.Error_CouldNotSetProjectDirectory_String,
                            projectInfo.ProjectDirectory, result.Error), TalonLanguage.Project_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                        break;
                }
            }


            // Save persists LastProjectDirectory right away, so the setting survives even if the
            // application later exits abnormally.
            if (result.IsSuccess)
            {
                Talon.Properties.Settings.Default.LastProjectDirectory = projectInfo.ProjectDirectory;
                Talon.Properties.Settings.Default.Save();
            }

            // This runs before the error check, so a failed open also leaves the map empty and set
            // to zoom to all items on its next load.
            if (_mapViewControl != null)
            {
                _mapViewControl.ZoomAllWhenLoadComplete = true;
                _mapViewControl.Clear(Talon.Controls.MapViewControl.MapItemTypeEnum.All);
            }

            if (result.IsError)
            {
                // Resetting the directory to null leaves no project open, and the return skips the
                // channel configuration and swath opening below.
                _project.SetProjectDirectory(null, false);

                _channelViewControl?.CloseSwath();

                return;
            }

            // The channel configuration is checked before a swath is opened, so the radar views
            // built below use the assigned configuration.
            CheckAndAssignChannelConfiguration();

            // Swaths are opened here only when the channel view already exists. Otherwise the view
            // is built later by SetActiveView.
            if (_channelViewControl != null)
            {
                var availableSwaths = _project.GetSwaths(-1);

                // A null or empty swath list closes the channel view's swath instead of opening
                // one. For example, a new project with no swaths yet takes the else branch.
                if (availableSwaths != null && availableSwaths.Count > 0)
                {
                    _project.OpenSwath(availableSwaths[0].SwathNumber, true);
                    CreateOrUpdateRadarViews();
                }
                else
                {
                    _channelViewControl.CloseSwath();
                }
            }


            // The map reloads here only when it is the visible view. A hidden map loads when
            // SetActiveView shows it.
            if (_currentViewType == MainViewEnum.MapView && _mapViewControl != null)
            {
                _mapViewControl.LoadDataAsync().ForgetTaskResultButNotExceptions();
            }

            // The project overview control is built only when the application runs in the
            // combined-files mode.
            if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
            {
                InitializeProjectOverviewControl();
            }
        }


        /// <summary>
        /// Stops receiver detection, opens the swath and reports an open error in a dialog. On
        /// success it removes any tool overlay, shows the swath info, rebuilds the radar views and
        /// moves to the channel view unless the map is showing. It then marks the swath active on
        /// the map. Any exception is only logged.
        /// </summary>
        private void OpenAndShowSwath(int swathNumber)
        {
            try
            {
                if (_raptorManager != null)
                {
                    // Detection stops and the detected receivers are cleared before the swath
                    // opens, whether or not the open then succeeds.
                    _raptorManager.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
                }

                var result = _project.OpenSwath(swathNumber, true);
                if (result.IsError)
                {
                    XtraMessageBox.Show(TalonLanguage.Error_OpeningSwath_Text + ":" + result.Error, TalonLanguage.OpenSwath_Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Any tool overlay is removed, and since the swath opened this hides it for the
                // view change below.
                SetTools(ToolTypeEnum.None);
                Math.Min(Talon.Properties.Settings.Default.ChannelsToShowOnScreen, _project.ChannelCountForCurrentSwath);

                ShowSwathInfoControl(true, swathNumber);

                CreateOrUpdateRadarViews();

                // The map view stays if it is current. Any other view, such as the swath list or
                // an upgrade view, is replaced with the channel view.
                if (_currentViewType != MainViewEnum.ChannelView
                    && _currentViewType != MainViewEnum.MapView)
                {
                    SetActiveView(MainViewEnum.ChannelView);
                }


                if (_mapViewControl != null)
                {
                    _mapViewControl.SetActiveSwath(swathNumber);
                }

                // Focus goes to the control at index 0 of panelCenter.Controls, if there is one.
                if (panelCenter.Controls.Count > 0)
                    panelCenter.Controls[0].Focus();
            }
            catch (Exception ex)
            {
                // Exceptions are logged with their message and not rethrown, so the caller sees no
                // failure.
                Logger.WriteLog(LogLevelEnum.Error, ex.Message, ex);
            }
        }

        #endregion

        #region LayoutAndMeasureControls

        /// <summary>
        /// Performs the layout calculations for controls placed in panel center
        /// </summary>
        private void PerformLayoutCalculations()
        {
            // Only the width is adjusted, and height is kept. A tool wider than the panel shrinks
            // to the panel width. A narrower tool is set to DefaultWidth when the panel is wider
            // than that, else to the panel width. Example: panel 800, DefaultWidth 600, tool 700
            // gives 600, and a 500 panel with a 400 tool gives 500.
            if (_toolControl != null)
            {
                panelCenter.SuspendLayout();

                var control = (Control)_toolControl;

                //XY-sizewise
                if (control.Width > panelCenter.Width)
                {
                    control.Width = this.panelCenter.Width;
                }
                else if (control.Width < panelCenter.Width)
                {
                    if (panelCenter.Width > _toolControl.DefaultWidth)
                    {
                        control.Width = _toolControl.DefaultWidth;
                    }
                    else
                    {
                        control.Width = panelCenter.Width;
                    }
                }


                // Centers the tool in the panel. Example: a panel of 800x600 and a tool of 600x400
                // places it at (100, 100).
                control.Location = new Point(panelCenter.Width / 2 - control.Width / 2,
                    panelCenter.Height / 2 - control.Height / 2);

                panelCenter.ResumeLayout();
            }
        }

        #endregion

        #region PositioningSystemModem

        /// <summary>
        /// Shows the master receiver's battery voltage in the status bar. When no reading is
        /// available, it shows a dash instead.
        /// </summary>
        private void PrintBatteryLevelForMasterReceiver()
        {
            // Called from receiver events on other threads. It reposts itself to the UI thread and
            // returns at once.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => { PrintBatteryLevelForMasterReceiver(); }));
                return;
            }

            // The voltage is shown only when array information exists and the first entry's master
            // index is within Receivers. A battery level of 0 is treated as no reading and takes
            // the dash branch.
            try
            {
                // If we have one master ReceiverManager then show battery level for master raptor. Otherwise we show no battery information
                if (_project.Receivers.ArrayInformation.Count > 0 &&
                    _project.Receivers.ArrayInformation[0].MasterReceiverIndex >= 0 &&
                    _project.Receivers.Count > _project.Receivers.ArrayInformation[0].MasterReceiverIndex &&
                    _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex].Status.BatteryLevel != 0)
                {
                    var innerRec = _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex];

                    // N1 gives one decimal place with the current culture's separator, for example
                    // "Battery:12.4V".
                    SetBarItemText(this.barStaticItemBattery,
                        string.Format("{0}:{1:N1}V", Resources.Battery_Text,
                            RaptorData.Utility.GetBatteryVoltageFromBatteryLevel(innerRec.AntennaID,
                                innerRec.Status.BatteryLevel)));

                }
                else
                {
                    // When no reading is shown, the handler is attached to the master receiver's
                    // status so that ReceiverStatus_PropertyChanged is raised when a later battery
                    // value arrives.
                    var receiver = _project.GetMasterReceiver();

                    if (receiver != null)
                    {
                        receiver.Status.PropertyChanged += ReceiverStatus_PropertyChanged;
                    }

                    SetBarItemText(this.barStaticItemBattery, Resources.Battery_Text + ": -");
                }

            }
            catch (Exception)
            {
                // ignored
            }
        }
        

        #endregion

        #region Settings

        /// <summary>
        /// Validates the stored soil velocity and publishes it. It sets the default font and turns
        /// off animation. It restores or maximizes the window according to WindowMode, then loads
        /// the default measure depth.
        /// </summary>
        private void ReadAndAssignSettings()
        {
            // A zero or very large stored velocity is replaced with 100000000 and saved at once,
            // so Constants and later sample calculations never see those values.
            if (Talon.Properties.Settings.Default.SoilVelocity == 0 ||
                Talon.Properties.Settings.Default.SoilVelocity > 10000000000)
            {
                Talon.Properties.Settings.Default.SoilVelocity = 100000000;
                Talon.Properties.Settings.Default.Save();
            }

            Constants.VelocityGroundInMeterPerSecond = Talon.Properties.Settings.Default.SoilVelocity;

            DevExpress.XtraEditors.WindowsFormsSettings.DefaultFont = Talon.Properties.Settings.Default.DefaultFont;

            DevExpress.XtraEditors.WindowsFormsSettings.AnimationMode =
                DevExpress.XtraEditors.AnimationMode.DisableAll;

            // Only WindowMode 1 restores the saved window. Any other value opens maximized.
            if (Talon.Properties.Settings.Default.WindowMode == 1)
            {
                int state = Talon.Properties.Settings.Default.WindowsState;
                // A stored state that is not a defined FormWindowState value is ignored, and the
                // form keeps its current state.
                if (Enum.IsDefined(typeof(FormWindowState), state))
                {
                    this.WindowState = (FormWindowState)state;
                }

                // Only if normal on last window we restore back location
                if (this.WindowState == FormWindowState.Normal)
                {
                    Point backupLocation = Talon.Properties.Settings.Default.WindowLocation;
                    // Negative coordinates are ignored, and the form keeps its default location.
                    if (backupLocation.X >= 0 && backupLocation.Y >= 0)
                    {
                        this.Location = backupLocation;
                    }

                    Size backupSize = Talon.Properties.Settings.Default.WindowSize;
                    // A size of 100 pixels or less in either dimension is ignored. For example, a
                    // saved 80x600 leaves the form at its designer size.
                    if (backupSize.Width > 100 && backupSize.Height > 100)
                    {
                        Size = backupSize;
                    }
                }

                this.FormBorderStyle = FormBorderStyle.Sizable;
            }
            else
            {
                this.WindowState = FormWindowState.Maximized;
            }

            LoadDefaultMeasureDepth();
        }
        

        /// <summary>
        /// Copies the last-used trigger and positioning settings into the project. It mirrors the
        /// developer mode setting. It computes default sample counts for every known receiver type
        /// from the default depth and soil velocity.
        /// </summary>
        private void ReadAndAssignDefaultProjectProperties()
        {
            //Should only be applied to empty projects
            if (string.IsNullOrEmpty(_project.ProjectDirectory) || !_project.DoesAnySwathExist)
            {
                // The stored integers are cast straight to their enums. Projects that already have
                // swaths keep their own trigger and positioning values.
                _project.TriggerIntervalTime = Talon.Properties.Settings.Default.LastSetTriggerTimeInterval;
                _project.TriggerSourceType = (TriggerSourceEnum)Talon.Properties.Settings.Default.LastSetTriggerType;
                _project.PositioningSystem = (PositioningSystemEnum)Talon.Properties.Settings.Default.LastSetPositioningSystem;
                _project.GpsConnectionMethod = (GpsConnectionMethodEnum)Talon.Properties.Settings.Default.GpsConnectionMethod;

            }

            // The preference the project's developer mode follows (SetDefaultMode clears both).
            _project.DeveloperMode = Talon.Properties.Settings.Default.DeveloperMode;


            // Holds one sample count and point distance per receiver type key. Add throws on a key
            // that is already present.
            Dictionary<UInt32, CoreService.SampleAndDistanceInfo> sampleValues =
                new Dictionary<uint, CoreService.SampleAndDistanceInfo>();

            //The idea is to fill default values with a dictionary of known raptor types. First we create an empty
            //dictionary, but since this function should only be run before application starts to receive
            //any information from devices, we will only get defaults.
            CoreService.GetDefaultsForAllReceiverTypes().ForEach(p =>
            {
                // The sample count depends on the type's ADC frequency and runs, that type's
                // default depth and the soil velocity setting. The velocity is validated in
                // ReadAndAssignSettings, which should therefore run first.
                var samples = (ushort)RaptorData.Utility.GetSamplesFromDepth(DepthScaleEnum.Depth, p.Value.AdcFrequency,
                    (uint)p.Value.Runs, Helper.LoadDefaultDepthForReceiverId(p.Key), Talon.Properties.Settings.Default.SoilVelocity);

                sampleValues.Add(p.Key, new CoreService.SampleAndDistanceInfo { Samples = samples, PointDistance = p.Value.MeasurePointDistanceInMeter });
            });

            // Gives CoreService the defaults used before any device reports its own values.
            CoreService.SetDefaultSamplePerRatorSystemType(sampleValues);
        }

        #endregion


        #region MeasurementsHandling

        /// <summary>
        /// Read temperature from receivers
        /// </summary>
        private void ReadTemperatureFromReceivers()
        {
            // Queries the temperature of each receiver with supported firmware, one command at a
            // time. It stores only values that changed. The channel view is updated only if at
            // least one value changed.
            var anyChanges = false;

            {
                for (int i = 0; i < _project.Receivers.Count; i++)
                {
                    if (_project.Receivers[i].HasSupportedFirmware)
                    {
                        // A failed command leaves that receiver's stored temperature unchanged.
                        var result = _raptorManager.PerformCommand(_project.Receivers[i], CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_TEMPERATURE);
                        if (result.IsSuccess)
                        {
                            // The first element of the returned uint array is the temperature and
                            // is cast to int.
                            int temperature = (int)((uint[])result.ReturnValue)[0];

                            if (_project.Receivers[i].Status.TemperatureCelsius != temperature)
                            {
                                _project.Receivers[i].Status.TemperatureCelsius = temperature;
                                anyChanges = true;
                            }
                        }
                    }
                }
            }


            if (anyChanges)
            {
                if (_channelViewControl != null)
                {
                    for (int channelIndex = 0; channelIndex < _project.Receivers.Count; channelIndex++)
                    {
                        // Receivers reading 0 or below get no label text.
                        if (_project.Receivers[channelIndex].Status.TemperatureCelsius > 0)
                        {
                            var rec = _project.Receivers[channelIndex];

                            // An InternalChannelSetting of 255 is mapped to channel 0 before the
                            // index lookup. The label is the value followed by a degree sign, for
                            // example "23°".
                            _channelViewControl.SetChannelInfoText(rec.GetChannelIndex(rec.InternalChannelSetting == 255 ? (byte)0 : rec.InternalChannelSetting), (rec.Status.TemperatureCelsius) + "°");

                        }
                    }

                    // One selector refresh after all labels are set, instead of one refresh per
                    // receiver.
                    _channelViewControl.RefreshView(Talon.Controls.ChannelViewControl.RefreshEnum.RefreshSelector);

                }
            }
        }

        #endregion

        #region ViewChanging

        /// <summary>
        /// Runs the form's OnKeyUp for a key event supplied from outside, so the form's KeyUp
        /// handling runs for it.
        /// </summary>
        public void SendKeyUp(KeyEventArgs e)
        {
            OnKeyUp(e);
        }

        /// <summary>
        /// Steps in order: repost to the UI thread, then stop while commands are blocked. Next
        /// create or show the new view, raise the level adjustment event, hide the old view and set
        /// the close-button function. Then hide the overview and tools, record the view and update
        /// the side panel. The order matters because the hiding switch still reads the old
        /// _currentViewType.
        /// </summary>
        private void SetActiveView(MainViewEnum newView)
        {
            //MainForm gui thread quarentee
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => { SetActiveView(newView); }));
                return;
            }

            // While commands are blocked, the request is dropped and the current view and
            // _currentViewType stay as they are.
            if (CommandMode == CommandModeEnum.NoCommandsAllowed)
            {
                return; //Suppressed by commands
            }


            panelCenter.SuspendLayout();
            var triggerLevelAdjustment = false;

            switch (newView)
            {
                case MainViewEnum.SwathList:
                    // The swath list is created once and its events are wired only then, so
                    // showing it again adds no duplicate handlers.
                    if (_swathList == null)
                    {
                        _swathList = new SwathListWithHandlingControl();
                        _swathList.LoadData(_project, _raptorManager);
                        _swathList.Dock = DockStyle.Fill;
                        _swathList.SwathSelectedEvent += SwathSelectedEvent;
                        _swathList.DeleteSwathsEvent += SwathDeleteEvent;
                        _swathList.CloseEvent += SwathList_CloseEvent;
                        panelCenter.Controls.Add(_swathList);

                        _swathList.BringToFront();
                    }
                    else
                    {
                        _swathList.Visible = true;
                    }

                    dockPanel2.Visibility = DockVisibility.Visible;
                    triggerLevelAdjustment = true;
                    break;
                case MainViewEnum.ChannelView:
                    // A missing channel view is built by CreateOrUpdateRadarViews. An existing one
                    // is refreshed for the channel count, and its selector is refreshed only when
                    // it becomes visible again.
                    if (_channelViewControl == null)
                    {
                        CreateOrUpdateRadarViews();

                    }
                    else
                    {
                        _channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.NumberOfChannels);

                        if (!_channelViewControl.Visible)
                        {
                            _channelViewControl.Visible = true;
                            _channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.RefreshSelector);
                        }

                        if (!panelControlContrast.Visible)
                            panelControlContrast.Visible = true;


                    }
                    dockPanel2.Visibility = DockVisibility.Visible;
                    triggerLevelAdjustment = true;
                    break;
                case MainViewEnum.MapView:
                    // The map is initialized when it does not exist or has not finished
                    // initializing. When DisableMap is set it is neither shown nor loaded.
                    if (_mapViewControl == null || _mapViewInitialized == false)
                    {
                        InitializeMapControl();
                    }

                    if (!DebugSettings.DisableMap)
                    {
                        _mapViewControl.Visible = true;
                        _mapViewControl.LoadDataAsync().ForgetTaskResultButNotExceptions();
                    }

                    // In combined-files mode the whole dock panel is hidden for the map. Otherwise
                    // only the contrast panel is hidden.
                    if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
                        dockPanel2.Visibility = DockVisibility.Hidden;
                    else
                        panelControlContrast.Visible = false;

                    // The loading splash is closed once the map has been shown.
                    if (splashScreenManagerLoadComponent.IsSplashFormVisible)
                        splashScreenManagerLoadComponent.CloseWaitForm();

                    triggerLevelAdjustment = true;
                    break;

                case MainViewEnum.UpgradeFirmware:

                    // One _upgradeControl serves both firmware and FPGA upgrades, and later calls
                    // only switch UpgradeType. It is added back to panelCenter when hidden,
                    // because leaving the upgrade views removes it from the panel.
                    if (_upgradeControl == null)
                    {
                        _upgradeControl = new BinaryUpgradeControl(BinaryUpgradeControl.UpgradeTypeEnum.Firmware);
                        _upgradeControl.InitializeControl(_project, _raptorManager);
                        _upgradeControl.Visible = true;
                        _upgradeControl.Dock = DockStyle.Fill;

                        panelCenter.Controls.Add(_upgradeControl);
                    }
                    else
                    {
                        _upgradeControl.UpgradeType = BinaryUpgradeControl.UpgradeTypeEnum.Firmware;
                        if (!_upgradeControl.Visible)
                        {
                            panelCenter.Controls.Add(_upgradeControl);

                            _upgradeControl.Visible = true;
                        }
                    }

                    break;

                case MainViewEnum.UpgradeFPGA:

                    if (_upgradeControl == null)
                    {
                        _upgradeControl = new BinaryUpgradeControl(BinaryUpgradeControl.UpgradeTypeEnum.FPGA);
                        _upgradeControl.InitializeControl(_project, _raptorManager);
                        _upgradeControl.Visible = true;
                        _upgradeControl.Dock = DockStyle.Fill;

                        panelCenter.Controls.Add(_upgradeControl);
                    }
                    else
                    {

                        _upgradeControl.UpgradeType = BinaryUpgradeControl.UpgradeTypeEnum.FPGA;
                        if (!_upgradeControl.Visible)
                        {
                            panelCenter.Controls.Add(_upgradeControl);

                            _upgradeControl.Visible = true;
                        }
                    }
                    break;
                // Leaving all views shows the overview control, if one exists.
                case MainViewEnum.None:
                    if (_overView != null) _overView.Visible = true;
                    break;
            }


            // A non-recursive search for betaLabel. If found, it is sent behind the views added
            // above.
            var betaTest = panelCenter.Controls.Find("betaLabel", false);
            if (betaTest != null && betaTest.Length > 0)
            {
                betaTest[0].SendToBack();
            }


            // Measure controls are shown only for the swath list, channel and map views. The
            // upgrade views and None leave them as they are.
            if (triggerLevelAdjustment)
            {
                ShowOrHideMeasureControls(true);
            }

            // Fires only when crossing the channel view boundary, passing true on entry. Map to
            // Channel passes true, Channel to SwathList passes false, and Map to SwathList raises
            // nothing.
            if ((_currentViewType != MainViewEnum.ChannelView && newView == MainViewEnum.ChannelView) ||
                (_currentViewType == MainViewEnum.ChannelView && newView != MainViewEnum.ChannelView))
            {
                LevelAdjustmentNeededEvent?.Invoke(newView == MainViewEnum.ChannelView);
            }



            // The outgoing view is hidden only after the new one has been created or shown, so the
            // center panel always holds a visible view while switching. This switch dereferences
            // the control for the previous view without a null check, so _currentViewType must
            // only name a view whose control was created. A view chosen again stays shown.
            switch (newView != _currentViewType ? _currentViewType : MainViewEnum.None)
            {
                case MainViewEnum.SwathList:
                    _swathList.Visible = false;
                    break;
                case MainViewEnum.ChannelView:
                    _channelViewControl.Visible = false;
                    break;
                case MainViewEnum.MapView:
                    if (_mapViewControl != null)
                    {
                        _mapViewControl.Visible = false;
                        _mapViewControl.ControlDeactivated();
                    }

                    break;
                case MainViewEnum.UpgradeFirmware:

                    // Moving between the firmware and FPGA views keeps the shared upgrade control
                    // in place. Only leaving both views hides it and removes it.
                    if (newView != MainViewEnum.UpgradeFirmware && newView != MainViewEnum.UpgradeFPGA)
                    {
                        _upgradeControl.Visible = false;
                        panelCenter.Controls.Remove(_upgradeControl);
                    }
                    break;
                case MainViewEnum.UpgradeFPGA:
                    if (newView != MainViewEnum.UpgradeFirmware && newView != MainViewEnum.UpgradeFPGA)
                    {
                        _upgradeControl.Visible = false;
                        panelCenter.Controls.Remove(_upgradeControl);
                    }
                    break;
            }

            // Close button: the upgrade views and the swath list close the current view, and None
            // closes the project. The channel and map views stop a manual-trigger measurement that
            // is running, or otherwise close the swath.
            if (_measureControlsForSidePanel != null)
            {
                if (newView == MainViewEnum.UpgradeFirmware || newView == MainViewEnum.UpgradeFPGA || newView == MainViewEnum.SwathList)
                {
                    _measureControlsForSidePanel.CloseButtonFunction = Talon.Controls.MeasureControls.CloseButtonFunctionEnum.CloseCurrentView;
                }
                else
                {
                    if (newView != MainViewEnum.None)
                    {
                        if (_project.TriggerSourceType == TriggerSourceEnum.Manual && _project.ProjectStatus.MeasureOngoing)
                        {
                            _measureControlsForSidePanel.CloseButtonFunction = Talon.Controls.MeasureControls.CloseButtonFunctionEnum.StopManualTrigMeasure;
                        }
                        else
                        {
                            _measureControlsForSidePanel.CloseButtonFunction = Talon.Controls.MeasureControls.CloseButtonFunctionEnum.CloseSwath;
                        }
                    }
                    else
                    {
                        _measureControlsForSidePanel.CloseButtonFunction = Talon.Controls.MeasureControls.CloseButtonFunctionEnum.CloseProject;
                    }
                }
            }

            _measureControlsForSidePanel?.ViewChanged(newView);

            // Any real view hides the overview and closes any open tool overlay. None keeps the
            // tool.
            if (newView != MainViewEnum.None)
            {
                if (_overView != null)
                {
                    _overView.Visible = false;
                }

                if (_toolControlMode != ToolTypeEnum.None)
                {
                    SetTools(ToolTypeEnum.None);
                }
            }

            // Set only after the hiding switch above, which needs the previous value.
            _currentViewType = newView;

            UpdateSidePanel(); //lets update sidepanel contens

            panelCenter.ResumeLayout();
        }

        /// <summary>
        /// Reposts to the control's own thread. It always makes barStaticItemCurrentPosition
        /// visible before setting Enabled, then updates the side panel.
        /// </summary>
        private void SetControlState(Control ctrl, bool enable)
        {
            // this barStaticItemCurrentPosition is not in reality really only for current position
            // But has GPS connect '-' button which can appear to ANY view and there from the user can press closeball
            if (ctrl.InvokeRequired == true)
            {
                ctrl.BeginInvoke((Action)(() =>
                {
                    SetControlState(ctrl, enable);
                }));
            }
            else
            {
                this.barStaticItemCurrentPosition.Visibility = BarItemVisibility.Always;

                ctrl.Enabled = enable;
                UpdateSidePanel();
            }
        }

        private void SetDefaultMode()
        {
            // Saved at once, so ReadAndAssignDefaultProjectProperties reads false on the next
            // start.
            Talon.Properties.Settings.Default.DeveloperMode = false;
            Talon.Properties.Settings.Default.Save();
            _project.DeveloperMode = false;
        }

        #endregion

        #region GUI

        /// <summary>
        /// From a worker thread, the call returns before the caption changes. Callers must not read
        /// the caption back right after it.
        /// </summary>
        private void SetBarItemText(BarStaticItem item, string text)
        {
            // not gui thread, redirect request to GUI thread
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => { SetBarItemText(item,text); }));
                return;
            }

            // this is gui thread, but avoid flickering by doing penny counting
            if (item.Caption != text)
            {
                // Refresh repaints the whole form, which happens only when the caption actually
                // changed.
                item.Caption = text;
                Refresh();
            }
        }

        /// <summary>
        /// Same thread rule as SetBarItemText, but the text is assigned even when it is unchanged.
        /// </summary>
        private void SetControlText(Control ctrl, string text)
        {
            if (ctrl.InvokeRequired == true)
            {
                ctrl.BeginInvoke((Action)(() =>
                {
                    SetControlText(ctrl, text);
                }));
            }
            else
            {
                ctrl.Text = text;
            }
        }

        /// <summary>
        /// GPS selects GPS map mode and TotalStation selects Cartesian coordinates. Any other
        /// positioning system, or a map that does not exist yet, leaves the map mode unchanged.
        /// </summary>
        private void SetMapModeFormCurrentPositioningSystem()
        {
            if (_mapViewControl != null)
            {
                switch (_project.PositioningSystem)
                {
                    case PositioningSystemEnum.GPS:
                        _mapViewControl.MapMode = CoordinateSystemEnum.GPS;
                        break;

                    case PositioningSystemEnum.TotalStation:

                        _mapViewControl.MapMode = CoordinateSystemEnum.CartesianCoordinates;
                        break;
                }
            }
        }

        #endregion

        #region Tools

        /// <summary>
        /// Replaces the tool overlay in panelCenter. It removes the current tool, reuses a cached
        /// tool of the requested type or creates one, and configures the tool by type. It then
        /// clamps and centers it, and shows or hides the measure controls. Combined-files mode
        /// returns before any change.
        /// </summary>
        private void SetTools(ToolTypeEnum toolType)
        {
            if (panelCenter.InvokeRequired == true)
            {
                panelCenter.BeginInvoke((Action)(() =>
                {
                    SetTools(toolType);
                }));

                return;
            }

            if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
            {
                return;
            }

            panelCenter.SuspendLayout();

            //remove old control if any
            if (_toolControl != null)
            {
                // The tool is removed from the panel but stays in _toolControls for reuse.
                panelCenter.Controls.Remove((Control)_toolControl);

                // A tool with ToolType 2 is handled as a MeasurePanelControl. If it was left in
                // NewProject mode, it is set back to project settings and reloaded with a null
                // project. Its CommandRequested handler is removed, because the configuration
                // below adds it again.
                if (_toolControl.ToolType == 2)
                {
                    var temp = (MeasurePanelControl)_toolControl;
                    if (temp.ToolMode == MeasurePanelControl.ModeEnum.NewProject)
                    {
                        temp.ToolMode = MeasurePanelControl.ModeEnum.CurrentProjectSettings;
                        temp.LoadData(null, _raptorManager);
                    }

                    ((MeasurePanelControl)_toolControl).CommandRequested -= MainForm_MeasurePanelCommandRequested;
                }

                _toolControl = null;
            }

            IToolForTouchControl toolControlNeaded;

            if(toolType == ToolTypeEnum.NewProject)
            {
                // NewProject looks up ToolType 2, the same tool handled at removal, so the
                // new-project form and that cached MeasurePanelControl share one instance whose
                // ToolMode is switched. SingleOrDefault throws if two cached tools share a
                // ToolType.
                toolControlNeaded = _toolControls.SingleOrDefault(o => o.ToolType == 2);
            }
            else
            {
                toolControlNeaded = _toolControls.SingleOrDefault(o => o.ToolType == (int)toolType);
            }

           
            if (toolControlNeaded != null)
            {
                _toolControl = toolControlNeaded;

            }
            else
            {
                _toolControl = null;


                // Only these three types are created. None or any other type leaves _toolControl
                // null, so no overlay is shown.
                switch (toolType)
                {
                    case ToolTypeEnum.SelectProjectTools:
                        _toolControl = new Controls.NewOrContinueProjectControl();
                        ((Controls.NewOrContinueProjectControl)_toolControl).ProjectTypeSelection += ProjectControl_ProjectTypeSelection;
                        break;

                    case ToolTypeEnum.NewProject:
                        // The measure panel is made nearly as tall as the center panel, with Top
                        // added to its anchors.
                        _toolControl = new Controls.MeasurePanelControl();
                        ((Controls.MeasurePanelControl)_toolControl).ToolMode = Talon.Controls.MeasurePanelControl.ModeEnum.NewProject;

                        ((Control)_toolControl).Height = panelCenter.Height - 2;

                        ((Control)_toolControl).Anchor |= AnchorStyles.Top;
                        break;

                    case ToolTypeEnum.ProjectOverviewTools:

                        _toolControl = new Controls.MeasurePanelControl();
                        ((Control)_toolControl).Height = panelCenter.Height - 2;

                        ((Control)_toolControl).Anchor |= AnchorStyles.Top;
                        break;

                   
                }


                // A newly created tool is loaded with the project and cached in _toolControls, so
                // later calls reuse it.
                if (_toolControl != null)
                {
                    _toolControl.LoadData(_project, _raptorManager);

                    if (toolControlNeaded == null)
                    {
                        _toolControls.Add(_toolControl);   
                    }
                }
            }


            if (_toolControl != null)
            {
                switch (toolType)
                {
                    case ToolTypeEnum.ProjectOverviewTools:

                        ((MeasurePanelControl)_toolControl).ToolMode = MeasurePanelControl.ModeEnum.CurrentProjectSettings;
                        ((MeasurePanelControl)_toolControl).CommandRequested += MainForm_MeasurePanelCommandRequested;

                        // A cached tool is reloaded and refreshed because the project may have
                        // changed since its last use. A new tool was already loaded above.
                        if (toolControlNeaded != null)
                        {
                            ((MeasurePanelControl)_toolControl).LoadData(_project, _raptorManager);
                            ((MeasurePanelControl)_toolControl).RefreshData();
                        }
                        ((MeasurePanelControl)_toolControl).ResetToFirstLevel();
                        break;

                    case ToolTypeEnum.NewProject:
                        ((MeasurePanelControl)_toolControl).ToolMode = MeasurePanelControl.ModeEnum.NewProject;
                        ((MeasurePanelControl)_toolControl).CommandRequested += MainForm_MeasurePanelCommandRequested;

                        if (toolControlNeaded != null)
                        {
                            ((MeasurePanelControl)_toolControl).LoadData(_project, _raptorManager);
                            ((MeasurePanelControl)_toolControl).RefreshData();
                        }

                        ((MeasurePanelControl)_toolControl).ResetToFirstLevel();
                        break;

                    case ToolTypeEnum.SelectProjectTools:
                       
                        _toolControl.RefreshData();

                        break;
                }

                var innerControl = (Control)_toolControl;

                Size size = innerControl.Size;

                // Size is clamped to the panel and then centered. Example: a panel of 800x600 and
                // a tool of 900x400 gives 800x400 at (0, 100).
                if (size.Width > panelCenter.Width)
                {
                    size.Width = panelCenter.Width;
                }

                if (size.Height > panelCenter.Height)
                {
                    size.Height = panelCenter.Height;
                }

                innerControl.Bounds = new Rectangle(panelCenter.Width / 2 - size.Width / 2,
                                                    panelCenter.Height / 2 - size.Height / 2, size.Width, size.Height);

                SetToolInMeasurePanelUIThread(innerControl);
            }

            // Measure controls are shown for the project overview tool or when no tool is open,
            // such as after SetTools(None), and hidden for other tools.
            ShowOrHideMeasureControls(toolType == ToolTypeEnum.ProjectOverviewTools || _toolControl == null);

            panelCenter.ResumeLayout();

            // The loading splash is closed once the tool state is settled.
            if (splashScreenManagerLoadComponent.IsSplashFormVisible)
                splashScreenManagerLoadComponent.CloseWaitForm();


            UpdatePanelCenterUIThread();
        }

        #endregion
    }
}
