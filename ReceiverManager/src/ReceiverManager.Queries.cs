/*
 * Parses receiver answer packets and runs request/answer exchanges with receivers over UDP,
 * turning the answers into receiver properties, firmware checks and status texts. The query
 * helpers send a command through the CreateAndSendPacket methods and then read the newest answer
 * from the shared _receivedAnswers queue. ProcessAnswer fills that queue, removes acknowledged
 * packets from _sentPackets and signals _cdeWaitAnswer, all while holding _mutexAnswers. During
 * scanning, broadcast answers add new receivers to the project instead. Because the helpers take
 * the queue tail, an answer must have been queued by ProcessAnswer before a helper reads it, and
 * leftover answers have to be cleared between exchanges.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Linq;
using QuadaLor.Core;
using System.Threading.Tasks;
using RaptorData;
using QuadaLor.Core.NET;
using Prism.Events;
using QuadaLor.Core.NET.Events;

namespace ReceiverManager
{
    /// <summary>
    /// This class is used for sending commands and receiving answers from/to the receivers over network/udp.
    /// </summary>
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        /// <summary>
        /// New structure for response (at least for many new commands)
        /// </summary>
        private static void GetParameterValuesFromResponseNewStructure(Answer answer, CommandInfo commandInfo, byte[] data)
        {
            // The packet has an 8-byte header, and the payload length is read from bytes 6 and 7
            // of it.
            var dataContentLength = ByteOrderManager.ToUshort(data, 6);
            // A length claimed beyond the bytes actually received is clamped; for example, a
            // 20-byte packet that claims 100 bytes yields 12, and a buffer shorter than the header
            // yields 0.
            if (dataContentLength > data.Length - 8)
            {
                dataContentLength = (ushort)Math.Max(data.Length - 8, 0);
            }

            if (commandInfo.ResultAsRawData && dataContentLength > 0)
            {
                // Raw payloads are capped: when header plus content exceeds 1470, the length
                // becomes 1462 rounded down to a multiple of 4, so 1462/4 = 365 and 365*4 = 1460
                // bytes are copied.
                if (dataContentLength + 8 > 1470)
                {
                    dataContentLength = 1462;
                    dataContentLength = (ushort)((dataContentLength / 4) * 4);
                }
                answer.RawData = new byte[dataContentLength];
                Array.Copy(data, 8, answer.RawData, 0, dataContentLength);
            }

            // The expected parameter count comes from the command table, keyed by group and
            // command id.
            var savedParameterCount = Commands.GetNumberOfResponseParametersForCommand(commandInfo.CommandGroup, (CommandWithGroupsEnum) commandInfo.CommandId);
            if (savedParameterCount > 0 && dataContentLength > 0)
            {
                answer.AnswerParameters = new uint[savedParameterCount];
                // Each parameter is a 4-byte word starting at offset 8. The loop stops before a
                // word that would run past the buffer, so trailing slots stay 0 when the packet is
                // short.
                for (var i = 0; i < savedParameterCount && 8 + 4 * (i + 1) <= data.Length; i++)
                {
                    answer.AnswerParameters[i] = ByteOrderManager.ToUint32(data, 8 + 4 * i);
                }
            }

            // This fallback applies when the table defines no parameters, so the whole payload is
            // split into words; a 10-byte payload gives 2 words and the last 2 bytes are dropped.
            if (answer.AnswerParameters == null && dataContentLength > 0)
            {
                answer.AnswerParameters = ByteOrderManager.ToLittleEndianUInt32Array(data, 8, dataContentLength / 4);
            }
        }

        /// <summary>
        /// How many parameters should come in response (have to be validated by measurement response ipForm
        /// </summary>
        private static int GetParameterInResponseCount(CommandInfo commandInfo)
        {
            // Only the RemoveAnswer group has fixed counts here. GetVersion in that group expects
            // 2 parameters, and every other command returns -1.
            var numParameterInResponseCommands = commandInfo.CommandGroup == CommandGroupEnum.RemoveAnswer;

            if (numParameterInResponseCommands)
            {
                switch ((CommandEnum)commandInfo.CommandId)
                {
                    case CommandEnum.GetVersion:
                        return 2;
                }
            }

            return -1;
        }

        /// <summary>
        /// Get randomized wait time between restart scanning tries 
        /// </summary>
        private int GetRandomWaitTimeForRestartScan()
        {
            // The generator is created on first use and then reused, so repeated calls draw from
            // one sequence instead of reseeding.
            if (_random == null)
            {
                _random = new Random();

            }

            // Random.Next excludes the upper bound, so the wait is 400 to 599.
            return _random.Next(400, 600);
        }

        /// <summary>
        /// Get basic receiver hardware and firmware info (for backward compatibility only)
        /// </summary>
        private bool GetReceiverHardwareAndFirmwareInfoOldWay(IReceiverInfo ri, out string error)
        {
            error = null;
            // Sends GetVersion and blocks until the answer arrives or the wait ends. The parsed
            // answer is then taken from the tail of the shared queue, not from the return value.
            var retVal = CreateAndSendPacketForReceiver(ri, CommandEnum.GetVersion, AnswerWaitModeEnum.Wait);
            if (retVal.IsSuccess)
            {
                var answer = _receivedAnswers.GetTail();
                if (answer != null)
                {
                    // The answer must carry at least six parameters, because indexes 0 and 2 to 5
                    // are read. Parameter 0 is the firmware word, which also decides the system
                    // type and the support check.
                    ri.SystemType = GetSystemTypeForFirmware(answer.AnswerParameters[0]);
                    ri.HasSupportedFirmware = IsFirmwareVersionSupported(ri.SystemType, answer.AnswerParameters[0]);
                    ri.FirmwareVersion = answer.AnswerParameters[0];
                    ri.FPGAversion = answer.AnswerParameters[2];
                    ri.ReceiverProductionLine = ReceiverInfoProductionLine.GetProductionLineFromValue(answer.AnswerParameters[3]);
                    ri.AntennaID = answer.AnswerParameters[4];
                    ri.AntennaModel = answer.AnswerParameters[5];
                    // This path does not report the detailed hardware fields, so they are all set
                    // to zero.
                    ri.SetHardwareInfo(0, 0, 0, 0, 0, 0, 0);
                }
                else
                {
                    // A successful send with no queued answer counts as a timeout, and the error
                    // text names the receiver.
                    retVal.SetError(ErrorCodesCommonEnum.GenericError, string.Format("No configuration received (timeout occurred) for receiver {0}", ri));
                }
            }

            // Success is decided by the error text, not by IsSuccess, so any error set on the
            // result makes the method return false.
            if (!string.IsNullOrEmpty(retVal.Error))
            {
                error = retVal.Error;
                return false;
            }

            return true;
        }

        /// <summary>
        /// Get shooting channel from receiver
        /// </summary>
        private bool GetShootingChannel(IReceiverInfo ri, out string error)
        {
            error = null;
            // The send result is not inspected here; the channel is updated only if an answer
            // reached the queue.
            CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.TRIG_SETTINGS, CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL, AnswerWaitModeEnum.Wait);
            if (!_receivedAnswers.IsEmpty)
            {
                var answer = _receivedAnswers.GetTail();
                // The cast keeps only the low 8 bits of the first parameter.
                ri.ShootingChannel = (byte)answer.AnswerParameters[0];
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Get startup error codes description for startup status request
        /// </summary>
        private static string GetStartupStatusMessage(uint[] data)
        {
            // Each non-zero entry is an error code, and its position selects the hardware part it
            // belongs to. The result stays null when nothing is reported.
            var output = (string) null;
            if (data != null)
            {
                string message = null;
                for (var i = 0; i < data.Length; i++)
                {
                    if (data[i] != 0)
                    {
                        switch (i)
                        {
                            case 0:
                                message = MessageStringResource.FpgaInit_Text;
                                break;
                            case 2:
                                message = MessageStringResource.Temperature_Text;
                                break;
                            case 3:
                                message = "ADC";
                                break;
                            case 4:
                                message = "FPGA reset";
                                break;
                            case 5:
                                message = "SRAM";
                                break;
                            case 6:
                                message = MessageStringResource.Battery_Text;
                                break;
                            // Position 1 is ignored even when non-zero.
                            case 1:
                                message = null;
                                break; //battery 1. is not supported
                            default:
                                message = null;
                                // A non-zero entry past position 6 ends the scan by moving the
                                // index to the end. Zero entries at those positions do not end it.
                                i = data.Length;
                                break;
                        }

                        if (!string.IsNullOrEmpty(message))
                        {
                            if (!string.IsNullOrEmpty(output))
                            {
                                output += "; ";
                            }

                            // For example, {0,0,5,0,0,0,7} gives "<temperature text> (Code:5);
                            // <battery text> (Code:7)", separated by "; " and then prefixed with
                            // the hardware error text.
                            output += $"{message} (Code:{data[i]})";
                        }
                    }
                }
            }

            if (!string.IsNullOrEmpty(output))
            {
                output = $"{MessageStringResource.HardwareError_Text}:{output}";
            }

            return output;
        }

        /// <summary>
        /// Get FPGA status register
        /// </summary>
        private ResultStatus<uint> GetStatusRegister(IReceiverInfo ri, uint registerAddress)
        {
            var retVal = new ResultStatus<uint>();
            // When no FPGA version is known, no packet is sent, and the default result with a zero
            // value is returned.
            if (ri.FPGAversion > 0)
            {
                //write command data in big endian format ...
                var address = ByteOrderManager.ToBigEndian(registerAddress);
                // The address is sent as the command payload in big-endian order. The register
                // value is taken from the second answer parameter.
                var res = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.SYSTEM, (CommandWithGroupsEnum)AddOnCommandEnum.Bin, AnswerWaitModeEnum.Wait, address);
                if (res.IsSuccess)
                {
                    var answer = _receivedAnswers.GetTail();
                    if (answer != null)
                    {
                        retVal.ReturnValue = answer.AnswerParameters[1];
                    }
                }
                else
                {
                    retVal.SetError(res);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Get last sync signal fetching result and if measure is in progress 
        /// </summary>
        private bool GetSyncInStateNewStructure(IReceiverInfo ri, out bool syncInState, out bool returnSignal, out string error)
        {
            error = null;
            syncInState = false;
            returnSignal = false;
            // Two flags are decoded from the first answer parameter: bit 0x200 gives the return
            // signal and bit 0x1000 gives the sync-in state. For example, 0x1200 sets both, and
            // 0x0200 sets only the return signal.
            var retVal = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_SYNC, AnswerWaitModeEnum.Wait);
            if (retVal.IsSuccess)
            {
                if (!_receivedAnswers.IsEmpty)
                {
                    var answer = _receivedAnswers.GetTail();
                    returnSignal = (answer.AnswerParameters[0] & 0x200) != 0;
                    syncInState = (answer.AnswerParameters[0] & 0x1000) != 0;
                }
            }
            else
            {
                // On a failed send, the queue is cleared so that a later query does not read a
                // stale answer from this exchange.
                _receivedAnswers.Clear();
                error = retVal.Error;
                return false;
            }

            return (string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// Get system type for received firmware
        /// </summary>
        private SystemTypeEnum GetSystemTypeForFirmware(uint firmware)
        {
            // Zero means no firmware was reported.
            if (firmware == 0)
            {
                return SystemTypeEnum.Unspecified;
            }

            // Only the top byte is compared. For example, 0x49000126 maps to Raptor and 0x50200800
            // to Crossover, and any non-zero value whose top byte differs also maps to Crossover.
            return (firmware & 0xFF000000) == 0x49000000 ? SystemTypeEnum.Raptor : SystemTypeEnum.Crossover;
        }

        /// <summary>
        /// Get wheel info for trolley configurations
        /// </summary>
        private OperationResult<ushort> GetWheelInfo(IReceiverInfo ri)
        {
            var retVal = new OperationResult<ushort>();
            var operationResult = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.WHEEL_SETTINGS, CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_ID, AnswerWaitModeEnum.Wait);
            if (operationResult.IsSuccess)
            {
                if (!_receivedAnswers.IsEmpty)
                {
                    var answer = _receivedAnswers.GetTail();
                    if (answer != null)
                    {
                        retVal.ReturnValue = (ushort)answer.AnswerParameters[0];
                        _logger.WriteLog(LogLevelEnum.Info, string.Format("Wheel ID {0} is fetched for receiver {1}. Answer received:{2:X4};{3}", retVal.ReturnValue, ri.Name, answer.CommandID, answer.IpEndPoint.Address), null);
                    }
                    else
                    {
                        retVal.SetError(ErrorCodes.NoDataReceived, ri.SerialNumber);
                    }
                }
            }
            else
            {
                retVal.SetError(operationResult);
            }

            return retVal;
        }

        /// <summary>
        /// Returns true only for the device error code meaning a software update is needed.
        /// Scanning may treat this status differently from other failures.
        /// </summary>
        private static bool IsErrorForApprovedScanning(ResultStatus status)
        {
            return status.ErrorCode == ((int)ErrorCodesFromDevice.NeedSoftwareUpdate);
        }

        /// <summary>
        /// Check firmware version for supported version
        /// </summary>
        private bool IsFirmwareVersionSupported(SystemTypeEnum systemType, uint firmwareVersion)
        {
            // The whole 32-bit value is compared without sign, so 0x49000125 fails the Raptor
            // check while 0x49000126 passes. Unspecified and other types are never supported.
            switch (systemType)
            {
                case SystemTypeEnum.Raptor:
                    return firmwareVersion >= 0x49000126;
                case SystemTypeEnum.Crossover:
                    return firmwareVersion >= 0x50200800;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Process incoming message
        /// </summary>
        private void MessageHandlerProcess(SocketAsyncEventArgs receivedData)
        {
            // Buffers shorter than the minimum packet length are dropped without being
            // interpreted.
            if (receivedData.Buffer != null && receivedData.Buffer.Length >= MinimumPacketLength)
            {
                InterpretMessage((IPEndPoint)receivedData.RemoteEndPoint, receivedData.Buffer);
            }

            // The event args go back to the communication service in every case, including dropped
            // packets, so that object is returned after each receive.
            _communicationService.ReturnReceivedObject(receivedData);
        }

        private async Task MeasureCompletedAsync()
        {
            // Closing runs on the thread pool. The trace service is closed first when
            // battery-level tracing is enabled, and then the measure is closed with the soil
            // velocity converted to meters per microsecond.
            await Task.Run(() =>
            {
                if (_tracePacketStructureWithBatteryLevel)
                {
                    _traceHandlerService?.CloseService();
                }

                return _project.CloseMeasure(CoreService.SoilVelicityAsMetersPerMicrosecond(_measureSettingsToUse.SoilVelocity), true);
            });
        }

        private void NotifyPropertyChanged(string propertyName)
        {
            PropertyChangedEvent?.Invoke(propertyName);
        }

        private void OnProjectSelected(ProjectSelectedInfo info)
        {
            // A selection event without a project leaves the current project unchanged.
            if (info.Project != null)
            {
                SetProject(info.Project, info.IsNewProject);
            }
        }

        /// <summary>
        /// Prepare receivers for auto-detection
        /// </summary>
        private ResultStatus PrepareReceiversForOrderDetection()
        {
            var retVal = new ResultStatus(0, null, StatusMessageEnum.Ok);
            var value = 1;
            // The value 1 is sent to every receiver as a big-endian control payload.
            var data = ByteOrderManager.ToBigEndian(value);

            int i;
            // The loop stops at the first failed send, and receivers after it get no packet. The
            // failing receiver's serial number and warning are recorded on the result and the
            // receiver.
            for (i = 0; retVal.IsSuccess && i < _project.ReceiverList.Count; i++)
            {
                retVal = CreateAndSendPacketForReceiverNewStructure(_project.ReceiverList[i], CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_CONTROL, AnswerWaitModeEnum.WaitAndIgnoreAnswer, data);
                if (retVal.IsError)
                {
                    retVal.SerialNumberOfReceiver = _project.ReceiverList[i].SerialNumberAsNumber;
                    _project.ReceiverList[i].WarningMessage = retVal.Error;
                }
            }
            // Answers are awaited for all sends together after the loop, not per receiver.
            var state = WaitForAnswers(_timeoutForAnswer, out var message, true);
            if (state == StatusMessageEnum.Ok)
            {
                // Return codes 0 and 1 are accepted. An empty message means a general failure, and
                // a non-empty one names the specific receivers.
                var errorMessage = CheckAndVerifyReturnCodeInAnswers(new[] { 0u, 1u });
                if (errorMessage != null)
                {
                    if (errorMessage.Equals(""))
                    {
                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, MessageStringResource.Error_PrepareReceiversForAutodetection_Text);
                    }
                    else
                    {
                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, string.Format(MessageStringResource.Error_PrepareSpecificReceiverForAutoDetection_String, errorMessage));
                    }
                }
            }
            else if (state != StatusMessageEnum.Ok)
            {
                // A send error is kept in the final message; otherwise the wait state is reported.
                if (retVal.IsError)
                {
                    retVal.SetError(ErrorCodesCommonEnum.GenericError, "Error during preparing receivers for autodetection: " + retVal.Error + "!");
                }
                else
                {
                    retVal.SetError(ErrorCodesCommonEnum.GenericError, string.Format("Error during preparing receivers for autodetection: {0}!", state));
                }
            }

            // Queued answers are always discarded so that the next exchange starts with an empty
            // queue.
            _receivedAnswers.Clear();

            return retVal;
        }

        /// <summary>
        /// Process the answer, assign IP endpoint to the receivers if this was a broadcast message etc
        /// </summary>
        private OperationResult ProcessAnswer(CommandInfo commandToProcess, Answer answer)
        {
            var result = new OperationResult(ErrorCodes.None, null);
            // With no receiver list, the answer is dropped and the result still carries no error.
            if (_project.ReceiverList == null)
            {
                _logger.WriteLog(LogLevelEnum.Error, "Cannot handle incoming answer due to that list of receivers is null!");
                return result;
            }

            var commandId = (CommandEnum)commandToProcess.CommandId;

            // Entered when the answer or the sent command is a broadcast. A non-broadcast answer
            // to a broadcast command aborts the exchange.
            if (answer.BroadcastAnswer || commandId == CommandEnum.Broadcast)
            {
                if (!answer.BroadcastAnswer)
                {
                    // Pending packets are cleared under the answers mutex, so ProcessAnswer does
                    // not change _sentPackets while another thread is using it.
                    _mutexAnswers.WaitOne();
                    _sentPackets.Clear();
                    _mutexAnswers.ReleaseMutex();
                    // A restart in progress keeps its state, and any other state stops scanning.
                    if (_stateForScanning != StateForScanningEnum.RestartScanning)
                    {
                        StateForScanning = StateForScanningEnum.StopScanningProcess;
                    }

                    // Waiters are released so that the sender does not block until timeout after
                    // the abort.
                    CheckAndReleaseWaitingForAnswer();
                    _logger.WriteLog(LogLevelEnum.Info, "A non broadcast answer received, broadcast answers are expected!");
                    result.SetError(ErrorCodes.NonBroadcastAnswerReceived_ExpectedBroadcast);
                }
                else if (_stateForScanning == StateForScanningEnum.ScanningReceivers)
                {
                    // A receiver is built from the sender endpoint, and its MAC comes from the
                    // first answer parameter in big-endian byte order.
                    var r = ProjectInfo.CreateReceiver(answer.IpEndPoint);
                    r.Status.LastKeepAliveReceived = DateTime.Now;
                    var data = ByteOrderManager.ToBigEndian(answer.AnswerParameters[0]);
                    r.SetMac(data);

                    // A new receiver is detected
                    try
                    {
                        // Receivers are matched by IP address, so a second answer from a known
                        // address does not add a duplicate.
                        if (_project.ReceiverList.FirstOrDefault(o => o.IpEndPoint.Address.Equals(answer.IpEndPoint.Address)) == null)
                        {
                            _project.ReceiverList.Add(r);
                            _detectedReceivers.Add(answer.IpEndPoint.Address, r);
                            _mreDetectReceivers.Set();
                        }
                    }
                    catch (Exception)
                    {
                        // If adding fails, processing ends here, leaving the packet list and the
                        // answer counter unchanged.
                        return result;
                    }


                    _mutexAnswers.WaitOne();
                    // After a research timeout the packet is only removed. Otherwise the
                    // post-increment means only the first broadcast answer signals the waiter;
                    // later answers just raise the count.
                    if (commandToProcess.Status == ResultStatusValues.ResearchTimeout)
                    {
                        _sentPackets.Remove(answer.PacketNumber);
                    }
                    else if (commandToProcess.Answers++ == 0)
                    {
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.CountDownEvents))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, string.Format("Before SIGNAL in broadcast answer - cde Answer state: Current: {0}!",
                                _cdeWaitAnswer.CurrentCount));
                        }
                        _cdeWaitAnswer.Signal();
                    }

                    _mutexAnswers.ReleaseMutex();
                }

            }
            else
            {
                // The answer is stamped with the command it belongs to, so readers of the queue
                // can tell answers apart.
                answer.CommandID = commandToProcess.CommandId;
                answer.SubCommand = commandToProcess.SubCommand;

                _mutexAnswers.WaitOne();
                // Answers to waiting commands are queued unless the current processing was aborted
                // by an order-detection timeout.
                if ((_processedAnswer.Status != ResultStatusValues.RequestOrderDetectionTimeout) &&
                    (commandToProcess.AnswerMode == AnswerWaitModeEnum.Wait ||
                    commandToProcess.AnswerMode == AnswerWaitModeEnum.Wait))
                {
                    _receivedAnswers.Add(answer);
                }
                else if ((answer.Status != ResultStatusValues.RequestOrderDetectionTimeout) &&
                    (answer.Status != StatusMessageEnum.Ok) &&
                    commandToProcess.AnswerMode == AnswerWaitModeEnum.DoNotWait)
                {
                    // For commands that do not wait, only answers with a non-Ok status are queued,
                    // so failures can still be collected.
                    _receivedAnswers.Add(answer);
                }
                // Remove the packet from the list of sent packets
                _sentPackets.Remove(answer.PacketNumber);

                // If an answer for the command is expected, it will be handled (removed from tasks etc.)
                if (_cdeWaitAnswer.CurrentCount > 0)
                {
                    // The waiter is signalled only when a count is pending, because signalling a
                    // zero count has nothing to release.
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.CountDownEvents))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, string.Format("Before SIGNAL - cde Answer state: Current: {0}!",
                            _cdeWaitAnswer.CurrentCount));
                    }

                    //in case that we did not aborted request during processing, we shall set waiting handle
                    if (_processedAnswer.Status != ResultStatusValues.RequestOrderDetectionTimeout)
                    {
                        // After an abort the waiter is not signalled.
                        _cdeWaitAnswer.Signal();
                    }

                    if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, string.Format("Received answer for command {0}-{1}(Wait mode:{2}). Packet #:{3}. Answer counter: {4}!",
                                commandToProcess.CommandId,
                                commandToProcess.SubCommand,
                                commandToProcess.AnswerMode,
                                answer.PacketNumber,
                                _cdeWaitAnswer.CurrentCount));
                    }

                    //for certain commands we can stop waiting on first answer ...
                    if (commandToProcess.AnswerMode == AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer && _cdeWaitAnswer.CurrentCount == 1)
                    {
                        // For DoNotWaitAndIgnoreAnswer, the first answer at count 1 resets the
                        // counter and lets the next packet be sent, without waiting for more
                        // answers.
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.CountDownEvents))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, string.Format("Before RESET with do not wait and ignore answer - cde Answer state: Current: {0}!",
                                _cdeWaitAnswer.CurrentCount));
                        }
                        _cdeWaitAnswer.Reset();
                        //lets wait a bit for answers for the packet while sending other packet to avoid loosing answers while we are not waiting in CreateAndSendPacketForReceiverNewStructure method ...
                        ReleaseWaitToSend();
                    }
                }
                else
                {
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.CountDownEvents))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, "Answer received, but cdwAnswer count is 0! Nothing to release");
                    }
                }

                // The mutex is held from queuing through signalling, so the queue, the packet list
                // and the counter change as one step for other threads.
                _mutexAnswers.ReleaseMutex();
            }

            return result;
        }
    }
}
