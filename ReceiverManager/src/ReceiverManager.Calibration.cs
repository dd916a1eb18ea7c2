/*
 * Runs the receiver's automatic calibration and holds a few small helpers of the receiver manager.
 * AutomaticCalibrationAsync saves the receiver's signal position, delay and clipped samples. It
 * then runs three stages in order on a background task: a command sequence that prepares the
 * receiver, a sweep of signal positions for the earliest usable first-arrival peak, and a
 * step-numbered loop. That loop narrows the time delay by halving steps, locates the first-arrival
 * and reflector peaks, fills the results and saves them to flash. Keep-alive checks stay off for
 * the whole run and the keep-alive interval is written back afterwards. CloseAsync wakes and
 * cancels the background writers and receiver detection, and the other methods interpolate battery
 * voltage, count network frames per trace and look up firmware version thresholds.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData;

namespace ReceiverManager
{
    /// <summary>
    /// The receiver manager for the radar system
    /// </summary>
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        #region Public methods

        /// <summary>
        /// The automatic calibration for Excalibur
        /// </summary>
        /// <param name="channel"></param>
        /// <returns>ResultStatus containing:<br/>
        /// The first arrival peak delta x (CalibrationResults.FirstArrivalDeltaX).<br/>
        /// The reflection peak delta x (CalibrationResults.ReflectionDeltaX).<br/>
        /// The frequency (CalibrationResults.Frequency).<br/>
        /// The reflector point 1 (CalibrationResults.ReflectorPoint1).<br/>
        /// and reflector point 2 (CalibrationResults.ReflectorPoint2).
        ///</returns>
        public async Task<ResultStatus<CalibrationResults>> AutomaticCalibrationAsync(IChannelData channel, double reflectorDistance, int runs,
            int samples, int stacks)
        {
            // The result holds an empty CalibrationResults from the start, so callers get a
            // non-null ReturnValue even when the channel has no receiver and only the error is
            // set.
            var result = new ResultStatus<CalibrationResults>();
            result.ReturnValue = new CalibrationResults();

            if (channel != null && channel.Receiver != null)
            {
                // Keep-alive checks stay off until the calibration task has been awaited. The
                // keep-alive interval itself is also overwritten during initialization and
                // restored after the task.
                EnableKeepAliveChecks = false;

                bool calibrationComplete = false;
                // Starts at float.MaxValue so the first averaged accuracy, compared by absolute
                // value, replaces it. The matching delay stays 0 until that happens, and 0 is
                // later read as no delay found.
                double bestCalibrationAccuracy = float.MaxValue;
                int bestCalibrationAccuracyAtTimeDelay = 0;
                // Zero tells the acquisition step to start a new batch of 11 traces for the
                // current delay, and the accuracy step counts the batch down.
                int totalTracesToMeasure = 0;
                List<double> calculatedCalibrationValues = new List<double>();
                // The original delay and signal position are written back only if calibration does
                // not complete. The original clipped samples are restored in every case.
                uint originalDelay = channel.Receiver.DelayAdjustment;
                var originalSignalPosition = channel.Receiver.SignalPosition;
                var originalClippedSamples = channel.Receiver.ClippedSamples;
                SetPredefinedCalibrationValues(channel.Receiver, Constants.CalibrationValueRuns, Constants.CalibrationValueSamples, Constants.CalibrationValueStacks);

                // All receiver traffic runs on a thread-pool task. The task blocks with
                // Thread.Sleep between trigger retries and returns its own ResultStatus for the
                // caller to copy.
                var task = Task.Run(() =>
                {
                    var taskResult = new ResultStatus<CalibrationResults>();
                    var calibrationResults = new CalibrationResults();
                    taskResult.ReturnValue = calibrationResults;
                    // Both results share one CalibrationResults object, so values the task fills
                    // in are reachable through the outer result as soon as they are set.
                    result.ReturnValue = calibrationResults;
                    // The delay search starts at 710. The span (800 - 710) * 1.25 = 112.5
                    // truncates to 112, giving a first step of 56. The step then halves after each
                    // move (56, 28, 14, 7, 3, 1), so six moves are made before it reaches 0, and
                    // the delays reachable run from 710 - 109 = 601 to 710 + 109 = 819.
                    int timeDelayStart = 710;
                    int totalTimeDelayMatchedSteps = (int)((800 - timeDelayStart) * 1.25);
                    int timeDelayStepSize = totalTimeDelayMatchedSteps / 2;
                    // The signal-position sweep covers positions 10 to 16 inclusive, starting at
                    // the lowest.
                    uint minSignalPositionValue = 10u;
                    uint maxSignalPositionValue = 16u;

                    uint calibrationSignalPosition = minSignalPositionValue;

                    // Selects the case of the main calibration loop further down. 0 starts with
                    // trace acquisition and delay matching, and 3 goes straight to peak detection.
                    int calibrationStep = 0;
                    var fwSupportsDelayMatch =
                        IsCommandSupportedForReceiver(channel.Receiver, CommandGroupEnum.ANTENNA_SETTINGS,
                            CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION);

                    // For FPGA versions 60021 to 60057 inclusive, delay matching is turned off and
                    // the main loop starts at peak detection. Starting at step 3 also makes the
                    // first initialization case skip resetting clipped samples and the signal
                    // position, because that case only acts when calibrationStep is 0.
                    if (channel.Receiver.FPGAversion >= 60021u && channel.Receiver.FPGAversion <= 60057u) // Handle the case of new HW without delay chip
                    {
                        _logger.WriteLog(LogLevelEnum.Info, "No delay chip. Getting values directly!");
                        calibrationStep = 3;
                        fwSupportsDelayMatch = false;
                    }

                    string errorString = "";

                    // i walks the initialization cases 0 to 4 in order. It advances only on
                    // success, and an error or reaching case 4 sets it to -1, which ends the while
                    // loop.
                    int i = 0;
                    bool exitLoop = false;
                    // Starts as a fresh ResultStatus; case 0 leaves it unchanged when
                    // calibrationStep is not 0.
                    ResultStatus paramResult = new ResultStatus();
                    if (string.IsNullOrEmpty(errorString))
                        while (i >= 0)
                        {
                            switch (i)
                            {
                                // Settings needed for auto-calibration 
                                case 0:
                                    #region initialize
                                    if (calibrationStep == 0)
                                    {
                                        // Clipped samples are set to 0 first, and the starting
                                        // signal position is only sent if that succeeds.
                                        paramResult = PerformCommandWithParameters(channel.Receiver,
                                            CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES,
                                            new uint[] { 0, 0 });
                                        if (paramResult.IsSuccess)
                                        {
                                            _logger.WriteLog(LogLevelEnum.Info, $"Set signal position to {calibrationSignalPosition}!");
                                            // Initial setting of signal position. Will change later if signal is not found at this position
                                            PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.ANTENNA_SETTINGS,
                                                CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION,
                                                new uint[] { 0, calibrationSignalPosition });
                                        }
                                    }
                                    break;
                                case 1:
                                    // Sends a four-byte payload as the keep-alive interval. After
                                    // the task the interval is set back to 200 or 500, depending
                                    // on the production line.
                                    paramResult = PerformCommand(channel.Receiver,
                                        CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL,
                                        default(AnswerWaitModeEnum), new byte[] { 0xFF, 0xFF, 0xFF, 0xFF });
                                    break;

                                case 2:
                                    // Without delay-matching support no command is sent, and
                                    // paramResult keeps the success of the previous case, so the
                                    // sequence still advances.
                                    if (fwSupportsDelayMatch)
                                    {
                                        paramResult = PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION,
                                            new uint[] { (uint)timeDelayStart });
                                    }
                                    break;
                                case 3:
                                    _logger.WriteLog(LogLevelEnum.Info, "Set calibration settings as 50 stacks, 1024 samples and 128 runs!");
                                    // The three measure settings are sent in order, each only if
                                    // the previous one succeeded, so paramResult holds the first
                                    // failure.
                                    paramResult = PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.MEASURE_SETTINGS,
                                        CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, new uint[] { Constants.CalibrationValueStacks });
                                    if (paramResult.IsSuccess)
                                        paramResult = PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.MEASURE_SETTINGS,
                                                      CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, new uint[] { Constants.CalibrationValueSamples });
                                    if (paramResult.IsSuccess)
                                        paramResult = PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.MEASURE_SETTINGS,
                                            CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS, new uint[] { Constants.CalibrationValueRuns });
                                    break;
                                case 4:
                                    // Setting -1 here also blocks the increment below, because
                                    // that increment requires i != -1.
                                    i = -1;
                                    break;
                            }
                            // Success moves to the next case, and an error aborts the sequence.
                            // The paramResult of the last case run decides the outcome checked
                            // after the loop.
                            if ((paramResult.IsSuccess && i != -1))
                            {
                                i++;
                            }
                            else if (paramResult.IsError)
                            {
                                i = -1;// escape for switch
                            }
                        }

                    // A failed initialization sets both flags, which skips the sweep loop and the
                    // whole main loop. The sweep's no-signal branch then still records an error,
                    // so the run ends as incomplete.
                    if (paramResult.IsError)
                    {
                        _logger.WriteLog(LogLevelEnum.Error,
                            "Auto-calibration initialization could not be done. Error:" + paramResult.Error + "!");
                        calibrationComplete = exitLoop = true;
                    }
                    #endregion // Initialize for auto-calibration
                    #region Signal postion
                    // Carries the last average from the accuracy step into the delay step, where
                    // its sign sets the direction of the next move.
                    double currentCalibrationAccuracy = 0;
                    string lastCalibrationError = null;

                    _logger.WriteLog(LogLevelEnum.Info, "Starting auto-calibration. Adjusting signal position....");
                    // The best position starts at the minimum and is only ever replaced by a
                    // position of at least 10, so the later write of the best position always
                    // sends a non-zero value.
                    uint calibrationBestSignalPosition = calibrationSignalPosition;
                    // Holds the smallest first-arrival result seen so far, and 0 means no signal
                    // has been found yet. The same kind of value is used as a sample index in peak
                    // detection, so smaller means an earlier arrival.
                    ushort calibrationBestPeakAmplitude = 0;
                    // The three trigger retries are shared by the whole sweep, not reset per
                    // position. Once they are used up, each further failed trigger stops retrying
                    // at once and leaves an error stored.
                    int attempts = 3;

                    int noSignalThreshold = (channel.BitMode == 16) ? 4000 : 100000000;

                    if (string.IsNullOrEmpty(errorString))
                    {
                        while (exitLoop == false)
                        {
                            if (string.IsNullOrEmpty(errorString))
                            {
                                // Retries a failed trigger after a 100 ms pause. The trace is read
                                // afterwards even when triggering gave up, so the last stored
                                // trace is evaluated in that case.
                                while (TriggerPulseNewStructure(channel.Receiver, true).IsError)
                                {
                                    if (--attempts <= 0)
                                    {
                                        lastCalibrationError = "Could not trig a new trace\n";
                                        break;
                                    }
                                    Thread.Sleep(100);
                                }
                            }

                            // SignalDelta is only logged here. The cast requires the last trace to
                            // be a TraceData and throws otherwise.
                            int maxSignalStrength = ((TraceData)channel.LastReceivedTrace).SignalDelta;
                            ushort dataPeak = channel.LastReceivedTrace.CalculateFirstArrivalPeak(noSignalThreshold);
                            // A missing peak after one was already found ends the sweep and keeps
                            // the best position. A missing peak before any was found just moves on
                            // to the next position.
                            if (dataPeak == 0)//Did not get a signal
                            {
                                if (calibrationBestPeakAmplitude != 0)
                                {
                                    exitLoop = true;
                                }
                                else
                                {
                                    _logger.WriteLog(LogLevelEnum.Info,
                                        $"No first peak detected. Current signal pos {channel.Receiver.SignalPosition}, time delay: {channel.Receiver.DelayAdjustment}. Signal delta: {maxSignalStrength}, threashold: {noSignalThreshold}!");
                                }
                            }
                            else if (calibrationBestPeakAmplitude == 0 || dataPeak < calibrationBestPeakAmplitude)
                            {
                                // Reached for the first peak found or for one earlier than the
                                // best so far. A peak at the same or a later sample is ignored,
                                // and the sweep continues upward.
                                _logger.WriteLog(LogLevelEnum.Info,
                                    $"First peak found: {dataPeak}, Best peak:{calibrationBestPeakAmplitude} at signal pos {calibrationSignalPosition}. Runs:{channel.Runs}!");
                                // A peak below sample 32, or below half the channel's runs, counts
                                // as too early when the position is above the minimum: the
                                // position steps back one and the sweep ends. Example: best 180 at
                                // position 11, then 20 at position 12 sets the position back to 11
                                // and stops. At position 10 such a peak is accepted as the best
                                // instead.
                                if ((dataPeak < 32 || (dataPeak < channel.Runs / 2))
                                    && calibrationSignalPosition > minSignalPositionValue)
                                {
                                    if (calibrationSignalPosition > minSignalPositionValue)
                                    {
                                        calibrationSignalPosition--;
                                    }
                                    exitLoop = true;
                                }
                                else
                                {
                                    calibrationBestPeakAmplitude = dataPeak;
                                    calibrationBestSignalPosition = calibrationSignalPosition;
                                }
                                _logger.WriteLog(LogLevelEnum.Info,
                              $"Best signal set to:{calibrationBestPeakAmplitude} with signal pos {calibrationBestSignalPosition}. Done:{exitLoop}!");
                            }

                            // While searching, the position moves up one per pass, and the sweep
                            // ends once it passes 16. When the sweep ended on a position the
                            // receiver does not hold, that position is sent and a fresh trace is
                            // triggered, so the last trace matches it.
                            if (!exitLoop)// Go on!
                            {
                                if (++calibrationSignalPosition > maxSignalPositionValue)
                                {
                                    exitLoop = true;
                                }
                                else
                                {
                                    _logger.WriteLog(LogLevelEnum.Info, $"Set signal position to {calibrationSignalPosition}!");
                                    var resultSignalPos = PerformCommandWithParameters(channel.Receiver,
                                        CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION,
                                        new uint[] { 0, calibrationSignalPosition });
                                    // A failed position write is only logged. The sweep still
                                    // triggers and evaluates the next trace at whatever position
                                    // the receiver then holds.
                                    if (resultSignalPos.IsError)
                                    {
                                        _logger.WriteLog(LogLevelEnum.Info, "Could not set signal position. Error: " + resultSignalPos.Error + "!");
                                    }
                                }
                            }
                            else if (calibrationSignalPosition != channel.Receiver.SignalPosition)
                            {
                                var resultSignalPos = PerformCommandWithParameters(channel.Receiver,
                                    CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION,
                                    new uint[] { 0, calibrationSignalPosition });
                                if (resultSignalPos.IsError)
                                {
                                    _logger.WriteLog(LogLevelEnum.Info, "Could not set signal position. Error: " + resultSignalPos.Error + "!");
                                }
                                else
                                {
                                    // When calibration starts at step 3, this retriggered trace
                                    // can be the one peak detection reads.
                                    TriggerPulseNewStructure(channel.Receiver, true);
                                }
                            }
                        }
                        // Without any peak the main loop is skipped, and an error is recorded
                        // unless a trigger error is already stored.
                        if (calibrationBestPeakAmplitude > 0)
                        {
                            _logger.WriteLog(LogLevelEnum.Info, $"Found signal position {calibrationBestSignalPosition} for auto-calibration!");
                        }
                        else
                        {
                            _logger.WriteLog(LogLevelEnum.Info, "No signal found for auto-calibration!");
                            calibrationComplete = true;
                            lastCalibrationError = lastCalibrationError ?? "No signal found for auto-calibration!";
                        }
                    }

                    // The best position is written once more before measuring, including when no
                    // signal was found, in which case it is still the minimum of 10.
                    if (calibrationBestSignalPosition != 0 && string.IsNullOrEmpty(errorString))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Set signal position for calibration to {calibrationBestSignalPosition}!");
                        // Setting of best signal position found
                        PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.ANTENNA_SETTINGS,
                            CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION,
                            new uint[] { 0, calibrationBestSignalPosition });
                    }
                    #endregion // Signal position

                    // triggerSample is the expected offset of the reflector in samples, from the
                    // given reflector distance and the project's soil velocity. Without a project
                    // settings service the velocity passed is 0. It is later counted from the
                    // first-arrival zero crossing.
                    var reflectorClickNumberSearchCenter = reflectorDistance;

                    var triggerSample = Utility.GetSamplesFromDepth(DepthScaleEnum.Time, channel.AdcFrequency, (uint)channel.Runs, reflectorClickNumberSearchCenter, _projectSettingsService?.SoilVelocity ?? 0);
                    var tolerence = 0.2; //20cm (slightly less or more)
                    // The half-width of the reflector search window in samples, converted from 2 ×
                    // 0.2 = 0.4 at the constant ground velocity. It is halved later until the
                    // window starts after the first arrival.
                    var bounds = Utility.GetSamplesFromDepth(DepthScaleEnum.Time, channel.AdcFrequency, (uint)channel.Runs, tolerence * 2.0,
                        Constants.VelocityGroundInMeterPerSecond);//Samples to go up or down from click

                    // Full scale for the signal checks: 65535 for 16-bit traces, uint.MaxValue for
                    // wider ones. For 16 bits a trace needs a signal delta above 10% of it
                    // (6553.5), and the reflection needs a delta of at least 5% (3276.75) for a
                    // frequency to be computed.
                    uint SignalSaturationValue = channel.BitMode == 16 ? (uint)Math.Pow(2, 16) - 1 : uint.MaxValue; // Set higher saturation for traces wider than 16 bits

                    // Index 0 holds the first-arrival peak sample and, from step 5 on, the
                    // reflector peak sample. Index 1 holds the neighbouring point paired with it.
                    int[] calibrationPoints = new int[2];// 0 is max signal, 1 is one of the sides

                    // Carry the first arrival found in steps 3 and 4 into the reflector search of
                    // steps 5 and 6.
                    ushort firstPeak = 0;
                    int zeroCrossing = 0;
                    // Each pass runs the case named by calibrationStep, and the cases move the
                    // step forward or back. Any stored error sets the step to -1, so the next pass
                    // reaches the default case and ends the loop.
                    while (calibrationComplete == false)
                    {
                        switch (calibrationStep)
                        {
                            #region initiate data reception
                            // Triggers one trace per pass with up to three retries, then checks
                            // that the signal is strong enough. A new batch of 11 traces starts
                            // only when the previous batch has been counted down to zero.
                            case 0:
                                exitLoop = false;
                                attempts = 3;
                                if (totalTracesToMeasure == 0)
                                {
                                    totalTracesToMeasure = 11;
                                    _logger.WriteLog(LogLevelEnum.Info, $"Starting calibration run with delay {timeDelayStart}");
                                }
                                while (!exitLoop)
                                {
                                    if (string.IsNullOrEmpty(errorString))
                                    {
                                        while (TriggerPulseNewStructure(channel.Receiver, true).IsError)
                                        {
                                            if (--attempts == 0)
                                            {
                                                lastCalibrationError = "Could not trig a new trace\n";
                                                break;
                                            }
                                            Thread.Sleep(100);
                                        }
                                    }

                                    var calibrationTraceSignalAmplitude = ((TraceData)channel.LastReceivedTrace).SignalDelta;

                                    // Example for 16-bit traces: a signal delta of 6000 gives 6000
                                    // / 65535 ≈ 0.09, which is at most 0.1, so the run stops with
                                    // no signal.
                                    if ((calibrationTraceSignalAmplitude / (double)SignalSaturationValue) <= 0.1)
                                    {
                                        lastCalibrationError =
                                            $"No signal detected. Cannot perform calibration! Signal delta:{calibrationTraceSignalAmplitude}, range:{SignalSaturationValue}";
                                    }

                                    // The inner loop always runs exactly once, since exitLoop is
                                    // set at the end of its first pass.
                                    exitLoop = true;
                                }

                                // With delay matching the trace goes to the accuracy step; without
                                // it, straight to peak detection.
                                if (fwSupportsDelayMatch)
                                {
                                    calibrationStep++;
                                }
                                else
                                {
                                    calibrationStep = 3;
                                }
                                break;
                            #endregion
                            #region calculate calibration accuracy
                            // CalculateCalibrationAccuracy receives the runs and the runs minus
                            // clipped samples. Each trace adds one value. After 11 traces the
                            // average is compared with the best and the step moves on; until then
                            // the loop returns to step 0 for the next trace.
                            case 1:
                                currentCalibrationAccuracy =
                                    channel.LastReceivedTrace.CalculateCalibrationAccuracy(
                                        channel.Receiver.Runs,
                                        channel.Receiver.Runs - channel.Receiver.ClippedSamples);
                                calculatedCalibrationValues.Add(currentCalibrationAccuracy);

                                if (--totalTracesToMeasure == 0 || !string.IsNullOrEmpty(errorString))
                                {
                                    currentCalibrationAccuracy = calculatedCalibrationValues.Average();
                                    _logger.WriteLog(LogLevelEnum.Info,
                                        $"Auto-calibrate: At delay {timeDelayStart}, accuracy:{currentCalibrationAccuracy} base on {calculatedCalibrationValues.Count}");
                                    calculatedCalibrationValues.Clear();

                                    // The average closest to zero wins, in either sign, while the
                                    // sign of the current average still steers the next delay
                                    // move.
                                    if (Math.Abs(currentCalibrationAccuracy) <
                                        Math.Abs(bestCalibrationAccuracy))
                                    {
                                        bestCalibrationAccuracy = currentCalibrationAccuracy;
                                        bestCalibrationAccuracyAtTimeDelay = timeDelayStart;
                                    }
                                    calibrationStep++;
                                }
                                else
                                {
                                    calibrationStep = 0;
                                }


                                break;
                            #endregion
                            case 2:
                                // A positive average raises the delay by the current step, and a
                                // negative or zero one lowers it; then the step halves. Example:
                                // at 710 an average of +0.3 moves to 766 with next step 28, and a
                                // later -0.1 there moves to 738 with step 14. Once the step is 0,
                                // the last delay's trace is kept and peak detection begins.
                                if (timeDelayStepSize != 0 && string.IsNullOrEmpty(errorString))
                                {
                                    if (currentCalibrationAccuracy > 0)
                                        timeDelayStart += timeDelayStepSize;
                                    else
                                        timeDelayStart -= timeDelayStepSize;

                                    _logger.WriteLog(LogLevelEnum.Info, $"Auto-calibrate: Adjust time delay to {timeDelayStart}, next jump distance:{timeDelayStepSize}");
                                    timeDelayStepSize /= 2;
                                    // After the new delay is sent, the loop returns to step 0 for
                                    // a fresh batch of 11 traces at that delay. Seven delays are
                                    // measured in all: 710 and the six moves.
                                    PerformCommandWithParameters(channel.Receiver,
                                        CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION,
                                        new uint[] { (uint)timeDelayStart });
                                    calibrationStep = 0;
                                }
                                else
                                {
                                    calibrationStep++;
                                }
                                break;

                            #region Detect first peak
                            case 3:
                                // -1 marks no first peak. It stays -1 and an error is stored when
                                // detection returns 0, so the loop ends after this step.
                                calibrationPoints[0] = -1;

                                // Detect first max peak
                                firstPeak = channel.LastReceivedTrace.CalculateFirstArrivalPeak(noSignalThreshold);

                                if (firstPeak > 0)
                                {
                                    calibrationPoints[0] = firstPeak;

                                }
                                else
                                {
                                    lastCalibrationError = "No maximum peak found for the trace. Aborting calibration!";
                                }


                                calibrationStep++;
                                break;
                            #endregion

                            #region Detect edges of first peak
                            case 4:

                                // Find zero-crossing to side of first max peak
                                zeroCrossing = channel.LastReceivedTrace.FindNearestPeak(calibrationPoints[0] + 1, channel.Samples, -1, 1);
                                // The search result is shifted one sample further along. A result
                                // of -1 (not found) becomes 0, which the test below treats as
                                // not found.
                                zeroCrossing++;
                                //Write debug log
                                _logger.WriteLog(LogLevelEnum.Info,
                                    $"Nearest peak up found at sample {zeroCrossing}");

                                // On success calibrationPoints[1] holds the shifted index, and
                                // FirstArrivalDeltaX is the absolute amplitude difference between
                                // that sample and the first peak.
                                if (zeroCrossing > 0)
                                {
                                    // Peak in detemrined direction found, write to result view
                                    calibrationPoints[1] = zeroCrossing;
                                    calibrationResults.FirstArrivalDeltaX = System.Math.Abs(channel.LastReceivedTrace[calibrationPoints[1]] - channel.LastReceivedTrace[calibrationPoints[0]]);
                                }
                                else
                                {
                                    lastCalibrationError = "A nearest peak from the first peak has not been found!";
                                }

                                calibrationStep++;
                                break;
                            #endregion

                            #region Search for secondary reflections

                            // Adding zeroCrossing to triggerSample measures the reflector offset
                            // from the end of the first arrival. Example: with zeroCrossing 100, a
                            // triggerSample of 150 becomes 250; bounds 200 gives 250 - 200 = 50,
                            // not past 100, so bounds halves to 100 and the window starts at 150.
                            case 5:

                                // Debug info
                                _logger.WriteLog(LogLevelEnum.Info,
                                    $"Start searching for reflector. Sample index {zeroCrossing} is the expected reflector signal!");

                                // Calculate the center of the secondary signal we are looking for
                                triggerSample += zeroCrossing;

                                // Make sure the bounds match the calibration signal settings
                                while ((triggerSample - bounds) <= zeroCrossing) bounds = bounds / 2;

                                // Equals the halved bounds, so the window starts bounds samples
                                // before triggerSample and spans 2 × bounds samples, centred on
                                // it.
                                int sampleLowerBound = bounds;

                                // FindPeak is asked for the largest absolute value in the window.
                                // A negative Item1 is treated as not found, and a found index
                                // replaces the first-arrival peak in calibrationPoints[0].
                                if (triggerSample > 0)
                                {
                                    var foundPeaks =
                                        channel.LastReceivedTrace.FindPeak(PeakTypeEnum.MaximumPeakAbsoluteValue,
                                            triggerSample - sampleLowerBound, bounds * 2);
                                    if (foundPeaks.Item1 >= 0)
                                    {
                                        calibrationPoints[0] = foundPeaks.Item1;
                                    }
                                    else
                                    {
                                        lastCalibrationError =
                                            $"Could not find reflector signal within the sample interval {triggerSample - sampleLowerBound} to {triggerSample + bounds}";
                                    }
                                }
                                else
                                {
                                    lastCalibrationError = "Could not find reflector signal since no first peak found";
                                }

                                calibrationStep++;
                                break;
                            #endregion

                            #region take care of right edge peak
                            // Pairs the reflector peak with the nearest peak on either side and
                            // keeps the one whose amplitude has the larger magnitude. Both side
                            // locations are kept for the frequency and the reflector points.
                            case 6:

                                int[] clickNumberPeakLocations = new int[2];
                                var reflectionPeak = calibrationPoints[0];
                                // Detect the zero crossing from fr reflection to sides
                                if (channel.LastReceivedTrace[reflectionPeak] < 0)
                                {
                                    // For a negative reflector peak, the left search range is
                                    // halved until it stays after the first-arrival zero crossing,
                                    // and the right search uses the full bounds.
                                    sampleLowerBound = bounds;
                                    while (reflectionPeak - sampleLowerBound <= zeroCrossing) sampleLowerBound = sampleLowerBound / 2;//Make sure bounds match calibration signal settings
                                    clickNumberPeakLocations[0] = channel.LastReceivedTrace.FindNearestPeak(reflectionPeak - 1, sampleLowerBound, -1, direction: -1);

                                    reflectionPeak = calibrationPoints[0];
                                    sampleLowerBound = bounds;//Make sure bounds match calibration signal settings
                                    clickNumberPeakLocations[1] = channel.LastReceivedTrace.FindNearestPeak(reflectionPeak + 1, sampleLowerBound, -1, direction: 1);
                                    
                                    // Result is the point closest to zerocrossing of the sample bounds
                                    calibrationPoints[1] = System.Math.Abs(channel.LastReceivedTrace[clickNumberPeakLocations[0]]) > System.Math.Abs(channel.LastReceivedTrace[clickNumberPeakLocations[1]]) ? clickNumberPeakLocations[0] : clickNumberPeakLocations[1];
                                }
                                else
                                {
                                    // Detect the previous zero crossing
                                    int previousZeroCrossing = 0;
                                    // For a positive reflector peak, the left search may reach
                                    // back to the first-arrival zero crossing, and the right
                                    // search may reach the last sample of the trace.
                                    sampleLowerBound = reflectionPeak - zeroCrossing; // Maximum reduction is to 0
                                    previousZeroCrossing = reflectionPeak = channel.LastReceivedTrace.FindNearestPeak(reflectionPeak - 1, sampleLowerBound, -1, direction: -1);
                                    clickNumberPeakLocations[0] = previousZeroCrossing;

                                    reflectionPeak = calibrationPoints[0];
                                    sampleLowerBound = channel.Samples - reflectionPeak - 1; // Maximum reduction is from calibrationPoints[0] to the end of the array
                                    reflectionPeak = channel.LastReceivedTrace.FindNearestPeak(reflectionPeak + 1, sampleLowerBound, -1, direction: 1);
                                    clickNumberPeakLocations[1] = reflectionPeak;

                                    // Result is the peak closest to peak of the sample bounds
                                    calibrationPoints[1] = System.Math.Abs(channel.LastReceivedTrace[clickNumberPeakLocations[0]]) > System.Math.Abs(channel.LastReceivedTrace[clickNumberPeakLocations[1]]) ? clickNumberPeakLocations[0] : clickNumberPeakLocations[1];
                                }
                                // The absolute amplitude difference between the reflector peak and
                                // the chosen neighbour.
                                calibrationResults.ReflectionDeltaX = System.Math.Abs(channel.LastReceivedTrace[calibrationPoints[1]] - channel.LastReceivedTrace[calibrationPoints[0]]);
                                // Frequency and point calculations
                                _logger.WriteLog(LogLevelEnum.Info, $"Delta X reflector is {calibrationResults.ReflectionDeltaX}, with max span {SignalSaturationValue}!");
                                if (calibrationResults.ReflectionDeltaX >= 0.05 * SignalSaturationValue) // if deltaXreflector > 5% of max data value (from FPGA)
                                {
                                    // The span counts both end samples, so neighbours at samples
                                    // 300 and 310 give 11. CalculateTimeBetweenSamples turns that
                                    // count into a time, and 1000 divided by it is the logged
                                    // frequency; a time of 4 would give 250.
                                    double timeBetweenTheSamples = (System.Math.Abs((float)clickNumberPeakLocations[0] - (float)clickNumberPeakLocations[1]) + 1);
                                    timeBetweenTheSamples = (float)System.Math.Abs(channel.CalculateTimeBetweenSamples((int)timeBetweenTheSamples)); // ns
                                    calibrationResults.Frequency = 1000.0f / timeBetweenTheSamples;

                                    // Finally points
                                    calibrationResults.ReflectorPoint1 = new Point(channel.LastReceivedTrace[calibrationPoints[0]], clickNumberPeakLocations[0]);
                                    calibrationResults.ReflectorPoint2 = new Point(channel.LastReceivedTrace[calibrationPoints[1]], clickNumberPeakLocations[1]);
                                    _logger.WriteLog(LogLevelEnum.Info, $"Measure complete: deltaX:{calibrationResults.FirstArrivalDeltaX}; deltaXreflector:{calibrationResults.ReflectionDeltaX}; freq:{calibrationResults.Frequency}MHz");
                                }
                                else
                                {
                                    _logger.WriteLog(LogLevelEnum.Info, "The reflection is not big enough to be measured!");
                                    // Both points take X from the amplitudes at the reflector peak
                                    // and the chosen neighbour, and Y from the left and right
                                    // neighbour locations. A weak reflection still gets both
                                    // points, but Frequency is not written.
                                    calibrationResults.ReflectorPoint1 = new Point(channel.LastReceivedTrace[calibrationPoints[0]], clickNumberPeakLocations[0]);
                                    calibrationResults.ReflectorPoint2 = new Point(channel.LastReceivedTrace[calibrationPoints[1]], clickNumberPeakLocations[1]);
                                    _logger.WriteLog(LogLevelEnum.Info, $"Measure complete: deltaX:{calibrationResults.FirstArrivalDeltaX}; deltaXreflector:{calibrationResults.ReflectionDeltaX}; freq:{calibrationResults.Frequency}MHz");
                                }

                                calibrationStep++;
                                break;
                            case 7:
                                // Saving to flash ends every measurement that gets this far. A
                                // failure stores an error, which ends the loop.
                                paramResult = PerformCommand(channel.Receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH);
                                if (paramResult.IsError)
                                {
                                    lastCalibrationError = "Could not save parameters to flash!";
                                    _logger.WriteLog(LogLevelEnum.Error, "Save parameters failed!");
                                }
                                else
                                {
                                    calibrationStep++;
                                }
                                break;
                            #endregion

                            default:
                                // Reached after step 7 saved successfully, or when a stored error
                                // set the step to -1.
                                calibrationStep = -1;
                                calibrationComplete = true;
                                break;

                        }

                        // Any stored error, including one from the signal-position sweep, ends the
                        // loop after the current case. Results that case already filled in stay in
                        // the shared result object.
                        if (!string.IsNullOrEmpty(lastCalibrationError))
                        {
                            calibrationStep = -1;
                        }

                    }

                    // With delay matching, a run also counts as incomplete if no best delay was
                    // ever recorded, for example when the main loop was skipped.
                    if (!string.IsNullOrEmpty(lastCalibrationError) || ((fwSupportsDelayMatch) && (bestCalibrationAccuracyAtTimeDelay == 0)))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, $"Calibration could not finish. Error: {lastCalibrationError}. Found best time delay:{bestCalibrationAccuracyAtTimeDelay}.");
                        calibrationComplete = false;
                    }

                    _logger.WriteLog(LogLevelEnum.Info, $"Calibration steps done. Completed:{calibrationComplete}, best accuracy: {bestCalibrationAccuracyAtTimeDelay}.");
                    // An incomplete run writes back the original signal position and delay. A
                    // complete run with delay matching writes the best delay found and saves to
                    // flash again, because the receiver still held the last delay tested when step
                    // 7 saved.
                    if (!calibrationComplete)
                    {
                        PerformCommandWithParameters(channel.Receiver,
                            CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION,
                            new uint[] { 0, (uint)originalSignalPosition });
                        PerformCommandWithParameters(channel.Receiver,
                            CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION,
                            new uint[] { originalDelay });
                    }
                    else if ((fwSupportsDelayMatch) && (bestCalibrationAccuracyAtTimeDelay != 0))
                    {
                        PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION,
                            new uint[] { (uint)bestCalibrationAccuracyAtTimeDelay });
                        PerformCommand(channel.Receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH);
                    }
                    // Clipped samples were set to 0 for calibration and are restored whatever the
                    // outcome.
                    PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES,
                    new uint[] { 0, (uint)originalClippedSamples });

                    if (!calibrationComplete)
                        taskResult.SetError(ErrorCodesCommonEnum.GenericError, "Calibration incomplete");

                    return taskResult;
                });

                // Awaiting keeps the caller's thread free during the blocking calibration run.
                await task;
                // This copies the result value and the task's error state.
                result.ReturnValue = task.Result.ReturnValue;
                if (task.Result.IsError)
                    result.SetError(ErrorCodesCommonEnum.GenericError, "Calibration incomplete");

                _logger.WriteLog(LogLevelEnum.Info, "Calibration task ended.");

                if (channel != null && channel.Receiver != null)
                {
                    // Master receivers get 200 and all others 500 before keep-alive checks are
                    // switched back on.
                    PerformCommandWithParameters(channel.Receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL,
                       new uint[] { (uint)(channel.Receiver.ReceiverProductionLine == ReceiverProductionLineEnum.Master
                            ? 200
                            : 500)});
                    EnableKeepAliveChecks = true;
                }
            }
            else
                result.SetError(ErrorCodesCommonEnum.GenericError, "The channel does not have any connected receiver!");
            return result;
        }

        /// <summary>
        /// Closes ongoing processes
        /// </summary>
        /// <returns></returns>
        public async Task CloseAsync()
        {
            // Shuts background work down in order: set the quit flag, wake the trace writer,
            // cancel write and command processing, then wait for receiver detection to end.
            _shallQuit = true;

            //Stop writing process
            lock (_lockWriteTraceQueue)
            {
                // Adds an entry with key -1 and no trace under the queue lock. The writer's wait
                // handle is set afterwards, so a waiting writer wakes with that entry already
                // queued.
                _writeTraceQueue.Add(-1, null);
            }

            _waitTraceQueueWriter.Set();

            if (_cancellationTokenSourceForWriteProcesses != null)
            {
                _cancellationTokenSourceForWriteProcesses.Cancel();
            }

            if (_receiverCommandProcessCancellationTokenSource != null)
            {
                _receiverCommandProcessCancellationTokenSource.Cancel();
            }

            _receiverSignalObject?.Set();

            if (_detectReceiverTask != null)
            {
                // The detection task is waited on from a thread-pool thread, so the blocking Wait
                // does not hold the caller. The detection event is set and pending answer waits
                // are released before that Wait starts.
                await Task.Run(() =>
                {
                    _mreDetectReceivers.Set();
                    CheckAndReleaseWaitingForAnswer();
                    _detectReceiverTask?.Wait();
                });
            }
        }

        /// <summary>
        /// Gets the battery voltage in volt from the stored battery levels extracted from serial number
        /// </summary>
        /// <param name="antennaId">The antenna id</param>
        /// <param name="level">The level extracted from the serial number</param>
        /// <returns>The calculated battery voltage</returns>
        public double GetBatteryVoltageFromBatteryLevel(uint antennaId, uint level)
        {
            // Uses the table for the antenna and falls back to the one under key 0. Each entry is
            // read as [0] voltage and [1] level, and the list must be sorted by ascending level
            // for the search and the unsigned differences below to work.
            List<uint[]> info;
            if (_batteryLevels.ContainsKey(antennaId))
            {
                info = _batteryLevels[antennaId];
            }
            else
            {
                info = _batteryLevels[0];
            }

            // Finds the first entry whose level is above the given one. A level equal to an
            // entry's level passes that entry and later interpolates to exactly its voltage.
            int i = 0;
            for (; i < info.Count; i++)
            {
                if (info[i][1] > level)
                {
                    break;
                }
            }

            double retVal;
            // Levels above every entry give the last voltage, and levels below the first entry
            // give the first voltage. An empty list throws on index -1.
            if (i >= info.Count)
                retVal = info[info.Count - 1][0]; //Already done
            else if (i == 0)
                retVal = info[0][0];
            else
            {
                // Linear interpolation between the neighbouring entries. Example: entries (6, 100)
                // and (8, 200) with level 150 give (150 - 100) / 100 * 2 + 6 = 7. The unsigned
                // subtraction on level cannot go below zero, because the previous entry's level is
                // not above it.
                double distance = info[i][1] - info[i - 1][1];
                double dv = info[i][0] - info[i - 1][0];
                retVal = (double)(level - info[i - 1][1]) / distance * dv + info[i - 1][0];
            }

            return retVal;
        }

        /// <summary>
        /// Gets the minimum supported firmware version for a RUBY or Excalibur
        /// </summary>
        /// <param name="receiver">The receiver to get the info from</param>
        /// <returns>The minimum supported version</returns>
        public uint GetMinimumSupportedFirmwareVersion(IReceiverInfo receiver)
        {
            // Raptor and any unlisted system type share one minimum version; only Crossover has
            // its own.
            switch (receiver.SystemType)
            {
                case SystemTypeEnum.Raptor:
                    return 0x50200800;
                case SystemTypeEnum.Crossover:
                    return 0x49000126;
                default:
                    return 0x50200800;
            }
        }

        /// <summary>
        /// The number of frames a trace is spanning
        /// </summary>
        /// <param name="samples">The number of samples of the trace</param>
        /// <returns>The number of frames the trace is spanning</returns>
        public ushort GetNumberOfFramesPerTrace(int samples)
        {
            // Counts frames until the trace's byte count is used up. The first frame carries 1462
            // bytes minus the first-frame trace info, and each further frame carries 1456.
            // Example: 1024 samples at 16 bits are 2048 bytes, which take two frames as long as
            // that trace info is at most 870 bytes. Without a project, or with zero samples, the
            // result is 0.
            ushort retVal = 0;
            if (_project != null)
            {
                int numBytes = samples * _project.BitMode / 8;
                while (numBytes > 0)
                {
                    if (retVal == 0)
                    {
                        numBytes -= 1462 - ReceiverManagerConstants.LengthOfTraceInfoFirstFrame;
                    }
                    else
                    {
                        numBytes -= 1456;
                    }
                    retVal++;
                }
            }
            return retVal;
        }

        /// <summary>
        /// Checks if the receiver has a FW that supports the specified function
        /// </summary>
        /// <param name="ri">The receiver</param>
        /// <param name="function">The function.</param>
        /// <returns>True if the receiver has a newer FW than the matching function. False if FW is too old or the function is unknown</returns>
        public bool HasSupportedFirmwareForCommand(IReceiverInfo ri, FirmwareSupportedFunctionEnum function)
        {
            // Only FirmwareUpdateV2 is checked against a version; Unknown and every other value
            // return false.
            bool retVal;
            switch (function)
            {
                case FirmwareSupportedFunctionEnum.FirmwareUpdateV2:
                    {
                        retVal = ri.FirmwareVersion >= 0x50200221;
                        break;
                    }
                case FirmwareSupportedFunctionEnum.Unknown:
                default:
                    retVal = false;
                    break;

            }
            return retVal;
        }
        #endregion // Public methods
    }
}
