/*
 * Tracks the health of an external positioning source, either a GPS receiver or a total station,
 * and opens its connection through the GPS and total station managers or through a master
 * receiver. Incoming positions go to PositioningDataReceivedEvent, which marks the data fresh,
 * resets a tick counter and forwards the data to the project. A timer counts ticks without data
 * and marks the data old once a limit is reached. CheckAndTriggerStatusUpdate rebuilds three
 * severity levels (summary, external, internal) from that shared state, the project's receivers
 * and the internal GPS state, then raises change events. Project, settings and serial-port events
 * all lead to reopening the connection, re-running that check, or both.
 */
using QuadaLor.Core;
using RaptorData;
using QuadaLor.Core.NET;
using QuadaLor.Core.NET.Events;
using Prism.Events;
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Timers;

namespace ReceiverManager
{
    /// <summary>
    /// This is a service that listens to the external GPS antenna and Total Stations.
    /// </summary>
    public class PositioningSystemService : IPositioningSystemService
    {
        /// <summary>
        /// Number of timer ticks without incoming data after which fresh data counts as old. It
        /// also divides the maximum message age to give the tick interval, so twelve ticks span
        /// roughly that maximum age.
        /// </summary>
        private const int maximumTimeTicksBeforeFailure = 12;
        private QuadaLor.Core.DebugLoggingLevelsEnum _debugLogLevel;
        /// <summary>
        /// Freshness of external data. It is set to OK on each received position and to
        /// DataReceivedButOld by Timer_Elapsed, and it starts as NoDataReceived, the enum's zero
        /// value.
        /// </summary>
        private ExternalDataStatusEnum _externalDataReceivedStatus;
        /// <summary>
        /// Aggregator event used to publish the summary status; it is fetched once in the
        /// constructor.
        /// </summary>
        private PositioningStatusChangedEvent _externalStatusChangedEvent;
        /// <summary>
        /// Internal GPS state copied from the project status.
        /// ProjectStatus_InternalGpsStateChangedEvent keeps it in step, and it is re-read when the
        /// positioning system changes.
        /// </summary>
        private InternalGpsStateEnum _internalGpsState;
        private readonly ILogger _logger;
        private IProject _project;
        private readonly IEventAggregator _eventAggregator;
        private readonly IProjectSettingsService _settingsService;
        /// <summary>
        /// Positioning system from the last reinitialization. Together with the connection method
        /// and serial settings below, StartListenOnIncomingPositioningMessages compares it with
        /// current values to decide whether to reopen the connection.
        /// </summary>
        private PositioningSystemEnum _positioningSystemCurrentlyInUse;
        /// <summary>
        /// Satellite count from the last received GPS position; zero blocks an OK external level
        /// unless the fix level is 6.
        /// </summary>
        private int _satellitesExternal;
        /// <summary>
        /// Cloned snapshot of the serial settings, so that later edits to the shared settings
        /// object show up as a difference.
        /// </summary>
        private SerialPortSettings _serialPortSettingsCurrentlyInUse;
        private string _statusMessage;
        private System.Timers.Timer _timer;
        /// <summary>
        /// Ticks counted since the last position arrived. It is reset to zero with Interlocked on
        /// each position and incremented from the timer thread.
        /// </summary>
        private int _timeTicksSinceLastReceivedData;

        /// <summary>
        /// Raised from CheckAndTriggerStatusUpdate when the summary, external or internal level
        /// changes. ExternalGpsFixLevelChanged is also raised when a received position changes the
        /// fix level.
        /// </summary>
        public event Action<PositioningSystemStatusEnum> PositioningSystemStatusChanged;
        public event Action<PositioningSystemStatusEnum> ExternalPositioningSystemStatusChanged;
        public event Action<PositioningSystemStatusEnum> InternalPositioningSystemStatusChanged;
        public event Action<PositioningSystemEnum> PositioningSystemChanged;
        public event Action<int> ExternalGpsFixLevelChanged;

        /// <summary>
        /// The order matters here. The positioning-system handler runs once first to reset the
        /// levels, read the internal GPS state and open the connection. Subscribe then hooks the
        /// project's events, and CalculateInitialData creates the stale-data timer.
        /// </summary>
        public PositioningSystemService(ILogger logger, IProject project,
            IEventAggregator eventAggregator, IProjectSettingsService settingsService)
        {
            _logger = logger;
            _project = project;
            _eventAggregator = eventAggregator;
            _settingsService = settingsService;

            _logger.PropertyChanged += Logger_PropertyChanged;

            _logger.WriteLog(LogLevelEnum.Info, "Positioning system service started!");

            CoreService.SerialPortSettingsForExternalAppliance.SerialSettingsChanged +=
                SerialPortSettingsForExternalAppliance_SerialSettingsChanged;

            _externalStatusChangedEvent = _eventAggregator.GetEvent<PositioningStatusChangedEvent>();

            // Calling the property handler directly with the PositioningSystem name performs the
            // same reset, event and connection start that a later change of the project's
            // positioning system would.
            _project_PropertyChangedEvent(nameof(_project.PositioningSystem));

            Subscribe();

            _settingsService.PropertyChanged += SettingsService_PropertyChanged;

            // Runs after Subscribe, so the project's events are already hooked when the timer is
            // created and the first check runs.
            CalculateInitialData();
            _eventAggregator?.GetEvent<ProjectSelectedEvent>().Subscribe(OnProjectSelected);
        }

