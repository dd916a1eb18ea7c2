namespace QuadaLor.Core
{
    /// <summary>
    /// A list of different known ellipsoid defintions
    /// More ellipsoids and their respective definitions are available at http://www.epsg.org
    /// </summary>
    public static class EllipsoidDefinitions
    {
        /// <summary>
        /// Properties for the WGS84 ellipsoid (most commonly used as of 2013), aka GPS coordinates
        /// </summary>
        /// <value>
        /// The wgs84.
        /// </value>
        public static EllipsoidInfo WGS84 = new EllipsoidInfo() { SemimajorAxis = 6378137, SquareOfEccentricity = 0.0066943799901413165 };
    }

    /// <summary>
    /// A helper class defining a few definitions of different known ellipsoids and other values
    /// </summary>
    public class EllipsoidInfo
    {
        /// <summary>
        /// Given in metres, so northing and easting computed from it are in metres.
        /// </summary>
        public double SemimajorAxis;
        /// <summary>
        /// This is e², not e. The formulas use it directly.
        /// </summary>
        public double SquareOfEccentricity;
    }
}
