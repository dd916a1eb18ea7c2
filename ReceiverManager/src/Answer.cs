/*
 * Models a received reply: its command ID, optional group and sub-command, and any parameters
 * decoded as little-endian 32-bit words. The payload-based constructor looks up how many
 * parameters a command carries in a static table. A missing table entry yields -1, which marks the
 * command as unsupported.
 */
using QuadaLor.Core;
using System.Collections.Generic;
using System.Net;

namespace ReceiverManager
{
    public class Answer
    {
        public bool BroadcastAnswer;
        public ushort PacketNumber;
        public uint CommandID;
        public byte CommandGroup;
        public uint SubCommand;

        public byte[] RawData;
        public uint[] AnswerParameters;
        public IPEndPoint IpEndPoint;
        public StatusMessageEnum Status;

        public Answer(ushort packetNumber)
        {
            PacketNumber = packetNumber;
        }

        public Answer(uint commandId, byte[] data, int index)
        {
            CommandID = commandId;
            // For 0x100, with 8 bytes of data and index 4, this is 1, so one word is read from
            // bytes 4 to 7.
            int amountOfParametersInAnswer = GetNumberOfParametersForCommand(commandId);
            if (data.Length > index && amountOfParametersInAnswer > 0)
            {
                // 0xFF23 is in the table, so it passes the unsupported check, yet its parameters
                // are not decoded and AnswerParameters stays null.
                if (CommandID != 0xFF23u)
                {
                    AnswerParameters = ByteOrderManager.ToLittleEndianUInt32Array(data, index, amountOfParametersInAnswer);
                }
            }
            else if (amountOfParametersInAnswer == -1)
            {
                // The ID is reset to zero, so an unsupported reply carries no command ID.
                CommandID = 0;
                Logger.WriteLog(LogLevelEnum.Info, string.Format("Command {0:X} received, but command not supported!", commandId));
            }
        }

        public Answer(byte commandGroup, ushort command, byte[] data)
        {
            CommandID = command;
            CommandGroup = commandGroup;
            if (commandGroup == 0xAA && command == 1)
            {
                AnswerParameters = ByteOrderManager.ToLittleEndianUInt32Array(data, 8, 1);
            }
        }

        static readonly Dictionary<uint, int> ParametersPerCommand = new Dictionary<uint, int> {
            {0x100u, 1},
            {0xFF23u, 1}
        };

        static int GetNumberOfParametersForCommand(uint commandId)
        {
            if (ParametersPerCommand.ContainsKey(commandId))
            {
                return ParametersPerCommand[commandId];
            }
            return -1;
        }

    }
}
