namespace QuadaLor.Core
{
    /// <summary>
    /// Name, activeness and relative position of a single channel within an array.
    /// </summary>
    public interface IChannelPositionsInfo
    {
        bool Active { get; set; }

        string Name { get; set; }

        /// <summary>
        /// In a normal antenna, relative distance along antenna width.
        /// Zero is in the center of the antenna width.
        /// In a single receiver, this is allways zero.
        /// </summary>
        double XposRelative { get; set; }

        /// <summary>
        /// Relative distance along the antenna length.
        /// If value is zero, channel is in the position of the antenna RX.
        /// If channel is in front of the RX connection, value is positive, if behind, then negative
        /// </summary>
        /// <value>Y position</value>
        double YposRelative { get; set; }

        /// <summary>
        /// Value comparison of name, activeness and positions with another channel entry.
        /// </summary>
        bool EqualsTo(IChannelPositionsInfo obj2);
    }
}
