// Stand-in for DevExpress XtraMap (DevExpress.XtraMap; not served by any registry; the map renderer is not rebuilt):
// the map's coordinate systems. Each one projects its points onto a flat "map unit" square (0..1 across the
// world at zoom level 0) and back: geographic points by web mercator, Cartesian points linearly.
using System;
using DevExpress.Map;

namespace DevExpress.XtraMap
{
    public abstract class MapCoordinateSystem
    {
        /// <summary>
        /// Projects a point onto the map-unit square (x to the right, y downwards).
        /// </summary>
        internal abstract void ToMapUnit(CoordPoint point, out double x, out double y);

        /// <summary>
        /// Inverse of ToMapUnit.
        /// </summary>
        internal abstract CoordPoint FromMapUnit(double x, double y);

        /// <summary>
        /// Metres covered by one map unit around the given map-unit position (for the scale bar).
        /// </summary>
        internal abstract double MetersPerMapUnit(double x, double y);
    }

    /// <summary>
    /// Latitude/longitude in degrees, shown in web-mercator projection.
    /// </summary>
    public class GeoMapCoordinateSystem : MapCoordinateSystem
    {
        private const double MaxLatitude = 85.05112878;
        private const double EarthCircumference = 2 * Math.PI * 6378137D;

        internal override void ToMapUnit(CoordPoint point, out double x, out double y)
        {
            var latitude = Math.Max(-MaxLatitude, Math.Min(MaxLatitude, point.GetY()));
            var sinLat = Math.Sin(latitude * Math.PI / 180D);
            x = (point.GetX() + 180D) / 360D;
            y = 0.5 - Math.Log((1 + sinLat) / (1 - sinLat)) / (4 * Math.PI);
        }

        internal override CoordPoint FromMapUnit(double x, double y)
        {
            var longitude = x * 360D - 180D;
            var latitude = 90D - 360D * Math.Atan(Math.Exp((y - 0.5) * 2 * Math.PI)) / Math.PI;
            return new GeoPoint(latitude, longitude);
        }

        internal override double MetersPerMapUnit(double x, double y)
        {
            var latitude = ((GeoPoint)FromMapUnit(x, y)).Latitude;
            return EarthCircumference * Math.Cos(latitude * Math.PI / 180D);
        }
    }

    /// <summary>
    /// Plane X/Y coordinates in MeasureUnit. One map unit spans 2000 units, centred on the origin, with Y
    /// upwards on the screen.
    /// </summary>
    public class CartesianMapCoordinateSystem : MapCoordinateSystem
    {
        private const double UnitsPerMapUnit = 2000D;

        public MeasureUnit MeasureUnit { get; set; } = MeasureUnit.Meter;

        internal override void ToMapUnit(CoordPoint point, out double x, out double y)
        {
            x = 0.5 + point.GetX() / UnitsPerMapUnit;
            y = 0.5 - point.GetY() / UnitsPerMapUnit;
        }

        internal override CoordPoint FromMapUnit(double x, double y)
        {
            return new CartesianPoint((x - 0.5) * UnitsPerMapUnit, (0.5 - y) * UnitsPerMapUnit);
        }

        internal override double MetersPerMapUnit(double x, double y)
        {
            return UnitsPerMapUnit;
        }
    }
}
