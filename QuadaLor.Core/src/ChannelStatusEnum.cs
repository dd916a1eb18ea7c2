namespace QuadaLor.Core
{
    /// <summary>
    /// Per-channel link state, ending with missed-trace warning and error levels.
    /// </summary>
    public enum ChannelStatusEnum
    {
        Connected,
        NotConnected,
        MissedTracesForWarningLevel,
        MissedTracesInaRowBeforeError,
        /// <summary>
        /// No state of its own; a channel in this state shows its receiver's connection status.
        /// </summary>
        Unknown,
    }
}
