/*
 * Drives the trace view through the real main window, and through TraceDialog and
 * FirstArrivalAdjustmentControl directly. The first test starts the RadarArray process on a free
 * loopback port, points the main window's Ethernet link at it and connects from the start screen.
 * It then opens the modal trace dialog and reads and drags a trace view from a WinForms timer that
 * ticks inside the dialog's own message loop. The other two tests call private event handlers by
 * reflection: one checks which receivers the adjustment control gets when a trace is selected, the
 * other that a held adjustment button stops stepping once released.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    using global::CommonControls;
    using global::QuadaLor.Core;
    using global::QuadaLor.Ethernet;
    using global::ReceiverManager;
    using Talon.Controls;
    using Talon.DialogBoxes;
    using Talon.Tests.ReceiverManagerTests;

    /// <summary>
    /// The trace view from the start screen, with the receivers of the RadarArray stand-in
    /// (stubs/RadarArray, over loopback) connected by the start screen's connect button.
    /// </summary>
    [Collection("Loopback receivers")]
    public class TraceViewTests
    {
        [Fact]
        public void TraceViewButton_WithConnectedArray_OpensTheTraceDialogWithTheReceiversTraces_CancelUndoesADrag()
        {
            var port = DetectionTests.FreePort();
            var listening = new ManualResetEventSlim();
            // The output callback sets listening once the process prints that it listens for
            // broadcasts; the wait below allows it 20 seconds before the test fails.
            var array = DetectionTests.StartRadarArray(port, line => { if (line.Contains("listening for broadcasts")) listening.Set(); });

            // The program's own container; the main window's link to the array on the stand-in's port.
            var container = new ProgramContainer();
            // Until it is disposed in finally, this container is Program.ServiceProvider, so the
            // main window and its controls resolve their services from it.
            var services = container.Services;
            try
            {
                Assert.True(listening.Wait(20000), "the stand-in did not start");
                using (var form = services.GetRequiredService<MainForm>())
                {
                    ((Ethernet)typeof(MainForm).GetField("_eth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Port = port;
                    // The port goes into the private _eth field before Show, so the connection
                    // made from the start screen reaches the RadarArray process on this test's
                    // port.
                    form.Show();
                    // Pump gives up after 60 seconds; Single then throws unless exactly one start
                    // screen is visible.
                    Pump(() => All(form).OfType<NewOrContinueProjectControl>().Any(o => o.Visible));
                    var startScreen = All(form).OfType<NewOrContinueProjectControl>().Single(o => o.Visible);
                    var traceViewButton = All(startScreen).OfType<TraceViewButtonControl>().Single();

                    ((Button)All(startScreen).OfType<ConnectControl>().Single().Controls.Find("simpleButtonConnect", true).Single()).PerformClick();
                    // Pump returns after 60 seconds either way, so the assertion below is what
                    // reports a button that never became enabled.
                    Pump(() => traceViewButton.Enabled);
                    Assert.True(traceViewButton.Enabled, "the trace view button stays disabled with the array connected");

                    // The dialog is modal: it is looked at from a timer running in its message loop. Receiver
                    // 300's first time zero line is dragged down, then the dialog is cancelled.
                    var shown = new List<(string Serial, bool HasTrace, ITraceData Trace)>();
                    IChannelData dragged = null;
                    ushort zeroLevel = 0, draggedZeroLevel = 0;
                    // ShowDialog below blocks in the dialog's message loop, so a timer on this
                    // thread is how the test inspects and drives the dialog while it is open.
                    var timer = new System.Windows.Forms.Timer { Interval = 50 };
                    var deadline = DateTime.Now.AddSeconds(60);
                    timer.Tick += (s, e) =>
                    {
                        // Ticks before the dialog is shown find no TraceDialog and do nothing.
                        var dialog = Application.OpenForms.OfType<TraceDialog>().SingleOrDefault();
                        if (dialog == null)
                            return;
                        var views = All(dialog).OfType<SingleTraceViewControl>().ToList();
                        // Waits for six views (two per receiver for 300, 301 and 302, as the
                        // serial assertion expects) all holding a valid trace; past the deadline
                        // it goes on anyway, so the assertions report what was shown and the
                        // dialog still gets closed.
                        if ((views.Count == 6 && views.All(o => o.HasValidTrace)) || DateTime.Now > deadline)
                        {
                            // Stopped first so no later tick repeats the drag and Cancel while the
                            // handlers below run.
                            timer.Stop();
                            shown.AddRange(views.Select(o => (o.Receiver.SerialNumber, o.HasValidTrace, o.Channel.LastReceivedTrace)));
                            var view = views.First(o => o.Receiver.SerialNumber == "300");
                            (dragged, zeroLevel) = (view.Channel, view.Channel.ZeroLevel);
                            // Simulated drag through Control's protected handlers at mid-width:
                            // down at a third of the height, moved and released at half; on a
                            // 300-pixel view that is y = 100, then y = 150.
                            foreach (var (handler, y) in new[] { ("OnMouseDown", view.Height / 3), ("OnMouseMove", view.Height / 2), ("OnMouseUp", view.Height / 2) })
                                typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(view, new object[] { new MouseEventArgs(MouseButtons.Left, 1, view.Width / 2, y, 0) });
                            // Read before Cancel, which is expected to give back the level
                            // captured above.
                            draggedZeroLevel = dragged.ZeroLevel;
                            ((Button)dialog.Controls.Find("simpleButtonCancel", true).Single()).PerformClick();
                        }
                    };
                    timer.Start();
                    ((Button)traceViewButton.Controls.Find("simpleButtonTraceView", true).Single()).PerformClick();
                    // PerformClick returns only once the modal dialog has closed, here by the
                    // timer's Cancel click.
                    timer.Dispose();

                    // One view per channel of each receiver, each showing the receiver's samples (not
                    // shifted by half the 16-bit range: most lie near the zero line).
                    Assert.Equal(new[] { "300", "300", "301", "301", "302", "302" }, shown.Select(o => o.Serial).OrderBy(o => o));
                    Assert.All(shown, o => Assert.True(o.HasTrace, $"no trace shown for {o.Serial}"));
                    // Takes each trace's median absolute sample (sorted, element NumberOfSamples /
                    // 2, e.g. the 501st of 1000) and requires it to be at most 8192.
                    Assert.All(shown.Select(o => o.Trace), o => Assert.InRange(Enumerable.Range(0, o.NumberOfSamples).Select(i => Math.Abs(o[i])).OrderBy(v => v).ElementAt(o.NumberOfSamples / 2), 0, 8192));
                    // The drag moved the channel's time zero; Cancel gave it back the one it had.
                    Assert.True(draggedZeroLevel > zeroLevel, $"the drag did not move time zero ({zeroLevel} -> {draggedZeroLevel})");
                    // Cancel must return the channel to the ZeroLevel read before the drag.
                    Assert.Equal(zeroLevel, dragged.ZeroLevel);

                    // DoEvents lets the close finish before the container is disposed in finally.
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                container.Dispose();
                // The process's standard input is closed first; it is killed only if it has not
                // exited within 5 seconds.
                array.StandardInput.Close();
                if (!array.WaitForExit(5000))
                    array.Kill();
            }
        }

        [Fact]
        public void TraceSelected_WithAllChannelsChecked_AdjustsThatTracesReceiver()
        {
            // A unique temporary folder for the project, deleted with all it holds in finally.
            var directory = Path.Combine(Path.GetTempPath(), "TraceViewTests_" + Guid.NewGuid().ToString("N"));
            try
            {
                var project = Talon.Tests.RaptorData.ProjectTests.NewProjectWithOneReceiver(directory, o => { });
                using (var dialog = new TraceDialog())
                {
                    // All channels is checked when the dialog opens; the receiver's trace view is then selected.
                    dialog.InitializeControl(project);
                    // The view is built here rather than taken from the dialog and bound to the
                    // project's first receiver.
                    var view = new SingleTraceViewControl();
                    view.SetChannelSource(project.ReceiverList[0], 0, 0);
                    // Calls the private selection handler with the view as its second argument, as
                    // the trace view control would; with All channels checked the adjustment
                    // control must then hold exactly that view's receiver.
                    typeof(TraceDialog).GetMethod("TraceViewControl1_SelectedTraceViewChanged", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(dialog, new object[] { null, view });

                    var adjustment = All(dialog).OfType<FirstArrivalAdjustmentControl>().Single();
                    Assert.Equal(new[] { project.ReceiverList[0] }, adjustment.Receivers);
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }

        [Fact]
        public void FirstArrivalButton_ReleasedWhileAHeldStepIsSent_SendsNoMoreSteps()
        {
            // A receiver made from a loopback endpoint, the only receiver the control adjusts.
            var receiver = global::RaptorData.ProjectInfo.CreateReceiver(new System.Net.IPEndPoint(System.Net.IPAddress.Loopback, 1365));
            using (var control = new FirstArrivalAdjustmentControl { Receivers = new List<IReceiverInfo> { receiver } })
            {
                var button = control.Controls.Find("simpleButtonDecreaseSmall", true).Single();
                // Invokes a private handler of the control by name, with the button as sender, as
                // its events would.
                void Handler(string name, EventArgs e) => typeof(FirstArrivalAdjustmentControl).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { button, e });
                var steps = 0;
                // The button is released while the first step of the hold is being sent.
                control.PropertyChanged += (s, e) =>
                {
                    // Interlocked keeps the count exact if PropertyChanged comes from another
                    // thread; only the first raise triggers the release, from inside the step
                    // being sent.
                    if (Interlocked.Increment(ref steps) == 1)
                        Handler("SimpleButtonSignalPosition_MouseUp", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                };
                // Load runs first, as it would before any mouse event.
                Handler("FirstArrivalAdjustmentControl_Load", EventArgs.Empty);
                Handler("SimpleButtonSignalPosition_MouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
                // The one-second hold leaves time for further steps to be sent if the release did
                // not stop them; steps must still be 1 afterwards.
                Thread.Sleep(1000);
                // Leaving the button after the release must not add steps either.
                Handler("SimpleButtonSignalPosition_MouseLeave", EventArgs.Empty);

                Assert.Equal(1, steps);
            }
        }
    }
}
