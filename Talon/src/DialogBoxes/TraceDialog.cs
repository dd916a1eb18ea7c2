/*
 * Shows the project's channel traces in a paged trace view and lets the user set time zero for one
 * receiver or for all of them. InitializeControl must run before the dialog loads: it snapshots
 * the channel zero levels, sets up the trace view and picks the adjustment target. Load then fits
 * the form, sets a default threshold and enables the change handlers. Pressing the activate button
 * reveals the adjustment panel and the save button. On closing, Save stores zero levels per
 * receiver when something changed, and Cancel writes the snapshot back. In developer mode, the
 * stack controls push receiver settings to every receiver and mirror stack changes the trace view
 * reports for the first receiver.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using Talon.Controls;
using Talon.Properties;
using static Talon.Controls.TraceViewCollectionControl;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Dialog box for viewing traces and adjusting time zero.
    /// </summary>
    public class TraceDialog : XtraForm
    {
        #region - Private member variables - 
        /// <summary>
        /// Channel zero levels in channel order, copied in InitializeControl; Cancel writes them
        /// back. Stays null when there are no receivers or GetChannels returns null, and then
        /// Cancel restores nothing.
        /// </summary>
        private ushort[] _zeroLevelsAtStart;
        /// <summary>
        /// Set only by the auto-set button and never cleared, so after one auto-set Save stores
        /// zero levels even if nothing else changed.
        /// </summary>
        private bool _dirty;
        /// <summary>
        /// False until the end of Load. The threshold and stack handlers check it, so values
        /// written by code before then are not sent to channels or receivers.
        /// </summary>
        private bool EnableEvents;
        /// <summary>
        /// Gates the trace view's Resize handler, so layout during InitializeComponent does not
        /// resize the form.
        /// </summary>
        private bool loadComplete;
        private IProject ProjectData; //Used for init
        private IReceiverManager ReceiverManager;
        /// <summary>
        /// Holds the view from the last selection event. Checking All channels clears the trace
        /// view's selection but not this field, so unchecking again targets this view's receiver.
        /// </summary>
        private SingleTraceViewControl SelectedView = null;
        /// <summary>
        /// Set by activation and never cleared; FormClosing reads it.
        /// </summary>
        private bool timeZeroAdjustmentActivated;
        #endregion

        #region Construction, destruction and initialization
        /// <summary>
        /// Constructor.
        /// </summary>
        public TraceDialog()
        {
            // Builds the controls and hooks their events, so it must run before any control is
            // touched below.
            InitializeComponent();

            this.Icon = CommonControls.Helper.HostIcon;

            // The activate button sits where the hidden adjustment panel will appear, and
            // activation swaps the two.
            simpleButtonActivateTimeZero.Location = tablePanel1.Location;
            // ProjectData is still null here, so the handler does nothing. InitializeControl
            // repeats the call once the project is set.
            checkEditAdjustAllChannels.Checked = true;

            if (Settings.Default.DeveloperMode)
            {
                upDownStacks.Visible = true;
                // The stack handlers are hooked only here, so outside developer mode the hidden
                // stack controls never send settings.
                upDownStacks.upDownNumericEdit1.EditValueChanged += UpDownStacks_EditValueChanged;
                upDownStacks.checkEdit.CheckedChanged += UpDownStacks_CheckedChanged;

                // Stacks are whole numbers from 1 to 512, and these controls exist only in
                // developer mode.
                upDownStacks.upDownNumericEdit1.Properties.MaxValue = 512;
                upDownStacks.upDownNumericEdit1.Properties.EditMask = "f0";
                upDownStacks.upDownNumericEdit1.Properties.MinValue = 1;
                upDownStacks.CheckBoxTitle = "Autostacks";
                // Lets stack counts reported by the trace view flow back into the up-down.
                traceViewControl1.StacksChangedForFirstReceiverEvent += TraceViewControl1_StacksChangedForFirstReceiverEvent;

                // Only the caption changes; the click handler still restores the starting zero
                // levels.
                simpleButtonCancel.Text = "Close";
            }
        }
        #endregion

        /// <summary>
        /// True after the auto-set, or when the trace view reports its own changes.
        /// </summary>
        private bool Dirty
        {
            get
            {
                // The non-short-circuit | always reads the trace view's flag. Example: with no
                // auto-set and the view reporting true, the result is true.
                var c = traceViewControl1.Dirty;
                return _dirty | c;
            }
        }


        #region --- Public functions ---

        /// <summary>
        /// Must be called before the dialog loads, because Load reads ProjectData.BitMode. The cast
        /// requires a RaptorData.ProjectInfo. With an empty receiver list nothing is set up and the
        /// stack controls keep their defaults.
        /// </summary>
        public virtual void InitializeControl(IProject projectInfo, IReceiverManager receiverManager = null)
        {
            // Both fields are stored even when the receiver list is empty, so Load can still read
            // BitMode.
            ProjectData = projectInfo;
            ReceiverManager = receiverManager;
            if (projectInfo.ReceiverList.Count > 0)
            {
                // Any other IProject implementation makes this cast throw InvalidCastException.
                var info = (RaptorData.ProjectInfo)projectInfo;
                var chs = info.GetChannels();
                if (chs != null)
                {
                    // The snapshot is taken before the trace view is initialized below.
                    _zeroLevelsAtStart = chs.Select(o => o.ZeroLevel).ToArray();
                }
                traceViewControl1.InitializeControl(ProjectData, ReceiverManager);

                // Checked is true from the constructor unless changed since, so this sets the
                // adjustment control to every receiver now that ProjectData is known.
                if (checkEditAdjustAllChannels.Checked)
                    CheckEditAdjustAllChannels_CheckedChanged(checkEditAdjustAllChannels, EventArgs.Empty);

                // Only the first receiver's stacks and auto-stacks are shown, even with several
                // receivers.
                upDownStacks.upDownNumericEdit1.Value = projectInfo.ReceiverList[0].Stacks;
                upDownStacks.checkEdit.Checked = projectInfo.ReceiverList[0].AutoStacks;
            }
        }
        #endregion

        #region --- Private functions ---

        /// <summary>
        /// Both buttons stay hidden when every channel fits. Example: with 8 channels and 4 shown,
        /// first index 0 shows only Next and first index 4 shows only Prev.
        /// </summary>
        private void CheckPrevNextButtons()
        {
            // Before InitializeControl there is no channel count, and the buttons keep their
            // current visibility.
            if (ProjectData != null)
            {
                var channelsShownIsSmallerThanCount = traceViewControl1.ChannelsShown < ProjectData.ChannelCountForCurrentSwath;
                simpleButtonNext.Visible = channelsShownIsSmallerThanCount && traceViewControl1.FirstChannelIndex + traceViewControl1.ChannelsShown < ProjectData.ChannelCountForCurrentSwath;
                simpleButtonPrevious.Visible = channelsShownIsSmallerThanCount && traceViewControl1.FirstChannelIndex > 0;
            }
        }

        /// <summary>
        /// Redraws one view on its UI thread. A call from another thread posts itself back with
        /// BeginInvoke and returns without waiting.
        /// </summary>
        private void RefreshView(SingleTraceViewControl view)
        {
            if (view.InvokeRequired)
            {
                view.BeginInvoke(new Action(() => { RefreshView(view); }));
            }
            else
            {
                view.Refresh();
            }
        }


        /// <summary>
        /// InvokeRequired means the stacks event can arrive on another thread. BeginInvoke queues
        /// the write to the UI thread and returns without waiting.
        /// </summary>
        private void UpdateStacksValueInControl(uint stacks)
        {
            if (upDownStacks.InvokeRequired)
            {
                upDownStacks.BeginInvoke(new Action(() => { UpdateStacksValueInControl(stacks); }));
            }
            else
            {
                upDownStacks.upDownNumericEdit1.Value = stacks;
            }
        }

        #endregion

        #region --- Private event handlers ---

        /// <summary>
        /// Runs after InitializeControl, since it reads ProjectData.BitMode and the trace view's
        /// size.
        /// </summary>
        private void TraceDialog_Load(object sender, EventArgs e)
        {
            // MinimumSize equals the fitted size, so the user cannot shrink the dialog below the
            // trace view plus the button panel.
            ClientSize = new Size(traceViewControl1.Width, traceViewControl1.Height + panelControlButtons.Height);
            MinimumSize = new Size(traceViewControl1.Width, traceViewControl1.Height + panelControlButtons.Height);
            // From here on, the Resize handler keeps the dialog fitted to the trace view.
            loadComplete = true;

            // The default threshold depends on the bit mode. EnableEvents is still false, so this
            // value does not reach the channels yet.
            if (ProjectData.BitMode == 16)
            {
                spinEditThreshold.Value = Constants.DefaultThresholdFor16bit;
            }
            else
            {
                spinEditThreshold.Value = Constants.DefaultThresholdFor32bit;
            }

            // Forces the time-zero line on, overriding the designer's false.
            traceViewControl1.ShowTimeZero = true;

            // Set last, so the threshold written above and the stack values written in
            // InitializeControl reach the controls without being sent to the channels or
            // receivers.
            EnableEvents = true;

            // Sets the paging buttons for the first page now that the trace view is set up and
            // sized.
            CheckPrevNextButtons();
        }

        /// <summary>
        /// Runs after the OK or Cancel click handler, so saving or restoring zero levels is done
        /// before cleanup.
        /// </summary>
        private void TraceDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            var wasMakingCalibration = traceViewControl1.FunctionLevelActive;
            // Runs on every close, whatever the result, and so does CleanUp below.
            traceViewControl1.SetFunctionalityLevel(SingleTraceViewControl.FunctionEnum.NonExclusive);

            // Only a saved session that opened time-zero adjustment sends the keep-alive command
            // (without a value: it asks for the interval) to every receiver, without waiting for
            // replies. Cancel, Close or saving without activation skip it.
            if (DialogResult == DialogResult.OK && timeZeroAdjustmentActivated)
            {
                // Iterates ReceiverManager's list, not ProjectData's, so it uses the manager
                // passed to InitializeControl.
                for (var i = 0; i < ReceiverManager.ReceiverList.Count; i++)
                {
                    ReceiverManager.PerformCommand(ReceiverManager.ReceiverList[i],
                                                   CommandGroupEnum.SYSTEM,
                                                   CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL,
                                                   AnswerWaitModeEnum.DoNotWaitAndIgnoreAnswer);
                }
            }
            // Runs after the keep-alive commands have been queued.
            traceViewControl1.CleanUp();
        }


        /// <summary>
        /// A change in how many channels fit on a page can change which paging buttons apply.
        /// </summary>
        private void TraceViewControl1_ChannelsShownChanged(object sender, EventArgs e)
        {
            CheckPrevNextButtons();
        }

        private void TraceViewControl1_Resize(object sender, EventArgs e)
        {
            if (loadComplete)
            {
                // Example: a trace view of 862 by 338 and a 70-high button panel give a client
                // size of 862 by 408, the designer's size.
                ClientSize = new Size(traceViewControl1.Width, traceViewControl1.Height + panelControlButtons.Height);
                MinimumSize = new Size(traceViewControl1.Width, traceViewControl1.Height + panelControlButtons.Height);
            }
        }

        /// <summary>
        /// Runs before FormClosing, since the button's DialogResult closes the dialog after this
        /// handler. Zero levels are stored per receiver serial number only when the auto-set ran or
        /// the trace view reports its own changes.
        /// </summary>
        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            if (Dirty)
            {
                // Each receiver's own channel data is read, so zero levels moved by dragging, by
                // the adjustment control or by auto-set are stored.
                var receivers = ProjectData.ReceiverList;
                foreach (var receiver in receivers)
                {
                    var zeroLevel = receiver.GetChannelData().Select(o => o.ZeroLevel).ToArray();
                    ProjectData.ZeroLevelPerReceiver.StoreZeroLevelForReceiver(receiver.SerialNumber, zeroLevel);
                }
            }
        }

        /// <summary>
        /// A dragged time zero is written into its channel at once, so the channels get back the
        /// zero levels they had when the dialog opened.
        /// </summary>
        private void SimpleButtonCancel_Click(object sender, EventArgs e)
        {
            var chs = _zeroLevelsAtStart != null ? ((RaptorData.ProjectInfo)ProjectData).GetChannels() : null;
            // Stops at the shorter of the two lengths. Example: 8 channels and a 6-value snapshot
            // leave channels 6 and 7 with their current zero levels.
            for (var i = 0; chs != null && i < chs.Count && i < _zeroLevelsAtStart.Length; i++)
            {
                chs[i].ZeroLevel = _zeroLevelsAtStart[i];
            }
        }


        private void TraceDialog_ResizeBegin(object sender, EventArgs e)
        {
            // Layout is held for the whole drag and done once in ResizeEnd.
            traceViewControl1.SuspendLayout();
        }

        private void TraceDialog_ResizeEnd(object sender, EventArgs e)
        {
            traceViewControl1.ResumeLayout();
            // One repaint after the layout resumes, instead of one per resize step.
            traceViewControl1.Refresh();
        }

        private void SimpleButtonPrevious_Click(object sender, EventArgs e)
        {
            // Example: first index 2 with 4 shown gives -2, which is clamped to 0.
            var firstChannelIndex = traceViewControl1.FirstChannelIndex - traceViewControl1.ChannelsShown;
            if (firstChannelIndex < 0)
            {
                firstChannelIndex = 0;
            }
            // Setting the index moves the page; the buttons are rechecked for the new position.
            traceViewControl1.FirstChannelIndex = firstChannelIndex;
            CheckPrevNextButtons();
        }

        private void SimpleButtonNext_Click(object sender, EventArgs e)
        {
            var firstChannelIndex = traceViewControl1.FirstChannelIndex + traceViewControl1.ChannelsShown;
            // Clamps so the last page is full. Example: with 10 channels and 4 shown, first index
            // 4 gives 8, which would show only 2 channels, so it becomes 6 and the page overlaps
            // the previous one.
            if (firstChannelIndex + traceViewControl1.ChannelsShown >= ProjectData.ChannelCountForCurrentSwath)
            {
                // Because the test uses >=, an exact fit is also clamped. Example: 8 channels, 4
                // shown and first index 0 give 4 + 4 = 8, which is clamped to 8 - 4 = 4, the same
                // value.
                firstChannelIndex = ProjectData.ChannelCountForCurrentSwath - traceViewControl1.ChannelsShown;
            }

            traceViewControl1.FirstChannelIndex = firstChannelIndex;
            CheckPrevNextButtons();
        }

        private void TraceViewControl1_SelectedTraceViewChanged(object sender, SingleTraceViewControl e)
        {
            // Selecting a trace switches the adjustment to that one receiver and unchecks All
            // channels. The view is set first, as unchecking reads it for the receiver.
            SelectedView = e;
            // Only the selected view's receiver is handed to the adjustment control.
            this.firstArrivalAdjustmentControl1.Receivers = new List<IReceiverInfo> { e.Receiver };
            checkEditAdjustAllChannels.Checked = false;
        }

        private void CheckEditAdjustAllChannels_CheckedChanged(object sender, EventArgs e)
        {
            // Null until InitializeControl, so changes made before then are ignored.
            if (ProjectData != null)
            {
                if (checkEditAdjustAllChannels.Checked)
                {
                    // In All channels mode every receiver is adjusted at once and the trace
                    // selection is cleared.
                    this.firstArrivalAdjustmentControl1.Receivers = new List<IReceiverInfo>(ProjectData.ReceiverList.GetAll());
                    this.traceViewControl1.SelectedView = null;
                }
                else
                {
                    // In single-channel mode only the selected view's receiver is adjusted, or no
                    // receiver if nothing is selected.
                    var receiver = SelectedView?.Receiver;
                    // A null list leaves the adjustment control without a target receiver.
                    this.firstArrivalAdjustmentControl1.Receivers = receiver != null ? new List<IReceiverInfo> { receiver } : null;
                }
            }
        }

        private void SimpleButtonAutosetZeroLevelFromThreshold_Click(object sender, EventArgs e)
        {
            // The threshold mask and IsFloatValue = false keep the value whole, so the int cast
            // loses nothing.
            var threshold = (int)spinEditThreshold.Value;
            traceViewControl1.SetThresholdAndCalculateFirstArrivalForAllChannels(threshold, 32);
            // Marks the session dirty so that Save stores the new zero levels.
            _dirty = true;
        }

        private void FirstArrivalAdjustmentControl1_PropertyChanged(object sender, FirstArrivalAdjustmentControl.PropertyChangedInfo e)
        {
            // The new position is cast to uint and applied to that receiver through the trace
            // view; the status is not read here.
            traceViewControl1.SetSignalPositionForReceiver(e.Receiver, (uint)e.NewValue, out var status);
        }

        private void SpinEditThreshold_EditValueChanged(object sender, EventArgs e)
        {
            // Ignored until Load finishes.
            if (EnableEvents)
            {
                traceViewControl1.SetThresholdForAllChannels((int)spinEditThreshold.Value);
            }
        }

        private void CheckEditShowFirstArrival_CheckedChanged(object sender, EventArgs e)
        {
            // The sender is the show-first-arrival CheckEdit, as wired in InitializeComponent.
            var check = ((CheckEdit)sender).Checked;
            // One checkbox drives both the time-zero line and the first-arrival marker.
            traceViewControl1.ShowTimeZero = check;
            traceViewControl1.ShowFirstArrivalMarker = check;
        }

        private void SimpleButtonActivateTimeZero_Click(object sender, EventArgs e)
        {
            // Layout is suspended so the visibility changes lay out the panels only once.
            SuspendLayout();
            tablePanel1.SuspendLayout();
            tablePanel2.SuspendLayout();
            // The save button appears only here, so a dialog that never activates time zero can
            // only be cancelled or closed.
            simpleButtonOk.Visible = true;
            // Nothing shows this button again, so activation happens at most once per dialog.
            simpleButtonActivateTimeZero.Visible = false;
            tablePanel1.Visible = true;
            pictureBoxLegend.Visible = true;

            // The threshold set during Load was never pushed to the channels, so the current value
            // is sent here when adjustment starts.
            traceViewControl1.SetThresholdForAllChannels((int)spinEditThreshold.Value);
            
            // Makes a saved close send keep-alive commands in FormClosing.
            timeZeroAdjustmentActivated = true;
            tablePanel1.ResumeLayout();
            tablePanel2.ResumeLayout();
            ResumeLayout();
        }

        private void TraceViewControl1_ScrolledView(object sender, Size e)
        {
            // The Size carries two counts, not a size. Next shows while Width differs from Height,
            // and Prev shows while Width is non-zero.
            simpleButtonNext.Visible = e.Width != e.Height;
            simpleButtonPrevious.Visible = e.Width != 0;
        }

        private void TraceDialog_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.T && e.Control && e.Alt)
            {
                // Ctrl+Alt+T removes the minimum size. KeyPreview lets the form see the key
                // whatever control has focus. The next trace-view resize sets the minimum size
                // again.
                MinimumSize = Size.Empty;
            }
        }

        /// <summary>
        /// Fires for every value change, including each spin step, and sends a full settings set
        /// each time.
        /// </summary>
        private void UpDownStacks_EditValueChanged(object sender, EventArgs e)
        {
            if (EnableEvents)
            {
                // Settings are built from the first receiver and the two stack controls, then
                // applied to all receivers. ChannelSettings takes the first receiver's
                // InternalChannelSetting only in OneReceiver mode, and 255 otherwise.
                var mode = (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode;
                var receive = ProjectData.ReceiverList.First();
                var setting = new ReceiverSettings
                {
                    Stacks = Convert.ToUInt32(upDownStacks.upDownNumericEdit1.Value),
                    AutoStacks = upDownStacks.checkEdit.Checked,
                    ChannelSettings = (byte)(mode == ReceiverConfigurationModeEnum.OneReceiver ? receive.InternalChannelSetting : 255)
                };
                // With settings null, the default settings built above are applied to every
                // receiver.
                var result = traceViewControl1.SetSettingsForAllReceivers(settings: null, defaultSettings: setting);
                // The tooltip text reflects result.IsSuccess.
                upDownStacks.ShowTooltip(result.IsSuccess ? "Setting applied successfully" : "Setting failed to apply!", 1500);
            }
        }

        private void UpDownStacks_CheckedChanged(object sender, EventArgs e)
        {
            // Writing the auto-stacks value in InitializeControl does not reach this code, because
            // EnableEvents is still false then.
            if (EnableEvents)
            {
                // Builds the same settings as the stack value handler and sends them when
                // Autostacks is toggled.
                var mode = (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode;
                var receive = ProjectData.ReceiverList.First();
                var setting = new ReceiverSettings
                {
                    Stacks = Convert.ToUInt32(upDownStacks.upDownNumericEdit1.Value),
                    AutoStacks = upDownStacks.checkEdit.Checked,
                    ChannelSettings = (byte)(mode == ReceiverConfigurationModeEnum.OneReceiver ? receive.InternalChannelSetting : 255)
                };
                var result = traceViewControl1.SetSettingsForAllReceivers(settings: null, defaultSettings: setting);
                upDownStacks.ShowTooltip(result.IsSuccess ? "Setting applied successfully" : "Setting failed to apply!", 1500);
            }
        }

        /// <summary>
        /// Skips the write when the value already matches, so an unchanged count does not set the
        /// control again.
        /// </summary>
        private void TraceViewControl1_StacksChangedForFirstReceiverEvent(object sender, uint e)
        {
            // The decimal value is compared with the uint count, so an equal count skips the
            // write.
            if (upDownStacks.upDownNumericEdit1.Value != e)
            {
                UpdateStacksValueInControl(e);
            }
        }
        #endregion

        #region --- Windows Form Designer generated code ---
        /// <summary>
        /// Holds the look-and-feel component created in InitializeComponent; Dispose releases it.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOk;
        private TraceViewCollectionControl traceViewControl1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonPrevious;
        private DevExpress.XtraEditors.SimpleButton simpleButtonNext;
        private DevExpress.XtraEditors.SpinEdit spinEditThreshold;
        private DevExpress.XtraEditors.LabelControl labelControlThreshold;
        private DevExpress.XtraEditors.SimpleButton simpleButtonAutosetZeroLevelFromThreshold;
        private DevExpress.LookAndFeel.DefaultLookAndFeel defaultLookAndFeel1;
        private DevExpress.XtraEditors.CheckEdit checkEditShowFirstArrival;
        private DevExpress.Utils.Layout.TablePanel tablePanel1;
        private FirstArrivalAdjustmentControl firstArrivalAdjustmentControl1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonActivateTimeZero;
        private PictureBox pictureBoxLegend;
        private DevExpress.Utils.Layout.TablePanel tablePanel2;
        private DevExpress.XtraEditors.CheckEdit checkEditAdjustAllChannels;
        private UpDownWithTitleControl upDownStacks;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the container only on an explicit Dispose, not from a finalizer;
            // base.Dispose handles the child controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the button panel at the top with the hidden adjustment panel, the activate button
        /// and the button table, lets the trace view fill the rest, and hooks every handler this
        /// class uses.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            DevExpress.XtraEditors.Controls.EditorButtonImageOptions editorButtonImageOptions1 = new DevExpress.XtraEditors.Controls.EditorButtonImageOptions();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject1 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject2 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject3 = new DevExpress.Utils.SerializableAppearanceObject();
            DevExpress.Utils.SerializableAppearanceObject serializableAppearanceObject4 = new DevExpress.Utils.SerializableAppearanceObject();
            panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            tablePanel2 = new DevExpress.Utils.Layout.TablePanel();
            upDownStacks = new UpDownWithTitleControl();
            simpleButtonPrevious = new DevExpress.XtraEditors.SimpleButton();
            pictureBoxLegend = new PictureBox();
            simpleButtonNext = new DevExpress.XtraEditors.SimpleButton();
            simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            simpleButtonActivateTimeZero = new DevExpress.XtraEditors.SimpleButton();
            tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
            checkEditAdjustAllChannels = new DevExpress.XtraEditors.CheckEdit();
            firstArrivalAdjustmentControl1 = new FirstArrivalAdjustmentControl();
            checkEditShowFirstArrival = new DevExpress.XtraEditors.CheckEdit();
            simpleButtonAutosetZeroLevelFromThreshold = new DevExpress.XtraEditors.SimpleButton();
            spinEditThreshold = new DevExpress.XtraEditors.SpinEdit();
            labelControlThreshold = new DevExpress.XtraEditors.LabelControl();
            backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            defaultLookAndFeel1 = new DevExpress.LookAndFeel.DefaultLookAndFeel(components);
            traceViewControl1 = new TraceViewCollectionControl();
            ((System.ComponentModel.ISupportInitialize)(panelControlButtons)).BeginInit();
            panelControlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(tablePanel2)).BeginInit();
            tablePanel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLegend)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(tablePanel1)).BeginInit();
            tablePanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(checkEditAdjustAllChannels.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(checkEditShowFirstArrival.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(spinEditThreshold.Properties)).BeginInit();
            SuspendLayout();
            //
            // panelControlButtons
            //
            panelControlButtons.Controls.Add(tablePanel2);
            panelControlButtons.Controls.Add(simpleButtonActivateTimeZero);
            panelControlButtons.Controls.Add(tablePanel1);
            panelControlButtons.Dock = DockStyle.Top;
            panelControlButtons.Location = new System.Drawing.Point(0, 0);
            panelControlButtons.Name = "panelControlButtons";
            panelControlButtons.Size = new Size(862, 70);
            panelControlButtons.TabIndex = 0;
            //
            // tablePanel2
            //
            tablePanel2.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F) });
            tablePanel2.Controls.Add(upDownStacks);
            tablePanel2.Controls.Add(simpleButtonPrevious);
            tablePanel2.Controls.Add(pictureBoxLegend);
            tablePanel2.Controls.Add(simpleButtonNext);
            tablePanel2.Controls.Add(simpleButtonOk);
            tablePanel2.Controls.Add(simpleButtonCancel);
            tablePanel2.Dock = DockStyle.Fill;
            tablePanel2.Location = new Point(519, 2);
            tablePanel2.Margin = new Padding(2);
            tablePanel2.Name = "tablePanel2";
            tablePanel2.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F), new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F) });
            tablePanel2.Size = new Size(341, 66);
            tablePanel2.TabIndex = 13;
            //
            // upDownStacks
            //
            tablePanel2.SetColumn(upDownStacks, 0);
            tablePanel2.SetColumnSpan(upDownStacks, 2);
            upDownStacks.CheckBoxTitle = "CheckboxTitle";
            upDownStacks.Dock = DockStyle.Fill;
            upDownStacks.Location = new Point(3, 32);
            upDownStacks.Name = "upDownStacks";
            tablePanel2.SetRow(upDownStacks, 1);
            upDownStacks.Size = new Size(164, 31);
            upDownStacks.TabIndex = 13;
            upDownStacks.Title = "Stacks: ";
            upDownStacks.Visible = false;
            // 
            // simpleButtonPrevious
            // 
            tablePanel2.SetColumn(simpleButtonPrevious, 0);
            simpleButtonPrevious.ImageOptions.Image = Resources.doubleprev_32x321;
            simpleButtonPrevious.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            simpleButtonPrevious.Location = new Point(3, 3);
            simpleButtonPrevious.Name = "simpleButtonPrevious";
            tablePanel2.SetRow(simpleButtonPrevious, 0);
            simpleButtonPrevious.Size = new Size(79, 23);
            simpleButtonPrevious.TabIndex = 6;
            simpleButtonPrevious.Text = "Prev";
            simpleButtonPrevious.Click += SimpleButtonPrevious_Click;
            // 
            // pictureBoxLegend
            // 
            tablePanel2.SetColumn(pictureBoxLegend, 2);
            tablePanel2.SetColumnSpan(pictureBoxLegend, 2);
            pictureBoxLegend.Dock = DockStyle.Fill;
            pictureBoxLegend.Image = Resources.Traceview_legend;
            pictureBoxLegend.Location = new Point(173, 31);
            pictureBoxLegend.Margin = new Padding(2);
            pictureBoxLegend.Name = "pictureBoxLegend";
            tablePanel2.SetRow(pictureBoxLegend, 1);
            pictureBoxLegend.Size = new Size(166, 33);
            pictureBoxLegend.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBoxLegend.TabIndex = 12;
            pictureBoxLegend.TabStop = false;
            pictureBoxLegend.Visible = false;
            // 
            // simpleButtonNext
            // 
            tablePanel2.SetColumn(simpleButtonNext, 1);
            simpleButtonNext.ImageOptions.Image = Resources.doublenext_32x321;
            simpleButtonNext.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.LeftCenter;
            simpleButtonNext.Location = new Point(88, 3);
            simpleButtonNext.Name = "simpleButtonNext";
            tablePanel2.SetRow(simpleButtonNext, 0);
            simpleButtonNext.Size = new Size(79, 23);
            simpleButtonNext.TabIndex = 6;
            simpleButtonNext.Text = "Next";
            simpleButtonNext.Click += SimpleButtonNext_Click;
            // 
            // simpleButtonOk
            // 
            simpleButtonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tablePanel2.SetColumn(simpleButtonOk, 2);
            simpleButtonOk.DialogResult = DialogResult.OK;
            simpleButtonOk.Location = new Point(174, 3);
            simpleButtonOk.Name = "simpleButtonOk";
            tablePanel2.SetRow(simpleButtonOk, 0);
            simpleButtonOk.Size = new Size(79, 23);
            simpleButtonOk.TabIndex = 0;
            simpleButtonOk.Text = "Save and close";
            simpleButtonOk.Visible = false;
            simpleButtonOk.Click += SimpleButtonOk_Click;
            // 
            // simpleButtonCancel
            // 
            simpleButtonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            tablePanel2.SetColumn(simpleButtonCancel, 3);
            simpleButtonCancel.DialogResult = DialogResult.Cancel;
            simpleButtonCancel.Location = new Point(259, 3);
            simpleButtonCancel.Name = "simpleButtonCancel";
            tablePanel2.SetRow(simpleButtonCancel, 0);
            simpleButtonCancel.Size = new Size(79, 23);
            simpleButtonCancel.TabIndex = 0;
            simpleButtonCancel.Text = "Cancel";
            simpleButtonCancel.Click += SimpleButtonCancel_Click;
            // 
            // simpleButtonActivateTimeZero
            // 
            simpleButtonActivateTimeZero.Dock = DockStyle.Left;
            simpleButtonActivateTimeZero.ImageOptions.Image = Resources.historyitem_32x321;
            simpleButtonActivateTimeZero.Location = new Point(379, 2);
            simpleButtonActivateTimeZero.Name = "simpleButtonActivateTimeZero";
            simpleButtonActivateTimeZero.Size = new Size(140, 66);
            simpleButtonActivateTimeZero.TabIndex = 11;
            simpleButtonActivateTimeZero.Text = "Set time zero";
            simpleButtonActivateTimeZero.Click += SimpleButtonActivateTimeZero_Click;
            // 
            // tablePanel1
            // 
            tablePanel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 33F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 50F) });
            tablePanel1.Controls.Add(checkEditAdjustAllChannels);
            tablePanel1.Controls.Add(firstArrivalAdjustmentControl1);
            tablePanel1.Controls.Add(checkEditShowFirstArrival);
            tablePanel1.Controls.Add(simpleButtonAutosetZeroLevelFromThreshold);
            tablePanel1.Controls.Add(spinEditThreshold);
            tablePanel1.Controls.Add(labelControlThreshold);
            tablePanel1.Dock = DockStyle.Left;
            tablePanel1.Location = new Point(2, 2);
            tablePanel1.Margin = new Padding(2);
            tablePanel1.Name = "tablePanel1";
            tablePanel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F), new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F), new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F) });
            tablePanel1.Size = new Size(377, 66);
            tablePanel1.TabIndex = 10;
            tablePanel1.Visible = false;
            // 
            // checkEditAdjustAllChannels
            // 
            tablePanel1.SetColumn(checkEditAdjustAllChannels, 3);
            checkEditAdjustAllChannels.Location = new Point(289, 26);
            checkEditAdjustAllChannels.Margin = new Padding(2);
            checkEditAdjustAllChannels.Name = "checkEditAdjustAllChannels";
            checkEditAdjustAllChannels.Properties.Caption = "All channels";
            tablePanel1.SetRow(checkEditAdjustAllChannels, 1);
            checkEditAdjustAllChannels.Size = new Size(86, 20);
            checkEditAdjustAllChannels.TabIndex = 10;
            checkEditAdjustAllChannels.CheckedChanged += CheckEditAdjustAllChannels_CheckedChanged;
            //
            // firstArrivalAdjustmentControl1
            //
            tablePanel1.SetColumn(firstArrivalAdjustmentControl1, 0);
            tablePanel1.SetColumnSpan(firstArrivalAdjustmentControl1, 3);
            firstArrivalAdjustmentControl1.Location = new Point(1, 25);
            firstArrivalAdjustmentControl1.Margin = new Padding(1);
            firstArrivalAdjustmentControl1.Name = "firstArrivalAdjustmentControl1";
            firstArrivalAdjustmentControl1.Receivers = null;
            tablePanel1.SetRow(firstArrivalAdjustmentControl1, 1);
            firstArrivalAdjustmentControl1.Size = new Size(285, 22);
            firstArrivalAdjustmentControl1.TabIndex = 8;
            firstArrivalAdjustmentControl1.PropertyChanged += FirstArrivalAdjustmentControl1_PropertyChanged;
            //
            // checkEditShowFirstArrival
            //
            tablePanel1.SetColumn(checkEditShowFirstArrival, 0);
            tablePanel1.SetColumnSpan(checkEditShowFirstArrival, 2);
            checkEditShowFirstArrival.EditValue = true;
            checkEditShowFirstArrival.Location = new Point(2, 2);
            checkEditShowFirstArrival.Margin = new Padding(2);
            checkEditShowFirstArrival.Name = "checkEditShowFirstArrival";
            checkEditShowFirstArrival.Properties.Caption = "Show first arrival marker";
            tablePanel1.SetRow(checkEditShowFirstArrival, 0);
            checkEditShowFirstArrival.Size = new Size(188, 20);
            checkEditShowFirstArrival.TabIndex = 9;
            checkEditShowFirstArrival.CheckedChanged += CheckEditShowFirstArrival_CheckedChanged;
            // 
            // simpleButtonAutosetZeroLevelFromThreshold
            // 
            tablePanel1.SetColumn(simpleButtonAutosetZeroLevelFromThreshold, 2);
            tablePanel1.SetColumnSpan(simpleButtonAutosetZeroLevelFromThreshold, 2);
            simpleButtonAutosetZeroLevelFromThreshold.Dock = DockStyle.Fill;
            simpleButtonAutosetZeroLevelFromThreshold.Location = new Point(196, 48);
            simpleButtonAutosetZeroLevelFromThreshold.Margin = new Padding(5, 0, 0, 0);
            simpleButtonAutosetZeroLevelFromThreshold.Name = "simpleButtonAutosetZeroLevelFromThreshold";
            tablePanel1.SetRow(simpleButtonAutosetZeroLevelFromThreshold, 2);
            simpleButtonAutosetZeroLevelFromThreshold.Size = new Size(181, 18);
            simpleButtonAutosetZeroLevelFromThreshold.TabIndex = 0;
            simpleButtonAutosetZeroLevelFromThreshold.Text = "Auto-set signal pos";
            simpleButtonAutosetZeroLevelFromThreshold.Click += SimpleButtonAutosetZeroLevelFromThreshold_Click;
            // 
            // spinEditThreshold
            // 
            tablePanel1.SetColumn(spinEditThreshold, 1);
            spinEditThreshold.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            spinEditThreshold.Location = new Point(96, 48);
            spinEditThreshold.Margin = new Padding(0);
            spinEditThreshold.Name = "spinEditThreshold";
            spinEditThreshold.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] { new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo, "", -1, true, false, false, editorButtonImageOptions1, new DevExpress.Utils.KeyShortcut(System.Windows.Forms.Keys.None), serializableAppearanceObject1, serializableAppearanceObject2, serializableAppearanceObject3, serializableAppearanceObject4, "", null, null, DevExpress.Utils.ToolTipAnchor.Default) });
            spinEditThreshold.Properties.IsFloatValue = false;
            spinEditThreshold.Properties.Mask.EditMask = "N00";
            spinEditThreshold.Properties.Mask.UseMaskAsDisplayFormat = true;
            tablePanel1.SetRow(spinEditThreshold, 2);
            spinEditThreshold.Size = new Size(96, 20);
            spinEditThreshold.TabIndex = 7;
            spinEditThreshold.EditValueChanged += SpinEditThreshold_EditValueChanged;
            // 
            // labelControlThreshold
            // 
            tablePanel1.SetColumn(labelControlThreshold, 0);
            labelControlThreshold.Location = new Point(3, 52);
            labelControlThreshold.Name = "labelControlThreshold";
            tablePanel1.SetRow(labelControlThreshold, 2);
            labelControlThreshold.Size = new Size(51, 11);
            labelControlThreshold.TabIndex = 2;
            labelControlThreshold.Text = "Threshold:";
            //
            // traceViewControl1
            //
            traceViewControl1.AutoSize = true;
            traceViewControl1.Dock = DockStyle.Fill;
            traceViewControl1.FirstChannelIndex = 0;
            traceViewControl1.Location = new System.Drawing.Point(0, 70);
            traceViewControl1.Margin = new Padding(8, 9, 8, 9);
            traceViewControl1.Name = "traceViewControl1";
            traceViewControl1.SelectedView = null;
            traceViewControl1.ShowFirstArrivalMarker = false;
            traceViewControl1.ShowTimeZero = false;
            traceViewControl1.Size = new Size(862, 338);
            traceViewControl1.TabIndex = 1;
            traceViewControl1.SelectedTraceViewChanged += TraceViewControl1_SelectedTraceViewChanged;
            traceViewControl1.ChannelsShownChanged += TraceViewControl1_ChannelsShownChanged;
            traceViewControl1.ScrolledView += TraceViewControl1_ScrolledView;
            traceViewControl1.Resize += TraceViewControl1_Resize;
            // 
            // TraceDialog
            // 
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = simpleButtonCancel;
            ClientSize = new Size(862, 408);
            Controls.Add(traceViewControl1);
            Controls.Add(panelControlButtons);
            KeyPreview = true;
            Name = "TraceDialog";
            Text = "Traces";
            FormClosing += TraceDialog_FormClosing;
            Load += TraceDialog_Load;
            ResizeBegin += TraceDialog_ResizeBegin;
            ResizeEnd += TraceDialog_ResizeEnd;
            KeyUp += TraceDialog_KeyUp;
            ((System.ComponentModel.ISupportInitialize)(panelControlButtons)).EndInit();
            panelControlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(tablePanel2)).EndInit();
            tablePanel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(pictureBoxLegend)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(tablePanel1)).EndInit();
            tablePanel1.ResumeLayout(false);
            tablePanel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(checkEditAdjustAllChannels.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(checkEditShowFirstArrival.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(spinEditThreshold.Properties)).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion
    }       
}
