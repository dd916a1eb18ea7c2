/*
 * Implementers report whether closing is allowed and return an explanation through the out
 * parameter.
 */
namespace Talon
{
    public interface IApplicationMenuControl
    {
        public bool CanClose(out string message); 
    }
}
