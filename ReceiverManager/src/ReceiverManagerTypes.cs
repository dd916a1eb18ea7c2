using System;
using System.Net;
using QuadaLor.Core;

namespace ReceiverManager
{
    /// <summary>
    /// Tunable values of the receiver manager. The timer tick counts are set from the status
    /// timer interval at start.
    /// </summary>
    public static class ReceiverManagerConstants
    {
        /// <summary>
        /// Bytes of trace information in the first frame of a trace before the samples.
        /// </summary>
        public static int LengthOfTraceInfoFirstFrame = 26;
        public static int TimerTicksBetweenAwaitedAutomaticMessageCheck = 6;
        public static int TimerTicksBetweenKeepAlive = 8;
        public static int TimerTicksBetweenMissedTraceCheck = 6;
        public static int TimerTicksBetweenPositioningSystemCheck = 12;
    }

    /// <summary>
    /// The addresses the receiver manager talks to. Each comes from one setting whose default is
    /// the address the receivers use: the environment variables TALON_LOCAL_IP,
    /// TALON_RECEIVER_IP_PREFIX and TALON_BROADCAST_IP, or these properties.
    /// </summary>
    public static class NetworkAddressSettings
    {
        /// <summary>
        /// Address the computer's network card must have towards the receivers.
        /// </summary>
        public static string RequiredIpAddressForRaptor { get; set; } = Environment.GetEnvironmentVariable("TALON_LOCAL_IP") ?? "10.10.255.252";

        /// <summary>
        /// First two bytes of a receiver's address; the serial number gives the last two.
        /// </summary>
        public static string ReceiverIpPrefix { get; set; } = Environment.GetEnvironmentVariable("TALON_RECEIVER_IP_PREFIX") ?? "10.10";

        /// <summary>
        /// Target of packets sent to all receivers.
        /// </summary>
        public static string BroadcastIpAddress { get; set; } = Environment.GetEnvironmentVariable("TALON_BROADCAST_IP") ?? IPAddress.Broadcast.ToString();
    }

    /// <summary>
    /// Command code of the older structure that searches for receivers.
    /// </summary>
    public static class SpecialCommands
    {
        public const CommandEnum ReceiverSearch = CommandEnum.Broadcast;
    }

    /// <summary>
    /// Status codes a receiver answers in the MESSAGE_STATUS group.
    /// </summary>
    public enum HostSystemCommandConstants : byte
    {
        ACK = (byte)CommandWithGroupsEnum.MESSAGE_STATUS_ACK,
        NAckCommandNotApplicable = (byte)CommandWithGroupsEnum.MESSAGE_STATUS_NACK,
        NAckCommandContainsWrongData = (byte)CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_INVALID_VALUE,
        NAckParametersOutOfRange = (byte)CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_OUT_OF_RANGE,
        NAckCommandUnknownCommand = (byte)CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_INVALID_REGISTER
    }

    /// <summary>
    /// Class byte (offset 4) of a packet of the command group structure.
    /// </summary>
    public enum PacketMessageClassEnum : byte
    {
        Response = (byte)CommandGroupEnum.MESSAGE_STATUS,
        Measurement = (byte)CommandGroupEnum.MEASUREMENT_DATA,
        Notification = (byte)CommandGroupEnum.OTHER_DATA,
        /// <summary>
        /// Requests carry their command group; answers to them are handled like responses.
        /// </summary>
        Command = (byte)CommandGroupEnum.SYSTEM
    }

    /// <summary>
    /// Payload of ARRAY_DETECTION_ANTENNA_POSITION and ARRAY_DETECTION_SYNC during order
    /// detection.
    /// </summary>
    public enum AntennaDetectPacket
    {
        Right = 1,
        Left = 2,
        SetSyncOut = 3,
        ClearSyncOut = 4
    }

    /// <summary>
    /// Payload of ARRAY_DETECTION_CONTROL.
    /// </summary>
    public enum OrderDetectionCommands : uint
    {
        PrepareOrderDetection = 1,
        EndOrderDetection = 2,
        StopModule = 3
    }

    /// <summary>
    /// Register read through the FPGA register command.
    /// </summary>
    public enum AddOnCommandEnum : ushort
    {
        Bin = CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA
    }

    /// <summary>
    /// Error codes a receiver reports in a result.
    /// </summary>
    public enum ErrorCodesFromDevice
    {
        NeedSoftwareUpdate = ErrorCodes.CommandNotSupportedFwTooOld
    }

