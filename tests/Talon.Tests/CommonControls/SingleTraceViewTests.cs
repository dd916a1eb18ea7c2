/*
 * Drives a SingleTraceViewControl in Adjust mode through its mouse handlers and checks that a
 * vertical drag moves the channel's ZeroLevel by the number of samples dragged and marks the view
 * Dirty. The view is sized so that each sample spans four pixels below the header, so pixel
 * offsets turn straight into sample counts.
 */
using System.Drawing;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using CommonControls;
using QuadaLor.Core;
using RaptorData;
using Xunit;

namespace Talon.Tests.CommonControls
{
    /// <summary>
    /// Time zero in the single trace view: dragging the shown trace in FunctionEnum.Adjust moves
    /// the channel's zero level.
    /// </summary>
    public class SingleTraceViewTests
    {
        /// <summary>
        /// Calls Control's non-public handler of that name through reflection with a left-button
        /// event at x 50 and the given y, so the control's overrides run without a window message.
        /// </summary>
        private static void Mouse(Control control, string handler, int y)
            => typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(control, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 50, y, 0) });

        [Fact]
        public void AdjustDrag_MovesTimeZeroByTheDraggedSamples()
        {
            var receiver = new ReceiverInfo(new IPEndPoint(IPAddress.Loopback, 1365)) { Name = "R1" };
            var channel = new ChannelData("A", 16, receiver, new Logger2(), 64, 10) { ZeroLevel = 5 };
            receiver.SetChannelInfo(new IChannelData[] { channel }, 0);
            channel.LastReceivedTrace = new TraceData(16, 64);
            using var view = new SingleTraceViewControl { FunctionToEnable = SingleTraceViewControl.FunctionEnum.Adjust };
            int header = 2 * view.Font.Height + 4;
            // Four pixels per sample: 64 samples in 256 pixels below the header.
            view.Size = new Size(140, header + 256 + 4);
            view.SetChannelSource(receiver, 0, 0);
            view.FetchAndPrintTrace();

            // Press at sample 10 (header + 40 px), drag and release at sample 20 (header + 80 px):
            // ten samples, so ZeroLevel 5 is expected to become 15.
            Mouse(view, "OnMouseDown", header + 10 * 4);
            Mouse(view, "OnMouseMove", header + 20 * 4);
            Mouse(view, "OnMouseUp", header + 20 * 4);

            Assert.True(view.HasValidTrace);
            Assert.Equal(15, channel.ZeroLevel);
            Assert.True(view.Dirty);
        }
    }
}
