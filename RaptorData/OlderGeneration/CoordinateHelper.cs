using DevExpress.Map;
using DevExpress.XtraMap;
using QuadaLor.Core;
using System;

namespace RaptorData
{
    public class CoordinateHelper
    {
        internal const double radius = 6371.210; // Earth Radius in KM  

        /// <summary>
        /// Bearing is measured counter-clockwise from the positive X axis, not from north, and is
        /// returned in degrees in the range 0 to 360.
        /// </summary>
        public static double CalculateBearingForCarthesianCoordinates(double x1, double y1, double x2, double y2)
        {
            double deltaX = x2 - x1;
            double result = Math.Atan2(y2 - y1, deltaX) * 180.0 / Math.PI;
            // Atan2 returns -180 to 180, so negative results are shifted up; for example, -90
            // becomes 270.
            if (result < 0)
                result += 360.0;
            return result;
        }

        public static double CalculateBearingForGpsCoordinates(double lat1, double long1, double lat2, double long2)
        {
            return GeoUtils.CalculateBearing(new GeoPoint(lat1, long1), new GeoPoint(lat2, long2));
        }

        /// <summary>
        /// Returns the distance between pt1 and pt2.
        /// </summary>
        public static double GetDistance(CoordPoint pt1, CoordPoint pt2)
        {
            // The type of pt1 alone decides the branch, so both points must be the same kind; a
            // CartesianPoint paired with a GeoPoint fails the cast.
            if (pt1 is GeoPoint)
                return GeoUtils.CalculateDistance((GeoPoint)pt1, (GeoPoint)pt2); // meters
            else
            {
                var pc1 = (CartesianPoint)pt1 as CartesianPoint;
                var pc2 = (CartesianPoint)pt2 as CartesianPoint;
                // This is the plain Euclidean distance, so for example (0,0) to (3,4) gives 5, in
                // whatever units the points use.
                return Math.Abs(Math.Sqrt(((pc1.X - pc2.X) * (pc1.X - pc2.X)) + (pc1.Y - pc2.Y) * (pc1.Y - pc2.Y)));
            }
        }

        /// <summary>
        /// Inverse of CalculateBearingForCarthesianCoordinates: bearing 0 moves along +X and 90
        /// along +Y, in the same units as distance.
        /// </summary>
        public static double[] OffsetCartesian(double xPos, double yPos, double distance, double bearing)
        {
            // A zero distance returns the input unchanged and skips the trigonometry.
            if (distance == 0)
                return new double[2] { xPos, yPos };
            var brng = bearing.ToRadians();

            double x2 = Math.Cos(brng) * distance + xPos;
            double y2 = Math.Sin(brng) * distance + yPos;
            return new double[2] { x2, y2 };
        }

        /// <summary>
        /// 'Projects a new latitude and longitude (in meters) from a known latitude and longitude using the bearing (in degrees)'
        /// </summary>
        /// <returns>New latitude and longitude</returns>
        public static double[] OffsetGeoPoint(double latitude, double longitude, double distance, double bearing)
        {
            // A zero distance returns the input unchanged and skips the trigonometry.
            if (distance == 0)
                return new double[2] { latitude, longitude };

            // Distance arrives in meters while radius is in km, so both must share a unit before
            // dividing to get the angular distance.
            var distanceKmTmp = distance / 1000; // Convert to Km.

            //REM 'Where the original latitude is known (in degrees), distance has been calculated(in meters) and a new latitude needs to be determined to a specified bearing
            var calcDist = distanceKmTmp / radius; // (in radians)
            var brng = bearing.ToRadians();

            // REM lat(rad) = asin(sin(lat1) * cos(dist) + cos(lat1) * sin(dist) * cos(bearing))
            //REM lon(rad) = lon1 + atan2(sin(bearing) * sin(dist) * cos(lat1), cos(dist) - sin(lat1) * sin(lat(rad)))

            var lat1 = latitude.ToRadians();
            var lon1 = longitude.ToRadians();

            // This is the great-circle destination formula on a sphere, using the bearing in
            // radians measured from north.
            var lat2 = Math.Asin(Math.Sin(lat1) * Math.Cos(calcDist) + Math.Cos(lat1) * Math.Sin(calcDist) * Math.Cos(brng));  
            var lon2 = lon1 + Math.Atan2(Math.Sin(brng) * Math.Sin(calcDist) * Math.Cos(lat1), Math.Cos(calcDist) - Math.Sin(lat1) * Math.Sin(lat2));

            var lat2Deg = lat2.ToDegrees();
            // Adding 540 keeps the operand of % positive, since C# % keeps the sign; for example,
            // 190 gives (730 % 360) - 180 = -170.
            var lon2Deg = (lon2.ToDegrees() + 540) % 360 - 180;  // normalise to -180 to +180
            
            return new double[2] { lat2Deg, lon2Deg};
        }
    }

    public static class NumericExtensions
    {
        public static double ToRadians(this double val)
        {
            return (Math.PI / 180) * val;
        }
        public static double ToDegrees(this double val)
        {
            return (180 / Math.PI) * val; 
        }
    }
}
