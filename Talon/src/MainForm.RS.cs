/*
 * Main ribbon window for a radar-measurement program, shown here in its combined-files mode: it
 * holds the current project, the channel (radar) view, the map view and an overview panel, and
 * moves data between them as projects and swaths are opened. OpenOrCreateProject points the shared
 * _project at a directory, updates the most-recent list and saved settings, resets the map, then
 * opens the first swath into the channel view. OpenAndShowSwath and CreateOrUpdateRadarViews open
 * a chosen swath and build or reload the view that shows it. Contrast and time-gain values come in
 * through the level-adjustment interface and reach the channel view only once it exists. The
 * command mode gates marker insertion while a measurement runs.
 */
using DevExpress.Data;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Windows.Forms;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.StatusControls;

namespace Talon
{
    public partial class MainFormRS : DevExpress.XtraBars.Ribbon.RibbonForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
    {
        #region TYPEDEFS
        /// <summary>
        /// Two-state gate set by SetCommandMode; AddMarkerAtCurrentSwathPosition returns early when
        /// it is NoCommandsAllowed.
        /// </summary>
        private enum CommandModeEnum
        {
            AllAreAllowed = 0,
            NoCommandsAllowed = 1,
        }

        #endregion

        #region CONSTANTS
        /// <summary>
        /// Starts permissive, so commands work until some caller disables them through
        /// SetCommandMode.
        /// </summary>
        private CommandModeEnum _commandMode = CommandModeEnum.AllAreAllowed;
        #endregion

        #region MEMBER FIELDS
        /// <summary>
        /// Window class style bit that the CreateParams override ORs in when the EnableCloseButton
        /// setting is off; in Win32 this is the class style that disables the close command.
        /// </summary>
        private const int CP_NOCLOSE_BUTTON = 0x200;
        public event Action<bool> LevelAdjustmentNeededEvent;

        /// <summary>
        /// Created lazily by CreateOrUpdateRadarViews; many methods here check it for null, because
        /// no swath view exists before the first swath is opened.
        /// </summary>
        private ChannelViewControl _channelViewControl = null;
        /// <summary>
        /// Compared in OpenOrCreateProject and OpenAndShowSwath to decide whether to reload the map
        /// and whether to switch to the channel view.
        /// </summary>
        private MainViewEnum _currentViewType;
        private DirectionIndicatorControl _directionIndicator;
        private readonly QuadaLor.Ethernet.Ethernet _eth = null;
        private PositioningStatusForm _gpsStatusDialog = null;
        private LogViewControl _logView = null;
        /// <summary>
        /// Created and initialized by InitializeMapControl; code elsewhere here checks it for null
        /// because the map is built only on demand.
        /// </summary>
        private MapViewControl _mapViewControl;
        /// <summary>
        /// Set to true at the end of InitializeMapControl so that its setup block, including the
        /// event subscription, runs once.
        /// </summary>
        private bool _mapViewInitialized = false;
        private MeasureControls _measureControlsForSidePanel = null;
        private ProjectOverview _overView = null;
        private PositioningSystemStatusControl _positioningSystemStatus;
        /// <summary>
        /// The current project that every view reads; most methods in this file dereference it
        /// without a null check, so it must be assigned before they run.
        /// </summary>
        private RaptorData.ProjectInfo _project = null;

