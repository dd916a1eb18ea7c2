/*
 * Builds and sends receiver command packets in two wire layouts and reads some of the answers. The
 * older layout copies a stored header template and writes a packet number, frame number, command,
 * modifier and parameters at fixed offsets. The newer one puts a command group byte and a command
 * byte after a two-byte header, then a 16-bit payload length and the payload, and writes a
 * two-byte running checksum into bytes 2 and 3. The send helpers build a packet, pass it to the
 * matching send method and turn its outcome into a result; the receiver-wide steps loop over the
 * project's receivers, then wait for answers and empty the shared _receivedAnswers queue. Other
 * methods copy a 39-value property array into receiver info, map battery voltage to a level, align
 * receiver sample counts with the project and derive an IP address from a serial number, while
 * _mutexAnswers, _sentPackets and _cdeWaitAnswer hold the pending-answer state that
 * AbortWaitForAnswer resets.
 */
namespace ReceiverManager
{
    using QuadaLor.Core;
    using QuadaLor.Core.NET;
    using RaptorData;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;
    using System.Runtime.CompilerServices;
    using System.Text;
    using System.Text.Json;
    using System.Threading;
    
    /// <summary>
    /// Receiver manager.
    /// </summary>
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        /// <summary>
        /// Replaces the channel's last received trace with samples parsed from a JSON debug record.
        /// Null input, unparsable JSON and any other exception inside the try leave the previous
        /// trace in place.
        /// </summary>
        private void LoadDebugData(IChannelData channel, string data)
        {
            if (data != null)
            {
                try
                {
                    var debugInfo = System.Text.Json.JsonSerializer.Deserialize<TraceDebugInfo>(data);
                    // Deserialize returns null for the JSON literal null, which is skipped. The
                    // cast below is also inside the try, so a channel that is not a ChannelData
                    // ends in the empty catch instead of reaching the caller.
                    if (debugInfo != null)
                    {
                        ((ChannelData)channel).LastReceivedTrace = new TraceData(16, channel.Samples)
                        {
                            Samples16 = debugInfo.TraceData
                        };
                    }
                }
                catch (Exception)
                {
                    // Do nothing
                }
            }
        }

        /// <summary>
        /// Abort currently waiting answer(s).
        /// </summary>
        private void AbortWaitForAnswer()
        {
            // WaitOne blocks until the mutex is taken, so only one thread runs the abort at a
            // time; the mutex is released below only when WaitOne returned true.
            if (_mutexAnswers.WaitOne())
            {
                // With no sent packets listed the method only takes and releases the mutex.
                if (_sentPackets.Count > 0)
                {
                    // The flag is raised before the send wait is released, and the polling loop
                    // below runs only while it stays set.
                    _abortCommandPending = true;
                    ReleaseWaitToSend();

                    // Signal is repeated until it returns true; the loop is entered only while
                    // CurrentCount is above zero.
                    if (_cdeWaitAnswer.CurrentCount > 0)
                    {
                        do
                        {
                            // do nothing while waiting for thread to continue
                        }
                        while (!_cdeWaitAnswer.Signal());
                    }

                    // Reset follows the forced signalling, so the next wait does not start from
                    // the drained count.
                    _cdeWaitAnswer.Reset();
                    _sentPackets.Clear();
                    // Right after Clear the list is empty, so the loop polls every 20 ms only if
                    // packets are listed again while the flag stays set; the flag is cleared
                    // afterwards in any case.
                    while (_abortCommandPending && _sentPackets.Count > 0)
                    {
                        Thread.Sleep(20);
                    }

                    _abortCommandPending = false;
                }

                _mutexAnswers.ReleaseMutex();
            }
        }

