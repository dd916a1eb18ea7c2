using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using QuadaLor.Core;
using QuadaLor.Core.NET.Events;
using RaptorData;

namespace ReceiverManager
{
    /// <summary>
    /// Members the receiver manager calls but no other piece defines: detection start and stop,
    /// waiting for answers, receiver type, single trace triggers, the asynchronous measure calls,
    /// the timer and event handlers and the nested helper types. Ported from the older single-file
    /// receiver manager and adapted to the command group structure.
    /// </summary>
    public partial class ReceiverManager
    {
        private int _timerTicksOccuredForMissedTraceCheck;
        private int _timerTicksOccuredForPositioningSystemCheck;

        #region Detection

        /// <summary>
        /// Starts the scan for receivers on its own task. Returns at once; the scanning state
        /// events tell the progress. A given address keeps only the receiver at that address.
        /// The link starts with the discovery broadcast, from each local address in turn.
        /// </summary>
        public ResultStatus StartDetectionOfReceivers(ScanModeForReceiversEnum scanMode = ScanModeForReceiversEnum.FetchSettingsUponAbortion, int scanReceiversTimeLimit = 1000,
            int numberOfAnswersExpectedPerCommand = 1, bool enableKeepAliveAfterScan = true, bool verifyAfterScan = true, IPAddress ipAddress = null)
        {
            var result = new ResultStatus();
            if (_detectReceiverTask != null && _detectReceiverTask.Status == TaskStatus.Running)
            {
                return result;
            }
            if (_project.ProjectStatus.MeasureOngoing)
            {
                return result;
            }

            // Just in case this hasn't been properly shut down.
            _shallQuit = false;
            _logger.WriteLog(LogLevelEnum.Info, "Start detect receivers!");
            AbortWaitForAnswer();

            _scanSettings.ScanModeForReceivers = scanMode;
            _scanSettings.ScanReceiversTimeLimit = scanReceiversTimeLimit;
            _scanSettings.NumberOfAnswersExpectedPerCommand = numberOfAnswersExpectedPerCommand;
            _scanSettings.EnableKeepAliveAfterScanning = enableKeepAliveAfterScan;
            _scanSettings.VerifyAfterScan = verifyAfterScan;
            _scanSettings.IpAddress = ipAddress;

            _detectReceiverTask = Task.Run(() =>
            {
                ScanAndDetectReceiversProcess();
            });
            return result;
        }

        /// <summary>
        /// Scan process to stop.
        /// </summary>
        /// <param name="stopMode">Define how the scan shall proceed.</param>
        public void StopDetection(StopScanModeEnum stopMode)
        {
            int timeoutMs = 5000;
            bool listenForStopComplete = true;
            switch (_stateForScanning)
            {
                case StateForScanningEnum.ScanningReceivers:
                case StateForScanningEnum.WaitForUserAction:
                case StateForScanningEnum.FetchInformationFromDetectedReceivers:
                    {
                        _mutexStopOrderOngoing.WaitOne();
                        var expected = _stateForScanning == StateForScanningEnum.FetchInformationFromDetectedReceivers;
                        _stopScanMode = stopMode;
                        _stopScanPending = _stopScanMode == StopScanModeEnum.StopWhenDetectionComplete;
                        StateForScanning = StateForScanningEnum.StopScanningProcess;
                        _waitUntilScanningStopsHandle = new ManualResetEvent(false);
                        if (StateForScanning == StateForScanningEnum.StopScanningProcess)
                        {
                            if (!expected)
                            {
                                // unlocks any blocking reason of the scan
                                _mreDetectReceivers?.Set();
                            }
                        }
                        else
                        {
                            listenForStopComplete = false;
                        }
                        _mreDetectReceivers?.Set();
                        _mutexStopOrderOngoing.ReleaseMutex();

                        if (listenForStopComplete)
                        {
                            _waitUntilScanningStopsHandle.WaitOne(timeoutMs);
                        }
                        _waitUntilScanningStopsHandle = null;
                        break;
                    }
            }
        }

