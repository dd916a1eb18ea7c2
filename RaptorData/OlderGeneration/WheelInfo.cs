/*
 * Describes a wheel: a raw calibration number whose meaning depends on ConfigurationType, a
 * direction sign, an Id and a name. Setting Calibration logs the old and new values when
 * calibration logging is on, and IsValidCalibration treats zero as uncalibrated.
 */
using System;
using System.Linq;
using QuadaLor.Core;

namespace RaptorData
{
    public class WheelInfo
    {
        public double calibration; // raw calibration value. Could be the number of pulses per meter or pulse width, the motor pulse multiplication factor, etc.
		
        // Fast property to know how to interpret the raw calibration data
        public ConfigurationTypeEnum ConfigurationType;
        /// <summary>
        /// Defaults to 1, the same value as DirectionEnum.Forward.
        /// </summary>
        public sbyte Direction = 1;

        /// <summary>
        /// No id is assigned here, so Id stays Guid.Empty.
        /// </summary>
        public WheelInfo(ConfigurationTypeEnum configurationType = ConfigurationTypeEnum.FromDefinition)
		{
            this.ConfigurationType = configurationType;
		}
        public WheelInfo(Guid id, ConfigurationTypeEnum configurationType = ConfigurationTypeEnum.FromDefinition)
		{
			// An empty id is replaced by a newly generated Guid.
			if (id == Guid.Empty)
				this.Id = Guid.NewGuid();
			else
                this.Id = id;
					
            this.ConfigurationType = configurationType;
		}
											
        public double Calibration
        {
            get
            {
                return this.calibration;
            }
            set
            {
                // The message reads the old value through the getter, so logging must come before
                // the assignment.
                if (Logger.ShallLevelBeLogged(Logger.LogLevelInformationEnum.CALIBRATION))
                    Logger.WriteLog(LogLevelEnum.LOG_TYPE_INFORMATION, $"Wheel {Name} calibration changed from {Calibration} to {value}.");
                calibration = value;
            }
        }

        public Guid Id { get; private set; }

        public string Name { get; set; }

        public string DisplayName
        {
            get
            {
                return Name + (this.ConfigurationType == ConfigurationTypeEnum.Reconstructed ? " (reconstructed)" : "");
            }
        }

        public override string ToString()
        {
            return $"Wheel: {Name}";
        }

        public bool IsValidCalibration
        {
            get
            {
                return this.calibration != 0;
            }
        }
    }
}
