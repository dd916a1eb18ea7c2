/*
 * Loads application preferences from the stored application settings into typed properties when
 * constructed, keeps them in memory, and writes them back and persists them in SaveSettings.
 * Properties with backing fields raise PropertyChanged when their value changes. The GPS fix
 * filter is a stored bool array whose entries 1 to 8 feed the eight levels of GpsLevels. The
 * constructor also subscribes to the settings' PropertyChanged, so a newly stored filter updates
 * GpsLevels at once. GetSetting and SetSetting give name-based access to any stored setting, and
 * ActiveMonitors counts running monitors through WMI.
 */
using QuadaLor.Core;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Management;
using System.Windows.Forms;

namespace Talon
{
    public class TalonSettingsService : IProjectSettingsService, INotifyPropertyChanged
    {
        /// <summary>
        /// Overwritten in the constructor by the stored DefaultBitMode, so 16 holds only until
        /// then.
        /// </summary>
        byte _bitMode = 16;
        bool _allowMeasureWithoutPositioning;
        string _defaultProjectRootFolder;
        DepthScaleEnum _depthScaleUnit;
        bool _developerMode;
        MapProviderEnum _mapProvider;
        ReceiverConfigurationModeEnum _receiverMode;
        /// <summary>
        /// Neither loaded nor saved by this class, so every new instance starts at this value and
        /// changes live only in memory.
        /// </summary>
        ulong _soilVelocity = 100000000;
        UnitSystemEnum _unitSystem;

        public TalonSettingsService()
        {
            // Fixed at construction to the pixel width of the virtual screen, the rectangle
            // spanning all monitors; the property has no setter, so later monitor changes are not
            // picked up.
            MaximumTracesToCache = SystemInformation.VirtualScreen.Width;

            // The store keeps only a bool: true gives Metric and false gives Imperial, and
            // SaveSettings writes back whether UnitSystem is Metric.
            UnitSystem = Properties.Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;
            // Stored numbers are cast to enums here and below without a range check, so an
            // undefined value passes straight into the property.
            DepthScaleUnit = (DepthScaleEnum)Properties.Settings.Default.ScaleUnitForDepthInRadarGram;
            var defaultGpsFixFilter = Properties.Settings.Default.DefaultGpsFixFilter;
            var defaultLevels = Enum.GetValues(typeof(GpsFixLevelsEnum)).Cast<GpsFixLevelsEnum>();
            // A missing array, or one whose length no longer matches the number of fix levels, is
            // replaced by defaults. Every level is on except Invalid, Estimated and SimulationMode.
            if (defaultGpsFixFilter == null ||
                defaultGpsFixFilter.Length != defaultLevels.Count())
            {
                // The default array has one entry per enum value, in the order Enum.GetValues
                // returns them (ascending underlying value); SetGpsLevels reads indexes 1 to 8, so
                // it needs at least nine entries.
                defaultGpsFixFilter = defaultLevels.Select(o =>
                {
                    switch (o)
                    {
                        case GpsFixLevelsEnum.Invalid:
                        case GpsFixLevelsEnum.Estimated:
                        case GpsFixLevelsEnum.SimulationMode:
                            return false;
                        default:
                            return true;
                    }
                }).ToArray();
            }
            // GpsLevels is already a GpsLevelList here because its initializer runs before the
            // constructor body.
            SetGpsLevels(defaultGpsFixFilter);
            // A fix filter saved later (Preferences) is handed on to GpsLevels at once.
            Properties.Settings.Default.PropertyChanged += Settings_PropertyChanged;

            MeasureMode = (ReceiverConfigurationModeEnum)Properties.Settings.Default.ReceiverMode;
            BitMode = Properties.Settings.Default.DefaultBitMode;
            AutoProposeProjectName = Properties.Settings.Default.AutoProposeProjectName;
            DefaultProjectRootFolder = Properties.Settings.Default.ProjectRootPath;

            LastUsedWheelId = Properties.Settings.Default.LastSelectedWheelId;
            LastUsedChannelConfigId = Properties.Settings.Default.LastSelectedChannelConfiguration;

            MapProvider = (MapProviderEnum)Properties.Settings.Default.MapProvider;
            GpsConnectionMethod = (GpsConnectionMethodEnum)Properties.Settings.Default.GpsConnectionMethod;
            LastUsedPositioningSystem = (PositioningSystemEnum)Properties.Settings.Default.LastSetPositioningSystem;
            LastUsedWheelTriggerResolutionMode = (WheelTriggerResolutionModes)Properties.Settings.Default.LastUsedWheelTriggerResolutionMode;
            // The stored string is handed to the new object through SettingsAsString, and
            // SaveSettings later stores SettingsAsString back from this object.
            SerialPortSettingsForExternalAppliance = new SerialPortSettings(true)
            {
                SettingsAsString = Properties.Settings.Default.SerialPortSetting
            };
            GnssSettingsForInternalGps = Properties.Settings.Default.GnssSettingsForInternalGps;

            AllowMeasureWithoutPositioning = Properties.Settings.Default.AllowMeasureWithoutPositioning;

            // LastUsedTriggerSource and LastUserTriggerTimeInterval have no stored counterpart and
            // keep their defaults.
            LastUsedTriggerWheelInterval = Properties.Settings.Default.LastSetWheelTriggerDistance;
        }

