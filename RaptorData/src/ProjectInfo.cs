/*
 * Keeps one ground-radar survey project in memory and drives its measure cycle. Every read and
 * write of stored data goes to the attached IProjectDataManager, which most methods call without a
 * null check. Settings change through property setters that raise PropertyChangedEvent only on a
 * real change. Channel data is built from the receiver list into ChannelDataList, and each
 * receiver is told where its channels start. A measure runs as SetProjectDirectory,
 * VerifyBeforeMeasure, PrepareForMeasure (which creates the swath and the position lists), then
 * WriteData, position and marker calls, and CloseMeasure. CreateCombinedDataAsync reads the stored
 * swaths back, processes them in parallel workers that share one center coordinate, and writes
 * combined output with the converted map objects and markers.
 */
using Prism.Events;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using QuadaLor.Core.NET.Events;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace RaptorData
{
    /// <summary>
    /// Project state for one radar survey: measurement settings, receivers and their channels,
    /// trigger setup, positions for the current swath, markers and map objects. Storage goes
    /// through the attached IProjectDataManager, which the constructor attaches (SetDataManager).
    /// </summary>
    public class ProjectInfo : IProject
    {
        #region Public enums and classes

        /// <summary>
        /// Options for one CreateCombinedDataAsync run. A Swath above 0 combines just that swath,
        /// and any other value combines every swath the data manager lists.
        /// </summary>
        public class CombineDataInfo
        {
            public CombineDataInfo(int swath, CoordinateSystemEnum outputPositionSystem)
            {
                // The other fields keep their defaults (0, null, PointF.Empty, false) until the
                // caller sets them.
                Swath = swath;
                OutputPositionSystem = outputPositionSystem;
            }

            public int Swath;
            /// <summary>
            /// Passed as the minimum spacing to CoordinateHelper.CalculatePositionAndTraceDataList
            /// for every swath, whichever positioning system is used.
            /// </summary>
            public double MinimumDistanceBetweenPositions;
            /// <summary>
            /// Keyed by swath number. A null value, or a value with Use false, turns that swath
            /// off. When the dictionary is set at all, a swath with an empty supplied list is
            /// skipped. A GPS swath with an entry is combined from these positions instead of its
            /// stored ones.
            /// </summary>
            public Dictionary<int, CoordinateTraceInfoListAndProperties> positionsToUseForGps;
            /// <summary>
            /// Zero level per channel. When set, the smallest zero level becomes the common start
            /// sample and the spread between smallest and largest shortens the sample count.
            /// </summary>
            public ushort[] zeroLevels;
            /// <summary>
            /// Read only for GPS swaths and GPS map objects. CartesianCoordinates gives positions
            /// relative to the shared center, and UTM gives easting and northing plus the zone
            /// written with the positions.
            /// </summary>
            public CoordinateSystemEnum OutputPositionSystem;
            /// <summary>
            /// When not PointF.Empty, its X and Y are added to every channel's XOffset and YOffset
            /// just before the header of each swath is written.
            /// </summary>
            public PointF AdjustPositionAmount;
            /// <summary>
            /// True writes the two horizontal coordinates in swapped order, for swath positions and
            /// for map objects alike.
            /// </summary>
            public bool OrderOfCoordinatesyxz;
        }
        #endregion Public enums and classes

        #region Public fields

        /// <summary>
        /// Used as the channel separation of channel configurations built from the connected
        /// receivers. It is in the same length unit that CalculateTimeZeroAdjustmentSamples divides
        /// by the speed of light.
        /// </summary>
        public double AntennaSeparation = 0.25;
        /// <summary>
        /// SetProjectDirectory resets this to NA. The PositioningSystem setter then replaces NA
        /// with a handedness when total station positioning is chosen.
        /// </summary>
        public CoordinateOrientationForTotalStationEnum CoordinateOrientationForTotalStation
        {
            get
            {
                return coordinateOrientationForTotalStation;
            }
            set
            {
                // Comparing first means that assigning the current value again raises no
                // PropertyChangedEvent. All the notifying setters below follow this same pattern.
                if (coordinateOrientationForTotalStation != value)
                {
                    coordinateOrientationForTotalStation = value;
                    NotifyPropertyChanged(nameof(CoordinateOrientationForTotalStation));
                }
            }
        }
        // The defined map objects, channel configurations and wheels shared by all projects are
        // CoreService.DefinedMapObjects, DefinedChannelConfigurations and DefinedWheels.
        public GpsConnectionMethodEnum GpsConnectionMethod
        {
            get
            {
                return gpsConnectionMethod;
            }
            set
            {
                if (gpsConnectionMethod != value)
                {
                    gpsConnectionMethod = value;
                    NotifyPropertyChanged(nameof(GpsConnectionMethod));
                }
            }
        }
        /// <summary>
        /// Null until AddMarker or AddMarkerAtCurrentPosition creates it. WritedMarkers uses
        /// lastWrittenMarkerIndex as a position in this list.
        /// </summary>
        public List<MarkerInfo> Markers { get; set; }
        /// <summary>
        /// Starts as an empty list. The copy constructor replaces it only when the source project
        /// has one.
        /// </summary>
        public MapObjectList MapObjects { get; set; } = new MapObjectList();
        /// <summary>
        /// Source of all channel data. OpenSwath clears it and SetReceiversList replaces it.
        /// </summary>
        public ReceiverInfoList Receivers = new ReceiverInfoList();
        /// <summary>
        /// Runtime state of the current swath (trace position, swath number, GPS state, trigger
        /// values). Each constructor creates a new one, so it is never carried over to a copy.
        /// </summary>
        public ProjectStatus ProjectStatus;
        public SerialPortSettings SerialPortSettingsForExternalAppliance = new SerialPortSettings();
        /// <summary>
        /// Loaded from the data manager by SetProjectDirectory and Reload. Reading stops at the
        /// first failure and the read error is not carried into the swath results.
        /// </summary>
        public TotalStationSetupList TotalStationSetups;
        public DirectionEnum WheelMeasurementDirection { get; set; } = DirectionEnum.Forward;
        /// <summary>
        /// Copied between projects only when the source is a ProjectInfo; it is not read elsewhere
        /// in this class.
        /// </summary>
        public TriggerModeForWheelEnum TriggerModeForWheel;
        /// <summary>
        /// Chooses meters or feet for the wheel trigger factor that PrepareForMeasure writes to
        /// ProjectStatus.
        /// </summary>
        public UnitSystemEnum UnitSystem;
        public UnitSystemEnum UnitSystemForTotalStation { get; set; }
        /// <summary>
        /// Any value other than None skips the channel-count checks in
        /// CalculateArraySizeAndPosition and VerifyBeforeMeasure.
        /// </summary>
        public TestModeEnum TestMode;
        /// <summary>
        /// Stacks written to the project settings when only one receiver is used.
        /// </summary>
        public uint StacksForSingleReceiverMode;
        #endregion Public fields

        #region Private fields

        /// <summary>
        /// Shared with channel data created here and with projects made by CreateNew, Clone and the
        /// copy constructor.
        /// </summary>
        private readonly ILogger _logger;
        /// <summary>
        /// May be null (VerifyBeforeMeasure and CreateNew can create projects without it), so
        /// OpenSwathWithEventAsync publishes through ?. only.
        /// </summary>
        private readonly IEventAggregator _eventAggregator;
        /// <summary>
        /// Handed to every ChannelData this project creates.
        /// </summary>
        private byte bitMode = 16;
        /// <summary>
        /// Compared by reference in the ChannelConfiguration setter, because an interface type
        /// cannot overload ==.
        /// </summary>
        private IChannelConfigurationForArray channelConfiguration;
        private CoordinateOrientationForTotalStationEnum coordinateOrientationForTotalStation = CoordinateOrientationForTotalStationEnum.LeftHanded;
        /// <summary>
        /// One entry per channel, in receiver order, with ChannelIndex counting from 0 across all
        /// receivers. It is null until channels are built or a swath is opened, and
        /// SetProjectDirectory sets it back to null.
        /// </summary>
        internal ChannelDataList ChannelDataList;
        /// <summary>
        /// Created or cleared by PrepareForMeasure only when GPS is the positioning system.
        /// StoreGpsData and WriteGpsData add to it without a null check.
        /// </summary>
        private List<IPosData> CoordinatesGpsForCurrentSwath;
        /// <summary>
        /// The total station counterpart of the GPS list, created or cleared by PrepareForMeasure.
        /// WriteTotalStationData adds to it without a null check.
        /// </summary>
        private List<IPosData> CoordinatesTotalStationForCurrentSwath;
        /// <summary>
        /// One entry per marker that AddMarker could place, holding the position last received when
        /// the marker came. Cleared for each new swath.
        /// </summary>
        private List<IPosData> CoordinatesMarkersForCurrentSwath = new List<IPosData>();
        /// <summary>
        /// Set only through SetDataManager, the copy constructor or Clone(false).
        /// </summary>
        private IProjectDataManager DataManager;
        /// <summary>
        /// Number of network packets per trace. HasAllDataPacketsBeenReceived builds its bit mask
        /// from it.
        /// </summary>
        private ushort dataPacketsPerTrace = 1;
        /// <summary>
        /// Number of entries in Markers that have already been written. AddMarker and WritedMarkers
        /// move it to the end, and PrepareForMeasure resets it to 0.
        /// </summary>
        private int lastWrittenMarkerIndex;
        /// <summary>
        /// Null until SetDefaultPropertyValues runs, and AssignDefaultPropertyValues does nothing
        /// while it is null.
        /// </summary>
        private DefaultProperties DefaultPropertyValues;
        private GpsConnectionMethodEnum gpsConnectionMethod;
        private string name;
        private double positionPoleHeight;
        private PositioningSystemEnum positioningSystem;
        private string projectDirectory;
        /// <summary>
        /// Default sample count per trace before settings are read or taken from a receiver.
        /// </summary>
        private ushort samples = 512;
        /// <summary>
        /// Records where the settings came from. CheckAndAssignProjectSettingsFromFirstReceiver
        /// copies receiver settings only while this is LastPropertiesUsed, and a successful read in
        /// SetProjectDirectory changes it to ProjectDirectory.
        /// </summary>
        protected SettingsSourceEnum SettingsSource = SettingsSourceEnum.LastPropertiesUsed;
        private TotalStationOutputFormatEnum totalStationOutputFormat;
        /// <summary>
        /// Desired distance between wheel-triggered traces, in meters. The distance actually
        /// reached with whole wheel ticks is kept in ProjectStatus.
        /// </summary>
        private double triggerDistanceInMetersForWheel = 0.10;
        /// <summary>
        /// Seconds between time-triggered traces: 0.05 is shown as 50 ms in the verify messages,
        /// which multiply by 1000.
        /// </summary>
        private double triggerIntervalTime = 0.05;
        /// <summary>
        /// Wheel triggering is the default. VerifyBeforeMeasure accepts only Wheel or Time.
        /// </summary>
        private TriggerSourceEnum triggerSourceType = TriggerSourceEnum.Wheel;
        private WheelInfo wheelConfiguration;

        #endregion Private fields

        #region Constructor

        /// <summary>
        /// Primary constructor, used by the service container. ProjectStatus must exist before
        /// CalculateAndSetRealWheelTriggerDistance runs, because that method writes into it. The
        /// data manager is attached here; a null data manager leaves the project without storage.
        /// </summary>
        public ProjectInfo(ILogger logger, IProjectDataManager dataManager, IEventAggregator eventAggregator)
        {
            _logger = logger;
            _eventAggregator = eventAggregator;
            ProjectStatus = new ProjectStatus(logger);
            CalculateAndSetRealWheelTriggerDistance();
            SetDataManager(dataManager);
        }

        public ProjectInfo(ProjectInfo baseProject)
        {
            // The logger and event aggregator of the source are shared. Storage state such as
            // receivers, channels, markers and coordinates is not copied.
            _logger = baseProject._logger;
            _eventAggregator = baseProject._eventAggregator;
            ProjectStatus = new ProjectStatus(_logger);
            CalculateAndSetRealWheelTriggerDistance();

            // Fields are copied directly here, so no PropertyChangedEvent fires for them.
            samples = baseProject.samples;
            bitMode = baseProject.bitMode;
            channelConfiguration = baseProject.channelConfiguration;
            DataManager = baseProject.DataManager;
            // These go through property setters, but a project under construction has no
            // subscribers yet, so the events reach no one.
            GpsConnectionMethod = baseProject.GpsConnectionMethod;
            name = baseProject.name;
            positioningSystem = baseProject.positioningSystem;
            CoordinateOrientationForTotalStation = baseProject.CoordinateOrientationForTotalStation;
            positionPoleHeight = baseProject.positionPoleHeight;
            projectDirectory = baseProject.projectDirectory;
            totalStationOutputFormat = baseProject.totalStationOutputFormat;
            triggerDistanceInMetersForWheel = baseProject.triggerDistanceInMetersForWheel;
            triggerIntervalTime = baseProject.triggerIntervalTime;
            TriggerModeForWheel = baseProject.TriggerModeForWheel;
            triggerSourceType = baseProject.triggerSourceType;
            UnitSystem = baseProject.UnitSystem;
            UnitSystemForTotalStation = baseProject.UnitSystemForTotalStation;
            wheelConfiguration = baseProject.wheelConfiguration;
            WheelMeasurementDirection = baseProject.WheelMeasurementDirection;

            // Only the map object list is rebuilt here; every other reference-typed setting points
            // to the same object as in the source.
            if (baseProject.MapObjects != null)
                MapObjects = new MapObjectList(baseProject.MapObjects.TheList);
        }

        #endregion Constructor

        #region Public properties

        /// <summary>
        /// Carries the name of the changed property; raised only through NotifyPropertyChanged.
        /// </summary>
        public event Action<string> PropertyChangedEvent;

        /// <summary>
        /// Raised by the ProjectDirectory setter before PropertyChangedEvent, so directory
        /// listeners run first.
        /// </summary>
        public event Action ProjectDirectoryChangedEvent;

        /// <summary>
        /// Raised when a channel in ChannelDataList reports a new state through
        /// StateChangedForChannel, with the channel index as the second argument.
        /// </summary>
        public event Action<ChannelStatusEnum, int> ChannelStateChangedEvent;

        public byte BitMode
        {
            get
            {
                return bitMode;
            }
            set
            {
                if (bitMode != value)
                {
                    bitMode = value;
                    NotifyPropertyChanged(nameof(BitMode));
                }
            }
        }

        /// <summary>
        /// Counts channel data entries, not receivers. It is 0 while ChannelDataList is null.
        /// </summary>
        public int ChannelCountForCurrentSwath
        {
            get
            {
                if (ChannelDataList != null)
                    return ChannelDataList.Count;

                return 0;
            }
        }

        /// <summary>
        /// Returns the stored reference as is; the setter notifies only when a different object is
        /// assigned.
        /// </summary>
        public IChannelConfigurationForArray ChannelConfiguration
        {
            get { return channelConfiguration; }
            set
            {
                if (channelConfiguration != value)
                {
                    channelConfiguration = value;
                    NotifyPropertyChanged(nameof(ChannelConfiguration));
                }
            }
        }

        /// <summary>
        /// Passes straight through to the data manager, so it throws when none is attached.
        /// </summary>
        public string CombinedDirectory { get { return DataManager.CombinedDirectory; } }

        /// <summary>
        /// Counts the positions collected in the current swath for the active positioning system.
        /// The count is 0 for any other system or before PrepareForMeasure created the list.
        /// </summary>
        public int CoordinateCountReceived
        {
            get
            {
                switch (PositioningSystem)
                {
                    case PositioningSystemEnum.TotalStation:
                        if (CoordinatesTotalStationForCurrentSwath != null)
                            return CoordinatesTotalStationForCurrentSwath.Count;
                        return 0;

                    case PositioningSystemEnum.GPS:
                        if (CoordinatesGpsForCurrentSwath != null)
                            return CoordinatesGpsForCurrentSwath.Count;
                        return 0;
                }

                return 0;
            }
        }

        /// <summary>
        /// Read from the first channel only. For example, an AdcFrequency of 100 with Runs 4 gives
        /// 400, and no channels gives 0.
        /// </summary>
        public double Frequency
        {
            get
            {
                if (ChannelCountForCurrentSwath == 0)
                    return 0;

                return ChannelDataList[0].AdcFrequency * ChannelDataList[0].Runs;
            }
        }

        /// <summary>
        /// True when there are no receivers. Otherwise every channel must report all its traces,
        /// and the first that has not makes it false.
        /// </summary>
        public bool HasAllTracesBeenReceived
        {
            get
            {
                if (Receivers.Count == 0)
                    return true;

                foreach (var channel in ChannelDataList)
                {
                    if (!channel.HasAllTracesBeenReceived)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Same rule as HasAllTracesBeenReceived, applied to written traces.
        /// </summary>
        public bool HasAllTracesBeenWritten
        {
            get
            {
                if (Receivers.Count == 0)
                    return true;

                foreach (var channel in ChannelDataList)
                {
                    if (!channel.HasAllTracesBeenWritten)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Without receivers there is no array to check, so the answer is false.
        /// </summary>
        public bool IsArraysOkAndConnected()
        {
            if (Receivers.Count == 0)
                return false;

            return Receivers.ArrayInformation.AreAllArraysOk;
        }

        /// <summary>
        /// Needs both a receiver list and the status flag that MeasureStarted and MeasureStopped
        /// switch.
        /// </summary>
        public bool MeasureOngoing { get { return (Receivers != null && ProjectStatus.MeasureOngoing); } }

        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                if (name != value)
                {
                    name = value;
                    NotifyPropertyChanged(nameof(Name));
                }
            }
        }

        /// <summary>
        /// The notification is tied to a change, but the handedness check below runs on every
        /// assignment of TotalStation.
        /// </summary>
        public PositioningSystemEnum PositioningSystem
        {
            get
            {
                return positioningSystem;
            }
            set
            {
                if (positioningSystem != value)
                {
                    positioningSystem = value;
                    NotifyPropertyChanged(nameof(PositioningSystem));
                }

                // Only an unset (NA) handedness is filled in. Version 1 of the stored total
                // station position data gives left-handed and any other version gives
                // right-handed, and this needs an attached data manager.
                if (value == PositioningSystemEnum.TotalStation && CoordinateOrientationForTotalStation == CoordinateOrientationForTotalStationEnum.NA)
                {
                    if (DataManager.GetTotalStationPositionDataVersion() == 1)
                        CoordinateOrientationForTotalStation = CoordinateOrientationForTotalStationEnum.LeftHanded;
                    else
                        CoordinateOrientationForTotalStation = CoordinateOrientationForTotalStationEnum.RightHanded;
                }
            }
        }

        /// <summary>
        /// Read from and written to the project settings and the channel headers.
        /// </summary>
        public double PositionPoleHeight
        {
            // Stored without change notification, so listeners are not told of a new pole height.
            get
            {
                return positionPoleHeight;
            }
            set
            {
                positionPoleHeight = value;
            }
        }

        /// <summary>
        /// Only SetProjectDirectory changes this from outside the setter.
        /// </summary>
        public string ProjectDirectory
        {
            get
            {
                return projectDirectory;
            }
            private set
            {
                if (projectDirectory != value)
                {
                    projectDirectory = value;
                    // Name follows the directory: "data/field1" gives "field1", and a null
                    // directory gives a null name.
                    Name = value == null ? null : GetProjectNameFromDirectoryName(value);

                    // Clearing the combined directory keeps a combined output path chosen for the
                    // previous project from being reused.
                    if (DataManager != null)
                        DataManager.CombinedDirectory = null;

                    if (ProjectDirectoryChangedEvent != null)
                        ProjectDirectoryChangedEvent();
                    NotifyPropertyChanged(nameof(ProjectDirectory));
                }
            }
        }

        public ushort Samples
        {
            get
            {
                return samples;
            }
            set
            {
                if (samples != value)
                {
                    samples = value;
                    NotifyPropertyChanged(nameof(Samples));
                }
            }
        }

        public TotalStationOutputFormatEnum TotalStationOutputFormat
        {
            get
            {
                return totalStationOutputFormat;
            }
            set
            {
                if (totalStationOutputFormat != value)
                {
                    totalStationOutputFormat = value;
                    NotifyPropertyChanged(nameof(TotalStationOutputFormat));
                }
            }
        }

        public TriggerSourceEnum TriggerSourceType
        {
            get
            {
                return triggerSourceType;
            }
            set
            {
                if (triggerSourceType != value)
                {
                    triggerSourceType = value;
                    NotifyPropertyChanged(nameof(TriggerSourceType));
                }
            }
        }

        public double TriggerIntervalTime
        {
            get
            {
                return triggerIntervalTime;
            }
            set
            {
                if (triggerIntervalTime != value)
                {
                    triggerIntervalTime = value;
                    NotifyPropertyChanged(nameof(TriggerIntervalTime));
                }
            }
        }

        /// <summary>
        /// The real trigger distance in ProjectStatus is recomputed before the notification, so
        /// listeners already see the updated value.
        /// </summary>
        public double TriggerDistanceInMetersForWheel
        {
            get
            {
                return triggerDistanceInMetersForWheel;
            }
            set
            {
                if (triggerDistanceInMetersForWheel != value)
                {
                    triggerDistanceInMetersForWheel = value;
                    // The recomputation uses the wheel assigned at this moment; a wheel assigned
                    // later recomputes it again.
                    CalculateAndSetRealWheelTriggerDistance();
                    NotifyPropertyChanged(nameof(TriggerDistanceInMetersForWheel));
                }
            }
        }

        /// <summary>
        /// Unlike the other setters, this one recomputes and notifies on every assignment, even of
        /// the same wheel.
        /// </summary>
        public WheelInfo WheelConfiguration
        {
            get
            {
                return wheelConfiguration;
            }
            set
            {
                wheelConfiguration = value;
                CalculateAndSetRealWheelTriggerDistance();
                NotifyPropertyChanged(nameof(WheelConfiguration));
            }
        }

        /// <summary>
        /// Raised by VerifyArray with the array index and its status from the last verify.
        /// </summary>
        public event Action<int, ArrayStatusEnum> ArrayStatusChanged;

        /// <summary>
        /// Raised after ChannelDataList is rebuilt or replaced, before the property change for
        /// ChannelCountForCurrentSwath.
        /// </summary>
        public event Action ChannelsUpdatedEvent;

        /// <summary>
        /// Raised by CloseMeasure when the close succeeded.
        /// </summary>
        public event Action MeasureCompleted;

        /// <summary>
        /// Set at the end of VerifyBeforeMeasure to whether that check passed.
        /// </summary>
        public bool CanMeasureStart { get; set; }

        /// <summary>
        /// Channels of the receivers that are connected now.
        /// </summary>
        public int ChannelCountForConnectedChannels => Receivers.Where(o => o.Status.ConnectionStatus != ChannelStatusEnum.NotConnected).Sum(o => o.InternalChannels);

        /// <summary>
        /// Starts true; not read by this class.
        /// </summary>
        public bool CollectTraces { get; set; } = true;

        /// <summary>
        /// Receiver (antenna) id shared by all receivers; 0 without receivers and uint.MaxValue
        /// when the receivers are of different types.
        /// </summary>
        public uint CurrentReceiverId
        {
            // The antenna id is compared across all receivers, not only the connected ones.
            get
            {
                if (Receivers.Count == 0)
                    return 0;

                // For example, ids {3, 3} give 3 and ids {3, 5} give uint.MaxValue.
                var ids = Receivers.Select(o => o.AntennaID).Distinct().ToList();
                return ids.Count == 1 ? ids[0] : uint.MaxValue;
            }
        }

        private bool developerMode;

        /// <summary>
        /// A plain notifying flag; nothing else in this class reads it.
        /// </summary>
        public bool DeveloperMode
        {
            get { return developerMode; }
            set
            {
                if (developerMode != value)
                {
                    developerMode = value;
                    NotifyPropertyChanged(nameof(DeveloperMode));
                }
            }
        }

        /// <summary>
        /// Checks the data manager and the directory first, so the question reaches the data
        /// manager only for an opened project.
        /// </summary>
        public bool DoesAnySwathExist => DataManager != null && ProjectDirectory != null && DataManager.DoesAnySwathDataExist;

        /// <summary>
        /// Copied by AssignPropertiesFromOtherProject; not read elsewhere in this class.
        /// </summary>
        public int ExternalGpsArrayIndex { get; set; }

        /// <summary>
        /// A project is active once it has a project directory.
        /// </summary>
        public bool IsProjectActive => !string.IsNullOrEmpty(ProjectDirectory);

        /// <summary>
        /// Exposes the same ReceiverInfoList through the interface; SetReceiversList is the way to
        /// replace it.
        /// </summary>
        public IReceiverList ReceiverList => Receivers;

        /// <summary>
        /// Zero without channels; CalculateTimeZeroAdjustmentSamples then returns 0 as well.
        /// </summary>
        public long SamplingFrequencyFromFirstChannel => ChannelCountForCurrentSwath == 0 ? 0 : ChannelDataList[0].SamplingFrequency;

        /// <summary>
        /// The setter casts, so an ITotalStationSetupList of another class throws
        /// InvalidCastException.
        /// </summary>
        ITotalStationSetupList IProject.TotalStationSetups
        {
            get => TotalStationSetups;
            set => TotalStationSetups = (TotalStationSetupList)value;
        }

        IProjectStatus IProject.ProjectStatus => ProjectStatus;

        /// <summary>
        /// Distance between neighbouring channels when the active channels of the channel
        /// configuration are evenly spaced in X; 0 otherwise.
        /// </summary>
        public double TraceDistance
        {
            get
            {
                // Fewer than two active channels have no spacing, so the result is 0.
                if (channelConfiguration == null || channelConfiguration.ActiveChannelCount < 2)
                    return 0;

                // Sorting makes the result independent of the order in which channels are
                // configured.
                var xPositions = channelConfiguration.Where(o => o.Active).Select(o => o.XposRelative).OrderBy(o => o).ToList();
                // The first gap is the reference. Every later gap must match it within 0.001: X
                // positions 0, 0.1, 0.2 give 0.1, while 0, 0.1, 0.25 give 0 because 0.15 differs
                // from 0.1.
                var distance = xPositions[1] - xPositions[0];
                for (int i = 2; i < xPositions.Count; i++)
                    if (Math.Abs(xPositions[i] - xPositions[i - 1] - distance) > 0.001)
                        return 0;

                return distance;
            }
        }

        /// <summary>
        /// Copied by AssignPropertiesFromOtherProject; not read elsewhere in this class.
        /// </summary>
        public WheelTriggerResolutionModes WheelTriggerResolutionMode { get; set; }

        /// <summary>
        /// Holds zero levels per receiver that CreateOrUpdateChannelDataForReceivers applies to
        /// each receiver's newly created channels.
        /// </summary>
        public ZeroLevelInfo ZeroLevelPerReceiver { get; } = new ZeroLevelInfo();

        /// <summary>
        /// A free slot for callers; this class never reads it.
        /// </summary>
        public object Tag { get; set; }

        #endregion Public properties

        #region Public methods

        /// <summary>
        /// Adds a map object and saves all map objects. Objects with more than two points are first
        /// run through the same position calculation as swath positions, with a 0.5 precision,
        /// which can reduce their points. A calculation error stops the add. A save failure is
        /// logged and makes the result false, but the object stays in MapObjects.
        /// </summary>
        public bool AddMapObject(MapObject obj, out string error)
        {
            error = null;

            if (obj.Positions.Count > 2)
            {
                const double precisionTheGpsMapObjectPositionsShouldHave = 0.5;
                // Points get trace numbers 1..n so the helper can treat the outline like a line of
                // trace positions; Y becomes LatitudeOrY and X becomes LongitudeOrX.
                var coordinateInfo = obj.Positions.Select((o, i) => new CoordinateTraceInfo((uint)(i + 1))
                {
                    LatitudeOrY = o.Y,
                    LongitudeOrX = o.X
                }).ToList();

                // The point count doubles as the highest trace number, so no point is cut off by a
                // trace limit.
                var calcRes = CoordinateHelper.CalculatePositionAndTraceDataList(positioningSystem, coordinateInfo, (uint)coordinateInfo.Count, precisionTheGpsMapObjectPositionsShouldHave, out error, false);
                // The object's points are replaced only when the calculation removed some; the new
                // points carry X and Y only.
                if (calcRes.CoordinateTraceList.Count != coordinateInfo.Count)
                {
                    obj.Positions = calcRes.CoordinateTraceList.Select(o => new Position3D()
                    {
                        X = o.LongitudeOrX,
                        Y = o.LatitudeOrY,
                    }).ToList();
                }
            }

            // error comes from the position calculation, so a calculation failure leaves
            // MapObjects unchanged.
            if (string.IsNullOrEmpty(error))
            {
                MapObjects.AddObject(obj);
                // All map objects are written, not only the new one.
                if (!DataManager.WriteObjectFeatures(MapObjects, false, out error))
                    Logger.WriteLog(LogLevelEnum.Error, error);
            }

            return string.IsNullOrEmpty(error);
        }

        public void AddMarkerAtCurrentPosition()
        {
            // The trace position is converted to uint for the marker, and only values below
            // int.MaxValue create one.
            if (ProjectStatus.CurrentTracePosition < int.MaxValue)
            {
                // The marker type 100 is fixed here. Unlike AddMarker, no marker position is
                // recorded and lastWrittenMarkerIndex is not moved.
                var markerInfo = new MarkerInfo((uint)ProjectStatus.CurrentTracePosition)
                {
                    Type = 100
                };

                if (Markers == null)
                    Markers = new List<MarkerInfo>();

                Markers.Add(markerInfo);
                // Written at once, so a data manager must be attached.
                DataManager.WriteMarkerData(markerInfo);
            }
        }

        /// <summary>
        /// Derives the array width and the position of the first channel from the channel
        /// configuration and stores them in ProjectStatus; a zero size is stored when it cannot be
        /// computed.
        /// </summary>
        public void CalculateArraySizeAndPosition()
        {
            if (channelConfiguration == null)
            {
                ProjectStatus.ArraySizeAndPosition = new ArraySizeProperty(0, 0, PointD.Empty);
                return;
            }

            // With channels present, the configuration must have as many active channels as the
            // swath has channels, unless a test mode is on; a mismatch is logged and leaves a zero
            // size.
            if (ChannelCountForCurrentSwath > 0 && channelConfiguration.ActiveChannelCount != ChannelCountForCurrentSwath && TestMode == TestModeEnum.None)
            {
                Logger.WriteLog(LogLevelEnum.Warning, string.Format("Calculation of array size and position: The selected channel configuration has a different number of channels ({0}) compared to the current projhect ({1})! Cannot calculate the array size and position!", channelConfiguration.ActiveChannelCount, ChannelCountForCurrentSwath));
                ProjectStatus.ArraySizeAndPosition = new ArraySizeProperty(0, 0, PointD.Empty);
                return;
            }

            // An empty configuration leaves the previously stored size unchanged.
            if (channelConfiguration.Count > 0)
            {
                // Width is the X distance from the first to the last configured channel, whether
                // active or not: X -0.5 and 0.5 give 1.0, and the first channel's X and Y become
                // the position.
                double arraySize = channelConfiguration[channelConfiguration.Count - 1].XposRelative - channelConfiguration[0].XposRelative;
                var firstPos = new PointD(channelConfiguration[0].XposRelative, channelConfiguration[0].YposRelative);
                ProjectStatus.ArraySizeAndPosition = new ArraySizeProperty(arraySize, channelConfiguration[0].YposRelative, firstPos);
            }
        }

        /// <summary>
        /// Copies the first receiver's sample count once. Switching the source to Receivers keeps
        /// later calls from overriding it.
        /// </summary>
        public void CheckAndAssignProjectSettingsFromFirstReceiver()
        {
            if (Receivers.Count > 0 && SettingsSource == SettingsSourceEnum.LastPropertiesUsed)
            {
                Samples = Receivers[0].SamplesToUse;
                SettingsSource = SettingsSourceEnum.Receivers;
            }
        }

        /// <summary>
        /// For GPS projects, repairs the stored trace and time list of a swath and makes sure the
        /// coordinate and trace information exists. Other positioning systems return Ok with a null
        /// message at once. The returned level and message tell whether times were corrected
        /// (Warning) or something failed (Error).
        /// </summary>
        public SuccessEnum CheckAndFixTraceTimeData(int swathNumber, out string message)
        {
            message = null;
            SuccessEnum res = SuccessEnum.Ok;
            if (positioningSystem == PositioningSystemEnum.GPS)
            { // Not necessary to correct when total station is used for positioning
                // A non-empty message here skips all the work below, and the final check turns it
                // into Error.
                var traceAndTimeList = DataManager.OpenTraceAndTimeData(swathNumber, out message);
                if (string.IsNullOrEmpty(message))
                {
                    int timeCorrection = 0;

                    // An empty or missing list changes nothing. The creation check further down
                    // still runs.
                    if (traceAndTimeList != null && traceAndTimeList.Count > 0)
                    {
                        var tempTime = traceAndTimeList[0].Time;

                        // A backward jump of more than 500 ms is taken as missed whole seconds.
                        // Every later time is shifted by the seconds added so far: times 10.0,
                        // 11.0, 10.2, 11.2 s become 10.0, 11.0, 11.2, 12.2 s with one second
                        // corrected.
                        for (int i = 1; i < traceAndTimeList.Count; i++)
                        {
                            if (timeCorrection != 0)
                            {
                                // The running correction is applied before the comparison, so each
                                // time is checked in corrected form.
                                traceAndTimeList[i].Time = traceAndTimeList[i].Time.AddSeconds(timeCorrection);
                            }

                            var diff = traceAndTimeList[i].Time - tempTime;
                            // Small backward steps up to 500 ms are kept as they are.
                            if (diff.TotalMilliseconds < -500)
                            {
                                // At least one second is added, and more until the time is no
                                // longer before the previous one.
                                do
                                {
                                    traceAndTimeList[i].Time = traceAndTimeList[i].Time.AddSeconds(1);
                                    timeCorrection++;
                                }
                                while (traceAndTimeList[i].Time < tempTime);
                            }

                            tempTime = traceAndTimeList[i].Time;
                        }

                        if (timeCorrection != 0)
                        {
                            // Only a corrected list is written back. The coordinate and trace
                            // information is then rebuilt from it, because it depends on these
                            // times.
                            DataManager.WriteTraceNumberAndTimeList(swathNumber, traceAndTimeList, out message);

                            if (string.IsNullOrEmpty(message))
                            {
                                var ret = CreateCoordinateAndTraceInformation(swathNumber, out message);
                                // Any result other than Ok or Error from the rebuild counts as
                                // Warning.
                                switch (ret)
                                {
                                    case SuccessEnum.Ok:
                                        res = SuccessEnum.Ok;
                                        break;

                                    case SuccessEnum.Error:
                                        res = SuccessEnum.Error;
                                        break;

                                    default:
                                        res = SuccessEnum.Warning;
                                        break;
                                }
                            }
                        }
                        else if (!DataManager.DoesCoordinateAndTraceInformationExist(swathNumber))
                        {
                            // Without corrections, the information is created only when it does
                            // not exist yet.
                            var ret = CreateCoordinateAndTraceInformation(swathNumber, out message);
                            switch (ret)
                            {
                                case SuccessEnum.Ok:
                                    res = SuccessEnum.Ok;
                                    break;

                                case SuccessEnum.Error:
                                    res = SuccessEnum.Error;
                                    break;

                                default:
                                    res = SuccessEnum.Warning;
                                    break;
                            }
                        }
                    }

                    if (res == SuccessEnum.Ok && !DataManager.DoesCoordinateAndTraceInformationExist(swathNumber))
                    { // Left over from unpublished version of the internal position calculation (file didn't exist) - so just to create it
                        // Its result is not checked, so a message set here leaves res at Ok and
                        // the final check below turns it into Error.
                        CreateCoordinateAndTraceInformation(swathNumber, out message);
                    }

                    switch (res)
                    {
                        case SuccessEnum.OkButEmpty:
                            message = $"Swath {swathNumber} trace and time file did contain errors, which couldn't be fixed. The swath can still be combined, but caution regarding its positions should be taken!\nError:{message}";
                            break;

                        case SuccessEnum.Error: message = $"Swath {swathNumber}: Error during preprocessing of trace and time data:{message}"; break;

                        case SuccessEnum.Warning:
                            // timeCorrection is the total number of seconds added over the whole
                            // list.
                            message = $"Swath {swathNumber} trace and time file did contain errors, which have been corrected! There have been {timeCorrection} missed seconds";
                            break;
                    }
                }
            }

            // Any message that comes with Ok is reported as Error, so callers never get Ok
            // together with text.
            if (!string.IsNullOrEmpty(message) && res == SuccessEnum.Ok)
                res = SuccessEnum.Error;

            return res;
        }

        /// <summary>
        /// Project settings are written only when the data manager reports a total station data
        /// version above 0; otherwise a ResultStatus without an error comes back.
        /// </summary>
        public ResultStatus CheckAndWriteProjectSettings()
        {
            if (DataManager.GetTotalStationPositionDataVersion() > 0)
                return DataManager.WriteProjectSettings();

            return new ResultStatus();
        }

        public void ClearData()
        {
            // Trace numbering restarts at 1 for the next swath. Markers are left as they are.
            ProjectStatus.CurrentTracePosition = 1;

            // Entries and lists stay in place and only their contents are cleared, so references
            // other code holds stay valid.
            if (ChannelDataList != null)
                foreach (var channelData in ChannelDataList)
                    channelData.ClearData();

            if (CoordinatesGpsForCurrentSwath != null)
                CoordinatesGpsForCurrentSwath.Clear();

            if (CoordinatesTotalStationForCurrentSwath != null)
                CoordinatesTotalStationForCurrentSwath.Clear();
        }

        /// <summary>
        /// Closes the current swath through the data manager and builds its coordinate and trace
        /// information. With no active swath (Swath 0 or less), nothing is closed and the untouched
        /// result is returned. MeasureCompleted fires whenever the result is a success, including
        /// that case.
        /// </summary>
        public ResultStatus CloseMeasure(int soilVelocity, bool writeRemainingData)
        {
            var res = new ResultStatus();

            if (ProjectStatus.Swath > 0)
            {
                try
                {
                    // The third argument is fixed to false here.
                    res = DataManager.CloseSwath(soilVelocity, writeRemainingData, false);
                    if (!res.IsSuccess)
                        Logger.WriteLog(LogLevelEnum.Error, string.Format("Could not close project in directory {0}. Error:{1}", projectDirectory ?? "Nothing", res.Error));
                    else
                    {
                        // The log reports the last trace number of channel 1 only, or nothing when
                        // no channels exist.
                        Logger.WriteLog(LogLevelEnum.Info, String.Format("Closed measure successful for swath {0}! Traces for channel 1: {1}. Write remaining data:{2}", ProjectStatus.Swath, GetChannelDataInternal(0)?.LastTracesNumber, writeRemainingData));
                        // The information is built only after a successful close; a creation
                        // message turns the result into an error.
                        CreateCoordinateAndTraceInformation(ProjectStatus.Swath, out var error);
                        if (!string.IsNullOrEmpty(error))
                            res.SetError(ErrorCodesCommonEnum.GenericError, error);
                    }
                }
                catch (Exception ex)
                {
                    // An exception is logged with its details, while the result only carries the
                    // swath number.
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Could not close swath {0}", ProjectStatus.Swath), ex);
                    res.SetError(ErrorCodesCommonEnum.GenericError, string.Format("Could not close swath {0}", ProjectStatus.Swath));
                }
            }

            if (res.IsSuccess)
                MeasureCompleted?.Invoke();

            return res;
        }

        /// <summary>
        /// Rebuilds ChannelDataList for every receiver, connected or not. Channel indexes run 0, 1,
        /// 2… across receivers. Names combine the channel and receiver counters: the first channel
        /// of the second receiver is "T2-R2".
        /// </summary>
        public void CreateChannelDataForReceivers()
        {
            // The existing list is cleared instead of replaced, so its state callback to this
            // project stays in place.
            if (ChannelDataList != null)
                ChannelDataList.Clear();
            else
                ChannelDataList = new ChannelDataList(StateChangedForChannel);

            ushort internalChannelNumber = 0;
            for (int iReceiver = 0; iReceiver < Receivers.Count; iReceiver++)
            {
                var channelData = new ChannelData[Receivers[iReceiver].InternalChannels];

                // Entry count before this receiver's channels are added; it becomes the receiver's
                // start index, 4 for the second of two 4-channel receivers.
                var channelDataCurrentCount = ChannelDataList.Count;

                for (int i = 0; i < channelData.Length; i++)
                {
                    var name = string.Format("T{0}-R{1}", iReceiver + i + 1, iReceiver + 1);
                    channelData[i] = new ChannelData(name, BitMode, Receivers.Get(iReceiver), _logger, Samples, 5000);
                    channelData[i].ChannelIndex = internalChannelNumber++;
                    ChannelDataList.Add(channelData[i]);
                }

                // Each receiver learns its channels and start index, which GetReceiverForChannel
                // and PrepareForMeasure rely on.
                Receivers[iReceiver].SetChannelInfo(channelData, channelDataCurrentCount);
            }
        }

        /// <summary>
        /// Writes combined output for one swath or all swaths, working on them in parallel. Each
        /// worker runs the steps in order: positions, header, trace data, trace/time data, markers.
        /// The first error stops that swath. Afterwards the map objects are converted to the output
        /// system and saved with the markers, which are taken from the converted swath positions.
        /// </summary>
        public async Task<ResultStatus> CreateCombinedDataAsync(CombineDataInfo combineInfo, Action<ResultStatus> callbackForEachSwath, string combinedPath = null)
        {
            // Steps not reached keep resError null and resSuccess Ok. The final mapping at the end
            // turns any error text into Error.
            string resError = null;
            var resSuccess = SuccessEnum.Ok;
            // A given path replaces the data manager's combined directory before the storage is
            // prepared.
            if (!string.IsNullOrEmpty(combinedPath))
                DataManager.CombinedDirectory = combinedPath;

            // Nothing is combined unless preparation returns Ok; its error text then decides the
            // result.
            var prepareRes = DataManager.PrepareCombinedDataStorage(combineInfo.Swath, out resError);
            if (prepareRes == SuccessEnum.Ok)
            {
                try
                {
                    var swathList = new List<SwathInfo>();

                    if (combineInfo.Swath > 0)
                    {
                        // Read as for all swaths, so a total-station swath keeps the setup it was
                        // measured from; a swath whose info can't be read is combined as before.
                        swathList.Add(DataManager.GetSwaths(combineInfo.Swath, true)?.FirstOrDefault() ?? new SwathInfo(combineInfo.Swath));
                    }
                    else
                    {
                        // -1 asks the data manager for every swath, with swath info read.
                        swathList = DataManager.GetSwaths(-1, true);
                    }

                    // Only entries that turn a swath off are applied here. A swath with Use true
                    // in the dictionary keeps its own Use flag.
                    if (combineInfo.positionsToUseForGps != null)
                    {
                        foreach (var kvp in combineInfo.positionsToUseForGps)
                        {
                            if (kvp.Value == null || kvp.Value.Use == false)
                            {
                                var swath = swathList.Where(o => o.SwathNumber == kvp.Key).FirstOrDefault();
                                if (kvp.Value == null)
                                    swath.Use = false;
                                else
                                    swath.Use = kvp.Value.Use;
                            }
                        }
                    }

                    Logger.WriteLog(LogLevelEnum.Info, string.Format("Preparing combined storage for project {0}. Positioning system used:{1}", Name, PositioningSystem));
                    if (swathList != null && swathList.Count > 0)
                    {
                        // Zero levels {20, 25, 30} with 512 samples give start sample 20 and 512 -
                        // (30 - 20) = 502 samples, so each channel is cut to the same aligned
                        // length.
                        ushort zeroLevelForAllSwaths = 0;
                        ushort maximumSampleNumber = Samples;
                        if (combineInfo.zeroLevels != null)
                        {
                            zeroLevelForAllSwaths = combineInfo.zeroLevels.Min();
                            var maxZeroLevel = combineInfo.zeroLevels.Max();
                            maximumSampleNumber = (ushort)(Samples - (maxZeroLevel - zeroLevelForAllSwaths));
                        }

                        TotalStationSetupList totalStationSetups = null;
                        // Setups are needed only for total station. A read error skips every swath
                        // and becomes the result.
                        if (string.IsNullOrEmpty(resError) && PositioningSystem == PositioningSystemEnum.TotalStation)
                            totalStationSetups = DataManager.ReadTotalStationSetups(out resError);

                        if (string.IsNullOrEmpty(resError))
                        {
                            // Shared by all workers. It is only read or assigned inside the lock
                            // below, and later used by the map object conversion.
                            CoordinateTraceInfo center = null;

                            // Create lock object to make all tasks wait to assignment of center coordinate lock object
                            var centerCoordinateLock = new Object();

                            int referenceTotalStationPositionIndex = 0;
                            if (PositioningSystem == PositioningSystemEnum.TotalStation)
                            {
                                // The smallest setup index among used swaths is the reference
                                // every total station position is converted to. With no used
                                // swath, Min on an empty sequence throws and the outer catch
                                // reports it.
                                referenceTotalStationPositionIndex = swathList.Where(o => o.Use == true).Select(o => o.TotalStationSetupIndex).Min();
                            }

                            // Shared flag, changed only inside the lock, so the UTM zone is
                            // computed for the first worker that gets there.
                            bool utmZoneSet = false;

                            // One worker fewer than the processors, and never more than the
                            // swaths: 8 processors and 3 swaths give 3 workers.
                            var noOfWorkersItems = Math.Min(Environment.ProcessorCount - 1, swathList.Count);
                            var task = Utility.RunLimitedNumberAtATime(noOfWorkersItems, swathList, x =>
                            {
                                // Each worker returns its own result. Unused or skipped swaths
                                // return it without error or value.
                                var swathResult = new ResultStatus<object>();

                                if (x.Use)
                                {
                                    // With supplied positions, a swath whose list is empty is
                                    // skipped without an error.
                                    if (combineInfo.positionsToUseForGps == null || combineInfo.positionsToUseForGps[x.SwathNumber].CoordinateTraceList.Count > 0)
                                    {
                                        int tsIndex = 0;
                                        string localError = null;
                                        List<CoordinateTraceInfo> coordinateList = null;
                                        CoordinateTraceInfoListAndProperties calculatedCoordinateListAndProperties = null;

                                        // Opens the swath's channels and its stored position pole
                                        // height; an error skips the swath.
                                        var Channels = DataManager.OpenSwath(x.SwathNumber, out var positionPoleHeightForSwath, out localError);

                                        if (string.IsNullOrEmpty(localError))
                                        {
                                            // The lowest last trace number over all channels
                                            // limits the combined traces, so every channel has
                                            // data for each trace written.
                                            uint maxTraceNumberToUse = uint.MaxValue;

                                            for (int i = 0; i < Channels.Count; i++)
                                            {
                                                if (Channels[i].LastTracesNumber < maxTraceNumberToUse)
                                                    maxTraceNumberToUse = (uint)Channels[i].LastTracesNumber;
                                            }

                                            UTMInfo utmInfo;
                                            string coordinateZone = null;
                                            lock (centerCoordinateLock)
                                            {
                                                // The first worker either finds a stored center or
                                                // computes one from every swath and stores it. Later
                                                // workers then read the stored center.
                                                center = DataManager.GetCenterCoordinate(DataManager.CombinedDirectory);
                                                if (center == null)
                                                {
                                                    center = CalculateCenterPosition(swathList, out localError);
                                                    if (string.IsNullOrEmpty(localError))
                                                        DataManager.CreateCenterCoordinateInfo(DataManager.CombinedDirectory, center);
                                                }

                                                if (!utmZoneSet)
                                                {
                                                    utmZoneSet = true;

                                                    if (combineInfo.OutputPositionSystem == CoordinateSystemEnum.UTM)
                                                    {
                                                        utmInfo = CoordinateHelper.ConvertLLToUTM(center.LatitudeOrY, center.LongitudeOrX);
                                                        // The zone and band text is a zone number followed
                                                        // by a latitude band letter. Bands from N onward are
                                                        // north of the equator: "33U" becomes "33N", and
                                                        // "33K" becomes "33S".
                                                        if (int.TryParse(utmInfo.ZoneAndBand.Substring(0, utmInfo.ZoneAndBand.Length - 1), out int utmZoneNumber))
                                                        {
                                                            if (utmInfo.ZoneAndBand[utmInfo.ZoneAndBand.Length - 1] >= 'N')
                                                                coordinateZone = string.Format("{0}N", utmZoneNumber);
                                                            else
                                                                coordinateZone = string.Format("{0}S", utmZoneNumber);
                                                        }
                                                    }
                                                }
                                            }

                                            if (coordinateList == null)
                                                coordinateList = DataManager.OpenCoordinateAndTraceInfo(x.SwathNumber, out tsIndex, out localError, false, true);

                                            // The last stored position can lower the trace limit
                                            // further.
                                            if (coordinateList != null && coordinateList[coordinateList.Count - 1].TraceNumber < maxTraceNumberToUse)
                                                maxTraceNumberToUse = coordinateList[coordinateList.Count - 1].TraceNumber;

                                            // At least two traces are needed to combine a swath.
                                            if (maxTraceNumberToUse < 2)
                                                localError = String.Format("There is only {0} traces in this swath. It need to be at least 2 traces to create combined files!", maxTraceNumberToUse);
                                            else if (string.IsNullOrEmpty(localError))
                                            {
                                                // Supplied GPS positions are cut to the trace limit
                                                // and recalculated. A list for traces 1..120 with a
                                                // limit of 100 loses every entry from the first
                                                // trace above 100.
                                                if (PositioningSystem == PositioningSystemEnum.GPS && combineInfo.positionsToUseForGps != null && combineInfo.positionsToUseForGps.ContainsKey(x.SwathNumber))
                                                {
                                                    calculatedCoordinateListAndProperties = combineInfo.positionsToUseForGps[x.SwathNumber];

                                                    // find index where trace number matches 
                                                    int indexOfMaxTrace = calculatedCoordinateListAndProperties.CoordinateTraceList.FindIndex(info => info.TraceNumber > maxTraceNumberToUse);
                                                    if (indexOfMaxTrace >= 0)
                                                    {
                                                        // remove gps coordinates with more traces than 
                                                        calculatedCoordinateListAndProperties.CoordinateTraceList.RemoveRange(indexOfMaxTrace, calculatedCoordinateListAndProperties.CoordinateTraceList.Count - indexOfMaxTrace);

                                                        // remove distances between points
                                                        if (calculatedCoordinateListAndProperties.DistanceBetweenPositions != null)
                                                        {
                                                            // An index of 0 is raised to 1, so the distance list
                                                            // keeps its first entry.
                                                            if (indexOfMaxTrace == 0)
                                                                indexOfMaxTrace = 1;
                                                            calculatedCoordinateListAndProperties.DistanceBetweenPositions.RemoveRange(indexOfMaxTrace, calculatedCoordinateListAndProperties.DistanceBetweenPositions.Count - indexOfMaxTrace);
                                                        }
                                                    }

                                                    calculatedCoordinateListAndProperties = CoordinateHelper.CalculatePositionAndTraceDataList(
                                                        PositioningSystem,
                                                        calculatedCoordinateListAndProperties.CoordinateTraceList,
                                                        maxTraceNumberToUse,
                                                        combineInfo.MinimumDistanceBetweenPositions,
                                                        out localError,
                                                        false
                                                    );
                                                }
                                                else
                                                {
                                                    // Without supplied positions, the stored positions
                                                    // are calculated with the same limit and spacing.
                                                    calculatedCoordinateListAndProperties = CoordinateHelper.CalculatePositionAndTraceDataList(
                                                        PositioningSystem,
                                                        coordinateList,
                                                        maxTraceNumberToUse,
                                                        combineInfo.MinimumDistanceBetweenPositions,
                                                        out localError,
                                                        false
                                                    );
                                                }

                                                // The calculation may remove positions; fewer than
                                                // two left stops the swath.
                                                if (calculatedCoordinateListAndProperties == null || calculatedCoordinateListAndProperties.CoordinateTraceList.Count < 2)
                                                    localError = string.Format("After pre-processing of traces, there is {0} traces left in this swath. It need to be at least 2 traces to create combined files!", calculatedCoordinateListAndProperties == null ? 0 : calculatedCoordinateListAndProperties.CoordinateTraceList.Count);
                                            }

                                            if (string.IsNullOrEmpty(localError))
                                            {
                                                List<MapObject> markers = null;
                                                // Start and end trace are set in step 2; the zero
                                                // level and sample count are the same for all
                                                // swaths.
                                                var combineData = new CombinedTraceDataInformation(0, 0, zeroLevelForAllSwaths, maximumSampleNumber);


                                                var coordinateData = new CoordinateTraceInfoListAndProperties(false);

                                                // Steps 0 to 4 write positions, header, trace data,
                                                // trace and time data, then markers. The default
                                                // case ends the loop, and any localError stops it
                                                // after the current step.
                                                int currentWorkNumber = 0;
                                                do
                                                {
                                                    switch (currentWorkNumber)
                                                    {
                                                        case 0:
                                                            if (calculatedCoordinateListAndProperties != null && calculatedCoordinateListAndProperties.CoordinateTraceList.Count > 0 && string.IsNullOrEmpty(localError))
                                                            {
                                                                switch (PositioningSystem)
                                                                {
                                                                    case PositioningSystemEnum.GPS:
                                                                        {
                                                                            // Each position keeps its trace number and altitude.
                                                                            // Its horizontal values come from the chosen output
                                                                            // system.
                                                                            for (int i = 0; i < calculatedCoordinateListAndProperties.CoordinateTraceList.Count; i++)
                                                                            {
                                                                                var orgPos = calculatedCoordinateListAndProperties.CoordinateTraceList[i];
                                                                                CoordinateTraceInfo pos = new CoordinateTraceInfo(orgPos.TraceNumber) { AltitudeOrZ = orgPos.AltitudeOrZ };

                                                                                switch (combineInfo.OutputPositionSystem)
                                                                                {
                                                                                    case CoordinateSystemEnum.CartesianCoordinates:
                                                                                        // Cartesian output is the offset from the shared
                                                                                        // center, converted at the center's latitude; yxz
                                                                                        // swaps which output gets which axis.
                                                                                        if (combineInfo.OrderOfCoordinatesyxz)
                                                                                            CoordinateHelper.ConvertCoordinateFromLatAndLong(center.LatitudeOrY, orgPos.LatitudeOrY - center.LatitudeOrY, orgPos.LongitudeOrX - center.LongitudeOrX, out pos.LongitudeOrX, out pos.LatitudeOrY);
                                                                                        else
                                                                                            CoordinateHelper.ConvertCoordinateFromLatAndLong(center.LatitudeOrY, orgPos.LatitudeOrY - center.LatitudeOrY, orgPos.LongitudeOrX - center.LongitudeOrX, out pos.LatitudeOrY, out pos.LongitudeOrX);
                                                                                        break;

                                                                                    case CoordinateSystemEnum.UTM:
                                                                                        // UTM output is computed per position, so positions
                                                                                        // keep their own zone in ZoneAndBand.
                                                                                        utmInfo = CoordinateHelper.ConvertLLToUTM(orgPos.LatitudeOrY, orgPos.LongitudeOrX);
                                                                                        if (combineInfo.OrderOfCoordinatesyxz)
                                                                                        {
                                                                                            pos.LatitudeOrY = utmInfo.Easting;
                                                                                            pos.LongitudeOrX = utmInfo.Northing;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            pos.LatitudeOrY = utmInfo.Northing;
                                                                                            pos.LongitudeOrX = utmInfo.Easting;
                                                                                        }
                                                                                        pos.AltitudeOrZ = orgPos.AltitudeOrZ;
                                                                                        pos.ZoneAndBand = utmInfo.ZoneAndBand;
                                                                                        break;
                                                                                }

                                                                                coordinateData.CoordinateTraceList.Add(pos);
                                                                            }
                                                                            break;
                                                                        }

                                                                    case PositioningSystemEnum.TotalStation:
                                                                        {
                                                                            // Check if the coordinates need to be converted to the reference {0} total station index
                                                                            if (x.TotalStationSetupIndex != referenceTotalStationPositionIndex)
                                                                            {
                                                                                if (totalStationSetups.CanConversionBeDoneBetweenSetups(x.TotalStationSetupIndex, referenceTotalStationPositionIndex, out localError))
                                                                                {
                                                                                    // Transform each trace position
                                                                                    for (int i = 0; i < calculatedCoordinateListAndProperties.CoordinateTraceList.Count; i++)
                                                                                    {
                                                                                        var pos = ToPosition3D(calculatedCoordinateListAndProperties.CoordinateTraceList[i]);
                                                                                        pos = totalStationSetups.TransformPositionBetweenTotalStationSetups(pos, x.TotalStationSetupIndex, referenceTotalStationPositionIndex);
                                                                                        coordinateData.CoordinateTraceList.Add(calculatedCoordinateListAndProperties.CoordinateTraceList[i]);
                                                                                        // The transformed X, Y and Z go into the entry added
                                                                                        // just above, swapped when yxz is set.
                                                                                        coordinateData.CoordinateTraceList[i].AltitudeOrZ = pos.Z;
                                                                                        if (combineInfo.OrderOfCoordinatesyxz)
                                                                                        {
                                                                                            coordinateData.CoordinateTraceList[i].LongitudeOrX = pos.Y;
                                                                                            coordinateData.CoordinateTraceList[i].LatitudeOrY = pos.X;
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            coordinateData.CoordinateTraceList[i].LongitudeOrX = pos.X;
                                                                                            coordinateData.CoordinateTraceList[i].LatitudeOrY = pos.Y;
                                                                                        }
                                                                                    }

                                                                                    // Positions now belong to the reference setup, so
                                                                                    // that index is written with them.
                                                                                    tsIndex = referenceTotalStationPositionIndex;
                                                                                }
                                                                                else
                                                                                {
                                                                                    localError = String.Format("Conversion of coordinates for swath {0} cannot be done since it doesn't share two common reference point with the reference swath", x.SwathNumber);
                                                                                    Logger.WriteLog(LogLevelEnum.Warning, localError);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                // No transformation is needed cause this swath is the one 
                                                                                coordinateData = calculatedCoordinateListAndProperties;

                                                                                if (combineInfo.OrderOfCoordinatesyxz)
                                                                                {
                                                                                    for (int i = 0; i < coordinateData.CoordinateTraceList.Count; i++)
                                                                                    {
                                                                                        var swap = coordinateData.CoordinateTraceList[i].LatitudeOrY;
                                                                                        coordinateData.CoordinateTraceList[i].LatitudeOrY = coordinateData.CoordinateTraceList[i].LongitudeOrX;
                                                                                        coordinateData.CoordinateTraceList[i].LongitudeOrX = swap;
                                                                                    }
                                                                                }
                                                                            }

                                                                            break;
                                                                        }
                                                                }

                                                                // An average distance of 0 is logged as an error but
                                                                // does not stop the swath.
                                                                coordinateData.AverageDistanceBetweenEachTrace = calculatedCoordinateListAndProperties.AverageDistanceBetweenEachTrace;
                                                                if(coordinateData.AverageDistanceBetweenEachTrace == 0)
                                                                    Logger.WriteLog(LogLevelEnum.Error, $"Combined file for swath {x.SwathNumber}. average distance between points is 0!. Number of points_{(coordinateData.CoordinateTraceList == null ? 0 : coordinateData.CoordinateTraceList.Count)}");


                                                                DataManager.WriteCombinedPositionData(x.SwathNumber, tsIndex, coordinateData, coordinateZone, out localError);
                                                                // The last written position's trace becomes the
                                                                // limit for the trace data of step 2.
                                                                maxTraceNumberToUse = coordinateData.CoordinateTraceList[coordinateData.CoordinateTraceList.Count - 1].TraceNumber;
                                                            }
                                                            break;

                                                        case 1:
                                                            if (combineInfo.AdjustPositionAmount != PointF.Empty)
                                                            {
                                                                foreach (var channelData in Channels)
                                                                {
                                                                    channelData.XOffset += combineInfo.AdjustPositionAmount.X;
                                                                    channelData.YOffset += combineInfo.AdjustPositionAmount.Y;
                                                                }
                                                            }

                                                            // The header carries the average trace distance and
                                                            // the swath's own pole height.
                                                            DataManager.WriteCombinedData(CombinedDataTypeEnum.Header, Channels, x.SwathNumber, combineData, coordinateData == null ? 0 : coordinateData.AverageDistanceBetweenEachTrace, positionPoleHeightForSwath, out localError);
                                                            break;

                                                        case 2:
                                                            // Trace data covers the first to the last written
                                                            // position: positions for traces 5..98 give start 5
                                                            // and end 98.
                                                            combineData.StartTrace = 1;
                                                            combineData.EndTrace = maxTraceNumberToUse;

                                                            if (coordinateData != null)
                                                            {
                                                                combineData.StartTrace = coordinateData.CoordinateTraceList[0].TraceNumber;
                                                                combineData.EndTrace = coordinateData.CoordinateTraceList[coordinateData.CoordinateTraceList.Count - 1].TraceNumber;
                                                            }

                                                            DataManager.WriteCombinedData(CombinedDataTypeEnum.TraceData, Channels, x.SwathNumber, combineData, 0, positionPoleHeightForSwath, out localError);
                                                            break;

                                                        case 3:
                                                            // Trace and time data needs no combine information.
                                                            DataManager.WriteCombinedData(CombinedDataTypeEnum.TraceAndTimeData, Channels, x.SwathNumber, null, 0, positionPoleHeightForSwath, out localError);
                                                            break;

                                                        case 4:
                                                            {
                                                                var traceMarkers = DataManager.ReadMarkers(x.SwathNumber);
                                                                if (traceMarkers != null && traceMarkers.Count > 0)
                                                                {
                                                                    foreach (var traceMarker in traceMarkers)
                                                                    {
                                                                        // Each marker takes the first position at or after
                                                                        // its trace. A marker past the last position finds
                                                                        // none and is dropped.
                                                                        var posTraceNumberIndex = coordinateData.CoordinateTraceList.FindIndex(o => o.TraceNumber >= traceMarker.TraceNumber);
                                                                        if (posTraceNumberIndex >= 0)
                                                                        {
                                                                            CoordinateTraceInfo pos;
                                                                            CoordinateTraceInfo posCurrent = coordinateData.CoordinateTraceList[posTraceNumberIndex];
                                                                            if (coordinateData.CoordinateTraceList[posTraceNumberIndex].TraceNumber == traceMarker.TraceNumber)
                                                                                pos = posCurrent;
                                                                            else
                                                                            {
                                                                                // A marker before the first position has no earlier
                                                                                // position to interpolate from and is dropped as
                                                                                // well.
                                                                                if (posTraceNumberIndex > 0)
                                                                                {
                                                                                    pos = coordinateData.CoordinateTraceList[posTraceNumberIndex - 1];
                                                                                    var traceCountBetweenMarkerAndTrace = (posCurrent.TraceNumber - pos.TraceNumber);

                                                                                    var newPos = new CoordinateTraceInfo();

                                                                                    var diff = posCurrent.LatitudeOrY - pos.LatitudeOrY;
                                                                                    // For example, positions at traces 10 and 20 with Y
                                                                                    // 0 and 10, and a marker at trace 15, give 0 +
                                                                                    // 10/10·5 = 5.
                                                                                    newPos.LatitudeOrY = pos.LatitudeOrY + (diff / traceCountBetweenMarkerAndTrace * (traceMarker.TraceNumber - pos.TraceNumber));

                                                                                    diff = posCurrent.LongitudeOrX - pos.LongitudeOrX;
                                                                                    newPos.LongitudeOrX = pos.LongitudeOrX + (diff / traceCountBetweenMarkerAndTrace * (traceMarker.TraceNumber - pos.TraceNumber));

                                                                                    diff = posCurrent.AltitudeOrZ - pos.AltitudeOrZ;
                                                                                    newPos.AltitudeOrZ = pos.AltitudeOrZ + (diff / traceCountBetweenMarkerAndTrace * (traceMarker.TraceNumber - pos.TraceNumber));
                                                                                    pos = newPos;
                                                                                }
                                                                                else
                                                                                    pos = null;
                                                                            }

                                                                            if (pos != null)
                                                                            {
                                                                                if (markers == null)
                                                                                    markers = new List<MapObject>();

                                                                                markers.Add(new MapObject(Constants.MapObjectFeatureCodeForMarkers, Constants.MapObjectFeatureCodeForMarkers)
                                                                                {
                                                                                    // Only one marker is ever in every mapobject:
                                                                                    Positions = new List<Position3D>() { ToPosition3D(pos) }
                                                                                });
                                                                            }
                                                                        }
                                                                    }

                                                                    // The swath's markers, or null when none could be
                                                                    // placed, travel back to the caller as this worker's
                                                                    // return value.
                                                                    swathResult.ReturnValue = markers;
                                                                }

                                                                break;
                                                            }

                                                        default:
                                                            currentWorkNumber = -1;
                                                            break;
                                                    }

                                                    if (currentWorkNumber >= 0)
                                                        currentWorkNumber++;

                                                    if (!string.IsNullOrEmpty(localError))
                                                        break;
                                                } while (currentWorkNumber >= 0);
                                            }
                                            else
                                            {
                                                // Errors from opening or pre-processing are logged
                                                // as warnings with the swath number, and the swath
                                                // is left out of the combined files.
                                                localError = string.Format("In swath {0}:{1}\n{2}", x.SwathNumber, localError, "Swath is not created in combined files!");
                                                Logger.WriteLog(LogLevelEnum.Warning, localError);
                                            }
                                        }

                                        // The swath number is added again, so each message in the
                                        // joined result names its swath.
                                        if (!string.IsNullOrEmpty(localError))
                                            localError = String.Format("Swath {0}:{1}", x.SwathNumber, localError);

                                        if (!string.IsNullOrEmpty(localError))
                                            swathResult.SetError(ErrorCodesCommonEnum.GenericError, localError);
                                    }
                                }


                                // Called on the worker for every swath, used or not, so progress
                                // can count all of them.
                                if (callbackForEachSwath != null)
                                    callbackForEachSwath(swathResult);

                                return swathResult;
                            });

                            await task;

                            string mapObjectError = null;

                            // Map objects are written only when the project has some or the
                            // workers returned something. The return value is read as a list with
                            // one entry per swath.
                            if (MapObjects.Count > 0 || (task.Result.ReturnValue != null && ((List<object>)task.Result.ReturnValue).Count > 0))
                            {
                                MapObjectList mapObjectList = null;
                                // The conversion below works on what Clone returns, or on a new
                                // empty list.
                                if (MapObjects != null && MapObjects.Count > 0)
                                    mapObjectList = (MapObjectList)MapObjects.Clone();
                                else
                                    mapObjectList = new MapObjectList();

                                switch (PositioningSystem)
                                {
                                    // GPS map objects get the same conversion as swath positions,
                                    // so both line up in the output.
                                    case PositioningSystemEnum.GPS:

                                        switch (combineInfo.OutputPositionSystem)
                                        {
                                            case CoordinateSystemEnum.CartesianCoordinates:
                                                foreach (var mapObject in mapObjectList.TheList)
                                                {
                                                    for (int i = 0; i < mapObject.Positions.Count; i++)
                                                    {
                                                        // Relative to the same shared center as the swath
                                                        // positions.
                                                        if (combineInfo.OrderOfCoordinatesyxz)
                                                            CoordinateHelper.ConvertCoordinateFromLatAndLong(center.LatitudeOrY, mapObject.Positions[i].Y - center.LatitudeOrY, mapObject.Positions[i].X - center.LongitudeOrX, out mapObject.Positions[i].X, out mapObject.Positions[i].Y);
                                                        else
                                                            CoordinateHelper.ConvertCoordinateFromLatAndLong(center.LatitudeOrY, mapObject.Positions[i].Y - center.LatitudeOrY, mapObject.Positions[i].X - center.LongitudeOrX, out mapObject.Positions[i].Y, out mapObject.Positions[i].X);
                                                    }
                                                }
                                                break;
                                            case CoordinateSystemEnum.UTM:
                                                foreach (var mapObject in mapObjectList.TheList)
                                                {
                                                    for (int i = 0; i < mapObject.Positions.Count; i++)
                                                    {
                                                        var utmInfo = CoordinateHelper.ConvertLLToUTM(mapObject.Positions[i].Y, mapObject.Positions[i].X);
                                                        if (combineInfo.OrderOfCoordinatesyxz)
                                                        {
                                                            mapObject.Positions[i].X = utmInfo.Northing;
                                                            mapObject.Positions[i].Y = utmInfo.Easting;
                                                        }
                                                        else
                                                        {
                                                            mapObject.Positions[i].X = utmInfo.Easting;
                                                            mapObject.Positions[i].Y = utmInfo.Northing;
                                                        }

                                                        mapObject.Positions[i].Z = mapObject.Positions[i].Z;
                                                    }
                                                }

                                                break;
                                        }
                                        break;

                                    case PositioningSystemEnum.TotalStation:
                                        foreach (var mapObject in mapObjectList.TheList)
                                        {
                                            // A negative setup index is reported and replaced by
                                            // 0, and the object is still converted.
                                            if (mapObject.TotalStationSetupIndex < 0)
                                            {
                                                mapObjectError += $"A total station setup index of {mapObject.TotalStationSetupIndex} is invalid for map object {mapObject.ObjectName}! First index will be used.\n";
                                                mapObject.TotalStationSetupIndex = 0;
                                            }

                                            // Objects from another setup are transformed into the
                                            // reference setup. Objects that cannot be related keep
                                            // their positions and only add a warning.
                                            if (mapObject.TotalStationSetupIndex != referenceTotalStationPositionIndex)
                                            {
                                                string warning;
                                                if (totalStationSetups.CanConversionBeDoneBetweenSetups(mapObject.TotalStationSetupIndex, referenceTotalStationPositionIndex, out warning))
                                                {
                                                     // Transform each trace position
                                                     for (int i = 0; i < mapObject.Positions.Count; i++)
                                                    {
                                                        var pos = new Position3D(mapObject.Positions[i]);
                                                        pos = totalStationSetups.TransformPositionBetweenTotalStationSetups(pos, mapObject.TotalStationSetupIndex, referenceTotalStationPositionIndex);
                                                        mapObject.Positions[i] = pos;
                                                        if (combineInfo.OrderOfCoordinatesyxz)
                                                        {
                                                            var swap = pos.X;
                                                            pos.X = pos.Y;
                                                            pos.Y = swap;
                                                        }
                                                    }

                                                    if (!string.IsNullOrEmpty(warning))
                                                        mapObjectError += $"Map object {mapObject.ObjectName} warning: {warning}\n";
                                                }
                                                else if (!string.IsNullOrEmpty(warning))
                                                    mapObjectError += $"Map object {mapObject.ObjectName} warning: {warning}\n";
                                            }
                                            else if (combineInfo.OrderOfCoordinatesyxz)
                                            {
                                                // An object on the reference setup needs no
                                                // transform, only the swap the swath positions
                                                // get.
                                                for (int i = 0; i < mapObject.Positions.Count; i++)
                                                {
                                                    var swap = mapObject.Positions[i].X;
                                                    mapObject.Positions[i].X = mapObject.Positions[i].Y;
                                                    mapObject.Positions[i].Y = swap;
                                                }
                                            }
                                        }
                                        break;
                                }

                                // Each swath's return value must be a list to be taken; each entry
                                // is cast to a list of marker map objects.
                                if (task.Result.ReturnValue != null && ((object)task.Result.ReturnValue).GetType().IsGenericType && ((List<object>)task.Result.ReturnValue).Count > 0)
                                {
                                    // Markers are taken from the swath positions, which are in the
                                    // output system already, so they join after the conversion.
                                    // Marker map objects need a definition. It is added to the
                                    // shared list the first time markers are combined.
                                    var mapObjectDefForMarkers = CoreService.DefinedMapObjects.SingleOrDefault(o => o.FeatureCode == Constants.MapObjectFeatureCodeForMarkers);
                                    if (mapObjectDefForMarkers == null)
                                    {
                                        mapObjectDefForMarkers = new MapObjectDefinition(Constants.MapObjectFeatureCodeForMarkers, MapObjectTypeEnum.Point);
                                        CoreService.DefinedMapObjects.Add(mapObjectDefForMarkers);
                                    }

                                    // Markers of all swaths are added after the conversion, so
                                    // they are not converted twice.
                                    foreach (var list in (List<object>)task.Result.ReturnValue)
                                        foreach (var item in (List<MapObject>)list)
                                            mapObjectList.AddObject(item);
                                }

                                // All map objects and markers are written in one call.
                                DataManager.WriteObjectFeatures(mapObjectList, true, out resError);
                            }

                            // The joined worker result decides success; its error text replaces
                            // what was collected before.
                            resError = task.Result.Error;
                            resSuccess = task.Result.IsError ? SuccessEnum.Error : SuccessEnum.Ok;

                            // Map object warnings are appended and turn an Ok result into Warning.
                            if (!string.IsNullOrEmpty(mapObjectError))
                            {
                                resError += mapObjectError;
                                if (resSuccess == SuccessEnum.Ok)
                                    resSuccess = SuccessEnum.Warning;
                            }
                        }
                    }

                    // Logged with the project name, worded as warning or error by the current
                    // level.
                    if (!string.IsNullOrEmpty(resError))
                    {
                        if (resSuccess == SuccessEnum.Warning)
                            resError = String.Format("Combined data creation warning for project {0}; {1}", Name, resError);
                        else
                            resError = String.Format("Combined data creation error for project {0}; {1}", Name, resError);
                        Logger.WriteLog(LogLevelEnum.Error, resError);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception during combining becomes an error with its message.
                    resError = String.Format("Error during combined data creation:{0}", ex.Message);
                    Logger.WriteLog(LogLevelEnum.Error, resError, ex);
                }
            }

            // Warning stays; otherwise any error text means Error and none means Ok.
            if (resSuccess != SuccessEnum.Warning)
                resSuccess = string.IsNullOrEmpty(resError) ? SuccessEnum.Ok : SuccessEnum.Error;

            var resStatus = new ResultStatus();
            // Ok returns a ResultStatus without error set.
            if (resSuccess == SuccessEnum.Error)
                resStatus.SetError(ErrorCodesCommonEnum.GenericError, resError);
            else if (resSuccess == SuccessEnum.Warning)
                resStatus.SetError(ErrorCodesCommonEnum.GenericWarning, resError);

            return resStatus;
        }

        /// <summary>
        /// Removes the last map object and saves the rest. The list must not be empty, because
        /// RemoveAt(-1) throws.
        /// </summary>
        public bool DeleteMapObject(out string error)
        {
            error = null;
            MapObjects.TheList.RemoveAt(MapObjects.TheList.Count - 1);

            // A save failure is logged and makes the result false; the removal is not undone.
            if (!DataManager.WriteObjectFeatures(MapObjects, false, out error))
                Logger.WriteLog(LogLevelEnum.Error, error);

            return string.IsNullOrEmpty(error);
        }

        public bool DeleteSwath(List<ISwath> swathsToDelete, out string error)
        {
            // Success means the data manager left the error empty.
            error = null;
            DataManager.DeleteSwath(swathsToDelete, out error);
            return string.IsNullOrEmpty(error);
        }

        public bool DoesCombinedDataAlreadyExist(string combinedDirectory)
        {
            // Asks the data manager whether that directory already has combined files.
            return DataManager.DoesCombinedDirectoryExistWithFiles(combinedDirectory);
        }

        public IChannelData GetChannelData(int channelIndex) => GetChannelDataInternal(channelIndex);

        /// <summary>
        /// Null when there are no channels; otherwise the index goes straight to the list.
        /// </summary>
        public ChannelData GetChannelDataInternal(int channelIndex)
        {
            if (ChannelDataList == null || ChannelDataList.Count == 0)
                return null;

            return ChannelDataList[channelIndex];
        }

        /// <summary>
        /// ToList builds a new list on each call, so callers cannot add to or remove from
        /// ChannelDataList through it.
        /// </summary>
        public IList<IChannelData> GetChannels()
        {
            if (ChannelDataList != null)
                return ChannelDataList.ToList<IChannelData>();
            else
                return null;
        }

        public long GetCombinedBinaryDataSize(string combinedPath, List<int> swaths)
        {
            return DataManager.GetCombinedBinaryDataSize(combinedPath, swaths);
        }

        /// <summary>
        /// Returns the positions from startIndex to the end, so a caller can fetch only new ones:
        /// 10 positions with startIndex 7 give 3. The result is null for another positioning
        /// system, for no list, or when startIndex is not below the count.
        /// </summary>
        public List<IPosData> GetCoordinatesForCurrentSwathGps(int startIndex)
        {
            if (PositioningSystem == PositioningSystemEnum.GPS && CoordinatesGpsForCurrentSwath != null && startIndex < CoordinatesGpsForCurrentSwath.Count && startIndex >= 0)
                return CoordinatesGpsForCurrentSwath.GetRange(startIndex, CoordinatesGpsForCurrentSwath.Count - startIndex);

            return null;
        }

        /// <summary>
        /// Same rules as the GPS version, for total station positions.
        /// </summary>
        public List<IPosData> GetCoordinatesForCurrentSwathTotalStation(int startIndex)
        {
            if (PositioningSystem == PositioningSystemEnum.TotalStation && CoordinatesTotalStationForCurrentSwath != null && startIndex < CoordinatesTotalStationForCurrentSwath.Count && startIndex >= 0)
                return CoordinatesTotalStationForCurrentSwath.GetRange(startIndex, CoordinatesTotalStationForCurrentSwath.Count - startIndex);

            return null;
        }

        /// <summary>
        /// Uses only the part after the last path separator. A path without one is returned as is.
        /// </summary>
        public static string GetProjectNameFromDirectoryName(string directoryName)
        {
            // Looks for both separator kinds: "data/field1" and "data\field1" give "field1", and a
            // trailing separator gives an empty name.
            var index = directoryName.LastIndexOfAny(new[] { '\\', '/' });
            if (index >= 0)
                return directoryName.Substring(index + 1, directoryName.Length - index - 1);

            return directoryName;
        }

        /// <summary>
        /// Finds the receiver whose channel range [start, start + InternalChannels) contains the
        /// channel index.
        /// </summary>
        public ReceiverInfo GetReceiverForChannel(int channelIndex)
        {
            // A receiver starting at 4 with 4 channels owns indexes 4 to 7, so index 5 finds it.
            // No match, or a negative index, gives null.
            if (channelIndex >= 0)
                return (ReceiverInfo)Receivers.Where(o => o.Status.StartIndexForChannelData <= channelIndex && o.InternalChannels + o.Status.StartIndexForChannelData > channelIndex).FirstOrDefault();

            return null;
        }

        public SwathInfo GetSwathInfo(int swathNumber)
        {
            // The error from the data manager is discarded; callers only see its return value.
            return DataManager.GetSwathInfo(swathNumber, out var error);
        }

        public List<ISwath> GetSwaths(int swathNumber, bool readSwathInfo = false)
        {
            // Null without a data manager.
            if (DataManager != null)
                return DataManager.GetSwaths(swathNumber, readSwathInfo)?.ToList<ISwath>();

            return null;
        }

        /// <summary>
        /// Turns the zero-based range into one-based trace numbers: 0..9 asks for traces 1..10. The
        /// trace error is passed out, and failure or no traces gives null.
        /// </summary>
        public List<ITraceData> GetTraceData(int channelIndex, int startIndex, int endIndex, out string error)
        {
            error = null;
            var traces = ChannelDataList[channelIndex].GetTraces((uint)startIndex + 1, (uint)endIndex + 1);
            error = traces.Error;
            if (traces.IsSuccess && traces.ReturnValue != null)
                return new List<ITraceData>(traces.ReturnValue);

            return null;
        }

        public void MeasureStopped()
        {
            // Stop time is taken here, not in CloseMeasure.
            ProjectStatus.StopTimeForCurrentSwath = DateTime.Now;
            ProjectStatus.MeasureOngoing = false;
        }

        public void MeasureStarted()
        {
            ProjectStatus.MeasureOngoing = true;
        }

        public List<CoordinateTraceInfo> OpenCoordinateAndTraceInfoForSwath(int swathNumber, out int totalStationPositionIndex, out string error)
        {
            return DataManager.OpenCoordinateAndTraceInfo(swathNumber, out totalStationPositionIndex, out error, false, true);
        }

        /// <summary>
        /// Open swath
        /// </summary>
        /// <param name="swath">Swath number to open</param>
        /// <param name="updateCurrentSwath">True = for active project; false = opening a swath of a project shown for information, but not assigned as the current project</param>
        /// <returns>Error code and message when the swath could not be opened</returns>
        public ResultStatus OpenSwath(int swath, bool updateCurrentSwath = true)
        {
            // Opens a swath's stored channels and makes them the project's channel data.
            var res = new ResultStatus();
            if (updateCurrentSwath)
                ProjectStatus.Swath = swath;

            // The receiver list is cleared before opening and stays empty even when the swath
            // fails to open.
            Receivers.Clear();

            var channelDataOpenedForReceivers = DataManager.OpenSwath(swath, out var positionPoleHeightForSwath, out var error);

            if (string.IsNullOrEmpty(error) && channelDataOpenedForReceivers != null)
            {
                // A new list replaces the old one, with its state callback bound to this project.
                ChannelDataList = new ChannelDataList(StateChangedForChannel);
                ChannelDataList.AddRange(channelDataOpenedForReceivers);
                // The swath's pole height is taken only when it becomes the current swath.
                if (updateCurrentSwath)
                    positionPoleHeight = positionPoleHeightForSwath;

                // A channel reporting 0 traces has the data manager check and correct the last
                // trace, using the soil velocity in ProjectStatus.
                if (channelDataOpenedForReceivers.Any(o => o.LastTracesNumber == 0))
                    DataManager.CheckAndCorrectLastTrace(swath, ProjectStatus.SoilVelocityInMetersPerMicrosecond);

                // Listeners are told only after ChannelDataList is replaced.
                ChannelsUpdatedEvent?.Invoke();
                NotifyPropertyChanged(nameof(ChannelCountForCurrentSwath));
            }
            else
                res.SetError(ErrorCodesCommonEnum.GenericError, error ?? string.Format("Swath {0} could not be opened.", swath));

            return res;
        }

        /// <summary>
        /// Opens the swath as the current swath; OpenSwathEvent tells the subscribers of the start
        /// (progress 0) and the end (progress 100) of the opening.
        /// </summary>
        public ResultStatus OpenSwathWithEventAsync(int swath)
        {
            // Runs on the caller's thread: both events wrap a synchronous OpenSwath, and they are
            // skipped when no event aggregator exists.
            _eventAggregator?.GetEvent<OpenSwathEvent>().Publish(new OpenSwathInfo(swath, 0));
            var res = OpenSwath(swath, true);
            _eventAggregator?.GetEvent<OpenSwathEvent>().Publish(new OpenSwathInfo(swath, 100));
            return res;
        }

        /// <summary>
        /// Sets up a new swath for measuring. It needs a data manager and, unless virtual, a master
        /// receiver. It leaves channels cleared, a new swath number created on disk, marker state
        /// reset, an empty position list for the positioning system, and the trigger factor in
        /// ProjectStatus. ChannelDataList must already exist, because it is enumerated.
        /// </summary>
        public bool PrepareForMeasure(int soilVelocity, bool writeGpsRaw, bool createTraceAndWheelTicksFile, bool virtalMode, out string error)
        {
            error = null;
            if (DataManager != null)
            {
                ProjectStatus.SoilVelocityInMetersPerMicrosecond = soilVelocity;

                // Clears channel and position data and resets the trace position to 1 before the
                // checks below.
                ClearData();
                if (virtalMode || Receivers.ArrayInformation.DoesMasterReceiverExist())
                {
                    for (int arrayIndex = 0; arrayIndex < Receivers.ArrayInformation.Count; arrayIndex++)
                    {
                        // Each array's internal GPS channel becomes the first channel of its
                        // master receiver; WriteData compares against this index.
                        var masterIndex = Receivers.ArrayInformation[arrayIndex].MasterReceiverIndex;
                        // An invalid master index leaves that array's earlier value in place.
                        if (masterIndex >= 0 && masterIndex < Receivers.Count)
                            Receivers.ArrayInformation[arrayIndex].InternalGpsChannelIndex = Receivers[masterIndex].Status.StartIndexForChannelData;
                    }
                    ProjectStatus.StartTimeForCurrentSwath = DateTime.Now;
                    foreach (var channelData in ChannelDataList)
                    {
                        channelData.DateCreated = ProjectStatus.StartTimeForCurrentSwath;
                        channelData.ClearData();
                    }
                    // MinValue marks the swath as not stopped yet, until MeasureStopped sets the
                    // real time.
                    ProjectStatus.StopTimeForCurrentSwath = DateTime.MinValue;

                    // The swath is created only when a number could be obtained; the error from
                    // either step ends in the result.
                    ProjectStatus.Swath = DataManager.GetNextSwathNumber(out error);
                    if (string.IsNullOrEmpty(error))
                        DataManager.CreateSwath(soilVelocity, ProjectStatus.Swath, writeGpsRaw, createTraceAndWheelTicksFile, out error);
                    // Marker positions and the written-marker count restart with the new swath,
                    // but Markers itself is kept.
                    CoordinatesMarkersForCurrentSwath.Clear();
                    lastWrittenMarkerIndex = 0;

                    CalculateArraySizeAndPosition();

                    // Only the list of the active system is created or cleared. The other list
                    // keeps its old contents or stays null.
                    switch (PositioningSystem)
                    {
                        case PositioningSystemEnum.TotalStation:
                            if (CoordinatesTotalStationForCurrentSwath != null)
                                CoordinatesTotalStationForCurrentSwath.Clear();
                            else
                                CoordinatesTotalStationForCurrentSwath = new List<IPosData>();
                            break;

                        case PositioningSystemEnum.GPS:
                            if (CoordinatesGpsForCurrentSwath != null)
                                CoordinatesGpsForCurrentSwath.Clear();
                            else
                                CoordinatesGpsForCurrentSwath = new List<IPosData>();
                            break;
                    }

                    switch (triggerSourceType)
                    {
                        case TriggerSourceEnum.Time:
                            // Time trigger: each trace step stands for the interval in seconds.
                            ProjectStatus.FactorBetweenTraceNumberAndTriggerUnit = triggerIntervalTime;
                            break;

                        case TriggerSourceEnum.Wheel:
                            // Wheel trigger: each trace step stands for the trigger distance,
                            // expressed in the project's unit system.
                            ProjectStatus.FactorBetweenTraceNumberAndTriggerUnit = Utility.ConvertToMeterOrFeetFromMeters(UnitSystem, triggerDistanceInMetersForWheel);
                            break;
                    }
                }
                else
                    error = string.Format("No master receiver does exist in the array.");
            }
            else
                error = $"There is no project data manager attached, which is responsioble to store and handle received data. Attach a data manager to the project prior to start a measure!\n";

            // Failures are logged as warnings and return false; the steps already done are not
            // rolled back.
            if (!string.IsNullOrEmpty(error))
                Logger.WriteLog(LogLevelEnum.Warning, error);

            return string.IsNullOrEmpty(error);
        }

        public void Reload()
        {
            string error;
            // The read error is dropped; listeners are told even when the read failed.
            TotalStationSetups = DataManager.ReadTotalStationSetups(out error);
            NotifyPropertyChanged(nameof(TotalStationSetups));
        }

        public void SetChannelState(int channelIndex, ChannelStatusEnum state)
        {
            // The list reports the change back through StateChangedForChannel, which raises
            // ChannelStateChangedEvent.
            ChannelDataList.SetState(channelIndex, state);
        }

        public void SetDataManager(IProjectDataManager dataManager)
        {
            // Links both ways: the manager gets this project as its Project. Passing null detaches
            // the project but leaves the manager's Project unchanged.
            DataManager = dataManager;
            if (DataManager != null)
                DataManager.Project = this;
        }

        /// <summary>
        /// Stores defaults for AssignDefaultPropertyValues. Only the unit system takes effect at
        /// once; other settings change only when defaults are assigned.
        /// </summary>
        public void SetDefaultPropertyValues(ushort samples, double triggerDistanceForWheel, Guid channelConfigurationId, Guid wheelId, UnitSystemEnum unitSystem)
        {
            if (DefaultPropertyValues == null)
                DefaultPropertyValues = new DefaultProperties();

            DefaultPropertyValues.NumberOfSample = samples;
            DefaultPropertyValues.TriggerDistanceInMetersForWheel = triggerDistanceForWheel;
            DefaultPropertyValues.ChannelConfigurationId = channelConfigurationId;
            DefaultPropertyValues.WheelConfigurationId = wheelId;
            DefaultPropertyValues.UnitSystem = unitSystem;
            UnitSystem = unitSystem;

            // The real wheel distance is recomputed only while it is unset (NaN) or 0.
            if (double.IsNaN(ProjectStatus.RealTriggerDistanceInMetersForWheel) || ProjectStatus.RealTriggerDistanceInMetersForWheel == 0)
                CalculateAndSetRealWheelTriggerDistance();
        }

        /// <summary>
        /// Names the most recent map object and saves all map objects. The list must not be empty.
        /// </summary>
        public void SetMapObjectNameForLastMapObject(string name)
        {
            MapObjects.TheList[MapObjects.TheList.Count - 1].ObjectName = name;

            string localError;
            if (!DataManager.WriteObjectFeatures(MapObjects, false, out localError))
                Logger.WriteLog(LogLevelEnum.Error, localError);
        }

        /// <summary>
        /// Opens a project directory, creating it when its parent exists, and reads its settings
        /// through the data manager. A null directory closes the project. Channel data is rebuilt
        /// from the receivers at the end whenever it is missing.
        /// </summary>
        public ResultStatus SetProjectDirectory(string directory, bool assignDefaultValuesPriorToRead)
        {
            string error = null;
            var sucess = SuccessEnum.Ok;

            if (SettingsSource == SettingsSourceEnum.None)
                SettingsSource = SettingsSourceEnum.LastPropertiesUsed;

            // Handedness goes back to NA, so it is decided again when total station positioning is
            // set.
            CoordinateOrientationForTotalStation = CoordinateOrientationForTotalStationEnum.NA;

            // A null directory closes the project.
            if (directory == null)
                ProjectDirectory = null;
            else
            {
                // Channels of the previous project are dropped before anything is read.
                ChannelDataList = null;

                if (!System.IO.Directory.Exists(directory))
                {
                    string fullDirectory = null;
                    try
                    {
                        // GetFullPath throws ArgumentException for an invalid path. That case is
                        // handled by the "Directory is not valid" message below.
                        fullDirectory = System.IO.Path.GetFullPath(directory);
                    }
                    catch (System.ArgumentException)
                    {
                        // Do not do anything. Just leave it to the error message below
                        fullDirectory = null;
                    }
                    catch (Exception ex)
                    {
                        error = string.Format("Could not create project directory {0}. Error:{1}", directory, ex.Message);
                        Logger.WriteLog(LogLevelEnum.Error, error, ex);
                        fullDirectory = null;
                    }

                    if (!string.IsNullOrEmpty(fullDirectory))
                    {
                        // Only the last level is created: "a/b/new" is created when "a/b" exists,
                        // and a missing "a/b" gives an error.
                        var parentDirectory = System.IO.Path.GetDirectoryName(directory);
                        if (System.IO.Directory.Exists(parentDirectory))
                        {
                            System.IO.Directory.CreateDirectory(directory);
                            ProjectDirectory = directory;
                        }
                        else
                            error = string.Format("Parent directory {0} doesn't exist. Select a path where parent directory exist!", parentDirectory);
                    }
                    else if (string.IsNullOrEmpty(error))
                        error = string.Format("Directory is not valid!", directory);
                }

                // A directory that already existed becomes the project directory only here, so
                // without a data manager the project keeps its earlier directory.
                if (System.IO.Directory.Exists(directory) && DataManager != null)
                {
                    ProjectDirectory = directory;

                    // A name found in the existing data replaces the one derived from the
                    // directory name.
                    var projectName = DataManager.ProjectNameFromExistingData;
                    if (!string.IsNullOrEmpty(projectName))
                        Name = projectName;

                    var readResult = DataManager.ReadProjectSettings(null, assignDefaultValuesPriorToRead);
                    error = readResult.Error;
                    // No files to read (a new project) is a warning, not a failed read.
                    sucess = readResult.IsError ? SuccessEnum.Error : readResult.ErrorCode == (int)SettingsReadCodesEnum.NoFilesToRead ? SuccessEnum.OkButEmpty : readResult.IsWarning ? SuccessEnum.Warning : SuccessEnum.Ok;
                    switch (sucess)
                    {
                        case SuccessEnum.Ok:
                        case SuccessEnum.NotAllPropertiesCouldBeRead:
                            // Only a read that returned Ok switches the settings source to the
                            // directory.
                            SettingsSource = SettingsSourceEnum.ProjectDirectory;

                            // Make sure that the ChannelconfigurationList (DefinedChannelConfigurations) contains the latest channel configuration
                            if (channelConfiguration != null)
                            {
                                // A configuration read from the project that is not in the shared
                                // library is added to it, named after the project when it has no
                                // name.
                                var channelConfigurationInTheLibray = CoreService.DefinedChannelConfigurations.Where(o => o.Id == channelConfiguration.Id).FirstOrDefault();
                                if (channelConfigurationInTheLibray == null)
                                {
                                    if (String.IsNullOrEmpty(channelConfiguration.Name))
                                        channelConfiguration.Name = string.Format("{0}_channels", Name);

                                    CoreService.DefinedChannelConfigurations.Add(channelConfiguration);
                                }
                            }
                            break;
                    }

                    // Setups are read in every case; their error is appended to the settings
                    // error.
                    TotalStationSetups = DataManager.ReadTotalStationSetups(out var setupError);
                    NotifyPropertyChanged(nameof(TotalStationSetups));
                    if (!string.IsNullOrEmpty(setupError))
                        error += setupError;
                    // Recomputed with the configuration just read.
                    CalculateArraySizeAndPosition();
                }
            }

            // Runs even when opening failed, so existing receivers always get channel data.
            if (ChannelDataList == null && Receivers.Count > 0)
                CreateChannelDataForReceivers();

            var res = new ResultStatus();
            // Any error text makes the result fail; it is flagged as a warning only when the
            // settings read was a warning.
            if (!string.IsNullOrEmpty(error))
                res.SetError(sucess == SuccessEnum.Warning ? ErrorCodesCommonEnum.GenericWarning : ErrorCodesCommonEnum.GenericError, error);

            return res;
        }

        /// <summary>
        /// Records the test mode. For VirtualArrayAndStartMeasure it switches to a time trigger
        /// from parameters[3] in milliseconds (50 gives 0.05 s) and prepares a virtual measure with
        /// soil velocity 100, whose result is discarded.
        /// </summary>
        public void SetTestMode(TestModeEnum testMode, uint[] parameters)
        {
            TestMode = testMode;
            switch (testMode)
            {
                case TestModeEnum.VirtualArrayAndStartMeasure:
                    TriggerSourceType = TriggerSourceEnum.Time;
                    TriggerIntervalTime = (double)parameters[3] / 1000;
                    PrepareForMeasure(100, false, false, true, out _);
                    break;
            }
        }

        public void StoreGpsData(IPosData gpsData)
        {
            // Keeps the position without writing it. The list must have been created by
            // PrepareForMeasure.
            CoordinatesGpsForCurrentSwath.Add(gpsData);
        }

        /// <summary>
        /// Checks that a measure can start. Settings stored in the directory are read into a
        /// temporary project and compared with this one when earlier data exists. Then the channel
        /// configuration, trigger, master receiver, array and channel headers are checked. The
        /// first group of failures stops the later groups, and the result also sets
        /// CanMeasureStart.
        /// </summary>
        public ResultStatus VerifyBeforeMeasure(ReceiverConfigurationModeEnum receiverMode, bool allowMeasureWithoutPositioning, IFirmwareCheckerService firmwareCheckerService)
        {
            string message = null;
            // The temporary project has no data manager. Its constructor's SetDataManager(null)
            // therefore leaves the manager linked to this project.
            var projectCompareTo = new ProjectInfo(_logger, null, null);
            var readResult = DataManager.ReadProjectSettings(projectCompareTo, true);
            message = readResult.Error;
            // The first non-null channel header read, or null when none was read.
            var cnannelHeaderData = readResult.ReturnValue?.FirstOrDefault(o => o != null);
            var sucess = readResult.IsError ? SuccessEnum.Error : readResult.ErrorCode == (int)SettingsReadCodesEnum.NoFilesToRead ? SuccessEnum.OkButEmpty : readResult.IsWarning ? SuccessEnum.Warning : SuccessEnum.Ok;
            if (sucess != SuccessEnum.Error)
            {
                var verifyError = "";
                // Comparisons run only when the stored settings were read fully; a new project (no
                // files) or a warning skips them.
                if (sucess != SuccessEnum.OkButEmpty && sucess != SuccessEnum.Warning)
                { // Only compare if last measure data exist
                    // GPS must be usable (Ok or OkButLostSignal) unless positioning is None or
                    // measuring without positioning is allowed.
                    if (positioningSystem != PositioningSystemEnum.None && !allowMeasureWithoutPositioning && ProjectStatus.InternalGpsState != InternalGpsStateEnum.Ok && ProjectStatus.InternalGpsState != InternalGpsStateEnum.OkButLostSignal)
                        verifyError += string.Format("No internal GPS found. Current internal GPS state:{0}\n", ProjectStatus.InternalGpsState);

                    if (projectCompareTo.Samples != Samples)
                        verifyError += string.Format("Non-matching number of samples! Number of samples for this project is {0}, while the number of samples for project in the current directory is {1}.\n", Samples, projectCompareTo.Samples);

                    if (cnannelHeaderData.ChannelCount != ChannelCountForCurrentSwath)
                        verifyError += string.Format("Non-matching number of channels! Number of channels for this project is {0}, while the number of channels for project in the current directory is {1}.\n", ChannelCountForCurrentSwath, cnannelHeaderData.ChannelCount);

                    if (projectCompareTo.TriggerSourceType != TriggerSourceType)
                        verifyError += string.Format("Non-matching trigger source! This project has {0}, while trigger source for project in the current directory is {1}.\n", TriggerSourceType, projectCompareTo.TriggerSourceType);
                    else if (TriggerSourceType == TriggerSourceEnum.Time)
                    {
                        if (projectCompareTo.TriggerIntervalTime != TriggerIntervalTime)
                            verifyError += string.Format("Non-matching time interval! This project has {0}ms, while the project in the current directory has {1}ms.\n", TriggerIntervalTime * 1000, projectCompareTo.TriggerIntervalTime * 1000);
                    }

                    if (projectCompareTo.PositioningSystem != PositioningSystem)
                        verifyError += string.Format("Non-matching positioning system! This project has {0}, while current positioning system for project is {1}.\n", PositioningSystem, projectCompareTo.PositioningSystem);
                }

                // Later checks run only when the comparisons above found nothing.
                if (string.IsNullOrEmpty(verifyError))
                {
                    if (ChannelConfiguration == null)
                        verifyError += "There is no channel configuration selected. Select one for the project!\n";
                    else if (channelConfiguration.Count != ChannelDataList.Count && TestMode == TestModeEnum.None)
                        verifyError += string.Format("The channel configuration and detected receivers has a count mismatch, where selected channel configuration has {0} channels, and current detected receivers have {1}\n", channelConfiguration.Count, ChannelDataList.Count);

                    switch (TriggerSourceType)
                    {
                        case TriggerSourceEnum.Time:
                            // The interval is rounded to whole milliseconds: 0.0004 s rounds to 0
                            // and fails.
                            if ((ushort)Math.Round(TriggerIntervalTime * 1000, 0) == 0)
                                verifyError += string.Format("Time trigger is selected, but time interval is set to 0! Change the time interval to above 0 and retry!\n");
                            break;

                        case TriggerSourceEnum.Wheel:
                            if (WheelConfiguration == null || wheelConfiguration.Id == Guid.Empty)
                                verifyError += string.Format("No valid wheel is selected for this project, and trigger type is set to wheel! Select a wheel and retry!\n");
                            else if (WheelConfiguration.Calibration * TriggerDistanceInMetersForWheel == 0)
                                verifyError += string.Format("Wheel {0} has an invalid calibration. Calibrate the wheel and retry!\n", WheelConfiguration.Name);
                            break;

                        default:
                            verifyError += string.Format("The trigger source for the project is invalid! Trigger source:{0}\n", TriggerSourceType);
                            break;
                    }

                    // Only the master of the first array is checked.
                    if (string.IsNullOrEmpty(verifyError) && Receivers.ArrayInformation.Count > 0 && Receivers.ArrayInformation[0].MasterReceiverIndex >= 0)
                    {
                        var master = Receivers[Receivers.ArrayInformation[0].MasterReceiverIndex];
                        if (triggerSourceType == TriggerSourceEnum.Wheel && !master.WheelConnector)
                            verifyError += "The set master receiver doesn't have a wheel connector, which is required when using wheel as a trigger!\n";
                        else if (positioningSystem == PositioningSystemEnum.GPS) // GPS positioning system, so check if GPS connection method is using receiver
                            if (GpsConnectionMethod == GpsConnectionMethodEnum.MasterReceiver && !master.WheelConnector)
                                verifyError += "The set master receiver doesn't have an external GPS connection, which is required when using GPS positioning system connected to the master receiver!\n";
                    }

                    if (string.IsNullOrEmpty(verifyError))
                    {
                        // A failed array check always makes the result Error and adds each array's
                        // messages.
                        if (Receivers.VerifyArray(receiverMode, firmwareCheckerService, out var arrayMessages) == false)
                        {
                            sucess = SuccessEnum.Error;
                            verifyError += string.Concat(arrayMessages) + "\n";
                        }
                        else
                        {
                            // Channel header runs and samples are compared only for fully read
                            // earlier data, against the first receiver.
                            if (sucess != SuccessEnum.OkButEmpty && sucess != SuccessEnum.Warning)
                            {
                                if (cnannelHeaderData == null)
                                    verifyError = string.Format("Could not read properties for channels!\n");
                                else
                                {
                                    if (cnannelHeaderData.ChannelData.Runs != Receivers[0].Runs)
                                        verifyError = string.Format("Non-matching number of runs! Number of runs for this project is {0}, while the number of runs for project in the current directory is {1}\n", Receivers[0].Runs, cnannelHeaderData.ChannelData.Runs);

                                    if (cnannelHeaderData.ChannelData.Samples != Samples)
                                        verifyError = string.Format("Non-matching number of samples! Number of runs for this project is {0}, while the number of samples for project in the current directory is {1}\n", Samples, cnannelHeaderData.ChannelData.Samples);
                                }
                            }
                        }
                    }
                }

                // Any collected check text turns the result into Error and follows the read
                // message.
                if (!string.IsNullOrEmpty(verifyError))
                {
                    message += verifyError;
                    sucess = SuccessEnum.Error;
                }
            }

            var res = new ResultStatus();
            if (sucess == SuccessEnum.Error)
                res.SetError(ErrorCodesCommonEnum.GenericError, message);
            else if (sucess == SuccessEnum.Warning)
                res.SetError(ErrorCodesCommonEnum.GenericWarning, message);

            // Ok and OkButEmpty both leave res without error and so allow the start.
            CanMeasureStart = res.IsSuccess;
            return res;
        }

        /// <summary>
        /// Writes traces of one channel. On an array's internal GPS channel, with GPS usable, each
        /// trace that carries GPS timing also gets its GPS time written as the trace time. The
        /// traces themselves are always written.
        /// </summary>
        public WriteTraceResultEnum WriteData(int arrayIndex, List<TraceData> traces, int channelIndex)
        {
            // Out-of-range arrays, and channels other than the array's GPS channel, skip the time
            // step.
            if (arrayIndex >= 0 && arrayIndex < Receivers.ArrayInformation.Count && channelIndex == Receivers.ArrayInformation[arrayIndex].InternalGpsChannelIndex)
            {
                switch (ProjectStatus.InternalGpsState)
                {
                    case InternalGpsStateEnum.Ok:
                    case InternalGpsStateEnum.OkButLostSignal:
                        foreach (var trace in traces)
                        {
                            // Traces with no ticks per second carry no GPS timing and keep the
                            // receive time.
                            if (trace.GpsTicksPerSecond > 0)
                            { //It was the internal GPS, so write GPS time, which then will be used instead of current trace receive time!
                                // Counts from the start of GPS time. Week 2, 1000 ms into the week
                                // and tick 50 of 100 per second give the start plus 14 days plus
                                // 1000 ms plus 500 ms.
                                var dateTime = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);
                                dateTime = dateTime.AddDays(trace.GpsWeekNumber * 7);
                                dateTime = dateTime.AddMilliseconds(trace.GpsWeekTimeInMilliseconds);
                                dateTime = dateTime.AddMilliseconds(trace.GpsTicksWithinCurrentSecond * 1000 / trace.GpsTicksPerSecond);
                                DataManager.WriteTraceNumberAndTime(trace.TraceNumber, dateTime);
                            }
                        }
                        break;
                }
            }

            return DataManager.WriteTraces(traces, channelIndex);
        }

        public bool WriteGpsData(IPosData gpsData)
        {
            // Kept in the current swath list before writing, so the count includes positions whose
            // write failed.
            CoordinatesGpsForCurrentSwath.Add(gpsData);
            return DataManager.WriteGpsData(gpsData);
        }

        public bool WriteTotalStationData(uint traceNumber, IPosData totalStationData)
        {
            // The total station position is tagged with the given trace before it is kept and
            // written.
            totalStationData.TraceNumber = traceNumber;
            CoordinatesTotalStationForCurrentSwath.Add(totalStationData);
            // A write failure is logged and returns false, but the position stays in the list.
            if (!DataManager.WriteTotalStationInfo(totalStationData, out string error))
            {
                Logger.WriteLog(LogLevelEnum.Error, error);
                return false;
            }

            return true;
        }

        public bool WriteTotalStationSetups(out string error)
        {
            error = null;
            // Passes straight to the data manager, which must be attached.
            return DataManager.WriteTotalStationSetups(out error);
        }

        /// <summary>
        /// Adds the marker to the markers of the current swath and writes it to the marker file.
        /// The number returned is the marker's position in the list, starting at 1.
        /// </summary>
        public uint AddMarker(MarkerInfo marker)
        {
            if (Markers == null)
                Markers = new List<MarkerInfo>();

            // The marker is written at once when a data manager exists. The written count then
            // covers every marker, including any added without being written.
            Markers.Add(marker);
            DataManager?.WriteMarkerData(marker);
            lastWrittenMarkerIndex = Markers.Count;

            // The marker gets a copy of the last position received for the active system, tagged
            // with the marker's trace. Without any position, no marker position is kept.
            var position = CoordinateCountReceived > 0
                ? (PositioningSystem == PositioningSystemEnum.TotalStation ? CoordinatesTotalStationForCurrentSwath : CoordinatesGpsForCurrentSwath).Last()
                : null;
            if (position != null)
                CoordinatesMarkersForCurrentSwath.Add(new PosData(position.Time, position.PositioningSystem) { Latitude = position.Latitude, Longitude = position.Longitude, Altitude = position.Altitude, TraceNumber = marker.TraceNumber });

            return (uint)Markers.Count;
        }

        /// <summary>
        /// Copies the settings (not the receivers, channel data, markers or coordinates) of
        /// another project.
        /// </summary>
        public void AssignPropertiesFromOtherProject(IProject project)
        {
            // Setters raise PropertyChangedEvent for changed values. positionPoleHeight and
            // wheelConfiguration are written to the fields, without notification.
            BitMode = project.BitMode;
            Samples = project.Samples;
            ChannelConfiguration = project.ChannelConfiguration;
            GpsConnectionMethod = project.GpsConnectionMethod;
            PositioningSystem = project.PositioningSystem;
            positionPoleHeight = project.PositionPoleHeight;
            TotalStationOutputFormat = project.TotalStationOutputFormat;
            TriggerSourceType = project.TriggerSourceType;
            TriggerIntervalTime = project.TriggerIntervalTime;
            // The wheel goes into the field first, so the trigger distance setter below recomputes
            // with the new wheel.
            wheelConfiguration = project.WheelConfiguration;
            TriggerDistanceInMetersForWheel = project.TriggerDistanceInMetersForWheel;
            // Recomputes again for the case where the distance was equal and its setter did
            // nothing.
            CalculateAndSetRealWheelTriggerDistance();
            UnitSystemForTotalStation = project.UnitSystemForTotalStation;
            WheelMeasurementDirection = project.WheelMeasurementDirection;
            WheelTriggerResolutionMode = project.WheelTriggerResolutionMode;
            ExternalGpsArrayIndex = project.ExternalGpsArrayIndex;
            // These settings are not in IProject, so they are copied only from another
            // ProjectInfo.
            if (project is ProjectInfo projectInfo)
            {
                CoordinateOrientationForTotalStation = projectInfo.CoordinateOrientationForTotalStation;
                TriggerModeForWheel = projectInfo.TriggerModeForWheel;
                UnitSystem = projectInfo.UnitSystem;
                StacksForSingleReceiverMode = projectInfo.StacksForSingleReceiverMode;
            }
        }

        /// <summary>
        /// Time the signal needs through the air over the antenna separation, in samples of the
        /// first channel.
        /// </summary>
        public int CalculateTimeZeroAdjustmentSamples(double antennaSeparation)
        {
            // Round trip time is not included, only distance over speed of light: 0.25 with a
            // sampling frequency of 10 000 000 000 per second gives 0.25 / 299792458 × 10^10 ≈
            // 8.34, rounded to 8 samples.
            const double speedOfLightInMetersPerSecond = 299792458.0;
            return (int)Math.Round(antennaSeparation / speedOfLightInMetersPerSecond * SamplingFrequencyFromFirstChannel, 0);
        }

        /// <summary>
        /// Gives the destination project channels of its own with this project's channel
        /// settings (name, offsets, zero level, sampling).
        /// </summary>
        public void CloneChannels(IProject destination)
        {
            // Does nothing unless the destination is a ProjectInfo and this project has channels.
            if (!(destination is ProjectInfo destinationProject) || ChannelDataList == null)
                return;

            // The destination gets a new list bound to its own state callback, so channel states
            // are reported to the destination's listeners.
            destinationProject.ChannelDataList = new ChannelDataList(destinationProject.StateChangedForChannel);
            foreach (var channel in ChannelDataList)
            {
                // The clones are created with the same receiver object, bit mode and sample count,
                // and hold no trace data of their own.
                var clone = new ChannelData(channel.ChannelName, channel.BitMode, channel.TheReceiver, _logger, channel.Samples, 5000)
                {
                    XOffset = channel.XOffset,
                    YOffset = channel.YOffset,
                    WheelCalibration = channel.WheelCalibration,
                    WheelName = channel.WheelName,
                    ChannelIndex = channel.ChannelIndex,
                };
                clone.ZeroLevel = channel.ZeroLevel;
                destinationProject.ChannelDataList.Add(clone);
            }

            // The destination's listeners are told, not this project's.
            destinationProject.ChannelsUpdatedEvent?.Invoke();
            destinationProject.NotifyPropertyChanged(nameof(ChannelCountForCurrentSwath));
        }

        /// <summary>
        /// Makes a channel configuration from the connected receivers: one active channel per
        /// channel, placed side by side at the receivers' default channel separation.
        /// </summary>
        public void CreateChannelConfigFromConnectedReceivers()
        {
            // Without connected receivers the configuration and array size stay as they were.
            var config = BuildChannelConfigFromConnectedReceivers();
            if (config == null)
                return;

            ChannelConfiguration = config;
            CalculateArraySizeAndPosition();
        }

        /// <summary>
        /// The defined channel configuration that fits the connected receivers (same active channel
        /// count and receiver type), preferring the one with proposedId, or with Guid.Empty (no
        /// configuration chosen yet) the project's own; when none fits, a new one made from the
        /// receivers is added to the defined configurations. message tells the user when another
        /// configuration than the chosen one is returned. Null without receivers.
        /// </summary>
        public IChannelConfigurationForArray FindOrCreateChannelConfigurationFromDetectedReceivers(Guid proposedId, out string message)
        {
            message = null;
            // Only connected receivers count: two connected 4-channel receivers give 8.
            var channelCount = ChannelCountForConnectedChannels;
            if (channelCount == 0)
                return null;

            var receiverId = CurrentReceiverId;
            // A configuration fits when it has a non-empty id, the same number of active channels,
            // and either no receiver type (0) or the current one.
            var fitting = CoreService.DefinedChannelConfigurations.Where(o => o.Id != Guid.Empty && o.ActiveChannelCount == channelCount && (o.ReceiverId == 0 || o.ReceiverId == receiverId)).ToList();
            // With no proposal, the project's own configuration is preferred. Otherwise the first
            // fitting one is used.
            var preferredId = proposedId == Guid.Empty && ChannelConfiguration != null ? ChannelConfiguration.Id : proposedId;
            var config = fitting.FirstOrDefault(o => o.Id == preferredId) ?? fitting.FirstOrDefault();
            // When nothing fits, a new configuration from the receivers is built and added to the
            // shared library, and the message says so.
            if (config == null)
            {
                config = BuildChannelConfigFromConnectedReceivers();
                CoreService.DefinedChannelConfigurations.Add(config);
                message = string.Format("No channel configuration fits the {0} detected channels. The channel configuration {1} was created.", channelCount, config.Name);
            }
            else if (proposedId != Guid.Empty && config.Id != proposedId)
                message = string.Format("The last used channel configuration does not fit the detected receivers. The channel configuration {0} is used.", config.Name);

            return config;
        }

        private ChannelConfigurationForArray BuildChannelConfigFromConnectedReceivers()
        {
            // Receivers that are not connected take no part in the configuration.
            var connected = Receivers.Where(o => o.Status.ConnectionStatus != ChannelStatusEnum.NotConnected).ToList();
            if (connected.Count == 0)
                return null;

            var first = connected[0];
            // Receiver type, runs and ADC frequency come from the first connected receiver only,
            // and spacing from AntennaSeparation.
            var config = new ChannelConfigurationForArray()
            {
                Name = string.Format("{0}_channels", Name),
                ReceiverId = first.AntennaID,
                ReceiverCount = connected.Count,
                Runs = first.Runs,
                AdcFrequency = first.AdcFrequency,
                ChannelSeparation = AntennaSeparation,
                ArrayPlacementType = ArrayPlacementTypeEnum.EvenlySpaced,
            };

            var channelCount = connected.Sum(o => o.InternalChannels);
            // One channel is added per internal channel of all connected receivers; their
            // placement comes from AddNewChannel and the evenly spaced type.
            for (int i = 0; i < channelCount; i++)
                config.AddNewChannel();

            return config;
        }

        public ResultStatus CreateHeaderFile(string filename)
        {
            // The header file carries the soil velocity kept in ProjectStatus.
            return DataManager.CreateHeaderFile(filename, ProjectStatus.SoilVelocityInMetersPerMicrosecond);
        }

        /// <summary>
        /// A new project with the same services, not attached to the data manager of this one.
        /// </summary>
        public IProject CreateNew()
        {
            // The new project shares the logger and event aggregator but has no data manager,
            // settings copy or channels.
            return new ProjectInfo(_logger, null, _eventAggregator);
        }

        /// <summary>
        /// Creates or updates channel data for the receivers. Channels loaded from a swath are
        /// kept and given their receivers when the channel count matches; otherwise the channels
        /// are made anew. removeUnused leaves out receivers that are not connected.
        /// </summary>
        public void CreateOrUpdateChannelDataForReceivers(bool removeUnused = true, bool channelsLoaded = false)
        {
            // With removeUnused, receivers that are not connected get no channels and no start
            // index.
            var receivers = Receivers.Where(o => !removeUnused || o.Status.ConnectionStatus != ChannelStatusEnum.NotConnected).Cast<ReceiverInfo>().ToList();
            // Loaded channels are kept when their count matches the receivers' channels: 8 loaded
            // channels and two 4-channel receivers give channels 0–3 to the first and 4–7 to the
            // second.
            if (channelsLoaded && ChannelDataList != null && ChannelDataList.Count == receivers.Sum(o => o.InternalChannels))
            {
                int channelIndex = 0;
                foreach (var receiver in receivers)
                {
                    var channels = new IChannelData[receiver.InternalChannels];
                    var startIndex = channelIndex;
                    for (int i = 0; i < channels.Length; i++)
                    {
                        // Each kept channel is linked to the live receiver before the receiver is
                        // told its channels.
                        ChannelDataList[channelIndex].SetReceiver(receiver);
                        channels[i] = ChannelDataList[channelIndex++];
                    }

                    receiver.SetChannelInfo(channels, startIndex);
                }
            }
            else
            {
                // Otherwise all channels are rebuilt with the same naming and numbering as
                // CreateChannelDataForReceivers, only for the chosen receivers.
                if (ChannelDataList != null)
                    ChannelDataList.Clear();
                else
                    ChannelDataList = new ChannelDataList(StateChangedForChannel);

                ushort internalChannelNumber = 0;
                for (int iReceiver = 0; iReceiver < receivers.Count; iReceiver++)
                {
                    var channelData = new ChannelData[receivers[iReceiver].InternalChannels];
                    var channelDataCurrentCount = ChannelDataList.Count;
                    for (int i = 0; i < channelData.Length; i++)
                    {
                        var name = string.Format("T{0}-R{1}", iReceiver + i + 1, iReceiver + 1);
                        channelData[i] = new ChannelData(name, BitMode, receivers[iReceiver], _logger, Samples, 5000);
                        channelData[i].ChannelIndex = internalChannelNumber++;
                        ChannelDataList.Add(channelData[i]);
                    }

                    receivers[iReceiver].SetChannelInfo(channelData, channelDataCurrentCount);
                    // The zero levels kept for this receiver (trace view) go to its new channels.
                    ZeroLevelPerReceiver.ApplyZeroLevelToReceiver(receivers[iReceiver]);
                }
            }

            // Listeners are told in both paths, after the list is final.
            ChannelsUpdatedEvent?.Invoke();
            NotifyPropertyChanged(nameof(ChannelCountForCurrentSwath));
        }

        /// <summary>
        /// A receiver found on the network at the given address.
        /// </summary>
        public static ReceiverInfo CreateReceiver(IPEndPoint ipEndPoint)
        {
            // The receiver is built from the endpoint only; it joins no list here.
            return new ReceiverInfo(ipEndPoint);
        }

        /// <summary>
        /// Keeps the position for the current swath and writes it to the GPS or total station
        /// file of the swath. Positions of the other positioning system are ignored.
        /// </summary>
        public void ExternalPositionReceived(IPosData position)
        {
            if (position == null)
                return;

            // The last received position is always kept for IsLastPositionOk. It is written only
            // while a measure runs, the system matches the project and the swath list exists.
            switch (position.PositioningSystem)
            {
                case PositioningSystemEnum.GPS:
                    ProjectStatus.LastReceivedGpsPosition = position;
                    if (PositioningSystem == PositioningSystemEnum.GPS && CoordinatesGpsForCurrentSwath != null && ProjectStatus.MeasureOngoing)
                        WriteGpsData(position);
                    break;

                case PositioningSystemEnum.TotalStation:
                    ProjectStatus.LastReceivedTotalStationPosition = position;
                    if (PositioningSystem == PositioningSystemEnum.TotalStation && CoordinatesTotalStationForCurrentSwath != null && ProjectStatus.MeasureOngoing)
                        WriteTotalStationData((uint)ProjectStatus.CurrentTracePosition, position);
                    break;
            }
        }

        public List<IPosData> GetMarkerCoordinatesForCurrentSwath(int startIndex)
        {
            // Same incremental pattern as the coordinate getters: the positions from startIndex
            // on, or null when startIndex is out of range.
            if (startIndex >= 0 && startIndex < CoordinatesMarkersForCurrentSwath.Count)
                return CoordinatesMarkersForCurrentSwath.GetRange(startIndex, CoordinatesMarkersForCurrentSwath.Count - startIndex);

            return null;
        }

        public IReceiverInfo GetMasterReceiver(int arrayIndex = 0)
        {
            // Null for an invalid array index or an invalid master index.
            if (arrayIndex < 0 || arrayIndex >= Receivers.ArrayInformation.Count)
                return null;

            var masterIndex = Receivers.ArrayInformation[arrayIndex].MasterReceiverIndex;
            return masterIndex >= 0 && masterIndex < Receivers.Count ? Receivers[masterIndex] : null;
        }

        public int GetSamplesFromDepthForProject(IProjectSettingsService settings, double depth)
        {
            // The project's depth to sample conversion takes its units and soil velocity from the
            // settings service.
            return Utility.GetSamplesFromDepthForProject(this, settings.DepthScaleUnit, settings.UnitSystem, depth, settings.SoilVelocity);
        }

        /// <summary>
        /// Each received packet of a trace sets its bit in the mask; the trace is complete when
        /// the bits of all packets per trace are set.
        /// </summary>
        public bool HasAllDataPacketsBeenReceived(ushort receivedPacketsMask)
        {
            // Three packets give the mask 0b111 = 7: a received mask of 0b101 is incomplete, 0b111
            // is complete, and bits above the mask are ignored.
            var allPacketsMask = (ushort)((1 << dataPacketsPerTrace) - 1);
            return (receivedPacketsMask & allPacketsMask) == allPacketsMask;
        }

        public bool IsCurrentTickPositionLater(int lastTickPosition)
        {
            // Strictly later only; an equal tick position gives false.
            return ProjectStatus.CurrentTickPosition > lastTickPosition;
        }

        /// <summary>
        /// The last position of the project's positioning system must exist and be of a fix
        /// better than none.
        /// </summary>
        public bool IsLastPositionOk(out string error)
        {
            error = null;
            // A GPS position needs a fix quality other than 0. A total station position only has
            // to exist. Other positioning systems always pass.
            switch (PositioningSystem)
            {
                case PositioningSystemEnum.GPS:
                    if (ProjectStatus.LastReceivedGpsPosition == null)
                        error = "No GPS position has been received.";
                    else if (ProjectStatus.LastReceivedGpsPosition.FixQuality == 0)
                        error = "The last GPS position has no fix.";
                    break;

                case PositioningSystemEnum.TotalStation:
                    if (ProjectStatus.LastReceivedTotalStationPosition == null)
                        error = "No total station position has been received.";
                    break;
            }

            return string.IsNullOrEmpty(error);
        }

        public List<MarkerInfo> OpenMarkers(int swath)
        {
            // Reads the markers stored for that swath; the in-memory Markers list is not changed.
            return DataManager.ReadMarkers(swath);
        }

        public void SaveMapObjects()
        {
            // Failures are logged only; callers get no result.
            if (!DataManager.WriteObjectFeatures(MapObjects, false, out var error))
                Logger.WriteLog(LogLevelEnum.Error, error);
        }

        /// <summary>
        /// The receiver list's status holds the frame mask the channel data checks each added
        /// trace against (a trace short of it counts as incomplete and is converted there).
        /// </summary>
        public void SetDataPacketsPerTrace(ushort packets)
        {
            dataPacketsPerTrace = packets;
            // The new count is also passed to ReceiverInfoListStatus.FramesPerTrace.
            ReceiverInfoListStatus.FramesPerTrace = packets;
        }

        public void SetReceiversList(IReceiverList list)
        {
            // The cast throws for any other IReceiverList. Channel data is not rebuilt, so callers
            // rebuild it afterwards.
            Receivers = (ReceiverInfoList)list;
        }

        /// <summary>
        /// Verifies each array, keeps the message per array and reports the status of the arrays
        /// that failed; with setToOk the arrays that passed are reported as well.
        /// </summary>
        public List<ArrayStatusAndMessageInfo> VerifyArray(ReceiverConfigurationModeEnum receiverMode, IFirmwareCheckerService firmwareCheckerService, bool setToOk = false)
        {
            // The loop is bounded by both the array count and the message count, so a shorter
            // message array cannot overrun.
            Receivers.VerifyArray(receiverMode, firmwareCheckerService, out var messagePerArray);
            for (int i = 0; i < Receivers.ArrayInformation.Count && i < messagePerArray.Length; i++)
            {
                Receivers.ArrayInformation[i].ArrayStatusMessageLastVerify = messagePerArray[i];
                // Without setToOk, only arrays that did not verify as AllOk raise
                // ArrayStatusChanged.
                if (setToOk || Receivers.ArrayInformation[i].ArrayStatusFromLastVerify != ArrayStatusEnum.AllOk)
                    ArrayStatusChanged?.Invoke(i, Receivers.ArrayInformation[i].ArrayStatusFromLastVerify);
            }

            return Receivers.ArrayInformation.GetStatusForAllArrays();
        }

        /// <summary>
        /// Writes the markers not yet written, or all markers, to the marker file of the swath.
        /// </summary>
        public void WritedMarkers(bool all)
        {
            if (Markers == null)
                return;

            // With all, every marker is written again; otherwise writing starts at the first
            // unwritten one: 5 markers with 3 written write the 4th and 5th.
            for (int i = all ? 0 : lastWrittenMarkerIndex; i < Markers.Count; i++)
                DataManager.WriteMarkerData(Markers[i]);

            lastWrittenMarkerIndex = Markers.Count;
        }

        public void WriteTraceAndWheelTicks(uint trace, uint wheelTicks)
        {
            DataManager.WriteTraceAndWheelTicks(trace, wheelTicks);
        }

        public void WriteTraceAndBatteryLevel(IReceiverInfo ri, uint trace, uint batteryLevel)
        {
            // The raw battery level is converted to a voltage for the receiver's antenna type
            // before writing.
            DataManager.WriteTraceAndBatteryVoltage(trace, Utility.GetBatteryVoltageFromBatteryLevel(ri.AntennaID, batteryLevel));
        }

        /// <summary>
        /// A copy of the settings that stores through the same data manager (see Clone(bool)).
        /// </summary>
        public ProjectInfo Clone()
        {
            // Keeps the data manager, so the clone stores into the same place.
            return (ProjectInfo)Clone(true);
        }

        public IProject Clone(bool withDataManager)
        {
            var clone = new ProjectInfo(this);
            // The data manager is cleared after copying. The manager's Project still points to the
            // original, because SetDataManager is not called.
            if (!withDataManager)
                clone.DataManager = null;

            return clone;
        }

        /// <summary>
        /// Opens the swath without making it the current swath and returns its first channel; null
        /// when the swath cannot be opened.
        /// </summary>
        public ChannelData OpenChannelData(int swathNumber)
        {
            // Neither the current swath nor ChannelDataList changes; only the first channel of the
            // opened swath is returned.
            var channels = DataManager.OpenSwath(swathNumber, out _, out var error);
            if (!string.IsNullOrEmpty(error) || channels == null || channels.Count == 0)
                return null;

            return channels[0];
        }

        /// <summary>
        /// Position pole height stored in the channel headers of the swath.
        /// </summary>
        public ResultStatus<double> GetPositionPoleHeightForSwath(int swathNumber)
        {
            var res = new ResultStatus<double>();
            // The whole swath is opened to reach the pole height from its channel headers.
            var channels = DataManager.OpenSwath(swathNumber, out var height, out var error);
            if (!string.IsNullOrEmpty(error) || channels == null)
                res.SetError(ErrorCodesCommonEnum.GenericError, error ?? string.Format("Swath {0} could not be opened.", swathNumber));
            else
                res.ReturnValue = height;

            return res;
        }

        /// <summary>
        /// Raw NMEA sentences from the GPS, written to the raw GPS file of the swath.
        /// </summary>
        public void WriteGpsRaw(string nmea)
        {
            // Skipped without a data manager.
            DataManager?.WriteGpsRaw(nmea);
        }

        /// <summary>
        /// Writes the receivers' temperatures for the current swath, away from the caller's
        /// thread.
        /// </summary>
        public Task CheckAndWriteTemperatureForReceiversAsync()
        {
            // Runs on the thread pool; the returned task ends when the data manager has written
            // the temperatures.
            return Task.Run(() => DataManager.WriteTemperatureForReceivers());
        }

        /// <summary>
        /// What the receivers are used for: Normal is measuring into the project.
        /// </summary>
        public enum ReceiverUseEnum
        {
            Normal,
        }

        /// <summary>
        /// Changed only through SetReceiverUseMode; not read elsewhere in this class.
        /// </summary>
        public ReceiverUseEnum ReceiverUse { get; private set; }

        public void SetReceiverUseMode(ReceiverUseEnum receiverUse)
        {
            ReceiverUse = receiverUse;
        }

        #endregion Public methods

        #region Internal and private methods

        /// <summary>
        /// Applies the stored defaults when they exist and returns the configuration in effect,
        /// whether changed or not.
        /// </summary>
        internal IChannelConfigurationForArray AssignDefaultPropertyValues()
        {
            if (DefaultPropertyValues != null)
            {
                UnitSystem = DefaultPropertyValues.UnitSystem;
                Samples = DefaultPropertyValues.NumberOfSample;
                // The trigger distance setter runs before the wheel is assigned; the wheel setter
                // then recomputes, so the final real distance uses both.
                TriggerDistanceInMetersForWheel = DefaultPropertyValues.TriggerDistanceInMetersForWheel;

                if (CoreService.DefinedWheels != null)
                    WheelConfiguration = CoreService.DefinedWheels.SingleOrDefault(o => o.Id == DefaultPropertyValues.WheelConfigurationId);

                // A default configuration id missing from the library leaves the project with no
                // configuration.
                if (CoreService.DefinedChannelConfigurations.Any(o => o.Id == DefaultPropertyValues.ChannelConfigurationId))
                    ChannelConfiguration = CoreService.DefinedChannelConfigurations.Where(o => o.Id == DefaultPropertyValues.ChannelConfigurationId).First();
                else
                    ChannelConfiguration = null;
            }

            return ChannelConfiguration;
        }

        private class DefaultProperties
        {
            public Guid ChannelConfigurationId;
            public ushort NumberOfSample;
            public double TriggerDistanceInMetersForWheel;
            public Guid WheelConfigurationId;
            public UnitSystemEnum UnitSystem;
        }

        /// <summary>
        /// Computes a center as the midpoint of the bounding box of every swath's stored positions,
        /// used swaths or not. Each swath's read error replaces the previous one, so only the last
        /// swath's error is returned.
        /// </summary>
        private CoordinateTraceInfo CalculateCenterPosition(List<SwathInfo> swathList, out string error)
        {
            CoordinateTraceInfo center = null;
            error = null;
            try
            {
                if (swathList != null && swathList.Count > 0)
                {
                    center = new CoordinateTraceInfo();
                    double minLongitude = Double.MaxValue;
                    double maxLongitude = Double.MinValue;
                    double minLatitude = Double.MaxValue;
                    double maxLatitude = Double.MinValue;
                    foreach (var swath in swathList)
                    {
                        var list = DataManager.OpenCoordinateAndTraceInfo(swath.SwathNumber, out _, out error, false, true);
                        // Swaths without positions do not widen the box. If no swath has any,
                        // double.MaxValue plus double.MinValue gives 0 for both axes.
                        if (list != null && list.Count > 0)
                        {
                            var min = list.Min(o => o.LongitudeOrX);
                            if (min < minLongitude)
                                minLongitude = min;
                            var max = list.Max(o => o.LongitudeOrX);
                            if (max > maxLongitude)
                                maxLongitude = max;

                            min = list.Min(o => o.LatitudeOrY);
                            if (min < minLatitude)
                                minLatitude = min;
                            max = list.Max(o => o.LatitudeOrY);
                            if (max > maxLatitude)
                                maxLatitude = max;
                        }
                    }

                    // X ranges 10.0–10.2 and Y ranges 59.0–59.1 give the center (10.1, 59.05).
                    // Other positioning systems leave the center at the values of a new
                    // CoordinateTraceInfo.
                    switch (positioningSystem)
                    {
                        case PositioningSystemEnum.TotalStation:
                            center.LongitudeOrX = (minLongitude + maxLongitude) / 2;
                            center.LatitudeOrY = (minLatitude + maxLatitude) / 2;
                            break;

                        case PositioningSystemEnum.GPS:
                            center.LongitudeOrX = (minLongitude + maxLongitude) / 2;
                            center.LatitudeOrY = (minLatitude + maxLatitude) / 2;
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
                error = string.Format("Could not calculate center position. Error:{0}", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            return center;
        }

        private static Position3D ToPosition3D(CoordinateTraceInfo coordinate)
        {
            // Argument order is trace, X, Y, Z, so the trace number travels with the point.
            return new Position3D(coordinate.TraceNumber, coordinate.LongitudeOrX, coordinate.LatitudeOrY, coordinate.AltitudeOrZ);
        }

        private SuccessEnum CreateCoordinateAndTraceInformation(int swath, out string error)
        {
            // Thin wrapper, so every caller here goes through one place to reach the data manager.
            return DataManager.CreateCoordinateAndTraceInformation(swath, out error);
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            // Listeners receive only the property name.
            PropertyChangedEvent?.Invoke(propertyName);
        }

        private void StateChangedForChannel(ChannelStatusEnum state, int channelIndex)
        {
            // Bound as the state callback of every ChannelDataList this project creates, including
            // those for clone destinations.
            ChannelStateChangedEvent?.Invoke(state, channelIndex);
        }

        private void CalculateAndSetRealWheelTriggerDistance()
        {
            // Recomputes only with a valid wheel calibration and a tick interval that is already
            // non-zero. Otherwise the real distance equals the configured one.
            if (WheelConfiguration != null && WheelConfiguration.IsValidCalibration && ProjectStatus.TriggerIntervalInTicksForWheel != 0)
            {
                // Ticks are the calibration times the distance, cut to a whole number: a
                // calibration of 333 and 0.1 give 33.3, which becomes 33 ticks.
                ProjectStatus.TriggerIntervalInTicksForWheel = (uint)(WheelConfiguration.Calibration * triggerDistanceInMetersForWheel);
                // The distance actually reached is the whole ticks divided by the calibration: 33
                // / 333 ≈ 0.0991 instead of 0.1.
                ProjectStatus.RealTriggerDistanceInMetersForWheel = ProjectStatus.TriggerIntervalInTicksForWheel / WheelConfiguration.Calibration;
            }
            else
                ProjectStatus.RealTriggerDistanceInMetersForWheel = triggerDistanceInMetersForWheel;
        }

        #endregion Internal and private methods
    }
}
