/*
 * Holds the main window's fields and a set of its members. Contrast and time-gain levels are
 * stored per type, saved to the user settings and handed to the channel view, which is also given
 * the filter flags when it exists. The constructor sets up settings, logging, the icon and the
 * Ethernet object before the start-up worker runs. The channel and map views and the overview are
 * built on first use and later refreshed in place. Other members handle markers, debug flags,
 * matching a channel configuration to the detected receivers, checking for a newer release,
 * connecting the array, creating a project and default measure depths.
 */
using DevExpress.Map;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.FluentDesignSystem;
using DevExpress.XtraDialogs;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraGrid.Views.Layout;
using DevExpress.XtraGrid.Views.Layout.Events;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraMap;
using DevExpress.XtraSplashScreen;
using QuadaLor;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using QuadaLor.Language;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.WindowsAPICodePack.Dialogs;
using RaptorData;
using RaptorData.ExportClasses;
using ReceiverManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Management;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using System.Xml;
using CommonControls;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Properties;
using Talon.StatusControls;
using System.Linq;
using DevExpress.XtraVerticalGrid.Rows;
using ProjectInfo = RaptorData.ProjectInfo;
using Resources = QuadaLor.Language.Resources;

namespace Talon;

public partial class MainForm : XtraForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
{
	private string BetaInfo;

	private const int _maxTimePosInterval = 2;

	private CommonControls.IToolForTouchControl _toolControl;

	/// <summary>
	/// Set by SetCommandMode; while it is NoCommandsAllowed, AddMarkerAtCurrentSwathPosition adds
	/// no marker.
	/// </summary>
	private CommandModeEnum CommandMode;

	private ApplicationMenuControl _appMenu;

	private ChannelViewControl _channelViewControl;

	private MainViewEnum _currentViewType;

	/// <summary>
	/// Copied into the channel view when CreateOrUpdateRadarViews creates it; after that the
	/// property setter passes changes on.
	/// </summary>
	private bool _applyFiltersDuringTraceCollect = true;

	private bool _showTracesDuringCollect = true;

	internal static DebugLoggingLevelsEnum _debugLogLevel;

	private DirectionIndicatorControl _directionIndicator;

	private readonly Ethernet _eth;

	private PositioningStatusForm _gpsStatusDialog;

	/// <summary>
	/// Re-entry counter for CheckAndAssignChannelConfiguration, changed only through Interlocked;
	/// only the call that raises it from 0 to 1 does the work.
	/// </summary>
	private int _lockCheckAndAssignChannelConfig;

	private readonly ILogger _logger;

	private LogViewControl _logView;

	private MapViewControl _mapViewControl;

	/// <summary>
	/// Stays false until InitializeMapControl has run its setup once, so a map control that exists
	/// but was never set up is set up on the next call.
	/// </summary>
	private bool _mapViewInitialized;

	private MeasureControls _measureControlsForSidePanel;

	private ProjectOverview _overView;

	private readonly IPositioningSystemService _positioningSystemService;

	private PositioningSystemStatusControl _positioningSystemStatus;

	private string _positionStringTemplate;

	private int _positionUpdateMarker;

	private ProjectInfo _project;

	private ReceiverManager.ReceiverManager _raptorManager;

	/// <summary>
	/// Last status passed to Project_ArrayStatusChanged; it starts as no device in the array.
	/// </summary>
	private ArrayStatusEnum _lastArrayStatus = ArrayStatusEnum.NoDeviceInArray;

	private ReceiverListForm _receiverListWindow;

	/// <summary>
	/// Rows of the receiver list grid; ShowReceiverList refills it from the project only when it
	/// builds a new window.
	/// </summary>
	private readonly BindingList<ReceiverViewInfo> _receiverViewList = new BindingList<ReceiverViewInfo>();

	private readonly Queue<IPosData> _positionsAndTime = new Queue<IPosData>();

