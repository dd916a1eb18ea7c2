// Stand-in for the radar hardware (the receiver array, a device these machines lack): the array
// as a whole, its sockets, the sync chain, the trigger clock, the wheel and what the receivers
// send on their own (keep-alive, traces, relayed GPS).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using QuadaLor.Core;

namespace RadarArray
{
    internal sealed class StandIn
    {
        /// <summary>
        /// Wheel ticks per meter of cart travel; the cart moves at CartSpeed (m/s).
        /// </summary>
        public const uint TicksPerMeter = 1000;
        public const double CartSpeed = 1.0;

        /// <summary>
        /// Bytes before the samples in the first frame of a trace, counted from the start of the
        /// payload (ReceiverManagerConstants.LengthOfTraceInfoFirstFrame).
        /// </summary>
        public const int TraceInfoLengthFirstFrame = 26;
        public const int FirstFramePayload = 1462;
        public const int NextFramePayload = 1456;
        public const int NextFrameHeader = 6;
        public const uint TicksPerSecond = 1000000;

        private const int MaximumTracesPerTick = 20;
        private const int NmeaIntervalMilliseconds = 1000;
        private const int InternalGpsWarmUpSeconds = 20;

        private static readonly uint[][] BatteryTable0 =
        {
            new uint[] { 6, 10299 }, new uint[] { 7, 12069 }, new uint[] { 8, 13937 }, new uint[] { 9, 15757 }, new uint[] { 10, 17572 },
            new uint[] { 11, 19454 }, new uint[] { 12, 21218 }, new uint[] { 13, 23065 }, new uint[] { 14, 24830 }, new uint[] { 15, 26770 },
        };

        private static readonly uint[][] BatteryTable160 =
        {
            new uint[] { 6, 4859 }, new uint[] { 7, 5821 }, new uint[] { 8, 6747 }, new uint[] { 9, 7659 }, new uint[] { 10, 8566 },
            new uint[] { 11, 9454 }, new uint[] { 12, 10353 }, new uint[] { 13, 11273 }, new uint[] { 15, 12914 },
        };

        private readonly Options _options;
        private readonly object _gate = new object();
        private readonly object _logLock = new object();
        private readonly List<Receiver> _receivers = new List<Receiver>();
        private readonly List<Action> _afterReply = new List<Action>();
        private readonly Dictionary<Receiver, TriggerClock> _clocks = new Dictionary<Receiver, TriggerClock>();
        private readonly List<Thread> _threads = new List<Thread>();
        private readonly DateTime _poweredOn = DateTime.UtcNow;
        private Socket _broadcastSocket;
        private volatile bool _running;
        private double _distance;
        private long _wheelZero;
        private uint _relayCounter;

        private sealed class TriggerClock
        {
            public DateTime Start;
            public long StartTicks;
            public long Fired;
        }

        public StandIn(Options options)
        {
            _options = options;
        }

        public int WheelTicks => (int)(RawTicks() - _wheelZero);

        private long RawTicks()
        {
            return (long)Math.Round(_distance * TicksPerMeter);
        }

        #region Start and stop

        public void Start()
        {
            _running = true;
            for (int i = 0; i < _options.Serials.Count; i++)
            {
                var serial = _options.Serials[i];
                var address = IPAddress.Parse($"{_options.BindPrefix}.{(serial >> 8) & 0xFF}.{serial & 0xFF}");
                var socket = Bind(new IPEndPoint(address, _options.Port));
                var receiver = new Receiver(this, i, serial, _options.AntennaIds[i], address, socket);
                _receivers.Add(receiver);
                StartThread(() => ReceiveLoop(socket, receiver), $"rx {address}");
                Log($"receiver {serial} at {address}:{_options.Port} ({(receiver.IsMaster ? "master" : "slave")}, position {i + 1} from the left, antenna ID {_options.AntennaIds[i]})");
            }

            _broadcastSocket = Bind(new IPEndPoint(_options.Broadcast, _options.Port));
            StartThread(() => ReceiveLoop(_broadcastSocket, null), "broadcast");
            StartThread(ClockLoop, "clock");
            Log($"listening for broadcasts on {_options.Broadcast}:{_options.Port}");
        }

        public void Stop()
        {
            _running = false;
            foreach (var socket in _receivers.Select(o => o.Socket).Concat(new[] { _broadcastSocket }))
            {
                socket?.Close();
            }

            foreach (var thread in _threads)
            {
                thread.Join(1000);
            }
        }

        private static Socket Bind(IPEndPoint endPoint)
        {
            // No address reuse: a second stand-in on the same address fails to start instead of
            // sharing (and stealing) the first one's packets.
            var socket = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
            socket.SendBufferSize = 1 << 20;
            socket.Bind(endPoint);
            return socket;
        }

