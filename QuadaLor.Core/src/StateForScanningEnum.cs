namespace QuadaLor.Core
{
    /// <summary>
    /// Defines six states of the receiver scanning process, numbered 0 through 5, with None as 0.
    /// </summary>
    public enum StateForScanningEnum
    {
        None = 0,
        StopScanningProcess = 1,
        ScanningReceivers = 2,
        RestartScanning = 3,
        WaitForUserAction = 4,
        FetchInformationFromDetectedReceivers = 5,
    }
}
