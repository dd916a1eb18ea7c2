/*
 * Runs one receiver scan to its end: it stops and clears any receivers already found, starts an
 * optional time-limit timer, then loops through a state machine held in StateForScanning until the
 * state becomes Stopped. Each pass broadcasts, waits on _mreDetectReceivers in 250 ms slices until
 * enough receivers answer or a wait times out, then runs a fixed sequence of initialization steps
 * over the found receivers and configures keep-alive. A failed or incomplete pass ends in
 * RetryWithLongWait, which sleeps a random wait time and starts again; a successful pass or a stop
 * request ends the loop. Afterwards keep-alive checks are enabled as the scan settings ask,
 * receivers are discarded if _stopScanMode asks for it, and the flags changed at the start are
 * restored.
 */
#region

using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Data.Common;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Net.NetworkInformation;
using System.Text.Json;
using System.Text.RegularExpressions;
using System.Threading;
using System.Timers;
using System.Windows;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using QuadaLor.Core.NET.BuildingBlocks.Environment;
using QuadaLor.Core.NET.BuildingBlocks.Extensions;
using QuadaLor.Core.NET.Communication;
using QuadaLor.Core.NET.Hardware;
using QuadaLor.Core.NET.MessageHandling;
using QuadaLor.Core.NET.Objects;
using QuadaLor.Core.NET.Objects.OperationResults;
using QuadaLor.Core.NET.Objects.Packets;
using QuadaLor.Core.NET.Persistences;
using QuadaLor.Core.NET.Services;
using QuadaLor.Core.NET.Services.Base;
using Prism.Ioc;
using RaptorData;
using Debug = System.Diagnostics.Debug;

#endregion

namespace ReceiverManager
{
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        #region Methods

