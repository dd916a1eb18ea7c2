/*
 * Supplies a receiver manager that tests build directly with project settings that live only in
 * this object. Read-only members return fixed values, settable properties keep whatever is
 * assigned (a few start at nonzero values), and the named-setting and save methods store nothing.
 */
using System;
using System.ComponentModel;

namespace Talon.Tests.ReceiverManagerTests
{
    using global::QuadaLor.Core;

    /// <summary>
    /// Project settings with default values, for a receiver manager made outside the program.
    /// </summary>
    internal class ProjectSettingsForTests : IProjectSettingsService
    {
        public event PropertyChangedEventHandler PropertyChanged;
        public int ActiveMonitors => 1;
        /// <summary>
        /// Values assigned to these auto-properties last only as long as this instance.
        /// </summary>
        public byte BitMode { get; set; } = 16;
        public int Contrast { get; set; }
        public bool AllowMeasureWithoutPositioning { get; set; } = true;
        public bool AutoProposeProjectName { get; set; }
        public string DefaultProjectRootFolder { get; set; }
        public DepthScaleEnum DepthScaleUnit { get; set; }
        public bool DeveloperMode { get; set; }
        public string DistanceUnitStringMeterOrFeet => "m";
        public string GnssSettingsForInternalGps { get; set; }
        public GpsConnectionMethodEnum GpsConnectionMethod { get; set; }
        /// <summary>
        /// Callers reading GpsLevels, MarkerSurfaceFeature or UnitInfoMeterOrFeet get null rather
        /// than an object.
        /// </summary>
        public IGpsLevelList GpsLevels => null;
        public Guid LastUsedChannelConfigId { get; set; }
        public WheelTriggerResolutionModes LastUsedWheelTriggerResolutionMode { get; set; }
        public PositioningSystemEnum LastUsedPositioningSystem { get; set; }
        public Guid LastUsedWheelId { get; set; }
        public TriggerSourceEnum LastUsedTriggerSource { get; set; }
        public double LastUserTriggerTimeInterval { get; set; }
        public double LastUsedTriggerWheelInterval { get; set; }
        public MapProviderEnum MapProvider { get; set; }
        public MapObjectDefinition MarkerSurfaceFeature => null;
        public double MaximumDiffBetweenWheelAndPositionSystem { get; set; }
        public int MaximumTracesToCache => 1000;
        public double MinimumDistanceBetweenPositionPoints { get; set; }
        public int MissedTracesInRowBeforeWarning { get; set; }
        public ReceiverConfigurationModeEnum MeasureMode { get; set; }
        public SerialPortSettings SerialPortSettingsForExternalAppliance { get; set; }
        public ulong SoilVelocity { get; set; } = 100000000;
        public int TimeGainExponential { get; set; }
        public int TimeGainLinear { get; set; }
        public UnitSystemEnum UnitSystem { get; set; }
        public UnitInfo UnitInfoMeterOrFeet => null;
        public bool VirtualMode { get; set; }
        public WindowModeEnum WindowMode { get; set; }
        /// <summary>
        /// Returns the same (1, 0.05) pair for every receiverId; the id is not read.
        /// </summary>
        public (double, double) GetDefaultDepthAndTrigDistance(uint receiverId) => (1, 0.05);
        /// <summary>
        /// Always null for any name, even one just passed to SetSetting, because SetSetting keeps
        /// nothing.
        /// </summary>
        public object GetSetting(string settingName) => null;
        public void SetSetting(string settingName, object value) { }
        /// <summary>
        /// Writes nothing, so assigned values are gone once this instance is.
        /// </summary>
        public void SaveSettings() { }
    }
}
