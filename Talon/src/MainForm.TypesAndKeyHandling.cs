/*
 * Maps keyboard shortcuts on the main form to measurement, view, channel and diagnostic actions,
 * and declares the form's private state enums and a static holder of debug switches. The KeyDown
 * handler branches on the key code, then checks modifier keys, the current view, the command mode
 * and whether a measurement is running before acting. Plain keys (arrows, Space, F2–F6) drive
 * everyday operation and are mostly blocked while CommandMode is NoCommandsAllowed. Ctrl or
 * Ctrl+Alt combinations open diagnostic and configuration dialogs. Ctrl+D also spreads the chosen
 * debug logging level to several components.
 */
using CommonControls;
using QuadaLor.Core;
using Microsoft.Win32;
using RaptorData;
using ReceiverManager;
using System;
using System.Linq;
using System.Runtime;
using System.Windows.Forms;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Properties;

namespace Talon
{
    public partial class MainForm : DevExpress.XtraEditors.XtraForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
    {
        #region Fields
        private enum ButtonStateEnum
        {
            ScanningReceivers,
            NoScanning,
            StartMeasure,
            StopMeasure,
            WritingData,
            UpdateBinaryEnum,
            NothingAllowed
        }

        private enum CommandModeEnum
        {
            Default,                                    // Commands allowed depending on button states
            NoCommandsAllowed                           // No commands allowed
        }

        /// <summary>
        /// Process-wide mutable switches; as static bool fields they start false, so every switch
        /// is off until something sets it.
        /// </summary>
        public static class DebugSettings
        {
            public static bool DisableRadargram;
            public static bool DisableMap;
            public static bool NoWheelPosFromTrace;
            public static bool WriteTraceAndWheelTicks;
        }

        private enum WarningCategoryEnum
        {
            ComPortFailure
        }

        private delegate void WriteLogWindowEntryDelegate(LogLevelEnum logLevel, string message);
        #endregion

        #region Event handlers
        /// <summary>
        /// The handler is async void, so it returns to the form's key dispatch at the first await,
        /// and any later code runs as a continuation on the UI thread.
        /// </summary>
        private async void MainForm_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Left:
                    // Plain Left and Right step the channel selection back or forward, but only in
                    // channel view; with Ctrl or Alt held the arrows are ignored here.
                    if (!e.Control && !e.Alt && _currentViewType == MainViewEnum.ChannelView && CommandMode != CommandModeEnum.NoCommandsAllowed)
                    {
                        _channelViewControl.SelectChannelOffset(-1);
                    }
                    break;

                case Keys.Right:
                    if (!e.Control && !e.Alt && _currentViewType == MainViewEnum.ChannelView && CommandMode != CommandModeEnum.NoCommandsAllowed)
                    {
                        _channelViewControl.SelectChannelOffset(1);
                    }
                    break;

