/*
 * Three values; None is zero, the default for an unset field.
 */
namespace Talon
{
    public enum VisibleControlsEnum
    {
        None,
        TimeZeroInCombine,
        xyOrderInCombinedFiles,
    }
}
