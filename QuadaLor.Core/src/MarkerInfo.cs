/*
 * Holds one marker's trace number, type, ID, last trace number and state; only TraceNumber is set
 * on construction, so State starts at Completed, its first member.
 */
namespace QuadaLor.Core
{
    public class MarkerInfo
    {
        public enum StateEnum
        {
            Completed,
            Written,
            NotCompleted
        }
        public uint TraceNumber;

        public byte Type;
        public ushort MarkerID;
        public uint LastTraceNumber;
        public StateEnum State;
        public MarkerInfo(uint traceNumber)
        {
            TraceNumber = traceNumber;
        }
    }
}
