using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Windows.Forms;
using QuadaLor.Core;
using RaptorData;
using Talon.Controls;
using Talon.Tests.RaptorData;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// The radargram view: the channel view, built as the main window builds it, draws the traces of
    /// the project's first channel, one column per trace, and redraws them at new contrast and
    /// time-gain levels.
    /// </summary>
    public class RadargramTests : IDisposable
    {
        private readonly string _root = Path.Combine(Path.GetTempPath(), "RadargramTests_" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(_root))
                Directory.Delete(_root, true);
        }

        /// <summary>
        /// A measuring project with one two-channel receiver; traces 1-10 are flat, 11-20 alternate
        /// between strong positive and negative samples.
        /// </summary>
        private ProjectInfo ProjectWithTraces()
        {
            var project = ProjectTests.NewProjectWithOneReceiver(_root, o => o.TriggerSourceType = TriggerSourceEnum.Time);
            Assert.True(project.PrepareForMeasure(100, false, false, false, out var error), error);
            project.MeasureStarted();
            foreach (var n in Enumerable.Range(1, 20))
            {
                var trace = new TraceData(16, project.Samples) { TraceNumber = (uint)n };
                for (int i = 0; i < trace.Samples16.Length; i++)
                    trace.Samples16[i] = (short)(n <= 10 ? 0 : (i % 2 == 0 ? 20000 : -20000));
                project.GetChannelDataInternal(0).AddTrace(trace);
            }
            project.MeasureStopped();
            return project;
        }

        [Fact]
        public void ChannelView_DrawsEachTraceOfTheChannel()
        {
            var project = ProjectWithTraces();
            var view = new ChannelViewControl(1) { Dock = DockStyle.Fill };
            view.InitializeControl(project);
            view.AddFilter(new GainAndContrastFilter(project.Samples, project.BitMode, project.SamplingFrequencyFromFirstChannel));
            using (var form = new Form { ClientSize = new Size(400, 300) })
            {
                form.Controls.Add(view);
                form.Show();
                Application.DoEvents();
                view.RefreshView(ChannelViewControl.RefreshEnum.ReloadRadarData);
                Application.DoEvents();
                view.LoadTraceDataFromProject();

                var radargram = view.RadargramForFirstShownChannel;
                Assert.Equal(20u, radargram.TraceCountReceived);
                using (var bitmap = new Bitmap(radargram.Width, radargram.Height))
                {
                    radargram.DrawToBitmap(bitmap, new Rectangle(Point.Empty, radargram.Size));
                    // Below the axis strip: column 2 holds trace 3 (flat), column 15 trace 16.
                    int top = radargram.Height - project.Samples;
                    Assert.Equal(bitmap.GetPixel(2, top + 10), bitmap.GetPixel(2, top + 11));
                    Assert.NotEqual(bitmap.GetPixel(15, top + 10), bitmap.GetPixel(15, top + 11));
                    Assert.NotEqual(bitmap.GetPixel(2, top + 10), bitmap.GetPixel(15, top + 10));
                }
            }
        }

        /// <summary>
        /// The grey levels of one column (trace) of the drawn radargram, one per sample.
        /// </summary>
        private static int[] Column(RadarDataViewControl radargram, int x, int samples)
        {
            using (var bitmap = new Bitmap(radargram.Width, radargram.Height))
            {
                radargram.DrawToBitmap(bitmap, new Rectangle(Point.Empty, radargram.Size));
                int top = radargram.Height - samples;
                return Enumerable.Range(0, samples).Select(y => (int)bitmap.GetPixel(x, top + y).R).ToArray();
            }
        }

        [Fact]
        public void ChannelView_RedrawsTheStoredTracesAtTheContrastAndTimeGainLevels()
        {
            var project = ProjectWithTraces();
            var view = new ChannelViewControl(1) { Dock = DockStyle.Fill };
            view.InitializeControl(project);
            // The filters the main window gives its channel view.
            view.AddFilter(new DcFilter());
            view.AddFilter(new GainAndContrastFilter(project.Samples, project.BitMode, project.SamplingFrequencyFromFirstChannel));
            view.AddFilter(new TimeGainExponentialFilter(project.Samples, project.SamplingFrequencyFromFirstChannel, 100));
            using (var form = new Form { ClientSize = new Size(400, 300) })
            {
                form.Controls.Add(view);
                form.Show();
                Application.DoEvents();
                view.RefreshView(ChannelViewControl.RefreshEnum.ReloadRadarData);
                Application.DoEvents();
                view.LoadTraceDataFromProject();
                var radargram = view.RadargramForFirstShownChannel;

                // The levels as the side panel's sliders hand them on (MainForm.LevelsChanged).
                view.ApplyTimeGainLinear(0);
                view.ApplyTimeGainExponential(0);
                view.ApplyContrast(0);
                var plain = Column(radargram, 15, project.Samples);
                view.ApplyContrast(100);
                var contrast = Column(radargram, 15, project.Samples);
                view.ApplyContrast(0);
                view.ApplyTimeGainExponential(100);
                var gained = Column(radargram, 15, project.Samples);

                // Trace 16 (samples of +-20000): contrast drives its greys further from mid-grey.
                Assert.True(Math.Abs(contrast[10] - 127) > Math.Abs(plain[10] - 127), $"{plain[10]} -> {contrast[10]}");
                // Time gain leaves the first sample and raises the later ones.
                Assert.Equal(plain[0], gained[0]);
                Assert.True(Math.Abs(gained[60] - 127) > Math.Abs(plain[60] - 127), $"{plain[60]} -> {gained[60]}");
            }
        }
    }
}