        /// <summary>
        /// Each read runs a fresh WMI query, so the value is not cached and can be slow.
        /// </summary>
        public int ActiveMonitors => GetActiveMonitors();

        public bool AllowMeasureWithoutPositioning
        {
            get => _allowMeasureWithoutPositioning;
            set
            {
                // Setting the same value again raises no PropertyChanged; the other notifying
                // setters follow this same pattern.
                if (_allowMeasureWithoutPositioning != value)
                {
                    _allowMeasureWithoutPositioning = value;
                    NotifyPropertyChanged(nameof(AllowMeasureWithoutPositioning));
                }
            }
        }

        /// <summary>
        /// Auto-properties like this one raise no PropertyChanged when set.
        /// </summary>
        public bool AutoProposeProjectName { get; set; }

        public string DefaultProjectRootFolder
        {
            get
            {
                // Null or empty, including a stored empty path or a later set to null, falls back
                // to Talon under the user's Documents folder, created if absent; this fallback is
                // cached without raising PropertyChanged.
                if (string.IsNullOrEmpty(_defaultProjectRootFolder))
                {
                    var myDocs = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    myDocs = Path.Combine(myDocs, "Talon");
                    if (!Directory.Exists(myDocs))
                    {
                        Directory.CreateDirectory(myDocs);
                    }
                    _defaultProjectRootFolder = myDocs;
                }

                return _defaultProjectRootFolder;
            }
            set
            {
                if (_defaultProjectRootFolder != value)
                {
                    _defaultProjectRootFolder = value;
                    NotifyPropertyChanged(nameof(DefaultProjectRootFolder));
                }
            }
        }

        public DepthScaleEnum DepthScaleUnit
        {
            get => _depthScaleUnit;
            set
            {
                if (_depthScaleUnit != value)
                {
                    _depthScaleUnit = value;
                    NotifyPropertyChanged(nameof(DepthScaleUnit));
                }
            }
        }

        public bool DeveloperMode
        {
            get => _developerMode;
            set
            {
                if (_developerMode != value)
                {
                    _developerMode = value;
                    NotifyPropertyChanged(nameof(DeveloperMode));
                }
            }
        }

        public string DistanceUnitStringMeterOrFeet
        {
            get
            {
                // Any unit system other than Metric gives ft.
                return _unitSystem != UnitSystemEnum.Metric ? "ft" : "m";
            }
        }

        public string GnssSettingsForInternalGps { get; set; }
        public GpsConnectionMethodEnum GpsConnectionMethod { get; set; }
        /// <summary>
        /// Filter loads and updates write into whatever instance is assigned here at the time.
        /// </summary>
        public IGpsLevelList GpsLevels { get; set; } = new GpsLevelList();

