/*
 * Holds the receiver manager's shared state and wires it up. The constructor creates the locks,
 * wait handles, timers, queues and lookup tables and stores the injected services. It then applies
 * the project's measure mode, subscribes to settings and event-aggregator notifications, runs Init
 * and starts the receiver command process. Most property setters return early when the value is
 * unchanged and otherwise raise a notification or publish an issue. The StateForScanning setter
 * serialises scan state changes under a lock, resolves pending stop and restart requests, and
 * finishes array verification and receiver setup when scanning returns to None.
 */
using QuadaLor.Core;
using QuadaLor.Core.NET;
using QuadaLor.Core.NET.Events;
using Prism.Events;
using RaptorData;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Timer = System.Timers.Timer;

namespace ReceiverManager
{
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        private const int _maxTimePosInterval = 3;
        private const int _errorCodeStartNumber = 1000;

        // The manager's log checks ask its logger (_logger.ShallLog), so the level is the logger's.
        public DebugLoggingLevelsEnum DebugLogLevel { get => _logger.DebugLogLevel; set => _logger.DebugLogLevel = value; }
        public bool NoWheelPosFromTrace;
        public ScanResultEnum ScanResult;
        public bool WriteGpsRaw;
        public bool WriteTraceAndWheelTicks;
        public List<TraceRangeInfo> MissedTraces;
        /// <summary>
        /// Public backing field for ReceiverMode; assigning it directly skips the setter's receiver
        /// pruning, channel setup, array verification and change notification.
        /// </summary>
        public ReceiverConfigurationModeEnum _receiverMode;

        private bool _abortCommandPending;
        private BatteryLevelEnum _batteryLevelForSystem;
        private IPAddress _broadcastLocalAddress;
        private CancellationTokenSource _cancellationTokenSourceForWriteProcesses;
        private readonly Func<ResultStatus> CheckPositioningStatus;
        private bool _internalGpsIsInitializingWithTransmittersOff;
        private readonly IProjectSettingsService _projectSettingsService;
        private Task _detectReceiverTask;
        private bool _doTrigSent;
        private bool _enableReceiverPropertyChangedHandling;
        private bool _firmwareUpdateOngoing;
        private IList<IReceiverInfo> _lastAssignedReceivers;
        private int _lastTickPos;
        private int _lockInternalGpsCommunication;
        private int _lockForScanTimer;
        /// <summary>
        /// Static, so this value is shared by every ReceiverManager instance in the process, unlike
        /// the other int lock fields.
        /// </summary>
        private static int _lockStartScan;
        private int _lockStopCommand;
        private MeasureSettings _measureSettingsToUse;
        private readonly ILogger _logger;
        private readonly IPositioningSystemService _positioningSystemService;
        private readonly IEventAggregator _eventAggregator;
        private int _numberOfTimeouts;
        private byte[] _packetHeaderForDataToReceivers;
        private byte[] _packetHeaderForDataToReceiversNewStructure;
        private CommandInfo _processedAnswer;
        private ProjectInfo _project;
        private Random _random;
        private CancellationTokenSource _receiverCommandProcessCancellationTokenSource;
        private ReceiverInitializationStepsEnum _fetchReceiverPropertiesStep;
        private int _sendAndReceiveCommandLocked;
        private double _speedFromLastReceivedPosition;
        private int _startMeasureCounter;
        private bool _stopScanPending;
        private bool _shallQuit;
        private StateForScanningEnum _stateForScanning;
        private Timer _scanTimer;
        private int _timerTicksOccuredForAwaitedAutomaticMessageCheck;
        private int _timerTicksOccuredForKeepAlive;
        private TraceHandlerService _traceHandlerService;
        private bool _tracePacketStructureWithBatteryLevel;
        private Task _traceWriteProcessTask;
        private Task _traceAndBatteryLevelWriteProcessTask;
        private int _waitForSendCounter;
        private ManualResetEvent _waitUntilScanningStopsHandle;
        private ZeroLevelAdjustmentInfo _zeroLevelCalibrationInfo;
        private AutoResetEvent _waitForCompleteTrace;
        private uint _lastSequenceNumber;
        private ushort _lastReceivedFrame;
        private int _awaitedCommandSignalled;
        private int _counter;
        private bool timeoutForDebug;
        private DateTime _lastWheelTickSpeedCalculation;

