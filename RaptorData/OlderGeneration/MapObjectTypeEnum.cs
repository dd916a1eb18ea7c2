/*
 * Kind of map object, either a single point or a line.
 */
namespace RaptorData
{
    public enum MapObjectTypeEnum
    {
        Point = 0,
        Line = 1
    }
}
