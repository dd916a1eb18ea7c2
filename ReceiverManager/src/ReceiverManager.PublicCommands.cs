using System;
using RaptorData;
using System.Threading.Tasks;
using System.Linq;
using System.Text.Json;
using System.Net;
using System.Threading;
using QuadaLor.Core;
using Prism.Events;
using QuadaLor.Core.NET;

namespace ReceiverManager
{
    /// <summary>
    /// Manages the communication with radar receivers based on type and version data.
    /// </summary>
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        #region Methods
        /// <summary>
        /// Gets if a command is supported by current version of a receiver.
        /// </summary>
        /// <param name="receiver">The receiver to check.</param>
        /// <param name="commandGroup">The first selector for the command.</param>
        /// <param name="command">The second selector for the command.</param>
        /// <returns>True if it's supported, otherwise false.</returns>
        public bool IsCommandSupportedForReceiver(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command)
        {
            if (commandGroup == CommandGroupEnum.ANTENNA_SETTINGS)
            {
                if (command == CommandWithGroupsEnum.ANTENNA_SETTINGS_ZERO_LEVEL || command == CommandWithGroupsEnum.ANTENNA_SETTINGS_ZERO_LEVEL)
                {
                    // The top byte of the FPGA version, after shifting off the low 8 bits, is
                    // formatted as two uppercase hex digits so it can be compared with the family
                    // codes below. For example, 0xBA12 becomes "BA".
                    string fpgaVersion = (receiver.FPGAversion >> 8).ToString("X2");
                    // Zero-time-sample commands need both a matching FPGA family and a minimum
                    // firmware version. Any other FPGA family is rejected whatever its firmware
                    // version.
                    return (fpgaVersion != "BA" && fpgaVersion != "BD")
                        ? false
                        : receiver.FirmwareVersion >= 1344275202u;
                }
            }
            else if (commandGroup == CommandGroupEnum.ANTENNA_SETTINGS)
            {
                if (command == CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION)
                {
                    // Delay adjustment is refused only for the "BA" FPGA family. Every other
                    // family, including unknown ones, is treated as supported.
                    return (receiver.FPGAversion >> 8).ToString("X2") != "BA";
                }
            }

            // Default is supported
            return true;
        }