        /// <summary>
        /// Copies a 39-value property array into the receiver info: index 0 is the firmware
        /// version, index 1 the FPGA version, and the rest come from ReceiverPropertyIndices
        /// positions. Any other length, or null, leaves the receiver unchanged and returns
        /// PropertiesLengthMismatch.
        /// </summary>
        private OperationResult AssignReceiverPropertiesNewStructure(IReceiverInfo ri, uint[] properties)
        {
            OperationResult result = new(ErrorCodes.None);
            if (properties != null && properties.Length == 39)
            {
                // The system type is derived first because the firmware support check on the next
                // line takes it as input.
                ri.SystemType                   = GetSystemTypeForFirmware(properties[0]);
                ri.HasSupportedFirmware         = IsFirmwareVersionSupported(ri.SystemType, properties[0]);
                ri.FirmwareVersion              = properties[0];
                ri.FPGAversion                  = properties[1];
                ri.ReceiverProductionLine       = ReceiverInfoProductionLine.GetProductionLineFromValue(properties[(int)ReceiverPropertyIndices.PmacRevision]);
                ri.AntennaID                    = properties[(int)ReceiverPropertyIndices.AntennaId];
                ri.AntennaModel                 = properties[(int)ReceiverPropertyIndices.AntennaModel];
                ri.FpgaRevision                 = properties[(int)ReceiverPropertyIndices.FpgaRevision];
                ri.DelayAdjustment              = properties[(int)ReceiverPropertyIndices.DelayAdjustment];
                ri.AntennaNumber                = properties[(int)ReceiverPropertyIndices.AntennaNumber];
                // Only the low byte is kept, so 0x00000134 becomes 0x34.
                ri.InternalChannelSetting       = (byte)(properties[(int)ReceiverPropertyIndices.InternalChannelSetting] & 0xff);
                // Casting to ushort keeps the low 16 bits, so 70000 would become 4464.
                ri.SamplesToUse                 = (ushort)properties[(int)ReceiverPropertyIndices.Samples];
                ri.Runs                         = (ushort)properties[(int)ReceiverPropertyIndices.Runs];
                ri.Stacks                       = properties[(int)ReceiverPropertyIndices.Stacks];
                // Only the exact value 1 turns auto stacks on; 2 or any other non-zero value gives
                // false.
                ri.AutoStacks                   = properties[(int)ReceiverPropertyIndices.AutoStacks] == 1;
                ri.RepeatRate                   = properties[(int)ReceiverPropertyIndices.RepeatRate];
                ri.AdcFrequency                 = properties[(int)ReceiverPropertyIndices.AdcFrequency];
                // Both frequency entries get the same clock chip value.
                ri.Frequency[0]                 = properties[(int)ReceiverPropertyIndices.ClockChipFrequency];
                ri.Frequency[1]                 = properties[(int)ReceiverPropertyIndices.ClockChipFrequency];
                ri.ClippedSamples               = properties[(int)ReceiverPropertyIndices.ClippedSamples];
                // The short cast keeps the low 16 bits as a signed value, so 0xFFFFFFFF reads as
                // -1 and 0x00008000 as -32768.
                ri.SignalPosition               = (short)properties[(int)ReceiverPropertyIndices.SignalPosition];

                _logger.WriteLog(LogLevelEnum.Info, $"Receiver {ri.Name}: Assigning properties: Production line: {ri.ReceiverProductionLine}; Fpga:{ri.FPGAversion}; F/W:{ri.FirmwareVersion}; Antenna ID:{ri.AntennaID}");
            }
            else
            {
                // The error carries the actual length (0 for null), the expected 39 and the
                // receiver's serial number.
                result.SetError(ErrorCodes.PropertiesLengthMismatch, properties == null ? 0 : properties.Length, 39, ri.SerialNumber);
            }

            return result;
        }

        /// <summary>
        /// error is set to null and never changed, so the method returns true whenever the
        /// StartupStatus constructor returns; the flags are handed over without checks here.
        /// </summary>
        private static bool AssignReceiverStartupStatus(IReceiverInfo ri, uint[] statusFlags, out string error)
        {
            error = null;

            ri.Status.StartupStatus = new StartupStatus(statusFlags);

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Only voltages below 9 give Low; both other paths give Full, so 8.9 gives Low while 9.2
        /// and 12 both give Full.
        /// </summary>
        private BatteryLevelEnum CalculateBatteryLevelFromVoltage(double batteryVoltage)
        {
            BatteryLevelEnum batteryLevel = BatteryLevelEnum.Full;
            if (batteryVoltage < 9d)
            {
                batteryLevel = BatteryLevelEnum.Low;
            }
            else
            if (batteryVoltage < 9.5d)
            {
                batteryLevel = BatteryLevelEnum.Full;
            }

            return batteryLevel;
        }

        /// <summary>
        /// Brings every receiver's sample count in line with the project, then applies the project
        /// bit mode and verifies the array for the current measure mode. Returns false when setting
        /// samples failed for a receiver; the bit mode and array steps run regardless.
        /// </summary>
        private bool CheckAndAssignProjectSettingsToReceivers(out string error)
        {
            error = null;
            bool isSwathDefined = _project.DoesAnySwathExist;
            bool isProjectDirectorySelected = _project.ProjectDirectory != null;

            // If swaths are not defined and project directory doesn't exist, assign number of samples from first receiver.
            if (!isSwathDefined && !isProjectDirectorySelected && _project.Receivers.Count > 0)
            {
                // For example, when the first receiver uses 512 samples the project takes 512, and
                // any receiver with another count is set to 512 below.
                _project.Samples = _project.Receivers[0].SamplesToUse;
            }

            var samples = _project.Samples;
            if (_project.Receivers.Any(o => o.SamplesToUse != _project.Samples))
            {
                // The single parameter is the project sample count, sent the same way to each
                // receiver that differs.
                List<uint> parameters = new()
                {
                    _project.Samples
                };

                foreach (IReceiverInfo ri in _project.Receivers)
                {
                    bool commandNeedsToBeSend = false;
                    // The first receiver whose samples could not be set decides the returned
                    // error; the later receivers are still set.
                    if (ri.SamplesToUse != _project.Samples)
                    {
                        commandNeedsToBeSend = true;
                        var result = PerformCommandWithParameters(ri, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, parameters.ToArray());
                        error ??= result.Error;
                    }

                    if (commandNeedsToBeSend)
                    {
                        // The flash save follows every attempted set, even a failed one, and its
                        // result is not checked, so it never affects the returned error.
                        var result = PerformCommand(ri, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH);
                    }
                }
            }

            SetBitModeForReceivers(_project.BitMode);
            _project.VerifyArray(_projectSettingsService.MeasureMode, this);

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Check and release waiting for answer in synchronized call.
        /// </summary>
        private static void CheckAndReleaseWaitingForAnswer()
        {
            // currently unused
        }

        /// <summary>
        /// Takes answers from the tail of _receivedAnswers until the queue is empty, checking
        /// AnswerParameters[0] against the valid codes. Returns null if the queue empties with
        /// every answer valid, the serial number of the receiver behind the first failing answer,
        /// or an empty string if no listed receiver has that answer's endpoint. An early return
        /// leaves the answers not yet taken in the queue.
        /// </summary>
        private string CheckAndVerifyReturnCodeInAnswers(uint[] validReturnCodes)
        {
            // Verify whether answers contain the right return code and whether some new data received at all.
            // Return serial number from offending channel.
            Answer receivedAnswer;
            while (!_receivedAnswers.IsEmpty)
            {
                receivedAnswer = _receivedAnswers.GetTail(true);
                // An answer with no parameters counts as failing.
                if ((receivedAnswer.AnswerParameters == null) || !validReturnCodes.Contains(receivedAnswer.AnswerParameters[0]))
                {
                    var ri = _project.ReceiverList.Where(o => o.IpEndPoint.Equals(receivedAnswer.IpEndPoint)).FirstOrDefault();
                    if (ri == null)
                    {
                        return string.Empty;
                    }
                    
                    return ri.SerialNumber;
                }
            }

            return null;
        }

        /// <summary>
        /// Create and send packet from data block data.
        /// </summary>
        /// <param name="receiver">Receiver channel information.</param>
        /// <param name="command">Command.</param>
        /// <param name="waitMode">WaitMode.</param>
        /// <param name="parameters">Parameters.</param>
        /// <returns>StatusMessageEnum value.</returns>
        private ResultStatus CreateAndSendPacketForReceiver(IReceiverInfo receiver, CommandEnum command, AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait, uint[] parameters = null)
        {
            // Sends a command in the older layout. The parameters are copied into a new array
            // before building, and the packet number drawn while building goes to the send
            // together with the command and wait mode.
            ResultStatus result = new(0);
            uint[] parameterParameters = null;
            if (parameters != null)
            {
                parameterParameters = new uint[parameters == null ? 0 : parameters.Length];
                if (parameters != null)
                {
                    Array.Copy(parameters, 0, parameterParameters, 0, parameters.Length);
                }
            }

            byte[] packet = CreatePacketForReceiverCommand((ushort)command, parameterParameters, out ushort packetNumber);
            StatusMessageEnum retComm = SendPacketToReceiver(packet, receiver.IpEndPoint, null, packetNumber, command, waitMode, out string error);
            // A non-empty error text from the send becomes a GenericError result and is also
            // stored as the receiver's warning message; the command status is set in every case.
            if (!string.IsNullOrEmpty(error))
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, error);
                receiver.WarningMessage = result.Error;
            }

            result.CommandStatus = retComm;
            return result;
        }

