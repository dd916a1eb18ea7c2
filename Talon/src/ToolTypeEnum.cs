/*
 * Lists five tool kinds; None is declared last, so its value is four, not zero.
 */
namespace Talon
{
    public enum ToolTypeEnum
    {
        EmbeddedTool,
        SelectProjectTools,
        ProjectOverviewTools,
        NewProject,
        None,
    }
}
