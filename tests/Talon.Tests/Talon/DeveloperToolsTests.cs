using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Prism.Events;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using RaptorData;
using ReceiverManager;
using Talon.DialogBoxes;
using Talon.Tests.ReceiverManagerTests;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// Developer tools: the debug levels chosen with Ctrl+D and the array debug form of Ctrl+Alt+Z,
    /// with the receiver manager of the radar array stand-in (stubs/RadarArray) on loopback.
    /// </summary>
    [Collection("Loopback receivers")]
    public class DeveloperToolsTests : IDisposable
    {
        private readonly Process _array;
        private readonly ConcurrentQueue<string> _arrayLines = new ConcurrentQueue<string>();
        private readonly ILogger _logger = new Logger2();
        private readonly ProjectInfo _project;
        private readonly Ethernet _ethernet;
        private readonly ReceiverManager.ReceiverManager _manager;

        public DeveloperToolsTests()
        {
            var port = DetectionTests.FreePort();
            _array = DetectionTests.StartRadarArray(port, _arrayLines.Enqueue);
            _project = new ProjectInfo(_logger, new ProjectFileDataHandler(_logger), new EventAggregator());
            _ethernet = new Ethernet(_logger) { Port = port };
            _manager = new ReceiverManager.ReceiverManager(_ethernet, _project, null, new EventAggregator(), null, new ProjectSettingsForTests(), _logger);
        }

        public void Dispose()
        {
            _manager.CloseAsync().Wait(2000);
            _ethernet.StopServer();
            _array.StandardInput.Close();
            if (!_array.WaitForExit(5000))
                _array.Kill();
        }

        private static void Pump(Func<bool> done)
        {
            for (var deadline = DateTime.Now.AddSeconds(30); !done() && DateTime.Now < deadline; Thread.Sleep(20))
                Application.DoEvents();
        }

        [Fact]
        public void DebugSettings_ChosenLevelReachesTheReceiverManagersLogChecks()
        {
            using (var form = new DebugSettingsForm())
            {
                form.Show();
                form.Controls.Find("panelDebugSettings", true).Single().Controls.OfType<CheckBox>().Single(o => o.Text == nameof(DebugLoggingLevelsEnum.KeepAlve)).Checked = true;
                form.Controls.Find("simpleButtonClose", true).OfType<Button>().Single().PerformClick();

                // MainForm's Ctrl+D hands the chosen levels to the manager; its checks ask the logger.
                _manager.DebugLogLevel = (DebugLoggingLevelsEnum)form.LoggingOptions;
            }

            Assert.True(_logger.ShallLog(DebugLoggingLevelsEnum.KeepAlve));
            Assert.False(_logger.ShallLog(DebugLoggingLevelsEnum.Ethernet));
        }

        private void Detect()
        {
            Pump(() => _arrayLines.Any(o => o.Contains("listening for broadcasts")));
            var scanDone = false;
            _manager.ScanningStateChangedEvent += (sender, state) => scanDone |= state == StateForScanningEnum.None;
            Assert.True(_manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false).IsSuccess);
            Pump(() => scanDone);
            Assert.Equal(3, _project.Receivers.Count);
        }

        [Fact]
        public void DebugArrayForm_ReadsTheRegistersOfEveryDetectedReceiver()
        {
            Detect();

            var before = _arrayLines.Count;
            using (var form = new DebugArrayForm())
            {
                form.LoadData(_project, _manager);
                form.Show();
                Pump(() => _arrayLines.Skip(before).Count(o => o.Contains("SYSTEM_REGISTER_FPGA")) >= 15);
            }

            // Five register reads per receiver (Ctrl+Alt+Z's initial read).
            var reads = _arrayLines.Skip(before).Where(o => o.Contains("SYSTEM_REGISTER_FPGA")).ToList();
            foreach (var address in new[] { "127.10.1.44", "127.10.1.45", "127.10.1.46" })
                Assert.Equal(5, reads.Count(o => o.Contains(address)));
        }

        [Fact]
        public void CalibrationForm_SendsAChangedStackCountToTheReceiver()
        {
            Detect();
            using (var form = new HFTestForm())
            {
                // As Ctrl+Alt+S opens it.
                _project.SetReceiverUseMode(ProjectInfo.ReceiverUseEnum.Normal);
                form.InitializeControl(_project, _manager);
                form.Show();
                var stacks = (global::CommonControls.UpDownWithTitleControl)form.Controls.Find("upDownWithTitle4", true).Single();
                Assert.Equal("Stacks", stacks.Title);
                stacks.upDownNumericEdit1.Value = 8;
                Pump(() => _arrayLines.Any(o => o.Contains("MEASURE_SETTINGS_STACKS [8]")));
            }

            Assert.Contains(_arrayLines, o => o.Contains("127.10.1.44") && o.Contains("MEASURE_SETTINGS_STACKS [8]"));
        }

        [Fact]
        public void SetReceiverIdForm_SetsTheProposedTypeAndStoresIt()
        {
            Detect();
            var before = _arrayLines.Count;
            using (var form = new global::CommonControls.SetReceiverIdForm())
            {
                // As Ctrl+Alt+R loads it for a receiver of another type than the reference (80 here).
                form.LoadData(_project.ReceiverList.Last(), _manager, 80);
                form.Show();
                form.Controls.Find("simpleButtonOk", true).OfType<Button>().Single().PerformClick();
                Pump(() => _arrayLines.Skip(before).Any(o => o.Contains("127.10.1.46") && o.Contains("SYSTEM_SAVE_PARAMETERS_TO_FLASH")));
            }

            var sent = _arrayLines.Skip(before).Where(o => o.Contains("127.10.1.46")).ToList();
            Assert.Contains(sent, o => o.Contains("SYSTEM_ANTENNA_ID [80]"));
            Assert.Contains(sent, o => o.Contains("SYSTEM_SAVE_PARAMETERS_TO_FLASH"));
        }
    }
}
