using System.Collections.Generic;
using System.Linq;
using QuadaLor.Core;
using QuadaLor.Core.NET;

namespace RaptorData.NET
{
    /// <summary>
    /// Information per detected array (master receiver, internal GPS channel, last verify result).
    /// Setting Count adds arrays with no master yet, or drops the last ones.
    /// </summary>
    public class ArrayHandler : IArrayHandler
    {
        private readonly List<IArrayInfo> _arrays = new List<IArrayInfo>();

        public IArrayInfo this[int arrayIndex]
        {
            get => _arrays[arrayIndex];
            set => _arrays[arrayIndex] = value;
        }

        /// <summary>
        /// True when there is an array and every array passed its last verify.
        /// </summary>
        public bool AreAllArraysOk => _arrays.Count > 0 && _arrays.All(o => o.ArrayStatusFromLastVerify == ArrayStatusEnum.AllOk);

        public int Count
        {
            get => _arrays.Count;
            set
            {
                while (_arrays.Count < value)
                    _arrays.Add(new ArrayInfo());
                if (_arrays.Count > value)
                    _arrays.RemoveRange(value, _arrays.Count - value);
            }
        }

        /// <summary>
        /// True when there is an array and every array has a master receiver.
        /// </summary>
        public bool DoesMasterReceiverExist() => _arrays.Count > 0 && _arrays.All(o => o.MasterReceiverIndex >= 0);

        public List<ArrayStatusAndMessageInfo> GetStatusForAllArrays() => _arrays.Select(o => new ArrayStatusAndMessageInfo { ArrayStatus = o.ArrayStatusFromLastVerify, StatusMessage = o.ArrayStatusMessageLastVerify }).ToList();

        /// <summary>
        /// True when the receiver at this index of the receiver list is the master of an array.
        /// </summary>
        public bool IsIndexMaster(int index) => _arrays.Any(o => o.MasterReceiverIndex == index);
    }

    public class ArrayInfo : IArrayInfo
    {
        public ArrayStatusEnum ArrayStatusFromLastVerify { get; set; } = ArrayStatusEnum.NoReceivers;
        public string ArrayStatusMessageLastVerify { get; set; }
        public int InternalGpsChannelIndex { get; set; } = -1;
        public int MasterReceiverIndex { get; set; } = -1;
    }
}
