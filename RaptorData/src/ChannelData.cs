/*
 * Keeps the trace buffer of one acquisition channel. Traces arrive through
 * GetTraceDataCurrentlyReceived and AddTrace, which number them in sequence, fill gaps with blank
 * placeholders and count missed traces and frames. The completed list is contiguous, so a trace's
 * index is its number minus _firstTraceNumberInCompletedList. GetTraces slices that list and, once
 * the channel is closed, reads ranges outside it back from the ChannelDataManager and merges them
 * in. GetTracesNotWrittenToPersistentStorage collects traces past
 * LastTraceNumberWrittenToPersistentStorage and trims the buffer, and WriteTraces hands them to
 * the manager and advances that number. Acquisition settings come from the bound receiver when
 * there is one, otherwise from local fields that can only be written while unbound.
 */
using QuadaLor.Core;
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Serialization;

namespace RaptorData
{
    /// <summary>
    /// PropertyChanged is raised only by the TheReceiver setter, and it reports the name "Receiver"
    /// because that is the public interface property.
    /// </summary>
    public class ChannelData : QuadaLor.Core.IChannelData, INotifyPropertyChanged
    {
        /// <summary>
        /// Null makes the channel live-only (see IsOnlyForLiveData). In that case persistence calls
        /// do nothing or return Failed or Error, and GetTraces throws once a reload from storage is
        /// needed.
        /// </summary>
        [JsonIgnore]
        internal ChannelDataManager _channelDataManager;
        /// <summary>
        /// Highest trace number handed to the manager. WriteTraces sets it,
        /// GetTracesNotWrittenToPersistentStorage starts from the number after it, and ClearData
        /// resets it to 0.
        /// </summary>
        public uint LastTraceNumberWrittenToPersistentStorage = 0;
        /// <summary>
        /// Partial trace being filled from incoming frames. GetTraceDataCurrentlyReceived creates
        /// it, and it is pushed into the buffer as filler when a later trace number shows up first.
        /// AddTrace drops it once a completed trace with the same or a later sequence number
        /// arrives.
        /// </summary>
        [JsonIgnore]
        public TraceData TraceBeingReceived = null;
        public double WheelCalibration;
        public string WheelName;
        public double XOffset;
        public double YOffset;
        public ushort _zeroLevel;
        private long _adcFrequency;
        private byte _bitMode = 16;
        public ushort ChannelIndexInternal;
        private QuadaLor.Core.ChannelStatusEnum _channelState;
        /// <summary>
        /// Static, so one instance is shared by every channel. ClearData rebuilds it whenever the
        /// sample count or bit mode of the channel clearing it differs.
        /// </summary>
        private static ITraceData _emptyTrace;
        /// <summary>
        /// Sequence number of the last trace passed to AddTrace. A blank placeholder created there
        /// takes this value plus one.
        /// </summary>
        private uint _lastSequenceNumber;
        /// <summary>
        /// Completed traces in ascending, gap-free trace-number order; placeholders fill the gaps.
        /// Index i holds trace number _firstTraceNumberInCompletedList + i.
        /// </summary>
        private readonly ConcurrentList<TraceData> _completedTracesReceived = new ConcurrentList<TraceData>();
        /// <summary>
        /// Taken by GetTraces, LastTracesNumber and the buffer trimming, so a range is never read
        /// while the list's head is being removed or reloaded.
        /// </summary>
        private readonly object _lockAddOrRemoveTraces = new object();
        private readonly ILogger _logger;
        /// <summary>
        /// Buffer size above which CheckAndRemoveTracesInMemoryBuffer starts discarding traces that
        /// have already been written.
        /// </summary>
        private readonly int _maximumCachedTraces;
        /// <summary>
        /// Missed trace ranges: the key is the first missing trace number and the value is how many
        /// consecutive traces are missing from there.
        /// </summary>
        private readonly Dictionary<uint, uint> _missedTraces = new Dictionary<uint, uint>();
        /// <summary>
        /// Key in _missedTraces of the range AddTrace last opened or extended; 0 means no range has
        /// been opened yet.
        /// </summary>
        private uint _missedTraceLastStartReported;
        /// <summary>
        /// Trace numbering starts at 1, and ClearData and SetChannelForManualTrig reset it to 1.
        /// </summary>
        private uint _nextExpectedTraceNumber = 1;
        private ReceiverInfo _theReceiver;
        private ushort _runs;
        private int _samples;
        /// <summary>
        /// Trace number stored at index 0 of the buffer; 0 while the buffer has never been filled.
        /// </summary>
        private uint _firstTraceNumberInCompletedList;
        /// <summary>
        /// 0 means "derive from the buffer" in LastTracesNumber. Close freezes the derived value
        /// here, which also enables reloading from storage in GetTraces.
        /// </summary>
        private int _lastTracesNumber = 0;
        /// <summary>
        /// Set by AddTrace and cleared by Close and ClearData. While it is set, GetTraces never
        /// reads from storage and serves only what is in memory.
        /// </summary>
        private bool _traceAddedThroughIncomingData;
        public decimal lastChecksum;

