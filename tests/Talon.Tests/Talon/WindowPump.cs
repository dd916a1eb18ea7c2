using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.Hosting;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using RaptorData;

namespace Talon.Tests.App
{
    /// <summary>
    /// What the main-window tests share: the controls below a window, and its messages run until
    /// what a test waits for has come.
    /// </summary>
    internal static class WindowPump
    {
        internal static IEnumerable<Control> All(Control parent) => parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c)));

        /// <summary>Runs the messages until find gives something (at most 60 s); gives it, or null.</summary>
        internal static T Pump<T>(Func<T> find) where T : class
        {
            T found = null;
            for (var deadline = DateTime.Now.AddSeconds(60); found == null && DateTime.Now < deadline; Thread.Sleep(20))
            {
                Application.DoEvents();
                found = find();
            }
            return found;
        }

        /// <summary>Runs the messages until done holds (at most 60 s).</summary>
        internal static void Pump(Func<bool> done)
        {
            for (var deadline = DateTime.Now.AddSeconds(60); !done() && DateTime.Now < deadline; Thread.Sleep(20))
                Application.DoEvents();
        }

        /// <summary>A click where the pointer is put on the control's first point that at takes.</summary>
        internal static void Click(Control control, Func<Point, bool> at)
        {
            var point = Enumerable.Range(0, control.Height / 2).SelectMany(y => Enumerable.Range(0, control.Width / 2).Select(x => new Point(2 * x, 2 * y))).First(at);
            Cursor.Position = control.PointToScreen(point);
            foreach (var name in new[] { "OnMouseDown", "OnMouseUp", "OnClick" })
                typeof(Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control,
                    new object[] { name == "OnClick" ? EventArgs.Empty : new MouseEventArgs(MouseButtons.Left, 1, point.X, point.Y, 0) });
        }

        /// <summary>The button of that name once it is shown and enabled.</summary>
        internal static Button Shown(Control form, string name) =>
            Pump(() => All(form).OfType<Button>().FirstOrDefault(o => o.Name == name && o.Visible && o.Enabled));

        /// <summary>
        /// The window shown and connected by its Connect button to the RadarArray stand-in on port,
        /// and a new project accepted under root with the configuration made for the detected
        /// receivers, the last chosen one, so the project takes it without asking; that
        /// configuration is returned.
        /// </summary>
        internal static IChannelConfigurationForArray ConnectedNewProject(MainForm form, ProjectInfo project, string root, int port)
        {
            // Set after the window is made (on a first start it reloads the settings).
            Properties.Settings.Default.ProjectRootPath = root;
            ((Ethernet)typeof(MainForm).GetField("_eth", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Port = port;
            form.Show();
            Shown(form, "simpleButtonConnect").PerformClick();
            Pump(() => project.ReceiverList.Count == 3 && project.IsArraysOkAndConnected());
            var channels = project.FindOrCreateChannelConfigurationFromDetectedReceivers(Guid.Empty, out _);
            Properties.Settings.Default.LastSelectedChannelConfiguration = channels.Id;
            Shown(form, "simpleButtonNewProject").PerformClick();
            Shown(form, "simpleButtonAccept").PerformClick();
            return channels;
        }
    }

    /// <summary>
    /// Program.ServiceProvider, which the main window and the controls read: the program's own
    /// container, built as Main builds it (Program.CreateHostBuilder). An instance makes a container
    /// of its own the program's (its project singleton is the program's project) until it is
    /// disposed, which puts the earlier one back.
    /// </summary>
    internal sealed class ProgramContainer : IDisposable
    {
        private static readonly PropertyInfo ServiceProvider = typeof(MainForm).Assembly.GetType("Talon.Program").GetProperty("ServiceProvider");

        private readonly object _previous = ServiceProvider.GetValue(null);

        internal ProgramContainer() => ServiceProvider.SetValue(null, Services = Build());

        internal IServiceProvider Services { get; }

        public void Dispose() => ServiceProvider.SetValue(null, _previous);

        /// <summary>Program.ServiceProvider as Main sets it, built once when nothing set it before.</summary>
        internal static IServiceProvider Shared()
        {
            if (ServiceProvider.GetValue(null) == null)
                ServiceProvider.SetValue(null, Build());
            return (IServiceProvider)ServiceProvider.GetValue(null);
        }

        private static IServiceProvider Build() =>
            ((IHostBuilder)ServiceProvider.DeclaringType.GetMethod("CreateHostBuilder", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null)).Build().Services;
    }
}
