/*
 * Runs receiver detection and initialization as a single blocking pass that loops through scanning
 * states until the state reaches None. Each pass broadcasts a discovery request and then waits on
 * _mreDetectReceivers for answers until a count limit, a timeout or a stop request ends the wait.
 * The found receivers then go through a fixed chain of initialization steps, each of which can
 * record an error in strError. Depending on errors, scan mode and count, the pass chooses to
 * restart scanning, abort, or finish. Keep-alive checks and receiver property-change handling are
 * turned off while it runs, and both flags are set again at the end.
 */
using QuadaLor.Core;
using QuadaLor.Core.NET;
using Prism.Events;
using RaptorData;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Timers;

namespace ReceiverManager
{
    public partial class ReceiverManager : IReceiverManager, IMessageInterpretator, IFirmwareCheckerService
    {
        private void ScanAndDetectReceiversProcess()
        {
            // strError carries the first blocking error across the whole process: the step loop,
            // the keep-alive setup and the final status event all read it, and it is never reset
            // between restart passes.
            string strError = null;
            _stopScanPending = false;
            ScanResult = ScanResultEnum.ScanningOngoing;
            // Property-change handling stays off during detection and is switched on only briefly
            // around the internal-channel writes in PostOrderProcessing; the last line of the
            // method turns it back on.
            _enableReceiverPropertyChangedHandling = false;
            ResultStatus errorLocal;
            bool getFreqThrough = false;
            _logger.WriteLog(LogLevelEnum.Info, string.Format("Scan started with scan mode {0}. Receiver time limit:{1}", _scanSettings.ScanModeForReceivers, _scanSettings.ScanReceiversTimeLimit), null);
            var scanTimeout = true;
            var readParameters = false;
            var performScan = true;
            EnableKeepAliveChecks = false;
            // The same random wait serves both the initial settle time before clearing old
            // receivers and every retry pass; it is recomputed only after a pass ends in
            // RestartScanning or in the elapsed-time branch.
            var randomWaitTime = GetRandomWaitTimeForRestartScan();
            RetryCountForScanning = 0;
            // A crossover connection forces the found-count limit to exactly one receiver, and
            // this writes into the shared _scanSettings, so it also holds for every later read of
            // ReceiverCountFoundLimit in this pass.
            if (ConnectToCrossOver == true)
                _scanSettings.ReceiverCountFoundLimit = 1;
            _stopScanMode = StopScanModeEnum.StopWhenDetectionComplete;
            // Counts down restart passes; once it reaches zero the loop blocks until a detection
            // signal arrives instead of spinning through more retries.
            var delay = 50;

            // Receivers left from an earlier scan are stopped (if measuring), given the random
            // settle time, and then dropped, so each scan starts from empty lists.
            if (_project.ReceiverList.Count > 0)
            {
                _logger.WriteLog(LogLevelEnum.Info, string.Format("Scan process started. Receivers already detected #:{0}.", _project.ReceiverList.Count), null);
                if (_project.ProjectStatus.MeasureOngoing)
                {
                    var result = SendStopCommandToReceivers();
                    if (result.IsError)
                    {
                        _logger.WriteLog(LogLevelEnum.Error, string.Format("Could not stop receivers. Faulted serial:{0}. Error code:{1}", result.ReturnValue, result.ErrorCode), null);
                    }
                }
                _logger.WriteLog(LogLevelEnum.Info, string.Format("Stop command to all receivers sent. Will start waiting until restarting."), null);
                Thread.Sleep(randomWaitTime);
                _project.ReceiverList.Clear();
                _detectedReceivers.Clear();
            }

            // In the elapsed-time mode a System.Timers.Timer fires ScanTimeElapsed after
            // ScanReceiversTimeLimit milliseconds; an existing timer is stopped, given the new
            // interval and restarted so that the countdown begins again from this scan.
            if (_scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync && _scanSettings.ScanReceiversTimeLimit > 0)
            {
                if (_scanTimer == null)
                {
                    _scanTimer = new System.Timers.Timer(_scanSettings.ScanReceiversTimeLimit);
                    _scanTimer.Elapsed += ScanTimeElapsed;
                    _scanTimer.Start();
                }
                else
                {
                    _scanTimer.Stop();
                    _scanTimer.Interval = _scanSettings.ScanReceiversTimeLimit;
                    _scanTimer.Start();
                }
            }

            StateForScanning = StateForScanningEnum.ScanningReceivers;
            while (StateForScanning != StateForScanningEnum.None)
            {
                // The detection error is cleared at the start of each pass so only the error of
                // the latest pass is published on abort.
                _project.ReceiverList.DetectionError = null;
                if (StateForScanning == StateForScanningEnum.RestartScanning)
                {
                    // Example: after 50 restart passes in a mode other than elapsed-time, the
                    // state goes back to ScanningReceivers and the thread waits with no timeout on
                    // _mreDetectReceivers, then resets it and restarts the count at 50.
                    if (--delay == 0 && _scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                    {
                        if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                        {
                            StateForScanning = StateForScanningEnum.ScanningReceivers;
                            _mreDetectReceivers.WaitOne();
                            _mreDetectReceivers.Reset();
                        }
                        delay = 50;
                    }
                    // Answers collected in the failed pass are discarded before the next
                    // broadcast.
                    _receivedAnswers.Clear();
                }
                // Retry path: after the status event and the random wait, the lists are cleared
                // unless a stop arrived during the wait; a pending stop instead sets performScan
                // to false, which skips the broadcast and ends the loop after this pass.
                if (_stateForScanning == StateForScanningEnum.RestartScanning)
                {
                    SendStatusEvent(LogLevelEnum.Info, 0, string.Format("Receiver detection retry. Retry count:{0}", RetryCountForScanning));
                    Thread.Sleep(randomWaitTime);
                    if (_stateForScanning != StateForScanningEnum.StopScanningProcess && !_stopScanPending)
                    {
                        _project.ReceiverList.Clear();
                        _detectedReceivers.Clear();
                    }
                    else if (_stopScanPending)
                    {
                        performScan = false;
                    }
                }

                // Every pass starts the broadcast in ScanningReceivers, whatever state the
                // previous pass left behind.
                StateForScanning = StateForScanningEnum.ScanningReceivers;

                //Send broadcast.
                if (performScan)
                {
                    if (_logger.ShallLog(DebugLoggingLevelsEnum.ReceivedAnswerInformationAfterBroadcastLoggingActive))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, string.Format("Shall send broadcast. State:{0}", _stateForScanning), null);
                    }
                    // A failed broadcast is reported and, outside elapsed-time mode, turns the
                    // pass into a restart; with a stop pending it also sets _shallQuit, which
                    // keeps the wait loop from starting and makes the step chain break at once.
                    if (_stateForScanning == StateForScanningEnum.ScanningReceivers && !SendBroadcastToReceivers(out strError))
                    {
                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, strError);
                        if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                        {
                            StateForScanning = StateForScanningEnum.RestartScanning;
                        }
                        if (_stopScanPending)
                        {
                            _shallQuit = true;
                            if (_stateForScanning == StateForScanningEnum.ScanningReceivers)
                                StateForScanning = StateForScanningEnum.None;
                        }
                    }
                    // A pending stop moves the state off ScanningReceivers so the answer-wait loop
                    // below does not start.
                    if (_stopScanPending)
                    {
                        StateForScanning = StateForScanningEnum.RestartScanning;
                    }
                    // Answer-wait loop: it runs only while the state stays ScanningReceivers, and
                    // each round either waits for more answers or trims the list once the count
                    // limit is met.
                    while (!_shallQuit && _stateForScanning == StateForScanningEnum.ScanningReceivers)
                    {
                        // A limit of 0 means no limit. The wait lasts at most 250 ms; scanTimeout
                        // is true when no detection signal came in that time. Once the limit is
                        // reached the wait is skipped and scanTimeout keeps its last value.
                        if (_scanSettings.ReceiverCountFoundLimit == 0 || Receivers.Count < _scanSettings.ReceiverCountFoundLimit)
                        {
                            int timeoutTime = 250;
                            scanTimeout = !_mreDetectReceivers.WaitOne(timeoutTime);
                            _mreDetectReceivers.Reset();
                        }
                        if (_scanSettings.ReceiverCountFoundLimit > 0 && Receivers.Count >= _scanSettings.ReceiverCountFoundLimit)
                        {
                            if (_scanSettings.IpAddress != null)
                            {
                                // Receivers whose address differs from the configured IpAddress
                                // are dropped from both lists; i-- makes the loop check the entry
                                // that moved into the freed slot.
                                for (int i = 0; i < Receivers.Count; i++)
                                {
                                    if (!Receivers.Get(i).IpEndPointInternal.Address.Equals(_scanSettings.IpAddress))
                                    {
                                        _detectedReceivers.Remove(Receivers[i].IpEndPoint.Address);
                                        Receivers.RemoveAt(i--);
                                        continue;
                                    }
                                }
                            }
                            // Surplus entries are removed from the end, so the receivers earliest
                            // in the list are kept. Example: limit 2 with 3 found leaves the first
                            // two.
                            if (Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                            {
                                while (Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                                {
                                    Receivers.RemoveAt(Receivers.Count - 1);
                                }
                            }
                            // Reaching exactly the limit ends the wait loop and moves on to
                            // fetching information.
                            if (Receivers.Count == _scanSettings.ReceiverCountFoundLimit)
                            {
                                StateForScanning = StateForScanningEnum.FetchInformationFromDetectedReceivers;
                            }
                        }
                        if (!_shallQuit)
                        {
                            // A timeout or a stop request ends the round; the state is decided
                            // here only if no stop is in progress and fetching has not already
                            // been chosen.
                            if (scanTimeout || _stateForScanning == StateForScanningEnum.StopScanningProcess)
                            {
                                if (_stateForScanning != StateForScanningEnum.StopScanningProcess && StateForScanning != StateForScanningEnum.FetchInformationFromDetectedReceivers)
                                {
                                    _logger.WriteLog(LogLevelEnum.Info, string.Format("Scan timeout! Receivers detected:{0}. Scan mode:{1}", _project.ReceiverList.Count, _scanSettings.ScanModeForReceivers), null);
                                    // Example: after a timeout with one receiver found in a normal
                                    // mode, scanning restarts; with three found, fetching starts;
                                    // in elapsed-time mode every timeout restarts, and there the
                                    // scan timer decides when fetching happens.
                                    if (_project.ReceiverList.Count < 2 && _scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                                    {
                                        StateForScanning = StateForScanningEnum.RestartScanning;
                                    }
                                    else if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                                    {
                                        StateForScanning = StateForScanningEnum.FetchInformationFromDetectedReceivers;
                                    }
                                    else
                                    {
                                        StateForScanning = StateForScanningEnum.RestartScanning;
                                    }
                                }
                                // Sent packets are dropped and any thread still waiting for an
                                // answer is released, so no caller stays blocked on requests from
                                // this round.
                                _sentPackets.Clear();
                                CheckAndReleaseWaitingForAnswer();
                                if (scanTimeout && _scanSettings.IpAddress != null)
                                {
                                    // With a fixed target address, a timed-out round is followed
                                    // by a 200 ms pause before the next wait.
                                    Thread.Sleep(200);
                                }
                            }
                        }
                    }
                }
                else
                {
                    // With the broadcast skipped, the pass goes straight to fetching, so a stop
                    // that arrives during the retry wait still lets the already known receivers be
                    // initialized.
                    StateForScanning = StateForScanningEnum.FetchInformationFromDetectedReceivers;
                }

                readParameters = false;
                // The step chain runs when fetching was chosen with at least one receiver, or when
                // a stop arrived with receivers present and the scan mode asks for settings to be
                // fetched upon abortion or after the elapsed time.
                if ((_stateForScanning == StateForScanningEnum.FetchInformationFromDetectedReceivers && _project.ReceiverList.Count > 0) ||
                    (_stateForScanning == StateForScanningEnum.StopScanningProcess && _project.ReceiverList.Count > 0 &&
                     (_scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsUponAbortion || _scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)))
                {
                    var sb = new StringBuilder();

                    // With a target address, every receiver at another address is removed, and
                    // then every _detectedReceivers entry with no matching receiver in the list is
                    // removed too.
                    if (_scanSettings.IpAddress != null)
                    {
                        IEnumerable<KeyValuePair<IPAddress, ReceiverInfo>> ipsToRemove;
                        for (int i = 0; i < Receivers.Count; i++)
                        {
                            if (!Receivers[i].IpEndPoint.Address.Equals(_scanSettings.IpAddress))
                            {
                                _detectedReceivers.Remove(Receivers[i].IpEndPoint.Address);
                                Receivers.RemoveAt(i--);
                                continue;
                            }
                        }
                        ipsToRemove = _detectedReceivers.Where(o => !Receivers.Any(o1 => o1.IpEndPoint.Address.Equals(o.Key)));
                        if (ipsToRemove.Any())
                        {
                            foreach (var ip in ipsToRemove)
                            {
                                _detectedReceivers.Remove(ip.Key);
                            }
                        }
                        if (_detectedReceivers.Count == 0)
                        {
                            // Nothing matched the target address, so the outer loop is left at
                            // once and the method goes to its final keep-alive and cleanup code,
                            // skipping the step chain and all end-of-pass handling.
                            break;
                        }
                    }
                    _logger.WriteLog(LogLevelEnum.Info, string.Format("Scan complete! Shall fetch data from receivers. Count:{0}. Receivers IP:{1}", _project.ReceiverList.Count,
                        string.Join<IPAddress>(", ", _project.ReceiverList.Select(o => o.IpEndPoint.Address))), null);
                    // The steps run in this order; later steps use what earlier ones set up, for
                    // example the right and left trees that the order detection reads and the
                    // receiver order on which master selection depends.
                    var receiverSteps = new ReceiverInitializationStepsEnum[] {
                        ReceiverInitializationStepsEnum.ReadParameters, ReceiverInitializationStepsEnum.PrepareForAutoDetection,
                        ReceiverInitializationStepsEnum.EraseInit, ReceiverInitializationStepsEnum.DetectRightMostReceiver, ReceiverInitializationStepsEnum.DetectLeftMostReceiver,
                        ReceiverInitializationStepsEnum.DetectOrderOfCenterReceivers, ReceiverInitializationStepsEnum.PostOrderProcessing, ReceiverInitializationStepsEnum.SetMasterReceiver,
                        ReceiverInitializationStepsEnum.EnableShootingForReceivers, ReceiverInitializationStepsEnum.SetTimeWindow, ReceiverInitializationStepsEnum.EndAutoDetection,
                        ReceiverInitializationStepsEnum.PostVerify };
                    // Filled by rightmost detection and read by leftmost and center-order
                    // detection.
                    var ipAddressesRightTree = new Dictionary<int, IReceiverInfo>();
                    var ipAddressesLeftTree = new Dictionary<int, IReceiverInfo>();
                    getFreqThrough = false;
                    // The list is trimmed again to the count limit, from the end, in case answers
                    // added receivers after the wait loop ended.
                    if (_scanSettings.ReceiverCountFoundLimit > 0 && Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                    {
                        while (Receivers.Count > _scanSettings.ReceiverCountFoundLimit)
                        {
                            Receivers.RemoveAt(Receivers.Count - 1);
                        }
                    }
                    Receivers.ArrayInformation.Count = 1;
                    // Collects the EndAutoDetection error so IsErrorForApprovedScanning can decide
                    // whether the scan may still count as successful despite it.
                    var errorGroup = new ResultStatus(0, null, StatusMessageEnum.Ok);
                    for (var i = 0; i < receiverSteps.Length; i++)
                    {
                        _fetchReceiverPropertiesStep = receiverSteps[i];
                        // The chain stops before a step once quitting is requested or an earlier
                        // step has left an error.
                        if (_shallQuit || !string.IsNullOrEmpty(strError))
                        {
                            break;
                        }

                        switch (_fetchReceiverPropertiesStep)
                        {
                            case ReceiverInitializationStepsEnum.ReadParameters:
                                // The returned pair tells whether full parameters were read and,
                                // as getFreqThrough, whether the later communication-statistics
                                // flags are kept.
                                var res = ScanStepFetchReceiverProperties();
                                readParameters = res.ReturnValue.Item1;
                                getFreqThrough = res.ReturnValue.Item2;
                                break;
                            case ReceiverInitializationStepsEnum.PrepareForAutoDetection:
                                // Order-detection preparation runs only outside elapsed-time mode
                                // and only for a receiver mode other than Mixed, matching
                                // EndAutoDetection below.
                                if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync && ReceiverMode != ReceiverConfigurationModeEnum.Mixed)
                                {
                                    errorLocal = PrepareReceiversForOrderDetection();
                                    if (errorLocal.IsError)
                                    {
                                        strError = errorLocal.Error;
                                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, errorLocal.Error);
                                    }
                                }
                                break;
                            case ReceiverInitializationStepsEnum.EraseInit:
                                if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                                {
                                    // This call reports its message through the out parameter, so
                                    // strError is already set when the status event is raised.
                                    errorLocal = EraseAndInitReceivers(out strError);
                                    if (errorLocal.IsError)
                                    {
                                        SendStatusEvent(LogLevelEnum.Error, errorLocal.ErrorCode, strError);
                                    }
                                }
                                break;
                            case ReceiverInitializationStepsEnum.DetectRightMostReceiver:
                                // Order detection needs at least two receivers; any text the step
                                // returns is collected in sb and added to strError after the
                                // chain, while a returned error stops the chain right away.
                                if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync && _project.ReceiverList.Count >= 2)
                                {
                                    var temp = ScanStepDetectRightmostReceiver(ipAddressesRightTree);
                                    if (!string.IsNullOrEmpty(temp.ReturnValue))
                                    {
                                        sb.Append(temp.ReturnValue);
                                    }
                                    if (temp.IsError)
                                    {
                                        strError = temp.Error;
                                    }
                                }
                                else if (_project.ReceiverList.Count == 1)
                                {
                                    Receivers.ArrayInformation.Count = 1;
                                }
                                break;
                            case ReceiverInitializationStepsEnum.DetectLeftMostReceiver:
                                if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync && _project.ReceiverList.Count >= 2)
                                {
                                    var temp2 = ScanStepDetectLeftmostReceiver(ipAddressesRightTree, ipAddressesLeftTree);
                                    if (!string.IsNullOrEmpty(temp2.ReturnValue))
                                    {
                                        sb.Append(temp2.ReturnValue);
                                    }
                                    if (temp2.IsError)
                                    {
                                        strError = temp2.Error;
                                    }
                                }
                                break;
                            case ReceiverInitializationStepsEnum.DetectOrderOfCenterReceivers:
                                if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync && _project.ReceiverList.Count >= 2)
                                {
                                    var temp3 = ScanStepDetectOrderOfCenterReceivers(ipAddressesRightTree, ipAddressesLeftTree);
                                    if (temp3.IsError)
                                    {
                                        strError = temp3.Error;
                                    }
                                    else
                                    {
                                        // A successful center-order step replaces the list
                                        // contents with the detected order; later index-based
                                        // steps, such as master selection, use this new order.
                                        _project.ReceiverList.Clear(false);
                                        _project.ReceiverList.AddRange(temp3.ReturnValue.ToList());
                                    }
                                }
                                break;
                            case ReceiverInitializationStepsEnum.PostOrderProcessing:
                                // A bit-mode failure is reported and blocks the internal-channel
                                // writes below, which run with property-change handling briefly
                                // turned on.
                                errorLocal = SetBitModeForReceivers(_project.BitMode);
                                if (errorLocal.IsError)
                                {
                                    strError = errorLocal.Error;
                                    SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, strError);
                                }
                                if (string.IsNullOrEmpty(strError))
                                {
                                    _enableReceiverPropertyChangedHandling = true;
                                    // In Mixed mode only the first receiver is changed, from 255
                                    // to 0; in other modes every receiver not at 255 is set to
                                    // 255, and the first failed write stops the rest without
                                    // setting strError.
                                    if (ReceiverMode == ReceiverConfigurationModeEnum.Mixed)
                                    {
                                        if (Receivers[0].InternalChannelSetting == 255)
                                        {
                                            SetInternalChannels(Receivers[0], 0, false);
                                        }
                                    }
                                    else
                                    {
                                        foreach (var rec in Receivers)
                                        {
                                            if (rec.InternalChannelSetting != 255)
                                            {
                                                if (SetInternalChannels(rec, 255, false).IsError)
                                                    break;
                                            }
                                        }
                                    }
                                    _enableReceiverPropertyChangedHandling = false;
                                }
                                break;
                            case ReceiverInitializationStepsEnum.SetMasterReceiver:

                                // A single Mixed receiver becomes master of array 0; in every
                                // other case masters come from grouping Master production-line
                                // receivers by array index.
                                if (ReceiverMode == ReceiverConfigurationModeEnum.Mixed && Receivers.Count == 1)
                                {
                                    _project.ReceiverList.ArrayInformation[0].MasterReceiverIndex = 0;
                                    SetCommunicationForPositioningSystem();
                                }
                                else
                                {
                                    SetCommunicationForPositioningSystem();
                                    // Only ElreToLidar receivers are grouped by array. An array
                                    // with one of them gets that receiver's list index as master.
                                    // An array with several gets the value -2.
                                    foreach (var arrayGroup in _project.ReceiverList.Where(o => o.ReceiverProductionLine == ReceiverProductionLineEnum.Master).GroupBy(o => o.ArrayIndex))
                                    {
                                        var count = arrayGroup.Count();
                                        if (count == 1)
                                        {
                                            // IndexOf gives the receiver's position in the list as
                                            // reordered by center-order detection.
                                            _project.ReceiverList.ArrayInformation[arrayGroup.Key].MasterReceiverIndex = _project.ReceiverList.IndexOf(arrayGroup.First());
                                        }
                                        else if (count > 1)
                                        {
                                            _project.ReceiverList.ArrayInformation[arrayGroup.Key].MasterReceiverIndex = -2;
                                        }
                                    }
                                }
                                break;
                            case ReceiverInitializationStepsEnum.EnableShootingForReceivers:
                                // Shooting mode is enabled with true only when more than one
                                // receiver is present.
                                errorLocal = SetShootingModeForReceivers(_project.ReceiverList.Count > 1);
                                if (errorLocal.IsError)
                                {
                                    strError = errorLocal.Error;
                                    SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, strError);
                                }