        public event Action TraceAddedEvent;

        public event PropertyChangedEventHandler PropertyChanged;

        public DateTime DateCreated = DateTime.Now;
        public Guid ID { get; } = Guid.NewGuid();

        /// <summary>
        /// Only SetReceiver changes this. While it is true and a receiver is bound, the acquisition
        /// properties read the receiver's values instead of the local fields.
        /// </summary>
        public bool UseReceiverProperties { get; private set; } = true;

        /// <summary>
        /// Samples is assigned before the receiver is attached, because the Samples setter throws
        /// once Receiver is non-null.
        /// </summary>
        public ChannelData(string name, byte bitMode, ReceiverInfo receiver, ILogger logger, int samples, int maximumCachedTraces)
        {
            ChannelName = name;
            BitMode = bitMode;
            _logger = logger;

            Samples = samples;
            _maximumCachedTraces = maximumCachedTraces;

            if (receiver != null)
            {
                TheReceiver = receiver;
            }
        }

        public long AdcFrequency
        {
            // With UseReceiverProperties false and a receiver still bound, the getter returns the
            // local field, but the setter keeps throwing because only Receiver is checked.
            get => UseReceiverProperties && Receiver != null ? Receiver.AdcFrequency : _adcFrequency;
            set
            {
                if (Receiver != null)
                {
                    throw new Exception("The ADC frequency cannot be assign to when bound to a receiver!");
                }
                _adcFrequency = value;
            }
        }

        /// <summary>
        /// -1 marks a channel with no receiver.
        /// </summary>
        public int ArrayIndex => Receiver != null ? Receiver.ArrayIndex : -1;

        public byte BitMode
        {
            get => _bitMode;
            set
            {
                if (_bitMode != value)
                {
                    _bitMode = value;
                }
            }
        }

        /// <summary>
        /// Setting the index also re-registers this instance as the manager's ChannelData, so the
        /// manager sees the new index.
        /// </summary>
        public ushort ChannelIndex
        {
            get => ChannelIndexInternal;
            set
            {
                ChannelIndexInternal = value;

                if (_channelDataManager != null)
                {
                    _channelDataManager.ChannelData = this;
                }
            }
        }

        public string ChannelName { get; set; }

        public QuadaLor.Core.ChannelStatusEnum ChannelState
        {
            get
            {
                // An unbound channel reports NotConnected. A bound channel whose own state is
                // still Unknown reports the receiver's connection status, and any explicitly set
                // state wins over both.
                if (UseReceiverProperties && Receiver == null)
                {
                    return QuadaLor.Core.ChannelStatusEnum.NotConnected;
                }
                if (UseReceiverProperties && Receiver != null && _channelState == QuadaLor.Core.ChannelStatusEnum.Unknown)
                {
                    return TheReceiver.Status.ConnectionStatus;
                }
                return _channelState;
            }
            set => _channelState = value;
        }

        public double RealDistanceIntervalFromHeaderFile { get; set; }

        /// <summary>
        /// A StopPendingUntilLastTrace of 0 means no stop is pending, so the channel counts as
        /// complete. Otherwise the last trace number must equal the pending stop number.
        /// </summary>
        public bool HasAllTracesBeenReceived => StopPendingUntilLastTrace == 0 || LastTracesNumber == StopPendingUntilLastTrace;

        /// <summary>
        /// Dereferences the manager whenever a stop is pending, so a live-only channel with a
        /// non-zero StopPendingUntilLastTrace throws here.
        /// </summary>
        public bool HasAllTracesBeenWritten => StopPendingUntilLastTrace == 0 || _channelDataManager.HasAllTracesBeenWritten((uint)LastTracesNumber);

        public bool IsOnlyForLiveData => _channelDataManager == null;

        public uint LastMissedTraceHandled { get; set; }

        [JsonIgnore]
        public ITraceData LastReceivedTrace { get; set; }

        /// <summary>
        /// Unless frozen, this is the trace number of the buffer's last entry. For example, first
        /// trace 901 with 600 entries gives 600 + 901 - 1 = 1500; an empty buffer gives 0.
        /// </summary>
        public int LastTracesNumber
        {
            get
            {
                if (_lastTracesNumber == 0)
                {
                    lock (_lockAddOrRemoveTraces)
                    {
                        return _completedTracesReceived != null && _completedTracesReceived.Count > 0
                            ? _completedTracesReceived.Count + (int)_firstTraceNumberInCompletedList - 1
                            : _completedTracesReceived.Count;
                    }
                }
                return _lastTracesNumber;
            }
            set => _lastTracesNumber = value;
        }

        public int TraceNumberCountInMemory => _completedTracesReceived.Count;

        /// <summary>
        /// Reads the last entry's own number instead of deriving it, and returns 0 for an empty
        /// buffer.
        /// </summary>
        public uint TraceNumberForLastInMemoryTrace => _completedTracesReceived != null && _completedTracesReceived.Count != 0
                    ? _completedTracesReceived[_completedTracesReceived.Count - 1].TraceNumber
                    : 0;

