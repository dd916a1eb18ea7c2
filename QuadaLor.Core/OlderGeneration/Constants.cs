/*
 * Holds numeric and text settings used across the library. Most members are const, and C# copies a
 * const value into every assembly that uses it at compile time, so changing one means rebuilding
 * those assemblies. MissedTracesInaRowBeforeError, MissedTracesInaRowBeforeWarning and UnitSystem
 * are plain static fields that code can change at runtime. The two unit-string properties read
 * UnitSystem on every call, so a change shows up at once.
 */
namespace QuadaLor.Core
{
    public static class Constants
    {
        public const int BlockHeaderLength = 16;

        public const int BlockLengthForTraceData = 496;

        public const int BufferLengthForReceivedMeasureData = 500;

        /// <summary>
        ///     Time between two receive data checks.
        ///     This is the minimum time busy will show, regardless if data arrives faster.
        /// </summary>
        public const int CheckForDataReceivedInterval = 1500;

        /// <summary>
        /// This is a single bit (bit 3), so it can be tested with a bitwise AND against a uint
        /// value.
        /// </summary>
        public const uint ClockFpgaStatusFlag = 0x0000_0008;

        public const ushort commandIndexInAdditionalData = 64;

        public const int DefaultEthernetPort = 1365;

        /// <summary>
        ///     The factor meter to feet.
        /// </summary>
        public const double FactorMeterToFeet = 3.280839895;

        /// <summary>
        /// Being static readonly fixes only the array reference; any code can still overwrite its
        /// elements.
        /// </summary>
        public static readonly int[] BaudRates = { 9600, 19200, 38400, 57600, 115200, 230400 };

        public const int MaximumAllowedParameters = 8;

        public const int MaxEthernetBufferChunkSize = 534;

        public const int MaxEthernetIncomingBufferSize = 0x40_0000;

        public const int MaximumDataLengthForBinaryUpdate = 930;

        public const int MaximumReceivers = 32;

        public static int MissedTracesInaRowBeforeError = 200;

        /// <summary>
        /// As set, the warning count (100) is lower than the error count (200).
        /// </summary>
        public static int MissedTracesInaRowBeforeWarning = 100;

        public const int MaxPacketLengthForData = 1000;

        public const int MinimumFirmwareVersion = 4676;

        public const ushort OffsetForPacketNumber = 12;

        public const int PacketHeaderLength = 16;

        public const int PacketAndFrameHeaderLength = 22;

        public const ushort PacketTypeFromAntenna = 21762; //  Antenna usually doesn't sent packets.

        public const int PacketTypeFromComputer = 21761;

        public const int ProductionLineForMasterReceiver = 101;

        public const int ProductionLineForSlaveReceiver = 100;

        public const ushort ProtocolIdRequired = 21845;

        public const int RestartScanningTimespanBase = 500;

        public const int RestartScanningTimespanAfterDataFetchError = 1000;

        public const int ScanRetriesBeforeWaitingForUser = 50;

        public const int TimeoutDebug = 2000;

        public const int TimeoutReceiverDetection = 250;

        public const int TimeoutReceiverDetectionDebug = 250;

        public const int TimeoutResponse = 500;

        public const int TimeoutUbloxCommunication = 4000;

        public const int TraceHeaderLength = 24;

        public static UnitSystemEnum UnitSystem = UnitSystemEnum.Metric;

        public static string DistanceUnitStringMeterOrFeet
        {
            // Any value other than Metric, which means Imperial, gives feet.
            get { return UnitSystem == UnitSystemEnum.Metric ? "m" : "ft"; }
        }

        public static string DistanceUnitStringMeterOrInch
        {
            // Metric gives meters and anything else gives inches, so this differs from the feet
            // variant only outside Metric.
            get { return UnitSystem == UnitSystemEnum.Metric ? "m" : "in"; }
        }
    }
}
