/*
 * Keeps the project's ChannelData objects in channel-index order and forwards every state change
 * to the single callback given at construction, as (state, index). Changes come either from
 * SetState or from the callback that each channel gets when it is added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuadaLor.Core;

namespace RaptorData
{
    /// <summary>
    /// The channels of the project in channel-index order. A change of a channel's state (set
    /// here or reported by its receiver) is passed on with the channel's index.
    /// </summary>
    public class ChannelDataList : IEnumerable<ChannelData>
    {
        internal List<ChannelData> _innerList = new List<ChannelData>();
        private readonly Action<ChannelStatusEnum, int> _stateChanged;

        public ChannelDataList(Action<ChannelStatusEnum, int> stateChanged)
        {
            _stateChanged = stateChanged;
        }

        public ChannelData this[int index] => _innerList[index];

        public int Count => _innerList.Count;

        public void Add(ChannelData channelData)
        {
            _innerList.Add(channelData);
            // The index is looked up when the state changes, not when the channel is added, so it
            // follows the channel's current position; a channel no longer in the list, for example
            // after Clear, reports -1.
            channelData.AttachStateChangedCallback((sender, state) => _stateChanged?.Invoke(state, _innerList.IndexOf(channelData)));
        }

        public void AddRange(IEnumerable<ChannelData> channels)
        {
            foreach (var channelData in channels)
                Add(channelData);
        }

        public void Clear() => _innerList.Clear();

        public int IndexOf(ChannelData channelData) => _innerList.IndexOf(channelData);

        public void SetState(int channelIndex, ChannelStatusEnum state)
        {
            _innerList[channelIndex].ChannelState = state;
            _stateChanged?.Invoke(state, channelIndex);
        }

        public IEnumerator<ChannelData> GetEnumerator() => _innerList.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => _innerList.GetEnumerator();
    }
}
