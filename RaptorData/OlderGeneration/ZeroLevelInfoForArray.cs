using System.Collections.Generic;

namespace RaptorData
{
    // This is a class that can be used to keep information about the zero level both during record and playback mode.
    // We use a zero level for each channel but we can also check if the receiver serial numbers have changed. This
    // is used to be able to know if zero levels files shall be reloaded when switching between different swaths
    // etc.
    public class ZeroLevelInfoForArray
    {
        public List<ZeroLevelInfo> ZeroLevels = new List<ZeroLevelInfo>();

        /// <summary>
        /// Channels beyond the list return 0 rather than throwing; a negative index still throws.
        /// </summary>
        public ushort GetZeroLevel(int channelIndex)
        {
            if (ZeroLevels.Count > channelIndex)
                return ZeroLevels[channelIndex].ZeroLevel;
            return 0;
        }

        public void SetZeroLevel(int channelIndex, ushort zeroLevel)
        {
            // The list grows with zero-level placeholders up to the channel index, so setting
            // channel 3 on an empty list creates entries 0 to 3.
            while (ZeroLevels.Count < channelIndex + 1)
                ZeroLevels.Add(new ZeroLevelInfo() { ZeroLevel = 0 });
            ZeroLevels[channelIndex].ZeroLevel = zeroLevel;
        }
    }

    // Zero Level info
    public class ZeroLevelInfo
    {
        public ushort ZeroLevel;
        /// <summary>
        /// The serial number is not touched by SetZeroLevel, so padded entries keep 0.
        /// </summary>
        public long ReceiverSerialNumber;
    }
}
