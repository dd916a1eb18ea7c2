/*
 * A touch-tool button that raises Clicked when pressed and enables itself only while the
 * measurement system is idle. LoadData must run first: it stores the project and receiver manager
 * and subscribes to measurement start and stop, scanning-state and receiver-list changes. Each of
 * these events re-evaluates the enabled state through UpdateUI. Resizing rescales the button icon
 * to the height that Helper derives from the button height.
 */
using CommonControls;
using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;
using QuadaLor.Core;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Talon.Properties;

namespace Talon.Controls
{
    public partial class TraceViewButtonControl : XtraUserControl, IToolForTouchControl
    {
        /// <summary>
        /// Set once, from the control's width when it loads, so later docking or resizing does not
        /// change it.
        /// </summary>
        public int DefaultWidth { get; private set; }

        public event EventHandler Clicked;

        private IReceiverManager ArrayController;

        private IProject Project;

        public TraceViewButtonControl()
        {
            InitializeComponent();
        }

        public DevExpress.Utils.SuperToolTip SuperTip 
        {
            get => simpleButtonTraceView.SuperTip;
            set => simpleButtonTraceView.SuperTip = value;
        }

        public int ToolType => (int)ToolTypeEnum.EmbeddedTool;

        /// <summary>
        /// Both arguments must be non-null, because UpdateUI reads them on every event. The final
        /// UpdateUI call makes the initial enabled state match the project without waiting for an
        /// event.
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            this.Project = project;
            this.ArrayController = arrayController;

            arrayController.StartAndStopMeasureProgressEvent += ArrayController_StartAndStopMeasureProgressEvent;
            arrayController.ScanningStateChangedEvent += ArrayController_ScanningStateChangedEvent;
            Project.ReceiverList.ListChanged += Receivers_ListChanged;
            UpdateUI();
        }

        private void UpdateUI()
        {
            // Events can arrive on other threads; BeginInvoke queues the same method on the UI
            // thread, so Enabled is only written there.
            if (simpleButtonTraceView.InvokeRequired)
            {
                simpleButtonTraceView.BeginInvoke(new Action(() => UpdateUI()));
                return;
            }
            // Enabled only when idle: no measurement running, at least one receiver, all arrays
            // reported OK, scanner not in use, and at least one receiver connected. An empty
            // receiver list always leaves the control disabled.
            this.Enabled = !Project.ProjectStatus.MeasureOngoing
                && Project.ReceiverList.Count > 0
                && Project.ReceiverList.ArrayInformation.AreAllArraysOk
                && ArrayController.StateForScanning == StateForScanningEnum.None
                && Project.ReceiverList.Any(o => o.Status.ConnectionStatus == ChannelStatusEnum.Connected);
        }

        /// <summary>
        /// Nothing to refresh, because the enabled state is kept current by the events subscribed
        /// in LoadData.
        /// </summary>
        public void RefreshData() { }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            var button = simpleButtonTraceView;

            var height = Helper.GetImageHeight(button.Height);
            var imageSize = button.ImageOptions.GetImageSize();
            // A new bitmap is created only when the target height differs from the current image
            // height, so resizes that keep the same height reuse the image.
            if (height != imageSize.Height)
            {
                var newImage = new Bitmap(simpleButtonTraceView.ImageOptions.Image, new Size(height, height));
                button.ImageOptions.Image = newImage;
            }
        }

        private void Control_Load(object sender, EventArgs e)
        {
            DefaultWidth = Width;
            Font = simpleButtonTraceView.Font;
        }

        private void SimpleButtonTraceView_Click(object sender, EventArgs e)
        {
            // The sender is this control rather than the inner button.
            Clicked?.Invoke(this, new EventArgs());
        }

        private void Receivers_ListChanged()
        {
            UpdateUI();
        }

        private void ArrayController_ScanningStateChangedEvent(object sender, StateForScanningEnum e)
        {
            UpdateUI();
        }

        private void ArrayController_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            UpdateUI();
        }
    }
}
