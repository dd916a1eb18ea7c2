using QuadaLor.Core;
using Prism.Commands;
using System;
using System.ComponentModel;

namespace QuadaLor.Core
{
    /// <summary>
    /// Project settings service interface
    /// </summary>
    public interface IProjectSettingsService
    {
        /// <summary>
        /// Fired on propery change
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// (Gets the active monitors
        /// </summary>
        int ActiveMonitors { get; }

        /// <summary>
        /// Gets or sets the bit mode for the project.
        /// </summary>
        /// <value>The bit mode.</value>
        byte BitMode { get; set; }

        /// <summary>
        /// Display contrast setting for the radargram.
        /// </summary>
        int Contrast { get; set; }

        /// <summary>
        /// Gets or sets if user can measure without prior positioning system
        /// </summary>
        bool AllowMeasureWithoutPositioning { get; set; }

        /// <summary>
        /// Gets or sets is the project name should contain a proposed default name in the textbox
        /// </summary>
        bool AutoProposeProjectName { get; set; }

        /// <summary>
        /// Gets or sets the default project saving directory
        /// </summary>
        /// <value></value>
        string DefaultProjectRootFolder { get; set; }

        /// <summary>
        /// Gets or sets the depth scale unit.
        /// </summary>
        DepthScaleEnum DepthScaleUnit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating if developer mode is active
        /// </summary>
        bool DeveloperMode { get; set; }

        /// <summary>
        /// Gets the string representing meters or feet
        /// </summary>
        /// <returns>m or ft</returns>
        string DistanceUnitStringMeterOrFeet { get; }

        /// <summary>
        /// Gets or sets the gnss settings for internal gps
        /// </summary>
        /// <value></value>
        string GnssSettingsForInternalGps { get; set; }

        /// <summary>
        /// How the external GPS is connected; the project keeps its own copy of this value.
        /// </summary>
        GpsConnectionMethodEnum GpsConnectionMethod { get; set; }

        /// <summary>
        /// Fix levels accepted as valid positions.
        /// </summary>
        IGpsLevelList GpsLevels { get; }

        /// <summary>
        /// Gets or sets the last used channel configuration guid used
        /// </summary>
        Guid LastUsedChannelConfigId { get; set; }

        /// <summary>
        /// Remembered so the next project starts with the same wheel resolution.
        /// </summary>
        WheelTriggerResolutionModes LastUsedWheelTriggerResolutionMode { get; set; }

        PositioningSystemEnum LastUsedPositioningSystem { get; set; }

        /// <summary>
        /// Gets or sets the last used wheel configuration
        /// </summary>
        Guid LastUsedWheelId { get; set; }

        /// <summary>
        /// Gets or sets the current trigger source
        /// </summary>
        /// <value></value>
        TriggerSourceEnum LastUsedTriggerSource { get; set; }

        /// <summary>
        /// Gets or sets the last user trigger time interval
        /// </summary>
        /// <value></value>
        double LastUserTriggerTimeInterval { get; set; }

        /// <summary>
        /// Gets or sets the trigger interval.
        /// </summary>
        double LastUsedTriggerWheelInterval { get; set; }

        /// <summary>
        /// Gets or sets the map provider.API
        /// </summary>
        /// <value>The last map mode.</value>
        MapProviderEnum MapProvider { get; set; }

        /// <summary>
        /// Map object definition used when a marker is shown as a surface feature.
        /// </summary>
        MapObjectDefinition MarkerSurfaceFeature { get; }

        /// <summary>
        /// Gets or sets the maximum diff between wheel and position system update to tolerate.
        /// </summary>
        /// <value>Difference in meters</value>
        double MaximumDiffBetweenWheelAndPositionSystem { get; set; }

        /// <summary>
        /// Upper bound on traces held in memory per channel; it is read only here.
        /// </summary>
        int MaximumTracesToCache { get; }

        /// <summary>
        /// Positions closer together than this distance are treated as the same point.
        /// </summary>
        double MinimumDistanceBetweenPositionPoints { get; set; }

        /// <summary>
        /// Gets or sets the missed traces in row before warning is called.
        /// </summary>
        /// <value>Count</value>
        int MissedTracesInRowBeforeWarning { get; set; }

        /// <summary>
        /// Receiver configuration mode used for measuring: normal, one receiver or mixed.
        /// </summary>
        ReceiverConfigurationModeEnum MeasureMode { get; set; }

        /// <summary>
        /// Gets or sets the serial port settings for external appliance
        /// </summary>
        /// <value></value>
        SerialPortSettings SerialPortSettingsForExternalAppliance { get; set; }

        /// <summary>
        /// Gets or sets the last soil velocity
        /// </summary>
        ulong SoilVelocity { get; set; }

        /// <summary>
        /// Gets or sets the time gain.
        /// </summary>
        int TimeGainExponential { get; set; }

        /// <summary>
        /// Linear part of the time gain, applied together with TimeGainExponential.
        /// </summary>
        int TimeGainLinear { get; set; }

        /// <summary>
        /// Gets or sets the unit system for project.
        /// </summary>
        UnitSystemEnum UnitSystem { get; set; }

        /// <summary>
        /// Unit conversion info for whichever of meters or feet is selected in UnitSystem.
        /// </summary>
        UnitInfo UnitInfoMeterOrFeet { get; }

        /// <summary>
        /// Gets or sets the virtual mode for the project. If in virtual mode, system is not using live data, but reading for saved files for testing purposes.
        /// </summary>
        /// <value><c>true</c> if virtual; otherwise, <c>false</c>.</value>
        bool VirtualMode { get; set; }

        /// <summary>
        /// Gets or sets the window mode
        /// </summary>
        WindowModeEnum WindowMode { get; set; }

        /// <summary>
        /// Get depth, trig distance for a specified receiver component type
        /// </summary>
        /// <param name="receiverId">Receiver id</param>
        /// <returns>Depth and trig distance</returns>
        (double, double) GetDefaultDepthAndTrigDistance(uint receiverId);

        /// <summary>
        /// Get a setting
        /// </summary>
        /// <param name="settingName">Setting name</param>
        /// <returns>Value</returns>
        object GetSetting(string settingName);

        /// <summary>
        /// Save setting
        /// </summary>
        /// <param name="settingName">Setting name</param>
        /// <param name="value">New value</param>
        void SetSetting(string settingName, object value);

        /// <summary>
        /// Save the settings to the local disk
        /// </summary>
        void SaveSettings();
    }
}
