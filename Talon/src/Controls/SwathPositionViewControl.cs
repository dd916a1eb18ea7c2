/*
 * Draws one swath as a horizontal strip. Optional info columns sit on the left, and the plot on
 * the right shows each kept position as a vertical tick placed by its accumulated distance along
 * the swath. LoadData reads the swath's positions into coordinateList, ApplyFilters copies that
 * list into FilterResult and removes points by GPS fix level and minimum spacing, and
 * CreateSwathImage renders FilterResult into the off-screen DirectBitmap Canvas. OnPaint creates
 * the canvas once loading is complete, the size is positive and the control is inside
 * VisibleRangeYdirection, then copies it to the screen; a resize only sets a flag so the next
 * paint rebuilds the image. Clicking the check box toggles the swath's Use flag and raises
 * SwathUseChangedEvent.
 */
using CommonControls;
using QuadaLor.Core;
using RaptorData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using static System.Drawing.Color;

namespace Talon.Controls
{
    public class SwathPositionViewControl : BaseControlForProjectData
    {
        /// <summary>
        /// Holds the list as it stands after filtering; this is what gets plotted and what the
        /// Length and GpsFilter columns report.
        /// </summary>
        private CoordinateTraceInfoListAndProperties? filterResult = null;
        

        /// <summary>
        /// Set by LoadData when pre-processing returns NotSet or Ok, so the caller can show the
        /// text with the severity below instead of treating it as a load failure.
        /// </summary>
        public string? UserMessage;
        public SuccessEnum UserMessageSeverity;

        public CoordinateTraceInfoListAndProperties? FilterResult
        {
            get => filterResult;
            set => filterResult = value;
        }

        /// <summary>
        /// Shared by every instance. When it is null, every control paints. Otherwise a control
        /// without a canvas paints only if its Top..Bottom span overlaps [min, max], which keeps
        /// unseen swaths from allocating bitmaps.
        /// </summary>
        public static int[] VisibleRangeYdirection; // [0] is min and [1] is max (same as in Graphics.VisibleClipBounds)

        private Bitmap? BitmapForDisplay;
        /// <summary>
        /// Stays null until the first paint after loading with a positive size; CreateSwathImage
        /// does nothing while it is null.
        /// </summary>
        private DirectBitmap? Canvas;
        /// <summary>
        /// Recorded each time the Active column is drawn; OnMouseUp hit-tests clicks against it.
        /// </summary>
        private Rectangle CheckBoxRegion;
        private List<ColumnInfo>? Columns;
        private int ColumnYCenterForText;
        public int FrameThickness { get; private set; } = 1;
        /// <summary>
        /// Positions as loaded, before any filter; every ApplyFilters run starts again from this
        /// list, so relaxing a filter brings points back.
        /// </summary>
        private CoordinateTraceInfoListAndProperties? coordinateList;
        private double DistanceFilterMinimumDistance;
        private Color[]? GpsFixLevelColors;
        private bool[]? GpsFixLevelFilter;
        /// <summary>
        /// Pixel height of one GPS fix level row, or of the single tick band for other positioning
        /// systems.
        /// </summary>
        private int MaximumHeightPerGpsFixLevel = 1;
        /// <summary>
        /// Text drawn in red over the plot area on every render once it is set.
        /// </summary>
        private string? MessageToPrintInCanvas;
        /// <summary>
        /// Distance that the full plot width represents. LoadData sets it to the swath's own
        /// length; a larger value compresses the swath to the left and shades the rest gray.
        /// </summary>
        public double PlotDistance { get; set; }
        /// <summary>
        /// Indexed by RefreshPartEnum; only the AllAfterResize slot is read here, by DrawColumns
        /// and OnPaint.
        /// </summary>
        private readonly bool[] RefreshParts = new bool[4];

        public double SwathDistance { get; private set; }
        public int SwathNumber { get; private set; }
        public int SwathPlotWidth => Width - widthForColumns;
        /// <summary>
        /// ApplyFilters sets this to the loaded count, then subtracts the points the distance
        /// filter drops. Example: 100 loaded, GPS filter removes 10, distance filter removes 20, so
        /// this becomes 80 and the GpsFilter column shows 70/80.
        /// </summary>
        private int SwathPointsUnfiltered = 0;
        public event EventHandler<bool>? SwathUseChangedEvent;

