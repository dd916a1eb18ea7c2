// Stand-in for the radar hardware (the array of radar receivers, a device these machines lack).
// A console program that acts as N receivers on loopback UDP, answering as the receivers answer
// ReceiverManager; every answer is built from the request and the receiver's state.
//
//   mono RadarArray.exe --serials 300,301,302 [--bind-prefix 127.10] [--broadcast 127.255.255.255]
//                       [--port 1365] [--seconds N] [--stdin]
//
// Runs until killed, for N seconds (--seconds), or until standard input closes (--stdin).
// Writes one line per request to standard output. A serial may carry its receiver's antenna ID
// after a colon (--serials 300,301:80,302); without one the ID is 160.
//
// WIRE CHOICES. The layouts come from ReceiverManager (ReceiverManager.Packets CreatePacket*,
// .Sending Send*, .InitializationAndMessages InterpretMessage, .Queries ProcessAnswer,
// .AnswerAndTraceProcessing ProcessAnswerNewStructure and ProcessMeasurementPacketNewStructure,
// .ScanSteps ScanStep*) and the values from QuadaLor.Core (CommandGroupEnum,
// CommandWithGroupsEnum, CommandEnum, FrameTypeEnum). Where that code fixes
// nothing, this stand-in chose as follows, and the ReceiverManager side must match:
//  1. Addresses: receiver with serial s at <bind-prefix>.(s >> 8).(s & 255):port (300 -> 127.10.1.44),
//     as GetIpFromSerialNumber builds it; one socket on <broadcast>:port takes the discovery
//     broadcast. Every answer comes from the receiver's own address; notifications and traces go
//     to the address the program last sent a command from.
//  2. Discovery (legacy, command 0xFFFF): 54-byte answer 55 55 55 02 | request[4..7] | serial (BE)
//     | own packet no. | 80 01 | 01 (FrameTypeEnum.AnswerCommand) | position | request packet no. |
//     00 00 | words from 22: 0x0000FFFF (the command echoed: bytes 24-25 = FF FF, the broadcast
//     marker), firmware, FPGA, production line. The right end answers first.
//  3. Other legacy commands: same header, 8 BE words from 22. CommandEnum.GetVersion (61) answers
//     the machine parameters [firmware, 0, FPGA, production line, antenna id, antenna model,
//     system mV, serial] (ReceiverManager's GetMachineParam must carry 61). An unknown legacy
//     command answers word 0 = 0xCCCCCCCC ("data not found").
//  4. New-structure replies: same group and command as the request, payload = the BE words the
//     receiver holds after the command (a command with payload sets, without payload reads), padded
//     with zeros to 22 bytes (the length field keeps the real payload length). Errors answer with
//     a status packet: group 0x00 (MESSAGE_STATUS), command byte = MESSAGE_STATUS_* code, payload
//     = [request group, request command, 0, 0]. Codes (as ReceiverManager's
//     HostSystemCommandConstants read them): unknown command -> ERROR_INVALID_REGISTER (0x0A);
//     bad checksum -> ERROR_CHECKSUM (0x03); length beyond the datagram -> ERROR_PACKET_MISSING
//     (0x09); value out of range (samples 1..16384, data mode 16/32, stacks 1..65535, keep-alive
//     50..2000 ms or 0xFFFFFFFF) -> ERROR_OUT_OF_RANGE (0x07).
//  5. Channel/register commands (ANTENNA_SETTINGS_SIGNAL_POSITION, _ZERO_LEVEL,
//     _ANTENNA_SEPARATION, _CLIPPED_SAMPLES, SYSTEM_REGISTER_FPGA/_ADC/_CLOCK,
//     SYSTEM_ANTENNA_FREQUENCY): [index] reads, [index, value] writes; the answer is [index, value].
//     MEASURE_SETTINGS_TRANSMISSION_SAMPLES and _COLLECTION_SAMPLES set the one sample count.
//  6. SYSTEM_READ_PARAMETERS answers 39 words: 0 firmware, 1 FPGA, 2 production line
//     (PmacRevision), 3 AntennaId, 4 AntennaModel, 5 FpgaRevision, 6 DelayAdjustment, 7
//     AntennaNumber, 8 InternalChannelSetting, 9 Samples, 10 Runs, 11 Stacks, 12 AutoStacks,
//     13 RepeatRate, 14 AdcFrequency, 15 ClockChipFrequency, 16 ClippedSamples, 17
//     SignalPosition, 18 serial, 19 bit mode, 20 ADC channel, 21 shooting channel, 22 trigger
//     source, 23 keep-alive interval, the rest 0 (ReceiverPropertyIndices must use 2..17 so).
//     SYSTEM_STARTUP_STATUS answers 18 zero words (every start-up check passed; StartupStatus
//     reads 18); SYSTEM_PROTOCOLSTRUCTURE answers 1.
//  7. Order detection: the receivers form a ring in command-line order (left to right): each
//     sync-out drives the right neighbour's sync-in, the right end's runs back to the left end.
//     ARRAY_DETECTION_SYNC: payload 1 sets the sync-out high, any other value (ClearSyncOut = 4)
//     low, no payload reads; it answers [bits, setting] with bits 0x200 = own sync-out returns (the
//     right end, while its sync-out is high) and 0x1000 = sync-in high (the left neighbour's
//     sync-out is high). ARRAY_DETECTION_CONTROL (1 prepare, 0/2 end, 3 stop) drops the sync-out
//     and answers [setting]; ARRAY_DETECTION_ANTENNA_POSITION (Right 1, Left 2, SetSyncOut 3) and
//     TRIG_SETTINGS_SYNC_CONTROL (array shooting flag) only keep their value.
//  8. The first serial is the master (SYSTEM_PRODUCTION_LINE 101), the others slaves (100).
//     Firmware 0x50201000, FPGA 0x00020105, antenna id 160 (or the one given with the serial), model 1;
//     ADC frequency and runs are those CoreService.GetDefaultsForReceiverType gives the antenna id
//     (the default id's when it gives none), set again when SYSTEM_ANTENNA_ID changes.
//  9. Keep-alive (OTHER_DATA_KEEP_ALIVE 0x80FF) every SYSTEM_KEEP_ALIVE_INTERVAL ms once set
//     (0xFFFFFFFF = off, the power-up value): temperature, raw battery level, wheel ticks,
//     internal GPS state (1 for the first 20 s, then 2 = Ok).
// 10. Measuring: CONTROL_COMMANDS_START_MEASUREMENT (and _SINGLECHANNEL) start a receiver; the
//     master's trigger clock then fires all started receivers; _SINGLE_RECEIVER fires on its own.
//     TRIG_SETTINGS_SOURCE 'W' triggers every TRIG_SETTINGS_WHEEL_CONDITION ticks, anything
//     else every TRIG_SETTINGS_TIME_CONDITION ms. The cart is pushed at 1 m/s all the time (1000
//     wheel ticks/m; the wheel is read with WHEEL_SETTINGS_WHEEL_TICKS). Trace numbers start at
//     1 per channel at each start. STOP answers [last trace channel 0, last trace channel 1];
//     TRIG_SINGLE_TRACE sends one trace on each active channel after its answer, legacy DoTrig
//     [channel] one on that channel; outside a measure such a trace is numbered 1.
// 11. Traces (MEASUREMENT_DATA_TRACE_DATA 0x7000): payload = sequence (u32), frame (1-based),
//     channel, then in frame 1 only wheel position (u32), stacks (u16), GPS week (u16), week ms
//     (u32), ticks in second (u32), ticks per second (u32): 26 bytes before the samples
//     (LengthOfTraceInfoFirstFrame must be 26), 1436 sample bytes in frame 1 and 1456 in each
//     later frame (6-byte header). Samples: MEASURE_SETTINGS_TRANSMISSION_SAMPLES of them, 16-bit
//     (or 32-bit when MEASURE_SETTINGS_DATA_MODE is 32) big-endian unsigned offset. Channels:
//     ANTENNA_SETTINGS_CHANNEL_ACTIVATED 0, 1 or 0xFF (both, the power-up value). Week ms run up
//     to the start of the second, with no leap seconds: week + ms + ticks give the UTC time of
//     the GGA sentences, as the program's ProjectInfo.WriteData reads them.
// 12. External GPS: while the master's EXTERNAL_GPS_BAUDRATE is not 0 it relays a GGA sentence
//     every second (OTHER_DATA_RELAY_MESSAGE_FROM_EXTERNAL_GPS 0x8092; payload = 4-byte counter,
//     then the text) along lanes 60 m long driven back and forth. A UBX frame sent with
//     INTERNAL_GPS_RELAY_MESSAGE_TO_INTERNAL_GPS is acknowledged with UBX ACK-ACK in a 0x8091
//     notification (same 4-byte prefix); once a CFG-MSG (class 6, id 1) came, the internal GPS
//     sends GGA that way every second (no fix, 2 satellites for the first 20 s, then fix 1 with
//     9) until INTERNAL_GPS_STOP_MESSAGES_FROM_INTERNAL_GPS [1].
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using QuadaLor.Core;

