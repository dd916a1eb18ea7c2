/*
 * Pairs timing fields with an Answer decoded from a command payload; only the Answer is set here,
 * and the timing fields stay zero until callers assign them.
 */
using QuadaLor.Core;

namespace ReceiverManager
{
    public class AdditionalData
    {
        public uint WheelPosition;
        public uint GpsWeekNr;
        public uint GpsTimeWithinCurrentWeekInMS;
        public uint TimeWithinOneSecondInTicks;
        public uint TicksPerSecond;

        public Answer Command;

        public AdditionalData(uint commandId, byte[] commandData, int index)
        {
            Command = new Answer(commandId, commandData, index);
        }
    }
}
