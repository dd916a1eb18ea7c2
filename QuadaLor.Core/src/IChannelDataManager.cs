/*
 * Declares the storage side of one channel: creating and flushing its data store, writing and
 * reading traces by index range, either as trace objects or raw bytes, and writing channel info;
 * read methods report failure through an out error string.
 */
using System.Collections.Generic;
using Prism.Events;

namespace QuadaLor.Core
{
    public interface IChannelDataManager
    {
        IChannelData ChannelData { get; set; }

        void ClearData();

        void Close(bool remove);

        bool CreateDataStorage(out string error);

        void FlushData();

        SuccessEnum AssignChannelInfo(IChannelData channelData, object data, out string error);

        bool HasAllTracesBeenWritten(uint maxTrace);

        List<ITraceData> ReadTraceData(byte bitMode, int startIndex, int endIndex, int samples, out string error);

        byte[] ReadTraceDataAsRawData(byte bitMode, int startIndex, int endIndex, int samples, out string error);

        ResultStatus WriteChannelInfo(object data);

        WriteTraceResultEnum WriteTraces(List<ITraceData> traces);
    }
}
