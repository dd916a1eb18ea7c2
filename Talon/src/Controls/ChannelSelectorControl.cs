/*
 * Draws one coloured, numbered square per channel of the project's current swath and lets the user
 * select a channel by clicking. InitializeControl measures a row height, subscribes to
 * receiver-manager and project events, and calls SetChannels. SetChannels splits the width into
 * equal slots and caches each slot's geometry, fonts and channel data in ChannelDisplayInfo
 * objects, which the Paint handler reads. Every change of selection goes through
 * SetAndTriggerChannelsToDisplayEvent, which finds the page of NumberOfChannelsToShow channels
 * that holds the selection and raises SelectedChannelsChangedEvent. Non-timeout issues from the
 * receiver manager flag a channel; UpdateChannelInformation clears the flag once the channel
 * reports zero missed packets.
 */
using CommonControls;
using QuadaLor.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace Talon.Controls
{
    public class ChannelSelectorControl : BaseControlForProjectData
    {
        /// <summary>
        /// Caps the symbol width in SetChannels. In NormalWithInfo mode it also forms the row
        /// height, together with one line of info text.
        /// </summary>
        private const int MaxChannelIconWidth = 48;
        private const int ChannelInfoFontSize = 8;

        private readonly Brush brushText = new SolidBrush(Color.Black);

        /// <summary>
        /// Pixel width of one slot, set to Width divided by the channel count. MouseUp divides the
        /// click X by it to find the clicked slot. It keeps 32 until the first layout.
        /// </summary>
        private int ChannelWidth = 32;
        /// <summary>
        /// Set by the first CalculateInitialSize, so InitializeControl measures only once. The
        /// Resize handler recalculates regardless of this flag.
        /// </summary>
        private bool calculationOfSizeDone;
        private int ChannelIndexSelected;

        private List<ChannelDisplayInfo> channelList;

        /// <summary>
        /// Page size for SelectedChannelsChangedEvent. The public setter refuses values below 1.
        /// </summary>
        private int numberOfChannelsToShow = 2;

        /// <summary>
        /// Index of the first channel on the page that contains the selection; derived in
        /// SetAndTriggerChannelsToDisplayEvent.
        /// </summary>
        private int firstChannelToShow;

        private readonly Pen SelectionPen = new Pen(new SolidBrush(Color.DarkBlue), 2f);
        /// <summary>
        /// Control size at the last layout. SetChannels redoes the geometry only when the size or
        /// the channel count differs from the cached state. It starts as Size.Empty, so the first
        /// call always lays out.
        /// </summary>
        private Size SizeUsedForChannelSizeCalculation = Size.Empty;

        /// <summary>
        /// Row height from CalculateInitialSize. It is assigned to Height and passed to SetChannels
        /// as the slot height.
        /// </summary>
        private int MaximumHeightForChannel;


        /// <summary>
        /// Only decides whether the selection frame is painted. MouseUp does not read it.
        /// </summary>
        public bool AllowSelection { get; set; } = true;

        public ChannelSelectorControl()
        {
            InitializeComponent();
        }

        public enum ModeEnum
        {
            NormalWithInfo,
            OnlySymbol
        }

        /// <summary>
        /// Returns 0 until SetChannels has created the list.
        /// </summary>
        public int ChannelCount
        {
            get
            {
                if (channelList != null)
                {
                    return channelList.Count;
                }
                else
                {
                    return 0;
                }
            }
        }

        public ModeEnum Mode { get; set; }

        /// <summary>
        /// Setting the current value does nothing. A value below 1 throws ArgumentException. Any
        /// other value is stored and the event is raised with the recomputed page.
        /// </summary>
        public int NumberOfChannelsToShow
        {
            get
            {
                return numberOfChannelsToShow;
            }

            set
            {
                if (numberOfChannelsToShow != value)
                {
                    if (value < 1)
                    {
                        throw new ArgumentException(string.Format("Number of channels to show has been set to an invalid value ({0})", value));
                    }

                    SetAndTriggerChannelsToDisplayEvent(value);
                }
            }
        }

        /// <summary>
        /// Changed only by a click, by SelectChannelOffset, or by the reset to 0 in SetChannels
        /// when the channel count shrinks.
        /// </summary>
        public int SelectedChannelIndex
        {
            get
            {

                return ChannelIndexSelected;
            }
        }

        /// <summary>
        /// Empties the slot list, so Paint draws nothing. The next SetChannels with a positive
        /// count sees the count mismatch and rebuilds the list.
        /// </summary>
        public void CloseSwath()
        {
            channelList.Clear();
            Invalidate();
        }

        /// <summary>
        /// Arguments are the selected channel index and the indices on the page that contains it.
        /// </summary>
        public event Action<int, List<int>> SelectedChannelsChangedEvent;

        /// <summary>
        /// Height is forced to the measured row height before layout. Each handler is removed
        /// before it is added, so calling this method again does not attach duplicate handlers.
        /// </summary>
        public override void InitializeControl(IProject projectInfo, IReceiverManager receiverManager = null)
        {
            base.InitializeControl(projectInfo, receiverManager);

            if (!calculationOfSizeDone)
            {
                CalculateInitialSize();
            }

            // Changing Height raises Resize, whose handler repeats the measurement and layout.
            if (MaximumHeightForChannel != Height)
            {
                Height = MaximumHeightForChannel;
            }

            if (receiverManager != null)
            {
                ReceiverManager.IssueEvent -= ReceiverManager_IssueEvent;
                ReceiverManager.IssueEvent += ReceiverManager_IssueEvent;
                receiverManager.StartAndStopMeasureProgressEvent -= ReceiverManager_StartAndStopMeasureProgressEvent;
                receiverManager.StartAndStopMeasureProgressEvent += ReceiverManager_StartAndStopMeasureProgressEvent;
            }

            if (projectInfo != null)
            {
                Project.ReceiverList.ListChanged -= Receivers_ListChanged;
                Project.ReceiverList.ListChanged += Receivers_ListChanged;
                Project.ChannelStateChangedEvent -= ProjectData_ChannelStateChangedEvent;
                Project.ChannelStateChangedEvent += ProjectData_ChannelStateChangedEvent;
                // Builds the slots for the current channel count at the row height just computed.
                SetChannels(Project.ChannelCountForCurrentSwath, MaximumHeightForChannel);
            }
        }

        /// <summary>
        /// Refreshes each slot's channel data from the project. It invalidates only the slots whose
        /// state changed or whose issue flag was just cleared, then calls SetChannels in case the
        /// count or size changed.
        /// </summary>
        public void UpdateChannelInformation()
        {
            if (channelList != null && Project != null)
            {
                for (int i = 0; i < channelList.Count; i++)
                {
                    if (i < Project.ChannelCountForCurrentSwath && channelList.Count > i && channelList[i] != null && channelList[i].ChannelData != null)
                    {
                        IChannelData channelData = Project.GetChannelData((int)channelList[i].ChannelData.ChannelIndex);
                        // Evaluated before IssuesExist is cleared below, so that clearing a flag
                        // still triggers a repaint of that slot.
                        bool updateControlRegion = channelData.ChannelState != channelList[i].ChannelState || (channelData.MissedPackets == 0 && channelList[i].IssuesExist);

                        if (channelData.MissedPackets == 0)
                        {
                            channelList[i].IssuesExist = false;
                        }

                        channelList[i].ChannelData = channelData;

                        if (updateControlRegion)
                        {
                            Invalidate(channelList[i].ChannelArea);
                        }
                    }
                }
            }

            if (Project != null)
            {
                SetChannels(Project.ChannelCountForCurrentSwath, MaximumHeightForChannel);
            }
        }

        /// <summary>
        /// Wraps at both ends. With 4 channels, index 3 plus offset 1 gives 4 % 4 = 0, and index 0
        /// minus 1 gives -1, which becomes 3. Any negative result jumps to the last channel, so
        /// index 1 with offset -3 gives 3. The list must be non-empty here, because % by zero
        /// throws DivideByZeroException.
        /// </summary>
        public void SelectChannelOffset(int offset)
        {
            ChannelIndexSelected += offset;

            if (ChannelIndexSelected < 0)
            {
                ChannelIndexSelected = channelList.Count - 1;
            }
            else
            {
                ChannelIndexSelected %= channelList.Count;
            }

            SetAndTriggerChannelsToDisplayEvent(numberOfChannelsToShow);
            Invalidate();
        }

        /// <summary>
        /// An index at or beyond the slot count is ignored. The text shows only for slots that have
        /// an InfoArea.
        /// </summary>
        public void SetChannelInfoText(int channelIndex, string text)
        {
            if (channelIndex < channelList.Count)
            {
                channelList[channelIndex].InfoText = text;
                Invalidate();
            }
        }

        /// <summary>
        /// In NormalWithInfo mode the height is the icon width plus one line of 8 pt text plus 2;
        /// if "A" measures 13 px tall, that gives 48 + 13 + 2 = 63. In OnlySymbol mode it is 50,
        /// lowered to MaximumSize.Height when a maximum is set (40 gives 40).
        /// </summary>
        private void CalculateInitialSize()
        {
            calculationOfSizeDone = true;
            if (Mode == ModeEnum.NormalWithInfo)
            {
                using (Graphics graph = CreateGraphics())
                {
                    Font BaseInfoFont = new Font(Font.FontFamily, ChannelInfoFontSize);
                    SizeF infoTextSize = graph.MeasureString("A", BaseInfoFont);
                    MaximumHeightForChannel = (int)(MaxChannelIconWidth + infoTextSize.Height + 2);
                }
            }
            else
            {
                if (MaximumSize.Height > 0)
                {
                    MaximumHeightForChannel = Math.Min(MaximumSize.Height, 50);
                }
                else
                {
                    MaximumHeightForChannel = 50;
                }
            }
        }

        /// <summary>
        /// Lays out one slot per channel and fetches each slot's channel data by position. It does
        /// nothing when the count is zero or there is no project.
        /// </summary>
        private void SetChannels(int numberOfChannels, int maxHeight)
        {
            if (numberOfChannels > 0 && Project != null)
            {
                int xStart;
                if (SizeUsedForChannelSizeCalculation != Size || numberOfChannels != channelList.Count)
                {
                    // A height of 0 falls back to the control's current height.
                    if (maxHeight == 0)
                    {
                        maxHeight = Height;
                    }

                    SizeUsedForChannelSizeCalculation = Size;
                    if (channelList == null || channelList.Count != numberOfChannels)
                    {
                        // The list is rebuilt only when the count changes. Otherwise the existing
                        // entries keep their IssuesExist flags and InfoText.
                        channelList = new List<ChannelDisplayInfo>(numberOfChannels);
                        for (int tempInt = 0; tempInt < numberOfChannels; tempInt++)
                        {
                            channelList.Add(new ChannelDisplayInfo());
                        }
                    }

                    if (Project != null && numberOfChannels > 0)
                    {
                        // Integer division. The leftover pixels are split onto both sides through
                        // xStart.
                        ChannelWidth = Width / numberOfChannels;
                    }
                    else
                    {
                        return;
                    }

                    // Leaves a 2 px gap in each slot and caps the symbol width at 48. With Width
                    // 763 and 8 channels, ChannelWidth is 95 and the symbol width is 48. xStart is
                    // (763 - 760) / 2 = 1, plus (95 - 48) / 2 = 23, giving 24; each next slot
                    // starts 95 px further right.
                    int channelSymbolWidth = Math.Min(ChannelWidth - 2, MaxChannelIconWidth);
                    xStart = (Width - numberOfChannels * ChannelWidth) / 2;
                    if (ChannelWidth > channelSymbolWidth)
                    {
                        xStart += (ChannelWidth - channelSymbolWidth) / 2;
                    }

                    Graphics graph = CreateGraphics();
                    for (int tempInt = 0; tempInt < numberOfChannels; tempInt++)
                    {
                        // Passes a rectangle starting at y = 1 with height maxHeight - 2.
                        // CalculateChannelDimensions squares it to the shorter side. Labels are
                        // passed 1-based.
                        channelList[tempInt].CalculateChannelDimensions(new Rectangle(
                            xStart,
                            1,
                            channelSymbolWidth + 1,
                            maxHeight - 2),
                            tempInt + 1,
                            graph,
                            Font);
                        channelList[tempInt].ChannelData = Project.GetChannelData(tempInt);
                        xStart += ChannelWidth;
                    }

                    Invalidate();


                    // When the selection lies beyond the new count, it is reset to 0 and the event
                    // is raised. A layout that keeps the selection raises no event.
                    if (SelectedChannelIndex >= numberOfChannels)
                    {
                        ChannelIndexSelected = 0;
                        SetAndTriggerChannelsToDisplayEvent(numberOfChannelsToShow);
                    }
                }
            }
        }

        /// <summary>
        /// Despite its parameter, this is also called just to re-raise the event with the current
        /// page size.
        /// </summary>
        private void SetAndTriggerChannelsToDisplayEvent(int channels)
        {
            if (NumberOfChannelsToShow != channels)
            {
                numberOfChannelsToShow = channels;
            }

            // Integer division rounds down to the start of the page. With a page size of 2 and
            // selection 5, the result is 5 / 2 * 2 = 4, so the page is [4, 5].
            firstChannelToShow = ChannelIndexSelected / numberOfChannelsToShow * numberOfChannelsToShow;
            // The page list is only built when someone is subscribed.
            if (SelectedChannelsChangedEvent != null)
            {
                List<int> channels2 = new List<int>(numberOfChannelsToShow);
                for (int tempInt = 0; tempInt < numberOfChannelsToShow; tempInt++)
                {
                    channels2.Add(tempInt + firstChannelToShow);
                }
                SelectedChannelsChangedEvent(ChannelIndexSelected, channels2);
            }
        }

        /// <summary>
        /// Adds a full repaint whenever the project's array status changes.
        /// </summary>
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            if (Project != null)
            {
                Project.ArrayStatusChanged += Project_ArrayStatusChanged;
            }
        }

        private void Project_ArrayStatusChanged(int arg1, ArrayStatusEnum arg2)
        {
            Invalidate();
        }

        /// <summary>
        /// Channel data is refreshed only when a measurement stops.
        /// </summary>
        private void ReceiverManager_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            if (arg1 == MeasureStartAndStopStatesEnum.MeasureStopped)
            {
                UpdateChannelInformation();
            }
        }

        /// <summary>
        /// Fills each slot's symbol in a colour chosen by channel state, frames the selected slot,
        /// and draws the 1-based number and the optional info text.
        /// </summary>
        private void ChannelViewControl_Paint(object sender, PaintEventArgs e)
        {
            if (Project != null && channelList != null)
            {
                // Declared outside the loop, so a state not handled in the switch keeps the
                // previous channel's colour, or red for the first channel.
                Color c = Color.Red;

                StringFormat format2 = new StringFormat
                {
                    LineAlignment = StringAlignment.Center,
                    Alignment = StringAlignment.Center
                };

                for (int channelNumber = 0; channelNumber < channelList.Count; channelNumber++)
                {
                    switch (channelList[channelNumber].ChannelState)
                    {
                        case ChannelStatusEnum.Connected:
                            c = Constants.ColorOk;

                            // A connected channel with recorded issues is shown in the warning
                            // colour instead of the OK colour.
                            if (channelList[channelNumber].IssuesExist)
                            {
                                c = Constants.ColorWarning;
                            }
                            break;
                        case ChannelStatusEnum.NotConnected: c = Color.FromArgb(255, 60, 10); break;
                        case ChannelStatusEnum.MissedTracesForWarningLevel: c = Constants.ColorWarning; break;
                        case ChannelStatusEnum.MissedTracesInaRowBeforeError: c = Constants.ColorMissedInaRow; break;
                    }

                    Brush b = DrawHelper.GetBrush(c);

                    // CalculateChannelDimensions sets the path during layout. The ellipse is drawn
                    // only when no path exists.
                    if (channelList[channelNumber].ChannelSymbol == null)
                    {
                        e.Graphics.FillEllipse(b, channelList[channelNumber].ChannelArea);
                    }
                    else
                    {
                        e.Graphics.FillPath(b, channelList[channelNumber].ChannelSymbol);
                    }

                    if (channelNumber == ChannelIndexSelected && AllowSelection)
                    {
                        e.Graphics.DrawRectangle(SelectionPen, channelList[channelNumber].ChannelArea);
                    }

                    // TextFont is null when the computed scale was not positive, as in very narrow
                    // slots. The number is then skipped.
                    if (channelList[channelNumber].TextFont != null)
                    {
                        e.Graphics.DrawString((channelNumber + 1).ToString(), channelList[channelNumber].TextFont, brushText, channelList[channelNumber].ChannelArea, format2);
                    }

                    if (channelList[channelNumber].InfoText != null && channelList[channelNumber].InfoArea != Rectangle.Empty)
                    {
                        e.Graphics.DrawString(channelList[channelNumber].InfoText.ToString(), channelList[channelNumber].InfoFont, brushText, channelList[channelNumber].InfoArea, format2);
                    }
                }
            }
        }

        /// <summary>
        /// Recomputes the row height and lays out again. SetChannels returns without work unless
        /// the size or channel count actually changed.
        /// </summary>
        private void ChannelViewControl_Resize(object sender, EventArgs e)
        {
            if (Project != null)
            {
                CalculateInitialSize();
                SetChannels(Project.ChannelCountForCurrentSwath, MaximumHeightForChannel);
            }
        }

        private void ReceiverManager_IssueEvent(object sender, IssueInfo e)
        {
            // Non-timeout issues with an in-range index mark the channel, which paints in the
            // warning colour while connected. Timeouts are only logged, whatever their channel
            // index.
            if (e.IssueType != IssueInfo.IssueTypeEnum.Timeout && channelList != null && e.ChannelIndex >= 0 && e.ChannelIndex < channelList.Count)
            {
                channelList[e.ChannelIndex].IssuesExist = true;
                Logger.WriteLog(LogLevelEnum.Info, string.Format("Issue received for channel {0}:{1}. Trace received:{2}; expected trace:{3}", e.ChannelIndex, e.IssueType, e.TraceReceived, e.ExpectedTrace));

                Invalidate();
            }
            else if (e.IssueType == IssueInfo.IssueTypeEnum.Timeout)
            {
                Logger.WriteLog(LogLevelEnum.Info, string.Format("Channel view control {0}: Issue {1} received. Command {2} timed out!", Name, e.IssueType, e.IssueValue));
            }
        }

        /// <summary>
        /// The slot comes from integer division of the click X. X = 200 with ChannelWidth 95
        /// selects index 2.
        /// </summary>
        private void ChannelViewControl_MouseUp(object sender, MouseEventArgs e)
        {
            ChannelIndexSelected = e.X / ChannelWidth;

            SetAndTriggerChannelsToDisplayEvent(numberOfChannelsToShow);
            Invalidate();
        }

        /// <summary>
        /// Applies the row height once one has been computed. Before that it is 0, and the designer
        /// height stays.
        /// </summary>
        private void ChannelSelectorControl_Load(object sender, EventArgs e)
        {
            if (MaximumHeightForChannel > 0)
            {
                Height = MaximumHeightForChannel;
            }
        }

        /// <summary>
        /// The receiver list can change the channel count, so the layout is redone.
        /// </summary>
        private void Receivers_ListChanged()
        {
            SetChannels(Project.ChannelCountForCurrentSwath, MaximumHeightForChannel);
        }

        /// <summary>
        /// Repaints only the slot of the channel whose state changed, when that slot exists.
        /// </summary>
        private void ProjectData_ChannelStateChangedEvent(ChannelStatusEnum arg1, int arg2)
        {
            if (arg2 < channelList.Count)
            {
                Invalidate(channelList[arg2].ChannelArea);
            }
        }

        /// <summary>
        /// Per-slot cache of the square, its path, the label and info fonts, the info area, the
        /// issue flag and the latest channel data.
        /// </summary>
        private class ChannelDisplayInfo
        {
            public bool IssuesExist;
            public IChannelData ChannelData;

            public Rectangle ChannelArea;
            public GraphicsPath ChannelSymbol;

            public Rectangle InfoArea;
            public string InfoText;
            public Font InfoFont;

            public Font TextFont;

            /// <summary>
            /// A slot without channel data reports NotConnected, so it paints in the not-connected
            /// colour.
            /// </summary>
            public ChannelStatusEnum ChannelState
            {
                get
                {
                    if (ChannelData == null)
                    {
                        return ChannelStatusEnum.NotConnected;
                    }

                    return ChannelData.ChannelState;
                }
            }

            /// <summary>
            /// Makes a square from the shorter side of rc at its top-left corner and picks a corner
            /// radius of 0, 5 or 8 by size. It then scales the label font so the number spans half
            /// the square. If the text measures 8 px wide at the given size and the square is 48,
            /// the scale is 24 / 8 = 3.
            /// </summary>
            public void CalculateChannelDimensions(Rectangle rc, int channelNumber, Graphics gr, Font font)
            {
                Rectangle channelArea = rc;

                if (channelArea.Width < channelArea.Height)
                {
                    channelArea.Height = channelArea.Width;
                }
                else if (channelArea.Height < channelArea.Width)
                {
                    channelArea.Width = channelArea.Height;
                }

                ChannelArea = channelArea;

                if (channelArea.Width < 18)
                {
                    ChannelSymbol = RoundedRect(channelArea, 0);
                }
                else
                {
                    if (channelArea.Width < 28)
                    {
                        ChannelSymbol = RoundedRect(channelArea, 5);
                    }
                    else
                    {
                        ChannelSymbol = RoundedRect(channelArea, 8);
                    }
                }

                string txt = channelNumber.ToString();
                SizeF size = gr.MeasureString(txt, font);
                float fontSizeMultiplier;

                // When the measured text is already at least half the width, it is fitted to the
                // width minus a margin of 2, 4 or 6, which grows with the corner radius.
                if (size.Width >= channelArea.Width / 2)
                {
                    if (channelArea.Width < 18)
                    {
                        fontSizeMultiplier = (float)(channelArea.Width - 2) / size.Width;
                    }
                    else if (channelArea.Width < 28)
                    {
                        fontSizeMultiplier = (float)(channelArea.Width - 4) / size.Width;
                    }
                    else
                    {
                        fontSizeMultiplier = (float)(channelArea.Width - 6) / size.Width;
                    }
                }
                else
                {
                    fontSizeMultiplier = channelArea.Width / 2f / size.Width;
                }

                if (fontSizeMultiplier > 0f)
                {
                    TextFont = new Font(font.FontFamily, font.Size * fontSizeMultiplier);
                }
                else
                {
                    TextFont = null;
                }

                // An info area exists only when rc is taller than it is wide. It lies below the
                // square and runs to rc.Bottom + 1. With rc from y = 1 to bottom 62 and a square
                // bottom of 49, the area starts at 50 and is 14 px tall.
                if (rc.Height > channelArea.Height)
                {
                    InfoFont = new Font(font.FontFamily, ChannelInfoFontSize);
                    InfoArea = new Rectangle(rc.X, channelArea.Bottom + 1, rc.Width, rc.Bottom - channelArea.Bottom + 1);
                }
                else
                {
                    InfoArea = Rectangle.Empty;
                }
            }

            /// <summary>
            /// Builds the outline clockwise from the top-left corner: one quarter arc per corner,
            /// each moved by changing the arc's X or Y, then closed. A radius of 0 yields a plain
            /// rectangle.
            /// </summary>
            private GraphicsPath RoundedRect(Rectangle bounds, int radius)
            {
                int diameter = radius * 2;
                Size size = new Size(diameter, diameter);
                Rectangle arc = new Rectangle(bounds.Location, size);
                GraphicsPath path = new GraphicsPath();

                if (radius == 0)
                {
                    path.AddRectangle(bounds);
                    return path;
                }
                // top left arc  
                path.AddArc(arc, 180, 90);

                // top right arc  
                arc.X = bounds.Right - diameter;
                path.AddArc(arc, 270, 90);

                // bottom right arc  
                arc.Y = bounds.Bottom - diameter;
                path.AddArc(arc, 0, 90);

                // bottom left arc 
                arc.X = bounds.Left;
                path.AddArc(arc, 90, 90);

                path.CloseFigure();
                return path;
            }
        }

        /// <summary>
        /// Designer container; nothing in this class assigns it.
        /// </summary>
        private IContainer components;

        /// <summary>
        /// Detaches from the receiver manager and the project so those sources neither keep this
        /// control alive nor call into it after disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                if (ReceiverManager != null)
                {
                    ReceiverManager.IssueEvent -= ReceiverManager_IssueEvent;
                    ReceiverManager.StartAndStopMeasureProgressEvent -= ReceiverManager_StartAndStopMeasureProgressEvent;
                }
                if (Project != null)
                {
                    Project.ReceiverList.ListChanged -= Receivers_ListChanged;
                    Project.ChannelStateChangedEvent -= ProjectData_ChannelStateChangedEvent;
                }
            }
            SelectionPen.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            SuspendLayout();
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            DoubleBuffered = true;
            Name = "ChannelSelectorControl";
            Size = new Size(763, 60);
            Load += ChannelSelectorControl_Load;
            Paint += ChannelViewControl_Paint;
            MouseUp += ChannelViewControl_MouseUp;
            Resize += ChannelViewControl_Resize;
            ResumeLayout(false);
        }


        #endregion

    }
}
