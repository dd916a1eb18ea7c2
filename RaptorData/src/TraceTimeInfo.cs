/*
 * Pairs a trace number with the time recorded for it.
 */
using System;

namespace RaptorData
{
    public class TraceTimeInfo
    {
        public uint TraceNumber;
        public DateTime Time;
    }

}
