namespace QuadaLor.Core
{
    /// <summary>
    /// Defines the wheel trigger mode with values 0 and 2.
    /// </summary>
    public enum TriggerModeForWheelEnum
    {
        Normal = 0,
        /// <summary>
        /// Value 1 has no name, so casting the integer 1 to this enum gives a value that ToString
        /// prints as "1".
        /// </summary>
        OneDirectional = 2,
    }
}
