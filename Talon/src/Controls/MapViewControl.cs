/*
 * Shows project swaths, the swath being recorded, map objects and the current position on a
 * DevExpress MapControl, either on geographic coordinates or on a local Cartesian plane.
 * LoadDataAsync plots stored data incrementally, using _swathsPlotted and _shownMapObjects to skip
 * what is already drawn. Live GPS and total-station positions go through ProcessCoordinate for a
 * bearing and then UpdateMapState. UpdateMapState extends the current swath, rotates the map
 * through RotateHandler and redraws the position marker. GPS data on the plane is projected around
 * a shared origin, which the first converted point sets.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using CommonControls;
using DevExpress.Map;
using DevExpress.Utils;
using DevExpress.Utils.Extensions;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.ButtonPanel;
using DevExpress.XtraMap;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using ReceiverManager;
using Talon.Properties;
using Size = System.Drawing.Size;

namespace Talon.Controls
{
    public partial class MapViewControl : BaseControlForProjectData, IMapProvider
    {
        /// <summary>
        /// The distance a new position must lie from the bearing reference before ProcessCoordinate
        /// returns a bearing. Closer positions yield −1 and are not drawn into the current swath.
        /// The MapMode setter overwrites this value for each mode.
        /// </summary>
        public static double MinimumDistanceInMetersToPlotPoint { get; set;}  = 0.5D;

        /// <summary>
        /// State of the swath being recorded. A Bearing of −1 means no bearing is known yet.
        /// LastReceivedValidCoordinateForCurrentSwath is the last point appended to the centre
        /// line.
        /// </summary>
        private class CurrentSwathInfo
        {
            public MapPath BearingIndicator;
            public MapPolygon AreaMapItem;
            public double Bearing = -1D;

            public MapPolyline PositionCenterLineMapItem;


            /// <summary>
            /// Drops the area and bearing items and resets both fetch indices to −1.
            /// PositionCenterLineMapItem is kept. Because the last coordinate becomes null, the
            /// next point still starts a new set of items through InitializeCurrentSwathData.
            /// </summary>
            public void Clear()
            {
                AreaMapItem = null;
                BearingIndicator = null;
                Bearing = -1D;
                LastFetchedCoordinateIndex = -1;
                LastFetchedMarkerIndex = -1;
                LastReceivedValidCoordinateForCurrentSwath = null;
            }
            /// <summary>
            /// Positions in the project's current-swath coordinate and marker lists up to which
            /// GetAndAddCoordinateForCurrentSwath has already drawn. The live event handlers also
            /// set the coordinate index to Project.CoordinateCountReceived.
            /// </summary>
            public int LastFetchedCoordinateIndex;
            public int LastFetchedMarkerIndex;
            public CoordPoint LastReceivedValidCoordinateForCurrentSwath;
        }

        /// <summary>
        /// One finished swath as plotted. Only Area is put into the swath storage. SwathNumber
        /// matches the "Swath" attribute that removal, recolouring and clicks rely on.
        /// </summary>
        private class SwathPathInfo
        {
            public MapPath Path;
            public MapPolygon Area;
            public int SwathNumber;

            /// <summary>
            /// The area starts blue with a cyan highlight. The swath equal to activeSwathNumber
            /// gets Constants.ColorActiveSwath for both fill and stroke instead.
            /// </summary>
            public SwathPathInfo(int swathNumber, int activeSwathNumber)
            {
                Path = new MapPath();
                Area = new MapPolygon
                {
                    StrokeWidth = 0,
                    HighlightedStrokeWidth = 0,
                    Stroke = Color.Blue,
                    Fill = Color.Blue,
                    HighlightedFill = Color.Cyan
                };

                SwathNumber = swathNumber;
                if (swathNumber == activeSwathNumber)
                {
                    Area.Fill = Area.Stroke = Constants.ColorActiveSwath;
                }
            }
        }

        /// <summary>
        /// Symbols that PlotCurrentPositionMarker can draw. Circle or Cross is used outside
        /// measurement; DirectionArrow is used while measuring with a known bearing.
        /// </summary>
        public enum CurrentPositionMarkerSymbolEnum
        {
            Circle,
            Cross,
            DirectionArrow
        }

        /// <summary>
        /// Center makes incoming positions and new swath points re-centre the map. It is set by
        /// checking the Autorotate/track button and cleared by unchecking it.
        /// </summary>
        public enum CenterMapModeEnum
        {
            Center,
            None
        }

        /// <summary>
        /// Clear handles both values the same way.
        /// </summary>
        public enum MapItemTypeEnum
        {
            All,
            CurrentSwath
        }

        /// <summary>
        /// NewObject shows the NewMapObjectControl tool and disables the button panel; Normal
        /// restores both.
        /// </summary>
        private enum WorkModeEnum
        {
            Normal,
            NewObject
        }

        /// <summary>
        /// Optional collaborators, any of which may be null. _posStatus is used only to hear status
        /// changes; the other two are handed to NewMapObjectControl.
        /// </summary>
        private readonly IPositioningSystemService _posStatus;
        private readonly ICommandController _commandController;
        private readonly Action<IProject, ApplicationCommandEnum, CommandArgs> _commandRequestCallback;

        /// <summary>
        /// Name of the extra layer that SetVirtualLayer creates and removes. SetVirtualLayer
        /// removes any existing layer of this name before adding a new one, so it never leaves two.
        /// </summary>
        private const string _virtualLayerName = "VirtualLayer";
        /// <summary>
        /// Index of the Blank map button in the designer's button list. Autorotate/track is 0, Zoom
        /// Extent is 1 and Hide markers is 2; the code also reaches these by literal index.
        /// </summary>
        private const int _blankMapButtonIndex = 3;
        /// <summary>
        /// Zoom limits for each coordinate system. SetZoomLevels applies them in the MapMode
        /// setter, and VerifyMapSettings applies them again after each load.
        /// </summary>
        private const double _minZoomLevelGpsMode = 1D;
        private const double _maxZoomLevelGpsMode = 28D;
        private const double _minZoomLevelCartesianMode = 0.1;
        private const double _maxZoomLevelCartesianMode = 15;
        /// <summary>
        /// Serialises appends to the current swath. AddCoordinateForCurrentSwath takes it with
        /// Monitor unless the caller passes lockTaken = true, as the MapMode setter does while it
        /// rebuilds the swath.
        /// </summary>
        private readonly object _lockAddPointCurrentSwath = new object();
       
        /// <summary>
        /// A loaded flag for the swath layer and the map-object layer. ClearVectorItems sets it to
        /// false and VectorItemsLayer_DataLoaded sets it to true. A zoom to all items happens only
        /// once every tracked layer has reported loaded.
        /// </summary>
        private readonly Dictionary<object, bool> _dataLoadedComplete = new Dictionary<object, bool>();

        /// <summary>
        /// Requests a single ZoomAll once the view is ready: at the first viewport event, or when
        /// all tracked layers have loaded. Both handlers clear the request after zooming.
        /// </summary>
        public bool ZoomAllWhenLoadComplete = true;

        /// <summary>
        /// Live GPS and total-station events are ignored until this is true. LoadDataAsync and
        /// GetAndAddCoordinateForCurrentSwath set it, and ControlDeactivated clears it.
        /// </summary>
        private bool _allCoordinatesProcessed;
        private bool _blankMapInGpsMode;

        /// <summary>
        /// True while the user zooms in follow mode, so CenterMapToLastReceivedPosition does not
        /// pull the view back. Timer_Elapsed clears it 500 ms after the last zoom change.
        /// </summary>
        private bool _blockCenterMap;

        /// <summary>
        /// The latest bearing computed from received positions, or double.MinValue until one
        /// exists. The direction arrow and the position redraw in UpdateMapState read it.
        /// </summary>
        private double _bearingFromReceivedPositions = double.MinValue;

        private CenterMapModeEnum _centerMapMode = CenterMapModeEnum.None;

        /// <summary>
        /// Origin of the local plane used when GPS data is shown in Cartesian mode. While it is
        /// null, the first conversion to run sets it to its own point. Every GPS point on the plane
        /// then shares this origin until MapMode resets it.
        /// </summary>
        private CoordinateTraceInfo _centerCoordinateWhenUsingCartesianSystemForGpsData;
        /// <summary>
        /// Toggled with Ctrl+R in MapControl_KeyUp.
        /// </summary>
        private bool _currentBearingAlwaysUp = false;

        private CurrentPositionMarkerSymbolEnum _currentPositionMarker = CurrentPositionMarkerSymbolEnum.Circle ;


        /// <summary>
        /// The setup index that FilterAndConvertCoordinates transforms total-station swaths into.
        /// Clear resets it to 0.
        /// </summary>
        private int _referenceTotalStationPointIndex = 0;
        /// <summary>
        /// The line map object being drawn point by point. Later Line points extend its first
        /// segment until MapObjectComplete, DeleteLastMapObject or a Point object resets it.
        /// </summary>
        private MapPath _currentMapObjectBeingAdded;

        private CurrentSwathInfo _currentSwath;

        /// <summary>
        /// The last position shown on the map. The bearing reference below moves only once a
        /// position is at least MinimumDistanceInMetersToPlotPoint away, so the reference can lag
        /// behind this field.
        /// </summary>
        private CoordPoint _lastReceivedPosition;
        private CoordPoint _lastReceivedPositionForBearingCalculation;

        /// <summary>
        /// Wheel tick position of the last point added while measuring. With a wheel trigger, only
        /// later tick positions add points.
        /// </summary>
        private int _lastTickPositionForWheel;
        /// <summary>
        /// Counts entries into GpsManager_GpsDataReceivedEvent. Only the call that raises the count
        /// from 0 to 1 does the work.
        /// </summary>
        private int _lockGpsReceiveData;

        private CoordinateSystemEnum _mapMode = CoordinateSystemEnum.GPS;
        /// <summary>
        /// The provider in use before blank map mode was switched on; it is restored when blank map
        /// mode is switched off.
        /// </summary>
        private MapProviderEnum _mapProviderSaved = MapProviderEnum.None;
        /// <summary>
        /// The zoom level seen at the last viewport event. A different value marks a user zoom in
        /// VectorItemsLayerSwaths_ViewportChanged.
        /// </summary>
        public double _oldZoomLevel;
        private MapProviderEnum _mapProvider = MapProviderEnum.None;

        /// <summary>
        /// Incremented by SuspendRender and decremented by ResumeRender, alongside the map
        /// control's own suspend calls.
        /// </summary>
        private int _mapRendererSuspendedCount;

        /// <summary>
        /// Where the left button was pressed. It is compared with the release point to tell a click
        /// from a drag.
        /// </summary>
        private Point _mouseButtonDownPos = new Point();

        /// <summary>
        /// IDs of map objects already drawn. AddMapObject adds to it, and Clear and blank-map
        /// switching empty it. LoadDataAsync draws only project objects whose ID is not here.
        /// </summary>
        private readonly HashSet<Guid> _shownMapObjects = new HashSet<Guid>();
        private OpenStreetMapDataProvider _oSMProvider;

        /// <summary>
        /// The item hit by the last MapItemClick. MapControl_MouseUp uses it, together with the
        /// position below, to decide whether the click still applies.
        /// </summary>
        private MapItem _selectedMapItem;

        private Point _selectedMapItemPosition = Point.Empty;

        /// <summary>
        /// Created with the control, so its rotation loop runs from construction on. CleanUp closes
        /// it and the designer's Dispose disposes it.
        /// </summary>
        private readonly RotateHandler _rotateHandler = new RotateHandler();
        private bool _rotateMapAutomatically = true;

        private bool _showCurrentSwath;

        /// <summary>
        /// Created on the first zoom in follow mode and reused after that; see
        /// VectorItemsLayerSwaths_ViewportChanged.
        /// </summary>
        private System.Timers.Timer _timer;

        /// <summary>
        /// The tool shown in NewObject work mode; it is null in Normal mode.
        /// </summary>
        private NewMapObjectControl _toolControl;

        /// <summary>
        /// Finished swaths already drawn. LoadDataAsync keeps this list in step with the area items
        /// in mapItemStorageSwaths.
        /// </summary>
        private readonly List<SwathPathInfo> _swathsPlotted = new List<SwathPathInfo>();


        /// <summary>
        /// The top-left and bottom-right corners of the visible area from the last viewport event.
        /// It is null until the first event, and MapMode resets it.
        /// </summary>
        private CoordPoint[] _viewportArea;
        private WorkModeEnum _workMode = WorkModeEnum.Normal;
        /// <summary>
        /// Raised with true when measuring may start (Normal work mode) and with false when it may
        /// not.
        /// </summary>
        public event Action<bool> MeasureStartEnableChanged;

        /// <summary>
        /// All arguments are optional. A null posStatus only means that no positioning status
        /// changes are heard.
        /// </summary>
        public MapViewControl(IPositioningSystemService posStatus = null, ICommandController commandController = null, Action<IProject, ApplicationCommandEnum, CommandArgs> commandRequestCallback = null)
        {
            InitializeComponent();

            _posStatus = posStatus;
            _commandController = commandController;
            _commandRequestCallback = commandRequestCallback;

            CreateAndAssignMiniMap();

            if (_posStatus != null)
            {
                _posStatus.ExternalPositioningSystemStatusChanged += PosStatus_ExternalPositioningSystemStatusChanged;
            }
        }

        /// <summary>
        /// Turning this on creates fresh swath state. Turning it off drops that state and calls
        /// Clear(CurrentSwath), which empties all three vector layers because Clear treats both
        /// enum values alike.
        /// </summary>
        public bool ShowCurrentSwath
        {
            get => _showCurrentSwath;

            set
            {
                if (_showCurrentSwath != value)
                {
                    _showCurrentSwath = value;

                    if (_showCurrentSwath)
                    {
                        _currentSwath = new CurrentSwathInfo();
                    }
                    else
                    {
                        _currentSwath = null;
                        Clear(MapItemTypeEnum.CurrentSwath);
                    }
                }
            }
        }

        /// <summary>
        /// Switching mode invalidates everything in the old coordinate kind: cached viewport, last
        /// position and bearing reference, local origin and all vector items. Everything is then
        /// reloaded in the new system.
        /// </summary>
        public CoordinateSystemEnum MapMode
        {
            get => _mapMode;
            set
            {
                if (_mapMode != value)
                {
                    if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, $"Map:map mode change to {value}");
                    }

                    _mapMode = value;

                    // Forgetting the viewport makes the next viewport event store it again and
                    // carry out any pending ZoomAll.
                    _viewportArea = null;

                    // Positions from the old system cannot be mixed with the new one, so the
                    // bearing reference restarts with the next position.
                    _lastReceivedPosition = _lastReceivedPositionForBearingCalculation = null;

                    _centerCoordinateWhenUsingCartesianSystemForGpsData = null;

                    // Clearing also marks the swath and object layers as not loaded, so
                    // VectorItemsLayer_DataLoaded can zoom once both have reloaded.
                    ClearVectorItems(vectorItemsLayerPosition);
                    ClearVectorItems(vectorItemsLayerSwaths);
                    ClearVectorItems(vectorItemsLayerMapObjects);

                    switch (_mapMode)
                    {
                        case CoordinateSystemEnum.GPS:
                            // Geographic mode needs no virtual layer. The tile provider is
                            // restored from settings and the geographic zoom range is applied.
                            SetVirtualLayer(false, null);
                            MinimumDistanceInMetersToPlotPoint = 0.3;
                            if (Project != null)
                            {
                                mapControl.NavigationPanelOptions.ShowMilesScale = Constants.UnitSystem == UnitSystemEnum.Imperial;
                                mapControl.NavigationPanelOptions.ShowKilometersScale = Constants.UnitSystem == UnitSystemEnum.Metric;
                            }
                            mapControl.NavigationPanelOptions.ShowCoordinates = true;

                            mapControl.CoordinateSystem = new GeoMapCoordinateSystem();
                            MapProvider = (MapProviderEnum)Settings.Default.MapProvider;
                            SetZoomLevels(_minZoomLevelGpsMode, _maxZoomLevelGpsMode);

                            mapControl.ZoomLevel += 0.01;   //Update zoom alignment according to mini-map availability

                            // Target bearing 0 for geographic maps. RotationDegreeChanged negates
                            // the rotation steps in this mode.
                            if (RotateMapAutomatically)
                            {
                                _rotateHandler.SetRotationSettings(0);
                            }

                            break;

                        case CoordinateSystemEnum.CartesianCoordinates:
                            // Cartesian mode has no tiles. SetVirtualLayer places four zero-size
                            // dots around (0, 0) so the plane has items before any data arrives.
                            SetVirtualLayer(true, null);
                            MapProvider = MapProviderEnum.None;
                            MinimumDistanceInMetersToPlotPoint = _minZoomLevelCartesianMode;
                            mapControl.CoordinateSystem = new CartesianMapCoordinateSystem { MeasureUnit = MeasureUnit.Meter };
                            if (Project != null)
                            {
                                mapControl.NavigationPanelOptions.ShowMilesScale = Constants.UnitSystem == UnitSystemEnum.Imperial;
                                mapControl.NavigationPanelOptions.ShowKilometersScale = Constants.UnitSystem == UnitSystemEnum.Metric;
                            }
                            mapControl.NavigationPanelOptions.ShowCoordinates = true;

                            _centerCoordinateWhenUsingCartesianSystemForGpsData = null;

                            SetZoomLevels(_minZoomLevelCartesianMode, _maxZoomLevelCartesianMode);
                            mapControl.ZoomLevel += 0.01;   //Update zoom alignment according to mini-map availability

                            if (RotateMapAutomatically)
                            {
                                // Cartesian mode turns toward 90 instead, and its rotation steps
                                // are applied without negation.
                                _rotateHandler.SetRotationSettings(90);
                            }
                            break;
                    }

                    // LoadDataAsync draws only swaths missing from _swathsPlotted, so a full
                    // redraw needs that list emptied first, as BlankMapInGpsMode and Clear do. The
                    // task is not awaited.
                    Helper.ForgetTaskResultButNotExceptions(LoadDataAsync());

                    if (_currentSwath != null)
                    {
                        // The whole current swath is redrawn from index 0 in the new system.
                        // lockTaken = true tells the add methods that the lock is already held
                        // here.
                        lock (_lockAddPointCurrentSwath)
                        {
                            _currentSwath.Clear();
                            GetAndAddCoordinateForCurrentSwath(false, true);
                        }
                    }

                    CreateAndAssignMiniMap();
                }
            }
        }

        /// <summary>
        /// True only when each of the three layers has no data or no items. The position handlers
        /// use it to decide whether to zoom to the first position.
        /// </summary>
        private bool AllLayersEmpty
        {
            get
            {
                if ((vectorItemsLayerMapObjects == null || vectorItemsLayerMapObjects.Data == null || vectorItemsLayerMapObjects.Data.Items == null || !vectorItemsLayerMapObjects.Data.Items.Any()) &&
                    (vectorItemsLayerSwaths == null || vectorItemsLayerSwaths.Data == null || vectorItemsLayerSwaths.Data.Items == null || !vectorItemsLayerSwaths.Data.Items.Any()) &&
                    (vectorItemsLayerPosition == null || vectorItemsLayerPosition.Data == null || vectorItemsLayerPosition.Data.Items == null || !vectorItemsLayerPosition.Data.Items.Any()))
                {
                    return true;
                }

                return false;
            }
        }


        /// <summary>
        /// While blank map is on, any value other than None is ignored, so tiles cannot come back
        /// behind the blank plane. The provider is applied only for GPS projects; for other
        /// projects only the field changes.
        /// </summary>
        public MapProviderEnum MapProvider
        {
            get => _mapProvider;
            set
            {
                if (value != _mapProvider)
                {
                    if (value != MapProviderEnum.None && _blankMapInGpsMode)
                    {
                        return;
                    }

                    _mapProvider = value;

                    if (Project != null && Project.PositioningSystem == PositioningSystemEnum.GPS)
                    {
                        InitializeProvider(_mapProvider);
                    }
                }
            }
        }

        public DevExpress.XtraMap.RenderMode RenderMode
        {
            get => mapControl.RenderMode;
            set => mapControl.RenderMode = value;
        }

        /// <summary>
        /// Turning this off resets the handler's bearing to 0 and rotates the view straight back to
        /// 0. RotationDegreeChanged ignores rotation steps while it is off. Any exception from
        /// these calls is ignored.
        /// </summary>
        public bool RotateMapAutomatically
        {
            get => _rotateMapAutomatically;

            set
            {
                _rotateMapAutomatically = value;

                try
                {
                    if (!_rotateMapAutomatically)
                    {
                        _rotateHandler.CurrentBearing = 0;
                        mapControl.RotateAt(0, mapControl.CenterPoint);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Switches a GPS project between tiles on geographic coordinates and a blank Cartesian
        /// plane. The flag is set before MapProvider is touched, so on the way in None passes and
        /// on the way out the saved provider is no longer blocked. Both plotted lists are emptied
        /// so that the reload started by MapMode redraws everything. For other projects only the
        /// flags, lists and caption change.
        /// </summary>
        private bool BlankMapInGpsMode
        {
            get => _blankMapInGpsMode;
            set
            {
                if (_blankMapInGpsMode != value)
                {
                    // Asks for a zoom to all items once the redraw completes.
                    ZoomAllWhenLoadComplete = true;
                    _blankMapInGpsMode = value;
                    if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, $"Map:Blank map mode set to {value} for map mode {_mapMode}");
                    }

                    _lastReceivedPositionForBearingCalculation = null;

                    _swathsPlotted.Clear();

                    _shownMapObjects.Clear();

                    if (_blankMapInGpsMode)
                    {
                        windowsUIButtonPanel1.Buttons[_blankMapButtonIndex].Properties.Caption= "Show map";
                    }
                    else
                    {
                        windowsUIButtonPanel1.Buttons[_blankMapButtonIndex].Properties.Caption="Blank map";
                    }

                    if (Project != null && Project.PositioningSystem == PositioningSystemEnum.GPS)
                    {
                        if (_blankMapInGpsMode)
                        {
                            // The provider is saved before it is cleared, so turning blank map off
                            // can restore it.
                            _mapProviderSaved = _mapProvider;
                            MapProvider = MapProviderEnum.None;

                            MapMode = CoordinateSystemEnum.CartesianCoordinates;
                        }
                        else
                        {
                            // The GPS branch of the MapMode setter then sets MapProvider from the
                            // saved setting again.
                            MapProvider = _mapProviderSaved;

                            MapMode = CoordinateSystemEnum.GPS;
                        }

                        if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, $"Blank map mode changed to {value}");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Appends a GPS position to the current swath on the UI thread. In Cartesian mode the
        /// position is projected onto the local plane and handed to the Position3D overload.
        /// Otherwise it is shifted by the array offsets and appended to the centre line, and the
        /// area polygon gets a new boundary pair.
        /// </summary>
        public void AddCoordinateForCurrentSwath(IPosData data, double bearing, bool rendererSuspended = false, bool lockTaken = false, bool calculateBearing = false)
        {
            if (mapControl.InvokeRequired)
            {
                mapControl.BeginInvoke(new MethodInvoker(() => AddCoordinateForCurrentSwath(data, bearing, rendererSuspended, lockTaken, calculateBearing)));
                return;
            }

            if (_mapMode == CoordinateSystemEnum.CartesianCoordinates)
            {
                if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null)
                {
                    _centerCoordinateWhenUsingCartesianSystemForGpsData = new CoordinateTraceInfo(0) { LongitudeOrX = data.Longitude, LatitudeOrY = data.Latitude };
                }

                var coord = new CoordinateTraceInfo();
                CoreCoordinateService.ConvertCoordinateFromLatAndLong(_centerCoordinateWhenUsingCartesianSystemForGpsData.LatitudeOrY, data.Latitude - _centerCoordinateWhenUsingCartesianSystemForGpsData.LatitudeOrY, data.Longitude - _centerCoordinateWhenUsingCartesianSystemForGpsData.LongitudeOrX, out coord.LatitudeOrY, out coord.LongitudeOrX);
                // Bearings above 0 are remapped for the plane as (360 − b + 90) % 360, so 90
                // becomes 0, 180 becomes 270 and 300 becomes 150. A bearing of 0 or a negative
                // value is passed on unchanged.
                if (bearing > 0)
                {
                    bearing = (360 - bearing + 90) % 360;
                }
                AddCoordinateForCurrentSwath(new Position3D(coord.TraceNumber, coord.LongitudeOrX, coord.LatitudeOrY, coord.AltitudeOrZ), bearing, rendererSuspended, lockTaken);
                return;
            }

            // Skipped when the caller already holds _lockAddPointCurrentSwath.
            if (!lockTaken)
            {
                Monitor.Enter(_lockAddPointCurrentSwath);
            }

            var center = new GeoPoint(data.Latitude, data.Longitude);

            if ((int)MainForm._debugLogLevel != 0 && (MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Map:Add GPS for current swath. Pos:{center}. Area points existing:{_currentSwath.AreaMapItem?.Points.Count ?? 0}");
            }
            // Shifts the position sideways by half the array width divided by 1000, along
            // (BearingFromCenterToLowerLeftCornerInAngularDegrees + 270) % 360. With a width of
            // 200 and a corner bearing of 100, the shift is 0.1 along 10.
            var arrayWidth = Project.ProjectStatus.ArraySizeAndPosition.Width / 2D / 1000D;
            var coords = CoreCoordinateService.OffsetGeoPoint(center.Latitude, center.Longitude, arrayWidth, (Project.ProjectStatus.ArraySizeAndPosition.BearingFromCenterToLowerLeftCornerInAngularDegrees + 270) % 360);
            center.Latitude = coords[0];
            center.Longitude = coords[1];

            // With no previous point or no centre line, a new swath begins: items are created, and
            // this point starts the centre line without a bearing.
            if (_currentSwath.LastReceivedValidCoordinateForCurrentSwath == null || _currentSwath.PositionCenterLineMapItem == null)
            {
                InitializeCurrentSwathData(center);
            }
            else
            {
                // A negative bearing means the position was too close to the bearing reference.
                // Such a position is not drawn and does not become the last point.
                if (bearing >= 0)
                {
                    _currentSwath.Bearing = bearing;
                    // Moves the point forward along the bearing by Ydisplacement before drawing
                    // it.
                    coords = CoreCoordinateService.OffsetGeoPoint(center.Latitude, center.Longitude, Project.ProjectStatus.ArraySizeAndPosition.Ydisplacement, bearing);
                    center.Latitude = coords[0];
                    center.Longitude = coords[1];

                    if (!rendererSuspended)
                    {
                        SuspendRender();
                    }

                    _currentSwath.PositionCenterLineMapItem.Points.Add(center);

                    if (Project.ProjectStatus.ArraySizeAndPosition != null && _currentSwath.AreaMapItem != null)
                    {
                        // On the first append the area also gets a boundary pair at the previous
                        // point, so the strip starts there and not at the second point.
                        if (_currentSwath.AreaMapItem.Points.Count == 0)
                        {
                            AddAreaPoints(CalculateArrayBoundaries((GeoPoint)_currentSwath.LastReceivedValidCoordinateForCurrentSwath, _currentSwath.Bearing), _currentSwath.AreaMapItem);
                        }

                        AddAreaPoints(CalculateArrayBoundaries(center, _currentSwath.Bearing), _currentSwath.AreaMapItem);
                    }


                    if (!rendererSuspended)
                    {
                        ResumeRender();
                    }

                    // Follow mode keeps the newest point in the middle of the view.
                    if (_centerMapMode == CenterMapModeEnum.Center)
                    {
                        CenterMap(center.GetX(), center.GetY());
                    }

                    // The stored point is the shifted one, the same point that was drawn.
                    _currentSwath.LastReceivedValidCoordinateForCurrentSwath = center;
                }
            }

            if (!lockTaken)
            {
                Monitor.Exit(_lockAddPointCurrentSwath);
            }
        }

        /// <summary>
        /// Appends a plane position to the current swath on the UI thread; the position comes from
        /// a total station or from GPS data already projected. A warning is logged outside
        /// Cartesian mode, but the point is still added. When the project's setups allow it, the
        /// position is first moved from the last setup into setup 0.
        /// </summary>
        public void AddCoordinateForCurrentSwath(Position3D data, double bearing, bool rendererSuspended = false, bool lockTaken = false)
        {
            if (MapMode != CoordinateSystemEnum.CartesianCoordinates)
            {
                Logger.WriteLog(LogLevelEnum.Warning, "For total station, the map mode need to be set to 'Without geo location'!");
            }

            if (mapControl.InvokeRequired)
            {
                // The marshalled call passes rendererSuspended as false, so the call on the UI
                // thread suspends and resumes rendering itself.
                mapControl.BeginInvoke(new MethodInvoker(() => AddCoordinateForCurrentSwath(data, bearing, false, lockTaken)));
                return;
            }

            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Add coord for current swath. Pos: {data}");
            }

            if (!lockTaken)
            {
                Monitor.Enter(_lockAddPointCurrentSwath);
            }

            Position3D plotCoord = new Position3D(data);

            
            if (Project.TotalStationSetups!=null && Project.TotalStationSetups.CanConversionBeDoneBetweenSetups(Project.TotalStationSetups.Count - 1, 0, out var error))
            {
                plotCoord = Project.TotalStationSetups.TransformPositionBetweenTotalStationSetups(plotCoord, Project.TotalStationSetups.Count - 1, 0);
            }

            var center = new CartesianPoint(plotCoord.X, plotCoord.Y);

            // The first point only starts the swath items. Nothing is added to the area until a
            // later point with a bearing follows.
            if (_currentSwath.LastReceivedValidCoordinateForCurrentSwath == null)
            {
                InitializeCurrentSwathData(center);
            }
            else
            {
                // Negative bearings, from points too close to the reference, are skipped as in the
                // GPS overload.
                if (bearing >= 0)
                {
                    _currentSwath.Bearing = bearing;

                    var last = (CartesianPoint)_currentSwath.LastReceivedValidCoordinateForCurrentSwath;

                    if (!rendererSuspended)
                    {
                        SuspendRender();
                    }

                    _currentSwath.PositionCenterLineMapItem.Points.Add(center);

                    if (Project.ProjectStatus.ArraySizeAndPosition != null)
                    {
                        if (_currentSwath.AreaMapItem.Points.Count == 0)
                        {
                            AddAreaPoints(CalculateArrayBoundaries((CartesianPoint)_currentSwath.LastReceivedValidCoordinateForCurrentSwath, bearing), _currentSwath.AreaMapItem);
                        }

                        AddAreaPoints(CalculateArrayBoundaries(last, bearing), _currentSwath.AreaMapItem);
                    }

                    if (!rendererSuspended)
                    {
                        ResumeRender();
                    }

                    if (_centerMapMode == CenterMapModeEnum.Center)
                    {
                        CenterMap(center.GetX(), center.GetY());
                    }

                    _currentSwath.LastReceivedValidCoordinateForCurrentSwath = center;
                }
            }

            if (!lockTaken)
            {
                Monitor.Exit(_lockAddPointCurrentSwath);
            }
        }

        /// <summary>
        /// Adds a point to a map object from latitude and longitude. In Cartesian mode the point is
        /// projected onto the local plane, setting the shared origin if none exists yet. Errors are
        /// logged, not thrown.
        /// </summary>
        public void AddPointForMapObject(MapObjectDefinition mapObject, double longitude, double latitude)
        {
            if (mapObject != null)
            {
                try
                {
                    CoordPoint geoOrCartesian;
                    if (_mapMode == CoordinateSystemEnum.CartesianCoordinates)
                    {
                        var position = ConvertFromGpsPositionToCartesian(new PosData(DateTime.Now, PositioningSystemEnum.GPS){Latitude = latitude, Longitude = longitude});
                        geoOrCartesian = new CartesianPoint { X = position.X, Y =position.Y };
                    }
                    else
                    {
                        geoOrCartesian = new GeoPoint(latitude, longitude);
                    }
                    AddPointForMapObject(mapObject, geoOrCartesian, false);
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(LogLevelEnum.Error, "Error during add point for map object:" + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Adds a point in plane coordinates, moved from the last total-station setup into setup 0
        /// when the setups allow it. Errors are logged, not thrown.
        /// </summary>
        public void AddCartesianPointForMapObject(MapObjectDefinition mapObject, double x, double y)
        {
            if (mapObject != null)
            {
                try
                {
                    Position3D globalCoords = new Position3D
                    {
                        X = x,
                        Y = y
                    };


                    if (Project.TotalStationSetups != null && Project.TotalStationSetups.CanConversionBeDoneBetweenSetups(Project.TotalStationSetups.Count - 1, 0, out var error))
                    {
                        globalCoords = Project.TotalStationSetups.TransformPositionBetweenTotalStationSetups(globalCoords, Project.TotalStationSetups.Count - 1, 0);
                    }
                    
                    CoordPoint geoOrCartesian = new CartesianPoint(globalCoords.X, globalCoords.Y);
                    AddPointForMapObject(mapObject, geoOrCartesian, false);
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(LogLevelEnum.Error, "Error during add point for map object:" + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Places a marker at the last received position. markerForCurrentSwath = true tags the
        /// pushpin so that MeasureModeChanged removes it when measuring stops. Nothing happens
        /// before the first position arrives.
        /// </summary>
        public void AddMarkerAtCurrentPosition()
        {
            if (_lastReceivedPosition != null)
            {
                AddPointForMapObject(MapObjectDefinition.MarkerType, _lastReceivedPosition, true);
            }
        }

        /// <summary>
        /// The arguments take X or longitude first. GeoPoint takes latitude first, so the pair is
        /// swapped in the geographic case. Failures are logged.
        /// </summary>
        public void CenterMap(double longitudeOrX, double latitudeOrY)
        {
            try
            {
                switch (MapMode)
                {
                    case CoordinateSystemEnum.GPS:
                        mapControl.CenterPoint = new GeoPoint(latitudeOrY, longitudeOrX);
                        break;

                    case CoordinateSystemEnum.CartesianCoordinates:
                        mapControl.CenterPoint = new CartesianPoint(longitudeOrX, latitudeOrY);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Error, string.Format("Center map failure:{0}. latY:{1}, longX:{2}", ex.Message, latitudeOrY, longitudeOrX), ex);
            }
        }

        /// <summary>
        /// Closes the rotation loop before the base cleanup runs.
        /// </summary>
        public override void CleanUp()
        {

            _rotateHandler?.Close();
            base.CleanUp();
        }

        /// <summary>
        /// Both enum values clear the same state: the current swath references, the wheel tick, all
        /// three layers, the plotted swaths and the reference setup. The IDs of shown map objects
        /// are forgotten even without a project, so the next load redraws every object.
        /// </summary>
        public void Clear(MapItemTypeEnum type)
        {
            if (Project != null)
            {
                if (type == MapItemTypeEnum.All || type == MapItemTypeEnum.CurrentSwath)
                {
                    if (_currentSwath != null)
                    {
                        _currentSwath.LastReceivedValidCoordinateForCurrentSwath = null;
                        _currentSwath.PositionCenterLineMapItem = null;
                        _currentSwath.AreaMapItem = null;
                        _currentSwath.BearingIndicator = null;
                    }

                    _lastTickPositionForWheel = 0;
                    ClearVectorItems(vectorItemsLayerSwaths);
                    ClearVectorItems(vectorItemsLayerMapObjects);
                    ClearVectorItems(vectorItemsLayerPosition);
                    _swathsPlotted.Clear();
                    _referenceTotalStationPointIndex = 0;
                }
            }
            
            _shownMapObjects.Clear();
        }

        /// <summary>
        /// Leaves NewObject mode and clears _allCoordinatesProcessed, so incoming positions are
        /// ignored until the next load completes. Always returns true.
        /// </summary>
        public override bool ControlDeactivated()
        {
            if (_workMode != WorkModeEnum.Normal)
            {
                StartWorkMode(WorkModeEnum.Normal);
            }
            _allCoordinatesProcessed = false;
            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info,$"Map control deactivated.");
            }

            return true;
        }

        /// <summary>
        /// Projects a GPS position onto the local plane relative to the shared origin. A call made
        /// while the origin is null first sets the origin to this position. Trace number and
        /// altitude in the result come from a fresh CoordinateTraceInfo, not from the input.
        /// </summary>
        public Position3D ConvertFromGpsPositionToCartesian(IPosData gpsPosition)
        {
            if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null)
            {
                _centerCoordinateWhenUsingCartesianSystemForGpsData = new CoordinateTraceInfo { LatitudeOrY = gpsPosition.Latitude, LongitudeOrX = gpsPosition.Longitude };
            }

            var coord = new CoordinateTraceInfo();
            CoreCoordinateService.ConvertCoordinateFromLatAndLong(_centerCoordinateWhenUsingCartesianSystemForGpsData.LatitudeOrY, gpsPosition.Latitude - _centerCoordinateWhenUsingCartesianSystemForGpsData.LatitudeOrY, gpsPosition.Longitude - _centerCoordinateWhenUsingCartesianSystemForGpsData.LongitudeOrX, out coord.LatitudeOrY, out coord.LongitudeOrX);

            return new Position3D(coord.TraceNumber, coord.LongitudeOrX, coord.LatitudeOrY, coord.AltitudeOrZ);
        }

        /// <summary>
        /// Removes the most recently added pushpin for Point, or the last polygon or path for Line.
        /// In both cases any line still being drawn is abandoned.
        /// </summary>
        public void DeleteLastMapObject(MapObjectTypeEnum objectType)
        {
            switch (objectType)
            {
                case MapObjectTypeEnum.Point:
                    var marker = mapItemStorageMapObjects.Items.LastOrDefault(o => o is MapPushpin);

                    if (marker != null)
                    {
                        mapItemStorageMapObjects.Items.Remove(marker);
                    }
                    break;

                case MapObjectTypeEnum.Line:
                    var polygon = mapItemStorageMapObjects.Items.LastOrDefault(o => o is MapPolygon || o is MapPath);

                    if (polygon != null)
                    {
                        mapItemStorageMapObjects.Items.Remove(polygon);
                    }
                    break;          
            }

            _currentMapObjectBeingAdded = null;
        }

        /// <summary>
        /// Syncs the measuring state and starts listening to rotation steps. The designer's Dispose
        /// removes this handler again.
        /// </summary>
        public override void InitializeControl(IProject projectInfo, IReceiverManager receiverManager = null)
        {
            base.InitializeControl(projectInfo, receiverManager);
           
            MeasureModeChanged(Project.ProjectStatus.MeasureOngoing);

            _rotateHandler.RotationDegreeChanged += RotationDegreeChanged;
        }

        /// <summary>
        /// Brings the map up to date with the project. It plots swaths not yet in _swathsPlotted on
        /// a worker task, removes plotted swaths the project no longer has, draws map objects
        /// missing from _shownMapObjects and, while measuring, catches up the current swath. It
        /// then reattaches the storages, zooms on the first load and restores the zoom limits.
        /// Errors are logged, not thrown.
        /// </summary>
        public async Task LoadDataAsync()
        {
            if (Project != null)
            {
                try
                {
                    // A snapshot that is restored after loading, so ZoomAll requests cleared by
                    // layer or viewport events during the load are set back.
                    var zoomAll = ZoomAllWhenLoadComplete;
                    
                    if ((int)MainForm._debugLogLevel != 0 && (MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, $"Map:Load data started!");
                    }

                    // Zero here means the first load, which ends with ZoomAll.
                    var plottedSwaths = _swathsPlotted.Count;

                    var swaths = Project.GetSwaths(-1, false);

                    if (Project.ProjectStatus.MeasureOngoing)
                    {
                        // The swath being recorded is left to the current swath items.
                        swaths.RemoveAll(si => si.SwathNumber == Project.ProjectStatus.Swath);
                    }

                    // Except is deferred and evaluated at the count below, after new swaths have
                    // been added to _swathsPlotted. The new swaths are also in swaths, so they
                    // never appear as removed.
                    var removedSwaths = _swathsPlotted.Select(o => o.SwathNumber).Except(swaths.Select(o => o.SwathNumber));

                    if (swaths != null && swaths.Count > 0)
                    {
                        //Find new swaths

                        var newSwaths = swaths.Select(o => o.SwathNumber).Except(_swathsPlotted.Select(o => o.SwathNumber));
                        
                        // newSwaths is also deferred; it is enumerated for this count, for Any and
                        // again by the worker loop.
                        var newSwathsCount = newSwaths.Count();
                        
                        if ((int)MainForm._debugLogLevel != 0 && (MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, $"Map:Load data with {newSwathsCount} new swaths!");
                        }

                        if (newSwaths.Any())
                        {
                            // The worker builds items while rendering is suspended. The finally
                            // block resumes rendering even if a swath fails.
                            await Task.Run(() =>
                            {
                                List<CoordinateTraceInfo> coordinates;
                                var count = 0;
                                mapControl?.SuspendRender();
                                try
                                {
                                    foreach (var swathNumber in newSwaths)
                                    {
                                        var coordinatesResult = Project.OpenCoordinateAndTraceInfoForSwath(swathNumber, out var referenceTotalStationPointIndex, out var errors);

                                        if (coordinatesResult != null)
                                        {
                                            coordinates = coordinatesResult.Cast<CoordinateTraceInfo>().ToList();
                                        }
                                        else
                                        {
                                            coordinates = null;
                                        }

                                        // Before the first swath is plotted, a virtual layer is
                                        // placed around its first coordinate, geographic or
                                        // Cartesian depending on the positioning system.
                                        if (_swathsPlotted.Count == 0 && coordinates != null && coordinates.Count > 0)
                                        {
                                            CoordPoint center = null;
                                            switch (Project.PositioningSystem)
                                            {
                                                case PositioningSystemEnum.TotalStation:
                                                    center = new CartesianPoint(coordinates[0].LongitudeOrX, coordinates[0].LatitudeOrY);
                                                    break;

                                                case PositioningSystemEnum.GPS:
                                                    center = new GeoPoint(coordinates[0].LatitudeOrY, coordinates[0].LongitudeOrX);
                                                    break;
                                            }

                                            SetVirtualLayer(true, center);
                                        }

                                        // A negative setup index is treated as setup 0.
                                        if (referenceTotalStationPointIndex < 0)
                                        {
                                            referenceTotalStationPointIndex = 0;
                                        }

                                        // A swath with errors is skipped without entering
                                        // _swathsPlotted, so the next load tries it again.
                                        if (!string.IsNullOrEmpty(errors))
                                        {
                                            Logger.WriteLog(LogLevelEnum.Error, $"Could not plot swath {swathNumber} in map view. Error:{errors}");
                                            continue;
                                        }
                                        // With fewer than two coordinates, the else branch records
                                        // the swath as plotted without items, so it is not
                                        // retried. With two or more, it enters _swathsPlotted only
                                        // through AddSwath or AddSwathForTotalStation.
                                        if (coordinates != null && coordinates.Count > 1)
                                        {
                                            switch (Project.PositioningSystem)
                                            {
                                                case PositioningSystemEnum.TotalStation:

                                                    // Points closer than 0.02 to the previous kept point
                                                    // are dropped.
                                                    var normalizedCoordinates = FilterAndConvertCoordinates(coordinates, referenceTotalStationPointIndex, 0.02);
                                                    if (normalizedCoordinates != null && normalizedCoordinates.Count > 1)
                                                    {
                                                        AddSwathForTotalStation(swathNumber, normalizedCoordinates);
                                                    }
                                                    break;

                                                case PositioningSystemEnum.GPS:
                                                    if (_mapMode == CoordinateSystemEnum.GPS)
                                                    {
                                                        AddSwath(swathNumber, coordinates);
                                                    }
                                                    else
                                                    {
                                                        // In Cartesian mode, GPS swaths are projected around
                                                        // the shared origin. If no origin exists yet, this
                                                        // swath's first coordinate sets it.
                                                        if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null)
                                                        {
                                                            _centerCoordinateWhenUsingCartesianSystemForGpsData = coordinates[0];
                                                        }
                                                        var positions = ConvertFromGpsPositionsToCartesian(_centerCoordinateWhenUsingCartesianSystemForGpsData, coordinates);
                                                        if (positions != null && positions.Count > 1)
                                                        {
                                                            AddSwathForTotalStation(swathNumber, positions);
                                                        }
                                                    }

                                                    break;
                                            }
                                            // Each marker is placed at the stored coordinate whose
                                            // trace number matches its own; markers without a
                                            // match are skipped.
                                            var markers = Project.OpenMarkers(swathNumber);
                                            if (markers != null && markers.Count > 0)
                                            {
                                                foreach (var marker in markers)
                                                {
                                                    var foundCoord = CoreService.GetCoordinateForTraceNumber(marker.TraceNumber, coordinates);
                                                    if (foundCoord != null)
                                                    {
                                                        AddMapObject(new MapObject(MapObjectDefinition.MarkerType.FeatureCode, "Marker")
                                                        { Positions = new List<Position3D> { new Position3D(foundCoord.TraceNumber, foundCoord.LongitudeOrX, foundCoord.LatitudeOrY, foundCoord.AltitudeOrZ) } });
                                                    }
                                                }
                                            }

                                        }
                                        else
                                        {
                                            _swathsPlotted.Add(new SwathPathInfo(swathNumber, Project.ProjectStatus.Swath));
                                        }
                                        ++count;
                                    }
                                }
                                finally
                                {
                                    mapControl.ResumeRender();
                                }
                            });

                            if ((int)MainForm._debugLogLevel != 0 && (MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                            {
                                Logger.WriteLog(LogLevelEnum.Info, $"Map:Load completed. Map mode:{_mapMode}!");
                            }
                        }
                    }

                    var removedSwathCount = removedSwaths.Count();
                    // Swath items are identified by their "Swath" attribute value.
                    if (removedSwathCount > 0)
                    {
                        mapControl.SuspendRender();
                        for (var i = 0; i < mapItemStorageSwaths.Items.Count; i++)
                        {
                            var item = mapItemStorageSwaths.Items[i];
                            if (removedSwaths.Contains((int)item.Attributes["Swath"].Value))
                            {
                                // Stepping i back after each removal keeps the next item from
                                // being skipped.
                                mapItemStorageSwaths.Items.RemoveAt(i--);
                            }
                        }

                        // Reverse buffers the whole query before yielding, so removing from
                        // _swathsPlotted inside the loop does not disturb the enumeration. Going
                        // from the highest index down keeps the lower indices valid: indices 1 and
                        // 3 are removed as 3, then 1.
                        foreach (var removed in _swathsPlotted.Select((o, i) => new { Index = i, Swath = o.SwathNumber }).Where(r => removedSwaths.Contains(r.Swath)).Reverse())
                        {
                            _swathsPlotted.RemoveAt(removed.Index);
                        }

                        mapControl.ResumeRender();
                    }

                    // Map objects are drawn on a worker task, and AddMapObject records each ID in
                    // _shownMapObjects as it goes.
                    var mapObjects = Project.MapObjects.GetMapObjectIds();

                    var notShownObjects = mapObjects.Except(_shownMapObjects);

                    if (notShownObjects.Any())
                    {
                        Logger.WriteLog(LogLevelEnum.Info, $"Map:Display map objects: {notShownObjects.Count()}!");
                        await Task.Run(() =>
                        {
                            try
                            {
                                // The loop runs on a worker thread, so suspending and resuming the
                                // control go through Invoke. The resume call also runs when
                                // AddMapObject throws; the objects not shown yet are tried again on
                                // the next load.
                                mapControl.Invoke(new MethodInvoker(() => mapControl.SuspendRender()));
                                try
                                {
                                    foreach (var mapObject in notShownObjects)
                                    {
                                        AddMapObject(Project.MapObjects[mapObject]);
                                    }
                                }
                                finally
                                {
                                    mapControl.Invoke(new MethodInvoker(() => mapControl.ResumeRender()));
                                }

                            }
                            catch (Exception ex)
                            {
                                Logger.WriteLog(LogLevelEnum.Error, "Map error:" + ex.Message, ex);
                            }
                        });
                    }

                    ZoomAllWhenLoadComplete = zoomAll;
                    // Outside measurement all coordinates are now on the map and live positions
                    // may be handled. While measuring, GetAndAddCoordinateForCurrentSwath sets the
                    // flag after its catch-up.
                    if (!Project.ProjectStatus.MeasureOngoing)
                    {
                        _allCoordinatesProcessed = true;
                    }

                    if (Project.ProjectStatus.MeasureOngoing)
                    {
                        // The catch-up runs on a worker; the add methods it calls marshal to the
                        // UI thread.
                        await Task.Run(() => GetAndAddCoordinateForCurrentSwath(true));
                    }
 
                    if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, $"Map load async complete! Zoom all set:{ZoomAllWhenLoadComplete}. All coordinates processed:{_allCoordinatesProcessed}");
                    }

                    // ClearVectorItems detaches the storages, so they are attached again here.
                    vectorItemsLayerSwaths.Data = mapItemStorageSwaths;
                    vectorItemsLayerMapObjects.Data = mapItemStorageMapObjects;
                    if (plottedSwaths == 0)
                    {
                        ZoomAll();
                    }

                    VerifyMapSettings();

                    mapControl.Invalidate();
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(LogLevelEnum.Error, "Map error:" + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Finishes a map object that the tool built point by point. For a Point, the last added
        /// item follows the Hide markers button. For a Line, the preview path is replaced by the
        /// polygon AddMapObject builds from the complete object. Objects without a matching
        /// definition are left as they are.
        /// </summary>
        public void MapObjectComplete(MapObject mapObject, CoordPoint lastPoint)
        {
            var definition = CoreService.DefinedMapObjects.SingleOrDefault(o => o.FeatureCode == mapObject.FeatureCode);
            
            if (definition != null)
            {
                switch (definition.MapObjectType)
                {
                    case MapObjectTypeEnum.Point:

                        mapItemStorageMapObjects.Items[mapItemStorageMapObjects.Items.Count - 1].Visible = windowsUIButtonPanel1.Buttons[2].IsChecked.Value;

                        break;

                    case MapObjectTypeEnum.Line:

                        if (_currentMapObjectBeingAdded != null)
                        {
                            SuspendRender();
                            // The preview path is removed and the finished object is drawn while
                            // rendering is suspended.
                            mapItemStorageMapObjects.Items.Remove(_currentMapObjectBeingAdded);

                            _currentMapObjectBeingAdded = null;

                            AddMapObject(mapObject);
                            ResumeRender();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Always runs on the button panel's UI thread. Starting a measurement empties the current
        /// swath's point lists. Stopping removes the swath's items and tagged markers, then reloads
        /// so the finished swath is drawn as a normal swath. The position is redrawn with
        /// double.MinValue, which selects the circle or cross marker.
        /// </summary>
        public void MeasureModeChanged(bool measureMode)
        {
            if (windowsUIButtonPanel1.InvokeRequired)
            {
                windowsUIButtonPanel1.BeginInvoke(new Action(() => MeasureModeChanged(measureMode)));
                return;
            }
            if (measureMode) //Only empty lists
            {
                _lastTickPositionForWheel = 0;

                if (_currentSwath != null)
                {
                    // Fetching for the new swath starts at index 0.
                    _currentSwath.LastFetchedCoordinateIndex = 0;
                    _currentSwath.LastReceivedValidCoordinateForCurrentSwath = null;
                    _currentSwath.PositionCenterLineMapItem?.Points.Clear();
                    _currentSwath.AreaMapItem?.Points.Clear();
                }
            }
            else if (_currentSwath != null)
            {
                if (_currentSwath.AreaMapItem != null)
                {
                    mapItemStorageSwaths.Items.Remove(_currentSwath.AreaMapItem);
                }

                if (_currentSwath.PositionCenterLineMapItem != null)
                {
                    mapItemStorageSwaths.Items.Remove(_currentSwath.PositionCenterLineMapItem);
                }

                //Remove markers for current swath
                for (var i = 0; i < mapItemStorageMapObjects.Items.Count; i++)
                {
                    // Every item with a Tag is removed. That covers the pushpins
                    // AddPointForMapObject tags with true, and also the ellipses and polygons
                    // AddMapObject tags with an object ID. Stepping i back keeps the next item
                    // from being skipped.
                    if (mapItemStorageMapObjects.Items[i].Tag != null)
                    {
                        mapItemStorageMapObjects.Items.RemoveAt(i--);
                    }
                }

                //Reload plot
                Helper.ForgetTaskResultButNotExceptions(LoadDataAsync());
                // Runs right away, without waiting for the reload.
                ShowCurrentPosition(_lastReceivedPosition, double.MinValue);
             }
        }

        public void RefreshStatus()
        {
            channelSelectorControl.UpdateChannelInformation();
        }

        /// <summary>
        /// Recolours every item that has a "Swath" attribute. The matching swath gets the active
        /// colour and the rest get the normal swath colour.
        /// </summary>
        public void SetActiveSwath(int swathNumber)
        {
            foreach (var item in mapItemStorageSwaths.Items)
            {
                if (item.Attributes["Swath"] != null)
                {
                    if (Convert.ToInt32(item.Attributes["Swath"].Value) == swathNumber)
                    {
                        item.Fill = item.Stroke = Constants.ColorActiveSwath;
                    }
                    else
                    {
                        item.Fill = item.Stroke = Constants.ColorSwath;
                    }
                }
            }

            mapControl.Invalidate();
        }

        public void StartNewMapObjectTool()
        {
            StartWorkMode(WorkModeEnum.NewObject);
        }

        /// <summary>
        /// Raised on a click release outside measurement, with the number from the clicked item's
        /// "Swath" attribute.
        /// </summary>
        public event Action<int> SelectedSwathClicked;

        /// <summary>
        /// Extends a strip polygon by one boundary pair. The points are kept as the left edge in
        /// order followed by the right edge in reverse, so each new pair goes into the middle. The
        /// polygon grows as [L0, R0], then [L0, L1, R1, R0], then [L0, L1, L2, R2, R1, R0].
        /// </summary>
        private static void AddAreaPoints(CoordPoint[] points, MapPolygon area)
        {
            var offset = area.Points.Count / 2;

            if (area.Points.Count > 0)
            {
                //Calculate which set of points to replace once area swath is filled
                if (points[0] is GeoPoint pt)
                {
                    // The pair is swapped when its first point is farther than its second from the
                    // last left point, and its second point is farther than its first from the
                    // last right point. A pair that arrives in flipped order therefore still
                    // extends the correct sides.
                    var p0 = (GeoPoint)area.Points[offset - 1];
                    var distp01 = GeoUtils.CalculateDistance(p0, pt);
                    var distp02 = GeoUtils.CalculateDistance(p0, (GeoPoint)points[1]);
                    var p1 = (GeoPoint)area.Points[offset];
                    var distp11 = GeoUtils.CalculateDistance(p1, pt);
                    var distp12 = GeoUtils.CalculateDistance(p1, (GeoPoint)points[1]);

                    if (distp01 > distp02 && distp12 > distp11)
                    {
                        //inverse point 0 and 1
                        (points[0], points[1]) = (points[1], points[0]);
                    }
                }
                else
                {
                    var p0 = (CartesianPoint)area.Points[offset - 1];
                    var cpt = (CartesianPoint)points[0];
                    var distp01 = Math.Sqrt(Math.Pow(cpt.X - p0.X, 2) + Math.Pow(cpt.Y - p0.Y, 2));
                    cpt = (CartesianPoint)points[1];
                    var distp02 = Math.Sqrt(Math.Pow(cpt.X - p0.X, 2) + Math.Pow(cpt.Y - p0.Y,2));

                    var p1 = (CartesianPoint)area.Points[offset];
                    cpt = (CartesianPoint)points[0];
                    var distp11 = Math.Sqrt(Math.Pow(cpt.X - p1.X, 2) + Math.Pow(cpt.Y - p1.Y, 2));
                    cpt = (CartesianPoint)points[1];
                    var distp12 = Math.Sqrt(Math.Pow(cpt.X - p1.X, 2) + Math.Pow(cpt.Y - p1.Y, 2));
                    if (distp01 > distp02 && distp12 > distp11)
                    {
                        //inverse point 0 and 1
                        (points[0], points[1]) = (points[1], points[0]);
                    }
                }
            }

            // With an empty polygon the offset is 0, which gives [p0, p1].
            area.Points.Insert(offset++, points[0]);
            area.Points.Insert(offset, points[1]);
        }

        /// <summary>
        /// Replays stored GPS positions into the current swath, synchronously on the UI thread, so
        /// the caller's fetch loop waits until the batch is drawn. Bearings come from
        /// ProcessCoordinate over the batch itself, starting with no reference. A batch's first
        /// point therefore has bearing −1 and is used only if it starts a new swath. Rendering
        /// stays suspended for the whole batch and is resumed even after an error.
        /// </summary>
        private void AddCoordinateRangeForCurrentSwathGps(List<IPosData> list, bool lockTaken)
        {
            if (mapControl.InvokeRequired)
            {
                mapControl.Invoke(new MethodInvoker(() => AddCoordinateRangeForCurrentSwathGps(list, lockTaken)));
                return;
            }

            SuspendRender();

            try
            {
                CoordPoint last = null;
                foreach (var data in list)
                {
                    var coordPoint = ConvertPointToCurrentCoordinateSystem(data);
                    // last moves on as for live fixes, so each point gets its bearing from the
                    // replayed points before it.
                    var calc = ProcessCoordinate(coordPoint, last, _mapMode, null);
                    // Each point's bearing comes from the replayed points before it in this batch.
                    // Only bearings of 0 or more update _bearingFromReceivedPositions.
                    last = calc.nextReceivedCoordinateForBearingCalculation;
                    if (calc.bearing >= 0)
                    {
                        _bearingFromReceivedPositions = calc.bearing;
                    }

                    // Cartesian mode hands the projected point to the plane overload. Geographic
                    // mode hands over the raw position, because the GPS overload applies the array
                    // offsets itself.
                    if (_mapMode == CoordinateSystemEnum.CartesianCoordinates)
                    {
                        AddCoordinateForCurrentSwath(new Position3D { X = coordPoint.GetX(), Y = coordPoint.GetY() },
                        calc.bearing, true, lockTaken);
                    }
                    else
                    {
                        AddCoordinateForCurrentSwath(data, calc.bearing, true, lockTaken);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Error, $"Error when adding coordinate range for GPS:{ex.Message}. Points to add:{(list == null ? "No points" : string.Join(";", list.Select(o=> $"lat:{o.Latitude}, lon={o.Longitude}, alt={o.Altitude}")))}");
            }

            ResumeRender();
        }

        /// <summary>
        /// Replays stored total-station positions into the current swath on the UI thread. Bearings
        /// come from positions moved into the first setup, while the raw position goes to
        /// AddCoordinateForCurrentSwath, which makes that move itself. Off the UI thread, an empty
        /// or null list returns without marshalling.
        /// </summary>
        private void AddCoordinateRangeForCurrentSwathTotalStation(List<IPosData> list, bool lockTaken)
        {
            if (mapControl.InvokeRequired)
            {
                if (list != null && list.Count > 0)
                {
                    mapControl.Invoke(new MethodInvoker(() => AddCoordinateRangeForCurrentSwathTotalStation(list, lockTaken)));
                    return;
                }
            }
            else
            {
                try
                {
                    SuspendRender();
                
                    CoordPoint last = null;
                    foreach (var data in list ?? new List<IPosData>())
                    {
                        // Entries are skipped while no current swath state exists.
                        if (data != null && _currentSwath != null)
                        {
                            var calc = ProcessCoordinate(new CartesianPoint(data.Longitude, data.Latitude), last, _mapMode, ConvertTotalStationPositionToFirstSetup);
                            last = calc.nextReceivedCoordinateForBearingCalculation;

                            AddCoordinateForCurrentSwath(new Position3D { X = data.Longitude, Y = data.Latitude, Z = data.Altitude },
                                calc.bearing, true, lockTaken);                        
                        }
                    }

                    ResumeRender();

                }catch(Exception ex)
                {
                    Logger.WriteLog(LogLevelEnum.Error, "AddCoordinateRangeForCurrentSwathTotalStation error:" + ex.Message, ex);
                }

            }
           
        }

        /// <summary>
        /// Draws stored markers for the current swath as map objects. Unlike the coordinate replay,
        /// this marshals with BeginInvoke, so the caller does not wait.
        /// </summary>
        private void AddMarkerCoordinateRangeForCurrentSwathGps(List<IPosData> list)
        {
            if (mapControl.InvokeRequired)
            {
                mapControl.BeginInvoke(new MethodInvoker(() => AddMarkerCoordinateRangeForCurrentSwathGps(list)));
                return;
            }

            SuspendRender();

            foreach (var data in list)
            {
                AddMapObject(new MapObject(MapObjectDefinition.MarkerType.FeatureCode, "Marker") { Positions = new List<Position3D> { new Position3D { X = data.Longitude, Y = data.Latitude, Z = data.Altitude } } });
            }

            ResumeRender();
        }

        /// <summary>
        /// Draws a stored map object. The definition is looked up by feature code; SingleOrDefault
        /// throws if two definitions share a code. Without a match, the marker type or an unknown
        /// type built from the object is used. One position gives a circle plus a symbol label,
        /// more positions give a strip polygon, and the ID is added to _shownMapObjects.
        /// </summary>
        private void AddMapObject(MapObject mapObject)
        {
            var definition = CoreService.DefinedMapObjects.SingleOrDefault(o => o.FeatureCode == mapObject.FeatureCode);

            if (definition == null)
            {
                if (mapObject.FeatureCode == MapObjectDefinition.MarkerType.FeatureCode)
                {
                    definition = MapObjectDefinition.MarkerType;
                }
                else
                {
                    definition = MapObjectDefinition.CreateUnknownTypeFromExisting(mapObject);
                }
            }

            var attribute = new MapItemAttribute { Name = "Name", Value = mapObject.ObjectName };


            var points = new List<CoordPoint>();


            for (var i = 0; i < mapObject.Positions.Count; i++)
            {
                // Geographic mode reads X as longitude and Y as latitude. In Cartesian mode, GPS
                // projects are projected around the shared origin, and total-station objects are
                // moved from their own setup into setup 0.
                if (_mapMode == CoordinateSystemEnum.GPS)
                {
                    points.Add(new GeoPoint(mapObject.Positions[i].Y, mapObject.Positions[i].X));
                }
                else
                {
                    var position = mapObject.Positions[i];
                    if (Project.PositioningSystem == PositioningSystemEnum.GPS)
                    {
                        if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null)
                        {
                            _centerCoordinateWhenUsingCartesianSystemForGpsData = new CoordinateTraceInfo(0) { LongitudeOrX = position.X, LatitudeOrY = position.Y };
                        }

                        position = ConvertFromGpsPositionToCartesian(_centerCoordinateWhenUsingCartesianSystemForGpsData, position);
                    }
                    else
                    {
                        if (Project.TotalStationSetups != null && Project.TotalStationSetups.CanConversionBeDoneBetweenSetups(mapObject.TotalStationSetupIndex, 0, out var error))
                        {
                            position = Project.TotalStationSetups.TransformPositionBetweenTotalStationSetups(mapObject.Positions[i], mapObject.TotalStationSetupIndex, 0);
                        }
                    }

                    points.Add(new CartesianPoint(position.X, position.Y));
                }
            }

            if (mapObject.Positions.Count == 1)
            {
                //Create ellipse
                MapEllipse ellipse;
                if (_mapMode == CoordinateSystemEnum.CartesianCoordinates)
                {
                    // The circle's width and height are both definition.Width / 1000.
                    ellipse = MapEllipse.CreateByCenter(mapControl.CoordinateSystem, points[0], definition.Width / 1000D, definition.Width / 1000D);
                }
                else
                {
                    ellipse = MapEllipse.CreateByCenter(mapControl.CoordinateSystem, points[0], definition.Width / 1000D, definition.Width / 1000D);
                }

                ellipse.Fill = definition.ObjectColor;
                ellipse.Tag = mapObject.ID;
                ellipse.ToolTipPattern = "{Name}";
                ellipse.Attributes.Add(attribute);
                mapItemStorageMapObjects.Items.Add(ellipse);

                //Add surface feature text
                var customPushpin = new MapCustomElement();
                ((MapPointer)customPushpin).Location = points[0];
                ((MapPointer)customPushpin).Text = definition.Symbol.ToString();
                customPushpin.ToolTipPattern = "{Name}";
                customPushpin.Attributes.Add(attribute);
                // The Hide markers button at index 2 sets the final visibility; the settings value
                // assigned here is overwritten on the next line.
                customPushpin.Visible = Settings.Default.ShowSurfaceFeatures;
                customPushpin.Visible = windowsUIButtonPanel1.Buttons[2].IsChecked.Value; 


                mapItemStorageMapObjects.Items.Add(customPushpin);
            }
            else
            {
                //Create polygon
                var polygon = new MapPolygon
                {
                    StrokeWidth = 1,
                    Stroke = Color.DarkRed,
                    Fill = Color.DarkSalmon,
                    HighlightedFill = Color.YellowGreen,
                };
                polygon.Attributes.Add(attribute);

                polygon.Tag = mapObject.ID;
                polygon.ToolTipPattern = "{Name}";


                // Each point gets a boundary pair across the bearing toward the next point, with
                // width definition.Width, and the last point reuses the final bearing. For points
                // A, B and C, the pairs sit at A along A→B, at B along B→C and at C along B→C.
                var bearing = 0d;
                var p0 = points[0];
                for (var i = 1; i < points.Count; i++)
                {
                    if (_mapMode == CoordinateSystemEnum.GPS)
                    {
                        bearing = GeoUtils.CalculateBearing((GeoPoint)p0, (GeoPoint)points[i]);
                    }
                    else
                    {
                        bearing = CoreCoordinateService.CalculateBearingForCarthesianCoordinates(((CartesianPoint)p0).X, ((CartesianPoint)p0).Y, ((CartesianPoint)points[i]).X, ((CartesianPoint)points[i]).Y);
                    }

                    AddAreaPoints(CalculateBoundaries(p0, bearing, definition == null ? 2D : definition.Width), polygon);

                    p0 = points[i];
                }

                AddAreaPoints(CalculateBoundaries(p0, bearing, definition == null ? 2D : definition.Width), polygon);

                polygon.Visible = Settings.Default.ShowSurfaceFeatures;
                // The polygon is stored only if it has points, and its visibility again follows
                // the Hide markers button.
                if (polygon.Points.Count > 0)
                {
                    mapItemStorageMapObjects.Items.Add(polygon);
                    polygon.Visible = windowsUIButtonPanel1.Buttons[2].IsChecked.Value; 
                }
            }

            _shownMapObjects.Add(mapObject.ID);
        }

        /// <summary>
        /// Adds the tool's latest point. A Point type creates a pushpin showing the definition's
        /// symbol and ends any line in progress. A Line type starts a red open path on the first
        /// call and extends its first segment on later calls. A null point is ignored.
        /// </summary>
        private void AddPointForMapObject(MapObjectDefinition mapObject, CoordPoint point, bool markerForCurrentSwath)
        {
            if (point != null)
            {
                var attributes = new MapItemAttributeCollection();
                var attribute = new MapItemAttribute { Name = "Name", Value = mapObject.FeatureCode };

                attributes.Add(attribute);
                SuspendRender();
                switch (mapObject.MapObjectType)
                {
                    case MapObjectTypeEnum.Point:
                        //Create pushpin
                        _currentMapObjectBeingAdded = null;
                        var pin = new MapPushpin
                        {
                            Location = point
                        };
                        if (markerForCurrentSwath)
                            pin.Tag = true; //Used to identify markers that are eligible for deletion

                        pin.TextColor = mapObject.ObjectColor;
                        pin.Text = mapObject.Symbol.ToString();
                        pin.Attributes.AddRange(attributes);

                        mapItemStorageMapObjects.Items.Add(pin);
                        break;

                    case MapObjectTypeEnum.Line:
                       
                        if (_currentMapObjectBeingAdded == null)
                        {
                            _currentMapObjectBeingAdded = new MapPath();
                            _currentMapObjectBeingAdded.Attributes.AddRange(attributes);
                            var segment = new MapPathSegment
                            {
                                IsFilled = false,
                                Stroke = Color.Red,
                                IsClosed = false,
                                StrokeWidth = 5
                            };

                            _currentMapObjectBeingAdded.Segments.Add(segment);
                            segment.Points.Add(point);

                            mapItemStorageMapObjects.Items.Add(_currentMapObjectBeingAdded);
                        }
                        else
                        {
                            _currentMapObjectBeingAdded.Segments[0].Points.Add(point);
                        }
           
                        break;
                }
               
                ResumeRender();
            }
        }

        /// <summary>
        /// Draws a finished GPS swath. Points within 0.02 of the last kept point are dropped, and
        /// the area polygon gets array boundary pairs along the bearing between kept points. The
        /// area is stored with "Name" and "Swath" attributes and recorded in _swathsPlotted. The
        /// centre-line path stays inside SwathPathInfo and is not added to the storage.
        /// </summary>
        private void AddSwath(int swathNumber, List<CoordinateTraceInfo> coordinates)
        {
            var swathPath = new SwathPathInfo(swathNumber, Project.ProjectStatus.Swath);
            if (coordinates != null && coordinates.Count > 1)
            {
                var path = new MapPathSegment
                {
                    IsClosed = false,
                    IsFilled = false,
                    StrokeWidth = 1,
                    Stroke = Color.Red
                };

                GeoPoint prev = null;
                GeoPoint next = null;


                CoordinateTraceInfo coordInfo;
                coordInfo = coordinates[0];
                prev = new GeoPoint(coordInfo.LatitudeOrY, coordInfo.LongitudeOrX);
                path.Points.Add(prev);

                var dist = -1d;
                for (var i = 1; i < coordinates.Count; i++)
                {
                    coordInfo = coordinates[i];
                    next = new GeoPoint(coordInfo.LatitudeOrY, coordInfo.LongitudeOrX);


                    if (prev != null)
                    {
                        dist = GeoUtils.CalculateDistance(prev, next); 
                    }

                    // Example: for points at distances 0, 1 and 1.01, the points at 0 and 1 are
                    // kept. The 1.01 point is then added as the last point below, so the line
                    // reaches the end.
                    if (prev == null || dist >= 0.02) //Minimum distance is 2 cm
                    {
                        path.Points.Add(next);
                        prev = next;
                    }

                }

                // The last coordinate is added only when the filter dropped it. If it was kept,
                // prev and next are the same object and it is not added twice.
                if (prev != next && path.Points.Count > 0)
                {
                    path.Points.Add(next); //add last
                }
                
                // Add area
                if (path.Points.Count > 1)
                {
                    var bearing = 0d;
                    for (var i = 1; i < path.Points.Count; i++)
                    {
                        prev = (GeoPoint)path.Points[i - 1];
                        next = (GeoPoint)path.Points[i];

                        bearing = GeoUtils.CalculateBearing(prev, next);
                        AddAreaPoints(CalculateArrayBoundaries(prev, bearing), swathPath.Area);
                    }

                    // The last point reuses the bearing of the final segment.
                    AddAreaPoints(CalculateArrayBoundaries(next, bearing), swathPath.Area);
                }


                var attribute = new MapItemAttribute { Name = "Name", Value = $"{QuadaLor.Language.Resources.Swath_Text} {swathPath.SwathNumber}" };
                swathPath.Area.Attributes.Add(attribute);
                attribute = new MapItemAttribute { Name = "Swath", Value = swathPath.SwathNumber };
                swathPath.Area.Attributes.Add(attribute);

                swathPath.Path.Segments.Add(path);
                swathPath.Area.ToolTipPattern = "{Name}";
                mapItemStorageSwaths.Items.Add(swathPath.Area);

                _swathsPlotted.Add(swathPath);


            }
        }

        /// <summary>
        /// Draws a finished swath from plane positions, for total-station swaths and for GPS swaths
        /// projected in Cartesian mode. It uses the same 0.02 thinning, area building and
        /// attributes as AddSwath.
        /// </summary>
        private void AddSwathForTotalStation(int swathNumber, List<Position3D> coordinates)
        {
            var swathPath = new SwathPathInfo(swathNumber, Project.ProjectStatus.Swath);
            if (coordinates != null && coordinates.Count > 1)
            {
                var path = new MapPathSegment
                {
                    IsClosed = false,
                    IsFilled = false,
                    StrokeWidth = 1,
                    Stroke = Color.Red
                };

                Position3D prev = null;
                Position3D next = null;

                CartesianPoint prevCart = null;
                CartesianPoint nextCart = null;


                Position3D coordInfo;
                coordInfo = coordinates[0];
                prev = coordInfo;

                //Add center line
                path.Points.Add(CastPosition3DToCartesian(prev));

                for (var i = 1; i < coordinates.Count; i++)
                {
                    coordInfo = coordinates[i];
                    next = coordInfo;

                    if (CoreCoordinateService.CalculateDistance(prev, next) >= 0.02) //Minimum distance is 2 cm
                    {
                        nextCart = CastPosition3DToCartesian(next);
                        path.Points.Add(nextCart);
                        prev = next;
                    }
                }

                if (!ReferenceEquals(prev, next) && path.Points.Count > 0)
                {
                    path.Points.Add(CastPosition3DToCartesian(next)); //add last
                }


                //Add area
                if (path.Points.Count > 1)
                {
                    double bearing = 0;
                    for (var i = 1; i < path.Points.Count; i++)
                    {
                        prevCart = (CartesianPoint)path.Points[i - 1];
                        nextCart = (CartesianPoint)path.Points[i];

                        bearing = CoreCoordinateService.CalculateBearingForCarthesianCoordinates(prevCart.X, prevCart.Y, nextCart.X, nextCart.Y);
                        AddAreaPoints(CalculateArrayBoundaries(prevCart, bearing), swathPath.Area);
                    }

                    AddAreaPoints(CalculateArrayBoundaries(nextCart, bearing), swathPath.Area);
                }


                var attribute = new MapItemAttribute { Name = "Name", Value = $"{QuadaLor.Language.Resources.Swath_Text} {swathPath.SwathNumber}" };
                swathPath.Area.Attributes.Add(attribute);
                attribute = new MapItemAttribute { Name = "Swath", Value = swathPath.SwathNumber };
                swathPath.Area.Attributes.Add(attribute);

                swathPath.Area.ToolTipPattern = "{Name}";
                mapItemStorageSwaths.Items.Add(swathPath.Area);

                _swathsPlotted.Add(swathPath);
            }
        }


        /// <summary>
        /// Returns two points width / 2 on either side of pt, across the bearing. The geographic
        /// branch lists bearing − 90 first and the Cartesian branch lists bearing + 90 first;
        /// AddAreaPoints sorts the sides by distance anyway. C# % keeps the sign of the left
        /// operand, so a bearing of 30 gives −60.
        /// </summary>
        private static CoordPoint[] CalculateBoundaries(CoordPoint pt, double bearing, double width)
        {
            if (pt is GeoPoint geoPoint)
            {
                var geoCoords0 = CoreCoordinateService.OffsetGeoPoint(geoPoint.Latitude, geoPoint.Longitude, width / 2, (bearing - 90) % 360);
                var geoCoords1 = CoreCoordinateService.OffsetGeoPoint(geoPoint.Latitude, geoPoint.Longitude, width / 2, (bearing + 90) % 360);
                return new GeoPoint[] 
                {
                        new GeoPoint(geoCoords0[0], geoCoords0[1])
                        , new GeoPoint(geoCoords1[0], geoCoords1[1])
                };
            }

            var cartesianPt = (CartesianPoint)pt;
            var cartCoords0 = CoreCoordinateService.OffsetCartesian(cartesianPt.X, cartesianPt.Y, width / 2, (bearing + 90D) % 360D);
            var cartCoords1 = CoreCoordinateService.OffsetCartesian(cartesianPt.X, cartesianPt.Y, width / 2, (bearing - 90D) % 360D);
      
            return new CartesianPoint[] { new CartesianPoint(cartCoords0[0], cartCoords0[1])
                , new CartesianPoint(cartCoords1[0], cartCoords1[1]) 
            };
        }

        /// <summary>
        /// Returns the two outer edges of the array across the bearing. Point 0 is pt offset by
        /// −LowerLeft.X along bearing − 90, and point 1 is pt offset by LowerLeft.X + Width along
        /// bearing + 90. With X = −1 and Width = 2, each point lies 1 away on either side. In the
        /// geographic branch, a non-zero LowerLeft.Y also moves both points by −Y along bearing −
        /// 180; the Cartesian branch swaps the two directions and has no Y step.
        /// </summary>
        private CoordPoint[] CalculateArrayBoundaries(CoordPoint pt, double bearing)
        {
            if (pt is GeoPoint geoPoint)
            {
                var points = new GeoPoint[2];
                var coords = CoreCoordinateService.OffsetGeoPoint(geoPoint.Latitude, geoPoint.Longitude, -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X, (bearing - 90) % 360);
                if (Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.Y != 0)
                {
                    coords = CoreCoordinateService.OffsetGeoPoint(coords[0], coords[1], -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.Y, (bearing - 180) % 360);
                }

                points[0] = new GeoPoint(coords[0], coords[1]);

                coords = CoreCoordinateService.OffsetGeoPoint(geoPoint.Latitude, geoPoint.Longitude, Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X + Project.ProjectStatus.ArraySizeAndPosition.Width, (bearing + 90) % 360);
                if (Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.Y != 0)
                {
                    coords = CoreCoordinateService.OffsetGeoPoint(coords[0], coords[1], -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.Y, (bearing - 180) % 360);
                }

                points[1] = new GeoPoint(coords[0], coords[1]);

                return points;
            }

            var cartesianPt = (CartesianPoint)pt;
            var cartCoords0 = CoreCoordinateService.OffsetCartesian(cartesianPt.X, cartesianPt.Y, -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X, (bearing + 90D) % 360D);
            var cartCoords1 = CoreCoordinateService.OffsetCartesian(cartesianPt.X, cartesianPt.Y, Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X + Project.ProjectStatus.ArraySizeAndPosition.Width, (bearing - 90D) % 360D);

            return new CartesianPoint[2] { new CartesianPoint(cartCoords0[0], cartCoords0[1])
                , new CartesianPoint(cartCoords1[0], cartCoords1[1]) 
            };
        }

        /// <summary>
        /// Centres on the last position unless a zoom is in progress. In Cartesian mode a
        /// geographic position is first projected around the shared origin, setting the origin if
        /// none exists. refreshMap only adds an Invalidate call. Errors are logged.
        /// </summary>
        private void CenterMapToLastReceivedPosition(bool refreshMap)
        {
            try
            {
                if (!_blockCenterMap && _lastReceivedPosition != null)
                {
                    CoordPoint center = null;
                    if (_mapMode == CoordinateSystemEnum.GPS)
                    {
                        center = ((GeoPoint)_lastReceivedPosition);
                        if (refreshMap)
                        {
                            mapControl.Invalidate();
                        }
                    }
                    else
                    {
                        if (_lastReceivedPosition is GeoPoint geoPoint)
                        {
                            if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null)
                            {
                                _centerCoordinateWhenUsingCartesianSystemForGpsData = new CoordinateTraceInfo { LatitudeOrY = geoPoint.Latitude, LongitudeOrX = geoPoint.Longitude };
                            }

                            center = CastPosition3DToCartesian(ConvertFromGpsPositionToCartesian(_centerCoordinateWhenUsingCartesianSystemForGpsData, new PosData(DateTime.Today, PositioningSystemEnum.GPS) { Latitude = geoPoint.Latitude, Longitude = geoPoint.Longitude }));
                        }
                        else
                        {
                            center = _lastReceivedPosition;
                        }
                        if (refreshMap)
                        {
                            mapControl.Invalidate();
                        }
                    }

                    if (center != null)
                    {
                        CenterMap(center.GetX(), center.GetY());
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Error, $"Center map error when center on coordinate {_lastReceivedPosition}:{ex.Message}", ex);
            }
        }

        /// <summary>
        /// Empties a layer's storage and detaches it. For the swath and object layers it also marks
        /// them as not loaded, so VectorItemsLayer_DataLoaded waits for both before zooming.
        /// </summary>
        private void ClearVectorItems(VectorItemsLayer vectorLayer)
        {
            if (vectorLayer == vectorItemsLayerMapObjects || vectorLayer == vectorItemsLayerSwaths) //We need to know when all map items for swaths has been populated
            {
                if (!_dataLoadedComplete.ContainsKey(vectorLayer))
                {
                    _dataLoadedComplete.Add(vectorLayer, false);
                }
                else
                {
                    _dataLoadedComplete[vectorLayer] = false;
                }
            }

            if (vectorLayer.Data != null)
            {
                if (vectorLayer.Data is MapItemStorage mapItemStorage)
                {
                    mapItemStorage.Items.Clear();
                }
            }

            vectorLayer.Data = null;
        }

        /// <summary>
        /// Geographic mode returns the position as a GeoPoint. Cartesian mode projects it around
        /// the shared origin, and this call sets the origin to the position if none exists.
        /// </summary>
        private CoordPoint ConvertPointToCurrentCoordinateSystem(IPosData data)
        {
            if (_mapMode == CoordinateSystemEnum.CartesianCoordinates)
            {
                if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null)
                {
                    _centerCoordinateWhenUsingCartesianSystemForGpsData = new CoordinateTraceInfo(0) { LongitudeOrX = data.Longitude, LatitudeOrY = data.Latitude };
                }

                var pos3D = new CoordinateTraceInfo();
                CoreCoordinateService.ConvertCoordinateFromLatAndLong(_centerCoordinateWhenUsingCartesianSystemForGpsData.LatitudeOrY, data.Latitude - _centerCoordinateWhenUsingCartesianSystemForGpsData.LatitudeOrY, data.Longitude - _centerCoordinateWhenUsingCartesianSystemForGpsData.LongitudeOrX, out pos3D.LatitudeOrY, out pos3D.LongitudeOrX);
                return new CartesianPoint(pos3D.LongitudeOrX, pos3D.LatitudeOrY);
            }

            return new GeoPoint(data.Latitude, data.Longitude);
        }

        /// <summary>
        /// Projects each GPS coordinate relative to center. Trace number and altitude come from one
        /// reused, fresh CoordinateTraceInfo, not from the inputs.
        /// </summary>
        private static List<Position3D> ConvertFromGpsPositionsToCartesian(CoordinateTraceInfo center, List<CoordinateTraceInfo> gpsPositions)
        {
            var retVal = new List<Position3D>();
            var coord = new CoordinateTraceInfo();
            for (var i = 0; i < gpsPositions.Count; i++)
            {
                var gp = gpsPositions[i];
                CoreCoordinateService.ConvertCoordinateFromLatAndLong(center.LatitudeOrY, gp.LatitudeOrY - center.LatitudeOrY, gp.LongitudeOrX - center.LongitudeOrX, out coord.LatitudeOrY, out coord.LongitudeOrX);
                retVal.Add(new Position3D(coord.TraceNumber, coord.LongitudeOrX, coord.LatitudeOrY, coord.AltitudeOrZ));
            }

            return retVal;
        }

        private static Position3D ConvertFromGpsPositionToCartesian(CoordinateTraceInfo center, IPosData gpsPosition)
        {
            var coord = new CoordinateTraceInfo();
            CoreCoordinateService.ConvertCoordinateFromLatAndLong(center.LatitudeOrY, gpsPosition.Latitude - center.LatitudeOrY, gpsPosition.Longitude - center.LongitudeOrX, out coord.LatitudeOrY, out coord.LongitudeOrX);
            return new Position3D(coord.TraceNumber, coord.LongitudeOrX, coord.LatitudeOrY, coord.AltitudeOrZ);
        }

        private static Position3D ConvertFromGpsPositionToCartesian(CoordinateTraceInfo center, Position3D gpsPosition)
        {
            var coord = new CoordinateTraceInfo();
            CoreCoordinateService.ConvertCoordinateFromLatAndLong(center.LatitudeOrY, gpsPosition.Y - center.LatitudeOrY, gpsPosition.X - center.LongitudeOrX, out coord.LatitudeOrY, out coord.LongitudeOrX);
            return new Position3D(coord.TraceNumber, coord.LongitudeOrX, coord.LatitudeOrY, coord.AltitudeOrZ);
        }

        /// <summary>
        /// Moves a position from the last setup into setup 0 when possible, and returns it
        /// unchanged when the project has no setups. When setups exist but cannot be converted, the
        /// return value is left unset.
        /// </summary>
        private ResultStatus<Position3D> ConvertTotalStationPositionToFirstSetup(Position3D pos)
        {
            var retVal = new ResultStatus<Position3D>();
            //Convert from last setup

            if (Project.TotalStationSetups != null && Project.TotalStationSetups.CanConversionBeDoneBetweenSetups(Project.TotalStationSetups.Count - 1, 0, out _))
            {
                retVal.ReturnValue = Project.TotalStationSetups.TransformPositionBetweenTotalStationSetups(pos, Project.TotalStationSetups.Count - 1,  0);
            }
            else if(Project.TotalStationSetups == null)
            {
                retVal.ReturnValue = pos;
            }

            return retVal;
        }

        private static CartesianPoint CastPosition3DToCartesian(Position3D pos)
        { 
            return new CartesianPoint(pos.X, pos.Y);
          
        }

        private static void CreateAndAssignMiniMap()
        {
        }
     
      
        private void DoMouseClick(object sender, MouseEventArgs e)
        {
            switch (_workMode)
            {
            }
        }
        
        /// <summary>
        /// Reads the current swath's stored coordinates in batches and replays them, starting from
        /// the last fetched index or from 0. A null batch ends the loop; an empty batch does not.
        /// GPS projects also replay stored markers and set the shared origin from the first
        /// coordinate if needed. The reached indices are saved and _allCoordinatesProcessed is set.
        /// Errors are logged.
        /// </summary>
        private void GetAndAddCoordinateForCurrentSwath(bool useLastFetchedIndex = true, bool lockTaken = false)
        {
            try
            {
                if (Project.PositioningSystem == PositioningSystemEnum.GPS)
                {
                    int fromIndex = useLastFetchedIndex ? _currentSwath.LastFetchedCoordinateIndex : 0;
                    var coords = Project.GetCoordinatesForCurrentSwathGps(fromIndex);

                    if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null && coords != null && coords.Count > 0)
                    {
                        _centerCoordinateWhenUsingCartesianSystemForGpsData = new CoordinateTraceInfo { LatitudeOrY = coords[0].Latitude, LongitudeOrX = coords[0].Longitude };
                    }


                    do
                    {
                        if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, $"Get coordinates: from index {fromIndex}. Fetched coordinates:{(coords == null ? 0 : coords.Count)}");
                        }

                        if (coords != null && coords.Count > 0)
                        {
                            fromIndex = fromIndex + coords.Count;


                            //Simulate position received to handle bearing calculation
                            _lastReceivedPosition = ConvertPointToCurrentCoordinateSystem(coords[coords.Count - 1]);

                            // The batch's last point has just become the last received position,
                            // so the marker and centring use it as if it had arrived live.
                            AddCoordinateRangeForCurrentSwathGps(coords, lockTaken);
                        }

                        coords = Project.GetCoordinatesForCurrentSwathGps(fromIndex);
                    } while (coords != null);

                    _currentSwath.LastFetchedCoordinateIndex = fromIndex;

                    // The position is drawn only once a bearing above 0 is known.
                    if (Project.CoordinateCountReceived >= 1 && _lastReceivedPosition != null && _bearingFromReceivedPositions > 0)
                    {
                        ShowCurrentPosition(_lastReceivedPosition, _bearingFromReceivedPositions);
                    }

                    //Apply updated index
                    fromIndex = _currentSwath.LastFetchedMarkerIndex;
                    // Marker fetching resumes from its own index, separate from the coordinate
                    // index.
                    coords = Project.GetMarkerCoordinatesForCurrentSwath(fromIndex);

                    do
                    {
                        if (coords != null && coords.Count > 0)
                        {
                            fromIndex = fromIndex + coords.Count;
                            AddMarkerCoordinateRangeForCurrentSwathGps(coords);
                        }

                        //Fetch next bunch of coords
                        coords = Project.GetMarkerCoordinatesForCurrentSwath(fromIndex);
                    } while (coords != null);

                    _currentSwath.LastFetchedMarkerIndex = fromIndex;
                }
                else
                {
                    int fromIndex = useLastFetchedIndex ? _currentSwath.LastFetchedCoordinateIndex : 0;
                    var coords = Project.GetCoordinatesForCurrentSwathTotalStation(fromIndex);

                    do
                    {
                        if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, $"Get coordinates: from index {fromIndex}. Fetched coordinates:{(coords == null ? 0 : coords.Count)}");
                        }

                        if (coords != null && coords.Count > 0)
                        {
                            fromIndex = fromIndex + coords.Count;

                            AddCoordinateRangeForCurrentSwathTotalStation(coords, lockTaken);
                        }

                        coords = Project.GetCoordinatesForCurrentSwathTotalStation(fromIndex);
                    } while (coords != null);

                    _currentSwath.LastFetchedCoordinateIndex = fromIndex;

                    if (Project.CoordinateCountReceived >= 1 && _lastReceivedPosition != null && _bearingFromReceivedPositions > 0)
                    {
                        ShowCurrentPosition(_lastReceivedPosition, _bearingFromReceivedPositions);
                    }
                }

                _allCoordinatesProcessed = true;
                Logger.WriteLog(LogLevelEnum.Info, $"Map: Processed all coordinates for current swath complete");
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Error, "GetAndAddCoordinateForCurrentSwath error", ex);
            }
        }

        /// <summary>
        /// Creates the current swath's purple centre line and area polygon, tags both with "Name"
        /// and "Swath", stores them and starts the line at center. The area stays empty until the
        /// next point with a bearing. The marker index restarts at 0.
        /// </summary>
        private void InitializeCurrentSwathData(CoordPoint center)
        {
            if ((int)MainForm._debugLogLevel != 0 && (MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Map:Initializing swath {Project.ProjectStatus.Swath} for GPS");
            }

            _currentSwath.PositionCenterLineMapItem = new MapPolyline
            {
                StrokeWidth = 3,
                Stroke = Color.Purple,
            };

            _currentSwath.AreaMapItem = new MapPolygon
            {
                StrokeWidth = 1,
                Stroke = Color.LightCyan,
                Fill = Color.LightGreen,
                HighlightedFill = Color.Green
            };

            var attribute = new MapItemAttribute { Name = "Name", Value = $"{QuadaLor.Language.Resources.Swath_Text} {Project.ProjectStatus.Swath}" };
            _currentSwath.AreaMapItem.Attributes.Add(attribute);
            _currentSwath.PositionCenterLineMapItem.Attributes.Add(attribute);
            attribute = new MapItemAttribute { Name = "Swath", Value = Project.ProjectStatus.Swath };
            _currentSwath.Bearing = -1;
            _currentSwath.AreaMapItem.Attributes.Add(attribute);
            _currentSwath.PositionCenterLineMapItem.Attributes.Add(attribute);

            mapItemStorageSwaths.Items.Add(_currentSwath.AreaMapItem);
            mapItemStorageSwaths.Items.Add(_currentSwath.PositionCenterLineMapItem);
            _currentSwath.LastReceivedValidCoordinateForCurrentSwath = center;

            _currentSwath.LastFetchedMarkerIndex = 0;
            if (_centerMapMode == CenterMapModeEnum.Center)
            {
                CenterMap(center.GetX(), center.GetY());
            }
            _currentSwath.PositionCenterLineMapItem.Points.Add(center);
        }
        
        /// <summary>
        /// Thins total-station coordinates, dropping points closer than
        /// minimumDistanceBetweenPoints but keeping the last one. It then moves them from their
        /// setup into the reference setup when the two differ, and normalises each one. Returns
        /// null for fewer than two coordinates or when the setups cannot be converted.
        /// </summary>
        private List<Position3D> FilterAndConvertCoordinates(List<CoordinateTraceInfo> totalStationCoordinates, int totalStationReferencePointIndex, double minimumDistanceBetweenPoints)
        {
            if (totalStationCoordinates != null && totalStationCoordinates.Count > 1)
            {
                Position3D prev = null;
                Position3D next = null;


                CoordinateTraceInfo coordInfo;
                coordInfo = totalStationCoordinates[0];
                var retVal = new List<Position3D>();

                prev = new Position3D(coordInfo.TraceNumber, coordInfo.LongitudeOrX, coordInfo.LatitudeOrY, coordInfo.AltitudeOrZ);
                retVal.Add(prev);

                for (var i = 1; i < totalStationCoordinates.Count; i++)
                {
                    coordInfo = totalStationCoordinates[i];
                    next = new Position3D(coordInfo.TraceNumber, coordInfo.LongitudeOrX, coordInfo.LatitudeOrY, coordInfo.AltitudeOrZ);

                    if (CoreCoordinateService.CalculateDistance(prev, next) >= minimumDistanceBetweenPoints)
                    {
                        retVal.Add(next);
                        prev = next;
                    }
                }

                if (prev!=next && retVal.Count>0)
                {
                    retVal.Add(next); //add last
                }

                var fromSetup = false;

                // When the project's setups cannot convert between the two indices, the whole
                // swath is skipped with a warning.
                if (totalStationReferencePointIndex != _referenceTotalStationPointIndex)
                {
                    if (Project.TotalStationSetups != null && !Project.TotalStationSetups.CanConversionBeDoneBetweenSetups(totalStationReferencePointIndex, _referenceTotalStationPointIndex, out var error))
                    {
                        Logger.WriteLog(LogLevelEnum.Warning, $"A swath cannot be plotted due to that its positions cannot be calculated as relative to the reference total station positon. For total station setup #:{totalStationReferencePointIndex}. Error:{error}");

                        return null;
                    }

                    fromSetup = true;
                }

                for (int i = 0; i < retVal.Count; i++)
                {
                    if (fromSetup)
                    {
                        retVal[i] = Project.TotalStationSetups.TransformPositionBetweenTotalStationSetups(retVal[i], totalStationReferencePointIndex,  _referenceTotalStationPointIndex);
                    }

                    // Every position is normalised, whether or not it was moved between setups.
                    retVal[i] = CoreCoordinateService.ConvertTotalStationPositionToNormalizedPosition(retVal[i]);
                }

                return retVal;
            }

            return null;
        }

        /// <summary>
        /// true replaces any virtual layer with one holding four red dots of size 0, placed 3 units
        /// from center. For a GeoPoint they lie at bearings 45, 135, 225 and 315; for a
        /// CartesianPoint they lie at (±3, ±3); for null they lie around (0, 0). false removes the
        /// layer.
        /// </summary>
        private void SetVirtualLayer(bool setOrRemove, CoordPoint center)
        {
            var virtualLayer = mapControl.Layers.FirstOrDefault(o => o.Name == _virtualLayerName);

            if (setOrRemove)
            {
                if (virtualLayer != null)
                {
                    try
                    {
                        mapControl.Layers.Remove(virtualLayer);
                        virtualLayer = null;
                    }
                    catch
                    {

                    }
                }

                if (virtualLayer == null)
                {
                    var displacement = 3d;

                    virtualLayer = new VectorItemsLayer { Name = _virtualLayerName, Data = new MapItemStorage() };
                    mapControl.Layers.Add(virtualLayer);

                    MapItem[] items;
                    switch (center)
                    {
                        case GeoPoint geoPoint:
                          items = new MapItem[]
                          {
                              new MapDot
                              {
                                  Location = GeoUtils.CalculateDestinationPoint(geoPoint, displacement, 45), Size = 0, Fill = Color.Red
                              },
                              new MapDot
                              {
                                  Location = GeoUtils.CalculateDestinationPoint(geoPoint, displacement, 135), Size = 0, Fill = Color.Red
                              },
                              new MapDot
                              {
                                  Location = GeoUtils.CalculateDestinationPoint(geoPoint, displacement, 225), Size = 0, Fill = Color.Red
                              },
                              new MapDot
                              {
                                  Location = GeoUtils.CalculateDestinationPoint(geoPoint, displacement, 315), Size = 0, Fill = Color.Red
                              }
                          };
                            break;

                        case CartesianPoint cartesianPoint:
                            items = new MapItem[]
                            {
                                new MapDot
                                {
                                     Location = new CartesianPoint(cartesianPoint.GetX() - displacement, cartesianPoint.GetY() - displacement), Size = 0, Fill = Color.Red
                                },
                                new MapDot
                                {
                                     Location = new CartesianPoint(cartesianPoint.GetX() + displacement, cartesianPoint.GetY() - displacement), Size = 0, Fill = Color.Red
                                },
                                new MapDot
                                {
                                     Location = new CartesianPoint(cartesianPoint.GetX() + displacement, cartesianPoint.GetY() + displacement), Size = 0, Fill = Color.Red
                                },
                                new MapDot
                                {
                                     Location = new CartesianPoint(cartesianPoint.GetX() - displacement, cartesianPoint.GetY() + displacement), Size = 0, Fill = Color.Red
                                }
                            };
                            break;
                        default:
                            center = new CartesianPoint();
                            items = new MapItem[]
                            {
                                new MapDot
                                {
                                    Location = new CartesianPoint(center.GetX() - displacement, center.GetY() - displacement), Size = 0, Fill = Color.Red
                                },
                                new MapDot
                                {
                                    Location = new CartesianPoint(center.GetX() + displacement, center.GetY() - displacement), Size = 0, Fill = Color.Red
                                },
                                new MapDot
                                {
                                    Location = new CartesianPoint(center.GetX() + displacement, center.GetY() + displacement), Size = 0, Fill = Color.Red
                                },
                                new MapDot
                                {
                                    Location = new CartesianPoint(center.GetX() - displacement, center.GetY() + displacement), Size = 0, Fill = Color.Red
                                }
                            };
                            break;
                    }
                    ((MapItemStorage)virtualLayer.Data).Items.AddRange(items);
                }
            }
            else if (virtualLayer != null)
            {
                mapControl.Layers.Remove(virtualLayer);
            }
        }


        private static void InitializeMap()
        {
        }

        /// <summary>
        /// None removes the "Tiles" layer. OpenStreetView reuses or creates that layer and attaches
        /// a single OpenStreetMap provider. The provider is created on first use, with a disk cache
        /// folder named OpenStreetMapTiles under the user's documents folder, an expiry of one day
        /// and one hour, a memory limit of 64 and a disk limit of 200.
        /// </summary>
        private void InitializeProvider(MapProviderEnum providerType)
        {
            switch (providerType)
            {
                case MapProviderEnum.None:
                    var virtualLayer = mapControl.Layers.FirstOrDefault(o => o.Name == "Tiles");
                    if (virtualLayer!=null)
                    {
                        mapControl.Layers.Remove(virtualLayer);
                    }
                    break;

                case MapProviderEnum.OpenStreetView:
                    {
                        ImageLayer  layerTileOpenstreetMap = null;
                        var existingLayer = mapControl.Layers.FirstOrDefault(o => o.Name == "Tiles");
                        if (existingLayer != null)
                        {
                            layerTileOpenstreetMap = (ImageLayer) existingLayer;
                        }
                        else
                        {
                            layerTileOpenstreetMap = new ImageLayer {Name = "Tiles"};
                            mapControl.Layers.Add(layerTileOpenstreetMap);
                        }

                        if (_oSMProvider == null)
                        {
                            _oSMProvider = new OpenStreetMapDataProvider();
                            _oSMProvider.CacheOptions.DiskFolder = Path.Combine(
                                Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments),
                                "OpenStreetMapTiles");
                            _oSMProvider.CacheOptions.DiskExpireTime = new TimeSpan(1, 1, 0, 0);
                            _oSMProvider.CacheOptions.MemoryLimit = 64;

                            _oSMProvider.CacheOptions.DiskLimit = 200;

                            _oSMProvider.Kind = DevExpress.XtraMap.OpenStreetMapKind.Standard;
                        }

                        layerTileOpenstreetMap.DataProvider = _oSMProvider;
                    }
                    break;
            }
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            base.OnHandleDestroyed(e);

        }

        /// <summary>
        /// Replaces the position layer's content with one marker. For total-station projects the
        /// position is first moved from the last setup into setup 0. The size is half the array
        /// width, or 0.5 without array data, divided by 1000 for geographic points. The storage is
        /// reattached at the end because ClearVectorItems detached it.
        /// </summary>
        private void PlotCurrentPositionMarker(CurrentPositionMarkerSymbolEnum symbol, CoordPoint pos, double bearing)
        {
            ClearVectorItems(vectorItemsLayerPosition);

            mapItemStoragePosition.Items.Clear();

            if (_currentPositionMarker != symbol)
            {
                _currentPositionMarker = symbol;
            }

            if (!vectorItemsLayerPosition.Visible)
            {
                vectorItemsLayerPosition.Visible = true;
            }

            if (Project.PositioningSystem == PositioningSystemEnum.TotalStation && Project.TotalStationSetups != null)
            {
                if (Project.TotalStationSetups.CanConversionBeDoneBetweenSetups(Project.TotalStationSetups.Count - 1, 0, out _))
                {
                    var transformedPos = Project.TotalStationSetups.TransformPositionBetweenTotalStationSetups(new Position3D { X = pos.GetX(), Y = pos.GetY() }, Project.TotalStationSetups.Count - 1, 0);
                    pos = new CartesianPoint(transformedPos.X, transformedPos.Y);

                }
            }

            var displacement = 0.5D;
            if (Project.ProjectStatus.ArraySizeAndPosition != null)
            {
                displacement = Project.ProjectStatus.ArraySizeAndPosition.Width / 2D;
            }

            if (pos is GeoPoint)
            {
                displacement /= 1000D;
            }

            switch (_currentPositionMarker)
            {
                case CurrentPositionMarkerSymbolEnum.Circle:
                    // A geographic point is used directly as the circle centre. A Cartesian point
                    // is offset by −displacement and +displacement and set as the ellipse
                    // location.
                    var center = pos is GeoPoint geoCenter ? geoCenter : pos.Offset(-displacement, displacement);
                    MapEllipse ellipse;
                    if (mapItemStoragePosition.Items.Count == 0)
                    {
                        ellipse = MapEllipse.CreateByCenter(mapControl.CoordinateSystem, center, displacement * 2, displacement * 2);
                        ellipse.Fill = Color.Brown;

                        if (pos is CartesianPoint)
                        {
                            ellipse.Location = center;
                        }

                        mapItemStoragePosition.Items.Add(ellipse);
                    }
                    else
                    {
                        ellipse = (MapEllipse)mapItemStoragePosition.Items[0];
                        ellipse.Location = center;
                    }


                    break;

                case CurrentPositionMarkerSymbolEnum.Cross:
                    // Draws two bars, each 2 × displacement long and 0.2 × displacement wide. In
                    // Cartesian mode with displacement 1, they are the rectangles x ±0.1, y ±1 and
                    // x ±1, y ±0.1.
                    var displace = displacement * 0.1;
                    var marker = new MapPath {Fill = Color.Brown, Stroke = Color.Brown};
                    List<CoordPoint[]> points = null;
                    switch (MapMode)
                    {
                        case CoordinateSystemEnum.GPS:
                            var angle = (Math.Tan(displace / displacement) * 180D) / Math.PI;
                            var length = Math.Sqrt(displace*displace + displacement*displacement)*1000;
                            var pt = new GeoPoint(pos.GetY(), pos.GetX());
                            points = new List<CoordPoint[]>
                            {
                                new GeoPoint[]
                                {
                                    GeoUtils.CalculateDestinationPoint(pt, length, 315 - angle),
                                    GeoUtils.CalculateDestinationPoint(pt, length, 315 + angle),
                                    GeoUtils.CalculateDestinationPoint(pt, length, 135 - angle),
                                    GeoUtils.CalculateDestinationPoint(pt, length, 135 + angle)
                                }, 
                                new GeoPoint[]
                                {
                                    GeoUtils.CalculateDestinationPoint(pt, length, 45 - angle),
                                    GeoUtils.CalculateDestinationPoint(pt, length, 45 + angle),
                                    GeoUtils.CalculateDestinationPoint(pt, length, 225 - angle),
                                    GeoUtils.CalculateDestinationPoint(pt, length, 225 + angle)
                                }
                            };
                            break;
                        case CoordinateSystemEnum.CartesianCoordinates:
                            points = new List<CoordPoint[]>
                            {
                                new CartesianPoint[]
                                {
                                    new CartesianPoint(pos.GetX() - displace, pos.GetY() - displacement),
                                    new CartesianPoint(pos.GetX() + displace, pos.GetY() - displacement),
                                    new CartesianPoint(pos.GetX() + displace, pos.GetY() + displacement),
                                    new CartesianPoint(pos.GetX() - displace, pos.GetY() + displacement)
                                },
                                new CartesianPoint[]
                                {
                                    new CartesianPoint(pos.GetX() - displacement, pos.GetY() - displace),
                                    new CartesianPoint(pos.GetX() + displacement, pos.GetY() - displace),
                                    new CartesianPoint(pos.GetX() + displacement, pos.GetY() + displace),
                                    new CartesianPoint(pos.GetX() - displacement, pos.GetY() + displace)
                                }
                            };
                            break;
                    }

                    if (points != null)
                    {
                        foreach (var p in points)
                        {
                            var path = new MapPathSegment();
                            path.Points.AddRange(p);
                            marker.Segments.Add(path);
                        }
                    }
                    mapItemStoragePosition.Items.Add(marker);

                    break;
                                 
                // Moves the position forward by Ydisplacement along bearing, writing the result
                // into the passed point object itself. It then draws the array footprint and the
                // heading.
                case CurrentPositionMarkerSymbolEnum.DirectionArrow:
                    double[] coordinates = null;

                    switch (MapMode)
                    {
                        case CoordinateSystemEnum.GPS:
                            if (pos is GeoPoint gp)
                            {
                                coordinates = CoreCoordinateService.OffsetGeoPoint(gp.Latitude, gp.Longitude, Project.ProjectStatus.ArraySizeAndPosition.Ydisplacement,bearing);
                                gp.Latitude = coordinates[0];
                                gp.Longitude = coordinates[1];
                            }

                            break;
                        case CoordinateSystemEnum.CartesianCoordinates:
                            if (pos is CartesianPoint cp)
                            {
                                coordinates = CoreCoordinateService.OffsetCartesian(cp.X, cp.Y, Project.ProjectStatus.ArraySizeAndPosition.Ydisplacement, bearing);
                                cp.X = coordinates[0];

                                cp.Y = coordinates[1];
                            }
                            break;
                    }
                    if (coordinates != null)
                    {
                        if (_currentPositionMarker != CurrentPositionMarkerSymbolEnum.DirectionArrow)
                        {
                            _currentPositionMarker = CurrentPositionMarkerSymbolEnum.DirectionArrow;
                        }

                        var vectorMarker = new List<CoordPoint>(5);


                        var swathConnector = new List<CoordPoint>(5);
                        var supportBar = new List<CoordPoint>(5);
                        MapPathSegment swathConnectorMapItem = null;
                        MapPathSegment supportBarMapItem = null;

                        // With an array width of 0.5, zoom is 10 and len is 1 if
                        // Constants.MaxArrowLengthForDirectionMapView allows it; zoom is capped at
                        // 15.
                        var zoom = Math.Min(Project.ProjectStatus.ArraySizeAndPosition.Width * 20, _maxZoomLevelCartesianMode);
                        var len = Math.Min(Project.ProjectStatus.ArraySizeAndPosition.Width * 2, Constants.MaxArrowLengthForDirectionMapView);
                        switch (MapMode)
                        {
                            case CoordinateSystemEnum.GPS:
                                coordinates = CoreCoordinateService.OffsetGeoPoint(((GeoPoint)pos).Latitude, ((GeoPoint)pos).Longitude, -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X, (_bearingFromReceivedPositions - 90) % 360);
                                // The first four points form a translucent grey rectangle, Width
                                // across and zoom long, starting at the array edge and oriented by
                                // _bearingFromReceivedPositions.
                                vectorMarker.Add(new GeoPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetGeoPoint(coordinates[0], coordinates[1], zoom, _bearingFromReceivedPositions);
                                vectorMarker.Add(new GeoPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetGeoPoint(coordinates[0], coordinates[1], Project.ProjectStatus.ArraySizeAndPosition.Width, (_bearingFromReceivedPositions + 90) % 360);
                                vectorMarker.Add(new GeoPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetGeoPoint(coordinates[0], coordinates[1], zoom, (_bearingFromReceivedPositions + 180) % 360);
                                vectorMarker.Add(new GeoPoint(coordinates[0], coordinates[1]));

                                //Swath connector line
                                coordinates = CoreCoordinateService.OffsetGeoPoint(((GeoPoint)pos).Latitude, ((GeoPoint)pos).Longitude, -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X, (bearing - 90) % 360);
                                // The next three points form a brown triangle: both array edges
                                // plus an apex len ahead of the array's middle. This branch
                                // orients it by the bearing argument; the Cartesian branch uses
                                // _bearingFromReceivedPositions.
                                swathConnector.Add(new GeoPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetGeoPoint(coordinates[0], coordinates[1], Project.ProjectStatus.ArraySizeAndPosition.Width, (bearing + 90) % 360);
                                swathConnector.Add(new GeoPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetGeoPoint(coordinates[0], coordinates[1], Project.ProjectStatus.ArraySizeAndPosition.Width / 2, (bearing - 90) % 360);
                                coordinates = CoreCoordinateService.OffsetGeoPoint(coordinates[0], coordinates[1], len, bearing);
                                swathConnector.Add(new GeoPoint(coordinates[0], coordinates[1]));

                                swathConnectorMapItem = new MapPathSegment
                                {
                                    Stroke = Color.Black,
                                    IsClosed = true,
                                    IsFilled = true,
                                    Fill = Color.FromArgb(128, 192, 192, 192),
                                    StrokeWidth = 0
 
                                };
                                swathConnectorMapItem.Points.AddRange(vectorMarker);

                                supportBarMapItem = new MapPathSegment
                                {
                                    IsClosed = true,
                                    IsFilled = true,
                                    StrokeWidth = 1,
                                    Fill = Color.Brown
                                };

                                supportBarMapItem.Points.AddRange(swathConnector);

                                break;

                            case CoordinateSystemEnum.CartesianCoordinates:
                                coordinates = CoreCoordinateService.OffsetCartesian(pos.GetX(), pos.GetY(), -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X, (_bearingFromReceivedPositions - 90) % 360);
                                vectorMarker.Add(new CartesianPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetCartesian(coordinates[0], coordinates[1], zoom, _bearingFromReceivedPositions);
                                vectorMarker.Add(new CartesianPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetCartesian(coordinates[0], coordinates[1], Project.ProjectStatus.ArraySizeAndPosition.Width, (_bearingFromReceivedPositions + 90) % 360);
                                vectorMarker.Add(new CartesianPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetCartesian(coordinates[0], coordinates[1], zoom, (_bearingFromReceivedPositions + 180) % 360);
                                vectorMarker.Add(new CartesianPoint(coordinates[0], coordinates[1]));


                                //Swath connector line
                                coordinates = CoreCoordinateService.OffsetCartesian(pos.GetX(), pos.GetY(), -Project.ProjectStatus.ArraySizeAndPosition.LowerLeftCornerPositionFromCoordinateCenter.X, (_bearingFromReceivedPositions - 90) % 360);
                                swathConnector.Add(new CartesianPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetCartesian(coordinates[0], coordinates[1], Project.ProjectStatus.ArraySizeAndPosition.Width, (_bearingFromReceivedPositions + 90) % 360);
                                swathConnector.Add(new CartesianPoint(coordinates[0], coordinates[1]));

                                coordinates = CoreCoordinateService.OffsetCartesian(coordinates[0], coordinates[1], Project.ProjectStatus.ArraySizeAndPosition.Width / 2, (_bearingFromReceivedPositions - 90) % 360);
                                coordinates = CoreCoordinateService.OffsetCartesian(coordinates[0], coordinates[1], len, _bearingFromReceivedPositions);
                                swathConnector.Add(new CartesianPoint(coordinates[0], coordinates[1]));

                                swathConnectorMapItem = new MapPathSegment
                                {
                                    Stroke = Color.Black,
                                    IsClosed = true,
                                    IsFilled = true,
                                    Fill = Color.FromArgb(128, 192, 192, 192),
                                    StrokeWidth = 0
                                };
                                swathConnectorMapItem.Points.AddRange(vectorMarker);

                                supportBarMapItem = new MapPathSegment
                                {
                                    IsClosed = true,
                                    IsFilled = true,
                                    StrokeWidth = 1,
                                    Fill = Color.Brown
                                };

                                supportBarMapItem.Points.AddRange(swathConnector);
                                break;
                        }

                        if (mapItemStoragePosition.Items.Count == 0)
                        {
                            //Vector
                            var arrowMarker = new MapPath();
                            arrowMarker.Segments.Add(swathConnectorMapItem);
                            arrowMarker.Segments.Add(supportBarMapItem);

                            mapItemStoragePosition.Items.Add(arrowMarker);
                        }
                        else
                        {
                            var mapMarker = (MapPath)mapItemStoragePosition.Items[0];
                            for (int i=0; i < mapMarker.Segments.Count; i++)
                            {
                                for(int j = 0; j < mapMarker.Segments[i].Points.Count; j ++)
                                {
                                    ((MapPath)mapItemStoragePosition.Items[0]).Segments[i].Points[j] = (i == 0 ? swathConnectorMapItem.Points[j] : supportBarMapItem.Points[j]);
                                }
                            }

                        }
                    }
                    break;
            }

            if (mapItemStoragePosition.Items.Count > 0)
            {
                vectorItemsLayerPosition.Data = mapItemStoragePosition;
            }
        }

        /// <summary>
        /// Returns a bearing and the next bearing reference. Without a reference, the point becomes
        /// the reference and the bearing is −1. A point closer than
        /// MinimumDistanceInMetersToPlotPoint also gives −1 and leaves the reference alone. With a
        /// threshold of 0.3 and positions 0.2 apart, a bearing therefore appears on every second
        /// position. In Cartesian mode the point is first converted when a converter is given, and
        /// the reference stores the converted position.
        /// </summary>
        private static (double bearing, CoordPoint nextReceivedCoordinateForBearingCalculation) ProcessCoordinate(CoordPoint pt, CoordPoint lastReceivedCoordinateForBearingCalculation, CoordinateSystemEnum mode, Func<Position3D, ResultStatus<Position3D>> convertTotalStationCoordinate)
        {
            var retVal = -1D;

            switch (mode)
            {
                case CoordinateSystemEnum.GPS:
                    if (pt is GeoPoint geoPoint)
                    {
                        if (lastReceivedCoordinateForBearingCalculation != null && lastReceivedCoordinateForBearingCalculation is GeoPoint prev)
                        {
                            if (GeoUtils.CalculateDistance(prev, geoPoint) < MinimumDistanceInMetersToPlotPoint)
                            {
                                break;
                            }

                            retVal = GeoUtils.CalculateBearing(prev, geoPoint);
                            lastReceivedCoordinateForBearingCalculation = pt;
                        }
                        else
                        {
                            lastReceivedCoordinateForBearingCalculation = pt;
                        }
                    }
                    break;

                case CoordinateSystemEnum.CartesianCoordinates:
                    if (pt is CartesianPoint cartesianPoint)
                    {
                        var position = new Position3D { X = cartesianPoint.X, Y = cartesianPoint.Y };
                        var prev = lastReceivedCoordinateForBearingCalculation;
                        if (convertTotalStationCoordinate!=null)
                        {
                            var result = convertTotalStationCoordinate(position);
                            if (result.IsSuccess)
                            {
                                position = result.ReturnValue;

                            }else
                            {
                                Logger.WriteLog(LogLevelEnum.Error, $"Cannot convert incoming coordinate to a coordinate within the first total station setup:{result.Error}");
                            }
                        }

                        if (prev != null)
                        {
                            var current = new CartesianPoint(position.X, position.Y);
                            if (lastReceivedCoordinateForBearingCalculation is CartesianPoint prevCartesian)
                            {
                               
                                if (CoreCoordinateService.CalculateCartesianDistance(prev.GetX(), prev.GetY(), 0, current.GetX(), current.GetY(), 0) >= MinimumDistanceInMetersToPlotPoint)
                                {
                                    retVal = CoreCoordinateService.CalculateBearingForCarthesianCoordinates(prevCartesian.X, prevCartesian.Y, current.X, current.Y);
                                    lastReceivedCoordinateForBearingCalculation = new CartesianPoint(position.X , position.Y );
                                }
                            }
                        }
                        else
                        {
                            lastReceivedCoordinateForBearingCalculation = new CartesianPoint(position.X, position.Y);
                        }
                    }
                    break;
            }

            return (retVal, lastReceivedCoordinateForBearingCalculation);
        }

        /// <summary>
        /// Each call pairs with an earlier SuspendRender, and the counter tracks how many are
        /// outstanding.
        /// </summary>
        private void ResumeRender()
        {
            Interlocked.Decrement(ref _mapRendererSuspendedCount);
            mapControl.ResumeRender();
        }

        /// <summary>
        /// Clamps the tool to the map width and centres it 2 pixels below the top. A 300-wide tool
        /// on a 693-wide map goes to x = 346 − 150 = 196.
        /// </summary>
        private void SetToolPositionToTopCenter(NewMapObjectControl tool)
        {
            var maxWidth = mapControl.Width;
            if (maxWidth < tool.Width)
            {
                tool.Width = maxWidth;
            }

            var newPosition = new Point((mapControl.Width / 2) - (tool.Width / 2), 2);
            tool.Location = newPosition;
        }

        private void SetMapScaleVisibility()
        { 
            mapControl.NavigationPanelOptions.ShowMilesScale = Constants.UnitSystem == UnitSystemEnum.Imperial;
            mapControl.NavigationPanelOptions.ShowKilometersScale = Constants.UnitSystem == UnitSystemEnum.Metric;
        }

        private void SetZoomLevels(double min, double max)
        {
            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Map:Zoom levels set to {min} - {max} for map mode {_mapMode}");
            }

            mapControl.MinZoomLevel = min;
            mapControl.MaxZoomLevel = max;
        }

        /// <summary>
        /// Redraws the position marker on the UI thread, asynchronously. With bearing
        /// double.MinValue or outside measurement it draws a circle, or a cross in NewObject mode;
        /// otherwise it draws a direction arrow. Follow mode then re-centres the view. Null
        /// positions are ignored and exceptions are swallowed.
        /// </summary>
        private void ShowCurrentPosition(CoordPoint pos, double bearing, bool rendererSuspended = false)
        {
            if (pos == null)
            {
                return;
            }

            {
                if (mapControl.InvokeRequired)
                {
                    mapControl.BeginInvoke(new MethodInvoker(() => ShowCurrentPosition(pos, bearing, rendererSuspended)));
                    return;
                }

                try
                {
                    if (((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0) && ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0))
                    {
                        Logger.WriteLog(LogLevelEnum.Info, $"Map: Show cur. pos(x,Y):{pos.GetX()}, {pos.GetY()}. Map mode:{MapMode}, Cart width:{Project.ProjectStatus.ArraySizeAndPosition.Width}, bearing:{bearing}");
                    }

                    switch (_mapMode)
                    {
                        case CoordinateSystemEnum.GPS:
                            var geo = new GeoPoint(pos.GetY(), pos.GetX());
                            geo = new GeoPoint(geo.Latitude, geo.Longitude);
                            double diagLength;
                            if (Project.ProjectStatus.ArraySizeAndPosition == null)
                            {
                                diagLength = 1;
                            }
                            else
                            {
                                diagLength = Project.ProjectStatus.ArraySizeAndPosition.Width / 2D / 1000D;
                            }

                            if (bearing == double.MinValue || !Project.ProjectStatus.MeasureOngoing) //Show marker icon when not in measuring,  normal icon when not in measure mode
                            {
                                var marker = _workMode == WorkModeEnum.NewObject ? CurrentPositionMarkerSymbolEnum.Cross : CurrentPositionMarkerSymbolEnum.Circle;
                                PlotCurrentPositionMarker(marker, pos, 0);

                                //Fix position to circle instead of top center
                                var coords = CoreCoordinateService.OffsetGeoPoint(geo.Latitude, geo.Longitude, diagLength * 1000, 315);
                                geo.Latitude = coords[0];
                                geo.Longitude = coords[1];

                                mapControl.Invalidate();
                            }
                            else
                            {
                                PlotCurrentPositionMarker(CurrentPositionMarkerSymbolEnum.DirectionArrow, pos, bearing);
                            }

                            break;

                        case CoordinateSystemEnum.CartesianCoordinates:
                            var cartesian = new CartesianPoint(pos.GetX(), pos.GetY());
                            var converted = new Position3D
                            {
                                X = cartesian.X, Y = cartesian.Y
                            };

                            if (Project.TotalStationSetups != null && Project.TotalStationSetups.CanConversionBeDoneBetweenSetups(Project.TotalStationSetups.Count - 1, 0, out var error))
                            {
                                converted = Project.TotalStationSetups.TransformPositionBetweenTotalStationSetups(converted, Project.TotalStationSetups.Count - 1, 0);
                            }

                            // cartesian is converted, but pos is what gets plotted, and
                            // PlotCurrentPositionMarker does its own setup conversion.
                            cartesian.X = converted.X;
                            cartesian.Y = converted.Y;

                            if (bearing == double.MinValue || !Project.ProjectStatus.MeasureOngoing)
                            {
                                var marker = _workMode == WorkModeEnum.NewObject ? CurrentPositionMarkerSymbolEnum.Cross : CurrentPositionMarkerSymbolEnum.Circle;
                                PlotCurrentPositionMarker(marker, pos, 0);
                            }
                            else
                            {
                                PlotCurrentPositionMarker(CurrentPositionMarkerSymbolEnum.DirectionArrow, pos, bearing);
                            }

                            break;
                    }
                    

                    if (_centerMapMode == CenterMapModeEnum.Center)
                    {
                        CenterMapToLastReceivedPosition(false);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Raises MeasureStartEnableChanged for the requested mode before switching, and again with
        /// the current mode if the switch fails. NewObject needs an active positioning system and
        /// at least one defined map object. In that mode the tool is created once, placed top
        /// centre over the map, and the button panel is hidden. Normal removes the tool and cleans
        /// it up.
        /// </summary>
        private void StartWorkMode(WorkModeEnum workMode)
        {
            if (_workMode != workMode)
            {
                MeasureStartEnableChanged?.Invoke(workMode == WorkModeEnum.Normal);
                var success = true;
                switch (workMode)
                {
                    case WorkModeEnum.Normal:
                        if (_toolControl != null)
                        {
                            mapControl.Controls.Remove(_toolControl);
                            _toolControl.CleanUp();
                        }

                        panelControlControls.Visible = true;
                        _toolControl = null;
                        break;

                    case WorkModeEnum.NewObject:
                        if (Project.PositioningSystem == PositioningSystemEnum.None)
                        {
                            XtraMessageBox.Show(QuadaLor.Language.Resources.M_NoPositioningSystemActive_Text, QuadaLor.Language.Resources.PositionSystem_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            success = false;
                        }
                        else if(CoreService.DefinedMapObjects != null && CoreService.DefinedMapObjects.Count > 0)
                        {
                            if (_toolControl == null)
                            {
                                try
                                {
                                    _toolControl = new NewMapObjectControl(this, _commandController, _commandRequestCallback);
                                    _toolControl.InitializeControl(Project);
                                }
                                catch (Exception )
                                {
                                    _toolControl.CleanUp();
                                    _toolControl = null;
                                    success = false;
                                    break;
                                }
                            }

                            panelControlControls.Visible = false;
                            SetToolPositionToTopCenter(_toolControl);
                            _toolControl.BringToFront();

                            mapControl.Controls.Add(_toolControl);
                            _toolControl.CloseToolRequested += ToolControl_CloseToolRequested;
                        }
                        else
                        {
                            XtraMessageBox.Show(QuadaLor.Language.Resources.M_NoSurfaceFeaturesDefined_Text, QuadaLor.Language.Resources.SurfaceFeatures_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
                            success = false;
                        }

                        break;
                }

                if (!success)
                {
                    MeasureStartEnableChanged?.Invoke(_workMode == WorkModeEnum.Normal);
                    return;
                }
                
                _workMode = workMode;

                // The button panel stays disabled while a new object is being drawn.
                windowsUIButtonPanel1.Enabled = workMode != WorkModeEnum.NewObject;
            }
        }

        /// <summary>
        /// Live positions reach the map only through these two static events.
        /// </summary>
        protected override void SubscribeEvents()
        {
            Logger.WriteLog(LogLevelEnum.Info, $"Map:Subscribe to events");
           
            GpsManager.GpsDataReceivedEvent += GpsManager_GpsDataReceivedEvent;
            TotalStationManager.TotalStationDataReceivedEvent += TotalStationManager_TotalStationDataReceivedEvent;
            Project.ProjectStatus.ValueChangedEvent += ProjectStatus_ValueChangedEvent;
        }

        private void SuspendRender()
        {
            Interlocked.Increment(ref _mapRendererSuspendedCount);
            mapControl.SuspendRender();
        }

        private void ProjectStatus_ValueChangedEvent(StatusValueTypeEnum arg1, int arg2)
        {
        }

        protected override void UnsubscribeEvents()
        {
            Logger.WriteLog(LogLevelEnum.Info, $"Map:Unsubscribe to events");
            base.UnsubscribeEvents();
            GpsManager.GpsDataReceivedEvent -= GpsManager_GpsDataReceivedEvent;
            TotalStationManager.TotalStationDataReceivedEvent -= TotalStationManager_TotalStationDataReceivedEvent;
        }

        /// <summary>
        /// Runs on the UI thread with rendering suspended. A bearing of 0 or more goes to the
        /// rotate handler, and while measuring the position extends the current swath. The marker
        /// is then redrawn from the stored last position and bearing, not from the arguments.
        /// </summary>
        private void UpdateMapState(double bearing, CoordPoint pos)
        {
            if (mapControl.InvokeRequired)
            {
                mapControl.BeginInvoke(new MethodInvoker(() => UpdateMapState(bearing, pos)));
                return;
            }
            SuspendRender();

            if (bearing >= 0)
            {
                // A bearing of −1 leaves the rotation unchanged.
                _rotateHandler.CurrentBearing = bearing;
            }

            if (Project.ProjectStatus.MeasureOngoing)
            {
                // With a wheel trigger, a point is added only when the wheel has moved to a later
                // tick; other triggers add every position.
                if (Project.TriggerSourceType != TriggerSourceEnum.Wheel || Project.IsCurrentTickPositionLater(_lastTickPositionForWheel))
                {
                    _lastTickPositionForWheel = Project.ProjectStatus.CurrentTickPosition;
                    if (pos is CartesianPoint cartesianPoint)
                    {
                        // Plane points take the plane overload. Geographic points take the GPS
                        // overload, which adds the array offsets. Rendering is already suspended
                        // at this point.
                        AddCoordinateForCurrentSwath(new Position3D { X = cartesianPoint.X, Y = cartesianPoint.Y }, bearing, true, false);
                    }
                    else if (pos is GeoPoint geo)
                    {
                        AddCoordinateForCurrentSwath(new PosData(DateTime.Now, PositioningSystemEnum.GPS){Latitude = geo.Latitude, Longitude = geo.Longitude}, bearing, true);
                    }

                }
            }

            ShowCurrentPosition(_lastReceivedPosition, _bearingFromReceivedPositions, true);

            ResumeRender();
        }

        /// <summary>
        /// Applies the current mode's zoom range again if the map control's limits differ. For any
        /// other mode min stays 0, which skips the check.
        /// </summary>
        private void VerifyMapSettings()
        {
            double min = 0;
            double max = 0;
           
            switch(_mapMode)
            {
                case CoordinateSystemEnum.GPS:
                    min = _minZoomLevelGpsMode;
                    max = _maxZoomLevelGpsMode;
                    break;
                case CoordinateSystemEnum.CartesianCoordinates:
                    min = _minZoomLevelCartesianMode;
                    max = _maxZoomLevelCartesianMode;
                    break;

            }
            if (min != 0)
            {
                if (mapControl.MinZoomLevel != min || mapControl.MaxZoomLevel != max)
                {
                    SetZoomLevels(min, max);
                }
            }
        }

        /// <summary>
        /// Zooms now if a viewport is known. Otherwise it leaves a request that the first viewport
        /// event or a completed layer load carries out.
        /// </summary>
        private void ZoomExtent()
        {
            if (((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0))
            {
                if (_viewportArea == null)
                {
                    Logger.WriteLog(LogLevelEnum.Info, $"Zoom extent: Vector items:{(vectorItemsLayerSwaths.Data.Items.Count())}. Viewport area empty");

                }
                else
                {
                    Logger.WriteLog(LogLevelEnum.Info, $"Zoom extent: Vector items:{(vectorItemsLayerSwaths.Data.Items.Count())}. Viewport area:{_viewportArea[0]} - {_viewportArea[1]}");
                }
            }

            if (_viewportArea != null && _viewportArea[0] != null)
            {
                ZoomAll();
            }
            else
            {
                ZoomAllWhenLoadComplete = true;
            }
        }

        /// <summary>
        /// Fits all layer items with a padding factor of 0.35; any exception is ignored.
        /// </summary>
        private void ZoomAll()
        {
            try
            {
                mapControl.ZoomToFitLayerItems(0.35);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Receives rotation steps from the handler's background task and applies them on the UI
        /// thread about the map centre, but only while automatic rotation is on. Geographic mode
        /// negates the angle: target 0 with bearing 90 gives a step of −90, so the map rotates by
        /// 90.
        /// </summary>
        private void RotationDegreeChanged(double obj)
        {
            if (_rotateMapAutomatically)
            {
                if (mapControl.InvokeRequired)
                {
                    mapControl.BeginInvoke(new MethodInvoker(() => RotationDegreeChanged(obj)));
                    return;
                }

                if (_mapMode == CoordinateSystemEnum.CartesianCoordinates)
                {
                    mapControl.RotateAt(obj, mapControl.CenterPoint);
                }
                else
                {
                    mapControl.RotateAt(-obj, mapControl.CenterPoint);
                }
            }
        }

        /// <summary>
        /// In developer mode, any status other than Ok hides the position layer.
        /// </summary>
        private void PosStatus_ExternalPositioningSystemStatusChanged(PositioningSystemStatusEnum obj)
        {
            if (Project is IProject project && Project.DeveloperMode)
            {
                if (obj != PositioningSystemStatusEnum.Ok &&
                    obj != PositioningSystemStatusEnum.Ok &&
                    obj != PositioningSystemStatusEnum.Ok)
                {
                    vectorItemsLayerPosition.Visible = false;
                }
            }
        }

        /// <summary>
        /// Handles a live GPS position, only while the control is visible and loading has finished.
        /// A call that arrives while another is still running is dropped. The position is converted
        /// to the current system, and the first geographic position places the virtual layer and
        /// zooms if all layers are empty. The resulting bearing and point then go to
        /// UpdateMapState.
        /// </summary>
        private void GpsManager_GpsDataReceivedEvent(IPosData obj)
        {
            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Map: GPS received! Pos:{obj}, All coordinates processed:{_allCoordinatesProcessed}");
            }

            if (Visible && _allCoordinatesProcessed)
            {
                try
                {
                    if (Interlocked.Increment(ref _lockGpsReceiveData) == 1)
                    {
                        CoordPoint coordPoint;
                        if (_mapMode == CoordinateSystemEnum.CartesianCoordinates)
                        {
                            if (_centerCoordinateWhenUsingCartesianSystemForGpsData == null)
                            {
                                _centerCoordinateWhenUsingCartesianSystemForGpsData = new CoordinateTraceInfo(0) { LongitudeOrX = obj.Longitude, LatitudeOrY = obj.Latitude };
                            }

                            var position = ConvertFromGpsPositionToCartesian(_centerCoordinateWhenUsingCartesianSystemForGpsData, obj);
                            coordPoint = new CartesianPoint { X = position.X, Y = position.Y };
                        }
                        else
                        {
                            coordPoint = new GeoPoint(obj.Latitude, obj.Longitude);
                        }

                        if (_lastReceivedPositionForBearingCalculation == null && coordPoint is GeoPoint)
                        {
                            var state = AllLayersEmpty;
                            SetVirtualLayer(true, coordPoint);
                            if (state)
                            { 
                                ZoomExtent();
                            }
                        }

                        // The reference is cloned before ProcessCoordinate, so the result never
                        // refers to the stored field's object.
                        var prev = _lastReceivedPositionForBearingCalculation == null ? null : _lastReceivedPositionForBearingCalculation.DeepClone();

                        var data = ProcessCoordinate(coordPoint, prev, _mapMode, null);

                        _lastReceivedPosition = coordPoint;

                        if (data.nextReceivedCoordinateForBearingCalculation != _lastReceivedPositionForBearingCalculation)
                        {
                            _lastReceivedPositionForBearingCalculation = data.nextReceivedCoordinateForBearingCalculation.DeepClone();
                        }

                        if (_currentSwath != null)
                        {
                            // Positions handled live count as fetched, so a later catch-up does
                            // not replay them.
                            _currentSwath.LastFetchedCoordinateIndex = Project.CoordinateCountReceived;
                        }

                        if (data.bearing >= 0)
                        {
                            _bearingFromReceivedPositions = data.bearing;
                        }

                        UpdateMapState(data.bearing, coordPoint);
                    }
                }
                finally
                {
                    // The decrement runs even when this call was skipped or the handling failed, so
                    // the counter returns to its previous value.
                    Interlocked.Decrement(ref _lockGpsReceiveData);
                }
            }
        }

        /// <summary>
        /// Handles a live total-station position like a GPS position, but without the re-entrancy
        /// guard. Imperial values are converted to metres first, and the bearing uses positions
        /// moved into setup 0.
        /// </summary>
        private void TotalStationManager_TotalStationDataReceivedEvent(IPosData obj)
        {
            if (Visible && _allCoordinatesProcessed)
            {
               CartesianPoint coordPoint;
                if (Project.UnitSystemForTotalStation == UnitSystemEnum.Imperial)
                {
                    // Both axes are converted for imperial projects; metric values are used as
                    // received.
                    coordPoint = new CartesianPoint(CoreService.ConvertToMeterFromMeterOrFeet(Project.UnitSystemForTotalStation, obj.Longitude), CoreService.ConvertToMeterFromMeterOrFeet(Project.UnitSystemForTotalStation, obj.Latitude));
                }
                else
                {
                    coordPoint = new CartesianPoint(obj.Longitude, obj.Latitude);
                }

                if (_lastReceivedPositionForBearingCalculation == null && coordPoint != null)
                {
                    var state = AllLayersEmpty;
                    SetVirtualLayer(true, coordPoint);
                    if (state)
                    {
                        ZoomExtent();
                    }
                }
                var prev = _lastReceivedPositionForBearingCalculation == null ? null : _lastReceivedPositionForBearingCalculation.DeepClone();
                var data = ProcessCoordinate(coordPoint, prev, _mapMode, ConvertTotalStationPositionToFirstSetup);

                _lastReceivedPosition = coordPoint;
                
                if (data.nextReceivedCoordinateForBearingCalculation != _lastReceivedPositionForBearingCalculation)
                {
                    _lastReceivedPositionForBearingCalculation = data.nextReceivedCoordinateForBearingCalculation.DeepClone();
                }

                if (_currentSwath != null)
                {
                    _currentSwath.LastFetchedCoordinateIndex = Project.CoordinateCountReceived;
                }
                if (data.bearing >= 0)
                {
                    _bearingFromReceivedPositions = data.bearing;
                }
                UpdateMapState(data.bearing, coordPoint);
            }
        }

     
        /// <summary>
        /// Restores the button states from settings, hides the track button in combined-files mode
        /// and subscribes to project events. LoadEventComplete is false while this runs.
        /// </summary>
        private void MapViewControl_Load(object sender, EventArgs e)
        {
            InitializeMap();

            LoadEventComplete = false;

            if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
            {
                windowsUIButtonPanel1.Buttons[0].Properties.Visible = false;
            }

            windowsUIButtonPanel1.Buttons[3].Properties.Checked = BlankMapInGpsMode;
            windowsUIButtonPanel1.Buttons[2].Properties.Checked = Settings.Default.ShowSurfaceFeatures;
            windowsUIButtonPanel1.Buttons[0].Properties.Checked = Settings.Default.MapControlCenterCurrentPosition;
            RotateMapAutomatically = Settings.Default.MapControlCenterCurrentPosition;

            Project_PropertyChangedEvent(nameof(IProject.PositioningSystem));
            SetMapScaleVisibility();


            if (Project != null)
            {
                Project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;
                Project.PropertyChangedEvent += Project_PropertyChangedEvent;
            }

            channelSelectorControl.InitializeControl(Project, ReceiverManager);

            LoadEventComplete = true;

        }
        
        /// <summary>
        /// Polygons and pushpins with a "Name" attribute show its value as the tooltip text; other
        /// items keep the layer's pattern.
        /// </summary>
        private void OnBeforeShowToolTip(object sender, ToolTipControllerShowEventArgs e)
        {
            // Checks whether or not the tooltip will be shown for a MapItem.
            if (e.SelectedObject is MapPolygon poly)
            {
                if (poly.Attributes.Any(o => o.Name == "Name"))
                {
                    e.ToolTip = (string)poly.Attributes["Name"].Value;
                }
            }
            else if(e.SelectedObject is MapPushpin pushpin)
            {
                if (pushpin.Attributes.Any(o => o.Name == "Name"))
                {
                    e.ToolTip = (string)pushpin.Attributes["Name"].Value;
                }
            }
        }

        private void ToolControl_CloseToolRequested(object sender, EventArgs e)
        {
            StartWorkMode(WorkModeEnum.Normal);
        }

        /// <summary>
        /// Buttons are told apart by their designer Tag. Clicking the track button centres the view
        /// and redraws.
        /// </summary>
        private void WindowsUIButtonPanel1_ButtonClick(object sender, ButtonEventArgs e)
        {
            var key = ((BaseButton)(WindowsUIButton)e.Button).Tag.ToString();

            switch (key)
            {
                case "AddMapItem":
                    StartWorkMode(WorkModeEnum.NewObject);
                    break;


                case "ZoomExtent":
                    ZoomExtent();
                    break;
                


                case "CurrentPosition":

                    CenterMapToLastReceivedPosition(true);
                    break;
            }
        }

        /// <summary>
        /// Checking the track button turns on follow mode, locks scrolling and turns on rotation.
        /// Checking Hide markers shows all map-object items. Checking Blank map switches to the
        /// blank plane. Each choice is saved to settings.
        /// </summary>
        private void WindowsUIButtonPanel1_ButtonChecked(object sender, ButtonEventArgs e)
        {
            var key = ((BaseButton)(WindowsUIButton)e.Button).Tag.ToString();
            switch (key)
            {
                case "CurrentPosition":

                    _centerMapMode = CenterMapModeEnum.Center;

                    mapControl.EnableScrolling = false;
                    RotateMapAutomatically = true;
                    ((BaseButton)(WindowsUIButton)e.Button).Caption = QuadaLor.Language.Resources.DisableAutoratateTrace_Text;
                    CenterMapToLastReceivedPosition(true);
                    

                    Settings.Default.MapControlCenterCurrentPosition = true;
                    Settings.Default.Save();

                    break;

                case "ShowSurfaceFeatures":
                    foreach(var item in mapItemStorageMapObjects.Items)
                    {
                        item.Visible = true;
                    }

                    ((BaseButton)(WindowsUIButton)e.Button).Caption = QuadaLor.Language.Resources.HideMarkers_Text;
                    Settings.Default.ShowSurfaceFeatures = true;
                    Settings.Default.Save();
                    break;

                case "BlankMap":

                    BlankMapInGpsMode = true;

                    Settings.Default.UseBlankMapInGpsMode = true;
                    Settings.Default.Save();
                    break;
            }
        }

        /// <summary>
        /// Reverses the checked actions. Follow mode turns off, scrolling comes back and the
        /// rotation is reset to 0; map-object items are hidden; tiles return on geographic
        /// coordinates. Each choice is saved to settings.
        /// </summary>
        private void WindowsUIButtonPanel1_ButtonUnchecked(object sender, ButtonEventArgs e)
        {
            var key = ((BaseButton)(WindowsUIButton)e.Button).Tag.ToString();
            switch (key)
            {
                case "CurrentPosition":

                    _centerMapMode = CenterMapModeEnum.None;
                   
                    mapControl.EnableScrolling = true;
                    RotateMapAutomatically = false;
                    ((BaseButton)(WindowsUIButton)e.Button).Caption = QuadaLor.Language.Resources.EnableAutorotateTrack_Text;
                    Settings.Default.MapControlCenterCurrentPosition = false;
                    Settings.Default.Save();

                    break;

                case "ShowSurfaceFeatures":
                    foreach (var item in mapItemStorageMapObjects.Items)
                    {
                        item.Visible = false;
                    }
                    ((BaseButton)(WindowsUIButton)e.Button).Caption = QuadaLor.Language.Resources.ShowMarkers_Text;
                    Settings.Default.ShowSurfaceFeatures = false;
                    Settings.Default.Save();
                    break;

                case "BlankMap":

                    BlankMapInGpsMode = false;
                    Settings.Default.UseBlankMapInGpsMode = false;
                    Settings.Default.Save();
                    break;
            }
        }

        private void MapControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                _mouseButtonDownPos = e.Location;
        }

        /// <summary>
        /// A release inside a 5 × 5 box around the press counts as a click. A press at (100, 100)
        /// gives a box starting at (98, 98), so a release at (102, 101) is a click. A drag drops
        /// the selected item, and so does a click away from where the item was hit.
        /// </summary>
        private void MapControl_MouseUp(object sender, MouseEventArgs e)
        {
            if (!(e.Button == MouseButtons.Left))
                return;
  
            _mouseButtonDownPos.Offset(-2, -2);
            var mouseRect = new Rectangle(_mouseButtonDownPos, new Size(5, 5));
            
            if (mouseRect.Contains(e.Location)) //Not scrolling or zooming
            {
                if (_selectedMapItem != null && !mouseRect.Contains(_selectedMapItemPosition)) //Another item has been selected since we started draging mouse
                {
                    _selectedMapItem = null;
                }
                
                if (_selectedMapItem == null)
                {
                    DoMouseClick(sender, e);
                }
            }
            else
            {
                _selectedMapItem = null;
            }

            // Outside measurement, a clicked swath area raises SelectedSwathClicked with its
            // number.
            if (Project is IProject project && !project.ProjectStatus.MeasureOngoing)
            {
                if (_selectedMapItem != null && _selectedMapItem.Attributes["Swath"] != null)
                {
                    SelectedSwathClicked?.Invoke((int)_selectedMapItem.Attributes["Swath"].Value);
                }
            }
        }

        /// <summary>
        /// Delete removes the selected item from the swath storage only. Ctrl+R toggles
        /// _currentBearingAlwaysUp.
        /// </summary>
        private void MapControl_KeyUp(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Delete:
                    if (_selectedMapItem != null)
                    {
                        mapItemStorageSwaths.Items.Remove(_selectedMapItem);
                        _selectedMapItem = null;
                    }

                    break;

                case Keys.R:
                    if (e.Control)
                    {
                        _currentBearingAlwaysUp = !_currentBearingAlwaysUp;
                    }
                    break;
            }
        }

        /// <summary>
        /// Stored for MapControl_MouseUp, which decides whether the click still stands.
        /// </summary>
        private void MapControl_MapItemClick(object sender, MapItemClickEventArgs e)
        {
            _selectedMapItem = e.Item;
            _selectedMapItemPosition = mapControl.PointToClient(Control.MousePosition);
        }

        /// <summary>
        /// Marks the sending layer as loaded. Once every tracked layer is loaded and a zoom was
        /// requested, it zooms to all items once and clears the request. Layers never passed to
        /// ClearVectorItems are not tracked. Exceptions are ignored.
        /// </summary>
        private void VectorItemsLayer_DataLoaded(object sender, DataLoadedEventArgs e)
        {
            try
            {
                var zoomAll = false;
                
                if (_dataLoadedComplete.ContainsKey(sender))
                {
                    _dataLoadedComplete[sender] = true;
                    if (_dataLoadedComplete.All(o => o.Value))
                    {
                        zoomAll = true;
                    }
                }
                if ((int)MainForm._debugLogLevel != 0 && (MainForm._debugLogLevel & DebugLoggingLevelsEnum.MapOperations) != 0)
                {
                    Logger.WriteLog(LogLevelEnum.Info, $"Map:Vector layer loaded! Zoom all set:{ZoomAllWhenLoadComplete}");
                }

                if (zoomAll && ZoomAllWhenLoadComplete)
                {
                    ZoomAll();
                    ZoomAllWhenLoadComplete = false;
                }
            }
            catch
            {
            }
        }

        private void MapItemStorageSwaths_DataChanged(object sender, DataAdapterChangedEventArgs e)
        {
        }

        /// <summary>
        /// Keeps the tool centred at the top when the control resizes.
        /// </summary>
        private void MapViewControl_Resize(object sender, EventArgs e)
        {
            if (_toolControl != null)
            {
                SetToolPositionToTopCenter(_toolControl);
            }
        }

        private void TimerPositionReceived_Tick(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Handles viewport changes from the swath and position layers. The first event stores the
        /// visible corners and carries out a pending ZoomAll. Later, a changed zoom level in follow
        /// mode blocks re-centring and restarts a 500 ms timer, so centring resumes half a second
        /// after the last zoom step.
        /// </summary>
        private void VectorItemsLayerSwaths_ViewportChanged(object sender, ViewportChangedEventArgs e)
        {
            try
            {
                CoordPoint topLeft = e.TopLeft;
                CoordPoint bottomRight = e.BottomRight;
                if (_viewportArea == null)
                {
                    _viewportArea = new CoordPoint[] { topLeft, bottomRight };

                    if (ZoomAllWhenLoadComplete)
                    {
                        ZoomAll();
                        ZoomAllWhenLoadComplete = false;
                    }
                }
                else
                {
                    if (mapControl.ZoomLevel != _oldZoomLevel)
                    {
                        _oldZoomLevel = mapControl.ZoomLevel;

                        if (_centerMapMode == CenterMapModeEnum.Center)
                        {
                            _blockCenterMap = true;

                            if (_timer == null)
                            {
                                _timer = new System.Timers.Timer(500);
                                _timer.Elapsed += Timer_Elapsed;
                                _timer.Start();
                            }
                            else
                            {
                                _timer.Stop();
                                _timer.Start();
                            }
                        }
                    }

                    _viewportArea[0] = topLeft;
                    _viewportArea[1] = bottomRight;
                }
            }
            catch (Exception)
            {
            }
        }

        private void Project_PropertyChangedEvent(string propertyName)
        {
           if (propertyName == nameof(IProject.PositioningSystem) && Project != null  && Helper.ApplicationMode != ApplicationModeEnum.OnlyForCombinedFiles)
           {
               CreateAndAssignMiniMap();
           }
        }

        /// <summary>
        /// A new project directory clears all items. A GPS project in geographic mode with the
        /// Blank map button checked then switches to Cartesian mode. An empty directory also
        /// forgets the last positions.
        /// </summary>
        private void Project_ProjectDirectoryChangedEvent()
        {
            if (Helper.ApplicationMode != ApplicationModeEnum.OnlyForCombinedFiles)
            {
                Clear(MapItemTypeEnum.All);

                if (!string.IsNullOrEmpty(Project.ProjectDirectory) && Project.PositioningSystem == PositioningSystemEnum.GPS && _mapMode == CoordinateSystemEnum.GPS)
                {
                    if (windowsUIButtonPanel1.Buttons[_blankMapButtonIndex].IsChecked.GetValueOrDefault())
                    {
                        MapMode = CoordinateSystemEnum.CartesianCoordinates;
                    }
                }

                if (string.IsNullOrEmpty(Project.ProjectDirectory))
                {
                    _lastReceivedPosition = _lastReceivedPositionForBearingCalculation = null;
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread. Disabling the timer makes each restart fire only once, and
        /// centring then resumes without a redraw.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            _timer.Enabled = false;

            _blockCenterMap = false;
            CenterMapToLastReceivedPosition(false);
        }
    }
}
