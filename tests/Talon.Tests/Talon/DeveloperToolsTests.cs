/*
 * Runs developer forms and key handlers on the test thread against a real receiver manager and the
 * RadarArray process. That process listens on a free loopback port and writes each command it
 * receives as a text line. The constructor starts it and builds its own project, Ethernet and
 * manager on the same port. Detect runs a scan to fill the project, and Pump keeps the Windows
 * Forms message loop turning until a condition holds. Most tests act on a form, wait for the
 * expected lines in _arrayLines and assert on them, and Dispose then closes the manager, the
 * server and the process in that order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using CommonControls;
using Microsoft.Extensions.DependencyInjection;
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
    /// Developer tools: the debug levels chosen with Ctrl+D, the array debug form of Ctrl+Alt+Z, the
    /// debug data collection of Ctrl+Alt+Q and the receiver type form of Ctrl+Alt+R, with the radar
    /// array stand-in (stubs/RadarArray) on loopback, whose receiver 301 is of another antenna type
    /// (80) than 300 and 302 (160).
    /// </summary>
    [Collection("Loopback receivers")]
    public class DeveloperToolsTests : IDisposable
    {
        private readonly int _port = DetectionTests.FreePort();
        private readonly Process _array;
        /// <summary>
        /// The process's output lines arrive on another thread while tests read them, so the queue
        /// is concurrent. It only grows, so tests take Count beforehand and look only at lines
        /// after it.
        /// </summary>
        private readonly ConcurrentQueue<string> _arrayLines = new ConcurrentQueue<string>();
        private readonly ILogger _logger = new Logger2();
        private readonly ProjectInfo _project;
        private readonly Ethernet _ethernet;
        private readonly ReceiverManager.ReceiverManager _manager;

        public DeveloperToolsTests()
        {
            _array = DetectionTests.StartRadarArray(_port, _arrayLines.Enqueue, "300,301:80,302");
            _project = new ProjectInfo(_logger, new ProjectFileDataHandler(_logger), new EventAggregator());
            _ethernet = new Ethernet(_logger) { Port = _port };
            _manager = new ReceiverManager.ReceiverManager(_ethernet, _project, null, new EventAggregator(), null, new ProjectSettingsForTests(), _logger);
        }

        public void Dispose()
        {
            _manager.CloseAsync().Wait(2000);
            _ethernet.StopServer();
            // The process's input is closed, and it gets 5 s to exit before it is killed, so no
            // process outlives the test.
            _array.StandardInput.Close();
            if (!_array.WaitForExit(5000))
                _array.Kill();
        }

        /// <summary>
        /// Polls done every 20 ms and calls DoEvents so forms, timers and handlers run on this
        /// thread. After 30 s it returns without failing, which is why callers assert on the state
        /// afterwards.
        /// </summary>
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
                // The level is found by the check box whose text is the enum name, with KeepAlve
                // spelled as it is there.
                form.Controls.Find("panelDebugSettings", true).Single().Controls.OfType<CheckBox>().Single(o => o.Text == nameof(DebugLoggingLevelsEnum.KeepAlve)).Checked = true;
                form.Controls.Find("simpleButtonClose", true).OfType<Button>().Single().PerformClick();

                // MainForm's Ctrl+D hands the chosen levels to the manager; its checks ask the logger.
                _manager.DebugLogLevel = (DebugLoggingLevelsEnum)form.LoggingOptions;
            }

            // Only KeepAlve was ticked, so the logger must allow that level and refuse Ethernet.
            Assert.True(_logger.ShallLog(DebugLoggingLevelsEnum.KeepAlve));
            Assert.False(_logger.ShallLog(DebugLoggingLevelsEnum.Ethernet));
        }

        private void Detect()
        {
            // The scan broadcasts, so it first waits until the process reports that it is
            // listening; an earlier broadcast would find no receiver.
            Pump(() => _arrayLines.Any(o => o.Contains("listening for broadcasts")));
            var scanDone = false;
            // The handler is subscribed before the scan starts so the final None cannot be missed,
            // and |= keeps the flag true once it has been seen.
            _manager.ScanningStateChangedEvent += (sender, state) => scanDone |= state == StateForScanningEnum.None;
            Assert.True(_manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false).IsSuccess);
            Pump(() => scanDone);
            // The process is started with three receivers, and the scan must find all of them.
            Assert.Equal(3, _project.Receivers.Count);
        }

        [Fact]
        public void CalibrationForm_SendsAChangedStackCount_ThenTheArrayDebugFormReadsEveryReceiversRegisters()
        {
            Detect();
            using (var form = new HFTestForm())
            {
                // As Ctrl+Alt+S opens it; it triggers a single trace when shown and after each change.
                _project.SetReceiverUseMode(ProjectInfo.ReceiverUseEnum.Normal);
                form.InitializeControl(_project, _manager);
                form.Show();
                var stacks = (global::CommonControls.UpDownWithTitleControl)form.Controls.Find("upDownWithTitle4", true).Single();
                Assert.Equal("Stacks", stacks.Title);
                // Changing the value is what sends the new stack count to the receivers.
                stacks.upDownNumericEdit1.Value = 8;
                // Waits until the array reports the new count, for at most Pump's 30 s.
                Pump(() => _arrayLines.Any(o => o.Contains("MEASURE_SETTINGS_STACKS [8]")));
            }

            Assert.Contains(_arrayLines, o => o.Contains("127.10.1.44") && o.Contains("MEASURE_SETTINGS_STACKS [8]"));
            Assert.Contains(_arrayLines, o => o.Contains("CONTROL_COMMANDS_TRIG_SINGLE_TRACE"));

            // Then Ctrl+Alt+Z: its initial read asks each receiver for five FPGA registers.
            var before = _arrayLines.Count;
            using (var form = new DebugArrayForm())
            {
                form.LoadData(_project, _manager);
                form.Show();
                // Three receivers with five registers each give 15 register reads, and only lines
                // after before are counted.
                Pump(() => _arrayLines.Skip(before).Count(o => o.Contains("SYSTEM_REGISTER_FPGA")) >= 15);
            }

            var reads = _arrayLines.Skip(before).Where(o => o.Contains("SYSTEM_REGISTER_FPGA")).ToList();
            // Exactly five reads per address shows that the reads reached every receiver and that
            // none was read twice.
            foreach (var address in new[] { "127.10.1.44", "127.10.1.45", "127.10.1.46" })
                Assert.Equal(5, reads.Count(o => o.Contains(address)));
        }

        [Fact]
        public void ArrayDebugForm_ClosedWithAutoUpdateOn_ReadsNoMoreRegisters()
        {
            Detect();
            // As Ctrl+Alt+Z shows it (ShowDialog, which does not dispose it): auto update ticked, closed.
            using (var form = new DebugArrayForm())
            using (var timer = new System.Windows.Forms.Timer { Interval = 500 })
            {
                form.LoadData(_project, _manager);
                var ticks = 0;
                // ShowDialog holds this thread in the dialog's own loop, so the form is driven
                // from timer ticks every 500 ms. The first tick turns auto update on, and the
                // fifth, about 2 s later, closes the form.
                timer.Tick += (s, e) =>
                {
                    if (++ticks == 1)
                        form.Controls.Find("checkEditAutoUpdate", true).OfType<CheckBox>().Single().Checked = true;
                    else if (ticks == 5)
                        form.Close();
                };
                timer.Start();
                form.ShowDialog();
                timer.Stop();

                int Reads() => _arrayLines.Count(o => o.Contains("SYSTEM_REGISTER_FPGA"));
                // Reads still in flight at the close get 1.5 s to arrive before the count is
                // taken, and the next 3 s must add none.
                var end = DateTime.Now.AddSeconds(1.5);
                Pump(() => DateTime.Now > end);
                var afterClose = Reads();
                end = DateTime.Now.AddSeconds(3);
                Pump(() => DateTime.Now > end);
                Assert.Equal(afterClose, Reads());
            }
        }

        [Fact]
        public void DebugDataCollection_WithNoFilesToCollect_ReportsThatNothingWasCollected()
        {
            // No log, GPS data, wheels or channel configurations.
            Assert.Equal("Debug data NOT collected. No files found to collect data for!", DebugDataCollectionMessage(folders => null));
        }

        [Fact]
        public void DebugDataCollection_LogFileThatCannotBeCopied_ReportsTheError()
        {
            // The program's log file held open by another program that shares it with no one.
            var message = DebugDataCollectionMessage(folders =>
            {
                // The log is placed at <folders>/<entry assembly name>/log files/log.txt, under
                // the fresh folders.
                var log = Path.Combine(folders, Assembly.GetEntryAssembly().GetName().Name, "log files", "log.txt");
                Directory.CreateDirectory(Path.GetDirectoryName(log));
                // FileShare.None makes every other open of the file fail while this stream lives,
                // until the using after the form disposes it.
                return new FileStream(log, FileMode.Create, FileAccess.ReadWrite, FileShare.None);
            });

            Assert.StartsWith("Debug data NOT collected. Error:", message);
        }

        /// <summary>
        /// The message of Ctrl+Alt+Q's form, run with empty application folders of its own that
        /// prepare fills first (what it returns is disposed after the form); the message is read and
        /// closed from the dialog's loop.
        /// </summary>
        private static string DebugDataCollectionMessage(Func<string, IDisposable> prepare)
        {
            // A fresh folder for each call, named with a Guid, so runs never share files. It is
            // deleted in finally together with everything prepare wrote.
            var folders = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "DeveloperToolsTests_" + Guid.NewGuid().ToString("N"))).FullName;
            // Both variables are saved, then pointed at the new folder, and restored in finally
            // even when the form throws.
            var (oldConfig, oldData) = (Environment.GetEnvironmentVariable("XDG_CONFIG_HOME"), Environment.GetEnvironmentVariable("XDG_DATA_HOME"));
            string message = null;
            var ticks = 0;
            try
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", folders);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folders);
                // prepare may return null, as the first collection test's lambda does, and a using
                // on null simply skips the dispose.
                using (prepare(folders))
                using (var form = new CollectDebugDataForm())
                using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    timer.Tick += (s, e) =>
                    {
                        // Any other visible open form is taken to be the message box that reports
                        // the outcome.
                        var box = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o != form);
                        // At 50 ms per tick, 600 ticks are about 30 s. If no box appears by then,
                        // the form is closed and message stays null, so the test fails instead of
                        // hanging.
                        if (box == null && ++ticks == 600)
                            form.Close();
                        if (box == null)
                            return;
                        timer.Stop();
                        // The box's text is read from its private msgbox_text field.
                        message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                        box.Close();
                        // The form's close is queued with BeginInvoke so it runs after this tick's
                        // handler has returned.
                        form.BeginInvoke((Action)form.Close);
                    };
                    timer.Start();
                    form.ShowDialog();
                }
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", oldData);
                Directory.Delete(folders, true);
            }

            return message;
        }

        [Fact]
        public void ReceiverTypeKey_OpensTheFormForTheOddReceiverAndStoresTheChosenId()
        {
            // The main window as the program builds it, in a container of its own (restored afterwards).
            var container = new ProgramContainer();
            var services = container.Services;
            try
            {
                var project = services.GetRequiredService<IProject>();
                using (var form = services.GetRequiredService<MainForm>())
                {
                    ((Ethernet)typeof(MainForm).GetField("_eth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Port = _port;
                    form.Show();
                    // Waits both for the array to listen and for a Connect control to show, and
                    // the click then starts the scan.
                    Pump(() => _arrayLines.Any(o => o.Contains("listening for broadcasts")) && WindowPump.All(form).OfType<ConnectControl>().Any(o => o.Visible));
                    ((Button)WindowPump.All(form).OfType<ConnectControl>().Single(o => o.Visible).Controls.Find("simpleButtonConnect", true).Single()).PerformClick();
                    var manager = (IReceiverManager)typeof(MainForm).GetField("_raptorManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    // Done when three receivers are listed, one of them with antenna ID 80, and
                    // the scan has ended.
                    Pump(() => project.ReceiverList.Count == 3 && project.ReceiverList.Any(o => o.AntennaID == 80) && manager.StateForScanning == StateForScanningEnum.None);

                    // Ctrl+Alt+R (the main window's KeyDown, as its KeyPreview raises it): each form shown
                    // is read and stored with its OK button from a timer running in the dialog's loop.
                    var shown = new List<string>();
                    // Only lines after this count are searched below, so only commands sent after
                    // the key press count.
                    var before = _arrayLines.Count;
                    using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
                    {
                        // The timer keeps ticking inside each modal SetReceiverIdForm's loop. Each
                        // tick records the shown form's label and presses OK, closing it so any
                        // next form can appear.
                        timer.Tick += (s, e) =>
                        {
                            var dialog = Application.OpenForms.OfType<SetReceiverIdForm>().FirstOrDefault(o => o.Visible);
                            if (dialog == null)
                                return;
                            shown.Add(dialog.Controls.Find("labelControlInfo", true).Single().Text);
                            ((Button)dialog.Controls.Find("simpleButtonOk", true).Single()).PerformClick();
                        };
                        timer.Start();
                        // OnKeyDown is protected, so it is invoked by reflection on the main
                        // window. The call returns only once every form it opened has been closed.
                        typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(Keys.Control | Keys.Alt | Keys.R) });
                    }

                    // Only receiver 301 (ID 80) differs from the others (160); it gets 160, stored to flash.
                    Assert.Single(shown);
                    Assert.StartsWith("Receiver 301 ", shown[0]);
                    // The flash save is waited for, because it can arrive after the ID is set.
                    Pump(() => _arrayLines.Skip(before).Any(o => o.Contains("127.10.1.45") && o.Contains("SYSTEM_SAVE_PARAMETERS_TO_FLASH")));
                    var sent = _arrayLines.Skip(before).Where(o => o.Contains("127.10.1.45")).ToList();
                    // Order matters: the save must come after the line that sets 160, so the
                    // search for it starts at set.
                    var set = sent.FindIndex(o => o.Contains("SYSTEM_ANTENNA_ID [160]"));
                    Assert.True(set >= 0, "the chosen ID did not reach receiver 301");
                    Assert.Contains(sent.Skip(set), o => o.Contains("SYSTEM_SAVE_PARAMETERS_TO_FLASH"));
                    form.Close();
                    // DoEvents lets the close be processed before the using disposes the form.
                    Application.DoEvents();
                }
            }
            finally
            {
                // The container is disposed in finally, even when an assertion has failed.
                container.Dispose();
            }
        }
    }
}
