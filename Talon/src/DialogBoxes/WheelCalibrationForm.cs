/*
 * Runs a dialog that works out how many wheel ticks correspond to one meter of travel. A 300 ms
 * timer and incoming positions both start tick reads from the project's master receiver, and the
 * first count read becomes the origin. UpdateCalibrationValue divides the tick change by the
 * distance and shows the result. In positioning mode, distance adds up from successive positions
 * and is pushed into the spin editor; in manual mode the user types it in. Load configures the
 * receiver's wheel mode before listening starts, OK copies the ratio and direction into the
 * WheelInfo, and FormClosing stops the timer and the listener.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using QuadaLor.Core;
using Microsoft.Extensions.DependencyInjection;
using QuadaLor.Language;
using ReceiverManager;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Calibrates a measuring wheel by dividing the wheel ticks counted since the dialog opened by
    /// the distance pulled. The distance is either typed in or summed from incoming positions.
    /// </summary>
    public class WheelCalibrationForm : XtraForm
    {
        /// <summary>
        /// Chooses where the distance comes from. Load shows a manual-distance label for
        /// CalibrationWithManualDistance and starts listening for positions only for
        /// PositioningSystem; None does neither.
        /// </summary>
        public enum ModeEnum
        {
            None,
            CalibrationWithManualDistance,
            PositioningSystem
        }

        private enum ActionTypeEnum
        {
            Start,
            Stop
        }

        private int _arrayIndex;
        private bool Dirty;
        /// <summary>
        /// Distance in meters, used as the divisor. Zero means no distance yet, and the result
        /// label then shows "-".
        /// </summary>
        private double distance;
        /// <summary>
        /// These hold the last accepted positions. Distance grows only when a new position is at
        /// least 0.02 away from them.
        /// </summary>
        private IPosData LastGpsPositionReceived;
        private IPosData LastTotalStationPositionReceived;
        /// <summary>
        /// Counter used by ReadAndUpdateWheelTicks as a non-blocking guard. It is 0 when no read is
        /// in flight.
        /// </summary>
        private int _lockReadWheelPosition;
        private ModeEnum mode;
        /// <summary>
        /// Divides the stored calibration and adds a "(high prec.)" suffix to the result when above
        /// 1. Load resets it to 1.
        /// </summary>
        private int _highPrecisionModeFactor = 1;
        /// <summary>
        /// Shared by the total station and GPS branches, so updates to distance and to the
        /// last-position fields from two callbacks cannot interleave.
        /// </summary>
        private readonly object lockGpsData = new object();

        private IPositioningSystemService _positioningSystemService;
        private readonly IProject Project;
        private readonly IReceiverManager ReceiverManager;
        private System.Timers.Timer timer;
        private readonly WheelInfo Wheel;
        /// <summary>
        /// Latest tick change divided by distance, in ticks per meter. Each UpdateCalibrationValue
        /// recomputes it, and only ButtonOk_Click copies it into Wheel.
        /// </summary>
        private double WheelCalibration;
        /// <summary>
        /// This is +1 when ticks increased since the origin and -1 when they decreased.
        /// </summary>
        private sbyte WheelDirection;
        private int wheelTicks;
        /// <summary>
        /// Tick count at the first successful read. The change shown and used is the difference
        /// from this count.
        /// </summary>
        private int _wheelTicksOrigin;
        /// <summary>
        /// Stays false until the first read, so the first count becomes the origin even when it
        /// equals the default wheelTicks of 0.
        /// </summary>
        private bool _wheelTicksReceived = false;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.LabelControl labelControlTicks;
        private DevExpress.XtraEditors.LabelControl labelControlTicksValue;
        private DevExpress.XtraEditors.LabelControl labelControlCalibrationResultValue;
        private DevExpress.XtraEditors.LabelControl labelControlCalibrationResultCaption;
        private DevExpress.XtraEditors.LabelControl labelControlDistance;
        private DevExpress.XtraEditors.SpinEdit spinEditDistance;
        private DevExpress.XtraEditors.SimpleButton buttonCancel;
        private DevExpress.XtraEditors.SimpleButton buttonOk;
        private DevExpress.XtraEditors.MemoEdit memoEdit1;
        private DevExpress.XtraEditors.LabelControl labelControlGpsState;
        private DevExpress.Utils.Layout.TablePanel tablePanel1;

        /// <summary>
        /// Builds the controls, resolves the positioning service and starts polling at once.
        /// Receiver configuration and position listening wait for Load.
        /// </summary>
        public WheelCalibrationForm(IProject project, IReceiverManager receiverManager, WheelInfo wheel,
            ModeEnum startMode, int arrayIndex)
        {
            InitializeComponent();
            InitLanguage();
            // Only the receiver manager is checked for null here.
            ReceiverManager = receiverManager ?? throw new Exception("The receiver manager cannot be null");
            Wheel = wheel;
            Project = project;
            // Taken from the application's service provider. GetRequiredService throws if no
            // implementation is registered.
            _positioningSystemService = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
            // The Mode setter reads Project and the spin editor, so it must run after
            // InitializeComponent and after Project is assigned.
            Mode = startMode;
            _arrayIndex = arrayIndex;
            // Polls the wheel tick count every 300 ms.
            timer = new System.Timers.Timer() { Interval = 300};
            timer.Elapsed += Timer_Tick;
            timer.Start();
        }

        /// <summary>
        /// Only a change to PositioningSystem does anything. It hides the spin editor's text area
        /// and first button, so the distance comes from positions instead of typing.
        /// </summary>
        public ModeEnum Mode
        {
            get => mode;
            set
            {
                // This only acts on a change. Passing None leaves everything as it is.
                if (mode != value)
                {
                    mode = value;
                    switch (mode)
                    
                    {
                        case ModeEnum.PositioningSystem:
                            // Without a positioning system, the dialog falls back to a manually
                            // entered distance.
                            if (Project.PositioningSystem == PositioningSystemEnum.None)
                            {
                                // The fallback is written to the field and not through the setter,
                                // so the spin editor stays fully editable.
                                mode = ModeEnum.CalibrationWithManualDistance;
                                break;
                            }
                            spinEditDistance.Properties.TextEditStyle = TextEditStyles.HideTextEditor;
                            spinEditDistance.Properties.Buttons[0].Visible = false;
                            break;
                    }
                }
            } 
        }

        /// <summary>
        /// Replaces the designer texts with localized resources. It reads controls, so it has to
        /// run after InitializeComponent.
        /// </summary>
        private void InitLanguage()
        {
            Text = Resources.WheelCalibration_Text;
            memoEdit1.Text = Resources.WheelCalibrationProcessInfo_Text;
            labelControlGpsState.Text = Resources.NoGpsUsed_Text;
            labelControlDistance.Text = Resources.Distance_Text + " (" + Constants.DistanceUnitStringMeterOrFeet + ")";
            labelControlTicks.Text = Resources.CurrentTicks_Text;
            labelControlCalibrationResultCaption.Text = Resources.Calibration_Text;
        }

        /// <summary>
        /// Starts a background read of the wheel tick counter and returns at once. The count
        /// reaches the labels through SetWheelTicks and UpdateCalibrationValue.
        /// </summary>
        private void ReadAndUpdateWheelTicks()
        {
            // Only the caller that raises the counter from 0 to 1 starts a read; any other caller
            // undoes its own increment, so at most one receiver read is in flight. The timer and
            // both positioning callbacks can all call this at the same time.
            if (Interlocked.Increment(ref _lockReadWheelPosition) == 1)
            {
                try
                {
                    // Task.Run returns immediately, so the guard stays taken until the lambda's
                    // own decrement, not until this method returns.
                    System.Threading.Tasks.Task.Run(() =>
                    {
                        // If there is no master receiver, nothing is read, and the guard is still
                        // released below.
                        var masterReceiver = Project.GetMasterReceiver(Project.ExternalGpsArrayIndex);
                        
                        if (masterReceiver != null)
                        {
                            // The command waits for the receiver's answer. Running it inside the
                            // task keeps the timer and position callbacks from blocking on it.
                            var readResult = ReceiverManager.PerformCommand(masterReceiver, CommandGroupEnum.WHEEL_SETTINGS, CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_TICKS, AnswerWaitModeEnum.Wait);
                            if (readResult.IsSuccess)
                            {
                                // The first element of the returned array is the wheel tick count.
                                var wheelTics = ((uint[]) readResult.ReturnValue)[0];
                                SetWheelTicks((int) wheelTics);
                            }
                            else
                            {
                                Logger.WriteLog(LogLevelEnum.Error, "Read wheel ticks issue: " + readResult.Error);
                            }
                        }

                        // Releases the guard on the worker thread once the read finishes,
                        // including when no master receiver is found or the read fails.
                        Interlocked.Decrement(ref _lockReadWheelPosition);
                    });

                }
                catch 
                { 
                    
                }
            }
            else
            {
                Interlocked.Decrement(ref _lockReadWheelPosition);
            }
        }

        /// <summary>
        /// Ignores an unchanged value; otherwise it stores the new distance and refreshes the
        /// labels and the calibration fields.
        /// </summary>
        private void SetDistance(double value)
        {
            if (distance != value)
            {
                distance = value;
                UpdateCalibrationValue();
            }
        }

        /// <summary>
        /// Runs on the read task's thread. UpdateCalibrationValue moves the label work to the UI
        /// thread.
        /// </summary>
        private void SetWheelTicks(int ticks)
        {
            if (wheelTicks != ticks || !_wheelTicksReceived)
            {
                wheelTicks = ticks;
                // The first tick count read becomes the origin. Later
                // counts are measured against it, so the dial starts at zero wherever the counter
                // stood when the dialog opened.
                if (!_wheelTicksReceived)
                {
                    _wheelTicksReceived = true;
                    _wheelTicksOrigin = wheelTicks;
                }
                UpdateCalibrationValue();
            }
        }

        /// <summary>
        /// Called after tick reads, after distance changes and again on an OK close. It refreshes
        /// both labels, WheelCalibration and WheelDirection from the same delta.
        /// </summary>
        private void UpdateCalibrationValue()
        {
            if (labelControlTicksValue.InvokeRequired)
            {
                // Ticks arrive on a worker thread and positions arrive from the positioning
                // service, so label updates are marshalled to the UI thread.
                labelControlTicksValue.BeginInvoke(new Action(UpdateCalibrationValue));
            }
            else
            {
                string tempString;
                // For example, with origin 1000, current count 1500 and a distance of 10 m, the
                // result is 50.00 ticks per unit and the direction is +1. With a count of 500
                // instead, the result is still 50.00, but the direction is -1.
                var deltaWheelTicks = wheelTicks - _wheelTicksOrigin;
                if (distance != 0)
                {
                    // Argument 0 is the ratio with two decimals, 2 is the ticks text and 1 is the
                    // unit string, so the text reads value, ticks text, slash, unit.
                    tempString = string.Format("{0:F2} {2} / {1}", 
                        Math.Abs(deltaWheelTicks) / Math.Abs(distance), 
                        Constants.DistanceUnitStringMeterOrFeet, 
                        Resources.ticks_Text);
                    if (_highPrecisionModeFactor > 1)
                    {
                        tempString += " (high prec.)";
                    }
                }
                else
                {
                    tempString = "-";
                }

                // Only the size of the change is shown. Its sign goes into WheelDirection.
                labelControlTicksValue.Text = Math.Abs(deltaWheelTicks).ToString();
                labelControlCalibrationResultValue.Text = tempString;

                // When the distance is 0, this gives infinity, or NaN if no ticks have moved
                // either. The OK handler rejects both.
                WheelCalibration = Math.Abs(deltaWheelTicks / distance);
                // A change of zero counts as direction +1.
                WheelDirection = (sbyte) (deltaWheelTicks < 0 ? -1 : 1);
            }
        }

        /// <summary>
        /// Takes meters and converts them to the editor's unit before display. The position
        /// callbacks call it while holding lockGpsData.
        /// </summary>
        private void SetControlDistanceText(double distance)
        {
            if (spinEditDistance.InvokeRequired)
            {
                // The lambda captures the parameter, so the queued call shows the value passed
                // now, even if the field changes before it runs.
                spinEditDistance.BeginInvoke(new Action(() => 
                { 
                    SetControlDistanceText(distance);
                }));
            }
            else
            {
                spinEditDistance.EditValue =
                    CoreService.ConvertToMeterOrFeetFromMeter(Constants.UnitSystem, distance);
            }
        }

        /// <summary>
        /// The read itself runs as a task, so the timer is off only while that task is being
        /// queued.
        /// </summary>
        private void Timer_Tick(Object sender, EventArgs e)
        {
            // Elapsed fires on a pool thread. The timer is disabled while the read is started so
            // that ticks do not pile up.
            timer.Enabled = false;
            ReadAndUpdateWheelTicks();
            // Enabling the timer again starts a new 300 ms interval from this point.
            timer.Enabled = true;
        }

        /// <summary>
        /// Runs for OK, Cancel and direct Close calls alike.
        /// </summary>
        private void WheelCalibrationForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (timer != null)
            {
                timer.Stop();
                // Clearing the field lets the null check skip this block if a close is cancelled
                // and tried again.
                timer = null;
            }

            if (DialogResult == DialogResult.OK)
            {
                // Refreshes the labels and fields once more before the checks below.
                UpdateCalibrationValue();
                if (Dirty && double.IsInfinity(Wheel.Calibration))
                {
                    MessageBox.Show(Resources.Error_DistanceIsInvalid_Text,
                        Resources.CalibrationError_Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    // Cancelling the close keeps the dialog open so that a valid distance can be
                    // entered.
                    e.Cancel = true;
                }
            }
            // When this runs after OK, ButtonOk_Click has already written any accepted
            // calibration, so the logged value is the new one.
            if (Logger.ShallLevelBeLogged(DebugLoggingLevelsEnum.WheelCalibrationChanges))
            {
                Logger.WriteLog(QuadaLor.Core.LogLevelEnum.Info, string.Format("Wheel calibration form closing for wheel {0} with calibration {1} ticks/m", Wheel.Name, Wheel.Calibration));
            }
            
            // This runs on every close, including in manual mode, where listening was never
            // started.
            _positioningSystemService.StopListenOnIncomingPositioningMessages(PositioningDataReceivedEvent);
        }

        /// <summary>
        /// Writes the field directly and not through SetDistance, so it recomputes even when the
        /// value has not changed. It also fires when SetControlDistanceText updates the editor.
        /// </summary>
        private void SpinEditDistance_EditValueChanged(object sender, EventArgs e)
        {
            // The editor shows meters or feet depending on the unit system. Internally, distance
            // is kept in meters.
            distance = CoreService.ConvertToMeterFromMeterOrFeet(Constants.UnitSystem, (double) spinEditDistance.Value);
            UpdateCalibrationValue();
        }

        /// <summary>
        /// Configures the master receiver's wheel before any distance source starts. With no Wheel,
        /// the receiver is left as it is and only the mode handling below runs.
        /// </summary>
        private void WheelCalibrationForm_Load(object sender, EventArgs e)
        {
            if (Wheel != null)
            {
                // Uses the same master receiver lookup as the tick reads.
                var masterReceiver = Project.GetMasterReceiver(Project.ExternalGpsArrayIndex);
                var wheelMode = Wheel.OneDirectionalWheel ? WheelMeasureModesEnum.OneWay : WheelMeasureModesEnum.TwoWay;
                //Set wheel mode, set high precision if possible
                _highPrecisionModeFactor = 1;
                // One-way wheels send 2 and two-way wheels send 0 as the mode parameter.
                uint wheelMode1 = wheelMode == WheelMeasureModesEnum.OneWay
                    ? 2u
                    : 0u;
               
                // The wheel mode parameter is sent first. High precision is only considered if
                // this command succeeds.
                var readResult = ReceiverManager.PerformCommandWithParameters(masterReceiver, CommandGroupEnum.TRIG_SETTINGS,
                    CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_MODE, new uint[] {wheelMode1});

                if (readResult.IsSuccess)
                {
                    var isHighPrecisionSupported =
                        masterReceiver.HasSupportedFirmwareForFunctionality(ReceiverFunctionality
                            .WheelTriggerHighResolutionMode);

                    // A high precision wheel cannot be calibrated on firmware without that mode,
                    // so the dialog is closed.
                    if (!isHighPrecisionSupported && Wheel.CalibrationType == WheelTriggerResolutionModes.High)
                    {
                        MessageBox.Show("The wheel is a high precision wheel, but the receiver does not support this. Calibration is not possible!", "High precision", MessageBoxButtons.OK, MessageBoxIcon.Error);
                        // Execution continues after Close, so the high precision step and the mode
                        // switch below still run.
                        Close();
                    }

                    if (isHighPrecisionSupported)
                    {
                        // Switches the receiver's high precision wheel mode on or off to match the
                        // wheel's calibration type.
                        ReceiverManager.PerformCommandWithParameters(masterReceiver,
                            CommandGroupEnum.WHEEL_SETTINGS, CommandWithGroupsEnum.WHEEL_SETTINGS_HIGH_PERCISION_MODE,
                            new uint[] {(uint) (Wheel.CalibrationType == WheelTriggerResolutionModes.High ? 1 : 0)});
                    }
                }
            }

            // None matches neither case, so it gets no label change and no listening.
            switch (Mode)
            {
                case ModeEnum.CalibrationWithManualDistance:
                    labelControlGpsState.Text = Resources.ManualSetDistance_Text;
                    break;
                case ModeEnum.PositioningSystem:
                    // GPS is shown as GPS, and every other positioning system as a total
                    // station.
                    labelControlGpsState.Text = Project.PositioningSystem == PositioningSystemEnum.GPS 
                        ?  "GPS" : 
                        "Total station";
                    // Each incoming position goes to PositioningDataReceivedEvent. FormClosing
                    // removes the same handler.
                    _positioningSystemService.StartListenOnIncomingPositioningMessages(Project, ReceiverManager,
                        PositioningDataReceivedEvent, false);
                    break;
            }
        }

        /// <summary>
        /// Adds up path length. Each accepted step adds the straight distance from the last
        /// accepted position to the new one. For example, moving in a straight line with steps of
        /// 0.015 m, the first step is skipped, and the second is 0.03 from the kept reference, so
        /// it adds 0.03.
        /// </summary>
        private void PositioningDataReceivedEvent(IPosData data)
        {
            // Messages from any other positioning system match no case and are ignored.
            switch (data.PositioningSystem)
            {
                // Total station coordinates go through the Cartesian distance helper, with
                // longitude, latitude and altitude passed in that order.
                case PositioningSystemEnum.TotalStation:
                    lock (lockGpsData)
                    {
                        // The first position only fixes the starting point and triggers a tick
                        // read, so it adds no distance.
                        if (LastTotalStationPositionReceived == null)
                        {
                            //Request the wheel ticks for the first time
                            ReadAndUpdateWheelTicks();
                            LastTotalStationPositionReceived = data;
                        }
                        else
                        {
                            var distanceFromLast =
                                RaptorData.CoordinateHelper.CalculateCartesianDistance(
                                    LastTotalStationPositionReceived.Longitude, 
                                    LastTotalStationPositionReceived.Latitude,
                                    LastTotalStationPositionReceived.Altitude, 
                                    data.Longitude, data.Latitude,
                                    data.Altitude);

                            // Steps under 0.02 are not added and the reference position is kept.
                            // Small jitter is ignored, while slow movement still counts once it
                            // adds up to 0.02 from the last accepted point. The value is treated
                            // as meters because it is added to distance.
                            if (distanceFromLast >= 0.02)
                            {
                                SetDistance(distance + distanceFromLast);
                                // Setting EditValue raises EditValueChanged, which recomputes
                                // distance from the editor's value.
                                SetControlDistanceText(distance);
                                LastTotalStationPositionReceived = data;
                            }
                        }
                    }
                    break;
                // GPS positions use the geolocation distance helper with latitude first, and a
                // separate reference position, so readings from the two systems are never mixed.
                case PositioningSystemEnum.GPS:
                    lock (lockGpsData)
                    {
                        // Logs every raw GPS message when the wheel calibration debug bit is set.
                        if (((int)MainForm._debugLogLevel & (int)DebugLoggingLevelsEnum.WheelCalibrationChanges) != 0)
                        {
                            Logger.WriteLog(LogLevelEnum.Info, "Wheel calibration - received GPS data:" + data.ToString());
                        }
                        // Same first-position handling as in the total station branch.
                        if (LastGpsPositionReceived == null)
                        {
                            //Request the wheel ticks for the first time
                            ReadAndUpdateWheelTicks();
                            LastGpsPositionReceived = data;
                        }
                        else
                        {
                            var distanceFromLast =
                                RaptorData.CoordinateHelper.CalculateGeoLocationDistance(LastGpsPositionReceived.Latitude,
                                    LastGpsPositionReceived.Longitude,
                                    LastGpsPositionReceived.Altitude, data.Latitude,
                                    data.Longitude,
                                    data.Altitude);

                            // Same 0.02 threshold and reference handling as in the total station
                            // branch.
                            if (distanceFromLast >= 0.02)
                            {
                                SetDistance(distance + distanceFromLast);
                                SetControlDistanceText(distance);
                                LastGpsPositionReceived = data;
                            }
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// The button's DialogResult is Cancel, so FormClosing skips the OK checks and nothing is
        /// written to the wheel.
        /// </summary>
        private void ButtonCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Runs before FormClosing and is the only place that writes the result to the wheel.
        /// </summary>
        private void ButtonOk_Click(object sender, EventArgs e)
        {
            // A NaN value fails the "> 0" test, so 0/0 is rejected here too.
            if (WheelCalibration > 0 && !double.IsInfinity(WheelCalibration))
            {
                // Calibration is saved in ticks per meter, because distance is always held in
                // meters.
                Wheel.Calibration = WheelCalibration / _highPrecisionModeFactor;
                // The direction is stored only together with an accepted calibration.
                Wheel.Direction = WheelDirection;
            }
            else
            {
                XtraMessageBox.Show(Resources.Error_WheelCalibrationError_Text,
                    Resources.CalibrationError_Text,
                    MessageBoxButtons.OK, MessageBoxIcon.Error);
                // The button's DialogResult is already OK when Click runs. Resetting it to None
                // keeps the dialog open.
                DialogResult = DialogResult.None;
            }
        }

        /// <summary>
        /// Disposes the designer container. The timer is stopped and the position listener removed
        /// in FormClosing, not here.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out a read-only instruction memo above a five-row table with the source state,
        /// distance, ticks, result and the OK/Cancel row. AcceptButton and CancelButton map Enter
        /// and Escape to the two buttons. The Load and FormClosing handlers are wired here.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlTicks = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTicksValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlCalibrationResultValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlCalibrationResultCaption = new DevExpress.XtraEditors.LabelControl();
            this.labelControlDistance = new DevExpress.XtraEditors.LabelControl();
            this.spinEditDistance = new DevExpress.XtraEditors.SpinEdit();
            this.buttonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.buttonOk = new DevExpress.XtraEditors.SimpleButton();
            this.memoEdit1 = new DevExpress.XtraEditors.MemoEdit();
            this.labelControlGpsState = new DevExpress.XtraEditors.LabelControl();
            this.tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditDistance.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).BeginInit();
            this.tablePanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelControlTicks
            // 
            this.labelControlTicks.Appearance.FontSizeDelta = 6;
            this.labelControlTicks.Appearance.Options.UseFont = true;
            this.labelControlTicks.AppearanceDisabled.FontSizeDelta = 6;
            this.labelControlTicks.AppearanceDisabled.Options.UseFont = true;
            this.labelControlTicks.AppearanceHovered.FontSizeDelta = 6;
            this.labelControlTicks.AppearanceHovered.Options.UseFont = true;
            this.labelControlTicks.AppearancePressed.FontSizeDelta = 6;
            this.labelControlTicks.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.labelControlTicks, 0);
            this.labelControlTicks.Location = new System.Drawing.Point(3, 68);
            this.labelControlTicks.Name = "labelControlTicks";
            this.tablePanel1.SetRow(this.labelControlTicks, 2);
            this.labelControlTicks.Size = new System.Drawing.Size(112, 23);
            this.labelControlTicks.TabIndex = 2;
            this.labelControlTicks.Text = "Current ticks:";
            // 
            // labelControlTicksValue
            // 
            this.labelControlTicksValue.Appearance.FontSizeDelta = 6;
            this.labelControlTicksValue.Appearance.Options.UseFont = true;
            this.labelControlTicksValue.AppearanceDisabled.FontSizeDelta = 6;
            this.labelControlTicksValue.AppearanceDisabled.Options.UseFont = true;
            this.labelControlTicksValue.AppearanceHovered.FontSizeDelta = 6;
            this.labelControlTicksValue.AppearanceHovered.Options.UseFont = true;
            this.labelControlTicksValue.AppearancePressed.FontSizeDelta = 6;
            this.labelControlTicksValue.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.labelControlTicksValue, 1);
            this.labelControlTicksValue.Location = new System.Drawing.Point(193, 68);
            this.labelControlTicksValue.Name = "labelControlTicksValue";
            this.tablePanel1.SetRow(this.labelControlTicksValue, 2);
            this.labelControlTicksValue.Size = new System.Drawing.Size(7, 23);
            this.labelControlTicksValue.TabIndex = 2;
            this.labelControlTicksValue.Text = "-";
            // 
            // labelControlCalibrationResultValue
            // 
            this.labelControlCalibrationResultValue.Appearance.FontSizeDelta = 6;
            this.labelControlCalibrationResultValue.Appearance.Options.UseFont = true;
            this.labelControlCalibrationResultValue.AppearanceDisabled.FontSizeDelta = 6;
            this.labelControlCalibrationResultValue.AppearanceDisabled.Options.UseFont = true;
            this.labelControlCalibrationResultValue.AppearanceHovered.FontSizeDelta = 6;
            this.labelControlCalibrationResultValue.AppearanceHovered.Options.UseFont = true;
            this.labelControlCalibrationResultValue.AppearancePressed.FontSizeDelta = 6;
            this.labelControlCalibrationResultValue.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.labelControlCalibrationResultValue, 1);
            this.labelControlCalibrationResultValue.Location = new System.Drawing.Point(193, 97);
            this.labelControlCalibrationResultValue.Name = "labelControlCalibrationResultValue";
            this.tablePanel1.SetRow(this.labelControlCalibrationResultValue, 3);
            this.labelControlCalibrationResultValue.Size = new System.Drawing.Size(7, 23);
            this.labelControlCalibrationResultValue.TabIndex = 4;
            this.labelControlCalibrationResultValue.Text = "-";
            // 
            // labelControlCalibrationResultCaption
            // 
            this.labelControlCalibrationResultCaption.Appearance.FontSizeDelta = 6;
            this.labelControlCalibrationResultCaption.Appearance.Options.UseFont = true;
            this.labelControlCalibrationResultCaption.AppearanceDisabled.FontSizeDelta = 6;
            this.labelControlCalibrationResultCaption.AppearanceDisabled.Options.UseFont = true;
            this.labelControlCalibrationResultCaption.AppearanceHovered.FontSizeDelta = 6;
            this.labelControlCalibrationResultCaption.AppearanceHovered.Options.UseFont = true;
            this.labelControlCalibrationResultCaption.AppearancePressed.FontSizeDelta = 6;
            this.labelControlCalibrationResultCaption.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.labelControlCalibrationResultCaption, 0);
            this.labelControlCalibrationResultCaption.Location = new System.Drawing.Point(3, 97);
            this.labelControlCalibrationResultCaption.Name = "labelControlCalibrationResultCaption";
            this.tablePanel1.SetRow(this.labelControlCalibrationResultCaption, 3);
            this.labelControlCalibrationResultCaption.Size = new System.Drawing.Size(95, 23);
            this.labelControlCalibrationResultCaption.TabIndex = 5;
            this.labelControlCalibrationResultCaption.Text = "Calibration:";
            // 
            // labelControlDistance
            // 
            this.labelControlDistance.Appearance.FontSizeDelta = 6;
            this.labelControlDistance.Appearance.Options.UseFont = true;
            this.labelControlDistance.AppearanceDisabled.FontSizeDelta = 6;
            this.labelControlDistance.AppearanceDisabled.Options.UseFont = true;
            this.labelControlDistance.AppearanceHovered.FontSizeDelta = 6;
            this.labelControlDistance.AppearanceHovered.Options.UseFont = true;
            this.labelControlDistance.AppearancePressed.FontSizeDelta = 6;
            this.labelControlDistance.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.labelControlDistance, 0);
            this.labelControlDistance.Location = new System.Drawing.Point(3, 35);
            this.labelControlDistance.Name = "labelControlDistance";
            this.tablePanel1.SetRow(this.labelControlDistance, 1);
            this.labelControlDistance.Size = new System.Drawing.Size(114, 23);
            this.labelControlDistance.TabIndex = 5;
            this.labelControlDistance.Text = "Distance (m):";
            // 
            // spinEditDistance
            // 
            this.tablePanel1.SetColumn(this.spinEditDistance, 1);
            this.spinEditDistance.EditValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.spinEditDistance.Location = new System.Drawing.Point(193, 32);
            this.spinEditDistance.Name = "spinEditDistance";
            this.spinEditDistance.Properties.Appearance.FontSizeDelta = 6;
            this.spinEditDistance.Properties.Appearance.Options.UseFont = true;
            this.spinEditDistance.Properties.AppearanceFocused.FontSizeDelta = 6;
            this.spinEditDistance.Properties.AppearanceFocused.Options.UseFont = true;
            this.spinEditDistance.Properties.AppearanceReadOnly.FontSizeDelta = 6;
            this.spinEditDistance.Properties.AppearanceReadOnly.Options.UseFont = true;
            this.spinEditDistance.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinEditDistance.Properties.Mask.EditMask = "N1";
            this.spinEditDistance.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.tablePanel1.SetRow(this.spinEditDistance, 1);
            this.spinEditDistance.Size = new System.Drawing.Size(202, 30);
            this.spinEditDistance.TabIndex = 6;
            this.spinEditDistance.EditValueChanged += new System.EventHandler(this.SpinEditDistance_EditValueChanged);
            // 
            // buttonCancel
            // 
            this.buttonCancel.Appearance.FontSizeDelta = 2;
            this.buttonCancel.Appearance.Options.UseFont = true;
            this.buttonCancel.AppearanceHovered.FontSizeDelta = 2;
            this.buttonCancel.AppearanceHovered.Options.UseFont = true;
            this.buttonCancel.AppearancePressed.FontSizeDelta = 2;
            this.buttonCancel.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.buttonCancel, 1);
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonCancel.Location = new System.Drawing.Point(193, 126);
            this.buttonCancel.Name = "buttonCancel";
            this.tablePanel1.SetRow(this.buttonCancel, 4);
            this.buttonCancel.Size = new System.Drawing.Size(202, 51);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
            // 
            // buttonOk
            // 
            this.buttonOk.Appearance.FontSizeDelta = 2;
            this.buttonOk.Appearance.Options.UseFont = true;
            this.buttonOk.AppearanceHovered.FontSizeDelta = 2;
            this.buttonOk.AppearanceHovered.Options.UseFont = true;
            this.buttonOk.AppearancePressed.FontSizeDelta = 2;
            this.buttonOk.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.buttonOk, 0);
            this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonOk.Dock = System.Windows.Forms.DockStyle.Fill;
            this.buttonOk.Location = new System.Drawing.Point(3, 126);
            this.buttonOk.Name = "buttonOk";
            this.tablePanel1.SetRow(this.buttonOk, 4);
            this.buttonOk.Size = new System.Drawing.Size(184, 51);
            this.buttonOk.TabIndex = 8;
            this.buttonOk.Text = "OK";
            this.buttonOk.Click += new System.EventHandler(this.ButtonOk_Click);
            // 
            // memoEdit1
            // 
            this.memoEdit1.EditValue = "Calibration process:\r\n1. Pull the wheel a certain distance \r\n2. Enter the distance in the edit box (if not GPS is used)\r\n3. Click OK to save calibration";
            this.memoEdit1.Location = new System.Drawing.Point(16, 1);
            this.memoEdit1.Name = "memoEdit1";
            this.memoEdit1.Properties.AllowFocused = false;
            this.memoEdit1.Properties.Appearance.FontSizeDelta = 4;
            this.memoEdit1.Properties.Appearance.Options.UseFont = true;
            this.memoEdit1.Properties.AppearanceDisabled.FontSizeDelta = 4;
            this.memoEdit1.Properties.AppearanceDisabled.Options.UseFont = true;
            this.memoEdit1.Properties.AppearanceFocused.FontSizeDelta = 4;
            this.memoEdit1.Properties.AppearanceFocused.Options.UseFont = true;
            this.memoEdit1.Properties.AppearanceReadOnly.FontSizeDelta = 4;
            this.memoEdit1.Properties.AppearanceReadOnly.Options.UseFont = true;
            this.memoEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.memoEdit1.Properties.ReadOnly = true;
            this.memoEdit1.Properties.ScrollBars = System.Windows.Forms.ScrollBars.None;
            this.memoEdit1.Size = new System.Drawing.Size(398, 69);
            this.memoEdit1.TabIndex = 9;
            this.memoEdit1.TabStop = false;
            // 
            // labelControlGpsState
            // 
            this.labelControlGpsState.Appearance.FontSizeDelta = 6;
            this.labelControlGpsState.Appearance.Options.UseFont = true;
            this.labelControlGpsState.AppearanceDisabled.FontSizeDelta = 6;
            this.labelControlGpsState.AppearanceDisabled.Options.UseFont = true;
            this.labelControlGpsState.AppearanceHovered.FontSizeDelta = 6;
            this.labelControlGpsState.AppearanceHovered.Options.UseFont = true;
            this.labelControlGpsState.AppearancePressed.FontSizeDelta = 6;
            this.labelControlGpsState.AppearancePressed.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.labelControlGpsState, 0);
            this.labelControlGpsState.Location = new System.Drawing.Point(3, 3);
            this.labelControlGpsState.Name = "labelControlGpsState";
            this.tablePanel1.SetRow(this.labelControlGpsState, 0);
            this.labelControlGpsState.Size = new System.Drawing.Size(109, 23);
            this.labelControlGpsState.TabIndex = 12;
            this.labelControlGpsState.Text = "No GPS used";
            // 
            // tablePanel1
            // 
            this.tablePanel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
                new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
                new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 55F)});
            this.tablePanel1.Controls.Add(this.labelControlGpsState);
            this.tablePanel1.Controls.Add(this.labelControlDistance);
            this.tablePanel1.Controls.Add(this.buttonCancel);
            this.tablePanel1.Controls.Add(this.buttonOk);
            this.tablePanel1.Controls.Add(this.labelControlCalibrationResultValue);
            this.tablePanel1.Controls.Add(this.spinEditDistance);
            this.tablePanel1.Controls.Add(this.labelControlCalibrationResultCaption);
            this.tablePanel1.Controls.Add(this.labelControlTicks);
            this.tablePanel1.Controls.Add(this.labelControlTicksValue);
            this.tablePanel1.Location = new System.Drawing.Point(16, 75);
            this.tablePanel1.Margin = new System.Windows.Forms.Padding(2);
            this.tablePanel1.Name = "tablePanel1";
            this.tablePanel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F),
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F),
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F),
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F),
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F)});
            this.tablePanel1.Size = new System.Drawing.Size(398, 180);
            this.tablePanel1.TabIndex = 14;
            // 
            // WheelCalibrationForm
            // 
            this.AcceptButton = this.buttonOk;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(431, 265);
            this.Controls.Add(this.tablePanel1);
            this.Controls.Add(this.memoEdit1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "WheelCalibrationForm";
            this.Text = "Wheel Calibration";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WheelCalibrationForm_FormClosing);
            this.Load += new System.EventHandler(this.WheelCalibrationForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.spinEditDistance.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.memoEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).EndInit();
            this.tablePanel1.ResumeLayout(false);
            this.tablePanel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
