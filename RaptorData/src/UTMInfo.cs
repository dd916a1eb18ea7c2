/*
 * Holds one UTM position: northing and easting as doubles, with zone and band kept as text.
 */
namespace RaptorData
{
    public class UTMInfo
    {
        public double Northing;
        public double Easting;
        public string ZoneAndBand;

        public UTMInfo(double north, double east, string zoneAndBand)
        {
            Northing = north;
            Easting = east;
            ZoneAndBand = zoneAndBand;
        }
    }
}
