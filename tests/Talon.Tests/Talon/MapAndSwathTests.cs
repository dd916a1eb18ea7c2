using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Core;
using RaptorData;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.StatusControls;
using Talon.Tests.RaptorData;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// The map view, the swath list and the positioning status of a project with two GPS swaths,
    /// continued from the start screen of the main window built by Program's registrations.
    /// </summary>
    public class MapAndSwathTests : IDisposable
    {
        private readonly string _directory = Path.Combine(Path.GetTempPath(), "MapAndSwathTests_" + Guid.NewGuid().ToString("N"));

        private ProgramContainer _container;

        public void Dispose()
        {
            _container?.Dispose();
            Directory.Delete(_directory, true);
        }

        private static T Find<T>(Control parent) where T : Control
            => parent.Controls.OfType<T>().FirstOrDefault() ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(o => o != null);

        private static T Pump<T>(Func<T> find, Func<T, bool> done) where T : class
        {
            T found = null;
            for (var deadline = DateTime.Now.AddSeconds(60); (found == null || !done(found)) && DateTime.Now < deadline; found = find())
            {
                Application.DoEvents();
                Thread.Sleep(20);
            }
            return found;
        }

        private static object Field(object owner, string name)
            => owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>
        /// The colours of samples 10 and 11 of the radargram's third trace as the view shows them.
        /// </summary>
        private static Color[] Samples(RadarDataViewControl radargram, uint samples)
        {
            Application.DoEvents();
            using (var bitmap = new Bitmap(radargram.Width, radargram.Height))
            {
                radargram.DrawToBitmap(bitmap, new Rectangle(Point.Empty, radargram.Size));
                int top = radargram.Height - (int)samples;
                return new[] { bitmap.GetPixel(2, top + 10), bitmap.GetPixel(2, top + 11) };
            }
        }

        /// <summary>
        /// Two swaths of 20 GPS-stamped traces side by side, measured into the project's folder.
        /// </summary>
        private void MeasureTwoSwaths()
        {
            var project = ProjectTests.NewProjectWithOneReceiver(_directory, o => o.PositioningSystem = PositioningSystemEnum.GPS);
            project.CreateChannelConfigFromConnectedReceivers();
            var gpsEpoch = new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);
            for (int swath = 0; swath < 2; swath++)
            {
                Assert.True(project.PrepareForMeasure(100, false, false, false, out var error), error);
                project.MeasureStarted();
                var start = DateTime.UtcNow - gpsEpoch;
                var traces = Enumerable.Range(1, 20).Select(n =>
                {
                    var time = start + TimeSpan.FromMilliseconds(n * 100);
                    var trace = new TraceData(16, project.Samples) { TraceNumber = (uint)n, GpsTicksPerSecond = 1,
                        GpsWeekNumber = (ushort)(time.Days / 7), GpsWeekTimeInMilliseconds = (uint)(time - TimeSpan.FromDays(time.Days / 7 * 7)).TotalMilliseconds };
                    project.GetChannelDataInternal(0).AddTrace(trace);
                    project.GetChannelDataInternal(1).AddTrace(new TraceData(trace));
                    project.ExternalPositionReceived(new PosData(gpsEpoch + time, PositioningSystemEnum.GPS)
                        { Latitude = 59 + n * 0.00001, Longitude = 10 + swath * 0.0002, FixQuality = 4, TraceNumber = (uint)n });
                    return trace;
                }).ToList();
                project.Receivers[0].SetStopPending(20, 20);
                project.WriteData(0, traces, 0);
                // The second channel's samples alternate between strong positive and negative values.
                project.WriteData(0, traces.Select(o => new TraceData(o)).Select(o =>
                {
                    for (int i = 0; i < o.Samples16.Length; i++)
                        o.Samples16[i] = (short)(i % 2 == 0 ? 20000 : -20000);
                    return o;
                }).ToList(), 1);
                project.MeasureStopped();
                Assert.True(project.CloseMeasure(100, true).IsSuccess);
            }
        }

        /// <summary>
        /// The main window as Main makes it, with the project continued from its start screen.
        /// </summary>
        private MainForm ContinueProject()
        {
            MeasureTwoSwaths();
            // A container of its own (restored after the test): the project is its singleton, and the
            // status controls of a main window closed before stay subscribed to theirs.
            _container = new ProgramContainer();
            var form = _container.Services.GetRequiredService<MainForm>();
            // Set after the window is made (on a first start it reloads the settings).
            Talon.Properties.Settings.Default.LastProjectDirectory = _directory;
            form.Show();
            var startScreen = Pump(() => Find<NewOrContinueProjectControl>(form), o => o.Visible);
            startScreen.Controls.Find("simpleButtonContinue", true).OfType<Button>().Single().PerformClick();
            Assert.NotNull(Pump(() => Find<MeasurePanelControl>(form), o => o.Visible));
            return form;
        }

        /// <summary>
        /// The map view (as the switch-view key and button reach it), once both swaths are plotted.
        /// </summary>
        private static MapViewControl ShowMap(MainForm form)
        {
            typeof(MainForm).GetMethod("SetActiveView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { MainViewEnum.MapView });
            return Pump(() => (MapViewControl)Field(form, "_mapViewControl"), o => ((System.Collections.ICollection)Field(o, "_swathsPlotted")).Count == 2);
        }

        /// <summary>
        /// A GPS fix at the given number of about 1.1 m steps north of the first swath's start.
        /// </summary>
        private static PosData Fix(int step)
            => new PosData(DateTime.UtcNow, PositioningSystemEnum.GPS) { Latitude = 59 + step * 0.00001, Longitude = 10.001, FixQuality = 4 };

        /// <summary>
        /// A map item of the swath being recorded (a public field of the map's private swath state).
        /// </summary>
        private static object CurrentSwathItem(MapViewControl map, string name)
        {
            var swath = Field(map, "_currentSwath");
            return swath.GetType().GetField(name).GetValue(swath);
        }

        [Fact]
        public void MapViewShowsTheSwaths_SwathListOpensTheSelectedSwath()
        {
            using (var form = ContinueProject())
            {
                // Map view (as the switch-view key and button reach it): one path per swath.
                typeof(MainForm).GetMethod("SetActiveView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { MainViewEnum.MapView });
                var map = Pump(() => (MapViewControl)Field(form, "_mapViewControl"), o => ((System.Collections.ICollection)Field(o, "_swathsPlotted")).Count == 2);
                Assert.True(map.Visible);
                Assert.Equal(2, ((System.Collections.ICollection)Field(map, "_swathsPlotted")).Count);

                // The side panel's swath list button, then the list's open button on swath 1.
                var sidePanel = (MeasureControls)Field(form, "_measureControlsForSidePanel");
                typeof(MainForm).GetMethod("MeasureControlsForSidePanel_ActionRequestedEvent", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(form, new object[] { sidePanel, MeasureControls.ActionTypeEnum.SwathList });
                var swathList = Pump(() => Find<SwathListWithHandlingControl>(form), o => o.Visible);
                var rows = swathList.Controls.Find("swathListControl1", true).OfType<ListBox>().Single();
                // Listed in the order the folder gives the files.
                Assert.Equal(new[] { 1, 2 }, rows.Items.Cast<ISwath>().Select(o => o.SwathNumber).OrderBy(o => o));
                rows.ClearSelected();
                rows.SelectedIndex = rows.Items.Cast<ISwath>().ToList().FindIndex(o => o.SwathNumber == 1);
                swathList.Controls.Find("simpleButtonOpen", true).OfType<Button>().Single().PerformClick();

                var project = (IProject)Field(form, "_project");
                Assert.Equal(1, Pump(() => (object)project.ProjectStatus.Swath, o => (int)o == 1));
                var channelView = Pump(() => Find<ChannelViewControl>(form), o => o.Visible);
                // The swath's first channel is drawn (flat traces: grey, not the empty view's white),
                // and a click on channel button 2 draws that channel's traces.
                var flat = Samples(channelView.RadargramForFirstShownChannel, project.Samples);
                Assert.NotEqual(Color.White.ToArgb(), flat[0].ToArgb());
                Assert.Equal(flat[0], flat[1]);
                var selector = channelView.Controls.Find("channelSelectorControl1", true).Single();
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(selector, new object[] { new MouseEventArgs(MouseButtons.Left, 1, selector.Width * 3 / 4, 10, 0) });
                Assert.Equal(1, channelView.RadargramForFirstShownChannel.ChannelIndex);
                var alternating = Samples(channelView.RadargramForFirstShownChannel, project.Samples);
                Assert.NotEqual(alternating[0], alternating[1]);

                // The status bar's positioning status opens the GPS status form.
                var status = (PositioningSystemStatusControl)Field(form, "_positioningSystemStatus");
                Assert.True(status.Visible);
                typeof(PositioningSystemStatusControl).GetMethod("PositioningSystemStatusControl_MouseClick", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(status, new object[] { status, new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                var statusForm = Pump(() => Application.OpenForms.OfType<PositioningStatusForm>().FirstOrDefault(), o => o.Visible);
                Assert.NotNull(Find<GpsStatusControl>(statusForm));
                statusForm.Close();
                form.Close();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// The map view's surface-feature tool on a project with two saved objects: the question of
        /// the remove-last-object button answered Yes takes the last one out of the project, so the
        /// project opened again has only the first.
        /// </summary>
        [Fact]
        public void SurfaceFeatureTool_RemoveLastObjectAnsweredYes_RemovesItFromTheProject()
        {
            var definitions = CoreService.DefinedMapObjects.ToList();
            try
            {
                using (var form = ContinueProject())
                {
                    CoreService.SetMapObjectDefinitions(new[] { new MapObjectDefinition("TREE", MapObjectTypeEnum.Point) });
                    var project = (IProject)Field(form, "_project");
                    foreach (var name in new[] { "Oak", "Elm" })
                        Assert.True(project.AddMapObject(new MapObject("TREE", name) { Positions = { new Position3D(0, 10, 59, 0) } }, out var error), error);
                    typeof(MainForm).GetMethod("SetActiveView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { MainViewEnum.MapView });
                    var map = Pump(() => (MapViewControl)Field(form, "_mapViewControl"), o => o.Visible);
                    map.StartNewMapObjectTool();
                    var tool = (NewMapObjectControl)Field(map, "_toolControl");
                    using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
                    {
                        answer.Tick += (s, e) =>
                        {
                            var question = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o.Text == QuadaLor.Language.Resources.DeleteItem_Text);
                            if (question != null)
                                question.DialogResult = DialogResult.Yes;
                        };
                        answer.Start();
                        typeof(NewMapObjectControl).GetMethod("SimpleButtonRemoveLastObject_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(tool, new object[] { tool, EventArgs.Empty });
                    }

                    Assert.Equal("Oak", Assert.Single(project.MapObjects.TheList).ObjectName);
                    form.Close();
                    Application.DoEvents();
                }

                var reopened = ProjectTests.NewProject();
                Assert.True(reopened.SetProjectDirectory(_directory, true).IsSuccess);
                Assert.Equal("Oak", Assert.Single(reopened.MapObjects.TheList).ObjectName);
            }
            finally
            {
                CoreService.SetMapObjectDefinitions(definitions);
            }
        }

        [Fact]
        public void CombineSwathsButton_OpensItsMenu_CurrentSwathItemOffWhileNoSwathIsOpen()
        {
            using (var form = ContinueProject())
            {
                var combine = (DevExpress.XtraBars.BarButtonItem)Field(form, "barButtonItemCombineSwaths");
                var menu = (DevExpress.XtraBars.PopupMenu)Field(form, "popupMenuCombineSwaths");
                combine.PerformClick();
                Assert.True(Pump(() => menu, o => o.Visible).Visible);
                // A project is open but no swath yet: all swaths can be combined, the current swath not.
                Assert.True(((DevExpress.XtraBars.BarButtonItem)Field(form, "barButtonItemCombineAllSwaths")).Enabled);
                Assert.False(((DevExpress.XtraBars.BarButtonItem)Field(form, "barButtonItemCreateCombinedFilesCurrentSwath")).Enabled);
                menu.HidePopup();
                form.Close();
                Application.DoEvents();
            }
        }

        [Fact]
        public void FirstFixOfTheCurrentSwath_WithMapDebugLogging_StartsTheSwath()
        {
            var level = MainForm._debugLogLevel;
            try
            {
                using (var form = ContinueProject())
                {
                    var map = ShowMap(form);
                    MainForm._debugLogLevel = DebugLoggingLevelsEnum.MapOperations;
                    map.ShowCurrentSwath = true;
                    map.AddCoordinateForCurrentSwath(Fix(0), -1);
                    Assert.NotNull(CurrentSwathItem(map, "AreaMapItem"));
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                MainForm._debugLogLevel = level;
            }
        }

        [Fact]
        public void BufferedFixesReplayed_AllGoIntoTheCurrentSwath()
        {
            using (var form = ContinueProject())
            {
                var map = ShowMap(form);
                map.ShowCurrentSwath = true;
                // As a map-mode change or a load replays the fixes the project buffered while measuring.
                typeof(MapViewControl).GetMethod("AddCoordinateRangeForCurrentSwathGps", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(map, new object[] { Enumerable.Range(0, 5).Select(n => (IPosData)Fix(n)).ToList(), false });
                Assert.Equal(5, ((DevExpress.XtraMap.MapPolyline)CurrentSwathItem(map, "PositionCenterLineMapItem")).Points.Count);
                form.Close();
                Application.DoEvents();
            }
        }

        [Fact]
        public void AddMapItemWithNoSurfaceFeatures_WarnsAndKeepsTheMapButtons()
        {
            using (var form = ContinueProject())
            using (var answer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                var map = ShowMap(form);
                var defined = CoreService.DefinedMapObjects.ToList();
                CoreService.DefinedMapObjects.Clear();
                try
                {
                    answer.Tick += (s, e) => Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Visible && o.Text == QuadaLor.Language.Resources.SurfaceFeatures_Text)?.Close();
                    answer.Start();
                    typeof(MapViewControl).GetMethod("WindowsUIButtonPanel1_ButtonClick", BindingFlags.Instance | BindingFlags.NonPublic)
                        .Invoke(map, new object[] { map, new DevExpress.XtraBars.Docking2010.ButtonEventArgs(new DevExpress.XtraBars.Docking2010.WindowsUIButton { Tag = "AddMapItem" }) });
                }
                finally
                {
                    CoreService.DefinedMapObjects.AddRange(defined);
                }
                Assert.True(map.Controls.Find("windowsUIButtonPanel1", true).Single().Enabled);
                form.Close();
                Application.DoEvents();
            }
        }

        [Fact]
        public void MapModeChangedToCartesianAfterAGpsFix_LaterFixesGiveABearing()
        {
            using (var form = ContinueProject())
            {
                var map = ShowMap(form);
                var received = typeof(MapViewControl).GetMethod("GpsManager_GpsDataReceivedEvent", BindingFlags.Instance | BindingFlags.NonPublic);
                received.Invoke(map, new object[] { Fix(0) });
                // As a project-directory change does with the blank map button checked.
                map.MapMode = CoordinateSystemEnum.CartesianCoordinates;
                received.Invoke(map, new object[] { Fix(1) });
                received.Invoke(map, new object[] { Fix(2) });
                // North is 90 degrees from the X axis.
                Assert.Equal(90, (double)Field(map, "_bearingFromReceivedPositions"), 0);
                form.Close();
                Application.DoEvents();
            }
        }
    }
}
