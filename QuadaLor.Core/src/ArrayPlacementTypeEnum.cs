/*
 * Five named array layouts, valued 0 to 4 in declaration order.
 */
namespace QuadaLor.Core
{
    public enum ArrayPlacementTypeEnum
    {
        Inline,
        Perpendicular,
        Free,
        EvenlySpaced,
        Mixed

    }
}