        /// <summary>
        /// Sum of column widths plus one; the plot area starts this many pixels from the left.
        /// </summary>
        private int widthForColumns;

        public SwathPositionViewControl()
        {
            // ResizeRedraw invalidates the whole control on resize; with EnableEvents false,
            // OnResize is ignored until EndInitialize.
            ResizeRedraw = true;
            EnableEvents = false;
        }

        /// <summary>
        /// Rebuilds only when the value actually changes. Zero or less disables spacing filtering,
        /// because ApplyFilters checks for &gt; 0.
        /// </summary>
        public void ApplyDistanceFilter(double minimumDistanceBetweenPositions)
        {
            if (DistanceFilterMinimumDistance != minimumDistanceBetweenPositions)
            {
                DistanceFilterMinimumDistance = minimumDistanceBetweenPositions;
                CreateSwathImage(ApplyFilters());
                Invalidate();
            }
        }

        /// <summary>
        /// The array is indexed by GpsFix value; a false entry drops every position with that fix
        /// level. The image is always rebuilt.
        /// </summary>
        public void ApplyGpsLevelFilter(bool[] gpsFixLevelFilter)
        {
            GpsFixLevelFilter = gpsFixLevelFilter;
            CreateSwathImage(ApplyFilters());
            Invalidate();
        }

        /// <summary>
        /// Call after initial setup so that later resizes flag a full redraw.
        /// </summary>
        public void EndInitialize()
        {
            EnableEvents = true;
        }

        /// <summary>
        /// Reads and filters the swath's positions but does not draw; the image is built on a later
        /// flagged paint or by Refresh. It returns null when no position list was produced, with
        /// the reason in error and/or MessageToPrintInCanvas. Row height is computed from the
        /// current Height.
        /// </summary>
        public SwathPlotInfo? LoadData(
            ProjectInfo project, 
            int swathNumber, 
            bool[] gpsFixFilter, 
            Color[] colorsPerLevels, 
            double distanceFilter, 
            out string? error)
        {
            error = null;
            Project = project;
            SwathNumber = swathNumber;
            GpsFixLevelFilter = gpsFixFilter;
            DistanceFilterMinimumDistance = distanceFilter;
            GpsFixLevelColors = colorsPerLevels;
            MaximumHeightPerGpsFixLevel = CalculateHeightPerLevel();
            SwathPointsUnfiltered = 0;

            // Total station swaths get positions generated from the channel data's trace count
            // rather than read from stored coordinates; a time trigger source is not combined.
            if (Project.PositioningSystem == PositioningSystemEnum.TotalStation)
            {
                ChannelData? cd = null;
                if (Project.TriggerSourceType == TriggerSourceEnum.Time)
                {
                    MessageToPrintInCanvas = "Trigger source is time! Swath will not be combined!";
                }
                else
                {
                    // Fills ProjectStatus.ArraySizeAndPosition, whose Width is passed to the
                    // position generator below.
                    project.CalculateArraySizeAndPosition();
                    cd = project.OpenChannelData(swathNumber);

                    if (cd == null)
                        MessageToPrintInCanvas = $"No channel data is found for swath {swathNumber}";
                }
                // A message is set whenever cd stayed null, so reaching the generator implies cd
                // is non-null.
                if (string.IsNullOrEmpty(MessageToPrintInCanvas))
                {
                    FilterResult = coordinateList = CoordinateHelper.CreatePositionsForNoPositionSystem(swathNumber, cd!, 
                        project.ProjectStatus.ArraySizeAndPosition.Width, (uint)cd!.LastTracesNumber, out error);
                    ApplyFilters();
                }
            }
            else
            {
                // Checks the trace time data and may fix it before coordinates are opened; the
                // result decides how error is reported.
                SuccessEnum result = Project.CheckAndFixTraceTimeData(SwathNumber, out error);

                List<CoordinateTraceInfo>? allCt = null;
                switch (result)
                {
                    // NotSet is passed to the caller as an Error-severity UserMessage, and error
                    // is cleared so loading still continues.
                    case SuccessEnum.NotSet:
                        UserMessageSeverity = SuccessEnum.Error;
                        UserMessage = error;
                        error = null;
                        break;
                    // Error leaves error set. Opening is skipped, and the branch at the end keeps
                    // this pre-processing message because the canvas message is already filled.
                    case SuccessEnum.Error:
                        MessageToPrintInCanvas = $"Pre-processing error:{error}";
                        break;
                    // Ok with text becomes an informational UserMessage and does not stop loading.
                    case SuccessEnum.Ok:
                        UserMessageSeverity = result;
                        UserMessage = error;
                        error = null;
                        break;
                    default:
                        break;
                }
                if (string.IsNullOrEmpty(error))
                {
                    allCt = Project.OpenCoordinateAndTraceInfoForSwath(SwathNumber, out _, out error).Cast<CoordinateTraceInfo>().ToList();
                }
                if (string.IsNullOrEmpty(error))
                {
                    // At least two positions are needed to have a distance between them; with
                    // fewer, no list is assigned here.
                    if (allCt != null && allCt.Count > 1)
                    {
                        // A minimum distance of 0 keeps every position in the stored list; spacing
                        // filtering is applied separately in ApplyFilters.
                        FilterResult = coordinateList = CoordinateHelper.CalculatePositionAndTraceDataList(Project.PositioningSystem, allCt, allCt[allCt.Count - 1].TraceNumber, 0, out error, true);
                        ApplyFilters();
                    }
                }
                else
                {
                    // An earlier pre-processing message is not overwritten; otherwise both the
                    // canvas and the caller get the combined text.
                    if (string.IsNullOrEmpty(MessageToPrintInCanvas))
                        MessageToPrintInCanvas = error = $"Couldn't open coordinates for the requested swath ({SwathNumber}). Error:{error}";
                }
            }

            if (coordinateList != null)
            {
                // The swath length is the sum of the unfiltered gaps. PlotDistance is reset to it
                // so the swath fills the plot until a caller widens the scale.
                SwathDistance = coordinateList.DistanceBetweenPositions.Sum();
                PlotDistance = SwathDistance;
                return new SwathPlotInfo()
                {
                    SwathLengthUnfiltered = SwathDistance,
                    PositionsUnfiltered = this.SwathPointsUnfiltered
                };
            }
            else
                return null;
        }

