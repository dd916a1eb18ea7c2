/*
 * Turns raw packets from receivers into command answers and completed measurement traces, and runs
 * the background loops that serialize receiver commands and write finished traces.
 * ProcessAnswerNewStructure matches an answer to the pending sent-packet table by a key built from
 * the sender address and the command bytes. It lowers that entry's expected-answer count, decodes
 * the answer, queues it and signals the waiting sender, with _mutexAnswers guarding the shared
 * table, answer list and _processedAnswer field. ProcessMeasurementPacketNewStructure copies a
 * trace frame into its trace at an offset derived from the frame number and tracks received frames
 * in a bit mask. Once all frames are in, it hands the channel to ProcessCompletedTraces, which
 * queues it and wakes WriteProcessForTraces. Commands queued for ReceiverCommandProcessingTask are
 * only drained after StartReceiverCommandProcess has started that task.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using Prism.Events;
using RaptorData;
using ChannelMask = System.UInt16;

namespace ReceiverManager
{
    /// <summary>
    /// The implementation of fundamental class managing the communication between receivers and host computer.
    /// Currently UDP and TCP communication is supported.
    /// </summary>
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        #region Methods

        #region ProcessAnswerMethods

        /// <summary>
        /// Processes the answer from a receiver to the new Raptor structure
        /// </summary>
        /// <param name="fromIp">Ip adress of the command source (receiver)</param>
        /// <param name="commandGroup">The mumerical value of the command group</param>
        /// <param name="data">byte representation of the transmitted data</param>
        /// <returns>Returns answer or kind or error code if the processing fails</returns>
        private OperationResult<Answer> ProcessAnswerNewStructure(IPEndPoint fromIp, byte commandGroup,
            byte[] data)
        {
            // The result starts without a return value and keeps it that way on every path where
            // no pending command matches; only a matched answer is stored in ReturnValue at the
            // end.
            var result = new OperationResult<Answer>();

            // With no receiver list the answer cannot be handled, so the empty result is returned
            // after logging and nothing pending is touched.
            if (_project.ReceiverList == null)
            {
                _logger.WriteLog(LogLevelEnum.Error, "Cannot handle incoming answer due to that list of receivers is null!");
                return result;
            }

            // Byte 5 of the packet holds the command within its group, and together with the group
            // it forms a 16-bit packet id; for example group 0x03 and command 0x12 give 0x0312.
            var command = data[5];

            var packetId = (ushort) ((commandGroup << 8) | command);
            // The lookup key puts the hash of the sender's address above the low 16 bits of the
            // packet id, so the same command from two receivers gives two keys when their address
            // hashes differ. An answer is only matched when its packet was stored under an equal
            // key.
            var hashId = ((long) fromIp.Address.GetHashCode() << 16) | packetId;
            if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformation))
            {
                _logger.WriteLog(LogLevelEnum.Info,
                    $"Received answer from {fromIp} with command group {commandGroup:X4}, command:{command:X4}; Pending sends:{_sentPacketsNewStructure.Count}; Rec.count (this not included):{_receivedAnswers.Count}");
            }
            /*
            For commmand group set parameters, command info possibly contains information of the group command and inividual commands.
            In that case the id of the particular command is reconstructed.On of the parameter to matube descriptors is property CommandCode that is not unique.
            As a partial work around the machanism that matches the commands has been changed - full parameter descriptor name is expected.
            In case that this would not occur - the CommandCode shall again be unique.
             */
            switch (commandGroup)
            {
                // A status message answers another command: bytes 8 and 9 carry that command's
                // group and command, so the key is rebuilt from them to find the pending packet
                // the status refers to rather than the status message itself.
                case (byte) CommandGroupEnum.MESSAGE_STATUS:
                    var c1 = data[8];
                    var c2 = data[9];
                    hashId = ((long) fromIp.Address.GetHashCode() << 16) | (ushort) ((c1 << 8) | c2);
                    break;
                case (byte) CommandGroupEnum.SYSTEM:
                    break;
            }

            // The mutex guards both the pending table and the shared _processedAnswer field, so
            // the lookup, the expected-answer update and the removal of a missing packet happen as
            // one step.
            _mutexAnswers.WaitOne();
            if (_sentPacketsNewStructure.ContainsKey(hashId))
            {
                _processedAnswer = _sentPacketsNewStructure[hashId];
                // A pending entry already marked PacketMissing is removed here and its late answer
                // is discarded, leaving _processedAnswer null so the logging-only path below runs.
                if (_processedAnswer.Status == StatusMessageEnum.PacketMissing)
                {
                    _logger.WriteLog(LogLevelEnum.Error, $"Timeout:{commandGroup}.{command}");
                    _sentPacketsNewStructure.Remove(hashId);
                    _processedAnswer = null;
                }
                else
                {
                    // A command may expect several answers and only the last one is passed on;
                    // with NumberOfExpectedAnswers of 3 the first two answers only lower it to 2
                    // and 1 and then take the logging-only path.
                    var remainingAnswers = _processedAnswer.NumberOfExpectedAnswers - 1;
                    _processedAnswer.NumberOfExpectedAnswers = remainingAnswers;
                    if (remainingAnswers > 0)
                    {
                        _processedAnswer = null;
                    }
                }
            }
            else
            {
                _processedAnswer = null;
            }

            _mutexAnswers.ReleaseMutex();

            // Without a matched command nothing is returned; this branch only writes log entries
            // describing what is still pending so the stray answer can be traced.
            if (_processedAnswer == null)
            {
                try
                {
                    _mutexAnswers.WaitOne();
                    /*
                     In case of the commands without answer, the command was answered with general NAck
                     Try to find the initiated commands - just for logging!
                     */
                    if (hashId == 2)
                    {
                        var c1 = data[8];
                        var c2 = data[9];
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"A NACK for command {c1}:{c2} received with no corresponding waiting command");
                    }

                    // On an empty table FirstOrDefault yields the default key, so the following
                    // ContainsKey check decides whether a pending command really exists before it
                    // is logged.
                    var hashFirst = _sentPacketsNewStructure.FirstOrDefault(o => true).Key;
                    if (_sentPacketsNewStructure.ContainsKey(hashFirst))
                    {
                        _processedAnswer = _sentPacketsNewStructure[hashFirst];
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"First command awaited:{_processedAnswer.CommandId}");
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Command answer recieved with the wrong packet identifier. Received:{fromIp},{packetId}; Expected commands:{string.Join(", ", _sentPacketsNewStructure.Select(o => o.Value.CommandId).ToList())}");
                    }
                    else if (_sentPackets.Count > 0)
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Command answer recieved from {fromIp}, command id:{packetId}; No waiting packets");
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"First packet waiting for answer: {hashFirst:X4}");
                    }
                    else if (_sentPacketsNewStructure.Count > 0)
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Command answer recieved from {fromIp}, command id:{packetId}; Sent packet info:{string.Join(",", _sentPacketsNewStructure.Select(o => $"key:{o.Key}; val:{o.Value}"))}");
                    }
                }
                catch { }

                _mutexAnswers.ReleaseMutex();
            }
            else
            {
                // The matched answer keeps the raw packet, its group, the packet id and the
                // sender's endpoint before it is decoded.
                var result1 = new Answer(commandGroup, packetId, data)
                {
                    IpEndPoint = fromIp
                };

                // A status answer takes the group and id of the command it acknowledges from the
                // pending entry, and its status byte is mapped: ACK becomes Ok, the wrong-data and
                // out-of-range NAcks become InvalidValue, and any other code, known or not,
                // becomes NotAcknowledged.
                if (commandGroup == (byte) CommandGroupEnum.MESSAGE_STATUS)
                {
                    result1.CommandGroup = (byte) _processedAnswer.CommandGroup;
                    result1.CommandID = _processedAnswer.CommandId;
                    result1.Status = command switch
                    {
                        (byte) HostSystemCommandConstants.ACK => StatusMessageEnum.Ok,
                        (byte) HostSystemCommandConstants.NAckCommandContainsWrongData => StatusMessageEnum
                            .InvalidValue,
                        (byte) HostSystemCommandConstants.NAckCommandNotApplicable => StatusMessageEnum
                            .NotAcknowledged,
                        (byte) HostSystemCommandConstants.NAckCommandUnknownCommand => StatusMessageEnum
                            .NotAcknowledged,
                        (byte) HostSystemCommandConstants.NAckParametersOutOfRange => StatusMessageEnum
                            .InvalidValue,
                        _ => StatusMessageEnum.NotAcknowledged
                    };

                    _logger.WriteLog(LogLevelEnum.Info,
                        $"Message status from {fromIp} for {result1.CommandGroup:X4} - {result1.CommandID:X4} failed with status {command:X4}. Rec.answed count:{_receivedAnswers.Count}!");
                }
                else
                {
                    // Other answers get their parameter values decoded with help of the pending
                    // entry; if the sender is a detected receiver, system answers can then update
                    // that receiver's info.
                    GetParameterValuesFromResponseNewStructure(result1, _processedAnswer, data);
                    if (_detectedReceivers.TryGetValue(fromIp.Address, out var iReceiver1))
                    {
                        if (result1.CommandGroup == (byte) CommandGroupEnum.SYSTEM)
                        {
                            // The answer carries the command byte; with its group it gives the
                            // command with groups value.
                            var cid = (CommandWithGroupsEnum) ((uint)(result1.CommandGroup << 8) | (result1.CommandID & 0xFF));

                            // Only the startup-status and read-parameters system commands change
                            // the receiver info; any other system answer passes through unchanged.
                            switch (cid)
                            {
                                case CommandWithGroupsEnum.SYSTEM_STARTUP_STATUS:
                                {
                                    AssignReceiverStartupStatus(iReceiver1, result1.AnswerParameters,
                                        out var _);
                                    break;
                                }
                                case CommandWithGroupsEnum.SYSTEM_READ_PARAMETERS:
                                {
                                    AssignReceiverPropertiesNewStructure(iReceiver1, result1.AnswerParameters);
                                    break;
                                }
                            }
                        }
                    }
                }

                // The second critical section queues the answer, removes the pending entry and
                // signals the waiter in that order, so a sender that resumes after the signal
                // already finds its answer in _receivedAnswers.
                _mutexAnswers.WaitOne();
                if (_processedAnswer.Status != StatusMessageEnum.PacketMissing)
                {
                    if ((_processedAnswer.AnswerMode == AnswerWaitModeEnum.Wait) ||
                        (_processedAnswer.AnswerMode == AnswerWaitModeEnum.Wait))
                    {
                        // Only answers whose command waits for them are queued; answers of
                        // commands sent in other wait modes are not added to the received-answer
                        // queue.
                        _receivedAnswers.Add(result1);
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                        {
                            _logger.WriteLog(LogLevelEnum.Info,
                                $"Added answer to received answer queue from {fromIp} with command group {commandGroup:X4}, command:{command:X4}; Pending sends:{_sentPacketsNewStructure.Count}; Rec.count (this included):{_receivedAnswers.Count}");
                        }
                    }
                }

                // The entry is removed whether or not its answer was queued, so a duplicate answer
                // arriving later finds no match and is only logged.
                _sentPacketsNewStructure.Remove(hashId);
                if (_logger.ShallLog(DebugLoggingLevelsEnum.SentPacketInformation))
                {
                    _logger.WriteLog(LogLevelEnum.Info,
                        $"Removed sent packets for {fromIp}. Send packets count:{_sentPacketsNewStructure.Count}");
                }

                // The wait counter is only signalled while it is above zero, and a packet marked
                // missing never signals it.
                if (_cdeWaitAnswer.CurrentCount > 0)
                {
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Before SIGNAL - cde Answer state: Current: {_cdeWaitAnswer.CurrentCount}!");
                    }

                    if (_processedAnswer.Status != StatusMessageEnum.PacketMissing)
                    {
                        _cdeWaitAnswer.Signal();
                    }

                    /* Set ignore mode! */
                    if ((_processedAnswer.AnswerMode == AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer) &&
                        (_cdeWaitAnswer.CurrentCount == 1))
                    {
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformation))
                        {
                            _logger.WriteLog(LogLevelEnum.Info,
                                $"Before RESET with do not wait and ignore answer - cde Answer state: Current: {_cdeWaitAnswer.CurrentCount}!");
                        }

                        // When a command that ignores its answer leaves the counter at 1, the
                        // counter is reset instead of waiting for it, and any senders held back by
                        // the synchronization lock are released through ReleaseWaitToSend.
                        _cdeWaitAnswer.Reset();

                        /* Release wait for send mechanism if used!!!*/
                        ReleaseWaitToSend();
                    }
                }
                else
                {
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            "Answer received, but cdwAnswer count is 0! Nothing to release");
                    }
                }

                _mutexAnswers.ReleaseMutex();

                // The decoded answer is returned to the caller in addition to being queued for a
                // waiting sender.
                result.ReturnValue = result1;
            }

            return result;
        }

        #endregion //end of ProcessAnswerMethods

        #region ProcessMeasurementPackets

        /// <summary>
        /// Processes the received trace and converts it to the project specific format
        /// It serves for all types of communication and structures
        /// </summary>
        /// <param name="address">ip address of source (the receiver)</param>
        /// <param name="data">trace data in byte array representation</param>
        private void ProcessMeasurementPacketNewStructure(IPAddress address, byte[] data)
        {
            ReceiverInfo receiver;

            // Byte 13 holds the receiver's own channel index; GetChannelIndex maps it to the
            // project channel used below.
            var channelIndexSource =
                data[13];

            // With trace collection turned off every measurement packet is dropped before any
            // receiver lookup.
            if (!Project.CollectTraces)
            {
                // we are ignoring all traces messages
                return;
            }

            ChannelData channel;
            if (_detectedReceivers.ContainsKey(address))
            {
                receiver = _detectedReceivers[address];
                channel = _project.GetChannelDataInternal(receiver.GetChannelIndex(channelIndexSource));
                // After the measure has stopped a packet is still accepted while its channel is
                // pulse-triggered or still waits for its last traces; otherwise the receiver is
                // flagged TrigCancelled and the packet dropped.
                if (!_project.ProjectStatus.MeasureOngoing &&
                    ((channel == null) || !channel.PulseTriggered) &&
                    ((channel == null) || (channel.StopPendingUntilLastTrace == 0)))
                {
                    receiver.TrigCancelled = true;
                    return;
                }
            }
            else
            {
                // Packets from addresses not in _detectedReceivers are ignored.
                return;
            }

            // The acceptance test is repeated here, now also requiring a known channel, so a null
            // channel never reaches the frame handling.
            if ((receiver != null) && (channel != null) &&
                (_project.ProjectStatus.MeasureOngoing || channel.PulseTriggered ||
                 (channel.StopPendingUntilLastTrace > 0)))
            {
                // Bytes 8 to 11 hold the trace sequence number. The sequence, frame, length and
                // index fields of the shared _processTraceData are set again for each accepted
                // packet before use. Every sequence number divisible by 30 (0, 30, 60 and so on)
                // moves LastKeepAliveReceived forward to now.
                _processTraceData.traceSequenceNumber = ByteOrderManager.ToUint32(data, 8);
                if ((_processTraceData.traceSequenceNumber % 30) == 0)
                {
                    if (receiver.Status.LastKeepAliveReceived < DateTime.Now)
                    {
                        receiver.Status.LastKeepAliveReceived = DateTime.Now;
                    }
                }

                // Byte 12 is the frame number within the trace, counted from 1; it selects both
                // the mask bit and the sample offset below.
                _processTraceData.frameNumberFromPacket = data[12];

                TraceData trace;
                // With the battery-level packet layout the trace is taken from the trace handler
                // service, otherwise from the channel's trace under reception; both look it up by
                // the sequence number.
                if (_tracePacketStructureWithBatteryLevel)
                {
                    trace = _traceHandlerService.GetTraceDataForReceivedData(
                        channel.ChannelIndexInternal,
                        _processTraceData.traceSequenceNumber);
                }
                else
                {
                    trace = channel.GetTraceDataCurrentlyReceived(_processTraceData.traceSequenceNumber);
                }

                // A missing trace, or one whose sample count differs from the channel setting,
                // cannot take the samples, so the frame is dropped.
                if ((trace == null) || (trace.NumberOfSamples != channel.Samples))
                {
                    return;
                }

                // A fresh trace, one with TraceNumber 0, is stamped with the sequence number; the
                // battery layout keeps it in SequenceNumber, since there TraceNumber is read from
                // packet bytes 34 to 37 further down.
                if (trace.TraceNumber == 0)
                {
                    if (_tracePacketStructureWithBatteryLevel)
                    {
                        trace.SequenceNumber = _processTraceData.traceSequenceNumber;
                    }
                    else
                    {
                        trace.TraceNumber = _processTraceData.traceSequenceNumber;
                    }
                }

                // The frame's bit is ORed into a copy of the received-frames mask: frame 1 sets
                // 0x0001 and frame 3 sets 0x0004. The copy is only stored back after the range
                // checks pass, so a rejected frame leaves the trace's mask unchanged.
                ChannelMask orgMask = trace.ReceivedFrames;
                orgMask |= (ChannelMask) (1 << (_processTraceData.frameNumberFromPacket - 1));

                // Frame 1 carries the trace info block after the 8-byte header, so its samples
                // start after both, its byte count is the length field at byte 6 minus the info
                // length, and it fills the trace from sample 0.
                if (_processTraceData.frameNumberFromPacket == 1)
                {
                    _processTraceData.dataLength = ByteOrderManager.ToUshort(data, 6) -
                                               ReceiverManagerConstants.LengthOfTraceInfoFirstFrame;
                    // the header info (UDP) and trace additional info are put out of samples count
                    _processTraceData.startIndexForTraceData =
                        8 +
                        ReceiverManagerConstants.LengthOfTraceInfoFirstFrame;
                    _processTraceData.destIndex = 0;

                    // Trace metadata is only read from the master receiver of the array and only
                    // from its selected internal channel; a setting of 255 falls back to channel
                    // 0.
                    if ((_project.ReceiverList.ArrayInformation[receiver.ArrayIndex].MasterReceiverIndex >= 0) &&
                        (_project.ReceiverList[_project.ReceiverList.ArrayInformation[receiver.ArrayIndex].MasterReceiverIndex] == receiver))
                    {
                        if (channelIndexSource == (receiver.InternalChannelSetting != 255 ? receiver.InternalChannelSetting : 0))
                        {
                            // Bytes 14 to 17 hold the wheel position, which also becomes the
                            // project's current tick unless NoWheelPosFromTrace is set.
                            if (!NoWheelPosFromTrace)
                            {
                                trace.WheelPosition = ByteOrderManager.ToUint32(data, 14);
                                _project.ProjectStatus.CurrentTickPosition = (int) trace.WheelPosition;
                            }

                            // With a time trigger the current trace position is the channel's last
                            // trace count plus one instead of the packet's sequence number.
                            if (_project.TriggerSourceType != TriggerSourceEnum.Time)
                            {
                                _project.ProjectStatus.CurrentTracePosition = (int) _processTraceData.traceSequenceNumber;
                            }
                            else
                            {
                                _project.ProjectStatus.CurrentTracePosition =
                                    channel.LastTracesNumber + 1;
                            }

                            // In the battery layout bytes 34 to 37 hold the trace number; when
                            // that number is divisible by 100, bytes 38 to 41 give the total
                            // voltage written with it.
                            if (_tracePacketStructureWithBatteryLevel)
                            {
                                trace.TraceNumber = ByteOrderManager.ToUint32(data, 34);
                                if (trace.TraceNumber % 100 == 0)
                                {
                                    var totalVoltage = ByteOrderManager.ToUint32(data, 38);
                                    _project.WriteTraceAndBatteryLevel(receiver, trace.TraceNumber, totalVoltage);
                                }
                            }

                            // Bytes 18 to 33 carry the stacks used and the GPS week, milliseconds
                            // in the week, ticks in the current second and ticks per second.
                            _project.ProjectStatus.StacksUsed = ByteOrderManager.ToUshort(data, 18);
                            trace.GpsWeekNumber = ByteOrderManager.ToUshort(data, 20);
                            trace.GpsWeekTimeInMilliseconds = ByteOrderManager.ToUint32(data, 22);
                            trace.GpsTicksWithinCurrentSecond = ByteOrderManager.ToUint32(data, 26);
                            trace.GpsTicksPerSecond = ByteOrderManager.ToUint32(data, 30);
                            if (WriteTraceAndWheelTicks)
                            {
                                _project.WriteTraceAndWheelTicks(trace.TraceNumber, trace.WheelPosition);
                            }
                        }
                    }
                }
                else
                {
                    // Later frames have no info block: their samples start at byte 14, and the
                    // length field minus 6 gives their byte count.
                    _processTraceData.dataLength = ByteOrderManager.ToUshort(data, 6) -
                                               6;
                    // the header info (UDP) is put out of samples count
                    _processTraceData.startIndexForTraceData =
                        14;
                    // The destination sample index is ((n - 1) * 1462 - (L + 6 * (n - 2))) /
                    // bytePerSample for frame n, with L the first-frame info length; frame 2 gives
                    // (1462 - L) / bytePerSample and frame 3 gives (2924 - L - 6) / bytePerSample.
                    _processTraceData.destIndex = ((_processTraceData.frameNumberFromPacket - 1) *
                                              1462 -
                                              (ReceiverManagerConstants.LengthOfTraceInfoFirstFrame +
                                               (6 *
                                                (_processTraceData.frameNumberFromPacket - 2)))) /
                                              _processTraceData.bytePerSample;
                }

                // Both ranges are checked before copying: the source bytes must lie within the
                // packet, and the destination, counted in samples of BitMode / 8 bytes (2 bytes
                // for BitMode 16), must fit within the trace; a failing frame is logged and
                // dropped.
                if ((_processTraceData.dataLength < 0) ||
                    (_processTraceData.startIndexForTraceData + _processTraceData.dataLength > data.Length))
                {
                    _logger.WriteLog(LogLevelEnum.Error,
                        $"Trace insert sample error. Start index:{_processTraceData.startIndexForTraceData}; length:{_processTraceData.dataLength}; length of data:{data.Length}");
                    return;
                }
                else
                {
                    var bytePerSamples = _project.BitMode / 8;
                    if ((_processTraceData.destIndex < 0) ||
                        (_processTraceData.destIndex + _processTraceData.dataLength / bytePerSamples > trace.NumberOfSamples))
                    {
                        _logger.WriteLog(LogLevelEnum.Error,
                            $"Trace destination insert error. Destination index:{_processTraceData.destIndex}; length:{_processTraceData.dataLength / bytePerSamples}; length of trace:{trace.NumberOfSamples}");
                        return;
                    }
                }

                trace.InsertSamples(data, _processTraceData.startIndexForTraceData,
                    _processTraceData.dataLength, _processTraceData.destIndex);
                // HasAllDataPacketsBeenReceived judges the updated mask; only a complete trace is
                // converted to signed format, so a partial trace keeps its raw samples.
                if (_project.HasAllDataPacketsBeenReceived(orgMask))
                {
                    #region DeBugSaving

                    trace.ChannelIndex = channel.ChannelIndexInternal;
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Trace complete. Channel index:{trace.ChannelIndex}; Channel ID:{channel.ID}, trace {trace.TraceNumber}. Trace handler used:{_tracePacketStructureWithBatteryLevel}");
                    }

                    #endregion

                    trace.ConvertDataToSignedFormat();
                    trace.ReceivedFrames = orgMask;

                    // Battery-layout traces that are not pulse-triggered go to the trace handler
                    // service, and the channel is then queued for writing; the remaining traces
                    // take the channel path below.
                    if (_tracePacketStructureWithBatteryLevel && !channel.PulseTriggered)
                    {
                        // trace converted, added to queue
                        _traceHandlerService.TraceReceived(trace, 0);
                        ProcessCompletedTraces(channel);
                        return;
                    }

                    #region NonBatteryTraceStructure

                    // AddTrace lets go of the trace being received, so the completed trace is
                    // queued for writing in the same step.
                    if (channel.TraceBeingReceived != null)
                    {
                        // The third argument is true only when the project's trigger source is
                        // time.
                        channel.AddTrace(channel.TraceBeingReceived, true,
                            Project.TriggerSourceType == TriggerSourceEnum.Time);
                        ProcessCompletedTraces(channel);
                    }

                    #endregion
                }
                else
                {
                    // An incomplete trace only records the new frame's bit and waits for the
                    // remaining frames.
                    trace.ReceivedFrames = orgMask;
                }
            }
        }

        /// <summary>
        /// Adds a trace to the queue of tracec to ve saved
        /// </summary>
        /// <param name="channelData">Channel of logging</param>
        private void ProcessCompletedTraces(ChannelData channelData)
        {
            // Channels are only queued while measuring or while waiting for last traces. The queue
            // is keyed by internal channel index, so a channel already waiting is not added twice,
            // yet the writer is woken either way.
            if (_project.ProjectStatus.MeasureOngoing || channelData.StopPendingUntilLastTrace > 0)
            {
                lock (_lockWriteTraceQueue)
                {
                    if (!_writeTraceQueue.ContainsKey((int) channelData.ChannelIndexInternal))
                    {
                        _writeTraceQueue.Add((int) channelData.ChannelIndexInternal, channelData);
                    }
                }
                _waitTraceQueueWriter.Set();
            }
        }

        #endregion // end of Process measurement packets

        #region ReceiverCommandProcess

        /// <summary>
        /// The internal process that is serving as a synchronization queue for a groups of commands that are sent to receiver
        /// </summary>
        /// <param name="cancellationToken">The task cancellation token</param>
        private void ReceiverCommandProcessingTask(CancellationToken cancellationToken)
        {
            // The last dequeued entry is kept across passes so its all-done callback can be
            // checked after it has been dispatched.
            var receiverInfo = (ReceiverCommandInfo) null;
            while (!cancellationToken.IsCancellationRequested)
            {
                // The task blocks on _receiverSignalObject only while the queue is empty; after a
                // wake it re-checks the token, and continue returns to the loop condition so
                // cancellation ends the task.
                if (_receiverCommandQueue.Count == 0)
                {
                    _receiverSignalObject.WaitOne();
                }

                if (cancellationToken.IsCancellationRequested)
                {
                    continue;
                }

                // The oldest entry is taken under _receiverCommandLock; finding the queue empty
                // after a wake sends the loop back to waiting.
                lock (_receiverCommandLock)
                {
                    if (_receiverCommandQueue.Count > 0)
                    {
                        receiverInfo = _receiverCommandQueue[0];
                        _receiverCommandQueue.RemoveAt(0);
                    }
                    else
                    {
                        continue;
                    }
                }

                if (!cancellationToken.IsCancellationRequested)
                {
                    if (receiverInfo.Receiver != null)
                    {
                        // Only the start-measurement command is logged with its target address and
                        // parameters.
                        if (receiverInfo.Command == CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT)
                        {
                            _logger.WriteLog(LogLevelEnum.Info,
                                $"Sending {receiverInfo.Command} to {receiverInfo.Receiver.IpEndPoint.Address}. Parameters:{(receiverInfo.Parameters == null ? "none" : string.Join(",", receiverInfo.Parameters))}");
                        }

                        // Commands run one at a time and each waits for its answer: a raw payload
                        // goes through PerformCommand and its result is handed to
                        // CallbackWhenCommandCompleted, otherwise the command is sent bare or with
                        // its parameter list.
                        if (receiverInfo.Payload != null)
                        {
                            var result =
                                PerformCommand(receiverInfo.Receiver, receiverInfo.CommandGroup,
                                    receiverInfo.Command, AnswerWaitModeEnum.Wait,
                                    receiverInfo.Payload);
                            receiverInfo.CallbackWhenCommandCompleted?.Invoke(result);
                        }
                        else if (receiverInfo.Parameters == null)
                        {
                            PerformCommand(receiverInfo.Receiver, receiverInfo.CommandGroup, receiverInfo.Command,
                                AnswerWaitModeEnum.Wait);
                        }
                        else
                        {
                            PerformCommandWithParameters(receiverInfo.Receiver, receiverInfo.CommandGroup,
                                receiverInfo.Command, receiverInfo.Parameters,
                                AnswerWaitModeEnum.Wait);
                        }
                    }
                }
                else
                {
                    _receiverCommandQueue.Clear();
                }

                // Once the queue has drained, the all-done callback of the last dequeued entry
                // runs, so a batch of commands can report after its final command.
                if ((_receiverCommandQueue.Count == 0) && (receiverInfo.CallbackWhenAllCommandsCompleted != null))
                {
                    receiverInfo.CallbackWhenAllCommandsCompleted();
                }
            }
        }

        #endregion //end of ReceiverCommandProcess

        #region HelperMethods

        /// <summary>
        /// Saves the data of the trace in Json format
        /// </summary>
        /// <param name="channel">The channel information</param>
        private void SaveTraceData(IChannelData channel)
        {
            try
            {
                // The channel's last received trace is written to the log as JSON between marker
                // lines, together with its samples and receiver; a null channel, receiver or trace
                // writes nothing, and any exception is caught without logging.
                if ((channel != null) && (channel.Receiver != null) && (channel.LastReceivedTrace != null))
                {
                    var samplesByte = channel.LastReceivedTrace.Samples16Array.ToArray();
                    var sr = JsonSerializer.Serialize(
                        new TraceDebugInfo(channel, samplesByte, channel.Receiver),
                        new JsonSerializerOptions { });
                    _logger.WriteLog(LogLevelEnum.Info, "> > > > > > > > > > > > > > > >");
                    _logger.WriteLog(LogLevelEnum.Info, sr);
                    _logger.WriteLog(LogLevelEnum.Info, "> > > > > > > > > > > > > > > >");
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Starts the synchronization process for a group of commands that shall be synchronized
        /// Currently usded for command setting all parameters at once - calibration, masking
        /// </summary>
        private void StartReceiverCommandProcess()
        {
            // The token source also marks the task as started, so repeated calls start only one
            // processing task.
            if (_receiverCommandProcessCancellationTokenSource == null)
            {
                _receiverCommandProcessCancellationTokenSource = new CancellationTokenSource();
                Task.Run(() => { ReceiverCommandProcessingTask(_receiverCommandProcessCancellationTokenSource.Token); }
                );
            }
        }

        /// <summary>
        /// Global trace saving process - currently not used
        /// </summary>
        private void WriteProcessForTraceAndBatteryLevels()
        {
        }

        /// <summary>
        /// Global trace saving process - for masurement procesing with average, stacking and multiple buffers
        /// </summary>
        /// <param name="token">Cancellation token for canceling the task</param>
        private void WriteProcessForTraces(CancellationToken token)
        {
            ChannelData channelDataToProcess = null;

            // The writer runs until _shallQuit is set; while the queue is empty it sleeps on
            // _waitTraceQueueWriter, and it returns early only when cancellation is seen during
            // such a wait.
            while (!_shallQuit)
            {
                while (_writeTraceQueue.Count == 0)
                {
                    if (token.IsCancellationRequested)
                    {
                        return;
                    }

                    _waitTraceQueueWriter.WaitOne();
                }

                lock (_lockWriteTraceQueue)
                {
                    // One channel is taken per pass under the queue lock; a null value clears the
                    // queue so the loop goes back to waiting.
                    channelDataToProcess = _writeTraceQueue.FirstOrDefault().Value;
                    if (channelDataToProcess == null)
                    {
                        _writeTraceQueue.Clear();
                    }
                    else
                    {
                        _writeTraceQueue.Remove((int) channelDataToProcess.ChannelIndexInternal);
                    }
                }

                try
                {
                    // In virtual mode channels are still dequeued, but their traces are not
                    // written.
                    if (!((_measureSettingsToUse != null) && _measureSettingsToUse.VirtualMode))
                    {
                        // in case that the project is already saved into DB - reset for newly added traces shall be done
                        if (!_shallQuit && (channelDataToProcess != null))
                        {
                            // Only traces not yet written to persistent storage are passed on,
                            // together with the channel's array index and internal channel index.
                            var tracesForProjectStorage =
                                channelDataToProcess.GetTracesNotWrittenToPersistentStorage();


                            if (tracesForProjectStorage != null)
                            {
                                // When WriteData reports the last trace, written or failed, and
                                // all traces have been written, MeasureCompletedAsync is waited
                                // for on this writer thread, so no other channel is written until
                                // it finishes.
                                var writeResult = _project.WriteData(channelDataToProcess.ArrayIndex,
                                    tracesForProjectStorage, (int) channelDataToProcess.ChannelIndexInternal);
                                // The last trace of a stopped measure is written: close the swath.
                                if ((writeResult == WriteTraceResultEnum.LastTrace || writeResult == WriteTraceResultEnum.FailedAndLastTrace) && _project.HasAllTracesBeenWritten)
                                {
                                    MeasureCompletedAsync().Wait();
                                }
                            }

                            if (token.IsCancellationRequested)
                            {
                                // dispose traces if cancelation is requested
                                channelDataToProcess.WriteTraces(null);
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A failure is logged for the channel being processed and the loop goes on
                    // with the next queued channel.
                    _logger.WriteLog(LogLevelEnum.Error,
                        $"Error during processing traces:{e.Message} for channel {channelDataToProcess.ChannelIndexInternal}", e);
                }
            }
        }

        /// <summary>
        /// Releases the locks for the synchronization feature - receiver waits with the command answers until all commands been received
        /// It is allowed to send any other command upon this trigger
        /// </summary>
        private void ReleaseWaitToSend()
        {
            // The send lock flag is cleared first and its old value kept for the log. Then, under
            // _sendInitializeLock, each counted waiting sender is released in turn: the flag
            // becomes -1 if it is still 0, the counter drops by one and _waitForSend is set; a
            // counter of 2 runs the loop twice.
            var previousLockState = Interlocked.Exchange(ref _sendAndReceiveCommandLocked, 0);
            lock (_sendInitializeLock)
                while (_waitForSendCounter > 0)
                {
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Release wait for send process - send command lock: {previousLockState}!");
                    }

                    previousLockState = Interlocked.CompareExchange(ref _sendAndReceiveCommandLocked, -1,
                        0);
                    --_waitForSendCounter;
                    _waitForSend.Set();
                }
        }

        /// <summary>
        /// Sends the settings in the receiver
        /// </summary>
        /// <param name="ri">receiver info</param>
        /// <param name="waitMode">Optional parameter for synchronization</param>
        /// <returns>Returns the reault of the operation. Ok or kind of error will be returned</returns>
        private ResultStatus SaveSettingsInReceiver(IReceiverInfo ri,
            AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait)
        {
            // The save-to-flash system command is sent in the given wait mode; only when that mode
            // expects an answer and is Wait is the tail of _receivedAnswers fetched with
            // GetTail(true) and its value ignored, and the send result is returned.
            var result =
                CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.SYSTEM,
                    CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH, waitMode);
            if (DoesWaitModeExpectAnswer(waitMode))
            {
                if (waitMode == AnswerWaitModeEnum.Wait)
                {
                    _ = _receivedAnswers.GetTail(true);
                }
            }

            return result;
        }

        /// <summary>
        /// Saves the setting sin the receiver
        /// </summary>
        /// <param name="ri">Receiver info</param>
        /// <returns>Returns result of the sending of the command</returns>
        private ResultStatus SaveSettingsInReceiverOldStructure(IReceiverInfo ri)
        {
            // The old-structure variant sends CommandEnum.Save in Wait mode and then fetches and
            // ignores the tail answer whatever the send result was.
            var result = CreateAndSendPacketForReceiver(ri, CommandEnum.Save,
                AnswerWaitModeEnum.Wait);
            _ = _receivedAnswers.GetTail(true);

            return result;
        }
        #endregion
        #endregion

    }
}
