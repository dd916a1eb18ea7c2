/*
 * Declares a single way to send data given as a string.
 */
namespace QuadaLor.Core
{
    public interface IMessageSender
    {
        void SendData(string data);
    }
}
