using System;
using System.Linq;

namespace QuadaLor.Core
{
    public static class CoreCoordinateService
    {
        /// <summary>
        /// Conversions used as are the calculations used for position trimming and calculation of distance covered
        /// Enables the compiling for use in COreService
        /// </summary>
        internal const double radius = 6371.21d;

        /// <summary>
        /// Applicable for "simple" XY coordinates
        /// </summary>
        /// <param name="x1"></param>
        /// <param name="y1"></param>
        /// <param name="z1"></param>
        /// <param name="x2"></param>
        /// <param name="y2"></param>
        /// <param name="z2"></param>
        /// <returns></returns>
        public static double CalculateCartesianDistance(double x1, double y1, double z1, double x2, double y2, double z2)
        {
            // For example, (0,0,0) to (3,4,0) gives 5.
            return Math.Sqrt(((x2 - x1) * (x2 - x1)) + ((y2 - y1) * (y2 - y1)) + ((z2 - z1) * (z2 - z1)));
        }
        public static double CalculateDistance(Position3D pos1, Position3D pos2)
        {
            return Math.Sqrt(Math.Pow(pos2.X - pos1.X, 2) + Math.Pow(pos2.Y - pos1.Y, 2) + Math.Pow(pos2.Z - pos1.Z, 2));
        }

        /// <summary>
        /// Converts the geographical lat/long values to a grid-based easting and northing coordinate
        /// Cf http://www.epsg.org for equations
        /// </summary>
        /// <param name="centerLatitude">A latitude point of origin, typically where the coordinate system is centered, ie. the "equator"</param>
        /// <param name="latitudeDiff">Latitude difference from the origin in decimal format</param>
        /// <param name="longitudeDiff">Longitude difference from the origin in decimal format</param>
        /// <param name="northing">The northing value of the converted latitude coordinate</param>
        /// <param name="easting">The easting value of the converted longitude coordinate</param>
        public static void ConvertCoordinateFromLatAndLong(double centerLatitude, double latitudeDiff, double longitudeDiff, out double northing, out double easting)
        {
            // This is a local approximation. Differences are scaled by the ellipsoid's radii of
            // curvature at centerLatitude, so accuracy falls as the differences grow.
            double semimajorAxis = EllipsoidDefinitions.WGS84.SemimajorAxis;
            double squareOfEccentricity = EllipsoidDefinitions.WGS84.SquareOfEccentricity;

            double sinOfLatitudeCenter = Math.Sin(centerLatitude.ToRadians());
            double values = 1 - squareOfEccentricity * sinOfLatitudeCenter * sinOfLatitudeCenter;

            // Meridional radius a(1-e²)/(1-e²sin²φ)^1.5. At the equator, 1° of latitude gives
            // about 110574 m.
            northing = latitudeDiff.ToRadians() * (semimajorAxis * (1 - squareOfEccentricity) / (Math.Sqrt(values * values * values)));

            //NB! When difference between coordinates are zero, (2800000-2800000), make sure it's zero and not semimajoraxis.
            easting = (longitudeDiff.ToRadians()) * (semimajorAxis / Math.Sqrt(values)) * Math.Cos(centerLatitude.ToRadians());

        }
        /// <summary>
        /// Calculates the bearing between x1, y1 and x2, y2.
        /// </summary>
        /// <param name="x1">The X1.</param>
        /// <param name="y1">The Y1.</param>
        /// <param name="x2">The X2.</param>
        /// <param name="y2">The Y2.</param>
        /// <returns></returns>
        public static double CalculateBearingForCarthesianCoordinates(double x1, double y1, double x2, double y2)
        {
            // The angle is measured counterclockwise from +X and normalised to [0, 360). For
            // example, (0,0) to (1,0) gives 0, to (0,1) gives 90, and to (0,-1) gives -90, which
            // becomes 270.
            double deltaY = x2 - x1;
            double y = Math.Atan2((y2 - y1), deltaY) * 180/Math.PI;
            if (y < 0) y += 360.0;
            return y;
        }

        /// <summary>
        /// Builds a new instance with the same X, Y and Z. The input is not modified.
        /// </summary>
        public static Position3D ConvertTotalStationPositionToNormalizedPosition(Position3D pos)
        {
            return new QuadaLor.Core.Position3D()
            {
                X = pos.X,
                Y = pos.Y,
                Z = pos.Z
            };
        }

        /// <summary>
        /// Trigonometry based method to offset a position by a bearing and and a distance.
        /// Only applicable for short -lat/long coordinates.
        /// </summary>
        /// <param name="xPos"></param>
        /// <param name="yPos"></param>
        /// <param name="distance">Meters</param>
        /// <param name="bearing">Decemal degrees</param>
        /// <returns></returns>
        public static double[] OffsetCartesian(double xPos, double yPos, double distance, double bearing)
        {
            if (distance == 0) return new double[] { xPos, yPos };

            double brng = bearing.ToRadians();
            // Uses the same angle convention as CalculateBearingForCarthesianCoordinates, where 0
            // is along +X and 90 along +Y. For example, (0,0) with distance 10 and bearing 90
            // gives about (0,10).
            double newX = Math.Cos(brng) * distance + xPos;
            double newY = Math.Sin(brng) * distance + yPos;
            return new double[] { newX, newY };
        }
        /// <summary>
        /// Spherical trigonometry based method to offset a position by a bearing and and a distance.
        /// Only applicable for longer lat/long coordinates
        /// </summary>
        /// <param name="latitude"></param>
        /// <param name="longitude"></param>
        /// <param name="distance">Meters</param>
        /// <param name="bearing">Decemal degrees</param>
        /// <returns></returns>
        public static double[] OffsetGeoPoint(double latitude, double longitude, double distance, double bearing)
        {
            if (distance == 0) return new double[] { latitude, longitude };

            // Metres become kilometres over the radius in kilometres, giving radians. For example,
            // 1000 m gives 1/6371.21 ≈ 0.000157 rad.
            double distanceAngular = (distance / 1000) / radius; //distance in km
            double bearingRadians = bearing.ToRadians();
            //To radians
            double latRadians = latitude.ToRadians();
            double lonRadians = longitude.ToRadians();
            //Calc sin and cos of old coordinates and distance
            double sinLat = Math.Sin(latRadians);
            double cosLat = Math.Cos(latRadians);
            double sinDistance = Math.Sin(distanceAngular);
            double cosDistance = Math.Cos(distanceAngular);
            //Calc sin and cos of bearing
            double sinBearing = Math.Sin(bearingRadians);
            double cosBearing = Math.Cos(bearingRadians);
            //Calc new coordinates and return
            double sinNewLat = sinLat * cosDistance + cosLat * sinDistance * cosBearing;
            double newLatRadians = Math.Asin(sinNewLat);
            double atanY = sinBearing * sinDistance * cosLat;
            double atanX = cosDistance - sinLat * sinNewLat;
            double newLonRadians = lonRadians + Math.Atan2(atanY, atanX);
            // The +540, %360, -180 sequence wraps longitude to [-180, 180). For example, 190
            // becomes 730 % 360 = 10, then -170.
            return new double[] { newLatRadians.ToDegrees(), ((newLonRadians.ToDegrees() + 540) % 360) - 180 };
        }
    }
}
