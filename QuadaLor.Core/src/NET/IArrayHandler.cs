using System.Collections.Generic;

namespace QuadaLor.Core.NET
{
    /// <summary>
    /// Describes an indexed collection of array infos with a settable count, an all-arrays-ok flag,
    /// a status list covering every array and master receiver queries.
    /// </summary>
    public interface IArrayHandler
    {
        IArrayInfo this[int arrayIndex] { get; set; }

        bool AreAllArraysOk { get; }

        int Count { get; set; }

        bool DoesMasterReceiverExist();

        List<ArrayStatusAndMessageInfo> GetStatusForAllArrays();

        bool IsIndexMaster(int index);
    }
}