        private ReceiverManager.ReceiverManager _raptorManager = null;
        private ReceiverListForm _receiverListWindow = null;
        /// <summary>
        /// Recently used projects, built with the argument 4; OpenOrCreateProject adds to it and
        /// copies its whole content into the MRU setting after each successful open.
        /// </summary>
        private readonly MostRecentUsed<MostRecentProject> _mostRecentUsedList = new MostRecentUsed<MostRecentProject>(4);
        private readonly BindingList<CommonControls.ReceiverViewInfo> _receiverViewList = new BindingList<CommonControls.ReceiverViewInfo>();
        private readonly bool _stopMeasurePending = false;
        private DevExpress.Utils.SuperToolTip _swathInfoToolTip = null;
        private int _timerTicksOccuredForStatusReading = 0;
        private CommonControls.IToolForTouchControl _toolControl = null;
        private readonly HFTestForm _traceViewCalibrationForm = null;
       /// <summary>
       /// Last value per adjustable level type; written by LevelsChanged and read back by
       /// GetCurrentLevel.
       /// </summary>
       private readonly Dictionary<LevelAdjustmentTypeEnum, int> _currentValueForAdjustableLevels = new Dictionary<LevelAdjustmentTypeEnum, int>();
        private TraceDialog _traceForm = null;
        private readonly List<CommonControls.IToolForTouchControl> _toolControls = new List<CommonControls.IToolForTouchControl>();
        private System.Timers.Timer _updateTimer = null;
        private BinaryUpgradeControl _upgradeControl = null;
        private bool[] _warningsShown = null;
        /// <summary>
        /// Kept on the form as well as on the channel view, so a value set before the view exists
        /// is copied into the view when CreateOrUpdateRadarViews creates it.
        /// </summary>
        private bool _applyFiltersDuringTraceCollect = true;
        private bool _showTracesDuringCollect = true;
        public double FactorBetweenTraceNumberAndTriggerUnit = 1d;
        private readonly ToolTypeEnum _toolControlMode = ToolTypeEnum.SelectProjectTools;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraBars.Ribbon.RibbonControl ribbonControlMain;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageStart;
        private DevExpress.XtraBars.Ribbon.RibbonStatusBar ribbonStatusBar1;
        private DevExpress.XtraBars.Docking.DockManager dockManager1;
        private DevExpress.XtraBars.BarEditItem barEditItem1;
        private DevExpress.XtraBars.Docking.DockPanel dockPanel1;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel1_Container;
        private DevExpress.Utils.ImageCollection imageCollection1;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit pictureConnectionStatus;
        private DevExpress.XtraBars.Docking.AutoHideContainer hideContainerBottom;
        private DevExpress.XtraBars.Docking.DockPanel dockPanelLogView;
        private DevExpress.XtraBars.Docking.ControlContainer dockPanel2_Container;
        private DevExpress.XtraBars.BarButtonItem barButtonItemProject;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupProject;
        private DevExpress.XtraBars.Docking.DockPanel dockPanel2;
        private DevExpress.XtraBars.Docking.ControlContainer controlContainer1;
        private DevExpress.XtraEditors.PanelControl panelCenter;
        private DevExpress.XtraEditors.SimpleButton buttonTestMode;
        private DevExpress.XtraEditors.SimpleButton buttonDisableKeepAliveAndAdditionalData;
        private DevExpress.XtraBars.BarStaticItem barStaticItemProjectName;
        private DevExpress.XtraBars.Ribbon.BackstageViewControl backstageViewControl1;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl1;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItemOptions;
        private DevExpress.XtraBars.BarCheckItem barCheckItemReceiverList;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupProjectSettings;
        private DevExpress.XtraBars.BarButtonItem barButtonItemConfigurations;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupConfigurations;
        private DevExpress.XtraBars.BarButtonItem barButtonItemProjectProperties;
        private DevExpress.XtraEditors.Repository.RepositoryItemSpinEdit repositoryItemSpinEdit1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemSwitchView;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroup3;
        private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit popUpFilters;
        private DevExpress.XtraEditors.Repository.RepositoryItemButtonEdit repositoryItemButtonEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemLookUpEdit repositoryItemLookUpEdit1;
        private DevExpress.XtraEditors.Repository.RepositoryItemPopupContainerEdit repositoryItemPopupContainerEdit1;
        private DevExpress.XtraBars.BarButtonItem barButtonItemOpenSwath;
        private DevExpress.XtraBars.PopupControlContainer popupControlContainerSwathList;
        private DevExpress.XtraEditors.ListBoxControl listBoxControlSwath;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCreateCombinedFilesCurrentSwath;
        private DevExpress.XtraBars.BarStaticItem barStaticItemSwathNumber;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCombineSwaths;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCombineAllSwaths;
        private DevExpress.XtraBars.PopupMenu popupMenuCombineSwaths;
        private DevExpress.XtraEditors.ZoomTrackBarControl zoomTrackBarControlContrast;
        private DevExpress.XtraBars.BarStaticItem barStaticItemStatus;
        private DevExpress.XtraBars.Ribbon.BackstageViewButtonItem backstageViewButtonClose;
        private DevExpress.XtraBars.BarButtonItem barButtonItemTimeZero;
        private DevExpress.XtraBars.BarButtonItem barButtonItemUpgradeFirmware;
        private DevExpress.XtraBars.Ribbon.RibbonPage ribbonPageAdvanced;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupUpgrade;
        private DevExpress.XtraBars.BarButtonItem barButtonItemUpdateFPGA;
        private DevExpress.XtraBars.BarButtonItem barButtonItemDeleteSwath;
        private DevExpress.XtraEditors.PanelControl panelControlTestTools;
        private DevExpress.XtraEditors.LabelControl labelControlTestControlsTitle;
        private DevExpress.XtraEditors.PanelControl panelControlDefaultSidePanelControls;
        private DevExpress.XtraEditors.PanelControl panelControlContrast;
        private DevExpress.XtraEditors.LabelControl labelControlContrastTitle;
        private DevExpress.XtraBars.BarButtonItem barButtonItemTotalStation;
        private DevExpress.XtraBars.BarButtonItem barButtonItemViewProjectProperties;
        private DevExpress.XtraBars.BarStaticItem barStaticItemCurrentPosition;
        private DevExpress.XtraEditors.ListBoxControl listBoxControlLogMessages;
        private DevExpress.XtraBars.BarStaticItem barStaticItemVersion;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl2;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItemAbout;
        private Talon.Controls.AboutBox aboutBox1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraEditors.PanelControl panelControlDebugInfo;
        private DevExpress.XtraEditors.LabelControl labelControlTimeoutsValue;
        private DevExpress.XtraEditors.LabelControl labelControlTimeouts;
        private DevExpress.XtraEditors.PanelControl panelControlTimeGain;
        private DevExpress.XtraEditors.ZoomTrackBarControl zoomTrackBarControlTimeGain;
        private DevExpress.XtraEditors.LabelControl labelControlTimeGain;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl3;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabItemChannelConfigurations;
        private Talon.Controls.ChannelListControl channelListControl1;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraEditors.Repository.RepositoryItemPictureEdit repositoryItemPictureEdit1;
        private DevExpress.XtraBars.BarStaticItem barStaticItemSpeed;
        private DevExpress.XtraBars.Docking.AutoHideContainer hideContainerRight;
        private DevExpress.XtraBars.BarStaticItem barStaticItemBattery;
        private Talon.Controls.StatusBarControl statusBarControl1;
        private DevExpress.XtraSplashScreen.SplashScreenManager splashScreenManagerLoadComponent;
        private DevExpress.XtraBars.BarButtonItem barButtonItemCheckForUpdates;
        private DevExpress.XtraBars.Ribbon.RibbonPageGroup ribbonPageGroupUpdate;
        private DevExpress.XtraBars.Ribbon.BackstageViewButtonItem backstageViewButtonUpgradeFirmware;
        private DevExpress.XtraBars.Ribbon.BackstageViewButtonItem backstageViewButtonUpgradeFpga;
        private DevExpress.XtraBars.Ribbon.BackstageViewClientControl backstageViewClientControl5;
        private DevExpress.XtraBars.Ribbon.BackstageViewTabItem backstageViewTabSwathList;
        /// <summary>
        /// Swapped in for the placeholder label by InitializeAndLoadSwathListInFileMenu and bound
        /// to the project's swath list there.
        /// </summary>
        private Talon.Controls.SwathListControl openSwathListControl;