        /// <summary>
        /// Called when at least the time span specified at scan start has expired.
        /// </summary>
        private void ScanTimeElapsed(object sender, ElapsedEventArgs e)
        {
            _scanTimer?.Stop();
            StopDetection(StopScanModeEnum.StopWhenDetectionComplete);
        }

        #endregion

        #region Answers

        /// <summary>
        /// Wait for answers for the last command sent. Only released when the answers are
        /// completely received, or the timeout has expired.
        /// </summary>
        /// <param name="timeoutInMilliSeconds">Timeout; 0 uses the default answer timeout.</param>
        /// <param name="error">Description of a timeout or of the error status a receiver answered, otherwise null.</param>
        /// <param name="newStructure">True when the awaited commands use the command group structure.</param>
        private StatusMessageEnum WaitForAnswers(int timeoutInMilliSeconds, out string error, bool newStructure)
        {
            error = null;
            int command = 0;

            // A refused command is answered with an error status and no parameters: its text is
            // handed back (the sender then fails the command) and the answer taken off the queue,
            // as no caller reads a failed command's answer.
            string ErrorOfAnswer()
            {
                var answer = _receivedAnswers.GetTail(false);
                if (answer == null || answer.Status == StatusMessageEnum.Ok)
                    return null;
                _receivedAnswers.GetTail();
                return $"Receiver {answer.IpEndPoint?.Address} answered command 0x{answer.CommandID:X4} with {answer.Status}";
            }

            _mutexAnswers.WaitOne();
            var sentCount = newStructure ? _sentPacketsNewStructure.Count : _sentPackets.Count;
            if (sentCount == 0 && _cdeWaitAnswer.CurrentCount <= 1)
            {
                error = ErrorOfAnswer();
                _mutexAnswers.ReleaseMutex();
                ReleaseWaitToSend();
                return StatusMessageEnum.Ok;
            }

            var packet = newStructure ? _sentPacketsNewStructure.Values.FirstOrDefault() : _sentPackets.Values.FirstOrDefault();
            command = packet == null ? 0 : packet.CommandId;

            // The count starts at one; this releases the sender's own share.
            if (_cdeWaitAnswer.CurrentCount > 0)
            {
                _cdeWaitAnswer.Signal();
            }
            _mutexAnswers.ReleaseMutex();

            var success = true;
            if (timeoutInMilliSeconds == 0)
            {
                timeoutInMilliSeconds = _timeoutForAnswer;
            }

            if (_cdeWaitAnswer.CurrentCount > 0)
            {
                success = _cdeWaitAnswer.Wait(timeoutInMilliSeconds);
                if (_abortCommandPending)
                {
                    _abortCommandPending = false;
                    _mutexAnswers.WaitOne();
                    _cdeWaitAnswer.Reset();
                    _mutexAnswers.ReleaseMutex();
                    ReleaseWaitToSend();
                    return StatusMessageEnum.Aborted;
                }
            }

            _mutexAnswers.WaitOne();
            _cdeWaitAnswer.Reset();
            if (!success)
            {
                if (newStructure)
                {
                    foreach (var pair in _sentPacketsNewStructure)
                        pair.Value.Status = StatusMessageEnum.Timeout;
                    _sentPacketsNewStructure.Clear();
                }
                else
                {
                    foreach (var pair in _sentPackets)
                        pair.Value.Status = StatusMessageEnum.Timeout;
                    _sentPackets.Clear();
                }
                error = $"Timeout ({timeoutInMilliSeconds} ms) when waiting for answer to command 0x{command:X4}";
            }
            else
            {
                error = ErrorOfAnswer();
            }

            ReleaseWaitToSend();
            _mutexAnswers.ReleaseMutex();
            return success ? StatusMessageEnum.Ok : StatusMessageEnum.Timeout;
        }

        #endregion

        #region Receiver type and single traces

