/*
 * Paints a horizontal distance ruler as a WinForms control: a baseline with end stops, the start
 * and end distances as text, evenly spaced labelled tick marks, and column captions along the top.
 * Setting DistanceTo, changing padding or resizing recomputes the tick spacing in
 * CalculateAndSetScaleIntervals. OnPaint then reads the two fields that method sets. Column
 * captions come from whatever list was last passed to SetColumns.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuadaLor.Language;

namespace Talon.Controls
{
    public class DistanceScaleControl : UserControl
    {
        /// <summary>
        /// Target minimum pixel gap between ticks; the chosen interval is rounded up, so ticks end
        /// up at least about this far apart.
        /// </summary>
        private const int MinimumScaleMarkerDistance = 100;

        private double distanceTo;
        /// <summary>
        /// Distance between adjacent ticks, always a power of ten once computed; zero until then,
        /// which suppresses the scale.
        /// </summary>
        private int DistancePerScaleMarker;

        private readonly Pen LinePen;
        private readonly SolidBrush LineBrush;
        private List<ColumnInfo>? Columns;
        private IContainer? components;
        private int PixelsPerScaleMarker = MinimumScaleMarkerDistance; // Initialize to something sensible


        public DistanceScaleControl()
        {
            this.InitializeComponent();
            // The brush and pen take ForeColor once, here, so a later ForeColor change does not
            // alter the line or the distance text.
            this.LineBrush = new SolidBrush(this.ForeColor);
            this.LinePen = new Pen(this.LineBrush);
        }


        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Draw a horizontal line along the bottom of the control.
            e.Graphics.DrawLine(this.LinePen,
                                base.Padding.Left,
                                base.Height - 2,
                                base.Width - base.Padding.Right,
                                base.Height - 2);

            // Draw an end stop at both ends of the line.
            e.Graphics.DrawLine(this.LinePen,
                                base.Padding.Left,
                                base.Height - 5,
                                base.Padding.Left,
                                base.Height - 2);

            e.Graphics.DrawLine(this.LinePen,
                                base.Width - base.Padding.Right,
                                base.Height - 5,
                                base.Width - base.Padding.Right,
                                base.Height - 2);

            // DistanceFrom is drawn with default formatting, while DistanceTo uses one decimal
            // place.
            e.Graphics.DrawString($"{this.DistanceFrom}", this.Font, this.LineBrush, (float)(base.Padding.Left), 1);

            string s = $"{this.DistanceTo:N1}";
            SizeF size = e.Graphics.MeasureString(s, this.Font);
            // Right-aligns the end label by subtracting its measured width from the right padding
            // edge.
            e.Graphics.DrawString(s, this.Font, this.LineBrush, base.Width - base.Padding.Right - size.Width, 1);

            // Draw a scale to the right of the DistanceFrom mark
            if (this.distanceTo > 0.0 && this.DistancePerScaleMarker > 0)
            {
                int distance = this.DistancePerScaleMarker;
                // The first tick sits one interval in from the left and is labelled with the
                // interval itself, so labels are offsets from the start rather than absolute
                // values that include DistanceFrom.
                int x = this.PixelsPerScaleMarker + base.Padding.Left; // Start with an indent
                while (x < (base.Width - base.Padding.Right))
                {
                    string distanceStr = $"{distance}";
                    e.Graphics.DrawLine(this.LinePen,
                                        x,
                                        base.Height - 5,
                                        x,
                                        base.Height - 2);

                    SizeF textSize = e.Graphics.MeasureString(distanceStr, this.Font);
                    // Centres the label horizontally on the tick and places it just above the tick
                    // mark.
                    e.Graphics.DrawString(
                        distanceStr,
                        this.Font,
                        this.LineBrush,
                        x - textSize.Width / 2,
                        base.Height - 7 - textSize.Height);

                    x += PixelsPerScaleMarker;
                    distance += this.DistancePerScaleMarker;
                }
            }

            DrawColumns(e.Graphics);
        }


        private void CalculateAndSetScaleIntervals()
        {
            // Round the scale to a maximum of 1 in X, where x is a power of 10.
            // For example, if the distance width is 2,500m we make each
            // scale marker a multiple of 100m.

            int availableWidthPixels = base.Width - this.Padding.Horizontal;

            int pixels = 1;

            // With no distance or no usable width, the previous interval values are left
            // unchanged.
            if (this.distanceTo > 0 && availableWidthPixels > 0)
            {
                // This is the distance covered by 100 pixels, for example DistanceTo 2500 across
                // 330 pixels gives about 757.6, which the loop below rounds up to 1000.
                double metres = (this.distanceTo / availableWidthPixels) * MinimumScaleMarkerDistance;

                while (metres > pixels)
                {
                    pixels *= 10;
                }

                this.DistancePerScaleMarker = pixels;

                // Converts the interval back to pixels, continuing the example: 330 / 2500 * 1000
                // = 132 pixels per tick, truncated to an int.
                this.PixelsPerScaleMarker = (int)((availableWidthPixels / this.distanceTo) * this.DistancePerScaleMarker);
            }
        }


        protected override void OnPaddingChanged(EventArgs e)
        {
            base.OnPaddingChanged(e);

            this.CalculateAndSetScaleIntervals();
        }


        public double DistanceFrom { get; set; }


        public double DistanceTo
        {
            get => this.distanceTo;

            set
            {
                if (value != this.distanceTo)
                {
                    this.distanceTo = value;
                    this.CalculateAndSetScaleIntervals();
                }
            }
        }


        public void SetColumns(List<ColumnInfo> columns)
        {
            this.Columns = columns;
        }

        private void DrawColumns(Graphics g)
        {
            // Captions start at the control's left edge and ignore Padding; each column advances x
            // by its own Width.
            int x = 1;
            string? text = null;

            if (this.Columns != null)
            {
                using (var brush = new SolidBrush(this.ForeColor))
                {
                    foreach (ColumnInfo col in this.Columns)
                    {
                        switch (col.ColumnType)
                        {
                            case ColumnTypeEnum.Active:
                                text = "?";
                                break;
                            case ColumnTypeEnum.Number:
                                text = "#";
                                break;
                            case ColumnTypeEnum.Length:
                                text = Resources.Length_Text;
                                break;

                            case ColumnTypeEnum.GpsFilter:
                                text = "GPS Filter";
                                break;
                        }

                        // Each caption is laid out inside a rectangle one pixel narrower than its
                        // column and nearly the full control height.
                        g.DrawString(text, this.Font, brush, new RectangleF(x, 1, col.Width - 1, this.Height - 2), null);

                        x += col.Width;
                    }
                }
            }
        }

        /// <summary>
        /// Subscribed in InitializeComponent, so every width change recomputes the tick interval.
        /// </summary>
        private void DistanceScaleControl_Resize(object? sender, EventArgs e)
        {
            this.CalculateAndSetScaleIntervals();
        }


        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }


        /// <summary>
        /// The Resize subscription made here is what keeps the scale in step with the control's
        /// width.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Name = "DistanceScaleControl";
            this.Size = new Size(330, 48);
            this.Resize += new EventHandler(this.DistanceScaleControl_Resize);
            this.ResumeLayout(false);
        }
    }
}