        /// <summary>
        /// Setting this always stores the value and forwards it to the channel view only if that
        /// view already exists; otherwise the stored value is used when the view is created.
        /// </summary>
        public bool ApplyFiltersDuringTraceCollect
        {
            get
            {
                return _applyFiltersDuringTraceCollect;
            }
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
        /// Same store-then-forward pattern as ApplyFiltersDuringTraceCollect: the field is the
        /// source the channel view is seeded from at creation.
        /// </summary>
        public bool ShowTracesDuringCollect
        {
            get
            {
                return _showTracesDuringCollect;
            }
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
        /// Returns 0 for a level type that LevelsChanged has never stored, e.g. before any channel
        /// view exists or before the first adjustment of that type.
        /// </summary>
        public int GetCurrentLevel(LevelAdjustmentTypeEnum type)
        {
            if (_currentValueForAdjustableLevels.ContainsKey(type))
            {
                return _currentValueForAdjustableLevels[type];
            }

            return 0;
        }

        /// <summary>
        /// Records and applies a new level only when a channel view exists; with no view the call
        /// is ignored entirely, so GetCurrentLevel keeps returning the old value (or 0).
        /// </summary>
        public void LevelsChanged(LevelAdjustmentTypeEnum type, int newValue)
        {
            if (_channelViewControl != null)
            {
                // Adds the key on the first change of a type and overwrites it afterwards, so each
                // type holds only its latest value.
                if (!_currentValueForAdjustableLevels.ContainsKey(type))
                {
                    _currentValueForAdjustableLevels.Add(type, newValue);
                }
                else
                {
                    _currentValueForAdjustableLevels[type] = newValue;
                }

                // Only contrast and the two time-gain kinds are pushed to the view; any other type
                // is stored but not applied.
                switch (type)
                {
                    default:
                        break;
                    case LevelAdjustmentTypeEnum.Contrast:
                        _channelViewControl.ApplyContrast(newValue);
                        break;
                    case LevelAdjustmentTypeEnum.TimeGainExponential:
                        _channelViewControl.ApplyTimeGainExponential(newValue);
                        break;
                    case LevelAdjustmentTypeEnum.TimeGainLinear:
                        _channelViewControl.ApplyTimeGainLinear(newValue);
                        break;
                }
            }
        }


        #endregion


        public MainFormRS()
        {
            // Set before anything else, because later setup such as InitializeWindowsAndControls
            // and OpenOrCreateProject branch on this mode.
            Helper.ApplicationMode = ApplicationModeEnum.OnlyForCombinedFiles;
            DevExpress.XtraSplashScreen.SplashScreenManager.ShowForm(typeof(SplashForm));
            // Runs the settings Upgrade only while the UpdateSettings flag is true, then clears
            // and saves the flag so later starts skip it; any failure is swallowed so startup
            // continues with the current settings.
            if (Properties.Settings.Default.UpdateSettings)
            {
                try
                {
                    Properties.Settings.Default.Upgrade();
                    Properties.Settings.Default.UpdateSettings = false;
                    Properties.Settings.Default.Save();
                }
                catch
                {
                }
            }

            // Controls must exist before ReadAndAssignSettings, which assigns stored settings to
            // them.
            InitializeComponent();
            ReadAndAssignSettings();

            // A logger failure is swallowed so the window still opens without logging.
            try
            {
                Logger.Initialize();
            }
            catch
            {
            }

            try
            {
                // The icon is optional: it is loaded only if the file sits next to the executable,
                // and any read or format error is ignored.
                string iconPath = Path.Combine(Application.StartupPath, "ApplicationIcon.ico");
                if (File.Exists(iconPath))
                {
                    // The using block closes the file stream once the Icon has been built from it.
                    using (FileStream iconStream = File.OpenRead(iconPath))
                    {
                        CommonControls.Helper.HostIcon = new System.Drawing.Icon(iconStream);
                    }
                }
            }
            catch
            {
            }

            // Assigned whether or not the file was loaded, so the form shows whatever shared host
            // icon is set at this point.
            base.Icon = CommonControls.Helper.HostIcon;
        }

        /// <summary>
        /// Changes whether commands can be sent to arrays or not
        /// </summary>
        /// <param name="allowCommand">Whether commands can be sent to arrays</param>
        /// <remarks>
        /// This is used by other threads to change wether commands can be sent to the arrays
        /// This will also update the button states 
        /// </remarks>
        public void SetCommandMode(bool allowCommand)
        {
            // Stored first so that AddMarkerAtCurrentSwathPosition sees the new mode at once; the
            // button states are then updated with the same flag.
            _commandMode = allowCommand ? CommandModeEnum.AllAreAllowed : CommandModeEnum.NoCommandsAllowed;
            SetButtonState(ButtonStateEnum.NothingAllowed, allowCommand);
        }
        #region PRIVATE

        /// <summary>
        /// Adds a marker into radar data and map (if in map view)
        /// </summary>
        private void AddMarkerAtCurrentSwathPosition()
        {
            // Markers are added only while a measurement is running and commands are allowed;
            // otherwise the call does nothing.
            if (_project.ProjectStatus.MeasureOngoing)
            {
                if (_commandMode == CommandModeEnum.NoCommandsAllowed)
                {
                    return;
                }

                // The current trace position is cast to uint, so the marker is anchored at that
                // trace number in the open swath.
                uint pos = (uint)_project.ProjectStatus.CurrentTracePosition;
                // AddMarker returns the position of the new mark; a result of 0 suppresses the
                // confirmation shown below.
                uint newMarkPosition = _project.AddMarker(new MarkerInfo(pos) { Type = 100 });
                if (_channelViewControl != null)
                {
                    // Redraws the already loaded radar data so the new marker becomes visible
                    // without reloading the swath.
                    _channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.RefreshExistingRadarData);
                }

                // The map gets the marker only when it exists and is the visible view.
                if (_mapViewControl != null && _mapViewControl.Visible)
                {
                    _mapViewControl.AddMarkerAtCurrentPosition();
                }

                if (newMarkPosition > 0)
                {
                    DevExpress.Utils.SuperToolTip toolTip = new DevExpress.Utils.SuperToolTip();
                    DevExpress.Utils.ToolTipTitleItem toolTipTitleItem = new DevExpress.Utils.ToolTipTitleItem();
                    toolTipTitleItem.Text = string.Format("Marker at {0}", newMarkPosition); ;
                    toolTip.Items.Add(toolTipTitleItem);
                    // The confirmation tooltip is shown only when this runs on the UI thread of
                    // the side panel; on any other thread it is skipped rather than marshalled.
                    if (!_measureControlsForSidePanel.InvokeRequired)
                    {
                        _measureControlsForSidePanel.ShowToolTip(MeasureControls.ActionTypeEnum.AddMarker, toolTipTitleItem.Text);
                    }
                }
            }
        }

        /// <summary>
        /// When the status reports an open receiver, the window switches to the firmware-upgrade
        /// view; every other status is ignored here.
        /// </summary>
        private void ArrayStatusHelpHandler(ArrayStatusEnum status)
        {
            if (status == ArrayStatusEnum.ReceiverIsOpen)
            {
                SetActiveView(MainViewEnum.UpgradeFirmware);
            }
        }
        /// <summary>
        /// Read by Windows Forms when the window handle is created, so the close-button setting
        /// takes effect only for a handle created after it changes.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams myCp = base.CreateParams;
                if (!Properties.Settings.Default.EnableCloseButton)
                {
                    myCp.ClassStyle = myCp.ClassStyle | CP_NOCLOSE_BUTTON;
                }

                return myCp;
            }
        }