        private readonly ConcurrentList<AwaitedAutomatedMessageInfo> _awaitedAutomaticMessages;
        /// <summary>
        /// Filled once in the constructor with two keys, 0 and 160; each key maps to a list of
        /// two-element uint arrays.
        /// </summary>
        private readonly Dictionary<uint, List<uint[]>> _batteryLevels;
        private CancellationTokenSource _cancellationTokenSourceForWaitForAnswer;
        private readonly CountdownEvent _cdeWaitAnswer;
        private readonly IDataCommunicationService _communicationService;
        private readonly Dictionary<IPAddress, ReceiverInfo> _detectedReceivers;
        private bool _enableKeepAliveChecks;
        private DateTime _lastInternalGpsCommunicationDone;
        private readonly object _lockAwaitedAutomaticMessages;
        private readonly object _lockObjectForSetState;
        private readonly ManualResetEvent _mreDetectReceivers;
        private readonly ManualResetEvent _mreWaitForScanToComplete;
        private readonly Mutex _mutexAnswers;
        private readonly Mutex _mutexStopOrderOngoing;
        private readonly Queue<PosAndTimeInfo> _positionsAndTime;
        private readonly ProcessTraceDataVariables _processTraceData;
        /// <summary>
        /// Fixed capacity of 64 answers, set in the constructor.
        /// </summary>
        private readonly RingBuffer<Answer> _receivedAnswers;
        private object _receiverCommandLock;
        private AutoResetEvent _receiverSignalObject;
        private List<ReceiverCommandInfo> _receiverCommandQueue;
        private readonly string _requiredIpAddressForRaptor;
        private readonly object _sendInitializeLock;
        private bool _shallUseKeepAlive;
        private StopScanModeEnum _stopScanMode;
        private readonly ScanSettingsInfo _scanSettings;
        /// <summary>
        /// Sent commands are tracked in two lookups, keyed by ushort here and by Int64 in the next
        /// field, matching the two packet header formats that Init builds.
        /// </summary>
        private readonly Dictionary<ushort, CommandInfo> _sentPackets;
        private readonly Dictionary<Int64, CommandInfo> _sentPacketsNewStructure;
        private readonly HashSet<EndPoint> _sentStopCommandsToNonConnectedUnits;
        private MeasureStartAndStopStatesEnum _startAndStopMeasureState;
        private readonly Timer _timerStatusCheck;
        private readonly Timer _timerWriteTraces;
        private readonly AutoResetEvent _waitForSend;
        private readonly Dictionary<Int32, ChannelData> _writeTraceQueue;
        private readonly object _lockWriteTraceQueue;
        private readonly AutoResetEvent _waitTraceQueueWriter;

        public event EventHandler<IList<IReceiverInfo>> ReceiverListChangedEvent;
        public event Action<ChannelStatusEnum, int> ChannelStateChangedEvent;
        public event Action<string> PropertyChangedEvent;
        public event EventHandler<IssueInfo> IssueEvent;
        public event EventHandler<StateForScanningEnum> ScanningStateChangedEvent;
        public event Action<MeasureStartAndStopStatesEnum, MeasureEventArgs> StartAndStopMeasureProgressEvent;

