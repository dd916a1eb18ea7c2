namespace QuadaLor.Core
{
    /// <summary>
    /// Coarse battery level; None comes first so it is the default.
    /// </summary>
    public enum BatteryLevelEnum
    {
        None,
        Low,
        Mid,
        Full
    }
}
