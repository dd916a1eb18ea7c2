using System;
using System.Collections.Generic;

namespace QuadaLor.Core
{
    /// <summary>
    /// Includes information about array (normal / precision) and channel info (positions etc.)
    /// </summary>
    public interface IChannelConfigurationForArray : IList<IChannelPositionsInfo>
    {
        /// <summary>
        /// Gets the total count of active channels in this antenna
        /// </summary>
        int ActiveChannelCount { get; }

        /// <summary>
        /// Gets or sets the ADC frequency for this antenna - can be same across the arrays (antennas) in the system
        /// </summary>
        long AdcFrequency { get; set; }

        /// <summary>
        /// Antenna type (this is the antenna frequency - centre frequency) 
        /// </summary>
        string AntennaType { get; }

        /// <summary>
        /// Placement of the array
        /// </summary>
        ArrayPlacementTypeEnum ArrayPlacementType { get; set; }

        /// <summary>
        /// Distance between adjacent channels
        /// </summary>
        double ChannelSeparation { get; set; }

        /// <summary>
        /// Settings global unique id for this antenna
        /// </summary>
        Guid Id { get; }

        /// <summary>
        /// Type of this array (normal or precision)
        /// </summary>
        ConfigurationTypeEnum ConfigurationType { get; }

        /// <summary>
        /// Gets the name of the configuration to display
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// Gets the channel position info by index (interface to make it read only)
        /// </summary>
        /// <param name="index">Index</param>
        IChannelPositionsInfo this[int index] { get; }

        /// <summary>
        /// Name of this configuration
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// How many receivers are there in this antenna?
        /// </summary>
        int ReceiverCount { get; set; }

        /// <summary>
        /// What receiver id is for this antenna
        /// </summary>
        uint ReceiverId { get; set; }

        /// <summary>
        ///  Count of the traces to collect per one trace (averaging taken into the system)
        /// </summary>
        uint Runs { get; set; }

        /// <summary>
        /// Distance between antenna boxes for this antenna.
        /// </summary>
        double RxTxSeparation { get; set; }

        /// <summary>
        /// Automatic calculation of width of the antenna
        /// </summary>
        double WidthBetweenOuterChannels { get; }

        /// <summary>
        /// Adds new channel into the array
        /// </summary>
        IChannelPositionsInfo AddNewChannel();

        /// <summary>
        /// Verifies that run and adc are according to defined specs for running the system.
        /// Will not work for mixed mode.
        /// </summary>
        /// <param name="runs">Runs (can be zero if not known - only adc checked)</param>
        /// <param name="adcFrequency">Adc frequency</param>
        /// <returns>True if both runs and adc are correct.</returns>
        bool AreRunsAndAdcFreqCorrect(uint runs, long adcFrequency);

        /// <summary>
        /// Adds new channel info (to make sure someone's else channel collection doesn't break when we clear it)
        /// </summary>
        /// <param name="channelIndex">Channel index</param>
        /// <param name="xOffset">Position along the array width relative to center</param>
        /// <param name="yOffset">Position along the array length (if > 0, then channel is in front of the array, if < 0 behind)</param>
        void AssignOffsetToChannel(int channelIndex, double xOffset, double yOffset);

        /// <summary>
        /// Compares this configuration with another one field by field, as opposed to the reference
        /// comparison Equals would give on an interface reference.
        /// </summary>
        bool EqualsTo(IChannelConfigurationForArray obj2);

        /// <summary>
        /// Generates new unique ID for this channel
        /// </summary>
        void GenerateNewId();

        /// <summary>
        /// Gets a list of active channels only (object is returned only to make it readonly)
        /// </summary>
        IChannelPositionsInfo GetActiveChannel(int index);

        /// <summary>
        /// Gets the activenes for all the channels
        /// </summary>
        bool[] GetActiveStates();

        /// <summary>
        /// Insert channel at a position
        /// </summary>
        /// <param name="index">Index</param>
        /// <param name="xOffset">X offset</param>
        /// <param name="yOffset">Y offset</param>
        /// <param name="active">Is this channel  active</param>
        void InsertChannel(int index, double xOffset, double yOffset, bool active);

        /// <summary>
        /// Verify settings is correct
        /// </summary>
        /// <param name="error">Error if not correct configuration (for User Interface)</param>
        bool Verify(out string error);

        /// <summary>
        /// Hides the list-style RemoveRange so callers holding this interface remove a block of
        /// channel entries through the configuration itself; start and count follow the usual list
        /// convention.
        /// </summary>
        new void RemoveRange(int start, int count);
    }
}