        /// <summary>
        /// Static counter used as a reentry gate in
        /// TotalStationManager_TotalStationDataReceivedEvent. Because it is static, every instance
        /// of the service shares it.
        /// </summary>
        private static int _lockIncomingData = 0;
        /// <summary>
        /// Static lock guarding creation of the timer in CalculateInitialData.
        /// </summary>
        private static readonly object _lockTimer = new object();
        /// <summary>
        /// Timer period in milliseconds. CalculateInitialData replaces it with the maximum message
        /// age divided by the tick limit.
        /// </summary>
        private int timerTickInterval = 200;
        private GpsConnectionMethodEnum _gpsConnectionMethodCurrentlyInUse = GpsConnectionMethodEnum.PcSerialPort;
        /// <summary>
        /// Fix quality of the last GPS position. It is -1 until a position arrives, and it is set
        /// to 0 when the external level becomes anything other than OK or a warning.
        /// </summary>
        private int _gpsFixLevel = -1;
        /// <summary>
        /// Serializes CheckAndTriggerStatusUpdate, which is reached from the timer thread, from the
        /// data handlers and from project events.
        /// </summary>
        private readonly object _lockCheckStatus = new object();
        /// <summary>
        /// Summary, external and internal levels. They are written through the guarded properties
        /// below, except where handlers reset the fields directly.
        /// </summary>
        private PositionSystemStateEnum _statusLevel = PositionSystemStateEnum.NotInitialized;
        private PositionSystemStateEnum _statusLevelExternal = PositionSystemStateEnum.NotInitialized;
        private PositionSystemStateEnum _statusLevelInternal = PositionSystemStateEnum.NotInitialized;
        /// <summary>
        /// Counter handed out to projects that have no Tag yet when Subscribe runs; it is per
        /// instance and starts at 1.
        /// </summary>
        private int TagIndex = 1;
        /// <summary>
        /// The numeric order is the severity order. The level setters only accept a value greater
        /// than the current one, so OK (0) through Unusable (3) can only get worse until a reset.
        /// NotInitialized is always accepted, and ResetState is never stored but is mapped to a
        /// starting value.
        /// </summary>
        private enum PositionSystemStateEnum
        {
            NotInitialized = -1,
            ResetState = -2,
            OK = 0,
            UsableWithIssues = 1,
            UnusableOldData = 2,
            Unusable = 3
        }

        /// <summary>
        /// Freshness of external data, ordered from no data at all, to old data, to current data.
        /// </summary>
        private enum ExternalDataStatusEnum
        {
            NoDataReceived = 0,
            DataReceivedButOld = 1,
            OK = 2
        }

        /// <summary>
        /// Keeps track of number of satellites
        /// </summary>
        public int ExternalGpsFixLevel { get; set; }

        /// <summary>
        /// The positioning system currently in use
        /// </summary>
        public PositioningSystemEnum PositioningSystem => _project.PositioningSystem;

        /// <summary>
        /// The status for the positioning system
        /// </summary>
        public PositioningSystemStatusEnum Status
        {
            get
            {
                // A summary that is still NotInitialized reads as Ok when no positioning system is
                // configured, and as None otherwise.
                switch (StatusLevel)
                {
                    case PositionSystemStateEnum.NotInitialized:
                        if (_project.PositioningSystem == PositioningSystemEnum.None)
                            return PositioningSystemStatusEnum.Ok;
                        return PositioningSystemStatusEnum.None;
                    case PositionSystemStateEnum.OK:
                        return PositioningSystemStatusEnum.Ok;
                    case PositionSystemStateEnum.UsableWithIssues:
                        return PositioningSystemStatusEnum.Warning;
                    case PositionSystemStateEnum.UnusableOldData:
                        return PositioningSystemStatusEnum.OldData;
                    case PositionSystemStateEnum.Unusable:
                        return PositioningSystemStatusEnum.Failed;
                    case PositionSystemStateEnum.ResetState:
                    default:
                        return PositioningSystemStatusEnum.None;
                }
            }
        }

        /// <summary>
        /// If the external position is OK
        /// </summary>
        public bool IsStatusExternalOk => StatusLevelExternal == PositionSystemStateEnum.OK ||
                                          StatusLevelExternal == PositionSystemStateEnum.UsableWithIssues;

        /// <summary>
        /// Summary level. A ResetState write makes it NotInitialized, so a check starts from there
        /// and only a clean result later lifts it to OK.
        /// </summary>
        private PositionSystemStateEnum StatusLevel
        {
            get => _statusLevel;
            set
            {
                if (_statusLevel == value)
                    return;

                switch (value)
                {
                    case PositionSystemStateEnum.ResetState:
                        _statusLevel = PositionSystemStateEnum.NotInitialized;
                        break;
                    case PositionSystemStateEnum.NotInitialized:
                        _statusLevel = value;
                        break;
                    default:
                        // Escalation only. From OK (0), writing UsableWithIssues (1) takes effect,
                        // but writing OK while at UsableWithIssues is ignored. From NotInitialized
                        // (-1), any real level is accepted.
                        if (value > _statusLevel)
                            _statusLevel = value;
                        break;
                }
            }
        }

