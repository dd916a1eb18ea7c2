using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Prism.Events;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using RaptorData;
using ReceiverManager;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Tests.ReceiverManagerTests;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    /// <summary>
    /// Keys and typed text as the keyboard gives them: to the window that has the keyboard focus,
    /// through its own key processing (the main window's keys through its KeyPreview), with the
    /// RadarArray stand-in on loopback.
    /// </summary>
    [Collection("Loopback receivers")]
    public class KeyboardInputTests : IDisposable
    {
        private const int WM_KEYDOWN = 0x100, WM_KEYUP = 0x101, WM_CHAR = 0x102;

        private readonly int _port = DetectionTests.FreePort();
        private readonly Process _array;
        private readonly ProgramContainer _container;
        private readonly ConcurrentQueue<string> _arrayLines = new ConcurrentQueue<string>();

        public KeyboardInputTests()
        {
            _array = DetectionTests.StartRadarArray(_port, _arrayLines.Enqueue);
            // A container of its own (restored afterwards), built as Main builds it.
            _container = new ProgramContainer();
            Pump(() => _arrayLines.Any(o => o.Contains("listening for broadcasts")));
        }

        public void Dispose()
        {
            _container.Dispose();
            _array.StandardInput.Close();
            if (!_array.WaitForExit(5000))
                _array.Kill();
        }

        private IServiceProvider Services => _container.Services;

        private static T Find<T>(Control parent) where T : Control
            => parent.Controls.OfType<T>().FirstOrDefault(o => o.Visible) ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(o => o != null);

        /// <summary>
        /// A key message to the window that has the keyboard focus (Mono's focus window, where the
        /// display's keys go), handled as the message loop does: PreProcessMessage, then the window.
        /// </summary>
        private static void Send(int message, int code)
        {
            var focus = (IntPtr)typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI").GetMethod("GetFocus", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
            Control target = Control.FromHandle(focus);
            Assert.True(target != null, "no window has the keyboard focus");
            var m = Message.Create(target.Handle, message, (IntPtr)code, IntPtr.Zero);
            if (target.PreProcessControlMessage(ref m) != PreProcessControlState.MessageProcessed)
                target.WindowTarget.OnMessage(ref m);
            Application.DoEvents();
        }

        /// <summary>
        /// A key message put in the queue of the window that has the keyboard focus, as the display
        /// puts it there: a modal window's own message loop takes it.
        /// </summary>
        private static void Post(int message, Keys key)
        {
            var xplatUI = typeof(Control).Assembly.GetType("System.Windows.Forms.XplatUI");
            var focus = xplatUI.GetMethod("GetFocus", BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Invoke(null, null);
            var post = xplatUI.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).Single(o => o.Name == "PostMessage" && o.GetParameters().Length == 4);
            post.Invoke(null, new[] { focus, Enum.ToObject(post.GetParameters()[1].ParameterType, message), (IntPtr)(int)key, IntPtr.Zero });
        }

        /// <summary>A key pressed and let go.</summary>
        private static void Press(Keys key)
        {
            Send(WM_KEYDOWN, (int)key);
            Send(WM_KEYUP, (int)key);
        }

        /// <summary>
        /// The button of that name clicked once it is shown and enabled: it takes the focus, as
        /// under the mouse.
        /// </summary>
        private static void Click(Control parent, string name)
        {
            var button = Pump(() => All(parent).OfType<Button>().SingleOrDefault(o => o.Name == name && o.Visible && o.Enabled));
            Assert.NotNull(button);
            button.Focus();
            button.PerformClick();
            Application.DoEvents();
        }

        /// <summary>
        /// From the start screen: connect connects the array, a new GPS project is accepted, and
        /// test goes on in the main window.
        /// </summary>
        private void WithNewProject(Action<MainForm> connect, Action<MainForm, ProjectInfo> test)
        {
            var root = Path.Combine(Path.GetTempPath(), "KeyboardInputTests_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            var settings = Properties.Settings.Default;
            var (oldRoot, oldAuto, oldChannels, oldLast, oldPositioning) = (settings.ProjectRootPath, settings.AutoProposeProjectName, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory, settings.LastSetPositioningSystem);
            IChannelConfigurationForArray channels = null;
            try
            {
                var project = (ProjectInfo)Services.GetRequiredService<IProject>();
                using (var form = Services.GetRequiredService<MainForm>())
                {
                    // Set after the main window is made (on a first start it upgrades the settings).
                    settings.ProjectRootPath = root;
                    settings.AutoProposeProjectName = true;
                    settings.LastSetPositioningSystem = (int)PositioningSystemEnum.GPS;
                    ((Ethernet)typeof(MainForm).GetField("_eth", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Port = _port;
                    form.Show();
                    Pump(() => Find<NewOrContinueProjectControl>(form));

                    connect(form);
                    Pump(() => project.ReceiverList.Count == 3 && project.IsArraysOkAndConnected());
                    Assert.Equal(3, project.ReceiverList.Count);
                    // The channel configuration made for the connected receivers is the last chosen
                    // one, so the new project takes it without asking.
                    channels = project.FindOrCreateChannelConfigurationFromDetectedReceivers(Guid.Empty, out _);
                    settings.LastSelectedChannelConfiguration = channels.Id;

                    Click(form, "simpleButtonNewProject");
                    // Clicked: the button takes the focus, and the page it is on closes.
                    Click(form, "simpleButtonAccept");
                    Assert.False(string.IsNullOrEmpty(project.ProjectDirectory));

                    test(form, project);
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                if (channels != null)
                    CoreService.DefinedChannelConfigurations.Remove(channels);
                (settings.ProjectRootPath, settings.AutoProposeProjectName, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory, settings.LastSetPositioningSystem) = (oldRoot, oldAuto, oldChannels, oldLast, oldPositioning);
                settings.Save();
                Directory.Delete(root, true);
            }
        }

        /// <summary>
        /// F2 connects the array; in the new project F3 shows the channel view, Space starts
        /// measuring, F6 sets a marker (its hint pops up), F4 selects the next channel, Space stops
        /// measuring; F3 shows the map (its wait form pops up), F3 the channel view again and F4
        /// selects the next channel.
        /// </summary>
        [Fact]
        public void MainWindowKeys_MarkerWhileMeasuringAndNextChannel()
        {
            WithNewProject(form => Press(Keys.F2), (form, project) =>
            {
                Press(Keys.F3);
                ChannelSelectorControl selector = null;
                Pump(() => (selector = Find<ChannelSelectorControl>(form)) != null);
                Assert.NotNull(selector);
                Assert.Equal(0, selector.SelectedChannelIndex);

                Press(Keys.Space);
                Pump(() => project.ProjectStatus.MeasureOngoing);
                Assert.True(project.ProjectStatus.MeasureOngoing);

                Press(Keys.F6);
                Assert.Single(project.Markers);

                Press(Keys.F4);
                Assert.Equal(1, selector.SelectedChannelIndex);

                Press(Keys.Space);
                Pump(() => !project.ProjectStatus.MeasureOngoing);
                Assert.False(project.ProjectStatus.MeasureOngoing);

                Press(Keys.F3);
                Assert.NotNull(Find<MapViewControl>(form));
                Press(Keys.F3);
                Assert.Null(Find<MapViewControl>(form));
                Assert.NotNull(Find<ChannelViewControl>(form));
                Press(Keys.F4);
                Assert.Equal(2, selector.SelectedChannelIndex);
            });
        }

        /// <summary>
        /// A measure started on the project page, its swath closed (the project page again), F2 (a
        /// new scan makes new channel objects) and Space: the radargram draws the new swath's
        /// channel while it is measured.
        /// </summary>
        [Fact]
        public void MainWindowKeys_MeasureAfterAScanOnTheProjectPageIsDrawn()
        {
            WithNewProject(form => Press(Keys.F2), (form, project) =>
            {
                Press(Keys.Space);
                Pump(() => project.ProjectStatus.MeasureOngoing);
                Press(Keys.Space);
                Pump(() => !project.ProjectStatus.MeasureOngoing);
                Click(form, "simpleButtonClose");
                var before = project.GetChannelDataInternal(0);
                Press(Keys.F2);
                Pump(() => project.GetChannelDataInternal(0) != before && project.IsArraysOkAndConnected());

                Press(Keys.Space);
                Pump(() => project.ProjectStatus.MeasureOngoing && project.GetChannelDataInternal(0).LastTracesNumber > 0);
                var radargram = Find<ChannelViewControl>(form).RadargramForFirstShownChannel;
                Assert.Same(project.GetChannelData(radargram.ChannelIndex), typeof(RadarDataViewControl).GetField("_channelData", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(radargram));
                Assert.True(project.ProjectStatus.MeasureOngoing && radargram.TraceCountReceived > 0);
                Press(Keys.Space);
                Pump(() => !project.ProjectStatus.MeasureOngoing);
            });
        }

        /// <summary>
        /// F2, a new project positioned by nothing and two swaths (Space, Space twice); the swath
        /// list deletes swath 2, still the open swath: none of its files stay in the project
        /// folder, and the status bar shows no swath.
        /// </summary>
        [Fact]
        public void SwathList_DeletingTheOpenSwath_LeavesNoFileOfIt()
        {
            WithNewProject(form =>
            {
                Properties.Settings.Default.LastSetPositioningSystem = (int)PositioningSystemEnum.None;
                Press(Keys.F2);
            }, (form, project) =>
            {
                for (int swath = 1; swath <= 2; swath++)
                {
                    Press(Keys.Space);
                    Pump(() => project.ProjectStatus.MeasureOngoing);
                    Press(Keys.Space);
                    Pump(() => !project.ProjectStatus.MeasureOngoing);
                }
                Assert.Equal(2, project.ProjectStatus.Swath);
                Assert.NotEmpty(Directory.GetFiles(project.ProjectDirectory, "*_002*"));

                // The side panel's swath list, swath 2 selected; the question is a modal message
                // box, answered Yes from its own loop.
                var sidePanel = typeof(MainForm).GetField("_measureControlsForSidePanel", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                typeof(MainForm).GetMethod("MeasureControlsForSidePanel_ActionRequestedEvent", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new[] { sidePanel, MeasureControls.ActionTypeEnum.SwathList });
                var swathList = Pump(() => Find<SwathListWithHandlingControl>(form));
                var rows = All(swathList).OfType<SwathListControl>().Single();
                rows.SelectedIndex = rows.Items.Cast<ISwath>().ToList().FindIndex(o => o.SwathNumber == 2);
                using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
                {
                    answer.Tick += (s, e) =>
                    {
                        var question = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o.Text == QuadaLor.Language.Resources.DeleteSwaths_Text);
                        if (question != null)
                            question.DialogResult = DialogResult.Yes;
                    };
                    answer.Start();
                    Click(swathList, "simpleButtonDelete");
                }
                Assert.Empty(Directory.GetFiles(project.ProjectDirectory, "*_002*"));
                Assert.Equal("Swath:--", ((DevExpress.XtraBars.BarStaticItem)typeof(MainForm).GetField("barStaticItemSwathNumber", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form)).Caption);
            });
        }

        /// <summary>
        /// The Connect button clicked (it keeps the focus, also on the new project's page): Space
        /// measures (the swath gets traces) and Space stops, and neither presses the button (no
        /// new scan). After the swath and the project are closed and the last project is
        /// continued, F3 shows the channel view, F3 the map and F4 selects the next channel.
        /// </summary>
        [Fact]
        public void MainWindowKeys_AfterTheConnectButtonIsClicked()
        {
            WithNewProject(form => Click(form, "simpleButtonConnect"), (form, project) =>
            {
                Func<int> broadcasts = () => _arrayLines.Count(o => o.Contains("(broadcast)"));
                var scanned = broadcasts();
                Press(Keys.Space);
                Pump(() => project.ProjectStatus.MeasureOngoing && project.GetChannelDataInternal(0).LastTracesNumber > 0);
                Assert.True(project.GetChannelDataInternal(0).LastTracesNumber > 0);
                Press(Keys.Space);
                Pump(() => !project.ProjectStatus.MeasureOngoing);
                Assert.False(project.ProjectStatus.MeasureOngoing);

                Click(form, "simpleButtonClose");
                Click(form, "simpleButtonClose");
                Click(form, "simpleButtonContinue");
                Press(Keys.F3);
                var selector = Find<ChannelSelectorControl>(form);
                Assert.NotNull(selector);
                Press(Keys.F3);
                Assert.NotNull(Find<MapViewControl>(form));
                Press(Keys.F4);
                Assert.Equal(1, selector.SelectedChannelIndex);
                Assert.Equal(scanned, broadcasts());
            });
        }

        /// <summary>
        /// In a total station project (no position under Mono) Space asks whether to measure
        /// anyway; the release of that Space leaves the question open and starts no measure, and a
        /// second Space answers it (Yes): the measure starts.
        /// </summary>
        [Fact]
        public void MainWindowKeys_TheSpaceThatAsksDoesNotAnswer()
        {
            WithNewProject(form =>
            {
                Properties.Settings.Default.LastSetPositioningSystem = (int)PositioningSystemEnum.TotalStation;
                Press(Keys.F2);
            }, (form, project) =>
            {
                // The position the switch from GPS left counts until it is old (a few seconds).
                Pump(() => MainForm.IsPositioningSystemOk().IsError);
                var (keyUps, stillAsked) = (0, false);
                using (var keys = new System.Windows.Forms.Timer { Interval = 200 })
                {
                    // The question is modal: its keys come through its own message loop.
                    keys.Tick += (s, e) =>
                    {
                        if (!Application.OpenForms.Cast<Form>().Any(o => o.Visible && o.Text == "Start measure"))
                            return;
                        if (keyUps++ == 1)
                        {
                            stillAsked = !project.ProjectStatus.MeasureOngoing;
                            Post(WM_KEYDOWN, Keys.Space);
                        }
                        Post(WM_KEYUP, Keys.Space);
                    };
                    keys.Start();
                    Send(WM_KEYDOWN, (int)Keys.Space);
                    Pump(() => project.ProjectStatus.MeasureOngoing);
                }
                Assert.True(stillAsked);
                Assert.True(project.ProjectStatus.MeasureOngoing);
            });
        }

        /// <summary>
        /// A distance typed into the wheel calibration form (over a measured distance) gives the
        /// calibration from the master receiver's ticks, shown as it is typed and taken by OK.
        /// </summary>
        [Fact]
        public void WheelCalibration_TypedDistanceGivesTheCalibration()
        {
            ILogger logger = new Logger2();
            var project = new ProjectInfo(logger, new ProjectFileDataHandler(logger), new EventAggregator());
            var ethernet = new Ethernet(logger) { Port = _port };
            var manager = new global::ReceiverManager.ReceiverManager(ethernet, project, null, new EventAggregator(), null, new ProjectSettingsForTests(), logger);
            try
            {
                var scanned = false;
                manager.ScanningStateChangedEvent += (s, state) => scanned |= state == StateForScanningEnum.None;
                Assert.True(manager.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, false).IsSuccess);
                Pump(() => scanned);

                var wheel = new WheelInfo { Name = "Wheel" };
                using (var form = new WheelCalibrationForm(project, manager, wheel, WheelCalibrationForm.ModeEnum.CalibrationWithManualDistance, 0))
                {
                    form.Show();
                    var ticks = form.Controls.Find("labelControlTicksValue", true)[0];
                    var calibration = form.Controls.Find("labelControlCalibrationResultValue", true)[0];
                    Pump(() => int.TryParse(ticks.Text, out int t) && t > 0);

                    // The distance field has the focus; its text is selected and 2 is typed over it.
                    var distance = (DevExpress.XtraEditors.SpinEdit)form.Controls.Find("spinEditDistance", true)[0];
                    distance.Select(0, distance.Text.Length);
                    Send(WM_CHAR, '2');
                    Assert.Equal("2", distance.Text);
                    Assert.Equal((int.Parse(ticks.Text) / 2.0).ToString("F2"), calibration.Text.Split(' ')[0]);

                    var shown = double.Parse(calibration.Text.Split(' ')[0]);
                    ((Button)form.Controls.Find("buttonOk", true)[0]).PerformClick();
                    Assert.Equal(shown, wheel.Calibration, 2);
                }
            }
            finally
            {
                manager.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
                manager.CloseAsync().Wait(2000);
                ethernet.StopServer();
            }
        }
    }
}
