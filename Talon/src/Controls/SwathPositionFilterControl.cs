/*
 * Shows one row per swath, each row a SwathPositionViewControl, under a shared distance scale, and
 * lets the user filter positions by minimum point spacing and, for GPS projects, by fix type.
 * LoadData stores the project and swaths. Once the control has loaded, a background worker builds
 * and loads the views off the UI thread. Its completion handler then fills the fix list, places
 * the views and hides the progress panel. Later edits to the distance box or the fix check boxes
 * go to every view and are raised as events. FilteredPositionsPerSwath collects each view's
 * result.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors;
using DevExpress.Utils;
using System.ComponentModel;
using System.Reflection;
using RaptorData;

using Language = QuadaLor.Language.Resources;
using Core = QuadaLor.Core;

using static QuadaLor.Core.CoreService;

namespace Talon.Controls
{
    public partial class SwathPositionFilterControl : XtraUserControl
    {
        #region Public events and delegates

        #endregion

        #region Private constant list

        /// <summary>
        /// Floor for each swath row's height in pixels, so rows stay readable however many swaths
        /// there are.
        /// </summary>
        const int MinimumHeightForSwath = 64;

        #endregion

        #region Private properties

        /// <summary>
        /// Mouse position, in this control's coordinates, at the last hover or at the last move of
        /// 5 pixels or more; MouseMove compares against it.
        /// </summary>
        Point TooltipMousePosition = Point.Empty;
        private readonly List<SwathPositionViewControl> SwathControlList = new List<SwathPositionViewControl>();
        /// <summary>
        /// Indexed by GPS fix level value: entry i is whether level i passes the filter. Entry 0
        /// has no check box. The array is the one passed to LoadData unless the completion handler
        /// replaces it, so check-box changes write into the caller's array.
        /// </summary>
        public bool[] GpsFixFilter;

        /// <summary>
        /// Left-to-right column layout shared by every swath view and the scale; null until
        /// CreateSwathControls builds it.
        /// </summary>
        List<ColumnInfo> ColumnList;
        /// <summary>
        /// Stays false until the first LoadData finishes, so the distance handler ignores the value
        /// set during setup.
        /// </summary>
        bool EnableEvents;
        PointF GpsAdjustment;
        /// <summary>
        /// Set on resize and cleared by Refresh, which only then recomputes row heights and scale
        /// padding.
        /// </summary>
        bool RepaintNeeded;
        /// <summary>
        /// Indexed like GpsFixFilter; built in the Load handler and read by the views and the
        /// fix-list drawing.
        /// </summary>
        Color[] GpsFixColors;
        bool FormLoaded;
        #endregion

        #region Public events and delegates

        /// <summary>
        /// Raised with the swath number and its new use state after the distance scale has been
        /// updated.
        /// </summary>
        public event Action<int, bool> SwathActiveChanged;

        /// <summary>
        /// Carries the new minimum distance in meters, not in the display unit.
        /// </summary>
        public event EventHandler<double> MinimumDistanceChangedEvent;

        /// <summary>
        /// Carries the fix level value whose check box changed, which is the list index plus one.
        /// </summary>
        public event EventHandler<int> GpsFilterLevelChangedEvent;
        #endregion

        #region Private data

        #endregion

        public SwathPositionFilterControl()
        {
            InitializeComponent();
        }

        #region Public properties
        /// <summary>
        /// Read-only here; it changes only when the adjust dialog returns OK.
        /// </summary>
        public PointF GpsAdjustmentValue { get => GpsAdjustment; }

        /// <summary>
        /// In the display unit shown in the box (meters or feet), not converted to meters.
        /// </summary>
        public double FilterDistance => Convert.ToDouble(spinEditFilterDistance.Value);

        public Dictionary<int, Core.CoordinateTraceInfoListAndProperties> FilteredPositionsPerSwath
        {
            get
            {
                // Keyed by swath number, so two views with the same number would make
                // Dictionary.Add throw. The dictionary is empty until the worker has created the
                // views.
                var data = new Dictionary<int, Core.CoordinateTraceInfoListAndProperties>();
                foreach (var swathcontrol in SwathControlList)
                {
                    data.Add(swathcontrol.SwathNumber, swathcontrol.FilterResult);
                }
                return data;
            }
        }
        #endregion
        #region Private methods
        /// <summary>
        /// Splits the main panel's height below the scale evenly over the swaths, never below the
        /// minimum. Example: 446 − 38 = 408 pixels for 5 swaths gives 81 each; for 10 swaths 40 is
        /// raised to 64.
        /// </summary>
        int HeightPerSwath =>
            SwathList == null || SwathList.Count == 0?
                MinimumHeightForSwath:
                Math.Max(MinimumHeightForSwath, (this.sidePanelMain.ClientSize.Height - distanceScaleControl1.Height) / SwathList.Count);

        #endregion
        #region Public methods

        ProjectInfo Project;
        List<Core.ISwath> SwathList;
        /// <summary>
        /// filterDistance is given in meters and shown converted to the display unit. Only a GPS
        /// project keeps the fix-type panel visible. A project with no positioning system also
        /// loses the distance filter and shows an info text instead.
        /// </summary>
        public void LoadData(ProjectInfo project, List<Core.ISwath> swathList, double filterDistance, bool[] gpsFixFilter)
        {
            if (project.PositioningSystem != Core.PositioningSystemEnum.GPS)
                panelControlTopFilter.Visible = false;

            switch(project.PositioningSystem)
            {
                case Core.PositioningSystemEnum.None:
                    labelControlPositionSystemInfo.Text = $"Combined position templates will be created. Swaths are assumed to be placed parallel to each other, going east to west, all in the same direction";
                    panelControlTotalStationInfo.Visible = true;
                    panelControlDistanceFilter.Visible = false;
                    break;
                case Core.PositioningSystemEnum.TotalStation:
                    labelControlPositionSystemInfo.Text = $"Total station axis orientation is {(project.CoordinateOrientationForTotalStation == Core.CoordinateOrientationForTotalStationEnum.LeftHanded? "left handed":"Right handed")}.";
                    panelControlTotalStationInfo.Visible = true;
                    break;

            }
            // Lets the spin box step by 0.1 in the display unit; the designer limits it to 10.
            spinEditFilterDistance.Properties.IsFloatValue = true;
            spinEditFilterDistance.Properties.Increment =  new decimal(0.1);

            Project = project;
            SwathList = swathList;
            // On the first call EnableEvents is still false, so this assignment does not reach the
            // views or raise MinimumDistanceChangedEvent; on later calls it does.
            spinEditFilterDistance.Value = (decimal)Core.CoreService.ConvertToMeterOrFeetFromMeter(Core.Constants.UnitSystem, filterDistance);
            GpsFixFilter = gpsFixFilter;

            // Started only once; a second LoadData after the views exist does not rebuild them.
            // Before Load, the Load handler starts it instead.
            if (FormLoaded && !backgroundWorker1.IsBusy && SwathControlList.Count == 0)
                backgroundWorker1.RunWorkerAsync();
            EnableEvents = true;
        }

        public bool SaveData(out string error)
        {
            error = null;
            return string.IsNullOrEmpty(error);
        }



        /// <summary>
        /// Always invalidates. After a resize it also resets every row to the current per-swath
        /// height and recomputes the scale's padding. The left edge is the sum of the column widths
        /// plus the first view's frame and left padding. The right edge is the gap between the
        /// first view's right side and the panel's width plus that view's right padding. This lines
        /// the scale's 0 and end marks up with the plot area of the rows.
        /// </summary>
        public override void Refresh()
        {
            Invalidate();
            if (RepaintNeeded)
            {
                RepaintNeeded = false;
                int HeightPerSwath = this.HeightPerSwath;
                foreach (var swath in SwathControlList)
                {
                    swath.Height = HeightPerSwath;
                }
                if (SwathControlList != null && SwathControlList.Count > 0)
                {
                    if (panelSwathControls.Width - SwathControlList[0].Right != distanceScaleControl1.Padding.Right)
                    {
                        distanceScaleControl1.Padding = new Padding(ColumnList.Select(o => o.Width).Sum() + SwathControlList[0].FrameThickness + SwathControlList[0].Padding.Left, 0,
                            panelSwathControls.Width - SwathControlList[0].Right + SwathControlList[0].Padding.Right, 0); 
                        distanceScaleControl1.Invalidate();
                    }
                }
            }
        }

        void ApplyGpsLevelFilter(bool[] gpsFixFilter)
        {
            foreach (var o in SwathControlList)
            {
                o.ApplyGpsLevelFilter(gpsFixFilter);
            };
        }

        /// <summary>
        /// Returns one color per fix level, indexed by the enum value cast from the index. The
        /// Invalid entry and any index not named below keep the default Color. levels is the count
        /// of enum values passed by the Load handler.
        /// </summary>
        Color[] CreateGpsFixColors(int levels)
        {
            Color[] result = new Color[levels];
            for (int i = 0; i < levels; i++)
            {
                switch ((Core.GpsFixLevelsEnum)i)
                {
                    case Core.GpsFixLevelsEnum.Invalid:
                        continue;
                    case Core.GpsFixLevelsEnum.Estimated:
                        result[i] = Color.OrangeRed;
                        continue;
                    case Core.GpsFixLevelsEnum.GpsFix:
                        result[i] = Color.Blue;
                        continue;
                    case Core.GpsFixLevelsEnum.DifferentialGpsFix:
                        result[i] = Color.OrangeRed;
                        continue;
                    case Core.GpsFixLevelsEnum.PpsFix:
                        result[i] = Color.OrangeRed;
                        continue;
                    case Core.GpsFixLevelsEnum.RealTimeKinematic:
                        result[i] = Color.OrangeRed;
                        continue;
                    case Core.GpsFixLevelsEnum.FloatRealTimeKinematic:
                        result[i] = Color.PaleVioletRed;
                        continue;
                    case Core.GpsFixLevelsEnum.ManualInputMode:
                        result[i] = Color.HotPink;
                        continue;
                }
            }
            return result;
        }


        /// <summary>
        /// Runs on the worker thread. It needs both a project and the Load handler's flag; if
        /// SwathList is null it fetches the swaths from the project. Swaths are sorted by number.
        /// The number column is sized to the widest number plus 2 pixels. Then one top-docked view
        /// per swath is created and loaded with the current filters. The longest unfiltered length
        /// among swaths marked for use sets the common plot distance. The largest position count
        /// sizes the GPS column. The views are only collected in SwathControlList here; the
        /// completion handler adds them to the panel.
        /// </summary>
        void CreateSwathControls()
        {
            int nameWidth = 0;
            double swathLength = 0;
            int posCount = 0;
            if (Project != null && FormLoaded)
            {
                if (SwathList == null)
                    SwathList = Project.GetSwaths(-1, false);

                string messages = null;
                if (SwathList != null && SwathList.Count > 0)
                {
                    // Graphics used only to measure text for column widths.
                    var gr = CreateGraphics();
                    SwathList = SwathList.OrderBy(o => o.SwathNumber).ToList();
                    foreach (SwathInfo swath in SwathList)
                    {
                        SizeF textSize = gr.MeasureString(swath.SwathNumber.ToString(), Font);
                        if (Math.Ceiling(textSize.Width) > nameWidth)
                            nameWidth = (int)Math.Ceiling(textSize.Width);
                    }
                    nameWidth += 2;

                    int heightPerSwath = HeightPerSwath;
                    SwathPositionViewControl.SwathPlotInfo swathPlotInfo = null;

                    // The spin box holds the display unit; the views take meters.
                    double distance = Convert.ToDouble(spinEditFilterDistance.Value);
                    distance = ConvertToMeterFromMeterOrFeet(Core.Constants.UnitSystem, distance);

                    foreach (SwathInfo swath in SwathList)
                    {
                        UpdateProgressPanel($"Loading swath {swath.SwathNumber}");
                        SwathPositionViewControl swathView = new SwathPositionViewControl { Dock = DockStyle.Top, Height = heightPerSwath, Padding = new Padding(0, 0, 3, 0) };
                        swathView.SwathUseChangedEvent += SwathControl_SwathUseChangedEvent;
                        SwathControlList.Add(swathView);
                        swathPlotInfo = swathView.LoadData(Project, swath.SwathNumber, GpsFixFilter, GpsFixColors, distance, out _);
                        if (swathPlotInfo != null)
                        {
                            if (swathPlotInfo.SwathLengthUnfiltered > swathLength && swath.Use)
                                swathLength = swathPlotInfo.SwathLengthUnfiltered;
                            if (swathPlotInfo.PositionsUnfiltered > posCount)
                                posCount = swathPlotInfo.PositionsUnfiltered;
                            // Warnings and errors from all swaths are gathered into one message
                            // shown after the loop.
                            if (swathView.UserMessageSeverity != Core.SuccessEnum.Ok)
                                messages += $"{(swathView.UserMessageSeverity == Core.SuccessEnum.Error ? "Error" : "Warning")}: {swathView.UserMessage}\n";
                        }
                    }
                    // Measures the widest expected "filtered/total" text, both parts at the
                    // maximum length; the column is widened further if the header text is wider.
                    string text = $"{swathLength:F0}/{swathLength :F0}";
                    int distanceColumnWidth = (int)(gr.MeasureString(text, Font).Width + 2);
                    var testSize = gr.MeasureString(Language.Length_Text, Font);
                    if (testSize.Width + 2 > distanceColumnWidth)
                        distanceColumnWidth = (int)(testSize.Width + 2);

                    text = $"{posCount}/{posCount}";
                    int postColumnWidth = (int)(gr.MeasureString(text, Font).Width + 2);

                    ColumnList = new List<ColumnInfo>()
                {
                       new ColumnInfo(ColumnTypeEnum.Active, 20, "Sets if a swath will be included"),
                        new ColumnInfo(ColumnTypeEnum.Number, nameWidth, "Swath number"),
                        new ColumnInfo(ColumnTypeEnum.Length, distanceColumnWidth, "Current length with filter applied and total length without filters applied")
                };
                    // The GPS count column exists only for GPS projects, so the other column list
                    // has three entries.
                    if (Project.PositioningSystem == Core.PositioningSystemEnum.GPS)
                        ColumnList.Add(new ColumnInfo(ColumnTypeEnum.GpsFilter, postColumnWidth, "Shows the remaining points after the GPS filters have been applied compared with the total number of available points"));
                    foreach (var swathView in SwathControlList)
                    {
                        swathView.SetColumns(ColumnList);
                        swathView.PlotDistance = swathLength;
                        swathView.Refresh();
                    }
                    distanceScaleControl1.SetColumns(ColumnList);
                }
                if (!string.IsNullOrEmpty(messages))
                    MessageBox.Show(messages, "Swath pre-checks", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            // With no project, no load yet or no swaths, the scale end is 0.
            distanceScaleControl1.DistanceTo = swathLength;
        }

        /// <summary>
        /// Skips level 0, so list item i stands for fix level i + 1; ItemCheck and DrawItem both
        /// rely on this offset. Each item's check state comes from the filter array.
        /// </summary>
        void FillGpsFixList(bool[] fixLevels)
        {
            if (fixLevels != null)
            {
                this.GpsFixFilter = fixLevels;
                var items = fixLevels.Where((o, i) => i != 0).Select((o, i) => new CheckedListBoxItem(o, Helper.GetGpsLevelName((Core.GpsFixLevelsEnum)(i + 1)), o ? CheckState.Checked : CheckState.Unchecked)).ToArray();
                checkedListBoxControlGpsFix.Items.AddRange(items);
            }
            else
                GpsFixFilter = null;

        }


        /// <summary>
        /// Marshals to the UI thread when called from the worker, which is how CreateSwathControls
        /// reports progress.
        /// </summary>
        void UpdateProgressPanel(string text)
        {
            if (progressPanel1.InvokeRequired)
                progressPanel1.BeginInvoke(new Action(() => UpdateProgressPanel(text)));
            else
                progressPanel1.Description = text;
        }

        #endregion

        #region Event handlers


        /// <summary>
        /// Builds the fix colors before the worker starts, since the views read them while loading.
        /// </summary>
        private void FilterControl_Load(object sender, EventArgs e)
        {
            FormLoaded = true;
            var gpsValidFixVals = (int[])Enum.GetValues(typeof(Core.GpsFixLevelsEnum));
            GpsFixColors = CreateGpsFixColors(gpsValidFixVals.Length);
            labelControlMinimumDistance.Text = Language.MinimumDistanceBetweenPoints_Text + " (" + Core.Constants.DistanceUnitStringMeterOrFeet + ")";
            // LoadData does not start the worker before Load, so the load starts here.
            if (Project != null)
                backgroundWorker1.RunWorkerAsync();
        }

        /// <summary>
        /// Writes into the shared filter array, so the same array reaches every view and the
        /// caller.
        /// </summary>
        private void CheckedListBoxControlGpsFix_ItemCheck(object sender, DevExpress.XtraEditors.Controls.ItemCheckEventArgs e)
        {
            GpsFixFilter[e.Index + 1] = e.State == CheckState.Checked;
            ApplyGpsLevelFilter(GpsFixFilter);
            GpsFilterLevelChangedEvent?.Invoke(this, e.Index + 1);
        }



        /// <summary>
        /// Converts the box value from the display unit to meters, refilters every view and raises
        /// the event in meters.
        /// </summary>
        private void TextEditMinimumDistance_EditValueChanged(object sender, EventArgs e)
        {
            if (EnableEvents)
            {
                double distance = Convert.ToDouble(spinEditFilterDistance.Value);
                distance = Core.CoreService.ConvertToMeterFromMeterOrFeet(Core.Constants.UnitSystem, distance);

                foreach (var o in SwathControlList)
                {
                    o.ApplyDistanceFilter(distance);
                }
                MinimumDistanceChangedEvent?.Invoke(this, distance);
            }
        }

        private void SwathPositionFilterControl_Resize(object sender, EventArgs e)
        {
            RepaintNeeded = true;
        }

        /// <summary>
        /// The scale end becomes the longest SwathDistance among views whose result is marked for
        /// use, or 0 if none is. Example: used swaths of 120 and 90 with an unused one of 150 give
        /// 120. The plots and scale are redrawn only when that maximum changes.
        /// </summary>
        private void SwathControl_SwathUseChangedEvent(object sender, bool e)
        {
            var swath = (SwathPositionViewControl)sender;
            double max = (SwathControlList.Where(o => o.FilterResult != null && o.FilterResult.Use).Select(o => o.SwathDistance).DefaultIfEmpty(0).Max());
            if (distanceScaleControl1.DistanceTo != max)
            {
                foreach (var o in SwathControlList)
                {
                    o.PlotDistance = max;
                    o.Refresh();
                }
                distanceScaleControl1.DistanceTo = max;
                distanceScaleControl1.Refresh();
                Invalidate();
            }
            SwathActiveChanged?.Invoke(swath.SwathNumber, e);
        }


        private void BackgroundWorker1_DoWork(object? sender, DoWorkEventArgs? e)
        {
            CreateSwathControls();
        }

        /// <summary>
        /// Runs on the UI thread after CreateSwathControls. A missing filter, or one whose length
        /// does not match the enum, is replaced by one that passes every level whose value is not
        /// 0.
        /// </summary>
        private void BackgroundWorker1_RunWorkerCompleted(object? sender, RunWorkerCompletedEventArgs? e)
        {
            if (ColumnList != null)
            {
                distanceScaleControl1.Padding = new Padding(ColumnList.Select(o => o.Width).Sum(), 0, 3, 0);
            }
            SwathPositionViewControl.VisibleRangeYdirection = new int[] { this.VerticalScroll.Value, this.VerticalScroll.Value + this.Height };
            var gpsValidFixVals = (int[])Enum.GetValues(typeof(Core.GpsFixLevelsEnum));
            if (GpsFixFilter == null || GpsFixFilter.Length != gpsValidFixVals.Length)
                GpsFixFilter = gpsValidFixVals.Select(o => o != 0).ToArray();
            FillGpsFixList(GpsFixFilter);
            this.SuspendLayout();
            // Top-docked controls are laid out starting from the end of the Controls collection,
            // so the list is added reversed to put the lowest swath number at the top.
            var panels = SwathControlList.ToList();
            panels.Reverse();
            panelSwathControls.Controls.AddRange(panels.ToArray());
            ResumeLayout();
            // Each view finishes its setup only once it sits in the panel, before it is redrawn.
            foreach (var o in SwathControlList)
            {
                o.EndInitialize();
                o.RefreshAll();
            }
            Invalidate();
            progressPanel1.Visible = false;
            // RepaintNeeded is still false unless a resize happened, so this call mostly just
            // invalidates.
            Refresh();
        }

        private void CheckedListBoxControlGpsFix_DrawItem(object sender, DevExpress.XtraEditors.ListBoxDrawItemEventArgs e)
        {
            // Fills each item with its fix level's color, index plus one. It then draws a standard
            // check box vertically centered near the left edge and the text 4 pixels past the
            // glyph. Handled stops the list from drawing the item itself.
            var color = new SolidBrush(Color.FromArgb(224, 251, 254));
            string text = (sender as CheckedListBoxControl).GetItemText(e.Index);
            color.Color = GpsFixColors[e.Index + 1];
            e.Cache.FillRectangle(color, e.Bounds);
            int glyphSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal).Height;
            CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - glyphSize) / 2),
                ((e.State & System.Windows.Forms.DrawItemState.Checked) != 0) ?
                    System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal :
                    System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
            var textRect = e.Bounds;
            textRect.X += glyphSize + 4;
            e.Cache.DrawString(text, e.Appearance.Font, new SolidBrush(Color.Black), textRect, e.Appearance.GetStringFormat());
            e.Handled = true;
        }

        /// <summary>
        /// Only the X coordinate is tested. The first column whose right edge is at or beyond the
        /// mouse supplies the hint. Past the last column no hint is shown. Any visible hint is
        /// hidden first so the new text replaces it.
        /// </summary>
        private void DistanceScaleControl1_MouseHover(object sender, EventArgs e)
        {
            if (ColumnList != null)
            {
                Point p = PointToClient(MousePosition);
                TooltipMousePosition = p;
                foreach (var o in ColumnList)
                {
                    if (p.X <= o.Left + o.Width - 1)
                    {
                        if (IsHintVisible(toolTipController1))
                            toolTipController1.HideHint();
                        toolTipController1.ShowHint(o.TooltipText);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// After the mouse moves 5 pixels or more on either axis from the last recorded point, the
        /// hover tracking is reset so MouseHover can fire again for another column.
        /// </summary>
        private void DistanceScaleControl1_MouseMove(object sender, MouseEventArgs e)
        {
            Point p = PointToClient(MousePosition);
            if (Math.Abs(TooltipMousePosition.X - p.X) >= 5 || Math.Abs(TooltipMousePosition.Y - p.Y) >= 5)
            {
                ResetMouseEventArgs();
                TooltipMousePosition = p;
            }
        }

        /// <summary>
        /// Reads the controller's non-public toolWindow field by reflection. The hint counts as
        /// visible only if that window exists, is not disposed and is shown.
        /// </summary>
        bool IsHintVisible(ToolTipController controller)
        {
            var windowToolTip = typeof(ToolTipController).
            GetField("toolWindow", BindingFlags.Instance | BindingFlags.NonPublic).
            GetValue(controller) as DevExpress.Utils.Win.ToolTipControllerBaseWindow;

            return windowToolTip != null && !windowToolTip.IsDisposed && windowToolTip.Visible;
        }

        /// <summary>
        /// The dialog starts from the current adjustment and the project's unit system. Cancel
        /// leaves the value unchanged.
        /// </summary>
        private void SimpleButtonAdjustGpsCenter_Click(object sender, EventArgs e)
        {
            var dialog = new Talon.DialogBoxes.GpsPositionAdjust();
            dialog.LoadData(Core.Constants.UnitSystem, GpsAdjustment.X, GpsAdjustment.Y);
            if (dialog.ShowDialog() == DialogResult.OK)
            {
                GpsAdjustment = dialog.AdjustDistance;
            }
        }

  

        /// <summary>
        /// Keeps the static visible range, shared by all swath views, in step with scrolling.
        /// </summary>
        private void panelSwathControls_Scroll(object sender, XtraScrollEventArgs e)
        {
            // The scrolling panel moves its views, so their Top is already relative to the visible
            // area and the range starts at this control's own (unscrolled) offset.
            SwathPositionViewControl.VisibleRangeYdirection = new int[] { this.VerticalScroll.Value, this.VerticalScroll.Value + this.Height };
        }
        #endregion
    }

}
