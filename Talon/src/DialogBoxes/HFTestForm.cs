/*
 * Shows one channel's trace in a trace view, with a side panel of calibration, zoom and pulse
 * controls. InitializeControl stores the project and receiver manager, loads saved calibration
 * settings and selects channel 0 through ChannelIndexToShow; the handlers then read Project and
 * Channel. The view is either bound live to a receiver's internal channel or to stored data by
 * channel index, and SetControlsStateForMode enables the pulse and calibration controls only in
 * live mode. Calibration changes point the view at the receiver's shooting channel, copy the
 * receiver's sample count into the project and fire a new pulse. Closing restores the original
 * sample count and saves window size, state and settings.
 */
using CommonControls;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData;
using RaptorData.NET;
using System;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;

namespace Talon.DialogBoxes
{
	public partial class HFTestForm : XtraForm
	{
		/// <summary>
		/// Channel data for the shown index; calibration handlers use its Receiver, and a null
		/// value makes the ChannelIndexToShow setter reload even when the index is unchanged.
		/// </summary>
		IChannelData Channel;

		private int channelIndexToShow;

		public event Action<uint, int, bool> TraceAndSampleSelected;

		/// <summary>
		/// Set true only in Load; until then CheckBoxLiveData_CheckedChanged skips rebinding the
		/// view and only updates control states.
		/// </summary>
		private bool EnableEvents;

		/// <summary>
		/// Last client height passed to the trace view, so Layout resizes it only when the height
		/// really changes.
		/// </summary>
		private int HeightOfTraceControl;

		private ProjectInfo Project;

		private IReceiverManager ReceiverManager;

		/// <summary>
		/// Project sample count taken in InitializeControl; calibration handlers may overwrite
		/// Project.Samples, and FormClosing puts this value back.
		/// </summary>
		private ushort _sampledInProject;

		/// <summary>
		/// Exists only while auto update is checked; each check creates a new 300 ms timer.
		/// </summary>
		private System.Timers.Timer trigPulseTimer;

		public int ChannelIndexToShow
		{
			get
			{
				return channelIndexToShow;
			}
			set
			{
				// Reloads when the index changes or no channel is loaded yet.
				if (channelIndexToShow != value || Channel == null)
				{
					channelIndexToShow = value;
					Channel = Project.GetChannelData(channelIndexToShow);

					if (Channel.UseReceiverProperties)
					{
						var receiver = Project.GetReceiverForChannel(channelIndexToShow);
						calibrationControl1.Enabled = true;
						calibrationControl1.LoadData(Project, receiver, receiver.GetInternalChannel(ChannelIndexToShow));

						// The index is made relative by subtracting the receiver's
						// GetChannelIndex(17) before mapping it to an internal channel number for
						// the live source.
						var channel = receiver.GetInternalChannelNumberFromInternalChannelIndex(channelIndexToShow -
							receiver.GetChannelIndex(17));

						// Live mode binds the receiver and fires a pulse at once; otherwise stored
						// data for the channel index is shown.
						if (singleTraceViewControl1.LiveData)
						{
							singleTraceViewControl1.SetChannelSource(receiver, channel, ClientRectangle.Height);
							singleTraceViewControl1.TriggerPulse();
						}
						else
						{
							singleTraceViewControl1.SetChannelSource(ChannelIndexToShow, 0, ClientRectangle.Height);
						}
					}
					else
					{
						calibrationControl1.Enabled = false;
						singleTraceViewControl1.SetChannelSource(ChannelIndexToShow, 0, ClientRectangle.Height);
					}
				}
			}
		}

		public HFTestForm()
		{
			InitializeComponent();

			// The saved size is used only if its width is over 100 and its height positive, so an
			// unset size keeps the designer size.
			var size = Properties.Settings.Default.CalibrationFormSize;
			if (size.Width > 100 && size.Height > 0)
				Size = size;

			var sidePanelWidth = Properties.Settings.Default.CalibrationFormSidePanelWidth;
			if (sidePanelWidth > 40)
				sidePanelControls.Width = sidePanelWidth;

			// Stored as an int and cast back.
			WindowState = (FormWindowState)Properties.Settings.Default.CalibrationFormState;
		}

