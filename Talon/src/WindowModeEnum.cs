/*
 * Two window modes; FullScreen is zero, so it is the default value.
 */
namespace Talon
{
    public enum WindowModeEnum
    {
        FullScreen,
        NormalWindow,
    }
}
