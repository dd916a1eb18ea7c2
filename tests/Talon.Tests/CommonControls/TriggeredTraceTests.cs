/*
 * Starts the RadarArray process on a fixed loopback port and wires a ProjectInfo, an Ethernet link
 * and a ReceiverManager to it, one set per test; Dispose takes them down again. One test clicks
 * ConnectControl's private handler and pumps the message loop until the button reads "Connected
 * (3)". The other detects the receivers, builds their channel data, triggers a pulse on a
 * SingleTraceViewControl and polls until a first arrival shows. ScanDone must be called before a
 * scan starts, or its end could be missed.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;

namespace Talon.Tests.CommonControls
{
    using global::CommonControls;
    using global::Prism.Events;
    using global::QuadaLor.Core;
    using global::QuadaLor.Ethernet;
    using global::RaptorData;
    using global::ReceiverManager;
    using Talon.Tests.ReceiverManagerTests;

    /// <summary>
    /// The connect button and the single trace view with the receivers of the radar array
    /// stand-in (stubs/RadarArray, over loopback).
    /// </summary>
    [Collection("Loopback receivers")]
    public class TriggeredTraceTests : IDisposable
    {
        private const int Port = 21367;
        private readonly Process _array;
        private readonly ProjectInfo _project;
        private readonly Ethernet _ethernet;
        private readonly global::ReceiverManager.ReceiverManager _manager;

        public TriggeredTraceTests()
        {
            var listening = new ManualResetEventSlim();
            _array = DetectionTests.StartRadarArray(Port, line => { if (line.Contains("listening for broadcasts")) listening.Set(); });
            // Waits up to 20 s for the process to log that it is listening, so the scans below do
            // not broadcast before anything can answer.
            Assert.True(listening.Wait(20000), "the stand-in did not start");
            ILogger logger = new Logger2();
            _project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            _ethernet = new Ethernet(logger) { Port = Port };
            _manager = new global::ReceiverManager.ReceiverManager(_ethernet, _project, null, new EventAggregator(), null, new ProjectSettingsForTests(), logger);
        }

        public void Dispose()
        {
            // Shuts down in order: stop detection and clear the receivers, close the manager, stop
            // the server, then close the process's standard input, which it was started to watch;
            // the process is killed if it has not exited after 5 s.
            _manager.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
            _manager.CloseAsync().Wait(2000);
            _ethernet.StopServer();
            _array.StandardInput.Close();
            if (!_array.WaitForExit(5000))
                _array.Kill();
        }

        /// <summary>
        /// Returns an event that is set once the manager reports StateForScanningEnum.None, meaning
        /// the scan has ended.
        /// </summary>
        private ManualResetEventSlim ScanDone()
        {
            var scanDone = new ManualResetEventSlim();
            _manager.ScanningStateChangedEvent += (sender, state) =>
            {
                if (state == StateForScanningEnum.None)
                    scanDone.Set();
            };
            return scanDone;
        }

        [Fact]
        public void ConnectButton_FindsTheArrayAndShowsItConnected()
        {
            using var connect = new ConnectControl();
            Assert.NotEqual(IntPtr.Zero, connect.Handle); // scan events reach the button through BeginInvoke
            connect.LoadData(_project, _manager);
            // Reads a private instance field of the control by name through reflection and casts
            // it to T.
            T Field<T>(string name) => (T)typeof(ConnectControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect);
            var scanDone = ScanDone();

            // Invokes the private click handler directly, as a button press would, with the
            // control as sender.
            typeof(ConnectControl).GetMethod("SimpleButtonConnect_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(connect, new object[] { connect, EventArgs.Empty });

            Assert.True(scanDone.Wait(30000), "scan did not end");
            // The project's receiver list and array status follow the scan's end.
            for (int i = 0; i < 50 && Field<string>("buttonText") != "Connected (3)"; i++)
            {
                // DoEvents runs the queued BeginInvoke calls on this thread; the loop checks up to
                // 50 times at 100 ms, about 5 s.
                System.Windows.Forms.Application.DoEvents();
                Thread.Sleep(100);
            }
            Assert.Equal("Connected (3)", Field<string>("buttonText"));
            Assert.Equal(Constants.ColorOk, Field<global::DevExpress.XtraEditors.SimpleButton>("simpleButtonConnect").Appearance.BackColor);
        }

        [Fact]
        public void TriggeredTrace_IsShownWithItsFirstArrival()
        {
            var scanDone = ScanDone();
            Assert.True(_manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false).IsSuccess);
            Assert.True(scanDone.Wait(30000), "scan did not end");
            // Builds channel data for the detected receivers before the view is pointed at the
            // first receiver's channel.
            _project.CreateOrUpdateChannelDataForReceivers(false);

            using var view = new SingleTraceViewControl { MeasurePeakAutomatically = true, Threshold = 10000 };
            view.InitializeControl(_project, _manager);
            view.SetChannelSource(_manager.ReceiverList.First(), 0, 0);
            view.TriggerPulse();
            // Polls up to 50 × 100 ms; a FirstArrivalSample of 0 is taken to mean no first arrival
            // yet.
            for (int i = 0; i < 50 && view.FirstArrivalSample == 0; i++)
                Thread.Sleep(100);

            Assert.Null(view.MessageText);
            Assert.True(view.FirstArrivalSample > 0, "no trace with a first arrival shown");
        }
    }
}
