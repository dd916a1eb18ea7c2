/*
 * Waits for one position from the total station and shows a countdown while it waits. The
 * constructor registers a callback with the positioning service and starts a one-second timer.
 * Each tick lowers the remaining time. When it reaches zero, the progress panel is swapped for a
 * prompt offering to keep waiting. A total station position stores the data, sets DialogResult to
 * OK and closes the form through the UI thread. Closing unsubscribes the callback and stops the
 * timer.
 */
using System;
using System.Windows.Forms;
using CommonControls;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using Microsoft.Extensions.DependencyInjection;
using ReceiverManager;

namespace Talon.DialogBoxes
{
    public partial class TotalStationWaitForm : XtraForm
    {
        /// <summary>
        /// The caller reads this after the dialog returns OK. It stays null if no total station
        /// position arrived.
        /// </summary>
        public IPosData ReceivedTotalStationData;
        private IPositioningSystemService _positioningSystemService;
        private readonly IProject Project;
        private int TimeLeftToWait;
        private readonly int TimeoutValue;
        private readonly Timer timer;

        public TotalStationWaitForm(IProject project, int timeoutInSeconds)
        {
            InitializeComponent();
            InitLanguage();
            Project = project;
            _positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
            _positioningSystemService.StartListenOnIncomingPositioningMessages(Project, null, TotalStationManager_TotalStationDataReceivedEvent,false);
            timer = new Timer();
            // Timeout and remaining time are kept in milliseconds. Example: 10 seconds becomes
            // 10000.
            TimeoutValue = timeoutInSeconds * 1000;
            TimeLeftToWait = TimeoutValue;
            timer.Interval = 1000;
            timer.Tick += Timer_Tick;
            timer.Enabled = true;
        }
        /// <summary>
        /// Registers the callback again and resets the countdown and controls, so the same form can
        /// wait again after an earlier close.
        /// </summary>
        public void Restart()
        {
            _positioningSystemService.StartListenOnIncomingPositioningMessages(Project, null, TotalStationManager_TotalStationDataReceivedEvent, false);
            simpleButtonContinueWaiting.Visible = false;
            labelControlNoPositionReceived.Visible = false;
            progressPanel1.Visible = true;
            TimeLeftToWait = TimeoutValue;
            timer.Enabled = true;
        }

        private void CloseThisThreadSafe()
        {
            // The position callback may run off the UI thread, so Close is re-posted to the form's
            // thread.
            if (InvokeRequired)
            {
                BeginInvoke((MethodInvoker)delegate () { CloseThisThreadSafe(); });
                return;
            }
            Close();
        }

        private void InitLanguage()
        {
            Text = Resources.TotalStation_Text;
            labelControlNoPositionReceived.Text = Resources.TotalStation_NoPositionReceived_Text;
            progressPanel1.Text = Resources.WaitingForPosition_Text;
            simpleButtonCancel.Text = Resources.Cancel_Text;
            simpleButtonContinueWaiting.Text = Resources.ContinueWaitingQuestion_Text;
        }

        private void SetTimeLeftToWaitText(int timeLeftInMilliSeconds)
        {
            if(progressPanel1.InvokeRequired)
            {
                progressPanel1.BeginInvoke((MethodInvoker)delegate () { SetTimeLeftToWaitText(timeLeftInMilliSeconds); });
                return;
            }
            // At zero the caption drops the seconds; otherwise whole seconds are shown. Example:
            // 9000 ms shows "(9)".
            if (timeLeftInMilliSeconds == 0)
            {
                progressPanel1.Caption = Resources.WaitingForPosition_Text;
            }
            else
            {
                progressPanel1.Caption = string.Format("{0} ({1})",Resources.WaitingForPosition_Text, timeLeftInMilliSeconds / 1000);
            }
        }

        private void TotalStationManager_TotalStationDataReceivedEvent(IPosData data)
        {
            // Positions from other positioning systems are ignored and the wait goes on.
            if (data.PositioningSystem == PositioningSystemEnum.TotalStation)
            {
                ReceivedTotalStationData = data;
                DialogResult = DialogResult.OK;
                CloseThisThreadSafe();
            }
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            // With 10000 ms, the tenth tick reaches 0. That tick stops the timer and shows the
            // continue prompt.
            TimeLeftToWait = TimeLeftToWait - 1000;
            SetTimeLeftToWaitText(TimeLeftToWait);
            if (TimeLeftToWait<=0)
            {
                timer.Enabled = false;
                simpleButtonContinueWaiting.Visible = true;
                labelControlNoPositionReceived.Visible = true;
                progressPanel1.Visible = false;
            }
        }

        private void SimpleButtonContinueWaiting_Click(object sender, EventArgs e)
        {
            simpleButtonContinueWaiting.Visible = false;
            labelControlNoPositionReceived.Visible = false;
            progressPanel1.Visible = true;
            // Continuing restarts a full timeout, not the time that was left.
            TimeLeftToWait = TimeoutValue;
            timer.Enabled = true;
        }

        private void TotalStationWaitForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Unsubscribing stops later positions from calling back into the closed form.
            ReceiverManager.TotalStationManager.TotalStationDataReceivedEvent -= TotalStationManager_TotalStationDataReceivedEvent;
            timer.Enabled = false;
        }
    }
}