        public int MissedPackets { get; set; }

        /// <summary>
        /// Counts ranges, not traces: misses of 5–7 and 12 give 2.
        /// </summary>
        public int MissedTracesOccationsCount => _missedTraces == null || _missedTraces.Count == 0 ? 0 : _missedTraces.Count;

        public int MissedPacketsReported { get; set; }

        public bool PulseTriggered { get; set; }

        public ushort Runs
        {
            get => UseReceiverProperties && Receiver != null ? Receiver.Runs : _runs;
            set
            {
                if (Receiver != null)
                {
                    throw new Exception("The Runs property cannot be assign to when bound to a receiver!");
                }
                _runs = value;
            }
        }

        public int Samples
        {
            get => UseReceiverProperties && Receiver != null ? Receiver.SamplesToUse : _samples;
            set
            {
                if (Receiver != null)
                {
                    throw new Exception("The Samples property cannot be assign to when bound to a receiver!");
                }
                _samples = value;
            }
        }

        /// <summary>
        /// Uses the local fields whenever the receiver's values are not in use, even if the
        /// AdcFrequency getter would differ. For example, 160000000 Hz × 32 runs gives 5120000000.
        /// </summary>
        public long SamplingFrequency => UseReceiverProperties && Receiver != null ? Receiver.AdcFrequency * Receiver.Runs : _adcFrequency * _runs;

        /// <summary>
        /// 0 means no stop is pending. Otherwise it is the trace number the channel must receive
        /// and write before Close proceeds; FlushData clears it.
        /// </summary>
        public uint StopPendingUntilLastTrace { get; set; }

        [JsonIgnore]
        public ReceiverInfo TheReceiver
        {
            get => _theReceiver;
            set
            {
                if (_theReceiver != value)
                {
                    _theReceiver = value;
                    OnPropertyChanged("Receiver");
                }
            }
        }

        public ushort ZeroLevel
        {
            get => _zeroLevel;
            set
            {
                if (_zeroLevel != value)
                {
                    _zeroLevel = value;
                }
            }
        }

        public uint TempFirstTraceNumberInCompletedList => _firstTraceNumberInCompletedList;

        public QuadaLor.Core.IReceiverInfo Receiver => TheReceiver;

        /// <summary>
        /// True only once LastTracesNumber has been frozen by Close or set explicitly, i.e. when
        /// data may live in storage and not only in memory.
        /// </summary>
        private bool ShallTraceDataBeLoaded => _lastTracesNumber > 0;

