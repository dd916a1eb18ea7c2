namespace QuadaLor.Core
{
    /// <summary>
    /// Defines two settings kinds, Project as 0 and WheelConfigurations as 1.
    /// </summary>
    public enum SettingsTypeEnum
    {
        Project = 0,
        WheelConfigurations = 1,
    }
}
