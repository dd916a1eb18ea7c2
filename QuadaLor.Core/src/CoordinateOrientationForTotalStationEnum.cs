/*
 * Total-station coordinate handedness, with NA when none applies.
 */
namespace QuadaLor.Core
{
    public enum CoordinateOrientationForTotalStationEnum
    {
        NA,
        LeftHanded,
        RightHanded
    }
}
