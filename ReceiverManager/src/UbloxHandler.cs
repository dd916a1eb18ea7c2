using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData;

namespace ReceiverManager
{
    /// <summary>
    /// Kind of message relayed from the internal u-blox GPS.
    /// </summary>
    public enum UbloxMessageTypeEnum
    {
        Unknown,
        Nmea,
        Ack,
        Nack,
        GnssConfig
    }

    /// <summary>
    /// Sentence formatter (the three letters after the talker id) of an NMEA sentence.
    /// </summary>
    public enum NmeaSentenceFormatterEnum
    {
        Unknown,
        GGA,
        GSA,
        GSV,
        RMC,
        VTG,
        GLL,
        ZDA
    }

    /// <summary>
    /// Builds UBX frames for the internal GPS and interprets what it relays back (UBX frames or
    /// NMEA sentences).
    /// </summary>
    public static class UbloxHandler
    {
        private const byte Sync1 = 0xB5;
        private const byte Sync2 = 0x62;

        /// <summary>
        /// UBX class and id of each command.
        /// </summary>
        private static readonly Dictionary<UbloxCommandEnum, (byte classId, byte messageId)> CommandIds = new Dictionary<UbloxCommandEnum, (byte, byte)>
        {
            { UbloxCommandEnum.ConfigureTimePulse, (0x06, 0x31) },        // CFG-TP5
            { UbloxCommandEnum.EnableTimepulse, (0x06, 0x31) },           // CFG-TP5
            { UbloxCommandEnum.EnableGGA, (0x06, 0x01) },                 // CFG-MSG
            { UbloxCommandEnum.GNSSsystemConfiguration, (0x06, 0x3E) },   // CFG-GNSS
            { UbloxCommandEnum.SaveConfig, (0x06, 0x09) },                // CFG-CFG
            { UbloxCommandEnum.PowerMode, (0x06, 0x86) },                 // CFG-PMS
            { UbloxCommandEnum.ConfigureNAVS, (0x06, 0x24) },             // CFG-NAV5
            { UbloxCommandEnum.ExpertModeReadWeekRollover, (0x06, 0x8A) } // CFG-VALGET
        };

        /// <summary>
        /// Creates the UBX frame for a command; data is the payload (byte[]), or null for a poll.
        /// </summary>
        public static byte[] CreateData(UbloxCommandEnum command, object data)
        {
            if (!CommandIds.TryGetValue(command, out var ids))
                return null;
            var payload = data as byte[] ?? CreatePayload(command, data);
            var frame = new byte[8 + payload.Length];
            frame[0] = Sync1;
            frame[1] = Sync2;
            frame[2] = ids.classId;
            frame[3] = ids.messageId;
            frame[4] = (byte)(payload.Length & 0xFF);
            frame[5] = (byte)(payload.Length >> 8);
            Buffer.BlockCopy(payload, 0, frame, 6, payload.Length);
            var (a, b) = Checksum(frame, 2, 6 + payload.Length);
            frame[6 + payload.Length] = a;
            frame[7 + payload.Length] = b;
            return frame;
        }

        /// <summary>
        /// Payload of a command: CFG-MSG switching GGA on (class F0, id 00, rate 1), CFG-CFG saving
        /// the whole configuration, CFG-GNSS from the configurations given; the other commands
        /// without data are sent without payload (they poll the current setting).
        /// </summary>
        private static byte[] CreatePayload(UbloxCommandEnum command, object data)
        {
            switch (command)
            {
                case UbloxCommandEnum.EnableGGA:
                    return new byte[] { 0xF0, 0x00, 0x01 };
                case UbloxCommandEnum.SaveConfig:
                    // clear mask, save mask (all sections), load mask
                    return new byte[] { 0, 0, 0, 0, 0xFF, 0xFF, 0, 0, 0, 0, 0, 0 };
                case UbloxCommandEnum.GNSSsystemConfiguration when data is GnssConfigurations configurations:
                    var payload = new List<byte> { configurations.msgVer, configurations.numTrkChHw, configurations.numTrkChUse, (byte)configurations.Configurations.Count };
                    foreach (var c in configurations.Configurations)
                    {
                        payload.AddRange(new[] { (byte)c.GnssSystem, c.ResTrkCh, c.MaxTrkCh, c.Reserved1 });
                        payload.AddRange(BitConverter.GetBytes(c.Flags)); // UBX fields are little-endian
                    }
                    return payload.ToArray();
                default:
                    return new byte[0];
            }
        }

