// Stand-in for DevExpress XtraMap (DevExpress.XtraMap; not served by any registry; the map renderer is not rebuilt):
// the vector map items (shapes, paths, pins), their attributes and point collections. Each item draws itself
// plainly with GDI+ through the map's MapViewport and can tell whether a screen point hits it.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using DevExpress.Map;

namespace DevExpress.XtraMap
{
    /// <summary>
    /// Only named by a `using static` in the project; it holds no members the project reads.
    /// </summary>
    public class MapItemStyle
    {
    }

    public class MapItemAttribute
    {
        public string Name { get; set; }

        public object Value { get; set; }
    }

    public class MapItemAttributeCollection : Collection<MapItemAttribute>
    {
        /// <summary>
        /// The attribute with the given name, or null when the item has none.
        /// </summary>
        public MapItemAttribute this[string name] => this.FirstOrDefault(o => o.Name == name);

        public void AddRange(IEnumerable<MapItemAttribute> attributes)
        {
            foreach (var attribute in attributes.ToList())
            {
                Add(attribute);
            }
        }
    }

    /// <summary>
    /// The points of a shape or path segment. Every change asks the map to draw again.
    /// </summary>
    public class CoordPointCollection : Collection<CoordPoint>
    {
        private readonly Action _changed;

        internal CoordPointCollection(Action changed)
        {
            _changed = changed;
        }

        public void AddRange(IEnumerable<CoordPoint> points)
        {
            foreach (var point in points.ToList())
            {
                Items.Add(point);
            }

            _changed();
        }

        internal CoordPoint[] Snapshot()
        {
            lock (Items)
            {
                return Items.ToArray();
            }
        }

        protected override void InsertItem(int index, CoordPoint item)
        {
            lock (Items)
            {
                base.InsertItem(index, item);
            }

            _changed();
        }

        protected override void SetItem(int index, CoordPoint item)
        {
            lock (Items)
            {
                base.SetItem(index, item);
            }

            _changed();
        }

        protected override void RemoveItem(int index)
        {
            lock (Items)
            {
                base.RemoveItem(index);
            }

            _changed();
        }

        protected override void ClearItems()
        {
            lock (Items)
            {
                base.ClearItems();
            }

            _changed();
        }
    }

    /// <summary>
    /// Base of every map item. Empty colours and a negative highlighted width mean "use the default".
    /// </summary>
    public abstract class MapItem
    {
        internal static readonly Color DefaultFill = Color.FromArgb(160, 128, 128, 128);
        internal static readonly Color DefaultStroke = Color.FromArgb(64, 64, 64);

        private bool _visible = true;
        private Color _fill = Color.Empty;
        private Color _stroke = Color.Empty;
        private int _strokeWidth = 1;

        public MapItemAttributeCollection Attributes { get; } = new MapItemAttributeCollection();

        public object Tag { get; set; }

        public string ToolTipPattern { get; set; }

        public bool Visible
        {
            get => _visible;
            set { _visible = value; Changed(); }
        }

        public Color Fill
        {
            get => _fill;
            set { _fill = value; Changed(); }
        }

        public Color Stroke
        {
            get => _stroke;
            set { _stroke = value; Changed(); }
        }

        public int StrokeWidth
        {
            get => _strokeWidth;
            set { _strokeWidth = value; Changed(); }
        }

        public Color HighlightedFill { get; set; } = Color.Empty;

        public int HighlightedStrokeWidth { get; set; } = -1;

        /// <summary>
        /// The storage holding the item; set by MapItemCollection.
        /// </summary>
        internal MapItemStorage Storage { get; set; }

        internal void Changed()
        {
            Storage?.OnItemChanged();
        }

        internal Color FillFor(bool highlighted)
        {
            if (highlighted && !HighlightedFill.IsEmpty)
            {
                return HighlightedFill;
            }

            return Fill.IsEmpty ? DefaultFill : Fill;
        }

        internal int StrokeWidthFor(bool highlighted)
        {
            return highlighted && HighlightedStrokeWidth >= 0 ? HighlightedStrokeWidth : StrokeWidth;
        }

        /// <summary>
        /// The text of the tooltip: the item's pattern, else the layer's, with each {Attribute} replaced by
        /// the attribute's value.
        /// </summary>
        internal string GetToolTipText(string layerPattern)
        {
            var pattern = string.IsNullOrEmpty(ToolTipPattern) ? layerPattern : ToolTipPattern;
            if (string.IsNullOrEmpty(pattern))
            {
                return null;
            }

            foreach (var attribute in Attributes.ToList())
            {
                // Only the exact {Name} form is replaced here, so a placeholder that carries a
                // format, such as {Name:N0}, stays as written in this stub, whereas DevExpress
                // applies the format to the attribute's value.
                pattern = pattern.Replace("{" + attribute.Name + "}", Convert.ToString(attribute.Value));
            }

            return pattern;
        }

