/*
 * Draws a schematic of an antenna array as a row of sender rectangles above a row of receiver
 * rectangles, with a blue cross at the array centre and a black marker for the prism position, and
 * lets the user toggle each channel's Active flag through checkboxes drawn over the receivers.
 * RefreshData computes the layout fields (rcArray, antenna counts, column width, scroll bar) and
 * fills the two numeric edits, converting from metres to the chosen unit system. The Paint handler
 * reads those fields and rebuilds checkBoxes, which MouseClick then hit-tests. Editing either
 * numeric edit writes the prism offset back to the channel configuration in metres.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;

using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

using QuadaLor.Core;
using QuadaLor.Language;

using Talon.ViewModels;

using static QuadaLor.Core.ArrayPlacementTypeEnum;

namespace Talon.Controls
{
    public class SettingWithPositionCenterControl : XtraUserControl, ISettingComponent
    {
        /// <summary>
        /// Smallest pixel width of one sender column; a narrower computed width switches on the
        /// horizontal scroll bar instead.
        /// </summary>
        private const int MinimumWidthPerAntenna = 60;
        /// <summary>
        /// Divisor applied in Paint to the column width for Perpendicular placement or to the
        /// rectangle height for Inline placement, so 1 / 1.5 turns 45 pixels into 30.
        /// </summary>
        private const double WidthToHeightFactorForInLine = 1.5;

        /// <summary>
        /// Stays null until the configuration overload of LoadData runs; until then RefreshData
        /// computes nothing and Paint only clears the background.
        /// </summary>
        private ChannelConfigListViewModel ChannelConfig;
        /// <summary>
        /// Held false while RefreshData sets the edit values, so that those programmatic changes
        /// are not written back through SetPrismOffsetFromCenter.
        /// </summary>
        private bool EnableEvents;
        private Font _fontChannelText;
        /// <summary>
        /// This field and lastUsedWidth are the keys that decide whether RefreshData rebuilds the
        /// layout.
        /// </summary>
        private int lastDrawnChannelCount;
        private int lastUsedWidth;
        private bool loadComplete;
        /// <summary>
        /// Point.Empty means no button is held, so a press exactly at (0,0) does not start a drag.
        /// </summary>
        private Point mouseDownPosition;
        private int numberOfReceivers;
        private int numberOfSenders;
        private IProject _project;
        private Rectangle rcArray;
        /// <summary>
        /// Height of one line of the control's font, reserved above and below rcArray for the
        /// marker text.
        /// </summary>
        private readonly int spaceAtTopBottomForInfoText;
        private UnitSystemEnum unitSystem;
        private int widthPerAntennaIncSpace;
        private IContainer components;
        private LabelControl labelControlTitle;
        private CommonControls.UpDownNumericEdit upDownNumericEditYpos;
        private CommonControls.UpDownNumericEdit upDownNumericEditXpos;
        private LabelControl labelControlYpos;
        private LabelControl labelControlXpos;
        private PictureEdit pictureEdit1;
        private LabelControl labelControlTravelDirection;
        private DevExpress.XtraEditors.HScrollBar hScrollBar1;
        /// <summary>
        /// Hit regions in the order they were painted; entry i belongs to ChannelConfig[i], because
        /// each receiver adds channel 2i and then 2i+1 and painting stops adding at the first
        /// clipped checkbox. The list is rebuilt on every paint.
        /// </summary>
        private readonly List<Region> checkBoxes = new List<Region>();

        public SettingWithPositionCenterControl(IProject project = null)
        {
            // The child controls must exist before InitLanguage sets their texts.
            InitializeComponent();

            InitLanguage();

            Project = project;

            // The measured line height fixes the top and bottom text bands for the lifetime of the
            // control.
            SizeF sx = this.CreateGraphics().MeasureString("Text", this.Font);
            spaceAtTopBottomForInfoText = (int)Math.Ceiling(sx.Height);
            // Two points smaller than the control font; Paint uses it only to measure the height
            // of a channel number.
            _fontChannelText = new(Font.FontFamily, Font.Size - 2);


        }


        /// <summary>
        /// The unit system is re-read from the application settings only when a different project
        /// is assigned; assigning the same project again keeps the previous unit system.
        /// </summary>
        private IProject Project
        {
            get => _project;
            set
            {
                if (_project != value)
                {
                    _project = value;
                    unitSystem = Properties.Settings.Default.UnitSystemMetric ? UnitSystemEnum.Metric : UnitSystemEnum.Imperial;
                }
            }
        }

        public void CleanUp()
        {
        }

        public void InvalidateControl()
        {
        }

        /// <summary>
        /// Does not reset lastDrawnChannelCount, so the layout is only rebuilt if the channel count
        /// or width has changed.
        /// </summary>
        public void LoadData(IProject project)
        {
            Project = project;
            loadComplete = true;
            RefreshData();
        }

        public void LoadData(ChannelConfigListViewModel channelConfig)
        {
            ChannelConfig = channelConfig;
            // A configuration loaded anew is laid out and shown again, even with the same channel
            // count and width.
            lastDrawnChannelCount = -1;
            loadComplete = true;
            RefreshData();
        }

        /// <summary>
        /// Recomputes the layout and edit values when needed and requests a repaint; it is called
        /// by both LoadData overloads, the Load handler and every resize.
        /// </summary>
        public void RefreshData()
        {
            EnableEvents = false;
            // When ChannelSeparation is NaN the centre stays at (0,0), so the X edit shows 0 and
            // the Y edit shows only the negated YposRelative.
            PointF centre = PointF.Empty;

            if (ChannelConfig != null)
            {
                // Layout is only rebuilt when a configuration is loaded or the channel count or
                // control width changes. Other changes to the configuration do not recompute
                // rcArray, the antenna counts or the edit values here.
                if (ChannelConfig.Count != lastDrawnChannelCount || Width != lastUsedWidth)
                {
                    if (!double.IsNaN(ChannelConfig.ChannelSeparation))
                    {
                        centre = new PointF((float)ChannelConfig.CentreX, 0);
                    }

                    lastDrawnChannelCount = ChannelConfig.Count;
                    lastUsedWidth = this.Width;
                    // The array area runs from the left padding to just left of the Y edit, and
                    // from one text band below the title to one text band above the X edit.
                    rcArray = new Rectangle(Padding.Left,
                        labelControlTitle.Bottom + 2 + spaceAtTopBottomForInfoText,
                        upDownNumericEditYpos.Left - Padding.Left - 2,
                        upDownNumericEditXpos.Top - labelControlTitle.Bottom - 2 - spaceAtTopBottomForInfoText * 2);

                    // The sender row is one column wider when the count is even: 5 channels give 3
                    // receivers and 3 senders, 6 channels give 3 receivers and 4 senders, and 0
                    // channels give 0 and 1, which keeps the next division away from zero.
                    numberOfReceivers = (int)Math.Ceiling(ChannelConfig.Count / 2.0);
                    numberOfSenders = numberOfReceivers + ((ChannelConfig.Count % 2 == 0) ? 1 : 0);
                    // Integer division, e.g. a 270-pixel area with 4 senders gives 67 pixels per
                    // column.
                    widthPerAntennaIncSpace = rcArray.Width / numberOfSenders;
                    //We have at least 2 channels thus 1 Tx and 1 Rx and we don't allow less than MinimumWidthPerAntenna
                    if (widthPerAntennaIncSpace < MinimumWidthPerAntenna)
                    {
                        hScrollBar1.Visible = true;
                        // The array area is shortened so the visible scroll bar does not overlap
                        // the drawing.
                        rcArray.Height = hScrollBar1.Top - 2 - rcArray.Top;
                        widthPerAntennaIncSpace = MinimumWidthPerAntenna;
                        var tw = widthPerAntennaIncSpace * numberOfSenders;
                        // The reachable scroll range ends at Maximum minus LargeChange, which
                        // these lines make equal to the hidden overflow: a 200-pixel area with 5
                        // senders gives tw 300, Maximum 100, LargeChange 100, final Maximum 200,
                        // so values run from 0 to 100.
                        hScrollBar1.Maximum = (tw - rcArray.Width);
                        hScrollBar1.LargeChange = Math.Min(rcArray.Width, tw - rcArray.Width);
                        hScrollBar1.SmallChange = widthPerAntennaIncSpace;
                        hScrollBar1.Maximum += hScrollBar1.LargeChange;
                    }
                    else
                    {
                        hScrollBar1.Visible = false;
                    }

                    //Update the ypos X
                    if (ChannelConfig.Count > 0 && !double.IsNaN(ChannelConfig.WidthBetweenOuterChannels))
                    {
                        // The Y edit shows centre.Y minus YposRelative, and centre.Y is always 0
                        // here, so it shows the negated YposRelative in display units.
                        upDownNumericEditXpos.Value = (decimal)CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, centre.X);
                        upDownNumericEditYpos.Value = (decimal)CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, centre.Y - ChannelConfig.YposRelative);
                    }
                    // Replaces the title set by InitLanguage with one that includes the channel
                    // count.
                    labelControlTitle.Text = ($"{Resources.PrismPosition_Text} ({ChannelConfig.Count} {Resources.Channels_Text})");
                    Invalidate();
                }
            }

            EnableEvents = true;
        }

        private void InitLanguage()
        {
            labelControlTitle.Text = Resources.CenterPosition_Text;
            labelControlTravelDirection.Text = Resources.PositiveY_Text;
            labelControlXpos.Text = Resources.Xposition_Text + " (" + Constants.DistanceUnitStringMeterOrFeet + ")";
            labelControlYpos.Text = Resources.Yposition_Text + " (" + Constants.DistanceUnitStringMeterOrFeet + ")";
        }

        private void UpDownNumericEditYpos_EditValueChanged(object sender, EventArgs e)
        {
            // A null configuration makes the comparison false. Both edits are read so that the
            // full offset is sent whichever one changed, converted to metres and rounded to four
            // decimals.
            if (EnableEvents && ChannelConfig?.Count > 0)
            {
                var x = Math.Round(CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, (double)upDownNumericEditXpos.Value), 4);
                var y = Math.Round(CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, (double)upDownNumericEditYpos.Value), 4);
                ChannelConfig?.SetPrismOffsetFromCenter(x, y);
                Invalidate();
            }
        }

        private void UpDownNumericEditXpos_EditValueChanged(object sender, EventArgs e)
        {
            // Same conversion as the Y handler, so either edit produces an identical call.
            if (EnableEvents && ChannelConfig?.Count > 0)
            {
                var x = Math.Round(CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, (double)upDownNumericEditXpos.Value), 4);
                var y = Math.Round(CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, (double)upDownNumericEditYpos.Value), 4);
                ChannelConfig?.SetPrismOffsetFromCenter(x, y);
                Invalidate();
            }

        }

        private void SettingWithPositionCenterControl_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.Clear(Constants.ColorBackgroundTouchControls);

            // Needs at least two channels and a layout already computed by RefreshData.
            if (ChannelConfig?.Count > 1 && rcArray != Rectangle.Empty)
            {

                var h = (int)Math.Ceiling(e.Graphics.MeasureString("1", _fontChannelText).Height);
                StringFormat stringFormat = new StringFormat();
                stringFormat.LineAlignment = StringAlignment.Center;
                stringFormat.Alignment = StringAlignment.Center;

                // With the scroll bar visible this offset makes the first sender column start at x
                // = 2 - scroll value; without it the offset is 0 and the rows are centred in
                // rcArray.
                var scrollOffset = rcArray.Width / 2 - widthPerAntennaIncSpace * numberOfSenders / 2;
                scrollOffset = hScrollBar1.Visible ? -scrollOffset - hScrollBar1.Value : 0;

                // Each of the two rows gets half of the array height minus a 4-pixel gap.
                var h2 = (rcArray.Height - 4) / 2;
                var rowHeight = h2;
                double numPixelsForSeparation = 0;
                var w = widthPerAntennaIncSpace;
                // Caps the column so its rectangle is no wider than the row is high, e.g. a
                // 40-pixel row limits a 67-pixel column to 44.
                if (w - 4 > rowHeight) w = rowHeight + 4;
                if (ChannelConfig.WidthBetweenOuterChannels != 0)
                {
                    //try to find out how many pixels will be reserved for the slip space between two antennas.
                    numPixelsForSeparation = ChannelConfig.ChannelSeparation * 2 * (ChannelConfig.ReceiverCount + 1) / (numberOfSenders * w);
                }

                if (ChannelConfig.ArrayPlacementType == Perpendicular)
                {
                    w = (int)(w * (1 / WidthToHeightFactorForInLine));
                }
                else if (ChannelConfig.ArrayPlacementType == Inline)
                {
                    h2 = (int)(h2 * (1 / WidthToHeightFactorForInLine));
                }

                Rectangle rc = Rectangle.Empty;
                var x = rcArray.Width / 2 - w * numberOfSenders / 2 + scrollOffset;
                x += 2;
                rc.Width = w - 4;
                rc.Y = rcArray.Top;
                // Inline rectangles are shortened, so they are moved down to sit on the bottom of
                // the sender row.
                if (ChannelConfig.ArrayPlacementType == Inline)
                {
                    rc.Y += rowHeight - h2;
                }
                rc.Height = h2;

                var ptrSize = CheckBoxRenderer.GetGlyphSize(e.Graphics, CheckBoxState.CheckedNormal);
                // Each checkbox is inset from its side of the receiver rectangle by a quarter of
                // the column width when the column is wider than two glyphs, otherwise by half a
                // glyph.
                var spaceCheckBoxFromSide = w / 2 > ptrSize.Width ? (w / 4) : (ptrSize.Width / 2);

                checkBoxes.Clear();

                using (SolidBrush orangeBrush = new SolidBrush(Color.Orange))
                {
                    //Draw Senders
                    for (int i = 0; i < numberOfSenders; i++, x += w)
                    {
                        // Rectangles crossing the right edge of the array area are clipped, and
                        // the loop stops at the first one that starts past it.
                        rc.X = x;
                        if (rc.Right > rcArray.Right)
                        {
                            if (rc.Left > rcArray.Right)
                            {
                                break;
                            }
                            rc.Width = rcArray.Right - rc.Left;
                        }
                        e.Graphics.FillRectangle(orangeBrush, rc);

                    }

                    //To property Draw rect Receivers
                    rc.Y = rcArray.Height / 2 + 2 + rcArray.Top;
                    x = rcArray.Width / 2 - w * numberOfReceivers / 2 + scrollOffset;
                    x += 2;
                    Rectangle rectChk = new Rectangle();
                    // The checkbox row sits just above the receiver rectangles, inside the sender
                    // row.
                    rectChk.Y = rc.Y - ptrSize.Height - 2;
                    rectChk.Width = rectChk.Height = ptrSize.Width;
                    rc.Width = w - 4;

                    //Draw Receivers
                    for (int i = 0; i < numberOfReceivers; i++, x += w)
                    {
                        rc.X = x;
                        if (rc.Right > rcArray.Right)
                        {
                            if (rc.Left > rcArray.Right)
                            {
                                break;
                            }
                            rc.Width = rcArray.Right - rc.Left;
                        }
                        e.Graphics.FillRectangle(orangeBrush, rc);
                        e.Graphics.DrawString((i + 1).ToString(), Font, Brushes.Black, rc.Location);
                        // First checkbox of this receiver, for channel 2i, with its 1-based number
                        // drawn centred above it.
                        rectChk.X = rc.X + (spaceCheckBoxFromSide - ptrSize.Width / 2);
                        if (rectChk.Left > rcArray.Right)
                        {
                            break;
                        }
                        Region r = new Region(rectChk);
                        checkBoxes.Add(r);
                        var b = ChannelConfig[i * 2].Active;
                        CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(rectChk.X, rectChk.Y), b ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                        e.Graphics.DrawString((i * 2 + 1).ToString(), Font, Brushes.Blue, rectChk.Location.X + rectChk.Width / 2, rectChk.Location.Y - h / 2, stringFormat);

                        // With an odd channel count the last receiver gets only one checkbox.
                        if (i * 2 + 1 >= ChannelConfig.Count)
                        {
                            break;
                        }
                        // Second checkbox, for channel 2i+1, mirrored at the same inset from the
                        // right side.
                        rectChk.X = rc.X + w - (spaceCheckBoxFromSide + ptrSize.Width / 2);
                        if (rectChk.Left > rcArray.Right)
                        {
                            break;
                        }
                        r = new Region(rectChk);
                        checkBoxes.Add(r);
                        b = ChannelConfig[i * 2 + 1].Active;
                        CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(rectChk.X, rectChk.Y), b ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                        e.Graphics.DrawString((i * 2 + 2).ToString(), Font, Brushes.Blue, rectChk.Location.X + rectChk.Width / 2, rectChk.Location.Y - h / 2, stringFormat);

                    }
                }

                using (var penCentre = new Pen(new SolidBrush(Color.Blue)))
                {
                    penCentre.Width = 4;
                    Rectangle rcCentre;

                    if (numPixelsForSeparation == 0)
                    {
                        // Inflating the 1x1 rectangle by 7 on each side gives a 15x15 box whose
                        // diagonals form the cross.
                        rcCentre = new Rectangle(rcArray.X + rcArray.Width / 2 + scrollOffset, rcArray.Top + rcArray.Height / 2, 1, 1);
                    }
                    else
                    {
                        rcCentre = new Rectangle(rcArray.Left + rcArray.Width / 2 + scrollOffset, rcArray.Top + rcArray.Height / 2, 1, 1);
                    }
                    rcCentre.Inflate(7, 7);
                    e.Graphics.DrawLine(penCentre, rcCentre.X, rcCentre.Y, rcCentre.X + rcCentre.Width, rcCentre.Y + rcCentre.Height);
                    e.Graphics.DrawLine(penCentre, rcCentre.X + rcCentre.Width, rcCentre.Y, rcCentre.X, rcCentre.Y + rcCentre.Height);
                }

                using (SolidBrush darkBrush = new SolidBrush(Color.Black))
                {
                    Rectangle rcBlack;
                    Point p = Point.Empty;

                    var xpos1 = ChannelConfig[0].XposRelative;
                    var xpos2 = -ChannelConfig[0].XposRelative; //The last will be the mirror of the first
                    // Midpoint of the first and last channel positions, e.g. first -2 and last 4
                    // give 1, and a symmetric -3 and 3 give 0.
                    var xpos = xpos1 + (xpos2 + ChannelConfig[ChannelConfig.Count - 1].XposRelative) / 2.0;

                    if (numPixelsForSeparation == 0)
                    {
                        rcBlack = new Rectangle(rcArray.X + rcArray.Width / 2 + scrollOffset, rcArray.Top + rcArray.Height / 2, 1, 1);
                    }
                    else
                    {
                        // Places the marker -xpos and YposRelative metres from the centre, scaled
                        // to pixels; a positive YposRelative moves it down.
                        rcBlack = new Rectangle((int)(-xpos / numPixelsForSeparation) + rcArray.Left + rcArray.Width / 2 + scrollOffset, (int)(ChannelConfig.YposRelative / numPixelsForSeparation) + rcArray.Top + rcArray.Height / 2, 1, 1);
                    }


                    bool niceTextPosition = false;
                    // A marker outside the array area is moved into the reserved text band above
                    // or below, and the text position is then computed.
                    if (rcBlack.Top < rcArray.Top)
                    {
                        niceTextPosition = true;
                        rcBlack.Y = rcArray.Top - spaceAtTopBottomForInfoText / 2;
                    }
                    else if (rcBlack.Bottom > rcArray.Bottom)
                    {
                        niceTextPosition = true;
                        rcBlack.Y = rcArray.Bottom + spaceAtTopBottomForInfoText / 2;
                    }

                    //To avoid the arrow to be outside the array drawing area.
                    if (rcBlack.X < rcArray.Left + 6)
                    {
                        niceTextPosition = true;
                        rcBlack.X = rcArray.Left + 6;//found by testing
                    }
                    else if (rcBlack.Right > rcArray.Right - 6)
                    {
                        niceTextPosition = true;
                        rcBlack.X = rcArray.Right - 6;//found by testing
                    }

                    // Converted to display units and rounded to three decimals for the label only;
                    // the configuration itself is not changed.
                    PointD pt = ChannelConfig.PrismOffsetFromCentre;
                    pt.X = CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, pt.X);
                    pt.Y = CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, pt.Y);

                    //These values should be rounded at 3 decimals and not show negative 0 values by taking their absolute value.
                    pt.X = Math.Round(pt.X, 3);
                    pt.Y = Math.Round(pt.Y, 3);

                    string strToDraw;
                    // When the X offset rounds to zero only the distance |YposRelative| is shown;
                    // otherwise both absolute offsets are shown as "(x;y)".
                    if (pt.X == 0)
                    {
                        //Y from center to the axis of the line of antennas is the radius
                        strToDraw = string.Format("{0:0.###}", Math.Abs(CoreService.ConvertToMeterOrFeetFromMeter(unitSystem, ChannelConfig.YposRelative)));
                    }
                    else
                    {
                        strToDraw = string.Format("({0:0.###};{1:0.###})", Math.Abs(pt.X), Math.Abs(pt.Y));
                    }

                    //Come up with a point to draw the string
                    if (niceTextPosition)
                    {
                        p.X = rcBlack.Right + 10;
                        p.Y = rcBlack.Y - spaceAtTopBottomForInfoText / 2;
                        SizeF sizeF = e.Graphics.MeasureString(strToDraw, Font);
                        if (p.X + sizeF.Width > rcArray.Right)
                        {
                            p.X = (int)(rcBlack.Left - sizeF.Width - 10);
                        }
                    }

                    //Draw the antenna position
                    rcBlack.Inflate(3, 3);
                    e.Graphics.FillEllipse(darkBrush, rcBlack);
                    rcBlack.Inflate(3, 3);
                    e.Graphics.DrawEllipse(new Pen(darkBrush), rcBlack);
                    if (p != Point.Empty)
                    {
                        using (Pen pn = new Pen(Brushes.Red, 2))
                        {
                            //Draw a line if we could not draw text on the same line
                            if (p.X != 0 && p.Y == 0)
                            {
                                e.Graphics.DrawLine(pn, rcBlack.X, rcBlack.Bottom + 2, rcBlack.Right, rcBlack.Bottom + 2);
                            }

                            if (p.Y != 0)
                            {
                                e.Graphics.DrawString(strToDraw, Font, Brushes.Blue, p);
                            }
                        }
                    }
                }
            }
        }

        private void SettingWithUpDownControl_Load(object sender, EventArgs e)
        {
            //Only happens the first time
            if (!loadComplete)
            {
                loadComplete = true;
                RefreshData();
            }
        }

        private void SettingWithPositionCenterControl_MouseClick(object sender, MouseEventArgs e)
        {
            // The first region containing the click toggles the matching channel; clicks before
            // the first paint find no regions.
            for (int i = 0; i < checkBoxes.Count; i++)
            {
                if (checkBoxes[i].IsVisible(e.Location))
                {
                    ChannelConfig[i].Active = !ChannelConfig[i].Active;
                    Invalidate();
                    break;
                }
            }
        }

        private void HScrollBar1_ValueChanged(object sender, EventArgs e)
        {
            // Scrolling changes only the scroll offset used in Paint, so a repaint is enough.
            Invalidate();
        }

        private void SettingWithPositionCenterControl_Resize(object sender, EventArgs e)
        {
            // A width change is one of the layout keys, so this rebuilds the layout.
            RefreshData();
        }

        private void SettingWithPositionCenterControl_MouseDown(object sender, MouseEventArgs e)
        {
            mouseDownPosition = e.Location;
        }

        private void SettingWithPositionCenterControl_MouseUp(object sender, MouseEventArgs e)
        {
            mouseDownPosition = Point.Empty;
        }

        private void SettingWithPositionCenterControl_MouseMove(object sender, MouseEventArgs e)
        {
            // Dragging only scrolls when the scroll bar is visible and a button was pressed over
            // the control itself.
            if (mouseDownPosition != Point.Empty && hScrollBar1.Visible)
            {
                int dragDelta = e.Location.X - mouseDownPosition.X;
                // Moves under 4 pixels are ignored; larger ones scroll against the drag direction,
                // e.g. dragging 10 pixels right at value 50 gives 40, kept within 0 and Maximum
                // minus LargeChange.
                if (Math.Abs(dragDelta) > 3)
                {
                    int newScrollValue = hScrollBar1.Value - dragDelta;
                    if (newScrollValue < 0)
                    {
                        newScrollValue = 0;
                    }
                    else if (newScrollValue > hScrollBar1.Maximum - hScrollBar1.LargeChange)
                    {
                        newScrollValue = hScrollBar1.Maximum - hScrollBar1.LargeChange;
                    }

                    // The anchor moves to the current pointer position, so each step scrolls only
                    // by the movement since the last one.
                    mouseDownPosition.X = e.X;
                    hScrollBar1.Value = newScrollValue;
                }
            }
        }

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingWithPositionCenterControl));
            labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            labelControlYpos = new DevExpress.XtraEditors.LabelControl();
            labelControlXpos = new DevExpress.XtraEditors.LabelControl();
            upDownNumericEditXpos = new CommonControls.UpDownNumericEdit();
            upDownNumericEditYpos = new CommonControls.UpDownNumericEdit();
            pictureEdit1 = new DevExpress.XtraEditors.PictureEdit();
            labelControlTravelDirection = new DevExpress.XtraEditors.LabelControl();
            hScrollBar1 = new DevExpress.XtraEditors.HScrollBar();
            ((ISupportInitialize)upDownNumericEditXpos.Properties).BeginInit();
            ((ISupportInitialize)upDownNumericEditYpos.Properties).BeginInit();
            ((ISupportInitialize)pictureEdit1.Properties).BeginInit();
            SuspendLayout();
            // 
            // labelControlTitle
            // 
            labelControlTitle.Appearance.Options.UseTextOptions = true;
            labelControlTitle.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
            labelControlTitle.AppearanceDisabled.Options.UseTextOptions = true;
            labelControlTitle.AppearanceDisabled.TextOptions.HAlignment = HorzAlignment.Center;
            labelControlTitle.AppearanceHovered.Options.UseTextOptions = true;
            labelControlTitle.AppearanceHovered.TextOptions.HAlignment = HorzAlignment.Center;
            labelControlTitle.AppearancePressed.Options.UseTextOptions = true;
            labelControlTitle.AppearancePressed.TextOptions.HAlignment = HorzAlignment.Center;
            labelControlTitle.AutoSizeMode = LabelAutoSizeMode.Vertical;
            labelControlTitle.Dock = DockStyle.Top;
            labelControlTitle.Location = new Point(0, 0);
            labelControlTitle.Name = "labelControlTitle";
            labelControlTitle.Size = new Size(372, 13);
            labelControlTitle.TabIndex = 2;
            labelControlTitle.Text = "Center position";
            // 
            // labelControlYpos
            // 
            labelControlYpos.Anchor = AnchorStyles.Right;
            labelControlYpos.Location = new Point(290, 40);
            labelControlYpos.Name = "labelControlYpos";
            labelControlYpos.Size = new Size(62, 13);
            labelControlYpos.TabIndex = 5;
            labelControlYpos.Text = "Y position(m)";
            // 
            // labelControlXpos
            // 
            labelControlXpos.Anchor = AnchorStyles.Bottom;
            labelControlXpos.Location = new Point(49, 158);
            labelControlXpos.Name = "labelControlXpos";
            labelControlXpos.Size = new Size(62, 13);
            labelControlXpos.TabIndex = 5;
            labelControlXpos.Text = "X position(m)";
            // 
            // upDownNumericEditXpos
            // 
            upDownNumericEditXpos.Anchor = AnchorStyles.Bottom;
            upDownNumericEditXpos.Location = new Point(134, 154);
            upDownNumericEditXpos.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            upDownNumericEditXpos.Name = "upDownNumericEditXpos";
            upDownNumericEditXpos.Properties.AutoHeight = false;
            upDownNumericEditXpos.Properties.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            upDownNumericEditXpos.Properties.Mask.EditMask = "N3";
            upDownNumericEditXpos.Properties.Mask.UseMaskAsDisplayFormat = true;
            upDownNumericEditXpos.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            upDownNumericEditXpos.Properties.MinValue = new decimal(new int[] { 100, 0, 0, int.MinValue });
            upDownNumericEditXpos.Properties.Padding = new Padding(2);
            upDownNumericEditXpos.Properties.SpinStyle = SpinStyles.None;
            upDownNumericEditXpos.Size = new Size(88, 20);
            upDownNumericEditXpos.TabIndex = 4;
            upDownNumericEditXpos.TextEditEnabled = true;
            upDownNumericEditXpos.Value = new decimal(new int[] { 0, 0, 0, 0 });
            upDownNumericEditXpos.EditValueChanged += UpDownNumericEditXpos_EditValueChanged;
            // 
            // upDownNumericEditYpos
            // 
            upDownNumericEditYpos.Anchor = AnchorStyles.Right;
            upDownNumericEditYpos.Location = new Point(279, 59);
            upDownNumericEditYpos.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            upDownNumericEditYpos.Name = "upDownNumericEditYpos";
            upDownNumericEditYpos.Properties.AutoHeight = false;
            upDownNumericEditYpos.Properties.Increment = new decimal(new int[] { 1, 0, 0, 65536 });
            upDownNumericEditYpos.Properties.Mask.EditMask = "N3";
            upDownNumericEditYpos.Properties.Mask.UseMaskAsDisplayFormat = true;
            upDownNumericEditYpos.Properties.MaxValue = new decimal(new int[] { 100, 0, 0, 0 });
            upDownNumericEditYpos.Properties.MinValue = new decimal(new int[] { 100, 0, 0, int.MinValue });
            upDownNumericEditYpos.Properties.Padding = new Padding(2);
            upDownNumericEditYpos.Properties.SpinStyle = SpinStyles.None;
            upDownNumericEditYpos.Size = new Size(90, 20);
            upDownNumericEditYpos.TabIndex = 4;
            upDownNumericEditYpos.TextEditEnabled = true;
            upDownNumericEditYpos.Value = new decimal(new int[] { 0, 0, 0, 0 });
            upDownNumericEditYpos.EditValueChanged += UpDownNumericEditYpos_EditValueChanged;
            // 
            // pictureEdit1
            // 
            pictureEdit1.Anchor = AnchorStyles.Right;
            pictureEdit1.EditValue = resources.GetObject("pictureEdit1.EditValue");
            pictureEdit1.Location = new Point(279, 85);
            pictureEdit1.Name = "pictureEdit1";
            pictureEdit1.Properties.BorderStyle = BorderStyles.NoBorder;
            pictureEdit1.Properties.ShowCameraMenuItem = CameraMenuItemVisibility.Auto;
            pictureEdit1.Properties.ShowMenu = false;
            pictureEdit1.Properties.SizeMode = PictureSizeMode.Stretch;
            pictureEdit1.Size = new Size(23, 54);
            pictureEdit1.TabIndex = 6;
            // 
            // labelControlTravelDirection
            // 
            labelControlTravelDirection.Anchor = AnchorStyles.Right;
            labelControlTravelDirection.Appearance.Options.UseTextOptions = true;
            labelControlTravelDirection.Appearance.TextOptions.WordWrap = WordWrap.Wrap;
            labelControlTravelDirection.AppearanceHovered.Options.UseTextOptions = true;
            labelControlTravelDirection.AppearanceHovered.TextOptions.WordWrap = WordWrap.Wrap;
            labelControlTravelDirection.AppearancePressed.Options.UseTextOptions = true;
            labelControlTravelDirection.AppearancePressed.TextOptions.WordWrap = WordWrap.Wrap;
            labelControlTravelDirection.AutoSizeMode = LabelAutoSizeMode.Vertical;
            labelControlTravelDirection.Location = new Point(308, 85);
            labelControlTravelDirection.Name = "labelControlTravelDirection";
            labelControlTravelDirection.Size = new Size(61, 54);
            labelControlTravelDirection.TabIndex = 7;
            labelControlTravelDirection.Text = "Positive Y";
            // 
            // hScrollBar1
            // 
            hScrollBar1.Anchor = AnchorStyles.Left | AnchorStyles.Bottom | AnchorStyles.Right;
            hScrollBar1.Location = new Point(2, 139);
            hScrollBar1.Margin = new Padding(2);
            hScrollBar1.Name = "hScrollBar1";
            hScrollBar1.Size = new Size(272, 11);
            hScrollBar1.TabIndex = 8;
            hScrollBar1.Visible = false;
            hScrollBar1.ValueChanged += HScrollBar1_ValueChanged;
            // 
            // SettingWithPositionCenterControl
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(hScrollBar1);
            Controls.Add(labelControlTravelDirection);
            Controls.Add(pictureEdit1);
            Controls.Add(labelControlXpos);
            Controls.Add(labelControlYpos);
            Controls.Add(upDownNumericEditXpos);
            Controls.Add(upDownNumericEditYpos);
            Controls.Add(labelControlTitle);
            DoubleBuffered = true;
            Name = "SettingWithPositionCenterControl";
            Size = new Size(372, 177);
            Load += SettingWithUpDownControl_Load;
            Paint += SettingWithPositionCenterControl_Paint;
            MouseClick += SettingWithPositionCenterControl_MouseClick;
            MouseDown += SettingWithPositionCenterControl_MouseDown;
            MouseMove += SettingWithPositionCenterControl_MouseMove;
            MouseUp += SettingWithPositionCenterControl_MouseUp;
            Resize += SettingWithPositionCenterControl_Resize;
            ((ISupportInitialize)upDownNumericEditXpos.Properties).EndInit();
            ((ISupportInitialize)upDownNumericEditYpos.Properties).EndInit();
            ((ISupportInitialize)pictureEdit1.Properties).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion

        /// <summary>
        /// Pairs an ID with a name; both can only be set by the constructor.
        /// </summary>
        private class ReceiverTypeInfo
        {
            public ReceiverTypeInfo(uint id, string name)
            {
                ID = id;
                Name = name;
            }
            public string Name { get; private set; }
            public uint ID { get; private set; }
        }
    }
}
