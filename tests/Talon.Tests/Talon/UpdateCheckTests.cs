using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// Check for updates (run at start when an update check interval is set): the version file
    /// named by TALON_UPDATE_URL (MainForm.UpdateVersionFileAddress), here a local TalonIIVersion.xml.
    /// </summary>
    public class UpdateCheckTests
    {
        /// <summary>
        /// Runs the main window's update check against a version file and answers "No" to the
        /// question it asks, if any; gives the question's text or null.
        /// </summary>
        private static string CheckForUpdates(MainForm form, string versionFile)
        {
            MainForm.UpdateVersionFileAddress = versionFile;
            string question = null;
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                // The question is a modal message box: it is read and answered from its own loop.
                timer.Tick += (s, e) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(o => o.Text == "Check for updates" && o.Visible);
                    if (box == null)
                        return;
                    question = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.DialogResult = DialogResult.No;
                };
                timer.Start();
                var check = (Task)typeof(MainForm).GetMethod("CheckForUpdatesAsync", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { true });
                for (var deadline = DateTime.Now.AddSeconds(60); !check.IsCompleted && DateTime.Now < deadline; Thread.Sleep(20))
                    Application.DoEvents();
                // A question handed to the window's thread is shown by the next messages.
                for (var deadline = DateTime.Now.AddSeconds(1); question == null && DateTime.Now < deadline; Thread.Sleep(20))
                    Application.DoEvents();
                Assert.True(check.IsCompleted);
            }
            return question;
        }

        [Fact]
        public void CheckForUpdates_AsksOnlyForAHigherVersion()
        {
            var directory = Path.Combine(Path.GetTempPath(), "UpdateCheckTests_" + Guid.NewGuid().ToString("N"));
            var higher = Path.Combine(directory, "higher", "TalonIIVersion.xml");
            var lower = Path.Combine(directory, "lower", "TalonIIVersion.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(higher));
            Directory.CreateDirectory(Path.GetDirectoryName(lower));
            var oldAddress = MainForm.UpdateVersionFileAddress;
            try
            {
                using (var form = ProgramContainer.Shared().GetRequiredService<MainForm>())
                {
                    form.Show();
                    // The check compares with the program's (entry assembly's) file version.
                    File.WriteAllText(higher, "<TalonII><version>99.1.2</version><url>http://127.0.0.1/talon</url></TalonII>");
                    Assert.Equal("Version 99.1.2 is available." + Environment.NewLine + "Open the download page?", CheckForUpdates(form, higher));

                    File.WriteAllText(lower, "<TalonII><version>0.1.0</version><url>http://127.0.0.1/talon</url></TalonII>");
                    Assert.Null(CheckForUpdates(form, lower));
                    form.Close();
                }
            }
            finally
            {
                MainForm.UpdateVersionFileAddress = oldAddress;
                Directory.Delete(directory, true);
            }
        }
    }
}
