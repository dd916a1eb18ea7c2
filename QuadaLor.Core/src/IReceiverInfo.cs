/*
 * Describes one receiver through settable properties and lookup methods covering its channels,
 * firmware, network address, role, sampling settings and status. A static helper converts
 * production-line enum values to and from the numeric codes 1, 100 and 101. Channels are addressed
 * in two numberings, a byte internal channel and an int channel index, and GetChannelIndex and
 * GetInternalChannel translate between them. The static class holds no state, and both of its
 * methods are plain switches.
 */
using System.ComponentModel;

using System.Net;
using System.Net.NetworkInformation;
using QuadaLor.Core.NET;

namespace QuadaLor.Core
{
    public interface IReceiverInfo
    {
        /// <summary>
        /// Declared directly on the interface rather than inherited from INotifyPropertyChanged, so
        /// code holding an IReceiverInfo can subscribe to property changes without a cast.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        bool TrigCancelled { get; set; }
        byte AdcChannel { get; set; }
        long AdcFrequency { get; set; }
        uint AntennaID { get; set; }

        uint AntennaNumber { get; set; }
        uint AntennaModel { get; set; }
        int ArrayIndex { get; set; }
        bool AutoStacks { get; set; }
        uint ClippedSamples { get; set; }
        CommunicationResultStatus CommunicationStatusInfo { get; }

        /// <summary>
        /// Both links are typed as IReceiverInfo, so receivers can be chained to each other through
        /// these two properties.
        /// </summary>
        IReceiverInfo ConnectionToLeft { get; set; }
        IReceiverInfo ConnectionToRight { get; set; }
        bool DoesContainChannelIndex(int channelIndex);

        uint DelayAdjustment { get; set; }
        int ExternalApplianceBaudRate { get; set; }

        ReceiverFailureEnum Failure { get; set; }

        uint FirmwareVersion { get; set; }
        bool FirmwareUpgradeOngoing { get; set; }
        uint FPGAversion { get; set; }
        uint FpgaRevision { get; set; }
        uint[] Frequency { get; }
        /// <summary>
        /// Two overloads: one returns the data of a single internal channel, the other returns the
        /// data of all channels as an array.
        /// </summary>
        IChannelData GetChannelData(byte internalChannel);
        IChannelData[] GetChannelData();
        int GetChannelIndex(byte internalChannel);
        string GetFirmwareVersion(FirmwareVersionFormatEnum format);

        uint[] GetHardwareInfo();
        byte GetInternalChannel(int channelIndex);

        byte GetInternalChannelNumberFromInternalChannelIndex(int index);

        bool HasSupportedFirmwareForFunctionality(ReceiverFunctionality functionality);

        /// <summary>
        /// Reports the outcome as a bool and passes any explanatory text back through error.
        /// </summary>
        bool IsReceiverSettingsAccordingToRequirements(out string error);

        byte InternalChannels { get; }
        byte InternalChannelSetting { get; set; }
        IPEndPoint IpEndPoint { get; set; }
        bool IsNewCommandStructureSupportedForBinaryUpgrade { get; }
        bool HasSupportedFirmware { get; set; }
        string Name { get; set; }

        byte PositionWithinArray { get; set; }

        int ProtocolStructureVersion { get; set; }
        ReceiverProductionLineEnum ReceiverProductionLine { get; set; }
        ReceiverRoleEnum ReceiverRole { get; set; }

        uint RepeatRate { get; set; }

        ushort Runs { get; set; }

        ushort SamplesToUse { get; set; }

        /// <summary>
        /// The serial number is offered both as text and as a uint.
        /// </summary>
        string SerialNumber { get; }
        uint SerialNumberAsNumber { get; }

        byte ShootingChannel { get; set; }

        short SignalPosition { get; set; }

        void SetChannelInfo(IChannelData[] channels,int startIndexForChannelData) ;
        void SetHardwareInfo(uint systemVoltage, uint mcuRev, uint adcRev, uint highVoltageRev, uint txRev, uint ampLf, uint ampHf);

        /// <summary>
        /// Set MAC address as a array ordered with high-byte first.
        /// </summary>
        /// <param name="macAddress"></param>
        void SetMac(byte[] macAddress);
        void SetStopPending(uint lastTraceLeftChannel, uint lastTraceRightChannel);
        uint Stacks { get; set; }
        IReceiverStatus Status { get; }

        /// <summary>
        /// Which connection system is used when communicating with the receiver.
        /// Changes the number of acknowledges must be returned after each scan row.
        /// </summary>
        SystemTypeEnum SystemType { get; set; }
        uint SystemVoltageRevision { get; }

        object UserData { get; set; }

        string WarningMessage { get; set; }
        bool WheelConnector { get; }
        ushort WheelId { get; set; }
    }

    /// <summary>
    /// The production-line codes and conversions of IReceiverInfo (static members, which an
    /// interface cannot hold on net48).
    /// </summary>
    public static class ReceiverInfoProductionLine
    {
        public const int ProductionLineForOtherReceiver = 1;
        public const int ProductionLineForMasterReceiver = 101;
        public const int ProductionLineForSlaveReceiver = 100;

        /// <summary>
        /// Maps Master to 101 and Slave to 100; Other and any value outside those two fall back to
        /// 1.
        /// </summary>
        public static int GetProductionLineValue(ReceiverProductionLineEnum prodLine)
        {
            switch (prodLine)
            {
                case ReceiverProductionLineEnum.Master:
                    return ProductionLineForMasterReceiver;
                case ReceiverProductionLineEnum.Slave:
                    return ProductionLineForSlaveReceiver;
                default:
                    return ProductionLineForOtherReceiver;
            }
        }
        /// <summary>
        /// Reverse of GetProductionLineValue: 101 gives Master, 100 gives Slave, and every other
        /// value, including 1 and 0, gives Other, so Other survives a round trip through 1.
        /// </summary>
        public static ReceiverProductionLineEnum GetProductionLineFromValue(uint prodLine)
        {
            switch (prodLine)
            {
                case ProductionLineForMasterReceiver:
                    return ReceiverProductionLineEnum.Master;
                case ProductionLineForSlaveReceiver:
                    return ReceiverProductionLineEnum.Slave;
                default:
                    return ReceiverProductionLineEnum.Other;
            }
        }
    }
}
