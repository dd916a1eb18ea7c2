namespace QuadaLor.Core
{
    /// <summary>
    /// Defines eight command kinds numbered 0 through 7, such as enabling GGA output, time pulse
    /// setup and saving configuration.
    /// </summary>
    public enum UbloxCommandEnum
    {
        ConfigureTimePulse = 0,
        EnableGGA = 1,
        EnableTimepulse = 2,
        GNSSsystemConfiguration = 3,
        SaveConfig = 4,
        PowerMode = 5,
        ConfigureNAVS = 6,
        ExpertModeReadWeekRollover = 7,
    }
}