        /// <summary>
        /// Create and send packet from data block data.
        /// </summary>
        /// <param name="receiver">Receiver channel information.</param>
        /// <param name="commandGroup">Command group.</param>
        /// <param name="command">Command.</param>
        /// <param name="answerWaitMode">WaitMode.</param>
        /// <param name="payload">Payload.</param>
        /// <param name="resultAsRawData">Result as raw data.</param>
        /// <param name="timeout">Timeout.</param>
        /// <returns>StatusMessageEnum value and possible answer if asked.</returns>
        private ResultStatus CreateAndSendPacketForReceiverNewStructure(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command,
                                                                        AnswerWaitModeEnum answerWaitMode = AnswerWaitModeEnum.Wait, 
                                                                        byte[] payload = null, bool resultAsRawData = false, int timeout = 0)
        {
            // A receiver with unsupported firmware is refused with FirmwareTooOld before anything
            // is sent, unless its antenna ID is uint.MaxValue or the command falls under an
            // exception: the SYSTEM, MESSAGE_STATUS and MEASURE_SETTINGS groups or any of the
            // listed commands. A null receiver skips this check.
            if ((receiver != null) && !receiver.HasSupportedFirmware && receiver.AntennaID != uint.MaxValue && // antenna ID is uint.MaxValue if cable is disconnected
                commandGroup != CommandGroupEnum.SYSTEM &&
                command != CommandWithGroupsEnum.SYSTEM_UPGRADE_FIRMWARE && // Default firmware command (enter boot mode)
                command != CommandWithGroupsEnum.SYSTEM_UPGRADE_FPGA &&
                command != CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH &&
                commandGroup != CommandGroupEnum.MESSAGE_STATUS &&
                command != CommandWithGroupsEnum.SYSTEM_READ_PARAMETERS && // There is no support for firmware command -> always add ability to get firmware version
                commandGroup != CommandGroupEnum.MEASURE_SETTINGS &&
                command != CommandWithGroupsEnum.ANTENNA_SETTINGS_SELECT_REPRATE) // Repeate rate is supported in fw version 2.4.4
            {
                return new OperationResult(ErrorCodes.FirmwareTooOld);
            }

            OperationResult result = new(ErrorCodes.None);
            byte[] packet = CreatePacketForReceiverCommandNewStructure(commandGroup, command, payload);
            // The error text from the send is not read here; any failure is taken from retComm.
            var retComm = SendPacketToReceiverNewStructure(packet, receiver.IpEndPoint, commandGroup, command, answerWaitMode, out string error, resultAsRawData, timeout);
            if (retComm.IsError)
            {
                result.SetError(retComm);
            }

            // A failed send is reported as InvalidValue when the error is ValueOutOfRange and as
            // Timeout for any other error; on success the command status keeps its initial value.
            if (retComm.IsError)
            {
                result.CommandStatus = result.ErrorCode == (uint)ErrorCodes.ValueOutOfRange ? StatusMessageEnum.InvalidValue : StatusMessageEnum.Timeout;
            }

            return result;
        }

