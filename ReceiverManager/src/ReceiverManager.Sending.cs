using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Threading;

namespace ReceiverManager
{
    /// <summary>
    /// Class to handle sending and receiving of data to and from radars in the raptor system
    /// </summary>
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        #region Methods

        /// <summary>
        /// Sends initial broadcast ethernet command to all reachable receivers (Only new structure)
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        private bool SendBroadcastToReceivers(out string error)
        {
            // Sends a receiver-search command as a broadcast. When no local broadcast address is
            // known yet, each local address is tried in turn until one gets an answer. Returns
            // true only when error stays null or empty.
            error = null;

            if (_communicationService == null)
            {
                error = "No ethernet module initialized for the raptor system. Obtain an updated application to resolve this.";
                return false;
            }

            //send broadcast
            byte[] b;
            int len;
            ushort newPacketNumber = 0;
            int packetIndex = 12;
            try
            {
                // Only the packet number and the command are written. The Data case in the switch
                // below is never reached for this sequence.
                DataTypeInPacketEnum[] dataInPacketSequence = new DataTypeInPacketEnum[2]{
                    DataTypeInPacketEnum.PacketNumber,
                    DataTypeInPacketEnum.Command
                };

                foreach (int dataTypeAsInt in dataInPacketSequence.Select(v => (int)v))
                {
                    switch ((DataTypeInPacketEnum)dataTypeAsInt)
                    {
                        case DataTypeInPacketEnum.PacketNumber:
                            // Packet number field starts at byte 12 of the shared header, command
                            // field at byte 16. Both are 2-byte values swapped to network order
                            // before copying, so index 12 gets bytes 12..13.
                            packetIndex = 12;
                            newPacketNumber = _communicationService.GetNextPacketNumber();
                            b = BitConverter.GetBytes(ByteOrderManager.Swap(newPacketNumber));
                            break;
                        case DataTypeInPacketEnum.Command:
                            packetIndex = 16;
                            b = BitConverter.GetBytes(ByteOrderManager.Swap((ushort)SpecialCommands.ReceiverSearch));
                            break;
                        case DataTypeInPacketEnum.Data:
                            packetIndex = 22;
                            b = System.Text.Encoding.UTF8.GetBytes("Detta är lite data som skickas. Lyssnar någon på detta? Eller är det bara jag som pratar? Hallå!!! Svara då!!! Vem finns där??????????????????");
                            break;
                        default:
                            b = null;
                            break;
                    }

                    if (b != null)
                    {
                        len = b.Length;
                        // Writes into the shared _packetHeaderForDataToReceivers buffer in place,
                        // so the header keeps these bytes until the next packet is built.
                        Buffer.BlockCopy(b, 0, _packetHeaderForDataToReceivers, packetIndex, len);
                        packetIndex += len;
                    }
                }

                var numberOfExptectedAnswers = _scanSettings.NumberOfAnswersExpectedPerCommand;
                // A broadcast is matched against a single answer, whatever the project expects for
                // multiple receivers. The saved value is put back after the loop. If an exception
                // is thrown first, the value is not put back.
                _scanSettings.NumberOfAnswersExpectedPerCommand = 1;

                //Only one at a time for a broadcast is allowed. In addition set the expected number of answers to the instantiation value, not the project value for multireceiver
                bool thisIsTheLastTry = false;
                IPAddress currentTestBroadcastLocalAddress = _broadcastLocalAddress;
                List<IPAddress> ipAddresses = null;
                int ipAddressIndexForBroadcast = 0;

                // No known broadcast address, so every local address becomes a candidate to try.
                if (_broadcastLocalAddress == null)
                {
                    ipAddresses = _communicationService.GetIpAddresses(null);

                    if (RequiredIpAddressForRaptor != null)
                    {
                        IPAddress requiredIpAddress = IPAddress.Parse(RequiredIpAddressForRaptor);
                        int requiredAddressIndex = -1;
                        // The check is ">= 1" because an index of 0 already sits first and -1
                        // means the required address is not local. In both cases the list is left
                        // as it is.
                        if ((requiredAddressIndex = ipAddresses.IndexOf(requiredIpAddress)) >= 1)//Move the address
                        {
                            ipAddresses.RemoveAt(requiredAddressIndex);
                            ipAddresses.Insert(0, requiredIpAddress);
                        }
                    }
                }

                StatusMessageEnum sendResult;
                do
                {
                    // With a known address, the same address is retried on each timeout. With no
                    // known address, the next candidate is taken on each pass, and the loop ends
                    // when the list runs out.
                    if (_broadcastLocalAddress == null)
                    {
                        if (ipAddresses != null && ipAddresses.Count > ipAddressIndexForBroadcast)
                        {
                            currentTestBroadcastLocalAddress = ipAddresses[ipAddressIndexForBroadcast++];
                            _logger.WriteLog(LogLevelEnum.Info, $"Trying address {currentTestBroadcastLocalAddress} to broadcast!");
                        }
                        else
                        {
                            thisIsTheLastTry = true;
                            // Leaves sendResult as it was on the last try. If the list was empty
                            // from the start, nothing is sent and error stays null, so the method
                            // reports success.
                            break;//There are no more addresses to try!
                        }
                    }

                    //Send a standard search command, but with the index of 65535
                    sendResult = SendPacketToReceiver(_packetHeaderForDataToReceivers, null, currentTestBroadcastLocalAddress, newPacketNumber, SpecialCommands.ReceiverSearch, AnswerWaitModeEnum.Wait, out error);//Locks up here until an answer is received. "However, if there are multiple event handlers for this event, the order in which they are called is undefined.", hence should handle OK from other receivers properly.

                    // Timeout on a candidate address moves on to the next one. Timeout on the
                    // stored address ends the loop after this single try.
                    if (sendResult == StatusMessageEnum.Timeout)//Wait a short period and try again on the found ( or specified broadcast address)
                    {
                        if (_broadcastLocalAddress != null)//We are done when we have specified a valid local broadcast IP address
                        {
                            thisIsTheLastTry = true;
                        }
                    }
                    else if (sendResult == StatusMessageEnum.Ok)
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Found valid broadcast address to use: {currentTestBroadcastLocalAddress}!");
                        // Caches the first address that answered, so later broadcasts skip the
                        // search.
                        _broadcastLocalAddress = currentTestBroadcastLocalAddress;
                    }
                } while (!thisIsTheLastTry && (sendResult == StatusMessageEnum.Timeout && !_stopScanPending));//Stop scanning if there are no more addresses to try on or if a valid broadcast address is found

                _scanSettings.NumberOfAnswersExpectedPerCommand = numberOfExptectedAnswers;
            }
            catch (Exception e)
            {
                error = "Could not detect antennas. Error:" + e.Message;
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Sends command data to a receiver
        /// Old structure
        /// </summary>
        /// <param name="data">Data to send</param>
        /// <param name="endPoint">Receiver endpoint. Null for broadcast</param>
        /// <param name="packetNumber">Packet number</param>
        /// <param name="command">Command</param>
        /// <param name="error">Error description if any error occur, otherwise null</param>
        /// <returns>Operation status</returns>
        private StatusMessageEnum SendPacketToReceiver(byte[] data, IPEndPoint endPoint, IPAddress localIpAddress, ushort packetNumber, CommandEnum command, AnswerWaitModeEnum answerWaitMode, out string error, int timeout = 0)
        {
            error = null;
            // The sending state packs the command into the low bits, header byte 25 into bits
            // 24..31 and header byte 29 into bits 16..23. A state of 0 means the channel is free
            // and -1 means it has just been released. For example, command 5 with bytes 1 and 2
            // gives 0x01020005. This also means data must be at least 30 bytes long.
            int newSendingState = (int)command | data[25] << 24 | data[29] << 16;
            int result = 0;
            // The flag is only ever set here and is not cleared in this method.
            if (command == CommandEnum.DoTrig && !_doTrigSent)
            {
                _doTrigSent = true;
            }

            const int notLocked = 0;
            // OKOrTimeoutAndStopSend skips the send lock. Every other mode first takes exclusive
            // ownership of _sendAndReceiveCommandLocked through compare-and-swap.
            if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
            {
                result = Interlocked.CompareExchange(ref _sendAndReceiveCommandLocked, newSendingState, notLocked);
                // Waiting only happens when a different command holds the lock. A resend of the
                // same state goes straight through, because a matching result counts as owning the
                // lock.
                while (result != notLocked && result != newSendingState)
                {
                    lock (_sendInitializeLock)//Use this lock for synchronizing the counter.
                    {
                        _waitForSendCounter++;
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, $"Wait for send to end point {endPoint}, command {command};{data[25]},{data[29]}. Counter:{_waitForSendCounter}");
                        }
                    }

                    // Blocks until a sender releases _waitForSend. After waking, the thread
                    // competes again by swapping from -1, not from 0.
                    _waitForSend.WaitOne();

                    if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Released from Wait for send to end point {endPoint}, command {command};{data[25]},{data[29]}. Counter:{_waitForSendCounter}");
                    }

                    if (_stopScanPending)
                    {
                        // Setting -1 keeps the caller's cleanup from treating this call as the
                        // lock owner.
                        result = -1;//to avoid reset issue in finally in sendAndReceive
                        error = $"Command {command} aborted!";
                        return StatusMessageEnum.Aborted;
                    }

                    result = Interlocked.CompareExchange(ref _sendAndReceiveCommandLocked, newSendingState, -1);
                    if (result == -1)
                    {
                        result = newSendingState;
                    }
                }
            }

            if (result == notLocked || result == newSendingState)
            {
                CommandInfo commandInfo = new CommandInfo(command, 0, answerWaitMode, _scanSettings.NumberOfAnswersExpectedPerCommand);
                if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
                {
                    // _mutexAnswers guards the change to _cdeWaitAnswer together with registering
                    // the packet, so an answer handler never sees one without the other.
                    _mutexAnswers.WaitOne();
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Send command {command};{data[25]},{data[29]} to {(endPoint == null ? "Broadcast" : endPoint.Address.ToString())} with packet# {packetNumber}!");
                    }
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Before ADD count for command {command};{data[25]},{data[29]}- cde Answer state: Current: {_cdeWaitAnswer.CurrentCount}! (should be 1 or above)");
                    }

                    // One count is added per command waiting for an answer. The handler that
                    // matches the answer by packet number is expected to signal it.
                    _cdeWaitAnswer.AddCount(); //Wait until an answer is received and set expected receivers+1 for a UDR group                   
                    _sentPackets.Add(packetNumber, commandInfo);
                    _mutexAnswers.ReleaseMutex();
                }
                else
                {
                    // In stop-send mode no answer is tracked, so the waiting senders are released
                    // right away.
                    ReleaseWaitToSend();
                }

                if (!_communicationService.SendCommand(data, endPoint, localIpAddress))
                {
                    error = "Could not send data!";
                    var failedReceiver = Receivers.SingleOrDefault(o => o.IpEndPoint.Equals(endPoint));
                    if (failedReceiver != null)
                    {
                        failedReceiver.CommunicationStatusInfo.CommunicationFailureCommand = (int)command;
                    }
                    // The count and _sentPackets entry added above are taken back, and the lock is
                    // released when nothing else is pending, so the next command is not blocked.
                    if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
                        TakeBackFailedSend(_sentPackets, packetNumber);
                    return StatusMessageEnum.Other;
                }
                // Only the waiting modes block here. OKOrTimeout and NoWait return OK once the
                // send succeeds, and their answers are collected later through WaitForAnswers.
                if (answerWaitMode != AnswerWaitModeEnum.DoNotWait && answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit && answerWaitMode != AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer)
                {
                    StatusMessageEnum messageEnum = WaitForAnswers(timeout == 0 ? _timeoutForAnswer : timeout, out error, false);
                    if (messageEnum == StatusMessageEnum.Timeout)
                    {
                        error = $"Timeout when waiting for command {command}";
                    }
                    return messageEnum;
                }
                return StatusMessageEnum.Ok;
            }
            return StatusMessageEnum.Aborted;
        }

        /// <summary>
        /// Sends command data to a receiver. New structure. Waits internally for answer or timeout unless answerWaitMode is OKOrTimeout, OKOrTimeoutAndStopSend or NoWait.
        /// </summary>
        /// <param name="data">Data to send</param>
        /// <param name="endPoint">Receiver endpoint. Null for broadcast</param>
        /// <param name="commandGroup">Command group</param>
        /// <param name="command">Command</param>
        /// <param name="answerWaitMode">Wait mode (wait for answers, wait for OK or timeout etc.)</param>
        /// <param name="error">Error description if any error occur, otherwise null</param>
        /// <param name="resultAsRawData">Option to send back data received in packet (OBS only in WaitForAnswers method, not as args!)</param>
        /// <param name="timeout">Optional parameter to override standard timeout setting.</param>
        /// <returns>Operation result</returns>
        private OperationResult SendPacketToReceiverNewStructure(byte[] data, IPEndPoint endPoint, CommandGroupEnum commandGroup, CommandWithGroupsEnum command, AnswerWaitModeEnum answerWaitMode, out string error, bool resultAsRawData = false, int timeout = 0)
        {
            error = null;
            var operationResult = new OperationResult(ErrorCodes.None);
            // The new-structure state is the group in the high byte and the command in the low
            // byte. For example, group 3 with command 7 gives 0x0307. It shares
            // _sendAndReceiveCommandLocked with the old structure.
            ushort newSendingState = (ushort)((ushort)commandGroup << 8 | (ushort)command);
            int result = 0;
            const int notLocked = 0;

            if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
            {
                result = Interlocked.CompareExchange(ref _sendAndReceiveCommandLocked, newSendingState, notLocked);                                              
                while (result != notLocked && result != newSendingState)
                {
                    lock (_sendInitializeLock)//Use this lock for synchronizing the counter. 
                    {
                        _waitForSendCounter++;

                        if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, $"Wait for send to end point {endPoint}, command {commandGroup};{command}. Counter:{_waitForSendCounter}");
                        }
                    }

                    _waitForSend.WaitOne();
                    
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Released from Wait for send to end point {endPoint}, command {commandGroup};{command}. Counter:{_waitForSendCounter}");
                    }

                    if (_stopScanPending)
                    {
                        result = -1;//to avoid reset issue in send and receive
                        error = $"Command {commandGroup}:{command} aborted!";
                        // endPoint is dereferenced here, so the stop path requires a non-null
                        // endpoint.
                        operationResult.SetError(ErrorCodes.CommandAborted, endPoint.Address, commandGroup, command, "Stop pending");
                        return operationResult;
                    }

                    result = Interlocked.CompareExchange(ref _sendAndReceiveCommandLocked, newSendingState, -1);

                    if (result == -1)
                    {
                        result = newSendingState;
                    }
                }
            }

            if (result == notLocked || result == newSendingState)
            {
                CommandInfo commandInfo = new CommandInfo(commandGroup, command, answerWaitMode, _scanSettings.NumberOfAnswersExpectedPerCommand);
                if (resultAsRawData)
                {
                    commandInfo.ResultAsRawData = true;
                }
                // The session key is the endpoint address hash shifted left 16 bits, combined with
                // the sending state. An answer is matched by where it came from and by group and
                // command, not by packet number. This also requires a non-null endPoint.
                long sessionIdAsLong = (long)endPoint.Address.GetHashCode() << 16 | newSendingState;
                if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
                {
                    _mutexAnswers.WaitOne();
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Prepare to send command {commandGroup};{command} to {(endPoint == null ? "Broadcast" : endPoint.Address.ToString())}!");
                    }

                    if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Before ADD count for command {commandGroup};{command} to {endPoint.Address}- cde Answer state: Current: {_cdeWaitAnswer.CurrentCount}! (should be 1 or above)");
                    }

                    _cdeWaitAnswer.AddCount(); //Wait until an answer is received and set expected receivers+1 for a UDR group                   
                    // For the switch to multicast, the answer comes from a different address. That
                    // address is built from the last 4 bytes of data, with the first two octets
                    // forced to the receiver prefix (10.10), so the session key follows the sender
                    // that will answer.
                    if (commandGroup == CommandGroupEnum.SYSTEM && command == CommandWithGroupsEnum.SYSTEM_COLLECTION_SOFTWARE_IP && data.Length > 8)
                    {
                        byte[] portBytes = new byte[4];
                        Array.Copy(data, data.Length - 4, portBytes, 0, 4);
                        Array.Copy(IPAddress.Parse(NetworkAddressSettings.ReceiverIpPrefix + ".0.0").GetAddressBytes(), portBytes, 2);
                        sessionIdAsLong = (long)new IPAddress(portBytes).GetHashCode() << 16 | newSendingState;//Change session id since answer will be from another endpoint
                    }
                    // A second identical command to the same address is refused rather than
                    // doubled. The count just added is signalled back so the waiting count stays
                    // balanced.
                    if (!_sentPacketsNewStructure.ContainsKey(sessionIdAsLong))
                    {
                        _sentPacketsNewStructure.Add(sessionIdAsLong, commandInfo);
                    }
                    else
                    {
                        _cdeWaitAnswer.Signal();

                        if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, $"After cancel. Signal for command {commandGroup};{command}- cde Answer state: Current: {_cdeWaitAnswer.CurrentCount}! (should be 1 or above)");
                        }

                        _mutexAnswers.ReleaseMutex();

                        if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, string.Concat("Send aborted since same command already pending to ", endPoint == null ? "Broadcast" : endPoint.Address.ToString(), "!"));
                        }
                        operationResult.SetError(ErrorCodes.CommandAborted, endPoint.Address, commandGroup, command, "Pending stop exist!");
                        return operationResult;
                    }
                    _mutexAnswers.ReleaseMutex();
                }
                else
                {
                    ReleaseWaitToSend();
                }
                // Resets the debug counter c once when timeoutForDebug is set.
                if (timeoutForDebug)
                {
                    _counter = 0;
                    timeoutForDebug = false;
                }
                if (!_communicationService.SendCommand(data, endPoint))
                {
                    error = "Could not send data!";
                    _logger.WriteLog(LogLevelEnum.Info, $"Could not send data to {endPoint}. Data length:{data.Length}.");
                    var failedReceiver = Receivers?.SingleOrDefault(o => o.IpEndPoint.Equals(endPoint));
                    if (failedReceiver != null)
                    {
                        failedReceiver.CommunicationStatusInfo.CommunicationFailureCommand = (int)command;
                    }
                    operationResult.SetError(ErrorCodes.SendDataError, endPoint);
                    // Removes the pending entry so a later identical command is not refused as a
                    // duplicate, takes back the _cdeWaitAnswer count added above and releases the
                    // lock when nothing else is pending, so the next command is not blocked.
                    if (answerWaitMode != AnswerWaitModeEnum.SentToNonConnectedUnit)
                        TakeBackFailedSend(_sentPacketsNewStructure, sessionIdAsLong);
                    return operationResult;
                }
                switch (answerWaitMode)
                {
                    case AnswerWaitModeEnum.DoNotWait:
                    case AnswerWaitModeEnum.SentToNonConnectedUnit:
                    case AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer:
                        break;
                    default:
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, $"Send successful for command {commandGroup};{command} to {(endPoint == null ? "Broadcast" : endPoint.Address.ToString())}!");
                        }
                        var useTimeout = timeout == 0 ? _timeoutForAnswer : timeout;
                        bool retry = false;
                        StatusMessageEnum messageEnum;
                        // On a timeout with the standard timeout, the global answer timeout and
                        // KeepAliveMaximumAge are each raised by 100 ms for the commands that
                        // follow, while the timeout stays below 1500 ms. For example, 1000 ms
                        // grows to 1100. A timeout given by the caller raises nothing. The command
                        // itself stays timed out: WaitForAnswers has dropped its pending packets.
                        while (true)
                        {
                            messageEnum = WaitForAnswers(useTimeout, out error, true);

                            if (command == CommandWithGroupsEnum.CONTROL_COMMANDS_STOP_MEASUREMENT)
                            {
                                _logger.WriteLog(LogLevelEnum.Info, $"Send stop. Wait for answer result: {messageEnum}; {(string.IsNullOrEmpty(error) ? "" : error)}");
                            }

                            if (messageEnum == StatusMessageEnum.Ok)
                            {
                                break;
                            }
                            else if (messageEnum == StatusMessageEnum.Timeout && (_timeoutForAnswer == useTimeout || retry))
                            {
                                if (_timeoutForAnswer < 1500)
                                {
                                    retry = true;
                                    _timeoutForAnswer += 100;
                                    Constants.KeepAliveMaximumAge += 100;
                                }
                            }
                            break;
                        }
                       
                        // An OK status can still carry an error text from a received error
                        // message. That case is downgraded to Unknown so it is not reported as
                        // success.
                        operationResult.SetErrorCode(messageEnum, (int)commandGroup, (int)command, error);//Will set ok if the message is a ok message
                        if (!string.IsNullOrEmpty(error) && messageEnum == StatusMessageEnum.Ok)//OK if error mes has been recevied!
                        {
                            messageEnum = StatusMessageEnum.Other;
                        }

                        // Only fills in an error when no received status message has already set
                        // one, so a more specific device error is not overwritten by a timeout.
                        if (messageEnum != StatusMessageEnum.Ok && operationResult.IsSuccess)//Success if timout occur but operation result not set to not ok by a subsquent error status message received
                        {
                            operationResult.SetError(messageEnum == StatusMessageEnum.Timeout ? ErrorCodes.NetworkTimeOut : ErrorCodes.DeviceMessageStatusOrderError, commandGroup, command, "");
                        }
                        break;
                }
            }
            return operationResult;
        }

        /// <summary>
        /// Takes back what a command that could not be sent registered: its pending entry and its
        /// answer count. The send lock is released when nothing else is pending, so the next
        /// command is not blocked.
        /// </summary>
        private void TakeBackFailedSend<TKey>(Dictionary<TKey, CommandInfo> sentPackets, TKey key)
        {
            _mutexAnswers.WaitOne();
            if (sentPackets.Remove(key) && _cdeWaitAnswer.CurrentCount > 1)
                _cdeWaitAnswer.Signal();
            if (sentPackets.Count == 0)
                ReleaseWaitToSend();
            _mutexAnswers.ReleaseMutex();
        }

        /// <summary>
        /// Sends the start measure command to all connected receivers, slaves first and masters last
        /// </summary>
        private ResultStatus SendStartCommandToReceivers(StartMeasureModeEnum startMode = StartMeasureModeEnum.Normal)
        {
            ResultStatus resultStatus = new ResultStatus(0, null);
            byte[] command = null;
            CommandWithGroupsEnum commandWithGroupsEnum;

            //Validate array masters, only consider antennas defining the networks #1-...
            for (int i = 0; i < _project.ReceiverList.ArrayInformation.Count; i++)
            {
                if (_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex < 0)
                {
                    if (_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex == -1)
                    {
                        resultStatus.SetError(ErrorCodesCommonEnum.GenericError, $"No master antenna is detected in array{ (_project.ReceiverList.ArrayInformation.Count > 1 ? " " + (i + 1) : "")}!");
                    }
                    else if (_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex == -2)
                    {
                        resultStatus.SetError(ErrorCodesCommonEnum.GenericError, $"Several master receivers are detected in the array{ (_project.ReceiverList.ArrayInformation.Count > 1 ? " " + (i + 1) : "")}!");
                    }
                    return resultStatus;
                }
            }

            commandWithGroupsEnum = CommandWithGroupsEnum.None;
            switch (startMode)
            {
                case StartMeasureModeEnum.Normal:
                    commandWithGroupsEnum = CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT;
                    break;
                case StartMeasureModeEnum.SingleChannel:
                    commandWithGroupsEnum = CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT_SINGLECHANNEL;
                    break;
                case StartMeasureModeEnum.SingleReceiver:
                    commandWithGroupsEnum = CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT_SINGLE_RECEIVER;
                    break;
                default:
                    resultStatus.SetError(ErrorCodesCommonEnum.GenericError, $"Start mode {startMode} is not supported!");
                    break;
            }

            if (string.IsNullOrEmpty(resultStatus.Error) && commandWithGroupsEnum != CommandWithGroupsEnum.None)
            {
                bool addedACommandToWaitFor = false;
                string error;
                // One packet is built and reused for every receiver, both slaves and masters.
                command = CreatePacketForReceiverCommandNewStructure(CommandGroupEnum.CONTROL_COMMANDS, commandWithGroupsEnum, null, true);
                for (int i = 0; resultStatus.IsSuccess && i < _project.ReceiverList.Count; i++)
                {
                    // Slaves get the command with OKOrTimeout, so they are not waited on one by
                    // one. All their answers are collected in the single WaitForAnswers call after
                    // the loop. The loop stops at the first send error.
                    if (i != _project.ReceiverList.ArrayInformation[_project.ReceiverList[i].ArrayIndex].MasterReceiverIndex)//Only send command to slave receivers
                    {
                        //Inform receiver thread that measure shall be started upon keep alive!
                        ((ReceiverInfo)_project.ReceiverList[i]).StatusObj.MeasureStartedSent = true;
                        var operationResult = SendPacketToReceiverNewStructure(command, _project.ReceiverList[i].IpEndPoint, CommandGroupEnum.CONTROL_COMMANDS, commandWithGroupsEnum, AnswerWaitModeEnum.DoNotWait, out error);//Wait for answers set to false => DoTrig shall be sent in the receiver!
                        if (operationResult.IsError)
                        {
                            resultStatus.SerialNumberOfReceiver = _project.ReceiverList[i].SerialNumberAsNumber;
                            resultStatus.SetError(operationResult.ErrorCode, $"Error when sending command {commandWithGroupsEnum} to {_project.ReceiverList[i].IpEndPoint.Address}");
                        }
                        else
                        {
                            ((ReceiverInfo)_project.ReceiverList[i]).StatusObj.MeasureStartedSent = true;//Sending SetReceiverToMeasure prior to sending DoTrigN will make the receiver send unneccesary error commands
                            addedACommandToWaitFor = true;
                        }
                    }
                }
                if (addedACommandToWaitFor)
                {
                    // _receivedAnswers is cleared only on success. After a timeout, answers
                    // already received stay in place.
                    if (WaitForAnswers(_timeoutForAnswer, out error, true) == StatusMessageEnum.Ok)
                    {
                        _receivedAnswers.Clear();
                    }
                    else
                    {
                        resultStatus.SetError(ErrorCodesCommonEnum.GenericError, $"Timeout when starting measure!");
                    }
                }
                // Masters start only after every slave has confirmed. Each master is sent with
                // AnswersNeeded and blocks until it answers or times out, so the arrays start one
                // after another.
                if (resultStatus.IsSuccess)
                {
                    //Start the masters next
                    for (int i = 0; i < _project.ReceiverList.ArrayInformation.Count; i++)
                    {
                        if (_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex >= 0 && resultStatus.IsSuccess)
                        {
                            ReceiverInfo ri = (ReceiverInfo)_project.ReceiverList[_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex];
                            ri.StatusObj.MeasureStartedSent = true;
                            var operationResult = SendPacketToReceiverNewStructure(command, ri.IpEndPoint, CommandGroupEnum.CONTROL_COMMANDS, commandWithGroupsEnum, AnswerWaitModeEnum.Wait, out error);
                            if (operationResult.IsError)
                            {
                                resultStatus.SerialNumberOfReceiver = ri.SerialNumberAsNumber;
                                resultStatus.SetError(operationResult.ErrorCode, $"Error when sending command {commandWithGroupsEnum} to {_project.ReceiverList[_project.ReceiverList.ArrayInformation[i].MasterReceiverIndex].IpEndPoint.Address}");
                                resultStatus.ErrorCode = operationResult.ErrorCode;
                            }
                            else
                            {
                                ri.StatusObj.MeasureStartedSent = true;
                                _receivedAnswers.Clear();
                            }
                        }
                    }
                }
            }
            return resultStatus;
        }
        #endregion
    }
}
