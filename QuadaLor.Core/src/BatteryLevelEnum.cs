namespace QuadaLor.Core
{
    /// <summary>
    /// Coarse battery level; None comes first so it is the default.
    /// </summary>
    public enum BatteryLevelEnum
    {
        /// <summary>
        /// Below Low; -1 keeps the other values unchanged.
        /// </summary>
        Critical = -1,
        None,
        Low,
        Mid,
        Full
    }
}
