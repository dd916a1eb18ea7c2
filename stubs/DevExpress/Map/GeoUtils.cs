// Stand-in for DevExpress.XtraMap.GeoUtils and Ellipsoid (DevExpress WinForms, not served by any
// package registry). Distances, bearings and destination points are computed on the WGS84
// ellipsoid with Vincenty's inverse and direct formulae (metres, degrees clockwise from north).
using System;

namespace DevExpress.XtraMap
{
    public class Ellipsoid
    {
        public Ellipsoid(double semimajorAxis, double inverseFlattening)
        {
            SemimajorAxis = semimajorAxis;
            InverseFlattening = inverseFlattening;
        }

        public static Ellipsoid WGS84 { get; } = new Ellipsoid(6378137.0, 298.257223563);

        /// <summary>Equatorial radius in metres.</summary>
        public double SemimajorAxis { get; }

        public double InverseFlattening { get; }

        public double Flattening => 1.0 / InverseFlattening;

        /// <summary>Polar radius in metres.</summary>
        public double SemiminorAxis => SemimajorAxis * (1.0 - Flattening);

        /// <summary>First eccentricity squared, e² = f(2 − f).</summary>
        public double SquareOfEccentricity => Flattening * (2.0 - Flattening);
    }

    public static class GeoUtils
    {
        private const double Degree = Math.PI / 180.0;

        /// <summary>The geodesic distance between two points in metres.</summary>
        public static double CalculateDistance(GeoPoint p1, GeoPoint p2)
        {
            Inverse(p1, p2, out double distance, out _);
            return distance;
        }

        /// <summary>The initial bearing from p1 to p2 in degrees (0 to 360, clockwise from north).</summary>
        public static double CalculateBearing(GeoPoint p1, GeoPoint p2)
        {
            Inverse(p1, p2, out _, out double bearing);
            return bearing;
        }

        /// <summary>The point reached from start after distance metres on the given initial bearing (degrees).</summary>
        public static GeoPoint CalculateDestinationPoint(GeoPoint start, double distance, double bearing)
        {
            Ellipsoid e = Ellipsoid.WGS84;
            double a = e.SemimajorAxis, b = e.SemiminorAxis, f = e.Flattening;
            double alpha1 = bearing * Degree;
            double sinAlpha1 = Math.Sin(alpha1), cosAlpha1 = Math.Cos(alpha1);
            double tanU1 = (1 - f) * Math.Tan(start.Latitude * Degree);
            double cosU1 = 1 / Math.Sqrt(1 + tanU1 * tanU1), sinU1 = tanU1 * cosU1;
            double sigma1 = Math.Atan2(tanU1, cosAlpha1);
            double sinAlpha = cosU1 * sinAlpha1;
            double cosSqAlpha = 1 - sinAlpha * sinAlpha;
            double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            double A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double sigma = distance / (b * A), sigmaP;
            double cos2SigmaM, sinSigma, cosSigma;
            int iterations = 0;
            do
            {
                cos2SigmaM = Math.Cos(2 * sigma1 + sigma);
                sinSigma = Math.Sin(sigma);
                cosSigma = Math.Cos(sigma);
                double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
                    - B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
                sigmaP = sigma;
                sigma = distance / (b * A) + deltaSigma;
            }
            while (Math.Abs(sigma - sigmaP) > 1e-12 && ++iterations < 200);

            double tmp = sinU1 * sinSigma - cosU1 * cosSigma * cosAlpha1;
            double lat2 = Math.Atan2(sinU1 * cosSigma + cosU1 * sinSigma * cosAlpha1, (1 - f) * Math.Sqrt(sinAlpha * sinAlpha + tmp * tmp));
            double lambda = Math.Atan2(sinSigma * sinAlpha1, cosU1 * cosSigma - sinU1 * sinSigma * cosAlpha1);
            double C = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
            double L = lambda - (1 - C) * f * sinAlpha * (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
            double lon2 = start.Longitude + L / Degree;
            lon2 = (lon2 + 540) % 360 - 180;
            return new GeoPoint(lat2 / Degree, lon2);
        }

        /// <summary>Vincenty's inverse formula: distance (m) and initial bearing (degrees) from p1 to p2.</summary>
        private static void Inverse(GeoPoint p1, GeoPoint p2, out double distance, out double bearing)
        {
            Ellipsoid e = Ellipsoid.WGS84;
            double a = e.SemimajorAxis, b = e.SemiminorAxis, f = e.Flattening;
            double L = (p2.Longitude - p1.Longitude) * Degree;
            double tanU1 = (1 - f) * Math.Tan(p1.Latitude * Degree), cosU1 = 1 / Math.Sqrt(1 + tanU1 * tanU1), sinU1 = tanU1 * cosU1;
            double tanU2 = (1 - f) * Math.Tan(p2.Latitude * Degree), cosU2 = 1 / Math.Sqrt(1 + tanU2 * tanU2), sinU2 = tanU2 * cosU2;
            double lambda = L, lambdaP;
            double sinLambda, cosLambda, sinSigma, cosSigma, sigma, cosSqAlpha, cos2SigmaM;
            int iterations = 0;
            do
            {
                sinLambda = Math.Sin(lambda);
                cosLambda = Math.Cos(lambda);
                double t1 = cosU2 * sinLambda, t2 = cosU1 * sinU2 - sinU1 * cosU2 * cosLambda;
                sinSigma = Math.Sqrt(t1 * t1 + t2 * t2);
                if (sinSigma == 0)
                {
                    // Same point.
                    distance = 0;
                    bearing = 0;
                    return;
                }
                cosSigma = sinU1 * sinU2 + cosU1 * cosU2 * cosLambda;
                sigma = Math.Atan2(sinSigma, cosSigma);
                double sinAlpha = cosU1 * cosU2 * sinLambda / sinSigma;
                cosSqAlpha = 1 - sinAlpha * sinAlpha;
                cos2SigmaM = cosSqAlpha != 0 ? cosSigma - 2 * sinU1 * sinU2 / cosSqAlpha : 0; // equatorial line
                double C = f / 16 * cosSqAlpha * (4 + f * (4 - 3 * cosSqAlpha));
                lambdaP = lambda;
                lambda = L + (1 - C) * f * sinAlpha * (sigma + C * sinSigma * (cos2SigmaM + C * cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)));
            }
            while (Math.Abs(lambda - lambdaP) > 1e-12 && ++iterations < 200);

            double uSq = cosSqAlpha * (a * a - b * b) / (b * b);
            double A = 1 + uSq / 16384 * (4096 + uSq * (-768 + uSq * (320 - 175 * uSq)));
            double B = uSq / 1024 * (256 + uSq * (-128 + uSq * (74 - 47 * uSq)));
            double deltaSigma = B * sinSigma * (cos2SigmaM + B / 4 * (cosSigma * (-1 + 2 * cos2SigmaM * cos2SigmaM)
                - B / 6 * cos2SigmaM * (-3 + 4 * sinSigma * sinSigma) * (-3 + 4 * cos2SigmaM * cos2SigmaM)));
            distance = b * A * (sigma - deltaSigma);
            double alpha1 = Math.Atan2(cosU2 * sinLambda, cosU1 * sinU2 - sinU1 * cosU2 * cosLambda);
            bearing = (alpha1 / Degree + 360) % 360;
        }
    }
}
