using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Core;
using RaptorData;
using Talon.Controls;
using Talon.Tests.RaptorData;
using Xunit;

namespace Talon.Tests.App
{
    /// <summary>
    /// The program starts: the main window, built by the container of Program's own registrations,
    /// runs its background start-up and then shows the start screen (new, continue or open project).
    /// </summary>
    public class MainFormStartTests : IDisposable
    {
        private readonly SynchronizationContext _previousContext = SynchronizationContext.Current;

        public void Dispose()
        {
            SynchronizationContext.SetSynchronizationContext(_previousContext);
        }

        /// <summary>
        /// Runs what is posted (the background start-up's completion) on the test thread when Pump
        /// drains it: Mono's WinForms context posts to the first thread of the process that made a
        /// control, which may be another test's.
        /// </summary>
        private sealed class PumpedContext : SynchronizationContext
        {
            public readonly ConcurrentQueue<Action> Posted = new ConcurrentQueue<Action>();

            public override void Post(SendOrPostCallback d, object state) => Posted.Enqueue(() => d(state));

            public override SynchronizationContext CreateCopy() => this;
        }

        private static readonly PumpedContext Context = new PumpedContext();

        private static T FindControl<T>(Control parent) where T : Control
        {
            return parent.Controls.OfType<T>().FirstOrDefault()
                ?? parent.Controls.Cast<Control>().Select(FindControl<T>).FirstOrDefault(o => o != null);
        }

        /// <summary>
        /// The main window as Main makes it: Program.ServiceProvider from CreateHostBuilder, the form
        /// from the container, shown and pumped until its start screen is up.
        /// </summary>
        private static MainForm StartMainWindow(out NewOrContinueProjectControl startScreen)
        {
            var form = ProgramContainer.Shared().GetRequiredService<MainForm>();
            SynchronizationContext.SetSynchronizationContext(Context);
            form.Show();
            startScreen = Pump(form, () => FindControl<NewOrContinueProjectControl>(form), o => o.Visible);
            return form;
        }

        private static T Pump<T>(Form form, Func<T> find, Func<T, bool> done) where T : class
        {
            T found = null;
            var deadline = DateTime.Now.AddSeconds(60);
            while ((found == null || !done(found)) && DateTime.Now < deadline)
            {
                Application.DoEvents();
                while (Context.Posted.TryDequeue(out var posted))
                    posted();
                Thread.Sleep(20);
                found = find();
            }
            return found;
        }

        [Fact]
        public void MainWindow_FromProgramRegistrations_LoadsStartScreen()
        {
            using (var form = StartMainWindow(out var startScreen))
            {
                Assert.NotNull(startScreen);
                Assert.True(startScreen.Visible);
                form.Close();
                Application.DoEvents();
            }
        }

        /// <summary>
        /// The start screen's Open button, set to shrink its pressed frame, is drawn shrunk when
        /// pressed (its background left in the corner), though New, made after it, is not set so.
        /// </summary>
        [Fact]
        public void StartScreen_PressedButton_IsDrawnWithItsOwnSizeSetting()
        {
            using (var form = StartMainWindow(out var startScreen))
            {
                var open = startScreen.Controls.Find("simpleButtonOpenProject", true).OfType<global::CommonControls.UltraflatButton>().Single();
                open.SizeChangedWhenPressed = true;
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(open, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
                using (var bitmap = new Bitmap(open.Width, open.Height))
                {
                    using (var graphics = Graphics.FromImage(bitmap))
                        typeof(Control).GetMethod("OnPaint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(open, new object[] { new PaintEventArgs(graphics, open.ClientRectangle) });
                    Assert.Equal(open.Appearance.BackColor.ToArgb(), bitmap.GetPixel(1, 1).ToArgb());
                }
                form.Close();
                Application.DoEvents();
            }
        }

        [Fact]
        public void ContinueLastProject_OpensItWithTheProjectTools()
        {
            var directory = Path.Combine(Path.GetTempPath(), "MainFormStartTests_" + Guid.NewGuid().ToString("N"));
            var lastProject = ProjectTests.NewProject();
            Assert.True(lastProject.SetProjectDirectory(directory, true).IsSuccess);
            Assert.True(lastProject.CheckAndWriteProjectSettings().IsSuccess);
            Talon.Properties.Settings.Default.LastProjectDirectory = directory;
            try
            {
                using (var form = StartMainWindow(out var startScreen))
                {
                    var continueButton = startScreen.Controls.Find("simpleButtonContinue", true).OfType<Button>().Single();
                    Assert.True(continueButton.Enabled);
                    continueButton.PerformClick();

                    var projectTools = Pump(form, () => FindControl<MeasurePanelControl>(form), o => o.Visible);
                    Assert.NotNull(projectTools);
                    Assert.Null(FindControl<NewOrContinueProjectControl>(form)?.Parent);
                    var project = (IProject)ProgramContainer.Shared().GetRequiredService<IProject>();
                    Assert.Equal(directory, project.ProjectDirectory);
                    form.Close();
                    Application.DoEvents();
                }
            }
            finally
            {
                Directory.Delete(directory, true);
            }
        }
    }
}
