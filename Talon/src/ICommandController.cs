/*
 * Implementers switch command handling on or off through a single boolean flag.
 */
namespace Talon
{
    public interface ICommandController
    {
        void SetCommandMode(bool allowCommand);
    }
}
