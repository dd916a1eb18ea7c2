using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace Talon.Tests.App
{
    using global::Prism.Events;
    using global::QuadaLor.Core;
    using global::QuadaLor.Ethernet;
    using global::ReceiverManager;
    using global::RaptorData;
    using Talon.DialogBoxes;
    using Talon.Tests.ReceiverManagerTests;

    /// <summary>
    /// Wheel calibration over a measured distance (the wheel settings page's "Measured distance")
    /// with the wheel ticks of the RadarArray stand-in's master receiver.
    /// </summary>
    [Collection("Loopback receivers")]
    public class WheelCalibrationTests
    {
        [Fact]
        public void MeasuredDistance_CalibratesTheWheelFromTheMastersTicks()
        {
            var port = DetectionTests.FreePort();
            var listening = new ManualResetEventSlim();
            var array = DetectionTests.StartRadarArray(port, line => { if (line.Contains("listening for broadcasts")) listening.Set(); });
            // The form and its controls read Program.ServiceProvider, and Shared builds it only
            // when nothing has set it yet.
            ProgramContainer.Shared();
            ILogger logger = new Logger2();
            var project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            var ethernet = new Ethernet(logger) { Port = port };
            var manager = new global::ReceiverManager.ReceiverManager(ethernet, project, null, new EventAggregator(), null, new ProjectSettingsForTests(), logger);
            try
            {
                Assert.True(listening.Wait(20000), "the stand-in did not start");
                var scanDone = new ManualResetEventSlim();
                // The handler is attached before the scan starts, so a quick return to None is
                // still caught.
                manager.ScanningStateChangedEvent += (s, state) => { if (state == StateForScanningEnum.None) scanDone.Set(); };
                Assert.True(manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false).IsSuccess);
                Assert.True(scanDone.Wait(30000), "scan did not end");

                var wheel = new WheelInfo { Name = "Wheel" };
                using (var form = new WheelCalibrationForm(project, manager, wheel, WheelCalibrationForm.ModeEnum.CalibrationWithManualDistance, 0))
                {
                    form.Show();
                    var ticks = form.Controls.Find("labelControlTicksValue", true)[0];
                    // The cart of the stand-in is pushed all the time: wait until the ticks moved on.
                    string first = null;
                    // The first value that parses as a number is kept, and the loop runs until the
                    // label shows another value or 20 s pass, whichever comes first.
                    for (var end = DateTime.Now.AddSeconds(20); (first == null || ticks.Text == first) && DateTime.Now < end; Thread.Sleep(50))
                    {
                        Application.DoEvents();
                        if (first == null && int.TryParse(ticks.Text, out _)) first = ticks.Text;
                    }
                    ((DevExpress.XtraEditors.SpinEdit)form.Controls.Find("spinEditDistance", true)[0]).Value = 2;
                    Application.DoEvents();
                    ((Button)form.Controls.Find("buttonOk", true)[0]).PerformClick();

                    Assert.True(wheel.Calibration > 0, "no calibration from the wheel ticks");
                    // With 500 ticks shown, the expected calibration is 500 / 2.0 = 250.
                    Assert.Equal(int.Parse(ticks.Text) / 2.0, wheel.Calibration, 0);
                }
            }
            finally
            {
                manager.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
                manager.CloseAsync().Wait(2000);
                ethernet.StopServer();
                // The process gets up to 5 s to exit after its input closes and is killed only if
                // it is still running then.
                array.StandardInput.Close();
                if (!array.WaitForExit(5000))
                    array.Kill();
            }
        }
    }
}
