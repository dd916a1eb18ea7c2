/*
 * Holds shared frame settings: setting FramesPerTrace rebuilds ReceivedFrameMask so that one low
 * bit is set for each frame.
 */
namespace RaptorData
{
    public static class ReceiverInfoListStatus
    {
        private static ushort _receivedFrameMask;

        private static ushort _framesPerTrace;

        public static ushort FramesPerTrace
        {
            get => _framesPerTrace;
            set
            {
                // Setting the same value again skips the rebuild.
                if (_framesPerTrace != value)
                {
                    _framesPerTrace = value;
                    _receivedFrameMask = 0;
                    // Shifting in a 1 per frame gives 2^n − 1, so 3 frames give 0b111 = 7 and 0
                    // frames give 0; from 16 frames up the ushort stays at 0xFFFF.
                    for (int f = 0; f < _framesPerTrace; ++f)
                    {
                        _receivedFrameMask = (ushort)(ReceivedFrameMask << 1);
                        _receivedFrameMask += 1;
                    }
                }
            }
        }

        public static ushort ReceivedFrameMask { get => _receivedFrameMask; }
    }
}
