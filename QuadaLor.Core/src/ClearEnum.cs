/*
 * Chooses whether a clear resets everything or only the current measure status.
 */
namespace QuadaLor.Core
{
    public enum ClearEnum
    {
        All = 0,
        OnlyCurrentMeasureStatus = 1,
    }
}
