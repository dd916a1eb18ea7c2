using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using QuadaLor.Core;

namespace CommonControls
{
    /// <summary>
    /// Draws one trace of one channel, samples downwards and amplitude sideways. The trace is
    /// either the last one the receiver sent (live data, after a trigger pulse) or a stored
    /// trace picked by its number. Depending on FunctionToEnable the view also shows the
    /// threshold and first arrival, lets the user move time zero, or marks samples and zooms.
    /// </summary>
    public class SingleTraceViewControl : BaseControlForProjectData
    {
        #region Constants
        /// <summary>
        /// From this firmware on the pulse is triggered with the new command structure, as in the
        /// trace view collection.
        /// </summary>
        private const uint FirmwareForTriggerPulseNewStructure = 1344274723;

        /// <summary>
        /// Number of earlier traces kept for the overlay.
        /// </summary>
        private const int OverlayTraceCount = 5;
        #endregion

        #region Variables
        private readonly object lockTrace = new object();
        private readonly List<IFilter> Filters;
        private readonly List<int[]> overlayTraces = new List<int[]>();
        private TraceHelperService traceHelper = new TraceHelperService();
        private int[] samples;
        private double? calibrationValue;
        private FunctionEnum functionToEnable = FunctionEnum.Adjust;
        private SelectedModeEnum selectedMode = SelectedModeEnum.NotSelected;
        private int plotAreaHeight;
        private uint traceNumber;
        private int markedBeginSample = -1;
        private int markedEndSample = -1;
        private Point mouseDownPosition = Point.Empty;
        private Rectangle rubberBand = Rectangle.Empty;
        private int adjustStartSample = -1;
        private PointF zoomLevel = new PointF(1, 1);
        private float firstVisibleSample;
        private float amplitudeCentre;
        private IContainer components;
        #endregion

        #region Constructor
        public SingleTraceViewControl()
            : this(null)
        {
        }

        /// <summary>
        /// The filters are applied in order to every trace shown, except in FunctionEnum.Real.
        /// </summary>
        public SingleTraceViewControl(List<IFilter> filters)
        {
            Filters = filters;
            InitializeComponent();
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
        }
        #endregion

        #region Enums and nested types
        /// <summary>
        /// What the view offers besides showing the trace.
        /// </summary>
        public enum FunctionEnum
        {
            /// <summary>
            /// Dragging up or down moves time zero of the channel. The default (0).
            /// </summary>
            Adjust,

            /// <summary>
            /// Shows the threshold and the first arrival found with it.
            /// </summary>
            Transform,

            /// <summary>
            /// The raw trace, no filters and no mouse functions.
            /// </summary>
            Real,

            /// <summary>
            /// Shows the filtered trace only; the mouse selects the view.
            /// </summary>
            NonExclusive,

            /// <summary>
            /// For the HF test: clicks mark samples and report them.
            /// </summary>
            FocusPulse
        }

        /// <summary>
        /// Half selected: another view of the same receiver is selected.
        /// </summary>
        public enum SelectedModeEnum
        {
            NotSelected,
            Selected,
            HalfSelected
        }

        /// <summary>
        /// The directions a rubber band zoom changes.
        /// </summary>
        public class ZoomPropertiesInfo
        {
            public bool ZoomHorizontal { get; set; } = true;

            public bool ZoomVertical { get; set; } = true;
        }
        #endregion

        #region Events
        /// <summary>
        /// The user clicked the view.
        /// </summary>
        public event EventHandler ViewSelected;

        /// <summary>
        /// A sample was marked: trace number, sample index, true for the begin marker (left
        /// button) and false for the end marker (right button).
        /// </summary>
        public event Action<uint, int, bool> TraceAndSampleSelected;
        #endregion

        #region Public Properties
        /// <summary>
        /// Only the SingleTraceViewEvents flag matters: with it, trace fetches and triggers are
        /// logged.
        /// </summary>
        public static DebugLoggingLevelsEnum DebugLogLevel { get; set; } = DebugLoggingLevelsEnum.None;

