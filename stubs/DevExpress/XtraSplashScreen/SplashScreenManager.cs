// Stand-in for DevExpress.XtraSplashScreen.SplashScreenManager (DevExpress WinForms, not served by any
// package registry). It shows a splash form or a wait form (created from the given type) on the UI
// thread, centred on the parent form, and closes it after ClosingDelay milliseconds.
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
            Show(waitForm, parentForm);
        }

        public void CloseWaitForm()
        {
            Close(waitForm, ClosingDelay);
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

        private static void Close(Form form, int delay)
        {
            if (form == null || form.IsDisposed)
                return;
            if (delay <= 0)
            {
                form.Close();
                return;
            }
            var timer = new Timer { Interval = delay };
            timer.Tick += (s, e) =>
            {
                timer.Dispose();
                if (!form.IsDisposed)
                    form.Close();
            };
            timer.Start();
        }
    }
}
