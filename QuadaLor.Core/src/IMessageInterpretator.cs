/*
 * Takes raw bytes received from a network endpoint for interpretation.
 */
using System.Net;
using System.Net.Sockets;

namespace QuadaLor.Core
{
    public interface IMessageInterpretator
    {
        void InterpretMessage(IPEndPoint fromIp, byte[] data);
    }
}
