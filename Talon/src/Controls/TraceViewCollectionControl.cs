using CommonControls;
using DevExpress.Xpo.Logger;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using QuadaLor.Language;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using static CommonControls.SingleTraceViewControl;

namespace Talon.Controls
{
    public class TraceViewCollectionControl : BaseControlForProjectData
    {
        private const int TraceTriggerLogFlag = 512;

        private bool _firstRefresh = true;
        private bool ClosingInProgress;
        public int ChannelsShown;

        private readonly object lockInitCleanup = new object();
        private int firstChannelIndex;
        private FunctionEnum FunctionLevelOnStartup;


        private Point _mouseClickPosition = Point.Empty;

        private bool LayoutRefreshNeeded;
        private int lockTrigPulse;

        private List<IFilter> Filters;
        private SingleTraceViewControl selectedView;

        Dictionary<uint, ReceiverSettings> SettingsPerReceiver = new Dictionary<uint, ReceiverSettings>();

        private bool showTimeZero;
        private int ThresholdLevelAtStartup;
        private int TotalChannels;
        private int _traceViewDragStartPosition = -1;
        private bool _trigOngoing = false;
        private readonly List<SingleTraceViewControl> TraceViewControls = new List<SingleTraceViewControl>();
        private CancellationTokenSource tokenSource;
        private int _updateViewCheckCounter = 0;
        private bool _zeroLevelCalibrationOngoing = false;
        private bool _zeroLevelCalibrationPending = false;

        private HashSet<uint> _receiversInTestMode = new HashSet<uint>();

        private System.ComponentModel.IContainer components;
        private System.Timers.Timer timer1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraEditors.XtraScrollableControl panelLayoutPanelTraces;

        public TraceViewCollectionControl()
        {
            InitializeComponent();
        }

        public event EventHandler<SingleTraceViewControl> SelectedTraceViewChanged;
        public event EventHandler ChannelsShownChanged;
        public event EventHandler<Size> ScrolledView;
        public event EventHandler<uint> StacksChangedForFirstReceiverEvent;

        public override bool Dirty
        {
            get
            {
                var dirty = this.TraceViewControls.Any(o => o.Dirty);
                return base.Dirty || dirty;
            }

            set => base.Dirty = value;
        }

        public bool ShowFirstArrivalMarker
        {
            get => TraceViewControls != null && TraceViewControls.Count > 0 && TraceViewControls[0].FunctionToEnable == FunctionEnum.Transform;
            set
            {
                foreach (var trace in TraceViewControls)
                {
                    trace.FunctionToEnable = value ? FunctionEnum.Transform : FunctionEnum.Adjust;
                }
            }
        }

        public int FirstChannelIndex
        {
            get => firstChannelIndex;
            set
            {
                if (value != firstChannelIndex || (value == 0 && panelLayoutPanelTraces.HorizontalScroll.Value > 0))
                {
                    if (value >= 0 && value <= TotalChannels - ChannelsShown)
                    {
                        var scrollPosition = this.panelLayoutPanelTraces.HorizontalScroll.Value;
                        if (value == firstChannelIndex)
                        {
                            scrollPosition = 0;
                        }
                        else
                        {
                            scrollPosition += (value - firstChannelIndex) * ChannelWidth;
                            if (scrollPosition > panelLayoutPanelTraces.HorizontalScroll.Maximum - panelLayoutPanelTraces.HorizontalScroll.LargeChange + 1)
                            {
                                scrollPosition = panelLayoutPanelTraces.HorizontalScroll.Maximum - panelLayoutPanelTraces.HorizontalScroll.LargeChange + 1;
                            }
                            else if (scrollPosition < 0)
                            {
                                scrollPosition = 0;
                            }
                        }

                        firstChannelIndex = value;
                        panelLayoutPanelTraces.HorizontalScroll.Value = scrollPosition;

                        this.panelLayoutPanelTraces.Refresh();
                        this.Refresh();
                    }
                }
            }
        }

