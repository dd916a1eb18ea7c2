/*
 * Plain holder for a distance, a trace count and distance per trace.
 */
namespace RaptorData
{
    public class DistanceInfo
    {
        public double Distance;
        public uint Traces;
        public double DistancePerTrace;
    }
}