        internal abstract void Draw(Graphics graphics, MapViewport viewport, bool highlighted);

        internal abstract bool HitTest(MapViewport viewport, PointF point);

        /// <summary>
        /// The points that bound the item, for zooming to fit.
        /// </summary>
        internal abstract IEnumerable<CoordPoint> GetExtentPoints(MapCoordinateSystem coordinateSystem);
    }

    /// <summary>
    /// A shape made of polylines/polygons ("figures") in map coordinates.
    /// </summary>
    public abstract class MapShape : MapItem
    {
        internal class Figure
        {
            public CoordPoint[] Points;
            public bool Closed;
            public bool Filled;
            public Color Fill;
            public Color Stroke;
            public int StrokeWidth;
        }

        internal abstract IEnumerable<Figure> GetFigures(MapCoordinateSystem coordinateSystem, bool highlighted);

        internal override void Draw(Graphics graphics, MapViewport viewport, bool highlighted)
        {
            foreach (var figure in GetFigures(viewport.CoordinateSystem, highlighted))
            {
                var points = viewport.ToScreen(figure.Points);
                if (points.Length == 0)
                {
                    continue;
                }

                if (figure.Filled && points.Length > 2)
                {
                    using (var brush = new SolidBrush(figure.Fill))
                    {
                        graphics.FillPolygon(brush, points);
                    }
                }

                if (figure.StrokeWidth > 0 && points.Length > 1)
                {
                    using (var pen = new Pen(figure.Stroke, figure.StrokeWidth) { LineJoin = LineJoin.Round })
                    {
                        if (figure.Closed)
                        {
                            graphics.DrawPolygon(pen, points);
                        }
                        else
                        {
                            graphics.DrawLines(pen, points);
                        }
                    }
                }
            }
        }