        public FunctionEnum FunctionLevelActive
        {
            get
            {
                if (TraceViewControls != null && TraceViewControls.Count > 0)
                {
                    return TraceViewControls[0].FunctionToEnable;
                }
                else
                {
                    return FunctionEnum.Adjust;
                }
            }
        }

        public SingleTraceViewControl SelectedView
        {
            get => selectedView;
            set
            {
                if (this.selectedView != value)
                {
                    selectedView = value;
                    foreach (var view in TraceViewControls)
                    {
                        view.SelectedMode = view == selectedView ? SingleTraceViewControl.SelectedModeEnum.Selected : SingleTraceViewControl.SelectedModeEnum.NotSelected;
                    }
                }
            }
        }

        public bool ShowTimeZero
        {
            get => showTimeZero;
            set
            {
                if (showTimeZero != value)
                {
                    showTimeZero = value;
                    foreach (var view in new List<SingleTraceViewControl>(this.TraceViewControls))
                    {
                        view.ShowTimeZero = value;
                    }
                }
            }
        }

        private int ChannelWidth => Math.Max(Width / Math.Max(TotalChannels, 1), 140);

        public override void CleanUp()
        {
            Logger.WriteLog(LogLevelEnum.Info, "--Cleaning up trace view");
            base.CleanUp();
            ClosingInProgress = true;

            if (timer1 != null && timer1.Enabled)
            {
                timer1.Stop();
            }

            if (tokenSource != null)
            {
                tokenSource.Cancel();
            }

            lock (lockInitCleanup)
            {
                try
                {
                    if (this.Project != null && Project.ReceiverList.Count > 0)
                    {

                        if (!Talon.Properties.Settings.Default.DeveloperMode)
                        {
                            var settings = new ReceiverSettings() { Stacks = 512, AutoStacks = true, ChannelSettings = (byte)(string.IsNullOrEmpty(Project.ProjectDirectory) ? 255 : 170) };
                            SetSettingsForAllReceivers(SettingsPerReceiver, settings);
                        }

                        // Cleanup of child controls
                        for (int i = 0; i < TraceViewControls.Count; i++)
                        {
                            TraceViewControls[i].CleanUp();
                        }

                        SettingsPerReceiver.Clear();
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(LogLevelEnum.Error, "Error when cleaning up trace views:" + ex.Message, ex);
                }
            }
        }

        public List<SingleTraceViewControl> GetViews(IReceiverInfo ri)
        {
            return this.TraceViewControls.Where(o => o.Receiver == ri).ToList();
        }

        public void SetSignalPositionForReceiver(IReceiverInfo ri, uint fullSignalPosition, out string error)
        {
            error = null;
            if (Interlocked.Increment(ref lockTrigPulse) == 1)
            {
                try
                {
                    if (ri != null)
                    {
                        if(fullSignalPosition < 0)
                        {
                            fullSignalPosition = 0;
                        }
                        else if(fullSignalPosition > (short.MaxValue -1))
                        {
                            fullSignalPosition = short.MaxValue - 1;
                        }

                        uint clippedSamples = fullSignalPosition % ri.Runs;
                        uint signalPosition = fullSignalPosition / ri.Runs;

                        if (ri.ClippedSamples != clippedSamples)
                        {
                            this.ReceiverManager.PerformCommandWithParameters(ri, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES, new uint[] { 0, clippedSamples });
                        }

                        if (string.IsNullOrEmpty(error) && ri.SignalPosition != signalPosition)
                        {
                            if (this.ReceiverManager.PerformCommandWithParameters(ri, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION, new uint[] { 0, signalPosition }).IsError)
                            {
                                error = Resources.Error_CouldNotStSignalPositionForReceiver_Text + " " + ri.Name + ":" + error;
                            }
                        }

                        var views = GetViews(ri);
                        if (views != null)
                        {
                            foreach (var view in views)
                            {
                                if (!string.IsNullOrEmpty(error))
                                {
                                    view.MessageText = error;
                                    this.RefreshView(view);
                                }
                                else
                                {
                                    view.MessageText = null;
                                    Dirty = true;
                                }
                            }
                        }

                        if (!string.IsNullOrEmpty(error))
                        {
                            Logger.WriteLog(LogLevelEnum.Error, error);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Logger.WriteLog(LogLevelEnum.Error, "Error when settings signal position", ex);
                }
            }

            Interlocked.Decrement(ref lockTrigPulse);
        }

        public override void Refresh()
        {
            base.Refresh();
            if (LayoutRefreshNeeded)
            {
                LayoutRefreshNeeded = false;
                var extraWidth = Width % Math.Max(this.TotalChannels, 1);

                if (Width < ChannelWidth * TotalChannels)
                {
                    extraWidth = 0;
                }

                var prevChannelsShown = ChannelsShown;
                ChannelsShown = Width / ChannelWidth;

                if (firstChannelIndex > TotalChannels - ChannelsShown)
                {
                    firstChannelIndex = TotalChannels - ChannelsShown;
                }

                for (var i = 0; i < TraceViewControls.Count; i++)
                {
                    TraceViewControls[i].Width = ChannelWidth + (i < extraWidth ? 1 : 0);
                }

                if (ChannelsShown != prevChannelsShown)
                {
                    ChannelsShownChanged?.Invoke(this, null);
                }
#if DEBUG
                Logger.WriteLog(LogLevelEnum.Info, "Trace view updated with layout refresh");
#endif
            }
        }

        public void SetFunctionalityLevel(FunctionEnum functionLevel)
        {
            foreach (var view in TraceViewControls)
            {
                view.FunctionToEnable = functionLevel;
            }
        }

        public ResultStatus<Dictionary<uint, ReceiverSettings>> SetSettingsForAllReceivers(Dictionary<uint, ReceiverSettings> settings, ReceiverSettings defaultSettings)
        {
            var result = new ResultStatus<Dictionary<uint, ReceiverSettings>>();

            if (this.Project != null)
            {
                var noSettings = settings == null || settings.Count == 0;

                ReceiverSettings receiverSettingsForCurrent = null;
                foreach (var receiver in this.Project.ReceiverList)
                {
                    if (noSettings)
                    {
                        if (result.ReturnValue == null)
                        {
                            result.ReturnValue = new Dictionary<uint, ReceiverSettings>();
                        }

                        result.ReturnValue.Add(receiver.SerialNumberAsNumber, new ReceiverSettings() { Stacks = receiver.Stacks, AutoStacks = receiver.AutoStacks, ChannelSettings = receiver.InternalChannelSetting });
                    }
                    if (settings != null)
                    {
                        if (!settings.TryGetValue(receiver.SerialNumberAsNumber, out receiverSettingsForCurrent))
                        {
                            receiverSettingsForCurrent = defaultSettings;
                        }
                    }
                    else
                    {
                        receiverSettingsForCurrent = defaultSettings;
                    }

                    if (receiverSettingsForCurrent != null)
                    {
                        if (receiver.Stacks != receiverSettingsForCurrent.Stacks)
                        {
                            var cr = this.ReceiverManager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, new uint[] { receiverSettingsForCurrent.Stacks });
                            if (cr.IsError)
                            {
                                result.SetError(ErrorCodesCommonEnum.GenericError, cr.Error);
                            }
                        }

                        if (receiver.AutoStacks != receiverSettingsForCurrent.AutoStacks)
                        {
                            var cr = this.ReceiverManager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS, new uint[] { (uint)(receiverSettingsForCurrent.AutoStacks ? 1 : 0) });
                            if (cr.IsError)
                            {
                                result.SetError(ErrorCodesCommonEnum.GenericError, cr.Error);
                            }
                        }

                        if (receiverSettingsForCurrent.ChannelSettings != 170)
                        {
                            if (receiver.InternalChannelSetting != receiverSettingsForCurrent.ChannelSettings)
                            {
                                this.ReceiverManager.PerformCommandWithParameters(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL, new uint[] { receiverSettingsForCurrent.ChannelSettings });
                            }
                        }
                    }
                }

                StacksChangedForFirstReceiverEvent?.Invoke(this, this.Project.ReceiverList[0].Stacks);
            }

            return result;
        }

        public async Task SetThresholdAndCalculateFirstArrivalForAllChannels(int threshold, ushort samplesBeforeFirstArrival)
        {


            if (threshold != 0)
            {
                var receiversChecked = new HashSet<IReceiverInfo>();

                var keepAliveEnabled = ReceiverManager.EnableKeepAliveChecks;
                ReceiverManager.EnableKeepAliveChecks = false;


                if (_zeroLevelCalibrationOngoing)
                {
                    ReceiverManager.EnableKeepAliveChecks = keepAliveEnabled;
                    return;
                }

                // Stop resending of pulses
                if (_trigOngoing)
                {
                    _zeroLevelCalibrationPending = true;
                    _zeroLevelCalibrationOngoing = true;
                }
                else
                {
                    timer1.Stop();
                }

                while (_zeroLevelCalibrationPending)
                {
                    Thread.Sleep(20);
                }
                _zeroLevelCalibrationPending = false;

                var stacksPerReceiver = new Dictionary<IReceiverInfo, uint>();

                var requiredStacksForCalculation = 4;

                // Check if any stacking is above what will be used for calculation and set it to the required (4) instead
                foreach (var ri in ReceiverManager.ReceiverList)
                {
                    if (ri.Stacks != requiredStacksForCalculation)
                    {
                        stacksPerReceiver.Add(ri, ri.Stacks);
                        ReceiverManager.PerformCommandWithParameters(ri, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, new uint[] { 4 });
                    }
                }


                var adjustTask = Task.Run(() =>
                {
                    Dictionary<IChannelData, (bool, int, uint)> resultPerChannel = new Dictionary<IChannelData, (bool, int, uint)>();

                    foreach (var tv in TraceViewControls)
                    {
                        if (tv.Channel.Receiver != null)
                        {
                            bool isChildReceiver;
                            if (!receiversChecked.Contains(tv.Channel.Receiver))
                            {
                                receiversChecked.Add(tv.Channel.Receiver);
                                isChildReceiver = false;
                            }
                            else
                            {
                                isChildReceiver = true;
                            }

                            var result = tv.AutomaticZeroLevelAdjustment(threshold, 32, true);
                            resultPerChannel.Add(tv.Channel, (result.IsSuccess, (int)tv.Channel.Receiver.SignalPosition, tv.Channel.Receiver.ClippedSamples));

                            if (isChildReceiver)
                            {
                                var channelsForReceiver = tv.Channel.Receiver.GetChannelData().ToHashSet();
                                var okResults = resultPerChannel.Where(o => channelsForReceiver.Contains(o.Key) && o.Value.Item1).ToList();

                                int minSignalPos = int.MaxValue;
                                uint minClipped = uint.MaxValue;
                                foreach (var item in okResults)
                                {
                                    if (item.Value.Item2 < minSignalPos)
                                    {
                                        minSignalPos = item.Value.Item2;
                                        minClipped = item.Value.Item3;
                                    }
                                    else if (item.Value.Item2 == minSignalPos)
                                    {
                                        if (item.Value.Item3 < minClipped)
                                        {
                                            minClipped = item.Value.Item3;
                                        }
                                    }
                                }

                                var toUse = okResults.FirstOrDefault(o => o.Value.Item2 == minSignalPos && o.Value.Item3 == minClipped);

                                Logger.WriteLog(LogLevelEnum.Info, $"Zero level to use for {tv.Channel.Receiver.Name}: Signal pos: {toUse.Value.Item2}; clipped:{toUse.Value.Item3}");

                                if (toUse.Key != null)
                                {
                                    if (toUse.Key.Receiver.SignalPosition != toUse.Value.Item2 || toUse.Key.Receiver.ClippedSamples != toUse.Value.Item3)
                                    {
                                        var cr = toUse.Key.Receiver;
                                        this.ReceiverManager.PerformCommandWithParameters(cr, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION, new uint[] { 0, (uint)toUse.Value.Item2 });
                                        this.ReceiverManager.PerformCommandWithParameters(cr, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES, new uint[] { 0, (uint)toUse.Value.Item3 });
                                    }
                                }
                            }
                        }
                    }

                    _zeroLevelCalibrationOngoing = false;
                });
                await adjustTask.ContinueWith(x =>
                {
                    _zeroLevelCalibrationOngoing = false;
                    // Make sure to restore stacking
                    foreach (var item in stacksPerReceiver)
                    {
                        ReceiverManager.PerformCommandWithParameters(item.Key, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, new uint[] { item.Value });
                    }
                });


                ReceiverManager.EnableKeepAliveChecks = keepAliveEnabled;

                timer1.Start();
                await adjustTask;
            }
        }

        public void SetThresholdForAllChannels(int threshold)
        {
            foreach (var view in TraceViewControls)
            {
                if (view.FunctionToEnable != FunctionEnum.Transform)
                {
                    view.FunctionToEnable = FunctionEnum.Transform;
                }

                view.Threshold = threshold;
            }
            FunctionLevelOnStartup = FunctionEnum.Transform;
        }
        #region Thread stuff

        private void RefreshView(SingleTraceViewControl view)
        {
            if (view.InvokeRequired)
            {
                view.BeginInvoke(new Action(() =>
                {
                    this.RefreshView(view);
                }));
            }
            else
            {
                view.Refresh();
            }
        }

        private async Task TrigTraceForAllChannelsAsync(CancellationToken token)
        {
            try
            {
                if (Interlocked.Increment(ref lockTrigPulse) == 1)
                {
                    if (!_zeroLevelCalibrationOngoing)
                    {
                        if (((int)MainForm._debugLogLevel & TraceTriggerLogFlag) != 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, string.Format("Trig trace for all channels"));
                        }

                        await Task.Run(() =>
                        {
                            byte channel = 0;
                            IReceiverInfo ri = null;
                            do
                            {
                                for (int i = 0; i < Project.ReceiverList.Count; i++)
                                {
                                    ri = Project.ReceiverList[i];
                                    if (!token.IsCancellationRequested && ri.Status.ConnectionStatus == ChannelStatusEnum.Connected)
                                    {
                                        if (ri.FirmwareVersion >= 1344274723 || ri.InternalChannelSetting == 255 || ri.InternalChannelSetting == channel)
                                        {

                                            if (((int)MainForm._debugLogLevel & TraceTriggerLogFlag) != 0)
                                            {
                                                Logger.WriteLog(LogLevelEnum.Info, string.Format("Trig trace for {0} channel {1}", Project.ReceiverList[i].Name, "all"));
                                            }

                                            ResultStatus trigResult;
                                            if (ri.FirmwareVersion >= 1344274723)
                                            {
                                                if (!this._receiversInTestMode.Contains(ri.SerialNumberAsNumber))
                                                {
                                                    trigResult = this.ReceiverManager.TriggerPulseNewStructure(ri, true);
                                                }
                                                else
                                                {
                                                    trigResult = new ResultStatus(0);
                                                }
                                            }
                                            else
                                            {
                                                trigResult = this.ReceiverManager.TriggerPulseOldStructure(ri, channel, true, out ushort receiverSerialNumber);
                                            }

                                            if (trigResult.IsError)
                                            {
                                                Logger.WriteLog(LogLevelEnum.Error, "Error when trigger pulse for " + Project.ReceiverList[i].Name + ":" + trigResult.Error);
                                            }
                                        }
                                    }
                                    if (_zeroLevelCalibrationPending)
                                    {
                                        break;
                                    }
                                }
                                channel++;
                            } while (ri != null && ri.FirmwareVersion < 1344274723 && channel <= 1 && !token.IsCancellationRequested && !_zeroLevelCalibrationPending);

                            if (++_updateViewCheckCounter > 10 || _firstRefresh)
                            {
                                _firstRefresh = false;
                                _updateViewCheckCounter = 0;
                                foreach (var tvC in this.TraceViewControls)
                                {
                                    if (!tvC.HasValidTrace)
                                    {
                                        tvC.FetchAndPrintTrace();
                                    }
                                }
                            }
                        }, token);
                    }
                }
            }
            finally
            {
                Interlocked.Decrement(ref lockTrigPulse);
            }
        }