        /// <summary>
        /// External level. Unlike the summary, a reset makes it OK, so a check leaves it OK unless
        /// a problem is found.
        /// </summary>
        private PositionSystemStateEnum StatusLevelExternal
        {
            get => _statusLevelExternal;
            set
            {
                if (_statusLevelExternal == value)
                    return;

                switch (value)
                {
                    case PositionSystemStateEnum.ResetState:
                        _statusLevelExternal = PositionSystemStateEnum.OK;
                        break;
                    case PositionSystemStateEnum.NotInitialized:
                        _statusLevelExternal = value;
                        break;
                    default:
                        if (value > _statusLevelExternal)
                            _statusLevelExternal = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Internal level, with the same reset-to-OK and escalation rules as the external level.
        /// </summary>
        private PositionSystemStateEnum StatusLevelInternal
        {
            get => _statusLevelInternal;
            set
            {
                if (_statusLevelInternal == value)
                    return;

                switch (value)
                {
                    case PositionSystemStateEnum.ResetState:
                        _statusLevelInternal = PositionSystemStateEnum.OK;
                        break;
                    case PositionSystemStateEnum.NotInitialized:
                        _statusLevelInternal = value;
                        break;
                    default:
                        if (value > _statusLevelInternal)
                            _statusLevelInternal = value;
                        break;
                }
            }
        }

        /// <summary>
        /// Method for returning the currnet status, either external or internal antenna is returned.
        /// </summary>
        /// <param name="internalPositioning">whether to get info for interal gps or external</param>
        /// <returns>current status</returns>
        public PositioningSystemStatusEnum GetCurrentStatus(bool internalPositioning)
        {
            // Works from the raw data freshness, satellite count, fix level and internal GPS state
            // rather than from the cached levels, so the answer reflects the moment of the call.
            // When no system is configured, or a value matches no case, the result falls through
            // to Ok.
            switch (_project.PositioningSystem)
            {
                case PositioningSystemEnum.TotalStation:
                    switch (_externalDataReceivedStatus)
                    {
                        case ExternalDataStatusEnum.NoDataReceived:
                            return PositioningSystemStatusEnum.NoData;
                        case ExternalDataStatusEnum.DataReceivedButOld:
                            return PositioningSystemStatusEnum.OldData;
                        case ExternalDataStatusEnum.OK:
                            return PositioningSystemStatusEnum.Ok;
                    }

                    break;
                // This case applies only when the caller asks for the external source; a request
                // for internal positioning falls through to the next GPS case.
                case PositioningSystemEnum.GPS when internalPositioning == false:
                {
                    switch (_externalDataReceivedStatus)
                    {
                        case ExternalDataStatusEnum.NoDataReceived:
                            return PositioningSystemStatusEnum.NoData;
                        case ExternalDataStatusEnum.DataReceivedButOld:
                            return PositioningSystemStatusEnum.OldData;
                        case ExternalDataStatusEnum.OK:
                            // Zero satellites counts as failed unless the fix level is 6. Fix
                            // level 6 is accepted without satellites both here and in
                            // CheckAndTriggerStatusUpdate.
                            if (_satellitesExternal <= 0 && _gpsFixLevel != 6)
                                return PositioningSystemStatusEnum.Failed;

                            // Fix level n is checked at index n - 1 of the GpsLevels settings. For
                            // example, fix level 4 reads index 3, and false there yields
                            // WrongFixLevel. Fix levels of zero or below skip the check.
                            if (_gpsFixLevel > 0 && _settingsService.GpsLevels != null &&
                                _settingsService.GpsLevels.GetSettings()[_gpsFixLevel - 1] == false)
                                return PositioningSystemStatusEnum.WrongFixLevel;

                            return PositioningSystemStatusEnum.Ok;
                        default:
                            return PositioningSystemStatusEnum.NoData;
                    }
                }
                case PositioningSystemEnum.GPS:
                    switch (_internalGpsState)
                    {
                        case InternalGpsStateEnum.Faulted:
                            return PositioningSystemStatusEnum.Failed;
                        case InternalGpsStateEnum.None:
                            return PositioningSystemStatusEnum.NoData;
                        // Lost signal still counts as Ok here, whereas CheckAndTriggerStatusUpdate
                        // rates it as a warning.
                        case InternalGpsStateEnum.OkButLostSignal:
                        case InternalGpsStateEnum.Ok:
                            return PositioningSystemStatusEnum.Ok;
                    }

                    break;
            }

            return PositioningSystemStatusEnum.Ok;
        }

        /// <summary>
        /// Starts listening on either the external serial port (GPS/TotalStation) or querys for the internal GPS.
        /// If the parameter passed is not null, the listener will receive data from the external serial port and count the incoming message
        /// for the various status handlers.
        /// </summary>
        /// <param name="listener">listener for external serial port. Set to null to just start the external GPS manager.</param>
        /// <param name="project">optional project</param>
        /// <param name="receiverManager">optional receiver manager</param>
        /// <param name="forceReinit">if false, only init settings if positioning method in project has been changed. If true, always init</param>
        /// <returns></returns>
        public ResultStatus<bool> StartListenOnIncomingPositioningMessages(IProject project, IReceiverManager receiverManager, Action<IPosData> listener = null,
            bool forceReinit = false)
        {
            // ReturnValue starts false and becomes true only where opening a serial port fails;
            // other failures set only the error.
            ResultStatus<bool> returnvalue = new ResultStatus<bool>()
            {
                ReturnValue = false
            };

            // A null project only sets the error; the listener block at the end still runs.
            if (project == null)
            {
                returnvalue.SetError(ErrorCodesCommonEnum.GenericError,
                    "No project assigned to message handler. Cannot start listener!");
            }
            else
            {
                var forceReinitialize = forceReinit;
                // A change in whether serial settings exist at all, or a difference from the
                // cloned snapshot, forces reinitialization even when the caller did not ask for
                // it.
                if ((_serialPortSettingsCurrentlyInUse == null && CoreService.SerialPortSettingsForExternalAppliance != null) ||
                    (_serialPortSettingsCurrentlyInUse != null && CoreService.SerialPortSettingsForExternalAppliance == null))
                {
                    forceReinitialize = true;
                }
                else if (_serialPortSettingsCurrentlyInUse.EqualsTo(CoreService.SerialPortSettingsForExternalAppliance) == false)
                {
                    forceReinitialize = true;
                }

                // Without a forced reinit, nothing is reopened unless the positioning system
                // changed, or the system is GPS and its connection method changed. Repeated calls
                // with the same settings only refresh the listener.
                if (forceReinitialize || _positioningSystemCurrentlyInUse != project.PositioningSystem ||
                    project.PositioningSystem == PositioningSystemEnum.GPS &&
                    project.GpsConnectionMethod != _gpsConnectionMethodCurrentlyInUse)
                {
                    // Removes the listener from both managers before reconfiguring; it is added
                    // back at the end.
                    StopListenOnIncomingPositioningMessages(listener);

                    string message;

                    //Check if GPS set to serial port and was connected to master -> Then needs to disable TCP port for reset
                    bool needToDisableTcp = ((project.GpsConnectionMethod == GpsConnectionMethodEnum.PcSerialPort) && (_gpsConnectionMethodCurrentlyInUse == GpsConnectionMethodEnum.MasterReceiver));

                    // needToDisableTcp above is computed from the previous connection method, so
                    // it must be evaluated before these fields are overwritten with the project's
                    // values.
                    _positioningSystemCurrentlyInUse = project.PositioningSystem;
                    _gpsConnectionMethodCurrentlyInUse = project.GpsConnectionMethod;
                    // The clone keeps a private copy, so the next call compares against the
                    // settings as they were applied.
                    _serialPortSettingsCurrentlyInUse = CoreService.SerialPortSettingsForExternalAppliance.Clone();

                    // For None this only logs. No case below matches, so no port is opened and the
                    // method reports no error.
                    if (_positioningSystemCurrentlyInUse == PositioningSystemEnum.None)
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            "Positioniing system is none - Stop listening on positioning data");
                    }

                    switch (project.PositioningSystem)
                    {
                        case PositioningSystemEnum.TotalStation:
                            if (TotalStationManager.SetAndOpenSerialPort(
                                CoreService.SerialPortSettingsForExternalAppliance, out message) == false)
                            {
                                returnvalue.SetError(ErrorCodesCommonEnum.GenericError,
                                    $"{MessageStringResource.TotalStation_Text} - {(CoreService.SerialPortSettingsForExternalAppliance == null ? MessageStringResource.NoComPortSet_Text : CoreService.SerialPortSettingsForExternalAppliance.ComPortName)}" +
                                     $":{message}");
                                _logger.WriteLog(LogLevelEnum.Error,
                                    returnvalue.Error);
                                returnvalue.ReturnValue = true;
                            }

                            break;
                        case PositioningSystemEnum.GPS:
                            switch (project.GpsConnectionMethod)
                            {
                                case GpsConnectionMethodEnum.MasterReceiver:
                                    var receiverInternal = project.GetMasterReceiver(project.ExternalGpsArrayIndex);
                                    // With a receiver manager, the master receiver is configured
                                    // directly with the serial baud rate. Without one, the
                                    // settings are published as
                                    // ExternalPositioningSettingsChangedEvent for its subscribers.
                                    // With neither, it is an error.
                                    if (receiverManager != null)
                                    {
                                        if (receiverManager.SetExternalGpsCommunicationSettings(receiverInternal,
                                            (uint)CoreService.SerialPortSettingsForExternalAppliance.BaudRate, out message) == false)
                                        {
                                            returnvalue.SetError(ErrorCodesCommonEnum.GenericError,
                                                string.Format(MessageStringResource.Error_CouldNotInitializeExternalGps_String, message));
                                            // Recording None makes the next call see a mismatch
                                            // with the project's GPS setting, so it tries again.
                                            _positioningSystemCurrentlyInUse = PositioningSystemEnum.None;
                                            _logger.WriteLog(LogLevelEnum.Error, returnvalue.Error);
                                        }
                                        else
                                        {
                                            _logger.WriteLog(LogLevelEnum.Info, string.Format("Assigning gps event"));
                                        }
                                    }
                                    else if (_eventAggregator != null)
                                    {
                                        _eventAggregator.GetEvent<ExternalPositioningSettingsChangedEvent>()
                                            .Publish(new PositioningSettings
                                            {
                                                BaudRate = _serialPortSettingsCurrentlyInUse.BaudRate,
                                                GpsConnectionMethod = project.GpsConnectionMethod,
                                                PositioningSystem = project.PositioningSystem
                                            });
                                        _logger.WriteLog(LogLevelEnum.Info,
                                            "Sending event that positioning system settings changed!");
                                    }
                                    else
                                    {
                                        returnvalue.SetError(ErrorCodesCommonEnum.GenericError,
                                            string.Format(MessageStringResource.Error_GpsSetToBeConnectedToMaster_Text));
                                        _logger.WriteLog(LogLevelEnum.Info, returnvalue.Error);
                                        // As above, recording None lets the next call retry.
                                        _positioningSystemCurrentlyInUse = PositioningSystemEnum.None;
                                    }
                                    break;
                                case GpsConnectionMethodEnum.PcSerialPort:
                                    // Only when switching from the master receiver is the master
                                    // receiver sent a baud rate of 0 before the PC serial port is
                                    // opened. A failure there is recorded but does not stop the
                                    // port from opening. This step needs a receiver manager, so
                                    // calls from this service itself, which pass null, skip it.
                                    if (needToDisableTcp && receiverManager != null)
                                    {
                                        receiverInternal = project.GetMasterReceiver(project.ExternalGpsArrayIndex);
                                        if (receiverInternal != null &&
                                            receiverManager.SetExternalGpsCommunicationSettings(receiverInternal,
                                            0, out message) == false)
                                        {
                                            returnvalue.SetError(ErrorCodesCommonEnum.GenericError,
                                                string.Format(MessageStringResource.Error_CouldNotInitializeExternalGps_String, message));
                                            _logger.WriteLog(LogLevelEnum.Error, returnvalue.Error);
                                        }
                                    }

                                    _logger.WriteLog(LogLevelEnum.Info,
                                        $"Start GPS through serial port {CoreService.SerialPortSettingsForExternalAppliance.ComPortName}");
                                    if (GpsManager.SetAndOpenSerialPort(
                                        CoreService.SerialPortSettingsForExternalAppliance, out message) == false)
                                    {
                                        returnvalue.SetError(ErrorCodesCommonEnum.GenericError,
                                            $"GPS - {(CoreService.SerialPortSettingsForExternalAppliance == null ? MessageStringResource.NoComPortSet_Text : CoreService.SerialPortSettingsForExternalAppliance.ComPortName)}" +
                                            $":{message}");
                                        _logger.WriteLog(LogLevelEnum.Error,
                                            returnvalue.Error);
                                        returnvalue.ReturnValue = true;
                                    }

                                    break;
                            }

                            break;
                    }
                }
            }

            // Removing before adding keeps a listener from being subscribed twice when this method
            // runs repeatedly. The listener is attached to both managers whatever system is
            // selected, and it is re-attached even when nothing was reinitialized.
            if (listener != null)
            {
                GpsManager.GpsDataReceivedEvent -= listener;
                GpsManager.GpsDataReceivedEvent += listener;
                TotalStationManager.TotalStationDataReceivedEvent -= listener;
                TotalStationManager.TotalStationDataReceivedEvent += listener;
            }

            return returnvalue;
        }

        /// <summary>
        /// If not listening anymore on external receivers, call this method with the listener as a 
        /// parameter to this method to remove the event handler.
        /// </summary>
        /// <param name="listener">lambda of code to be prevented from receiving GPS data</param>
        public void StopListenOnIncomingPositioningMessages(Action<IPosData> listener)
        {
            // Only detaches the listener; ports opened by the managers are not closed here.
            if (listener != null)
            {
                GpsManager.GpsDataReceivedEvent -= listener;
                TotalStationManager.TotalStationDataReceivedEvent -= listener;
            }
        }

        /// <summary>
        /// Reads the internal GPS state, creates the stale-data timer once, and runs a first status
        /// check.
        /// </summary>
        private void CalculateInitialData()
        {
            _internalGpsState = _project.ProjectStatus.InternalGpsState;
            _logger.WriteLog(LogLevelEnum.Info,
                $"Internal GPS status when positioning system service has started: {_internalGpsState}");
            lock (_lockTimer)
            {
                if (_timer == null)
                {
                    // Integer division. With an example maximum age of 6000 ms, the tick is 500
                    // ms, so twelve ticks without data mark it old after about 6 s.
                    timerTickInterval = Constants.MaximumTimeSinceLastPositionMessage /
                                        maximumTimeTicksBeforeFailure;
                    _timer = new System.Timers.Timer(timerTickInterval);
                    _timer.Elapsed += Timer_Elapsed;
                    // The timer starts only if data is already fresh; otherwise the first received
                    // position starts it.
                    if (_externalDataReceivedStatus == ExternalDataStatusEnum.OK)
                    {
                        _timer.Start();
                    }
                }
            }

            // Setting NotInitialized before the check makes the check report a change whenever the
            // result is any real level.
            StatusLevel = PositionSystemStateEnum.NotInitialized;
            CheckAndTriggerStatusUpdate();
        }

        /// <summary>
        /// Rebuilds all three levels from scratch. It saves the old levels, resets them, raises
        /// them to the worst condition found for the configured system, and raises an event for
        /// each level that differs from its saved value. SetStatusMessage also lifts the summary,
        /// so the summary ends at the worst of every problem found.
        /// </summary>
        private void CheckAndTriggerStatusUpdate()
        {
            lock (_lockCheckStatus)
            {
                var oldExternalStatus = StatusLevelExternal;
                var oldInternalStatus = StatusLevelInternal;
                var oldStatus = StatusLevel;

                // After the reset, the summary is NotInitialized and the external and internal
                // levels are OK.
                StatusLevel = PositionSystemStateEnum.ResetState;
                StatusLevelExternal = PositionSystemStateEnum.ResetState;
                StatusLevelInternal = PositionSystemStateEnum.ResetState;

                // There is no case for None, so with no system configured both levels stay OK and
                // the summary becomes OK below.
                switch (_project.PositioningSystem)
                {
                    case PositioningSystemEnum.TotalStation:
                    {
                        // Fresh total-station data matches no case and leaves the external level
                        // OK.
                        switch (_externalDataReceivedStatus)
                        {
                            case ExternalDataStatusEnum.NoDataReceived:
                                StatusLevelExternal = PositionSystemStateEnum.Unusable;
                                SetStatusMessage(PositionSystemStateEnum.Unusable, "No position received");
                                break;
                            case ExternalDataStatusEnum.DataReceivedButOld:
                                StatusLevelExternal = PositionSystemStateEnum.UnusableOldData;
                                SetStatusMessage(PositionSystemStateEnum.UnusableOldData, "Old position");
                                break;
                        }

                        break;
                    }
                    case PositioningSystemEnum.GPS:
                    {
                        // The && binds before ||. The condition is true when there is no data at
                        // all, or when there are zero satellites with a fix level other than 6.
                        if (_externalDataReceivedStatus == ExternalDataStatusEnum.NoDataReceived ||
                            _gpsFixLevel != 6 && _satellitesExternal <= 0)
                        {
                            // With no receivers in the project, the external level is set to
                            // NotInitialized, which also keeps the summary from becoming OK below.
                            if (_project.ReceiverList.Count == 0)
                                StatusLevelExternal = PositionSystemStateEnum.NotInitialized;
                            else
                            {
                                StatusLevelExternal = PositionSystemStateEnum.Unusable;
                                SetStatusMessage(PositionSystemStateEnum.Unusable, "No external positioning received!");
                            }
                        }
                        else if (_externalDataReceivedStatus == ExternalDataStatusEnum.DataReceivedButOld)
                        {
                            StatusLevelExternal = PositionSystemStateEnum.UnusableOldData;
                            SetStatusMessage(PositionSystemStateEnum.UnusableOldData, "Old external position");
                        }
                        else if (_satellitesExternal != 0 || _gpsFixLevel == 6)
                        {
                            // Same index rule as in GetCurrentStatus: fix level n reads GpsLevels
                            // index n - 1, and a disabled level counts as a warning rather than a
                            // failure.
                            if (_gpsFixLevel > 0 && _settingsService.GpsLevels != null &&
                                _settingsService.GpsLevels.GetSettings()[_gpsFixLevel - 1] == false)
                            {
                                StatusLevelExternal = PositionSystemStateEnum.UsableWithIssues;
                                SetStatusMessage(PositionSystemStateEnum.UsableWithIssues,
                                    "Wrong quality level from external position");
                            }
                        }

                        // checking if any of the antennas has been disconnected or if there is a change in internal Gps state
                        for (var i = 0; i < _project.ReceiverList.ArrayInformation.Count; i++)
                        {
                            // A master index below 0, or a master receiver that is not connected,
                            // makes the internal level Unusable. Otherwise the internal GPS state
                            // decides, and Ok leaves it at OK. Every array is checked, so one bad
                            // array is enough.
                            if (_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex >= 0 && _project
                                .ReceiverList[_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex].Status
                                .ConnectionStatus != ChannelStatusEnum.NotConnected)
                            {
                                if (_internalGpsState == InternalGpsStateEnum.OkButLostSignal)
                                {
                                    StatusLevelInternal = PositionSystemStateEnum.UsableWithIssues;
                                    SetStatusMessage(PositionSystemStateEnum.UsableWithIssues, "Internal Gps lost signal");
                                }
                                else if (_internalGpsState == InternalGpsStateEnum.Faulted ||
                                         _internalGpsState == InternalGpsStateEnum.None)
                                {
                                    StatusLevelInternal = PositionSystemStateEnum.Unusable;
                                    SetStatusMessage(PositionSystemStateEnum.Unusable, "Internal Gps has errors");
                                }
                            }
                            else
                            {
                                StatusLevelInternal = PositionSystemStateEnum.Unusable;
                                SetStatusMessage(PositionSystemStateEnum.Unusable, "Master antenna has Gps issues");
                            }
                        }

                        break;
                    }
                }

                // The summary becomes OK only if no problem raised it and both levels are OK; an
                // external NotInitialized keeps it NotInitialized.
                if (StatusLevel == PositionSystemStateEnum.NotInitialized && _statusLevelInternal == PositionSystemStateEnum.OK &&
                    _statusLevelExternal == PositionSystemStateEnum.OK)
                {
                    StatusLevel = PositionSystemStateEnum.OK;
                    _statusMessage = string.Empty;
                }

                // The aggregator event is published only when the project has receivers, while the
                // C# event is raised either way.
                if (oldStatus != StatusLevel)
                {
                    var publicStatus = ConvertPositioningStatus(_statusLevel);
                    PositioningSystemStatusChanged?.Invoke(publicStatus);
                    if (_project.ReceiverList.Count > 0)
                    {
                        _externalStatusChangedEvent.Publish(new PositioningStatusInfo(
                            PositioningStatusSourceEnum.Summary,
                            publicStatus,
                            _statusMessage));
                    }
                }

                if (oldExternalStatus != StatusLevelExternal)
                {
                    var publicExternalStatus = ConvertPositioningStatus(_statusLevelExternal);
                    ExternalPositioningSystemStatusChanged?.Invoke(
                        publicExternalStatus);
                    // A fix level no longer counts once the external level is old, failed or not
                    // initialized, so it is cleared to 0 before listeners are told.
                    switch (publicExternalStatus)
                    {
                        case PositioningSystemStatusEnum.Ok:
                        case PositioningSystemStatusEnum.Warning:
                            break;
                        default:
                            _gpsFixLevel = 0;
                            break;
                    }

                    ExternalGpsFixLevelChanged?.Invoke(_gpsFixLevel);
                }

                if (oldInternalStatus != StatusLevelInternal)
                {
                    _logger.WriteLog(LogLevelEnum.Info,
                        $"Pos.system service: Internal GPS status changed to {StatusLevelInternal}");
                    InternalPositioningSystemStatusChanged?.Invoke(ConvertPositioningStatus(_statusLevelInternal));
                }
            }
        }

        /// <summary>
        /// Maps internal levels to public status. OK and ResetState fall through to Ok.
        /// NotInitialized becomes NoData here, unlike in the Status property.
        /// </summary>
        private PositioningSystemStatusEnum ConvertPositioningStatus(PositionSystemStateEnum status)
        {
            var returnValue = PositioningSystemStatusEnum.Ok;
            switch (status)
            {
                case PositionSystemStateEnum.NotInitialized:
                    returnValue = PositioningSystemStatusEnum.NoData;
                    break;
                case PositionSystemStateEnum.UnusableOldData:
                    returnValue = PositioningSystemStatusEnum.OldData;
                    break;
                case PositionSystemStateEnum.Unusable:
                    returnValue = PositioningSystemStatusEnum.Failed;
                    break;
                case PositionSystemStateEnum.UsableWithIssues:
                    returnValue = PositioningSystemStatusEnum.Warning;
                    break;
            }

            return returnValue;
        }

        private void OnProjectSelected(ProjectSelectedInfo info)
        {
            // Moves the project event handlers to the newly selected project; a null project keeps
            // the current one. No status check runs here.
            if (info.Project != null)
            {
                Unsubscribe();
                _project = info.Project;
                Subscribe();
            }
        }

        /// <summary>
        /// Used as the listener passed to StartListenOnIncomingPositioningMessages. For GPS it
        /// updates satellites and fix level; for a total station it updates only freshness. In both
        /// cases it restarts the timer when recovering, resets the tick counter and forwards the
        /// data to the project. Data for any other system is ignored.
        /// </summary>
        private void PositioningDataReceivedEvent(IPosData data)
        {
            if (_project.PositioningSystem == PositioningSystemEnum.GPS)
            {
                bool updateFixLevel = false;
                var oldStatus = _statusLevel;
                // A re-check runs only when something relevant changed or the summary was old or
                // unusable, so a steady stream of identical positions costs no status evaluation.
                if (data.Satellites != _satellitesExternal ||
                    data.FixQuality != _gpsFixLevel ||
                    _externalDataReceivedStatus != ExternalDataStatusEnum.OK ||
                    oldStatus == PositionSystemStateEnum.Unusable ||
                    oldStatus == PositionSystemStateEnum.UnusableOldData
                    )
                {
                    _satellitesExternal = data.Satellites;
                    if (_gpsFixLevel != data.FixQuality)
                    {
                        // The fix level event fires at once, before the status check, which may
                        // fire it again.
                        _gpsFixLevel = data.FixQuality;
                        ExternalGpsFixLevelChanged?.Invoke(_gpsFixLevel);
                    }

                    updateFixLevel = true;
                }

                // The timer turns itself off once data goes old, so recovering from an unusable,
                // old or uninitialized summary restarts it.
                if (_timer != null &&
                    (oldStatus == PositionSystemStateEnum.Unusable ||
                     oldStatus == PositionSystemStateEnum.UnusableOldData ||
                     oldStatus == PositionSystemStateEnum.NotInitialized))
                {
                    if (_timer.Enabled == false)
                    {
                        _timer.Start();
                    }
                }

                // Set before the check so that the evaluation sees the data as fresh.
                _externalDataReceivedStatus =
                    ExternalDataStatusEnum.OK; // we could check if antennas are set externally for different quality settings?
                if (updateFixLevel)
                {
                    CheckAndTriggerStatusUpdate();
                }

                // Zeroing the counter keeps Timer_Elapsed from reaching the tick limit while data
                // keeps arriving.
                Interlocked.Exchange(ref _timeTicksSinceLastReceivedData, 0);

                _project.ExternalPositionReceived(data);
            }
            else if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
            {
                _externalDataReceivedStatus = ExternalDataStatusEnum.OK;
                bool checkAndTrigger = false;
                var oldStatus = _statusLevel;
                // Only recovery from an old or unusable summary triggers a check. From
                // NotInitialized the timer starts, but the level is left for another event to
                // evaluate.
                if (oldStatus == PositionSystemStateEnum.Unusable ||
                    oldStatus == PositionSystemStateEnum.UnusableOldData)
                    checkAndTrigger = true;

                if (oldStatus == PositionSystemStateEnum.Unusable ||
                    oldStatus == PositionSystemStateEnum.UnusableOldData ||
                    oldStatus == PositionSystemStateEnum.NotInitialized)
                {
                    if (_timer.Enabled == false)
                    {
                        _timer.Start();
                    }
                }

                if (checkAndTrigger)
                {
                    CheckAndTriggerStatusUpdate();
                }

                Interlocked.Exchange(ref _timeTicksSinceLastReceivedData, 0);

                _project.ExternalPositionReceived(data);
            }
        }

        /// <summary>
        /// Lifts the summary level and replaces the message only if the level actually rose, so the
        /// message belongs to the first problem found at the highest severity.
        /// </summary>
        private void SetStatusMessage(PositionSystemStateEnum newStatus, string message)
        {
            var oldStatus = StatusLevel;
            StatusLevel = newStatus;
            if (oldStatus != StatusLevel)
                _statusMessage = message;
        }

        private void StartCommunicationForCurrentSettings()
        {
            // Passes no receiver manager, so a master-receiver GPS is configured through the
            // aggregator event.
            StartListenOnIncomingPositioningMessages(_project, null, PositioningDataReceivedEvent);
        }

        private void Subscribe()
        {
            if (_project != null)
            {
                // A project without a Tag gets the next number from TagIndex.
                if (_project.Tag == null)
                {
                    _project.Tag = TagIndex++;
                }

                _project.PropertyChangedEvent += _project_PropertyChangedEvent;
                _project.ArrayStatusChanged += Project_ArrayStatusChanged;
                _project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;
                _project.ProjectStatus.InternalGpsStateChangedEvent += ProjectStatus_InternalGpsStateChangedEvent;
            }
        }

        private void Unsubscribe()
        {
            if (_project != null)
            {
                _project.PropertyChangedEvent -= _project_PropertyChangedEvent;
                _project.ArrayStatusChanged -= Project_ArrayStatusChanged;
                _project.ProjectDirectoryChangedEvent -= Project_ProjectDirectoryChangedEvent;
                _project.ProjectStatus.InternalGpsStateChangedEvent -= ProjectStatus_InternalGpsStateChangedEvent;
            }
        }

        /// <summary>
        /// Keeps a copy of the logger's debug level in step with the logger.
        /// </summary>
        private void Logger_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case nameof(_logger.DebugLogLevel):
                    _debugLogLevel = _logger.DebugLogLevel;
                    break;
            }
        }

