/*
 * Holds the master receiver's reset pin high while the project uses GPS, the internal GPS has sent
 * text but still reports None or NoData, no scan is running and measuring without positioning is
 * off. It releases the pin when any of these stops holding. Every subscribed event re-runs
 * CheckAndManageProcessing, which sends SYSTEM_PIN_RESET only when the held state has to change.
 * Once the internal status reports Ok or Warning, a final check runs and initialization is marked
 * done, which freezes the pin logic.
 */
using QuadaLor.Core;

namespace ReceiverManager
{
    public class InternalGpsInitializationHandler
    {
        /// <summary>
        /// Starts false, so nothing is held until a scanning-state event reports None.
        /// </summary>
        bool _isHandlingPossibleBasedOnScanState;
        /// <summary>
        /// Once true, CheckAndManageProcessing makes no further changes.
        /// </summary>
        bool _isInitializationDone;
        bool _hasDataBeenReceivedFromInternalGps;

        /// <summary>
        /// Serializes CheckAndManageProcessing, so the held/released decision and the command for
        /// it are not interleaved.
        /// </summary>
        object _lockProcess = new object();

        readonly IPositioningSystemService _positioningSystemService;
        readonly IProject _project;
        readonly IReceiverManager _receiverManager;
        readonly ILogger _logger;
        readonly IProjectSettingsService _projectSettingsService;


        public InternalGpsInitializationHandler(IPositioningSystemService positioningSystemService, IReceiverManager receiverManager, ILogger logger, IProjectSettingsService projectSettingsService)
        {
            this._positioningSystemService = positioningSystemService;
            this._receiverManager = receiverManager;
            _project = _receiverManager.Project;
            _logger = logger;
            _projectSettingsService = projectSettingsService;

            _project.PropertyChangedEvent += Project_PropertyChangedEvent;
            _project.ReceiverList.ListChanged += ReceiverList_ListChanged;
            _receiverManager.ScanningStateChangedEvent += ReceiverManager_ScanningStateChangedEvent;
            _positioningSystemService.InternalPositioningSystemStatusChanged += PositioningSystemService_InternalPositioningSystemStatusChanged;
            GpsManager.InternalGpsStringReceived += GpsManager_InternalGpsStringReceived;
            _projectSettingsService.PropertyChanged += ProjectSettingsService_PropertyChanged;
            _logger.WriteLog(LogLevelEnum.Info, "Starting internal GPS initialization handler");
        }


        /// <summary>
        /// Computes whether holding is required and compares it with _receiverResetLine. It sends a
        /// command only on a change: hold when required and not held, release when held and no
        /// longer required.
        /// </summary>
        void CheckAndManageProcessing()
        {
            lock (_lockProcess)
            {
                if (!_isInitializationDone)
                {
                    var internalGpsStatus = _positioningSystemService.GetCurrentStatus(true);
                    var active = _isHandlingPossibleBasedOnScanState && _project.PositioningSystem == PositioningSystemEnum.GPS && _project.ReceiverList.Count > 0 &&
                        (internalGpsStatus == PositioningSystemStatusEnum.None || internalGpsStatus == PositioningSystemStatusEnum.NoData) && _hasDataBeenReceivedFromInternalGps  && !_projectSettingsService.AllowMeasureWithoutPositioning;
                    if (_receiverResetLine != null && !active)
                    {
                        // Releases on the receiver that was stored when the pin was held, even if
                        // the master receiver has changed since.
                        SetResetLine(_receiverResetLine, false);
                    }
                    else if (_receiverResetLine == null && active)
                    {
                        var mRcv = _project.GetMasterReceiver(0);
                        SetResetLine(mRcv, true);
                    }

                }

            }
        }
        /// <summary>
        /// Non-null means the reset command with value 1 was sent to this receiver and has not yet
        /// been undone.
        /// </summary>
        IReceiverInfo _receiverResetLine;
        void SetResetLine(IReceiverInfo receiver, bool active)
        {
            if (active)
                _logger.WriteLog(LogLevelEnum.Info, "Internal GPS handler: Disable trig");
            else
                _logger.WriteLog(LogLevelEnum.Info, "Internal GPS handler: Enable trig");

            if (active)
            {
                _receiverResetLine = receiver;

            }
            else
            {
                _receiverResetLine = null;
            }
            // Sends 1 to hold and 0 to release.
            _receiverManager.AddReceiverCommand(receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_PIN_RESET, new uint[] { active ? 1u : 0 }, null);


        }

        private void GpsManager_InternalGpsStringReceived(string obj)
        {
            // Only the first internal string triggers a check; later strings do not.
            if (!_hasDataBeenReceivedFromInternalGps)
            {
                _hasDataBeenReceivedFromInternalGps = true;
                CheckAndManageProcessing();
            }
        }

        private void PositioningSystemService_InternalPositioningSystemStatusChanged(PositioningSystemStatusEnum obj)
        {
            if (obj == PositioningSystemStatusEnum.Ok || obj == PositioningSystemStatusEnum.Warning)
            {
                if (_project.PositioningSystem == PositioningSystemEnum.GPS && !_isInitializationDone) //Special case : Measure has already been started and it should not stop!!
                {
                    // The status is no longer None or NoData, so this check releases a held line
                    // before the state is frozen.
                    CheckAndManageProcessing();
                    _isInitializationDone = true;
                }
            }
        }

        private void Project_PropertyChangedEvent(string obj)
        {
            if (obj == nameof(IProject.PositioningSystem))
            {
                _logger.WriteLog(LogLevelEnum.Info, $"Pos.service: Positioning system changed to {_project.PositioningSystem}");
                // Selecting a non-internal system marks initialization done after the check has
                // released a held reset line; selecting internal restarts the wait for data and status.
                _hasDataBeenReceivedFromInternalGps = _project.PositioningSystem != PositioningSystemEnum.GPS;
                CheckAndManageProcessing();
                _isInitializationDone = _hasDataBeenReceivedFromInternalGps;
            }

        }

        private void ReceiverList_ListChanged()
        {
            CheckAndManageProcessing();
        }

        private void ReceiverManager_ScanningStateChangedEvent(object sender, StateForScanningEnum e)
        {
            // Any scanning state other than None prevents holding and releases a held line.
            _isHandlingPossibleBasedOnScanState = e == StateForScanningEnum.None;
            CheckAndManageProcessing();
        }
        private void ProjectSettingsService_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IProjectSettingsService.AllowMeasureWithoutPositioning))
            {
                CheckAndManageProcessing();
            }
        }
    }


}