namespace RadarArray
{
    internal sealed class Options
    {
        public List<uint> Serials { get; } = new List<uint>();
        public List<uint> AntennaIds { get; } = new List<uint>();
        public string BindPrefix { get; set; } = "127.10";
        public IPAddress Broadcast { get; set; } = IPAddress.Parse("127.255.255.255");
        public int Port { get; set; } = Constants.DefaultEthernetPort;
        public int Seconds { get; set; }
        public bool UntilStdinCloses { get; set; }

        public static Options Parse(string[] args)
        {
            var options = new Options();
            for (int i = 0; i < args.Length; i++)
            {
                string Value() => i + 1 < args.Length ? args[++i] : throw new ArgumentException($"{args[i]} needs a value");

                switch (args[i])
                {
                    case "--serials":
                        foreach (var parts in Value().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(o => o.Split(':')))
                        {
                            options.Serials.Add(uint.Parse(parts[0].Trim()));
                            options.AntennaIds.Add(parts.Length > 1 ? uint.Parse(parts[1].Trim()) : Receiver.DefaultAntennaId);
                        }
                        break;
                    case "--bind-prefix":
                        options.BindPrefix = Value().TrimEnd('.');
                        break;
                    case "--broadcast":
                        options.Broadcast = IPAddress.Parse(Value());
                        break;
                    case "--port":
                        options.Port = int.Parse(Value());
                        break;
                    case "--seconds":
                        options.Seconds = int.Parse(Value());
                        break;
                    case "--stdin":
                        options.UntilStdinCloses = true;
                        break;
                    default:
                        throw new ArgumentException($"unknown option {args[i]}");
                }
            }

            if (options.Serials.Count == 0)
            {
                throw new ArgumentException("--serials is required");
            }

            if (options.BindPrefix.Split('.').Length != 2)
            {
                throw new ArgumentException("--bind-prefix takes the first two bytes of the address, e.g. 127.10");
            }

            return options;
        }
    }

    internal static class Program
    {
        private static int Main(string[] args)
        {
            Options options;
            try
            {
                options = Options.Parse(args);
            }
            catch (Exception ex) when (ex is ArgumentException || ex is FormatException || ex is OverflowException)
            {
                Console.Error.WriteLine(ex.Message);
                Console.Error.WriteLine("usage: mono RadarArray.exe --serials 300,301[:ANTENNAID],302 [--bind-prefix 127.10] [--broadcast 127.255.255.255] [--port 1365] [--seconds N] [--stdin]");
                return 2;
            }

            var array = new StandIn(options);
            try
            {
                array.Start();
            }
            catch (System.Net.Sockets.SocketException ex)
            {
                Console.Error.WriteLine($"cannot bind: {ex.Message}");
                array.Stop();
                return 1;
            }

            if (options.Seconds > 0)
            {
                Thread.Sleep(TimeSpan.FromSeconds(options.Seconds));
            }
            else if (options.UntilStdinCloses)
            {
                Console.In.ReadToEnd();
            }
            else
            {
                Thread.Sleep(Timeout.Infinite);
            }

            array.Stop();
            return 0;
        }
    }
}
