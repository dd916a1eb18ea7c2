using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using QuadaLor.Core;
using ReceiverManager;

namespace QuadaLor.Ethernet
{
    /// <summary>
    /// UDP link to the radar receivers: one socket bound to the local address on
    /// Constants.DefaultEthernetPort. Every datagram received is handed, as a buffer of exactly
    /// its length, to the registered handlers; a send without an endpoint goes to the broadcast
    /// address (NetworkAddressSettings.BroadcastIpAddress).
    /// </summary>
    public class Ethernet : IDataCommunicationService
    {
        private readonly ILogger _logger;
        private readonly object _lock = new object();
        private readonly List<Action<SocketAsyncEventArgs>> _handlers = new List<Action<SocketAsyncEventArgs>>();
        private Socket _socket;
        private Thread _receiveThread;
        private int _packetNumber;

        /// <summary>
        /// Raised when the link starts (true) or stops (false).
        /// </summary>
        public event EventHandler<bool> StateChangedEvent;

        public Ethernet(ILogger logger)
        {
            _logger = logger;
        }

        /// <summary>
        /// UDP port used on both sides.
        /// </summary>
        public int Port { get; set; } = Constants.DefaultEthernetPort;

        public IPAddress ActiveAddressInUse { get; private set; }

        public bool IsStarted => _socket != null;

        public ResultStatus DoesNetworkInterfaceExistWithSpecifiedAddress(string IpAddressRequired)
        {
            if (!IPAddress.TryParse(IpAddressRequired, out var address))
                return new ResultStatus((int)ErrorCodes.IpAddressParseError, $"{IpAddressRequired} is not an IP address");
            return GetIpAddresses(null).Contains(address)
                ? new ResultStatus()
                : new ResultStatus((int)ErrorCodes.RequiredIpAddressNotFound, $"No network interface has the address {IpAddressRequired}");
        }

        public NetworkInterface GetActiveNetworkInterfaceForIp(NetworkInterfaceType networkInterfaceType, IPAddress address)
        {
            return NetworkInterface.GetAllNetworkInterfaces().FirstOrDefault(o => o.OperationalStatus == OperationalStatus.Up
                && (o.NetworkInterfaceType == networkInterfaceType || networkInterfaceType == NetworkInterfaceType.Unknown)
                && o.GetIPProperties().UnicastAddresses.Any(u => u.Address.Equals(address)));
        }

        /// <summary>
        /// IPv4 addresses of the interface, or of every interface that is up when it is null.
        /// </summary>
        public List<IPAddress> GetIpAddresses(NetworkInterface networkInterface)
        {
            var interfaces = networkInterface != null ? new[] { networkInterface }
                : NetworkInterface.GetAllNetworkInterfaces().Where(o => o.OperationalStatus == OperationalStatus.Up || o.NetworkInterfaceType == NetworkInterfaceType.Loopback).ToArray();
            return interfaces.SelectMany(o => o.GetIPProperties().UnicastAddresses)
                .Select(o => o.Address)
                .Where(o => o.AddressFamily == AddressFamily.InterNetwork)
                .Distinct()
                .ToList();
        }

        /// <summary>
        /// The Windows network category (firewall profile) of the address; null where the system
        /// has none.
        /// </summary>
        public Microsoft.WindowsAPICodePack.Net.NetworkCategory? GetNetworkCategory(IPAddress address)
        {
            return null;
        }

        public ushort GetNextPacketNumber()
        {
            return (ushort)Interlocked.Increment(ref _packetNumber);
        }

        public void SetHandler(Action<SocketAsyncEventArgs> listener)
        {
            lock (_lock)
            {
                if (listener != null && !_handlers.Contains(listener))
                    _handlers.Add(listener);
            }
        }

        public void RemoveHandler(Action<SocketAsyncEventArgs> listener)
        {
            lock (_lock)
                _handlers.Remove(listener);
        }

        public void ReturnReceivedObject(SocketAsyncEventArgs receivedData)
        {
            receivedData?.Dispose();
        }

