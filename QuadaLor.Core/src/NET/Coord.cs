/*
 * A Coord is a longitude/latitude pair that cannot change after construction; the copy constructor
 * copies both values. CoordAndBearing adds a writable bearing, array size info, a coordinate mode
 * and an auto-rotate flag. ToString gives a compact X(long)/Y(lat) text for logs or display.
 */
namespace QuadaLor.Core.NET
{
    public class Coord
    {
        public Coord(double xLong, double yLat)
        {
            XLongitude = xLong;
            YLatitude = yLat;
        }

        /// <summary>
        /// Passing null here throws NullReferenceException when the first property is read.
        /// </summary>
        public Coord(Coord coord)
        {
            XLongitude = coord.XLongitude;
            YLatitude = coord.YLatitude;
        }

        public double XLongitude { get; }
        public double YLatitude { get; }


        public override string ToString()
        {
            return string.Format("X(long):{0}; Y(lat):{1}", XLongitude, YLatitude);
        }
    }

    public class CoordAndBearing : Coord
    {
        public CoordAndBearing(double xLong, double yLat, double bearing, bool autoRotate) : base(xLong, yLat)
        {
            Bearing = bearing;
            AutoRotate = autoRotate;
        }

        public CoordAndBearing(double xLong, double yLat, bool autoRotate) : base(xLong, yLat)
        {
            // NaN marks that no bearing was given. Test for it with double.IsNaN, because NaN ==
            // NaN is false.
            Bearing = double.NaN;
            AutoRotate = autoRotate;
        }

        public double Bearing { get; set; }

        public ArraySizeProperty ArraySizeInfo;

        public bool AutoRotate;
        public CoordModeEnum CoordMode;
    }
}
