// Stand-in for the radar hardware (the receiver array, a device these machines lack): the packet
// layouts a receiver reads and writes, as ReceiverManager builds and parses them.
using System;
using QuadaLor.Core;

namespace RadarArray
{
    /// <summary>
    /// Reads and builds the two packet formats: the legacy one (0x5555 header, used for discovery
    /// and a few old commands) and the new one (0xA1 0x72 header, Fletcher checksum, group,
    /// command, big-endian length and payload).
    /// </summary>
    internal static class Wire
    {
        public const int V1HeaderLength = 22;
        public const int V1AnswerLength = 54;
        public const int V2HeaderLength = 8;

        /// <summary>
        /// ReceiverManager drops datagrams shorter than this (MinimumPacketLength).
        /// </summary>
        public const int MinimumPacketLength = 22;

        public const ushort ProtocolId = 0x5555;
        public const ushort PacketFromComputer = 0x5501;
        public const ushort PacketFromReceiver = 0x5502;

        #region Reading

        public static ushort ReadU16(byte[] data, int index)
        {
            return (ushort)((data[index] << 8) | data[index + 1]);
        }

        public static uint ReadU32(byte[] data, int index)
        {
            return ((uint)data[index] << 24) | ((uint)data[index + 1] << 16) | ((uint)data[index + 2] << 8) | data[index + 3];
        }

        public static bool IsV1Command(byte[] data)
        {
            return data.Length >= V1HeaderLength && ReadU16(data, 0) == ProtocolId && ReadU16(data, 2) == PacketFromComputer;
        }

        public static bool IsV2(byte[] data)
        {
            return data.Length >= V2HeaderLength && data[0] == 0xA1 && data[1] == 0x72;
        }

        /// <summary>
        /// The big-endian words of a legacy command, from offset 22 to the end of the packet.
        /// </summary>
        public static uint[] V1Parameters(byte[] data)
        {
            var words = new uint[(data.Length - V1HeaderLength) / 4];
            for (int i = 0; i < words.Length; i++)
            {
                words[i] = ReadU32(data, V1HeaderLength + 4 * i);
            }

            return words;
        }

        /// <summary>
        /// The payload words of a new-structure packet; a trailing partial word is padded with
        /// zero bytes.
        /// </summary>
        public static uint[] V2Words(byte[] data, int payloadLength)
        {
            var words = new uint[(payloadLength + 3) / 4];
            for (int i = 0; i < payloadLength; i++)
            {
                words[i / 4] |= (uint)data[V2HeaderLength + i] << (8 * (3 - i % 4));
            }

            return words;
        }

        /// <summary>
        /// Fletcher-8 over [4, end), as CreatePacketForReceiverCommandNewStructure computes it.
        /// </summary>
        public static void Checksum(byte[] data, int end, out byte a, out byte b)
        {
            a = 0;
            b = 0;
            for (int i = 4; i < end; i++)
            {
                a += data[i];
                b += a;
            }
        }

        #endregion

        #region Building

        public static void WriteU16(byte[] data, int index, ushort value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(ByteOrderManager.Swap(value)), 0, data, index, 2);
        }

        public static void WriteU32(byte[] data, int index, uint value)
        {
            Buffer.BlockCopy(ByteOrderManager.ToBigEndian(value), 0, data, index, 4);
        }

        /// <summary>
        /// A legacy answer: header, frame type at 16, receiver index at 17, the request's packet
        /// number echoed at 18 and up to 8 big-endian words from 22.
        /// </summary>
        public static byte[] V1Answer(byte[] request, uint serial, ushort ownPacketNumber, byte receiverIndex, uint[] words)
        {
            var packet = new byte[V1AnswerLength];
            WriteU16(packet, 0, ProtocolId);
            WriteU16(packet, 2, PacketFromReceiver);
            Buffer.BlockCopy(request, 4, packet, 4, 4);
            WriteU32(packet, 8, serial);
            WriteU16(packet, 12, ownPacketNumber);
            WriteU16(packet, 14, 0x8001);
            packet[16] = (byte)FrameTypeEnum.AnswerCommand;
            packet[17] = receiverIndex;
            Buffer.BlockCopy(request, 12, packet, 18, 2);
            for (int i = 0; i < words.Length && i < 8; i++)
            {
                WriteU32(packet, V1HeaderLength + 4 * i, words[i]);
            }

            return packet;
        }

        /// <summary>
        /// A new-structure packet from the receiver: group, command, payload and checksum, padded
        /// with zeros to the minimum length the program accepts (the length field keeps the real
        /// payload length).
        /// </summary>
        public static byte[] V2Packet(byte group, byte command, byte[] payload, int payloadLength)
        {
            var packet = new byte[Math.Max(MinimumPacketLength, V2HeaderLength + payloadLength)];
            packet[0] = 0xA1;
            packet[1] = 0x72;
            packet[4] = group;
            packet[5] = command;
            WriteU16(packet, 6, (ushort)payloadLength);
            if (payloadLength > 0)
            {
                Buffer.BlockCopy(payload, 0, packet, V2HeaderLength, payloadLength);
            }

            Checksum(packet, V2HeaderLength + payloadLength, out packet[2], out packet[3]);
            return packet;
        }

        public static byte[] V2Packet(byte group, byte command, uint[] words)
        {
            var payload = new byte[words.Length * 4];
            for (int i = 0; i < words.Length; i++)
            {
                WriteU32(payload, 4 * i, words[i]);
            }

            return V2Packet(group, command, payload, payload.Length);
        }

        /// <summary>
        /// A status packet (group MESSAGE_STATUS, command byte = status code) whose payload starts
        /// with the group and command it answers, so ReceiverManager keys it to that request.
        /// </summary>
        public static byte[] V2Status(CommandWithGroupsEnum status, byte group, byte command)
        {
            var payload = new byte[] { group, command, 0, 0 };
            return V2Packet((byte)CommandGroupEnum.MESSAGE_STATUS, (byte)status, payload, payload.Length);
        }

        #endregion
    }
}
