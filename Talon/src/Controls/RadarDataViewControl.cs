using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using CommonControls;

using QuadaLor.Core;

namespace Talon.Controls
{
    /// <summary>
    /// Radargram of one channel: one pixel column per trace, one pixel row per sample, each sample
    /// coloured by the palette after the filters have been applied. Trace numbers start at 1. While
    /// measuring, the newest traces are shown and the view is redrawn every UpdateInterval ms.
    /// </summary>
    public class RadarDataViewControl : BaseControlForProjectData
    {
        public enum RefreshEnum
        {
            /// <summary>Read the shown traces again.</summary>
            ReloadData,
            /// <summary>Read the traces again only when new ones arrived since the last read.</summary>
            ReloadDataIfRequired,
            /// <summary>The gain and contrast filter changed: redraw the traces.</summary>
            GainAndContrast,
        }

        /// <summary>
        /// Debug lines of all views, written to a file by WriteDebugInfo.
        /// </summary>
        public static readonly List<string> debugList = new List<string>();

        private const int AxisHeight = 16;

        private IChannelData _channelData;
        private IPalette _palette;
        private List<IFilter> _filters;
        private Bitmap _radargram;
        private int _samples;
        private int _verticalOffset;
        private int _lastDrawnTraceCount = -1;
        private bool _newTraces;
        private bool _selected;
        private uint _markedTrace;
        private int _markedSample = -1;
        private int _firstShownTrace = 1;
        private readonly Timer _updateTimer = new Timer();

        /// <summary>
        /// With a trace and sample, true when the left button marked it (first sample), false for
        /// the right button (last sample).
        /// </summary>
        public event Action<uint, int, bool> TraceAndSampleSelected;

        /// <summary>
        /// Raised when the size of the plot changed, so the owner can update its scroll bars.
        /// </summary>
        public event Action PlotSizeChanged;

        public RadarDataViewControl(int samples, int channelIndex)
        {
            _samples = samples;
            ChannelIndex = channelIndex;
            DoubleBuffered = true;
            BackColor = Color.White;
            _updateTimer.Tick += UpdateTimer_Tick;
        }

        public bool ApplyFiltersDuringTraceCollect { get; set; } = true;

        public int ChannelIndex { get; private set; }

        /// <summary>
        /// When false no debug lines are collected for incoming traces.
        /// </summary>
        public bool EnableNewDataEvent { get; set; } = true;

        /// <summary>
        /// Number of the first shown trace minus one.
        /// </summary>
        public int HorizontalScrollPosition { get; set; }

        /// <summary>
        /// When true the next incoming trace is written to the debug list once.
        /// </summary>
        public bool LogFirstIncomingData { get; set; }

        public bool Selected
        {
            get => _selected;
            set
            {
                if (_selected != value)
                {
                    _selected = value;
                    Invalidate();
                }
            }
        }

        public bool ShowTracesDuringCollect { get; set; } = true;

        public uint TraceCountReceived => _channelData == null ? 0u : (uint)Math.Max(0, _channelData.LastTracesNumber);

        /// <summary>
        /// One trace per pixel column.
        /// </summary>
        public int TracesThatCanBeDisplayed => Math.Max(0, ClientSize.Width);

        public int UpdateInterval
        {
            get => _updateTimer?.Interval ?? 200;
            set
            {
                if (value > 0 && _updateTimer != null)
                    _updateTimer.Interval = value;
            }
        }

        public static void WriteDebugInfo(List<string> lines, string fileName)
        {
            File.WriteAllLines(fileName, lines);
        }

        /// <summary>
        /// The height follows the sample count plus the axis strip.
        /// </summary>
        public void AutoSizeDiagram()
        {
            int height = _samples + AxisHeight;
            if (Height != height)
            {
                Height = height;
                PlotSizeChanged?.Invoke();
            }
        }

        public override void CleanUp()
        {
            _updateTimer.Stop();
            SetChannelData(null);
            base.CleanUp();
        }

