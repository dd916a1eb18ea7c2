/*
 * Spreads an array of uint status words into named fields, one for each initialization or GPS
 * configuration step.
 */
namespace QuadaLor.Core
{
    public class StartupStatus
    {
        /// <summary>
        /// FPGA init status.
        /// </summary>
        public uint FpgaInitializationStatus;
        /// <summary>
        /// Clockchip init status.
        /// </summary>
        public uint ClockchipInitializationStatus;
        ///<summary>
        /// Temperature sensor init status.
        /// </summary>
        public uint TemperatureSensorInitiationStatus;
        ///<summary>
        ///ADC init status.
        /// </summary>
        public uint ADCInitiationStatus;
        ///<summary>
        /// FPGA soft reset status.
        /// </summary>
        public uint FpgaSoftResetStatus;
        ///<summary>
        /// SRAM status.
        /// </summary>
        public uint SramStatus;
        ///<summary>
        /// Battery measurement status
        /// </summary>
        public uint BatteryMeasurementStatus;
        ///<summary>
        /// Ethernet init status
        /// </summary>
        public uint EthernetInitiationStatus;
        /// <summary>
        /// Indices 8 and 9 of the array are not read, so the antenna position comes from index 10.
        /// </summary>
        public uint AntennaPositionStatus;
        /// <summary>
        /// The seven GPS configuration fields take indices 11 to 17, in the order they are
        /// declared.
        /// </summary>
        public uint InternalGPSConfigurationStopMessages;

        public uint InternalGPSConfigurationEnableGGAMessage;
        public uint InternalGPSConfigurationConfigureTimePulse;
        public uint InternalGPSConfigurationEnableTimePulse;
        public uint InternalGPSConfigurationConfigurePowerMode;
        public uint InternalGPSConfigurationConfigureNAV5;
        public uint InternalGPSConfigurationConfigureGNSS;
        /// <summary>
        /// flags must hold at least 18 values because index 17 is read; a shorter array throws
        /// IndexOutOfRangeException and a null one throws NullReferenceException. Each value is
        /// copied as it is, with no check.
        /// </summary>
        public StartupStatus(uint[] flags)
        {
            FpgaInitializationStatus = flags[0];
            ClockchipInitializationStatus = flags[1];
            TemperatureSensorInitiationStatus = flags[2];
            ADCInitiationStatus = flags[3];
            FpgaSoftResetStatus = flags[4];
            SramStatus = flags[5];
            BatteryMeasurementStatus = flags[6];
            EthernetInitiationStatus = flags[7];
            AntennaPositionStatus = flags[10];
            InternalGPSConfigurationStopMessages = flags[11];
            InternalGPSConfigurationEnableGGAMessage = flags[12];
            InternalGPSConfigurationConfigureTimePulse = flags[13];
            InternalGPSConfigurationEnableTimePulse = flags[14];
            InternalGPSConfigurationConfigurePowerMode = flags[15];
            InternalGPSConfigurationConfigureNAV5 = flags[16];
            InternalGPSConfigurationConfigureGNSS = flags[17];
        }
    }
}
