using System.Collections.Generic;
using QuadaLor.Core;
using RaptorData;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// Contrast and time-gain levels: the gain-and-contrast filter the level sliders set, and the
    /// palette that turns the filtered samples into grey levels.
    /// </summary>
    public class LevelAdjustmentTests
    {
        private static TraceData Trace(int samples, short value)
        {
            var trace = new TraceData(16, samples) { TraceNumber = 1 };
            for (int i = 0; i < samples; i++)
                trace.Samples16[i] = value;
            return trace;
        }

        [Fact]
        public void GainSliders_AmplifyLaterSamplesMore_ClampAtTheSampleRange_LeaveTheTraceAsIs()
        {
            var filter = new GainAndContrastFilter(8, 16, 1000000000);
            var trace = Trace(8, 1000);

            filter.SetGainAndContrastValues(0, 0, 0);
            var neutral = filter.ApplyFilter(new List<ITraceData> { trace }, 0, 0)[0].Samples16Array.ToArray();
            Assert.All(neutral, s => Assert.Equal(1000, s));

            // Exponential slider at full: the mask grows to 32768^2 over the trace.
            filter.SetGainAndContrastValues(0, 255, 0);
            var gained = filter.ApplyFilter(new List<ITraceData> { trace }, 0, 0)[0].Samples16Array.ToArray();
            Assert.Equal(1000, gained[0]);
            Assert.InRange(gained[1], 13000, 14000);
            Assert.Equal(short.MaxValue, gained[7]);
            Assert.All(trace.Samples16, s => Assert.Equal(1000, s));

            // A mask made for another sample count filters nothing.
            Assert.Null(filter.ApplyFilter(new List<ITraceData> { Trace(16, 1000) }, 0, 0));
        }

        [Fact]
        public void GainSliders_StillApplyAfterTheSampleCountChanges()
        {
            var filter = new GainAndContrastFilter(8, 16, 1000000000);
            filter.SetGainAndContrastValues(0, 255, 0);

            // A longer time window: the view reloads and passes the new sample count on.
            filter.UpdateFilterSettings(16, 1000000000);
            var gained = filter.ApplyFilter(new List<ITraceData> { Trace(16, 1000) }, 0, 0)[0].Samples16Array.ToArray();
            Assert.Equal(1000, gained[0]);
            Assert.Equal(short.MaxValue, gained[15]);
        }

        [Fact]
        public void Palette_MapsZeroToMidGrey_AndContrastStretchesAroundIt()
        {
            var maxContrast = Palette.MaxContrast;
            try
            {
                Palette.MaxContrast = 200;
                var palette = new Palette();
                Assert.Equal(127, palette.ApplyPalette((short)0).R);
                Assert.Equal(191, palette.ApplyPalette((short)16384).G);

                // 200 / log2(256) = 25 doubles the slope around 127.5.
                palette.Contrast = 25;
                Assert.Equal(126, palette.ApplyPalette((short)0).B);
                Assert.Equal(254, palette.ApplyPalette((short)16384).R);
                Assert.Equal(0, palette.ApplyPalette((short)-16384).R);
                Assert.Equal(255, palette.ApplyPalette(int.MaxValue).R);
            }
            finally
            {
                Palette.MaxContrast = maxContrast;
            }
        }
    }
}