        /// <summary>
        /// Blocks the calling thread for the whole scan, using Thread.Sleep and ManualResetEvent
        /// waits, and publishes its progress through StateForScanning, ScanResult,
        /// RetryCountForScanning and status events.
        /// </summary>
        private void ScanAndDetectReceiversProcess()
        {
            // Passed by ref to each receiver's settings check in PostVerify and filled by
            // ResetToFactoryDefaults, so one value is shared across all receivers of the list.
            string settingsMessage = default;
            ResultStatus result;
            // Null or empty means no error so far; a non-empty value ends the step sequence early,
            // decides whether the pass is retried, and is reported once more when the method ends.
            string previousError = null;

            // Set by the ReadParameters step; when false, PostVerify does nothing, and the
            // connection check and the gain verification after the steps are skipped.
            var readParametersSuccessful = false;
            // Set by the ReadParameters step; when it ends false, every receiver gets
            // CommunicationSuccessfulDuringDetection cleared once the steps are done.
            var communicationSuccessful = false;

            //Shall avoid changing receiver properties that will affect order detection process!
            _stopScanPending = false;

            // Stays ScanningOngoing until a pass succeeds (Ok) or a stop aborts the scan
            // (ScanAborted); if neither happened, the end of the method turns it into Ok.
            ScanResult = ScanResultEnum.ScanningOngoing;
            // Receiver property changes are not handled while receivers are detected and ordered;
            // PostOrderProcessing switches handling on only around the channel settings, and the
            // end of the method switches it back on.
            _enableReceiverPropertyChangedHandling = false;
            _logger.WriteLog(LogLevelEnum.Information, $"Scan started with scan mode {_scanSettings.ScanModeForReceivers}. Receiver time limit:{_scanSettings.ScanReceiversTimeLimit}");
            // Holds true when the last 250 ms wait on _mreDetectReceivers ran out without a
            // signal, which the wait loop treats as a broadcast timeout; it starts true.
            var eventListenerStarted = true;
            // Only turns false when a stop is pending after a long wait; the next pass then skips
            // the broadcast and goes straight on with the receivers already found.
            var shallScan = true;
            // Keep-alive checks are off for the whole scan and are set again at the end from
            // EnableKeepAliveAfterScanning.
            EnableKeepAliveChecks = false;

            //Wait time between retry

            var waitTime = GetRandomWaitTimeForRestartScan();
            // Counts retries of this scan; it is raised when the end-of-detection step asks for a
            // retry and again when a pass ends in RetryWithLongWait.
            RetryCountForScanning = 0;
            // With a cross-over connection the receiver limit is forced to 1, so the wait loop
            // stops as soon as one receiver has answered; ConnectToCrossOver also exempts the
            // single-receiver case from the retry test in EndAutoDetection.
            if (ConnectToCrossOver)
            {
                _scanSettings.ReceiverCountFoundLimit = 1;
            }
            // Reset at the start so that only a stop request made during this scan can change it;
            // if it is DiscardDetectedReceivers when the loop ends, all found receivers are
            // cleared.
            _stopScanMode = StopScanModeEnum.DeactivateKeepAlive;
            // Counts down on each pass that begins in RetryWithLongWait; when it reaches zero
            // outside UntilCorrectReceiversFound mode, the scan enters ScanTimeout and blocks
            // until _mreDetectReceivers is signalled, then starts again from 50.
            var waitCounter = 50;

            // Earlier results are dropped before scanning so the new scan starts from an empty
            // list; a running measurement is stopped first.
            if (_project.ReceiverList.Count > 0)
            {
                _logger.WriteLog(LogLevelEnum.Information, $"Scan process started. Receivers already detected #:{_project.ReceiverList.Count}.");
                if (_project.ProjectStatus.MeasureOngoing)
                {
                    // A failed stop is only logged, with the faulted serial taken from
                    // ReturnValue; the scan goes on regardless.
                    var stopResult = SendStopCommandToReceivers();
                    if (stopResult.IsError)
                    {
                        _logger.WriteLog(LogLevelEnum.Error, $"Could not stop receivers. Faulted serial:{stopResult.ReturnValue}. Error code:{stopResult.ErrorCode}");
                    }
                }
                _logger.WriteLog(LogLevelEnum.Information, $"Stop command to all receivers sent. Will start waiting until restarting.");
                // Pauses for the random wait time before the lists are cleared, so receivers get
                // time to react to the stop command.
                Thread.Sleep(waitTime);
                _project.ReceiverList.Clear();
                _detectedReceivers.Clear();
            }
            // The time limit applies only in UntilCorrectReceiversFound mode with a positive
            // limit; ScanTimeElapsed handles expiry, and ScanReceiversTimeLimit is used as the
            // timer interval in milliseconds.
            if (_scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.UntilCorrectReceiversFound && _scanSettings.ScanReceiversTimeLimit > 0)
            {
                // The timer is created once and kept in _scanTimer; later scans reuse it.
                if (null == _scanTimer)
                {
                    _scanTimer = new System.Timers.Timer(_scanSettings.ScanReceiversTimeLimit);
                    _scanTimer.Elapsed += ScanTimeElapsed;
                    _scanTimer.Start();
                }
                else
                {
                    // Stopping and starting again restarts the countdown from the full interval
                    // instead of carrying over time left from an earlier scan.
                    _scanTimer.Stop();
                    _scanTimer.Interval = _scanSettings.ScanReceiversTimeLimit;
                    _scanTimer.Start();
                }
            }
            // The first pass begins with a broadcast.
            StateForScanning = StateForScanningEnum.WaitingForBroadcastAnswers;
            // Each pass is one broadcast-and-detect attempt; a break further down leaves the loop
            // before Stopped is reached.
            while (StateForScanning != StateForScanningEnum.Stopped)
            {
                // The detection error shown for the list applies only to the latest pass, so it is
                // cleared at the start of each one.
                _project.ReceiverList.DetectionError = null;
                // Entering a pass in RetryWithLongWait means the previous pass failed or timed
                // out.
                if (StateForScanning == StateForScanningEnum.RetryWithLongWait)
                {
                    // The pre-decrement always runs, even in UntilCorrectReceiversFound mode,
                    // because it is evaluated before the mode test.
                    if (--waitCounter == 0 && _scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                    {
                        if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                        {
                            StateForScanning = StateForScanningEnum.ScanTimeout;
                            // Waits without a timeout until the event is signalled, then resets it
                            // so a later wait needs a new signal.
                            _mreDetectReceivers.WaitOne();
                            _mreDetectReceivers.Reset();
                        }

                        waitCounter = 50;
                    }

                    // Answers to the earlier broadcast are dropped so they are not counted for the
                    // next one.
                    _receivedAnswers.Clear();
                }
                // Checked again because the block above may have moved the state to ScanTimeout;
                // in that case the sleep and clearing are skipped and a new broadcast follows at
                // once.
                if (_stateForScanning == StateForScanningEnum.RetryWithLongWait)
                {
                    // Reports the retry to listeners before the pause.
                    SendStatusEvent(LogLevelEnum.Information, 0, $"Receiver detection retry. Retry count:{RetryCountForScanning}");
                    // Sleeps for the random wait time chosen when the previous pass failed.
                    Thread.Sleep(waitTime);
                    
                    //Clear receivers if no receivers were found in the earlier try!
                    if (_stateForScanning != StateForScanningEnum.Stopping && !_stopScanPending)
                    {
                        // Receivers from the failed attempt are removed so the next broadcast
                        // rebuilds the list; when a stop is pending they are kept and used without
                        // another broadcast.
                        _project.ReceiverList.Clear();
                        _detectedReceivers.Clear();
                    }
                    else if (_stopScanPending)
                    {
                        shallScan = false;
                    }
                }
                // Every pass starts from WaitingForBroadcastAnswers, whatever state the previous
                // pass left, unless that state was Stopped and the loop has already ended.
                StateForScanning = StateForScanningEnum.WaitingForBroadcastAnswers;
                // When shallScan is false, the broadcast and the wait are skipped and the pass
                // goes straight to detection with the receivers already in the list.
                if (shallScan)
                {
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.CommunicationInformation))
                    {
                        _logger.WriteLog(LogLevelEnum.Information, $"Shall send broadcast. State:{_stateForScanning}");
                    }
                    // The state can be changed through StateForScanning after the assignment
                    // above, so the broadcast only goes out while it is still
                    // WaitingForBroadcastAnswers.
                    if (_stateForScanning == StateForScanningEnum.WaitingForBroadcastAnswers)
                    {
                        // On a failed broadcast the error is reported with _errorCodeStartNumber;
                        // in UntilCorrectReceiversFound mode the state stays
                        // WaitingForBroadcastAnswers, so the wait loop below still runs.
                        if (!SendBroadcastToReceivers(out previousError))
                        {
                            SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, previousError);
                            if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                            {
                                StateForScanning = StateForScanningEnum.RetryWithLongWait;
                            }
                            // A failed broadcast with a stop pending makes the scan quit:
                            // _shallQuit keeps the wait loop and the init steps from running, and
                            // the state moves to Stopped if nothing else changed it.
                            if (_stopScanPending)
                            {
                                _shallQuit = true;
                                if (_stateForScanning == StateForScanningEnum.WaitingForBroadcastAnswers)
                                {
                                    StateForScanning = StateForScanningEnum.Stopped;
                                }
                            }
                        }
                    }
                    // With a stop pending the wait loop is skipped; the next pass starts in
                    // RetryWithLongWait, sees the pending stop and sets shallScan to false.
                    if (_stopScanPending)
                    {
                        StateForScanning = StateForScanningEnum.RetryWithLongWait;
                    }
                    //Wait for events or until timeout...
                    while (!_shallQuit && _stateForScanning == StateForScanningEnum.WaitingForBroadcastAnswers)
                    {
                        // A limit of 0 means no limit, so the loop keeps waiting for more answers;
                        // with a limit of 3 and 3 receivers already listed, no wait is made.
                        if ((0 == _scanSettings.ReceiverCountFoundLimit || Receivers.Count < _scanSettings.ReceiverCountFoundLimit))
                        {
                            var stopWatch = Stopwatch.StartNew();
                            var timeoutBroadCast = 250;
                            // WaitOne returns true when signalled, so the negation stores true
                            // only when the full 250 ms passed without a signal.
                            eventListenerStarted = !_mreDetectReceivers.WaitOne(timeoutBroadCast);

                            // Resets the event so the next wait needs a new signal.
                            _mreDetectReceivers.Reset();
                            stopWatch.Stop();
                        }

                        // Once the limit is met, receivers with a different address are removed,
                        // any extra ones are trimmed, and an exact count ends the wait with
                        // DetectingReceivers.
                        if (_scanSettings.ReceiverCountFoundLimit > 0 && Receivers.Count >= _scanSettings.ReceiverCountFoundLimit)
                        {
                            // With a target address set, only the receiver whose internal endpoint
                            // matches it is kept; the i-- keeps the index on the element that
                            // moved into the removed slot.
                            if (null != _scanSettings.IpAddress)
                            {
                                for (var i = 0; i < Receivers.Count; i++)
                                {
                                    if (!Receivers.Get(i).IpEndPointInternal.Address.Equals(_scanSettings.IpAddress))
                                    {
                                        // The _detectedReceivers entry is keyed by the receiver's
                                        // public endpoint address, even though the filter compares
                                        // the internal one.
                                        _detectedReceivers.Remove(Receivers[i].IpEndPoint.Address);
                                        Receivers.RemoveAt(i--);
                                    }
                                }
                            }
                            // Extra receivers are cut from the end of the list, so the first ones
                            // found are kept; with a limit of 2 and 4 found, the last two are
                            // removed.
                            if (Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                            {
                                while (Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                                {
                                    Receivers.RemoveAt(Receivers.Count - 1);
                                }
                            }
                            // Only an exact match moves on to detection; a count still below the
                            // limit after filtering keeps the loop waiting.
                            if (Receivers.Count == _scanSettings.ReceiverCountFoundLimit)
                            {
                                StateForScanning = StateForScanningEnum.DetectingReceivers;
                            }
                        }
                        if (!_shallQuit)
                        {
                            // Runs on a timed-out wait or while stopping; a signalled wait that
                            // did not reach the limit simply waits again.
                            if (eventListenerStarted || (_stateForScanning == StateForScanningEnum.Stopping))
                            {
                                //Timeout!
                                if (_stateForScanning != StateForScanningEnum.Stopping && StateForScanning != StateForScanningEnum.DetectingReceivers)
                                {
                                    _logger.WriteLog(LogLevelEnum.Information, $"Scan timeout! Receivers detected:{_project.ReceiverList.Count}. Scan mode:{_scanSettings.ScanModeForReceivers}");

                                    if (_project.ReceiverList.Count < 2 && _scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                                    {
                                        StateForScanning = StateForScanningEnum.RetryWithLongWait;
                                    }
                                    else if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                                    {
                                        /* Only detected one receiver or timed out. Order detection will not be performed! */
                                        StateForScanning = StateForScanningEnum.DetectingReceivers;
                                    }
                                    else
                                    {
                                        StateForScanning = StateForScanningEnum.RetryWithLongWait;
                                    }
                                }
                                // On every timeout or stop, packets still waiting for answers are
                                // dropped and anyone blocked waiting for an answer is released.
                                _sentPackets.Clear();
                                CheckAndReleaseWaitingForAnswer();
                                // With a target address, a timed-out wait is followed by a 200 ms
                                // pause.
                                if (eventListenerStarted && null != _scanSettings.IpAddress)
                                {
                                    Thread.Sleep(200);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // Without a broadcast, the pass goes straight on with whatever receivers are
                    // already listed.
                    StateForScanning = StateForScanningEnum.DetectingReceivers;
                }
                // Collects the text returned by the left-most and right-most detection steps; it
                // is appended to previousError once the steps are done.
                string errorsScanning = null;
                readParametersSuccessful = false;
                // Detection runs on a normal detection pass with at least one receiver, or during
                // a stop with at least one receiver in UntilOneReceiverFound or
                // UntilCorrectReceiversFound mode.
                if (_stateForScanning == StateForScanningEnum.DetectingReceivers && _project.ReceiverList.Count > 0 ||
                    _stateForScanning == StateForScanningEnum.Stopping && _project.ReceiverList.Count > 0 && (ScanModeForReceiversEnum.UntilOneReceiverFound == _scanSettings.ScanModeForReceivers || ScanModeForReceiversEnum.UntilCorrectReceiversFound == _scanSettings.ScanModeForReceivers))
                {
                    // With a target address, receivers at other addresses are removed again, and
                    // _detectedReceivers keeps only entries that still have a matching receiver.
                    if (null != _scanSettings.IpAddress)
                    {
                        for (var i = 0; i < Receivers.Count; i++)
                        {
                            if (!Receivers[i].IpEndPoint.Address.Equals(_scanSettings.IpAddress))
                            {
                                _detectedReceivers.Remove(Receivers[i].IpEndPoint.Address);
                                Receivers.RemoveAt(i--);
                            }
                        }
                        //Remove all IP addresses from allowable detected receivers that have not responded...
                        var detectedReceiversNotFound = _detectedReceivers.Where(o => !Receivers.Any(o1 => o1.IpEndPoint.Address.Equals(o.Key)));
                        if (detectedReceiversNotFound.Any())
                        {
                            foreach (var detectedReceiverNotFound in detectedReceiversNotFound)
                            {
                                _detectedReceivers.Remove(detectedReceiverNotFound.Key);
                            }
                        }
                        // When no entry is left, the break leaves the outer while loop at once, so
                        // no init steps run and the method goes straight to its closing part.
                        if (_detectedReceivers.Count == 0) break;
                    }
                    // Logs the receivers that will go through the init steps.
                    _logger.WriteLog(LogLevelEnum.Information, $"Scan complete! Shall fetch data from receivers. Count:{_project.ReceiverList.Count}. Receivers IP:{string.Join(", ", _project.ReceiverList.Select(o => o.IpEndPoint.Address))}");

                    // The order of this array is the order the steps run in; PostVerify must stay
                    // last, because a failed ReadParameters jumps to the index just before the
                    // last entry.
                    ReceiverInitializationStepsEnum[] readParametersStep =
                    {
                        ReceiverInitializationStepsEnum.ReadParameters,
                        ReceiverInitializationStepsEnum.PrepareForAutoDetection,
                        ReceiverInitializationStepsEnum.EraseInit,
                        ReceiverInitializationStepsEnum.DetectRightMostReceiver,
                        ReceiverInitializationStepsEnum.DetectLeftMostReceiver,
                        ReceiverInitializationStepsEnum.DetectOrderOfCenterReceivers,
                        ReceiverInitializationStepsEnum.PostOrderProcessing,
                        ReceiverInitializationStepsEnum.SetMasterReceiver,
                        ReceiverInitializationStepsEnum.EnableShootingForReceivers,
                        ReceiverInitializationStepsEnum.SetTimeWindow,
                        ReceiverInitializationStepsEnum.EndAutoDetection,
                        ReceiverInitializationStepsEnum.PostVerify
                    };
                    // Filled by the right-most step and passed on to the left-most and
                    // center-order steps, which rely on what the earlier steps found.
                    var rightMostReceivers = new Dictionary<int, IReceiverInfo>();
                    var leftMostReceivers = new Dictionary<int, IReceiverInfo>();
                    //Query all receivers for their properties: Main CT, SYNC Cable Length, Central Frequency etc
                    communicationSuccessful = false;
                    // Trims the list to the limit again, keeping the first receivers found.
                    if (_scanSettings.ReceiverCountFoundLimit > 0 && Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                    {
                        while (Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                        {
                            Receivers.RemoveAt(Receivers.Count - 1);
                        }
                    }
                    Receivers.ArrayInformation.Count = 1; //Set array count to one while detecting order. Otherwise many features will not be available (EnableReceiverPropertyChanges)!
                    // Starts as success; only an error from EndAutoDetection is stored in it, and
                    // IsErrorForApprovedScanning uses it to decide whether an error still lets the
                    // scan pass.
                    var resultVerifyBracketsOnNormalScan = new ResultStatus(0, null, StatusMessageEnum.None);

                    // stepIndex is also set inside the loop to skip ahead after a failed
                    // ReadParameters.
                    for (var stepIndex = 0; stepIndex < readParametersStep.Length; stepIndex++)
                    {
                        // The current step is kept in a field while it runs and is set to None
                        // once the steps finish.
                        _fetchReceiverPropertiesStep = readParametersStep[stepIndex];
                        // Steps are skipped once quitting; an error set in an earlier step stops
                        // the sequence through the break at the end of the loop.
                        if (!_shallQuit && string.IsNullOrEmpty(previousError))
                        {
                            switch (_fetchReceiverPropertiesStep)
                            {
                                case ReceiverInitializationStepsEnum.ReadParameters:
                                    var resultScanStepFetchReceiverProperties = ScanStepFetchReceiverProperties();
                                    // ReturnValue is a tuple: Item1 tells whether the parameters
                                    // were read, Item2 whether communication worked.
                                    communicationSuccessful = resultScanStepFetchReceiverProperties.ReturnValue.Item2;
                                    readParametersSuccessful = resultScanStepFetchReceiverProperties.ReturnValue.Item1;
                                    break;
                                case ReceiverInitializationStepsEnum.PrepareForAutoDetection:
                                    // Preparing for order detection is skipped in
                                    // UntilCorrectReceiversFound mode and for a single receiver
                                    // with sight.
                                    if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound && ReceiverMode != ReceiverConfigurationModeEnum.SingleReceiverWithSight)
                                    {
                                        result = PrepareReceiversForOrderDetection();
                                        if (result.IsError)
                                        {
                                            previousError = result.Error;
                                            SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, result.Error);
                                        }
                                    }
                                    break;
                                #region "Constant Mode"
                                case ReceiverInitializationStepsEnum.EraseInit:
                                    if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                                    {
                                        // The erase-and-init error text comes back through the out
                                        // parameter, while the status event uses the error code of
                                        // the result.
                                        result = EraseAndInitReceivers(out previousError);
                                        if (result.IsError)
                                        {
                                            SendStatusEvent(LogLevelEnum.Error, result.ErrorCode, previousError);
                                        }
                                    }
                                    break;
                                #endregion
                                case ReceiverInitializationStepsEnum.DetectRightMostReceiver:
                                    //No need to make order detection: already performed when keepalive has been enabled!
                                    if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound && _project.ReceiverList.Count >= 2)
                                    {
                                        var resultScanStepDetectRightmostReceiver = ScanStepDetectRightmostReceiver(rightMostReceivers);
                                        // The returned text is collected separately from a
                                        // failure, which alone stops the sequence through
                                        // previousError.
                                        if (!string.IsNullOrEmpty(resultScanStepDetectRightmostReceiver.ReturnValue))
                                        {
                                            errorsScanning += resultScanStepDetectRightmostReceiver.ReturnValue;
                                        }
                                        if (resultScanStepDetectRightmostReceiver.IsError)
                                        {
                                            previousError = resultScanStepDetectRightmostReceiver.Error;
                                        }
                                    }
                                    else if (_project.ReceiverList.Count == 1)
                                    {
                                        Receivers.ArrayInformation.Count = 1;
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.DetectLeftMostReceiver:
                                    //No need to make order detection: already performed when keepalive has been enabled!
                                    if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound && (_project.ReceiverList.Count >= 2))
                                    {
                                        var resultScanDetectLeftmostReceiver = ScanStepDetectLeftmostReceiver(rightMostReceivers, leftMostReceivers);
                                        if (!string.IsNullOrEmpty(resultScanDetectLeftmostReceiver.ReturnValue))
                                        {
                                            errorsScanning += resultScanDetectLeftmostReceiver.ReturnValue;
                                        }
                                        if (resultScanDetectLeftmostReceiver.IsError)
                                        {
                                            previousError = resultScanDetectLeftmostReceiver.Error;
                                        }
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.DetectOrderOfCenterReceivers:
                                    //No need to make order detection: already performed when keepalive has been enabled!
                                    if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound && (_project.ReceiverList.Count >= 2))
                                    {
                                        // On success the list contents are replaced by the
                                        // receivers in the order the step returned; on failure the
                                        // list is left as it was.
                                        var resultScanStepDetectOrderOfCenterReceivers = ScanStepDetectOrderOfCenterReceivers(rightMostReceivers, leftMostReceivers);
                                        if (resultScanStepDetectOrderOfCenterReceivers.IsError)
                                        {
                                            previousError = resultScanStepDetectOrderOfCenterReceivers.Error;
                                        }
                                        else
                                        {
                                            _project.ReceiverList.Clear(false);
                                            _project.ReceiverList.AddRange(resultScanStepDetectOrderOfCenterReceivers.ReturnValue!.ToList());
                                        }
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.PostOrderProcessing:
                                    //Set bit mode
                                    result = SetBitModeForReceivers(_project.BitMode);
                                    if (result.IsError)
                                    {
                                        previousError = result.Error;
                                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, previousError);
                                    }
                                    // Handling of property changes is switched on only while
                                    // internal channels are set and switched off again afterwards.
                                    // A single receiver with sight that reads 255 gets channel 0;
                                    // otherwise each receiver not already at 255 is set to 255,
                                    // and the loop stops at the first failure without setting
                                    // previousError.
                                    if (string.IsNullOrEmpty(previousError))
                                    {
                                        _enableReceiverPropertyChangedHandling = true;
                                        
                                        if (ReceiverMode == ReceiverConfigurationModeEnum.SingleReceiverWithSight)
                                        {
                                            //This has been added to keep the IndividualRxWhenIsolated when using internal SYNC
                                            if (Receivers[0].InternalChannelSetting == 255)
                                            {
                                                SetInternalChannels(Receivers[0], 0);
                                            }
                                        }
                                        else
                                        {
                                            foreach (var receiver in Receivers)
                                            {
                                                if (receiver.InternalChannelSetting != 255)
                                                {
                                                    var resultSetChannels = SetInternalChannels(receiver, 255);
                                                    if (resultSetChannels.IsError) break;
                                                }
                                            }
                                        }
                                        _enableReceiverPropertyChangedHandling = false;
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.SetMasterReceiver:
                                    // A single receiver with sight becomes master of array 0.
                                    // Otherwise Classic receivers are grouped by ArrayIndex: a
                                    // group of one makes that receiver the master, using its
                                    // position in ReceiverList, and a larger group sets the master
                                    // index to -2.
                                    if (ReceiverMode == ReceiverConfigurationModeEnum.SingleReceiverWithSight && Receivers.Count == 1)
                                    {
                                        _project.ReceiverList.ArrayInformation[0].MasterReceiverIndex = 0;
                                        SetCommunicationForPositioningSystem();
                                    }
                                    else
                                    {
                                        SetCommunicationForPositioningSystem();
                                        //Group the classic receivers by array index...The group with the key -1 should be ignored!
                                        var receiversByArrayIndex = _project.ReceiverList.Where(o => o.ReceiverProductionLine == ReceiverProductionLineEnum.Classic).GroupBy(o => o.ArrayIndex);
                                        foreach (var receiversInArrayIndex in receiversByArrayIndex)
                                        {
                                            // For example, Classic receivers at list positions 0
                                            // and 1 with ArrayIndex 0 give array 0 a master index
                                            // of -2, while a lone one at position 2 with
                                            // ArrayIndex 1 gives array 1 a master index of 2.
                                            var countReceiversInArray = receiversInArrayIndex.Count();
                                            if (countReceiversInArray == 1)
                                            {
                                                _project.ReceiverList.ArrayInformation[receiversInArrayIndex.Key].MasterReceiverIndex =
                                                    _project.ReceiverList.IndexOf(receiversInArrayIndex.First());
                                            }
                                            else if (countReceiversInArray > 1)
                                            {
                                                _project.ReceiverList.ArrayInformation[receiversInArrayIndex.Key].MasterReceiverIndex = -2;
                                            }
                                        }
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.EnableShootingForReceivers:
                                    // The flag passed is true only when more than one receiver is
                                    // listed.
                                    result = SetShootingModeForReceivers(_project.ReceiverList.Count > 1);
                                    if (result.IsError)
                                    {
                                        previousError = result.Error;
                                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, result.Error);
                                    }
                                    
                                    // With a limit of one receiver, a shooting channel that
                                    // differs from the internal channel is set to 1 when the
                                    // internal channel is 0, and to 0 in every other case, for
                                    // example 255.
                                    if (_scanSettings.ReceiverCountFoundLimit == 1 && Receivers[0].ShootingChannel != Receivers[0].InternalChannelSetting)
                                    {
                                        var nextShootingChannel = (byte)(Receivers[0].InternalChannelSetting == 0 ? 1 : 0);
                                        result = SetShootingChannelForSingleReceiver(Receivers[0], nextShootingChannel);
                                        if (result.IsError)
                                        {
                                            previousError = result.Error;
                                            SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, result.Error);
                                        }
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.SetTimeWindow:
                                    // Skipped for a single-receiver limit, where the window is not
                                    // changed.
                                    if (_scanSettings.ReceiverCountFoundLimit != 1)
                                    {
                                        //When measuring with parallel receivers, time window must be prolonged!
                                        var timeWindowForParallelReceivers = (uint)(512 / (_project.ReceiverList.Count + 1) - 8 - _project.ReceiverList.SyncCableLength / 1.25);
                                        result = SetTimeWindowForReceivers(510, timeWindowForParallelReceivers);
                                        if (result.IsError)
                                        {
                                            previousError = result.Error;
                                            SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, result.Error);
                                        }
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.EndAutoDetection:
                                    if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound && ReceiverMode != ReceiverConfigurationModeEnum.SingleReceiverWithSight)
                                    {
                                        // An error here is stored in
                                        // resultVerifyBracketsOnNormalScan and appended to
                                        // previousError instead of replacing it, so
                                        // IsErrorForApprovedScanning can judge it later.
                                        result = EndOrderDetectionForReceivers();
                                        if (result.IsError)
                                        {
                                            resultVerifyBracketsOnNormalScan.SetError(result);
                                            SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, result.Error);
                                            previousError += result.Error;
                                        }
                                        // Auto stacks are set only when there is no error or
                                        // the end-of-detection error is one that scanning
                                        // accepts, and never in developer mode.
                                        if (string.IsNullOrEmpty(previousError) || IsErrorForApprovedScanning(resultVerifyBracketsOnNormalScan))
                                        {
                                            if (!_project.DeveloperMode)
                                            {
                                                result = SetAutoStacksForReceivers();
                                                if (result.IsError)
                                                {
                                                    previousError = result.Error;
                                                    SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, result.Error);
                                                }
                                            }
                                        }
                                    }

                                    // Asks for a retry when the error is not one that scanning
                                    // accepts, or when, without a cross-over connection, at most
                                    // one receiver was found and that count differs from the
                                    // limit; for example, with a limit of 0 and one receiver
                                    // found, RetryCountForScanning goes up and the state becomes
                                    // RetryWithLongWait unless the scan is stopping.
                                    if (!string.IsNullOrEmpty(previousError) && !IsErrorForApprovedScanning(resultVerifyBracketsOnNormalScan) || !ConnectToCrossOver && _project.ReceiverList.Count <= 1 && _scanSettings.ReceiverCountFoundLimit != _project.ReceiverList.Count)
                                    {
                                        RetryCountForScanning++;
                                        if (_stateForScanning != StateForScanningEnum.Stopping)
                                        {
                                            StateForScanning = StateForScanningEnum.RetryWithLongWait;
                                        }
                                    }
                                    break;
                                case ReceiverInitializationStepsEnum.PostVerify:
                                    // Nothing is verified unless the parameters were read.
                                    if (readParametersSuccessful)
                                    {
                                        if (string.IsNullOrEmpty(previousError) || IsErrorForApprovedScanning(resultVerifyBracketsOnNormalScan))
                                        {
                                            if (!_project.DeveloperMode)
                                            {
                                                foreach (var receiver in _project.ReceiverList)
                                                {
                                                    // Each receiver whose settings fail the check
                                                    // without giving a message is reset to factory
                                                    // defaults; developer mode skips this.
                                                    if (!receiver.IsReceiverSettingsAccordingToRequirements(ref settingsMessage) && string.IsNullOrEmpty(settingsMessage))
                                                    {
                                                        ResetToFactoryDefaults(receiver, out settingsMessage);
                                                    }
                                                }
                                            }
                                        }
                                        if (_stateForScanning != StateForScanningEnum.Stopping && string.IsNullOrEmpty(previousError))
                                        {
                                            foreach (var receiver in _project.ReceiverList)
                                            {
                                                // Only 18-bit systems with firmware at or above this
                                                // version are asked for their startup message; a
                                                // non-empty message becomes the receiver's warning,
                                                // and a failed command sets previousError and stops
                                                // the loop.
                                                if (receiver.SystemType == SystemTypeEnum.Int18bits && receiver.FirmwareVersion >= 0x50200800u)
                                                {
                                                    //Fetch and interpret startup message
                                                    var resultStatus = PerformCommand(receiver, CommandGroupEnum.Multi, CommandWithGroupsEnum.HostCommandsForDebug, AnswerWaitModeEnum.Blocking);
                                                    if (resultStatus.IsSuccess)
                                                    {
                                                        var textReceiverForParallel = GetStartupStatusMessage((uint[])resultStatus.ReturnValue!);
                                                        if (!string.IsNullOrEmpty(textReceiverForParallel))
                                                        {
                                                            receiver.WarningMessage = textReceiverForParallel;
                                                        }
                                                    }
                                                    else
                                                    {
                                                        previousError = resultStatus.Error;
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        foreach (var receiver in _project.ReceiverList)
                                        {
                                            // Sends the auto-report setting to every receiver, 0
                                            // for PowerBoost and 9600 for others, and does not
                                            // check the result.
                                            PerformCommandWithParameters(receiver, CommandGroupEnum.SettingsRx, CommandWithGroupsEnum.RxAutoReportConfig, new uint[] { (uint)(receiver.ReceiverProductionLine == ReceiverProductionLineEnum.PowerBoost ? 0 : 9600) });
                                        }
                                    }
                                    break;
                            }
                            // A failed read jumps to PostVerify: with 12 steps, stepIndex becomes
                            // 10 and the loop increment makes it 11, the last step. Because
                            // readParametersSuccessful is false, PostVerify then does nothing.
                            if (_fetchReceiverPropertiesStep == ReceiverInitializationStepsEnum.ReadParameters && !readParametersSuccessful)
                            {
                                stepIndex = readParametersStep.Length - 2;
                            }
                            if (_fetchReceiverPropertiesStep == ReceiverInitializationStepsEnum.GetReceiverStatus && _scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                            {
                                break;
                            }
                        }
                        // In UntilCorrectReceiversFound mode errors are dropped after each step,
                        // so the whole sequence always runs.
                        if (_scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                        {
                            previousError = null;
                        }
                        // In the other modes, the first error ends the sequence and the remaining
                        // steps are skipped.
                        if (!string.IsNullOrEmpty(previousError))
                        {
                            break;
                        }
                    }

                    //Revert verify state to None...
                    _fetchReceiverPropertiesStep = ReceiverInitializationStepsEnum.None;

                    //Check receivers that were not connected: fix ArrayIndex
                    foreach (var receiver in Receivers.Where(o => o.ArrayIndex == -1))
                    {
                        // Receivers still at ArrayIndex -1 are put into array 0.
                        receiver.ArrayIndex = 0;
                    }

                    // Set before keep-alive setup; a later stop can still turn it into
                    // ScanAborted.
                    ScanResult = ScanResultEnum.Ok;
                    foreach (var receiver in _project.ReceiverList)
                    {
                        // The keep-alive interval is sent as a 4-byte big-endian value: 500 for
                        // PowerBoost, 200 for the others.
                        byte[] data = new byte[4];
                        if (receiver.ReceiverProductionLine == ReceiverProductionLineEnum.PowerBoost)
                        {
                            data = ByteOrderManager.ToBigEndian((uint)500);
                        }
                        else
                        {
                            data = ByteOrderManager.ToBigEndian((uint)200);
                        }
                        // Only firmware at or above this version gets keep-alive. The
                        // last-received time is set to now before the packet is sent.
                        if (receiver.FirmwareVersion >= 0x50200108u)
                        {
                            receiver.Status.LastKeepAliveReceived = DateTime.Now;
                            // A failed keep-alive packet is reported and stops the setup for the
                            // remaining receivers.
                            result = CreateAndSendPacketForReceiver(receiver, CommandEnum.KeepAlive, AnswerWaitModeEnum.WaitForFetchedProperties);
                            if (result.IsError)
                            {
                                previousError = result.Error;
                                SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, previousError);
                                break;
                            }

                            if (string.IsNullOrEmpty(previousError))
                            {
                                // A failed interval command replaces previousError with a message
                                // naming the receiver's serial number and stops the loop.
                                result = PerformCommand(receiver, CommandGroupEnum.Multi, CommandWithGroupsEnum.RxKeepAliveIntervalTime, AnswerWaitModeEnum.Blocking, data);
                                if (result.IsError)
                                {
                                    previousError = $"Keep alive interval could not be set for {receiver.SerialNumber}";
                                    _logger.WriteLog(LogLevelEnum.Error, previousError);
                                    break;
                                }
                            }
                        }
                    }

                    // Post-processing is skipped while stopping; the stop branch at the end of the
                    // pass handles that case.
                    if (StateForScanning != StateForScanningEnum.Stopping)
                    {
                        if (!communicationSuccessful)
                        {
                            for (var i = 0; i < Receivers.Count; i++)
                            {
                                Receivers[i].CommunicationStatusInfo.CommunicationSuccessfulDuringDetection = false;
                            }
                        }
                        // Text from the left-most and right-most steps now counts as an error.
                        if (!string.IsNullOrEmpty(errorsScanning))
                        {
                            previousError += errorsScanning;
                        }
                        //When UntilCorrectReceiversFound, this has been handled elsewhere!
                        if (string.IsNullOrEmpty(previousError) && _scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.UntilCorrectReceiversFound && _scanSettings.ReceiverCountFoundLimit != 1)
                        {
                            if (readParametersSuccessful)
                            {
                                if (_project.ReceiverList.Any(o => o.ConnectionToLeft == null || o.ConnectionToRight == null))
                                {
                                    previousError = MessageStringResource.Error_NotAllReceiversAreConnectedToEachOther_Text;
                                }
                            }
                        }
                        // An error that scanning does not accept makes the pass retry: after a
                        // detection pass the wait time takes the value of _errorCodeStartNumber,
                        // otherwise a new random wait is drawn.
                        if (!string.IsNullOrEmpty(previousError) && !IsErrorForApprovedScanning(resultVerifyBracketsOnNormalScan))
                        {
                            //Error generated!
                            if (StateForScanning == StateForScanningEnum.DetectingReceivers)
                            {
                                waitTime = _errorCodeStartNumber;
                            }
                            else
                            {
                                waitTime = GetRandomWaitTimeForRestartScan();
                            }
                            StateForScanning = StateForScanningEnum.RetryWithLongWait;

                        }
                        else if (_project.ReceiverList.Count > 0)
                        {
                            // In UntilCorrectReceiversFound mode the scan ends only when the limit
                            // is positive and reached; otherwise it waits a new random time and
                            // tries again.
                            if (_scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.UntilCorrectReceiversFound)
                            {
                                if (_scanSettings.ReceiverCountFoundLimit > 0 && _project.ReceiverList.Count >= _scanSettings.ReceiverCountFoundLimit)
                                {
                                    //Correct settings and detected!
                                    StateForScanning = StateForScanningEnum.Stopped;
                                }
                                else
                                {
                                    //Incorrect settings: try again!
                                    waitTime = GetRandomWaitTimeForRestartScan();
                                    StateForScanning = StateForScanningEnum.RetryWithLongWait;
                                }
                            }
                            else
                            {
                                // Outside UntilCorrectReceiversFound mode, receivers with a
                                // non-zero FPGA version have status register 0b10010 (18) read.
                                // Bit 11 (2048) set marks the receiver as not transmitting.
                                // Otherwise, in IsolatedApp mode, bit 3 (8) set means no failure
                                // and a clear bit means a dynamic problem. For example, a value of
                                // 0x808 gives NoTransmission_or_ReceiverOutOfService, and a value
                                // of 8 in IsolatedApp gives None.
                                if (readParametersSuccessful)
                                {
                                    if (string.IsNullOrEmpty(previousError) || IsErrorForApprovedScanning(resultVerifyBracketsOnNormalScan))
                                    {
                                        //Verify gain...
                                        foreach (var receiver in _project.ReceiverList)
                                        {
                                            if (receiver.FPGAversion != 0)
                                            {
                                                var resultGetStatus = GetStatusRegister(receiver, 0b10010);
                                                if (resultGetStatus.IsSuccess)
                                                {
                                                    var resultGetStatusBigEndian = resultGetStatus.ReturnValue;
                                                    var bitMask = 0b100000000000;
                                                    if ((resultGetStatusBigEndian & bitMask) != 0)
                                                    {
                                                        receiver.Failure = ReceiverFailureEnum.NoTransmission_or_ReceiverOutOfService;
                                                    }
                                                    else if (ScanOption == ScanOptionEnum.IsolatedApp)
                                                    {
                                                        receiver.Failure = ((resultGetStatusBigEndian & 0b1000) != 0) ? ReceiverFailureEnum.None : ReceiverFailureEnum.DynamicProblem;
                                                    }
                                                    //else leave receiver status info as it is!
                                                }
                                                else if (ScanOption == ScanOptionEnum.IsolatedApp)
                                                {
                                                    receiver.Failure = ReceiverFailureEnum.DynamicProblem;
                                                }
                                            }
                                            //else leave receiver status info as it is!
                                        }
                                    }
                                }// else leave receiver status info as it is!

                                // The scan ends after this, whatever failures the gain check set
                                // on the receivers.
                                StateForScanning = StateForScanningEnum.Stopped;
                            }
                        }
                    }
                }
                if (shallScan)
                {
                    // A pass that ends in RetryWithLongWait raises the retry count and draws a new
                    // random wait for the next pass.
                    if (StateForScanning == StateForScanningEnum.RetryWithLongWait)
                    {
                        //Timeout in broadcast. Either wait or shall retry estimation?
                        RetryCountForScanning++;
                        waitTime = GetRandomWaitTimeForRestartScan();
                    }
                    else if (StateForScanning == StateForScanningEnum.Stopping)
                    {
                        // During a stop, receivers that recorded a failing command are marked as
                        // having communicated during detection.
                        foreach (var receiver in Receivers)
                        {
                            if (receiver.CommunicationStatusInfo.CommunicationFailureCommand != CommandEnum.None)
                            {
                                receiver.CommunicationStatusInfo.CommunicationSuccessfulDuringDetection = true;
                            }
                        }
                        if (!string.IsNullOrEmpty(previousError))
                        {
                            // The error is stored as the list's detection error and reported
                            // before the scan is marked aborted.
                            _project.ReceiverList.DetectionError = previousError;
                            SendStatusEvent(LogLevelEnum.Error, 0, previousError);
                        }
                        ScanResult = ScanResultEnum.ScanAborted;
                        StateForScanning = StateForScanningEnum.Stopped;
                    }
                }
                else
                {
                    // A pass without a broadcast, started by a pending stop, always ends the loop.
                    StateForScanning = StateForScanningEnum.Stopped;
                    if (this.StateForScanning != StateForScanningEnum.Stopped)
                    {
                        this.StateForScanning = StateForScanningEnum.Stopped;
                    }
                }
            }
            // Logs whether keep-alive will be enabled, using the same rule as the assignment
            // below.
            _logger.WriteLog(LogLevelEnum.Information,
                $"Scan is about to end: Shall enable keep alive:{_scanSettings.EnableKeepAliveAfterScanning && _project.ReceiverList.Count > 0}. State for scanning:{StateForScanning}");
            // Keep-alive is enabled only when the settings ask for it and at least one receiver is
            // left.
            EnableKeepAliveChecks = _scanSettings.EnableKeepAliveAfterScanning && _project.ReceiverList.Count > 0;
            // A stop that asked to discard results clears both the receiver list and the
            // detected-address map.
            if (_stopScanMode == StopScanModeEnum.DiscardDetectedReceivers)
            {
                _logger.WriteLog(LogLevelEnum.Information,$"Scanning stopped with stop mode {_stopScanMode}. Receivers cleared!");
                _project.ReceiverList.Clear();
                _detectedReceivers.Clear();
            }
            // Resets the stop mode so the next scan starts with the default.
            _stopScanMode = StopScanModeEnum.DeactivateKeepAlive;
            // Any remaining error is reported as the final status of the scan.
            if (!string.IsNullOrEmpty(previousError))
            {
                SendStatusEvent(LogLevelEnum.Error, 0, previousError);
            }
            // A scan that ended neither with Ok nor with an abort is still reported as Ok.
            if (ScanResult == ScanResultEnum.ScanningOngoing)
            {
                ScanResult = ScanResultEnum.Ok;
            }
            StateForScanning = StateForScanningEnum.Stopped;
            // Clears the reference to the scan task as the method finishes.
            _detectReceiverTask = null;
            // Restores handling of receiver property changes, which was switched off when the scan
            // began.
            _enableReceiverPropertyChangedHandling = true;

            _logger.WriteLog(LogLevelEnum.Information, $"Scan ended");
        }
        #endregion
    }
}