        private void UpdateSelectedState(SingleTraceViewControl view)
        {
            selectedView = view;
            var receiver = view.Receiver;
            foreach (var tvc in this.TraceViewControls)
            {
                if (tvc == selectedView)
                {
                    tvc.SelectedMode = tvc == selectedView ? SelectedModeEnum.Selected : SelectedModeEnum.NotSelected;
                }
                else
                {
                    if (receiver != null)
                    {
                        if (tvc.Receiver == receiver)
                        {
                            tvc.SelectedMode = SelectedModeEnum.HalfSelected;
                        }
                        else
                        {
                            tvc.SelectedMode = SelectedModeEnum.NotSelected;
                        }
                    }
                    else
                    {
                        tvc.SelectedMode = SelectedModeEnum.NotSelected;
                    }
                }

                this.SelectedTraceViewChanged?.Invoke(this, this.SelectedView);
                if (!tvc.HasValidTrace)
                {
                    tvc.FetchAndPrintTrace();
                }
            }

            this.Invalidate();
        }

        #endregion

        #region Event handlers

        private void TraceViewControl_Load(object sender, EventArgs e)
        {
            if (Project != null && Project.ReceiverList.Count > 0 && !this.DesignMode)
            {
                lock (this.lockInitCleanup)
                {
                    var s = new Size(1, Project.ReceiverList.Max(o => (o.SamplesToUse)));
                    if (Project.BitMode == 16)
                    {
                        ThresholdLevelAtStartup = Constants.DefaultThresholdFor16bit;
                    }
                    else
                    {
                        ThresholdLevelAtStartup = Constants.DefaultThresholdFor32bit;
                    }

                    panelLayoutPanelTraces.MinimumSize = s;

                    backgroundWorker1.RunWorkerAsync();
                }
            }
        }