        /// <summary>
        /// Lays columns left to right starting at FrameThickness. Example: widths 20 and 30 with a
        /// frame of 1 give Left values 1 and 21, and widthForColumns becomes 51.
        /// </summary>
        public void SetColumns(List<ColumnInfo>? columns)
        {
            Columns = columns;
            if (columns != null)
            {
                widthForColumns = columns.Select(o => o.Width).Sum() + 1;
                int left = FrameThickness;
                foreach (var ci in columns)
                {
                    ci.Left = left;
                    left += ci.Width;
                }
            }
            else
            {
                widthForColumns = 0;
            }
        }

        /// <summary>
        /// Redraws from the current FilterResult without re-running the filters.
        /// </summary>
        public override void Refresh()
        {
            CreateSwathImage(FilterResult);
            Invalidate();
        }

        /// <summary>
        /// Defers a full rebuild, including text metrics, to the next paint.
        /// </summary>
        public void RefreshAll()
        {
            RefreshParts[(int)RefreshPartEnum.AllAfterResize] = true;
            Invalidate();
        }

        /// <summary>
        /// Works on copies of both lists so coordinateList is never modified; the Use flag is
        /// carried over.
        /// </summary>
        private CoordinateTraceInfoListAndProperties? ApplyFilters()
        {
            FilterResult = null;
            if (coordinateList != null)
            {
                FilterResult = new CoordinateTraceInfoListAndProperties(false)
                {
                    CoordinateTraceList = new(coordinateList.CoordinateTraceList),
                    DistanceBetweenPositions = new(coordinateList.DistanceBetweenPositions),
                    Use = coordinateList.Use
                };
                SwathPointsUnfiltered = FilterResult.CoordinateTraceList.Count;

                // Apply GPS filter
                if (Project.PositioningSystem == PositioningSystemEnum.GPS && GpsFixLevelFilter!.Any(o => !o))
                {
                    try
                    {
                        // Removing point i merges its gap into the preceding one so the distance
                        // between the remaining neighbours is kept. Example: gaps [2,3,4] for
                        // points A,B,C,D; removing B (i=1) gives [5,4]. Removing the first point
                        // drops the first gap; removing the last drops the last gap.
                        for (int i = 0; i < FilterResult.CoordinateTraceList.Count; i++)
                        {
                            if (!GpsFixLevelFilter[FilterResult.CoordinateTraceList[i].GpsFix])
                            {
                                FilterResult.CoordinateTraceList.RemoveAt(i);
                                if (i > 0)
                                {
                                    if (FilterResult.DistanceBetweenPositions.Count > i)
                                    {
                                        FilterResult.DistanceBetweenPositions[i - 1] += FilterResult.DistanceBetweenPositions[i];
                                        FilterResult.DistanceBetweenPositions.RemoveAt(i);
                                    }
                                    else
                                    {
                                        FilterResult.DistanceBetweenPositions.RemoveAt(i - 1);
                                    }
                                }
                                else
                                {
                                    if (FilterResult.DistanceBetweenPositions.Count > 0)
                                        FilterResult.DistanceBetweenPositions.RemoveAt(i);
                                }
                                i--; //continue from same item
                            }
                        }
                    }
                    catch
                    {
                    }
                }

                // Apply distance filter after GPS filter
                if (DistanceFilterMinimumDistance > 0 && FilterResult.CoordinateTraceList.Count > 1)
                {
                    // Count before spacing filtering, used to subtract only the points it removes.
                    int x = FilterResult.CoordinateTraceList.Count;
                    
                    // Replaces FilterResult with a newly computed list in which positions closer
                    // than the minimum distance are thinned out.
                    FilterResult = CoordinateHelper.CalculatePositionAndTraceDataList(Project.PositioningSystem, FilterResult.CoordinateTraceList,
                        FilterResult.CoordinateTraceList[FilterResult.CoordinateTraceList.Count - 1].TraceNumber, DistanceFilterMinimumDistance, out var err, true);
                    SwathPointsUnfiltered -= x - FilterResult.CoordinateTraceList.Count;
                }
            }
            return FilterResult;
        }