        /// <summary>
        /// Interprets the message between start and end (inclusive): a UBX frame (ACK-ACK,
        /// ACK-NAK, CFG-GNSS; other UBX messages are of unknown type) or an NMEA sentence.
        /// </summary>
        public static ResultStatus<UbloxMessage> InterpretMessage(byte[] data, int start, int end)
        {
            var result = new ResultStatus<UbloxMessage>();
            if (data == null || start < 0 || end >= data.Length || end < start)
            {
                result.SetError((int)ErrorCodes.UbloxPacketIncomplete, "Incomplete u-blox packet");
                return result;
            }

            if (data[start] == Sync1 && end - start >= 7 && data[start + 1] == Sync2)
            {
                int length = data[start + 4] | (data[start + 5] << 8);
                if (start + 7 + length > end)
                {
                    result.SetError((int)ErrorCodes.UbloxPacketIncomplete, "Incomplete u-blox packet");
                    return result;
                }
                var (a, b) = Checksum(data, start + 2, start + 6 + length);
                if (a != data[start + 6 + length] || b != data[start + 7 + length])
                {
                    result.SetError((int)ErrorCodes.WrongChecksum, "u-blox checksum error");
                    return result;
                }
                byte classId = data[start + 2];
                byte messageId = data[start + 3];
                var message = new UbloxMessage { ClassId = classId, MessageId = messageId };
                if (classId == 0x05 && length >= 2)
                {
                    // ACK-ACK (0x01) / ACK-NAK (0x00) name the acknowledged message.
                    message.UbloxMessageType = messageId == 0x01 ? UbloxMessageTypeEnum.Ack : UbloxMessageTypeEnum.Nack;
                    message.ClassId = data[start + 6];
                    message.MessageId = data[start + 7];
                }
                else if (classId == 0x06 && messageId == 0x3E && length >= 4)
                {
                    message.UbloxMessageType = UbloxMessageTypeEnum.GnssConfig;
                    var p = start + 6;
                    var configurations = new GnssConfigurations { msgVer = data[p], numTrkChHw = data[p + 1], numTrkChUse = data[p + 2] };
                    for (int i = 0; i < data[p + 3] && 4 + 8 * (i + 1) <= length; i++)
                    {
                        var block = p + 4 + 8 * i;
                        configurations.Configurations.Add(new GnssConfig
                        {
                            GnssSystem = (GnssSystemEnum)data[block],
                            ResTrkCh = data[block + 1],
                            MaxTrkCh = data[block + 2],
                            Reserved1 = data[block + 3],
                            Flags = BitConverter.ToInt32(data, block + 4)
                        });
                    }
                    message.UbloxMessageResult = configurations;
                }
                result.ReturnValue = message;
                return result;
            }

            var text = Encoding.ASCII.GetString(data, start, end - start + 1).TrimEnd('\0', '\r', '\n');
            int dollar = text.IndexOf('$');
            if (dollar < 0 || text.Length < dollar + 6)
            {
                result.SetError((int)ErrorCodes.UbloxPacketIncomplete, "Incomplete NMEA sentence");
                return result;
            }
            text = text.Substring(dollar);
            Enum.TryParse(text.Substring(3, 3), out NmeaSentenceFormatterEnum formatter);
            result.ReturnValue = new UbloxMessage
            {
                UbloxMessageType = UbloxMessageTypeEnum.Nmea,
                NmeaSentenceFormatter = formatter,
                Nmea = text
            };
            return result;
        }

        /// <summary>
        /// UBX 8-bit Fletcher checksum over [from, to).
        /// </summary>
        private static (byte, byte) Checksum(byte[] data, int from, int to)
        {
            byte a = 0, b = 0;
            for (int i = from; i < to; i++)
            {
                a += data[i];
                b += a;
            }
            return (a, b);
        }
    }

    /// <summary>
    /// Keeps traces of the packet structure with battery level while their frames arrive, and a
    /// log of what was received.
    /// </summary>
    public class TraceHandlerService
    {
        private readonly Dictionary<(int channel, uint sequence), TraceData> _tracesBeingReceived = new Dictionary<(int, uint), TraceData>();
        private readonly List<string> _events = new List<string>();
        private readonly object _lock = new object();
        private uint _latestSequenceNumber;

        /// <summary>
        /// Registers a trace whose frames are about to arrive.
        /// </summary>
        public void AddTraceBeingReceived(int channel, uint sequenceNumber, TraceData trace)
        {
            lock (_lock)
                _tracesBeingReceived[(channel, sequenceNumber)] = trace;
        }

        public TraceData GetTraceDataForReceivedData(int channel, uint sequenceNumber)
        {
            lock (_lock)
                return _tracesBeingReceived.TryGetValue((channel, sequenceNumber), out var trace) ? trace : null;
        }

        public void TraceReceived(TraceData trace, int channel)
        {
            lock (_lock)
            {
                foreach (var key in _tracesBeingReceived.Where(o => o.Value == trace).Select(o => o.Key).ToList())
                {
                    _tracesBeingReceived.Remove(key);
                    _latestSequenceNumber = Math.Max(_latestSequenceNumber, key.sequence);
                    _events.Add($"{DateTime.Now:HH:mm:ss.fff};{key.channel};{key.sequence}");
                }
            }
        }

        /// <summary>
        /// Trace number for a sequence number: traces are numbered by their sequence, so the
        /// number is the sequence itself unless no trace with it has been completed yet.
        /// </summary>
        public uint GetLatestTraceNumberFromSequenceNumber(uint sequenceNumber)
        {
            lock (_lock)
                return _latestSequenceNumber == 0 ? sequenceNumber : Math.Min(sequenceNumber, _latestSequenceNumber);
        }

        public void SaveEvents(string fileName)
        {
            lock (_lock)
                File.WriteAllLines(fileName, _events);
        }

        public void CloseService()
        {
            lock (_lock)
            {
                _tracesBeingReceived.Clear();
                _events.Clear();
                _latestSequenceNumber = 0;
            }
        }
    }
}