        /// <summary>
        /// Closes swath and clears control(s)
        /// </summary>
        private void CloseSwath()
        {
            // Project data is cleared before the views are told to close or reload, so the map
            // reload below sees an empty swath.
            _project.ClearData();
            if (_channelViewControl != null)
            {
                _channelViewControl.CloseSwath();
            }

            if (_mapViewControl != null)
            {
                // The map reload is started and not awaited, so CloseSwath returns before the map
                // has finished updating.
                Helper.ForgetTaskResultButNotExceptions(_mapViewControl.LoadDataAsync());
            }

            // Status is cleared last, after the views no longer show the swath data.
            _project.ProjectStatus.Clear(ClearEnum.All);
        }

        /// <summary>
        /// Acts as a single toggle on the receiver scan state: a lost connection is retried, any
        /// active state is stopped as a user request, and only the NoDevice state starts a new
        /// scan. Does nothing when no receiver manager exists.
        /// </summary>
        public void ConnectOrDisconnectArray()
        {
            if (_raptorManager != null)
            {
                if (_raptorManager.StateForScanning == StateForScanningEnum.LostAfterScanning)
                {
                    _raptorManager.RetryDetection();
                }
                else if (_raptorManager.StateForScanning != StateForScanningEnum.NoDevice)
                {
                    _raptorManager.StopDetection(StopScanModeEnum.UserRequested);
                }
                else
                {
                    // Scans Ethernet and serial ports at the same time; only a failed start is
                    // reported to the user, as a blocking message box.
                    ResultStatus scanResult = _raptorManager.StartDetectionOfReceivers(ScanModeForReceiversEnum.ToCheckEthernetAndSerialPortSimultaneously);
                    if (scanResult.IsError)
                    {
                        MessageBox.Show(scanResult.Error, "Connection error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                }
            }
        }

        /// <summary>
        /// Opens the combine dialog for the given swath modally, so this call blocks until the user
        /// closes it.
        /// </summary>
        private void CreateCombinedData(int swath)
        {
            CombineSwath combineSwath = new CombineSwath(_project, swath);
            combineSwath.ShowDialog();
        }

        /// <summary>
        /// Create views for longitudal and crossectional views.
        /// </summary>
        private void CreateOrUpdateRadarViews()
        {
            // The first call builds and wires the channel view; every later call only reloads its
            // radar data, so the filters and temperature labels are added once per view.
            if (_channelViewControl == null)
            {
                // Seeded from the form's stored flags so that values set through the properties
                // before the view existed are not lost.
                _channelViewControl = new ChannelViewControl(1)
                {
                    ApplyFiltersDuringTraceCollect = _applyFiltersDuringTraceCollect,
                    ShowTracesDuringCollect = _showTracesDuringCollect,
                    Dock = DockStyle.Fill
                };
                // Must run before the filters are added and before the view joins the panel, since
                // the gain filter and the channel labels depend on the current project and
                // receivers.
                _channelViewControl.InitializeControl(_project, _raptorManager);
                _channelViewControl.AddFilter(new DcFilter());
                // The gain/contrast filter is built from the project's sample count, bit mode and
                // the first channel's sampling frequency, so it matches the swath loaded at
                // creation time.
                _channelViewControl.AddFilter(new GainAndContrastFilter(_project.Samples, _project.BitMode, _project.SamplingFrequencyFromFirstChannel));
                panelCenter.Controls.Add(_channelViewControl);
                _channelViewControl.Focus();

                for (int i = 0; i < _project.Receivers.Count; i++)
                {
                    // A label is set only for receivers reporting a temperature above zero; e.g.
                    // 23 gives "23°" on that receiver's first channel, while 0 or below leaves no
                    // label.
                    if (_project.Receivers[i].Status.TemperatureCelsius > 0)
                    {
                        _channelViewControl.SetChannelInfoText(_project.Receivers[i].GetChannelIndex(0), string.Format("{0}", _project.Receivers[i].Status.TemperatureCelsius) + "°");
                    }
                }
            }
            else
            {
                _channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.ReloadRadarData);
            }

        }

        /// <summary>
        /// Builds the map on demand; the block runs while the control is missing or not yet marked
        /// initialized, and the flag set at its end stops it from running again.
        /// </summary>
        private void InitializeMapControl()
        {
            if (_mapViewControl == null || !_mapViewInitialized)
            {
                // A wait form is shown because map setup can take noticeable time.
                splashScreenManagerLoadComponent.ShowWaitForm();
                if (_mapViewControl == null)
                {
                    _mapViewControl = new MapViewControl(null, this, MainForm_MeasurePanelCommandRequested);
                }
                _mapViewControl.InitializeControl(_project, _raptorManager);

                _mapViewControl.Dock = DockStyle.Fill;
                // Added hidden, so creating the map does not change which view is currently shown.
                _mapViewControl.Visible = false;
                _mapViewControl.ShowCurrentSwath = true;

                // Subscribed inside the once-only block, so the handler is attached a single time.
                _mapViewControl.MeasureStartEnableChanged += MapViewControl_MeasureStartEnableChanged;
                SetMapModeFormCurrentPositioningSystem();
                panelCenter.Controls.Add(_mapViewControl);

                // The map provider from settings is applied only for GPS projects; other
                // positioning systems keep the control's own provider.
                if (_project.PositioningSystem == PositioningSystemEnum.Gps)
                {
                    _mapViewControl.MapProvider = (MapProviderEnum)Properties.Settings.Default.MapProvider;
                }

                _mapViewInitialized = true;
            }
        }

        /// <summary>
        /// Builds the status-bar and log controls; the status-bar part is skipped while the mode
        /// stays OnlyForCombinedFiles, as the constructor sets it.
        /// </summary>
        private void InitializeWindowsAndControls()
        {
            if(Helper.ApplicationMode != ApplicationModeEnum.OnlyForCombinedFiles)
            {
                _directionIndicator = new DirectionIndicatorControl 
                {
                    Padding = new System.Windows.Forms.Padding(5, 0, 5, 0)
                };
                _directionIndicator.Initialize(_project, _raptorManager);
                statusBarControl1.AddStatusControl(_directionIndicator);
                
                _positioningSystemStatus = new PositioningSystemStatusControl(null);
                _positioningSystemStatus.Initialize(_project, _raptorManager);
                _positioningSystemStatus.Padding = new System.Windows.Forms.Padding(5, 0, 5, 0);
                statusBarControl1.AddStatusControl(_positioningSystemStatus);
                
                // This form is set as the owner, so level changes from the control come back
                // through GetCurrentLevel and LevelsChanged.
                LevelAdjustmentControl levelAdjustments = new LevelAdjustmentControl();
                levelAdjustments.Initialize(_project, _raptorManager);
                levelAdjustments.LevelAdjustmentOwner = this;
                statusBarControl1.AddStatusControl(levelAdjustments);
                statusBarControl1.Refresh();
            }

            // Starts with the project-selection tools; the current-position item is hidden because
            // it has no use without a live receiver.
            SetTools(ToolTypeEnum.SelectProjectTools);
            barStaticItemCurrentPosition.Visibility = DevExpress.XtraBars.BarItemVisibility.Never;

            // einde displays controls

            // LogViewControl
            _logView = new LogViewControl { Dock = DockStyle.Fill };
            // The log view fills the bottom dock panel.
            dockPanelLogView.ControlContainer.Controls.Add(_logView);
            // Test tools appear only when the EnableTestTools setting is on.
            panelControlTestTools.Visible = Properties.Settings.Default.EnableTestTools;

        }

        /// <summary>
        /// Creates and loads the overview only on the first call; later calls leave the existing
        /// overview and its data as they are.
        /// </summary>
        private void InitializeProjectOverviewControl()
        {
            if (_overView == null)
            {
                _overView = new ProjectOverview { Dock = DockStyle.Fill };
                _overView.LoadData(_project);
                panelCenter.Controls.Add(_overView);
            }
        }

        /// <summary>
        /// Refreshes the backstage swath list, but only when the given tab is the selected one and
        /// a project is present, so switching to other tabs costs nothing.
        /// </summary>
        private void InitializeAndLoadSwathListInFileMenu(DevExpress.XtraBars.Ribbon.BackstageViewTabItem tab)
        {
            if (backstageViewControl1.SelectedTab == tab && _project != null)
            {
                if (string.IsNullOrEmpty(_project.ProjectDirectory) == false)
                {
                    // The client area holds either the placeholder label or the swath list; a
                    // label as first child means the list must be put back before binding.
                    if (backstageViewClientControl5.Controls[0].GetType() == typeof(DevExpress.XtraEditors.LabelControl))
                    {
                        backstageViewClientControl5.Controls.Clear();
                        backstageViewClientControl5.Controls.Add(openSwathListControl);
                    }
                    // The list is re-read and rebound on each visit, so swaths added since the
                    // last visit appear.
                    List<ISwath> list = _project.GetSwaths(-1, false);
                    if (list != null)
                    {
                        openSwathListControl.MultiColumn = true;
                        openSwathListControl.ColumnWidth = 300;
                        BindingList<ISwath> bl = new BindingList<ISwath>(list);
                        if (list != null) openSwathListControl.DataSource = bl;
                        // Multi-select lets the user pick several swaths at once in the list.
                        openSwathListControl.SelectionMode = SelectionMode.MultiExtended;
                    }
                }
                else
                {
                    // Without a project directory the list is replaced by a message label, which
                    // the branch above swaps out again later.
                    backstageViewClientControl5.Controls.Clear();
                    DevExpress.XtraEditors.LabelControl labelControl = new DevExpress.XtraEditors.LabelControl() { Text = "There is no active project. No swaths exist!" };
                    backstageViewClientControl5.Controls.Add(labelControl);
                }
            }
        }

        /// <summary>
        /// Parses saved per-receiver-type defaults written as "id:value"; e.g. "12:1.5" sets the
        /// measuring depth of receiver type 12 to 1.5 m. Entries without exactly one colon, with a
        /// non-numeric id or value, or for an unknown receiver type are skipped silently.
        /// </summary>
        private static void LoadDefaultMeasureSettings()
        {
            if (Properties.Settings.Default.MeasureDepthInMeterPerReceiverType != null)
            {
                string[] items;
                foreach (string sItem in Properties.Settings.Default.MeasureDepthInMeterPerReceiverType)
                {
                    items = sItem.Split(':');
                    if (items.Length == 2)
                    {
                        UInt32 receiverId;
                        Double v;
                        // The value is parsed with invariant culture, so a dot is the decimal
                        // separator whatever the system locale is.
                        if (UInt32.TryParse(items[0], out receiverId) && CoreService.TryConvertToDoubleFromInvariantCulture(items[1], out v))
                        {
                            DefaultsPerReceiverId rf = CoreService.GetDefaultsForReceiverType(receiverId);
                            if (rf != null)
                            {
                                rf.MeasureDepthInMeter = v;
                            }
                        }
                    }
                }
            }

            // Same "id:value" format and skipping rules, applied to the measure point distance
            // instead of the depth.
            if (Properties.Settings.Default.PointDistanceInMeterPerReceiverType != null)
            {
                string[] items;
                foreach (string sItem in Properties.Settings.Default.PointDistanceInMeterPerReceiverType)
                {
                    items = sItem.Split(':');
                    if (items.Length == 2)
                    {
                        UInt32 receiverId;
                        Double v;
                        if (UInt32.TryParse(items[0], out receiverId) && CoreService.TryConvertToDoubleFromInvariantCulture(items[1], out v))
                        {
                            DefaultsPerReceiverId rf = CoreService.GetDefaultsForReceiverType(receiverId);
                            if (rf != null)
                            {
                                rf.MeasurePointDistanceInMeter = v;
                            }
                        }
                    }
                }
            }
}

        /// <summary>
        /// Loads existing/open project
        /// </summary>
        private void OpenOrCreateProject(MostRecentProject projectInfo)
        {
            // A null project info leaves the current project and views untouched.
            if (projectInfo != null)
            {
                // Any measurement in the current project is closed first, with the soil velocity
                // setting converted to meters per microsecond.
                if (_project.ProjectDirectory != null)
                {
                    _project.CloseMeasure(CoreService.SoilVelicityAsMetersPerMicrosecond(Properties.Settings.Default.SoilVelocity), false);
                }

                _project.ClearData();
                // Clears a stale COM-port error so it does not carry over into the newly opened
                // project.
                SettingsControlManager.SetErrorInfo(SettingsControlManager.ErrorCategoryEnum.ComPort, null);
                bool v1Mode = true; //For Raptors file is a folder
                // Chooses the storage mode from the path: an existing directory selects folder
                // mode (true); any other path selects false.
                if (!System.IO.Directory.Exists(projectInfo.ProjectDirectory))
                {
                    v1Mode = false;
                }
                
                ResultStatus resultSetProjectFolder = _project.SetProjectDirectory(projectInfo.ProjectDirectory, v1Mode);
                // Errors and warnings are both reported; only the three codes handled here show a
                // message, and any other code is passed over without one.
                if (resultSetProjectFolder.IsError || resultSetProjectFolder.IsWarning)
                {
                    switch (resultSetProjectFolder.ErrorCode)
                    {
                        case 1:  //corrupted project file
                            MessageBox.Show(string.Format(
                                "Warning when project folder is set to {0}\nWarning message:{1}\n",
                                projectInfo.ProjectDirectory, resultSetProjectFolder.Error),
                                "Project info", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;

                        case 10:  // some file parameters is missing
                            MessageBox.Show(string.Format(
                                "Not all properties has been read when project folder is set to {0}\nWarning message:{1}\n",
                                projectInfo.ProjectDirectory, resultSetProjectFolder.Error),
                                "Project info", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;

                        case 100:
                            MessageBox.Show(string.Format(
                                "Could not set project directory to {0}\n{1}", projectInfo.ProjectDirectory, resultSetProjectFolder.Error),
                                "Project info", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            break;
                    }
                }

                // The recent list and saved settings are updated only on success, so a failed path
                // is never remembered.
                if (resultSetProjectFolder.IsSuccess)
                {
                    // A new project is added; one already present gets its UsedWhen time refreshed
                    // instead of being added again.
                    if (!_mostRecentUsedList.Contains(projectInfo))
                    {
                        _mostRecentUsedList.AddItem(projectInfo);
                    }
                    else
                    {
                        projectInfo.UsedWhen = DateTime.Now;
                    }
                    //update properties
                    if (Properties.Settings.Default.MRU != null)
                    {
                        // The setting is cleared and refilled from the full list, so it mirrors
                        // the in-memory list exactly with no duplicates.
                        Properties.Settings.Default.MRU.Clear();
                    }
                    else
                    {
                        Properties.Settings.Default.MRU = new StringCollection();
                    }

                    Properties.Settings.Default.MRU.AddRange(_mostRecentUsedList.GetAll().Select(o => o.SerializeToString()).ToArray());

                    // The last directory is saved together with the MRU list in one Save call.
                    Properties.Settings.Default.LastProjectDirectory = projectInfo.ProjectDirectory;
                    Properties.Settings.Default.Save();
                }

                // The map is reset whether or not the open succeeded, and zooms to all data once
                // the next load completes.
                if (_mapViewControl != null)
                {
                    _mapViewControl.ZoomAllWhenLoadComplete = true;
                    _mapViewControl.Clear(MapViewControl.MapItemTypeEnum.All);
                }

                if (resultSetProjectFolder.IsError)
                {
                    // On error the project directory is reset and the swath view closed, so no
                    // view keeps showing data from the previous project.
                    _project.SetProjectDirectory(null, true);
                    if (_channelViewControl != null)
                    {
                        _channelViewControl.CloseSwath();
                    }
                    return;
                }

                if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
                {
                    ReceiverManager.TotalStationManager.SetCoordinateOrientation(_project.CoordinateOrientationForTotalStation);
                }

                // The total-station button shows only outside combined-files mode and only for
                // total-station projects.
                barButtonItemTotalStation.Visibility = (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles || _project.PositioningSystem != PositioningSystemEnum.TotalStation) ? DevExpress.XtraBars.BarItemVisibility.Never : DevExpress.XtraBars.BarItemVisibility.Always;

                if (_channelViewControl != null)
                {
                    // With a channel view present, the first swath returned is opened and shown; a
                    // project without swaths clears the view instead.
                    List<ISwath> list = _project.GetSwaths(-1, false);
                    if (list != null && list.Count > 0)
                    {
                        _project.OpenSwath(list[0].SwathNumber, true);
                        CreateOrUpdateRadarViews();
                    }
                    else
                    {
                        _channelViewControl.CloseSwath();
                    }
                }


                // The map is reloaded only when it is the active view, and the load is started
                // without awaiting it.
                if (_currentViewType == MainViewEnum.MapView)
                {
                    Helper.ForgetTaskResultButNotExceptions(_mapViewControl.LoadDataAsync());
                }
                if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
                {
                    InitializeProjectOverviewControl();
                }
            }
        }
        /// <summary>
        ///Opens and shows swath
        /// </summary>
        private void OpenAndShowSwath(int swathNumber)
        {
            // Any exception from opening or showing the swath is logged and not rethrown, so a bad
            // swath cannot close the window.
            try
            {
                if (_raptorManager != null)
                {
                    // Receiver detection is stopped before loading, using the default value of the
                    // stop-mode enum.
                    _raptorManager.StopDetection(default(StopScanModeEnum));
                }

                ResultStatus result = _project.OpenSwath(swathNumber, true);

                // On failure the user sees the error and the current views are left as they were.
                if (result.IsError)
                {
                    //could not open swath
                    DevExpress.XtraEditors.XtraMessageBox.Show( "Error opening swath:" + result.Error, "Open swath error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                SetTools(ToolTypeEnum.None);

                // Tools are cleared and the swath info shown before the views are built, so the
                // side panel matches the newly opened swath.
                ShowSwathInfoControl(true, swathNumber);
                CreateOrUpdateRadarViews();
                // Switches to the channel view unless the channel or map view is already showing,
                // so a user on the map stays on the map.
                if (_currentViewType != MainViewEnum.ChannelView && _currentViewType != MainViewEnum.MapView)
                {
                    SetActiveView(MainViewEnum.ChannelView);
                }

                if (_mapViewControl != null)
                {
                    _mapViewControl.SetActiveSwath(swathNumber);
                }

                // Focus goes to the first control in the center panel, which is the first view
                // that was added there.
                if (panelCenter.Controls.Count > 0)
                {
                    panelCenter.Controls[0].Focus();
                }
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Error, ex.Message,ex);
            }
            
        }
        #endregion

    }
}
