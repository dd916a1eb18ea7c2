/*
 * Keeps one zero level array per receiver, keyed by serial number. It can copy the stored levels
 * into that receiver's channel data. The store call must come before the apply call for a serial;
 * otherwise applying does nothing.
 */
using System.Collections.Generic;

namespace QuadaLor.Core
{
    public class ZeroLevelInfo
    {
        Dictionary<string, ushort[]> _zeroLevelPerReceiver = new Dictionary<string, ushort[]>();

        /// <summary>
        /// A repeated serial replaces the earlier array. The caller's array reference itself is
        /// kept, so later changes to it show up when applying. A null serial makes the dictionary
        /// throw.
        /// </summary>
        public void StoreZeroLevelForReceiver(string receiverSerial, ushort[] zeroLevelPerChannel)
        {
            if (!_zeroLevelPerReceiver.ContainsKey(receiverSerial))
            {
                _zeroLevelPerReceiver.Add(receiverSerial, zeroLevelPerChannel);
            }
            else
            {
                _zeroLevelPerReceiver[receiverSerial] = zeroLevelPerChannel;
            }
        }

        public void ApplyZeroLevelToReceiver(IReceiverInfo receiver)
        {
            if (_zeroLevelPerReceiver.ContainsKey(receiver.SerialNumber))
            {
                var channelDataArray = receiver.GetChannelData();

                // Only indexes present in both arrays are written. For example, with 4 channels
                // and 2 stored levels, channels 0 and 1 change and channels 2 and 3 keep their
                // values.
                for (int i = 0; i < channelDataArray.Length; i++)
                {
                    if (_zeroLevelPerReceiver[receiver.SerialNumber].Length > i)
                    {
                        channelDataArray[i].ZeroLevel = _zeroLevelPerReceiver[receiver.SerialNumber][i];
                    }
                }
            }
        }

        public bool ContainsReceiver(string serial)
        {
            return _zeroLevelPerReceiver.ContainsKey(serial);
        }
    }
}