        private void StartThread(ThreadStart start, string name)
        {
            var thread = new Thread(start) { IsBackground = true, Name = name };
            _threads.Add(thread);
            thread.Start();
        }

        #endregion

        #region Requests

        private void ReceiveLoop(Socket socket, Receiver receiver)
        {
            var buffer = new byte[65536];
            while (_running)
            {
                EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                int length;
                try
                {
                    length = socket.ReceiveFrom(buffer, ref from);
                }
                catch (SocketException ex)
                {
                    if (_running)
                    {
                        Log($"receive on {socket.LocalEndPoint}: {ex.Message}");
                        Thread.Sleep(50);
                    }

                    continue;
                }
                catch (ObjectDisposedException)
                {
                    return;
                }

                var data = new byte[length];
                Buffer.BlockCopy(buffer, 0, data, 0, length);
                var source = (IPEndPoint)from;
                lock (_gate)
                {
                    Dispatch(data, new IPEndPoint(source.Address, source.Port), receiver);
                }
            }
        }

        /// <summary>
        /// A datagram to one receiver, or from the broadcast socket to every receiver (the right
        /// end answers first, so the order of discovery is not the order of the chain).
        /// </summary>
        private void Dispatch(byte[] data, IPEndPoint from, Receiver receiver)
        {
            var targets = receiver != null ? new List<Receiver> { receiver } : Enumerable.Reverse(_receivers).ToList();
            foreach (var target in targets)
            {
                string line;
                try
                {
                    if (Wire.IsV1Command(data))
                    {
                        target.Host = from;
                        line = target.HandleV1(data, from);
                    }
                    else if (Wire.IsV2(data))
                    {
                        target.Host = from;
                        line = target.HandleV2(data, from);
                    }
                    else
                    {
                        line = $"{data.Length} bytes of unknown format (no answer)";
                    }
                }
                catch (Exception ex)
                {
                    _afterReply.Clear();
                    line = $"{data.Length} bytes: {ex.GetType().Name}: {ex.Message} (no answer)";
                }

                Log($"{target.Name} <- {from}{(receiver == null ? " (broadcast)" : "")}: {line}");
                RunAfterReply();
            }
        }

        /// <summary>
        /// Work a command starts that must follow its answer on the wire (e.g. a single trace).
        /// </summary>
        public void AfterReply(Action action)
        {
            _afterReply.Add(action);
        }

        private void RunAfterReply()
        {
            var actions = _afterReply.ToList();
            _afterReply.Clear();
            foreach (var action in actions)
            {
                action();
            }
        }

        #endregion

        #region Sync chain and wheel

        /// <summary>
        /// The receivers form a ring in command-line order (left to right): each one's sync-out
        /// drives the sync-in of its right neighbour, and the right end's sync-out runs back to
        /// the left end, so the right end also sees its own signal return.
        /// </summary>
        public uint SyncBits(Receiver receiver)
        {
            int count = _receivers.Count;
            uint bits = 0;
            if (receiver.Index == count - 1 && receiver.SyncOut)
            {
                bits |= 0x200;
            }

            if (_receivers[(receiver.Index - 1 + count) % count].SyncOut)
            {
                bits |= 0x1000;
            }

            return bits;
        }

        public void ResetWheel()
        {
            _wheelZero = RawTicks();
        }

        public void SetWheelTicks(int ticks)
        {
            _wheelZero = RawTicks() - ticks;
        }

        #endregion

        #region State read by answers

        public int Temperature(Receiver receiver)
        {
            var seconds = (DateTime.UtcNow - _poweredOn).TotalSeconds;
            return (int)Math.Round(31 + receiver.Index + 8 * (1 - Math.Exp(-seconds / 900)));
        }

        public double BatteryVoltage()
        {
            return 12.6 - 0.4 * (DateTime.UtcNow - _poweredOn).TotalHours;
        }

        /// <summary>
        /// The raw battery reading: the battery voltage through the ADC scale of the antenna type
        /// (id 160 has its own scale, the others share one).
        /// </summary>
        public uint BatteryLevel(uint antennaId)
        {
            var table = antennaId == DefaultsPerReceiverId.RaptorId160 ? BatteryTable160 : BatteryTable0;
            var volts = BatteryVoltage();
            for (int i = 1; i < table.Length; i++)
            {
                if (volts < table[i][0] || i == table.Length - 1)
                {
                    double fraction = (volts - table[i - 1][0]) / (table[i][0] - table[i - 1][0]);
                    return (uint)Math.Max(0, Math.Round(table[i - 1][1] + fraction * (table[i][1] - (double)table[i - 1][1])));
                }
            }

            return table[0][1];
        }