        private void CalculateDimensions(Graphics g)
        {
            // Measures one character to get the rendered line height for vertical centring.
            SizeF textSizeF = g.MeasureString("A", Font);//Get real text height
            // Example: Height 40 and text height 14 give a top of 13.
            ColumnYCenterForText = (int)((Height / 2) - (textSizeF.Height / 2));
        }

        /// <summary>
        /// For total station or no positioning, the result is Height minus 10, capped at 90% of
        /// Height; for example 30 gives 20 and 200 gives 180, while a height under 10 uses Height
        /// minus both frames. For GPS, the inner height is split into rows for fix levels 1 through
        /// Length-1; for example Height 42, frame 1 and a filter length of 5 give 10. Any other
        /// system gets 1.
        /// </summary>
        private int CalculateHeightPerLevel()
        {
            switch (Project.PositioningSystem)
            {
                case PositioningSystemEnum.TotalStation:
                case PositioningSystemEnum.None:
                    {
                        int h = Height - 10;//10 is safety and it is the size of the check column
                        if (Height < 10) h = Height - 2 * FrameThickness;
                        else if (h > 0.9 * Height) h = (int)(0.9 * Height);
                        return h;
                    }
                case PositioningSystemEnum.GPS:
                    {
                        return (Height - (FrameThickness * 2)) / (GpsFixLevelFilter!.Length-1);
                    }
                default:
                    break;
            }
            
            return 1;
        }

        private void ClearColumn(ColumnInfo ci, bool keepBitmapLockedAfterClear)
        {
            // Clears the column's interior but leaves the top and bottom frame and the right-hand
            // separator line.
            Canvas!.Clear(new Rectangle(ci.Left, FrameThickness, ci.Width - 1, Height - FrameThickness * 2), null, keepBitmapLockedAfterClear, null);
        }