    /// <summary>
    /// Internal channel settings of a receiver: channel A, channel B (255 means both).
    /// </summary>
    public static class RadarChannelSelectionEnum
    {
        public const byte A = 0;
        public const byte B = 1;
    }

    /// <summary>
    /// Wheel measure mode sent with TRIG_SETTINGS_WHEEL_MODE.
    /// </summary>
    public enum WheelMeasureModesEnum
    {
        TwoWay = 0,
        OneWay = 2
    }

    /// <summary>
    /// Firmware versions from which functions are available.
    /// </summary>
    public static class FirmwarePattern
    {
        public const uint Version_6_1_C = 0x50200800;
    }

    /// <summary>
    /// Value of CommunicationFailureCommand when no command failed.
    /// </summary>
    public static class UnionCommand
    {
        public const int Null = 0;
    }

    /// <summary>
    /// Statuses the receiver manager sets on a sent command it gave up on.
    /// </summary>
    public static class ResultStatusValues
    {
        public const StatusMessageEnum ResearchTimeout = StatusMessageEnum.Timeout;
        public const StatusMessageEnum RequestOrderDetectionTimeout = StatusMessageEnum.Aborted;
    }

    /// <summary>
    /// Position of the wheel at a time.
    /// </summary>
    public class PosAndTimeInfo
    {
        public int Ticks;
        public DateTime Time;
    }

    /// <summary>
    /// Settings of the current scan for receivers.
    /// </summary>
    public class ScanSettingsInfo
    {
        public ScanModeForReceiversEnum ScanModeForReceivers = ScanModeForReceiversEnum.FetchSettingsUponAbortion;
        public int ScanReceiversTimeLimit = 1000;
        public int ReceiverCountFoundLimit;
        public int NumberOfAnswersExpectedPerCommand = 1;
        public IPAddress IpAddress;
        public bool VerifyAfterScan = true;
        public bool MultiArrayAllowed;
        public bool EnableKeepAliveAfterScanning = true;
    }

    /// <summary>
    /// Limits used while measuring.
    /// </summary>
    public class MeasureSettings
    {
        public int MissedTracesInRowBeforeWarning;
        public double MaximumDiffBetweenWheelAndPositionSystem;
        public ulong SoilVelocity;
        public bool VirtualMode;
    }

    /// <summary>
    /// State of a zero level adjustment in progress.
    /// </summary>
    public class ZeroLevelAdjustmentInfo
    {
    }

    /// <summary>
    /// Progress of a binary upload to one receiver.
    /// </summary>
    public class BinaryUpdateStatus
    {
        public int TotalPackets;
        public int PacketsSent;
        public int CurrentFilePosition;
    }

    /// <summary>
    /// An automatic message (e.g. an internal GPS acknowledge) the receiver manager waits for.
    /// </summary>
    public class AwaitedAutomatedMessageInfo
    {
        public enum AwaitMessageTypeEnum
        {
            InternalGpsMessage
        }

        public AwaitedAutomatedMessageInfo(AwaitMessageTypeEnum messageType, byte classId, byte messageId)
        {
            MessageType = messageType;
            ClassId = classId;
            MessageId = messageId;
            Created = DateTime.Now;
        }

        public AwaitMessageTypeEnum MessageType { get; }
        public byte ClassId { get; }
        public byte MessageId { get; }
        public DateTime Created { get; }
        public Action<object> Callback { get; set; }
    }

    /// <summary>
    /// A command queued for the receiver command process.
    /// </summary>
    public class ReceiverCommandInfo
    {
        public ReceiverCommandInfo(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command, uint[] parameters)
        {
            Receiver = receiver;
            CommandGroup = commandGroup;
            Command = command;
            Parameters = parameters;
        }

        public ReceiverCommandInfo(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command, byte[] payload)
        {
            Receiver = receiver;
            CommandGroup = commandGroup;
            Command = command;
            Payload = payload;
        }

        public IReceiverInfo Receiver { get; }
        public CommandGroupEnum CommandGroup { get; }
        public CommandWithGroupsEnum Command { get; }
        public uint[] Parameters { get; }
        public byte[] Payload { get; }
        public Action CallbackWhenAllCommandsCompleted { get; set; }
        public Action<ResultStatus> CallbackWhenCommandCompleted { get; set; }
    }
}
