// Stand-in for DevExpress.Map.CoordPoint and DevExpress.XtraMap's GeoPoint and CartesianPoint
// (DevExpress WinForms, not served by any package registry). A coordinate pair: X is the
// longitude of a GeoPoint and Y its latitude.
using System.Globalization;

namespace DevExpress.Map
{
    public abstract class CoordPoint
    {
        public abstract double GetX();

        public abstract double GetY();

        /// <summary>A new point moved by the given amounts along X and Y.</summary>
        public abstract CoordPoint Offset(double offsetX, double offsetY);

        public abstract CoordPoint DeepClone();
    }
}

namespace DevExpress.XtraMap
{
    using DevExpress.Map;

    public class GeoPoint : CoordPoint
    {
        public GeoPoint()
        {
        }

        public GeoPoint(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public override double GetX() => Longitude;

        public override double GetY() => Latitude;

        public override CoordPoint Offset(double offsetX, double offsetY) => new GeoPoint(Latitude + offsetY, Longitude + offsetX);

        public override CoordPoint DeepClone() => new GeoPoint(Latitude, Longitude);

        public override bool Equals(object obj) => obj is GeoPoint p && p.Latitude == Latitude && p.Longitude == Longitude;

        public override int GetHashCode() => Latitude.GetHashCode() ^ (Longitude.GetHashCode() * 397);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}", Latitude, Longitude);
    }

    public class CartesianPoint : CoordPoint
    {
        public CartesianPoint()
        {
        }

        public CartesianPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }

        public override double GetX() => X;

        public override double GetY() => Y;

        public override CoordPoint Offset(double offsetX, double offsetY) => new CartesianPoint(X + offsetX, Y + offsetY);

        public override CoordPoint DeepClone() => new CartesianPoint(X, Y);

        public override bool Equals(object obj) => obj is CartesianPoint p && p.X == X && p.Y == Y;

        public override int GetHashCode() => X.GetHashCode() ^ (Y.GetHashCode() * 397);

        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "{0}, {1}", X, Y);
    }
}
