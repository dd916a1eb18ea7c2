using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ReceiverManager;
using Talon.Properties;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// User settings changed in a run of the program are in its settings file for the next start.
    /// The run is Talon.exe's Main in an application domain of its own, so the settings provider
    /// works with the program's configuration (Talon.exe.config) and user.config as at a start
    /// from ./start.sh; the file is then read afresh (Reload).
    /// </summary>
    public class SettingsRestartTests
    {
        /// <summary>
        /// Runs Talon.exe; once the start screen is up, the settings are changed on the program's
        /// thread and the main window is closed (its closing saves the settings, as Menu > Close does).
        /// </summary>
        private static AppDomain RunProgram(string lastProject)
        {
            var talon = typeof(Settings).Assembly.Location;
            var domain = AppDomain.CreateDomain("Talon", null, new AppDomainSetup { ApplicationBase = Path.GetDirectoryName(talon) });
            domain.SetData("lastProject", lastProject);
            domain.DoCallBack(ChangeSettingsWhenStartScreenIsUp);
            domain.ExecuteAssembly(talon);
            return domain;
        }

        private static void ChangeSettingsWhenStartScreenIsUp()
        {
            NetworkAddressSettings.RequiredIpAddressForRaptor = "127.0.0.1";
            NetworkAddressSettings.ReceiverIpPrefix = "127.10";
            NetworkAddressSettings.BroadcastIpAddress = "127.255.255.255";
            var deadline = DateTime.Now.AddSeconds(60);
            Timer timer = null;
            Application.Idle += (s, e) =>
            {
                if (timer != null)
                    return;
                timer = new Timer { Interval = 100 };
                timer.Tick += (s2, e2) =>
                {
                    var form = Application.OpenForms.OfType<MainForm>().FirstOrDefault();
                    var startScreen = form?.Controls.Find("simpleButtonContinue", true).FirstOrDefault(o => o.Visible);
                    if (startScreen == null && DateTime.Now < deadline)
                        return;
                    timer.Stop();
                    if (startScreen != null)
                    {
                        Settings.Default.LastProjectDirectory = (string)AppDomain.CurrentDomain.GetData("lastProject");
                        Settings.Default.AutoProposeProjectName = false;
                        Settings.Default.SoilVelocity = 120000000UL;
                        Settings.Default.GpsConnectionMethod = 2;
                    }
                    if (form != null)
                        form.Close();
                    else
                        Application.Exit();
                };
                timer.Start();
            };
        }

        private static void ReloadSettings()
        {
            Settings.Default.Reload();
            AppDomain.CurrentDomain.SetData("read", string.Join("|",
                Settings.Default.LastProjectDirectory, Settings.Default.AutoProposeProjectName,
                Settings.Default.SoilVelocity, Settings.Default.GpsConnectionMethod));
        }

        [Fact]
        public void UserSettings_ChangedInARun_AreReadBackFromTheSettingsFile()
        {
            var lastProject = "/tmp/talon-last-project-" + Guid.NewGuid().ToString("N");
            var program = RunProgram(lastProject);
            program.DoCallBack(ReloadSettings);

            Assert.Equal(string.Join("|", lastProject, false, 120000000, 2), program.GetData("read"));
        }
    }
}
