/*
 * Forward and Backward are +1 and -1, so they can act as signs; Automatic is 2.
 */
namespace QuadaLor.Core
{
    public enum DirectionEnum
    {
        None = 0,
        Forward = 1,
        Backward = -1,
        Automatic = 2
    }
}
