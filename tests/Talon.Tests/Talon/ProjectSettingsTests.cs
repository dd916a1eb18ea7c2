using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Core;
using RaptorData;
using Talon.Controls;
using Talon.DialogBoxes;
using Talon.Tests.ReceiverManagerTests;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    /// <summary>
    /// The settings of an open project, changed on the project page (the measure panel in
    /// CurrentProjectSettings mode) as the main window shows it.
    /// </summary>
    public class ProjectSettingsTests
    {
        /// <summary>A click on the tile's text, where BaseSettingControl takes the clicks.</summary>
        private static void ClickTile(Control panel, string identifier)
        {
            var tile = Pump(() => All(panel).OfType<BaseSettingControl>().FirstOrDefault(o => o.Identifier == identifier && o.Visible));
            Assert.NotNull(tile);
            var text = All(tile).OfType<DevExpress.XtraEditors.LabelControl>().First();
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(text, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 2, 2, 0) });
        }

        /// <summary>
        /// Runs test on the project page of a project without swaths, continued from the start
        /// screen of the main window as the program builds it.
        /// </summary>
        private static void WithOpenProject(Action<MeasurePanelControl, ProjectInfo, IServiceProvider> test)
        {
            var directory = Path.Combine(Path.GetTempPath(), "ProjectSettingsTests_" + Guid.NewGuid().ToString("N"));
            var settings = Properties.Settings.Default;
            var (oldLast, oldTrigger, oldScale) = (settings.LastProjectDirectory, settings.LastSetTriggerType, settings.ScaleUnitForDepthInRadarGram);
            var container = new ProgramContainer();
            var services = container.Services;
            var project = (ProjectInfo)services.GetRequiredService<IProject>();
            try
            {
                Directory.CreateDirectory(directory);
                using (var form = services.GetRequiredService<MainForm>())
                {
                    // The last project as the start screen offers it (set after the window's first-start settings upgrade).
                    settings.LastProjectDirectory = directory;
                    form.Show();
                    var startScreen = Pump(() => All(form).OfType<NewOrContinueProjectControl>().FirstOrDefault(o => o.Visible));
                    startScreen.Controls.Find("simpleButtonContinue", true).OfType<Button>().Single().PerformClick();
                    var projectPage = Pump(() => All(form).OfType<MeasurePanelControl>().FirstOrDefault(o => o.Visible && o.ToolMode == MeasurePanelControl.ModeEnum.CurrentProjectSettings));
                    Assert.Equal(directory, project.ProjectDirectory);
                    test(projectPage, project, services);
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                container.Dispose();
                settings.LastProjectDirectory = oldLast;
                settings.LastSetTriggerType = oldTrigger;
                settings.ScaleUnitForDepthInRadarGram = oldScale;
                settings.Save();
                if (Directory.Exists(directory))
                    Directory.Delete(directory, true);
            }
        }

        /// <summary>
        /// On an open project without swaths, the trigger type tile of the Acquire page opens its
        /// choice list; the choice reaches the project and its settings file.
        /// </summary>
        [Fact]
        public void OpenProject_TriggerTypeChosenOnTheAcquirePage_ReachesTheProjectAndItsSettingsFile()
        {
            WithOpenProject((projectPage, project, services) =>
            {
                var other = project.TriggerSourceType == TriggerSourceEnum.Time ? TriggerSourceEnum.Wheel : TriggerSourceEnum.Time;
                ClickTile(projectPage, "AcquireOverviewSetting");
                ClickTile(projectPage, "TriggerTypeSetting");
                var choices = Pump(() => Application.OpenForms.OfType<SelectionForm>().FirstOrDefault(o => o.Identifier == "TriggerTypeSetting"));
                Assert.NotNull(choices);
                All(choices).OfType<CheckButtonControl>().Single(o => (string)o.Tag == other.ToString()).Checked = true;
                Application.DoEvents();

                Assert.Equal(other, project.TriggerSourceType);
                Assert.True(services.GetRequiredService<IProjectDataManager>().WriteProjectSettings().IsSuccess);
                Assert.Contains("ACQUIRE TYPE:" + other, File.ReadAllLines(Path.Combine(project.ProjectDirectory, project.Name + ".irp")));
            });
        }

        /// <summary>
        /// On an open project without swaths, triggered by time every 0.02 s with a channel
        /// configuration of receiver type 160, the Acquire page's time interval guideline gives the
        /// speed for the type's trace distance.
        /// </summary>
        [Fact]
        public void OpenProject_TimeTriggerWithATraceDistance_AcquirePageGivesTheSpeedHint()
        {
            WithOpenProject((projectPage, project, services) =>
            {
                (project.TriggerSourceType, project.TriggerIntervalTime) = (TriggerSourceEnum.Time, 0.02);
                project.ChannelConfiguration = new ChannelConfigurationForArray { ReceiverId = 160 };
                ClickTile(projectPage, "AcquireOverviewSetting");
                var page = Pump(() => All(projectPage).OfType<ContainerControlWithBackOk>().FirstOrDefault(o => o.Visible));
                var speed = Utility.ConvertToSpeedFromKph(Constants.UnitSystem, Helper.LoadDefaultPointDistanceForReceiverId(160) * 50 * 3.6);
                Assert.StartsWith($"{speed:N1}{Constants.SpeedUnitStringKphOrMph} = trace distance of ", All(page).OfType<BaseSettingControl>().Single(o => o.Identifier == "TimeInfo").CurrentValue);
            });
        }

        /// <summary>
        /// On an open project without swaths, one click on the Acquire page's time window up button
        /// raises it by a whole number of samples on the Time scale and by 0.1 m on the Depth scale;
        /// the project's samples follow.
        /// </summary>
        [Fact]
        public void OpenProject_TimeWindowUpButton_StepsByWholeSamplesOnTheTimeScaleAndByATenthOfAMetreOnTheDepthScale()
        {
            WithOpenProject((projectPage, project, services) =>
            {
                foreach (var scale in new[] { DepthScaleEnum.Time, DepthScaleEnum.Depth })
                {
                    Properties.Settings.Default.ScaleUnitForDepthInRadarGram = (byte)scale;
                    ClickTile(projectPage, "AcquireOverviewSetting");
                    var page = Pump(() => All(projectPage).OfType<ContainerControlWithBackOk>().FirstOrDefault(o => o.Visible));
                    var edit = All(page).OfType<BaseSettingControl>().Single(o => o.Identifier == "ProjectMeasureDepthSetting").Controls.Find("upDownNumericEdit", true).OfType<global::CommonControls.UpDownNumericEdit>().Single();
                    var (value, samples) = (edit.Value, project.Samples);
                    // A mouse click's OnClick (the button takes no focus, so PerformClick would not click it).
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(edit.Controls.Find("simpleButtonIncrease", true).Single(), new object[] { EventArgs.Empty });

                    // The project's samples are those of the new value (a sample is value / samples
                    // of it): on the Time scale exactly, a whole number of samples more.
                    Assert.True(project.Samples > samples);
                    Assert.Equal(project.Samples, Math.Round(edit.Value * samples / value, scale == DepthScaleEnum.Time ? 6 : 0));
                    if (scale == DepthScaleEnum.Depth)
                        Assert.Equal(value + 0.1m, edit.Value);
                    page.Controls.Find("simpleButton1", true).OfType<Button>().Single().PerformClick();
                    Pump(() => page.Parent == null);
                }
            });
        }

        /// <summary>
        /// On an open project using a total station or a GPS, the positioning page's rows, shown
        /// once more for the same system, are there once each.
        /// </summary>
        [Fact]
        public void OpenProject_PositioningRowsShownAgainForTheSameSystem_AreThereOnce()
        {
            WithOpenProject((projectPage, project, services) =>
            {
                foreach (var (system, row) in new[] { (PositioningSystemEnum.TotalStation, "TotalStationConnectionSettings"), (PositioningSystemEnum.GPS, "GpsConnectionTypeChannel") })
                {
                    project.PositioningSystem = system;
                    ClickTile(projectPage, "PositionOverviewSetting");
                    var page = Pump(() => All(projectPage).OfType<ContainerControlWithBackOk>().FirstOrDefault(o => o.Visible));
                    typeof(SettingsControlManager).GetMethod("ShowSettingsForPositioningSystem", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { system, false });

                    var rows = All(page).OfType<BaseSettingControl>().Select(o => o.Identifier).ToList();
                    Assert.Contains(row, rows);
                    Assert.Equal(rows.Distinct(), rows);
                    page.Controls.Find("simpleButton1", true).OfType<Button>().Single().PerformClick();
                    Pump(() => page.Parent == null);
                }
            });
        }

        /// <summary>
        /// With imperial units the editors show feet and store metres: one click on the up button
        /// of a line width of 1 m and of a time window on the Depth scale raises what is stored by
        /// the step shown (0.01 ft; 0.1 m in feet, with the project's samples that depth's).
        /// </summary>
        [Fact]
        public void ImperialUnits_UpButton_StoresTheShownStepInMetres()
        {
            var settings = Properties.Settings.Default;
            var (oldMetric, oldScale, oldDepths, oldUnits) = (settings.UnitSystemMetric, settings.ScaleUnitForDepthInRadarGram, settings.MeasureDepthInMeterPerReceiverType, Constants.UnitSystem);
            var container = new ProgramContainer();
            Action<Control> clickUp = editor => typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(editor.Controls.Find("simpleButtonIncrease", true).Single(), new object[] { EventArgs.Empty });
            try
            {
                (settings.UnitSystemMetric, Constants.UnitSystem, settings.ScaleUnitForDepthInRadarGram) = (false, UnitSystemEnum.Imperial, (byte)DepthScaleEnum.Depth);
                var line = new MapObjectDefinition("Line", MapObjectTypeEnum.Line) { Width = 1 };
                using (var width = new SettingWithUpDownControl("SurfaceFeatureWidth", null, SettingWithUpDownControl.SettingTypeEnum.SurfaceFeatureWidth))
                {
                    width.LoadData(line);
                    clickUp(width);
                    Assert.Equal(1 + 0.01 / 3.2808399, line.Width, 6);
                }

                var project = (ProjectInfo)container.Services.GetRequiredService<IProject>();
                project.Samples = 400;
                using (var depth = new SettingWithUpDownControl("ProjectMeasureDepthSetting", project, SettingWithUpDownControl.SettingTypeEnum.Depth))
                {
                    depth.LoadData(project);
                    var edit = depth.Controls.Find("upDownNumericEdit", true).OfType<global::CommonControls.UpDownNumericEdit>().Single();
                    var feet = edit.Value;
                    clickUp(depth);
                    Assert.Equal((double)feet + 0.1 * 3.2808399, (double)edit.Value, 4);
                    Assert.Equal(Utility.GetSamplesFromDepthForProject(project, DepthScaleEnum.Depth, UnitSystemEnum.Imperial, (double)edit.Value, settings.SoilVelocity), project.Samples);
                    Assert.True(project.Samples > 400);
                }
            }
            finally
            {
                container.Dispose();
                (settings.UnitSystemMetric, Constants.UnitSystem, settings.ScaleUnitForDepthInRadarGram, settings.MeasureDepthInMeterPerReceiverType) = (oldMetric, oldUnits, oldScale, oldDepths);
                settings.Save();
            }
        }

        /// <summary>
        /// Connected to the RadarArray stand-in, the time window of a new project raised one step on
        /// the Acquire page (it keeps the depth as the receiver type's default) and the preferences
        /// looked at in the application menu: the next new project gets the samples the receivers
        /// take, and its swath has traces.
        /// </summary>
        [Fact]
        public void TimeWindowRaised_NextNewProject_HasTheReceiversSamplesAndTraces()
        {
            var port = DetectionTests.FreePort();
            var listening = new ManualResetEventSlim();
            var array = DetectionTests.StartRadarArray(port, line => { if (line.Contains("listening for broadcasts")) listening.Set(); });
            var settings = Properties.Settings.Default;
            var (oldRoot, oldChannels, oldLast, oldScale, oldDepths) = (settings.ProjectRootPath, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory, settings.ScaleUnitForDepthInRadarGram, settings.MeasureDepthInMeterPerReceiverType);
            var root = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "ProjectSettingsTests_" + Guid.NewGuid().ToString("N"))).FullName;
            var container = new ProgramContainer();
            var project = (ProjectInfo)container.Services.GetRequiredService<IProject>();
            IChannelConfigurationForArray channels = null;
            try
            {
                Assert.True(listening.Wait(20000), "the stand-in did not start");
                using (var form = container.Services.GetRequiredService<MainForm>())
                {
                    Action<string> click = name => Shown(form, name).PerformClick();
                    // Set after the window is made (on a first start it reloads the settings).
                    settings.ScaleUnitForDepthInRadarGram = (byte)DepthScaleEnum.Time;
                    channels = ConnectedNewProject(form, project, root, port);
                    var projectPage = Pump(() => All(form).OfType<MeasurePanelControl>().FirstOrDefault(o => o.Visible && o.ToolMode == MeasurePanelControl.ModeEnum.CurrentProjectSettings));
                    ClickTile(projectPage, "AcquireOverviewSetting");
                    var page = Pump(() => All(projectPage).OfType<ContainerControlWithBackOk>().FirstOrDefault(o => o.Visible));
                    var edit = All(page).OfType<BaseSettingControl>().Single(o => o.Identifier == "ProjectMeasureDepthSetting").Controls.Find("upDownNumericEdit", true).Single();
                    typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(edit.Controls.Find("simpleButtonIncrease", true).Single(), new object[] { EventArgs.Empty });
                    page.Controls.Find("simpleButton1", true).OfType<Button>().Single().PerformClick();
                    // The preferences looked at in the application menu, which is then closed.
                    click("menuButtonControl1");
                    var accordion = All(form).OfType<DevExpress.XtraBars.Navigation.AccordionControl>().Single();
                    foreach (var element in new[] { "accordionControlPreferences", "accordionControlCloseMenu" })
                        Click(accordion, p => accordion.CalcHitInfo(p).ItemInfo?.Element.Name == element);
                    click("simpleButtonClose");

                    click("simpleButtonNewProject");
                    click("simpleButtonAccept");
                    click("startStopMeasureButton1");
                    Pump(() => project.ProjectStatus.MeasureOngoing && project.GetChannelDataInternal(0).LastTracesNumber > 0);
                    click("startStopMeasureButton1");
                    Pump(() => !project.ProjectStatus.MeasureOngoing);

                    Assert.All(project.ReceiverList, o => Assert.Equal(project.Samples, o.SamplesToUse));
                    // The swath's traces are written once its last pending trace is in, after the stop.
                    Pump(() => Directory.GetFiles(project.ProjectDirectory, "*.iprb").Any(o => new FileInfo(o).Length > 0));
                    Assert.Contains(Directory.GetFiles(project.ProjectDirectory, "*.iprb"), o => new FileInfo(o).Length > 0);
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                if (channels != null)
                    CoreService.DefinedChannelConfigurations.Remove(channels);
                (settings.ProjectRootPath, settings.LastSelectedChannelConfiguration, settings.LastProjectDirectory, settings.ScaleUnitForDepthInRadarGram, settings.MeasureDepthInMeterPerReceiverType) = (oldRoot, oldChannels, oldLast, oldScale, oldDepths);
                settings.Save();
                container.Dispose();
                array.StandardInput.Close();
                if (!array.WaitForExit(5000))
                    array.Kill();
                Directory.Delete(root, true);
            }
        }
    }
}
