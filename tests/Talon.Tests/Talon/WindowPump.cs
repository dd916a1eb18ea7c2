using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Extensions.Hosting;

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