        private void Timer1_Tick(object sender, EventArgs e)
        {
            timer1.Stop();
            _trigOngoing = true;

            if (_zeroLevelCalibrationPending)
            {
                _zeroLevelCalibrationPending = false;
                return;
            }

            tokenSource = new CancellationTokenSource();
            this.TrigTraceForAllChannelsAsync(tokenSource.Token).ForgetTaskResultButNotExceptions();


            _trigOngoing = false;

            if (_zeroLevelCalibrationPending)
            {
                _zeroLevelCalibrationPending = false;
                return;
            }

            if (!ClosingInProgress)
            {
                timer1.Start();
            }
        }

        private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
        {
            if (this.Project != null && !this.DesignMode)
            {
                this.TotalChannels = Project.ChannelCountForCurrentSwath;

                if (TotalChannels > 0)
                {
                    if (!Talon.Properties.Settings.Default.DeveloperMode)
                    {
                        byte channelModeToSet = 255;
                        if (this.Project.ReceiverList.Count > 0)
                        {
                            if (this.ReceiverManager.ReceiverMode == ReceiverConfigurationModeEnum.Mixed)
                            {
                                channelModeToSet = this.Project.ReceiverList[0].InternalChannelSetting;
                            }
                            else if (!string.IsNullOrEmpty(Project.ProjectDirectory))
                            {
                                channelModeToSet = 170;
                            }
                        }

                        var modeFromSettings = (ReceiverConfigurationModeEnum)Talon.Properties.Settings.Default.ReceiverMode;
                        if (channelModeToSet == 255 && modeFromSettings == ReceiverConfigurationModeEnum.Mixed)
                        {
                            channelModeToSet = 0;
                        }

                        ReceiverSettings rs = new ReceiverSettings() { Stacks = 4, AutoStacks = false, ChannelSettings = channelModeToSet };
                        var settings = SetSettingsForAllReceivers(null, rs);
                        if (settings.IsSuccess)
                        {
                            SettingsPerReceiver = settings.ReturnValue;
                        }
                    }
                }
            }
        }

        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this.panelLayoutPanelTraces.SuspendLayout();