	/// <summary>
	/// Last value set for each level type through LevelsChanged; a type never set has no entry.
	/// </summary>
	private readonly Dictionary<LevelAdjustmentTypeEnum, int> _currentValueForAdjustableLevels = new Dictionary<LevelAdjustmentTypeEnum, int>();

	/// <summary>
	/// Set when an array fault starts aborting the measure and cleared when a measure starts, so
	/// one fault run gives one abort and one message.
	/// </summary>
	private bool _stopMeasurePending;

	private DevExpress.Utils.SuperToolTip _swathInfoToolTip;

	private SwathListWithHandlingControl _swathList;

	internal static uint _visibleControls;

	private int _timerTicksOccuredForPositionUpdate;

	/// <summary>
	/// Counts update-timer ticks; it goes back to 0 each time the receiver status is read.
	/// </summary>
	private int _timerTicksOccuredForStatusReading;

	/// <summary>
	/// While this calibration form exists, ShowTraceDialog refuses to open the trace window.
	/// </summary>
	private HFTestForm _traceViewCalibrationForm;

	private TraceDialog _traceForm;

	private System.Timers.Timer _updateTimer;

	private BinaryUpgradeControl _upgradeControl;

	private readonly List<CommonControls.IToolForTouchControl> _toolControls = new List<CommonControls.IToolForTouchControl>();

	private readonly ToolTypeEnum _toolControlMode = ToolTypeEnum.SelectProjectTools;

	private IContainer components;

	private DockManager dockManager1;

	private BarEditItem barEditItem1;

	private DockPanel dockPanel1;

	private ControlContainer dockPanel1_Container;

	private DevExpress.Utils.ImageCollection imageCollection1;

	private AutoHideContainer hideContainerBottom;

	private DockPanel dockPanelLogView;

	private ControlContainer dockPanel2_Container;

	private DockPanel dockPanel2;

	private ControlContainer controlContainer1;

	private PanelControl panelCenter;

	private SimpleButton buttonTestMode;

	private SimpleButton buttonDisableKeepAliveAndAdditionalData;

	private PopupMenu popupMenuCombineSwaths;

	private ZoomTrackBarControl zoomTrackBarControlContrast;

	private PanelControl panelControlTestTools;

	private LabelControl labelControlTestControlsTitle;

	private PanelControl panelControlDefaultSidePanelControls;

	private PanelControl panelControlContrast;

	private LabelControl labelControlContrastTitle;

	private MenuButtonControl menuButtonControl1;

	private ListBoxControl listBoxControlLogMessages;

	private System.ComponentModel.BackgroundWorker backgroundWorker1;

	private PanelControl panelControlTimeGain;

	private ZoomTrackBarControl zoomTrackBarControlTimeGain;

	private LabelControl labelControlTimeGain;

	private DevExpress.Utils.ToolTipController toolTipController1;

	private StatusBarControl statusBarControl1;

	private SplashScreenManager splashScreenManagerLoadComponent;

	private BarDockControl barDockControlLeft;

	private BarManager barManager1;

	private Bar bar1;

	private Bar bar2;

	private Bar bar3;

	private BarDockControl barDockControlTop;

	private BarDockControl barDockControlBottom;

	private BarDockControl barDockControlRight;

	private BarStaticItem barStaticItemProjectName;

	private BarStaticItem barStaticItem1;

	private BarStaticItem barStaticItemSwathNumber;

	private BarStaticItem barStaticItemCurrentPosition;

	private BarStaticItem barStaticItemSpeed;

	private BarStaticItem barStaticItemBattery;

	private LabelControl labelControlTitle;

	/// <summary>
	/// The setter stores the flag first, so a channel view created later still gets the value; an
	/// existing view is updated at once.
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
	/// Works like ApplyFiltersDuringTraceCollect: stored for a later view and passed to an existing
	/// one.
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

	public event Action<bool> LevelAdjustmentNeededEvent;

