/*
 * Pushes configuration and control commands to receivers and mirrors each accepted value into the
 * receiver's `IReceiverInfo` model. Most setters encode the value big-endian and send it with
 * `CreateAndSendPacketForReceiverNewStructure`; the clock-chip setters use the older
 * `CreateAndSendPacketForReceiver` with a `CommandEnum`. The methods share the `_receivedAnswers`
 * queue. Single-receiver setters that wait read the newest answer with `GetTail`. Methods that
 * send to many receivers without waiting instead call `WaitForAnswers` once at the end and then
 * clear the queue, so earlier replies are not read as the answer to a later command. Stopping a
 * measurement works per array: the master receiver goes first, then the rest, with retries for
 * some failures.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

using RaptorData;

using QuadaLor.Core;
using QuadaLor.Core.NET;

/// <summary>
/// This namespace contains the necessary functionality to manage QuadaLorRaptor receivers and array units.
/// </summary>
namespace ReceiverManager
{
    /// <summary>
    /// Handles sending of commands to receivers and controls the flow of measurement.
    /// </summary>
    public partial class ReceiverManager: IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        /// <summary>
        /// Sends the sync-control flag (1 to enable array shooting, 0 to disable) to every project
        /// receiver without waiting for each reply. The loop condition stops at the first failed
        /// send, and that receiver's serial number is recorded. A single `WaitForAnswers` then
        /// collects all replies. On timeout the `ErrorAssigningAutostacks` code is set even if
        /// every send succeeded.
        /// </summary>
        private ResultStatus SetShootingModeForReceivers(bool enableArrayShootingMode)
        {
            var result = new ResultStatus();

            // The payload is encoded once and reused for every receiver.
            var parameters = QuadaLor.Core.ByteOrderManager.ToBigEndian(enableArrayShootingMode ? 1 : 0);
            for(int i = 0; result.IsSuccess && i < _project.ReceiverList.Count; i++)
            {
                result = CreateAndSendPacketForReceiverNewStructure(_project.ReceiverList[i], CommandGroupEnum.TRIG_SETTINGS, CommandWithGroupsEnum.TRIG_SETTINGS_SYNC_CONTROL, AnswerWaitModeEnum.DoNotWait, parameters, false);
                if (result.IsError)
                {
                    result.SerialNumberOfReceiver = _project.ReceiverList[i].SerialNumberAsNumber;
                    result.SetError(result.ErrorCode, string.Format(MessageStringResource.Error_SendingCommandError_String, CommandWithGroupsEnum.TRIG_SETTINGS_SYNC_CONTROL, _project.ReceiverList[i].IpEndPoint.Address));
                }
            }

            if (WaitForAnswers(_timeoutForAnswer, out string error, true) == StatusMessageEnum.Ok)
            {
                // Clearing the queue here keeps these replies from reaching a later `GetTail`.
                _receivedAnswers.Clear();
            }
            else
            {
                result.SetError((int)ErrorCodes.ErrorAssigningAutostacks, MessageStringResource.TimeoutWhen_Text + " " + MessageStringResource.preparingReceiversForAutoDetection_Text + "!");
            }

            return result;
        }

        /// <summary>
        /// Sends the shooting channel and waits for the reply. Only after `WaitForAnswers` returns
        /// Ok are the internal channels switched and the model updated. On timeout neither happens
        /// and the error is set.
        /// </summary>
        private ResultStatus SetShootingChannelForSingleReceiver(IReceiverInfo receiver, byte channel, bool updateChannelConfig = false)
        {
            ResultStatus result;

            byte[] channelData = QuadaLor.Core.ByteOrderManager.ToBigEndian((UInt32)channel);
            result = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.TRIG_SETTINGS, CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL, AnswerWaitModeEnum.Wait, channelData, false);

            if (WaitForAnswers(_timeoutForAnswer, out string error, false) == StatusMessageEnum.Ok)
            {
                _receivedAnswers.Clear();
                // The internal channel setting is the inverse of the shooting channel. Channel 0
                // gives setting 1, and any other channel (for example 2) gives setting 0.
                // `SetInternalChannels` only sends a command when that setting actually changes.
                SetInternalChannels(receiver, (byte)((channel == 0) ? 1 : 0));
                receiver.ShootingChannel = channel;

                // Channel data is rebuilt only when the caller asks for it and no firmware upgrade
                // is running on this receiver.
                if (updateChannelConfig && receiver.FirmwareUpgradeOngoing == false)
                {
                    _project.CreateOrUpdateChannelDataForReceivers(false, false);
                }
            }
            else
            {
                result.SetError((int)ErrorCodes.ErrorAssigningAutostacks, MessageStringResource.TimeoutWhen_Text + " " + MessageStringResource.preparingReceiversForAutoDetection_Text + "!");
            }

            return result;
        }

        /// <summary>
        /// Runs, samples and stacks are applied in that order. Their results are discarded, so a
        /// failure in one does not prevent the next.
        /// </summary>
        private void SetPredefinedCalibrationValues(IReceiverInfo receiver, uint runs, uint samples, uint stacks)
        {
            SetRuns(receiver, runs);
            SetSamples(receiver, samples);
            SetStacks(receiver, stacks);
        }

        /// <summary>
        /// The `Runs` property doubles as the validator. The value is assigned as a ushort and read
        /// back, and any difference aborts before a packet is sent. For example, 70000 is truncated
        /// to 4464 by the cast and is rejected. Because the value is written before sending, it
        /// stays in the model even if the command then fails.
        /// </summary>
        private ResultStatus SetRuns(IReceiverInfo receiver, uint runs)
        {
            ResultStatus result = new ResultStatus();
            byte[] dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian(runs);

            // Configure measure settings
            receiver.Runs = (ushort)runs;
            if (receiver.Runs != runs)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, string.Format("Cannot set runs! Must be between 2 and 256 and an even number! Runs to set:{0}\n", runs));
                return result;
            }

            result = PerformCommand(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS, AnswerWaitModeEnum.WaitAndIgnoreAnswer, dataToSend);

            if (result.IsSuccess)
            {
                receiver.Runs = (ushort)runs;
            }

            return result;
        }

        /// <summary>
        /// Sends the transmission sample count. Only in plain `Wait` mode is the reply checked: its
        /// first parameter must equal the requested count, otherwise an error carrying that
        /// returned code is set. `SamplesToUse` is updated whenever the send succeeded, including
        /// after a mismatch. It is stored as UInt16, so values above 65535 wrap.
        /// </summary>
        private ResultStatus SetSamples(IReceiverInfo ri, UInt32 samples, AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait)
        {
            byte[] dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian(samples);
            var result = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, waitMode, dataToSend, false);

            if (result.IsSuccess == true)
            {
                if (DoesWaitModeExpectAnswer(waitMode) && waitMode == AnswerWaitModeEnum.Wait)
                {
                    Answer answer = _receivedAnswers.GetTail();

                    if (answer.AnswerParameters[0] != samples)
                    {
                        result.SetError((int)ErrorCodes.ErrorUnSuccessfulSamplesCall, "Unsuccessful call to set samples. It returned code " + answer.AnswerParameters[0].ToString());
                    }
                }

                ri.SamplesToUse = (UInt16)samples;
            }

            return result;
        }

        /// <summary>
        /// The reply is awaited but its content is ignored. The model is changed only when the send
        /// succeeded.
        /// </summary>
        private ResultStatus SetDelayAdjustment(IReceiverInfo receiver, UInt32 delayAdjustment)
        {
            var dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian(delayAdjustment);
            var result = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION, AnswerWaitModeEnum.WaitAndIgnoreAnswer, dataToSend, false);

            if (result.IsSuccess)
            {
                receiver.DelayAdjustment = delayAdjustment;
            }

            return result;
        }

        /// <summary>
        /// The payload is two 32-bit words, a zero followed by the clipped-sample count.
        /// </summary>
        private ResultStatus SetClippedSamples(IReceiverInfo receiver, uint clippedSamples)
        {
            var dataToSend = QuadaLor.Core.ByteOrderManager.ToByteArrayFromBigEndian(new uint[] { 0, clippedSamples });
            var result = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES, AnswerWaitModeEnum.WaitAndIgnoreAnswer, dataToSend, false);

            if (result.IsSuccess)
            {
                receiver.ClippedSamples = clippedSamples;
            }

            return result;
        }
        
        /// <summary>
        /// Same pattern as the delay adjustment: wait, ignore the answer's content, and update
        /// `Stacks` only on success.
        /// </summary>
        private ResultStatus SetStacks(IReceiverInfo receiver, UInt32 stacks)
        {
            var dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian(stacks);
            var result = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, AnswerWaitModeEnum.WaitAndIgnoreAnswer, dataToSend, false);

            if (result.IsSuccess)
            {
                receiver.Stacks = stacks;
            }

            return result;
        }

        /// <summary>
        /// Any channel above 1 is clamped to 1, so a request for 5 selects channel 1. The waited
        /// reply is fetched with `GetTail` and discarded so it does not linger in the queue.
        /// </summary>
        private ResultStatus SetAdcChannel(IReceiverInfo ri, byte channel)
        {
            if (channel > 1)
            {
                channel = 1;
            }

            byte[] dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian((uint)channel);
            var result = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL, AnswerWaitModeEnum.Wait, dataToSend, false);

            if (result.IsSuccess)
            {
                ri.AdcChannel = channel;
                _receivedAnswers.GetTail();
            }

            return result;
        }

        /// <summary>
        /// Validates by assigning the value to the short `SignalPosition` property and comparing
        /// the read-back with the request. The original value is restored before sending, so the
        /// model only takes the new value once the command has succeeded. A null receiver raises an
        /// `ArgumentException`, which the catch turns into an error result. Every error is logged
        /// once more before returning.
        /// </summary>
        private ResultStatus SetSignalPosition(IReceiverInfo ri, UInt32 signalPosition)
        {
            var result = new ResultStatus();

            try
            {
                if (ri == null)
                {
                    throw new ArgumentException("Receiver cannot be null in SetSignalPosition!");
                }

                var originalSignalPosition = ri.SignalPosition;
                ri.SignalPosition = (short)signalPosition;

                // A value the property refuses or changes fails this check. For example, 70000
                // becomes 4464 as a short, and the comparison with the uint request is false.
                if (ri.SignalPosition == signalPosition)
                {
                    var dataToSend = QuadaLor.Core.ByteOrderManager.ToByteArrayFromBigEndian(new uint[] { 0, signalPosition });
                    ri.SignalPosition = originalSignalPosition;
                    // Like the clipped samples, the payload is a zero word followed by the
                    // position.
                    result = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION, AnswerWaitModeEnum.Wait, dataToSend, false);

                    if (result.IsSuccess)
                    {
                        var answer = _receivedAnswers.GetTail();
                        // An answer with no parameters is an error. With two or more parameters,
                        // the second must echo the requested position. A single parameter is
                        // accepted.
                        if (answer.AnswerParameters == null || answer.AnswerParameters.Length == 0)
                        {
                            result.SetError((int)ErrorCodes.ErrorUnSuccessfulSignalPositionCall, "Unsuccessful call to set signal position. Returned code " + ((answer.AnswerParameters == null || answer.AnswerParameters.Length == 0) ? "None" : answer.AnswerParameters[0].ToString()));
                        }
                        else if (answer.AnswerParameters != null && answer.AnswerParameters.Length > 1 && answer.AnswerParameters[1] != signalPosition)
                        {
                            result.SetError((int)ErrorCodes.ErrorUnSuccessfulSignalPositionCall, "Unsuccessful call to set signal position. It returned code " + answer.AnswerParameters[0].ToString());
                        }

                        // This runs on every successful send, including when the answer check
                        // above has just set an error.
                        ri.SignalPosition = (short)signalPosition;
                    }
                }
                else
                {
                    result.SetError((int)ErrorCodes.ErrorUnSuccessfulSignalPositionCall, string.Format("The value {0} for signal position is not allowed. Valid values are 3 to 1000!", signalPosition));
                }
            }
            catch (Exception ex)
            {
                // The null-conditional keeps this log line usable when the exception came from a
                // null receiver.
                _logger.WriteLog(LogLevelEnum.Error, string.Format("ri:{0}. signal pos in receiver:{1}; Requested:{2}. Received answers:{3}", ri, ri?.SignalPosition ?? 0, signalPosition, _receivedAnswers.Count));
                _logger.WriteLog(LogLevelEnum.Error, ex.Message, ex);
                result.SetError((int)ErrorCodes.ErrorUnSuccessfulSignalPositionCall, "Error in set signal position:" + ex.Message);
            }

            if (result.IsError == true)
            {
                _logger.WriteLog(LogLevelEnum.Error, "Set signal pos for " + ri?.Name + " error:" + result.Error);
            }

            return result;
        }

        /// <summary>
        /// A command is sent only when the setting differs from the cached
        /// `InternalChannelSetting`, or when `force` is set. Only 0, 1 and 0xFF are sent. Any other
        /// value skips the send and is then caught by the final comparison. For example, a request
        /// of 2 when the cached value is 0 returns an error without contacting the receiver.
        /// </summary>
        private ResultStatus SetInternalChannels(IReceiverInfo receiver, byte channelSetting, bool force = false)
        {
            ResultStatus result = new ResultStatus();

            if (force == true || receiver.InternalChannelSetting != channelSetting)
            {
                if (channelSetting == 0 || channelSetting == 1 || channelSetting == 0xFF)
                {
                    byte[] dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian((uint)channelSetting);
                    result = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CHANNEL_ACTIVATED, AnswerWaitModeEnum.WaitAndIgnoreAnswer, dataToSend, false);
                    if (result.IsError == true)
                    {
                        // A failed send returns at once, leaving the cached setting untouched.
                        return result;
                    }

                    receiver.InternalChannelSetting = channelSetting;
                }
            }

            if (receiver.InternalChannelSetting != channelSetting)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, string.Format("Cannot set channel settng for internal channels! Valid values are 0, 1 or 0xFF\n"));
            }

            return result;
        }

        /// <summary>
        /// The three clock-chip setters share one pattern. They send a single uint parameter, wait,
        /// then fetch and discard the reply so it does not stay in the queue.
        /// </summary>
        private ResultStatus SetClockChipOffset(IReceiverInfo ri, UInt32 ms1_phoff)
        {
            var result = CreateAndSendPacketForReceiver(ri, CommandEnum.SetClockChipOffset, AnswerWaitModeEnum.Wait, new uint[] { ms1_phoff });

            if (result.IsSuccess)
            {
                _receivedAnswers.GetTail();
            }

            return result;
        }

        private ResultStatus SetClockChipPhase(IReceiverInfo ri, bool increase)
        {
            // `Convert.ToUInt32` maps true to 1 and false to 0.
            var result = CreateAndSendPacketForReceiver(ri, CommandEnum.SetClockChipPhase, AnswerWaitModeEnum.Wait, new uint[] { Convert.ToUInt32(increase) });

            if (result.IsSuccess)
            {
                _receivedAnswers.GetTail();
            }

            return result;
        }

        private ResultStatus SetClockChipStep(IReceiverInfo ri, UInt32 ms1_phstep)
        {
            var result = CreateAndSendPacketForReceiver(ri, CommandEnum.SetClockChipStep, AnswerWaitModeEnum.Wait, new uint[] { ms1_phstep });
            if (result.IsSuccess)
            {
                _receivedAnswers.GetTail();
            }

            return result;
        }

        /// <summary>
        /// Drives the sync output high by sending 1 to the array-detection sync command and waiting
        /// for the reply. `syncIn` is read from bit 0x200 of the reply's first parameter. It stays
        /// false when there is no reply or the reply has no parameters. The return value depends
        /// only on whether the result's error text is empty.
        /// </summary>
        private bool SetSyncOutHighNewStructure(IReceiverInfo ri, out bool syncIn, out string error)
        {
            syncIn = false;
            byte[] dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian(1);
            ResultStatus result = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.ARRAY_DETECTION, CommandWithGroupsEnum.ARRAY_DETECTION_SYNC, AnswerWaitModeEnum.Wait, dataToSend, false);
            error = result.Error;

            if (result.IsSuccess && _receivedAnswers.IsEmpty == false)
            {
                Answer answer = _receivedAnswers.GetTail();

                if (answer.AnswerParameters != null)
                {
                    syncIn = (answer.AnswerParameters[0] & 0x00000200) != 0;
                }
            }

            if (string.IsNullOrEmpty(error))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Every receiver visited in the external-GPS array gets the baud rate if it is a `Master`,
        /// or an `Other` receiver in `Normal` mode. If several qualify, each gets it. All other
        /// receivers are set to 0. The cached `ExternalApplianceBaudRate` means a command is sent
        /// only on change, so repeated calls send nothing. The cache is updated whatever
        /// `PerformCommandWithParameters` returns.
        /// </summary>
        private void SetCommunicationForPositioningSystem()
        {
            // The rate is 0 unless a centimeter GPS is connected through the master receiver.
            var baudRate = _project.PositioningSystem == PositioningSystemEnum.GPS &&
                           _project.GpsConnectionMethod == GpsConnectionMethodEnum.MasterReceiver ?
                           CoreService.SerialPortSettingsForExternalAppliance.BaudRate : 0;

            // Grouping by array index only changes the visiting order. Every receiver is still
            // visited exactly once.
            foreach (var item in Receivers.GroupBy(o => o.ArrayIndex))
            {
                foreach(var ri in item)
                {
                    if (ri.ArrayIndex == _project.ExternalGpsArrayIndex)
                    {
                        if (ri.ReceiverProductionLine == ReceiverProductionLineEnum.Master 
                            || (ri.ReceiverProductionLine == ReceiverProductionLineEnum.Other && ReceiverMode == ReceiverConfigurationModeEnum.Normal))
                        {
                            if (ri.ExternalApplianceBaudRate != baudRate)
                            {
                                _logger.WriteLog(LogLevelEnum.Info, $"Baud rate for external appliance is set for {ri.Name} to {baudRate}.");
                                PerformCommandWithParameters(ri, CommandGroupEnum.EXTERNAL_GPS, CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE, new uint[] { (uint)baudRate});

                                ri.ExternalApplianceBaudRate = baudRate;
                            }

                            // Skips the reset below, which applies only to receivers that should
                            // not carry the rate.
                            continue;
                        }
                    }

                    if (ri.ExternalApplianceBaudRate != 0)
                    {
                        PerformCommandWithParameters(ri, CommandGroupEnum.EXTERNAL_GPS, CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE, new uint[] { 0 });
                        ri.ExternalApplianceBaudRate = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Needs array information that reports a master receiver; otherwise it returns
        /// `NoMasterReceiver` without sending anything. Within each array the master is stopped
        /// first, then the other receivers of that array. Only receivers with `MeasureStartedSent`
        /// set are contacted. The result keeps the last error set, even if later receivers stop
        /// successfully.
        /// </summary>
        private OperationResult<ulong> SendStopCommandToReceivers()
        {
            var result = new OperationResult<ulong>();

            if(_project.ReceiverList.ArrayInformation == null || _project.ReceiverList.ArrayInformation.DoesMasterReceiverExist() == false)
            {
                if(_project.ReceiverList.ArrayInformation == null)
                {
                    _logger.WriteLog(LogLevelEnum.Error, $"Array info is null for receiver list");
                }

                result.SetError((int)ErrorCodes.NoMasterReceiver, null);
            }
            else
            {
                try
                { 
                    for (int array = 0; array < _project.ReceiverList.ArrayInformation.Count; array++)
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Arrays in the system: {_project.ReceiverList.ArrayInformation.Count}");
                        _logger.WriteLog(LogLevelEnum.Info, $"Stop command: Processing array {array}. Master index: {_project.ReceiverList.ArrayInformation[array].MasterReceiverIndex}");

                        List<IReceiverInfo> sortedReceivers = new List<IReceiverInfo>();

                        if (_project.ReceiverList.ArrayInformation.Count <= array)
                        {
                            _logger.WriteLog(LogLevelEnum.Error, $"Array handler doesn't contain info for array index {array}!");
                        }

                        if(_project.ReceiverList.ArrayInformation[array].MasterReceiverIndex < 0)
                        {
                            _logger.WriteLog(LogLevelEnum.Error, $"Master receiver index is set to {_project.ReceiverList.ArrayInformation[array].MasterReceiverIndex}!");
                        }

                        // The master is queued only when its index passes this range check.
                        if (_project.ReceiverList.ArrayInformation[array].MasterReceiverIndex >= 0 && _project.ReceiverList.Count >= _project.ReceiverList.ArrayInformation[array].MasterReceiverIndex)
                        {
                            sortedReceivers.Add(_project.ReceiverList[_project.ReceiverList.ArrayInformation[array].MasterReceiverIndex]);
                        }

                        _logger.WriteLog(LogLevelEnum.Info, "Master receiver set for stop command. Will add remaining receivers!");

                        // The index `i` from `Where` is the receiver's position in the full
                        // `ReceiverList`, which is what `IsIndexMaster` is given. Excluding the
                        // master here avoids sending it the stop twice.
                        sortedReceivers.AddRange(_project.ReceiverList.Where((o, i) => o.ArrayIndex == array && _project.ReceiverList.ArrayInformation.IsIndexMaster(i) == false));

                        for (int i = 0; i < sortedReceivers.Count; i++)
                        {
                            int count = 3;
                            bool successFull = false;
                            IReceiverInfo ri = sortedReceivers[i];

                            if (((ReceiverInfo)ri).StatusObj.MeasureStartedSent == false)
                            {
                                continue;
                            }

                            _logger.WriteLog(LogLevelEnum.Info, string.Format("Sending stop to {0} at address {1}", ri.Name, ri.IpEndPoint.Address));
                            // The endpoint is recorded before sending, whether or not the receiver
                            // is connected.
                            _sentStopCommandsToNonConnectedUnits.Add(ri.IpEndPoint);

                            ((ReceiverInfo)ri).StatusObj.MeasureStartedSent = false;

                            // Up to three attempts are made for connected receivers. A receiver
                            // that is not connected counts as done without any packet being sent.
                            while (count > 0 && successFull == false)
                            {
                                ResultStatus uploadResult;
                                if (ri.Status.ConnectionStatus == ChannelStatusEnum.Connected)
                                {
                                    uploadResult = CreateAndSendPacketForReceiverNewStructure(ri, CommandGroupEnum.CONTROL_COMMANDS, CommandWithGroupsEnum.CONTROL_COMMANDS_STOP_MEASUREMENT, AnswerWaitModeEnum.Wait, null,false);

                                    _logger.WriteLog(LogLevelEnum.Info, string.Format("Stop sent with result code {0}", uploadResult.ErrorCode));

                                    if (uploadResult.IsError)
                                    {
                                        _receivedAnswers.Clear();

                                        // Other errors use up one of the three attempts. After the
                                        // third failure the receiver's serial number is returned
                                        // in `ReturnValue`. An array-detection error or a timeout
                                        // ends the attempts for this receiver at once, but the
                                        // loop still moves on to the next receiver.
                                        if (uploadResult.CommandStatus != StatusMessageEnum.ArrayDetectionError && uploadResult.CommandStatus != StatusMessageEnum.Timeout)
                                        {
                                            _logger.WriteLog(LogLevelEnum.Info, string.Format("Sending stop failed to {0}. Trials left:{1}: {2}", ri.Name, count - 1, uploadResult.Error));
                                            count--;

                                            if (count == 0)
                                            {
                                                result.SetError(uploadResult);
                                                result.ReturnValue = ri.SerialNumberAsNumber;
                                            }
                                        }
                                        else
                                        {
                                            result.SetError(uploadResult);
                                            count = 0;
                                            break;
                                        }

                                        continue;
                                    }

                                    successFull = true;
                                    Answer answer = _receivedAnswers.GetTail();

                                    // Should set pending flag which causes the Receiver manager to wait for the pendign data.
                                    ri.Status.StopMeasurePending = true;

                                    // For protocol version 2 the smaller non-zero parameter is
                                    // used for both bounds. With parameters 300 and 500 this gives
                                    // (300, 300). With 0 and 500, the minimum is 0 so the maximum,
                                    // 500, is taken, giving (500, 500). When both parameters are
                                    // 0, the lookups are skipped and (0, 0) is passed.
                                    if(ri.ProtocolStructureVersion == 2)
                                    {
                                        uint lowestSequenceChecksum = Math.Min(answer.AnswerParameters[0], answer.AnswerParameters[1]);

                                        if(lowestSequenceChecksum == 0)
                                        {
                                            lowestSequenceChecksum = Math.Max(answer.AnswerParameters[0], answer.AnswerParameters[1]);
                                        }

                                        uint lowestSequenceNumber = answer.AnswerParameters[0] == 0 ? 0 : _traceHandlerService.GetLatestTraceNumberFromSequenceNumber(lowestSequenceChecksum);
                                        uint highestSequenceNumber = answer.AnswerParameters[1] == 0 ? 0 : _traceHandlerService.GetLatestTraceNumberFromSequenceNumber(lowestSequenceChecksum);
                                        ri.SetStopPending(lowestSequenceChecksum == 0 ? lowestSequenceNumber : lowestSequenceChecksum, lowestSequenceChecksum == 0 ? highestSequenceNumber : lowestSequenceChecksum);
                                    }
                                    else
                                    {
                                        // Other protocol versions pass the two reply parameters
                                        // through unchanged.
                                        ri.SetStopPending(answer.AnswerParameters[0], answer.AnswerParameters[1]);
                                    }
                                }
                                else
                                {
                                    successFull = true;
                                }
                            }
                        }
                    }
                }
                catch(Exception ex)
                {
                    // An exception fails the result, as the receivers after it were not stopped.
                    _logger.WriteLog(LogLevelEnum.Error, "Error in send stop command: " + ex.Message, ex);
                    result.SetError(ErrorCodesCommonEnum.GenericError, "Error in send stop command: " + ex.Message);
                }
            }

            _logger.WriteLog(LogLevelEnum.Info, "Stop commands sent!");
            
            if (result.IsError == true)
            {
                _logger.WriteLog(LogLevelEnum.Error, "Stop commands unsuccessful!");
            }

            return result;
        }

        /// <summary>
        /// Raises `IssueEvent` with an `IssueInfo` built from the message. Nothing is raised when
        /// no handler is attached.
        /// </summary>
        private void SendStatusEvent(LogLevelEnum level, int statusCode, string message)
        {
            IssueEvent?.Invoke(this, new IssueInfo(message));
        }

        #region private methods

        /// <summary>
        /// A null `ri` targets every project receiver; otherwise only `ri`. Receivers already at
        /// the requested value are skipped. Packets are sent without waiting, stopping at the first
        /// failed send, and `AutoStacks` is updated as soon as each send succeeds. One
        /// `WaitForAnswers` then runs even if nothing was sent, and a timeout sets an error.
        /// </summary>
        private ResultStatus SetAutoStacksForReceivers(IReceiverInfo ri, bool autoStack)
        {
            var result = new ResultStatus();
            IList<IReceiverInfo> receivers = ri == null ? (IList<IReceiverInfo>)_project.ReceiverList : new List<IReceiverInfo>() { ri };
            if(ri != null)
            {
                _logger.WriteLog(LogLevelEnum.Info, $"Sets autostacks to {autoStack} for {ri.Name}");
            }
            else
            {
                _logger.WriteLog(LogLevelEnum.Info, $"Sets autostacks to {autoStack} for all receivers");
            }

            for (int i = 0; result.IsSuccess && i < receivers.Count; i++)
            {
                if (receivers[i].AutoStacks != autoStack)
                {
                    byte[] dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian((uint)(autoStack ? 1 : 0));
                    // The packet is built here and sent separately, rather than through
                    // `CreateAndSendPacketForReceiverNewStructure`.
                    var commandPacket = CreatePacketForReceiverCommandNewStructure(CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS, dataToSend, true);
                    result = SendPacketToReceiverNewStructure(commandPacket, receivers[i].IpEndPoint, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS, AnswerWaitModeEnum.DoNotWait, out string error, false);
                    if (result.IsError == true)
                    {
                        result.SerialNumberOfReceiver = receivers[i].SerialNumberAsNumber;
                        result.SetError(result.ErrorCode, string.Format("Error when sending command {0} to {1}", CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS, receivers[i].IpEndPoint.Address));
                    }
                    else
                    {
                        receivers[i].AutoStacks = autoStack;
                    }
                }
            }

            if (WaitForAnswers(_timeoutForAnswer, out string error_, true) == StatusMessageEnum.Ok)
            {
                _receivedAnswers.Clear();
            }
            else
            {
               result.SetError((int)ErrorCodes.ErrorAssigningAutostacks, "Timeout when assigning autostack!");
            }

            return result;
        }

        /// <summary>
        /// Sends the data mode to each project receiver in turn, waiting for each reply but
        /// ignoring its content. It stops at the first failure and reports that receiver's serial
        /// number and address. No model field is updated.
        /// </summary>
        public ResultStatus SetBitModeForReceivers(byte mode)
        {
            var result = new ResultStatus();

            for (int i = 0; result.IsSuccess && i < _project.ReceiverList.Count; i++)
            {
                byte[] dataToSend = QuadaLor.Core.ByteOrderManager.ToBigEndian((uint)mode);
                byte[] data = CreatePacketForReceiverCommandNewStructure(CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_DATA_MODE, dataToSend, true);
                result = SendPacketToReceiverNewStructure(data, _project.ReceiverList[i].IpEndPoint, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_DATA_MODE, AnswerWaitModeEnum.WaitAndIgnoreAnswer, out string msg, false);

                if (result.IsError == true)
                {
                    result.SerialNumberOfReceiver = _project.ReceiverList[i].SerialNumberAsNumber;
                    result.SetError(result.ErrorCode, string.Format("Error when assigning bit mode to {0}. Error:{1}", _project.ReceiverList[i].IpEndPoint.Address, result.Error));
                }
            }

            return result;
        }

        #endregion

    }
}