                                // With a count limit of 1, a receiver whose shooting channel
                                // differs from its internal channel setting gets shooting channel
                                // 1 if the internal setting is 0, and 0 otherwise; for example, an
                                // internal setting of 255 gives channel 0.
                                if (_scanSettings.ReceiverCountFoundLimit == 1 && Receivers[0].ShootingChannel != Receivers[0].InternalChannelSetting)
                                {
                                    var ch = (byte)(Receivers[0].InternalChannelSetting == 0 ? 1 : 0);
                                    errorLocal = SetShootingChannelForSingleReceiver(Receivers[0], ch, false);
                                    if (errorLocal.IsError)
                                    {
                                        strError = errorLocal.Error;
                                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, strError);
                                    }
                                }
                                break;
                            case ReceiverInitializationStepsEnum.SetTimeWindow:

                                // Example with 4 receivers and SyncCableLength 10: 512/5 is 102 in
                                // integer division, minus 8 gives 94, minus 10/1.25 = 8 gives 86,
                                // so the window is set with 510 and 86.
                                if (_scanSettings.ReceiverCountFoundLimit != 1)
                                {
                                    var time = (uint)((512 / (_project.ReceiverList.Count + 1)) - 8 - (_project.ReceiverList.SyncCableLength / 1.25));
                                    errorLocal = SetTimeWindowForReceivers(510u, time);
                                    if (errorLocal.IsError)
                                    {
                                        strError = errorLocal.Error;
                                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, strError);
                                    }
                                }
                                break;
                            case ReceiverInitializationStepsEnum.EndAutoDetection:
                                // An order-detection end failure is recorded in errorGroup and
                                // appended to strError; auto stacks are still set, outside
                                // developer mode, if that error counts as approved.
                                if (_scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync && ReceiverMode != ReceiverConfigurationModeEnum.Mixed)
                                {
                                    errorLocal = EndOrderDetectionForReceivers();
                                    if (errorLocal.IsError)
                                    {
                                        errorGroup.SetError(errorLocal);
                                        SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, errorLocal.Error);
                                        strError += errorLocal.Error;
                                    }
                                    if (string.IsNullOrEmpty(strError) || IsErrorForApprovedScanning(errorGroup))
                                    {
                                        if (!_project.DeveloperMode)
                                        {
                                            errorLocal = SetAutoStacksForReceivers(null, true);
                                            if (errorLocal.IsError)
                                            {
                                                strError = errorLocal.Error;
                                                SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, errorLocal.Error);
                                            }
                                        }
                                    }
                                }
                                // Example: without crossover, with one receiver and a limit of 0,
                                // 1 differs from 0, so the pass is marked for a retry; with a
                                // limit of 1 and one receiver it is not. A stop in progress keeps
                                // its state.
                                if ((!string.IsNullOrEmpty(strError) && !IsErrorForApprovedScanning(errorGroup)) || (!ConnectToCrossOver && _project.ReceiverList.Count <= 1 && _scanSettings.ReceiverCountFoundLimit != _project.ReceiverList.Count))
                                {
                                    RetryCountForScanning++;
                                    if (_stateForScanning != StateForScanningEnum.StopScanningProcess)
                                        StateForScanning = StateForScanningEnum.RestartScanning;
                                }
                                break;
                            case ReceiverInitializationStepsEnum.PostVerify:
                                // Verification runs only after a full parameter read. A receiver
                                // failing the requirement check is reset to factory defaults only
                                // when the check returns no message.
                                if (readParameters)
                                {
                                    if (string.IsNullOrEmpty(strError) || IsErrorForApprovedScanning(errorGroup))
                                    {
                                        if (!_project.DeveloperMode)
                                        {
                                            foreach (var receiver in _project.ReceiverList)
                                            {
                                                var errMessage = "";
                                                if (!receiver.IsReceiverSettingsAccordingToRequirements(out errMessage))
                                                {
                                                    if (string.IsNullOrEmpty(errMessage))
                                                    {
                                                        ResetToFactoryDefaults(receiver, out errMessage);
                                                    }
                                                }
                                            }
                                        }
                                    }

                                    if (_stateForScanning != StateForScanningEnum.StopScanningProcess && string.IsNullOrEmpty(strError))
                                    {
                                        foreach (var item in _project.ReceiverList)
                                        {
                                            // Crossover receivers at or above this firmware value
                                            // are asked for their startup status; readable text
                                            // becomes the receiver's warning, and a failed request
                                            // sets strError and ends this loop.
                                            if (item.SystemType == QuadaLor.Core.SystemTypeEnum.Crossover && item.FirmwareVersion >= (uint)0x50200800)
                                            {
                                                var powerUpResult = PerformCommand(item, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_STARTUP_STATUS);
                                                if (powerUpResult.IsSuccess)
                                                {
                                                    var statusText = GetStartupStatusMessage((uint[])powerUpResult.ReturnValue);
                                                    if (!string.IsNullOrEmpty(statusText))
                                                        item.WarningMessage = statusText;
                                                }
                                                else
                                                {
                                                    strError = powerUpResult.Error;
                                                    break;
                                                }
                                            }
                                        }
                                    }

                                    foreach (var rec in _project.ReceiverList)
                                    {
                                        // The internal GPS baud rate is set to 0 for Slave
                                        // receivers and 9600 for all others; the results are not
                                        // checked.
                                        PerformCommandWithParameters(rec, CommandGroupEnum.INTERNAL_GPS, CommandWithGroupsEnum.INTERNAL_GPS_INTERNAL_GPS_BAUDRATE, 
                                            new uint[] { (uint)(rec.ReceiverProductionLine == ReceiverProductionLineEnum.Slave ? 0 : 9600) });
                                    }
                                }
                                break;
                            default:
                                break;
                        }

                        // Example: with 12 steps, i becomes 10 and the loop's i++ moves it to 11,
                        // PostVerify, which then does nothing because readParameters is false.
                        if (_fetchReceiverPropertiesStep == ReceiverInitializationStepsEnum.ReadParameters && readParameters == false)
                        {
                            //not all receiver parameters were needed. jump to the step after the receiver parameter reading
                            i = receiverSteps.Length - 2; //loop will add 1
                        }
                        if (_fetchReceiverPropertiesStep == ReceiverInitializationStepsEnum.GetReceiverStatus && _scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                        {
                            break;
                        }
                        // In elapsed-time mode errors are cleared after every step, so the chain
                        // always runs to the end.
                        if (_scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                        {
                            strError = null;
                        }
                        if (!string.IsNullOrEmpty(strError))
                        {
                            break;
                        }
                    }
                    _fetchReceiverPropertiesStep = ReceiverInitializationStepsEnum.None;
                    // Receivers that no step placed in an array are assigned to array 0.
                    foreach (var unset in Receivers.Where(o => o.ArrayIndex == -1))
                    {
                        unset.ArrayIndex = 0;
                    }
                    ScanResult = ScanResultEnum.Ok;

                    foreach (var receiver in _project.ReceiverList)
                    {

                        // The keep-alive interval is sent as a 4-byte big-endian value: 500 for
                        // Slave receivers and 200 for all others.
                        byte[] kaInterval = new byte[4];
                        if (receiver.ReceiverProductionLine == ReceiverProductionLineEnum.Slave)
                        {
                            kaInterval = ByteOrderManager.ToBigEndian(500u);
                        }
                        else
                        {
                            kaInterval = ByteOrderManager.ToBigEndian(200u);
                        }
                        // Only receivers at or above this firmware value take part; their last
                        // keep-alive time is set to now before PC_WORK is sent without waiting,
                        // and the interval command then waits for an answer. The first failure
                        // ends the loop.
                        if (receiver.FirmwareVersion >= (uint)0x50200108)
                        {
                            receiver.Status.LastKeepAliveReceived = DateTime.Now;
                            var result = CreateAndSendPacketForReceiver(receiver, CommandEnum.PC_WORK, AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer);
                            if (result.IsError)
                            {
                                strError = result.Error;
                                SendStatusEvent(LogLevelEnum.Error, _errorCodeStartNumber, strError);
                                break;
                            }
                            if (string.IsNullOrEmpty(strError))
                            {
                                result = PerformCommand(receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL, AnswerWaitModeEnum.Wait, kaInterval);
                                if (result.IsError)
                                {
                                    strError = string.Format("Keep alive interval could not be set for {0}", receiver.SerialNumber);
                                    _logger.WriteLog(LogLevelEnum.Error, strError, null);
                                    break;
                                }
                            }
                        }
                    }
                    // End-of-pass evaluation is skipped while a stop is in progress; that case is
                    // handled below.
                    if (StateForScanning != StateForScanningEnum.StopScanningProcess)
                    {

                        //for non_active receivers exclude them from connection statistics causing complete communication loss alarm.
                        if (getFreqThrough == false)
                        {
                            for (int i = 0; i < Receivers.Count; i++)
                            {
                                Receivers[i].CommunicationStatusInfo.CommunicationSuccessfulDuringDetection = false;
                            }
                        }

                        // Texts gathered by the rightmost and leftmost detection steps are added
                        // to the error here.
                        if (!string.IsNullOrEmpty(sb.ToString()))
                        {
                            strError += sb.ToString();
                        }
                        // With full parameters read, a normal scan mode and more than one receiver
                        // allowed, every receiver must have both a left and a right neighbour;
                        // otherwise the pass gets a not-connected error.
                        if (string.IsNullOrEmpty(strError) && _scanSettings.ScanModeForReceivers != ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync && _scanSettings.ReceiverCountFoundLimit != 1)
                        {
                            if (readParameters)
                            {
                                if (_project.ReceiverList.Any(o => o.ConnectionToLeft == null || o.ConnectionToRight == null))
                                {
                                    strError = MessageStringResource.Error_NotAllReceiversAreConnectedToEachOther_Text;
                                }
                            }
                        }
                        // An error that is not approved turns the pass into a retry; an approved
                        // error, or no error, lets a pass with receivers finish.
                        if (!string.IsNullOrEmpty(strError) && IsErrorForApprovedScanning(errorGroup) == false)
                        {
                            if (StateForScanning == StateForScanningEnum.FetchInformationFromDetectedReceivers)
                            {
                                randomWaitTime = _errorCodeStartNumber;
                            }
                            else
                            {
                                randomWaitTime = GetRandomWaitTimeForRestartScan();
                            }

                            StateForScanning = StateForScanningEnum.RestartScanning;
                        }
                        else if (_project.ReceiverList.Count > 0)
                        {
                            // In elapsed-time mode the pass finishes only when the count limit is
                            // set and reached; otherwise another scan follows after a new random
                            // wait.
                            if (_scanSettings.ScanModeForReceivers == ScanModeForReceiversEnum.FetchSettingsAfterElapsedTimeAndIgnoreSync)
                            {
                                //Retry until needed 
                                if (_scanSettings.ReceiverCountFoundLimit > 0 && _project.ReceiverList.Count >= _scanSettings.ReceiverCountFoundLimit)
                                {
                                    StateForScanning = StateForScanningEnum.None;
                                }
                                else
                                {
                                    randomWaitTime = GetRandomWaitTimeForRestartScan();
                                    StateForScanning = StateForScanningEnum.RestartScanning;
                                }
                            }
                            else
                            {
                                if (readParameters)
                                {
                                    if (string.IsNullOrEmpty(strError) || IsErrorForApprovedScanning(errorGroup))
                                    {
                                        foreach (var item in _project.ReceiverList)
                                        {
                                            // Receivers with an FPGA version of 0 are skipped. For
                                            // the rest, status register 18 is read: if bit 2048 is
                                            // set the failure becomes UNKNOWN; otherwise, with the
                                            // FPGA error check option, bit 8 decides between
                                            // NO_ERROR and UNKNOWN. A failed read sets UNKNOWN
                                            // only with that option.
                                            if (item.FPGAversion != 0)
                                            {
                                                var result = GetStatusRegister(item, 18u);
                                                if (result.IsSuccess)
                                                {
                                                    var value = result.ReturnValue;
                                                    var mask = 2048u;
                                                    if ((value & mask) != 0)
                                                    {
                                                        item.Failure = ReceiverFailureEnum.UNKNOWN;
                                                    }
                                                    else if (ScanOption == ScanOptionEnum.WithFpgaErrorCheck)
                                                    {
                                                        item.Failure = (value & 8u) != 0 ? ReceiverFailureEnum.NO_ERROR : ReceiverFailureEnum.UNKNOWN;
                                                    }
                                                }
                                                else
                                                {
                                                    if (ScanOption == ScanOptionEnum.WithFpgaErrorCheck)
                                                        item.Failure = ReceiverFailureEnum.UNKNOWN;
                                                }
                                            }
                                        }
                                    }
                                }
                                StateForScanning = StateForScanningEnum.None;
                            }
                        }
                    }
                }
                // A retry increments the retry count and draws a new random wait, which is then
                // used by the next pass's wait.
                if (performScan)
                {
                    if (StateForScanning == StateForScanningEnum.RestartScanning)
                    {
                        RetryCountForScanning++;
                        randomWaitTime = GetRandomWaitTimeForRestartScan();
                    }
                    else if (StateForScanning == StateForScanningEnum.StopScanningProcess)
                    {
                        // On a stop, receivers with a nonzero failure command are marked as having
                        // communicated during detection; any error is stored as the detection
                        // error and reported, and the result becomes ScanAborted.
                        foreach (var rec in Receivers)
                        {
                            if (rec.CommunicationStatusInfo.CommunicationFailureCommand != 0)
                            {
                                rec.CommunicationStatusInfo.CommunicationSuccessfulDuringDetection = true;
                            }
                        }
                        if (!string.IsNullOrEmpty(strError))
                        {
                            _project.ReceiverList.DetectionError = strError;
                            SendStatusEvent(LogLevelEnum.Error, 0, strError);
                        }
                        ScanResult = ScanResultEnum.ScanAborted;
                        StateForScanning = StateForScanningEnum.None;
                    }
                }
                else
                {
                    // With the broadcast skipped because of a pending stop, this pass is the last
                    // one.
                    StateForScanning = StateForScanningEnum.None;
                    if (StateForScanning != StateForScanningEnum.None)
                    {
                        StateForScanning = StateForScanningEnum.None;
                    }
                }
            }
            _logger.WriteLog(LogLevelEnum.Info, string.Format("Scan is about to end: Shall enable keep alive:{0}. State for scanning:{1}", _scanSettings.EnableKeepAliveAfterScanning && _project.ReceiverList.Count > 0, StateForScanning), null);
            // Keep-alive checks are turned back on only when the settings ask for it and at least
            // one receiver remains.
            EnableKeepAliveChecks = _scanSettings.EnableKeepAliveAfterScanning && _project.ReceiverList.Count > 0;

            // This stop mode throws away everything detected, even after a complete
            // initialization.
            if (_stopScanMode == StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers)
            {
                _logger.WriteLog(LogLevelEnum.Info, string.Format("Scanning stopped with stop mode {0}. Receivers cleared!", _stopScanMode), null);
                _project.ReceiverList.Clear();
                _detectedReceivers.Clear();
            }
            // The stop mode goes back to its default so the next scan does not inherit a clearing
            // stop.
            _stopScanMode = StopScanModeEnum.StopWhenDetectionComplete;
            if (!string.IsNullOrEmpty(strError))
            {
                SendStatusEvent(LogLevelEnum.Error, 0, strError);
            }
            // A result not changed to Ok or ScanAborted during the loop is reported as Ok.
            if (ScanResult == ScanResultEnum.ScanningOngoing)
            {
                ScanResult = ScanResultEnum.Ok;
            }
            StateForScanning = StateForScanningEnum.None;
            // Clearing the task reference lets a new scan be started after this one returns.
            _detectReceiverTask = null;
            _enableReceiverPropertyChangedHandling = true;
            _logger.WriteLog(LogLevelEnum.Info, string.Format("Scan ended"), null);
        }

    }
}