        internal override bool HitTest(MapViewport viewport, PointF point)
        {
            foreach (var figure in GetFigures(viewport.CoordinateSystem, false))
            {
                var points = viewport.ToScreen(figure.Points);
                if (points.Length < 2)
                {
                    continue;
                }

                using (var path = new GraphicsPath())
                using (var pen = new Pen(Color.Black, Math.Max(figure.StrokeWidth, 1) + 4))
                {
                    path.AddLines(points);
                    if (figure.Closed || figure.Filled)
                    {
                        path.CloseFigure();
                    }

                    if ((figure.Filled && points.Length > 2 && path.IsVisible(point)) || path.IsOutlineVisible(point, pen))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal override IEnumerable<CoordPoint> GetExtentPoints(MapCoordinateSystem coordinateSystem)
        {
            return GetFigures(coordinateSystem, false).SelectMany(o => o.Points);
        }

        internal Color StrokeFor()
        {
            return Stroke.IsEmpty ? DefaultStroke : Stroke;
        }
    }

    public class MapPolyline : MapShape
    {
        public MapPolyline()
        {
            Points = new CoordPointCollection(Changed);
        }

        public CoordPointCollection Points { get; }

        internal override IEnumerable<Figure> GetFigures(MapCoordinateSystem coordinateSystem, bool highlighted)
        {
            yield return new Figure { Points = Points.Snapshot(), Stroke = StrokeFor(), StrokeWidth = StrokeWidthFor(highlighted) };
        }
    }

    public class MapPolygon : MapShape
    {
        public MapPolygon()
        {
            Points = new CoordPointCollection(Changed);
        }

        public CoordPointCollection Points { get; }

        internal override IEnumerable<Figure> GetFigures(MapCoordinateSystem coordinateSystem, bool highlighted)
        {
            yield return new Figure
            {
                Points = Points.Snapshot(), Closed = true, Filled = true,
                Fill = FillFor(highlighted), Stroke = StrokeFor(), StrokeWidth = StrokeWidthFor(highlighted)
            };
        }
    }

    /// <summary>
    /// One figure of a MapPath. Empty colours and a negative width are taken from the path.
    /// </summary>
    public class MapPathSegment
    {
        private Action _changed = () => { };

        public MapPathSegment()
        {
            Points = new CoordPointCollection(() => _changed());
        }

        public CoordPointCollection Points { get; }

        public bool IsClosed { get; set; }

        public bool IsFilled { get; set; } = true;

        public Color Fill { get; set; } = Color.Empty;

        public Color Stroke { get; set; } = Color.Empty;

        public int StrokeWidth { get; set; } = -1;

        internal MapPath Owner
        {
            set => _changed = value == null ? (Action)(() => { }) : value.Changed;
        }
    }

    public class MapPathSegmentCollection : Collection<MapPathSegment>
    {
        private readonly MapPath _owner;

        internal MapPathSegmentCollection(MapPath owner)
        {
            _owner = owner;
        }

        protected override void InsertItem(int index, MapPathSegment item)
        {
            base.InsertItem(index, item);
            item.Owner = _owner;
            _owner.Changed();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Owner = null;
            base.RemoveItem(index);
            _owner.Changed();
        }
    }

    public class MapPath : MapShape
    {
        public MapPath()
        {
            Segments = new MapPathSegmentCollection(this);
        }

        public MapPathSegmentCollection Segments { get; }

        internal override IEnumerable<Figure> GetFigures(MapCoordinateSystem coordinateSystem, bool highlighted)
        {
            foreach (var segment in Segments.ToList())
            {
                var fill = segment.Fill.IsEmpty ? FillFor(highlighted) : segment.Fill;
                if (highlighted && !HighlightedFill.IsEmpty)
                {
                    fill = HighlightedFill;
                }

                yield return new Figure
                {
                    Points = segment.Points.Snapshot(), Closed = segment.IsClosed, Filled = segment.IsFilled, Fill = fill,
                    Stroke = segment.Stroke.IsEmpty ? StrokeFor() : segment.Stroke,
                    StrokeWidth = segment.StrokeWidth >= 0 ? segment.StrokeWidth : StrokeWidthFor(highlighted)
                };
            }
        }
    }

    /// <summary>
    /// An ellipse whose Location is its top-left corner. Width and Height are kilometres on a geographic map
    /// and coordinate units on a Cartesian map.
    /// </summary>
    public class MapEllipse : MapShape
    {
        private CoordPoint _location;

        public CoordPoint Location
        {
            get => _location;
            set { _location = value; Changed(); }
        }

        public double Width { get; set; }

        public double Height { get; set; }

        public static MapEllipse CreateByCenter(MapCoordinateSystem coordinateSystem, CoordPoint center, double width, double height)
        {
            CoordPoint location;
            if (center is GeoPoint geoCenter)
            {
                var top = GeoUtils.CalculateDestinationPoint(geoCenter, height * 500D, 0);
                var left = GeoUtils.CalculateDestinationPoint(geoCenter, width * 500D, 270);
                location = new GeoPoint(top.Latitude, left.Longitude);
            }
            else
            {
                location = new CartesianPoint(center.GetX() - width / 2D, center.GetY() + height / 2D);
            }

            return new MapEllipse { Location = location, Width = width, Height = height };
        }

        /// <summary>
        /// The bottom-right corner for the current Location and size.
        /// </summary>
        private CoordPoint BottomRight()
        {
            if (Location is GeoPoint geoLocation)
            {
                var bottom = GeoUtils.CalculateDestinationPoint(geoLocation, Height * 1000D, 180);
                var right = GeoUtils.CalculateDestinationPoint(geoLocation, Width * 1000D, 90);
                return new GeoPoint(bottom.Latitude, right.Longitude);
            }

            return new CartesianPoint(Location.GetX() + Width, Location.GetY() - Height);
        }

        internal override IEnumerable<Figure> GetFigures(MapCoordinateSystem coordinateSystem, bool highlighted)
        {
            if (Location == null)
            {
                yield break;
            }

            // The outline is sampled in map units, so it turns with the map like every other shape.
            coordinateSystem.ToMapUnit(Location, out var x0, out var y0);
            coordinateSystem.ToMapUnit(BottomRight(), out var x1, out var y1);
            var points = new CoordPoint[36];
            for (var i = 0; i < points.Length; i++)
            {
                var angle = 2 * Math.PI * i / points.Length;
                points[i] = coordinateSystem.FromMapUnit((x0 + x1) / 2 + (x1 - x0) / 2 * Math.Cos(angle), (y0 + y1) / 2 + (y1 - y0) / 2 * Math.Sin(angle));
            }

            yield return new Figure
            {
                Points = points, Closed = true, Filled = true,
                Fill = FillFor(highlighted), Stroke = StrokeFor(), StrokeWidth = StrokeWidthFor(highlighted)
            };
        }
    }

    /// <summary>
    /// A dot of Size pixels at Location.
    /// </summary>
    public class MapDot : MapShape
    {
        private CoordPoint _location;

        public CoordPoint Location
        {
            get => _location;
            set { _location = value; Changed(); }
        }

        public double Size { get; set; } = 5;

        internal override IEnumerable<Figure> GetFigures(MapCoordinateSystem coordinateSystem, bool highlighted)
        {
            yield break;
        }

        internal override void Draw(Graphics graphics, MapViewport viewport, bool highlighted)
        {
            if (Location == null || Size <= 0)
            {
                return;
            }

            var center = viewport.ToScreen(Location);
            var size = (float)Size;
            using (var brush = new SolidBrush(FillFor(highlighted)))
            {
                graphics.FillEllipse(brush, center.X - size / 2, center.Y - size / 2, size, size);
            }
        }

        internal override bool HitTest(MapViewport viewport, PointF point)
        {
            if (Location == null || Size <= 0)
            {
                return false;
            }

            var center = viewport.ToScreen(Location);
            var radius = Size / 2 + 2;
            return Math.Pow(point.X - center.X, 2) + Math.Pow(point.Y - center.Y, 2) <= radius * radius;
        }

        internal override IEnumerable<CoordPoint> GetExtentPoints(MapCoordinateSystem coordinateSystem)
        {
            return Location == null ? Enumerable.Empty<CoordPoint>() : new[] { Location };
        }
    }

    /// <summary>
    /// An item anchored at one point, drawn at a fixed pixel size with a text.
    /// </summary>
    public abstract class MapPointer : MapItem
    {
        private CoordPoint _location;
        private string _text;

        public CoordPoint Location
        {
            get => _location;
            set { _location = value; Changed(); }
        }

        public string Text
        {
            get => _text;
            set { _text = value; Changed(); }
        }

        public Color TextColor { get; set; } = Color.Empty;

        /// <summary>
        /// The pixel rectangle the item covers, given its anchor on the screen.
        /// </summary>
        internal abstract RectangleF GetBounds(Graphics graphics, PointF anchor, Font font);

        internal override bool HitTest(MapViewport viewport, PointF point)
        {
            return Location != null && GetBounds(null, viewport.ToScreen(Location), viewport.Font).Contains(point);
        }

        internal override IEnumerable<CoordPoint> GetExtentPoints(MapCoordinateSystem coordinateSystem)
        {
            return Location == null ? Enumerable.Empty<CoordPoint>() : new[] { Location };
        }

        internal static SizeF MeasureText(Graphics graphics, string text, Font font)
        {
            return string.IsNullOrEmpty(text) ? SizeF.Empty : System.Windows.Forms.TextRenderer.MeasureText(text, font);
        }
    }

    /// <summary>
    /// A pin: a round head above its point, holding the text.
    /// </summary>
    public class MapPushpin : MapPointer
    {
        private const float HeadSize = 18;
        private const float StemLength = 10;

        internal override RectangleF GetBounds(Graphics graphics, PointF anchor, Font font)
        {
            var textSize = MeasureText(graphics, Text, font);
            var width = Math.Max(HeadSize, textSize.Width + 4);
            return new RectangleF(anchor.X - width / 2, anchor.Y - StemLength - HeadSize, width, HeadSize + StemLength);
        }

        internal override void Draw(Graphics graphics, MapViewport viewport, bool highlighted)
        {
            if (Location == null)
            {
                return;
            }

            var anchor = viewport.ToScreen(Location);
            var bounds = GetBounds(graphics, anchor, viewport.Font);
            var head = new RectangleF(bounds.X, bounds.Y, bounds.Width, HeadSize);
            // The pin is drawn as a plain circle on a short stem, with the text centred in the
            // head; DevExpress instead shows its own pin image.
            using (var pen = new Pen(DefaultStroke, 2))
            using (var brush = new SolidBrush(highlighted && !HighlightedFill.IsEmpty ? HighlightedFill : Fill.IsEmpty ? Color.White : Fill))
            {
                graphics.DrawLine(pen, anchor, new PointF(anchor.X, head.Bottom));
                graphics.FillEllipse(brush, head);
                graphics.DrawEllipse(pen, head);
            }

            if (!string.IsNullOrEmpty(Text))
            {
                System.Windows.Forms.TextRenderer.DrawText(graphics, Text, viewport.Font, Rectangle.Round(head), TextColor.IsEmpty ? Color.Black : TextColor,
                    System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.VerticalCenter);
            }
        }
    }

    /// <summary>
    /// A text label centred on its point.
    /// </summary>
    public class MapCustomElement : MapPointer
    {
        internal override RectangleF GetBounds(Graphics graphics, PointF anchor, Font font)
        {
            var textSize = MeasureText(graphics, Text, font);
            return new RectangleF(anchor.X - textSize.Width / 2 - 2, anchor.Y - textSize.Height / 2 - 1, textSize.Width + 4, textSize.Height + 2);
        }

        internal override void Draw(Graphics graphics, MapViewport viewport, bool highlighted)
        {
            if (Location == null || string.IsNullOrEmpty(Text))
            {
                return;
            }

            var bounds = GetBounds(graphics, viewport.ToScreen(Location), viewport.Font);
            System.Windows.Forms.TextRenderer.DrawText(graphics, Text, viewport.Font, Rectangle.Round(bounds), TextColor.IsEmpty ? Color.Black : TextColor,
                System.Windows.Forms.TextFormatFlags.HorizontalCenter | System.Windows.Forms.TextFormatFlags.VerticalCenter);
        }
    }
}
