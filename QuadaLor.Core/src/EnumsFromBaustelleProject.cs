/*
 * Declares the core enumerations: GPS and positioning states, log and message levels, map object
 * and provider kinds, measure start and stop steps, peak search modes, project, property and
 * receiver configuration kinds, receiver failure codes and roles. Several put None at zero, so a
 * default-initialised field reads as unset.
 */
namespace QuadaLor.Core
{
    public enum InternalGpsStateEnum
    {
        None = 0,
        OkButLostSignal = 1,
        Ok = 2,
        Faulted = 3,
        /// <summary>
        /// IssueLast is -1, below None, so any numeric ordering or range check places it before
        /// every other state.
        /// </summary>
        IssueLast = -1
    }

    public enum IssueCategory
    {
        Battery = 0,
        Positining
    }

    public enum LogLevelEnum
    {
        None,
        Info,
        Warning,
        Error
    }

    public enum MapObjectTypeEnum
    {
        /// <summary>
        /// Starts at 1, so default(MapObjectTypeEnum) is 0 and matches no named member; Line is
        /// implicitly 2.
        /// </summary>
        Point = 1,
        Line
    }

    public enum MapProviderEnum
    {
        None,
        OpenStreetView
    }

    public enum MeasureStartAndStopStatesEnum
    {
        /// <summary>
        /// Members are implicitly numbered 0 to 8 in declaration order, so inserting one mid-list
        /// renumbers every later state wherever the numeric value is stored or compared.
        /// </summary>
        StartMeasure,

        StartMeasureInitializing,

        StartMeasureWaitingForWheelDirection,

        StopMeasureInitializing,

        MeasurePrepared,

        MeasureStarted,

        MeasureStopped,

        UpdateBinary,

        UpdateBinaryCompleted
    }

    /// <summary>
    /// Same values as LogLevelEnum from None through Error, so a cast between them keeps the name.
    /// </summary>
    public enum MessageLevelEnum
    {
        None = 0,
        Info = 1,
        Warning = 2,
        Error = 3
    }

    public enum PeakTypeEnum
    {
        MaximumPeakAbsoluteValue,

        Maximum,

        Minimum,

        NearestPeakWithHighestPeakValue
    }

    public enum PositioningSystemEnum
    {
        None = 0,
        
        TotalStation,
        GPS,

        /// <summary>
        /// Used with idetifying that we don't care which external positioning system is used, i.e. if there are both TS and GPS, it doesn't matter.
        /// </summary>
        Any = 0xff
    }

    public enum PositioningSystemStatusEnum
    {
        None = 0,
        Ok,
        NoSatellites,
        WrongFixLevel,
        OldData,
        NoData,
        InternalLostSignal,
        Failed,
        Warning
    }

    public enum ProjectTypeEnum
    {
        None = 0,
        Default,
        New,
        Quick
    }

    public enum PropertyTypeEnum
    {
        TotalStationSetupIndex = 0,
        Coordinate,
        Name
    }

    public enum RaptorAntennaCommunicationModeEnum
    {
        Normal = 0,
        OneChannelOnly
    }

    public enum ReceiverConfigurationModeEnum
    {
        Normal = 0,
        OneReceiver,
        Mixed
    }

    /// <summary>
    /// Backed by ushort, so a two-byte status code casts directly; a code not listed here still
    /// casts but has no name.
    /// </summary>
    public enum ReceiverFailureEnum : ushort
    {
        NO_ERROR = 0,
        ERROR_I2C_INIT = 0x30,
        ERROR_I2C_BUSY = 0x31,
        ERROR_I2C_FATAL = 0x32,
        ERROR_I2C_NO_ACK = 0x33,
        ERROR_FPGA_INIT = 0x40,
        ERROR_FPGA_RESET = 0x41,
        ERROR_SRAM_TEST = 0x42,
        ERROR_ADC_INIT = 0x43,
        ERROR_ADC_CONFIG = 0x44,
        ERROR_ETH_INIT = 0x45,
        ERROR_ARRAY_DETECTION_CONTROL = 0x46,
        ERROR_UNDEFINED_POSITION = 0x47,
        ERROR_SD_WRITE = 0x60,
        ERROR_SD_READ = 0x61,
        ERROR_SD_NOT_READY = 0x62,
        ERROR_SD_START_WRITE = 0x63,
        ERROR_SD_START_READ = 0x64,
        ERROR_SD_STOP = 0x65,
        ERROR_SELECTLINE_ERROR = 0xA0,
        UNKNOWN = 0xFF
    }

    public enum ReceiverFunctionality
    { 
        BatteryReading,
        WheelTriggerHighResolutionMode,
        SignalPositioning,
        DcBaseline
    }

    public enum ReceiverProductionLineEnum
    {
        Master,
        Slave,
        Other
    }

    public enum ReceiverRoleEnum
    {
        None,
        Left,
        Centre,
        Right
    }
}
