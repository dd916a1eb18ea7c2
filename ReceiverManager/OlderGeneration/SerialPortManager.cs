/*
 * Defines the carriers for decoded receiver frames. FrameData tags one payload with a frame type,
 * and each constructor fills only its own payload field. Answer decodes a command reply from a
 * byte buffer, using a per-command table to know how many 32-bit parameters to read.
 * AdditionalData holds position and timing fields plus an Answer built from the command bytes.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using RaptorData;

namespace ReceiverManager
{
    public class FrameData
    {
        public FrameTypeEnum FrameType;
        public Answer Answer;
        public AdditionalData AdditionalData;
        public GpsData GpsData;
        public TestModeInfo TestInfo;
        /// <summary>
        /// -1 means no satellite count is known; only the GPS constructor sets ExternalSatellites,
        /// and nothing here sets InternalSatellites.
        /// </summary>
        public int ExternalSatellites = -1;
        public int InternalSatellites = -1;

        public FrameData(FrameTypeEnum frameType, TestModeInfo testInfo)
        {
            this.FrameType = frameType;
            TestInfo = testInfo;
        }

        public FrameData(FrameTypeEnum frameType, Answer answer)
        {
            this.FrameType = frameType;
            this.Answer = answer;
        }

        public FrameData(FrameTypeEnum frameType, AdditionalData data)
        {
            this.FrameType = frameType;
            this.AdditionalData = data;
        }

        public FrameData(FrameTypeEnum frameType, GpsData gpsData)
        {
            this.FrameType = frameType;
            this.GpsData = gpsData;
            // gpsData must not be null, because its satellite count is copied here.
            ExternalSatellites = gpsData.Satellites;
        }
    }

    public class Answer
    {
        public bool BroadcastAnswer;
        public UInt16 PacketNumber;
        public UInt32 CommandID;
        public UInt32 SubCommand;
        public UInt32[] AnswerParameters;
        public IPEndPoint IpEndPoint;

        public Answer(UInt16 packetNumber, UInt16 commandId)
        {
            this.PacketNumber = packetNumber;
            this.CommandID = commandId;
        }

        public Answer(UInt32 commandId, byte[] data, int index, int length)
        {
            this.CommandID = commandId;

            // -1 means the command is not listed, while a listed command gives its parameter
            // count.
            int numParameters = GetNumberOfParametersForCommand(commandId);

            if (data.Length > index && numParameters > 0)
            {
                if (this.CommandID == 0xFF23u)
                {
                    string result = System.Text.Encoding.UTF8.GetString(data, index, length);
                }
                else
                {
                    // The count comes from the table, not from length; for example, 0x0100 reads
                    // one value starting at index.
                    this.AnswerParameters = ByteOrderManager.ToUInt32Array(data, index, numParameters);
                }
            }
            else if (numParameters == -1)
            {
                // A CommandID of 0 marks an unsupported command, and AnswerParameters stays null.
                this.CommandID = 0;
                QuadaLor.Core.Logger.WriteLog(QuadaLor.Core.LogLevelEnum.Error, string.Format("Command {0:X} received, but command not supported!", commandId));
            }
        }

        /// <summary>
        /// Maps each command id to the number of 32-bit answer parameters; any id not listed is
        /// treated as unsupported.
        /// </summary>
        private static Dictionary<UInt32, int> ParametersPerCommand = new Dictionary<UInt32, int>()
        {
            {0x0100u, 1},
            {0xFF23u, 1}
        };

        private static int GetNumberOfParametersForCommand(UInt32 commandId)
        {
            if (ParametersPerCommand.ContainsKey(commandId))
            {
                return ParametersPerCommand[commandId];
            }

            return -1;
        }
    }

    public class AdditionalData
    {
        public UInt32 WheelPosition;
        public UInt32 GpsWeekNr;
        public UInt32 GpsTimeWithinCurrentWeekInMS;
        public UInt32 TimeWithinOneSecondInTicks;
        public UInt32 TicksPerSecond;
        public Answer Command;

        public AdditionalData(UInt32 commandId, byte[] commandData, int index, int length)
        {
            // Only Command is set here; the wheel and time fields keep their default of zero.
            Command = new Answer(commandId, commandData, index, length);
        }
    }
}
