/*
 * Runs the main window and the receiver manager against a RadarArray process started for each test
 * on its own port, and checks that the connected receivers and the program's project stay in step
 * through the New-project page, Close project, Continue, a program restart and a refused FPGA
 * upgrade. The first four tests build a ProgramContainer, so the MainForm and the IProject they
 * resolve share one project, and several of them point the form's private Ethernet at the test
 * port before showing the window. Shared state the tests change (user settings, CoreService's
 * channel configuration list, NLog rules, saved configuration files) is captured first and
 * restored in finally blocks. The FPGA test wires ProjectInfo, Ethernet and ReceiverManager by
 * hand and calls the upgrade control's private method by reflection.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    using global::Prism.Events;
    using global::QuadaLor.Core;
    using global::QuadaLor.Ethernet;
    using global::RaptorData;
    using global::ReceiverManager;
    using Talon.Controls;
    using Talon.Tests.ReceiverManagerTests;

    /// <summary>
    /// The receivers of the RadarArray stand-in stay with the program's project: while the
    /// New-project page is open (it edits a copy of the project) and when an FPGA upgrade refuses
    /// the file; a closed project gets no swath from them, a project continued while connected
    /// drops them without errors, and one continued after a restart keeps its configuration.
    /// </summary>
    [Collection("Loopback receivers")]
    public class NewProjectReceiversTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance of the class for each test, so each test gets its own port
        /// and its own RadarArray process, started in the constructor and ended in Dispose.
        /// </summary>
        private readonly int _port = DetectionTests.FreePort();
        private readonly Process _array;
        /// <summary>
        /// Set from the process's output callback once a line contains "listening for broadcasts".
        /// Every test waits on it, for up to 20 s, before it connects or scans, because receivers
        /// cannot be detected before the process listens.
        /// </summary>
        private readonly ManualResetEventSlim _arrayListening = new ManualResetEventSlim();

        public NewProjectReceiversTests()
        {
            _array = DetectionTests.StartRadarArray(_port, line => { if (line.Contains("listening for broadcasts")) _arrayListening.Set(); });
        }

        public void Dispose()
        {
            // Standard input is closed first and the process is given 5 s to exit. It is killed
            // only if it is still running after that, so the process does not outlive the test.
            _array.StandardInput.Close();
            if (!_array.WaitForExit(5000))
                _array.Kill();
        }

        /// <summary>
        /// Connected from the start screen, the New-project page opened and cancelled: the master's
        /// keep-alives are read in full all the while (its battery level comes with them on a GPS
        /// project) and the receivers stay connected.
        /// </summary>
        [Fact]
        public void NewProjectPage_OpenedAndCancelledWhileConnected_KeepAlivesStillReachTheReceivers()
        {
            Assert.True(_arrayListening.Wait(20000), "the stand-in did not start");
            // A container of its own, as Main builds it: its project singleton is the program's project.
            var container = new ProgramContainer();
            var services = container.Services;
            // The cast gives the concrete ProjectInfo. The test reads Receivers and sets
            // PositioningSystem on this same instance that the form works with.
            var project = (ProjectInfo)services.GetRequiredService<IProject>();
            try
            {
                using (var form = services.GetRequiredService<MainForm>())
                {
                    ((Ethernet)typeof(MainForm).GetField("_eth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Port = _port;
                    form.Show();
                    var startScreen = Pump(() => All(form).OfType<NewOrContinueProjectControl>().FirstOrDefault(o => o.Visible));
                    // The form's private receiver manager is read by reflection, so the test can
                    // wait until its scan has ended.
                    var manager = (IReceiverManager)typeof(MainForm).GetField("_raptorManager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                    // Set before Connect, so the receivers are detected for a GPS project.
                    project.PositioningSystem = PositioningSystemEnum.GPS;
                    All(form).OfType<global::CommonControls.ConnectControl>().First(o => o.Visible).Controls.Find("simpleButtonConnect", true).OfType<Button>().Single().PerformClick();
                    // Connected means two things: all three receivers are listed, and the
                    // manager's scan state is back to None. Waiting on the count alone could stop
                    // while the scan is still running.
                    Pump(() => project.Receivers.Count == 3 && manager.StateForScanning == StateForScanningEnum.None ? project : null);
                    // The assert follows the wait, so a pump that gives up before the receivers
                    // are connected still fails the test.
                    Assert.All(project.Receivers, o => Assert.Equal(ChannelStatusEnum.Connected, o.Status.ConnectionStatus));

                    startScreen.Controls.Find("simpleButtonNewProject", true).OfType<Button>().Single().PerformClick();
                    var newProjectPage = Pump(() => All(form).OfType<ContainerControlWithConfirmCancel>().FirstOrDefault(o => o.Visible));
                    // MasterReceiverIndex of the first array is an index into project.Receivers.
                    var master = project.Receivers[project.Receivers.ArrayInformation[0].MasterReceiverIndex];
                    // The test zeroes the battery level itself and then waits for it to change. A
                    // non-zero value afterwards can only have come from a keep-alive read while
                    // the page is open.
                    master.Status.BatteryLevel = 0;
                    Pump(() => master.Status.BatteryLevel != 0 ? master : null);
                    Assert.NotEqual(0u, master.Status.BatteryLevel);

                    newProjectPage.Controls.Find("simpleButtonAbort", true).OfType<Button>().Single().PerformClick();
                    // A null Parent shows that Abort took the page out of the window.
                    Assert.Null(newProjectPage.Parent);
                    // The same zero-and-wait check after the cancel shows that keep-alives still
                    // reach the program's project once the page is gone.
                    master.Status.BatteryLevel = 0;
                    Pump(() => master.Status.BatteryLevel != 0 ? master : null);
                    Assert.NotEqual(0u, master.Status.BatteryLevel);
                    Assert.Equal(3, project.Receivers.Count);
                    Assert.All(project.Receivers, o => Assert.Equal(ChannelStatusEnum.Connected, o.Status.ConnectionStatus));
                    // DoEvents after Close lets the window handle its closing messages before the
                    // container is disposed.
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                // Disposing the container in finally releases its singletons even when an assert
                // fails.
                container.Dispose();
            }
        }

        /// <summary>
        /// Connected, a new project accepted and closed with the side panel's Close project: the
        /// project has no folder, and Space on the start screen starts no measure and writes no swath.
        /// </summary>
        [Fact]
        public void CloseProject_ThenSpaceOnTheStartScreen_MeasuresNothing()
        {
            Assert.True(_arrayListening.Wait(20000), "the stand-in did not start");
            var container = new ProgramContainer();
            var project = (ProjectInfo)container.Services.GetRequiredService<IProject>();
            var settings = Properties.Settings.Default;
            // Settings.Default is shared by all tests and is saved to disk. The three values this
            // test changes are kept here and written back and saved in finally.
            var (oldRoot, oldChannels, oldLast) = (settings.ProjectRootPath, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory);
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NewProjectReceiversTests_" + Guid.NewGuid().ToString("N"))).FullName;
            // Stays null if the set-up fails, so the finally block removes a configuration only
            // when one was returned.
            IChannelConfigurationForArray channels = null;
            try
            {
                using (var form = container.Services.GetRequiredService<MainForm>())
                {
                    // The configuration returned here is removed from CoreService's list in
                    // finally, so later tests see the list as it was.
                    channels = ConnectedNewProject(form, project, root, _port);
                    // Kept before Close because ProjectDirectory becomes null afterwards, and the
                    // file check below still needs the folder.
                    var directory = project.ProjectDirectory;
                    Assert.True(Directory.Exists(directory));

                    Shown(form, "simpleButtonClose").PerformClick();
                    Assert.Null(project.ProjectDirectory);
                    Assert.NotNull(Shown(form, "simpleButtonNewProject"));
                    // OnKeyDown is protected on Control, so it is called by reflection to press
                    // Space on the form itself.
                    typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { new KeyEventArgs(Keys.Space) });
                    // The measure is expected not to start, so the wait is bounded: the condition
                    // turns true either when a measure starts or when the 3 s deadline passes.
                    var until = DateTime.Now.AddSeconds(3);
                    Pump(() => project.ProjectStatus.MeasureOngoing || DateTime.Now > until);
                    Assert.False(project.ProjectStatus.MeasureOngoing);
                    // No file matching *_001* may appear in the former project folder.
                    Assert.Empty(Directory.GetFiles(directory, "*_001*"));
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                if (channels != null)
                    CoreService.DefinedChannelConfigurations.Remove(channels);
                // The temporary root is deleted recursively, together with the project folder made
                // inside it.
                Directory.Delete(root, true);
                (settings.ProjectRootPath, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory) = (oldRoot, oldChannels, oldLast);
                settings.Save();
                container.Dispose();
            }
        }

        /// <summary>
        /// Connected, a new project measured, closed and continued (its stored swath opened) with
        /// no channel configuration chosen: no "does not fit" message, the project keeps its
        /// configuration, the receivers' packets log no error and Connect is back on its default
        /// colour; connected again, it measures.
        /// </summary>
        [Fact]
        public void ProjectContinuedWhileConnected_KeepsItsConfigurationAndLogsNoPacketErrors()
        {
            Assert.True(_arrayListening.Wait(20000), "the stand-in did not start");
            var settings = Talon.Properties.Settings.Default;
            // AutoProposeProjectName is also saved here because this test turns it on, so that
            // Accept can follow New with no name typed.
            var (oldRoot, oldAuto, oldChannels, oldLast) = (settings.ProjectRootPath, settings.AutoProposeProjectName, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory);
            var root = Path.Combine(Path.GetTempPath(), "NewProjectReceiversTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            // A snapshot of the configuration list. The finally block removes every configuration
            // added since, including the one inserted below and any made for the new project.
            var configurations = CoreService.DefinedChannelConfigurations.ToList();
            var container = new ProgramContainer();
            var project = (ProjectInfo)container.Services.GetRequiredService<IProject>();
            var messages = new List<string>();
            // Collects the text of each logged error. Its Logs must stay empty for the test to
            // pass.
            var errors = new NLog.Targets.MemoryTarget("errors") { Layout = "${message}" };
            try
            {
                using (var form = container.Services.GetRequiredService<MainForm>())
                using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    // Set after the window is made (on a first start it reloads the settings).
                    (settings.ProjectRootPath, settings.AutoProposeProjectName, settings.LastSelectedChannelConfiguration) = (root, true, Guid.Empty);
                    ((Ethernet)typeof(MainForm).GetField("_eth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Port = _port;
                    form.Show();
                    // The rule is added after Show and sends only the Error level to the target.
                    // ReconfigExistingLoggers applies it to loggers that already exist.
                    NLog.LogManager.Configuration.AddRuleForOneLevel(NLog.LogLevel.Error, errors);
                    NLog.LogManager.ReconfigExistingLoggers();
                    // Message boxes are modal: read and answered from their own loop.
                    answer.Tick += (s, e) =>
                    {
                        // Any visible open form with a private instance field msgbox_text is taken
                        // as a message box.
                        var box = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance) != null);
                        if (box == null)
                            return;
                        // The text is kept for the later check that no "does not fit" message
                        // appeared. Setting DialogResult ends the modal box, so the test's code
                        // can go on.
                        messages.Add((string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box));
                        box.DialogResult = DialogResult.OK;
                    };
                    answer.Start();
                    Action<string> click = name => Shown(form, name).PerformClick();
                    Action connect = () =>
                    {
                        click("simpleButtonConnect");
                        // Connected means three receivers listed and IsArraysOkAndConnected true.
                        Pump(() => project.Receivers.Count == 3 && project.IsArraysOkAndConnected());
                    };
                    Action measure = () =>
                    {
                        click("startStopMeasureButton1");
                        // The wait ends only once at least one trace has arrived on channel 0. The
                        // assert after it fails the test if the pump gave up first.
                        Pump(() => project.ProjectStatus.MeasureOngoing && project.GetChannelDataInternal(0).LastTracesNumber > 0);
                        Assert.True(project.GetChannelDataInternal(0).LastTracesNumber > 0);
                        click("startStopMeasureButton1");
                        // The stop is awaited, so the next step starts with no measure running.
                        Pump(() => !project.ProjectStatus.MeasureOngoing);
                    };

                    Pump(() => All(form).OfType<NewOrContinueProjectControl>().FirstOrDefault(o => o.Visible));
                    connect();
                    click("simpleButtonNewProject");
                    click("simpleButtonAccept");
                    measure();
                    var configuration = project.ChannelConfiguration;
                    // Another configuration that fits, first in the list, is not taken instead.
                    var other = new ChannelConfigurationForArray();
                    // The new configuration gets as many channels as the project's own. Inserted
                    // at index 0 of the global list, it is the first candidate the Continue path
                    // could pick in place of the project's configuration.
                    for (int i = 0; i < configuration.Count; i++)
                        other.AddNewChannel();
                    CoreService.DefinedChannelConfigurations.Insert(0, other);
                    click("simpleButtonClose");
                    click("simpleButtonClose");
                    click("simpleButtonContinue");
                    // The stored swath is opened; the receivers' keep-alives go on for two seconds.
                    Pump(() => project.Receivers.Count == 0 && All(form).OfType<MeasurePanelControl>().Any(o => o.Visible));
                    var until = DateTime.Now.AddSeconds(2);
                    // The condition turns true only after the 2 s deadline, so the message loop
                    // keeps running and packets keep arriving during that time.
                    Pump(() => DateTime.Now > until);

                    Assert.DoesNotContain(messages, o => o.Contains("does not fit"));
                    // Compared by Id, so a configuration with the same channel count but another
                    // identity fails the test.
                    Assert.Equal(configuration.Id, project.ChannelConfiguration.Id);
                    Assert.Empty(errors.Logs);
                    var button = All(form).OfType<Button>().Single(o => o.Name == "simpleButtonConnect" && o.Visible);
                    // The Connect button is on its default colour when its BackColor equals its
                    // parent's.
                    Assert.Equal(button.Parent.BackColor, button.BackColor);
                    // Connecting and measuring a second time shows the continued project still
                    // works with the receivers.
                    connect();
                    measure();
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                // Removed by the target's name "errors", so later tests do not log into this list.
                NLog.LogManager.Configuration.RemoveTarget(errors.Name);
                CoreService.DefinedChannelConfigurations.RemoveAll(o => !configurations.Contains(o));
                (settings.ProjectRootPath, settings.AutoProposeProjectName, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory) = (oldRoot, oldAuto, oldChannels, oldLast);
                settings.Save();
                // The container is disposed before the root folder is deleted.
                container.Dispose();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// Connected, a new project made with the configuration made from the detected receivers
        /// and measured; its configurations saved (as Menu > Close menu does) and the program
        /// started again (the new window reads them back): Continue opens the project with that
        /// configuration by name.
        /// </summary>
        [Fact]
        public void ProjectContinuedAfterARestart_KeepsItsOwnConfigurationByName()
        {
            Assert.True(_arrayListening.Wait(20000), "the stand-in did not start");
            var settings = Properties.Settings.Default;
            var (oldRoot, oldChannels, oldLast) = (settings.ProjectRootPath, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory);
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "NewProjectReceiversTests_" + Guid.NewGuid().ToString("N"))).FullName;
            // Restored in finally with SetChannelConfigurations, which replaces the whole list and
            // so also drops the configuration this test made.
            var configurations = CoreService.DefinedChannelConfigurations.ToList();
            IChannelConfigurationForArray channels = null;
            try
            {
                // The first container and window act as the first run of the program. Both are
                // disposed before the second container is built.
                using (var container = new ProgramContainer())
                using (var form = container.Services.GetRequiredService<MainForm>())
                {
                    var project = (ProjectInfo)container.Services.GetRequiredService<IProject>();
                    channels = ConnectedNewProject(form, project, root, _port);
                    Shown(form, "startStopMeasureButton1").PerformClick();
                    Pump(() => project.ProjectStatus.MeasureOngoing && project.GetChannelDataInternal(0).LastTracesNumber > 0);
                    Shown(form, "startStopMeasureButton1").PerformClick();
                    Pump(() => !project.ProjectStatus.MeasureOngoing);
                    // Writes CoreService's configuration list, so the window of the second
                    // container can read it back.
                    Helper.SaveChannelConfigurations(null, CoreService.DefinedChannelConfigurations, out _);
                    form.Close();
                    Application.DoEvents();
                }

                // A fresh container and window act as a restart. The project and the configuration
                // list are loaded again, not carried over in memory.
                using (var container = new ProgramContainer())
                using (var form = container.Services.GetRequiredService<MainForm>())
                {
                    var project = (ProjectInfo)container.Services.GetRequiredService<IProject>();
                    ((Ethernet)typeof(MainForm).GetField("_eth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Port = _port;
                    form.Show();
                    Shown(form, "simpleButtonContinue").PerformClick();
                    Pump(() => All(form).OfType<MeasurePanelControl>().Any(o => o.Visible));

                    // Compared by Name because the configuration in the second container is read
                    // back, not the object returned in the first run.
                    Assert.Equal(channels.Name, project.ChannelConfiguration.Name);
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                // The saved file is named after the configuration, with the extension chc, in
                // Constants.FolderForChannelConfigurations. It is deleted so that later runs do
                // not read it back.
                if (channels != null)
                    File.Delete(Path.ChangeExtension(Path.Combine(Constants.FolderForChannelConfigurations, channels.Name), "chc"));
                CoreService.SetChannelConfigurations(configurations);
                Directory.Delete(root, true);
                (settings.ProjectRootPath, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory) = (oldRoot, oldChannels, oldLast);
                settings.Save();
            }
        }

        /// <summary>
        /// An FPGA file of another family than the receivers' is refused, and the project keeps its
        /// receivers.
        /// </summary>
        [Fact]
        public void FpgaUpgrade_FileOfAnotherFamily_IsRefusedAndTheReceiversStayListed()
        {
            Assert.True(_arrayListening.Wait(20000), "the stand-in did not start");
            // Wired by hand, without a container or a window. The ReceiverManager gets null for
            // two of its arguments.
            ILogger logger = new Logger2();
            var project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            var ethernet = new Ethernet(logger) { Port = _port };
            var manager = new global::ReceiverManager.ReceiverManager(ethernet, project, null, new EventAggregator(), null, new ProjectSettingsForTests(), logger);
            // The receivers' FPGA is of family 01; this file names family 0A.
            var file = Path.Combine(Path.GetTempPath(), $"fpga_{Guid.NewGuid():N}_0A1F.bin");
            // The test never checks the file's content. It asserts only that the upgrade is
            // refused and why.
            File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4 });
            try
            {
                var scanDone = new ManualResetEventSlim();
                // The handler is attached before detection starts, so the return to None at the
                // end of the scan cannot be missed.
                manager.ScanningStateChangedEvent += (s, state) => { if (state == StateForScanningEnum.None) scanDone.Set(); };
                Assert.True(manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false).IsSuccess);
                Assert.True(scanDone.Wait(30000), "scan did not end");
                // Three receivers are detected before the upgrade, so the count after it can show
                // that they were kept.
                Assert.Equal(3, project.ReceiverList.Count);

                using (var upgrade = new BinaryUpgradeControl(BinaryUpgradeControl.UpgradeTypeEnum.FPGA))
                {
                    // As the main window shows it (the upgrade button runs PerformUpgradeAsync with the chosen file).
                    upgrade.InitializeControl(project, manager);
                    // PerformUpgradeAsync is private and returns Task<ResultStatus>, so it is
                    // invoked by reflection and the result is cast.
                    var task = (Task<ResultStatus>)typeof(BinaryUpgradeControl).GetMethod("PerformUpgradeAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(upgrade, new object[] { file });
                    // The test waits by pumping, not by blocking on Result, so the message loop
                    // keeps running while the task runs.
                    Pump(() => task.IsCompleted ? task : null);

                    // The refusal comes back as an error result, not an exception, and its text
                    // names the FPGA family rule.
                    Assert.True(task.Result.IsError);
                    Assert.Contains("same FPGA family", task.Result.Error);
                }
                Assert.Equal(3, project.ReceiverList.Count);
            }
            finally
            {
                File.Delete(file);
                // Detection is stopped and its receivers cleared before the manager is closed. The
                // close is waited on for at most 2 s, and the Ethernet server is stopped last.
                manager.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
                manager.CloseAsync().Wait(2000);
                ethernet.StopServer();
            }
        }
    }
}
