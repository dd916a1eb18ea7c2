/*
 * Contract for storing one channel's traces: it holds a ChannelData, creates storage, writes
 * channel info and traces, flushes, reads traces back as TraceData lists or raw bytes, and closes.
 * Failures come back as false, SuccessEnum or WriteTraceResultEnum, mostly with an error string.
 */
using System.Collections.Generic;
using QuadaLor.Core;

namespace RaptorData
{
    public interface IChannelDataManager
    {
        ChannelData ChannelData { get; set; }
        void ClearData();
        void Close(bool remove);
        bool CreateDataStorage(out string error);
        void FlushData();
        SuccessEnum AssignChannelInfo(ChannelData channelData, object data, out string error);
        bool HasAllTracesBeenWritten(uint maxTrace);
        List<TraceData> ReadTraceData(byte bitMode, int startIndex, int endIndex, int samples, out string error);
        byte[] ReadTraceDataAsRawData(byte bitMode, int startIndex, int endIndex, int samples, out string error);
        bool WriteChannelInfo(object data, out string error);
        /// <summary>
        /// The result tells failure apart from reaching the last trace.
        /// </summary>
        WriteTraceResultEnum WriteTrace(TraceData trace);
    }
}