            ClientSize = new Size(panelLayoutPanelTraces.Width, panelLayoutPanelTraces.Height);

            Filters = new List<IFilter>() { new DcFilter() };
            SingleTraceViewControl previousTrace = null;

            List<IReceiverInfo> receivers = new List<IReceiverInfo>();
            receivers.AddRange(Project.ReceiverList.GetAll().Where(o => o.Status.ConnectionStatus != ChannelStatusEnum.NotConnected));

            var width = ChannelWidth;
            for (var i = receivers.Count - 1; i >= 0; i--)
            {
                var ri = receivers[i];

                var channel = (byte)(ri.InternalChannelSetting != 0 ? 1 : 0);

                do
                {
                    SingleTraceViewControl trace = new SingleTraceViewControl(Filters)
                    {
                        FunctionToEnable = FunctionLevelOnStartup,
                        ForeColor = Color.Blue,
                        BackColor = Color.White,
                        Width = width,
                        Font = new System.Drawing.Font(this.Font.FontFamily, this.Font.Size - 1f, this.Font.Style),
                        Dock = DockStyle.Left,
                        Threshold = ThresholdLevelAtStartup
                    };
                    previousTrace = trace;
                    previousTrace.InitializeControl(Project, this.ReceiverManager);
                    previousTrace.SetChannelSource(ri, channel, 0);
                    previousTrace.ShowTimeZero = this.showTimeZero;
                    previousTrace.ViewSelected += this.TraceView_ViewSelected;
                    previousTrace.MouseDown += TraceView_MouseDown;
                    previousTrace.MouseUp += TraceView_MouseUp;
                    previousTrace.MouseMove += TraceView_MouseMove;
                    this.TraceViewControls.Add(previousTrace);

                    channel--;
                    if (ri.InternalChannelSetting == 1 && channel == 0)
                    {
                        channel--;
                    }
                } while (channel != 255 && ri.InternalChannelSetting != 1);
            }

