/*
 * Three coordinate systems in which a position can be expressed.
 */
namespace QuadaLor.Core
{
    public enum CoordinateSystemEnum
    {
        GPS,
        CartesianCoordinates,
        UTM
    }
}
