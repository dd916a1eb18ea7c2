/*
 * Holds the preference values the grid edits, plus small item classes that feed its drop-down
 * lists. Depths and distances are kept in public metric fields. The matching properties convert to
 * and from the unit chosen in UnitSystem on every get and set, so switching units changes what the
 * grid shows without touching the stored values. UnitSystem and GroundVelocity raise
 * PropertyChangedEvent only when their value really changes; PreferencesControl listens to it to
 * rescale velocity and refresh captions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.XtraMap;
using DevExpress.XtraVerticalGrid.Rows;
using QuadaLor.Core;
using CoreService = QuadaLor.Core.CoreService;

namespace Talon.Controls
{
    public partial class PreferencesControl
    {
        /// <summary>
        /// One instance is the single record of the preferences grid. Grid field names such as
        /// "Depth17" or "GpsLevels.Level3" resolve to the properties below, so renaming a property
        /// breaks its row binding.
        /// </summary>
        public class TalonSettings 
        {
            public TalonSettings()
            {
                // Starts with an all-false list so the "GpsLevels.LevelN" paths resolve. LoadData
                // replaces it through its object initializer.
                this.GpsLevels = new GpsLevelList();
            }

            public byte BitMode { get; set; }

            public GpsLevelList GpsLevels { get; set; }

            /// <summary>
            /// Depth in meters whatever the unit system. LoadData sets it directly, so no
            /// conversion depends on the order of the initializer.
            /// </summary>
            public double Depth17InMetric;
            /// <summary>
            /// The getter converts the stored meters to meters or feet for the current UnitSystem
            /// and rounds to 3 decimals for display only. The setter converts back unrounded.
            /// Depth45, Depth80 and Depth160 follow the same pattern.
            /// </summary>
            public double Depth17
            {
                get
                {
                    double val = CoreService.ConvertToMeterOrFeetFromMeter(this.UnitSystem, this.Depth17InMetric);
                    return Math.Round(val, 3);
                }
                set
                {
                    this.Depth17InMetric = CoreService.ConvertToMeterFromMeterOrFeet(this.UnitSystem, value);
                }
            }

            public double Depth45InMetric;
            public double Depth45
            {
                get
                {
                    double val = CoreService.ConvertToMeterOrFeetFromMeter(this.UnitSystem, this.Depth45InMetric);
                    return Math.Round(val, 3);
                }
                set
                {
                    this.Depth45InMetric = CoreService.ConvertToMeterFromMeterOrFeet(this.UnitSystem, value);
                }
            }

            public double Depth80InMetric;
            public double Depth80
            {
                get
                {
                    double val = CoreService.ConvertToMeterOrFeetFromMeter(this.UnitSystem, this.Depth80InMetric);
                    return Math.Round(val, 3);
                }
                set
                {
                    this.Depth80InMetric = CoreService.ConvertToMeterFromMeterOrFeet(this.UnitSystem, value);
                }
            }

            public double Depth160InMetric;
            public double Depth160
            {
                get
                {
                    double val = CoreService.ConvertToMeterOrFeetFromMeter(this.UnitSystem, this.Depth160InMetric);
                    return Math.Round(val, 3);
                }
                set
                {
                    this.Depth160InMetric = CoreService.ConvertToMeterFromMeterOrFeet(this.UnitSystem, value);
                }
            }

            /// <summary>
            /// Point distance in meters. It is saved through
            /// Helper.SaveDefaultPointDistanceForReceiver as is.
            /// </summary>
            public double DefaultPointDistance17InMetric;
            /// <summary>
            /// In Metric the value is shown in centimeters. It is rounded to 3 decimals of the
            /// converted value before being scaled, so 0.0123 becomes 0.012 and then 1.2 cm. In
            /// Imperial the converted value is returned after rounding. The other three
            /// point-distance properties follow the same pattern.
            /// </summary>
            public double DefaultPointDistance17
            {
                get
                {
                    double val = RaptorData.Utility.ConvertToMeterOrInchFromMeters(this.UnitSystem, this.DefaultPointDistance17InMetric);
                    double v = Math.Round(val, 3);
                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        return v * 100.0;
                    }
                    return v;
                }
                // The grid writes centimeters in Metric, so the converted value is divided by 100.
                // For example, typing 5 stores 0.05.
                set
                {
                    this.DefaultPointDistance17InMetric = RaptorData.Utility.ConvertToMeterFromMeterOrInch(this.UnitSystem, value);
                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        // Convert from cm to meter
                        this.DefaultPointDistance17InMetric /= 100.0;
                    }
                }
            }

            public double DefaultPointDistance45InMetric;
            public double DefaultPointDistance45
            {
                get
                {
                    double val = RaptorData.Utility.ConvertToMeterOrInchFromMeters(this.UnitSystem, this.DefaultPointDistance45InMetric);
                    double v = Math.Round(val, 3);
                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        return v * 100.0;
                    }
                    return v;
                }
                set
                {
                    this.DefaultPointDistance45InMetric = RaptorData.Utility.ConvertToMeterFromMeterOrInch(this.UnitSystem, value);

                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        // Convert from cm to meter
                        this.DefaultPointDistance45InMetric /= 100.0;
                    }
                }
            }

            public double DefaultPointDistance80InMetric;
            public double DefaultPointDistance80
            {
                get
                {
                    double val = RaptorData.Utility.ConvertToMeterOrInchFromMeters(this.UnitSystem, this.DefaultPointDistance80InMetric);
                    double v = Math.Round(val, 3);
                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        return v * 100.0;
                    }
                    return v;
                }
                set
                {
                    this.DefaultPointDistance80InMetric = RaptorData.Utility.ConvertToMeterFromMeterOrInch(this.UnitSystem, value);

                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        // Convert from cm to meter
                        this.DefaultPointDistance80InMetric /= 100.0;
                    }
                }
            }

            public double DefaultPointDistance160InMetric;
            public double DefaultPointDistance160
            {
                get
                {
                    double val = RaptorData.Utility.ConvertToMeterOrInchFromMeters(this.UnitSystem, this.DefaultPointDistance160InMetric);
                    double v = Math.Round(val, 3);
                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        return v * 100.0;
                    }
                    return v;
                }
                set
                {
                    this.DefaultPointDistance160InMetric = RaptorData.Utility.ConvertToMeterFromMeterOrInch(this.UnitSystem, value);

                    if (unitSystem == UnitSystemEnum.Metric)
                    {
                        // Convert from cm to meter
                        this.DefaultPointDistance160InMetric /= 100.0;
                    }
                }
            }

            public ReceiverConfigurationModeEnum MeasureMode { get; set; }

            public bool ProposeProjectNameAutomatically { get; set; }

            public string ProjectRootFolder { get; set; }

            public DepthScalePreferencesEnum DepthScale { get; set; }

            /// <summary>
            /// Backing field read directly by the point-distance properties. It gives the same
            /// value as the UnitSystem property.
            /// </summary>
            private UnitSystemEnum unitSystem;
            public UnitSystemEnum UnitSystem
            {
                get { return unitSystem; }
                // Notifies only on a real change. Assigning it in LoadData's initializer raises
                // nothing, because the handler is attached afterwards.
                set { if (unitSystem != value) { unitSystem = value; NotifyPropertyChanged("UnitSystem"); } }
            }

            public RenderMode MapRenderMode { get; set; }

            /// <summary>
            /// Meters, saved to DefaultMinimumDistanceBetweenTwoPositions unchanged.
            /// </summary>
            public double MinimumDistanceBetweenPointsInMetric;
            /// <summary>
            /// Uses the same meters-or-feet conversion and 3-decimal rounding as the depth
            /// properties.
            /// </summary>
            public double MinimumDistanceBetweenPoints
            {
                get
                {
                    double val = CoreService.ConvertToMeterOrFeetFromMeter(this.UnitSystem, this.MinimumDistanceBetweenPointsInMetric);
                    return Math.Round(val, 3);
                }
                set
                {
                    this.MinimumDistanceBetweenPointsInMetric = CoreService.ConvertToMeterFromMeterOrFeet(this.UnitSystem, value);
                }
            }

            /// <summary>
            /// No grid row is bound to this; LoadData fills it from settings and SaveData writes it
            /// back.
            /// </summary>
            public int MissedTracesBeforeWarning { get; set; }

            private int _groundVelocity;

            /// <summary>
            /// Whole-number velocity in the display unit per microsecond. LoadData and SaveData
            /// scale it to and from the stored SoilVelocity.
            /// </summary>
            public int GroundVelocity
            {
                get { return this._groundVelocity; }
                set
                {
                    if (this._groundVelocity != value)
                    {
                        this._groundVelocity = value;
                        // PreferencesControl's handler reacts only to "UnitSystem", so this
                        // notification does not trigger caption updates. CellValueChanged
                        // refreshes them for the velocity row instead.
                        this.NotifyPropertyChanged("GroundVelocity");
                    }
                }
            }

            /// <summary>
            /// Like DeveloperMode below, no grid row is bound to this. It is loaded and saved as
            /// is.
            /// </summary>
            public float WheelAndPositionDiff { get; set; }

            public bool DeveloperMode { get; set; }

            public bool EnableCloseButton { get; set; }

            public MapProviderEnum MapProvider { get; set; }

            public bool ShowControlsForContinuousMeasure { get; set; }

            public WindowModeEnum WindowMode { get; set; }

            /// <summary>
            /// Interval in days; 0 shows as "Never" in the lookup built from
            /// UpdateCheckIntervalInfo.
            /// </summary>
            public int UpdateCheckInterval { get; set; }

            /// <summary>
            /// Carries the name of the changed property.
            /// </summary>
            public event Action<string> PropertyChangedEvent;

            /// <summary>
            /// Does nothing when no handler is attached.
            /// </summary>
            private void NotifyPropertyChanged(string propertyName)
            {
                if (PropertyChangedEvent != null)
                {
                    PropertyChangedEvent(propertyName);
                }
            }

        }

        /// <summary>
        /// Eight GPS fix-quality flags. LevelN pairs with index N of the DefaultGpsFixFilter
        /// setting, whose index 0 has no flag here.
        /// </summary>
        public class GpsLevelList
        {
            public GpsLevelList()
            {
                
            }

            public bool Level1 { get; set; }

            public bool Level2 { get; set; }

            public bool Level3 { get; set; }

            public bool Level4 { get; set; }

            public bool Level5 { get; set; }

            public bool Level6 { get; set; }

            public bool Level7 { get; set; }

            public bool Level8 { get; set; }

            /// <summary>
            /// Returns the flags in Level1..Level8 order. SaveData prepends a placeholder so each
            /// position lines up with the setting's index again.
            /// </summary>
            public List<bool> GetSettings()
            {
                return new List<bool>()
                    {
                        this.Level1, this.Level2, this.Level3, this.Level4, this.Level5, this.Level6, this.Level7,
                        this.Level8
                    };
            }
        }

        /// <summary>
        /// Lookup item for the data format row. Any length other than 16 is labelled "32 bit".
        /// </summary>
        public class BitModeInfo
        {
            public BitModeInfo(byte bitLength)
            {
                this.Name = bitLength == 16 ? "16 bit" : "32 bit";
                this.BitMode = bitLength;
            }

            public byte BitMode { get; set; }

            public string Name { get; private set; }
        }

        /// <summary>
        /// Lookup item for the window mode row. Enum values other than the two handled get an empty
        /// name.
        /// </summary>
        public class WindowModeInfo
        {
            public WindowModeInfo(WindowModeEnum windowMode)
            {
                string val = string.Empty;
                switch (windowMode)
                {
                    case WindowModeEnum.FullScreen:
                        val = "Full screen";
                        break;
                    case WindowModeEnum.NormalWindow:
                        val = "Normal window";
                        break;
                }
                this.Name = val;
                this.WindowMode = windowMode;
            }

            public string Name { get; private set; }

            public WindowModeEnum WindowMode { get; set; }
        }

        /// <summary>
        /// Lookup item pairing a receiver mode with the caption supplied by LoadData.
        /// </summary>
        public class MeasureModeInfo
        {
            public MeasureModeInfo(ReceiverConfigurationModeEnum mode, string name)
            {
                this.Name = name;
                this.MeasureMode = mode;
            }

            public ReceiverConfigurationModeEnum MeasureMode { get; set; }

            public string Name { get; private set; }
        }

        public class UpdateCheckIntervalInfo
        {
            /// <summary>
            /// Zero and negative inputs become 0, named "Never". Any other value n is named "Every
            /// n Days", so 7 gives "Every 7 Days".
            /// </summary>
            public UpdateCheckIntervalInfo(int updateCheckInterval)
            {
                this.Interval = updateCheckInterval <= 0 ? 0 : updateCheckInterval;
                this.IntervalName = Interval == 0 ?
                    "Never" : $"Every {this.Interval} Days";
            }

            public int Interval { get; private set; }

            public string IntervalName { get; private set; }
        }
    }
}