        public Guid LastUsedChannelConfigId { get; set; }
        public PositioningSystemEnum LastUsedPositioningSystem { get; set; }
        public Guid LastUsedWheelId { get; set; }
        public TriggerSourceEnum LastUsedTriggerSource { get; set; }
        public double LastUserTriggerTimeInterval { get; set; }
        public double LastUsedTriggerWheelInterval { get; set; }
        public WheelTriggerResolutionModes LastUsedWheelTriggerResolutionMode { get; set; }

        public MapProviderEnum MapProvider
        {
            get => _mapProvider;
            set
            {
                if (_mapProvider != value)
                {
                    _mapProvider = value;
                    NotifyPropertyChanged(nameof(MapProvider));
                }
            }
        }

        public MapObjectDefinition MarkerSurfaceFeature => MapObjectDefinition.MarkerType;
        /// <summary>
        /// Like MinimumDistanceBetweenPositionPoints and MissedTracesInRowBeforeWarning, this is
        /// neither loaded nor saved here and starts at zero.
        /// </summary>
        public double MaximumDiffBetweenWheelAndPositionSystem { get; set; }
        public int MaximumTracesToCache { get; }
        public double MinimumDistanceBetweenPositionPoints { get; set; }
        public int MissedTracesInRowBeforeWarning { get; set; }

        public ReceiverConfigurationModeEnum MeasureMode
        {
            get => _receiverMode;
            set
            {
                if (_receiverMode != value)
                {
                    _receiverMode = value;
                    NotifyPropertyChanged(nameof(MeasureMode));
                }
            }
        }

        public ulong SoilVelocity
        {
            get => _soilVelocity;
            set
            {
                if (_soilVelocity != value)
                {
                    _soilVelocity = value;
                    NotifyPropertyChanged(nameof(SoilVelocity));
                }
            }
        }

