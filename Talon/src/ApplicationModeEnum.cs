/*
 * Lists three application modes; Default comes first, so its value is zero.
 */
namespace Talon
{
    public enum ApplicationModeEnum
    {
        Default,
        OnlyForCombinedFiles,
        MeasureOnly,
    }
}
