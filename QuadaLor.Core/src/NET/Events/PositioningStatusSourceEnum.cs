/*
 * Defines three sources of positioning status, External, Internal and Summary, numbered 0 to 2.
 */
namespace QuadaLor.Core.NET.Events
{
    public enum PositioningStatusSourceEnum
    {
        External = 0,
        Internal = 1,
        Summary = 2,
    }
}
