namespace QuadaLor.Core
{
    /// <summary>
    /// Defines three rules for when receiver settings are fetched during a scan, numbered 0 to 2.
    /// </summary>
    public enum ScanModeForReceiversEnum
    {
        FetchSettingsOnlyWhenNoErrorAndMultipleReceiversAreDetected = 0,
        FetchSettingsUponAbortion = 1,
        FetchSettingsAfterElapsedTimeAndIgnoreSync = 2,
    }
}