        /// <summary>
        /// Sets the production line (master, slave or other) of a receiver. A new master turns
        /// every other master of the array into a slave, as only one master per array is
        /// supported.
        /// </summary>
        public bool SetReceiverType(IReceiverInfo receiver, ReceiverProductionLineEnum newReceiverType, out string error)
        {
            error = null;
            var value = (uint)ReceiverInfoProductionLine.GetProductionLineValue(newReceiverType);
            var result = PerformCommandWithParameters(receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE, new uint[] { value });
            if (result.IsError)
            {
                error = string.Format("Receiver with serial number {0} failed to set as {1} receiver:{2}", receiver.SerialNumber, newReceiverType, result.Error);
                _logger.WriteLog(LogLevelEnum.Error, error);
                return false;
            }
            receiver.ReceiverProductionLine = newReceiverType;

            if (newReceiverType == ReceiverProductionLineEnum.Master)
            {
                foreach (var other in _project.ReceiverList.Where(o => o != receiver && o.ReceiverProductionLine == ReceiverProductionLineEnum.Master).ToList())
                {
                    var slaveResult = PerformCommandWithParameters(other, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE,
                        new uint[] { (uint)ReceiverInfoProductionLine.ProductionLineForSlaveReceiver });
                    if (slaveResult.IsError)
                    {
                        error = string.Format("Receiver with serial number {0} failed to set as Slave receiver:{1}", other.SerialNumber, slaveResult.Error);
                        _logger.WriteLog(LogLevelEnum.Error, error);
                    }
                    else
                    {
                        other.ReceiverProductionLine = ReceiverProductionLineEnum.Slave;
                    }
                }
            }
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Triggers one trace on the receiver (command group structure).
        /// </summary>
        public ResultStatus TriggerPulseNewStructure(IReceiverInfo receiver, bool waitForAnswer)
        {
            PrepareForTriggeredTrace(receiver);
            // Outside a measure a channel keeps a received trace only when it is marked for a
            // manual trigger; one trigger brings a trace on each channel of the receiver.
            foreach (var channelData in receiver.GetChannelData() ?? new IChannelData[0])
                channelData?.SetChannelForManualTrig();
            // Nobody reads the answer, so it is awaited but not stored: a stored one stayed queued
            // and the next command read it for its own.
            return CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.CONTROL_COMMANDS, CommandWithGroupsEnum.CONTROL_COMMANDS_TRIG_SINGLE_TRACE,
                waitForAnswer ? AnswerWaitModeEnum.WaitAndIgnoreAnswer : AnswerWaitModeEnum.DoNotWait, null, false);
        }

        /// <summary>
        /// Triggers one trace on a channel of the receiver (older packet structure).
        /// </summary>
        public ResultStatus TriggerPulseOldStructure(IReceiverInfo receiver, byte channel, bool waitForAnswer, out ushort packetNumber)
        {
            PrepareForTriggeredTrace(receiver);
            receiver.GetChannelData(channel)?.SetChannelForManualTrig();
            var data = CreatePacketForReceiverCommand((ushort)CommandEnum.DoTrig, new uint[] { channel }, out packetNumber);
            var status = SendPacketToReceiver(data, receiver.IpEndPoint, null, packetNumber, CommandEnum.DoTrig,
                waitForAnswer ? AnswerWaitModeEnum.WaitAndIgnoreAnswer : AnswerWaitModeEnum.DoNotWait, out string error);
            return status == StatusMessageEnum.Ok ? new ResultStatus() : new ResultStatus((int)ErrorCodesCommonEnum.GenericError, error ?? status.ToString(), status);
        }

        /// <summary>
        /// As a measure's start does: the frames of the receiver's trace and the bytes per sample,
        /// which the reassembly of the triggered trace needs (also before any measure).
        /// </summary>
        private void PrepareForTriggeredTrace(IReceiverInfo receiver)
        {
            _project.SetDataPacketsPerTrace(GetNumberOfFramesPerTrace(receiver.SamplesToUse));
            _processTraceData.bytePerSample = _project.BitMode / 8;
        }