        public void Clear()
        {
            _radargram?.Dispose();
            _radargram = null;
            _lastDrawnTraceCount = -1;
            _markedSample = -1;
            Invalidate();
        }

        public void InitializeControl(IProject project)
        {
            base.InitializeControl(project);
            SetChannelData(project?.GetChannelData(ChannelIndex));
            _updateTimer.Start();
        }

        /// <summary>
        /// Points the view at another channel of the project, e.g. after another swath was opened,
        /// and draws its stored traces.
        /// </summary>
        public void InitializeNewData(IProject project, int channelIndex)
        {
            base.InitializeControl(project);
            ChannelIndex = channelIndex;
            _samples = (int)project.Samples;
            HorizontalScrollPosition = 0;
            SetChannelData(project.GetChannelData(channelIndex));
            AutoSizeDiagram();
            Clear();
            BuildRadargram();
        }

        public void LoadTraceDataFromProject(IChannelData channelData, bool redraw)
        {
            SetChannelData(channelData);
            _samples = channelData.Samples > 0 ? channelData.Samples : _samples;
            AutoSizeDiagram();
            if (redraw)
            {
                RefreshData(RefreshEnum.ReloadData);
            }
        }

        public void MarkTraceAndSample(uint traceNumber, int sample, bool firstOrLastSample)
        {
            _markedTrace = traceNumber;
            _markedSample = sample;
            Invalidate();
        }

        public void RefreshAxis(bool clearData)
        {
            if (clearData)
            {
                Clear();
            }
            Invalidate();
        }

