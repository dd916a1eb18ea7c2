namespace QuadaLor.Core
{
    /// <summary>
    /// Defines nine test and debug modes numbered 0 through 8, with None as 0 for no test mode.
    /// </summary>
    public enum TestModeEnum
    {
        None = 0,
        DebugMode = 1,
        DeveloperMode = 2,
        Other = 3,
        EnableTestAndDebugFunctionality = 4,
        VirtualArrayAndStartMeasure = 5,
        PerformCommand = 6,
        ManualStacks = 7,
        WheelMove = 8,
    }
}
