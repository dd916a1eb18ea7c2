/*
 * Pairs a test mode with an array of uint parameters for that mode.
 */
namespace QuadaLor.Core
{
    public class TestModeInfo
    {
        public TestModeEnum TestMode;

        public uint[] Parameters;
    }
}