                case Keys.Space:
                    // Space toggles measuring only when a receiver manager exists, no receiver
                    // scan is in progress, and the project's arrays are OK and connected;
                    // otherwise the key press is not suppressed.
                    if (CommandMode != CommandModeEnum.NoCommandsAllowed && _raptorManager != null && _raptorManager.StateForScanning == StateForScanningEnum.None && _project.IsArraysOkAndConnected())
                    {
                        // Must be set before the first await, because the key event has already
                        // been handled by the time the awaited call completes.
                        e.SuppressKeyPress = true;
                        if (_project.ProjectStatus.MeasureOngoing)
                        {
                            await _raptorManager.StopMeasureAsync(false);
                        }
                        else
                        {
                            // With no channel configuration, the null-conditional yields null, and
                            // that null is passed on as the active channel states.
                            bool[] activeStates = _project.ChannelConfiguration?.GetActiveStates();
                            // The receiver mode is stored as a number in settings and is cast to
                            // the enum here.
                            await _raptorManager.StartMeasureAsync(StartMeasureCallback, activeStates, Settings.Default.AllowMeasureWithoutPositioning, (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode);
                        }
                    }
                    break;

                case Keys.D:
                    if (e.Control)
                    {
                        DebugSettingsForm debugSettingsForm = new DebugSettingsForm { Owner = this };
                        if (debugSettingsForm.ShowDialog() == DialogResult.OK)
                        {
                            ApplyDebugSettings();
                            // The same level is kept both in the shared Constants and in this
                            // form's field, which the lines below mask and forward.
                            Constants.DebugLogLevel = (DebugLoggingLevelsEnum)debugSettingsForm.LoggingOptions;
                            _debugLogLevel = (DebugLoggingLevelsEnum)debugSettingsForm.LoggingOptions;
                            SingleTraceViewControl.DebugLogLevel = (_debugLogLevel & DebugLoggingLevelsEnum.SingleTraceViewEvents) != 0
                                ? DebugLoggingLevelsEnum.SingleTraceViewEvents
                                : DebugLoggingLevelsEnum.None;

                            // Resetting to None before OR-ing means the receiver manager only ever
                            // gets the six flag groups below; for example, a level of GpsData |
                            // Ethernet gives it only Ethernet.
                            _raptorManager.DebugLogLevel = DebugLoggingLevelsEnum.None;
                            _raptorManager.DebugLogLevel |= _debugLogLevel & (DebugLoggingLevelsEnum.SentPacketInformation | DebugLoggingLevelsEnum.ReceivedAnswerInformation);
                            _raptorManager.DebugLogLevel |= _debugLogLevel & DebugLoggingLevelsEnum.KeepAlve;
                            _raptorManager.DebugLogLevel |= _debugLogLevel & DebugLoggingLevelsEnum.UbloxMessages;
                            _raptorManager.DebugLogLevel |= _debugLogLevel & DebugLoggingLevelsEnum.Ethernet;
                            _raptorManager.DebugLogLevel |= _debugLogLevel & DebugLoggingLevelsEnum.CountDownEvents;
                            Logger.DebugLogLevel = _debugLogLevel;

                            // GPS raw writing follows the GpsData flag; when it is on, GpsManager
                            // logs to the project's WriteGpsRaw target, and when it is off it gets
                            // null.
                            bool writeGpsRaw = (_debugLogLevel & DebugLoggingLevelsEnum.GpsData) != 0;
                            GpsManager.EnableLogging = writeGpsRaw;
                            _raptorManager.WriteGpsRaw = writeGpsRaw;
                            if (writeGpsRaw)
                            {
                                GpsManager.SetLogging(_project.WriteGpsRaw);
                            }
                            else
                            {
                                GpsManager.SetLogging(null);
                            }
                        }
                    }
                    break;

                case Keys.P:
                    if (e.Control && e.Alt)
                    {
                        // Writes the channel view's debug info to a fixed path, then shows that
                        // path to the user.
                        string fileName = "c:\\temp\\rginfo.txt";
                        _channelViewControl.SaveDebugInfo(fileName);
                        MessageBox.Show("Debug info saved in " + fileName);
                    }
                    break;

                case Keys.Q:
                    if (e.Control && e.Alt)
                    {
                        new CollectDebugDataForm().ShowDialog();
                    }
                    break;

                case Keys.S:
                    // Ctrl+Alt+S is refused while a measurement is running.
                    if (e.Control && e.Alt && !_project.ProjectStatus.MeasureOngoing)
                    {
                        // Keep-alive checks are turned off while the calibration form is created
                        // and initialised, then set back to their earlier value; Show does not
                        // block, so they are restored as soon as the form appears.
                        bool keepAliveChecks = _raptorManager.EnableKeepAliveChecks;
                        _raptorManager.EnableKeepAliveChecks = false;
                        // The form is built and wired only while the field is null; otherwise the
                        // existing instance is shown again.
                        if (_traceViewCalibrationForm == null)
                        {
                            _traceViewCalibrationForm = new HFTestForm();
                            _traceViewCalibrationForm.TraceAndSampleSelected += TraceViewForm_TraceAndSampleSelected;
                            _traceViewCalibrationForm.FormClosed += TraceViewForm_FormClosed;
                            _project.SetReceiverUseMode(ProjectInfo.ReceiverUseEnum.Normal);
                            _traceViewCalibrationForm.InitializeControl(_project, _raptorManager);
                        }

                        _traceViewCalibrationForm.Show();
                        _raptorManager.EnableKeepAliveChecks = keepAliveChecks;
                    }
                    break;

                case Keys.F2:
                    // F2 connects or disconnects the array only when no measurement is running and
                    // commands are allowed.
                    if (!_project.ProjectStatus.MeasureOngoing && CommandMode != CommandModeEnum.NoCommandsAllowed)
                    {
                        ConnectOrDisconnectArray();
                    }
                    break;

                case Keys.F3:
                    // F3 needs a project directory. It cycles views from no view or the map view,
                    // and from channel view only when a positioning system is set.
                    if (!string.IsNullOrEmpty(_project.ProjectDirectory) &&
                        (_currentViewType == MainViewEnum.None ||
                         (_currentViewType == MainViewEnum.ChannelView && _project.PositioningSystem != PositioningSystemEnum.None) ||
                         _currentViewType == MainViewEnum.MapView))
                    {
                        SwitchToNextView();
                    }
                    break;

                case Keys.F4:
                    // F4 moves to the next channel like Right, but without the view or modifier
                    // checks, only a null check on the control.
                    if (_channelViewControl != null && CommandMode != CommandModeEnum.NoCommandsAllowed)
                    {
                        _channelViewControl.SelectChannelOffset(1);
                    }
                    break;

                case Keys.F6:
                    // F6 has no guard here, so any checks are left to
                    // AddMarkerAtCurrentSwathPosition.
                    AddMarkerAtCurrentSwathPosition();
                    break;

                case Keys.R:
                    if (e.Control && e.Alt && _project.ReceiverList.Count > 0 && _raptorManager.StateForScanning == StateForScanningEnum.None)
                    {
                        // The reference is the first receiver whose AntennaID is neither 20 nor 0
                        // and that has known defaults for its type; if none qualifies, nothing
                        // happens.
                        IReceiverInfo referenceReceiver = _project.ReceiverList.FirstOrDefault(o => o.AntennaID != 20u && o.AntennaID != 0u && CoreService.GetDefaultsForReceiverType(o.AntennaID) != null);
                        if (referenceReceiver != null)
                        {
                            uint antennaID = referenceReceiver.AntennaID;
                            SetReceiverIdForm setReceiverIdForm = new SetReceiverIdForm();
                            // One dialog instance is reused and reloaded for each receiver whose
                            // ID differs from the reference.
                            if (_project.ReceiverList.Any(o => o.AntennaID != antennaID))
                            {
                                foreach (IReceiverInfo receiverInfo in _project.ReceiverList)
                                {
                                    if (receiverInfo.AntennaID != antennaID)
                                    {
                                        setReceiverIdForm.LoadData(receiverInfo, _raptorManager, antennaID);
                                        // Cancel on any receiver stops the loop, so the receivers
                                        // after it are not offered.
                                        if (setReceiverIdForm.ShowDialog() == DialogResult.Cancel)
                                        {
                                            break;
                                        }
                                    }
                                }
                            }
                            else
                            {
                                MessageBox.Show("All antennas are of the same type!", "Antenna type check", MessageBoxButtons.OK, MessageBoxIcon.Information);
                            }
                        }
                    }
                    break;

                case Keys.Z:
                    if (e.Control && e.Alt)
                    {
                        // Keep-alive checks stay off while the modal debug form is open and are
                        // then switched on.
                        _raptorManager.EnableKeepAliveChecks = false;
                        DebugArrayForm debugArrayForm = new DebugArrayForm();
                        debugArrayForm.LoadData(_project, _raptorManager);
                        debugArrayForm.ShowDialog();
                        _raptorManager.EnableKeepAliveChecks = true;
                    }
                    break;

                case Keys.H:
                    if (e.Control && e.Alt)
                    {
                        PasswordForm passwordForm = new PasswordForm();
                        if (passwordForm.ShowDialog() == DialogResult.OK)
                        {
                            HiddenFeaturesConfigurationForm hiddenFeaturesForm = new HiddenFeaturesConfigurationForm();
                            // The hidden features form is shown only if LoadData accepts the
                            // supplied password.
                            if (hiddenFeaturesForm.LoadData(passwordForm.SuppliedPassword))
                            {
                                hiddenFeaturesForm.ShowDialog();
                            }
                        }
                    }
                    break;
            }
        }
        #endregion

    }
}