        public void RefreshData(RefreshEnum refreshType)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => RefreshData(refreshType)));
                return;
            }
            switch (refreshType)
            {
                case RefreshEnum.ReloadDataIfRequired:
                    if (_lastDrawnTraceCount == (int)TraceCountReceived)
                        return;
                    break;
            }
            BuildRadargram();
            Invalidate();
        }

        /// <summary>
        /// traceStart -1 keeps the horizontal position; verticalOffset is in samples.
        /// </summary>
        public void ScrollData(int traceStart, int verticalOffset)
        {
            if (traceStart >= 0)
            {
                HorizontalScrollPosition = traceStart;
                BuildRadargram();
            }
            _verticalOffset = Math.Max(0, verticalOffset);
            Invalidate();
        }

        public void SetFilters(List<IFilter> filters)
        {
            _filters = filters;
        }

        public void SetPaletteManager(IPalette palette)
        {
            _palette = palette;
        }

        private void SetChannelData(IChannelData channelData)
        {
            if (_channelData != null)
            {
                _channelData.TraceAddedEvent -= ChannelData_TraceAddedEvent;
            }
            _channelData = channelData;
            if (_channelData != null)
            {
                _channelData.TraceAddedEvent += ChannelData_TraceAddedEvent;
            }
        }

        private void ChannelData_TraceAddedEvent()
        {
            _newTraces = true;
            if (LogFirstIncomingData && EnableNewDataEvent)
            {
                LogFirstIncomingData = false;
                lock (debugList)
                {
                    debugList.Add($"{DateTime.Now:HH:mm:ss.fff} channel {ChannelIndex}: first trace {TraceCountReceived}");
                }
            }
        }

        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            if (_newTraces && ShowTracesDuringCollect && Visible)
            {
                _newTraces = false;
                BuildRadargram();
                Invalidate();
            }
        }

        /// <summary>
        /// Reads the shown traces, applies the filters and colours them into the bitmap.
        /// </summary>
        private void BuildRadargram()
        {
            int count = (int)TraceCountReceived;
            int width = TracesThatCanBeDisplayed;
            if (_channelData == null || _palette == null || count == 0 || width == 0)
            {
                return;
            }

            bool measuring = Project != null && Project.ProjectStatus.MeasureOngoing;
            // While measuring the newest traces are shown; else the scroll position decides.
            int first = measuring ? Math.Max(1, count - width + 1) : Math.Max(1, Math.Min(HorizontalScrollPosition + 1, count));
            int last = Math.Min(count, first + width - 1);

            var result = _channelData.GetTraces((uint)first, (uint)last);
            if (result == null || result.IsError || result.ReturnValue == null)
            {
                return;
            }
            IList<ITraceData> traces = result.ReturnValue.ToList();
            if (_filters != null && (!measuring || ApplyFiltersDuringTraceCollect))
            {
                foreach (var filter in _filters)
                {
                    traces = filter.ApplyFilter(traces, 0, traces.Count - 1) ?? traces;
                }
            }

            int samples = traces.Count > 0 ? traces.Max(o => o.NumberOfSamples) : 0;
            if (samples == 0)
            {
                return;
            }
            // The colours are collected row by row and copied into the bitmap in one go. The
            // palette gives no alpha byte, so the bitmap format ignores it (as the radargram
            // canvas format Helper.PixelFormat does).
            int[] pixels = new int[traces.Count * samples];
            for (int x = 0; x < traces.Count; x++)
            {
                ITraceData trace = traces[x];
                // 16-bit samples take the palette's short scale, 32-bit ones its int scale.
                bool shortSamples = trace.BitMode == 16;
                for (int y = 0; y < trace.NumberOfSamples; y++)
                {
                    Color colour = shortSamples ? _palette.ApplyPalette((short)trace[y]) : _palette.ApplyPalette(trace[y]);
                    pixels[y * traces.Count + x] = colour.ToArgb();
                }
            }
            var bitmap = new Bitmap(traces.Count, samples, PixelFormat.Format32bppRgb);
            BitmapData data = bitmap.LockBits(new Rectangle(0, 0, traces.Count, samples), ImageLockMode.WriteOnly, PixelFormat.Format32bppRgb);
            for (int y = 0; y < samples; y++)
            {
                Marshal.Copy(pixels, y * traces.Count, data.Scan0 + y * data.Stride, traces.Count);
            }
            bitmap.UnlockBits(data);
            _radargram?.Dispose();
            _radargram = bitmap;
            _firstShownTrace = first;
            _lastDrawnTraceCount = count;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            if (_radargram != null)
            {
                g.DrawImageUnscaled(_radargram, 0, AxisHeight - _verticalOffset);
                if (_markedSample >= 0 && _markedTrace >= _firstShownTrace)
                {
                    int x = (int)_markedTrace - _firstShownTrace;
                    int y = AxisHeight + _markedSample - _verticalOffset;
                    g.DrawLine(Pens.Red, x - 5, y, x + 5, y);
                    g.DrawLine(Pens.Red, x, y - 5, x, y + 5);
                }
            }
            // Axis strip: the channel and the number of the first shown trace.
            g.FillRectangle(SystemBrushes.Control, 0, 0, ClientSize.Width, AxisHeight);
            TextRenderer.DrawText(g, $"Ch {ChannelIndex + 1}   {(_radargram != null ? _firstShownTrace : 0)}", Font,
                new Point(2, 1), ForeColor);
            if (_selected)
            {
                using (var pen = new Pen(SystemColors.Highlight, 2))
                {
                    g.DrawRectangle(pen, 1, 1, ClientSize.Width - 2, ClientSize.Height - 2);
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_radargram == null || e.Y < AxisHeight || e.X >= _radargram.Width)
                return;
            uint traceNumber = (uint)(_firstShownTrace + e.X);
            int sample = e.Y - AxisHeight + _verticalOffset;
            if (sample >= _radargram.Height)
                return;
            bool firstSample = e.Button != MouseButtons.Right;
            MarkTraceAndSample(traceNumber, sample, firstSample);
            TraceAndSampleSelected?.Invoke(traceNumber, sample, firstSample);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (_channelData != null && IsHandleCreated)
            {
                BuildRadargram();
                Invalidate();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _updateTimer.Dispose();
                _radargram?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
