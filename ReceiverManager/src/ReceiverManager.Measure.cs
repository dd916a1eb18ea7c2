/*
 * Sends the measurement setup commands to the project's receivers and runs the start and stop of a
 * measurement. StartMeasure runs a fixed sequence of steps: bit mode, trigger parameters (built by
 * SetTriggerParametersOnMasterReceiver), mixed-mode channels, stacks, then the start command. It
 * stops at the first step that sets an error or when _shallQuit is set. The project's
 * ReceiverList, ProjectStatus and the write-process task fields are shared state that these
 * methods read and change. StopMeasure either sends stop commands or, for manual triggering, marks
 * each receiver with the last trace numbers it has seen. The Subscribe and UnSubscribe helpers
 * attach and detach the receiver change handlers in pairs.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData;

namespace ReceiverManager
{
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService

    {
        /// <summary>
        /// Sends both time-window values to every receiver, then waits once for all the answers.
        /// The loop condition checks status.IsSuccess, so the first failed send records that
        /// receiver's serial number and no further receivers are contacted. The wait still runs
        /// after a failed send, and a timeout replaces the status with a GenericError.
        /// </summary>
        private ResultStatus SetTimeWindowForReceivers(uint repeatRoundTime, uint repeatDelay)
        {
            var status = new ResultStatus();


            for (int i = 0; status.IsSuccess && i < _project.ReceiverList.Count; i++)
            {
                // Both uints are packed big-endian into one payload, in the order round time then
                // delay.
                var list = ByteOrderManager.ToByteArrayFromBigEndian(repeatRoundTime, repeatDelay);


                var packet = CreatePacketForReceiverCommandNewStructure(CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_TIME_WINDOW, list);




                if (SendPacketToReceiverNewStructure(packet, _project.ReceiverList[i].IpEndPoint,
                    CommandGroupEnum.MEASURE_SETTINGS,
                    CommandWithGroupsEnum.MEASURE_SETTINGS_TIME_WINDOW, AnswerWaitModeEnum.Wait, out _).IsError)
                {
                    status.SerialNumberOfReceiver = _project.ReceiverList[i].SerialNumberAsNumber;
                    status.SetError(status.ErrorCode,
                        String.Format(MessageStringResource.Error_SendingCommandError_String,
                            CommandWithGroupsEnum.MEASURE_SETTINGS_TIME_WINDOW, _project.ReceiverList[i].IpEndPoint.Address));
                }
            }


            // The answers are gathered by a single shared wait, not one wait per send. On success
            // the answers are cleared so that the next command's wait does not count these
            // replies.
            if (WaitForAnswers(_timeoutForAnswer, out _, true) == StatusMessageEnum.Ok)
            {
                _receivedAnswers.Clear();
            }
            else
            {
                status.SetError(ErrorCodesCommonEnum.GenericError,
                    MessageStringResource.TimeoutWhen_Text + " " +
                    MessageStringResource.timeoutExt_settingTimeWindow_Text + "!");
            }

            return status;
        }

        /// <summary>
        /// Configures triggering only on the master receiver of the given array, and each command
        /// is sent only if the previous one succeeded. The wheel order is source, wheel mode, wheel
        /// condition, then direction. Time triggering needs only source and time condition. A
        /// negative MasterReceiverIndex means the array has no master and gives an error without
        /// sending anything.
        /// </summary>
        private ResultStatus SetTriggerParametersOnMasterReceiver(int arrayIndex, TriggerSourceEnum triggerSource,
            TriggerModeForWheelEnum triggerMode, uint triggerInterval, short measureDirection)
        {
            var status = new ResultStatus();


            if (_project.ReceiverList.ArrayInformation[arrayIndex].MasterReceiverIndex >= 0)
            {
                var receiver = _project.ReceiverList[_project.ReceiverList.ArrayInformation[arrayIndex].MasterReceiverIndex];


                // The source travels as a character code widened to int and made big-endian: 'W'
                // for wheel, otherwise 'T'.
                var triggerTypes = ByteOrderManager.ToBigEndian((int)(triggerSource == TriggerSourceEnum.Wheel ? 'W' : 'T'));


                status = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.TRIG_SETTINGS,
                    CommandWithGroupsEnum.TRIG_SETTINGS_SOURCE,
                    AnswerWaitModeEnum.WaitAndIgnoreAnswer, triggerTypes);






                if (status.IsSuccess)
                {
                    if (triggerSource == TriggerSourceEnum.Wheel)
                    {
                        // Normal wheel triggering maps to the two-way wheel mode. Any other mode,
                        // such as one-directional, maps to one-way.
                        var wheelMode = (uint)(triggerMode == TriggerModeForWheelEnum.Normal
                            ? WheelMeasureModesEnum.TwoWay
                            : WheelMeasureModesEnum.OneWay);


                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Trigger:{triggerSource}. trigger mode:{wheelMode}, " +
                            $"Trigger interval:{triggerInterval}, direction:{measureDirection}; Trig distance: {_project.TriggerDistanceInMetersForWheel}m");


                        var wheelModes = ByteOrderManager.ToBigEndian(wheelMode);


                        status = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.TRIG_SETTINGS,
                            CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_MODE,
                            AnswerWaitModeEnum.WaitAndIgnoreAnswer, wheelModes);


                        if (status.IsSuccess)
                        {
                            // The interval is packed with a second value of 0. This gives the same
                            // two-value layout that the time-window payload uses.
                            var list = ByteOrderManager.ToByteArrayFromBigEndian(triggerInterval, 0);


                            status = CreateAndSendPacketForReceiverNewStructure(receiver,
                                CommandGroupEnum.TRIG_SETTINGS, CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_CONDITION,
                                AnswerWaitModeEnum.WaitAndIgnoreAnswer, list);
                        }

                        if (status.IsSuccess)
                        {
                            // The short direction is widened to int so that it is sent as a full
                            // 4-byte big-endian value; a direction of -1 keeps its sign.
                            var bytes = ByteOrderManager.ToBigEndian((int)measureDirection);


                            status = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.TRIG_SETTINGS,
                                CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_DIRECTION,
                                AnswerWaitModeEnum.WaitAndIgnoreAnswer, bytes);
                        }
                    }
                    else
                    {
                        _logger.WriteLog(LogLevelEnum.Info,
                            $"Trigger:{triggerSource}. Trigger interval:{triggerInterval}");


                        var list = ByteOrderManager.ToByteArrayFromBigEndian(triggerInterval, 0);


                        status = CreateAndSendPacketForReceiverNewStructure(receiver, CommandGroupEnum.TRIG_SETTINGS,
                            CommandWithGroupsEnum.TRIG_SETTINGS_TIME_CONDITION,
                            AnswerWaitModeEnum.WaitAndIgnoreAnswer, list);
                    }
                }


                // On any failed step, the message is replaced with one that carries the error
                // code, and the code itself is kept.
                if (status.IsError)
                {
                    status.SetError(status.ErrorCode, "\nSuccess value from start calls:" + status.ErrorCode);
                }
            }
            else
            {
                status.SetError(ErrorCodesCommonEnum.GenericError, MessageStringResource.Error_NoMasterAntennaInArray_Text);
            }

            return status;
        }



        /// <summary>
        /// Starts the background trace and battery-level writers at most once. Each field is filled
        /// only when it is null, so calling this again while the fields are set starts no duplicate
        /// tasks. Both tasks share one cancellation token, so cancelling that source affects both.
        /// </summary>
        private void StartDataWriteProcesses()
        {
            if (_cancellationTokenSourceForWriteProcesses == null)
            {
                _cancellationTokenSourceForWriteProcesses = new CancellationTokenSource();
            }

            if (_traceWriteProcessTask == null)
            {
                _traceWriteProcessTask = Task.Run(() => WriteProcessForTraces(_cancellationTokenSourceForWriteProcesses.Token),
                    _cancellationTokenSourceForWriteProcesses.Token);
            }

            if (_traceAndBatteryLevelWriteProcessTask == null)
            {
                _traceAndBatteryLevelWriteProcessTask = Task.Run(WriteProcessForTraceAndBatteryLevels, _cancellationTokenSourceForWriteProcesses.Token);
            }
        }


        /// <summary>
        /// Runs the start steps in array order. Each step replaces or adds to resultStatus, and the
        /// loop breaks on the first error, so later steps never run after a failure. The project
        /// passed in supplies names and trigger settings, while _project supplies the receiver list
        /// and status.
        /// </summary>
        private ResultStatus StartMeasure(IProject project, StartMeasureModeEnum startMode = StartMeasureModeEnum.Normal)
        {
            // The tick position is reset so that a new measurement does not continue from the
            // previous run's position.
            _lastTickPos = 0;
            var resultStatus = new ResultStatus();


            // The writers are started before any command is sent, so they are ready for traces as
            // soon as receivers begin sending.
            StartDataWriteProcesses();


            var array = new StartMeasureStepsEnum[]
            {
                StartMeasureStepsEnum.SetBitMode,
                StartMeasureStepsEnum.SetTriggerParameters,
                StartMeasureStepsEnum.SetChannelIfMixedMode,
                StartMeasureStepsEnum.SetStacks,
                StartMeasureStepsEnum.StartMeasure
            };


            // Stop commands recorded for unconnected units in an earlier run are forgotten, so
            // they can be sent again in this run.
            _sentStopCommandsToNonConnectedUnits.Clear();


            _logger.WriteLog(LogLevelEnum.Info,
        $"Starting measure for project {project.Name} " +
        $"with {project.ChannelCountForCurrentSwath} channels. Swath {project.ProjectStatus.Swath}, " +
        $"Samples:{project.Samples}");


            _logger.WriteLog(LogLevelEnum.Info, $"Existing receivers:{_project.ReceiverList.Count}. Receivers IP:{string.Join(", ", _project.ReceiverList.Select(o => o.IpEndPoint.Address))}");



            foreach (var step in array)
            {
                // A step runs only while no quit is requested and no error text is set. The
                // IsError check below ends the loop for the remaining steps.
                if (!_shallQuit && string.IsNullOrEmpty(resultStatus.Error))
                {
                    switch (step)
                    {
                        case StartMeasureStepsEnum.SetBitMode:
                            resultStatus = SetBitModeForReceivers(_project.BitMode);
                            if (resultStatus.IsSuccess)
                            {
                                _logger.WriteLog(LogLevelEnum.Info,
                                    $"Starting measure. Bit mode set successfully to {project.BitMode}");
                            }
                            else
                            {
                                _logger.WriteLog(LogLevelEnum.Error,
                                    $"Starting measure error. Bit mode could not be set. Error:{resultStatus.Error}");
                            }


                            // First requires at least one receiver; on an empty list it throws.
                            // The comparisons below only decide how the settings are logged: one
                            // line for all receivers, or one line per receiver when any differ.
                            var first = _project.ReceiverList.First();
                            var anyDifferentAutoStack = _project.ReceiverList.Any(o =>
                                (o.AutoStacks != first.AutoStacks) || (o.Stacks != first.Stacks));
                            var anyDifferentAutoSampleSettings =
                                _project.ReceiverList.Any(o => o.SamplesToUse != first.SamplesToUse);




                            if (anyDifferentAutoStack || anyDifferentAutoSampleSettings)
                            {
                                foreach (var receiver in _project.ReceiverList)
                                {
                                    _logger.WriteLog(LogLevelEnum.Info, $"Receiver {receiver.Name} has autostack={receiver.AutoStacks}, with stacks={receiver.Stacks}; Samples:{receiver.SamplesToUse}");
                                }
                            }
                            else
                            {
                                _logger.WriteLog(LogLevelEnum.Info, $"All receivers has autostack={first.AutoStacks}, with stacks={first.Stacks}; Samples:{first.SamplesToUse}");
                            }
                            break;
                        case StartMeasureStepsEnum.SetTriggerParameters:
                            var triggerInterval = 0u;
                            var triggerMode = TriggerModeForWheelEnum.Normal;
                            var triggerDirection = 0;
                            switch (project.TriggerSourceType)
                            {
                                case TriggerSourceEnum.Time:
                                    // The time interval is scaled by 1000 and rounded, so 0.05
                                    // becomes 50. A value small enough to round to 0 is rejected,
                                    // because a zero interval cannot trigger.
                                    triggerInterval = (uint)Math.Round(project.TriggerIntervalTime * 1000, 0);

                                    if (triggerInterval == 0)
                                    {
                                        resultStatus.SetError(ErrorCodesCommonEnum.GenericError,
                                            MessageStringResource.Error_TimeIntervalIsZero_Text);
                                    }
                                    break;
                                case TriggerSourceEnum.Wheel:
                                    if (project.WheelConfiguration != null)
                                    {

                                        // The tick multiplier is 1 in normal resolution. High
                                        // resolution uses 2 for a one-directional wheel and 4
                                        // otherwise. For example, calibration 1000, multiplier 4
                                        // and a trigger distance of 0.05 gives an interval of 200
                                        // ticks.
                                        var tickSetting = 1;
                                        if (_project.WheelTriggerResolutionMode == WheelTriggerResolutionModes.High)
                                        {
                                            if (_project.WheelConfiguration.OneDirectionalWheel)
                                            {
                                                tickSetting = 2;
                                            }
                                            else
                                            {
                                                tickSetting = 4;
                                            }
                                        }

                                        triggerInterval = (uint)Math.Round(project.WheelConfiguration.Calibration * tickSetting * project.TriggerDistanceInMetersForWheel, 0);

                                        triggerMode = project.WheelConfiguration.OneDirectionalWheel ? TriggerModeForWheelEnum.OneDirectional : TriggerModeForWheelEnum.Normal;
                                        if (project.WheelMeasurementDirection != DirectionEnum.Automatic)
                                        {
                                            triggerDirection = (int)project.WheelMeasurementDirection;
                                        }
                                        else
                                        {
                                            // In automatic mode the direction comes from the ticks
                                            // direction seen so far, times the wheel's configured
                                            // direction.
                                            triggerDirection = (int)_project.ProjectStatus.WheelTicksDirection * project.WheelConfiguration.Direction;
                                        }
                                        var receiver = project.GetMasterReceiver(0);
                                        // The null-conditional check with == true skips this
                                        // command when there is no master receiver or its firmware
                                        // lacks high-resolution support. When the command is sent,
                                        // its status replaces resultStatus, so a failure here
                                        // stops the trigger setup below.
                                        if (receiver?.HasSupportedFirmwareForFunctionality(ReceiverFunctionality.WheelTriggerHighResolutionMode) == true)
                                        {

                                            resultStatus = PerformCommandWithParameters(receiver, CommandGroupEnum.WHEEL_SETTINGS, CommandWithGroupsEnum.WHEEL_SETTINGS_HIGH_PERCISION_MODE,
                                             new[] { (uint)(project.WheelTriggerResolutionMode == WheelTriggerResolutionModes.High ? 1 : 0) }, AnswerWaitModeEnum.WaitAndIgnoreAnswer);



                                        }
                                    }
                                    else
                                    {
                                        resultStatus.SetError(ErrorCodesCommonEnum.GenericError, MessageStringResource.Error_NoValidWheelSelectedAndTriggerTypeIsWheel_Text);
                                        _logger.WriteLog(LogLevelEnum.Error, resultStatus.Error);
                                    }
                                    break;
                                case TriggerSourceEnum.Manual:
                                    break;
                                default:
                                    resultStatus.SetError(ErrorCodesCommonEnum.GenericError, $"The trigger source for the project is invalid! Trigger source:{project.TriggerSourceType}");
                                    _logger.WriteLog(LogLevelEnum.Error, resultStatus.Error);
                                    break;
                            }

                            // Manual triggering sends no trigger parameters, and an error from the
                            // switch above also skips this call.
                            if (string.IsNullOrEmpty(resultStatus.Error) && project.TriggerSourceType != TriggerSourceEnum.Manual)
                            {
                                resultStatus = SetTriggerParametersOnMasterReceiver(0, project.TriggerSourceType,
                                    triggerMode, triggerInterval,
                                    (short)(project.TriggerSourceType == TriggerSourceEnum.Wheel
                                    ? triggerDirection * project.WheelConfiguration.Direction : 1));
                                if (resultStatus.IsSuccess)
                                {
                                    _logger.WriteLog(LogLevelEnum.Info,
                                        $"Starting measure. Trigger parameters set successfully");
                                }
                                else
                                {
                                    _logger.WriteLog(LogLevelEnum.Error,
                                        $"Starting measure error. Trigger parameters not set. Error:{resultStatus.Error}");
                                }
                            }
                            break;
                        case StartMeasureStepsEnum.SetChannelIfMixedMode:
                            // In mixed receiver mode, every receiver is set to internal channel A
                            // before the measurement starts.
                            if (ReceiverMode == ReceiverConfigurationModeEnum.Mixed)
                            {
                                foreach (var receiver in project.ReceiverList)
                                {
                                    SetInternalChannels(receiver, RadarChannelSelectionEnum.A, false);
                                }
                            }
                            break;
                        case StartMeasureStepsEnum.SetStacks:
                            if (startMode == StartMeasureModeEnum.SingleReceiver)
                            {
                                for (int k = 0; k < Receivers.Count; k++)
                                {
                                    SetAutoStacksForReceivers(null, false);

                                }
                            }
                            break;
                        case StartMeasureStepsEnum.StartMeasure:
                            // Integer division gives bytes per sample, so a 16-bit mode gives 2
                            // and a 32-bit mode gives 4. Trace processing uses this value to read
                            // the sample data.
                            _processTraceData.bytePerSample = _project.BitMode / 8;
                            // The measurement is marked ongoing before the start command, so early
                            // data is accepted. It is reset to false below if the start fails.
                            // With manual triggering it stays true, but MeasureStarted is not
                            // called.
                            _project.ProjectStatus.MeasureOngoing = true;
                            // The number of frames per trace is derived from the sample count, so
                            // incoming packets can be grouped into traces.
                            _project.SetDataPacketsPerTrace(GetNumberOfFramesPerTrace(project.Samples));
                            _logger.WriteLog(LogLevelEnum.Info, $"Start measure prepared! Samples:{_project.Samples}");
                            _project.ProjectStatus.Clear(ClearEnum.OnlyCurrentMeasureStatus);


                            if (project.TriggerSourceType != TriggerSourceEnum.Manual)
                            {
                                var status = SendStartCommandToReceivers(startMode);
                                if (status.IsError)
                                {
                                    // The receiver's serial number is copied over as well, because
                                    // the status event text below reports it.
                                    resultStatus.SetError(status);
                                    resultStatus.SerialNumberOfReceiver = status.SerialNumberOfReceiver;
                                    _project.ProjectStatus.MeasureOngoing = false;
                                    _logger.WriteLog(LogLevelEnum.Error, $"Starting measure error. Start command unsuccessful. Error:{resultStatus.Error}");
                                    //important: for ui update, do not change this message
                                    SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, $"Could not start a measure for receiver {resultStatus.SerialNumberOfReceiver}. Error {resultStatus.Error}");
                                }
                                else
                                {
                                    _logger.WriteLog(LogLevelEnum.Info, $"Measure started. Swath {_project.ProjectStatus.Swath}");
                                    _project.MeasureStarted();
                                }
                            }
                            break;
                    }
                }
                if (resultStatus.IsError)
                {
                    break;
                }
            }

            if (resultStatus.IsSuccess)
            {
                _logger.WriteLog(LogLevelEnum.Info, $"Start measure success");
            }
            else
            {
                _logger.WriteLog(LogLevelEnum.Info, $"Start measure failed:{resultStatus.ErrorCode}. Error:{resultStatus.Error}");
            }

            return resultStatus;
        }


        /// <summary>
        /// Stops a measurement in one of two ways. Time or wheel triggering sends stop commands to
        /// the receivers. Manual triggering sends no command and instead records, for each
        /// receiver, the last trace numbers it expects. MeasureStopped is called in both cases,
        /// even when a stop command failed.
        /// </summary>
        private ResultStatus StopMeasure()
        {
            var result = new ResultStatus();

            _logger.WriteLog(LogLevelEnum.Info, $"Stop measure triggered");

            // The status stays null for manual triggering, which is why the check near the end
            // tests for null before reading IsError.
            OperationResult<ulong> status = null;

            if (_project.TriggerSourceType != TriggerSourceEnum.Manual)
            {
                // The stop result's ReturnValue holds the receiver identifier that the status
                // event reports.
                if ((status = SendStopCommandToReceivers()).IsError)
                {
                    //important: no changes, needed for ui updates
                    SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, $"Could not stop measure for receiver {status.ReturnValue}. ErrorCode {status.ErrorCode}");
                }
            }
            else
            {
                foreach (var receiver in ReceiverList)
                {
                    var channelData = receiver.GetChannelData();
                    // Receivers without channel data are skipped, so they get no pending stop.
                    if (channelData != null && channelData.Count() > 0)
                    {
                        // Channel B alone uses slot 0 for B and reports 0 for A. Channel A alone
                        // uses slot 0 for A and 0 for B. Any other setting reads A from slot 0 and
                        // B from slot 1.
                        var number = (uint)(receiver.InternalChannelSetting == (int)RadarChannelSelectionEnum.B ? 0 : channelData[0].LastTracesNumber);
                        var numberB = 0U;
                        if (receiver.InternalChannelSetting != (int)RadarChannelSelectionEnum.A)
                        {
                            numberB = (uint)(receiver.InternalChannelSetting == (int)RadarChannelSelectionEnum.B ? channelData[0].LastTracesNumber : channelData[1].LastTracesNumber);
                        }
                        receiver.SetStopPending(number, numberB);
                    }
                }
            }


            // The project is told that the measurement has stopped whatever the outcome of the
            // stop commands.
            _project.MeasureStopped();

            if (status != null && status.IsError)
            {
                result.SetError(status);
            }

            _logger.WriteLog(LogLevelEnum.Info, $"Stop measure sent with status:{result.ErrorCode}. {(result.IsError ? ("Error :" + result.Error) : "")}");

            return result;
        }

        /// <summary>
        /// Attaches the change handlers to each receiver and to its Status object. C# events allow
        /// duplicates, so subscribing the same receivers twice makes each handler run twice for
        /// every change.
        /// </summary>
        private void SubscribeReceiverEvents(System.Collections.Generic.IList<IReceiverInfo> receivers)
        {
            foreach (var receiver in receivers)
            {
                receiver.PropertyChanged += Receiver_PropertyChanged;
                receiver.Status.PropertyChanged += ReceiverStatus_PropertyChanged;
            }
        }
        /// <summary>
        /// Detaches the same handler pairs. Each call removes one subscription, so it must be
        /// matched one-to-one with SubscribeReceiverEvents calls for the same receivers.
        /// </summary>
        private void UnSubscribeReceiverEvents(System.Collections.Generic.IList<IReceiverInfo> receivers)
        {
            foreach (var receiver in receivers)
            {
                receiver.PropertyChanged -= Receiver_PropertyChanged;
                receiver.Status.PropertyChanged -= ReceiverStatus_PropertyChanged;
            }
        }


    }
}
