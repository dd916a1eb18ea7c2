/*
 * Total station coordinate handedness, with NA as the zero default.
 */
namespace RaptorData
{
    public enum CoordinateOrientationForTotalStationEnum
    {
        NA = 0,
        LeftHanded = 1,
        RightHanded = 2
    }

}
