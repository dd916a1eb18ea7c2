using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using QuadaLor.Core;
using Talon.Controls;
using Xunit;
using static Talon.Tests.App.WindowPump;

namespace Talon.Tests.App
{
    /// <summary>
    /// Project jobs as the user starts them: a new project from the start screen, a channel
    /// configuration from the application menu's channel list.
    /// </summary>
    public class ProjectJobsTests
    {
        private static T Find<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().FirstOrDefault(o => o.Visible)
                ?? parent.Controls.Cast<Control>().Select(Find<T>).FirstOrDefault(o => o != null);
        }

        /// <summary>Program.ServiceProvider as Main sets it (the controls read it).</summary>
        private static IServiceProvider ProgramServices()
        {
            var program = typeof(MainForm).Assembly.GetType("Talon.Program");
            var services = program.GetProperty("ServiceProvider");
            if (services.GetValue(null) == null)
                services.SetValue(null, ((IHostBuilder)program.GetMethod("CreateHostBuilder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null)).Build().Services);
            return (IServiceProvider)services.GetValue(null);
        }

        [Fact]
        public void NewProject_AcceptedOnTheStartScreen_CreatesAndOpensTheProjectFolder()
        {
            var root = Path.Combine(Path.GetTempPath(), "ProjectJobsTests_" + Guid.NewGuid().ToString("N"));
            var settings = Properties.Settings.Default;
            var (oldRoot, oldAuto) = (settings.ProjectRootPath, settings.AutoProposeProjectName);
            settings.ProjectRootPath = root;
            settings.AutoProposeProjectName = true;
            try
            {
                // The projects' root folder must exist (the project folder is made inside it).
                Directory.CreateDirectory(root);
                // The project is the container's singleton: one left open by an earlier test is
                // closed, or the main window would skip the start screen.
                var provider = ProgramServices();
                provider.GetRequiredService<IProject>().SetProjectDirectory(null, false);
                using (var form = provider.GetRequiredService<MainForm>())
                {
                    form.Show();
                    var startScreen = Pump(() => Find<NewOrContinueProjectControl>(form));
                    startScreen.Controls.Find("simpleButtonNewProject", true).OfType<Button>().Single().PerformClick();

                    var newProject = Pump(() => Find<ContainerControlWithConfirmCancel>(form));
                    var panel = Find<MeasurePanelControl>(form);
                    ((IProject)typeof(MeasurePanelControl).GetField("_project", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(panel)).Name = "Site A";
                    newProject.Controls.Find("simpleButtonAccept", true).OfType<Button>().Single().PerformClick();

                    var directory = Path.Combine(root, "Site A");
                    Assert.True(Directory.Exists(directory));
                    Assert.Equal(directory, provider.GetRequiredService<IProject>().ProjectDirectory);
                    Assert.Equal(directory, settings.LastProjectDirectory);
                    Assert.Null(newProject.Parent);
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                settings.ProjectRootPath = oldRoot;
                settings.AutoProposeProjectName = oldAuto;
                settings.Save();
                if (Directory.Exists(root))
                    Directory.Delete(root, true);
            }
        }

        [Fact]
        public void ChannelList_NewConfigurationConfirmed_IsSavedAsChcFile()
        {
            var file = Path.Combine(Constants.FolderForChannelConfigurations, "Channel config.chc");
            CoreService.DefinedChannelConfigurations?.RemoveAll(o => o.Name == "Channel config");
            ProgramServices();
            try
            {
                using (var form = new Form { Size = new System.Drawing.Size(900, 700) })
                {
                    // As ApplicationMenuControl shows it (Channels).
                    var channels = new ChannelListControl { Dock = DockStyle.Fill };
                    form.Controls.Add(channels);
                    channels.LoadData(null);
                    form.Show();
                    channels.Controls.Find("simpleButtonNew", true).OfType<Button>().Single().PerformClick();
                    var editor = Pump(() => Find<ContainerControlWithBackOk>(form));
                    editor.Controls.Find("simpleButtonOk", true).OfType<Button>().Single().PerformClick();

                    Assert.True(File.Exists(file));
                    Assert.Contains(CoreService.DefinedChannelConfigurations, o => o.Name == "Channel config");
                }
            }
            finally
            {
                File.Delete(file);
                CoreService.DefinedChannelConfigurations?.RemoveAll(o => o.Name == "Channel config");
            }
        }
            [Fact]
        public void Preferences_ClosedMenu_SavesTheEditedValueToTheSettings()
        {
            ProgramServices();
            var settings = Properties.Settings.Default;
            var old = settings.MissedTracesInRowBeforeWarning;
            try
            {
                // As ApplicationMenuControl shows it (Preferences) and saves it when the menu closes.
                using (var preferences = new PreferencesControl { ShowWindowSettings = false })
                {
                    preferences.LoadData();
                    var values = typeof(PreferencesControl).GetField("p", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(preferences);
                    var missed = values.GetType().GetProperty("MissedTracesBeforeWarning");
                    missed.SetValue(values, Convert.ChangeType(old + 3, missed.PropertyType));
                    preferences.SaveData();
                }
                Assert.Equal(old + 3, (int)settings.MissedTracesInRowBeforeWarning);
            }
            finally
            {
                settings.MissedTracesInRowBeforeWarning = old;
                settings.Save();
            }
        }
    }
}