        private uint InternalGpsState()
        {
            return (DateTime.UtcNow - _poweredOn).TotalSeconds < InternalGpsWarmUpSeconds ? 1u : 2u;
        }

        #endregion

        #region Measuring

        /// <summary>
        /// The master (or a receiver started on its own) runs the trigger clock; the others wait
        /// for its triggers on the sync line.
        /// </summary>
        public void MeasureStarted(Receiver receiver)
        {
            if (receiver.IsMaster || receiver.Mode == MeasureMode.SingleReceiver)
            {
                _clocks[receiver] = new TriggerClock { Start = DateTime.UtcNow, StartTicks = WheelTicks };
            }
        }

        private void ClockLoop()
        {
            var last = DateTime.UtcNow;
            while (_running)
            {
                Thread.Sleep(5);
                lock (_gate)
                {
                    var now = DateTime.UtcNow;
                    var elapsed = (now - last).TotalSeconds;
                    last = now;
                    try
                    {
                        Tick(now, elapsed);
                    }
                    catch (Exception ex)
                    {
                        Log($"clock: {ex.GetType().Name}: {ex.Message}");
                    }
                }
            }
        }

        private void Tick(DateTime now, double elapsed)
        {
            // The cart is being pushed all the time, so the wheel turns for calibration and for
            // the start on the first wheel movement as well as while measuring.
            _distance += CartSpeed * elapsed;

            foreach (var pair in _clocks.ToList())
            {
                var owner = pair.Key;
                var clock = pair.Value;
                if (owner.Mode == MeasureMode.Off)
                {
                    _clocks.Remove(owner);
                    continue;
                }

                if (owner.Paused)
                {
                    clock.Start = clock.Start.AddSeconds(elapsed);
                    continue;
                }

                long due = owner.WheelTrigger
                    ? Math.Max(0, WheelTicks - clock.StartTicks) / owner.WheelTickInterval
                    : (long)((now - clock.Start).TotalMilliseconds / owner.TimeIntervalMilliseconds);
                if (due - clock.Fired > MaximumTracesPerTick)
                {
                    clock.Fired = due - MaximumTracesPerTick;
                }

                while (clock.Fired < due)
                {
                    clock.Fired++;
                    var targets = owner.Mode == MeasureMode.SingleReceiver
                        ? new[] { owner }
                        : _receivers.Where(o => (o.Mode == MeasureMode.Array || o.Mode == MeasureMode.SingleChannel) && !o.Paused).ToArray();
                    foreach (var target in targets)
                    {
                        EmitTrace(target);
                    }
                }
            }

            foreach (var receiver in _receivers.Where(o => o.Host != null))
            {
                var interval = receiver.KeepAliveInterval;
                if (interval != Receiver.KeepAliveOff && now >= receiver.NextKeepAlive)
                {
                    receiver.NextKeepAlive = now.AddMilliseconds(interval);
                    SendKeepAlive(receiver);
                }

                if (receiver.IsMaster && receiver.ExternalGpsBaudRate != 0 && now >= receiver.NextNmea)
                {
                    receiver.NextNmea = now.AddMilliseconds(NmeaIntervalMilliseconds);
                    RelayNmea(receiver, CommandWithGroupsEnum.OTHER_DATA_RELAY_MESSAGE_FROM_EXTERNAL_GPS, Track.Gga(now, _distance, 4, 12));
                }

                if (receiver.InternalGgaConfigured && !receiver.InternalGpsStopped && now >= receiver.NextInternalNmea)
                {
                    bool fix = InternalGpsState() == 2;
                    receiver.NextInternalNmea = now.AddMilliseconds(NmeaIntervalMilliseconds);
                    RelayNmea(receiver, CommandWithGroupsEnum.OTHER_DATA_RELAY_MESSAGE_FROM_INTERNAL_GPS, Track.Gga(now, _distance, fix ? 1 : 0, fix ? 9 : 2));
                }
            }
        }

        /// <summary>
        /// Keep-alive notification: temperature (°C), raw battery level, wheel tick position,
        /// internal GPS state (1 = no fix yet, 2 = ok).
        /// </summary>
        private void SendKeepAlive(Receiver receiver)
        {
            var words = new uint[]
            {
                (uint)Temperature(receiver),
                BatteryLevel(receiver.Setting(CommandWithGroupsEnum.SYSTEM_ANTENNA_ID)),
                (uint)WheelTicks,
                InternalGpsState()
            };
            var code = (ushort)CommandWithGroupsEnum.OTHER_DATA_KEEP_ALIVE;
            receiver.Send(Wire.V2Packet((byte)(code >> 8), (byte)code, words), receiver.Host);
        }