        /// <summary>
        /// Create default data to packets sent to receivers to be done
        /// </summary>
        /// <param name="creationType">Packet creation.</param>
        /// <returns>Default packet.</returns>
        private static byte[] CreateDefaultPacketForDataSent(PacketCreationTypeEnum creationType)
        {
            // Builds a blank header for the older layout: 54 bytes for a command packet, 534 for a
            // test mode packet, and any other type throws. Fields are written back to back in the
            // value order of DataTypeInPacketEnum that Enum.GetValues returns, so the enum's order
            // fixes the offsets.
            int dataLen;
            byte[] data = null;
            int writtenDataLen;
            byte[] packetBuffer = creationType switch
            {
                PacketCreationTypeEnum.CommandPacket => new byte[54],
                PacketCreationTypeEnum.TestModePacket => new byte[534],
                _ => throw new Exception("Unsupported packet creation type!"),
            };

            writtenDataLen = 0;
            foreach (DataTypeInPacketEnum dataType in (DataTypeInPacketEnum[])Enum.GetValues(typeof(DataTypeInPacketEnum)))
            {
                data = null;
                switch (dataType)
                {
                    case DataTypeInPacketEnum.ProtocolId:
                        // 0x5555 reads the same in either byte order, so it is not swapped like
                        // the other multi-byte fields.
                        data = BitConverter.GetBytes((ushort)0x5555);
                        break;

                    case DataTypeInPacketEnum.PacketType:
                        // Packet type 0x5501 goes with command packets and 0x5502 with test mode
                        // packets.
                        if (creationType == PacketCreationTypeEnum.CommandPacket)
                        {
                            data = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)0x5501));
                        }
                        else
                        {
                            data = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)0x5502));
                        }

                        break;

                    case DataTypeInPacketEnum.PCSoftwareID:
                        // uint.MaxValue fills both ID fields with 0xFF bytes.
                        data = BitConverter.GetBytes(uint.MaxValue);
                        break;

                    case DataTypeInPacketEnum.ReceiverId:
                        data = BitConverter.GetBytes(uint.MaxValue);
                        break;

                    case DataTypeInPacketEnum.PacketNumber: // packet number added later
                        // Only the offset moves, leaving two zero bytes in place.
                        writtenDataLen += 2;
                        break;

                    case DataTypeInPacketEnum.FrameNumber:
                        data = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)0x8001));
                        break;

                    // Values the switch does not handle add nothing and do not move the offset.
                    default:
                        data = null;
                        break;
                }

                if (data != null)
                {
                    dataLen = data.Length;
                    System.Buffer.BlockCopy(data, 0, packetBuffer, writtenDataLen, dataLen);
                    writtenDataLen += dataLen;
                }
            }

            return packetBuffer;
        }

        /// <summary>
        /// Create default data to packets sent to receivers to be done.
        /// </summary>
        /// <param name="creationType">Packet creation.</param>
        /// <returns>Default packet.</returns>
        private static byte[] CreateDefaultPacketForDataSentNewStructure(PacketCreationTypeEnum creationType)
        {
            // Builds the 8-byte blank header for the newer layout: the two header bytes at the
            // start and zeros elsewhere. Only command packets are supported; other types throw.
            if (creationType != PacketCreationTypeEnum.CommandPacket)
            {
                throw new Exception("Unsupported packet creation type!");
            }

            int dataLen;
            byte[] data = null;
            int writtenDataLen;
            byte[] packetBuffer = new byte[8];

            writtenDataLen = 0;
            foreach (DataTypeInPacketNewStructureEnum dataType in new DataTypeInPacketNewStructureEnum[] { DataTypeInPacketNewStructureEnum.PacketHeader })
            {
                data = null;
                switch (dataType)
                {
                    case DataTypeInPacketNewStructureEnum.PacketHeader:
                        data = new byte[] { 0xA1, 0x72 };
                        break;

                    default:
                        data = null;
                        break;
                }

                if (data != null)
                {
                    dataLen = data.Length;
                    System.Buffer.BlockCopy(data, 0, packetBuffer, writtenDataLen, dataLen);
                    writtenDataLen += dataLen;
                }
            }

            return packetBuffer;
        }

        /// <summary>
        /// Create packet for receiver command.
        /// </summary>
        /// <param name="command">Command code.</param>
        /// <param name="parameters">Parameters.</param> 
        /// <param name="packetNumber">Packet number (with which packet was created).</param> 
        /// <param name="createCopyOfPacketHeader">Should packet header be copied (to ensure other callers of this method doesn't use already set values.</param>
        /// <returns>Packet.</returns>
        private byte[] CreatePacketForReceiverCommand(ushort command, uint[] parameters, out ushort packetNumber, bool createCopyOfPacketHeader = true)
        {
            // Fills a header copy with a fresh packet number at offset 12, the command at 16 and
            // the parameters from offset 22 on, four ToBigEndian bytes each; fields the template
            // already holds stay as they are. The packet number is also returned through
            // packetNumber.
            packetNumber = 0;
            int dataLen;
            byte[] data;
            int writtenDataLen = 0;
            // With createCopyOfPacketHeader false the shared template itself is written, so these
            // values stay in it for every later caller.
            byte[] packetBuffer = _packetHeaderForDataToReceivers;

            if (createCopyOfPacketHeader)
            {
                packetBuffer = new byte[_packetHeaderForDataToReceivers.Length];
                System.Buffer.BlockCopy(_packetHeaderForDataToReceivers, 0, packetBuffer, 0, _packetHeaderForDataToReceivers.Length);
            }

            // Each case sets an absolute offset, so the order of this list does not change where
            // fields land.
            foreach (DataTypeInPacketEnum dataType in new DataTypeInPacketEnum[] { DataTypeInPacketEnum.PacketNumber, DataTypeInPacketEnum.Command, DataTypeInPacketEnum.Data })
            {
                switch (dataType)
                {
                    case DataTypeInPacketEnum.PacketNumber:
                        writtenDataLen = 12;
                        packetNumber = _communicationService.GetNextPacketNumber();
                        data = BitConverter.GetBytes(ByteOrderManager.Swap(packetNumber));
                        break;

                    case DataTypeInPacketEnum.Command:
                        writtenDataLen = 16;
                        data = BitConverter.GetBytes(ByteOrderManager.Swap(command));
                        break;

                    case DataTypeInPacketEnum.Data:
                        // The buffer keeps the template length and is not grown, so the parameters
                        // must fit after offset 22; a 54-byte template holds at most 8 values, and
                        // BlockCopy throws past the end.
                        if (parameters != null && parameters.Length > 0)
                        {
                            writtenDataLen = 22;
                            int pos = 0;
                            byte[] parameterBuffer = new byte[parameters.Length * 4];
                            foreach (uint param in parameters)
                            {
                                data = ByteOrderManager.ToBigEndian(param);
                                System.Buffer.BlockCopy(data, 0, parameterBuffer, pos, data.Length);
                                pos += data.Length;
                            }

                            data = parameterBuffer;
                        }
                        else
                        {
                            // Without parameters nothing is written past the command, so the bytes
                            // from offset 22 keep the template content.
                            data = null;
                        }

                        break;

                    default:
                        data = null;
                        break;
                }

                if (data != null)
                {
                    dataLen = data.Length;
                    System.Buffer.BlockCopy(data, 0, packetBuffer, writtenDataLen, dataLen);
                    writtenDataLen += dataLen;
                }
            } // foreach

            return packetBuffer;
        }
       
        /// <summary>
        /// Create packet for receiver command.
        /// </summary>
        /// <param name="commandGroup">Command group.</param>
        /// <param name="command">Command code.</param>
        /// <param name="payload">Payload data.</param> 
        /// <param name="createCopyOfPacketHeader">Should packet header be copied (to ensure other callers of this method doesn't use already set values.</param>
        /// <returns>Packet.</returns>
        private byte[] CreatePacketForReceiverCommandNewStructure(CommandGroupEnum commandGroup, CommandWithGroupsEnum command, byte[] payload, bool createCopyOfPacketHeader = true)
        {
            // Builds a new-layout command packet: group byte at 4, command byte at 5, payload
            // length at 6 and 7, payload from 8, then a two-byte checksum written back at offsets
            // 2 and 3. The buffer is the template length plus the payload length.
            byte[] data = null;
            byte dataByte = 0;
            int dataLen;
            // The write mode decides how each field is stored: OneByte writes dataByte,
            // OnePlusData copies the data array, NoData writes nothing. It starts as OneByte for
            // the group and command bytes.
            byte bytesToWrite = (byte)WriteMode.OneByte;
            int writtenDataLen = 0;
            int payloadLen = 0;
            byte[] packetBuffer = _packetHeaderForDataToReceiversNewStructure;
            
            if (createCopyOfPacketHeader)
            {
                packetBuffer = new byte[_packetHeaderForDataToReceiversNewStructure.Length + (payload == null ? 0 : payload.Length)];
                System.Buffer.BlockCopy(_packetHeaderForDataToReceiversNewStructure, 0, packetBuffer, 0, _packetHeaderForDataToReceiversNewStructure.Length);
            }

            foreach (DataTypeInPacketNewStructureEnum dataType in new DataTypeInPacketNewStructureEnum[] 
                                                                                                    { DataTypeInPacketNewStructureEnum.CommandGroup, 
                                                                                                      DataTypeInPacketNewStructureEnum.Command, 
                                                                                                      DataTypeInPacketNewStructureEnum.PayloadLength, 
                                                                                                      DataTypeInPacketNewStructureEnum.Data,
                                                                                                      DataTypeInPacketNewStructureEnum.CheckSum })
            {
                switch (dataType)
                {
                    case DataTypeInPacketNewStructureEnum.CommandGroup:
                        writtenDataLen = 4;
                        dataByte = (byte)commandGroup;
                        break;

                    case DataTypeInPacketNewStructureEnum.Command:
                        dataByte = (byte)command;
                        break;

                    case DataTypeInPacketNewStructureEnum.PayloadLength:
                        bytesToWrite = (byte)WriteMode.OnePlusData;
                        if (payload == null)
                        {
                            // Without a payload the length field is two zero bytes.
                            data = new byte[2];
                        }
                        else
                        {
                            data = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)payload.Length));
                        }

                        break;

                    case DataTypeInPacketNewStructureEnum.Data:
                        if (payload == null)
                        {
                            bytesToWrite = (byte)WriteMode.NoData;
                            // payloadLen marks the end of the bytes the checksum covers: 8 without
                            // a payload, 8 plus the payload length with one.
                            payloadLen = writtenDataLen;
                        }
                        else
                        {
                            bytesToWrite = (byte)WriteMode.OnePlusData;
                            data = payload;
                            payloadLen = writtenDataLen + payload.Length;
                        }

                        break;

                    case DataTypeInPacketNewStructureEnum.CheckSum:
                        // The checksum goes back to offset 2, between the header bytes and the
                        // group byte.
                        writtenDataLen = 2;
                        byte A = 0;
                        byte B = 0;
                        // Two running sums over bytes 4 up to payloadLen, wrapping at 256. For
                        // group 0x02, command 0x03 and no payload, bytes 4 to 7 are 02 03 00 00,
                        // giving A = 5 and B = 2 + 5 + 5 + 5 = 17 (0x11).
                        for (int i = 4; i < payloadLen; i++)
                        {
                            A += packetBuffer[i];
                            B += A;
                        }

                        bytesToWrite = (byte)WriteMode.OnePlusData;
                        data = new byte[] { A, B }; 
                        break;
                    
                    default:
                        bytesToWrite = (byte)WriteMode.NoData;
                        data = null;
                        break;
                }

                // NoData matches neither case, so that field writes nothing.
                switch (bytesToWrite)
                {
                    case (byte)WriteMode.OnePlusData:
                        dataLen = data.Length;
                        System.Buffer.BlockCopy(data, 0, packetBuffer, writtenDataLen, dataLen);
                        writtenDataLen += dataLen;
                        break;

                    case (byte)WriteMode.OneByte:
                        packetBuffer[writtenDataLen] = dataByte;
                        writtenDataLen++;
                        break;
                }
            } // foreach

            return packetBuffer; 
        }

        /// <summary>
        /// Create packet for receiver data.
        /// </summary>
        /// <param name="command">Command code.</param>
        /// <param name="commandModifier">Command modifier.</param> 
        /// <param name="buffer">Raw data.</param> 
        /// <param name="pos">Position where in buffer is data starting from.</param> 
        /// <param name="dataLength">Length of packet data from position pos.</param> 
        /// <param name="last">If packet is last packet for current F_ID.</param> 
        /// <param name="frameID">Current Frame ID(F_ID).</param> 
        /// <returns>Packet.</returns>
        private byte[] CreatePacketForReceiverData(ushort command, ushort commandModifier, byte[] buffer, int pos, int dataLength, bool last, ushort frameID)
        {
            // Builds an older-layout data packet of exactly 26 + dataLength bytes: packet number
            // at 12, frame number at 14, command at 16, modifier at 18, then at 22 a four-byte
            // data length followed by dataLength bytes copied from buffer at pos. Unlike the
            // command builder it does not report the packet number it drew.
            byte[] data;
            int dataLen;
            int writtenDataLen = 0;
            byte[] packetBuffer = new byte[26 + dataLength];
            // Only as much of the template as fits is copied.
            System.Buffer.BlockCopy(_packetHeaderForDataToReceivers, 0, packetBuffer, 0, Math.Min(_packetHeaderForDataToReceivers.Length, packetBuffer.Length));

            foreach (DataTypeInPacketEnum dataType in new DataTypeInPacketEnum[] { DataTypeInPacketEnum.PacketNumber, DataTypeInPacketEnum.FrameNumber, DataTypeInPacketEnum.Command, DataTypeInPacketEnum.CommandModifier, DataTypeInPacketEnum.Data })
            {
                switch (dataType)
                {
                    case DataTypeInPacketEnum.PacketNumber:
                        writtenDataLen = 12;
                        data = BitConverter.GetBytes(ByteOrderManager.Swap(_communicationService.GetNextPacketNumber()));
                        break;

                    case DataTypeInPacketEnum.FrameNumber:
                        if (last)
                        {
                            // The last packet sets the top bit, so frame 5 goes out as 0x8005;
                            // only the local copy of frameID changes.
                            frameID |= 0x8000;
                        }

                        data = BitConverter.GetBytes(ByteOrderManager.Swap(frameID));
                        break;

                    case DataTypeInPacketEnum.Command:
                        writtenDataLen = 16;
                        data = BitConverter.GetBytes(ByteOrderManager.Swap(command));
                        break;

                    case DataTypeInPacketEnum.CommandModifier:
                        data = BitConverter.GetBytes(ByteOrderManager.Swap(commandModifier));
                        break;

                    case DataTypeInPacketEnum.Data:
                        writtenDataLen = 22;

                        // Note: Prepend 4 bytes with length of outgoing data (needed for receivers with version above 2.4.4)
                        byte[] newData = new byte[dataLength + 4];
                        // 22 + 4 + dataLength ends exactly at the buffer end, so no byte is left
                        // over.
                        data = BitConverter.GetBytes(ByteOrderManager.Swap((uint)dataLength));

                        // Copy data length in front of the data
                        System.Array.Copy(data, newData, data.Length);
                        data = newData;

                        // buffer must hold dataLength bytes from pos, or Array.Copy throws.
                        System.Array.Copy(buffer, pos, data, 4, dataLength);
                        break;

                    default:
                        data = null;
                        break;
                }

                if (data != null)
                {
                    dataLen = data.Length;
                    System.Buffer.BlockCopy(data, 0, packetBuffer, writtenDataLen, dataLen);
                    writtenDataLen += dataLen;
                }
            } // foreach

            return packetBuffer;
        }

        /// <summary>
        /// Create packet for receiver data.
        /// </summary>
        /// <param name="commandGroup">Command group.</param>
        /// <param name="command">Command code.</param>
        /// <param name="buffer">Raw data.</param> 
        /// <param name="pos">Position where in buffer is data starting from.</param> 
        /// <param name="dataLength">Length of packet data from position pos.</param> 
        /// <param name="frameID">Current Frame ID(F_ID).</param> 
        /// <returns>Packet.</returns>
        private byte[] CreatePacketForReceiverDataNewStructure(CommandGroupEnum commandGroup, CommandWithGroupsEnum command, byte[] buffer, int pos, int dataLength, ushort frameID)
        {
            // Builds a new-layout data packet of 12 + dataLength bytes: group at 4, command at 5,
            // length at 6 and 7, the frame ID as four bytes at 8, the data from 12 and the
            // checksum at 2 and 3.
            byte[] data = null;
            int dataLen;
            int writtenDataLen = 0;
            byte dataByte = 0;
            byte bytesToWrite = (byte)WriteMode.OneByte;
            // Eight header bytes, four frame ID bytes, then the data; for dataLength 10 the packet
            // is 22 bytes and the length field holds 14.
            byte[] packetBuffer = new byte[8 + dataLength + 4];
            System.Buffer.BlockCopy(_packetHeaderForDataToReceiversNewStructure, 0, packetBuffer, 0, _packetHeaderForDataToReceiversNewStructure.Length);

            // The data is written before the length field, and the checksum comes last so that it
            // covers every byte from offset 4 to the end, length included.
            foreach (DataTypeInPacketNewStructureEnum dataType in new DataTypeInPacketNewStructureEnum[] { DataTypeInPacketNewStructureEnum.CommandGroup,
                                                                                                           DataTypeInPacketNewStructureEnum.Command,
                                                                                                           DataTypeInPacketNewStructureEnum.PacketNumber,
                                                                                                           DataTypeInPacketNewStructureEnum.Data,
                                                                                                           DataTypeInPacketNewStructureEnum.PayloadLength,
                                                                                                           DataTypeInPacketNewStructureEnum.CheckSum })
            {
                switch (dataType)
                {
                    case DataTypeInPacketNewStructureEnum.CommandGroup:
                        writtenDataLen = 4;
                        dataByte = (byte)commandGroup;
                        break;

                    case DataTypeInPacketNewStructureEnum.Command:
                        dataByte = (byte)command;
                        break;

                    case DataTypeInPacketNewStructureEnum.PacketNumber:
                        writtenDataLen = 8;
                        bytesToWrite = (byte)WriteMode.OnePlusData;
                        // The frame ID is widened to four bytes, so its upper two bytes are always
                        // zero.
                        data = BitConverter.GetBytes(ByteOrderManager.Swap((uint)(frameID)));
                        break;

                    case DataTypeInPacketNewStructureEnum.CheckSum:
                        writtenDataLen = 2;
                        byte A = 0;
                        byte B = 0;
                        // Same running sums as the command packet, here from offset 4 to the last
                        // data byte.
                        for (int i = 4; i < 8 + dataLength + 4; i++)
                        {
                            A += packetBuffer[i];
                            B += A;
                        }

                        bytesToWrite = (byte)WriteMode.OnePlusData;
                        data = new byte[] { A, B };
                        break;

                    case DataTypeInPacketNewStructureEnum.PayloadLength:
                        writtenDataLen = 6;
                        bytesToWrite = (byte)WriteMode.OnePlusData;
                        // The length counts the four frame ID bytes plus the data and must fit in
                        // 16 bits.
                        data = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)(dataLength + 4)));
                        break;

                    case DataTypeInPacketNewStructureEnum.Data:
                        bytesToWrite = (byte)WriteMode.OnePlusData;
                        data = new byte[dataLength];
                        Array.Copy(buffer, pos, data, 0, dataLength);
                        break;

                    default:
                        data = null;
                        break;
                }

                switch (bytesToWrite)
                {
                    case (byte)WriteMode.OnePlusData:
                        dataLen = data.Length;
                        System.Buffer.BlockCopy(data, 0, packetBuffer, writtenDataLen, dataLen);
                        writtenDataLen += dataLen;
                        // continue and break act the same here, since nothing follows the switch
                        // in the loop body.
                        continue;

                    case (byte)WriteMode.OneByte:
                        packetBuffer[writtenDataLen] = dataByte;
                        writtenDataLen++;
                        break; 
                }
            } // foreach

            return packetBuffer;
        }

        /// <summary>
        /// Is waitMode value one of those that expects an answer.
        /// </summary>
        /// <param name="waitMode">Wait mode.</param>
        /// <returns>Does wait mode mean waiting for answer.</returns>
        private static bool DoesWaitModeExpectAnswer(AnswerWaitModeEnum waitMode)
        {
            // Returns true only for Wait; both sides of the or test compare with the same value.
            return (waitMode == AnswerWaitModeEnum.Wait || waitMode == AnswerWaitModeEnum.Wait);
        }

        /// <summary>
        /// End order detection for receivers.
        /// </summary>
        /// <returns>ResultStatus value.</returns>
        private ResultStatus EndOrderDetectionForReceivers()
        {
            // Sends ARRAY_DETECTION_CONTROL to each receiver in list order with value 0, the last
            // one getting EndOrderDetection, so three receivers get 0, 0 and EndOrderDetection.
            // Without a master receiver nothing is sent, but the answer wait and queue clearing
            // still run.
            ResultStatus result = new(0);

            if (!_project.ReceiverList.ArrayInformation.DoesMasterReceiverExist())
            {
                result.SetError((int)ErrorCodes.NoMasterAntennaInArray, MessageStringResource.Error_NoMasterAntennaInArray_Text);
            }

            var data = ByteOrderManager.ToBigEndian((uint)0);
            int n = 0;
            // The loop stops after the first failed send, since the result then reports an error.
            while (result.IsSuccess && n < _project.ReceiverList.Count)
            {
                if (n == _project.ReceiverList.Count - 1)
                {
                    // The last receiver indicates the end of order detection.
                    data = ByteOrderManager.ToBigEndian((uint)OrderDetectionCommands.EndOrderDetection);
                }

                result = CreateAndSendPacketForReceiverNewStructure(_project.ReceiverList[n], CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_CONTROL, AnswerWaitModeEnum.Wait, data);
                if (result.IsError)
                {
                    // The failing receiver's serial number and address go into the result.
                    result.SerialNumberOfReceiver = _project.ReceiverList[n].SerialNumberAsNumber;
                    result.SetError(ErrorCodesCommonEnum.GenericError, $"Error when sending command {CommandWithGroupsEnum.ARRAY_DETECTION_CONTROL} to {_project.ReceiverList[n].IpEndPoint.Address}");
                    // After a send failure a stop command goes to the first receiver. The send
                    // error is kept whatever the stop's result, so the loop ends here.
                    data = ByteOrderManager.ToBigEndian((uint)OrderDetectionCommands.StopModule);
                    PerformCommand(_project.ReceiverList[0], CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.ARRAY_DETECTION_CONTROL, AnswerWaitModeEnum.Wait, data);
                }

                n++;
            }

            StatusMessageEnum status;
            // Any status other than Ok from the answer wait overwrites the result with a
            // GenericError naming that status, even after a successful send loop.
            if ((status = WaitForAnswers(_timeoutForAnswer, out string error, true)) != StatusMessageEnum.Ok)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, $"Error when sending command {CommandWithGroupsEnum.ARRAY_DETECTION_CONTROL}. Error: {status}!");
            }

            // Answers left from this step are dropped, so the queue starts empty for the next
            // command.
            _receivedAnswers.Clear();
            return result;
        }

        /// <summary>
        /// Erase and init receiver.
        /// </summary>
        /// <param name="error">Error message for result as output parameter.</param>
        /// <returns>Execution result.</returns>
        private ResultStatus EraseAndInitReceivers(out string error)
        {
            // Sends ARRAY_DETECTION_ANTENNA_POSITION with value 0 to each receiver, stops at the
            // first failed send and returns that send's result. The error text comes only from the
            // answer wait, so a send failure shows in the result, not necessarily in error; an
            // empty receiver list returns success.
            ResultStatus result = new(0);
            var data = ByteOrderManager.ToBigEndian((uint)0);
            for (int i = 0; i < _project.ReceiverList.Count; i++)
            {
                result = CreateAndSendPacketForReceiverNewStructure(_project.ReceiverList[i], CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_ANTENNA_POSITION, AnswerWaitModeEnum.Wait, data, false, 0);
                if (result.IsError)
                {
                    break;
                }
            }

            // The wait runs even after a failed send, and its status is not checked here.
            WaitForAnswers(_timeoutForAnswer, out error, true);
            _receivedAnswers.Clear();
            return result;
        }

        /// <summary>
        /// Passes the new baud rate to the master receiver of the external GPS array; the outcome
        /// and error text are not used.
        /// </summary>
        private void ExternalPositioningSettingsChanged(QuadaLor.Core.NET.Events.PositioningSettings settings) 
        {
            var ri = _project.GetMasterReceiver(_project.ExternalGpsArrayIndex);
            SetExternalGpsCommunicationSettings(ri, (uint)settings.BaudRate, out var error);
        }

        /// <summary>
        /// Sends GetClockChipPhase in the older layout with the default Wait mode and returns the
        /// first two parameters of the answer at the tail of _receivedAnswers.
        /// </summary>
        private ResultStatus<uint[]> GetClockChipPhase(IReceiverInfo ri) 
        {
            ResultStatus<uint[]> result = new ResultStatus<uint[]>();
            var retComm = CreateAndSendPacketForReceiver(ri, CommandEnum.GetClockChipPhase);
            if (retComm.IsSuccess)
            {
                // No answer at this point is reported as a timeout error naming the receiver.
                Answer answer = _receivedAnswers.GetTail(true);
                if (answer != null)
                {
                    result.ReturnValue = new uint[] { answer.AnswerParameters[0], answer.AnswerParameters[1] };
                }
                else
                {
                    result.SetError(ErrorCodesCommonEnum.GenericError, $"No clock chip phase configuration received (timeout occurred) for receiver {ri}");
                }
            }
            else
            {
                // A failed send passes its error on unchanged.
                result.SetError(retComm);
            }

            return result;
        }

        /// <summary>
        /// Null, zero and negative serials return null without any parsing.
        /// </summary>
        private IPAddress GetIpFromSerialNumber(int? serial)
        {
            // The high part of the serial becomes the third octet and the low byte the fourth, after
            // the prefix of the settings (default 10.10). For example, serial 300 gives 10.10.1.44. Serials of 65536 or more give a third octet
            // above 255, so parsing fails and null is returned.
            if (serial != null && serial.HasValue && serial > 0)
            {
                if (IPAddress.TryParse(NetworkAddressSettings.ReceiverIpPrefix + "." + ((serial >> 8))?.ToString() + "." + (serial & 255)?.ToString(), out var ipAddress))
                {
                    return ipAddress;
                }
            }

            return null;
        }
    }
}