        private void _project_PropertyChangedEvent(string obj)
        {
            var publishPositioningSystemChanged = false;

            switch (obj)
            {
                case nameof(_project.PositioningSystem):
                    publishPositioningSystemChanged = true;
                    // Writes the fields directly, bypassing the setters' escalation rule, so all
                    // three levels restart from NotInitialized.
                    _statusLevelExternal = PositionSystemStateEnum.NotInitialized;
                    _statusLevelInternal = PositionSystemStateEnum.NotInitialized;
                    _statusLevel = PositionSystemStateEnum.NotInitialized;
                    // The master's last reported state: its event is raised only when the state changes.
                    _internalGpsState = _project.ProjectStatus.InternalGpsState;
                    PositioningSystemChanged?.Invoke(_project.PositioningSystem);
                    _logger.WriteLog(LogLevelEnum.Info,
                        $"Pos.system service: Positining system changed to {_project.PositioningSystem}");
                    break;
                // A connection method change needs a reconnect and a check, but no level reset.
                case nameof(_project.GpsConnectionMethod):
                    publishPositioningSystemChanged = true;
                    break;
                // The orientation is passed to the total station manager without reopening
                // anything.
                case nameof(_project.CoordinateOrientationForTotalStation):
                    TotalStationManager.SetCoordinateOrientation(_project.CoordinateOrientationForTotalStation);
                    break;
            }

            if (publishPositioningSystemChanged)
            {
                // Reopening before the check lets the check see the new system;
                // StartListenOnIncomingPositioningMessages itself decides whether anything needs
                // reopening.
                StartListenOnIncomingPositioningMessages(_project, null, PositioningDataReceivedEvent);
                CheckAndTriggerStatusUpdate();
            }
        }