		public void InitializeControl(ProjectInfo projectInfo, IReceiverManager receiverManager = null)
		{
			Project = projectInfo;
			_sampledInProject = Project.Samples;
			ReceiverManager = receiverManager;
			singleTraceViewControl1.InitializeControl(Project, ReceiverManager);
			singleTraceViewControl1.SetTraceHelper(new TraceHelperService());

			calibrationControl1.InitializeControl(projectInfo, receiverManager);

			// An empty string leaves Settings as the designer's null.
			var settings = Properties.Settings.Default.CalibrationControlSettings;
			if (!string.IsNullOrEmpty(settings))
				calibrationControl1.Settings = Helper.ConvertStringToDictionary(settings);

			if (projectInfo.Receivers.Count > 0)
			{
				Channel = Project.GetChannelData(0);

				if (Channel != null)
				{
					checkBoxLiveData.Checked = true;

					// An InternalChannelSetting of 255 falls back to the receiver's shooting
					// channel.
					var channel = Channel.Receiver.InternalChannelSetting == 255 ? Channel.Receiver.ShootingChannel : Channel.Receiver.InternalChannelSetting;

					// Resetting the field to -1 guarantees the setter below runs its reload for
					// index 0.
					channelIndexToShow = -1;
					ChannelIndexToShow = 0;
					
					// Rebinds the view after the setter, so this channel choice wins over the
					// setter's.
					singleTraceViewControl1.SetChannelSource(Channel.Receiver, channel, ClientRectangle.Height);
				}
			}
			else
			{
				// With no receivers, stored channel 0 trace 1 is shown, which also leaves the
				// controls in non-live state.
				singleTraceViewControl1.SetChannelSource(0, 0, ClientRectangle.Height);
				SetTraceAndSampleToShow(1, -1, true);
			}
		}

		public void RefreshChannels()
		{
			// Called from other threads; BeginInvoke queues the refresh on the UI thread and
			// returns at once.
			if (singleTraceViewControl1.InvokeRequired)
				singleTraceViewControl1.BeginInvoke((Action)(() => RefreshChannels()));
			else
			{
				if (singleTraceViewControl1.ChannelIndex >= 0)
				{
					// Assigning the current index reloads only when Channel is null; the checkbox
					// is then synced to the view's LiveData flag.
					ChannelIndexToShow = channelIndexToShow;
					checkBoxLiveData.Checked = singleTraceViewControl1.LiveData;
				}
			}
		}

		public void SetTraceAndSampleToShow(uint traceNumber, int sample, bool firstOrLastMarker)
		{
			// A zero trace number shows no specific trace; a positive one first unchecks auto
			// update (stopping the timer) and live data, then fetches that trace and marks the
			// sample if it is not negative.
			if (traceNumber > 0)
			{
				if (checkEditAutoUpdate.Checked)
				{
					checkEditAutoUpdate.Checked = false;
				}

				if (checkBoxLiveData.Checked)
				{
					checkBoxLiveData.Checked = false;
				}

				singleTraceViewControl1.FetchAndPrintTrace(traceNumber);

				if (sample >= 0)
				{
					singleTraceViewControl1.MarkSample(sample, firstOrLastMarker);
				}
			}
			else
			{
				singleTraceViewControl1.FetchAndPrintTrace(false);
			}

			// Both branches end with the pulse and calibration controls disabled.
			SetControlsStateForMode(false);
		}

		private void SetControlsStateForMode(bool liveMode)
		{
			simpleButtonTrig.Enabled = checkEditAutoUpdate.Enabled =
				simpleButtonSaveToFlash.Enabled = liveMode;

			calibrationControl1.Enabled = liveMode;
		}

		private void HFTestForm_Load(object sender, EventArgs e)
		{
			EnableEvents = true;
			// Side panel controls are stacked first, then the saved width is reapplied if over 50.
			XtraScrollableControlSide_Resize(sidePanelControls, new EventArgs());
			if (Properties.Settings.Default.CalibrationFormSidePanelWidth > 50)
				sidePanelControls.Width = Properties.Settings.Default.CalibrationFormSidePanelWidth;
			singleTraceViewControl1.TriggerPulse();
		}

		private void SimpleButtonTrig_Click(object sender, EventArgs e)
		{
			singleTraceViewControl1.TriggerPulse();
		}

		private void CheckEditAutoUpdate_CheckedChanged(object sender, EventArgs e)
		{
			var check = ((CheckEdit)sender).Checked;
			if (check)
			{
				trigPulseTimer = new System.Timers.Timer(300);
				trigPulseTimer.Elapsed += new ElapsedEventHandler(TrigPulseTimer_Elapsed);
				trigPulseTimer.Start();
			}
			else
			{
				if (trigPulseTimer != null)
					trigPulseTimer.Stop();
				trigPulseTimer = null;
			}
			// The trig button is disabled while the timer fires pulses itself.
			simpleButtonTrig.Enabled = !check;
		}

