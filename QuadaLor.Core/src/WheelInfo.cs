/*
 * Describes a measuring wheel with a name, a calibration value and a direction. Both constructors
 * guarantee a non-empty Id, and only they can set it. Calibration simply wraps the public
 * calibration field, so writes through either are the same value. DisplayName adds a
 * "(reconstructed)" suffix for Reconstructed wheels, and IsValidCalibration treats only a zero
 * calibration as unset.
 */
using System;

namespace QuadaLor.Core
{
    public class WheelInfo
    {
        public WheelInfo(ConfigurationTypeEnum configurationType = ConfigurationTypeEnum.FromDefinition)
        {
            ConfigurationType = configurationType;
            Id = Guid.NewGuid();
        }

        public WheelInfo(Guid id, ConfigurationTypeEnum configurationType = ConfigurationTypeEnum.FromDefinition)
        {
            // Guid.Empty is replaced with a new Guid, so Id is never empty after construction.
            if (id == Guid.Empty) Id = Guid.NewGuid(); else Id = id;
            ConfigurationType = configurationType;
        }

        public string Name { get; set; } = "Wheel";

        public double Calibration { get => calibration; set => calibration = value; }
        public Guid Id { get; private set; }

        public double calibration;

        public string DisplayName
        {
            get
            {
                return Name + (ConfigurationType == ConfigurationTypeEnum.Reconstructed ? " (reconstructed)" : "");
            }
        }

        public ConfigurationTypeEnum ConfigurationType;
        public sbyte Direction = 1; // 1 forwards, -1 backwards

        public override string ToString()
        {
            return $"Wheel: {Name}";
        }

        public bool OneDirectionalWheel;

        /// <summary>
        /// Wheel resolution the calibration was made in (ticks per metre differ between the modes);
        /// kept in the wheel file.
        /// </summary>
        public WheelTriggerResolutionModes CalibrationType;

        /// <summary>
        /// Only exactly 0 counts as invalid, so negative or NaN calibrations still pass this check.
        /// </summary>
        public bool IsValidCalibration => calibration != 0;
    }
}
