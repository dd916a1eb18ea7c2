using System;

namespace RaptorData
{
    #region Structures  

    /// <summary>
    /// Class used to encode / decode a string based UTM representation
    /// </summary>
    public class UTMInfo
    {
        public double Northing;
        public double Easting;

        /// <summary>
        /// Zone and Navigation band indicator that is carried through from the Position object used to create this object instance.
        /// </summary>
        public String ZoneAndBand;

        /// <summary>
        /// Stores the values exactly as given; no range check is made on northing, easting or the
        /// zone text.
        /// </summary>
        public UTMInfo(double north, double east, string zoneAndBand)
        {
            Northing = north;
            Easting = east;

            ZoneAndBand = zoneAndBand;
        }
    }

    #endregion
}
