using System;

namespace ReceiverManager
{
    /// <summary>
    /// Contains information regarding the issue detected in the interface.
    /// </summary>
    public class IssueInfo
    {
        /// <summary>
        /// The issue type.
        /// </summary>
        public enum IssueTypeEnum { MissedTrace, MissedFrame, BlockDuplicate }

        /// <summary>
        /// ChannelIndex and IssueType are set by both constructors; TraceReceived and ExpectedTrace
        /// stay zero unless the four-argument constructor is used.
        /// </summary>
        public int ChannelIndex;
        public uint TraceReceived;
        public uint ExpectedTrace;
        public IssueTypeEnum IssueType;

        /// <summary>
        /// Constructor when Missed Trace or lost block.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        public IssueInfo(IssueTypeEnum type, int channelIndex)
        {
            ChannelIndex = channelIndex;
            IssueType = type;
        }

        /// <summary>
        /// Constructor when duplicated traces.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <param name="traceReceived">The trace received.</param>
        /// <param name="expectedTrace">The expected trace.</param>
        public IssueInfo(IssueTypeEnum type, int channelIndex, uint traceReceived, uint expectedTrace)
        {
            // Used for duplicated traces, where the received and expected trace numbers are both
            // recorded so the gap or repeat can be reported.
            ChannelIndex = channelIndex;
            IssueType = type;
            TraceReceived = traceReceived;
            ExpectedTrace = expectedTrace;
        }
    }

}