        /// <summary>
        /// Checks if provided receiver uses a firmware version that is supported by the application.
        /// </summary>
        /// <param name="receiver">The reciever to check.</param>
        /// <returns>True if the firmware version is supported, otherwise false.</returns>
        public bool IsFirmwareVersionSupported(IReceiverInfo receiver)
        {
            // Only Voyager and Surveyor system types have a minimum firmware version here. Every
            // other system type is reported as unsupported.
            switch (receiver.SystemType)
            {
                case SystemTypeEnum.Crossover:
                    return receiver.FirmwareVersion >= 1344276480u;
                case SystemTypeEnum.Raptor:
                    return receiver.FirmwareVersion >= 1224737062;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Takes a command for a receiver, makes sure the receiver will get it, and confirms result.
        /// </summary>
        /// <param name="receiver">The receiver for the command</param>
        /// <param name="command">The command to perform</param>
        /// <param name="parameters">Optional parameters for the command.</param>
        /// <param name="waitMode">The expected wait mode for the receiver answer.</param>
        /// <returns>A ResultStatus object, containing any return value as well as error status.</returns>
        public ResultStatus<uint[]> PerformCommand(IReceiverInfo receiver, CommandEnum command, uint[] parameters = null,
            AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait)
        {
            ResultStatus<uint[]> res = new ResultStatus<uint[]>();
            ResultStatus<uint[]> resStatus1 = null;
            ResultStatus resStatus2 = null;

            // Every command is refused while a receiver scan is in progress, so these commands
            // cannot interfere with scanning.
            if (_stateForScanning == StateForScanningEnum.None)
            {
                switch (command)
                {
                    case CommandEnum.GetClockChipPhase:
                        resStatus1 = GetClockChipPhase(receiver);
                        break;
                    case CommandEnum.PC_WORK:
                        if (_logger.ShallLog(DebugLoggingLevelsEnum.KeepAlve))
                        {
                            _logger.WriteLog(LogLevelEnum.Info, String.Format("Sending keep alive to {0}", receiver.IpEndPoint));
                        }
                        // Keep-alive waits for success, unlike most other commands. A successful
                        // keep-alive reports the fixed return value { 1 }.
                        resStatus2 = CreateAndSendPacketForReceiver(receiver, CommandEnum.PC_WORK, AnswerWaitModeEnum.WaitAndIgnoreAnswer, null);
                        if (resStatus2.IsSuccess)
                        {
                            resStatus1 = new ResultStatus<uint[]>
                            {
                                ReturnValue = new uint[] { 1 }
                            };
                        }

                        break;
                    case CommandEnum.SetClockChipPhase:
                        // The phase, offset and step cases read parameters[0] without checking it.
                        // Callers must pass at least one parameter for these commands.
                        resStatus2 = SetClockChipPhase(receiver, parameters[0] == 0 ? false : true);
                        break;
                    case CommandEnum.SetClockChipOffset:
                        resStatus2 = SetClockChipOffset(receiver, parameters[0]);
                        break;
                    case CommandEnum.SetClockChipStep:
                        resStatus2 = SetClockChipStep(receiver, parameters[0]);
                        break;
                    case CommandEnum.Save:
                        resStatus2 = SaveSettingsInReceiverOldStructure(receiver);
                        break;
                    default:
                        // Any command not listed in this switch only sets an error here and is
                        // never sent.
                        res.SetError(ErrorCodesCommonEnum.GenericError,
                            string.Format("Command {0} is not a supported command!", command));
                        break;
                }

                // A resStatus1 that succeeded but has no return value falls into the next branch
                // and is copied as the result, so a success stays a success with no value.
                if (resStatus1 != null && resStatus1.IsSuccess && resStatus1.ReturnValue != null)
                {
                    res.ReturnValue = resStatus1.ReturnValue;
                }
                else if (resStatus1 != null) // resStatus1 fails - res error <= resStatus1, even if both are error!
                {
                    res.SetError(resStatus1);
                }
                else if (resStatus2 != null) // resStatus2 fails - res error <= resStatus2
                {
                    res.SetError(resStatus2);
                }
            }
            else
            {
                res.SetError(ErrorCodesCommonEnum.GenericError,
                    string.Format("Command {0} cannot be used when scanning for receivers is ongoing. Current state:{1}", command, _stateForScanning));
                _logger.WriteLog(LogLevelEnum.Warning, res.Error);
            }

            return res;
        }

        /// <summary>
        /// Takes a command for a receiver with no parameters.
        /// </summary>
        /// <param name="receiver">The receiver for the command.</param>
        /// <param name="commandGroup">The first selector of the command.</param>
        /// <param name="command">The second selector of the command.</param>
        /// <param name="waitMode">The expected wait mode for the receiver answer.</param>
        /// <param name="payload">Optional payload for the command.</param>
        /// <param name="resultAsRawData">True to get the result as raw data, otherwise it get the result as intepreted message parameters.</param>
        /// <param name="timeout">Timeout in milliseconds for the message to be acknowledged.</param>
        /// <returns>A ResultStatus object, containing any return value as well as error status.</returns>
        public ResultStatus<object> PerformCommand(
            IReceiverInfo receiver,
            CommandGroupEnum commandGroup,
            CommandWithGroupsEnum command,
            AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait,
            byte[] payload = null,
            bool resultAsRawData = false,
            int timeout = 0)
        {
            // The communication service is started on demand, bound to the configured address, so
            // this method works before any scan has started it. IPAddress.Parse throws if that
            // string is not a valid address.
            if (!_communicationService.IsStarted)
            {
                IPAddress ipAddress = IPAddress.Parse(_requiredIpAddressForRaptor);
                _communicationService.Start(ipAddress);
            }

            ResultStatus<object> res = new ResultStatus<object>();
            
            var resStatus = CreateAndSendPacketForReceiverNewStructure(receiver, commandGroup, command, waitMode, payload, resultAsRawData, timeout);
            res.SetError(resStatus);

            // The answer is read only when the wait mode expects one. GetTail takes the most
            // recent queued answer, which is assumed to belong to this command.
            if (DoesWaitModeExpectAnswer(waitMode) && !_receivedAnswers.IsEmpty)
            {
                var answer = _receivedAnswers.GetTail(true);
                // Answers that are not acknowledged leave ReturnValue unset, but the send status
                // already copied into res still applies.
                if (answer?.Status == StatusMessageEnum.Ok)
                {
                    if (resultAsRawData)
                    {
                        res.ReturnValue = answer.RawData;
                    }
                    else
                    {
                        res.ReturnValue = answer.AnswerParameters;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Takes a command for a receiver with parameters. Some commands are handled locally, the others are sent to the receiver.
        /// </summary>
        /// <param name="receiver">The receiver for the command.</param>
        /// <param name="commandGroup">The first selector of the command.</param>
        /// <param name="command">The second selector of the command.</param>
        /// <param name="payload">The parameters for the command.</param>
        /// <param name="waitMode">The expected wait mode for the receiver answer.</param>
        /// <returns>A ResultStatus, indicating success or holding error status.</returns>
        public ResultStatus PerformCommandWithParameters(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command, uint[] payload,
            AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait)
        {
            ResultStatus resStatus = new ResultStatus();
            bool handled = false;

            // Commands handled locally set handled and return without a raw send. Anything not
            // handled falls through and is sent to the receiver as big-endian bytes.
            switch (commandGroup)
            {
                case CommandGroupEnum.ANTENNA_SETTINGS:
                    switch (command)
                    {
                        case CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION:
                            // Signal position and clipped samples read payload[1], so their
                            // payload must hold at least two values.
                            resStatus = SetSignalPosition(receiver, payload[1]);
                            handled = true;
                            break;
                        case CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES:
                            // The result of SetClippedSamples is not captured, so this case always
                            // reports success.
                            SetClippedSamples(receiver, payload[1]);
                            handled = true;
                            break;
                        case CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION:
                            resStatus = SetDelayAdjustment(receiver, payload[0]);
                            handled = true;
                            break;
                        case CommandWithGroupsEnum.ANTENNA_SETTINGS_CHANNEL_ACTIVATED:
                            resStatus = SetInternalChannels(receiver, (byte)payload[0], false);
                            handled = true;
                            break;
                    }
                    break;
                case CommandGroupEnum.SYSTEM:
                    switch (command)
                    {
                        case CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE:
                            ReceiverProductionLineEnum productionLine = ReceiverInfoProductionLine.GetProductionLineFromValue(payload[0]);
                            if (!SetReceiverType(receiver, productionLine, out string error))
                            {
                                resStatus.SetError(ErrorCodesCommonEnum.GenericError, error);
                            }
                            handled = true;
                            break;
                        case CommandWithGroupsEnum.SYSTEM_ANTENNA_ID:
                            // The antenna ID is stored locally and the command is also sent on to
                            // the receiver, because handled stays false.
                            receiver.AntennaID = payload[0];
                            break;
                    }
                    break;
                case CommandGroupEnum.MEASURE_SETTINGS:
                    switch (command)
                    {
                        case CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS:
                            // Auto stacks is applied locally and is also forwarded to the
                            // receiver, because handled stays false.
                            SetAutoStacksForReceivers(receiver, payload[0] == 1);
                            break;
                        case CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS:
                            SetRuns(receiver, payload[0]);
                            handled = true;
                            break;
                        case CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS:
                            SetStacks(receiver, payload[0]);
                            handled = true;
                            break;
                        case CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES:
                            resStatus = SetSamples(receiver, payload[0], waitMode);
                            handled = true;
                            break;
                        case CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL:
                            resStatus = SetAdcChannel(receiver, (byte)payload[0]);
                            handled = true;
                            break;
                    }
                    break;
                case CommandGroupEnum.TRIG_SETTINGS:
                    if (command == CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL)
                    {
                        SetShootingChannelForSingleReceiver(receiver, (byte)payload[0], true);
                        handled = true;
                    }
                    break;
                case CommandGroupEnum.INTERNAL_GPS:
                    // The flag is updated locally and the command is still forwarded. Only a first
                    // value of 1 means transmitters off.
                    if (command == CommandWithGroupsEnum.INTERNAL_GPS_STOP_MESSAGES_FROM_INTERNAL_GPS && payload != null && payload.Length != 0)
                    {
                        uint value = payload[0];
                        InternalGpsIsInitializingWithTransmittersOff = value == 1;
                    }
                    break;
            }

            // An error message without an error code is given the general error code, so callers
            // checking ErrorCode still see the failure.
            if (!string.IsNullOrEmpty(resStatus.Error) && resStatus.ErrorCode == 0)
            {
                resStatus.SetError(ErrorCodesCommonEnum.GenericError, resStatus.Error);
            }

            if (handled)
            {
                return resStatus;
            }

            // A null payload reaches this conversion for forwarded commands, so
            // ToByteArrayFromBigEndian must accept null.
            byte[] payloadBytes = ByteOrderManager.ToByteArrayFromBigEndian(payload);
            return PerformCommand(receiver, commandGroup, command, waitMode, payloadBytes);
        }

        /// <summary>
        /// Async variant of <see cref="PerformCommand(IReceiverInfo, CommandEnum, uint[], AnswerWaitModeEnum)"/>. 
        /// </summary>
        /// <param name="receiver">The receiver for the command.</param>
        /// <param name="command">The command to perform</param>
        /// <param name="parameters">Optional parameters for the command.</param>
        /// <param name="waitMode">The expected wait mode for the receiver answer.</param>
        /// <returns></returns>
        public async Task<uint[]> PerformCommandAsync(IReceiverInfo receiver, CommandEnum command, uint[] parameters = null, AnswerWaitModeEnum waitMode = AnswerWaitModeEnum.Wait)
        {
            // With no known receivers this returns null without sending anything.
            if (Receivers.Count == 0)
            {
                return null;
            }

            var task = Task.Run(() =>
            {
                uint[] returnValue = null;

                // Only the settings-phase command is run. Every other command gives a null result.
                if (command == CommandEnum.SetClockChipPhase)
                {
                    var resStatus = PerformCommand(receiver, command, parameters, waitMode);
                    if (resStatus.IsSuccess)
                    {
                        returnValue = resStatus.ReturnValue;
                    }
                }

                return returnValue;
            });

            await task;

            return task.Result;
        }

        /// <summary>
        /// Run the provided command group and command asynchronously.
        /// </summary>
        /// <param name="receiver">The receiver for the command.</param>
        /// <param name="commandGroup">The first selector for the command.</param>
        /// <param name="command">The second selector for the command.</param>
        /// <param name="payload">Optional payload for the command.</param>
        /// <returns>A ResultStatus, indicating success or holding error status.</returns>
        public async Task<ResultStatus> PerformCommandAsync(IReceiverInfo receiver, CommandGroupEnum commandGroup, CommandWithGroupsEnum command,
            byte[] payload = null)
        {
            ResultStatus<object> resStatus = new ResultStatus<object>();

            if (Receivers.Count == 0)
            {
                // With no known receivers this returns an empty status with no error.
                return resStatus;
            }

            var task = Task.Run(() =>
            {
                resStatus = PerformCommand(receiver, commandGroup, command, AnswerWaitModeEnum.Wait, payload);

                return resStatus;
            });

            await task;

            // The task result is the same ResultStatus object as resStatus, so this line sets its
            // own ReturnValue to itself.
            resStatus.ReturnValue = task.Result;

            return resStatus;
        }

        /// <summary>
        /// Run the provided uBlox command asynchronously.
        /// </summary>
        /// <param name="ri">The receiver info that the command support to.</param>
        /// <param name="uBloxCommand">The uBloxCommand provided.</param>
        /// <param name="callbackReceivedResult">The callback to retrieve the result from the receiver.</param>
        /// <param name="data">The associated data with the uBlox command</param>
        /// <returns></returns>
        public async Task<ResultStatus> PerformUbloxCommandAsync(IReceiverInfo ri, UbloxCommandEnum uBloxCommand, Action<object> callbackReceivedResult = null, object data = null)
        {
            ResultStatus resStatus = new ResultStatus();
            // uBlox commands go only to Surveyor and Raptor receivers. A null or any other
            // receiver gets an empty success status.
            if (ri == null || (ri.ReceiverProductionLine != ReceiverProductionLineEnum.Master && ri.ReceiverProductionLine != ReceiverProductionLineEnum.Master))
            {
                return resStatus;
            }

            await Task.Run(() =>
            {
                var msg = UbloxHandler.CreateData(uBloxCommand, data);

                if (msg != null)
                {
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.UbloxMessages))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, String.Format("Ublox: Sending {0}!", uBloxCommand));
                    }

                    // The expected reply is registered before the packet is queued, so a fast
                    // reply cannot arrive before anything is waiting for it. Bytes 2 and 3 of the
                    // message identify the reply to match.
                    lock (_lockAwaitedAutomaticMessages)
                    {
                        var awaitedAutomatedMessageInfo = new AwaitedAutomatedMessageInfo(AwaitedAutomatedMessageInfo.AwaitMessageTypeEnum.InternalGpsMessage, msg[2], msg[3]);
                        awaitedAutomatedMessageInfo.Callback = callbackReceivedResult;
                        _awaitedAutomaticMessages.Add(awaitedAutomatedMessageInfo);
                    }
                    // The command is queued, not sent at once. Errors reach resStatus only if the
                    // callback runs before this method returns.
                    AddReceiverCommand(ri, CommandGroupEnum.INTERNAL_GPS, CommandWithGroupsEnum.INTERNAL_GPS_RELAY_MESSAGE_TO_INTERNAL_GPS, msg, (o) =>
                    {
                        if (o.IsError)
                        {
                            resStatus.SetError(o);
                        }
                    });
                }
                else
                {
                    resStatus.SetError(ErrorCodesCommonEnum.GenericError, $"The ublox command {uBloxCommand} isn't supported!");
                }

                return resStatus;
            });

            return resStatus;
        }

        /// <summary>
        /// Resets the provided receiver to factory defaults.
        /// </summary>
        /// <param name="ri">The receiver to reset to factory defaults.</param>
        /// <param name="error">On return: Will be filled with an error message if invalid, otherwise null.</param>
        /// <returns>True if there was no invalid value, otherwise false.</returns>
        public bool ResetToFactoryDefaults(IReceiverInfo ri, out string error)
        {
            error = null;

            // Stacks, auto stacks and runs are reset only on receivers that are not Raptor. The
            // repeat rate and the save apply to all receivers.
            if (ri.ReceiverProductionLine != ReceiverProductionLineEnum.Master)
            {
                if (ri.Stacks != Constants.FactoryDefaultStacks)
                {
                    ri.Stacks = Constants.FactoryDefaultStacks;
                    SetStacks(ri, ri.Stacks);
                }

                if (!ri.AutoStacks)
                {
                    SetAutoStacksForReceivers(ri, true);
                }

                DefaultsPerReceiverId defaults = CoreService.GetDefaultsForReceiverType(ri.AntennaID);
                if (defaults != null)
                {
                    ri.Runs = defaults.Runs;
                }
                else
                {
                    // When the antenna ID has no defaults entry, runs falls back to 32.
                    ri.Runs = 32;
                }

                SetRuns(ri, ri.Runs);
            }

            if (ri.RepeatRate != 312500)
            {
                ri.RepeatRate = 312500;
            }
            
            SaveSettingsInReceiver(ri);

            // error is never assigned after the start, so this always returns true.
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Retry the latest version mismatch detection.
        /// </summary>
        public void RetryDetection()
        {
            switch (_stateForScanning)
            {
                // In this state a "retry" aborts the scan without adding any receivers.
                case StateForScanningEnum.StopScanningProcess: //abort
                    StateForScanning = StateForScanningEnum.RestartScanning;
                    break;
                case StateForScanningEnum.WaitForUserAction:
                    // Signalling this event releases the scan thread that is waiting on it.
                    _mreDetectReceivers.Set();
                    break;
                case StateForScanningEnum.None: //retry
                    StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, _errorCodeStartNumber, 1, _scanSettings.EnableKeepAliveAfterScanning);
                    break;
                case StateForScanningEnum.ScanningReceivers: //retry
                    StateForScanning = StateForScanningEnum.RestartScanning;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Save all events that we have tracked to a file for debugging purpose.
        /// </summary>
        /// <param name="fileName">Optional filename. If left out a temporary file will be created.</param>
        public void SaveEventsForDebug(string fileName)
        {
            _traceHandlerService?.SaveEvents(fileName);
        }

        /// <summary>
        /// Initiate scanning for receivers and wait for scanning to complete.
        /// </summary>
        /// <param name="token">Cancellation token for the scanning, if the user cancel the scanning, or if we change state.</param>
        /// <param name="ipAddress">The ip-address to bind the scanning against. In WiFi mode only.</param>
        /// <returns>Result Status, i.e. success or error status.</returns>
        public async Task<ResultStatus> ScanAndWait(CancellationToken token, IPAddress ipAddress = null)
        {
            // The event is reset before the scan starts, so a completion signal left over from an
            // earlier scan cannot end this wait early.
            _mreWaitForScanToComplete.Reset();
            StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsOnlyWhenNoErrorAndMultipleReceiversAreDetected, _errorCodeStartNumber, 1, false, false, ipAddress);
            await _mreWaitForScanToComplete.WaitOneAsync(token);
            // This returns success even when the wait ends through the token.
            return new ResultStatus();
        }

        /// <summary>
        /// Sets the baudrate used by the receiver for the communication with an external GPS.
        /// </summary>
        /// <param name="ri">The receiver to set the Baurdrate for.</param>
        /// <param name="baudrate">The baudrate to set.</param>
        /// <param name="error">On return: Will be filled with an error message if invalid, otherwise null.</param>
        /// <returns>True if there was no invalid value, otherwise false.</returns>
        public bool SetExternalGpsCommunicationSettings(IReceiverInfo ri, uint baudrate, out string error)
        {
            error = null;

            // Nothing happens when no external GPS index is set (a negative value). In that case
            // the method returns true with no error.
            if (ri != null && _project.ExternalGpsArrayIndex >= 0)
            {
                if (_project.GpsConnectionMethod != GpsConnectionMethodEnum.MasterReceiver || _project.PositioningSystem != PositioningSystemEnum.GPS)
                {
                    // A baudrate of 0 disables the receiver's navigation port whenever the project
                    // does not use an external GPS through the master receiver.
                    baudrate = 0;
                }

                var resStatus = PerformCommandWithParameters(ri, CommandGroupEnum.EXTERNAL_GPS, CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE, new uint[] { baudrate });
                // The stored baudrate is updated even if sending the command failed.
                ri.ExternalApplianceBaudRate = (int)baudrate;

                if (baudrate > 0)
                {
                    // Only a nonzero baudrate makes this receiver the external GPS owner.
                    _project.ExternalGpsArrayIndex = ri.ArrayIndex;
                }

                error = resStatus.Error;
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Initialize internal GPS for a receiver to be configured for location mode - u-Blox settings.
        /// </summary>
        /// <param name="ri">The receiver to initialize internal gnss for.</param>
        /// <param name="enable">True to initialize internal gnss with all settings, otherwise it will disable effect of internal gnss during scanning.</param>
        /// <returns>ResultStatus, indicating success or holding error status.</returns>
        public ResultStatus SetInternalGpsMode(IReceiverInfo ri, bool enable)
        {
            ResultStatus resStatus = new ResultStatus();
            // Nothing is done during a measurement or when the receiver's array has no master
            // receiver (a negative index).
            if (_project.ProjectStatus.MeasureOngoing || _project.ReceiverList.ArrayInformation[ri.ArrayIndex].MasterReceiverIndex < 0)
            {
                return resStatus;
            }

            if (_stateForScanning != StateForScanningEnum.None)
                return resStatus;

            // The counter works as a try-lock. Only the caller that raises it to 1 goes on, and
            // every other path lowers it again, so the count returns to 0.
            if (Interlocked.Increment(ref _lockInternalGpsCommunication) == 1)
            {
                // A new initialization starts only if the previous one finished at least 2000 ms
                // ago. Runs that come too close together are dropped silently.
                if ((DateTime.Now - _lastInternalGpsCommunicationDone).TotalMilliseconds >= 2000)
                {
                    Task.Run(() =>
                    {
                        var guid = Guid.NewGuid();
                        // Senders poll every 100 ms until UbloxSenderLock is free. The check and
                        // the later assignment are separate steps, not one atomic action.
                        while (UbloxSenderLock != Guid.Empty && UbloxSenderLock != guid)
                        {
                            Task.Delay(100).Wait();
                        }
                        UbloxSenderLock = guid;
                        var currentRi = ri;
                        if (enable)
                        {
                            // Change baudrate
                            AddReceiverCommand(currentRi, CommandGroupEnum.INTERNAL_GPS, CommandWithGroupsEnum.INTERNAL_GPS_INTERNAL_GPS_BAUDRATE, new uint[] { 9600 }, null);

                            // Reset the receiver
                            _logger.WriteLog(LogLevelEnum.Info, "Begin initialize internal GPS for " + currentRi.Name);
                            // The reset is queued right after the baudrate change. The
                            // configuration messages below are queued after the reset, so it runs
                            // before them.
                            AddReceiverCommand(currentRi, CommandGroupEnum.INTERNAL_GPS, CommandWithGroupsEnum.INTERNAL_GPS_SAVE_INTERNAL_GPS_CONFIG, (uint[])null, null);

                            ResultStatus resultStatus;
                            // Each step blocks on .Result. This is on a Task.Run thread, and one
                            // failed step is logged without stopping the rest.
                            resultStatus = PerformUbloxCommandAsync(currentRi, UbloxCommandEnum.ConfigureTimePulse,null,null).Result;
                            if (resultStatus.IsError)
                            {
                                _logger.WriteLog(LogLevelEnum.Error, "Error when configure time pulse for internal GPS: " + resultStatus.Error);
                            }

                            // Disable GSV
                            resultStatus = PerformUbloxCommandAsync(currentRi, UbloxCommandEnum.EnableGGA, null, null).Result;
                            if (resultStatus.IsError)
                            {
                                _logger.WriteLog(LogLevelEnum.Error, "Error when enable GGA string for internal GPS: " + resultStatus.Error);
                            }
                            // Enable PPS
                            resultStatus = PerformUbloxCommandAsync(currentRi, UbloxCommandEnum.EnableTimepulse, null, null).Result;
                            if (resultStatus.IsError)
                            {
                                _logger.WriteLog(LogLevelEnum.Error, "Error when enable time pulse for internal GPS: " + resultStatus.Error);
                            }

                            // Set Power Save Mode
                            resultStatus = PerformUbloxCommandAsync(currentRi, UbloxCommandEnum.PowerMode, null, null).Result;
                            if (resultStatus.IsError)
                            {
                                _logger.WriteLog(LogLevelEnum.Error, "Error when setting power mode: " + resultStatus.Error);
                            }

                            // Set navigation settings
                            resultStatus = PerformUbloxCommandAsync(currentRi, UbloxCommandEnum.ConfigureNAVS, null, null).Result;
                            if (resultStatus.IsError)
                            {
                                _logger.WriteLog(LogLevelEnum.Error, "Error when setting NAVS parameters: " + resultStatus.Error);
                            }

                            // The GNSS configuration is applied only when project settings hold
                            // one. Invalid JSON is ignored without any message.
                            if (!string.IsNullOrEmpty(_projectSettingsService.GnssSettingsForInternalGps))
                            {
                                try
                                {
                                    // config gnss
                                    var o = JsonSerializer.Deserialize(_projectSettingsService.GnssSettingsForInternalGps, typeof(GnssConfigurations));
                                    if (o != null)
                                    {
                                        var gnssConfigurations = o as GnssConfigurations;
                                        if (gnssConfigurations != null)
                                        {
                                            resultStatus = PerformUbloxCommandAsync(currentRi, UbloxCommandEnum.GNSSsystemConfiguration, null, gnssConfigurations).Result;
                                            if (resultStatus.IsError)
                                            {
                                                _logger.WriteLog(LogLevelEnum.Error, "Error when configured GNSS systems: " + resultStatus.Error);
                                            }
                                        }
                                    }
                                }
                                catch
                                {
                                }
                            }

                            _logger.WriteLog(LogLevelEnum.Info, "Sent internal GPS initialization messages. Any error will be printed before this line.");
                            // The timestamp is recorded only after a full enable sequence. A
                            // disable does not reset the 2000 ms window.
                            _lastInternalGpsCommunicationDone = DateTime.Now;
                            UbloxSenderLock = Guid.Empty;
                        }
                        else
                        {
                            // new uint[1] sends a baudrate of 0 to the internal GPS port.
                            PerformCommandWithParameters(currentRi, CommandGroupEnum.INTERNAL_GPS, CommandWithGroupsEnum.INTERNAL_GPS_INTERNAL_GPS_BAUDRATE, new uint[1]);

                            UbloxSenderLock = Guid.Empty;
                        }
                        // The counter is lowered only when the background task finishes. Other
                        // callers stay locked out for the whole sequence, not just until this
                        // method returns.
                        Interlocked.Decrement(ref _lockInternalGpsCommunication);
                    });
                }
                else
                {
                    Interlocked.Decrement(ref _lockInternalGpsCommunication);  // Less than 2 seconds since the last initialization
                    return resStatus;
                }
            }
            else
            {
                Interlocked.Decrement(ref _lockInternalGpsCommunication);  // Communication initilizaton is ongoing
                return resStatus;
            }

            return resStatus;
        }

        /// <summary>
        /// Enables or disable the sending of automated keep alive commands. This should always be done so when the application is set in measure mode.
        /// </summary>
        /// <param name="enable">Enables or disables the sending of automated keep alive commands.</param>
        public void SetKeepAliveMode(bool enable)
        {
            // The flag is set before the commands are sent, so checks follow the new mode while
            // the receivers are being updated.
            EnableKeepAliveChecks = enable;
            foreach (var receiver in _project.ReceiverList)
            {
                byte[] timeoutInterval;
                if (enable)
                {
                    if (receiver.ReceiverProductionLine == ReceiverProductionLineEnum.Slave)
                    {
                        // Voyager receivers get a keep-alive timeout of 500, and all others get
                        // 200. Both are sent as big-endian bytes.
                        timeoutInterval = ByteOrderManager.ToBigEndian(500u);
                    }
                    else
                    {
                        timeoutInterval = ByteOrderManager.ToBigEndian(200u);
                    }
                }
                else
                {
                    // All bits set is sent as the timeout value when keep-alive is disabled.
                    timeoutInterval = new byte[] { 0xFF, 0xFF, 0xFF, 0xFF };
                }

                PerformCommand(receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL, AnswerWaitModeEnum.Wait, timeoutInterval);
            }

            _shallUseKeepAlive = enable;
        }

        /// <summary>
        /// Set the measure settings like the number of accepted skipped traces in a row before warning for trace missing, and the max diff between wheel and position system.
        /// </summary>
        /// <param name="missedTracesInRowBeforeWarning">The number of accepted skipped traces in a row before warning for trace missing.</param>
        /// <param name="maximumDiffBetweenWheelAndPositionSystem">The max diff between wheel and position system.</param>
        /// <param name="soilVelocity">The soil velocity to use.</param>
        public void SetMeasureSettingsToUse(int missedTracesInRowBeforeWarning, double maximumDiffBetweenWheelAndPositionSystem, ulong soilVelocity)
        {
            if (_measureSettingsToUse == null)
            {
                _measureSettingsToUse = new MeasureSettings();
            }

            _measureSettingsToUse.MissedTracesInRowBeforeWarning = missedTracesInRowBeforeWarning;
            _measureSettingsToUse.MaximumDiffBetweenWheelAndPositionSystem = maximumDiffBetweenWheelAndPositionSystem;
            _measureSettingsToUse.SoilVelocity = soilVelocity;
        }

        /// <summary>
        /// Sets a currently opened project.
        /// </summary>
        /// <param name="project">The project settings to use.</param>
        /// <param name="isNewProject">True if it's a new project.</param>
        public void SetProject(IProject project, bool isNewProject)
        {
            if (project != _project)
            {
                if (_project != null)
                {
                    _project.PropertyChangedEvent -= Project_PropertyChangedEvent;
                    _project.ProjectDirectoryChangedEvent -= Project_ProjectDirectoryChangedEvent;
                }

                // The cast throws if the project is not a ProjectInfo.
                _project = (ProjectInfo)project;

                // A new project is stored but does not get its change events subscribed here, and
                // the directory handler is not run for it.
                if (!isNewProject)
                {
                    Project_ProjectDirectoryChangedEvent();
                    _project.PropertyChangedEvent += Project_PropertyChangedEvent;
                    _project.ProjectDirectoryChangedEvent += Project_ProjectDirectoryChangedEvent;
                }

                NotifyPropertyChanged(nameof(Project));
            }
        }
        #endregion //Methods
    }
}
