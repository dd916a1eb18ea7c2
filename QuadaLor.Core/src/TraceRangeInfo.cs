/*
 * Describes a run of traces on one channel as a first trace number and a count of traces.
 */
namespace QuadaLor.Core
{
    public class TraceRangeInfo
    {
        public int ChannelIndex;
        public uint FirstTraceNumber;
        public int TraceCount;
    }
}
