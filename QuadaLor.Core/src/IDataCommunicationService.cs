using System;
using System.Collections.Generic;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace QuadaLor.Core
{
    /// <summary>
    /// UDP transport to the receivers: start and stop of the listener, command sending and packet
    /// numbering.
    /// </summary>
    public interface IDataCommunicationService
    {
        /// <summary>
        /// Gets the currently active ip address in use
        /// </summary>
        IPAddress ActiveAddressInUse { get; }

        bool IsStarted { get; }

        /// <summary>
        /// Succeeds only when a local network adapter holds the required address.
        /// </summary>
        ResultStatus DoesNetworkInterfaceExistWithSpecifiedAddress(string IpAddressRequired);

        NetworkInterface GetActiveNetworkInterfaceForIp(NetworkInterfaceType networkInterfaceType, IPAddress address);

        List<IPAddress> GetIpAddresses(NetworkInterface networkInterface);

        /// <summary>
        /// Gets the network category for the network (e.g. Domain network, public networ, private network)
        /// </summary>
        /// <param name="address">Address of the network interface</param>
        /// <returns>Category</returns>
        Microsoft.WindowsAPICodePack.Net.NetworkCategory? GetNetworkCategory(IPAddress address);

        /// <summary>
        /// Sequence number stamped on outgoing packets so answers can be matched to commands; being
        /// ushort, it wraps after 65535.
        /// </summary>
        ushort GetNextPacketNumber();

        void RemoveHandler(Action<SocketAsyncEventArgs> listener);

        /// <summary>
        /// Gives the socket event args back once a handler has finished with them, so they can be
        /// reused.
        /// </summary>
        void ReturnReceivedObject(SocketAsyncEventArgs receivedData);

        /// <summary>
        /// When localIpAddress is null, the default local interface is used for sending.
        /// </summary>
        bool SendCommand(byte[] data, IPEndPoint endPoint, IPAddress localIpAddress = null);

        void SetHandler(Action<SocketAsyncEventArgs> listener);

        ResultStatus Start(IPAddress ipAddress);

        bool StopServer();
    }
}
