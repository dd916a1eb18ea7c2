using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuadaLor.Core
{
    /// <summary>
    /// Per-channel state and trace storage for one radar channel, with property change notification
    /// for the user interface.
    /// </summary>
    public interface IChannelData : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised after a trace has been added to this channel, so listeners can refresh views
        /// without polling.
        /// </summary>
        event Action TraceAddedEvent;

        long AdcFrequency { get; set; }

        /// <summary>
        /// Index of this channel inside the project array
        /// </summary>
        int ArrayIndex { get; }

        /// <summary>
        /// Gets ot sets the current bit mode for this channel
        /// </summary>
        byte BitMode { get; set; }

        /// <summary>
        /// Position of this channel within its receiver; ushort caps the index at 65535.
        /// </summary>
        ushort ChannelIndex { get; set; }

        string ChannelName { get; set; }

        ChannelStatusEnum ChannelState { get; set; }

        /// <summary>
        /// Gets the unique id for this channel
        /// </summary>
        Guid ID { get; }

        /// <summary>
        /// True when the channel only feeds live display and its traces are not meant for storage.
        /// </summary>
        bool IsOnlyForLiveData { get; }

        /// <summary>
        /// Gets or sets last missed trace handled. This is used only with data sync
        /// </summary>
        uint LastMissedTraceHandled { get; set; }

        /// <summary>
        /// Most recent trace written to this channel, used for live display and peak calculations.
        /// </summary>
        ITraceData LastReceivedTrace { get; }

        int LastTracesNumber { get; set; }

        int MissedPackets { get; set; }

        /// <summary>
        /// This is to know how many missed packets we have already reported, so we don't need to report after each missed packet
        /// </summary>
        int MissedPacketsReported { get; set; }

        /// <summary>
        /// Whether the channel is currently driven by a triggered pulse rather than continuous
        /// measuring.
        /// </summary>
        bool PulseTriggered { get; set; }

        /// <summary>
        /// Gets a set the real distance between samples - read from header file
        /// </summary>
        double RealDistanceIntervalFromHeaderFile { get; set; }

        /// <summary>
        /// Gets or sets the reference to the connected receiver
        /// </summary>
        /// <value>Receiver.</value>
        IReceiverInfo Receiver { get; }

        ushort Runs { get; set; }

        int Samples { get; set; }

        /// <summary>
        /// Read only here; it is derived from the receiver or ADC settings rather than set
        /// directly.
        /// </summary>
        long SamplingFrequency { get; }

        /// <summary>
        /// Trace number up to which a pending stop waits, so data already in flight is still
        /// received before stopping.
        /// </summary>
        uint StopPendingUntilLastTrace { get; set; }

        /// <summary>
        /// For manual trigger, we don't want to use receiver based properties as there is one receiver but multiple channels
        /// </summary>
        bool UseReceiverProperties { get; }

        /// <summary>
        /// Calibrated zerolevel to use for the current measurement
        /// </summary>
        ushort ZeroLevel { get; set; }

        /// <summary>
        /// Threshold-based first arrival search for a stored trace identified by its trace number.
        /// </summary>
        ushort CalculateFirstArrivalPeak(int threshold, uint traceNumber);

        int[] CalculatePeakValues(uint traceNumber);

        /// <summary>
        /// Calculates the time between samples
        /// </summary>
        /// <param name="samples">Samples (can be default)</param>
        /// <returns>Time in nano seconds</returns>
        double CalculateTimeBetweenSamples(int samples);

        void ClearData();

        void FinalizeDataWriting();

        /// <summary>
        /// Maps the start trace number of each gap to its end, starting the search from the given
        /// trace number.
        /// </summary>
        Dictionary<uint, uint> GetMissedTraceRanges(uint fromTraceNumber);

        /// <summary>
        /// Inclusive range of trace numbers; the result carries the error status when reading
        /// fails.
        /// </summary>
        ResultStatus<IEnumerable<ITraceData>> GetTraces(uint startTraceNumber, uint endTraceNumber);

        /// <summary>
        /// Update receiver information to this channel, so we don't need to read same items from multiple receivers.
        /// This is mainly for optimization and to speed up the reading/writing/processing.
        /// </summary>
        void SetChannelForManualTrig();

        /// <summary>
        /// Stores reference to the receiver
        /// </summary>
        /// <param name="receiver"></param>
        void SetReceiver(IReceiverInfo receiver);

        /// <summary>
        /// Stores one trace and raises TraceAddedEvent.
        /// </summary>
        void WriteTrace(ITraceData trace);
    }
}