        public ReceiverManager(IDataCommunicationService sender, IProject project, IPositioningSystemService positioningSystemService,
            IEventAggregator eventAggregator, Func<ResultStatus> checkPosStatus,
            IProjectSettingsService projectSettingsService,
            ILogger logger = null)
        {
            _lastWheelTickSpeedCalculation = DateTime.MinValue;
            _timeoutForAnswer = 500;
            _awaitedAutomaticMessages = new ConcurrentList<AwaitedAutomatedMessageInfo>();
            // Two separate tables of two-element pairs, one under key 0 and one under key 160; the
            // pairs are fixed here and never computed.
            _batteryLevels = new Dictionary<uint, List<uint[]>>
            {
                {
                    0, new List<uint[]>
                    {
                        new uint[] {6, 10299},
                        new uint[] {7, 12069},
                        new uint[] {8, 13937},
                        new uint[] {9, 15757},
                        new uint[] {10, 17572},
                        new uint[] {11, 19454},
                        new uint[] {12, 21218},
                        new uint[] {13, 23065},
                        new uint[] {14, 24830},
                        new uint[] {15, 26770},
                    }
                },
                {
                    160, new List<uint[]>
                    {
                        new uint[] {6, 4859},
                        new uint[] {7, 5821},
                        new uint[] {8, 6747},
                        new uint[] {9, 7659},
                        new uint[] {10, 8566},
                        new uint[] {11, 9454},
                        new uint[] {12, 10353},
                        new uint[] {13, 11273},
                        new uint[] {15, 12914},
                    }
                }
            };
            _cancellationTokenSourceForWaitForAnswer = new CancellationTokenSource();
            // Created with a count of 1, so a Wait blocks until a single Signal brings the count
            // to zero.
            _cdeWaitAnswer = new CountdownEvent(1);
            _detectedReceivers = new Dictionary<IPAddress, ReceiverInfo>();
            _enableKeepAliveChecks = true;
            _lastInternalGpsCommunicationDone = DateTime.Now;
            _lockAwaitedAutomaticMessages = new object();
            _lockObjectForSetState = new object();
            // Both reset events start unsignalled, so anything waiting for receiver detection or
            // scan completion blocks until they are Set.
            _mreDetectReceivers = new ManualResetEvent(false);
            _mreWaitForScanToComplete = new ManualResetEvent(false);
            _mutexAnswers = new Mutex();
            _mutexStopOrderOngoing = new Mutex();
            _positionsAndTime = new Queue<PosAndTimeInfo>();
            _processTraceData = new ProcessTraceDataVariables();
            // Holds at most 64 received answers.
            _receivedAnswers = new RingBuffer<Answer>(64);
            _receiverCommandLock = new object();
            // Set by AddReceiverCommand; as an AutoResetEvent it releases one waiting thread and
            // then resets itself.
            _receiverSignalObject = new AutoResetEvent(false);
            _receiverCommandQueue = new List<ReceiverCommandInfo>();
            // The address comes from the settings (default 10.10.255.252) and is exposed unchanged
            // through RequiredIpAddressForRaptor.
            _requiredIpAddressForRaptor = NetworkAddressSettings.RequiredIpAddressForRaptor;
            _sendInitializeLock = new object();
            _shallUseKeepAlive = true;
            _stopScanMode = StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers;
            _scanSettings = new ScanSettingsInfo();
            _sentPackets = new Dictionary<ushort, CommandInfo>();
            _sentPacketsNewStructure = new Dictionary<long, CommandInfo>();
            _sentStopCommandsToNonConnectedUnits = new HashSet<EndPoint>();
            _startAndStopMeasureState = MeasureStartAndStopStatesEnum.MeasureStopped;
            // System.Timers intervals are in milliseconds; Init derives every periodic-check tick
            // count from this 250 ms status timer.
            _timerStatusCheck = new Timer(250);
            _timerWriteTraces = new Timer(250);
            _waitForSend = new AutoResetEvent(false);
            _writeTraceQueue = new Dictionary<int, ChannelData>();
            // 10 is only the starting capacity, not a limit on how many missed trace ranges can be
            // recorded.
            MissedTraces = new List<TraceRangeInfo>(10);
            _lockWriteTraceQueue = new object();
            _waitTraceQueueWriter = new AutoResetEvent(false);
            _communicationService = sender;
            _positioningSystemService = positioningSystemService;
            _eventAggregator = eventAggregator;
            // The 'as' cast leaves _project null when the project is not a ProjectInfo, and Init
            // then throws a NullReferenceException when it subscribes to _project.Receivers.
            _project = project as ProjectInfo;
            CheckPositioningStatus = checkPosStatus;
            _projectSettingsService = projectSettingsService;
            _logger = logger;
            // Runs before Init subscribes to the receiver list, so list changes this setter makes
            // are not seen by Receivers_ListChanged; if the mode equals the field's default value,
            // the setter returns at once.
            ReceiverMode = projectSettingsService.MeasureMode;
            _projectSettingsService.PropertyChanged += _projectSettingsService_PropertyChanged;
            // Must follow the field assignments above, because Init uses _project,
            // _communicationService and the status timer.
            Init();
            // A null aggregator is tolerated throughout the class through null-conditional calls;
            // these two subscriptions are simply skipped.
            if (_eventAggregator != null)
                _eventAggregator.GetEvent<ExternalPositioningSettingsChangedEvent>().Subscribe(ExternalPositioningSettingsChanged);
            if (_eventAggregator != null)
                _eventAggregator.GetEvent<ProjectSelectedEvent>().Subscribe(OnProjectSelected);
            // Started last, once the command queue, its lock and its signal object exist.
            StartReceiverCommandProcess();
            // The logger may be null, since it defaults to null.
            _logger?.WriteLog(LogLevelEnum.Info, $"Receiver manager started! Enable/use keep alive:{_enableKeepAliveChecks}/ {_shallUseKeepAlive}");
        }

