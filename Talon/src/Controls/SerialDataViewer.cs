/*
 * Shows raw text from the GPS and total station managers' DataReceivedEvent in a scrolling,
 * numbered list that keeps only the newest 100 rows. LoadData stores the project and receiver
 * manager, subscribes to both static events and sets EnableEvents; the handlers are removed when
 * the window handle is destroyed. Incoming text is moved onto the UI thread, split on newlines and
 * appended, and the pause button makes new data be dropped rather than queued.
 */
using CommonControls;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using System;
using System.Drawing;
using System.Windows.Forms;
using ReceiverManager;

namespace Talon.Controls {
    public partial class SerialDataViewer : BaseControlForProjectData {

        public SerialDataViewer() {
            InitializeComponent();
        }

        public bool UseSkins {
            // Reads true when the default look and feel is in use or the style is Skin; the setter
            // changes only UseDefaultLookAndFeel.
            get { return LookAndFeel.UseDefaultLookAndFeel || LookAndFeel.Style == DevExpress.LookAndFeel.LookAndFeelStyle.Skin; }
            set { LookAndFeel.UseDefaultLookAndFeel = value; }
        }

        public void LoadData(IProject project, QuadaLor.Core.IReceiverManager receiverManager) {
            Project = project;
            ReceiverManager = receiverManager;
            SubscribeEvents();
            EnableEvents = true;
        }

        /// <summary>
        /// The manager events are static and hold this control through its handler, so removing
        /// them here stops calls into a control that no longer has a handle.
        /// </summary>
        protected override void OnHandleDestroyed(EventArgs e) {
            UnsubscribeEvents();
            base.OnHandleDestroyed(e);
        }

        private void PrintIncomingSerial(string data)
        {
            if (!PauseSerialDataListing)
            {
                if (listBoxControl1.InvokeRequired)
                {
                    // Data may arrive on another thread; the call is reposted asynchronously and
                    // the pause flag is checked again when it runs.
                    BeginInvoke((MethodInvoker)delegate () { PrintIncomingSerial(data); });
                    return;
                }
                this.listBoxControl1.BeginUpdate();
                // With Row at 5, "a\nb" adds "5: a" and "6: b"; a trailing newline adds an empty
                // numbered row.
                string[] dataLines = data.Split('\n');
                if (dataLines != null)
                {
                    for (int i = 0; i < dataLines.Length; i++)
                    {
                        this.listBoxControl1.Items.Add(Row.ToString() + ": " + dataLines[i]);
                        Row++;
                    }
                    // Removes the oldest rows from the top.
                    while (this.listBoxControl1.Items.Count > MaxItemsInList)
                    {
                        this.listBoxControl1.Items.RemoveAt(0);
                    }
                    this.listBoxControl1.MakeItemVisible(listBoxControl1.ItemCount - 1);
                }
                this.listBoxControl1.EndUpdate();
            }
        }

        protected override void SubscribeEvents() {
            base.SubscribeEvents();
            global::ReceiverManager.GpsManager.DataReceivedEvent += RawDataReceivedEvent;
            global::ReceiverManager.TotalStationManager.DataReceivedEvent += RawDataReceivedEvent;
        }

        protected override void UnsubscribeEvents() {
            base.UnsubscribeEvents();
            global::ReceiverManager.GpsManager.DataReceivedEvent -= RawDataReceivedEvent;
            global::ReceiverManager.TotalStationManager.DataReceivedEvent -= RawDataReceivedEvent;
        }

        private void SerialDataViewer_Load(object sender, EventArgs e) {
        }
        private void RawDataReceivedEvent(string obj) {
            PrintIncomingSerial(obj);
        }

        private const int MaxItemsInList = 100;
        /// <summary>
        /// Keeps counting after rows are trimmed, so numbers go past 100.
        /// </summary>
        private int Row = 1;
        private bool PauseSerialDataListing = false;

        private void SimpleButtonPauseSerialDataOutput_Click(object sender, EventArgs e)
        {
            PauseSerialDataListing = !PauseSerialDataListing;
            simpleButtonPauseSerialDataOutput.ImageOptions.Image = PauseSerialDataListing ? Talon.Properties.Resources.play_16x16 : Talon.Properties.Resources.pause_16x16;
        }
    }
}
