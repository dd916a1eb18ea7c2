/*
 * Selects whether a scale is shown in time, depth or trace units.
 */
namespace QuadaLor.Core
{
    public enum DepthScaleEnum
    {
        Time,
        Depth,
        Trace
    }
}
