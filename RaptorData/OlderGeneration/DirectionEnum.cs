/*
 * Travel direction, with Forward stored as 1 and Backward as -1.
 */
namespace RaptorData
{
    public enum DirectionEnum
    {
        Forward = 1,
        Backward = -1
    }
}