        /// <summary>
        /// Appends a completed trace, or, when trace is null, a blank placeholder for the next
        /// expected number that is recorded as missed. A trace numbered ahead of the expected one
        /// first gets placeholders for every skipped number via recursive calls, which do not raise
        /// TraceAddedEvent. Frames are counted, and the trace is stored only when its number
        /// matches the expected one (or is 0) and a pulse trigger doesn't divert it.
        /// </summary>
        public void AddTrace(TraceData trace, bool triggerEvent = true, bool manualTrigMeasureMode = false)
        {
            _traceAddedThroughIncomingData = true;
            var traceData = trace;
            if (trace == null)
            {
                // The placeholder always matches the expected number, so the storing branch below
                // accepts it and advances _nextExpectedTraceNumber.
                trace = new TraceData(BitMode, Samples)
                {
                    TraceNumber = _nextExpectedTraceNumber,
                    SequenceNumber = _lastSequenceNumber + 1
                };
                traceData = trace;
                // Are we measuring?
                if (StopPendingUntilLastTrace == 0)
                {
                    // While no stop is pending, the miss extends the current range if it directly
                    // follows it, otherwise it opens a new one. For example, with {5:2} covering 5
                    // and 6, trace 7 gives 5 + 2 - 1 == 7 - 1, so the entry becomes {5:3}; trace 9
                    // then adds {9:1}.
                    if (_missedTraceLastStartReported > 0)
                    {
                        if (_missedTraces[_missedTraceLastStartReported] + _missedTraceLastStartReported - 1
                                == trace.TraceNumber - 1)
                        {
                            _missedTraces[_missedTraceLastStartReported]++;
                        }
                        else
                        {
                            _missedTraceLastStartReported = trace.TraceNumber;
                            _missedTraces.Add(_missedTraceLastStartReported, 1);
                        }
                    }
                    else
                    {
                        _missedTraceLastStartReported = trace.TraceNumber;
                        _missedTraces.Add(_missedTraceLastStartReported, 1);
                    }
                }
            }
            else if (!manualTrigMeasureMode && _nextExpectedTraceNumber < traceData.TraceNumber)
            {
                // Each number skipped before a trace ahead of the expected one gets a blank
                // placeholder, as a lost trace does, so the trace is stored at its own index.
                while (_nextExpectedTraceNumber < traceData.TraceNumber)
                {
                    AddTrace(null, false);
                }
            }
            else if (manualTrigMeasureMode)
            {
                // In manual-trigger mode the incoming number is accepted as the expected one, so
                // no placeholders are created for a jump.
                _nextExpectedTraceNumber = traceData.TraceNumber;
            }
            // In every branch trace and traceData refer to the same object, so this also records a
            // placeholder's sequence number.
            _lastSequenceNumber = traceData.SequenceNumber;

            // Check if we are missing some packets
            if (trace.ReceivedFrames != ReceiverInfoListStatus.ReceivedFrameMask)
            {

                // Walks the bits from bit 0 up to the highest bit of the mask and counts each one
                // that is clear in ReceivedFrames. For example, mask 0b1111 and ReceivedFrames
                // 0b1011 give 1 missing frame.
                var missingFrames = 0;
                ushort bit = 1;
                var framesNeeded = ReceiverInfoListStatus.ReceivedFrameMask;
                while (framesNeeded != 0)
                {
                    if ((trace.ReceivedFrames & bit) == 0)
                    {
                        missingFrames++;

                    }
                    framesNeeded &= (ushort)~bit;
                    bit <<= 1;
                }

                MissedPackets += missingFrames;
                // Only incomplete traces are converted here.
                trace.ConvertCollectedDataToSignedFormat();
            }

            // The trace is marked as fully received, so later checks don't count its missing
            // frames again.
            trace.ReceivedFrames = ReceiverInfoListStatus.ReceivedFrameMask;

            // Traces numbered 0 are stored regardless of the expected number. Any other number
            // that differs from the expected one, e.g. an older trace, is dropped without being
            // stored or raising the event.
            if (_nextExpectedTraceNumber == traceData.TraceNumber || traceData.TraceNumber == 0)
            {
                if (_firstTraceNumberInCompletedList == 0)
                {
                    _firstTraceNumberInCompletedList = traceData.TraceNumber;
                }
                LastReceivedTrace = trace;
                // The partial trace is discarded when a different trace with a non-zero sequence
                // number at or past it completes, or when the completed trace has sequence number
                // 0.
                if (TraceBeingReceived != null &&
                    ((trace.SequenceNumber != 0 &&
                    TraceBeingReceived.SequenceNumber <= trace.SequenceNumber &&
                    TraceBeingReceived != trace) ||
                    trace.SequenceNumber == 0))
                {
                    TraceBeingReceived = null;
                }

                if (!PulseTriggered)
                {
                    _nextExpectedTraceNumber++;
                    _completedTracesReceived.Add(traceData);
                }
                else
                {
                    // The first trace after SetChannelForManualTrig clears the pulse flag. In
                    // manual mode it is stored as usual; otherwise it is dropped and numbering
                    // restarts at 1.
                    PulseTriggered = false;

                    // Handle manual trig
                    if (manualTrigMeasureMode)
                    {
                        _nextExpectedTraceNumber++;
                        _completedTracesReceived.Add(traceData);
                    }
                    else
                    {
                        // First trace should have number 1
                        _nextExpectedTraceNumber = 1;
                    }
                }
                if (triggerEvent)
                {
                    TraceAddedEvent?.Invoke();
                }
            }
            
        }

        /// <summary>
        /// Passes 3 as the source tag that GetTraces writes into its error logs.
        /// </summary>
        public ushort CalculateFirstArrivalPeak(int threshold, uint traceNumber)
        {
            ITraceData lastTrace = null;

            if (traceNumber > 0)
            {
                var traces = GetTraces(traceNumber, traceNumber, out _, 3);
                if (traces != null && traces.Count > 0)
                {
                    lastTrace = traces[0];
                }
            }
            else
            {
                lastTrace = LastReceivedTrace;
            }
            // traceNumber 0 selects the latest received trace. 0, the "not found" result, is
            // returned when no trace is found.
            return lastTrace?.CalculateFirstArrivalPeak(threshold) ?? 0;
        }

        /// <summary>
        /// Returns {min, max} of the selected trace, with traceNumber 0 meaning the latest received
        /// trace, or {0, 0} when no trace is found.
        /// </summary>
        public int[] CalculatePeakValues(uint traceNumber)
        {
            ITraceData lastTrace = null;

            if (traceNumber > 0)
            {
                var traces = GetTraces(traceNumber, traceNumber, out _, 3);
                if (traces != null && traces.Count > 0)
                {
                    lastTrace = traces[0];
                }
            }
            else
            {
                lastTrace = LastReceivedTrace;
            }

            var peaks = new int[2];

            if (lastTrace != null)
            {
                peaks[0] = lastTrace.Min();
                peaks[1] = lastTrace.Max();
            }
            return peaks;
        }

        /// <summary>
        /// Result is in nanoseconds. For example, 160000000 Hz and 32 runs give 0.16 × 32 = 5.12
        /// samples per ns, so 1024 samples span 1024 / 5.12 = 200 ns.
        /// </summary>
        public double CalculateTimeBetweenSamples(int samples)
        {
            return Receiver == null
                ? samples * (1.0 / ((AdcFrequency / 1000000000.0) * Runs))
                : samples * (1.0 / ((Receiver.AdcFrequency / 1000000000.0) * Receiver.Runs));
        }