        private void Init()
        {
            // Both packet headers are built once here and reused for later commands to receivers.
            _packetHeaderForDataToReceivers = CreateDefaultPacketForDataSent(PacketCreationTypeEnum.CommandPacket);
            _packetHeaderForDataToReceiversNewStructure = CreateDefaultPacketForDataSentNewStructure(PacketCreationTypeEnum.CommandPacket);
            if (_tracePacketStructureWithBatteryLevel)
                ReceiverManagerConstants.LengthOfTraceInfoFirstFrame = 66;
            _timerStatusCheck.Elapsed += TimerDataReceiveCheck_Elapsed;
            // With the 250 ms interval, the awaited-message check runs every 1500/250 = 6 ticks,
            // keep-alive every 8, the missed-trace check every 6 and the positioning check every
            // 12; a different timer interval rescales all four.
            ReceiverManagerConstants.TimerTicksBetweenAwaitedAutomaticMessageCheck = (int)(1500 / _timerStatusCheck.Interval);
            ReceiverManagerConstants.TimerTicksBetweenKeepAlive = (int)(2000 / _timerStatusCheck.Interval);
            ReceiverManagerConstants.TimerTicksBetweenMissedTraceCheck = (int)(1500 / _timerStatusCheck.Interval);
            ReceiverManagerConstants.TimerTicksBetweenPositioningSystemCheck = (int)(3000 / _timerStatusCheck.Interval);
            // Elapsed events run on thread-pool threads, so the status check can fire before the
            // remaining Init steps have finished.
            _timerStatusCheck.Enabled = true;
            _project.Receivers.ListChanged += Receivers_ListChanged;
            _project.ChannelStateChangedEvent += Project_ChannelStateChangedEvent;
            _project.PropertyChangedEvent += Project_PropertyChangedEvent;
            _project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;
            // Skipped when no communication service was supplied; incoming messages then have no
            // handler.
            _communicationService?.SetHandler(MessageHandlerProcess);
            StartDataWriteProcesses();
            // Feeds the current settings through the same handler that the aggregator event uses,
            // so the starting state matches what a later settings change would produce.
            ExternalPositioningSettingsChanged(new PositioningSettings
            {
                BaudRate = CoreService.SerialPortSettingsForExternalAppliance.BaudRate,
                GpsConnectionMethod = _project.GpsConnectionMethod,
                PositioningSystem = _project.PositioningSystem
            });
        }

        public BatteryLevelEnum BatteryLevelForSystem
        {
            get => _batteryLevelForSystem;
            // Private setter that publishes battery issues only on a change: Critical publishes an
            // error and Low a warning. A Low-to-Critical drop publishes again, and Critical-to-Low
            // publishes the warning.
            private set
            {
                if (_batteryLevelForSystem == value)
                    return;
                var oldValue = _batteryLevelForSystem;
                _batteryLevelForSystem = value;
                switch (_batteryLevelForSystem)
                {
                    case BatteryLevelEnum.Critical:
                        _eventAggregator?.GetEvent<NotifyIssueEvent>().Publish(new NotifyIssueInfo(MessageLevelEnum.Error, IssueCategory.Battery, "Battery level is critical"));
                        break;

                    case BatteryLevelEnum.Low:
                        _eventAggregator?.GetEvent<NotifyIssueEvent>().Publish(new NotifyIssueInfo(MessageLevelEnum.Warning, IssueCategory.Battery, "Battery level is low"));
                        break;
                }

                // On a return to Full from Low or Critical, an issue with level None and no text
                // is published for the battery category; any other change publishes nothing here.
                if (_batteryLevelForSystem == BatteryLevelEnum.Full && (oldValue == BatteryLevelEnum.Low || oldValue == BatteryLevelEnum.Critical))
                {
                    _eventAggregator?.GetEvent<NotifyIssueEvent>().Publish(new NotifyIssueInfo(MessageLevelEnum.None, IssueCategory.Battery, null));
                }
            }
        }

        public bool ConnectToCrossOver { get; set; }
        public bool ContinuousMeasure { get; set; }
        private int _timeoutForAnswer;

