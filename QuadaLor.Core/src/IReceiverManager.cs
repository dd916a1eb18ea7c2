using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using QuadaLor.Core.NET;
using Prism.Events;

namespace QuadaLor.Core
{
    /// <summary>
    /// Central control of the receivers: detection, commands, measurement start and stop, firmware
    /// updates and calibration.
    /// </summary>
    public interface IReceiverManager
    {
        /// <summary>
        /// Receiver list has changed
        /// </summary>
        event EventHandler<IList<IReceiverInfo>> ReceiverListChangedEvent;

        /// <summary>
        /// Reports a channel's new status and its index.
        /// </summary>
        event Action<ChannelStatusEnum, int> ChannelStateChangedEvent;

        /// <summary>
        /// Progress through the measure start and stop phases, with details in the event args.
        /// </summary>
        event Action<MeasureStartAndStopStatesEnum, MeasureEventArgs> StartAndStopMeasureProgressEvent;

        /// <summary>
        /// Fired when issue occurs
        /// </summary>
        event EventHandler<IssueInfo> IssueEvent;

        event Action<string> PropertyChangedEvent;

        /// <summary>
        /// Scanning mode has changed (not in manual mode)
        /// </summary>
        event EventHandler<StateForScanningEnum> ScanningStateChangedEvent;

        /// <summary>
        /// Battery level summarised over all receivers in the system.
        /// </summary>
        BatteryLevelEnum BatteryLevelForSystem { get; }

        /// <summary>
        /// Whether to connect over a direct crossover cable instead of a switched network.
        /// </summary>
        bool ConnectToCrossOver { get; set; }

        bool ContinuousMeasure { get; set; }

        /// <summary>
        /// When enabled, receivers that stop answering keep-alive packets are treated as
        /// disconnected.
        /// </summary>
        bool EnableKeepAliveChecks { get; set; }

        bool FirmwareUpdateOngoing { get; }

        bool InternalGpsIsInitializingWithTransmittersOff { get; }

        /// <summary>
        /// Shortest packet accepted as valid; anything shorter is ignored.
        /// </summary>
        int MinimumPacketLength { get; }

        /// <summary>
        /// Get the active project loaded
        /// </summary>
        IProject Project { get; }

        IList<IReceiverInfo> ReceiverList { get; }

        int RetryCountForScanning { get; }

        /// <summary>
        /// Gets the scanning mode
        /// </summary>
        ScanOptionEnum ScanOption { get; set; }

        double SpeedFromLastReceivedPosition { get; set; }

        StateForScanningEnum StateForScanning { get; }

        /// <summary>
        /// Id of the party holding the lock on sending u-blox commands, so only one sender talks to
        /// the GPS module at a time.
        /// </summary>
        Guid UbloxSenderLock { get; set; }

        /// <summary>
        /// Queues a command for a receiver; the callback runs after all queued commands have
        /// completed.
        /// </summary>
        void AddReceiverCommand(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command, uint[] parameters, Action callbackWhenAllCompleted = null);

        Task<ResultStatus<CalibrationResults>> AutomaticCalibrationAsync(IChannelData channel, double reflectorDistance, int runs, int samples, int stacks);

        /// <summary>
        /// Checks whether the receiver's firmware accepts the given command.
        /// </summary>
        bool IsCommandSupportedForReceiver(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command);

        /// <summary>
        /// Scans the network until the token is cancelled or scanning completes; when iPAddress is
        /// null the default address is used.
        /// </summary>
        Task<ResultStatus> ScanAndWait(CancellationToken token, IPAddress iPAddress = null);

        bool HasSupportedFirmwareForCommand(IReceiverInfo ri, FirmwareSupportedFunctionEnum function);

        /// <summary>
        /// Writes the serial number and type to a new receiver; progress is reported through the
        /// callback as a percentage and message.
        /// </summary>
        Task<ResultStatus> InitializeReceiver(CancellationToken token, int serialNumberToAssign, int receiverTypeToAssign, Action<int, string> callback);

        void InterpretMessage(IPEndPoint fromIp, byte[] data);

        /// <summary>
        /// Gets or sets the receiver mode
        /// </summary>
        ReceiverConfigurationModeEnum ReceiverMode { get; set; }

        /// <summary>
        /// Older flat command form; parameters may be null when the command takes none.
        /// </summary>
        ResultStatus<uint[]> PerformCommand(IReceiverInfo receiver, CommandEnum command, uint[] parameters = null, AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait);

        /// <summary>
        /// Performs the command to one receiver simply blocking, so that user interface will lock until command is completed.
        /// </summary>
        /// <param name="receiver">Receiver</param>
        /// <param name="command">Command to perform</param>
        /// <param name="commandGroup">Command group with which command belongs to</param>
        /// <param name="waitMode">Wait mode</param>
        /// <param name="payload">Payload (optional)</param>
        /// <param name="resultAsRawData">True to return results as raw data</param>
        /// <returns>Result and optional information in container. Can be of anytype</returns>
        ResultStatus<object> PerformCommand(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command, AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait, byte[] payload = null, bool resultAsRawData = false, int timeout = 0);

        /// <summary>
        /// Sends a group command with uint parameters and reports only the status.
        /// </summary>
        ResultStatus PerformCommandWithParameters(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command, uint[] payload, AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait);