        /// <summary>
        /// Does nothing until the buffer exceeds _maximumCachedTraces. It then drops the oldest
        /// written traces, keeping 90% of the limit among the traces up to lastTraceNumberWritten
        /// plus every trace after it, and resets _firstTraceNumberInCompletedList to the new head.
        /// </summary>
        public void CheckAndRemoveTracesInMemoryBuffer(uint lastTraceNumberWritten)
        {
            if (_completedTracesReceived.Count <= _maximumCachedTraces)
            {
                return;
            }

            var count = _completedTracesReceived.Count;
            // Index of the entry numbered lastTraceNumberWritten, which relies on the buffer being
            // contiguous. traceInListCountAfterRemoval below works out to maxIndexToRemove + 1.
            var maxIndexToRemove = (int)(count - 1 - (_completedTracesReceived[count - 1].TraceNumber - lastTraceNumberWritten));
            var traceInListCountAfterRemoval = count - (count - maxIndexToRemove - 1);
            if (traceInListCountAfterRemoval > _maximumCachedTraces)
            {
                // Example: limit 1000 and traces 1..1500 all written give maxIndexToRemove 1499
                // and 900 kept, so 1500 - 900 = 600 are removed and the buffer then starts at
                // trace 901.
                var numberToBeKeft = (int)(_maximumCachedTraces * 0.9);

                lock (_lockAddOrRemoveTraces)
                {
                    _completedTracesReceived.RemoveRange(0, maxIndexToRemove + 1 - numberToBeKeft);
                    _firstTraceNumberInCompletedList = _completedTracesReceived[0].TraceNumber;
                }
            }
        }
        /// <summary>
        /// Returns the channel to its pre-acquisition state: counters, missed ranges and buffer are
        /// emptied, numbering restarts at 1, the frozen last trace number is unfrozen and the
        /// manager is cleared too.
        /// </summary>
        public void ClearData()
        {
            _lastTracesNumber = 0;
            _lastSequenceNumber = 0;
            _missedTraceLastStartReported = 0;
            _missedTraces.Clear();
            MissedPackets = 0;
            MissedPacketsReported = 0;
            LastMissedTraceHandled = 0;
            LastTraceNumberWrittenToPersistentStorage = 0;
            TraceBeingReceived = null;
            _completedTracesReceived.Clear();
            _traceAddedThroughIncomingData = false;
            _firstTraceNumberInCompletedList = 0;
            _missedTraceLastStartReported = 0;
            _nextExpectedTraceNumber = 1;
            StopPendingUntilLastTrace = 0;
            LastReceivedTrace = null;
            if (_channelDataManager != null)
            {
                _channelDataManager.ClearData();
            }
            // The static shared blank trace is replaced only when its shape no longer matches this
            // channel.
            if (_emptyTrace == null || _emptyTrace.NumberOfSamples != Samples || _emptyTrace.BitMode != BitMode)
            {
                _emptyTrace = new TraceData(BitMode, Samples);
            }
        }

        public TraceData CreateEmptyTrace() => new TraceData(BitMode, Samples);

        /// <summary>
        /// A null trace reaches the manager's WriteTraces as a null list, which writes out what it
        /// still holds before the file is closed. The manager must be set.
        /// </summary>
        public void FinalizeDataWriting()
        {
            WriteTrace(null);
            _channelDataManager.Close(false);
        }

        /// <summary>
        /// Returns a copy holding only the ranges starting at or after fromTraceNumber; a range
        /// that starts earlier is left out even if it runs past that number.
        /// </summary>
        public Dictionary<uint, uint> GetMissedTraceRanges(uint fromTraceNumber) => _missedTraces.Where(o => o.Key >= fromTraceNumber).ToDictionary(o => o.Key, o => o.Value);

        /// <summary>
        /// Returns the trace to fill with frames for traceNumber, or null for a number that is
        /// already complete. A jump ahead records the whole gap as one missed range, adds
        /// FramesPerTrace missed packets per skipped trace, and fills the gap. For example, with 10
        /// expected and 13 requested, it records {10:3}, stores 10 (the partial trace if there is
        /// one), 11 and 12, and sets 13 as expected.
        /// </summary>
        public TraceData GetTraceDataCurrentlyReceived(uint traceNumber)
        {
            if (traceNumber < _nextExpectedTraceNumber)
            {
                return null;
            }

            if (traceNumber > _nextExpectedTraceNumber)
            {
                _missedTraces.Add(_nextExpectedTraceNumber, traceNumber - _nextExpectedTraceNumber);
                MissedPackets += (int)(traceNumber - _nextExpectedTraceNumber) * ReceiverInfoListStatus.FramesPerTrace;

                do
                {
                    _completedTracesReceived.Add(TraceBeingReceived ?? new TraceData(BitMode, Samples)
                    {
                        TraceNumber = _nextExpectedTraceNumber
                    });
                    TraceBeingReceived = null;
                    _nextExpectedTraceNumber++;
                } while (_nextExpectedTraceNumber < traceNumber);
            }

            if (TraceBeingReceived == null)
            {
                TraceBeingReceived = new TraceData(BitMode, Samples)
                {
                    TraceNumber = traceNumber
                };
            }
            return TraceBeingReceived;
        }

