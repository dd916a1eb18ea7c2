namespace QuadaLor.Core
{
    /// <summary>
    /// Gaps matter: unassigned members follow the previous value, so WrongPacketNumber is 18 and
    /// inserting a member renumbers the rest.
    /// </summary>
    public enum ErrorCodes
    {
        None,
        ProjectDirectoryNotEmpty,
        EmptyConfigurations,
        CommandNotSupportedFwTooOld = 17,
        WrongPacketNumber,
        PrepareForAutoDetectionError = 20,
        /// <summary>
        /// 21, continuing after PrepareForAutoDetectionError.
        /// </summary>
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
        FileVersionError = 36,
        NoChannelConfigCouldBeRead,
        ProjectSettingsCouldNotBeRead,
        InvalidValueRead = 40,
        /// <summary>
        /// 100 and up are network and port errors; 150 and up measure and firmware errors.
        /// </summary>
        PortsNotFree = 100,
        NoProvidedPortOrChannelInformation,
        IpAddressParseError,
        ListenerAlreadyStarted,
        CreateSocketError,
        RequiredIpAddressNotFound,
        NoMeasureSettingsAssigned = 150,
        ReceiversWithUnsupportedFirmware,
        NoCallbackInVerifyProcess,
        UnknownError = 999
    }
}