        /// <summary>
        /// GGA from the external GPS wired to the master (or from the receiver's internal GPS),
        /// relayed as a notification: a 4-byte message counter, then the sentence.
        /// </summary>
        private void RelayNmea(Receiver receiver, CommandWithGroupsEnum relay, string sentence)
        {
            var text = Track.Ascii(sentence);
            var payload = new byte[4 + text.Length];
            Wire.WriteU32(payload, 0, ++_relayCounter);
            Buffer.BlockCopy(text, 0, payload, 4, text.Length);
            var code = (ushort)relay;
            receiver.Send(Wire.V2Packet((byte)(code >> 8), (byte)code, payload, payload.Length), receiver.Host);
        }

        /// <summary>
        /// The internal u-blox GPS acknowledges a relayed UBX frame with ACK-ACK for its class and
        /// id, which comes back as a relay notification (4-byte counter, then the UBX frame).
        /// </summary>
        public void AcknowledgeUblox(Receiver receiver, byte[] request, int length)
        {
            if (length < 4 || request[8] != 0xB5 || request[9] != 0x62)
            {
                return;
            }

            // CFG-MSG (class 6, id 1) switches the GGA output of the internal GPS on.
            if (request[10] == 0x06 && request[11] == 0x01)
            {
                receiver.InternalGgaConfigured = true;
            }

            var ack = new byte[] { 0xB5, 0x62, 0x05, 0x01, 0x02, 0x00, request[10], request[11], 0, 0 };
            for (int i = 2; i < 8; i++)
            {
                ack[8] += ack[i];
                ack[9] += ack[8];
            }

            var payload = new byte[4 + ack.Length];
            Wire.WriteU32(payload, 0, ++_relayCounter);
            Buffer.BlockCopy(ack, 0, payload, 4, ack.Length);
            var code = (ushort)CommandWithGroupsEnum.OTHER_DATA_RELAY_MESSAGE_FROM_INTERNAL_GPS;
            receiver.Send(Wire.V2Packet((byte)(code >> 8), (byte)code, payload, payload.Length), receiver.Host);
        }

        /// <summary>
        /// One trace on each active channel of the receiver, split into frames: frame 1 carries
        /// the trace information (sequence, frame, channel, wheel position, stacks, GPS week and
        /// milliseconds, clock ticks within the second and per second) and the first samples,
        /// later frames a 6-byte header (sequence, frame, channel) and the rest.
        /// </summary>
        public void EmitTrace(Receiver receiver, int onlyChannel = -1)
        {
            if (receiver.Host == null)
            {
                return;
            }

            var now = DateTime.UtcNow;
            Track.GpsTime(now, out ushort week, out uint weekMilliseconds);
            uint ticksInSecond = (uint)(now.Ticks % TimeSpan.TicksPerSecond / (TimeSpan.TicksPerSecond / TicksPerSecond));
            var code = (ushort)CommandWithGroupsEnum.MEASUREMENT_DATA_TRACE_DATA;

            foreach (var channel in receiver.ActiveChannels(onlyChannel))
            {
                uint sequence = ++receiver.LastTrace[channel];
                var samples = TraceSynth.Encode(
                    TraceSynth.Compute(receiver.Samples, receiver.SignalPosition(channel), sequence, channel, receiver.Index, receiver.Serial),
                    receiver.BytesPerSample);

                int offset = 0;
                for (byte frame = 1; offset < samples.Length || frame == 1; frame++)
                {
                    int header = frame == 1 ? TraceInfoLengthFirstFrame : NextFrameHeader;
                    int room = frame == 1 ? FirstFramePayload - TraceInfoLengthFirstFrame : NextFramePayload;
                    int count = Math.Min(room, samples.Length - offset);
                    var payload = new byte[header + count];
                    Wire.WriteU32(payload, 0, sequence);
                    payload[4] = frame;
                    payload[5] = (byte)channel;
                    if (frame == 1)
                    {
                        Wire.WriteU32(payload, 6, (uint)WheelTicks);
                        Wire.WriteU16(payload, 10, (ushort)Math.Min(ushort.MaxValue, receiver.Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS)));
                        Wire.WriteU16(payload, 12, week);
                        Wire.WriteU32(payload, 14, weekMilliseconds);
                        Wire.WriteU32(payload, 18, ticksInSecond);
                        Wire.WriteU32(payload, 22, TicksPerSecond);
                    }

                    Buffer.BlockCopy(samples, offset, payload, header, count);
                    offset += count;
                    receiver.Send(Wire.V2Packet((byte)(code >> 8), (byte)code, payload, payload.Length), receiver.Host);
                }
            }
        }

        #endregion

        public void Log(string line)
        {
            lock (_logLock)
            {
                Console.Out.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {line}");
                Console.Out.Flush();
            }
        }
    }
}
