/*
 * Defines three view states, Normal, ConfirmState and ChangeMode, numbered 0 to 2.
 */
namespace QuadaLor.Core.NET.Events
{
    public enum ViewStateEnum
    {
        Normal = 0,
        ConfirmState = 1,
        ChangeMode = 2,
    }
}