        /// <summary>
        /// Moves the zero level of a channel: the first sample whose amplitude passes the
        /// threshold, less the samples wanted before it, becomes the new signal position.
        /// </summary>
        public ResultStatus ZeroLevelAdjustment(IChannelData channel, int threshold, ushort samplesBeforeZeroLevel)
        {
            var result = new ResultStatus();
            var receiver = channel?.Receiver;
            var trace = channel?.LastReceivedTrace;
            if (receiver == null || trace == null)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, "No trace received for the channel");
                return result;
            }
            int index = -1;
            for (int i = 0; i < trace.NumberOfSamples && index < 0; i++)
            {
                if (Math.Abs(trace[i]) >= threshold)
                    index = i;
            }
            if (index < 0)
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, $"No sample reaches the threshold {threshold}");
                return result;
            }
            var newPosition = receiver.SignalPosition + index - samplesBeforeZeroLevel;
            return SetSignalPosition(receiver, (uint)newPosition);
        }

        #endregion

        #region Measure

        /// <summary>
        /// Starts measuring with the project's current settings.
        /// </summary>
        public Task<MeasureEventArgs> StartMeasureAsync()
        {
            return Task.Run(() => StartMeasureAndReport(StartMeasureModeEnum.Normal));
        }

        /// <summary>
        /// Starts measuring for the channels marked active.
        /// </summary>
        public Task<MeasureEventArgs> StartMeasureAsync(Func<string, bool> callbackIfAnyIssue, bool[] channelActiveState, bool allowMeasureWithoutPositioning = false,
            ReceiverConfigurationModeEnum receiverMode = ReceiverConfigurationModeEnum.Normal)
        {
            return Task.Run(() =>
            {
                if (!allowMeasureWithoutPositioning && CheckPositioningStatus != null)
                {
                    var posStatus = CheckPositioningStatus();
                    if (posStatus != null && posStatus.IsError && (callbackIfAnyIssue == null || !callbackIfAnyIssue(posStatus.Error)))
                    {
                        return new MeasureEventArgs(MeasureStartAndStopStatesEnum.MeasureStopped, SuccessEnum.Error) { Error = posStatus.Error };
                    }
                }
                var verifyStatus = _project.VerifyBeforeMeasure(receiverMode, allowMeasureWithoutPositioning, this);
                if (verifyStatus.IsError || (verifyStatus.IsWarning && (callbackIfAnyIssue == null || !callbackIfAnyIssue(verifyStatus.Error))))
                {
                    return new MeasureEventArgs(MeasureStartAndStopStatesEnum.MeasureStopped, SuccessEnum.Error) { Error = verifyStatus.Error };
                }
                if (channelActiveState != null)
                {
                    AssignActiveChannels(channelActiveState);
                }
                // The new swath's files are opened before the receivers start.
                if (!_project.PrepareForMeasure(CoreService.SoilVelicityAsMetersPerMicrosecond(_measureSettingsToUse.SoilVelocity), WriteGpsRaw, WriteTraceAndWheelTicks, _measureSettingsToUse.VirtualMode, out var prepareError))
                {
                    return new MeasureEventArgs(MeasureStartAndStopStatesEnum.MeasureStopped, SuccessEnum.Error) { Error = prepareError };
                }
                var mode = receiverMode == ReceiverConfigurationModeEnum.OneReceiver ? StartMeasureModeEnum.SingleReceiver
                    : receiverMode == ReceiverConfigurationModeEnum.Mixed ? StartMeasureModeEnum.SingleChannel : StartMeasureModeEnum.Normal;
                return StartMeasureAndReport(mode);
            });
        }

        /// <summary>
        /// Stops measuring; with force the state is reset even when the receivers do not answer.
        /// </summary>
        public Task<MeasureEventArgs> StopMeasureAsync(bool forceStop)
        {
            return Task.Run(() =>
            {
                RaiseMeasureProgress(MeasureStartAndStopStatesEnum.StopMeasureInitializing, SuccessEnum.Ok, null);
                var result = StopMeasure();
                if (result.IsError && forceStop)
                {
                    _project.ProjectStatus.MeasureOngoing = false;
                }
                // When the last traces are already in, the swath is closed now; otherwise the trace
                // writer closes it once the last pending trace is written.
                if (result.IsSuccess && _project.HasAllTracesBeenReceived)
                {
                    MeasureCompletedAsync().Wait();
                }
                var succeeded = result.IsSuccess || forceStop;
                return RaiseMeasureProgress(succeeded ? MeasureStartAndStopStatesEnum.MeasureStopped : MeasureStartAndStopStatesEnum.MeasureStarted,
                    result.IsSuccess ? SuccessEnum.Ok : SuccessEnum.Error, result.Error);
            });
        }

        private MeasureEventArgs StartMeasureAndReport(StartMeasureModeEnum mode)
        {
            RaiseMeasureProgress(MeasureStartAndStopStatesEnum.StartMeasureInitializing, SuccessEnum.Ok, null);
            var result = StartMeasure(_project, mode);
            return RaiseMeasureProgress(result.IsSuccess ? MeasureStartAndStopStatesEnum.MeasureStarted : MeasureStartAndStopStatesEnum.MeasureStopped,
                result.IsSuccess ? SuccessEnum.Ok : SuccessEnum.Error, result.Error);
        }

        private MeasureEventArgs RaiseMeasureProgress(MeasureStartAndStopStatesEnum state, SuccessEnum success, string error)
        {
            // The keep-alive handling reads the state (wheel ticks while measuring).
            _startAndStopMeasureState = state;
            var e = new MeasureEventArgs(state, success) { Error = error };
            _eventAggregator?.GetEvent<MeasureStartStopEvent>().Publish(e);
            StartAndStopMeasureProgressEvent?.Invoke(state, e);
            return e;
        }

        #endregion

        #region Timer and event handlers

        /// <summary>
        /// Runs every status timer tick (250 ms): releases awaited internal GPS messages that did
        /// not come, marks receivers whose keep-alive is too old as not connected (and connected
        /// again when it comes), checks the traces of the channels during measure and the
        /// positioning system.
        /// </summary>
        private void TimerDataReceiveCheck_Elapsed(object sender, ElapsedEventArgs e)
        {
            if (++_timerTicksOccuredForAwaitedAutomaticMessageCheck >= ReceiverManagerConstants.TimerTicksBetweenAwaitedAutomaticMessageCheck)
            {
                _timerTicksOccuredForAwaitedAutomaticMessageCheck = 0;
                var expired = new List<AwaitedAutomatedMessageInfo>();
                lock (_lockAwaitedAutomaticMessages)
                {
                    _awaitedAutomaticMessages.RemoveAll(o =>
                    {
                        if ((DateTime.Now - o.Created).TotalMilliseconds <= Constants.KeepAliveMaximumAge)
                            return false;
                        expired.Add(o);
                        return true;
                    });
                }
                foreach (var item in expired)
                {
                    item.Callback?.Invoke(null);
                }
            }

            if (++_timerTicksOccuredForKeepAlive >= ReceiverManagerConstants.TimerTicksBetweenKeepAlive)
            {
                _timerTicksOccuredForKeepAlive = 0;
                if (_enableKeepAliveChecks && _shallUseKeepAlive && !_firmwareUpdateOngoing && _stateForScanning == StateForScanningEnum.None)
                {
                    foreach (var receiver in Receivers.ToList())
                    {
                        var lost = (DateTime.Now - receiver.Status.LastKeepAliveReceived).TotalMilliseconds > Constants.KeepAliveMaximumAge;
                        if (lost && receiver.Status.ConnectionStatus == ChannelStatusEnum.Connected)
                        {
                            receiver.Status.ConnectionStatus = ChannelStatusEnum.NotConnected;
                            SendStatusEvent(LogLevelEnum.Warning, 0, $"No keep alive from receiver {receiver.Name} since {receiver.Status.LastKeepAliveReceived:HH:mm:ss}");
                        }
                        else if (!lost && receiver.Status.ConnectionStatus == ChannelStatusEnum.NotConnected)
                        {
                            receiver.Status.ConnectionStatus = ChannelStatusEnum.Connected;
                        }
                    }
                }
            }

            if (++_timerTicksOccuredForMissedTraceCheck >= ReceiverManagerConstants.TimerTicksBetweenMissedTraceCheck)
            {
                _timerTicksOccuredForMissedTraceCheck = 0;
                if (_project != null && _project.ProjectStatus.MeasureOngoing && _project.ChannelCountForCurrentSwath > 0)
                {
                    var tracesReceived = new int[_project.ChannelCountForCurrentSwath];
                    for (int i = 0; i < tracesReceived.Length; i++)
                    {
                        tracesReceived[i] = _project.GetChannelData(i)?.LastTracesNumber ?? 0;
                    }
                    int maxTracesReceived = tracesReceived.Max();
                    var missedBeforeWarning = _measureSettingsToUse?.MissedTracesInRowBeforeWarning ?? 0;
                    for (int i = 0; i < tracesReceived.Length; i++)
                    {
                        var missed = maxTracesReceived - tracesReceived[i];
                        if (missed > Constants.MissedTracesInaRowBeforeError)
                        {
                            Project_ChannelStateChangedEvent(ChannelStatusEnum.MissedTracesInaRowBeforeError, i);
                        }
                        else if (missedBeforeWarning > 0 && missed > missedBeforeWarning)
                        {
                            Project_ChannelStateChangedEvent(ChannelStatusEnum.MissedTracesForWarningLevel, i);
                        }
                    }
                }
            }

            if (++_timerTicksOccuredForPositioningSystemCheck >= ReceiverManagerConstants.TimerTicksBetweenPositioningSystemCheck)
            {
                _timerTicksOccuredForPositioningSystemCheck = 0;
                if (_project != null && _project.ProjectStatus.MeasureOngoing)
                {
                    var status = CheckPositioningStatus?.Invoke();
                    if (status != null && status.IsError)
                    {
                        SendStatusEvent(LogLevelEnum.Warning, status.ErrorCode, status.Error);
                    }
                }
            }
        }

        private void Receivers_ListChanged()
        {
            // The project's list cleared outside a scan (e.g. by an opened swath) empties the
            // detected set too, so that the two stay in step.
            if (_detectReceiverTask == null && _project.ReceiverList.Count == 0)
                _detectedReceivers.Clear();
            ReceiverListChangedEvent?.Invoke(this, ReceiverList);
        }

        private void Project_ChannelStateChangedEvent(ChannelStatusEnum state, int channel)
        {
            ChannelStateChangedEvent?.Invoke(state, channel);
        }

        private void Project_PropertyChangedEvent(string propertyName)
        {
            // A project accepted, opened or changed to another positioning system or connection
            // method brings the receivers' external GPS rate to it, as a scan does.
            if (propertyName == nameof(IProject.PositioningSystem) || propertyName == nameof(IProject.GpsConnectionMethod))
                SetCommunicationForPositioningSystem();
            PropertyChangedEvent?.Invoke(propertyName);
        }

        private void Project_ProjectDirectoryChangedEvent()
        {
            PropertyChangedEvent?.Invoke(nameof(IProject.ProjectDirectory));
        }

        private void Receiver_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (_enableReceiverPropertyChangedHandling)
            {
                PropertyChangedEvent?.Invoke(e.PropertyName);
            }
        }

        private void ReceiverStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            PropertyChangedEvent?.Invoke(e.PropertyName);
        }

        private void _projectSettingsService_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(IProjectSettingsService.MeasureMode))
            {
                ReceiverMode = _projectSettingsService.MeasureMode;
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Holds a command sent to a receiver until its answers have come.
        /// </summary>
        private class CommandInfo
        {
            public int NumberOfExpectedAnswers = 1;

            public CommandInfo(CommandEnum command, uint subCommand, AnswerWaitModeEnum answerMode = AnswerWaitModeEnum.Wait, int numberOfExpectedAnswers = 1)
            {
                CommandId = (ushort)command;
                SubCommand = subCommand;
                CommandGroup = CommandGroupEnum.None;
                AnswerMode = answerMode;
                NumberOfExpectedAnswers = numberOfExpectedAnswers;
            }

            public CommandInfo(CommandGroupEnum commandGroup, CommandWithGroupsEnum command, AnswerWaitModeEnum answerMode = AnswerWaitModeEnum.Wait, int numberOfExpectedAnswers = 1)
            {
                CommandId = (ushort)command;
                CommandGroup = commandGroup;
                AnswerMode = answerMode;
                NumberOfExpectedAnswers = numberOfExpectedAnswers;
            }

            public ushort CommandId;
            public uint SubCommand;
            public CommandGroupEnum CommandGroup;
            public AnswerWaitModeEnum AnswerMode;
            public int Answers;
            public StatusMessageEnum Status;
            public bool ResultAsRawData;
        }

        private class ProcessTraceDataVariables
        {
            public uint traceSequenceNumber;
            public int frameNumberFromPacket;
            public int dataLength;
            public int startIndexForTraceData;
            public int destIndex;
            public int bytePerSample;
        }

        /// <summary>
        /// Fields of the older packet structure, in the order they are laid out in a packet.
        /// </summary>
        private enum DataTypeInPacketEnum
        {
            ProtocolId,
            PacketType,
            PCSoftwareID,
            ReceiverId,
            PacketNumber,
            FrameNumber,
            Command,
            CommandModifier,
            Unused,
            Data
        }

        /// <summary>
        /// Fields of the command group packet structure.
        /// </summary>
        private enum DataTypeInPacketNewStructureEnum
        {
            PacketHeader,
            CheckSum,
            CommandGroup,
            Command,
            PacketNumber,
            PayloadLength,
            Data
        }

        /// <summary>
        /// How many bytes a packet field writes: none, one byte, or the field's data.
        /// </summary>
        private enum WriteMode : byte
        {
            NoData,
            OneByte,
            OnePlusData
        }

        private enum PacketCreationTypeEnum
        {
            CommandPacket,
            TestModePacket
        }

        private enum ReceiverInitializationStepsEnum
        {
            None,
            GetReceiverStatus,
            PrepareForAutoDetection,
            EraseInit,
            ReadParameters,
            DetectRightMostReceiver,
            DetectLeftMostReceiver,
            DetectOrderOfCenterReceivers,
            EnableShootingForReceivers,
            EndAutoDetection,
            SetMasterReceiver,
            SetTimeWindow,
            PostOrderProcessing,
            PostVerify
        }

        private enum StartMeasureStepsEnum
        {
            SetBitMode,
            SetTriggerParameters,
            SetChannelIfMixedMode,
            SetStacks,
            StartMeasure
        }

        public enum StartMeasureModeEnum
        {
            Normal,
            SingleChannel,
            SingleReceiver
        }

        public enum ScanResultEnum
        {
            Ok,
            ScanAborted,
            ScanningOngoing
        }

        /// <summary>
        /// Word indices in the 39-word answer to SYSTEM_READ_PARAMETERS; word 0 is the firmware
        /// and word 1 the FPGA version.
        /// </summary>
        private enum ReceiverPropertyIndices
        {
            PmacRevision = 2,
            AntennaId,
            AntennaModel,
            FpgaRevision,
            DelayAdjustment,
            AntennaNumber,
            InternalChannelSetting,
            Samples,
            Runs,
            Stacks,
            AutoStacks,
            RepeatRate,
            AdcFrequency,
            ClockChipFrequency,
            ClippedSamples,
            SignalPosition
        }

        #endregion
    }
}