        private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum obj)
        {
            CheckAndTriggerStatusUpdate();
        }

        private void ProjectStatus_InternalGpsStateChangedEvent(object sender, InternalGpsStateEnum e)
        {
            if (_internalGpsState != e)
            {
                _internalGpsState = e;
                _logger.WriteLog(LogLevelEnum.Info,
                    $"Pos.service: Int.Gps state = {e}", null);
                CheckAndTriggerStatusUpdate();
            }
        }

        private void Project_ProjectDirectoryChangedEvent()
        {
            // An inactive project gets the field written directly and is reported as None with no
            // message, published even when there are no receivers.
            if (_project.IsProjectActive == false)
            {
                _statusLevel = PositionSystemStateEnum.NotInitialized;
                PositioningSystemStatusChanged?.Invoke(PositioningSystemStatusEnum.None);
                _externalStatusChangedEvent.Publish(new PositioningStatusInfo(PositioningStatusSourceEnum.Summary,
                    PositioningSystemStatusEnum.None, null));
            }
            else
            {
                // Resetting to NotInitialized first makes the following check report the summary
                // as changed whenever it ends at a real level, so listeners get the current status
                // again.
                StatusLevel = PositionSystemStateEnum.ResetState;
                CheckAndTriggerStatusUpdate();
            }
        }

        private void SerialPortSettingsForExternalAppliance_SerialSettingsChanged(object sender, EventArgs e)
        {
            StartCommunicationForCurrentSettings();
        }

        /// <summary>
        /// Same total-station handling as in PositioningDataReceivedEvent, guarded by the shared
        /// counter. Only the caller that raises the counter from 0 to 1 updates state; concurrent
        /// callers skip straight to decrementing. Each call forwards the data to the project either
        /// way.
        /// </summary>
        private void TotalStationManager_TotalStationDataReceivedEvent(IPosData obj)
        {
            if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
            {
                if (Interlocked.Increment(ref _lockIncomingData) == 1)
                {
                    _externalDataReceivedStatus = ExternalDataStatusEnum.OK;
                    bool checkAndTrigger = false;
                    var oldStatus = _statusLevel;
                    if (oldStatus == PositionSystemStateEnum.Unusable ||
                        oldStatus == PositionSystemStateEnum.UnusableOldData)
                        checkAndTrigger = true;

                    if (oldStatus == PositionSystemStateEnum.Unusable ||
                        oldStatus == PositionSystemStateEnum.UnusableOldData ||
                        oldStatus == PositionSystemStateEnum.NotInitialized)
                    {
                        if (_timer.Enabled == false)
                        {
                            _timer.Start();
                        }
                    }

                    if (checkAndTrigger)
                    {
                        CheckAndTriggerStatusUpdate();
                    }

                    Interlocked.Exchange(ref _timeTicksSinceLastReceivedData, 0);
                }

                Interlocked.Decrement(ref _lockIncomingData);


                _project.ExternalPositionReceived(obj);
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread at each interval. It turns the timer off while working so
        /// that ticks do not overlap, counts a tick only while data is fresh and the summary is
        /// initialized, and turns the timer back on only while data is still fresh.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (_timer == null)
                return;

            // Exceptions are caught and discarded; if one occurs before the final assignment, the
            // timer stays off.
            try
            {
                _timer.Enabled = false;
                if (_externalDataReceivedStatus == ExternalDataStatusEnum.OK &&
                    _statusLevel != PositionSystemStateEnum.NotInitialized)
                {
                    // Example: with the counter at 11, this tick makes it 12 and reaches the
                    // limit. Data arriving before then resets it to 0.
                    if (Interlocked.Increment(ref _timeTicksSinceLastReceivedData) >=
                        maximumTimeTicksBeforeFailure)
                    {
                        // A summary that is already old or NotInitialized is left alone; otherwise
                        // the data is marked old and re-evaluated.
                        if (_statusLevel == PositionSystemStateEnum.OK ||
                            _statusLevel == PositionSystemStateEnum.Unusable ||
                            _statusLevel == PositionSystemStateEnum.UsableWithIssues)
                        {
                            _externalDataReceivedStatus = ExternalDataStatusEnum.DataReceivedButOld;
                            CheckAndTriggerStatusUpdate();
                        }
                    }
                }

                // Once data is marked old, the timer stays off until a new position restarts it.
                _timer.Enabled = _externalDataReceivedStatus == ExternalDataStatusEnum.OK;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// GpsLevels decides which fix levels are acceptable, so a change to it re-runs the check.
        /// </summary>
        private void SettingsService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IProjectSettingsService.GpsLevels))
            {
                CheckAndTriggerStatusUpdate();
            }
        }
    }
}
