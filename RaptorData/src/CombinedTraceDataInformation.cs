/*
 * Holds a trace range from StartTrace to EndTrace, one zero level shared by all channels and a
 * sample count, all filled in by the constructor.
 */
namespace RaptorData {
    public class CombinedTraceDataInformation {
        public uint StartTrace;
        public uint EndTrace;
        public ushort ZeroLevelForAllChannels;
        public ushort Samples;
        public CombinedTraceDataInformation(uint startTrace, uint endTrace,
            ushort zeroLevelForAllChannels, ushort samples) {
            this.StartTrace = startTrace;
            this.EndTrace = endTrace;
            this.ZeroLevelForAllChannels = zeroLevelForAllChannels;
            this.Samples = samples;
        }
    }
}
