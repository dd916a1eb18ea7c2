namespace QuadaLor.Core
{
    /// <summary>
    /// Defines two ways to stop a scan: stop as soon as possible (0) or stop once detection
    /// completes (1).
    /// </summary>
    public enum StopScanModeEnum
    {
        StopAsSoonAsPossibleAndClearDetectedReceivers = 0,
        StopWhenDetectionComplete = 1,
    }
}
