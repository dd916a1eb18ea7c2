/*
 * Wraps a single button that raises Clicked when pressed, leaving the setup action to whoever
 * subscribes. LoadData stores the project and subscribes to the receiver manager's measurement
 * start/stop event. Each such event re-evaluates enablement, so the control is disabled while a
 * measurement is ongoing. Text and SuperTip pass straight through to the inner button.
 */
using CommonControls;
using QuadaLor.Core;
using QuadaLor.Language;
using System;

namespace Talon.Controls
{
    //A user control containing 1 total station setup button
    public partial class TotalStationSetupButtonControl : DevExpress.XtraEditors.XtraUserControl, IToolForTouchControl
    {
        public int DefaultWidth { get; private set; }

        IProject? Project;

        //A click event for this button (it exists simply to couple the button for this control to the main form)
        public event EventHandler? Clicked;

        public TotalStationSetupButtonControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the localized caption replaces the designer text.
            InitLanguage();
        }

        private void InitLanguage()
        {
            Text = Resources.SetTotalStation_Text;
        }

        public DevExpress.Utils.SuperToolTip SuperTip 
        {
            get => simpleButtonSetupTotalStation.SuperTip;
            set => simpleButtonSetupTotalStation.SuperTip = value;
        }

        /// <summary>
        /// Forwards to the inner button, so the control's Text and the visible caption are the same
        /// value.
        /// </summary>
        public override string Text { get => simpleButtonSetupTotalStation.Text;
            set => simpleButtonSetupTotalStation.Text = value;
        }

        public int ToolType => 10;

        /// <summary>
        /// UpdateUI dereferences Project, so this must be called before any measurement event can
        /// arrive.
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            Project = project;
            arrayController.StartAndStopMeasureProgressEvent += ArrayController_StartAndStopMeasureProgressEvent;
            UpdateUI();
        }

        public void RefreshData()
        {
        }

        private void UpdateUI()
        {
            //Cross-thread operation?
            if (simpleButtonSetupTotalStation.InvokeRequired)
            {
                // The event may arrive off the UI thread; BeginInvoke re-runs this method
                // asynchronously on the button's thread.
                simpleButtonSetupTotalStation.BeginInvoke(new Action(() => { UpdateUI(); }));
                return;
            }

            Enabled = !Project!.ProjectStatus.MeasureOngoing;
        }

        private void MarkerControl_Load(object sender, EventArgs e)
        {
            // Captures the width at load time, before any later layout changes.
            DefaultWidth = this.Width;
            Font = simpleButtonSetupTotalStation.Font;
        }

        private void SimpleButtonMarker_Resize(object sender, EventArgs e)
        {
        }

        private void SimpleButtonSetupTotalStation_Click(object sender, EventArgs e)
        {
            Clicked?.Invoke(this, new EventArgs());
        }

        private void ArrayController_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            UpdateUI();
        }
    }
}
