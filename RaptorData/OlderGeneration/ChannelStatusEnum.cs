namespace RaptorData
{
    // Information for channel trace status. Useful for the UI to show the radar channel status in real-time. 
    public enum ChannelStatusEnum
    {
        /// <summary>
        /// Explicit values let the status be compared or stored as integers.
        /// </summary>
        Connected = 0,
        NotConnected = 1,
        MissedTracesForWarningLevel = 2,
        MissedTracesInaRowBeforeError = 3
    }
}
