namespace QuadaLor.Core
{
    /// <summary>
    /// Defines the trigger source, Time, Wheel or Manual, numbered 0 to 2.
    /// </summary>
    public enum TriggerSourceEnum
    {
        Time = 0,
        Wheel = 1,
        Manual = 2,
    }
}
