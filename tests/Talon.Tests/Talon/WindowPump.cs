using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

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
    }
}