        public UnitSystemEnum UnitSystem
        {
            get => _unitSystem;
            set
            {
                if (_unitSystem != value)
                {
                    _unitSystem = value;
                    NotifyPropertyChanged(nameof(UnitSystem));
                }
            }
        }
        /// <summary>
        /// Reading this property always throws, as do both accessors of WindowMode.
        /// </summary>
        public UnitInfo UnitInfoMeterOrFeet => throw new NotSupportedException();
        public int Contrast { get; set; }
        public SerialPortSettings SerialPortSettingsForExternalAppliance { get; set; }
        public int TimeGainExponential { get; set; }
        public int TimeGainLinear { get; set; }
        public bool VirtualMode { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public byte BitMode
        {
            get => _bitMode;
            set
            {
                if (_bitMode != value)
                {
                    _bitMode = value;
                    NotifyPropertyChanged(nameof(BitMode));
                }
            }
        }

        public QuadaLor.Core.WindowModeEnum WindowMode
        {
            get => throw new NotSupportedException();
            set => throw new NotSupportedException();
        }

        /// <summary>
        /// The same pair (1, 1) is returned whatever receiverId is passed.
        /// </summary>
        public (double, double) GetDefaultDepthAndTrigDistance(uint receiverId)
        {
            return (1, 1);
        }

        public object GetSetting(string settingName)
        {
            // Name-based read of the application settings; an unknown name makes the settings
            // indexer throw, and the value comes back boxed for the caller to cast.
            return Properties.Settings.Default[settingName];
        }

        public void SetSetting(string settingName, object value)
        {
            // Any exception from the settings indexer, such as for an unknown name, is swallowed
            // and the setting stays as it was; nothing is persisted until SaveSettings calls Save.
            try
            {
                Properties.Settings.Default[settingName] = value;
            }
            catch { }
        }

        public void SaveSettings()
        {
            // Copies each loaded property back into the settings store, then persists all of it in
            // one Save call at the end.
            Properties.Settings.Default.UnitSystemMetric = UnitSystem == UnitSystemEnum.Metric;
            Properties.Settings.Default.ScaleUnitForDepthInRadarGram = (byte)DepthScaleUnit;
            // Slot 0 is unused: Level1 to Level8 go to slots 1 to 8, where the constructor reads them.
            Properties.Settings.Default.DefaultGpsFixFilter = new[] { false }.Concat(GpsLevels.GetSettings()).ToArray();

            Properties.Settings.Default.AutoProposeProjectName = AutoProposeProjectName;
            // Reading the getter here creates the default Documents folder if no root folder was
            // set.
            Properties.Settings.Default.ProjectRootPath = DefaultProjectRootFolder;

            Properties.Settings.Default.ReceiverMode = (int)MeasureMode;
            Properties.Settings.Default.DefaultBitMode = BitMode;
            Properties.Settings.Default.LastSelectedWheelId = LastUsedWheelId;
            Properties.Settings.Default.LastSelectedChannelConfiguration = LastUsedChannelConfigId;

            Properties.Settings.Default.LastSetWheelTriggerDistance = LastUsedTriggerWheelInterval;

            Properties.Settings.Default.LastUsedWheelTriggerResolutionMode = (int)LastUsedWheelTriggerResolutionMode;

            Properties.Settings.Default.MapProvider = (int)MapProvider;
            Properties.Settings.Default.GpsConnectionMethod = (int)GpsConnectionMethod;
            Properties.Settings.Default.LastSetPositioningSystem = (int)LastUsedPositioningSystem;
            // SerialPortSettingsForExternalAppliance must not be null at this point, since its
            // SettingsAsString is read directly.
            Properties.Settings.Default.SerialPortSetting = SerialPortSettingsForExternalAppliance.SettingsAsString;
            Properties.Settings.Default.GnssSettingsForInternalGps = GnssSettingsForInternalGps;

            Properties.Settings.Default.AllowMeasureWithoutPositioning = AllowMeasureWithoutPositioning;

            // Until this call, the assignments above change only the in-memory settings object.
            Properties.Settings.Default.Save();
        }

        private int GetActiveMonitors()
        {
            int count = 0;
            // Win32_DesktopMonitor is queried through WMI, and each returned monitor is checked on
            // its Availability property.
            var searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DesktopMonitor");
            var monitors = searcher.Get();
            foreach (var m in monitors)
            {
                ushort availability = 0;
                try
                {
                    availability = (ushort)(m["Availability"]);
                }
                catch (Exception)
                {
                    // A monitor whose Availability is missing or not a ushort makes the cast throw
                    // and is skipped, not counted.
                    continue;
                }

                if (availability == 3)//3 means active and running
                {
                    count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Runs for every change to any stored setting, including the assignments in SaveSettings,
        /// so saving also reloads the filter just written back into GpsLevels.
        /// </summary>
        void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var filter = Properties.Settings.Default.DefaultGpsFixFilter;
            // Read as the constructor reads it (slots 1 to 8). A filter the constructor would
            // replace by the defaults (none saved yet) leaves GpsLevels as they are.
            if (e.PropertyName == nameof(Properties.Settings.DefaultGpsFixFilter) &&
                filter?.Length == Enum.GetValues(typeof(GpsFixLevelsEnum)).Length)
            {
                SetGpsLevels(filter);
                // GpsLevels is changed in place, so this notification is what tells listeners to
                // re-read its levels.
                NotifyPropertyChanged(nameof(GpsLevels));
            }
        }

        /// <summary>
        /// Entry 0 is ignored; for a default array Level1 takes the entry of the second enum value,
        /// and an array shorter than nine throws IndexOutOfRangeException.
        /// </summary>
        private void SetGpsLevels(bool[] filter)
        {
            GpsLevels.Level1 = filter[1];
            GpsLevels.Level2 = filter[2];
            GpsLevels.Level3 = filter[3];
            GpsLevels.Level4 = filter[4];
            GpsLevels.Level5 = filter[5];
            GpsLevels.Level6 = filter[6];
            GpsLevels.Level7 = filter[7];
            GpsLevels.Level8 = filter[8];
        }

        void NotifyPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