        /// <summary>
        /// Sends one datagram; a null endpoint sends to the broadcast address. Starts the link on
        /// the local address (or the required address) when it is not started.
        /// </summary>
        public bool SendCommand(byte[] data, IPEndPoint endPoint, IPAddress localIpAddress = null)
        {
            if (!IsStarted || (localIpAddress != null && !localIpAddress.Equals(ActiveAddressInUse)))
            {
                if (IsStarted)
                    StopServer();
                var start = Start(localIpAddress ?? IPAddress.Parse(NetworkAddressSettings.RequiredIpAddressForRaptor));
                if (start.IsError)
                    return false;
            }

            var target = endPoint ?? new IPEndPoint(IPAddress.Parse(NetworkAddressSettings.BroadcastIpAddress), Port);
            try
            {
                var socket = _socket;
                return socket != null && socket.SendTo(data, target) == data.Length;
            }
            catch (Exception e)
            {
                _logger?.WriteLog(LogLevelEnum.Error, $"Could not send to {target}", e);
                return false;
            }
        }

        /// <summary>
        /// Binds the socket to the address and the port and starts receiving.
        /// </summary>
        public ResultStatus Start(IPAddress ipAddress)
        {
            lock (_lock)
            {
                if (IsStarted)
                    return new ResultStatus((int)ErrorCodes.ListenerAlreadyStarted, $"Already listening on {ActiveAddressInUse}");
                if (ipAddress == null)
                    return new ResultStatus((int)ErrorCodes.NoProvidedPortOrChannelInformation, "No local address given");

                Socket socket;
                try
                {
                    socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp) { EnableBroadcast = true };
                    socket.ReceiveBufferSize = Constants.MaxEthernetIncomingBufferSize;
                    // Mono turns address reuse on by default; a port already in use must fail
                    // (PortsNotFree) instead of sharing its packets with the other listener.
                    socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                }
                catch (Exception e)
                {
                    return new ResultStatus((int)ErrorCodes.CreateSocketError, e.Message);
                }
                try
                {
                    socket.Bind(new IPEndPoint(ipAddress, Port));
                }
                catch (SocketException e)
                {
                    socket.Dispose();
                    var code = e.SocketErrorCode == SocketError.AddressAlreadyInUse ? ErrorCodes.PortsNotFree
                        : e.SocketErrorCode == SocketError.AddressNotAvailable ? ErrorCodes.RequiredIpAddressNotFound : ErrorCodes.CouldNotStartListener;
                    _logger?.WriteLog(LogLevelEnum.Error, $"Could not listen on {ipAddress}:{Port}: {e.Message}");
                    return new ResultStatus((int)code, e.Message);
                }

                _socket = socket;
                ActiveAddressInUse = ipAddress;
                _receiveThread = new Thread(() => ReceiveLoop(socket)) { IsBackground = true, Name = "Ethernet receive" };
                _receiveThread.Start();
            }
            _logger?.WriteLog(LogLevelEnum.Info, $"Listening on {ipAddress}:{Port}");
            StateChangedEvent?.Invoke(this, true);
            return new ResultStatus();
        }

        public bool StopServer()
        {
            Socket socket;
            lock (_lock)
            {
                socket = _socket;
                _socket = null;
                ActiveAddressInUse = null;
            }
            if (socket == null)
                return false;
            socket.Close();
            StateChangedEvent?.Invoke(this, false);
            return true;
        }

        private void ReceiveLoop(Socket socket)
        {
            var buffer = new byte[ushort.MaxValue];
            while (true)
            {
                EndPoint remote = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(buffer, ref remote);
                }
                catch (ObjectDisposedException)
                {
                    return;
                }
                catch (SocketException e)
                {
                    if (socket != _socket)
                        return;
                    // A port unreachable report of an earlier send; keep receiving.
                    if (e.SocketErrorCode == SocketError.ConnectionReset)
                        continue;
                    _logger?.WriteLog(LogLevelEnum.Error, "Receive failed", e);
                    return;
                }

                Action<SocketAsyncEventArgs>[] handlers;
                lock (_lock)
                    handlers = _handlers.ToArray();
                foreach (var handler in handlers)
                {
                    // Each handler gets its own copy: the receiver manager reverses bytes in place.
                    var datagram = new byte[length];
                    Buffer.BlockCopy(buffer, 0, datagram, 0, length);
                    var args = new SocketAsyncEventArgs { RemoteEndPoint = remote };
                    args.SetBuffer(datagram, 0, length);
                    try
                    {
                        handler(args);
                    }
                    catch (Exception e)
                    {
                        _logger?.WriteLog(LogLevelEnum.Error, $"Handling a packet from {remote} failed", e);
                    }
                }
            }
        }
    }
}
