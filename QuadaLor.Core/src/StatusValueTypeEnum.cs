namespace QuadaLor.Core
{
    /// <summary>
    /// Defines five status value kinds, numbered 0 through 4.
    /// </summary>
    public enum StatusValueTypeEnum
    {
        MeasureStarted = 0,
        SatellitesInternalGps = 1,
        SwathNumber = 2,
        StacksUsed = 3,
        WheelTicksDirection = 4,
    }
}