        /// <summary>
        /// Adapter for the interface: source tag 1, with the list exposed as ITraceData.
        /// </summary>
        public ResultStatus<IEnumerable<ITraceData>> GetTraces(uint startTraceNumber, uint endTraceNumber)
        {
            var result = new ResultStatus<IEnumerable<ITraceData>>();
            var list = GetTraces(startTraceNumber, endTraceNumber, out var error, 1);
            // A range the buffer can't serve gives null without an error text, and is an error too.
            if (string.IsNullOrEmpty(error) && list != null)
            {
                result.ReturnValue = list.Cast<ITraceData>();
            }
            else
            {
                result.SetError(ErrorCodesCommonEnum.GenericError, error);
            }
            return result;
        }

        /// <summary>
        /// Returns the traces numbered startTraceNumber..endTraceNumber, or null. When the channel
        /// was closed and the range falls outside the buffer, the missing part is read from the
        /// manager and merged in first, and ranges that still don't fit are logged and give null.
        /// The source argument only labels log messages.
        /// </summary>
        public List<TraceData> GetTraces(uint startTraceNumber, uint endTraceNumber, out string error, byte source)
        {
            error = null;
            List<TraceData> tracesList = null;

            lock (_lockAddOrRemoveTraces)
            {
                // Throws when a reload could be needed and no manager exists.
                if (ShallTraceDataBeLoaded)
                {

                    if (_channelDataManager != null)
                    {
                        var originalCount = endTraceNumber - startTraceNumber + 1;
                        var origStart = startTraceNumber;
                        var origEnd = endTraceNumber;

                        if (startTraceNumber < _firstTraceNumberInCompletedList ||
                            endTraceNumber >= (_firstTraceNumberInCompletedList + _completedTracesReceived.Count))
                        {
                            // Only reloads when the channel is not receiving, so storage and the
                            // live buffer are never mixed while acquiring.
                            if (!_traceAddedThroughIncomingData)
                            {
                                // Do some range validation
                                if (startTraceNumber > _firstTraceNumberInCompletedList &&
                                    _firstTraceNumberInCompletedList != 0 &&
                                    startTraceNumber != _firstTraceNumberInCompletedList + _completedTracesReceived.Count)
                                {
                                    // A start past the buffer's head is moved to the number just
                                    // after the buffer's end, so the read appends contiguously
                                    // without duplicating entries already held.
                                    startTraceNumber = (uint)(_firstTraceNumberInCompletedList + _completedTracesReceived.Count);
                                }

                                if (endTraceNumber < _firstTraceNumberInCompletedList + _completedTracesReceived.Count)
                                {
                                    // An end inside the buffer is cut to the trace before its head
                                    // (at least 1), so the read covers only the gap in front of
                                    // it.
                                    endTraceNumber = Math.Max(_firstTraceNumberInCompletedList - 1u, 1u);
                                }

                                try
                                {
                                    // The manager uses zero-based indices, so trace N is read at
                                    // index N - 1.
                                    tracesList = _channelDataManager.ReadTraceData(BitMode, (int)startTraceNumber - 1,
                                        (int)endTraceNumber - 1, Samples, out error);
                                }
                                catch (Exception e)
                                {
                                    _logger.WriteLog(LogLevelEnum.Error,
                                        $"Could not read traces. start:{(int)startTraceNumber - 1}, end:{(int)endTraceNumber - 1}, " +
                                        $"samples:{Samples}. Error:{e.Message}");
                                }

                                if (tracesList != null)
                                {
                                    // A short read trims the end, either to the last trace
                                    // actually read or to LastTracesNumber, and the trimmed end is
                                    // used for the final slice.
                                    if (tracesList.Count < originalCount)
                                    {
                                        if (_firstTraceNumberInCompletedList < endTraceNumber)
                                        {
                                            origEnd = endTraceNumber = (uint)((startTraceNumber + tracesList.Count) - 1);
                                        }
                                        else if (LastTracesNumber < origEnd)
                                        {
                                            origEnd = endTraceNumber = (uint)(LastTracesNumber);
                                        }
                                    }

                                    // A read range before the head is inserted in front of the
                                    // buffer and anything else is appended, which keeps the list
                                    // ascending and contiguous.
                                    if (startTraceNumber < _firstTraceNumberInCompletedList)
                                    {
                                        _completedTracesReceived.InsertRange(0, tracesList);
                                    }
                                    else
                                    {
                                        _completedTracesReceived.AddRange(tracesList);
                                    }

                                    // restore original values
                                    startTraceNumber = origStart;
                                    endTraceNumber = origEnd;

                                    // Only the start is restored here, because the end may have
                                    // been trimmed above.
                                    if (startTraceNumber < _firstTraceNumberInCompletedList || _firstTraceNumberInCompletedList == 0)
                                    {
                                        _firstTraceNumberInCompletedList = startTraceNumber;
                                    }
                                }
                                else
                                {
                                    return null;
                                }
                            }
                        }

                        try
                        {
                            // Differences are taken in uint and cast to int, so a start before the
                            // head becomes negative and is rejected. For example, start 5 with
                            // head 10 gives -5.
                            if ((int)(startTraceNumber - _firstTraceNumberInCompletedList) >= 0 &&
                                (int)(startTraceNumber - _firstTraceNumberInCompletedList) <= _completedTracesReceived.Count &&
                                (int)(endTraceNumber - startTraceNumber + 1) > 0)
                            {
                                tracesList = _completedTracesReceived.GetRange(
                                    (int)(startTraceNumber - _firstTraceNumberInCompletedList),
                                    (int)(endTraceNumber - startTraceNumber) + 1);
                            }
                            else
                            {
                                _logger.WriteLog(LogLevelEnum.Error, $"Wrong range when getting traces: completed traces count:{_completedTracesReceived.Count}, first trace # in list:{_firstTraceNumberInCompletedList}. Index {startTraceNumber - _firstTraceNumberInCompletedList}, count {(int)(endTraceNumber - startTraceNumber) + 1}");
                            }
                        }
                        catch (Exception e)
                        {
                            _logger.WriteLog(LogLevelEnum.Error, $"get traces:{startTraceNumber - _firstTraceNumberInCompletedList}. Count:{endTraceNumber - startTraceNumber + 1}. First trace in buffer:{_firstTraceNumberInCompletedList}. Items in list:{_completedTracesReceived.Count}", e);
                        }
                    }
                    else
                    {
                        throw new NullReferenceException($"Data manager for channel {ChannelName} isn't assigned!");
                    }
                }

                // Runs whether or not a reload happened; its result replaces any slice taken
                // above.
                if (string.IsNullOrEmpty(error) && _completedTracesReceived.Count > 0)
                {
                    try
                    {
                        if ((int)(startTraceNumber - _firstTraceNumberInCompletedList) >= 0 &&
                            (int)(startTraceNumber - _firstTraceNumberInCompletedList) <= _completedTracesReceived.Count &&
                            (int)(endTraceNumber - startTraceNumber + 1) > 0)
                        {
                            tracesList = new List<TraceData>(
                                _completedTracesReceived.GetRange(
                                    (int)(startTraceNumber - _firstTraceNumberInCompletedList),
                                    (int)(endTraceNumber - startTraceNumber) + 1));
                        }
                        else
                        {
                            _logger.WriteLog(LogLevelEnum.Error, $"Wrong range when getting traces for channel {ChannelIndexInternal}, source {source}: completed traces count:{_completedTracesReceived.Count}, first trace # in list:{_firstTraceNumberInCompletedList}. Index {startTraceNumber - _firstTraceNumberInCompletedList}, count {(int)(endTraceNumber - startTraceNumber) + 1}. End trace #:{endTraceNumber}");
                        }
                    }
                    catch (Exception e)
                    {
                        _logger.WriteLog(LogLevelEnum.Error, $"GetTraces: Start#:{startTraceNumber}; end#:{endTraceNumber}. First trace #:{_firstTraceNumberInCompletedList}; completed list length:{_completedTracesReceived.Count}", e);
                    }
                }
            }
            return tracesList;
        }

