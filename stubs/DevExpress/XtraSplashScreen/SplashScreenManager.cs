// Stand-in for DevExpress.XtraSplashScreen.SplashScreenManager (DevExpress WinForms, not served by any
// package registry). It shows a splash form or a wait form (created from the given type) on the UI
// thread, centred on the parent form (a wait form in a topmost popup window that takes no keyboard
// focus), and closes it after ClosingDelay milliseconds.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.XtraSplashScreen
{
    public class SplashScreenManager : Component
    {
        private static Form splashForm;
        private readonly Form parentForm;
        private readonly Type waitFormType;
        private Form waitForm;

        public SplashScreenManager(Form parentForm, Type splashFormType, bool useFadeIn, bool useFadeOut)
        {
            this.parentForm = parentForm;
            waitFormType = splashFormType;
        }

        /// <summary>Milliseconds to wait before a wait form closes.</summary>
        public int ClosingDelay { get; set; }

        public bool IsSplashFormVisible => waitForm != null && !waitForm.IsDisposed && waitForm.Visible;

        public void ShowWaitForm()
        {
            if (IsSplashFormVisible || waitFormType == null)
                return;
            waitForm = (Form)Activator.CreateInstance(waitFormType);
            var window = new WaitFormWindow(waitForm);
            Rectangle r = parentForm != null && parentForm.Visible ? parentForm.Bounds : Screen.PrimaryScreen.WorkingArea;
            window.Location = new Point(r.X + (r.Width - window.Width) / 2, r.Y + (r.Height - window.Height) / 2);
            window.Show();
            window.Refresh();
        }

        public void CloseWaitForm()
        {
            Close(waitForm?.Parent, ClosingDelay);
            waitForm = null;
        }

        public static void ShowForm(Type type)
        {
            if (splashForm != null && !splashForm.IsDisposed)
                return;
            splashForm = (Form)Activator.CreateInstance(type);
            splashForm.StartPosition = FormStartPosition.CenterScreen;
            Show(splashForm, null);
        }

        public static void CloseForm(bool throwException, int delay, Form parentForm)
        {
            if (splashForm == null && throwException)
                throw new InvalidOperationException("Splash Form is not displayed");
            Close(splashForm, delay);
            splashForm = null;
            parentForm?.Activate();
        }

        private static void Show(Form form, Form parent)
        {
            form.ShowInTaskbar = false;
            form.TopMost = true;
            if (parent != null && parent.Visible)
            {
                form.StartPosition = FormStartPosition.Manual;
                Rectangle r = parent.Bounds;
                form.Location = new Point(r.X + (r.Width - form.Width) / 2, r.Y + (r.Height - form.Height) / 2);
            }
            else if (form.StartPosition != FormStartPosition.CenterScreen)
                form.StartPosition = FormStartPosition.CenterScreen;
            form.Show();
            form.Refresh();
        }

        /// <summary>
        /// Disposes the window, not sends it a close: Mono drops a Form's close while a modal dialog
        /// (a message box) is up, and the wait form stayed on screen.
        /// </summary>
        private static void Close(Control window, int delay)
        {
            if (window == null || window.IsDisposed)
                return;
            if (delay <= 0)
            {
                window.Dispose();
                return;
            }
            var timer = new Timer { Interval = delay };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                if (!window.IsDisposed)
                    window.Dispose();
            };
            timer.Start();
        }

        /// <summary>
        /// The window a wait form is shown in, the form a child of it: a topmost popup window that
        /// takes no keyboard focus. A Form shown under Mono takes it, and when the wait form closed
        /// no window had it: the main window's keys stopped, and clicks on its buttons did not bring
        /// them back (Mono focuses a clicked control only in a form that has the focus).
        /// </summary>
        private class WaitFormWindow : DevExpress.Utils.TopmostPopupControl
        {
            public WaitFormWindow(Form form)
            {
                form.TopLevel = false;
                form.Location = Point.Empty;
                Controls.Add(form);
                // Made at once, hidden: Show makes no window for a control without a parent under Mono.
                CreateControl();
                Visible = false;
                // Shown while this window is hidden, so Mono finds nothing in it to focus.
                form.Show();
                Size = form.Size;
            }
        }
    }
}
