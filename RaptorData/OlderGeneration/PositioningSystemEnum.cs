/*
 * Positioning source in use: none, a total station, or GPS.
 */
namespace RaptorData
{
    public enum PositioningSystemEnum
    {
        None,
        TotalStation,
        GPS
    }
}
