/*
 * Defines two event property keys, BatteryVoltage as 0 and Markers as 1.
 */
namespace QuadaLor.Core.NET.Events
{
    public enum PropertyEnum
    {
        BatteryVoltage = 0,
        Markers = 1,
    }
}