        /// <summary>
        /// Returns the buffered traces after the last written one, stamped with this channel's
        /// index, or null when nothing new exists. The buffer is trimmed as if all of them were
        /// written, but LastTraceNumberWrittenToPersistentStorage only advances once WriteTraces
        /// succeeds.
        /// </summary>
        public List<TraceData> GetTracesNotWrittenToPersistentStorage()
        {
            var lastTraceInMemory = TraceNumberForLastInMemoryTrace;
            if (LastTraceNumberWrittenToPersistentStorage < lastTraceInMemory)
            {
                var traces = GetTraces(LastTraceNumberWrittenToPersistentStorage + 1, lastTraceInMemory, out _, 2);
                if (traces != null)
                {
                    for (var channels = 0; channels < traces.Count; channels++)
                    {
                        traces[channels].ChannelIndex = ChannelIndexInternal;
                    }
                    CheckAndRemoveTracesInMemoryBuffer(lastTraceInMemory);
                }
                return traces;
            }
            return null;
        }

        /// <summary>
        /// Prepares for a pulse-triggered acquisition: AddTrace will consume the next trace
        /// specially, numbering restarts at 1, any partial trace is dropped, and the last trace's
        /// frame mask is cleared.
        /// </summary>
        public void SetChannelForManualTrig()
        {
            PulseTriggered = true;
            _nextExpectedTraceNumber = 1;
            TraceBeingReceived = null;
            if (LastReceivedTrace != null)
            {
                if (LastReceivedTrace is TraceData trace)
                {
                    trace.ReceivedFrames = 0;
                }
            }
        }

