using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using QuadaLor.Core;

namespace RaptorData
{
    /// <summary>
    /// Placement of the channels of an array (one entry per channel, relative X and Y in metres),
    /// with the receiver settings the configuration was made for.
    /// </summary>
    [Serializable]
    public class ChannelConfigurationForArray : IChannelConfigurationForArray
    {
        private readonly List<IChannelPositionsInfo> _channels = new List<IChannelPositionsInfo>();
        private double _channelSeparation;

        /// <summary>
        /// The "no configuration" entry that channel configuration lists begin with.
        /// </summary>
        public static ChannelConfigurationForArray EmptyConfiguration { get; } = new ChannelConfigurationForArray(Guid.Empty, ConfigurationTypeEnum.FromDefinition) { Name = "None" };

        public ChannelConfigurationForArray() : this(Guid.NewGuid(), ConfigurationTypeEnum.FromDefinition)
        {
        }

        public ChannelConfigurationForArray(Guid id, ConfigurationTypeEnum configurationType)
        {
            Id = id;
            ConfigurationType = configurationType;
        }

        public int ActiveChannelCount => _channels.Count(o => o.Active);
        public long AdcFrequency { get; set; }
        public string AntennaType => ReceiverId == 0 ? string.Empty : ReceiverId.ToString();
        public ArrayPlacementTypeEnum ArrayPlacementType { get; set; }

        /// <summary>
        /// Distance between adjacent channels as they stand (rounded to 5 decimals, as the editor
        /// compares it, so -0.090 to 0.090 across 6 channels gives 0.036), the stored value while
        /// there are fewer than two. A new value lays the channels out again at that distance
        /// about their present centre, as ChannelConfigListViewModel.SetReceiverCount lays out a
        /// symmetric array.
        /// </summary>
        public double ChannelSeparation
        {
            get => _channels.Count < 2 ? _channelSeparation : Math.Round(WidthBetweenOuterChannels / (_channels.Count - 1), 5);
            set
            {
                _channelSeparation = value;
                if (_channels.Count < 2)
                    return;

                var centre = _channels.Min(o => o.XposRelative) + WidthBetweenOuterChannels / 2;
                _channels[0].XposRelative = centre - (value / 2) * (_channels.Count - 1);
                for (int i = 1; i < _channels.Count; i++)
                    _channels[i].XposRelative = _channels[i - 1].XposRelative + value;
            }
        }

        public Guid Id { get; private set; }
        public ConfigurationTypeEnum ConfigurationType { get; }
        public string DisplayName => Name;
        public string Name { get; set; }
        public int ReceiverCount { get; set; }
        public uint ReceiverId { get; set; }
        public uint Runs { get; set; }
        public double RxTxSeparation { get; set; }

        /// <summary>
        /// X distance between the leftmost and the rightmost channel.
        /// </summary>
        public double WidthBetweenOuterChannels => _channels.Count == 0 ? 0 : _channels.Max(o => o.XposRelative) - _channels.Min(o => o.XposRelative);

        public int Count => _channels.Count;
        public bool IsReadOnly => false;

        public IChannelPositionsInfo this[int index]
        {
            get => _channels[index];
            set => _channels[index] = value;
        }

        /// <summary>
        /// Adds a channel one channel separation to the right of the last one.
        /// </summary>
        public IChannelPositionsInfo AddNewChannel()
        {
            var channel = _channels.Count == 0 ? new ChannelPositionsInfo(0, 0)
                : new ChannelPositionsInfo(_channels[_channels.Count - 1].XposRelative + ChannelSeparation, _channels[_channels.Count - 1].YposRelative);
            _channels.Add(channel);
            return channel;
        }

        /// <summary>
        /// A value that is not known (0) on either side, as in a configuration read from a .chc, is
        /// not compared.
        /// </summary>
        public bool AreRunsAndAdcFreqCorrect(uint runs, long adcFrequency) =>
            (Runs == 0 || runs == 0 || Runs == runs) && (AdcFrequency == 0 || adcFrequency == 0 || AdcFrequency == adcFrequency);

        /// <summary>
        /// Channels missing up to channelIndex are added.
        /// </summary>
        public void AssignOffsetToChannel(int channelIndex, double xOffset, double yOffset)
        {
            while (_channels.Count <= channelIndex)
                _channels.Add(new ChannelPositionsInfo(0, 0));

            _channels[channelIndex].XposRelative = xOffset;
            _channels[channelIndex].YposRelative = yOffset;
        }

        public bool EqualsTo(IChannelConfigurationForArray obj2)
        {
            if (obj2 == null || obj2.Id != Id || obj2.Name != Name || obj2.Count != Count || obj2.RxTxSeparation != RxTxSeparation || obj2.ArrayPlacementType != ArrayPlacementType)
                return false;

            for (int i = 0; i < Count; i++)
                if (!_channels[i].EqualsTo(obj2[i]))
                    return false;

            return true;
        }

        public void GenerateNewId() => Id = Guid.NewGuid();

        /// <summary>
        /// The index counts active channels only.
        /// </summary>
        public IChannelPositionsInfo GetActiveChannel(int index) => _channels.Where(o => o.Active).ElementAtOrDefault(index);

        public bool[] GetActiveStates() => _channels.Select(o => o.Active).ToArray();

        public void InsertChannel(int index, double xOffset, double yOffset, bool active) => _channels.Insert(index, new ChannelPositionsInfo(xOffset, yOffset) { Active = active });

        public bool Verify(out string error)
        {
            error = null;
            if (string.IsNullOrEmpty(Name))
                error = "The channel configuration has no name.\n";
            if (ActiveChannelCount == 0)
                error += "The channel configuration has no active channels.\n";

            return string.IsNullOrEmpty(error);
        }

        public void RemoveRange(int start, int count) => _channels.RemoveRange(start, count);

        public void Add(IChannelPositionsInfo item) => _channels.Add(item);
        public void Clear() => _channels.Clear();
        public bool Contains(IChannelPositionsInfo item) => _channels.Contains(item);
        public void CopyTo(IChannelPositionsInfo[] array, int arrayIndex) => _channels.CopyTo(array, arrayIndex);
        public IEnumerator<IChannelPositionsInfo> GetEnumerator() => _channels.GetEnumerator();
        public int IndexOf(IChannelPositionsInfo item) => _channels.IndexOf(item);
        public void Insert(int index, IChannelPositionsInfo item) => _channels.Insert(index, item);
        public bool Remove(IChannelPositionsInfo item) => _channels.Remove(item);
        public void RemoveAt(int index) => _channels.RemoveAt(index);
        IEnumerator IEnumerable.GetEnumerator() => _channels.GetEnumerator();

        public override string ToString() => DisplayName;
    }

    /// <summary>
    /// Position of one channel relative to the array origin, in metres.
    /// </summary>
    [Serializable]
    public class ChannelPositionsInfo : IChannelPositionsInfo
    {
        public ChannelPositionsInfo(double x, double y)
        {
            XposRelative = x;
            YposRelative = y;
        }

        public bool Active { get; set; } = true;
        public string Name { get; set; }
        public double XposRelative { get; set; }
        public double YposRelative { get; set; }

        public bool EqualsTo(IChannelPositionsInfo obj2) => obj2 != null && obj2.Active == Active && obj2.XposRelative == XposRelative && obj2.YposRelative == YposRelative;
    }
}