		private void TrigPulseTimer_Elapsed(object sender, ElapsedEventArgs e)
		{
			// Elapsed runs on a pool thread; the timer is paused during TriggerPulse so pulses
			// don't overlap, and resumed only if auto update was not turned off meanwhile.
			trigPulseTimer.Enabled = false;
			singleTraceViewControl1.TriggerPulse();

			if (trigPulseTimer != null)
				trigPulseTimer.Enabled = true;
		}

		private void HFTestForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (trigPulseTimer != null)
				trigPulseTimer.Stop();

			// Calibration settings are written to settings before asking, so they persist even if
			// closing is cancelled.
			if (calibrationControl1.DirtyFlag)
			{

				// Save the config to settings
				var settings = calibrationControl1.Settings;
				if (settings != null)
				{
					var result = Helper.ConvertStringDictionaryToString(settings);
					Properties.Settings.Default.CalibrationControlSettings = result;
				}

				Properties.Settings.Default.Save();

				// The default button is No; answering No restarts the auto-update timer and
				// cancels closing.
				if (MessageBox.Show("Values have been changed in the receiver, but not yet saved. Do you want to quit without saving?", "Save values",
					MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
				{
					if (trigPulseTimer != null)
						trigPulseTimer.Start();
					e.Cancel = true;
					return;
				}
			}

			// Undoes any sample count copied from the receiver by the calibration handlers.
			if (Project.Samples != _sampledInProject)
				Project.Samples = _sampledInProject;

			// Size is saved only in Normal state so maximized bounds don't overwrite it; state is
			// saved unless minimized.
			if (WindowState == FormWindowState.Normal)
			{
				// Save size if normal state
				Properties.Settings.Default.CalibrationFormSize = Size;
				Properties.Settings.Default.CalibrationFormSidePanelWidth = sidePanelControls.Width;
			}
			if (WindowState != FormWindowState.Minimized)
			{
				Properties.Settings.Default.CalibrationFormState = ((int)WindowState);
				Properties.Settings.Default.CalibrationFormSidePanelWidth = sidePanelControls.Width;
			}

			Properties.Settings.Default.Save();
		}

		private void ZoomControl1_ZoomLockedEvent(bool horizontalLock, bool verticalLock)
		{
			singleTraceViewControl1.ZoomProperties.ZoomHorizontal = horizontalLock;
			singleTraceViewControl1.ZoomProperties.ZoomVertical = verticalLock;
		}

		private void ZoomControl1_ResetZoomEvent()
		{
			singleTraceViewControl1.ZoomLevel = new PointF(1, 1);
		}

		private void SimpleButtonSaveToFlash_Click(object sender, EventArgs e)
		{
			// Sends the save-to-flash command to the first receiver only; success clears the dirty
			// flag so closing won't prompt.
			var result = ReceiverManager.PerformCommand(Project.Receivers[0], CommandGroupEnum.SYSTEM,
				CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH);
			if (result.IsError)
				XtraMessageBox.Show("Cold not save settings to flash:" + result.Error, "Save error", MessageBoxButtons.OK, MessageBoxIcon.Error);
			else
				calibrationControl1.DirtyFlag = false;
		}

		private void CalibrationControl1_PropertyChanged(CommandEnum property, uint newValue)
		{
			// A property value of -1 only toggles the reference line, with no pulse.
			if ((int)property == -1)
				singleTraceViewControl1.ShowReferenceLine = !singleTraceViewControl1.ShowReferenceLine;

			else
			{
				// Any other change points the view at the shooting channel, syncs the project
				// sample count and fires a pulse to show the effect.
				if (singleTraceViewControl1.InternalChannel != Channel.Receiver.ShootingChannel)
					singleTraceViewControl1.SetChannelSource(Channel.Receiver, Channel.Receiver.ShootingChannel, ClientRectangle.Height);

				if (Channel.Receiver.SamplesToUse != Project.Samples)
					Project.Samples = Channel.Receiver.SamplesToUse;

				singleTraceViewControl1.TriggerPulse();
			}
		}

		private void CheckEditShowLines_CheckedChanged(object sender, EventArgs e)
		{
			singleTraceViewControl1.ShowLinesEachRunInterval = checkEditShowLines.Checked;
		}

		private void SimpleButtonTest_Click(object sender, EventArgs e)
		{
		}

		private void CheckEditTraceOverlay_CheckedChanged(object sender, EventArgs e)
		{
			singleTraceViewControl1.TraceOverlay = checkEditTraceOverlay.Checked;
		}

		private void HFTestForm_Layout(object sender, LayoutEventArgs e)
		{
			if (ClientRectangle.Height != HeightOfTraceControl)
			{
				singleTraceViewControl1.Height = ClientRectangle.Height;
				singleTraceViewControl1.SetPlotAreaHeight(ClientRectangle.Height);
				HeightOfTraceControl = ClientRectangle.Height;
			}
		}

		private void CheckBoxLiveData_CheckedChanged(object sender, EventArgs e)
		{
			var liveMode = checkBoxLiveData.Checked;
			// Before Load, only control states change.
			if (EnableEvents)
			{
				if (liveMode)
				{
					if (Project.Receivers.Count == 0)
					{
						// With no receivers the box is unchecked again, which re-enters this
						// handler on its non-live branch, and a warning is shown.
						liveMode = false;
						checkBoxLiveData.Checked = false;
						MessageBox.Show("There are no receivers detected. Cannot start live data mode!", "Live data", MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						// Live mode binds internal channel 0 of the current channel's receiver.
						singleTraceViewControl1.SetChannelSource(Channel.Receiver, 0, ClientRectangle.Height);
						singleTraceViewControl1.TriggerPulse();
					}
				}
				else
				{
					singleTraceViewControl1.SetChannelSource(singleTraceViewControl1.ChannelIndex, 0, ClientRectangle.Height);
				}
			}

			SetControlsStateForMode(liveMode);
		}

		private void SingleTraceViewControl1_TraceAndSampleSelected(uint traceNumber, int sample, bool beginOrEndSample)
		{
			// Forwards the view's selection to the form's own subscribers.
			TraceAndSampleSelected?.Invoke(traceNumber, sample, beginOrEndSample);
		}

		private void SingleTraceViewControl1_KeyUp(object sender, KeyEventArgs e)
		{
		}

		private void XtraScrollableControlSide_Resize(object sender, EventArgs e)
		{
			// Stacks every side panel control top-down in Controls order at full panel width,
			// replacing the designer's docking; AutoScrollMinSize takes the total height so the
			// panel scrolls when they overflow.
			var nextTop = 0;
			var controlCount = 0;
			var widthOfControls = sidePanelControls.ClientRectangle.Width;

			// Arrange and resize controls
			foreach (Control item in sidePanelControls.Controls)
			{
				Console.WriteLine(item.Name + ": " + item.Location + "; Size=" + item.Size);

				item.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
				item.Dock = DockStyle.None;
				item.Width = widthOfControls;
				item.Location = new Point(0, nextTop);
				nextTop += item.Height;
				controlCount++;
			}

			sidePanelControls.AutoScrollMinSize = new Size(sidePanelControls.Width - SystemInformation.VerticalScrollBarWidth, nextTop);
		}

		private void HFTestForm_KeyUp(object sender, KeyEventArgs e)
		{
			// KeyPreview lets the form see arrow keys first; Left stops at trace 1, Right stops
			// below LastTracesNumber - 1, e.g. with 10 traces the highest reached is 9.
			if (e.KeyCode == Keys.Left)
			{
				if (singleTraceViewControl1.TraceNumber > 1)
					singleTraceViewControl1.TraceNumber--;
			}
			else if (e.KeyCode == Keys.Right)
			{
				var channel = Project.GetChannelData(singleTraceViewControl1.ChannelIndex);
				if (singleTraceViewControl1.TraceNumber < channel.LastTracesNumber - 1)
					singleTraceViewControl1.TraceNumber++;
			}
		}

		private void CalibrationControl1_Resize(object sender, EventArgs e)
		{

		}

		private void SidePanelControls_Layout(object sender, LayoutEventArgs e)
		{
			// Hides the form's own vertical scrollbar whenever the side panel lays out.
			VerticalScroll.Visible = false;
		}

		private void CheckEditEnableSampleMarker_CheckedChanged(object sender, EventArgs e)
		{
			singleTraceViewControl1.ShowSampleMarker = checkEditEnableSampleMarker.Checked;
		}

		private void CalibrationControl1_PropertyChangedNewStructure(CommandGroupEnum arg1, CommandWithGroupsEnum arg2, uint arg3)
		{
			if (singleTraceViewControl1.InternalChannel != Channel.Receiver.ShootingChannel)
				singleTraceViewControl1.SetChannelSource(Channel.Receiver, Channel.Receiver.ShootingChannel, ClientRectangle.Height);

			if (Channel.Receiver.SamplesToUse != Project.Samples)
				Project.Samples = Channel.Receiver.SamplesToUse;

			// Unlike the older handler, this one also clears the view's calibration value before
			// the new pulse.
			singleTraceViewControl1.ClearCalibrationValue();

			singleTraceViewControl1.TriggerPulse();
		}
	}
}
