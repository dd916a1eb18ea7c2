/*
 * Holds an argument array and a Cancel flag for a command.
 */
namespace Talon
{
    public class CommandArgs
    {
        public bool Cancel;
        public object[] Arguments;
    }
}
