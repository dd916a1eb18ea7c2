/*
 * Drives the configuration, start and stop of a measurement across the project's receivers.
 * StartMeasure starts the background trace writers, then runs a fixed sequence of steps: bit mode,
 * trigger parameters, mixed-mode channels, stacks, and the start command. It stops at the first
 * error. The trigger step derives an interval from the time or wheel settings and passes it to
 * SetTriggerParametersOnMasterReceiver, which sends a chain of scan commands to the array's master
 * receiver. StopMeasure either sends stop commands or, when triggering is disabled, marks each
 * receiver as stop-pending with its last trace numbers. Other helpers push a time window to every
 * receiver and attach or detach receiver change handlers, with _project and its ProjectStatus as
 * the state they share.
 */
using QuadaLor.Core;
using QuadaLor.Core.NET;
using Prism.Events;
using RaptorData;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
namespace ReceiverManager
{
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        #region Common
        /// <summary>
        /// Sends the same round-trip time and repeat delay, packed big-endian, to each receiver in
        /// turn, then waits once for all answers. If a send failure leaves the result unsuccessful,
        /// the loop condition stops further sends, and the failing receiver's serial number and
        /// address go into the result. The wait runs even after a send error, and a timeout
        /// replaces the result's error with a timeout code.
        /// </summary>
        private ResultStatus SetTimeWindowForReceivers(uint repeatRoundTime, uint repeatDelay)
        {
            ResultStatus result = new ResultStatus(0);
            string answerMessage;
            for (int i = 0; result.IsSuccess && (i < _project.ReceiverList.Count); i++)
            {
                byte[] bytes = ByteOrderManager.ToByteArrayFromBigEndian(repeatRoundTime, repeatDelay);
                byte[] txPacket = CreatePacketForReceiverCommandNewStructure(CommandGroupEnum.GENERAL_COMMAND, CommandWithGroupsEnum.GENERAL_SET_RTT_REP_DELAY_COMMAND, bytes, true);
                if (SendPacketToReceiverNewStructure(txPacket, _project.ReceiverList[i].IpEndPoint, CommandGroupEnum.GENERAL_COMMAND, CommandWithGroupsEnum.GENERAL_SET_RTT_REP_DELAY_COMMAND, AnswerWaitModeEnum.ANSWER_WAIT, out answerMessage).IsError)
                {
                    result.SerialNumberOfReceiver = _project.ReceiverList[i].SerialNumberAsNumber;
                    result.SetError(result.ErrorCode, string.Format(MessageStringResource.Error_SendingCommandError_String, CommandWithGroupsEnum.GENERAL_SET_RTT_REP_DELAY_COMMAND, _project.ReceiverList[i].IpEndPoint.Address));
                }
            }
            var answerReceived = WaitForAnswers(_timeoutForAnswer, out answerMessage, true);
            // Collected answers are cleared only when the wait reports STATUS_OK; on timeout they
            // are left in place.
            if (answerReceived == StatusMessageEnum.STATUS_OK)
            {
                _receivedAnswers.Clear();
            }
            else
            {
                result.SetError(ErrorCodesCommonEnum.ERR_CODE_TIMEOUT, MessageStringResource.TimeoutWhen_Text + " " + MessageStringResource.timeoutExt_settingTimeWindow_Text + "!");
            }
            return result;
        }

