namespace QuadaLor.Core
{
    /// <summary>
    /// Defines two wheel trigger resolution modes, Normal as 0 and High as 1.
    /// </summary>
    public enum WheelTriggerResolutionModes
    {
        Normal = 0,
        High = 1,
    }
}
