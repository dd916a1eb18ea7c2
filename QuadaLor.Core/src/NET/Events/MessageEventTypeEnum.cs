/*
 * Defines two message event kinds with explicit values, Battery as 0 and AddMarker as 1.
 */
namespace QuadaLor.Core.NET.Events
{
    public enum MessageEventTypeEnum
    {
        Battery = 0,
        AddMarker = 1,
    }
}
