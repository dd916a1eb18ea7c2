/*
 * Lists four column kinds with explicit values, starting with Length at zero.
 */
namespace Talon
{
    public enum ColumnTypeEnum
    {
        Length      = 0,    
        Active      = 1,
        Number      = 2,
        GpsFilter   = 3,
    }
}
