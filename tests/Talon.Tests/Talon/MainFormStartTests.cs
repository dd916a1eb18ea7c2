using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Talon.Controls;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// The program starts: the main window, built by the container of Program's own registrations,
    /// runs its background start-up and then shows the start screen (new, continue or open project).
    /// </summary>
    public class MainFormStartTests
    {
        private static T FindControl<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().FirstOrDefault()
                ?? parent.Controls.Cast<Control>().Select(FindControl<T>).FirstOrDefault(o => o != null);
        }

        [Fact]
        public void MainWindow_FromProgramRegistrations_LoadsStartScreen()
        {
            // Main builds Program.ServiceProvider from CreateHostBuilder; the window reads it.
            var program = typeof(MainForm).Assembly.GetType("Talon.Program");
            var serviceProvider = program.GetProperty("ServiceProvider");
            if (serviceProvider.GetValue(null) == null)
            {
                var host = (IHostBuilder)program.GetMethod("CreateHostBuilder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                serviceProvider.SetValue(null, host.Build().Services);
            }

            using (var form = ((IServiceProvider)serviceProvider.GetValue(null)).GetRequiredService<MainForm>())
            {
                form.Show();
                NewOrContinueProjectControl startScreen = null;
                var deadline = DateTime.Now.AddSeconds(60);
                while ((startScreen == null || !startScreen.Visible) && DateTime.Now < deadline)
                {
                    Application.DoEvents();
                    Thread.Sleep(20);
                    startScreen = FindControl<NewOrContinueProjectControl>(form);
                }

                Assert.NotNull(startScreen);
                Assert.True(startScreen.Visible);
                form.Close();
                Application.DoEvents();
            }
        }
    }
}