        public bool EnableKeepAliveChecks
        {
            get => _enableKeepAliveChecks;
            set
            {
                if (_enableKeepAliveChecks == value)
                    return;
                _logger?.WriteLog(LogLevelEnum.Info, $"Enable keep alive changed to {value}");
                // Every receiver's keep-alive timestamp restarts from now before the flag flips,
                // so the next keep-alive check measures from the moment of the switch.
                foreach (var receiver in Receivers)
                {
                    receiver.Status.LastKeepAliveReceived = DateTime.Now;
                }

                _enableKeepAliveChecks = value;
            }
        }

        public bool FirmwareUpdateOngoing
        {
            get => _firmwareUpdateOngoing;
            set
            {
                if (_firmwareUpdateOngoing == value)
                    return;
                _firmwareUpdateOngoing = value;
                NotifyPropertyChanged("FirmwareUpdateOngoing");
            }
        }

        public bool InternalGpsIsInitializingWithTransmittersOff
        {
            get => _internalGpsIsInitializingWithTransmittersOff;
            private set
            {
                if (_internalGpsIsInitializingWithTransmittersOff == value)
                    return;
                _internalGpsIsInitializingWithTransmittersOff = value;
                NotifyPropertyChanged("InternalGpsIsInitializingWithTransmittersOff");
            }
        }

        public int MinimumPacketLength => 22;

        public IProject Project => _project;

        public ReceiverConfigurationModeEnum ReceiverMode
        {
            get => _receiverMode;
            set
            {
                if (_receiverMode == value)
                    return;
                _receiverMode = value;

                // One-receiver mode: first the non-connected receivers are dropped, then the list
                // is trimmed to its first entry. Example: with three receivers the loop removes
                // index 1 twice, and each removed receiver's address also leaves
                // _detectedReceivers.
                if (_receiverMode == ReceiverConfigurationModeEnum.OneReceiver)
                {
                    // Remove any non-connected antennas
                    Receivers.RemoveAllNonConnected();
                    while (Receivers.Count > 1)
                    {
                        _detectedReceivers.Remove(Receivers[1].IpEndPoint.Address);
                        Receivers.RemoveAt(1);
                    }

                    // The array is reduced to one entry; its master index becomes -1 when no
                    // receiver is left and is clamped to 0 when it pointed past the only receiver.
                    Receivers.ArrayInformation.Count = 1;
                    if (Receivers.Count == 0)
                        Receivers.ArrayInformation[0].MasterReceiverIndex = -1;
                    if (Receivers.ArrayInformation[0].MasterReceiverIndex > 0)
                        Receivers.ArrayInformation[0].MasterReceiverIndex = 0;
                    if (Receivers.Count == 1)
                    {
                        // A single remaining receiver is made master and set to internal channel
                        // 0.
                        SetReceiverType(Receivers[0], ReceiverProductionLineEnum.Master, out _);
                        SetInternalChannels(Receivers[0], 0);
                    }
                }
                else
                {
                    // When leaving one-receiver mode, a lone receiver on channel 1 is switched to
                    // 255, which AssignActiveChannels uses to mean both channels are active.
                    if (Receivers.Count == 1 && Receivers[0].InternalChannels == 1)
                        SetInternalChannels(Receivers[0], 255);
                }

                // Runs for every real mode change, after the receiver list has been adjusted.
                _project.VerifyArray(_receiverMode, this);
                NotifyPropertyChanged("ReceiverMode");
            }
        }

        public RaptorData.ReceiverInfoList Receivers => _project?.Receivers;

        /// <summary>
        /// Builds a new list on each call, so callers get a snapshot; both list properties return
        /// null when there is no project.
        /// </summary>
        public IList<IReceiverInfo> ReceiverList => _project?.Receivers.Cast<IReceiverInfo>().ToList();
        public string RequiredIpAddressForRaptor => _requiredIpAddressForRaptor;
        public int RetryCountForScanning { get; private set; }
        public ScanOptionEnum ScanOption { get; set; }

        public double SpeedFromLastReceivedPosition
        {
            get => _speedFromLastReceivedPosition;
            set
            {
                if (_speedFromLastReceivedPosition == value)
                    return;
                _speedFromLastReceivedPosition = value;
                NotifyPropertyChanged("SpeedFromLastReceivedPosition");
            }
        }

