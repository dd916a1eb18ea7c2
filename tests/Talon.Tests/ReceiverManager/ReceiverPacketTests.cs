/*
 * Drives the receiver manager's command path over real UDP on loopback. Each test starts a manager
 * call on a worker task and reads the bytes it sends from a UdpClient bound to 127.10.1.44. It
 * checks those bytes against packets built here, then sends back a reply and checks what the call
 * returns. NewStructurePacket builds both the expected requests, compared over their unpadded
 * length, and the replies. The static network settings in the constructor steer the manager onto
 * loopback, and the shared xUnit collection keeps these tests from running at the same time as
 * other classes in it.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;
using Xunit;

namespace Talon.Tests.ReceiverManagerTests
{
    using global::Prism.Events;
    using global::QuadaLor.Core;
    using global::QuadaLor.Ethernet;
    using global::RaptorData;
    using global::ReceiverManager;

    /// <summary>
    /// Commands of both packet structures as the receiver manager sends them over the UDP link,
    /// answered by a socket that stands where receiver 300 (127.10.1.44) would be.
    /// </summary>
    [Collection("Loopback receivers")]
    public class ReceiverPacketTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test picks its own free port, and both
        /// the manager's Ethernet and the receiver socket use it.
        /// </summary>
        private readonly int Port = DetectionTests.FreePort();
        private readonly global::ReceiverManager.ReceiverManager _manager;
        private readonly Ethernet _ethernet;
        private readonly UdpClient _receiver;
        private readonly IReceiverInfo _receiverInfo;

        public ReceiverPacketTests()
        {
            // These settings are static, so they are set before the Ethernet and manager are
            // built, and they stay set for every later test in the process.
            NetworkAddressSettings.RequiredIpAddressForRaptor = "127.0.0.1";
            NetworkAddressSettings.ReceiverIpPrefix = "127.10";
            NetworkAddressSettings.BroadcastIpAddress = "127.255.255.255";
            ILogger logger = new Logger2();
            var project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            _ethernet = new Ethernet(logger) { Port = Port };
            _manager = new global::ReceiverManager.ReceiverManager(_ethernet, project, null, new EventAggregator(), null, new ProjectSettingsForTests(), logger);
            // The receiver socket uses the same port the manager uses, so requests arrive here,
            // and replies sent back to their source reach the manager.
            var address = new IPEndPoint(IPAddress.Parse("127.10.1.44"), Port);
            _receiver = new UdpClient(address);
            // With this 3000 ms timeout, a manager that sends nothing makes Receive throw a
            // SocketException, so the test fails instead of blocking.
            _receiver.Client.ReceiveTimeout = 3000;
            _receiverInfo = ProjectInfo.CreateReceiver(address);
        }

        public void Dispose()
        {
            // The manager is closed first, with a wait of at most 2 s. The server and the socket
            // follow, so the port is released before the next test.
            _manager.CloseAsync().Wait(2000);
            _ethernet.StopServer();
            _receiver.Close();
        }

        /// <summary>
        /// Blocks until a datagram arrives or the timeout expires; from comes back as the sender's
        /// endpoint, which is used as the reply address.
        /// </summary>
        private byte[] Receive(out IPEndPoint from)
        {
            from = null;
            return _receiver.Receive(ref from);
        }

        /// <summary>
        /// A reply of the command group structure: header, checksum, group, command, length,
        /// payload, padded to the 22 bytes the manager needs.
        /// </summary>
        private static byte[] NewStructurePacket(byte group, byte command, params byte[] payload)
        {
            // A payload longer than 14 bytes makes the packet longer than 22 bytes, and shorter
            // payloads leave zero padding after them.
            var packet = new byte[Math.Max(22, 8 + payload.Length)];
            packet[0] = 0xA1;
            packet[1] = 0x72;
            packet[4] = group;
            packet[5] = command;
            // The payload length goes big-endian into bytes 6 and 7, so four bytes of payload give
            // 0x00, 0x04.
            packet[6] = (byte)(payload.Length >> 8);
            packet[7] = (byte)payload.Length;
            payload.CopyTo(packet, 8);
            // Two running sums over byte 4 up to the end of the payload, both wrapping at 256,
            // give bytes 2 and 3, and the padding is not summed. For group 0xAA, command 0x01 and
            // no payload, a runs 0xAA, 0xAB, 0xAB, 0xAB and b runs 0xAA, 0x55, 0x00, 0xAB.
            byte a = 0, b = 0;
            for (int i = 4; i < 8 + payload.Length; i++)
            {
                a += packet[i];
                b += a;
            }
            packet[2] = a;
            packet[3] = b;
            return packet;
        }

        [Fact]
        public async Task NewStructureReadIsAnsweredWithItsValue()
        {
            // The call waits for its answer, so it runs on a worker task while this thread reads
            // the request and replies.
            var command = Task.Run(() => _manager.PerformCommand(_receiverInfo, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_TEMPERATURE, AnswerWaitModeEnum.Wait));

            var request = Receive(out var from);
            // Take(8) drops the padding, because a read with no payload goes out as 8 bytes. The
            // test expects group 0xAA for SYSTEM and command 0x01 for SYSTEM_TEMPERATURE.
            Assert.Equal(NewStructurePacket(0xAA, 0x01).Take(8), request);
            Assert.Equal(new IPEndPoint(IPAddress.Loopback, Port), from);

            // The four payload bytes are read big-endian, so 0, 0, 0, 42 give 42 as the first
            // value.
            var reply = NewStructurePacket(0xAA, 0x01, 0, 0, 0, 42);
            _receiver.Send(reply, reply.Length, from);

            var result = await command;
            Assert.True(result.IsSuccess, result.Error);
            Assert.Equal(42u, ((uint[])result.ReturnValue)[0]);
        }

        [Fact]
        public async Task NewStructureWriteCarriesItsPayloadAndANackGivesNoValue()
        {
            var command = Task.Run(() => _manager.PerformCommandWithParameters(_receiverInfo, CommandGroupEnum.SYSTEM,
                CommandWithGroupsEnum.SYSTEM_LED_MANUAL, new uint[] { 0x01020304 }, AnswerWaitModeEnum.Wait));

            var request = Receive(out var from);
            // The parameter 0x01020304 goes out big-endian as payload 1, 2, 3, 4, so 12 bytes are
            // compared, with command 0x31 for SYSTEM_LED_MANUAL.
            Assert.Equal(NewStructurePacket(0xAA, 0x31, 1, 2, 3, 4).Take(12), request);

            // MESSAGE_STATUS_ERROR_OUT_OF_RANGE for SYSTEM_LED_MANUAL
            var reply = NewStructurePacket(0x00, 0x07, 0xAA, 0x31, 0, 0);
            // The refusal's payload carries the group and command bytes of the refused command,
            // 0xAA and 0x31.
            _receiver.Send(reply, reply.Length, from);

            // The send itself succeeded; the refusal leaves the answer without a value.
            Assert.Null(((ResultStatus<object>)await command).ReturnValue);
        }

        [Fact]
        public async Task CommandThatCouldNotBeSentDoesNotHoldUpTheNext()
        {
            // The link is on loopback: sending to a receiver at 10.10.1.45 fails at once.
            var unreachable = ProjectInfo.CreateReceiver(new IPEndPoint(IPAddress.Parse("10.10.1.45"), Port));
            // This call runs on the test thread. Its send fails, so it returns an error without
            // waiting for an answer.
            Assert.True(_manager.PerformCommandWithParameters(unreachable, CommandGroupEnum.SYSTEM,
                CommandWithGroupsEnum.SYSTEM_LED_MANUAL, new uint[] { 1 }, AnswerWaitModeEnum.Wait).IsError);

            // After that failure, a command to the loopback receiver must still be sent and
            // answered as usual.
            var command = Task.Run(() => _manager.PerformCommand(_receiverInfo, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_TEMPERATURE, AnswerWaitModeEnum.Wait));
            Receive(out var from);
            var reply = NewStructurePacket(0xAA, 0x01, 0, 0, 0, 42);
            _receiver.Send(reply, reply.Length, from);
            Assert.True((await command).IsSuccess);
        }

        [Fact]
        public void ResetLineHeldWhileTheInternalGpsIsAwaitedIsReleasedWhenAnotherPositioningSystemIsChosen()
        {
            var project = (ProjectInfo)_manager.Project;
            project.PositioningSystem = PositioningSystemEnum.GPS;
            var positioning = new PositioningSystemService(new Logger2(), project, new EventAggregator(), new ProjectSettingsForTests());
            project.Receivers.Add((ReceiverInfo)_receiverInfo);
            project.Receivers.ArrayInformation.Count = 1;
            project.Receivers.ArrayInformation[0].MasterReceiverIndex = 0;
            new InternalGpsInitializationHandler(positioning, _manager, new Logger2(), new ProjectSettingsForTests { AllowMeasureWithoutPositioning = false });
            // A scan has ended, and the internal GPS sends before it reports a state: the master is held in reset.
            var scanStateChanged = (EventHandler<StateForScanningEnum>)typeof(global::ReceiverManager.ReceiverManager)
                .GetField(nameof(_manager.ScanningStateChangedEvent), BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_manager);
            // The event is raised through its private backing field, read by reflection, so every
            // subscribed handler runs with None, the state after a scan.
            scanStateChanged(_manager, StateForScanningEnum.None);
            GpsManager.AddInternalNmeaStringToLogBuffer("$GPGGA,123519.00,,,,,0,02,,,M,,M,,*47");
            var request = Receive(out var from);
            // The test pairs command 0x24 with value 1 for holding the line and with value 0,
            // further below, for releasing it.
            Assert.Equal(NewStructurePacket(0xAA, 0x24, 0, 0, 0, 1).Take(12), request);
            _receiver.Send(request, request.Length, from); // the receiver echoes the value it took

            project.PositioningSystem = PositioningSystemEnum.TotalStation;
            // Changing the project's positioning system alone must produce the release;
            // Receive(out _) discards the sender.
            Assert.Equal(NewStructurePacket(0xAA, 0x24, 0, 0, 0, 0).Take(12), Receive(out _));
        }

        [Fact]
        public async Task StopAnsweredWithoutTheDataStillDueFails()
        {
            var project = (ProjectInfo)_manager.Project;
            project.Receivers.Add((ReceiverInfo)_receiverInfo);
            project.Receivers.ArrayInformation.Count = 1;
            project.Receivers.ArrayInformation[0].MasterReceiverIndex = 0;
            _receiverInfo.HasSupportedFirmware = true; // as a scan finds it
            // The receiver is set connected and marked as having had a measure started, as during
            // a measure.
            _receiverInfo.Status.ConnectionStatus = ChannelStatusEnum.Connected;
            ((ReceiverInfo)_receiverInfo).StatusObj.MeasureStartedSent = true;
            // The stop routine is private and waits for its answer, so it is invoked by reflection
            // on a worker task. Invoke returns object, which is cast back to ResultStatus.
            var stop = Task.Run(() => (ResultStatus)typeof(global::ReceiverManager.ReceiverManager)
                .GetMethod("SendStopCommandToReceivers", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_manager, null));

            var request = Receive(out var from);
            // The stop goes out as group 0x60, command 0xCC, with no payload.
            Assert.Equal(NewStructurePacket(0x60, 0xCC).Take(8), request);
            // The stop is acknowledged, but without the two values of the data still due.
            var reply = NewStructurePacket(0x60, 0xCC);
            _receiver.Send(reply, reply.Length, from);

            Assert.True((await stop).IsError);
        }

        [Fact]
        public async Task OldStructureCommandIsMatchedByItsPacketNumber()
        {
            var command = Task.Run(() => _manager.PerformCommand(_receiverInfo, CommandEnum.GetClockChipPhase));

            var request = Receive(out var from);
            // Requests of the old structure are a fixed 54 bytes.
            Assert.Equal(54, request.Length);
            Assert.Equal(new byte[] { 0x55, 0x55, 0x55, 0x01, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF, 0xFF }, request.Take(12));
            // Bytes 12 and 13 hold the packet number, which the manager chooses, so they are not
            // checked; the command code sits at byte 17.
            Assert.Equal(new byte[] { 0x80, 0x01, 0x00, (byte)CommandEnum.GetClockChipPhase }, request.Skip(14).Take(4));

            var reply = new byte[54];
            // The reply's fixed first 18 bytes are copied in, then the packet number and two
            // values are written over the zeros.
            new byte[] { 0x55, 0x55, 0x55, 0x02, 0xFF, 0xFF, 0xFF, 0xFF, 0, 0, 1, 44, 0, 1, 0x80, 0x01, 0x01, 0x00 }.CopyTo(reply, 0);
            reply[18] = request[12]; // the request's packet number
            reply[19] = request[13];
            // Values are four bytes big-endian from byte 22, so single low bytes at 25 and 29 give
            // 7 and 9.
            reply[25] = 7;           // word 0
            reply[29] = 9;           // word 1
            _receiver.Send(reply, reply.Length, from);

            var result = await command;
            Assert.True(result.IsSuccess, result.Error);
            Assert.Equal(new uint[] { 7, 9 }, result.ReturnValue);
        }

        [Fact]
        public void TestProviderSendsAnNmeaSentenceWholeWithItsLengthAheadOfIt()
        {
            const string nmea = "$GPGGA,123519.00,,,,,0,02,,,M,,M,,*47";
            var flags = BindingFlags.NonPublic | BindingFlags.Instance;
            // The constructor is not public, so the provider is created by reflection with a
            // 534-byte template.
            var provider = (TalonTestProvider)Activator.CreateInstance(typeof(TalonTestProvider), flags, null, new object[] { new byte[534] }, null);
            byte[] sent = null;
            // The private delegates for building and sending packets are replaced. Each packet is
            // a copy of the template, and the send only records it, so nothing reaches the
            // network.
            typeof(TalonTestProvider).GetField("_createPacketMethod", flags).SetValue(provider, (Func<ushort, uint[], byte[]>)((command, parameters) => (byte[])provider.PacketTemplate.Clone()));
            typeof(TalonTestProvider).GetField("_sendPacketMethod", flags).SetValue(provider, (Func<byte[], IPEndPoint, CommandEnum, ResultStatus>)((packet, to, command) => { sent = packet; return null; }));

            // The send delegate returns null, and SendNmeaString must still report true.
            Assert.True(provider.SendNmeaString(nmea, out _));
            // Read as a GPS information frame is read: its length at byte 34, the sentence from byte 38.
            Assert.Equal(nmea, Encoding.UTF8.GetString(sent, 38, ByteOrderManager.ToUshort(sent, 34)));
        }
    }
}