        /// <summary>
        /// Configures triggering on the master receiver of the array at arrayIndex. A negative
        /// MasterReceiverIndex means there is no master and gives an error without sending
        /// anything. Each command is sent only if the previous one succeeded, so the chain ends at
        /// the first failure.
        /// </summary>
        private ResultStatus SetTriggerParametersOnMasterReceiver(int arrayIndex, TriggerSourceEnum triggerSource, TriggerModeForWheelEnum triggerMode, uint triggerInterval, short measureDirection)
        {
			ResultStatus result = new ResultStatus(0);
            if (_project.ReceiverList.ArrayInformation[arrayIndex].MasterReceiverIndex >= 0)
            {
                IReceiverInfo masterReceiver = _project.ReceiverList[_project.ReceiverList.ArrayInformation[arrayIndex].MasterReceiverIndex];
                // The trigger source goes as a single character code in a big-endian int: 'W' for
                // the wheel sensor and 'T' for every other source.
                byte[] bytes = ByteOrderManager.ToBigEndian(triggerSource == TriggerSourceEnum.WheelSensor ? (int)'W' : (int)'T');//87W,84T
                result = CreateAndSendPacketForReceiverNewStructure(masterReceiver, CommandGroupEnum.SCAN_COMMAND, CommandWithGroupsEnum.SCAN_CMD_TRIGGER, AnswerWaitModeEnum.DONT_WAIT, bytes);
                if (result.IsSuccess)
                {
                    if (triggerSource == TriggerSourceEnum.WheelSensor)
                    {
                        // Forward maps to trigger type 0 and any other mode to 2. StartMeasure
                        // chooses Backward for non-directional wheels, so those wheels get type 2.
                        uint triggerType = (uint)(triggerMode == TriggerModeForWheelEnum.TriggerForward ? 0 : 2);
                        _logger.WriteLog(LogLevelEnum.Debug, string.Format("Trigger:{0}. trigger mode:{1}, Trigger interval:{2}, direction:{3}; Trig distance: {4}m", triggerSource, triggerType, triggerInterval, measureDirection, _project.TriggerDistanceInMetersForWheel));
                        bytes = ByteOrderManager.ToBigEndian(triggerType);
                        result = CreateAndSendPacketForReceiverNewStructure(masterReceiver, CommandGroupEnum.SCAN_COMMAND, CommandWithGroupsEnum.SCAN_CMD_TRIGGER_TYPE, AnswerWaitModeEnum.NO_ANSWER, bytes);
                        if (result.IsSuccess)
                        {
                            // The interval is sent together with a second, zero word, both for
                            // wheel and for time sources.
                            bytes = ByteOrderManager.ToByteArrayFromBigEndian(triggerInterval, (uint)(0));
                            result = CreateAndSendPacketForReceiverNewStructure(masterReceiver, CommandGroupEnum.SCAN_COMMAND, CommandWithGroupsEnum.SCAN_CMD_TRIGGER_PARAM, AnswerWaitModeEnum.NO_ANSWER, bytes);
                        }
                        if (result.IsSuccess)
                        {
                            // StartMeasure passes the product of its measure direction and the
                            // wheel's Direction here, sent as a big-endian int.
                            bytes = ByteOrderManager.ToBigEndian((int)measureDirection);
                            result = CreateAndSendPacketForReceiverNewStructure(masterReceiver, CommandGroupEnum.SCAN_COMMAND, CommandWithGroupsEnum.SCAN_CMD_TRIGGER_DIRECTION, AnswerWaitModeEnum.NO_ANSWER, bytes);
                        }
                    }
                    else
                    {
                        _logger.WriteLog(LogLevelEnum.Debug, string.Format("Trigger:{0}. Trigger interval:{1}", triggerSource, triggerInterval));
                        bytes = ByteOrderManager.ToByteArrayFromBigEndian(triggerInterval, (uint)(0));
                        result = CreateAndSendPacketForReceiverNewStructure(masterReceiver, CommandGroupEnum.SCAN_COMMAND, CommandWithGroupsEnum.SCAN_CMD_TRIGGER_PARAM, AnswerWaitModeEnum.NO_ANSWER, bytes);
                    }
                }
                if (result.IsError)
                {
                    // Replaces the error text with one that carries the error code, keeping the
                    // code itself.
                    result.SetError(result.ErrorCode, "\nSuccess value from start calls:" + (result.ErrorCode).ToString());
                }
            }
            else
            {
                // The missing-master case reuses the timeout error code.
                result.SetError(ErrorCodesCommonEnum.ERR_CODE_TIMEOUT, MessageStringResource.Error_NoMasterAntennaInArray_Text);
            }
            return result;
        }

