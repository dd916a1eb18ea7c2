/*
 * Lists six main views; None is zero, so an unset field means none.
 */
namespace Talon
{
    public enum MainViewEnum
    {
        None,
        ChannelView,
        MapView,
        UpgradeFirmware,
        UpgradeFPGA,
        SwathList,
    }
}