        public StateForScanningEnum StateForScanning
        {
            get => _stateForScanning;
            private set
            {
                if (value == _stateForScanning)
                    return;

                // Becomes true only for the StopScanningProcess-to-None transition; the stop-order
                // mutex is then waited on after the state lock has been released.
                var mutexLocked = false;
                lock (_lockObjectForSetState)
                {
                    // While a stop is in progress, only a move to None is accepted; any other
                    // request is dropped without notification.
                    if (_stateForScanning == StateForScanningEnum.StopScanningProcess)
                    {
                        if (value != StateForScanningEnum.None)
                            return;
                        mutexLocked = true;
                    }

                    // With a stop pending, FetchInformationFromDetectedReceivers passes through
                    // unchanged and the flag stays set. Any other request, unless the current
                    // state is RestartScanning, is turned into StopScanningProcess and the flag is
                    // cleared.
                    var stopScanStateIsPending = true;
                    if (_stopScanPending)
                        switch (value)
                        {
                            case StateForScanningEnum.FetchInformationFromDetectedReceivers:
                                break;

                            // A direct StopScanningProcess request while a stop is pending sets
                            // this to false with the flag still set, so the state is not stored
                            // and no event is raised.
                            case StateForScanningEnum.StopScanningProcess:
                                stopScanStateIsPending = false;
                                break;

                            default:
                                // Example: pending stop, current ScanningReceivers, request
                                // WaitForUserAction; the value becomes StopScanningProcess, the
                                // flag clears, and both the stored state and the raised event use
                                // StopScanningProcess.
                                if (_stateForScanning != StateForScanningEnum.RestartScanning)
                                {
                                    stopScanStateIsPending = false;
                                    value = StateForScanningEnum.StopScanningProcess;
                                    _stopScanPending = false;
                                }

                                break;
                        }

                    // A restart first releases whatever the current state is blocked on: a pending
                    // answer wait while scanning, or the detection wait while waiting for the
                    // user.
                    if (value == StateForScanningEnum.RestartScanning)
                        switch (_stateForScanning)
                        {
                            case StateForScanningEnum.ScanningReceivers:
                                CheckAndReleaseWaitingForAnswer();
                                break;
                            case StateForScanningEnum.WaitForUserAction:
                                _mreDetectReceivers.Set();
                                break;
                            case StateForScanningEnum.StopScanningProcess:
                                return;
                        }

                    if (!_stopScanPending || stopScanStateIsPending)
                    {
                        _stateForScanning = value;
                        // The handle is optional; when it is present, anyone waiting for scanning
                        // to stop is released as soon as None is stored.
                        if (_stateForScanning == StateForScanningEnum.None && _waitUntilScanningStopsHandle != null)
                            _waitUntilScanningStopsHandle.Set();

                        var warningText = "";
                        // Reaching None completes the scan: the array is verified, its size is
                        // recalculated in one-receiver mode, and the channel configuration is
                        // applied. Channel data is then created or updated, internal GPS set up
                        // for masters, and project settings pushed to receivers.
                        if (_stateForScanning == StateForScanningEnum.None)
                        {
                            _project.VerifyArray(ReceiverMode, this, !_scanSettings.VerifyAfterScan);
                            if (_projectSettingsService != null && _projectSettingsService.MeasureMode == ReceiverConfigurationModeEnum.OneReceiver)
                                _project.CalculateArraySizeAndPosition();
                            if (_project.ChannelConfiguration != null)
                            {
                                var assignedChannels = _project.ChannelConfiguration.GetActiveStates();
                                AssignActiveChannels(assignedChannels);
                            }

                            _project.CreateOrUpdateChannelDataForReceivers(!_project.IsProjectActive);
                            if (_project.Receivers.Count > 0)
                                foreach (var rec in _project.Receivers)
                                {
                                    // A master starts internal GPS when positioning is GPS, or
                                    // when measuring without positioning is not allowed or no
                                    // settings service exists.
                                    if (rec.ReceiverProductionLine == ReceiverProductionLineEnum.Master && _project.PositioningSystem == PositioningSystemEnum.GPS
                                        || rec.ReceiverProductionLine == ReceiverProductionLineEnum.Master && (_projectSettingsService == null || !_projectSettingsService.AllowMeasureWithoutPositioning))
                                    {
                                        _logger?.WriteLog(LogLevelEnum.Info, $"Initializing internal GPS for {rec.Name} - (prod line {rec.ReceiverProductionLine})");
                                        SetInternalGpsMode(rec, true);
                                    }
                                }

                            if (!CheckAndAssignProjectSettingsToReceivers(out warningText))
                                _logger?.WriteLog(LogLevelEnum.Warning, "Could not set receiver properties for number of samples to use!");
                        }

                        // Raised inside _lockObjectForSetState with the final, possibly redirected
                        // value; a handler that sets the state on the same thread re-enters the
                        // lock, while other threads block until it returns.
                        ScanningStateChangedEvent?.Invoke(this, value);
                    }

                    // Wakes anything waiting for the scan to complete and publishes the final
                    // receiver list.
                    if (value == StateForScanningEnum.None)
                    {
                        _mreWaitForScanToComplete.Set();
                        _eventAggregator?.GetEvent<AntennaDetectionCompleteEvent>().Publish(_project.ReceiverList);
                    }
                }

                if (mutexLocked)
                {
                    // Blocks until the current holder releases the stop-order mutex, or returns at
                    // once if this thread already owns it, and then lets go immediately.
                    _mutexStopOrderOngoing.WaitOne();
                    _mutexStopOrderOngoing.ReleaseMutex();
                }
            }
        }