        Task<uint[]> PerformCommandAsync(IReceiverInfo receiver, CommandEnum command, uint[] parameters = null, AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait);

        Task<ResultStatus> PerformUbloxCommandAsync(IReceiverInfo ri, UbloxCommandEnum uBloxCommand, Action<object> callbackReceivedResult = null, object data = null);

        void RetryDetection();

        void SetKeepAliveMode(bool enable);

        /// <summary>
        /// Turns the internal GPS of the receiver on or off.
        /// </summary>
        ResultStatus SetInternalGpsMode(IReceiverInfo ri, bool enable);

        /// <summary>
        /// isNewProject tells the manager whether state from a previous project should be carried
        /// over.
        /// </summary>
        void SetProject(IProject project, bool isNewProject);

        /// <summary>
        /// Scans for new receivers
        /// </summary>
        /// <param name="scanMode">Mode of scanning, i.e. do we want to read previous settings, just realize ip address or both, or what</param>
        /// <param name="scanReceiversTimeLimit">How long to read for scanning</param>
        /// <param name="numberOfAnswersExpectedPerCommand">How many responces to the keep alive packet are expected</param>
        /// <param name="enableKeepAliveAfterScan">Should the keepalive to be enabled after the scanning or not</param>
        /// <param name="verifyAfterScan">Should verification be done after the scanning</param>
        ResultStatus StartDetectionOfReceivers(ScanModeForReceiversEnum scanMode = ScanModeForReceiversEnum.FetchSettingsUponAbortion, int scanReceiversTimeLimit = 1000, int numberOfAnswersExpectedPerCommand = 1, bool enableKeepAliveAfterScan = true, bool verifyAfterScan = true, IPAddress ipAddress = null);

        /// <summary>
        /// Set the bit mode for this receiver (works with system with any amount of arrays)
        /// </summary>
        /// <param name="mode">Mode</param>
        ResultStatus SetBitModeForReceivers(byte mode);

        /// <summary>
        /// Configures the receiver serial link to the external GPS; false with an error message on
        /// failure.
        /// </summary>
        bool SetExternalGpsCommunicationSettings(IReceiverInfo ri, uint baudrate, out string error);

        bool SetReceiverType(IReceiverInfo receiver, ReceiverProductionLineEnum type, out string error);

        /// <summary>
        /// Starts the measure using communication protocol
        /// </summary>
        /// <returns>True if started OK, False if something is wrong</returns>
        Task<MeasureEventArgs> StartMeasureAsync(Func<string, bool> callbackIfAnyIssue, bool[] channelActiveState, bool allowMeasureWithoutPositioning = false, ReceiverConfigurationModeEnum receiverMode = ReceiverConfigurationModeEnum.Normal);

        /// <summary>
        /// Starts measuring with default settings.
        /// </summary>
        Task<MeasureEventArgs> StartMeasureAsync();

        /// <summary>
        /// Stop the measurement
        /// </summary>
        Task<MeasureEventArgs> StopMeasureAsync(bool forceStop);

        /// <summary>
        /// stopMode selects how scanning ends, for example whether collected results are kept.
        /// </summary>
        void StopDetection(StopScanModeEnum stopMode);

        /// <summary>
        /// Triggers one pulse using the newer packet structure.
        /// </summary>
        ResultStatus TriggerPulseNewStructure(IReceiverInfo receiver, bool waitForAnswer);

        /// <summary>
        /// Triggers one pulse on one internal channel using the older packet structure;
        /// packetNumber returns the sequence number used so the answer can be matched.
        /// </summary>
        ResultStatus TriggerPulseOldStructure(IReceiverInfo receiver, byte internalChannel, bool waitForAnswer, out ushort packetNumber);

        /// <summary>
        /// Update updateable files: binary or CPLD configuration data
        /// </summary>
        /// <param name="updateType">Update type</param>
        /// <param name="fileName">File name (if empty, update to default firmware)</param>
        /// <param name="receiversToUpdate">Receiver list (if null, all connected)</param>
        /// <param name="eventAggregator">Event aggregator to pass events to (can be null; then events are not fired)</param>
        ResultStatus UpdateBinary(UpdateBinaryTypeEnum updateType, string fileName, IList<IReceiverInfo> receiversToUpdate, IEventAggregator eventAggregator = null);

        /// <summary>
        /// Adjust the zero level (in analog gain) of the selected channel
        /// </summary>
        /// <param name="channel">Channel index</param>
        /// <param name="threshold">Threshold in percentage used to calculate the new level above zero level</param>
        /// <param name="samplesBeforeZeroLevel">Calculated percentage moved this direction to get more samples of the signal</param>
        /// <returns>True, if calculated and adjusted. False, something went wrong (i.e. signal is too close to zero line)</returns>
        ResultStatus ZeroLevelAdjustment(IChannelData channel, int threshold, ushort samplesBeforeZeroLevel);

        /// <summary>
        /// Gets the absolute voltage based on the absolute battery level
        /// </summary>
        /// <param name="level">Analog level 0 - 1023</param>
        /// <returns>Voltage</returns>
        double GetBatteryVoltageFromBatteryLevel(uint antennaId, uint level);
    }
}
