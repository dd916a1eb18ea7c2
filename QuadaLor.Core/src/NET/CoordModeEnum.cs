/*
 * Defines two coordinate modes with explicit values, Default as 0 and PlaceSurfaceFeature as 1.
 */
namespace QuadaLor.Core.NET
{
    public enum CoordModeEnum
    {
        Default = 0,
        PlaceSurfaceFeature = 1,
    }
}
