/*
 * A base user control for editing project data. InitializeControl swaps in a project and receiver
 * manager, dropping the previous event hooks before adding new ones. Value changes mark the
 * control Dirty only while EnableEvents is set. An optional timer runs ResizeDelayedEvent once, a
 * set delay after the parent form finishes a user resize.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using QuadaLor.Core;

namespace CommonControls
{
    public class BaseControlForProjectData : XtraUserControl
    {
        /// <summary>
        /// True between the parent form's ResizeBegin and ResizeEnd; only the change from true to
        /// false restarts the timer.
        /// </summary>
        private bool resizing = false;
        private Timer resizeTimer;
        private IContainer components = null;

        protected bool LoadEventComplete = false;
        protected IProject Project = null;
        protected IReceiverManager ReceiverManager = null;
        protected int TestFunctionOngoing = 0;
        /// <summary>
        /// Defaults to false, so OnControlValueChanged ignores changes until a derived class turns
        /// this on.
        /// </summary>
        protected bool EnableEvents;

        public BaseControlForProjectData()
        {
            InitializeComponent();
        }

        public virtual bool Dirty { get; set; } = false;

        private void SetResizing(bool ongoing)
        {
            if (resizing != ongoing)
            {
                resizing = ongoing;
                if (!resizing)
                {
                    resizeTimer?.Start();
                }
            }
        }

        // Any event listeners and resource should be closed using this function
        public virtual void CleanUp()
        {
            UnsubscribeEvents();
        }

        public virtual bool ControlDeactivated()
        {
            return true;
        }

        /// <summary>
        /// Unsubscribing first releases the old project's hooks before the fields are replaced; a
        /// null receiverManager clears the previous one.
        /// </summary>
        public virtual void InitializeControl(IProject projectInfo, IReceiverManager receiverManager = null)
        {
            UnsubscribeEvents();

            Project = projectInfo;
            ReceiverManager = receiverManager;

            SubscribeEvents();
        }

        protected virtual void OnControlValueChanged()
        {
            if (EnableEvents)
            {
                Dirty = true;
            }
        }

        protected virtual void SubscribeEvents()
        {
            // Do nothing
        }

        protected virtual void UnsubscribeEvents()
        {
            // Do nothing
        }

        protected virtual void ResizeDelayedEvent()
        {

        }

        /// <summary>
        /// Zero discards the timer. Any other value enables it at once and sets the interval, so
        /// with 300 the delayed event runs 300 ms from now and again 300 ms after each form resize
        /// ends.
        /// </summary>
        protected void SetDelayedResizeBehaviour(int ms)
        {
            if (!DesignMode)
            {
                if (ms == 0)
                {
                    resizeTimer?.Stop();
                    resizeTimer = null;
                }
                else
                {
                    // Find the main form
                    Control ctrl = Parent;
                    // Climbs the parent chain to the nearest Form; an unparented control gets no
                    // resize hooks, but the timer still fires once.
                    while (ctrl != null && !(ctrl is Form))
                        ctrl = ctrl.Parent;
                    Form f = ctrl as Form;
                    if (resizeTimer == null)
                    {
                        resizeTimer = new Timer();
                        resizeTimer.Tick += ResizeTimer_Tick; ;
                    }
                    resizeTimer.Enabled = true;
                    resizeTimer.Interval = ms;
                    if (f != null)
                    {
                        f.ResizeBegin += async (s, ea) => { SetResizing(true); };
                        f.ResizeEnd += async (s, ea) => { SetResizing(false); };
                    }
                }
            }
        }

        private void ResizeTimer_Tick(object sender, EventArgs e)
        {
            // Stopping first makes each start yield a single ResizeDelayedEvent call instead of
            // one per interval.
            resizeTimer.Stop();
            ResizeDelayedEvent();
        }

        private void BaseControlForProjectData_Load(object sender, EventArgs e)
        {
            LoadEventComplete = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Runs for both values of disposing, after the base class has disposed.
            UnsubscribeEvents();
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.AutoScaleDimensions = new SizeF(10F, 23F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Margin = new Padding(5, 5, 5, 5);
            this.Name = "BaseControlForProjectData";
            this.Size = new Size(354, 177);
            this.Load += new EventHandler(this.BaseControlForProjectData_Load);
            this.ResumeLayout(false);
        }
    }
}
