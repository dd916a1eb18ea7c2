/*
 * Marks a GPS source as either internal or external.
 */
namespace RaptorData
{
    public enum GpsLocationTypeEnum
    {
        Internal = 0,
        External = 1
    }
}
