/*
 * Defines the user interface commands as 26 members, numbered 0 through 25 without gaps.
 */
namespace QuadaLor.Core.NET.Events
{
    /// <summary>
    /// Each member carries an explicit value, so adding a member elsewhere in the list does not
    /// shift the integers of the existing ones.
    /// </summary>
    public enum UICommandEnum
    {
        SwathList = 0,
        SwitchView = 1,
        TraceView = 2,
        Close = 3,
        CloseAdjustLevels = 4,
        CloseDevelopmentTools = 5,
        CloseMenu = 6,
        CloseMapTool = 7,
        CloseOverlay = 8,
        CloseSingleTraceView = 9,
        CloseProjectSettings = 10,
        CopyProjectToUsb = 11,
        CloseApplication = 12,
        DevelopmentTools = 13,
        Firmware = 14,
        EndDeveloperMode = 15,
        MapView = 16,
        Marker = 17,
        ProjectSettings = 18,
        Radargram = 19,
        ReceiverListView = 20,
        RequestTraceInfoToDisplay = 21,
        SplitView = 22,
        TotalStationSetup = 23,
        SingleTraceView = 24,
        TrigTraceInManualMode = 25,
    }
}