            tokenSource = new CancellationTokenSource();
            Logger.WriteLog(LogLevelEnum.Info, string.Format("Trig traces for all channels ({0})", this.TraceViewControls.Count));
            this.TrigTraceForAllChannelsAsync(tokenSource.Token).ForgetTaskResultButNotExceptions();

            this.panelLayoutPanelTraces.Controls.AddRange(TraceViewControls.Select(o => o).ToArray());

            this.panelLayoutPanelTraces.ResumeLayout();

            this.Refresh();

            timer1.Interval = 200;
            timer1.Elapsed += this.Timer1_Tick;
            timer1.Start();
#if DEBUG
            Logger.WriteLog(LogLevelEnum.Info, "Trace view load complete");
#endif
        }

        private void TraceView_ViewSelected(object sender, EventArgs e)
        {
            var view = (SingleTraceViewControl)sender;
#if DEBUG
            Logger.WriteLog(LogLevelEnum.Info, "Trace view" + view.Channel.ChannelIndex + " on receiver " + view.Receiver.SerialNumber + "with " + view.Receiver.FirmwareVersion + " selected");
#endif
            UpdateSelectedState(view);
        }

        private void TraceViewControl_Resize(object sender, EventArgs e)
        {
            LayoutRefreshNeeded = true;
        }