        public Guid UbloxSenderLock { get; set; }

        public void AddReceiverCommand(IReceiverInfo receiver, CommandGroupEnum commandGroup,
            CommandWithGroupsEnum command, uint[] parameters, Action callbackWhenAllCompleted = null)
        {
            lock (_receiverCommandLock)
            {
                // Queued SYSTEM_HARDWARE_INFORMATION entries for any receiver are removed before
                // the new one is added, so only the latest such request stays queued; other
                // commands may queue duplicates.
                if (_receiverCommandQueue.Any(o => o.Command == command && command == CommandWithGroupsEnum.SYSTEM_HARDWARE_INFORMATION))
                    _receiverCommandQueue.RemoveAll(o => o.Command == command);
                _receiverCommandQueue.Add(new ReceiverCommandInfo(receiver, commandGroup, command, parameters)
                {
                    CallbackWhenAllCommandsCompleted = callbackWhenAllCompleted,
                });
                // Wakes the receiver command process to work through the queue.
                if (_receiverCommandQueue.Count > 0)
                    _receiverSignalObject.Set();
            }
        }

        /// <summary>
        /// Same queueing rules as the other overload, but it carries a byte payload and a callback
        /// run with the result of this one command.
        /// </summary>
        public void AddReceiverCommand(IReceiverInfo receiver, CommandGroupEnum commandGroup,
            CommandWithGroupsEnum command, byte[] payload,
            Action<ResultStatus> callbackWhenCommandCompleted = null)
        {
            lock (_receiverCommandLock)
            {
                if (_receiverCommandQueue.Any(o => o.Command == command && command == CommandWithGroupsEnum.SYSTEM_HARDWARE_INFORMATION))
                    _receiverCommandQueue.RemoveAll(o => o.Command == command);
                _receiverCommandQueue.Add(new ReceiverCommandInfo(receiver, commandGroup, command, payload)
                {
                    CallbackWhenCommandCompleted = callbackWhenCommandCompleted,
                });
                if (_receiverCommandQueue.Count > 0)
                    _receiverSignalObject.Set();
            }
        }

        public void AssignActiveChannels(bool[] channelActiveState)
        {
            // Does nothing when there are no receivers or no state array.
            if (Receivers.Count <= 0 || channelActiveState == null)
                return;
            var indexForChannelActiveState = 0;
            // Set receiver to use first/second channel depending on status for active channels1 and 2
            foreach (var rec in _project.ReceiverList)
            {
                // Flags are consumed two per receiver in list order, and the loop stops once fewer
                // than two remain; with three flags and two receivers, only the first receiver is
                // updated.
                if (channelActiveState.Length < indexForChannelActiveState + 2)
                    break;
                byte channelUsed;
                // Example: flags [true,false, false,true, true,true] give channel 0, 1 and 255 for
                // three receivers; two false flags also give 1, since the first flag is false.
                if (channelActiveState[indexForChannelActiveState] && channelActiveState[indexForChannelActiveState + 1])
                    channelUsed = 255;
                else
                    channelUsed = (byte)(channelActiveState[indexForChannelActiveState] ? 0 : 1);
                SetInternalChannels(rec, channelUsed);
                indexForChannelActiveState += 2;
            }
        }
    }
}
