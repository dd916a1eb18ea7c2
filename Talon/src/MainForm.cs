/*
 * Implements the application's main window, which builds the radar channel view, the map, the
 * project overview, the status bar controls and the log panel around one shared ProjectInfo and
 * one ReceiverManager. The constructor reads settings, resolves the logger and positioning service
 * from the service provider, and prepares the Ethernet helper; the view builders run later and
 * assume the project and receiver manager are set. Handlers for receiver and network events can
 * arrive on worker threads, so several methods re-post themselves to the UI thread with
 * BeginInvoke before touching controls. Filter levels, debug flags and command mode are kept in
 * fields that the view-building and marker methods read.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using CommonControls;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using DevExpress.XtraSplashScreen;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.XtraMap;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using QuadaLor.Language;
using RaptorData;
using ReceiverManager;
using Talon.Properties;
using Resources = QuadaLor.Language.Resources;
using Talon.Controls;
using MenuButtonControl = Talon.Controls.MenuButtonControl;
using Talon.DialogBoxes;
using Microsoft.Extensions.DependencyInjection;
using Talon.StatusControls;
using static QuadaLor.Core.CoreService;

namespace Talon
{
    public partial class MainForm : DevExpress.XtraEditors.XtraForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
    {
        #region Member variables

        private string BetaInfo;
        private const int _maxTimePosInterval = 2;
        bool _applyFiltersDuringTraceCollect = true;
        bool _showTracesDuringCollect = true;
        private Talon.Controls.ApplicationMenuControl _appMenu;
        private Talon.Controls.ChannelViewControl _channelViewControl;
        private MainViewEnum _currentViewType;
        internal static DebugLoggingLevelsEnum _debugLogLevel = QuadaLor.Core.DebugLoggingLevelsEnum.None;
        /// <summary>
        /// Last value applied for each adjustable level; GetCurrentLevel returns 0 for any type
        /// never stored here.
        /// </summary>
        private readonly Dictionary<LevelAdjustmentTypeEnum, int> _currentValueForAdjustableLevels = new Dictionary<LevelAdjustmentTypeEnum, int>();
        private Talon.StatusControls.DirectionIndicatorControl _directionIndicator;
        private readonly QuadaLor.Ethernet.Ethernet _eth;
        private ArrayStatusEnum _lastArrayStatus = ArrayStatusEnum.NoConnectedReceivers;
        private Talon.DialogBoxes.PositioningStatusForm _gpsStatusDialog;
        /// <summary>
        /// Re-entry counter for CheckAndAssignChannelConfiguration, changed only through
        /// Interlocked; the method does its work only while the counter stands at 1.
        /// </summary>
        private int _lockCheckAndAssignChannelConfig = 0;
        private CommandModeEnum CommandMode;
        private readonly ILogger _logger;
        private Talon.Controls.LogViewControl _logView;
        private Talon.Controls.MapViewControl _mapViewControl;
        private bool _mapViewInitialized = false;
        private Talon.Controls.MeasureControls _measureControlsForSidePanel;
        private Talon.Controls.ProjectOverview _overView;
        private readonly Queue<IPosData> _positionsAndTime = new Queue<IPosData>();
        private readonly IPositioningSystemService _positioningSystemService;
        private Talon.StatusControls.PositioningSystemStatusControl _positioningSystemStatus;
        private string _positionStringTemplate;
        private int _positionUpdateMarker;
        private ProjectInfo _project;
        private ReceiverManager.ReceiverManager _raptorManager;
        private readonly BindingList<ReceiverViewInfo> _receiverViewList = new BindingList<ReceiverViewInfo>();
        private ReceiverListForm _receiverListWindow;
        private bool _stopMeasurePending = false;
        private SuperToolTip _swathInfoToolTip;
        private SwathListWithHandlingControl _swathList;
        private int _timerTicksOccuredForPositionUpdate;
        private int _timerTicksOccuredForStatusReading;
        private IToolForTouchControl _toolControl;
        private readonly List<IToolForTouchControl> _toolControls = new List<IToolForTouchControl>();
        private readonly ToolTypeEnum _toolControlMode = ToolTypeEnum.SelectProjectTools;
        private HFTestForm _traceViewCalibrationForm;
        private TraceDialog _traceForm;
        private System.Timers.Timer _updateTimer;
        private Talon.Controls.BinaryUpgradeControl _upgradeControl;

        internal static uint _visibleControls = 0;

        #endregion

        #region Designer controls

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Docking.DockManager dockManager1;
        private DevExpress.XtraBars.BarEditItem barEditItem1;
        private DevExpress.XtraBars.Docking.DockPanel dockPanel1;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraBars.Docking.AutoHideContainer hideContainerBottom;
        private DevExpress.XtraBars.Docking.DockPanel dockPanelLogView;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel2_Container;
        private DevExpress.XtraBars.Docking.DockPanel dockPanel2;
        private DevExpress.XtraBars.Docking.ControlContainer controlContainer1;
        private DevExpress.XtraEditors.PanelControl panelCenter;
        private DevExpress.XtraEditors.SimpleButton buttonTestMode;
        private DevExpress.XtraEditors.SimpleButton buttonDisableKeepAliveAndAdditionalData;
        private DevExpress.XtraBars.PopupMenu popupMenuCombineSwaths;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCombineSwaths;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCombineAllSwaths;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCreateCombinedFilesCurrentSwath;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDeleteSwath;
        private DevExpress.XtraEditors.ZoomTrackBarControl zoomTrackBarControlContrast;
        private DevExpress.XtraEditors.PanelControl panelControlTestTools;
        private DevExpress.XtraEditors.LabelControl labelControlTestControlsTitle;
        private DevExpress.XtraEditors.PanelControl panelControlDefaultSidePanelControls;
        private DevExpress.XtraEditors.PanelControl panelControlContrast;
        private DevExpress.XtraEditors.LabelControl labelControlContrastTitle;
        private DevExpress.XtraEditors.ListBoxControl listBoxControlLogMessages;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraEditors.PanelControl panelControlTimeGain;
        private DevExpress.XtraEditors.ZoomTrackBarControl zoomTrackBarControlTimeGain;
        private DevExpress.XtraEditors.LabelControl labelControlTimeGain;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private Talon.Controls.StatusBarControl statusBarControl1;
        private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManagerLoadComponent;
        private DevExpress.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.XtraBars.BarManager barManager1;
        private DevExpress.XtraBars.Bar bar1;
        private DevExpress.XtraBars.Bar bar2;
        private DevExpress.XtraBars.Bar bar3;
        private DevExpress.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.XtraBars.BarStaticItem barStaticItemProjectName;
        private DevExpress.XtraBars.BarStaticItem barStaticItem1;
        private DevExpress.XtraBars.BarStaticItem barStaticItemSwathNumber;
        private DevExpress.XtraBars.BarStaticItem barStaticItemCurrentPosition;
        private DevExpress.XtraBars.BarStaticItem barStaticItemSpeed;
        private DevExpress.XtraBars.BarStaticItem barStaticItemBattery;
        private Talon.Controls.MenuButtonControl menuButtonControl1;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;

        #endregion



        /// <summary>
        /// The splash form is shown first so that it is visible during the settings upgrade,
        /// component setup and logger start below.
        /// </summary>
        public MainForm()
        {
            //splash form for loading up of application
            SplashScreenManager.ShowForm(typeof(SplashForm));

            // The UpdateSettings flag causes the previous settings to be upgraded into the current
            // ones once; clearing and saving the flag stops the upgrade from running again on the
            // next start, and any failure is ignored so start-up continues with the current
            // values.
            if (Settings.Default.UpdateSettings)
            {
                try
                {
                    Settings.Default.Upgrade();
                    Settings.Default.UpdateSettings = false;
                    Settings.Default.Save();
                }
                catch { }
            }

            // Designer controls must exist before ReadAndAssignSettings and the later view code
            // use them.
            InitializeComponent();

            // The logger is resolved before the Ethernet helper below is built, because that
            // helper takes it in its constructor.
            _logger = Program.ServiceProvider.GetRequiredService<ILogger>();
            _positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
            ReadAndAssignSettings();

            // A failure to start the logger is swallowed so the window can still open.
            try
            {
                Logger.Initialize();
            }
            catch { }

            try
            {
                // An ApplicationIcon.ico next to the executable replaces the shared host icon; if
                // it is absent or unreadable, HostIcon keeps whatever value it already had.
                string iconFile = Path.Combine(Application.StartupPath, "ApplicationIcon.ico");
                if (File.Exists(iconFile))
                {
                    using (FileStream iconStream = File.OpenRead(iconFile))
                    {
                        CommonControls.Helper.HostIcon = new Icon(iconStream);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore that, use default icon
            }
            this.Icon = CommonControls.Helper.HostIcon;

            // The state change handler is attached at construction, so Ethernet state events are
            // received for the whole life of the form.
            _eth = new QuadaLor.Ethernet.Ethernet(_logger);
            _eth.StateChangedEvent += Eth_StateChangedEvent;
        }

        /// <summary>
        /// The value is kept in the field even when no channel view exists yet;
        /// CreateOrUpdateRadarViews copies the field into the view when it creates it, so a setting
        /// made earlier still takes effect.
        /// </summary>
        public bool ApplyFiltersDuringTraceCollect
        {
            get => _applyFiltersDuringTraceCollect;
            set
            {
                _applyFiltersDuringTraceCollect = value;
                if (_channelViewControl != null)
                {
                    _channelViewControl.ApplyFiltersDuringTraceCollect = value;
                }
            }
        }

        /// <summary>
        /// Same pattern as ApplyFiltersDuringTraceCollect: the field is stored first and is also
        /// passed to a channel view that is created later.
        /// </summary>
        public bool ShowTracesDuringCollect
        {
            get => _showTracesDuringCollect;

            set
            {
                _showTracesDuringCollect = value;
                if (_channelViewControl != null)
                {
                    _channelViewControl.ShowTracesDuringCollect = value;
                }
            }
        }
        /// <summary>
        /// Returns 0 for a level type that LevelsChanged has never stored.
        /// </summary>
        public int GetCurrentLevel(LevelAdjustmentTypeEnum type) => _currentValueForAdjustableLevels.ContainsKey(type) ? _currentValueForAdjustableLevels[type] : 0;

        /// <summary>
        ///     Called from LevelAdjustmentControl to apply new value for a certain adjustable level
        /// </summary>
        /// <param name="type">LevelAdjustmentTypeEnum</param>
        /// <param name="newValue">new value</param>
        public void LevelsChanged(LevelAdjustmentTypeEnum type, int newValue)
        {
            // With no channel view, the new value is dropped entirely: it is not stored, not
            // written to the settings and not logged.
            if (_channelViewControl != null)
            {
                if (!_currentValueForAdjustableLevels.ContainsKey(type))
                {
                    _currentValueForAdjustableLevels.Add(type, newValue);
                }
                else
                {
                    _currentValueForAdjustableLevels[type] = newValue;
                }

                // Each level type is written to its own setting and sent to the matching filter in
                // the channel view; a type not listed here is still stored in the dictionary and
                // saved, but it reaches no filter.
                switch (type)
                {
                    case LevelAdjustmentTypeEnum.Contrast:
                        Settings.Default.LevelContrast = newValue;
                        _channelViewControl.ApplyContrast(newValue);
                        break;
                    case LevelAdjustmentTypeEnum.TimeGainExponential:
                        Settings.Default.LevelTimeGainExp = newValue;
                        _channelViewControl.ApplyTimeGainExponential(newValue);
                        break;
                    case LevelAdjustmentTypeEnum.TimeGainLinear:
                        Settings.Default.LevelTimeGainPower = newValue;
                        _channelViewControl.ApplyTimeGainLinear(newValue);
                        break;
                }

                // Settings are saved on every change, so the last level survives a restart.
                Settings.Default.Save();

                Logger.WriteLog(LogLevelEnum.Info, $"Filter levels changed. Type:{type}; New value:{newValue}");
            }
        }

        #region Public methods and events

        public event Action<bool> LevelAdjustmentNeededEvent;

        /// <summary>
        ///     Changes command mode.
        ///     If command mode is NoCommand, any user requested
        ///     command does not work
        /// </summary>
        /// <param name="allowCommand"></param>
        public void SetCommandMode(bool allowCommand)
        {
            // Any value other than Default blocks user commands; AddMarkerAtCurrentSwathPosition
            // checks this before it places a marker.
            CommandMode = allowCommand ? CommandModeEnum.Default : CommandModeEnum.NoCommandsAllowed;
        }

        #endregion


        /// <summary>
        ///     Place a marker at current position of the swath. This method also displays a tooltip message
        ///     of the subsequent marker being placed.
        /// </summary>
        private void AddMarkerAtCurrentSwathPosition()
        {
            // A marker is placed only while a measurement is running and commands are allowed;
            // otherwise the call does nothing.
            if (_project.ProjectStatus.MeasureOngoing && CommandMode != CommandModeEnum.NoCommandsAllowed)
            {
                // The marker is created at the current trace position of the project status, and
                // the number AddMarker returns is used for the tooltip text below.
                uint markerPosition = _project.AddMarker(new MarkerInfo((uint)_project.ProjectStatus.CurrentTracePosition)
                {
                    Type = 100
                });

                // The existing radar data is redrawn so that the new marker appears in the
                // radargram.
                _channelViewControl?.RefreshView(Talon.Controls.ChannelViewControl.RefreshEnum.RefreshExistingRadarData);

                // The map gets the marker only while it is visible.
                if (_mapViewControl != null && _mapViewControl.Visible)
                {
                    _mapViewControl.AddMarkerAtCurrentPosition();
                }

                // The feedback tooltip is shown only when AddMarker returns a position greater
                // than 0.
                if (markerPosition > 0)
                {
                    SuperToolTip toolTip = new SuperToolTip();

                    ToolTipTitleItem toolTipTitleItem = new ToolTipTitleItem
                    {
                        Text = $"Marker at {markerPosition}"
                    };
                    toolTip.Items.Add(toolTipTitleItem);

                    // The side panel's tooltip is shown only when the call already runs on that
                    // control's thread; on any other thread the feedback is skipped and not
                    // marshalled.
                    if (!_measureControlsForSidePanel.InvokeRequired)
                    {
                        _measureControlsForSidePanel.ShowToolTip(MeasureControls.ActionTypeEnum.AddMarker
                            , toolTipTitleItem.Text);
                    }
                }
            }
        }

        /// <summary>
        ///     Apply debug settings to view area, processing and array connection. The next functions need to be called if debug settings are changed.
        ///     SetDefaultMode(), SetTestMode(), ConnectArray().
        /// </summary>
        private void ApplyDebugSettings()
        {
            //reading and set debug flags for processing
            int settingsCode = Settings.Default.DebugSettings;
            // A stored code of 0 leaves every DebugSettings flag and both receiver manager flags
            // as they were; they are not reset to false.
            if (settingsCode != 0)
            {
                // BitVector32's integer indexer returns true only when every bit of the given mask
                // is set in the stored code, so each Helper flag is tested on its own.
                BitVector32 bits = new BitVector32(settingsCode);
                DebugSettings.DisableRadargram = bits[Helper.RadarGramDisabledFlag];
                DebugSettings.DisableMap = bits[Helper.MapDisabledFlag];
                DebugSettings.NoWheelPosFromTrace = bits[Helper.NoWheelPosFromTraceFlag];
                DebugSettings.WriteTraceAndWheelTicks = bits[Helper.WriteTraceAndWheelTicksFlag];
                // The two wheel position flags are also passed to the receiver manager, so
                // _raptorManager must already exist when this runs.
                _raptorManager.NoWheelPosFromTrace = DebugSettings.NoWheelPosFromTrace;
                _raptorManager.WriteTraceAndWheelTicks = DebugSettings.WriteTraceAndWheelTicks;
            }

            // The tinted centre panel makes developer mode visible at a glance; otherwise the
            // standard control colour is restored.
            if (_project.DeveloperMode)
            {
                panelCenter.BackColor = Color.LightSalmon;
            }
            else
            {
                panelCenter.BackColor = Color.FromKnownColor(KnownColor.Control);
            }
        }

        private void ArrayStatusHelpHandler(ArrayStatusEnum status)
        {
            // Only the minimum-firmware status has a help action, which opens the firmware upgrade
            // view; every other status is ignored.
            if (status == ArrayStatusEnum.MinimumRequiredFirmwareNotFulfilled)
            {
                SetActiveView(MainViewEnum.UpgradeFirmware);
            }
        }

        private void CheckAndAssignChannelConfiguration()
        {
            // Re-posts itself to the UI thread, because it can show a message box and change the
            // project from event handlers running on other threads.
            if (base.InvokeRequired)
            {
                base.BeginInvoke(new Action(() => { CheckAndAssignChannelConfiguration(); }));
                return;
            }

            // The counter stops nested runs: the message box below runs a modal message loop,
            // during which a queued BeginInvoke call to this method could run again before the
            // first run ends.
            if (Interlocked.Increment(ref this._lockCheckAndAssignChannelConfig) != 1)
            {
                Interlocked.Decrement(ref this._lockCheckAndAssignChannelConfig);
                return;
            }

            // Receiver mode 1 skips the configuration lookup; the counter is still released below.
            if (Settings.Default.ReceiverMode != 1)
            {
                Guid curId = Settings.Default.LastSelectedChannelConfiguration;
                IChannelConfigurationForArray channelConfiguration = null;
                string text;
                // The last selected configuration id from the settings is looked up or built from
                // the detected receivers; the out text is a message for the user and is empty when
                // there is nothing to report.
                channelConfiguration = this._project.FindOrCreateChannelConfigurationFromDetectedReceivers(curId, out text);
                // The message is shown only when the project has a directory, and the splash wait
                // form is closed first so that it does not cover the dialog.
                if (!string.IsNullOrEmpty(text) && this._project.ProjectDirectory != null)
                {
                    if (this.splashScreenManagerLoadComponent.IsSplashFormVisible)
                    {
                        this.splashScreenManagerLoadComponent.CloseWaitForm();
                    }

                    if (DevExpress.XtraEditors.XtraMessageBox.Show(text, Resources.ChannelConfiguration_Text,
                            MessageBoxButtons.OK, MessageBoxIcon.Question) ==
                        DialogResult.OK)
                    {
                        // Confirming the message clears the project's configuration before the
                        // fallback below is chosen.
                        this._project.ChannelConfiguration = null;
                    }
                }

                // If no configuration was found or built, the project's current one is kept; if
                // the user just confirmed the message, that current one is null, so the project
                // stays without a configuration.
                if (channelConfiguration == null)
                {
                    channelConfiguration = this._project.ChannelConfiguration;
                }

                this._project.ChannelConfiguration = channelConfiguration;
            }

            // The counter is released on every path through the method, so a later call can run
            // again.
            Interlocked.Decrement(ref this._lockCheckAndAssignChannelConfig);
            return;
        }

        /// <summary>
        /// Address of the version file the update check reads (a URL or a file path): the
        /// environment variable TALON_UPDATE_URL, or this property.
        /// </summary>
        public static string UpdateVersionFileAddress { get; set; } = Environment.GetEnvironmentVariable("TALON_UPDATE_URL") ?? "https://updates.example/TalonIIVersion.xml";

        /// <summary>
        /// Compares the version of the running executable with the version listed in the update
        /// file and may show the update dialog. With showDialogOnlyForNewVersion set, the dialog
        /// appears only when the file lists a newer version; without it, it appears whenever a
        /// version could be read. Any exception is swallowed, so a failed check never reaches the
        /// caller.
        /// </summary>
        private async Task CheckForUpdatesAsync(bool showDialogOnlyForNewVersion)
        {
            try
            {
                string filename = System.Reflection.Assembly.GetEntryAssembly().Location;
                FileVersionInfo curVersion;

                // Without a readable entry assembly file there is no current version to compare
                // against, so the check stops silently.
                if (File.Exists(filename))
                {
                    curVersion = FileVersionInfo.GetVersionInfo(filename);
                }
                else
                {
                    return;
                }

                Logger.WriteLog(LogLevelEnum.Info,
                    $"Checking for updates. Current version {curVersion.FileMajorPart}.{curVersion.FileMinorPart:D2}.{curVersion.FileBuildPart}");
                // The url variable is captured by the background task and written there; it is
                // read only after the task has been awaited.
                string url = "";
                // The network or file read runs on a thread-pool thread, so the UI thread is not
                // blocked while the update file is fetched.
                System.Threading.Tasks.Task<Version> task = System.Threading.Tasks.Task.Run(() =>
                {
                    bool noerror = true;
                    Version siteVersion = null;
                    try
                    {
                        XmlTextReader xmlReader = new XmlTextReader(UpdateVersionFileAddress);
                        xmlReader.DtdProcessing = DtdProcessing.Ignore;
                        xmlReader.MoveToContent();
                        string elementName = "";

                        // Only a document whose root element is TalonII is read; any other root
                        // leaves siteVersion null, so no dialog is shown.
                        if ((xmlReader.NodeType == XmlNodeType.Element) &&
                            (xmlReader.Name == "TalonII"))
                        {
                            // The reader remembers the name of the last opened element and assigns
                            // each following text node to it, so the values come from text
                            // directly inside the version and url elements.
                            while (xmlReader.Read())
                            {
                                if (xmlReader.NodeType == XmlNodeType.Element)
                                {
                                    elementName = xmlReader.Name;
                                }
                                else
                                {
                                    if (xmlReader.NodeType == XmlNodeType.Text && xmlReader.HasValue)
                                    {
                                        switch (elementName)
                                        {
                                            case "version":
                                                // A version text that Version cannot parse throws
                                                // here; the catch below turns that into a null
                                                // result.
                                                siteVersion = new Version(xmlReader.Value);
                                                Logger.WriteLog(LogLevelEnum.Info,
                                                    $"Checking for updates. Read version from site: {siteVersion.Major}.{siteVersion.Minor:D2}.{siteVersion.Revision}. Full version:{siteVersion}");
                                                break;
                                            case "url":
                                                url = xmlReader.Value;
                                                break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLog(LogLevelEnum.Error, "Could not check for updates. Error:" + ex.Message, ex);
                        noerror = false;
                    }

                    // Null means either a read error or a file that listed no version; both end
                    // the check without a dialog.
                    return noerror ? siteVersion : null;
                });

                await task;


                if (task.Result != null)
                {
                    Version exeVersion = new Version(curVersion.FileMajorPart, curVersion.FileMinorPart,
                        curVersion.FileBuildPart, 0);

                    if (!showDialogOnlyForNewVersion || exeVersion.CompareTo(task.Result) < 0)
                    {
                        ShowCheckUpdateDialog(task.Result, url);
                    }
                }
            }
            catch
            {
            }
        }


        /// <summary>Checks whether a usable position is returned by the positioning system</summary>
        /// <returns>A status that holds an error if no valid position data exists.</returns>
        internal static ResultStatus IsPositioningSystemOk()
        {
            // The service is resolved on every call, which lets this static method be used without
            // a MainForm instance.
            IPositioningSystemService positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();

            var resultStatus = new ResultStatus((int)ErrorCodesCommonEnum.NoError);
            // Ok and Warning both count as usable; every other status gives a generic error.
            if (positioningSystemService.Status != PositioningSystemStatusEnum.Ok &&
                positioningSystemService.Status != PositioningSystemStatusEnum.Warning
            )
            {
                resultStatus.SetError(ErrorCodesCommonEnum.GenericError, "Not a valid position!");
            }
            return resultStatus;
        }

        /// <summary>
        ///     Connect or disconnect array. This method is used from Talon menu.
        /// </summary>
        public void ConnectOrDisconnectArray()
        {
            // The receiver manager's scanning state decides the action: waiting for the user means
            // retry, any other active state means stop and clear, and None means start a new
            // detection.
            if (_raptorManager != null)
            {
                if (_raptorManager.StateForScanning == StateForScanningEnum.WaitForUserAction)
                {
                    _raptorManager.RetryDetection();
                }
                else
                {
                    if (_raptorManager.StateForScanning != StateForScanningEnum.None)
                    {
                        _raptorManager.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
                    }
                    else
                    {
                        ResultStatus status = _raptorManager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion
                            , 1000, 1, true, true, null);

                        // Only a failure to start detection is reported here; the outcome of a
                        // running detection comes back through other handlers.
                        if (status.IsError)
                        {
                            System.Windows.Forms.MessageBox.Show(status.Error, Resources.ConnectionError_Text,
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                        }
                    }
                }
            }
        }

        /// <summary>
        ///     Creates the radar channel view, or reloads its data if it already exists.
        /// </summary>
        private void CreateOrUpdateRadarViews()
        {
            // Re-posts itself to the UI thread, because it adds controls to panelCenter.
            if (base.InvokeRequired)
            {
                base.BeginInvoke(new Action(() => { CreateOrUpdateRadarViews(); }));
                return;
            }

            // The channel view is built only once; later calls reload its data instead of creating
            // a second view.
            if (_channelViewControl == null)
            {
                _channelViewControl = new Controls.ChannelViewControl(1)
                {
                    Dock = DockStyle.Fill,
                    UpdateInterval = Settings.Default.UpdateIntervalRadargram,
                    ApplyFiltersDuringTraceCollect = _applyFiltersDuringTraceCollect,
                    ShowTracesDuringCollect = _showTracesDuringCollect
                };

                // The control is initialised with the project and receiver manager before any
                // filter is added, and the filters are added in the order DC, gain and contrast,
                // then exponential time gain.
                _channelViewControl.InitializeControl(_project, _raptorManager);
                _channelViewControl.AddFilter(new DcFilter());
                _channelViewControl.AddFilter(new GainAndContrastFilter(_project.Samples, _project.BitMode,
                    _project.SamplingFrequencyFromFirstChannel));
                _channelViewControl.AddFilter(new TimeGainExponentialFilter(_project.Samples,
                    _project.SamplingFrequencyFromFirstChannel, Settings.Default.SoilVelocity));
                _channelViewControl.ChannelSelected += ChannelViewControl_ChannelSelected;

                panelCenter.Controls.Add(_channelViewControl);
                _channelViewControl.Focus();

                // Each receiver with a temperature above 0 gets a temperature label on its first
                // channel; a reading of 0 or below shows no label.
                for (int i = 0; i < _project.Receivers.Count; ++i)
                {
                    if (_project.Receivers[i].Status.TemperatureCelsius > 0)
                    {
                        _channelViewControl.SetChannelInfoText(
                            _project.Receivers[i].Status.StartIndexForChannelData,
                            $"{_project.Receivers[i].Status.TemperatureCelsius}°");
                    }
                }

                if (_project.DeveloperMode)
                {
                    _channelViewControl.RadargramForFirstShownChannel.TraceAndSampleSelected +=
                        RadargramForFirstShownChannel_TraceSelected;
                }
            }
            else
            {
                // In developer mode the trace-selection handler is removed before the reload and
                // added again afterwards, so it ends up attached once to the radargram that is
                // first shown after the reload.
                if (_project.DeveloperMode)
                {
                    if (_channelViewControl.RadargramForFirstShownChannel != null)
                    {
                        _channelViewControl.RadargramForFirstShownChannel.TraceAndSampleSelected -=
                            RadargramForFirstShownChannel_TraceSelected;
                    }
                }

                _channelViewControl.RefreshView(Talon.Controls.ChannelViewControl.RefreshEnum.ReloadRadarData);


                if (_project.DeveloperMode)
                {
                    _channelViewControl.RadargramForFirstShownChannel.TraceAndSampleSelected +=
                        RadargramForFirstShownChannel_TraceSelected;
                }
            }
        }

        /// <summary>
        ///     Creates a new project based on the properties of the given project
        /// </summary>
        /// <param name="project">Source project</param>
        /// <param name="path">Destination</param>
        /// <param name="error">Error on failure</param>
        /// <returns>boolean with creation status</returns>
        private bool CreateNewProject(ProjectInfo project, string path, out string error)
        {
            // Builds a new project in path from the settings of the given project. Properties are
            // copied into the current project before the directory is checked, so they stay copied
            // even when creation fails.
            error = null;
            _project.AssignPropertiesFromOtherProject(project);

            if (Directory.Exists(path))
            {
                // Only files in the top directory count; a directory that holds just
                // subdirectories is accepted as the destination.
                if ((Directory.GetFiles(path).Length > 0))
                {
                    error = string.Format(Resources.Error_ProjectInDirectoryAlreadyExist_String,
                        path);
                }
            }

            if (string.IsNullOrEmpty(error))
            {
                // The project is opened in the new directory first, and only then is its settings
                // file written; a write failure yields a fixed error text and a false result.
                OpenOrCreateProject(new MostRecentProject(_project.Name, path));
                ResultStatus settingsResult = _project.CheckAndWriteProjectSettings();

                if (settingsResult.IsError)
                {
                    error = "Cannot create project setting file!";
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Does nothing when the map is switched off in the debug settings; otherwise the control
        /// is created once, and a control that exists but is not yet initialised is reused and
        /// initialised.
        /// </summary>
        private void InitializeMapControl()
        {
            if (!DebugSettings.DisableMap)
            {
                if (_mapViewControl == null || !_mapViewInitialized)
                {
                    splashScreenManagerLoadComponent.ShowWaitForm();

                    // The positioning service, this form as level owner, and the measure-panel
                    // command handler are handed to the map control when it is built.
                    if (_mapViewControl == null)
                    {
                        _mapViewControl = new Controls.MapViewControl(
                            Program.ServiceProvider.GetRequiredService<IPositioningSystemService>(),
                            this, MainForm_MeasurePanelCommandRequested);
                    }

                    _mapViewControl.InitializeControl(_project, _raptorManager);
                    _mapViewControl.Dock = DockStyle.Fill;
                    // The map starts hidden; other view switching code decides when it is shown.
                    _mapViewControl.Visible = false;
                    _mapViewControl.ShowCurrentSwath = true;

                    int mode = Settings.Default.MapRenderMode;

                    // The stored render mode is applied only if it is a defined RenderMode value;
                    // an unknown number leaves the control's own render mode in place.
                    if (((int[])Enum.GetValues(typeof(RenderMode))).Contains(mode))
                    {
                        _mapViewControl.RenderMode = (RenderMode)mode;
                    }

                    _mapViewControl.MeasureStartEnableChanged += MapViewControl_MeasureStartEnableChanged;
                    _mapViewControl.SelectedSwathClicked += MapViewControl_SelectedSwathClicked;
                    SetMapModeFormCurrentPositioningSystem();

                    panelCenter.Controls.Add(_mapViewControl);

                    // The map provider from the settings is applied only for GPS projects.
                    if (_project.PositioningSystem == PositioningSystemEnum.GPS)
                    {
                        _mapViewControl.MapProvider = (MapProviderEnum)Settings.Default.MapProvider;
                    }

                    // The flag makes later calls skip the whole set-up, including adding the
                    // control to panelCenter again and attaching the event handlers twice.
                    _mapViewInitialized = true;
                }
            }
        }

        /// <summary>
        /// Adds the status bar controls in a fixed order, each initialised with the same project
        /// and receiver manager; the computer utilisation control gets nulls instead.
        /// </summary>
        private void InitializeWindowsAndControls()
        {
            var systemLoadControl = new SystemLoadControl {Dock = DockStyle.Right};
            systemLoadControl.Initialize(_project, _raptorManager);
            statusBarControl1.AddStatusControl(systemLoadControl);

            _directionIndicator = new DirectionIndicatorControl {Padding = new Padding(5, 0, 5, 0)};
            _directionIndicator.Initialize(_project, _raptorManager);
            statusBarControl1.AddStatusControl(_directionIndicator);

            var defaultModeControl = new DefaultModeControl(SetDefaultMode);
            defaultModeControl.Initialize(_project, _raptorManager);
            statusBarControl1.AddStatusControl(defaultModeControl);

            _positioningSystemStatus = new PositioningSystemStatusControl(
                Program.ServiceProvider.GetRequiredService<IPositioningSystemService>()) {ShowFix = true};
            _positioningSystemStatus.Initialize(_project, _raptorManager);
            _positioningSystemStatus.Padding = new Padding(5, 0, 5, 0);
            statusBarControl1.AddStatusControl(_positioningSystemStatus);

            var levelAdjustmentControl = new LevelAdjustmentControl();
            levelAdjustmentControl.Initialize(_project, _raptorManager);
            // The form itself receives level changes, through LevelsChanged, and answers level
            // queries, through GetCurrentLevel.
            levelAdjustmentControl.LevelAdjustmentOwner = this;
            statusBarControl1.AddStatusControl(levelAdjustmentControl);

            var systemComputerControl = new ComputerUtilizationControl {Dock = DockStyle.Right, Visible = true};
            systemComputerControl.Initialize(null, null);
            statusBarControl1.AddStatusControl(systemComputerControl);

            statusBarControl1.Refresh();
            // Project selection tools are the first tool set shown.
            SetTools(ToolTypeEnum.SelectProjectTools);

            barStaticItemCurrentPosition.Visibility = BarItemVisibility.Never;

            _logView = new LogViewControl {Dock = DockStyle.Fill};
            dockPanelLogView.ControlContainer.Controls.Add(_logView);

            // The test tools panel appears only when EnableTestTools is set in the settings.
            panelControlTestTools.Visible = Settings.Default.EnableTestTools;
        }

        private void InitializeProjectOverviewControl()
        {
            // The overview loads the project only when it is first created; later calls do not
            // reload it.
            if (_overView == null)
            {
                _overView = new ProjectOverview {Dock = DockStyle.Fill};
                _overView.LoadData(_project);

                panelCenter.Controls.Add(_overView);
            }
        }


        /// <summary>
        ///     Load and set default depth values for old and old with adapter measure
        ///     from settings file.
        /// </summary>
        private static void LoadDefaultMeasureDepth()
        {
            // Each settings entry has the form receiverId:depth; for example the entry 3:1.5
            // splits into 3 and 1.5 and sets a measure depth of 1.5 metres for receiver type 3.
            if (Settings.Default.MeasureDepthInMeterPerReceiverType != null)
            {
                foreach (string settingsItem in Settings.Default.MeasureDepthInMeterPerReceiverType)
                {
                    string[] itemStrings = settingsItem.Split(':');

                    // An entry without exactly one colon, or with a part that does not parse, is
                    // skipped without any message.
                    if (itemStrings.Length == 2 &&
                        uint.TryParse(itemStrings[0], out uint receiverId) &&
                        TryConvertToDoubleFromInvariantCulture(itemStrings[1], out double measureDepth)
                    )
                    {
                        DefaultsPerReceiverId defaults = CoreService.GetDefaultsForReceiverType(receiverId);

                        // A receiver id that has no defaults entry is ignored.
                        if (defaults != null)
                        {
                            defaults.MeasureDepthInMeter = measureDepth;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reports the result of the network checks in a message box on the UI thread, titled as a
        /// firewall or a network message.
        /// </summary>
        private void NetworkChecksCompleted(bool firewallMMessage, ResultStatus status)
        {
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(() => { NetworkChecksCompleted(firewallMMessage, status); }));
                return;
            }

            string dlgTitle;

            if (firewallMMessage)
            {
                dlgTitle = Resources.Firewall_Text;
            }
            else
            {
                dlgTitle = Resources.Network_Text;
            }

            // An error uses the error icon; a text that is not an error uses the information icon;
            // an empty text with no error shows nothing.
            if (status.IsError)
            {
                XtraMessageBox.Show(this, status.Error, dlgTitle, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else if (!string.IsNullOrEmpty(status.Error))
            {
                XtraMessageBox.Show(this, status.Error, dlgTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
        }
    }
}