        private void PanelLayoutPanelTraces_Scroll(object sender, XtraScrollEventArgs e)
        {
            this.firstChannelIndex = (e.NewValue / ChannelWidth) + (e.NewValue % ChannelWidth == 0 ? 0 : 1);
            this.ScrolledView?.Invoke(sender, new Size(e.NewValue, this.panelLayoutPanelTraces.HorizontalScroll.Maximum - this.panelLayoutPanelTraces.HorizontalScroll.LargeChange + 1));
        }

        private void TraceView_MouseDown(object sender, MouseEventArgs e)
        {
            var tv = (SingleTraceViewControl)sender;
            //if allow drag if:
            //1. Functionality level isn't raw/real
            //2. current tv control doesn't allow zoom
            //3. if not all channels are shown
            if (this.FunctionLevelActive != FunctionEnum.Real &&
                !tv.AllowZoom &&
                this.ChannelsShown < Project.ChannelCountForCurrentSwath)
            {
                this._mouseClickPosition = ((Control)sender).PointToScreen(e.Location);
                this._traceViewDragStartPosition = this.panelLayoutPanelTraces.HorizontalScroll.Value;
            }
        }

        private void TraceView_MouseMove(object sender, MouseEventArgs e)
        {
            if (_traceViewDragStartPosition >= 0 && _mouseClickPosition != Point.Empty)
            {
                var mousePos = ((Control)sender).PointToScreen(e.Location).X;
                mousePos -= this._mouseClickPosition.X;

                var newPosition = _traceViewDragStartPosition - mousePos;

                if (newPosition < 0)
                {
                    newPosition = 0;
                }
                else if (newPosition > this.panelLayoutPanelTraces.HorizontalScroll.Maximum - this.panelLayoutPanelTraces.HorizontalScroll.LargeChange + 1)
                {
                    newPosition = this.panelLayoutPanelTraces.HorizontalScroll.Maximum - this.panelLayoutPanelTraces.HorizontalScroll.LargeChange + 1;
                }
                if (newPosition != this.panelLayoutPanelTraces.HorizontalScroll.Value)
                {
                    this.panelLayoutPanelTraces.HorizontalScroll.Value = newPosition;
                    this.PanelLayoutPanelTraces_Scroll(this.panelLayoutPanelTraces, new XtraScrollEventArgs(ScrollEventType.EndScroll, newPosition));
                }
            }
        }