        /// <summary>
        /// TheReceiver is cleared before the fallback values are assigned, because the AdcFrequency
        /// and Runs setters throw while a receiver is bound. A receiver that isn't a ReceiverInfo
        /// leaves TheReceiver null while UseReceiverProperties becomes true.
        /// </summary>
        public void SetReceiver(IReceiverInfo receiver)
        {
            TheReceiver = receiver as ReceiverInfo;
            if (receiver == null)
            {
                AdcFrequency = 160000000L;
                Runs = 32;
            }
            UseReceiverProperties = receiver != null;
        }

        /// <summary>
        /// Passes traces to the manager and returns its result. A Failed result flushes and closes
        /// the channel; an exception is logged and leaves Failed. Without a manager it returns
        /// Failed.
        /// </summary>
        public WriteTraceResultEnum WriteTraces(List<TraceData> traces)
        {
            if (_channelDataManager != null)
            {
                // Stays Failed when the manager's write throws.
                var result = WriteTraceResultEnum.Failed;

                try
                {
                    result = _channelDataManager.WriteTraces(traces);

                    if (result == WriteTraceResultEnum.Failed || result == WriteTraceResultEnum.Failed)
                    {
                        FlushData(FlushModeEnum.CreateMissingTracesAndFlush);
                        Close(false);
                    }
                    if (traces != null)
                    {
                        // Set from the last trace in the list whenever the manager call returns,
                        // whatever the result.
                        LastTraceNumberWrittenToPersistentStorage = traces[traces.Count - 1].TraceNumber;
                    }
                }
                catch (Exception e)
                {
                    _logger.WriteLog(LogLevelEnum.Error, $"Channel write error {e.Message} for channel {ChannelIndexInternal}", e);
                }

                return result;
            }
            else
            {
                return WriteTraceResultEnum.Failed;
            }
        }

        /// <summary>
        /// Wraps a single trace in a list; a null trace passes a null list. Does nothing without a
        /// manager.
        /// </summary>
        public void WriteTrace(ITraceData trace) => _channelDataManager?.WriteTraces(trace != null ? new List<TraceData> { (TraceData)trace } : null);

        /// <summary>
        /// Stores the callback on the bound receiver's status object and does nothing while
        /// unbound.
        /// </summary>
        internal void AttachStateChangedCallback(System.EventHandler<QuadaLor.Core.ChannelStatusEnum> callback)
        {
            if(Receiver !=null)
            { 
                TheReceiver.StatusObj._connectionStateChangedCallback = callback; 
            }
        }

        /// <summary>
        /// Returns without closing while a pending stop trace hasn't been written yet. Otherwise it
        /// freezes LastTracesNumber, which enables reloads in GetTraces, and ends incoming-data
        /// mode before closing the manager.
        /// </summary>
        internal void Close(bool remove)
        {
            if (StopPendingUntilLastTrace > 0 && !_channelDataManager.HasAllTracesBeenWritten(StopPendingUntilLastTrace))
            {
                return;
            }
            _lastTracesNumber = LastTracesNumber;
            _traceAddedThroughIncomingData = false;
            _channelDataManager?.Close(remove);
        }

        /// <summary>
        /// CreateMissingTracesAndFlush makes the manager write out what it holds, then clears a
        /// pending stop so Close can proceed; FlushBufferedData always throws.
        /// </summary>
        internal void FlushData(FlushModeEnum flushMode)
        {
            switch (flushMode)
            {
                case FlushModeEnum.FlushBufferedData:
                    throw new Exception("This is not a supported mode for flush data!");
                case FlushModeEnum.CreateMissingTracesAndFlush:
                    // The traces the manager still holds (fewer than a block of 200) are written out.
                    _channelDataManager?.WriteTraces(null);
                    if (StopPendingUntilLastTrace > 0)
                    {
                        if (_channelDataManager != null)
                        {
                            StopPendingUntilLastTrace = 0;
                        }
                        else
                        {
                            _logger.WriteLog(LogLevelEnum.Warning, $"There is no channel manager set for channel {ChannelIndexInternal}");
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Lets the manager fill this channel from data; returns Error with a null message when
        /// there is no manager.
        /// </summary>
        internal SuccessEnum GetChannelInfo(object data, out string error)
        {
            error = null;
            var retval = SuccessEnum.Error;
            if (_channelDataManager != null)
            {
                retval = _channelDataManager.AssignChannelInfo(this, data, out error);
            }
            return retval;
        }

        /// <summary>
        /// Skips an empty name and fires only if someone is subscribed.
        /// </summary>
        private void OnPropertyChanged([CallerMemberName] string memberName = "")
        {
            if (PropertyChanged != null && !String.IsNullOrEmpty(memberName))
            {
                PropertyChanged(this, new PropertyChangedEventArgs(memberName));
            }
        }

        public class GetTraceInfo
        {
            public uint requestStartTrace;
            public uint requestEndTrace;
            public uint FirstTraceInList;
            public uint LastTraceInList;
        }

        /// <summary>
        /// FlushData rejects FlushBufferedData; only CreateMissingTracesAndFlush is handled.
        /// </summary>
        public enum FlushModeEnum
        {
            FlushBufferedData,
            CreateMissingTracesAndFlush
        }
    }
}