        /// <summary>
        /// This is a mess :) One param does too many different things.
        /// We use this method to initialize and do resize adjustments (some parts are only recalculated once after resize). 
        /// Or we use it in special situation to update changed columns.
        /// </summary>
        private void DrawColumns(Graphics g, RefreshPartEnum refreshPart = RefreshPartEnum.None)
        {
            int left = FrameThickness;

            // Text centring is recomputed only while the resize flag is set, so
            // ColumnYCenterForText stays 0 until the first flagged paint.
            if (RefreshParts[(int)RefreshPartEnum.AllAfterResize])
            {
                // These items are refreshed only in resize
                CalculateDimensions(g);
            }

            using (SolidBrush myBrush = new SolidBrush(ForeColor))
            {
                foreach (ColumnInfo ci in Columns!)
                {
                    // None redraws every column; other values pick columns through
                    // ShallColumnBeRefreshed.
                    if (refreshPart == RefreshPartEnum.None || ShallColumnBeRefreshed(refreshPart, ci.ColumnType))
                    {
                        switch (ci.ColumnType)
                        {
                            case ColumnTypeEnum.Active:
                                CheckBoxRegion = new Rectangle(new Point(left+2, ColumnYCenterForText), CheckBoxRenderer.GetGlyphSize(g, CheckBoxState.CheckedNormal));
                                // Shows a disabled mixed state when nothing is loaded, otherwise
                                // the swath's Use flag.
                                CheckBoxRenderer.DrawCheckBox(g, CheckBoxRegion.Location, coordinateList == null ? CheckBoxState.MixedDisabled : (coordinateList.Use ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal));
                                break;
                            case ColumnTypeEnum.Number:
                                Canvas!.DrawString(SwathNumber.ToString(), Font, myBrush, new RectangleF(left, ColumnYCenterForText, ci.Width - 1, Height - FrameThickness - ColumnYCenterForText), null, g);
                                break;
                            case ColumnTypeEnum.Length:
                                if (FilterResult != null)
                                {
                                    // Filtered length over unfiltered length in whole units, e.g.
                                    // "812/950".
                                    string text = $"{FilterResult!.DistanceBetweenPositions.Sum():F0}/{SwathDistance:F0}";
                                    Canvas!.DrawString(text, Font, myBrush, new RectangleF(left, ColumnYCenterForText, ci.Width - 1, Height - FrameThickness - ColumnYCenterForText), null, g);
                                }
                                break;
                            case ColumnTypeEnum.GpsFilter:
                                if (FilterResult != null)
                                {
                                    // Points left after both filters over SwathPointsUnfiltered.
                                    string text = $"{FilterResult!.CoordinateTraceList.Count}/{SwathPointsUnfiltered}";
                                    Canvas!.DrawString(text, Font, myBrush, new RectangleF(left, ColumnYCenterForText, ci.Width - 1, Height - FrameThickness - ColumnYCenterForText), null, g);
                                }
                                break;
                        }

                        //Draw line
                        Canvas!.DrawLine(left + ci.Width, FrameThickness, left + ci.Width, Height - FrameThickness * 2, g, null);
                    }
                    // Advances even for skipped columns so later columns keep their positions.
                    left += ci.Width;
                }
            }
        }
        /// <summary>
        /// Creates the image that could be shown (when the image is created it doesn't mean it is visible)
        /// </summary>
        private void CreateSwathImage(CoordinateTraceInfoListAndProperties? coordinateTraces)
        {
            // Until OnPaint has created the canvas, this call changes nothing, not even
            // FilterResult.
            if (Canvas != null)
            {
                // Stored so Refresh and later paints redraw the same list.
                FilterResult = coordinateTraces;

                if (Canvas.Width != Width || Canvas.Height != Height)
                    Canvas.SetSize(Width, Height);
                
                //Clear entire bitmap
                Canvas.Clear(new Rectangle(0, 0, Width, Height));

                Graphics? g = null;
                // One pen is reused and recoloured per tick.
                using (Pen pp = new Pen(Color.White))
                {
                    // The pixels are locked before drawing; DrawColumns and the drawing calls
                    // below work on this locked bitmap.
                    Canvas.AcquireLock();
                    g = Canvas.GetGraphics();
                    try
                    {
                        //Render columns first, so they are behind

                        if (Columns != null)
                            DrawColumns(g);

                        //Draw frame
                        if (FrameThickness > 0)
                            Canvas.DrawRectangle(new(0, 0, Canvas.Width - FrameThickness, Canvas.Height - FrameThickness), true);

                        int y = 0;
                        // Draw on high quality level only
                        if (Project.PositioningSystem == PositioningSystemEnum.GPS)
                        {
                            // Light green band in the row that fix level 4 occupies, since a
                            // tick's row starts at FrameThickness + (fix-1) * row height - 1.
                            y = FrameThickness + 3 * MaximumHeightPerGpsFixLevel - 1;
                            Canvas.FillRectangle(new SolidBrush(LightGreen), new Rectangle(widthForColumns + FrameThickness, y, Canvas.Width - FrameThickness, MaximumHeightPerGpsFixLevel), true);
                        }

                        // The plot scale compresses when PlotDistance exceeds SwathDistance.
                        // Example: 500 px available, swath 100 m, plot 200 m gives ceil(0.5*500) =
                        // 250 px, so 2.5 px per metre and the swath fills half the width.
                        if (coordinateTraces != null && coordinateTraces.CoordinateTraceList.Count > 1)
                        {
                            // First draw available data
                            double widthPerMeter = ((int)Math.Ceiling(SwathDistance / PlotDistance * (Width - widthForColumns - FrameThickness - Padding.Horizontal))) / SwathDistance;
                            double distanceToPosition = 0;
                            int xpositionForPlot = 0;
                            // Without GPS there is one vertically centred green band instead of
                            // per-level rows.
                            if (Project.PositioningSystem != PositioningSystemEnum.GPS)
                            {
                                pp.Color = Green;
                                y = (Height - MaximumHeightPerGpsFixLevel) / 2;
                            }
                            for (int i = 0; i < coordinateTraces.CoordinateTraceList.Count; i++)
                            {
                                // DistanceBetweenPositions[i-1] is the gap between positions i-1
                                // and i, so the sum is the distance from the first position.
                                if (i > 0)
                                    distanceToPosition += coordinateTraces.DistanceBetweenPositions[i - 1];
                                xpositionForPlot = (int)(distanceToPosition * widthPerMeter) + widthForColumns + FrameThickness;
                                //Height changes according to position's "quality"
                                if (Project.PositioningSystem == PositioningSystemEnum.GPS)
                                {
                                    // GPS ticks go in the row for their fix level and are coloured
                                    // by the colour array at that same index.
                                    y = FrameThickness + ((coordinateTraces.CoordinateTraceList[i].GpsFix - 1) * MaximumHeightPerGpsFixLevel) - 1;
                                    pp.Color = GpsFixLevelColors![coordinateTraces.CoordinateTraceList[i].GpsFix];
                                }
                                Canvas.DrawLine(xpositionForPlot, y, xpositionForPlot, y + MaximumHeightPerGpsFixLevel, g, pp);
                            }

                            // The part of the plot beyond the swath's end, up to PlotDistance, is
                            // shaded gray.
                            if (PlotDistance > SwathDistance)
                            {
                                xpositionForPlot = (int)(SwathDistance * widthPerMeter) + widthForColumns + FrameThickness;
                                Rectangle r = new(xpositionForPlot, FrameThickness, Width - xpositionForPlot - FrameThickness, Height - FrameThickness);
                                Canvas.FillRectangle(new SolidBrush(LightGray), r, true);
                            }
                        }
                        else if (string.IsNullOrEmpty(MessageToPrintInCanvas))
                        {
                            using (SolidBrush myBrush = new SolidBrush(ForeColor))
                            {
                                // Tells apart data that was loaded with fewer than two points from
                                // data whose points were all removed by the filters.
                                if (this.coordinateList != null && this.coordinateList.CoordinateTraceList != null && this.coordinateList!.CoordinateTraceList.Count < 2)
                                    Canvas.DrawString($"Data contains too few points", Font, myBrush,
                                        new Rectangle(FrameThickness + widthForColumns, FrameThickness, Width - widthForColumns - FrameThickness * 2, Height - FrameThickness * 2));
                                else
                                    Canvas.DrawString($"No points left after filters have been applied", Font, myBrush,
                                        new Rectangle(FrameThickness + widthForColumns, FrameThickness, Width - widthForColumns - FrameThickness * 2, Height - FrameThickness * 2));
                            }
                        }
                        Canvas.ReleaseLock();
                    }
                    catch (Exception e)
                    {
                        // The exception text is drawn below as a red canvas message.
                        MessageToPrintInCanvas = e.Message;
                    }
                }

                if (!string.IsNullOrEmpty(MessageToPrintInCanvas))
                {
                    SolidBrush blackBrush = new SolidBrush(Color.Red);
                    Canvas.DrawString(MessageToPrintInCanvas, Font, blackBrush, new Rectangle(FrameThickness + widthForColumns, FrameThickness, Width - widthForColumns - FrameThickness * 2, Height - FrameThickness * 2));
                }

                if (g != null)
                    g.Dispose();
            }
        }

