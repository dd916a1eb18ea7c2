/*
 * Records one problem found while receiving traces: the channel, the trace number received and the
 * one expected, a type, and either a numeric value or a text message.
 */
namespace QuadaLor.Core
{
    public class IssueInfo
    {
        public int ChannelIndex;
        public uint TraceReceived;
        public uint ExpectedTrace;
        public IssueTypeEnum IssueType;
        public int IssueValue;
        public string Message;
        /// <summary>
        /// The int and string constructors fix the type to Timeout or StatusEvent and set
        /// ChannelIndex to -1 rather than a real channel; any field a constructor does not set
        /// keeps its default, such as 0 for the trace numbers or a null Message.
        /// </summary>
        public IssueInfo(int issueValue)
        {
            ChannelIndex = -1;
            IssueType = IssueTypeEnum.Timeout;
            IssueValue = issueValue;
        }
        public IssueInfo(string message)
        {
            ChannelIndex = -1;
            IssueType = IssueTypeEnum.StatusEvent;
            Message = message;
        }
        public IssueInfo(IssueTypeEnum type, int channelIndex)
        {
            ChannelIndex = channelIndex;
            IssueType = type;
        }
        public IssueInfo(IssueTypeEnum type, int channelIndex, uint traceReceived, uint expectedTrace)
        {
            ChannelIndex = channelIndex;
            IssueType = type;
            TraceReceived = traceReceived;
            ExpectedTrace = expectedTrace;
        }

        public enum IssueTypeEnum
        {
            DistanceDiffIssue,
            MissedTrace,
            MissedFrame,
            BlockDuplicate,
            Timeout,
            StatusEvent
        }
    }

}
