/*
 * Shows one radar view per displayed channel side by side in a scrollable panel, under a channel
 * selector and above a shared horizontal trace scrollbar. Changes in the selector and resizes of
 * the control both go through CreateOrUpdateChannelControls, which trims, creates or re-points
 * views. RefreshView lets outside code reload data, clear traces, realign scrollbars or prepare
 * for a measurement. Every view gets the same Filters list, and a GainAndContrastFilter in it
 * receives the three cached gain and contrast levels. The first view sets the scrollbar ranges,
 * and each scrollbar moves all views together. The Load handler fills ChannelIndexesToDisplay,
 * which the refresh, resize and gain paths later read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using CommonControls;
using System.Windows.Forms;
using QuadaLor.Core;
using Talon.Properties;

namespace Talon.Controls
{
    using System.ComponentModel;

    /// <summary>
    /// Project, SetDelayedResizeBehaviour and the ResizeDelayedEvent hook come from
    /// BaseControlForProjectData; every project-dependent path here checks Project or assumes it
    /// was set by InitializeControl.
    /// </summary>
    public class ChannelViewControl : BaseControlForProjectData
    {
        /// <summary>
        /// Each value has its own case in the RefreshView switch.
        /// </summary>
        public enum RefreshEnum
        {
            ReloadRadarData,
            RefreshExistingRadarData,
            RefreshSelector,
            RefreshScrollBar,
            NumberOfChannels,
            PrepareForMeasure,
            ClearTracesInView,
        }

        /// <summary>
        /// Raised by SelectChannel with the chosen channel index, after each view's Selected flag
        /// has been updated.
        /// </summary>
        public event Action<int> ChannelSelected;
        /// <summary>
        /// Kept here so views created later in CreateOrUpdateChannelControls start with the same
        /// setting as the views that already exist.
        /// </summary>
        private bool applyFiltersDuringTraceCollect = true;
        /// <summary>
        /// How many views CreateOrUpdateChannelControls keeps; it also divides the client width
        /// into equal slots.
        /// </summary>
        private int numberOfChannelsToShow = 1;

        private int NumberOfChannelsToShow
        {
            get { return numberOfChannelsToShow; }
            set
            {
                // Visible views are cleared before the range check, so they are emptied even when
                // the new value is rejected or equals the current one.
                if (channelViews != null)
                {
                    for (int i = 0; i < numberOfChannelsToShow && i < channelViews.Count; i++)
                    {
                        channelViews[i].Clear();
                    }
                }
                // The value is only applied when it lies within 1 to the channel count of the
                // current swath; without a project only the lower bound is checked. The display
                // list is reset to channels 0..value-1, but the selector still receives the raw
                // value either way.
                if ((Project == null || value <= Project.ChannelCountForCurrentSwath) && value >= 1 && value != numberOfChannelsToShow)
                {
                    ChannelIndexesToDisplay = new List<int>();
                    for (int i = 0; i < value; i++)
                    {
                        ChannelIndexesToDisplay.Add(i);
                    }
                    numberOfChannelsToShow = value;
                }
                channelSelectorControl1.NumberOfChannelsToShow = value;
                channelSelectorControl1.UpdateChannelInformation();
            }
        }

        /// <summary>
        /// The value is stored and also pushed into every existing view.
        /// </summary>
        public bool ApplyFiltersDuringTraceCollect
        {
            get { return applyFiltersDuringTraceCollect; }
            set
            {
                applyFiltersDuringTraceCollect = value;
                foreach (var channelView in channelViews)
                {
                    channelView.ApplyFiltersDuringTraceCollect = value;
                }
            }
        } 

        public void MarkTraceAndSample(uint traceNumber, int sample, bool firstOrLastSample)
        {
            // only first view is marked because when markings are added, then it can be easily reproduced on other channels when looking from data
            // also, when zooming, then only first view marking is added if/then there is/are line(s) to show to different channels
            if (channelViews != null && channelViews.Count > 0)
            {
                channelViews[0].MarkTraceAndSample(traceNumber, sample, firstOrLastSample);
            }
        }

        /// <summary>
        /// The first view in the list, which layout always places leftmost; null when no views
        /// exist.
        /// </summary>
        public RadarDataViewControl RadargramForFirstShownChannel
        {
            get
            {
                if (channelViews == null || channelViews.Count <= 0)
                {
                    return null;
                }
                return channelViews[0];
            }
        }

        /// <summary>
        /// The last index passed to SelectChannel; -1 until the first selection.
        /// </summary>
        public int SelectedChannelIndex
        {
            get { return selectedChannelIndex; }
        }

        /// <summary>
        /// As with ApplyFiltersDuringTraceCollect, the value is stored for future views and copied
        /// into existing ones.
        /// </summary>
        public bool ShowTracesDuringCollect
        {
            get { return showTracesDuringCollect; }
            set
            {
                showTracesDuringCollect = value;
                foreach (var radarView in channelViews)
                {
                    radarView.ShowTracesDuringCollect = value;
                }
            }
        }

        /// <summary>
        /// Zero, negative and unchanged values are ignored without notice; an accepted value is
        /// copied into every view and into views created later.
        /// </summary>
        public int UpdateInterval
        {
            get { return _updateInterval; }
            set
            {
                if (value > 0 && _updateInterval != value)
                {
                    _updateInterval = value;

                    foreach (var radarView in channelViews)
                    {
                        radarView.UpdateInterval = _updateInterval;
                    }
                }
            }
        }

        /// <summary>
        /// All three levels are sent to the filter together whenever one of them changes. Each
        /// setter therefore needs the other two cached values to be current. They start at 0, so a
        /// first call with 0 does nothing.
        /// </summary>
        private int AppliedContrast;
        private int AppliedTimeGainExponential;
        private int AppliedTimeGainLinear;
        /// <summary>
        /// Ordered left to right. Index 0 drives both scrollbars and receives the first-view-only
        /// actions such as marking and logging.
        /// </summary>
        internal List<RadarDataViewControl> channelViews = new List<RadarDataViewControl>();

        /// <summary>
        /// Stays null until the Load handler runs or the channel count changes; its lowest entry is
        /// used as the start channel when views are rebuilt.
        /// </summary>
        private List<int> ChannelIndexesToDisplay;
        /// <summary>
        /// Only OnInvalidated takes this lock, through TryEnter. An invalidation on another thread
        /// that finds it held skips its work instead of waiting.
        /// </summary>
        private readonly object updateLock = new object();
        /// <summary>
        /// The same list object is handed to every view through SetFilters.
        /// </summary>
        private List<IFilter> Filters;
        /// <summary>
        /// Channel count seen at the last full reload; a difference from the swath's count makes
        /// the selector reload its channel information.
        /// </summary>
        private int NumberOfChannelsForLastRefresh;
        private int selectedChannelIndex = -1;

        private bool showTracesDuringCollect = true;
        private int _updateInterval = 200;

        private IContainer components;
        private ChannelSelectorControl channelSelectorControl1;
        private DevExpress.XtraEditors.XtraScrollableControl panelChannels;
        private DevExpress.XtraEditors.LabelControl labelControlEmptyInfo;
        private DevExpress.XtraEditors.HScrollBar hScrollBarTraces;
        private System.Windows.Forms.Button buttonTest;
        private DevExpress.XtraEditors.VScrollBar vScrollBarSamples;

        /// <summary>
        /// InitializeComponent must run first because the count setter uses the selector. With the
        /// default 1 the setter does not rebuild the display list, because the field already holds
        /// 1, but it still pushes 1 to the selector and overrides the designer value of 2.
        /// </summary>
        public ChannelViewControl(int channelsToShow = 1)
        {
            InitializeComponent();
            NumberOfChannelsToShow = channelsToShow;
        }

        /// <summary>
        /// A filter is appended without a duplicate check, and every existing view is given the
        /// whole list again.
        /// </summary>
        public void AddFilter(IFilter filter)
        {
            if (Filters == null)
            {
                Filters = new List<IFilter>();
            }
            Filters.Add(filter);
            if (channelViews != null && channelViews.Count > 0)
            {
                for (int i = 0; i < channelViews.Count; i++)
                {
                    channelViews[i].SetFilters(Filters);        // re-set filters
                }
            }
        }

        /// <summary>
        /// Returns at once when the value is unchanged. Otherwise the first GainAndContrastFilter
        /// gets all three levels and only views whose channel is listed for display are refreshed.
        /// Without such a filter the new value is still cached and goes out with the next change.
        /// </summary>
        public void ApplyContrast(int threshold)
        {
            if (AppliedContrast != threshold)
            {
                AppliedContrast = threshold;
                var filter = Filters.FirstOrDefault(o => o is GainAndContrastFilter);
                if (filter != null)
                {
                    ((GainAndContrastFilter) filter).SetGainAndContrastValues(AppliedTimeGainLinear,
                        AppliedTimeGainExponential, AppliedContrast);
                    for (int i = 0; i < ChannelIndexesToDisplay.Count; i++)
                    {
                        // Views are looked up by channel index, not by position, so a listed index
                        // without a view is skipped.
                        var view = channelViews.Where(o => o.ChannelIndex == ChannelIndexesToDisplay[i])
                            .FirstOrDefault();
                        if (view != null)
                        {
                            view.RefreshData(RadarDataViewControl.RefreshEnum.GainAndContrast);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as ApplyContrast; only the cached exponential level is changed before
        /// the shared update.
        /// </summary>
        public void ApplyTimeGainExponential(int threshold)
        {
            if (AppliedTimeGainExponential != threshold)
            {
                AppliedTimeGainExponential = threshold;
                var filter = Filters.FirstOrDefault(o => o is GainAndContrastFilter);
                if (filter != null)
                {
                    ((GainAndContrastFilter) filter).SetGainAndContrastValues(AppliedTimeGainLinear,
                        AppliedTimeGainExponential, AppliedContrast);
                    for (int i = 0; i < ChannelIndexesToDisplay.Count; i++)
                    {
                        var view = channelViews.Where(o => o.ChannelIndex == ChannelIndexesToDisplay[i])
                            .FirstOrDefault();
                        if (view != null)
                        {
                            view.RefreshData(RadarDataViewControl.RefreshEnum.GainAndContrast);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Works the same way as ApplyContrast; only the cached linear level is changed before the
        /// shared update.
        /// </summary>
        public void ApplyTimeGainLinear(int threshold)
        {
            if (AppliedTimeGainLinear != threshold)
            {
                AppliedTimeGainLinear = threshold;
                var filter = Filters.FirstOrDefault(o => o is GainAndContrastFilter);
                if (filter != null)
                {
                    ((GainAndContrastFilter) filter).SetGainAndContrastValues(AppliedTimeGainLinear,
                        AppliedTimeGainExponential, AppliedContrast);
                    for (int i = 0; i < ChannelIndexesToDisplay.Count; i++)
                    {
                        var view = channelViews.Where(o => o.ChannelIndex == ChannelIndexesToDisplay[i])
                            .FirstOrDefault();
                        if (view != null)
                        {
                            view.RefreshData(RadarDataViewControl.RefreshEnum.GainAndContrast);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Views are detached from the panel, the list is emptied, the selector closes its swath
        /// and the empty-data label comes back, so a later ReloadRadarData builds the views from
        /// scratch.
        /// </summary>
        public void CloseSwath()
        {
            if (channelViews != null)
            {
                for (int i = 0; i < numberOfChannelsToShow && i < channelViews.Count; i++)
                {
                    panelChannels.Controls.Remove(channelViews[i]);
                }
            }
            channelViews.Clear();
            channelSelectorControl1.CloseSwath();
            labelControlEmptyInfo.Visible = true;
        }

        /// <summary>
        /// The base call sets Project first, so the selector is initialized with the same project.
        /// </summary>
        public override void InitializeControl(IProject projectInfo, IReceiverManager receiverManager = null)
        {
            base.InitializeControl(projectInfo, receiverManager);
            if (channelSelectorControl1 != null)
            {
                channelSelectorControl1.InitializeControl(Project, receiverManager);
            }
        }

        /// <summary>
        /// Each view loads the data of its own channel index, and a view whose channel has no data
        /// is cleared. Only the first view sets the horizontal range: 5000 traces with 800 that fit
        /// gives maximum 4999 and a large change of 800, so the bar shows at 0. If the first view
        /// has no data both bars are hidden, even when later views loaded.
        /// </summary>
        public void LoadTraceDataFromProject()
        {
            bool foundAtLeastOne = false;
            for (int i = 0; i < channelViews.Count; i++)
            {
                var channelData = Project.GetChannelData(channelViews[i].ChannelIndex);
                if (channelData != null)
                {
                    if (i == 0 && channelData != null)
                    {
                        foundAtLeastOne = true;
                        SetHorizontalScrollbarValues(0, channelData.LastTracesNumber - 1,
                            channelViews[i].TracesThatCanBeDisplayed);
                    }

                    channelViews[i].LoadTraceDataFromProject(channelData, true);
                }
                else
                {
                    channelViews[i].Clear();
                }
                // Runs for every view and puts the vertical bar back to offset 0 each time.
                SetVerticalScrollbarValuesFromFirstView(0);
            }

            if (!foundAtLeastOne)
            {
                // nothing to show
                SetScrollBarsVisible(false, false);
            }
            // Re-applies the selector's current channel, which updates the Selected flags of the
            // new views and raises ChannelSelected.
            SelectChannel(channelSelectorControl1.SelectedChannelIndex);
            Invalidate();
        }

        public void RefreshView(RefreshEnum refreshType)
        {
            if (Project == null)
            {
                return; //not ready to handle refresh
            }

            switch (refreshType)
            {
                case RefreshEnum.ReloadRadarData:
                    // The lowest displayed channel becomes the start index. If the swath's channel
                    // count changed and that index falls outside it, the selector's selection is
                    // used instead: showing channels 6 and 7 and then loading a 4-channel swath
                    // gives 6 ≥ 4, so views restart at the selected channel.
                    int minId = ChannelIndexesToDisplay.Min();
                    if (Project.ChannelCountForCurrentSwath != NumberOfChannelsForLastRefresh)
                    {
                        NumberOfChannelsForLastRefresh = Project.ChannelCountForCurrentSwath;
                        channelSelectorControl1.UpdateChannelInformation();
                        
                        // if the refresh is the result of existing swath being loaded, 
                        // then arriving in this situation is normal because this method is
                        // called after new swath has been loaded
                        if (minId >= Project.ChannelCountForCurrentSwath)
                        {
                            // selected channel is outside of the new swatch. Select the default
                            minId = channelSelectorControl1.SelectedChannelIndex;
                        }
                    }

                    // A negative start index leaves the views as they are, but the filters below
                    // are still updated.
                    if (minId >= 0)
                    {
                        CreateOrUpdateChannelControls(minId);
                    }

                    // Runs after the views are rebuilt, so each filter takes its sample count and
                    // sampling frequency from the swath that was just loaded.
                    foreach (var filter in Filters)
                    {
                        filter.UpdateFilterSettings((int) Project.Samples, Project.SamplingFrequencyFromFirstChannel);
                    }

                    if (channelViews != null && channelViews.Count > 0)
                    {
                        channelViews[0].LogFirstIncomingData = true;
                    }
                    
                    Invalidate();
                    break;
                case RefreshEnum.ClearTracesInView:
                    if (channelViews.Count > 0)
                    {
                        foreach (RadarDataViewControl radarView in channelViews)
                        {
                            radarView.Clear();
                        }
                    }
                    break;
                // With no views yet there is nothing to refresh, so a full reload runs instead,
                // and the return skips the rest of this case.
                case RefreshEnum.RefreshExistingRadarData:
                    if (channelViews.Count == 0)
                    {
                        RefreshView(RefreshEnum.ReloadRadarData);
                        return;
                    }
                    foreach (var index in channelViews)
                    {
                        index.RefreshData(RadarDataViewControl.RefreshEnum.ReloadData);
                    }
                    
                    break;
                case RefreshEnum.RefreshSelector:
                    channelSelectorControl1.Invalidate();
                    break;
                // The selector is reloaded only when its channel count no longer matches the
                // swath.
                case RefreshEnum.NumberOfChannels:
                    if (channelSelectorControl1.ChannelCount != Project.ChannelCountForCurrentSwath)
                    {
                        channelSelectorControl1.UpdateChannelInformation();
                        return;
                    }
                    break;
                // The horizontal bar follows the first view's own position and received trace
                // count; the vertical bar keeps its current value.
                case RefreshEnum.RefreshScrollBar:
                    if (channelViews!=null && channelViews.Count > 0)
                    {
                        SetHorizontalScrollbarValues(channelViews[0].HorizontalScrollPosition,
                           (int)channelViews[0].TraceCountReceived - 1,
                           channelViews[0].TracesThatCanBeDisplayed);
                        SetVerticalScrollbarValuesFromFirstView(vScrollBarSamples.Value);
                    }
                    
                    break;
                case RefreshEnum.PrepareForMeasure:
                    if (((MainForm._debugLogLevel & DebugLoggingLevelsEnum.RadarDataViewEvents) != 0))
                    {
                        if (channelViews != null && channelViews.Count > 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info,
                                $"Ch.View.Ctrl: Prepare for measure. Views:{channelViews.Count}. First ch:{(channelViews.Any()? channelViews.First().ChannelIndex : -1 )}");
                        }
                        else
                        {
                            Logger.WriteLog(LogLevelEnum.Info,
                                $"Ch.View.Ctrl: Prepare for measure. Views:{channelViews.Count}. No channel view");
                        }
                    }
                    if (channelViews != null && channelViews.Count > 0)
                    {
                        // A large change of 0 takes the hide branch of
                        // SetHorizontalScrollbarValues, which sets the bar to 0 and hides it,
                        // unless a measurement is already marked as ongoing, in which case the
                        // call does nothing. The range 1000 is not applied.
                        SetHorizontalScrollbarValues(0, 1000, 0);
                        foreach (var radarView in channelViews)
                        {
                            // Each view stops raising new-data events, goes back to the first
                            // trace and redraws its axes before the measurement starts.
                            radarView.EnableNewDataEvent = false;
                            radarView.HorizontalScrollPosition = 0;
                            radarView.RefreshAxis(true);
                        }
                    }
                    break;
            }
        }

        public void RefreshUnits()
        {
            foreach (var channelView in channelViews)
            {
                channelView.RefreshAxis(false);
            }
        }

        /// <summary>
        /// GetRange copies the shared static list, so the writer works on a snapshot that later
        /// additions to debugList do not change.
        /// </summary>
        public void SaveDebugInfo(string fileName)
        {
            RadarDataViewControl.WriteDebugInfo(RadarDataViewControl.debugList.GetRange(0, RadarDataViewControl.debugList.Count), fileName);
        }

        public void SelectChannelOffset(int offset)
        {
            channelSelectorControl1.SelectChannelOffset(offset);
        }

        public void SetChannelInfoText(int channelIndex, string text)
        {
            channelSelectorControl1.SetChannelInfoText(channelIndex, text);
        }

        /// <summary>
        /// When the lock is taken, both the base invalidation and the selector update are skipped
        /// for this call; the same thread can still enter again because Monitor is re-entrant.
        /// </summary>
        protected override void OnInvalidated(InvalidateEventArgs e)
        {
            if (Monitor.TryEnter(updateLock))
            {
                base.OnInvalidated(e);
                channelSelectorControl1.UpdateChannelInformation();
                Monitor.Exit(updateLock);
            }
        }

        /// <summary>
        /// Calls from other threads are queued on the UI thread with BeginInvoke and return before
        /// any layout is done. The horizontal bar is hidden here and shows again only through
        /// SetHorizontalScrollbarValues. Example: a width of 1795 with 2 channels gives (1795 − 20)
        /// / 2 = 887, so the views are 882 wide and start at x = 10 and x = 897.
        /// </summary>
        private void CreateOrUpdateChannelControls(int startIndex)
        {
            if (labelControlEmptyInfo.InvokeRequired)
            {
                labelControlEmptyInfo.BeginInvoke((MethodInvoker) delegate()
                {
                    this.CreateOrUpdateChannelControls(startIndex);
                });
                return;
            }
            hScrollBarTraces.Visible = false;
            if (Project != null && Project.ChannelCountForCurrentSwath > 0)
            {
                const int startX = 10;
                const int viewGap = 5;
                labelControlEmptyInfo.Visible = false;
                int plotSizeX = (ClientSize.Width - startX * 2) / numberOfChannelsToShow;
                int x = startX;
                // Extra views are removed from the front, with CleanUp, panel removal and list
                // removal, so the views that stay move left during the re-layout below.
                while (channelViews.Count > numberOfChannelsToShow)
                {
                    channelViews[0].CleanUp();
                    panelChannels.Controls.Remove(channelViews[0]);
                    channelViews.RemoveAt(0);
                }
                for (int i = 0; i < numberOfChannelsToShow; i++)
                {
                    if (channelViews.Count <= i)
                    {
                        // A new view shows channel startIndex + i. Its layout is suspended while
                        // the interval, project, palette, filters, size and flags are set.
                        var view = new RadarDataViewControl((int) Project.Samples, startIndex + i);
                        view.UpdateInterval = _updateInterval;
                        view.SuspendLayout();
                        view.InitializeControl(Project);
                        view.SetPaletteManager(new Palette());
                        view.SetFilters(Filters);

                        view.Width = plotSizeX - viewGap;
                        view.Location = new System.Drawing.Point(x, 0);
                        view.ApplyFiltersDuringTraceCollect =
                            applyFiltersDuringTraceCollect;
                        view.ShowTracesDuringCollect = showTracesDuringCollect;
                        view.AutoSizeDiagram();

                        // Only a view created while the list is empty subscribes to
                        // PlotSizeChanged.
                        if (channelViews.Count == 0)
                        {
                            view.PlotSizeChanged += new System.Action(this.RadarView_PlotSizeChanged);
                        }
                        channelViews.Add(view);
                        panelChannels.Controls.Add(view);
                        view.ResumeLayout();
                    }
                    else
                    {
                        var view = channelViews[i];

                        view.Width = plotSizeX - viewGap;
                        view.Location = new System.Drawing.Point(x, 0);
                        // An existing view is pointed at channel i + startIndex. For the first
                        // view both bars are recalculated with −1, which keeps the bars' current
                        // positions.
                        view.InitializeNewData(Project, i + startIndex);
                        if (i == 0)
                        {
                            SetVerticalScrollbarValuesFromFirstView(-1);
                            SetHorizontalScrollbarValues(-1, (int)channelViews[0].TraceCountReceived - 1,
                                channelViews[0].TracesThatCanBeDisplayed);
                        }
                    }
                    x += plotSizeX;
                }
            }
            else
            {
                labelControlEmptyInfo.Visible = true;
            }
        }

        /// <summary>
        /// Left empty; layout follows the Resize handler, which calls CreateOrUpdateChannelControls
        /// directly.
        /// </summary>
        protected override void ResizeDelayedEvent()
        {
        }

        private void SelectChannel(int channelIndex)
        {
            selectedChannelIndex = channelIndex;
            foreach (var plot in channelViews)
            {
                plot.Selected = plot.ChannelIndex == channelIndex;
            }

            if (ChannelSelected != null)
            {
                ChannelSelected(channelIndex);
            }
        }

        /// <summary>
        /// Does nothing while there is no project or a measurement is ongoing, and a call from a
        /// worker thread waits for the UI thread through Invoke. A non-positive large change zeroes
        /// and hides the bar, and a negative current keeps the bar's value. The bar is shown only
        /// when max exceeds the large change: max 4999 with 800 shows it, max 500 with 800 hides
        /// it. The large change is set in both cases.
        /// </summary>
        private void SetHorizontalScrollbarValues(int current, int max, int largeChange)
        {
            if (Project != null && !Project.ProjectStatus.MeasureOngoing)
            {
                if (hScrollBarTraces.InvokeRequired)
                {
                    hScrollBarTraces.Invoke((Action) delegate { SetHorizontalScrollbarValues(current, max, largeChange); });
                    return;
                }
                if (largeChange > 0)
                {
                    if (current < 0)
                    {
                        current = hScrollBarTraces.Value;
                    }
                    if (max > largeChange)
                    {
                        hScrollBarTraces.Visible = true;
                        hScrollBarTraces.Maximum = max;
                        hScrollBarTraces.Value = current;
                    }
                    else if (max <= largeChange)
                    {
                        hScrollBarTraces.Visible = false;
                    }
                    hScrollBarTraces.LargeChange = largeChange;
                }
                else
                {
                    hScrollBarTraces.Value = 0;
                    hScrollBarTraces.Visible = false;
                }
            }
        }

        /// <summary>
        /// Compares the first view's height with the client height minus the selector. Example: 741
        /// − 106 = 635 visible; a plot 900 high shows the bar with maximum 900 and large change
        /// 635. A negative current keeps the bar's value.
        /// </summary>
        private void SetVerticalScrollbarValuesFromFirstView(int current)
        {
            if (Project!=null)
            {
                if (vScrollBarSamples.InvokeRequired)
                {
                    vScrollBarSamples.Invoke((Action) delegate { SetVerticalScrollbarValuesFromFirstView(current); });
                    return;
                }
                if (channelViews != null && channelViews.Count > 0)
                {
                    int plotHeight = channelViews[0].Height;
                    int visibleView = ClientSize.Height - channelSelectorControl1.Height;
                    if (visibleView > 0)
                    {
                        if (plotHeight > visibleView)
                        {
                            vScrollBarSamples.Visible = true;
                            vScrollBarSamples.Maximum = plotHeight;
                            if (current < 0)
                            {
                                current = vScrollBarSamples.Value;
                            }
                            vScrollBarSamples.Value = current;
                        }
                        else if (plotHeight <= visibleView)
                        {
                            vScrollBarSamples.Visible = false;
                            // When the plot fits but the bar was scrolled, it is reset and the
                            // scroll handler is called directly. The two-argument ScrollEventArgs
                            // sets OldValue to −1, so NewValue 0 differs and every view scrolls
                            // back to the top.
                            if (vScrollBarSamples.Value != 0)
                            {
                                vScrollBarSamples.Value = 0;
                                VScrollBarSamples_Scroll(vScrollBarSamples, new ScrollEventArgs(ScrollEventType.EndScroll, 0));
                            }
                        }
                        vScrollBarSamples.LargeChange = visibleView;
                    }
                    else
                    {
                        vScrollBarSamples.Value = 0;
                        vScrollBarSamples.Visible = false;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other scrollbar helpers, this one queues the call with BeginInvoke and does
        /// not wait.
        /// </summary>
        private void SetScrollBarsVisible(bool horizontalVisible, bool verticalVisible)
        {
            if (hScrollBarTraces.InvokeRequired)
            {
                hScrollBarTraces.BeginInvoke((Action) delegate()
                {
                    SetScrollBarsVisible(horizontalVisible, verticalVisible);
                });
                return;
            }
            hScrollBarTraces.Visible = horizontalVisible;
            vScrollBarSamples.Visible = verticalVisible;

        }

        /// <summary>
        /// Subscribes to selector changes, shows channels 0 to count − 1, builds the views when a
        /// project exists, and sets a 200 delay for the delayed resize. Saved gain and contrast
        /// levels are applied last, so they reach the views that were just built; a saved 0 makes
        /// no change because the cached levels start at 0.
        /// </summary>
        private void ChannelViewControl_Load(object sender, EventArgs e)
        {
            if (((MainForm._debugLogLevel & DebugLoggingLevelsEnum.RadarDataViewEvents) != 0))
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Ch.View.Ctrl load. Measure ongoing:{Project.ProjectStatus.MeasureOngoing}");
            }
            channelSelectorControl1.SelectedChannelsChangedEvent += ChannelSelectorControl1_SelectedChannelsChangedEvent;
            ChannelIndexesToDisplay = new List<int>();
            for (int i = 0; i < NumberOfChannelsToShow; i++)
            {
                ChannelIndexesToDisplay.Add(i);
            }
            if (Project != null)
            {
                CreateOrUpdateChannelControls(0);
                SelectChannel(channelSelectorControl1.SelectedChannelIndex);
            }
            SetDelayedResizeBehaviour(200);

            ApplyContrast(Settings.Default.LevelContrast);
            ApplyTimeGainExponential(Settings.Default.LevelTimeGainExp);
            ApplyTimeGainLinear(Settings.Default.LevelTimeGainPower);
        }

        /// <summary>
        /// Views are rebuilt only when a displayed channel is missing from the new list. Showing
        /// {0,1} and receiving {1,2} leaves 0 outside, so views restart at 1. Receiving {0,1,2}
        /// removes nothing, so no rebuild happens. The selection is applied in every case.
        /// </summary>
        private void ChannelSelectorControl1_SelectedChannelsChangedEvent(int selectedChannel, List<int> channels)
        {
            if (ChannelIndexesToDisplay == null || ChannelIndexesToDisplay.Except(channels).Count() > 0)
            {
                ChannelIndexesToDisplay = channels;
                CreateOrUpdateChannelControls(channels[0]);
            }
            SelectChannel(selectedChannel);
        }

        /// <summary>
        /// Re-lays out from the lowest displayed channel; this is skipped in the designer and
        /// before Load has filled the display list.
        /// </summary>
        private void ChannelViewControl_Resize(object sender, EventArgs e)
        {
            if (ChannelIndexesToDisplay != null && DesignMode==false)
            {
                int minId = ChannelIndexesToDisplay.Min();
                CreateOrUpdateChannelControls(minId);
            }
        }

        /// <summary>
        /// Every view gets the same trace position together with the current vertical offset, so
        /// the channels scroll in step.
        /// </summary>
        private void HScrollBarTraces_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                for (int i = 0; i < channelViews.Count; i++)
                {
                    // for future development: future of this is now ignored. Different scrollbars are needed if
                    // channel views are not synchronized
                    channelViews[i].ScrollData(e.NewValue, vScrollBarSamples.Value);
                }
            }
        }

        /// <summary>
        /// Every view gets the same sample offset with −1 in the trace argument, so only the
        /// vertical position is given.
        /// </summary>
        private void VScrollBarSamples_Scroll(object sender, ScrollEventArgs e)
        {
            if (e.NewValue != e.OldValue)
            {
                for (int i = 0; i < channelViews.Count; i++)
                {
                    // for future development: future of this is now ignored. Different scrollbars are ndeed if
                    // channel views are not synchronized
                    channelViews[i].ScrollData(-1, e.NewValue);
                }
            }
        }

        /// <summary>
        /// Skipped while measuring. A channel without data calls the helper with max 0 and large
        /// change 1, and since 0 ≤ 1 the bar is hidden.
        /// </summary>
        private void RadarView_PlotSizeChanged()
        {
            if (Project.ProjectStatus.MeasureOngoing == false)
            {
                var channelData = Project.GetChannelData(channelViews[0].ChannelIndex);
                if (channelData != null)
                {
                    // The bar takes the first view's own position, so it stays in step with the
                    // traces drawn (a view pointed at new data starts at 0).
                    SetHorizontalScrollbarValues(channelViews[0].HorizontalScrollPosition, channelData.LastTracesNumber - 1,
                        channelViews[0].TracesThatCanBeDisplayed);
                }
                else
                {
                    SetHorizontalScrollbarValues(0, 0, 1);
                }
                SetVerticalScrollbarValuesFromFirstView(vScrollBarSamples.Value);
            }
        }

        /// <summary>
        /// The hidden designer button sets the bar to 6000 and calls the scroll handler directly.
        /// OldValue is −1, so all views are sent to trace 6000.
        /// </summary>
        private void ButtonTest_Click(object sender, EventArgs e)
        {
            hScrollBarTraces.Value = 6000;
            hScrollBarTraces.Invalidate();
            HScrollBarTraces_Scroll(hScrollBarTraces, new ScrollEventArgs(ScrollEventType.ThumbPosition, hScrollBarTraces.Value));
        }

        /// <summary>
        /// When the control becomes visible, the selector is repainted and the first view reloads
        /// its data when its ReloadDataIfRequired check calls for it.
        /// </summary>
        private void ChannelViewControl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible)
            {
                channelSelectorControl1.Refresh();
                if (RadargramForFirstShownChannel != null)
                {
                    RadargramForFirstShownChannel.RefreshData(RadarDataViewControl.RefreshEnum.ReloadDataIfRequired);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The selector is docked at the top with NumberOfChannelsToShow set to 2, and the
        /// constructor overrides that value right after. The vertical bar sits inside the channel
        /// panel, docked right, and the horizontal bar is docked at the bottom of the control. Both
        /// bars start hidden.
        /// </summary>
        private void InitializeComponent()
        {
            this.channelSelectorControl1 = new ChannelSelectorControl();
            this.panelChannels = new DevExpress.XtraEditors.XtraScrollableControl();
            this.vScrollBarSamples = new DevExpress.XtraEditors.VScrollBar();
            this.buttonTest = new System.Windows.Forms.Button();
            this.labelControlEmptyInfo = new DevExpress.XtraEditors.LabelControl();
            this.hScrollBarTraces = new DevExpress.XtraEditors.HScrollBar();
            this.panelChannels.SuspendLayout();
            this.SuspendLayout();
            // 
            // channelSelectorControl1
            // 
            this.channelSelectorControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.channelSelectorControl1.Location = new System.Drawing.Point(0, 0);
            this.channelSelectorControl1.Margin = new System.Windows.Forms.Padding(13, 16, 13, 16);
            this.channelSelectorControl1.Name = "channelSelectorControl1";
            this.channelSelectorControl1.NumberOfChannelsToShow = 2;
            this.channelSelectorControl1.Size = new System.Drawing.Size(1795, 106);
            this.channelSelectorControl1.TabIndex = 0;
            // 
            // panelChannels
            // 
            this.panelChannels.AutoScroll = false;
            this.panelChannels.Controls.Add(this.vScrollBarSamples);
            this.panelChannels.Controls.Add(this.buttonTest);
            this.panelChannels.Controls.Add(this.labelControlEmptyInfo);
            this.panelChannels.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelChannels.Location = new System.Drawing.Point(0, 106);
            this.panelChannels.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.panelChannels.Name = "panelChannels";
            this.panelChannels.Size = new System.Drawing.Size(1795, 605);
            this.panelChannels.TabIndex = 1;
            // 
            // vScrollBarSamples
            // 
            this.vScrollBarSamples.Dock = System.Windows.Forms.DockStyle.Right;
            this.vScrollBarSamples.Location = new System.Drawing.Point(1767, 0);
            this.vScrollBarSamples.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.vScrollBarSamples.Name = "vScrollBarSamples";
            this.vScrollBarSamples.Size = new System.Drawing.Size(28, 605);
            this.vScrollBarSamples.TabIndex = 2;
            this.vScrollBarSamples.Visible = false;
            this.vScrollBarSamples.Scroll += new System.Windows.Forms.ScrollEventHandler(this.VScrollBarSamples_Scroll);
            // 
            // buttonTest
            // 
            this.buttonTest.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonTest.Location = new System.Drawing.Point(1580, 536);
            this.buttonTest.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.buttonTest.Name = "buttonTest";
            this.buttonTest.Size = new System.Drawing.Size(182, 42);
            this.buttonTest.TabIndex = 1;
            this.buttonTest.Text = "Test scroll";
            this.buttonTest.UseVisualStyleBackColor = true;
            this.buttonTest.Visible = false;
            this.buttonTest.Click += new System.EventHandler(this.ButtonTest_Click);
            // 
            // labelControlEmptyInfo
            // 
            this.labelControlEmptyInfo.Location = new System.Drawing.Point(30, 32);
            this.labelControlEmptyInfo.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.labelControlEmptyInfo.Name = "labelControlEmptyInfo";
            this.labelControlEmptyInfo.Size = new System.Drawing.Size(551, 23);
            this.labelControlEmptyInfo.TabIndex = 0;
            this.labelControlEmptyInfo.Text = "No data exist! Load an existing swath!";
            // 
            // hScrollBarTraces
            // 
            this.hScrollBarTraces.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.hScrollBarTraces.Location = new System.Drawing.Point(0, 711);
            this.hScrollBarTraces.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.hScrollBarTraces.Name = "hScrollBarTraces";
            this.hScrollBarTraces.Size = new System.Drawing.Size(1795, 30);
            this.hScrollBarTraces.TabIndex = 1;
            this.hScrollBarTraces.Visible = false;
            this.hScrollBarTraces.Scroll += new System.Windows.Forms.ScrollEventHandler(this.HScrollBarTraces_Scroll);
            // 
            // ChannelViewControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelChannels);
            this.Controls.Add(this.channelSelectorControl1);
            this.Controls.Add(this.hScrollBarTraces);
            this.DoubleBuffered = true;
            this.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
            this.Name = "ChannelViewControl";
            this.Size = new System.Drawing.Size(1795, 741);
            this.Load += new System.EventHandler(this.ChannelViewControl_Load);
            this.VisibleChanged += new System.EventHandler(this.ChannelViewControl_VisibleChanged);
            this.Resize += new System.EventHandler(this.ChannelViewControl_Resize);
            this.panelChannels.ResumeLayout(false);
            this.panelChannels.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
