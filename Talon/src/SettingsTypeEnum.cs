/*
 * Lists eleven settings kinds with implicit values zero to ten, so reordering the members changes
 * their numbers.
 */
namespace Talon
{
    public enum SettingsTypeEnum
    {
        AcquireSettings,
        ChannelConfiguration,
        CommunicationConfiguration,
        NewProject,
        PositioningSettings,
        ProjectOverview,
        ProjectSettings,
        ReceiverSettings,
        WheelConfiguration,
        SurfaceFeatures,
        SurfaceFeature,
    }
}