        /// <summary>
        /// Starts the two background writers lazily. Each field is filled only when it is null, so
        /// repeated calls reuse the running tasks and the same cancellation source. The trace
        /// writer receives the token, but the trace-and-battery writer does not, so cancelling only
        /// keeps that writer from starting if it happens before the task is scheduled.
        /// </summary>
        private void StartDataWriteProcesses()
        {
            if (_cancellationTokenSourceForWriteProcesses == null)
            {
                _cancellationTokenSourceForWriteProcesses = new CancellationTokenSource();
            }

            if (_traceWriteProcessTask == null)
            {
                _traceWriteProcessTask = Task.Run(() => WriteProcessForTraces(_cancellationTokenSourceForWriteProcesses.Token), _cancellationTokenSourceForWriteProcesses.Token);
            }

            if (_traceAndBatteryLevelWriteProcessTask == null)
            {
                _traceAndBatteryLevelWriteProcessTask = Task.Run(() => WriteProcessForTraceAndBatteryLevels(), _cancellationTokenSourceForWriteProcesses.Token);
            }
        }
        #endregion

        #region Project methods

        /// <summary>
        /// Runs the start steps in array order. Before each step it checks _shallQuit and the error
        /// text, and after each step it breaks on IsError. If _shallQuit is set, later steps are
        /// skipped silently and the result can still be success. _lastTickPos is reset and the
        /// writers are started before any receiver is touched.
        /// </summary>
        private ResultStatus StartMeasure(IProject project, StartMeasureModeEnum startMode = StartMeasureModeEnum.Normal)
        {
            _lastTickPos = 0;
			ResultStatus resultStatus = new ResultStatus(0);
			StartDataWriteProcesses();
            StartMeasureStepsEnum[] steps = new StartMeasureStepsEnum[] { StartMeasureStepsEnum.SetBitMode, StartMeasureStepsEnum.SetTriggerParameters, StartMeasureStepsEnum.SetChannelIfMixedMode, StartMeasureStepsEnum.SetStacks, StartMeasureStepsEnum.StartMeasure };
            // Clearing this record gives each measure a fresh list of stop commands sent to
            // non-connected units.
            _sentStopCommandsToNonConnectedUnits.Clear();
            _logger.WriteLog(LogLevelEnum.Debug, string.Format("Starting measure for project {0} with {1} channels. Swath {2}, Samples:{3}", project.Name, project.ChannelCountForCurrentSwath, project.ProjectStatus.Swath, project.Samples));
            _logger.WriteLog(LogLevelEnum.Debug, string.Format("Existing receivers:{0}. Receivers IP:{1}", _project.ReceiverList.Count, string.Join(", ", _project.ReceiverList.Select(o => o.IpEndPoint.Address))));

			foreach (StartMeasureStepsEnum step in steps)
			{
				if(!_shallQuit && string.IsNullOrEmpty(resultStatus.Error))
				{
					switch (step)
					{
						case StartMeasureStepsEnum.SetBitMode:
							resultStatus = SetBitModeForReceivers(_project.BitMode);
							_logger.WriteLog(resultStatus.IsSuccess ? LogLevelEnum.Debug : LogLevelEnum.Error, resultStatus.IsSuccess ? string.Format("Starting measure. Bit mode set successfully to {0}", project.BitMode) : string.Format("Starting measure error. Bit mode could not be set. Error:{0}", resultStatus.Error));
							// First() throws on an empty receiver list, so this step needs at
							// least one receiver. Both flags are true when any receiver differs
							// from the first in its stack or sample settings, which switches the
							// log to one line per receiver.
							var setFirstReceiverInfo = _project.ReceiverList.First();
							bool areStacksEqual = _project.ReceiverList.Any(o => o.AutoStacks != setFirstReceiverInfo.AutoStacks || o.Stacks != setFirstReceiverInfo.Stacks);
							bool areSamplesEqual = _project.ReceiverList.Any(o => o.SamplesToUse != setFirstReceiverInfo.SamplesToUse);
							if (areStacksEqual || areSamplesEqual)
							{
								foreach (var receiverInfo in _project.ReceiverList)
								{
									_logger.WriteLog(LogLevelEnum.Debug, string.Format("Receiver {0} has autostack={1}, with stacks={2}; Samples:{3}", receiverInfo.Name, receiverInfo.AutoStacks, receiverInfo.Stacks, receiverInfo.SamplesToUse));
								}
							}
							else
							{
								_logger.WriteLog(LogLevelEnum.Debug, string.Format("All receivers has autostack={0}, with stacks={1}; Samples:{2}", setFirstReceiverInfo.AutoStacks, setFirstReceiverInfo.Stacks, setFirstReceiverInfo.SamplesToUse));
							}
							break;
						case StartMeasureStepsEnum.SetTriggerParameters:
							//Blank out incase sweeps or feet.
							uint triggerInterval = 0;
							// These defaults stay in place for a disabled trigger source, for
							// which no trigger command is sent.
							TriggerModeForWheelEnum triggerModeForWheel = TriggerModeForWheelEnum.TriggerForward;
							int measureDirection = 0; 
							switch (project.TriggerSourceType)
							{
								case TriggerSourceEnum.TimeInSeconds:
									// Seconds become whole milliseconds: 0.25 s gives 250, while
									// 0.0004 s rounds to 0 and is rejected.
									triggerInterval = (uint)Math.Round(project.TriggerIntervalTime * 1000.0, 0);
									if (triggerInterval == 0)
									{
										resultStatus.SetError(ErrorCodesCommonEnum.ERR_CODE_TIMEOUT, MessageStringResource.Error_TimeIntervalIsZero_Text);
									}
									break;
								case TriggerSourceEnum.WheelSensor:

									if (project.WheelConfiguration != null)
									{
										// The calibration is multiplied by 1 for non-revolution
										// calibration, 2 for revolution non-directional and 4 for
										// revolution directional. For example, calibration 100,
										// factor 4 and a trigger distance of 0.05 m give an
										// interval of 20.
										int steppingFactor = 1;

										if (_project.WheelConfiguration.CalibrationType == WheelCallibrationType.Revolution)
										{
											if (_project.WheelConfiguration.DirectionalMode == WheelDirectionalTypes.NonDirectional)
											{
												steppingFactor = 2;
											}
											else
											{
												steppingFactor = 4;
											}
										}
										triggerInterval = (uint)Math.Round(project.WheelConfiguration.Calibration * steppingFactor * project.TriggerDistanceInMetersForWheel, 0);
										// Non-directional wheels use TriggerBackward, which
										// SetTriggerParametersOnMasterReceiver maps to trigger
										// type 2.
										triggerModeForWheel = (project.WheelConfiguration.DirectionalMode == WheelDirectionalTypes.NonDirectional ? TriggerModeForWheelEnum.TriggerBackward : TriggerModeForWheelEnum.TriggerForward);
										// A fixed direction uses the enum's integer value.
										// Bidirectional multiplies the current wheel tick
										// direction by the wheel's Direction, and the call below
										// multiplies by Direction again. For example, a tick
										// direction value of 1 and Direction -1 give -1 here and 1
										// in the sent packet.
										if (project.WheelMeasurementDirection != DirectionEnum.Bidirectional)
										{
											measureDirection = (int)project.WheelMeasurementDirection;
										}
										else
										{
											measureDirection = (int)_project.ProjectStatus.WheelTicksDirection * project.WheelConfiguration.Direction;
										}
										// Only a master receiver whose firmware supports wheel
										// tick calibration is sent the calibration type, 1 for
										// revolution and 0 otherwise. Its result replaces
										// resultStatus, so a failure there stops the trigger
										// setup. Without a master receiver the step continues.
										var receiver = project.GetMasterReceiver();
										if (receiver != null)
										{
											if (receiver.HasSupportedFirmwareForFunctionality(ReceiverFunctionality.WheelTickCalibration))
											{
												resultStatus = PerformCommandWithParameters(receiver, CommandGroupEnum.UPDATE_COMMAND, CommandWithGroupsEnum.UPDATE_WHEEL_CALIBRATION_CMD, new uint[] { (uint)(project.WheelConfiguration.CalibrationType == WheelCallibrationType.Revolution ? 1 : 0) });
											}
										}
									}
									else
									{
										resultStatus.SetError(ErrorCodesCommonEnum.ERR_CODE_TIMEOUT, MessageStringResource.Error_NoValidWheelSelectedAndTriggerTypeIsWheel_Text);
										_logger.WriteLog(LogLevelEnum.Error, resultStatus.Error);
									}
									break;
								case TriggerSourceEnum.Disabled:
									break;
								default:
									resultStatus.SetError(ErrorCodesCommonEnum.ERR_CODE_TIMEOUT, string.Format("The trigger source for the project is invalid! Trigger source:{0}", project.TriggerSourceType));
									_logger.WriteLog(LogLevelEnum.Error, resultStatus.Error);
									break;
							}
							if(string.IsNullOrEmpty(resultStatus.Error) && project.TriggerSourceType != TriggerSourceEnum.Disabled)
							{
								// Only the master of array 0 is configured, and non-wheel sources
								// always send direction 1.
								resultStatus = SetTriggerParametersOnMasterReceiver(0, project.TriggerSourceType, triggerModeForWheel, triggerInterval, project.TriggerSourceType == TriggerSourceEnum.WheelSensor ? (short)(measureDirection * project.WheelConfiguration.Direction) : (short)1);
								_logger.WriteLog(resultStatus.IsSuccess ? LogLevelEnum.Debug : LogLevelEnum.Error, resultStatus.IsSuccess ? string.Format("Starting measure. Trigger parameters set successfully") : string.Format("Starting measure error. Trigger parameters not set. Error:{0}", resultStatus.Error));
							}
							break;
						case StartMeasureStepsEnum.SetChannelIfMixedMode:
							// In mixed mode every receiver's internal channel is set to 0. The
							// return values are not checked, so this step does not change
							// resultStatus.
							if (ReceiverMode == ReceiverConfigurationModeEnum.Mixed)
							{
								foreach (IReceiverInfo receiver in project.ReceiverList)
								{
									SetInternalChannels(receiver, 0, false);
								}
							}
							break;
						case StartMeasureStepsEnum.SetStacks:
							// SetAutoStacksForReceivers is called once per receiver with null and
							// false, and its result is ignored.
							if(startMode == StartMeasureModeEnum.SingleReceiver)
							{
								//Workaround for autostack issue.
								for (int i = 0; i < Receivers.Count; i++)
								{
									SetAutoStacksForReceivers(null, false);
								}
							}
							break;
						case StartMeasureStepsEnum.StartMeasure:
							//By now every parameters should be in place so the last step is to start the actual measure.
							_processTraceData.bytePerSample = _project.BitMode / 8;
							// A failed start command below sets MeasureOngoing back to false.
							_project.ProjectStatus.MeasureOngoing = true;
							// Packets per trace are derived from the sample count before the
							// status is cleared and the start command goes out.
							_project.SetDataPacketsPerTrace(GetNumberOfFramesPerTrace(project.Samples));
							_logger.WriteLog(LogLevelEnum.Debug, string.Format("Start measure prepared! Samples:{0}", _project.Samples));

							_project.ProjectStatus.Clear(ClearEnum.ClearMeasure);
							//Start command should only be sent to the receiver if the program is in a radar mode.
							if (project.TriggerSourceType != TriggerSourceEnum.Disabled)
							{
								var startResult = SendStartCommandToReceivers(startMode);
								if (startResult.IsError)
								{
									// The receiver's error and serial number are copied so that
									// both the caller and the status event name the receiver that
									// failed.
									resultStatus.SetError(startResult);
									resultStatus.SerialNumberOfReceiver = startResult.SerialNumberOfReceiver;
									_project.ProjectStatus.MeasureOngoing = false;
									_logger.WriteLog(LogLevelEnum.Error, string.Format("Starting measure error. Start command unsuccessful. Error:{0}", resultStatus.Error));
									SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, string.Format("Could not start a measure for receiver {0}. Error {1}", resultStatus.SerialNumberOfReceiver, resultStatus.Error));
								}
								else
								{
									_logger.WriteLog(LogLevelEnum.Debug, string.Format("Measure started. Swath {0}", _project.ProjectStatus.Swath));
									_project.MeasureStarted();
								}
							}
							
							break;
						default:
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
                _logger.WriteLog(LogLevelEnum.Debug, string.Format("Start measure success"));
            }
            else
            {
                _logger.WriteLog(LogLevelEnum.Debug, string.Format("Start measure failed:{0}. Error:{1}", resultStatus.ErrorCode, resultStatus.Error));
            }
            return resultStatus;
        }

        /// <summary>
        /// Ends the measure in one of two ways. With triggering enabled it sends stop commands and
        /// reports a failure as a status event, using the returned value as the receiver
        /// identifier. With triggering disabled nothing is sent, and each receiver is instead
        /// marked stop-pending. MeasureOngoing is cleared either way, and only a failed stop
        /// command makes the result an error.
        /// </summary>
        private ResultStatus StopMeasure()
        {
			ResultStatus result = new ResultStatus(0);
            _logger.WriteLog(LogLevelEnum.Debug, string.Format("Stop measure triggered"));

			OperationResult<ulong> stopResult = null;
			if (_project.TriggerSourceType != TriggerSourceEnum.Disabled)
			{
				if ((stopResult = SendStopCommandToReceivers()).IsError)
				{
					SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, string.Format("Could not stop measure for receiver {0}. ErrorCode {1}", stopResult.ReturnValue, stopResult.ErrorCode));
				}
			}
			else
            {
                foreach (var receiver in ReceiverList)
                {
					IChannelData[] channelData = receiver.GetChannelData();
					if (channelData != null && channelData.Count() > 0)
					{
						// InternalChannelSetting 0 stops only channel A, read from channelData[0],
						// and 1 stops only channel B, also read from channelData[0]. Any other
						// value stops both, so channelData must then hold at least two entries. A
						// channel that is not stopped gets trace number 0.
						uint lastTraceNumberForChannelA = (uint)(receiver.InternalChannelSetting == 1 ? 0 : channelData[0].LastTracesNumber);
						uint lastTraceNumberForChannelB = 0;

						//If channel A and B need to be stopped.
						if (receiver.InternalChannelSetting != 0)
						{
							lastTraceNumberForChannelB = (uint)(receiver.InternalChannelSetting == 1 ? channelData[0].LastTracesNumber : channelData[1].LastTracesNumber);
						}

						receiver.SetStopPending(lastTraceNumberForChannelA, lastTraceNumberForChannelB);
					}
				}
            }
            _project.ProjectStatus.MeasureOngoing = false;
			if(stopResult is not null && stopResult.IsError)
			{
				result.SetError(stopResult);
			}
            _logger.WriteLog(LogLevelEnum.Debug, string.Format("Stop measure sent with status:{0}. {1}", result.ErrorCode, result.IsError ? "Error :" + result.Error : ""));
            return result;
        }

        #endregion

        #region Event handler
        /// <summary>
        /// Attaches both handlers to each receiver and to its Status object. C# events accept
        /// duplicates, so subscribing a receiver twice makes each change run the handlers twice.
        /// Every subscribe therefore needs a matching UnSubscribeReceiverEvents with the same
        /// receivers.
        /// </summary>
        void SubscribeReceiverEvents(IList<IReceiverInfo> receivers)
        {
            foreach (IReceiverInfo item in receivers)
            {
                item.PropertyChanged += Receiver_PropertyChanged;
                item.Status.PropertyChanged += ReceiverStatus_PropertyChanged;
            }
        }

        /// <summary>
        /// Detaches the same two handlers. Removing a handler that was never attached does nothing
        /// in C#, so receivers that were never subscribed are left unchanged.
        /// </summary>
        void UnSubscribeReceiverEvents(IList<IReceiverInfo> receivers)
        {
            foreach (IReceiverInfo item in receivers)
            {
                item.PropertyChanged -= Receiver_PropertyChanged;
                item.Status.PropertyChanged -= ReceiverStatus_PropertyChanged;
            }
        }
        #endregion
    }
}