        [DefaultValue(false)]
        public bool AllowZoom { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IChannelData Channel { get; private set; }

        /// <summary>
        /// Project channel index of the channel shown, -1 when none.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int ChannelIndex { get; private set; } = -1;

        /// <summary>
        /// Sample of the first arrival, found with Threshold; 0 when none is found.
        /// </summary>
        public ushort FirstArrivalSample { get; set; }

        public FunctionEnum FunctionToEnable
        {
            get => functionToEnable;
            set
            {
                if (functionToEnable != value)
                {
                    functionToEnable = value;
                    FetchAndPrintTrace();
                }
            }
        }

        [Browsable(false)]
        public bool HasValidTrace { get; private set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public byte InternalChannel { get; private set; }

        /// <summary>
        /// True: the last trace the receiver sent; false: the stored trace TraceNumber.
        /// </summary>
        public bool LiveData { get; set; }

        /// <summary>
        /// Finds the first arrival for every trace shown, not only in FunctionEnum.Transform.
        /// </summary>
        public bool MeasurePeakAutomatically { get; set; }

        /// <summary>
        /// Shown across the view instead of the trace, e.g. an error; null for none.
        /// </summary>
        public string MessageText { get; set; }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IReceiverInfo Receiver { get; private set; }

        /// <summary>
        /// Samples time zero is being moved by while the user drags in FunctionEnum.Adjust.
        /// </summary>
        public int SamplesToAdjust { get; set; }

        public SelectedModeEnum SelectedMode
        {
            get => selectedMode;
            set
            {
                if (selectedMode != value)
                {
                    selectedMode = value;
                    RefreshView();
                }
            }
        }

        public bool ShowLinesEachRunInterval { get; set; }

        public bool ShowReferenceLine { get; set; }

        public bool ShowSampleMarker { get; set; } = true;

        public bool ShowTimeZero { get; set; }

        /// <summary>
        /// Amplitude from which a sample counts as the first arrival.
        /// </summary>
        public int Threshold { get; set; }

        /// <summary>
        /// Number of the stored trace shown; changing it shows that trace unless live data is
        /// shown. Trace numbers start at 1; 0 means the last stored trace.
        /// </summary>
        public uint TraceNumber
        {
            get => traceNumber;
            set
            {
                if (traceNumber != value)
                {
                    traceNumber = value;
                    if (!LiveData && Channel != null)
                    {
                        FetchAndPrintTrace(value);
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the last traces drawn behind the current one.
        /// </summary>
        public bool TraceOverlay
        {
            get => overlayEnabled;
            set
            {
                overlayEnabled = value;
                lock (lockTrace)
                {
                    overlayTraces.Clear();
                }
                RefreshView();
            }
        }
        private bool overlayEnabled;

        /// <summary>
        /// Zoom factors: X for the amplitude, Y for the samples; (1, 1) shows the whole trace.
        /// </summary>
        public PointF ZoomLevel
        {
            get => zoomLevel;
            set
            {
                zoomLevel = new PointF(Math.Max(1f, value.X), Math.Max(1f, value.Y));
                if (zoomLevel.X == 1f)
                {
                    amplitudeCentre = 0;
                }
                if (zoomLevel.Y == 1f)
                {
                    firstVisibleSample = 0;
                }
                RefreshView();
            }
        }

        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ZoomPropertiesInfo ZoomProperties { get; } = new ZoomPropertiesInfo();
        #endregion

        #region Public Methods
        public override void CleanUp()
        {
            base.CleanUp();
            lock (lockTrace)
            {
                samples = null;
                overlayTraces.Clear();
            }
            HasValidTrace = false;
        }

        /// <summary>
        /// Moves time zero of the channel to the first arrival found with the threshold, through
        /// the receiver manager; with refresh a new trace is triggered afterwards.
        /// </summary>
        public ResultStatus AutomaticZeroLevelAdjustment(int threshold, ushort samplesBeforeFirstArrival, bool refresh)
        {
            if (Channel == null || ReceiverManager == null)
            {
                return new ResultStatus((int)ErrorCodesCommonEnum.GenericError, Resources.Error_NoChannelDataExist_Text);
            }

            Threshold = threshold;
            var result = ReceiverManager.ZeroLevelAdjustment(Channel, threshold, samplesBeforeFirstArrival);
            MessageText = result.IsError ? result.Error : null;
            if (refresh)
            {
                FetchAndPrintTrace(LiveData);
            }
            return result;
        }

        public void ClearCalibrationValue()
        {
            calibrationValue = null;
            RefreshView();
        }

        /// <summary>
        /// Shows the current trace again: the last received one with live data, otherwise the
        /// stored trace TraceNumber. With triggerPulseFirst and live data a pulse is triggered
        /// first.
        /// </summary>
        public void FetchAndPrintTrace(bool triggerPulseFirst = false)
        {
            if (LiveData)
            {
                if (triggerPulseFirst)
                {
                    TriggerPulse();
                    return;
                }
                LogEvent("Fetch last received trace");
                ShowTrace(Channel?.LastReceivedTrace);
            }
            else
            {
                FetchAndPrintTrace(traceNumber);
            }
        }

        /// <summary>
        /// Shows a stored trace; 0 means the last stored trace.
        /// </summary>
        public void FetchAndPrintTrace(uint traceNumber)
        {
            this.traceNumber = traceNumber;
            if (Channel == null)
            {
                ShowTrace(null);
                return;
            }

            uint number = traceNumber > 0 ? traceNumber : (uint)Math.Max(Channel.LastTracesNumber, 0);
            LogEvent($"Fetch trace {number}");
            var result = traceHelper.GetTrace(Channel, number);
            MessageText = result.IsError ? result.Error : null;
            ShowTrace(result.ReturnValue);
        }

        /// <summary>
        /// Marks a sample with the begin (first) or end marker.
        /// </summary>
        public void MarkSample(int sample, bool firstOrLastMarker)
        {
            if (firstOrLastMarker)
                markedBeginSample = sample;
            else
                markedEndSample = sample;
            RefreshView();
        }

        /// <summary>
        /// Shows live data of an internal channel of the receiver; a plot height of 0 uses the
        /// whole control.
        /// </summary>
        public void SetChannelSource(IReceiverInfo receiver, byte internalChannel, int plotAreaHeight)
        {
            SetChannel(receiver?.GetChannelData(internalChannel), receiver, internalChannel,
                receiver != null ? receiver.GetChannelIndex(internalChannel) : -1);
            LiveData = true;
            SetPlotAreaHeight(plotAreaHeight);
        }

        /// <summary>
        /// Shows stored traces of a project channel, starting with the given trace (0 for the
        /// last one).
        /// </summary>
        public void SetChannelSource(int channelIndex, uint traceNumber, int plotAreaHeight)
        {
            var channel = Project?.GetChannelData(channelIndex);
            var receiver = channel?.Receiver;
            SetChannel(channel, receiver, receiver != null && receiver.DoesContainChannelIndex(channelIndex) ? receiver.GetInternalChannel(channelIndex) : (byte)0, channelIndex);
            LiveData = false;
            SetPlotAreaHeight(plotAreaHeight);
            FetchAndPrintTrace(traceNumber);
        }

        /// <summary>
        /// Height of the area the trace is drawn in; 0 or more than the control uses the whole
        /// control.
        /// </summary>
        public void SetPlotAreaHeight(int height)
        {
            plotAreaHeight = height;
            RefreshView();
        }

        public void SetTraceHelper(TraceHelperService helper)
        {
            traceHelper = helper ?? new TraceHelperService();
        }

        /// <summary>
        /// Asks the receiver for one trace and shows it once it has arrived.
        /// </summary>
        public void TriggerPulse()
        {
            if (Receiver == null || ReceiverManager == null)
            {
                MessageText = Resources.Error_NoReceiverAssignedToView_Text;
                RefreshView();
                return;
            }

            LogEvent("Trigger pulse");
            ResultStatus result;
            if (Receiver.FirmwareVersion >= FirmwareForTriggerPulseNewStructure)
            {
                result = ReceiverManager.TriggerPulseNewStructure(Receiver, true);
            }
            else
            {
                result = ReceiverManager.TriggerPulseOldStructure(Receiver, InternalChannel, true, out _);
            }

            if (result.IsError)
            {
                MessageText = result.Error;
                RefreshView();
                return;
            }

            MessageText = null;
            ShowTrace(Channel?.LastReceivedTrace);
        }
        #endregion

        #region Private Methods
        private void SetChannel(IChannelData channel, IReceiverInfo receiver, byte internalChannel, int channelIndex)
        {
            if (Channel != null)
            {
                Channel.TraceAddedEvent -= Channel_TraceAddedEvent;
            }

            Channel = channel;
            Receiver = receiver;
            InternalChannel = internalChannel;
            ChannelIndex = channelIndex;
            HasValidTrace = false;
            lock (lockTrace)
            {
                samples = null;
                overlayTraces.Clear();
            }

            if (Channel != null)
            {
                Channel.TraceAddedEvent += Channel_TraceAddedEvent;
            }
            MessageText = Channel == null ? Resources.Error_NoChannelDataExist_Text : null;
        }

        private void Channel_TraceAddedEvent()
        {
            if (LiveData)
            {
                ShowTrace(Channel?.LastReceivedTrace);
            }
        }

        private void ShowTrace(ITraceData trace)
        {
            if (trace == null || trace.NumberOfSamples == 0)
            {
                RefreshView();
                return;
            }

            ITraceData toShow = trace;
            if (functionToEnable != FunctionEnum.Real && Filters != null)
            {
                foreach (var filter in Filters)
                {
                    toShow = filter.ApplyFilter(new List<ITraceData> { toShow }, 0, 0)[0];
                }
            }

            var values = new int[toShow.NumberOfSamples];
            for (int i = 0; i < values.Length; i++)
            {
                values[i] = toShow[i];
            }

            if ((MeasurePeakAutomatically || functionToEnable == FunctionEnum.Transform) && Threshold != 0)
            {
                FirstArrivalSample = toShow.CalculateFirstArrivalPeak(Threshold);
            }

            if (functionToEnable == FunctionEnum.FocusPulse && Receiver != null)
            {
                calibrationValue = traceHelper.CalculateCalibrationValue(toShow, Receiver.Runs);
            }

            lock (lockTrace)
            {
                if (overlayEnabled && samples != null)
                {
                    overlayTraces.Add(samples);
                    if (overlayTraces.Count > OverlayTraceCount)
                    {
                        overlayTraces.RemoveAt(0);
                    }
                }
                samples = values;
            }
            HasValidTrace = true;
            RefreshView();
        }

        private void RefreshView()
        {
            if (InvokeRequired)
            {
                if (IsHandleCreated)
                {
                    BeginInvoke(new Action(RefreshView));
                }
                return;
            }
            Invalidate();
        }

        private void LogEvent(string text)
        {
            if ((DebugLogLevel & DebugLoggingLevelsEnum.SingleTraceViewEvents) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Single trace view {Receiver?.Name} channel {InternalChannel}: {text}");
            }
        }

        private int HeaderHeight => 2 * Font.Height + 4;

        /// <summary>
        /// The rectangle the trace is drawn in.
        /// </summary>
        private Rectangle PlotArea
        {
            get
            {
                int height = ClientSize.Height;
                if (plotAreaHeight > 0 && plotAreaHeight < height)
                {
                    height = plotAreaHeight;
                }
                return new Rectangle(4, HeaderHeight, Math.Max(1, ClientSize.Width - 8), Math.Max(1, height - HeaderHeight - 4));
            }
        }

        private float VisibleSamples(int count) => count / zoomLevel.Y;

        private float AmplitudeHalfRange(int[] values)
        {
            int max = 1;
            foreach (var v in values)
            {
                max = Math.Max(max, Math.Abs(v));
            }
            return Math.Max(Math.Abs(Threshold) * 1.1f, max) / zoomLevel.X;
        }

        private float SampleToY(float sample, int count, Rectangle plot)
            => plot.Top + (sample - firstVisibleSample) * plot.Height / VisibleSamples(count);

        private float YToSample(int y, int count, Rectangle plot)
            => firstVisibleSample + (y - plot.Top) * VisibleSamples(count) / plot.Height;

        private float ValueToX(float value, float halfRange, Rectangle plot)
            => plot.Left + plot.Width / 2f + (value - amplitudeCentre) * (plot.Width / 2f) / halfRange;

        private float XToValue(int x, float halfRange, Rectangle plot)
            => amplitudeCentre + (x - plot.Left - plot.Width / 2f) * halfRange / (plot.Width / 2f);

        private void DrawTrace(Graphics g, Pen pen, int[] values, float halfRange, Rectangle plot)
        {
            if (values.Length < 2)
                return;
            var points = new PointF[values.Length];
            for (int i = 0; i < values.Length; i++)
            {
                points[i] = new PointF(ValueToX(values[i], halfRange, plot), SampleToY(i, values.Length, plot));
            }
            g.DrawLines(pen, points);
        }

        private void DrawSampleLine(Graphics g, Pen pen, float sample, int count, Rectangle plot)
        {
            float y = SampleToY(sample, count, plot);
            if (y >= plot.Top && y <= plot.Bottom)
            {
                g.DrawLine(pen, plot.Left, y, plot.Right, y);
            }
        }

        private void DrawValueLine(Graphics g, Pen pen, float value, float halfRange, Rectangle plot)
        {
            float x = ValueToX(value, halfRange, plot);
            if (x >= plot.Left && x <= plot.Right)
            {
                g.DrawLine(pen, x, plot.Top, x, plot.Bottom);
            }
        }

        private string HeaderText()
        {
            string line1 = Receiver != null ? $"{Receiver.Name} {Resources.Channel_Text} {InternalChannel}" : Channel?.ChannelName ?? string.Empty;
            string line2 = LiveData ? string.Empty : $"{Resources.Trace_Text} {traceNumber}";
            if (calibrationValue.HasValue)
            {
                line2 += $" {Resources.CalibrationValue_Text} {calibrationValue.Value:F2}";
            }
            return line1 + Environment.NewLine + line2.Trim();
        }
        #endregion

        #region Event handlers
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            g.Clear(BackColor);
            var plot = PlotArea;

            using (var textBrush = new SolidBrush(ForeColor))
            {
                g.DrawString(HeaderText(), Font, textBrush, 4, 2);
            }

            int[] values;
            List<int[]> overlay;
            lock (lockTrace)
            {
                values = samples;
                overlay = overlayTraces.ToList();
            }

            if (values != null && values.Length > 1)
            {
                float halfRange = AmplitudeHalfRange(values);
                var state = g.Save();
                g.SetClip(plot);
                g.SmoothingMode = SmoothingMode.AntiAlias;

                using (var overlayPen = new Pen(Color.LightGray))
                {
                    foreach (var old in overlay)
                    {
                        DrawTrace(g, overlayPen, old, halfRange, plot);
                    }
                }

                if (ShowReferenceLine)
                {
                    using (var pen = new Pen(Color.Gray) { DashStyle = DashStyle.Dash })
                        DrawValueLine(g, pen, 0, halfRange, plot);
                }

                if (ShowLinesEachRunInterval && Receiver != null && Receiver.Runs > 1)
                {
                    int samplesPerRun = values.Length / Receiver.Runs;
                    using (var pen = new Pen(Color.Silver) { DashStyle = DashStyle.Dot })
                    {
                        for (int run = 1; run < Receiver.Runs && samplesPerRun > 0; run++)
                            DrawSampleLine(g, pen, run * samplesPerRun, values.Length, plot);
                    }
                }

                if (functionToEnable == FunctionEnum.Transform && Threshold != 0)
                {
                    using (var pen = new Pen(Color.Orange) { DashStyle = DashStyle.Dash })
                    {
                        DrawValueLine(g, pen, Threshold, halfRange, plot);
                        DrawValueLine(g, pen, -Threshold, halfRange, plot);
                    }
                }

                if ((functionToEnable == FunctionEnum.Transform || MeasurePeakAutomatically) && FirstArrivalSample > 0)
                {
                    using (var pen = new Pen(Color.Red, 2))
                        DrawSampleLine(g, pen, FirstArrivalSample, values.Length, plot);
                }

                if (ShowTimeZero && Channel != null)
                {
                    using (var pen = new Pen(Color.Green, 2))
                        DrawSampleLine(g, pen, Channel.ZeroLevel + SamplesToAdjust, values.Length, plot);
                }

                if (ShowSampleMarker)
                {
                    using (var pen = new Pen(Color.Magenta))
                    {
                        if (markedBeginSample >= 0)
                            DrawSampleLine(g, pen, markedBeginSample, values.Length, plot);
                        if (markedEndSample >= 0)
                            DrawSampleLine(g, pen, markedEndSample, values.Length, plot);
                    }
                }

                using (var tracePen = new Pen(ForeColor))
                {
                    DrawTrace(g, tracePen, values, halfRange, plot);
                }
                g.Restore(state);
            }

            if (!string.IsNullOrEmpty(MessageText))
            {
                using (var brush = new SolidBrush(Color.Red))
                using (var format = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center })
                {
                    g.DrawString(MessageText, Font, brush, plot, format);
                }
            }

            if (!rubberBand.IsEmpty)
            {
                using (var pen = new Pen(Color.DimGray) { DashStyle = DashStyle.Dash })
                    g.DrawRectangle(pen, rubberBand);
            }

            if (selectedMode != SelectedModeEnum.NotSelected)
            {
                using (var pen = new Pen(SystemColors.Highlight, selectedMode == SelectedModeEnum.Selected ? 3 : 1))
                {
                    if (selectedMode == SelectedModeEnum.HalfSelected)
                        pen.DashStyle = DashStyle.Dash;
                    g.DrawRectangle(pen, 1, 1, ClientSize.Width - 3, ClientSize.Height - 3);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            ViewSelected?.Invoke(this, EventArgs.Empty);

            int[] values = samples;
            var plot = PlotArea;
            if (values == null || !plot.Contains(e.Location))
                return;

            int sample = (int)Math.Round(YToSample(e.Y, values.Length, plot));
            sample = Math.Max(0, Math.Min(values.Length - 1, sample));
            switch (functionToEnable)
            {
                case FunctionEnum.Adjust:
                    adjustStartSample = sample;
                    break;
                case FunctionEnum.FocusPulse:
                    if (ShowSampleMarker && !AllowZoom)
                    {
                        bool begin = e.Button != MouseButtons.Right;
                        MarkSample(sample, begin);
                        TraceAndSampleSelected?.Invoke(traceNumber, sample, begin);
                    }
                    break;
            }

            if (AllowZoom && e.Button == MouseButtons.Left)
            {
                mouseDownPosition = e.Location;
            }
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            int[] values = samples;
            if (values == null)
                return;
            var plot = PlotArea;

            if (adjustStartSample >= 0 && e.Button == MouseButtons.Left)
            {
                SamplesToAdjust = (int)Math.Round(YToSample(e.Y, values.Length, plot)) - adjustStartSample;
                RefreshView();
            }
            else if (mouseDownPosition != Point.Empty && e.Button == MouseButtons.Left)
            {
                rubberBand = Rectangle.FromLTRB(Math.Min(mouseDownPosition.X, e.X), Math.Min(mouseDownPosition.Y, e.Y),
                    Math.Max(mouseDownPosition.X, e.X), Math.Max(mouseDownPosition.Y, e.Y));
                RefreshView();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            int[] values = samples;
            var plot = PlotArea;

            if (adjustStartSample >= 0)
            {
                // Time zero of the channel moves by the dragged samples, kept inside the trace.
                if (SamplesToAdjust != 0 && Channel != null && values != null)
                {
                    Channel.ZeroLevel = (ushort)Math.Max(0, Math.Min(values.Length - 1, Channel.ZeroLevel + SamplesToAdjust));
                    Dirty = true;
                }
                SamplesToAdjust = 0;
                adjustStartSample = -1;
                RefreshView();
            }

            if (!rubberBand.IsEmpty && values != null && rubberBand.Width > 2 && rubberBand.Height > 2)
            {
                // The band becomes the visible part: samples from its top to its bottom, amplitude
                // from its left to its right, for the directions that may zoom.
                float halfRange = AmplitudeHalfRange(values);
                float fullHalfRange = halfRange * zoomLevel.X;
                var newZoom = zoomLevel;
                if (ZoomProperties.ZoomVertical)
                {
                    float top = YToSample(rubberBand.Top, values.Length, plot);
                    float bottom = YToSample(rubberBand.Bottom, values.Length, plot);
                    newZoom.Y = Math.Max(1f, values.Length / Math.Max(1f, bottom - top));
                    firstVisibleSample = Math.Max(0, top);
                }
                if (ZoomProperties.ZoomHorizontal)
                {
                    float left = XToValue(rubberBand.Left, halfRange, plot);
                    float right = XToValue(rubberBand.Right, halfRange, plot);
                    newZoom.X = Math.Max(1f, 2 * fullHalfRange / Math.Max(1f, right - left));
                    amplitudeCentre = (left + right) / 2;
                }
                zoomLevel = newZoom;
            }
            rubberBand = Rectangle.Empty;
            mouseDownPosition = Point.Empty;
            RefreshView();
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (Channel != null)
                {
                    Channel.TraceAddedEvent -= Channel_TraceAddedEvent;
                }
                components?.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // SingleTraceViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "SingleTraceViewControl";
            this.Size = new System.Drawing.Size(140, 400);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
