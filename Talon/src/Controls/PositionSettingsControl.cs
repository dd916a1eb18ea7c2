/*
 * Lets the user pick where position data comes from (none, a GPS on a PC serial port, a GPS
 * through the master receiver, or a total station), shows the live coordinates and raw serial
 * lines from that source, and writes the choice back to the project and application settings. The
 * Load handler calls LoadData, which starts listening through IPositioningSystemService,
 * subscribes the raw-data handler for the active source, fills the editors and only then sets
 * EnableEvents. After that, editor changes update Project and call
 * ApplyCurrentPositioningSettings, which copies the choice to the original project and restarts
 * listening. Incoming data may arrive on worker threads, so the print methods re-post themselves
 * to the UI thread. DisplayMode shows or hides panels for the chosen source and the advanced
 * switch, then resizes the control to fit them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using QuadaLor.Core;
using ReceiverManager;
using CommonControls;
using Microsoft.Extensions.DependencyInjection;
using Talon.Properties;

namespace Talon.Controls
{
    public partial class PositionSettingsControl : BaseControlForProjectData, IProjectPropertyDialog
    {
        /// <summary>
        /// Max number of items in event log
        /// </summary>
        private const int _maxItemsInList = 100;
        /// <summary>
        /// Starts as a value cast from 255; the setter only rebuilds the source list when a new
        /// value differs from the stored one.
        /// </summary>
        private PositioningSystemEnum _allowedPositioningSystem = (PositioningSystemEnum)255;
        /// <summary>
        /// What positioning would be used with current project?
        /// </summary>
        private PositioningSystemEnum _positioningSystemActive;
        /// <summary>
        /// Service for positioning system
        /// </summary>
        private IPositioningSystemService _positioningSystemService;
        /// <summary>
        /// Project object passed to LoadData and that should be modified on SaveData
        /// </summary>
        private IProject _projectOrigin;
        /// <summary>
        /// True when events for serial data listing should be disabled
        /// </summary>
        private bool _pauseSerialDataListing;
        /// <summary>
        /// Starts at the enum's zero value, so first assigning that same value leaves the editor
        /// untouched.
        /// </summary>
        private PositioningSystemEnum _selectedPositioningSystem;
        /// <summary>
        /// Full list of positioning sources built in the constructor
        /// </summary>
        private List<PositionSourceInfo> _positionSourcesAll;
        /// <summary>
        /// One row of the positioning-source editor: the constructor binds its Name as display text
        /// and PositioningDataSource as the value, so the editor's EditValue is this enum and the
        /// handlers cast it back.
        /// </summary>
        private class PositionSourceInfo
        {
            /// <summary>Specifies possible values of positioning data sources.</summary>
            public enum PositioningDataSourceEnum
            {
                None,
                GpsConnectedToMasterReceiver,
                GpsConnectedToPcSerialPort,
                TotalStation,
            }
            /// <summary>
            /// Only stores the source; the display text is computed on demand from it.
            /// </summary>
            public PositionSourceInfo(PositioningDataSourceEnum posSource)
            {
                PositioningDataSource = posSource;
            }
            public PositioningDataSourceEnum PositioningDataSource { get; set; }
            /// <summary>
            /// Maps each source to its display text; a value cast from outside the four members
            /// gives "Not a valid option".
            /// </summary>
            public override string ToString()
            {
                switch (PositioningDataSource)
                {
                    case PositioningDataSourceEnum.None: return "No positioning";
                    case PositioningDataSourceEnum.GpsConnectedToPcSerialPort: return "GPS connected to PC through serial port";
                    case PositioningDataSourceEnum.GpsConnectedToMasterReceiver: return "GPS connected to master receiver";
                    case PositioningDataSourceEnum.TotalStation: return "Total station";
                    default: return "Not a valid option";
                }
            }
            /// <summary>
            /// Exposed as a property because the editor's DisplayMember and its "Name" column bind
            /// to a property, not to ToString.
            /// </summary>
            public string Name => ToString();
        }
        /// <summary>
        /// InitializeComponent must run first because it creates the editors whose data sources are
        /// bound below.
        /// </summary>
        public PositionSettingsControl()
        {
            this.InitializeComponent();
            this.DisplayName = "Position settings";
            var opts = new List<PositionSourceInfo>
            {
                new PositionSourceInfo(PositionSourceInfo.PositioningDataSourceEnum.None),
                new PositionSourceInfo(PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort),
                new PositionSourceInfo(PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver),
                new PositionSourceInfo(PositionSourceInfo.PositioningDataSourceEnum.TotalStation),
            };
            // With ValueMember set to PositioningDataSource, EditValue holds the enum itself,
            // which DisplayMode and the change handler unbox directly.
            lookUpEditPositioningSource.Properties.DisplayMember = "Name";
            lookUpEditPositioningSource.Properties.ValueMember = "PositioningDataSource";
            lookUpEditPositioningSource.Properties.DataSource = opts;
            // Kept so AllowedPositioningSystem can filter from the full list each time instead of
            // from a previously filtered one.
            _positionSourcesAll = opts;

            // GetRequiredService throws if the service is not registered, so the control cannot be
            // built without it.
            _positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();

            // Only the Trimble format is offered; the editor's value is the
            // TotalStationOutputFormatEnum that the change handler casts.
            var totalStationOutputFormatInfoValues = new List<TotalStationOutputFormatInfo>
            {
                new TotalStationOutputFormatInfo(TotalStationOutputFormatEnum.Trimble),
            };
            lookUpEditTotalStation.Properties.DisplayMember = "Name";
            lookUpEditTotalStation.Properties.ValueMember = "TotalStationOutputFormat";
            lookUpEditTotalStation.Properties.DataSource = totalStationOutputFormatInfoValues;

            var unitSystems = new List<TotalStationUnitSystem>
            {
                new TotalStationUnitSystem(QuadaLor.Core.UnitSystemEnum.Metric),
                new TotalStationUnitSystem(QuadaLor.Core.UnitSystemEnum.Imperial),
            };
            // DisplayMember "Name" and ValueMember "UnitSystem" for this editor come from the
            // designer, so EditValue is a UnitSystemEnum.
            lookUpEditTotalStationUnitSystem.Properties.DataSource = unitSystems;
        }
        /// <summary>
        /// Also appears in the GPS debug log line written by PositioningDataReceivedEvent.
        /// </summary>
        public string DisplayName { get; private set; }
        /// <summary>
        /// Min allowed positioning state is limited by type of equipment connected with PC
        /// </summary>
        public PositioningSystemEnum AllowedPositioningSystem
        {
            get => _allowedPositioningSystem;
            set
            {
                if(_allowedPositioningSystem != value)
                {
                    _allowedPositioningSystem = value;
                    // The constructor always sets a data source, so this only skips the rebuild if
                    // the editor has been unbound.
                    if(lookUpEditPositioningSource.Properties.DataSource != null)
                    {
                        // Filters the full list built in the constructor, so each setter call
                        // starts again from all four options.
                        var posSourcesAvailable = _positionSourcesAll;
                        // Any value not named in a case (Default) keeps all four, though the
                        // list is still rebound.
                        switch (_allowedPositioningSystem)
                        {
                            // GPS keeps both GPS rows (master receiver and PC serial port); for
                            // example, a value of TotalStation would leave only the single total
                            // station row.
                            case PositioningSystemEnum.GPS:
                                posSourcesAvailable = posSourcesAvailable.Where(o => o.PositioningDataSource == PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver || o.PositioningDataSource == PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort).ToList();
                                break;
                            case PositioningSystemEnum.TotalStation:
                                posSourcesAvailable = posSourcesAvailable.Where(o => o.PositioningDataSource == PositionSourceInfo.PositioningDataSourceEnum.TotalStation).ToList();
                                break;
                            case PositioningSystemEnum.None:
                                posSourcesAvailable = posSourcesAvailable.Where(o => o.PositioningDataSource == PositionSourceInfo.PositioningDataSourceEnum.None).ToList();
                                break;
                        }
                        // Clearing before assigning makes the editor take the new list as a change
                        // even when it is the same instance, as happens for an unnamed value.
                        lookUpEditPositioningSource.Properties.DataSource = null;
                        lookUpEditPositioningSource.Properties.DataSource = posSourcesAvailable;
                    }
                }
            }
        }
        /// <summary>
        /// Moves the editor to a source that fits the given system; setting EditValue fires the
        /// editor's change handler, which, once EnableEvents is on, updates Project and restarts
        /// listening.
        /// </summary>
        public PositioningSystemEnum SelectedPositioningSystem
        {
            get => _selectedPositioningSystem;
            set
            {
                if(_selectedPositioningSystem != value)
                {
                    _selectedPositioningSystem = value;
                    if(lookUpEditPositioningSource.Properties.DataSource != null)
                    {
                        //Check whether change of SelectedPositioningSystem requires update of editbox
                        //First, get current value from editbox
                        var posSource = PositionSourceInfo.PositioningDataSourceEnum.None;
                        // A null EditValue is treated as None, so any system other than None then
                        // forces a new selection.
                        if(lookUpEditPositioningSource.EditValue != null)
                        {
                            posSource = (PositionSourceInfo.PositioningDataSourceEnum)lookUpEditPositioningSource.EditValue;
                        }
                        //Then possibly update editbox if positining source is not relevant
                        switch (_selectedPositioningSystem)
                        {
                            case PositioningSystemEnum.GPS:
                                // A GPS selection that is already one of the two GPS sources is
                                // kept; for example, MasterReceiver stays as is, while
                                // TotalStation or None switches to the PC serial port source.
                                if(posSource != PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort && posSource != PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver)
                                {
                                    lookUpEditPositioningSource.EditValue = PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort;
                                }
                                break;
                            case PositioningSystemEnum.TotalStation:
                                if (posSource != PositionSourceInfo.PositioningDataSourceEnum.TotalStation)
                                {
                                    lookUpEditPositioningSource.EditValue = PositionSourceInfo.PositioningDataSourceEnum.TotalStation;
                                }
                                break;
                            case PositioningSystemEnum.None:
                                if (posSource != PositionSourceInfo.PositioningDataSourceEnum.None)
                                {
                                    lookUpEditPositioningSource.EditValue = PositionSourceInfo.PositioningDataSourceEnum.None;
                                }
                                break;
                        }
                    }
                }
            }
        }
        /// <summary>Initialize control with Project and ReceiverManager objects.</summary>
        /// <remarks>This method can't be called before connection has been made!</remarks>
        public override void InitializeControl(IProject projectInfo, QuadaLor.Core.IReceiverManager receiverManager = null)
        {
            // Adds nothing to the base; Project and ReceiverManager set there are what the Load
            // handler later passes to LoadData.
            base.InitializeControl(projectInfo, receiverManager);
        }
        /// <summary>
        /// Fills every editor from the project, starts receiving positions, and turns on
        /// EnableEvents last, so the editor assignments here do not run the gated change handlers
        /// unless EnableEvents was already true.
        /// </summary>
        public void LoadData(QuadaLor.Core.IProject project, QuadaLor.Core.IReceiverManager receiverManager)
        {
            // The project passed in is remembered so SaveData and ApplyCurrentPositioningSettings
            // can copy the edited positioning fields back into it.
            _projectOrigin = project;
            this.Project = project;
            this.ReceiverManager = receiverManager;
            _positioningSystemActive = project.PositioningSystem;
            //Whatever the pos source is we should start listening on it
            var res = _positioningSystemService.StartListenOnIncomingPositioningMessages(this.Project, ReceiverManager, PositioningDataReceivedEvent, false);
            serialPortConfigurationControl1.ComPortMessage = res.Error;
            PositionSourceInfo.PositioningDataSourceEnum posSourceToBeUsed = PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort;
            switch (project.PositioningSystem)
            {
                case PositioningSystemEnum.GPS:
                    // Raw serial lines are listed only for GPS and total station; None subscribes
                    // nothing.
                    GpsManager.DataReceivedEvent += RawDataReceivedEvent;
                    if (project.GpsConnectionMethod == GpsConnectionMethodEnum.MasterReceiver)
                    {
                        posSourceToBeUsed = PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver;
                    }
                    else
                    {
                        posSourceToBeUsed = PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort;
                    }
                    break;
                case PositioningSystemEnum.None:
                    posSourceToBeUsed = PositionSourceInfo.PositioningDataSourceEnum.None;
                    break;
                case PositioningSystemEnum.TotalStation:
                    TotalStationManager.DataReceivedEvent += RawDataReceivedEvent;
                    posSourceToBeUsed = PositionSourceInfo.PositioningDataSourceEnum.TotalStation;
                    break;
                // Any other positioning system is logged and then thrown, leaving the editors
                // unfilled and EnableEvents unchanged.
                default:
                    var txt = string.Format("Positioning system {0} is not supported!", project.PositioningSystem);
                    Logger.WriteLog(LogLevelEnum.Error, txt);
                    throw new Exception(txt);
            }
            // Must come before DisplayMode, which unboxes this EditValue and would fail on null.
            lookUpEditPositioningSource.EditValue = posSourceToBeUsed;
            serialPortConfigurationControl1.LoadData(CoreService.SerialPortSettingsForExternalAppliance);
            lookUpEditTotalStation.EditValue = Project.TotalStationOutputFormat;
            lookUpEditTotalStationUnitSystem.EditValue = Project.UnitSystemForTotalStation;
            // Setting IsOn can raise the toggle's Toggled handler, which is not gated by
            // EnableEvents and runs DisplayMode too; the explicit call below covers the case where
            // the value does not change.
            toggleSwitchAdvanced.IsOn = Settings.Default.ShowAdvancedSettingsForPosition;
            DisplayMode(Settings.Default.ShowAdvancedSettingsForPosition);
            EnableEvents = true;
        }
        /// <summary>Store data related to control to db class</summary>
        public bool SaveData(out string error)
        {
            // Nothing assigns error, so this always returns true.
            error = null;
            // Only the GPS connection method and positioning system are copied to the original
            // project here; the remaining values go to application settings.
            _projectOrigin.GpsConnectionMethod = Project.GpsConnectionMethod;
            _projectOrigin.PositioningSystem = Project.PositioningSystem;
            Settings.Default.SerialPortSetting = CoreService.SerialPortSettingsForExternalAppliance.SettingsAsString;
            // Enum values are stored in settings as their integer values.
            Settings.Default.LastSetPositioningSystem = (int)_projectOrigin.PositioningSystem;
            Settings.Default.GpsConnectionMethod = (int)_projectOrigin.GpsConnectionMethod;
            Settings.Default.ShowAdvancedSettingsForPosition = toggleSwitchAdvanced.IsOn;
            // Persists the user settings, including the serial port settings held by CoreService.
            Settings.Default.Save();
            return string.IsNullOrEmpty(error);
        }
        /// <summary>
        /// Removing a handler that was never added does nothing, so both managers can be detached
        /// whichever source was active.
        /// </summary>
        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();
            GpsManager.DataReceivedEvent -= RawDataReceivedEvent;
            TotalStationManager.DataReceivedEvent -= RawDataReceivedEvent;
        }
        /// <summary>Stop all listening and fully activate settings changed in this control.</summary>
        private void ApplyCurrentPositioningSettings()
        {
            // Set to None first so that position messages arriving during the switch are dropped
            // by the print methods' filters.
            _positioningSystemActive = PositioningSystemEnum.None;

            //Clear text fields
            PrintIncomingGpsData(null);

            _projectOrigin.PositioningSystem = this.Project.PositioningSystem;
            _projectOrigin.GpsConnectionMethod = this.Project.GpsConnectionMethod;
            _positioningSystemActive = this.Project.PositioningSystem;
            // Listening restarts with the settings just copied into Project, and its error text is
            // shown below.
            var res = _positioningSystemService.StartListenOnIncomingPositioningMessages(this.Project, ReceiverManager, PositioningDataReceivedEvent, false);

            serialPortConfigurationControl1.ComPortMessage = res.Error;
            // Both handlers are removed before one is re-added, because each += adds another
            // invocation and repeated calls would otherwise list every line more than once.
            GpsManager.DataReceivedEvent -= RawDataReceivedEvent;
            TotalStationManager.DataReceivedEvent -= RawDataReceivedEvent;
            // These single dashes overwrite the "--" just written by PrintIncomingGpsData.
            labelControlAltitudeValue.Text = "-";
            labelControlLatitudeValue.Text = "-";
            labelControlLongitudeValue.Text = "-";
            // None subscribes nothing, and for None and total station the status label is left as
            // it was.
            switch (Project.PositioningSystem)
            {
                case PositioningSystemEnum.TotalStation:
                    TotalStationManager.DataReceivedEvent += RawDataReceivedEvent;
                    break;
                case PositioningSystemEnum.GPS:
                    switch (Project.GpsConnectionMethod)
                    {
                        // Master receiver mode gets no raw lines; its status shows the service
                        // error or "OK" only when a receiver manager exists and the project lists
                        // at least one receiver.
                        case GpsConnectionMethodEnum.MasterReceiver:
                            //Check that we have valid receivers defined
                            if (ReceiverManager != null && Project.ReceiverList.Count > 0)
                            {
                                labelControlSerialPortStatus.Text = string.IsNullOrEmpty(res.Error) ? "OK" : res.Error;
                            }
                            else
                            {
                                labelControlSerialPortStatus.Text = "No connected receiver exist!";
                            }
                            break;
                        case GpsConnectionMethodEnum.PcSerialPort:
                            // Only the PC serial port GPS path subscribes to raw GPS lines here.
                            GpsManager.DataReceivedEvent += RawDataReceivedEvent;
                            labelControlSerialPortStatus.Text = string.IsNullOrEmpty(res.Error) ? "OK" : res.Error;
                            break;
                    }
                    break;
            }
        }
        /// <summary>
        /// Shows the panels for the selected source, picks how much of the serial port
        /// configuration to show, and sets this control's height to fit. Example: advanced off with
        /// total station gives ComPortAndBaudRate and hides the total station, serial data and
        /// serial settings panels; advanced on with a PC serial port GPS gives All.
        /// </summary>
        private void DisplayMode(bool advanced)
        {
            SerialPortConfigurationControl.DisplayModeEnum displayMode = SerialPortConfigurationControl.DisplayModeEnum.All;
            // Unboxing fails if EditValue is null, so callers set a source before calling this.
            var positioningDataSource = (PositionSourceInfo.PositioningDataSourceEnum)lookUpEditPositioningSource.EditValue;
            if (!advanced)
            {
                // Non-advanced mode shows the COM port only for sources read over a PC serial
                // port; the others get OnlyBaudRate.
                if (positioningDataSource == PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort || positioningDataSource == PositionSourceInfo.PositioningDataSourceEnum.TotalStation)
                {
                    displayMode = SerialPortConfigurationControl.DisplayModeEnum.ComPortAndBaudRate;
                }
                else
                {
                    displayMode = SerialPortConfigurationControl.DisplayModeEnum.OnlyBaudRate;
                }
            }
            switch (positioningDataSource)
            {
                case PositionSourceInfo.PositioningDataSourceEnum.None:
                    // With no source, every panel but the positioning selector is hidden,
                    // including the advanced switch.
                    quadaLorPanelControlTotalStationSettings.Visible = false;
                    quadaLorPanelControlSerialPortSettings.Visible = false;
                    stackPanelAdvancedSwitch.Visible = false;
                    quadaLorPanelControlSerialPortData.Visible = false;
                    tablePanelGpsCoordinates.Visible = false;
                    break;
                case PositionSourceInfo.PositioningDataSourceEnum.TotalStation:
                    tablePanelGpsCoordinates.Visible = true;
                    stackPanelAdvancedSwitch.Visible = true;
                    quadaLorPanelControlTotalStationSettings.Visible = advanced;
                    quadaLorPanelControlSerialPortData.Visible = advanced;
                    quadaLorPanelControlSerialPortSettings.Visible = advanced;
                    // Total station values are shown as X, Y and Z in the same three columns used
                    // for latitude, longitude and altitude.
                    labelControlLatitudeCaption.Text = "X";
                    labelControlLongitudeCaption.Text = "Y";
                    labelControlAltitudeCaption.Text = "Z";
                    break;
                case PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort:
                case PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver:
                    tablePanelGpsCoordinates.Visible = true;
                    stackPanelAdvancedSwitch.Visible = true;
                    quadaLorPanelControlTotalStationSettings.Visible = false;
                    quadaLorPanelControlSerialPortSettings.Visible = advanced;
                    quadaLorPanelControlSerialPortData.Visible = advanced;
                    labelControlLatitudeCaption.Text = "Latitude";
                    labelControlLongitudeCaption.Text = "Longitude";
                    labelControlAltitudeCaption.Text = "Altitude";
                    // Master receiver mode shows only the baud rate even in advanced mode,
                    // overriding All.
                    if(positioningDataSource == PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver)
                    {
                        displayMode = SerialPortConfigurationControl.DisplayModeEnum.OnlyBaudRate;
                    }
                    break;
            }
            serialPortConfigurationControl1.DisplayMode = displayMode;
            //Adjust size of this control surface area
            int height = 0;
            // Height is the lowest Bottom of the visible top-level panels; panelControlPositioning
            // is never hidden here, so the height is at least its bottom.
            foreach (Control c in xtraScrollableControlMain.Controls)
            {
                if (c.Visible)
                {
                    if (c.Bottom > height)
                        height = c.Bottom;
                }
            }
            this.Height = height;
        }
        private void PrintIncomingGpsData(IPosData gpsData)
        {
            //This implies that message from some other device is received and it should not be displayed GPS data
            if (_positioningSystemActive != PositioningSystemEnum.GPS && gpsData!=null) return;
            //If this method is being executed on worker thread BeginInvoke is needed;
            if (labelControlAltitudeValue.InvokeRequired)
            {
                // BeginInvoke re-runs this method on the UI thread without blocking the caller, so
                // the labels are updated later, not before this returns.
                BeginInvoke(new MethodInvoker(() => { PrintIncomingGpsData(gpsData); }));
                return;
            }
            if(gpsData == null)
            {
                labelControlAltitudeValue.Text = "--";
                labelControlLatitudeValue.Text = "--";
                labelControlLongitudeValue.Text = "--";
            }
            else
            {
                // Values are written with their default ToString formatting.
                labelControlAltitudeValue.Text = gpsData.Altitude.ToString();
                labelControlLatitudeValue.Text = gpsData.Latitude.ToString();
                labelControlLongitudeValue.Text = gpsData.Longitude.ToString();
            }
        }
        private void PrintIncomingTotalStationData(IPosData tsData)
        {
            // Same filter as the GPS method, but only total station data passes while a total
            // station is active.
            if (_positioningSystemActive != PositioningSystemEnum.TotalStation && tsData != null) return;
            //If this method is being executed on worker thread BeginInvoke is needed;
            if (labelControlAltitudeValue.InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(() => { PrintIncomingTotalStationData(tsData); }));
                return;
            }
            if (tsData == null)
            {
                labelControlAltitudeValue.Text = "--";
                labelControlLatitudeValue.Text = "--";
                labelControlLongitudeValue.Text = "--";
            }
            else
            {
                // The label under the first caption (X) gets Longitude and the one under Y gets
                // Latitude; Altitude goes under Z.
                labelControlAltitudeValue.Text = tsData.Altitude.ToString();
                labelControlLatitudeValue.Text = tsData.Longitude.ToString();
                labelControlLongitudeValue.Text = tsData.Latitude.ToString();
            }
        }
        private void PrintIncomingSerial(string data)
        {
            // While paused, incoming lines are dropped, not buffered, and the flag is checked
            // again after the UI-thread hop.
            if (!_pauseSerialDataListing)
            {
                //If this method is being executed on worker thread BeginInvoke is needed;
                if (listBoxControl1.InvokeRequired)
                {
                    BeginInvoke(new MethodInvoker(() => { PrintIncomingSerial(data); }));
                    return;
                }
                listBoxControl1.BeginUpdate();
                // Lines ending in "\r\n" keep the "\r", and data ending with '\n' adds an empty
                // item; for example "a\r\nb\n" adds "a\r", "b" and "".
                var arrData = data.Split('\n');
                if (arrData != null)
                    for (int i = 0; i < arrData.Length; i++)
                    {
                        listBoxControl1.Items.Add(arrData[i]);
                    }
                // Keeps only the newest 100 entries by removing from the top; for example 98
                // existing plus 5 new items gives 103, so the first 3 are removed.
                while (listBoxControl1.Items.Count > _maxItemsInList)
                    listBoxControl1.Items.RemoveAt(0);
                listBoxControl1.EndUpdate();
            }
        }
        /// <summary>
        /// Stores the new port settings in CoreService and restarts listening so they take effect
        /// at once.
        /// </summary>
        private void SerialPortConfigurationControl1_SettingsChanged(SerialPortSettings obj)
        {
            if (EnableEvents)
            {
                CoreService.AssignSerialPortSettings(obj);
                ApplyCurrentPositioningSettings();
            }
        }
        private void LookUpEditPositioningSource_EditValueChanged(object sender, EventArgs e)
        {
            if (EnableEvents)
            {
                // EditValue holds the enum because of the ValueMember set in the constructor.
                var posSource = (PositionSourceInfo.PositioningDataSourceEnum)lookUpEditPositioningSource.EditValue;
                //Enabling later used in DisplayMode because it will override any configuration control values set in AllowedPositioningSystem setter
                serialPortConfigurationControl1.Enabled = posSource == PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver || posSource == PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort || posSource == PositionSourceInfo.PositioningDataSourceEnum.TotalStation;
                // DisplayMode reads only the editor and the toggle, not Project, so the result of
                // this call and the later one is the same.
                DisplayMode(toggleSwitchAdvanced.IsOn);
                switch (posSource)
                {
                    // Each GPS source sets both the system and the connection method on Project.
                    case PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToMasterReceiver:
                        Project.PositioningSystem = PositioningSystemEnum.GPS;
                        Project.GpsConnectionMethod = GpsConnectionMethodEnum.MasterReceiver;
                        break;
                    case PositionSourceInfo.PositioningDataSourceEnum.GpsConnectedToPcSerialPort:
                        Project.PositioningSystem = PositioningSystemEnum.GPS;
                        Project.GpsConnectionMethod = GpsConnectionMethodEnum.PcSerialPort;
                        break;
                    // A total station leaves Project.GpsConnectionMethod as it was.
                    case PositionSourceInfo.PositioningDataSourceEnum.TotalStation:
                        Project.PositioningSystem = PositioningSystemEnum.TotalStation;
                        break;
                    case PositionSourceInfo.PositioningDataSourceEnum.None:
                        Project.PositioningSystem = PositioningSystemEnum.None;
                        break;
                    // An unknown source is only logged; Project stays unchanged, but listening
                    // still restarts below.
                    default:
                        var msg = string.Format("Invalid position data source {0}", posSource);
                        Logger.WriteLog(LogLevelEnum.Error, msg);
                        break;
                }
                DisplayMode(toggleSwitchAdvanced.IsOn);
                ApplyCurrentPositioningSettings();
            }
        }

        /// <summary>
        /// Receives raw text from GpsManager or TotalStationManager, whichever is subscribed,
        /// possibly off the UI thread.
        /// </summary>
        private void RawDataReceivedEvent(string obj)
        {
            PrintIncomingSerial(obj);
        }

        private void PositioningDataReceivedEvent(IPosData data)
        {
            // Dispatches by the positioning system carried in the message; messages for any other
            // system are ignored.
            switch (data.PositioningSystem)
            {
                case PositioningSystemEnum.TotalStation:
                    PrintIncomingTotalStationData(data);
                    break;
                case PositioningSystemEnum.GPS:
                    // The position is logged only when the GpsData bit is set in the main form's
                    // debug level flags.
                    if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.GpsData) != 0)
                    {
                        Logger.WriteLog(LogLevelEnum.Info, String.Format("Pos state control {0} received valid gps:{1},{2},{3}. Sat:{4}, Fix:{5}", DisplayName, data.Latitude, data.Longitude, data.Altitude, data.Satellites, data.FixQuality));
                    }

                    PrintIncomingGpsData(data);
                    break;
            }
        }

        /// <summary>
        /// Only changes which panels show; the switch state is persisted by SaveData.
        /// </summary>
        private void ToggleSwitchAdvanced_Toggled(object sender, EventArgs e)
        {
            DisplayMode(toggleSwitchAdvanced.IsOn);
        }

        /// <summary>
        /// One row of the total station editor: its TotalStationOutputFormat is the editor's value
        /// and Name its display text.
        /// </summary>
        private class TotalStationOutputFormatInfo
        {
            public TotalStationOutputFormatInfo(TotalStationOutputFormatEnum outputFormat)
            {
                TotalStationOutputFormat = outputFormat;
            }
            public TotalStationOutputFormatEnum TotalStationOutputFormat { get; set; }
            /// <summary>
            /// Display text comes from a resource named after the enum value, e.g.
            /// "TotalStationOutputFormat_Trimble"; a missing resource gives a null name.
            /// </summary>
            public string Name => Properties.Resources.ResourceManager.GetString(string.Format("TotalStationOutputFormat_{0}", TotalStationOutputFormat));
        }

        /// <summary>
        /// Writes the chosen format to Project only; SaveData does not copy it to the original
        /// project.
        /// </summary>
        private void LookUpEditTotalStation_EditValueChanged(object sender, EventArgs e)
        {
            if (EnableEvents)
            {
                Project.TotalStationOutputFormat = (TotalStationOutputFormatEnum)lookUpEditTotalStation.EditValue;
            }
        }

        /// <summary>
        /// Uses the Project and ReceiverManager the control already holds, so they must be set
        /// before the control loads.
        /// </summary>
        private void PositionSettingsControl_Load(object sender, EventArgs e)
        {
            LoadData(this.Project, this.ReceiverManager);
        }

        /// <summary>
        /// Each click flips the pause flag and shows a play icon while paused and a pause icon
        /// while running.
        /// </summary>
        private void SimpleButtonPauseSerialDataOutput_Click(object sender, EventArgs e)
        {
            _pauseSerialDataListing = !_pauseSerialDataListing;
            simpleButtonPauseSerialDataOutput.ImageOptions.Image = _pauseSerialDataListing ? Properties.Resources.play_16x16 : Properties.Resources.pause_16x16;
        }

        private void LookUpEditMapProvider_EditValueChanged(object sender, EventArgs e)
        {

        }
        /// <summary>
        /// One row of the unit system editor, with display text from Talon.Helper for the unit
        /// system.
        /// </summary>
        private class TotalStationUnitSystem
        {
            public TotalStationUnitSystem(UnitSystemEnum unitSystem)
            {
                UnitSystem = unitSystem;
            }
            public UnitSystemEnum UnitSystem { get; set; }
            public string Name => Talon.Helper.GetUnitSystemName(UnitSystem);
        }

        /// <summary>
        /// Like the total station format, this is written to Project only when events are enabled.
        /// </summary>
        private void LookUpEditTotalStationUnitSystem_EditValueChanged(object sender, EventArgs e)
        {
            if(EnableEvents)
            {
                Project.UnitSystemForTotalStation = (UnitSystemEnum)lookUpEditTotalStationUnitSystem.EditValue;
            }
        }

        private void SerialPortConfigurationControl1_Resize(object sender, EventArgs e)
        {

        }

        private void SerialPortConfigurationControl1_SizeChanged(object sender, EventArgs e)
        {

        }
        //Implement IProjectPropertyDialog
        int IProjectPropertyDialog.Height { get => Height; set => Height = value; }
        /// <summary>
        /// Both sizes forward to the control's own size, so the height DisplayMode computes is what
        /// the dialog reads.
        /// </summary>
        int IProjectPropertyDialog.Width { get => Width; set => Width = value; }
    }
}