	/// <summary>
	/// Returns 0 for a type that LevelsChanged has never stored, e.g. TimeGainLinear before its
	/// first change.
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
	/// Does nothing, not even storing the value, while no channel view exists. Example: Contrast
	/// with 40 stores 40, writes LevelContrast = 40, calls ApplyContrast(40), saves the settings
	/// and logs the change.
	/// </summary>
	public void LevelsChanged(LevelAdjustmentTypeEnum type, int newValue)
	{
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
			// Only these three types are persisted and applied; any other type is stored in the
			// dictionary and logged but has no effect on the view.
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
			// The settings are saved on every change, so a level survives a restart even if the
			// form does not close normally.
			Settings.Default.Save();
			QuadaLor.Core.Logger.WriteLog(LogLevelEnum.Info, $"Filter levels changed. Type:{type}; New value:{newValue}");
		}
	}

	public void SetCommandMode(bool allowCommand)
	{
		CommandMode = (allowCommand ? CommandModeEnum.NoRestrictions : CommandModeEnum.NoCommandsAllowed);
	}

	/// <summary>
	/// Order matters: the splash shows first, user settings are upgraded before any are read, the
	/// services are resolved before ReadAndAssignSettings, and the Ethernet object is created last.
	/// </summary>
	public MainForm()
	{
		SplashScreenManager.ShowForm(typeof(SplashForm));
		// Upgrade pulls in earlier stored user settings; the flag is cleared and saved so this
		// runs once, and any failure is ignored so start-up goes on.
		if (Settings.Default.UpdateSettings)
		{
			try
			{
				Settings.Default.Upgrade();
				Settings.Default.UpdateSettings = false;
				Settings.Default.Save();
			}
			catch
			{
			}
		}
		InitializeComponent();
		_logger = Program.ServiceProvider.GetRequiredService<ILogger>();
		_positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
		ReadAndAssignSettings();
		try
		{
			// A logger that fails to start does not stop the window from opening.
			QuadaLor.Core.Logger.Initialize();
		}
		catch
		{
		}
		try
		{
			// An ApplicationIcon.ico next to the executable becomes the shared host icon; when the
			// file is missing or unreadable, HostIcon keeps whatever value it had.
			string text = Path.Combine(Application.StartupPath, "ApplicationIcon.ico");
			if (File.Exists(text))
			{
				using FileStream stream = File.OpenRead(text);
				CommonControls.Helper.HostIcon = new Icon(stream);
			}
		}
		catch
		{
		}
		base.Icon = CommonControls.Helper.HostIcon;
		// The Ethernet object exists from construction on; its start and stop are only logged
		// through Eth_StateChangedEvent.
		_eth = new Ethernet(_logger);
		_eth.StateChangedEvent += Eth_StateChangedEvent;
	}

	/// <summary>
	/// Adds a marker of type 100 at the current trace position, only while a measure runs and
	/// commands are allowed; the radargram is refreshed and the map gets a marker only when it is
	/// visible.
	/// </summary>
	private void AddMarkerAtCurrentSwathPosition()
	{
		if (_project.ProjectStatus.MeasureOngoing && CommandMode != CommandModeEnum.NoCommandsAllowed)
		{
			uint num = _project.AddMarker(new MarkerInfo((uint)_project.ProjectStatus.CurrentTracePosition)
			{
				Type = 100
			});
			_channelViewControl?.RefreshView(ChannelViewControl.RefreshEnum.RefreshExistingRadarData);
			if (_mapViewControl != null && _mapViewControl.Visible)
			{
				_mapViewControl.AddMarkerAtCurrentPosition();
			}
			// AddMarker returns the marker number; only a number above 0 gets a tooltip, e.g.
			// "Marker at 7".
			if (num > 0)
			{
				DevExpress.Utils.SuperToolTip superToolTip = new DevExpress.Utils.SuperToolTip();
				DevExpress.Utils.ToolTipTitleItem toolTipTitleItem = new DevExpress.Utils.ToolTipTitleItem
				{
					Text = $"Marker at {num}"
				};
				superToolTip.Items.Add(toolTipTitleItem);
				// When called from another thread the tooltip is skipped rather than marshalled;
				// the marker itself is already added.
				if (!_measureControlsForSidePanel.InvokeRequired)
				{
					_measureControlsForSidePanel.ShowToolTip(MeasureControls.ActionTypeEnum.AddMarker, toolTipTitleItem.Text);
				}
			}
		}
	}

	/// <summary>
	/// A stored value of 0 leaves every DebugSettings flag as it is; otherwise each flag is read
	/// from its bit mask in Helper and two of them are passed to the receiver manager, which must
	/// therefore exist.
	/// </summary>
	private void ApplyDebugSettings()
	{
		int debugSettings = Settings.Default.DebugSettings;
		if (debugSettings != 0)
		{
			System.Collections.Specialized.BitVector32 bitVector = new System.Collections.Specialized.BitVector32(debugSettings);
			DebugSettings.DisableRadargram = bitVector[Helper.RadarGramDisabledFlag];
			DebugSettings.DisableMap = bitVector[Helper.MapDisabledFlag];
			DebugSettings.NoWheelPosFromTrace = bitVector[Helper.NoWheelPosFromTraceFlag];
			DebugSettings.WriteTraceAndWheelTicks = bitVector[Helper.WriteTraceAndWheelTicksFlag];
			_raptorManager.NoWheelPosFromTrace = DebugSettings.NoWheelPosFromTrace;
			_raptorManager.WriteTraceAndWheelTicks = DebugSettings.WriteTraceAndWheelTicks;
		}
		// Developer mode is shown by the salmon centre panel; leaving it restores the system
		// control colour.
		if (_project.DeveloperMode)
		{
			panelCenter.BackColor = Color.LightSalmon;
		}
		else
		{
			panelCenter.BackColor = Color.FromKnownColor(KnownColor.Control);
		}
	}

	/// <summary>
	/// Handed to the receiver list window; only the Flashing status acts, by opening the firmware
	/// upgrade view.
	/// </summary>
	private void ArrayStatusHelpHandler(ArrayStatusEnum status)
	{
		if (status == ArrayStatusEnum.Flashing)
		{
			SetActiveView(MainViewEnum.UpgradeFirmware);
		}
	}

	/// <summary>
	/// Marshals to the UI thread first, so the counter below is only touched there; a call made
	/// while one is in progress, for example through messages pumped by the message box, skips the
	/// work.
	/// </summary>
	private void CheckAndAssignChannelConfiguration()
	{
		if (base.InvokeRequired)
		{
			BeginInvoke(new Action((Action)delegate
			{
				CheckAndAssignChannelConfiguration();
			}));
			return;
		}
		// Receiver mode 1 skips the matching; the decrement below runs in every case so the
		// counter returns to 0.
		if (Interlocked.Increment(ref _lockCheckAndAssignChannelConfig) == 1 && Settings.Default.ReceiverMode != 1)
		{
			Guid lastSelectedChannelConfiguration = Settings.Default.LastSelectedChannelConfiguration;
			IChannelConfigurationForArray channelConfigurationForArray = _project.FindOrCreateChannelConfigurationFromDetectedReceivers(lastSelectedChannelConfiguration, out string warningMessage);
			if (!string.IsNullOrEmpty(warningMessage) && _project.ProjectDirectory != null)
			{
				// The splash wait form is closed first so it cannot hide the warning.
				if (splashScreenManagerLoadComponent.IsSplashFormVisible)
				{
					splashScreenManagerLoadComponent.CloseWaitForm();
				}
				// Confirming the warning clears the project's configuration; if no configuration
				// was found either, the project is left with none, since the fallback below reads
				// the cleared value.
				if (XtraMessageBox.Show(warningMessage, Resources.ChannelConfiguration_Text, MessageBoxButtons.OK, MessageBoxIcon.Question) == DialogResult.OK)
				{
					_project.ChannelConfiguration = null;
				}
			}
			if (channelConfigurationForArray == null)
			{
				channelConfigurationForArray = _project.ChannelConfiguration;
			}
			_project.ChannelConfiguration = channelConfigurationForArray;
		}
		Interlocked.Decrement(ref _lockCheckAndAssignChannelConfig);
	}

	/// <summary>
	/// Reads the entry assembly's file version, fetches the release XML on a pool thread and shows
	/// the update dialog when a version was read and either every result is wanted or the site
	/// version is newer. Any exception outside the task is swallowed, so a failed check shows
	/// nothing.
	/// </summary>
	private async Task CheckForUpdatesAsync(bool showDialogOnlyForNewVersion)
	{
		try
		{
			string location = System.Reflection.Assembly.GetEntryAssembly().Location;
			System.Diagnostics.FileVersionInfo versionInfo;
			if (File.Exists(location))
			{
				versionInfo = System.Diagnostics.FileVersionInfo.GetVersionInfo(location);
			}
			else
			{
				// Without the executable file there is no version to compare, so no check runs.
				return;
			}
			QuadaLor.Core.Logger.WriteLog(LogLevelEnum.Info, $"Checking for updates. Current version {versionInfo.FileMajorPart}.{versionInfo.FileMinorPart:D2}.{versionInfo.FileBuildPart}");
			string url = "";
			System.Version version = new System.Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, 0);
			Task<System.Version> task = Task.Run(delegate
			{
				bool result = true;
				System.Version version2 = null;
				try
				{
					XmlTextReader xmlTextReader = new XmlTextReader("https://updates.example/TalonIIVersion.xml");
					// DTDs are ignored and no resolver is set, so parsing fetches nothing beyond
					// the document itself.
					xmlTextReader.DtdProcessing = DtdProcessing.Ignore;
					xmlTextReader.XmlResolver = null;
					xmlTextReader.MoveToContent();
					string text = "";
					// Only a root element named TalonII is read; any other root leaves the version
					// null and no dialog appears.
					if (xmlTextReader.NodeType == XmlNodeType.Element && xmlTextReader.Name == "TalonII")
					{
						while (xmlTextReader.Read())
						{
							switch (xmlTextReader.NodeType)
							{
							case XmlNodeType.Element:
								// The last element name decides which field the next text node
								// fills.
								text = xmlTextReader.Name;
								break;
							case XmlNodeType.Text:
								if (xmlTextReader.HasValue)
								{
									switch (text)
									{
									case "version":
										version2 = new System.Version(xmlTextReader.Value);
										QuadaLor.Core.Logger.WriteLog(LogLevelEnum.Info, $"Checking for updates. Read version from site: {version2.Major}.{version2.Minor:D2}.{version2.Revision}. Full version:{version2}");
										break;
									case "url":
										// The URL is written by the pool thread into the captured
										// local and read on the calling side after the await.
										url = xmlTextReader.Value;
										break;
									}
								}
								break;
							}
						}
					}
				}
				catch (Exception ex)
				{
					QuadaLor.Core.Logger.WriteLog(LogLevelEnum.Error, "Could not check for updates. Error:" + ex.Message, ex);
					// A read or parse failure is logged and turned into a null result.
					result = false;
				}
				if (result)
				{
					return version2;
				}
				return (System.Version)null;
			});
			await task;
			if (task.Result != (System.Version)null && (!showDialogOnlyForNewVersion || version.CompareTo(task.Result) < 0))
			{
				ShowCheckUpdateDialog(task.Result, url);
			}
		}
		catch
		{
		}
	}

	/// <summary>
	/// Passed to the receiver manager as its position check: Connected, ConnectedNtrip and
	/// Simulation pass, any other status returns InvalidPositionError.
	/// </summary>
	private ResultStatus IsPositioningSystemOk()
	{
		IPositioningSystemService requiredService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
		ResultStatus result = new ResultStatus();
		if (requiredService.Status != PositioningSystemStatusEnum.Connected && requiredService.Status != PositioningSystemStatusEnum.ConnectedNtrip && requiredService.Status != PositioningSystemStatusEnum.Simulation)
		{
			result.SetError(ErrorCodesCommonEnum.InvalidPositionError, "Not a valid position!");
		}
		return result;
	}

	/// <summary>
	/// Acts only when a receiver manager exists. In Hold it retries detection, in any state other
	/// than the enum's zero value it stops and disconnects, and otherwise it starts detection,
	/// showing an error box when the start fails.
	/// </summary>
	public void ConnectOrDisconnectArray()
	{
		if (_raptorManager != null)
		{
			if (_raptorManager.StateForScanning == StateForScanningEnum.Hold)
			{
				_raptorManager.RetryDetection();
			}
			else if (_raptorManager.StateForScanning != 0)
			{
				_raptorManager.StopDetection(StopScanModeEnum.DisconnectArray);
			}
			else
			{
				ResultStatus resultStatus = _raptorManager.StartDetectionOfReceivers(ScanModeForReceiversEnum.MultipleReceivers,1000,1,true,true);
				if (resultStatus.IsError)
				{
					MessageBox.Show(resultStatus.Error, Resources.ConnectionError_Text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
				}
			}
		}
	}

	/// <summary>
	/// Marshals to the UI thread. The first call builds the channel view, wires it to the project
	/// and manager and adds it to the centre panel; later calls reload the radar data of the
	/// existing view.
	/// </summary>
	private void CreateOrUpdateRadarViews()
	{
		if (base.InvokeRequired)
		{
			BeginInvoke(new Action((Action)delegate
			{
				CreateOrUpdateRadarViews();
			}));
			return;
		}
		if (_channelViewControl == null)
		{
			_channelViewControl = new ChannelViewControl(1)
			{
				Dock = DockStyle.Fill,
				ApplyFiltersDuringTraceCollect = _applyFiltersDuringTraceCollect,
				ShowTracesDuringCollect = _showTracesDuringCollect
			};
			_channelViewControl.UpdateInterval = Settings.Default.UpdateIntervalRadargram;
			_channelViewControl.InitializeControl(_project, _raptorManager);
			_channelViewControl.AddFilter(new DcFilter());
			// Filters are added in this order: DC removal, gain and contrast, then exponential
			// time gain with the stored soil velocity.
			_channelViewControl.AddFilter(new GainAndContrastFilter(_project.Samples, _project.BitMode, _project.SamplingFrequencyFromFirstChannel));
			_channelViewControl.AddFilter(new TimeGainExponentialFilter(_project.Samples, _project.SamplingFrequencyFromFirstChannel, Settings.Default.SoilVelocity));
			_channelViewControl.ChannelSelected += ChannelViewControl_ChannelSelected;
			panelCenter.Controls.Add(_channelViewControl);
			_channelViewControl.Focus();
			for (int i = 0; i < _project.Receivers.Count; i++)
			{
				// Only receivers reporting a temperature above 0 °C get a label at their first
				// channel; 0 or below shows none.
				if (_project.Receivers[i].Status.TemperatureCelsius > 0)
				{
					_channelViewControl.SetChannelInfoText(_project.Receivers[i].Status.StartIndexForChannelData, $"{_project.Receivers[i].Status.TemperatureCelsius}°");
				}
			}
			if (_project.DeveloperMode)
			{
				_channelViewControl.RadargramForFirstShownChannel.TraceAndSampleSelected += RadargramForFirstShownChannel_TraceSelected;
			}
			return;
		}
		// In developer mode the handler is removed before the reload and added again after it, so
		// it ends up on the radargram present after the reload and is never added twice to the
		// same one.
		if (_project.DeveloperMode && _channelViewControl.RadargramForFirstShownChannel != null)
		{
			_channelViewControl.RadargramForFirstShownChannel.TraceAndSampleSelected -= RadargramForFirstShownChannel_TraceSelected;
		}
		_channelViewControl.RefreshView(ChannelViewControl.RefreshEnum.ReloadRadarData);
		if (_project.DeveloperMode)
		{
			_channelViewControl.RadargramForFirstShownChannel.TraceAndSampleSelected += RadargramForFirstShownChannel_TraceSelected;
		}
	}

	/// <summary>
	/// Returns true when no error was set. The entered properties are copied to the project even
	/// when the folder check fails; a folder that exists and holds files gives an error and nothing
	/// is created.
	/// </summary>
	private bool CreateNewProject(ProjectInfo project, string path, out string error)
	{
		error = null;
		_project.AssignPropertiesFromOtherProject(project);
		if (Directory.Exists(path) && Directory.GetFiles(path).Length != 0)
		{
			error = string.Format(Resources.Error_ProjectInDirectoryAlreadyExist_String, path);
		}
		if (string.IsNullOrEmpty(error))
		{
			// The project is opened at the new path first, and only then are its settings written.
			OpenOrCreateProject(new MostRecentProject(_project.Name, path));
			if (_project.CheckAndWriteProjectSettings().IsError)
			{
				error = "Cannot create project setting file!";
			}
		}
		return string.IsNullOrEmpty(error);
	}

	/// <summary>
	/// Does nothing when the map is disabled by debug settings. The control is created once and set
	/// up until _mapViewInitialized is true; it starts hidden so SetActiveView decides when it
	/// shows.
	/// </summary>
	private void InitializeMapControl()
	{
		if (DebugSettings.DisableMap)
		{
			return;
		}
		if (_mapViewControl == null || !_mapViewInitialized)
		{
			splashScreenManagerLoadComponent.ShowWaitForm();
			if (_mapViewControl == null)
			{
				_mapViewControl = new MapViewControl(Program.ServiceProvider.GetRequiredService<IPositioningSystemService>(), this, MainForm_MeasurePanelCommandRequested);
			}
			_mapViewControl.InitializeControl(_project, _raptorManager);
			_mapViewControl.Dock = DockStyle.Fill;
			_mapViewControl.Visible = false;
			_mapViewControl.ShowCurrentSwath = true;
			int num = Settings.Default.MapRenderMode;
			// The stored render mode is applied only when it matches a defined RenderMode value;
			// anything else keeps the control's own mode.
			if (((int[])Enum.GetValues(typeof(RenderMode))).Contains(num))
			{
				_mapViewControl.RenderMode = (RenderMode)num;
			}
			_mapViewControl.MeasureStartEnableChanged += MapViewControl_MeasureStartEnableChanged;
			_mapViewControl.SelectedSwathClicked += MapViewControl_SelectedSwathClicked;
			SetMapModeFormCurrentPositioningSystem();
			panelCenter.Controls.Add(_mapViewControl);
			// The stored map provider is used only for Ntrip positioning.
			if (_project.PositioningSystem == PositioningSystemEnum.Ntrip)
			{
				_mapViewControl.MapProvider = (MapProviderEnum)Settings.Default.MapProvider;
			}
			_mapViewInitialized = true;
		}
	}

	/// <summary>
	/// Adds the status bar controls in a fixed order, all tied to the project and manager except
	/// the utilization control, which gets nulls. Then it shows the project selection tools, hides
	/// the position text, docks the log view and shows the test tools only when the setting allows
	/// it.
	/// </summary>
	private void InitializeWindowsAndControls()
	{
		SystemLoadControl systemLoadControl = new SystemLoadControl
		{
			Dock = DockStyle.Right
		};
		systemLoadControl.Initialize(_project, _raptorManager);
		statusBarControl1.AddStatusControl(systemLoadControl);
		_directionIndicator = new DirectionIndicatorControl
		{
			Padding = new Padding(5, 0, 5, 0)
		};
		_directionIndicator.Initialize(_project, _raptorManager);
		statusBarControl1.AddStatusControl(_directionIndicator);
		DefaultModeControl defaultModeControl = new DefaultModeControl(SetDefaultMode);
		defaultModeControl.Initialize(_project, _raptorManager);
		statusBarControl1.AddStatusControl(defaultModeControl);
		_positioningSystemStatus = new PositioningSystemStatusControl(Program.ServiceProvider.GetRequiredService<IPositioningSystemService>())
		{
			ShowFix = true
		};
		_positioningSystemStatus.Initialize(_project, _raptorManager);
		_positioningSystemStatus.Padding = new Padding(5, 0, 5, 0);
		statusBarControl1.AddStatusControl(_positioningSystemStatus);
		LevelAdjustmentControl levelAdjustmentControl = new LevelAdjustmentControl();
		levelAdjustmentControl.Initialize(_project, _raptorManager);
		levelAdjustmentControl.LevelAdjustmentOwner = this;
		statusBarControl1.AddStatusControl(levelAdjustmentControl);
		ComputerUtilizationControl computerUtilizationControl = new ComputerUtilizationControl
		{
			Dock = DockStyle.Right,
			Visible = true
		};
		computerUtilizationControl.Initialize(null, null);
		statusBarControl1.AddStatusControl(computerUtilizationControl);
		statusBarControl1.Refresh();
		SetTools(ToolTypeEnum.SelectProjectTools);
		barStaticItemCurrentPosition.Visibility = BarItemVisibility.Never;
		_logView = new LogViewControl();
		_logView.Dock = DockStyle.Fill;
		dockPanelLogView.ControlContainer.Controls.Add(_logView);
		panelControlTestTools.Visible = Settings.Default.EnableTestTools;
	}

	/// <summary>
	/// Builds the overview once and loads the project into it; later calls leave it as it is.
	/// </summary>
	private void InitializeProjectOverviewControl()
	{
		if (_overView == null)
		{
			_overView = new ProjectOverview
			{
				Dock = DockStyle.Fill
			};
			_overView.LoadData(_project);
			panelCenter.Controls.Add(_overView);
		}
	}

	/// <summary>
	/// Each entry has the form "type:depth", e.g. "5:1.5" sets a 1.5 m measure depth for receiver
	/// type 5. Entries without exactly one colon, with a bad number or with an unknown type are
	/// skipped.
	/// </summary>
	private static void LoadDefaultMeasureDepth()
	{
		if (Settings.Default.MeasureDepthInMeterPerReceiverType == null)
		{
			return;
		}
		string[] array = Settings.Default.MeasureDepthInMeterPerReceiverType;
		foreach (string text in array)
		{
			string[] array2 = text.Split(':');
			// The depth is parsed with the invariant culture, so the decimal separator is always a
			// dot whatever the system locale.
			if (array2.Length == 2 && uint.TryParse(array2[0], out var result) && QuadaLor.Core.CoreService.TryConvertToDoubleFromInvariantCulture(array2[1], out var result2))
			{
				DefaultsPerReceiverId defaultsForReceiverType = QuadaLor.Core.CoreService.GetDefaultsForReceiverType(result);
				if (defaultsForReceiverType != null)
				{
					defaultsForReceiverType.MeasureDepthInMeter = result2;
				}
			}
		}
	}

	/// <summary>
	/// Marshals to the UI thread. An error gets the stop icon, a message without an error gets the
	/// information icon, and an empty message shows nothing; the title tells firewall from network
	/// results.
	/// </summary>
	private void NetworkChecksCompleted(bool firewallMMessage, ResultStatus status)
	{
		if (base.InvokeRequired)
		{
			BeginInvoke(new Action((Action)delegate
			{
				NetworkChecksCompleted(firewallMMessage, status);
			}));
			return;
		}
		string text;
		if (firewallMMessage)
		{
			text = Resources.Firewall_Text;
		}
		else
		{
			text = Resources.Network_Text;
		}
		if (status.IsError)
		{
			XtraMessageBox.Show(this, status.Error, text, MessageBoxButtons.OK, MessageBoxIcon.Hand);
		}
		else if (!string.IsNullOrEmpty(status.Error))
		{
			XtraMessageBox.Show(this, status.Error, text, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
		}
	}
}
