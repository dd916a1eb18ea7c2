/*
 * Three states, with None as the zero default ahead of Running and ShuttingDown.
 */
namespace Talon
{
    public enum StateEnum
    {
        None,
        Running,
        ShuttingDown
    }
}