        /// <summary>
        /// None returns false, but DrawColumns handles None itself before calling this.
        /// </summary>
        private bool ShallColumnBeRefreshed(RefreshPartEnum refreshPart, ColumnTypeEnum columnType)
        {
            switch (refreshPart)
            {
                case RefreshPartEnum.None:
                    return false;
                case RefreshPartEnum.CheckBoxColumn:
                    return columnType == ColumnTypeEnum.Active;
                default:
                    return true;
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            // Both Use flags are flipped so FilterResult matches the loaded list. Only the check
            // box column is redrawn on the existing canvas instead of rebuilding the image.
            // ClearColumn leaves the bitmap locked for the drawing, and the lock is released after
            // it. The event carries the new state.
            if (Columns != null && CheckBoxRegion.Contains(e.Location) && coordinateList != null)
            {
                coordinateList.Use = !coordinateList.Use;
                FilterResult!.Use = coordinateList.Use;

                ColumnInfo ci = Columns.Where(o => o.ColumnType == ColumnTypeEnum.Active).FirstOrDefault()!;
                ClearColumn(ci, true);
                DrawColumns(Canvas!.GetGraphics(), RefreshPartEnum.CheckBoxColumn);
                Canvas!.ReleaseLock();

                SwathUseChangedEvent?.Invoke(this, coordinateList.Use);
                Invalidate();
            }
        }

        /// <summary>
        /// Once a canvas exists the control always paints. Image creation waits for
        /// LoadEventComplete and the resize flag.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            //As long as we have a small memory footprint for each Swath info we can postpone displaying it till it becomes visible
            if (VisibleRangeYdirection == null || Canvas != null || (Top < VisibleRangeYdirection[1] && Bottom > VisibleRangeYdirection[0]))
            {
                base.OnPaint(e);

                if (LoadEventComplete)
                {
                    if (RefreshParts[(int)RefreshPartEnum.AllAfterResize])
                    {
                        if (Height > 0 && Width > 0)
                        {
                            // Recomputed when it is zero, for example after GPS integer division
                            // with a small Height.
                            if (MaximumHeightPerGpsFixLevel == 0)
                                MaximumHeightPerGpsFixLevel = CalculateHeightPerLevel();

                            if (Canvas == null)
                            {
                                Canvas = new DirectBitmap(Width, Height, PixelFormat.Format24bppRgb);
                                CreateSwathImage(this.FilterResult);
                            }
                            else
                            {
                                Canvas.SetSize(Width, Height);
                                CreateSwathImage(this.FilterResult);
                            }
                        }
                        // Cleared even when the size was zero; the next resize or RefreshAll sets
                        // it again.
                        RefreshParts[(int)RefreshPartEnum.AllAfterResize] = false;
                    }
                }

                if (Canvas != null)
                {
                    // The display bitmap is copied only when the canvas has changes; otherwise the
                    // previous copy is reused.
                    if (Canvas.BitmapDirtyIndex > 0)
                        BitmapForDisplay = Canvas.GetBitmap(BitmapForDisplay);
                    e.Graphics.DrawImage(BitmapForDisplay!, new Point(0, 0));

                    // The gray overlay for an unused swath is painted on screen rather than into
                    // the canvas, so toggling Use needs only Invalidate.
                    if (coordinateList != null && !coordinateList.Use)
                        e.Graphics.FillRectangle(new SolidBrush(LightGray), new RectangleF(widthForColumns, FrameThickness, Width - widthForColumns - FrameThickness, Height - FrameThickness * 2));
                }
            }
        }

        protected override void OnResize(EventArgs e)
        {
            // Before EndInitialize, even the base resize handling is skipped.
            if (EnableEvents)
            {
                base.OnResize(e);

                RefreshParts[(int)RefreshPartEnum.AllAfterResize] = true;
            }
        }

        /// <summary>
        /// Returned by LoadData with the swath length and point count.
        /// </summary>
        public class SwathPlotInfo
        {
            public double SwathLengthUnfiltered;
            public int PositionsUnfiltered;
        }

        public enum RefreshPartEnum
        {
            None,
            AllAfterResize,
            CheckBoxColumn
        }
    }
}