        private void TraceView_MouseUp(object sender, MouseEventArgs e)
        {
            _mouseClickPosition = Point.Empty;
        }

        private void TraceViewCollectionControl_MouseLeave(object sender, EventArgs e)
        {
            this._traceViewDragStartPosition = -1;
            this._mouseClickPosition = Point.Empty;
        }

        private void TraceViewCollectionControl_MouseDown(object sender, MouseEventArgs e)
        {
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.timer1 = new System.Timers.Timer();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.panelLayoutPanelTraces = new DevExpress.XtraEditors.XtraScrollableControl();
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).BeginInit();
            this.SuspendLayout();
            // 
            // timer1
            // 
            this.timer1.Enabled = true;
            this.timer1.SynchronizingObject = this;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1_RunWorkerCompleted);
            // 
            // panelLayoutPanelTraces
            // 
            this.panelLayoutPanelTraces.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLayoutPanelTraces.Location = new System.Drawing.Point(0, 0);
            this.panelLayoutPanelTraces.Name = "panelLayoutPanelTraces";
            this.panelLayoutPanelTraces.Size = new System.Drawing.Size(928, 683);
            this.panelLayoutPanelTraces.TabIndex = 0;
            this.panelLayoutPanelTraces.Scroll += new DevExpress.XtraEditors.XtraScrollEventHandler(this.PanelLayoutPanelTraces_Scroll);
            // 
            // TraceViewCollectionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.Controls.Add(this.panelLayoutPanelTraces);
            this.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
            this.Name = "TraceViewCollectionControl";
            this.Size = new System.Drawing.Size(928, 683);
            this.Load += new System.EventHandler(this.TraceViewControl_Load);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.TraceViewCollectionControl_MouseDown);
            this.MouseLeave += new System.EventHandler(this.TraceViewCollectionControl_MouseLeave);
            this.Resize += new System.EventHandler(this.TraceViewControl_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.timer1)).EndInit();
            this.ResumeLayout(false);
        }

        private class ChannelInfo
        {
            public IReceiverInfo Receiver;
            public byte InternalChannel;

            public ChannelInfo(IReceiverInfo receiver, byte internalChannel)
            {
                Receiver = receiver;
                InternalChannel = internalChannel;
            }
        }

        public class ReceiverSettings
        {
            public bool AutoStacks;
            public uint Stacks;
            public byte ChannelSettings;
        }
    }
}
