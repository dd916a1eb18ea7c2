/*
 * Application error codes. Explicit anchors at 17, 20, 36, 40, 100, 150, 200 and 999 restart the
 * numbering, and unassigned members count up by one from the member before them. Inserting a
 * member shifts every later implicit value up to the next anchor.
 */
namespace QuadaLor.Core
{
    public enum ErrorCodes
    {
        None,
        ProjectDirectoryNotEmpty,
        EmptyConfigurations,
        /// <summary>
        /// The anchor at 17 makes WrongPacketNumber 18, and 20 makes NoMasterAntennaInArray 21.
        /// </summary>
        CommandNotSupportedFwTooOld = 17,
        WrongPacketNumber,
        PrepareForAutoDetectionError = 20,
        NoMasterAntennaInArray,
        MasterReceiverCannotStop,
        StopCommandUnsuccessful,
        NoProjectAssigned,
        GpsSetToCommunicateThroughMaster,
        SerialPortError,
        SetReceiverType,
        CouldNotStartListener,
        NoPositionCloseToCurrentTrace,
        ProjectDirectoryNotSet,
        FileNameErrorForHeaderFile,
        FileNotFound,
        /// <summary>
        /// From 36 the implicit values reach 39 just before the explicit 40. Adding a member in
        /// this run would give two names the value 40 without any compiler error.
        /// </summary>
        FileVersionError = 36,
        NoChannelConfigCouldBeRead,
        ProjectSettingsCouldNotBeRead,
        ProjectSettingsCouldNotBeWritten,
        InvalidValueRead = 40,
        FileReadError,
        FileWriteError,
        PortsNotFree = 100,
        NoProvidedPortOrChannelInformation,
        IpAddressParseError,
        ListenerAlreadyStarted,
        CreateSocketError,
        RequiredIpAddressNotFound,
        NoMeasureSettingsAssigned = 150,
        ReceiversWithUnsupportedFirmware,
        NoCallbackInVerifyProcess,
        /// <summary>
        /// 200 and up are receiver communication errors reported by the receiver manager.
        /// </summary>
        CommandAborted = 200,
        CommandNotAcknowledged,
        Timeout,
        TrigTraceTimeout,
        WrongChecksum,
        SendDataError,
        NetworkTimeOut,
        NoDataReceived,
        NoChannelsFound,
        NoMasterReceiver,
        ArrayDetectionError,
        PropertiesLengthMismatch,
        TwoReceiversWithSameIPDetected,
        NonBroadcastAnswerReceived_ExpectedBroadcast,
        FirmwareTooOld,
        FirmwareUndetermined,
        DeviceMessageStatusOrderError,
        ErrorAssigningAutostacks,
        ErrorUnSuccessfulSamplesCall,
        ErrorUnSuccessfulSignalPositionCall,
        ValueOutOfRange,
        UBlox_WrongClassId,
        UBlox_WrongId,
        UbloxPacketIncomplete,
        /// <summary>
        /// UnknownError is set well apart from all other codes at 999.
        /// </summary>
        UnknownError = 999
    }
}
