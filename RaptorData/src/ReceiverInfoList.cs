/*
 * Keeps the detected receivers in an inner List<ReceiverInfo>, exposed through IReceiverList with
 * each incoming IReceiverInfo cast to ReceiverInfo. Most changes to the list's contents raise
 * ListChanged, and each handler is dispatched on its own through ISynchronizeInvoke when its
 * target needs marshaling. VerifyArray first calls GetArrayStatus, which runs every detected array
 * through an ordered chain of checks where the first failure wins. It then turns each array's
 * status into a user message and stores the status on ArrayInformation.
 * VerifyRequiredSettingsInOneReceiverMode runs a shorter chain of checks per receiver for
 * single-receiver setups.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData.NET;

namespace RaptorData
{
    /// <summary>
    /// Public list of ReceiverInfo which wraps the private inner list.
    /// It is public since Acquisition and Configurations
    /// need to sync detected receivers using the list.
    /// </summary>
    public class ReceiverInfoList: IReceiverList
    {
        /// <summary>
        /// Private inner list of ReceiverInfo.
        /// </summary>
        readonly List<ReceiverInfo> _innerList = new List<ReceiverInfo>();
        /// <summary>
        /// Written only inside VerifyArray's per-array loop, so it keeps its previous value (zero
        /// at first) when ArrayInformation.Count is zero.
        /// </summary>
        int _receiverCountFromLastVerify;

        #region Constructor

        public ReceiverInfoList()
        {
        }

        #endregion
        #region Public properties
        
        //Instance of ArrayInformation.Fake version of ArrayInformation. Will be used for all chains.
        public IArrayHandler ArrayInformation { get; set; } = new ArrayHandler();
       
        /// <summary>
        /// A snapshot from the last VerifyArray call, not a live count, and it counts only
        /// receivers whose status is exactly Connected.
        /// </summary>
        public int ConnectedReceivers => _receiverCountFromLastVerify;

        /// <summary>
        /// When this is non-empty and every array otherwise passes, GetArrayStatus sets all
        /// statuses to OtherError and VerifyArray shows this text as each array's message.
        /// </summary>
        public string DetectionError { get; set; }



        /// <summary>
        /// Public accessor for each List element.
        /// </summary>
        /// <param name="index">zero-based index</param>
        /// <returns>IReceiverInfo from inner list.</returns>
        public IReceiverInfo this[int index]
        {
            get => _innerList[index];
            // The setter casts, so an IReceiverInfo that is not a ReceiverInfo throws
            // InvalidCastException; it does not raise ListChanged.
            set =>_innerList[index] = (ReceiverInfo) value;
        }

        /// <summary>
        /// Returns the concrete ReceiverInfo, so callers need no cast back from the interface.
        /// </summary>
        public ReceiverInfo Get(int index) => _innerList[index];

        public int Count => _innerList.Count;


        #endregion

        #region IList implementation

        public bool IsReadOnly => false;
        #endregion
        #region Public methods

        #region IList implementation


        public void AddRange(IList<IReceiverInfo> list)
        {
            // Each element is cast to ReceiverInfo while the lock is held, and an element of any
            // other type throws InvalidCastException.
            lock(_innerList)
                _innerList.AddRange(list.Cast<ReceiverInfo>());

            // Raised after the lock is released, so handlers run without holding it.
            OnListContentChanged();
        }

        public void Add(IReceiverInfo item)
        {
            lock (_innerList)
                _innerList.Add((ReceiverInfo) item);
                
            OnListContentChanged();
        }

        /// <summary>
        /// Besides emptying the list, this resets ArrayInformation.Count to zero so the array data
        /// goes away with the receivers. When the list is already empty, neither the reset nor the
        /// event happens.
        /// </summary>
        public void Clear()
        {
            lock (_innerList)
            {
                if (_innerList.Count > 0)
                {
                    ArrayInformation.Count = 0;
                    _innerList.Clear();
                    OnListContentChanged();
                }
            }
        }

        /// <summary>
        /// Same as Clear(), except that passing false keeps ArrayInformation.Count, so the detected
        /// array data survives while the receivers are removed.
        /// </summary>
        public void Clear(bool clearDetectedArrays)
        {
            lock (_innerList)
            {
                if (_innerList.Count > 0)
                {
                    if (clearDetectedArrays)
                    {
                        ArrayInformation.Count = 0;
                    }
                    _innerList.Clear();
                    OnListContentChanged();
                }
            }
        }

        public bool Contains(IReceiverInfo item)
        {
            // Compares through IReceiverInfo with no cast, unlike IndexOf, so an item of another
            // implementation is just not found instead of throwing.
            return _innerList.Contains(item);
        }

        public void CopyTo(IReceiverInfo[] array, int arrayIndex)
        {
            // Copies until either the list or the room left in the array runs out, so a short
            // array truncates silently. For example, 5 receivers into a length-4 array at index 2
            // fills only slots 2 and 3.
            for(int i = 0; i < _innerList.Count && arrayIndex + i < array.Length; i++)
                array[arrayIndex + i] = _innerList[i];
        }

        public List<IReceiverInfo> GetAll()
        {
            // GetRange makes a new list, so callers can change the returned list without touching
            // the inner one. The receiver objects themselves are shared.
            return _innerList.GetRange(0, _innerList.Count).Cast<IReceiverInfo>().ToList(); ;
        }
        
        public IEnumerator<IReceiverInfo> GetEnumerator()
        {
            // Uses List's enumerator, so changing the list while a caller or a LINQ query such as
            // those in VerifyArray is enumerating it throws InvalidOperationException.
            return _innerList.GetEnumerator();
        }

        public int IndexOf(IReceiverInfo item)
        {
            // Casts before searching, so an item that is not a ReceiverInfo throws instead of
            // returning -1.
            return _innerList.IndexOf((ReceiverInfo) item);
        }

        /// <summary>
        /// Casts like Add, but takes no lock; an index past Count throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void Insert(int index, IReceiverInfo item)
        {
            _innerList.Insert(index, (ReceiverInfo) item);
            OnListContentChanged();
        }

        public bool Remove(IReceiverInfo item)
        {
            // ListChanged is raised even when the item was not found and nothing was removed.
            var removed = _innerList.Remove((ReceiverInfo) item);
            OnListContentChanged();
            return removed;
        }

        public void RemoveAllNonConnected()
        {
            // Drops every receiver whose status is NotConnected. Unlike Remove and RemoveAt, it
            // raises no ListChanged.
            _innerList.RemoveAll(ri=>ri.Status.ConnectionStatus==ChannelStatusEnum.NotConnected);
         }

     
        /// <summary>
        /// Throws ArgumentOutOfRangeException for a bad index before any event is raised.
        /// </summary>
        public void RemoveAt(int index)
        {
            _innerList.RemoveAt(index);
            OnListContentChanged();
        }
        
        #endregion

        public override string ToString()
        {
            return $"{base.ToString()} - Count: {Count}";
        }

        #endregion

        /// <summary>
        /// Used to verify if the receivers registered is a supported setup (single channel, dual, multi etc)
        /// </summary>
        /// <returns>True if receiver setup is a supported setup</returns>
        internal bool VerifyArray(ReceiverConfigurationModeEnum receiverMode, IFirmwareCheckerService firmwareCheckerService,
            out string[] messagePerArray)
        {

            // Statuses are computed up front, one per detected array, and the message array has
            // the same length. With zero detected arrays the loop never runs and the method
            // returns true.
            var arrayStatus = GetArrayStatus(receiverMode);
            messagePerArray = new string[arrayStatus.Length];
            //verify per array
            for (int i = 0; i < ArrayInformation.Count; i++)
            {
                string message = null;
                
                ArrayInformation[i].ArrayStatusFromLastVerify = arrayStatus[i];
                // Recomputed with the same result on every pass. It counts only Connected, while
                // GetArrayStatus counts anything other than NotConnected as connected.
                _receiverCountFromLastVerify = this.Count(o => o.Status.ConnectionStatus == ChannelStatusEnum.Connected);

                switch (arrayStatus[i])
                {
                    
                    case ArrayStatusEnum.NoReceivers:
                        message = MessageStringResource.Error_ThereAreNoConnectedReceivers_Text;
                        break;
                    case ArrayStatusEnum.NoConnectedReceivers:
                        message = MessageStringResource.Error_ThereAreNoConnectedReceivers_Text;
                        break;
                    case ArrayStatusEnum.OnlyOneReceiver:
                        message = MessageStringResource.Error_ThereIsOnlyOneConnectedReceiver_Text;
                        break;
                    
                    case ArrayStatusEnum.MinimumRequiredFirmwareNotFulfilled:
                        // Searches the whole list, not only array i, for the first Crossover
                        // receiver or receiver the service rejects. The message shows the minimum
                        // version the service gives for that receiver.
                        var f = this.First(o => o.SystemType == SystemTypeEnum.Crossover || !firmwareCheckerService.IsFirmwareVersionSupported(o));
                        var version = CoreService.GetFirmwareVersionAsFormattedText(firmwareCheckerService.GetMinimumSupportedFirmwareVersion(f));
                        message = string.Format(MessageStringResource.Error_ThereExistReceiversWithUnsupportedFirmware_String, version);
                        break;
                    case ArrayStatusEnum.NoMasterReceiver:
                        // The wording depends on whether one or several arrays were detected.
                        if (ArrayInformation.Count > 1) //multiple arrays
                            message = MessageStringResource.Error_NoMasterReceiverInOneOrMoreDetectedArrays_Text;
                        else
                            message = MessageStringResource.Error_NoMasterAntennaInArray_Text;
                        break;
                    case ArrayStatusEnum.MoreThanOneMasterReceiver:
                        message = MessageStringResource.Error_MoreThanOneMasterReceiver_Text;
                        break;
                    case ArrayStatusEnum.MismatchAntennaTypes:
                        if (ArrayInformation.Count > 1) //multiple arrays
                            message = MessageStringResource.Error_NotAllReceiverForOneOrMoreArrayAreOfTheSameType_Text;
                        else
                            message = MessageStringResource.Error_NotAllReceiverAreOfTheSameType_Text;
                        break;
                    case ArrayStatusEnum.NonArrayReceiversDetected:
                        // Counts only receivers in array i whose production line is neither Slave
                        // nor Master, matching check 4 in GetArrayStatus.
                        var receiversWithWrongPL = this.Where(o =>
                            o.ArrayIndex == i && o.ReceiverProductionLine != ReceiverProductionLineEnum.Slave &&
                            o.ReceiverProductionLine != ReceiverProductionLineEnum.Master);
                        message = string.Format(MessageStringResource.Error_ThereAreReceiversOfWrongProductionLine_WithCount_String,
                         receiversWithWrongPL.Count());
                        break;
                    case ArrayStatusEnum.ArrayReceiversDetectedForSingleMode:

                        message =
                            $"The existing receiver is an array receiver. This is not allowed in single channel measure mode!\n";
                        break;
                    case ArrayStatusEnum.SamplesMismatch:
                        if (ArrayInformation.Count > 1) //multiple arrays
                            message = MessageStringResource.Error_ReceiversWithDifferentSamples_Text +
                                      "\n" +
                                       MessageStringResource.ReviewSettingsInReceiverList_Text;
                        else
                            message = MessageStringResource.Error_ReceiversWithDifferentSamples_Text + "\n" +
                                       MessageStringResource.ReviewSettingsInReceiverList_Text;
                        break;
                    case ArrayStatusEnum.ConnectionLeftRightBroken:
                        // message starts as null, and += on a null string gives just the
                        // right-hand text.
                        message+=MessageStringResource.Error_NotAllReceiversAreConnectedToEachOther_Text;
                        break;
                    case ArrayStatusEnum.WarningsExist:
                        // Check 7 in GetArrayStatus only yields WarningsExist when some receiver
                        // in array i has a warning, so First finds one here.
                        var receiversWithWarnings = this.First(o => o.ArrayIndex == i && !string.IsNullOrEmpty(o.WarningMessage)).WarningMessage;
                        message += String.Format(MessageStringResource.Error_ReceiversWithWarningsExist_WithFirstWarning_String,receiversWithWarnings);
                        break;
                    case ArrayStatusEnum.DisconnectedReceivers:
                        message += MessageStringResource.Error_DisconnectedReceiversExist_Text;
                        break;
                    case ArrayStatusEnum.SystemVoltageIssue:
                        message += MessageStringResource.SystemVoltageMismatch_Text;
                        break;
                    case ArrayStatusEnum.FpgaClockFailure:
                        message += $"FPGA and ADC clock is not running!\n";
                        break;
                    case ArrayStatusEnum.OtherFailure:
                        message += $"Other failure! See list of receivers to get exact failure.\n";
                        break;
                    case ArrayStatusEnum.TooManyReceiversInSingleMode:
                        message = MessageStringResource.Error_ThereIsMoreThanOneReceiverInSingleReceiverMode_Text;
                        break;
                    case ArrayStatusEnum.UnrecognizedAntennaId:
                        // Lists the antenna IDs in array i for which CoreService has no defaults,
                        // joined with ", ".
                        message = string.Format(MessageStringResource.Error_ReceiversWithUnrecognizedAntennaID_WithWrongID_String,
                            string.Join(", ", this.Where(o => o.ArrayIndex == i && CoreService.GetDefaultsForReceiverType(o.AntennaID) == null)
                                .Select(o1 => o1.AntennaID).ToList()));
                        break;
                    case ArrayStatusEnum.OtherError:
                        message = DetectionError;
                        break;
                    case ArrayStatusEnum.TooManyArraysDetected:
                        // The text depends on whether the build allows more than one array.
                        if (Constants.MaximumAllowedArrays > 1) //multiple arrays
                        {
                            message =
                                $"There are {ArrayInformation.Count} number of right-most receivers detected, while the system only supports {Constants.MaximumAllowedArrays} array. Verify that only {Constants.MaximumAllowedArrays} right-most receivers exist";
                        }
                        else
                            message = MessageStringResource.Error_ThereIsMoreThanOneRightMostReceiver_Text;
                        break;
                    case ArrayStatusEnum.ProtocolStructureVersionMismatch:
                        // The message is set only when more than one distinct protocol version
                        // exists across all receivers. Otherwise it stays null and the array
                        // counts as passing.
                        if (this.Select(o => o.ProtocolStructureVersion).Distinct().Count() > 1)
                        {
                            message = "There exist antennas with incompatible protocol versions. Upgrade Firmware!";
                        }
                        break;

                }
                // Every non-empty message gets a trailing newline so messages can be joined; texts
                // that already end in "\n" end with two.
                if(!string.IsNullOrEmpty(message))
                    message+="\n";
                messagePerArray[i] =  message;
            }
            // True only when every array's message is null or empty. Statuses with no case here,
            // such as AllOk, leave the message null.
            return messagePerArray.All(o => string.IsNullOrEmpty(o));
        }

        /// <summary>
        /// Checks each receiver in turn for an antenna ID that is zero or unknown, then unsupported
        /// firmware, then a warning, stopping at the first failure. An empty list passes with a
        /// null message.
        /// </summary>
        public bool VerifyRequiredSettingsInOneReceiverMode(IFirmwareCheckerService firmwareCheckerService, out string message)
        {
            ArrayStatusEnum arrayStatus = ArrayStatusEnum.AllOk;
            int switchCondition = 0;
            message = null;

            for (int i = 0; i < Count && arrayStatus == ArrayStatusEnum.AllOk;i++)
            {
                
                // Each receiver runs all checks again, from the first one.
                switchCondition = 0;
                // A small state machine: switchCondition walks the checks 0, 1, 2, and the default
                // case sets it to -1 to end the loop. For example, a receiver with a valid ID and
                // firmware but warning "W" passes cases 0 and 1, then case 2 sets WarningsExist
                // and message "W", and both loops stop.
                while (arrayStatus == ArrayStatusEnum.AllOk && switchCondition != -1)
                {
                    switch (switchCondition)
                    {
                        case 0:
                            if (this[i].AntennaID == 0 ||
                                CoreService.GetDefaultsForReceiverType(this[i].AntennaID) == null)
                            {
                                arrayStatus = ArrayStatusEnum.WrongAntennaId;
                            }

                            break;
                        case 1:
                            if (!this[i].HasSupportedFirmware)
                            {
                                arrayStatus = ArrayStatusEnum.MinimumRequiredFirmwareNotFulfilled;
                            }

                            break;

                        case 2:
                            if (!string.IsNullOrEmpty(this[i].WarningMessage))
                            {
                                arrayStatus = ArrayStatusEnum.WarningsExist;
                                message = this[i].WarningMessage;
                            }

                            break;
                        default:
                            switchCondition = -1;
                            break;
                    }
                    // The increment is skipped after the default case so that -1 stays the exit
                    // signal.
                    if (switchCondition != -1)
                        switchCondition++;
                }
            }

            
            if (arrayStatus == ArrayStatusEnum.MinimumRequiredFirmwareNotFulfilled)
            {
                // The version shown is the minimum for the first receiver in the list, which need
                // not be the receiver that failed.
                var version = CoreService.GetFirmwareVersionAsFormattedText(firmwareCheckerService.GetMinimumSupportedFirmwareVersion(this.First()));
                message = string.Format(MessageStringResource.Error_ThereExistReceiversWithUnsupportedFirmware_String, version);
            }
            else if(arrayStatus==ArrayStatusEnum.WrongAntennaId)
                message = MessageStringResource.WrongAntennaID_Text;

            // Success depends only on the message, so the warning text from case 2 alone makes
            // this return false.
            return string.IsNullOrEmpty(message);
        }

        #region Events delegates and methods

        /// <summary>
        /// Raised through RaiseEventOnUIThread, so handlers whose target is an ISynchronizeInvoke
        /// needing marshaling run asynchronously on that target's thread.
        /// </summary>
        public event Action ListChanged;
        /// <summary>
        /// Raised only when outside code calls TriggerReceiverDataChangedEvent; nothing in this
        /// class raises it on its own.
        /// </summary>
        public event ReceiverDataChangedDelegate ReceiverDataChanged;
        public delegate void ReceiverDataChangedDelegate(IReceiverInfo ri);

        #region Inner list like events
        

        /// <summary>
        /// Lets outside code report a change to one receiver. It does nothing without subscribers,
        /// and unlike ListChanged it runs handlers on the calling thread.
        /// </summary>
        public void TriggerReceiverDataChangedEvent(IReceiverInfo ri)
        {
            ReceiverDataChanged?.Invoke(ri);
        }
        #endregion
        /// <summary>
        /// Dispatches each ListChanged handler on its own. The caller must make sure ListChanged is
        /// not null, since GetInvocationList is called directly.
        /// </summary>
        private void RaiseEventOnUIThread()
        {
            foreach (var d in ListChanged.GetInvocationList())
            {
                var syncer = d.Target as System.ComponentModel.ISynchronizeInvoke;
                if (syncer != null && syncer.InvokeRequired)
                {
                    // BeginInvoke queues the handler on the target's thread and returns at once,
                    // so this handler runs after the change call has returned.
                    syncer.BeginInvoke(d, (object[])null);
                }
                else
                {
                    // Runs the handler synchronously on the current thread; an exception from it
                    // arrives wrapped in TargetInvocationException.
                    d.DynamicInvoke();
                }
            }
        }
        /// <summary>
        /// For each detected array i, runs checks 0 to 13 in order on the receivers whose
        /// ArrayIndex is i and records the first failing status, or AllOk.
        /// </summary>
        private ArrayStatusEnum[] GetArrayStatus(ReceiverConfigurationModeEnum receiverMode)
        {

            ArrayStatusEnum[] arrayStatus = new ArrayStatusEnum[ArrayInformation.Count];
            ArrayStatusEnum a = ArrayStatusEnum.AllOk;
            int switchCondition;
            for (int i = 0; i < ArrayInformation.Count; i++)
            {
                switchCondition = 0;
                a = ArrayStatusEnum.AllOk;
                while (a == ArrayStatusEnum.AllOk && switchCondition != -1)
                {
                    //in case we need all receivers from a given array
                    var rl = this.Where(o => o.ArrayIndex == i).ToList();
                    switch (switchCondition)
                    {
                        case 0:
                            // This tests the whole list, so an empty list marks every array
                            // NoReceivers.
                            if (Count == 0)
                            {
                                a = ArrayStatusEnum.NoReceivers;
                                break;
                            }
                            //all receivers are disconnected or any mode (even multiple)
                            var connectedCount = rl.Count(o => o.Status.ConnectionStatus != ChannelStatusEnum.NotConnected);
                            if (connectedCount == 0)
                            {
                                a = ArrayStatusEnum.NoConnectedReceivers;
                                break;
                            }
                            //Only one connected receiver
                            if (connectedCount == 1 && receiverMode != ReceiverConfigurationModeEnum.OneReceiver)
                            {
                                a = ArrayStatusEnum.OnlyOneReceiver;
                                break;
                            }
                            //General error, check later
                            if (connectedCount > 1 && receiverMode == ReceiverConfigurationModeEnum.OneReceiver)
                            {
                                a = ArrayStatusEnum.TooManyReceiversInSingleMode;
                                break;
                            }

                            break;
                        //case for unsupported firmware, first check
                        case 1:
                            if (rl.Any(o => !o.HasSupportedFirmware))
                            {
                                a = ArrayStatusEnum.MinimumRequiredFirmwareNotFulfilled;
                                break;
                            }
                            break;

                        case 2:
                            //Not the right most receiver
                            if (ArrayInformation.Count>Constants.MaximumAllowedArrays)
                            {
                                a = ArrayStatusEnum.TooManyArraysDetected;
                                break;
                            }
                            break;
                        case 3: //check if there is a master
                           
                            //Single receiver
                            if (receiverMode == ReceiverConfigurationModeEnum.OneReceiver)
                            {
                                // In OneReceiver mode the master check reads ArrayInformation[0]
                                // whatever i is.
                                if (ArrayInformation[0].MasterReceiverIndex == 0)
                                    break;
                                a = ArrayStatusEnum.NoMasterReceiver;
                                break;
                            }
                            else
                            {
                                //count master and general
                                IEnumerable<(int, int)> mastersPerArray = rl.GroupBy(o => o.ArrayIndex).Select(
                                          g => (g.Key, g.Count(o => o.ReceiverProductionLine == ReceiverProductionLineEnum.Master))
                                          );
                                if (!mastersPerArray.Any() || mastersPerArray.Any(o => o.Item2 == 0))
                                {
                                    a = ArrayStatusEnum.NoMasterReceiver;
                                    break;
                                }

                                if (mastersPerArray.Any(o => o.Item2 > 1))
                                {
                                    a = ArrayStatusEnum.MoreThanOneMasterReceiver;
                                    break;
                                }
                            }
                           

                            break;
                        case 4:
                            if (receiverMode == ReceiverConfigurationModeEnum.OneReceiver)
                            {
                                //only single receivers allowed
                                if (rl.Any(o => o.ReceiverProductionLine != ReceiverProductionLineEnum.Other))
                                {
                                    a = ArrayStatusEnum.ArrayReceiversDetectedForSingleMode;
                                    break;
                                }
                            }
                            else 
                            {
                                //must be connectable...as expected...
                                if (rl.Any(o =>
                                    o.ReceiverProductionLine != ReceiverProductionLineEnum.Slave &&
                                    o.ReceiverProductionLine != ReceiverProductionLineEnum.Master))
                                {
                                    a = ArrayStatusEnum.NonArrayReceiversDetected;
                                    break;
                                }
                            }

                            break;
                        case 5: //check antenna id
                            // Normal mode needs one SamplesToUse value across the whole array,
                            // while Mixed needs one value only within each antenna ID. For
                            // example, antenna A at 512, 512 and antenna B at 256 passes in Mixed
                            // but fails in Normal. Other modes skip this check.
                            switch (receiverMode)
                            {
                                case ReceiverConfigurationModeEnum.Normal:
                                    //group per array
                                    var idmustmatch = rl.GroupBy(o => o.ArrayIndex).Select(g =>
                                        (g.Key, g.Select(o => o.SamplesToUse).All(o1 => o1 == g.First().SamplesToUse)));
                                    //if there are different samples within an array
                                    if (idmustmatch.Any(o => !o.Item2))
                                    {
                                        a = ArrayStatusEnum.SamplesMismatch;
                                        break;
                                    }
                                    break;
                                case ReceiverConfigurationModeEnum.Mixed:
                                    var samplesEqualPerAntennaType = rl.GroupBy(o => o.ArrayIndex).Select(g => (g.Key, g.GroupBy(o => o.AntennaID).Select(g1=>
                                        (g.Key,g1.Select(o => o.SamplesToUse).All(o1 => o1 == g1.First().SamplesToUse))))).SelectMany(o=>o.Item2);
                                    //if there are different samples within an antenna type of an array
                                    if (samplesEqualPerAntennaType.Any(o => !o.Item2))
                                    {
                                        a = ArrayStatusEnum.SamplesMismatch;
                                        break;
                                    }
                                    break;
                            }

                            break;
                        case 6:
                            //if master verify if all multiple are attached
                            if (receiverMode != ReceiverConfigurationModeEnum.OneReceiver && (rl.Any(o => o.ConnectionToLeft == null) || rl.Any(o => o.ConnectionToRight == null)))
                            {
                                a = ArrayStatusEnum.ConnectionLeftRightBroken;
                                break;
                            }

                            break;
                        case 7:

                            //in case any array contains warning message
                            if (rl.Any(o=>!string.IsNullOrEmpty(o.WarningMessage)))
                            {
                                a = ArrayStatusEnum.WarningsExist;
                                break;
                            }

                            break;
                        case 8:

                            //in case any receiver in the array is planned for disconnection
                            if (rl.Any(o => o.Status.ConnectionStatus != ChannelStatusEnum.Connected))
                            {
                                a = ArrayStatusEnum.DisconnectedReceivers;
                                break;
                            }

                            break;
                        case 9:
                            break;
                        case 10:
                            // ADC and FPGA init failures get their own status ahead of the general
                            // failure check.
                            if (rl.Any(o => o.Failure == ReceiverFailureEnum.ERROR_ADC_INIT||o.Failure==ReceiverFailureEnum.ERROR_FPGA_INIT))
                            {
                                a = ArrayStatusEnum.FpgaClockFailure;
                                break;
                            }
                            break;
                        case 11:
                            // Matches any failure other than NO_ERROR and the two init errors
                            // handled by check 10.
                            if (rl.Any(o => o.Failure != ReceiverFailureEnum.ERROR_ADC_INIT&&o.Failure!=ReceiverFailureEnum.ERROR_FPGA_INIT&&
                                            o.Failure!=ReceiverFailureEnum.NO_ERROR))
                            {
                                a = ArrayStatusEnum.OtherFailure;
                                for (int w = 0; w < rl.Count; w++)
                                {
                                    if (rl[w].Failure != ReceiverFailureEnum.NO_ERROR)
                                    {
                                        // Writes the failure name into each failing receiver's
                                        // WarningMessage. Because the warning stays on the
                                        // receiver, a later run stops at check 7 with
                                        // WarningsExist.
                                        rl[w].WarningMessage = rl[w].Failure.ToString();
                                    }
                                }

                                break;
                            }
                            break;
                        case 12:
                            //check if one of array antenna has antenna ID unknown
                            if (rl.Any(o => CoreService.GetDefaultsForReceiverType(o.AntennaID) == null))
                            {
                                a = ArrayStatusEnum.UnrecognizedAntennaId;
                                break;
                            }

                            break;
                        case 13:
                            // Only Normal mode needs every receiver in an array to share one
                            // antenna ID; Mixed allows different IDs.
                            if (rl.Count > 0 && receiverMode == ReceiverConfigurationModeEnum.Normal && 
                                rl.GroupBy(o => o.ArrayIndex).Select(g => (g.Key, 
                                    g.Select(o => o.AntennaID).All(o1 => o1 == g.First().AntennaID))).Any(o => !o.Item2))
                            {
                                a = ArrayStatusEnum.MismatchAntennaTypes;
                                break;
                            }
                            break;
                        default:
                            // Past check 13, -1 ends the chain with the status still AllOk.
                            switchCondition = -1;
                            break;
                    }
                    if (switchCondition != -1)
                        switchCondition++;
                }

                arrayStatus[i] = a;
            }

            // DetectionError overrides only an all-clear result. For example, two AllOk arrays
            // with DetectionError set both become OtherError, so VerifyArray shows the error text
            // twice.
            if (arrayStatus.All(o => o == ArrayStatusEnum.AllOk) && !string.IsNullOrEmpty(DetectionError))
            {
                for (int i = 0; i < arrayStatus.Length; i++)
                    arrayStatus[i] = ArrayStatusEnum.OtherError;
            }
            return arrayStatus;
        }
        #endregion

        /// <summary>
        /// The non-generic enumerator shares the inner list's enumerator, so the same rule against
        /// changing the list while enumerating applies.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return _innerList.GetEnumerator();
        }

        /// <summary>
        /// The null check is needed because RaiseEventOnUIThread calls GetInvocationList on
        /// ListChanged directly.
        /// </summary>
        void OnListContentChanged()
        {
            if (ListChanged != null) 
                RaiseEventOnUIThread();
        }

        /// <summary>
        /// Get-only, set when the object is created and never changed in this class.
        /// </summary>
        public double SyncCableLength { get; } = 0.1;
    }
}
