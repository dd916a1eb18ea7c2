/*
 * A DevExpress user control with one docked button that starts, resumes or aborts receiver
 * detection on a receiver manager and shows the connection status. LoadData supplies the project
 * and manager, subscribes to their events and does a first refresh. Each event funnels into
 * UpdateUI, which moves onto the UI thread, picks a back colour and caption from the cached scan
 * state and the receiver list, and stores the caption through SetButtonText. The button's Paint
 * handler then builds HTML text from that caption, adding a second hint line that depends on the
 * manager's live state and the abortPending flag. Dispose removes the event handlers that LoadData
 * added.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls.Properties;

namespace CommonControls
{
    public class ConnectControl : DevExpress.XtraEditors.XtraUserControl, IToolForTouchControl
    {
        #region Variables
        
        /// <summary>
        /// Set on an abort click and cleared only when the scan state returns to None, so
        /// the button keeps showing the aborting caption until the stop completes.
        /// </summary>
        private bool abortPending;
        /// <summary>
        /// Set only by LoadData and null until then; the click and paint handlers do nothing while
        /// it is null.
        /// </summary>
        private IReceiverManager ArrayController;
        /// <summary>
        /// Static, so one setting is shared by every instance; it is passed as the last argument of
        /// StartDetectionOfReceivers.
        /// </summary>
        public static bool EnableKeepAliveAfterScan = true;
        /// <summary>
        /// Point size of the main caption line in Paint, taken from the button font on Load and
        /// refreshed after each resize.
        /// </summary>
        private float FontSize;
        private IProject Project;
        /// <summary>
        /// Cached scan state, copied in LoadData and updated by ScanningStateChangedEvent; UpdateUI
        /// switches on this copy, while Click and Paint read the manager's live state.
        /// </summary>
        private QuadaLor.Core.StateForScanningEnum StateForScanning;
        private IContainer components;
        private SimpleButton simpleButtonConnect;
        /// <summary>
        /// Caption chosen by UpdateUI; Paint wraps it in HTML size tags rather than assigning it
        /// directly.
        /// </summary>
        private String buttonText = Resources.Connect_Text;
        #endregion

        #region Constructor

        public ConnectControl()
        {
            InitializeComponent();
            // Sets the user control's own Text, not the button's caption.
            InitLanguage();
        } 


        #endregion

        #region Events
        private void ArrayController_PropertyChangedEvent(String obj)
        {
            UpdateUI();
        }
        private void ConnectControl_Load(object sender, EventArgs e)
        {
            // Records the width at load time, before any later resizing.
            DefaultWidth = Width;
            Font = simpleButtonConnect.Font;
            FontSize = Font.Size;
        }
        private void SimpleButtonConnect_Resize(object sender, EventArgs e)
        {

            SimpleButton btn = (SimpleButton)sender;

            Bitmap img;
            // Picks a source bitmap by client height; heights under 35 use the 16x16 image.
            if (btn.ClientRectangle.Height < 35)
            {
                img = Properties.Resources.Connect_16x16;
            }
            else if (btn.ClientRectangle.Height < 50)
            {
                img = Properties.Resources.Connect_32x32;
            }
            else
            {
                img = Properties.Resources.Connect_32x32;
            }


            // Icon edge is 80% of the height, so a 40-pixel-high button gets a 32x32 icon and
            // anything under 10 pixels high drops the icon.
            int wantedSize = (int)(0.8f * btn.ClientRectangle.Height);

            if (wantedSize < 8)
            {
                simpleButtonConnect.ImageOptions.Image = null;
            }
            else
            {
                img = new Bitmap(img, new Size(wantedSize, wantedSize / 1));
                simpleButtonConnect.ImageOptions.Image = img;
            }



            // The resulting font size is kept in FontSize so the HTML caption drawn in Paint uses
            // the same size.
            simpleButtonConnect.Font = Helper.GetFontToFitControl(simpleButtonConnect, 0.8f, simpleButtonConnect.Text, img.Width, 8);
            FontSize = simpleButtonConnect.Font.Size;
        }
        /// <summary>
        /// One button does three jobs: while the manager waits for the user it resumes, while any
        /// other scan state is active it aborts, and only in the None state does it start a new
        /// detection.
        /// </summary>
        private void SimpleButtonConnect_Click(object sender, EventArgs e)
        {

            if(ArrayController == null)
            {
                return;
            }

            if (ArrayController.StateForScanning == StateForScanningEnum.WaitForUserAction)
            {
                ArrayController.RetryDetection();
                return;
            }

            if (ArrayController.StateForScanning != StateForScanningEnum.None)
            {
                abortPending = true;
                // Invalidate forces an immediate repaint, so the aborting hint shows before
                // StopDetection returns.
                simpleButtonConnect.Invalidate();
                ArrayController.StopDetection(StopScanModeEnum.StopAsSoonAsPossibleAndClearDetectedReceivers);
                return;
            }
            ResultStatus result = ArrayController.StartDetectionOfReceivers(ScanModeForReceiversEnum.FetchSettingsUponAbortion, 1000, 1, EnableKeepAliveAfterScan);

            // Start failures are only reported to the user; the control's state is left as it was.
            if (result.IsError)
            {
                DevExpress.XtraEditors.XtraMessageBox.Show(result.Error, Resources.ConnectionError_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            
        }
        private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum obj)
        {
            UpdateUI();
        }
        private void Receivers_ListChanged()
        {
            UpdateUI();
        }
        /// <summary>
        /// May be raised off the UI thread; UpdateUI handles the marshalling.
        /// </summary>
        private void ArrayController_ScanningStateChangedEvent(object sender, QuadaLor.Core.StateForScanningEnum e)
        {
            StateForScanning = e;

            if (e == StateForScanningEnum.None)
            {
                abortPending = false;
            }

            UpdateUI();
        }
        /// <summary>
        /// The caption is rebuilt on every paint. A pending abort wins over every state hint, the
        /// waiting state shows a resume hint, the three active scan states show an abort hint, and
        /// all other states get a single line.
        /// </summary>
        private void SimpleButtonConnect_Paint(object sender, PaintEventArgs e)
        {
            Control _sender = (Control)sender;
            
            if (ArrayController != null)
            {
                if (!abortPending && ArrayController.StateForScanning == StateForScanningEnum.WaitForUserAction)
                {
                    // Works only because AllowHtmlDraw is enabled in InitializeComponent; the hint
                    // line uses a fixed size of 8.
                    _sender.Text = String.Format("<size={0}>{1}</size><br><size=8>{2}</size>", (int)FontSize, buttonText, Resources.ClickToResumeScanning_Text); 
                    return;
                }
                else if (!abortPending)
                {
                    if (ArrayController.StateForScanning == StateForScanningEnum.RestartScanning ||
                        ArrayController.StateForScanning == StateForScanningEnum.FetchInformationFromDetectedReceivers ||
                        ArrayController.StateForScanning == StateForScanningEnum.ScanningReceivers)
                    {
                        _sender.Text = String.Format("<size={0}>{1}</size><br><size=8>{2}</size>", (int)FontSize, buttonText, Resources.ClickToAbort_Text);
                        return;
                    }
                }

                if (abortPending)
                {
                    _sender.Text = String.Format("<size={0}>{1}</size><br><size=8>{2}</size>", (int)FontSize, buttonText, Resources.Aborting_Text);
                    return;
                }

                _sender.Text = String.Format("<size={0}>{1}</size>", (int)FontSize, buttonText, Resources.Aborting_Text);
            } 
        }
        #endregion

        #region Private Methods
        private void InitLanguage()
        {
            Text = Resources.Connect_Text;
        }
        private void SetButtonText(string value)
        {
            // Repaints only when the caption really changes, so repeated events with the same
            // result cause no extra drawing.
            if (value != buttonText)
            {
                buttonText = value;
                simpleButtonConnect.Invalidate();
            }
        }
        private void UpdateUI()
        {
            if (simpleButtonConnect.InvokeRequired)
            {
                // BeginInvoke queues the same call on the UI thread and returns at once, so the
                // raising thread never waits for the update.
                simpleButtonConnect.BeginInvoke(new Action(() =>
                {
                    UpdateUI();
                }));
                return;
            }
            String newButtonText = Resources.Connect_Text;
            Color backColor;
            switch (StateForScanning)
            {
                case QuadaLor.Core.StateForScanningEnum.None:
                    // With no receivers the colour is cleared and the plain connect caption stays.
                    if (Project.ReceiverList.Count == 0)
                    {
                        backColor = Color.Empty;
                    }
                    else if (Project.IsArraysOkAndConnected())
                    {
                        newButtonText = String.Format("{0} ({1})", Resources.Connected_Text, Project.ReceiverList.Where(o => o.Status.ConnectionStatus == ChannelStatusEnum.Connected).Count());
                        backColor = Constants.ColorOk;
                    }
                    else
                    {
                        backColor = Constants.ColorError;
                        // For example, three receivers with two connected and the project not
                        // reporting OK give "Connect (2)" on the error colour.
                        newButtonText = Resources.Connect_Text ?? "";

                        newButtonText += String.Format(" ({0})", Project.ReceiverList.Where(o => o.Status.ConnectionStatus == ChannelStatusEnum.Connected).Count());
                    }

                    break;
                case QuadaLor.Core.StateForScanningEnum.WaitForUserAction:
                    backColor = Color.LightYellow;
                    // Here and in the default branch the count covers all receivers, not only
                    // connected ones.
                    newButtonText = String.Format("{0} ({1})", Resources.Connected_Text, Project.ReceiverList.Count);
                    break;
                default:
                    backColor = Color.Yellow;
                    newButtonText = String.Format("{0} ({1})", Resources.Connecting_Text, Project.ReceiverList.Count);
                    break;
            }

            if (ArrayController.ReceiverMode == ReceiverConfigurationModeEnum.OneReceiver)
            {
                // Appended after the switch, so the suffix shows in every scan state.
                newButtonText += " - single receiver";
            }


            simpleButtonConnect.Appearance.BackColor = backColor;
            SetButtonText(newButtonText);
        }
        #endregion

        #region Public Methods

        public int DefaultWidth { get; private set; }

        public int ToolType
        {
            get { return 0; }
        }

        /// <summary>
        /// Must run before the control is useful, since UpdateUI reads both Project and
        /// ArrayController; each call adds the handlers again.
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            this.ArrayController = arrayController;
            this.Project = project;

            Project.ArrayStatusChanged += Project_ArrayStatusChanged;
            // The state is copied before subscribing, so the first UpdateUI below already sees the
            // current state.
            StateForScanning = ArrayController.StateForScanning;
            ArrayController.ScanningStateChangedEvent += ArrayController_ScanningStateChangedEvent;
            project.ReceiverList.ListChanged += Receivers_ListChanged;
            ArrayController.PropertyChangedEvent += ArrayController_PropertyChangedEvent;
            UpdateUI();
        }

        public void RefreshData()
        {

        }
        #endregion

        #region Component Designer generated code

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The project is the container's singleton and outlives the control (and its window).
            if (disposing && Project != null)
            {
                Project.ArrayStatusChanged -= Project_ArrayStatusChanged;
                Project.ReceiverList.ListChanged -= Receivers_ListChanged;
                // Manager handlers are removed inside the Project check because LoadData always
                // sets both together.
                ArrayController.ScanningStateChangedEvent -= ArrayController_ScanningStateChangedEvent;
                ArrayController.PropertyChangedEvent -= ArrayController_PropertyChangedEvent;
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.simpleButtonConnect = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // simpleButtonConnect
            // 
            this.simpleButtonConnect.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.simpleButtonConnect.Appearance.Options.UseTextOptions = true;
            this.simpleButtonConnect.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.simpleButtonConnect.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonConnect.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            this.simpleButtonConnect.Location = new System.Drawing.Point(0, 0);
            this.simpleButtonConnect.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.simpleButtonConnect.Name = "simpleButtonConnect";
            this.simpleButtonConnect.Size = new System.Drawing.Size(250, 265);
            this.simpleButtonConnect.TabIndex = 0;
            this.simpleButtonConnect.Text = "Connect";
            this.simpleButtonConnect.Click += new System.EventHandler(this.SimpleButtonConnect_Click);
            this.simpleButtonConnect.Paint += new System.Windows.Forms.PaintEventHandler(this.SimpleButtonConnect_Paint);
            this.simpleButtonConnect.Resize += new System.EventHandler(this.SimpleButtonConnect_Resize);
            // 
            // ConnectControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonConnect);
            this.Margin = new System.Windows.Forms.Padding(5, 5, 5, 5);
            this.Name = "ConnectControl";
            this.Size = new System.Drawing.Size(250, 265);
            this.Load += new System.EventHandler(this.ConnectControl_Load);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
