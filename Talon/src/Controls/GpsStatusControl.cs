/*
 * Shows live output from one GPS receiver in a DevExpress user control. Each incoming line is
 * numbered and added to a capped list, NMEA sentences are parsed into latitude, longitude,
 * altitude, satellite and fix labels, and a colored badge shows the receiver status. The
 * GpsFunction setter moves the control between None, internal and external modes: it detaches the
 * old mode's GpsManager and positioning-service events, attaches the new ones and pulls the
 * current status. Close and Dispose both return the mode to None through that setter. Receiver and
 * status events may be raised off the UI thread, so the three methods that write to controls
 * requeue themselves with BeginInvoke. A checkbox attaches or detaches the internal Ublox message
 * feed separately.
 */
using QuadaLor.Core;
using QuadaLor.Language;
using Microsoft.Extensions.DependencyInjection;
using ReceiverManager;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Talon.DialogBoxes;

namespace Talon.Controls
{
    /// <summary>
    /// Panel that follows one receiver at a time. Which receiver it listens to is chosen through
    /// GpsFunction, and Close detaches it again.
    /// </summary>
    public class GpsStatusControl : DevExpress.XtraEditors.XtraUserControl
    {
        /// <summary>
        /// Cap on the received-strings list. When a new line is added, the oldest lines are dropped
        /// so the list never holds more than this many.
        /// </summary>
        const int _maxCount = 300;

        /// <summary>
        /// Passed unchanged to the internal GNSS settings dialog when its button is clicked.
        /// Nothing else in the control reads it.
        /// </summary>
        public IReceiverManager ReceiverManager;
        /// <summary>
        /// Starts at None, so no receiver or status events are attached until GpsFunction is first
        /// assigned. It is read by the status fetch, the last-string replay and the Warning text
        /// choice in SetStatus.
        /// </summary>
        private GpsFunctionEnum _gpsFunction = GpsFunctionEnum.None;
        /// <summary>
        /// Checked by all three receive handlers. While it is false, incoming lines are not
        /// counted, listed or parsed, but status events still update the badge.
        /// </summary>
        public bool PrintIncomingData = true;
        /// <summary>
        /// One running counter shared by NMEA and Ublox lines. It is never reset, so numbering
        /// continues across mode switches.
        /// </summary>
        private int _receivedStringsCount = 0;
        /// <summary>
        /// Resolved once in the constructor and kept for the control's lifetime. Every subscribe
        /// and unsubscribe goes through this same instance, which -= needs in order to find the
        /// handler it removes.
        /// </summary>
        private readonly IPositioningSystemService _posStatusManager;
        private PositioningSystemStatusEnum _lastStatus = PositioningSystemStatusEnum.Ok;
        private bool loggedGps;

        /// <summary>
        /// Builds the child controls first and then resolves the status service. GetRequiredService
        /// throws if no IPositioningSystemService is registered, so the control cannot be created
        /// without one.
        /// </summary>
        public GpsStatusControl()
        {
            this.InitializeComponent();
            _posStatusManager = Program.ServiceProvider.GetRequiredService<IPositioningSystemService>();
        }

        /// <summary>
        /// Used to set whether the view will display info from internal or external GPS or neither
        /// </summary>
        public GpsFunctionEnum GpsFunction
        {
            get { return this._gpsFunction; }
            set
            {
                // Assigning the current value again does nothing. This keeps handlers from being
                // attached twice.
                if (this._gpsFunction != value)
                {
                    // The old mode's handlers are detached before _gpsFunction changes, because
                    // the switch on the old value decides which events to leave.
                    switch (this._gpsFunction)
                    {
                        // Internal mode may have up to three subscriptions, and all three are
                        // removed here. The Ublox one is removed even if the checkbox never
                        // attached it, because removing a handler that is not subscribed has no
                        // effect.
                        case GpsFunctionEnum.InternalGps:
                            _posStatusManager.InternalPositioningSystemStatusChanged -= PosStatusManager_InternalPositioningSystemStatusChanged;
                            GpsManager.InternalGpsStringReceived -= this.InternalGpsStringReceived;
                            GpsManager.InternalUbloxMessageReceived -= this.GpsManager_InternalUbloxMessageReceived;
                            break;
                        // External mode subscribes only to the status and data events, so only
                        // those two are removed.
                        case GpsFunctionEnum.ExternalGps:
                            _posStatusManager.ExternalPositioningSystemStatusChanged -= PosStatusManager_ExternalPositioningSystemStatusChanged;
                            GpsManager.DataReceivedEvent -= this.GpsManager_DataReceivedEvent;
                            break;
                    }
                    // The new value must be stored before the next switch and before
                    // FetchAndPrintLastReceivedString and FetchAndUpdateStatus, since both read
                    // _gpsFunction.
                    this._gpsFunction = value;
                    switch (this._gpsFunction)
                    {
                        case GpsFunctionEnum.InternalGps:
                            _posStatusManager.InternalPositioningSystemStatusChanged += PosStatusManager_InternalPositioningSystemStatusChanged;
                            GpsManager.InternalGpsStringReceived += this.InternalGpsStringReceived;
                            // The Ublox feed is attached only if the checkbox is already ticked
                            // when internal mode is entered. Later toggles are handled in
                            // CheckBoxUbloxLogging_CheckedChanged.
                            if (this.checkBoxUbloxLogging.Checked)
                            {
                                GpsManager.InternalUbloxMessageReceived += this.GpsManager_InternalUbloxMessageReceived;
                            }
                            this.labelControlTitle.Text = Resources.Internal_Text + " GPS";
                            this.checkBoxUbloxLogging.Visible = true;
                            this.buttonInternalGnssConfig.Visible = true;
                            break;
                        case GpsFunctionEnum.ExternalGps:
                            _posStatusManager.ExternalPositioningSystemStatusChanged += PosStatusManager_ExternalPositioningSystemStatusChanged;
                            GpsManager.DataReceivedEvent += this.GpsManager_DataReceivedEvent;
                            this.labelControlTitle.Text = Resources.External_Text + " GPS";
                            // Shows the last external sentence at once instead of an empty list
                            // until the next one arrives. It is listed with number 0.
                            this.FetchAndPrintLastReceivedString();
                            this.checkBoxUbloxLogging.Visible = false;
                            this.buttonInternalGnssConfig.Visible = false;
                            break;
                        // None attaches nothing. The list and coordinate labels keep whatever the
                        // previous mode last showed.
                        default:
                            this.labelControlTitle.Text = "";
                            break;
                    }
                    //Fetch the last status of the currently active gps
                    this.FetchAndUpdateStatus();
                }
            }
        }


        /// <summary>
        /// Set the function to none and clear the events
        /// </summary>
        public void Close()
        {
            // Going through the setter detaches every handler of the current mode and clears the
            // title.
            this.GpsFunction = GpsFunctionEnum.None;
        }

        /// <summary>
        /// Adds a string to the received string list
        /// </summary>
        /// <param name="item">The string</param>
        private void AddListItem(string item, int receivedStringCount)
        {
            // Receiver events can arrive off the UI thread. The call is queued onto the list's
            // thread with BeginInvoke, so the caller does not wait.
            if (this.listBoxControlReceivedStrings.InvokeRequired)
            {
                // The lambda captures both the text and the number, so the queued call lists the
                // number the caller assigned even if more lines arrive before it runs.
                this.listBoxControlReceivedStrings.BeginInvoke(new Action(() => AddListItem(item, receivedStringCount)));
                return;
            }
            // Each line is prefixed with its counter, e.g. 42 and "$GPGGA,..." give
            // "42:$GPGGA,...".
            listBoxControlReceivedStrings.Items.Add(string.Format("{0}:{1}", receivedStringCount, item));
            // With 300 lines already shown, adding one more removes index 0 and leaves 300.
            while (listBoxControlReceivedStrings.ItemCount > _maxCount)
            {
                listBoxControlReceivedStrings.Items.RemoveAt(0);
            }
            // Keeps the newest line scrolled into view.
            this.listBoxControlReceivedStrings.MakeItemVisible(listBoxControlReceivedStrings.ItemCount - 1);
        }

        /// <summary>
        /// Pulls the status on demand instead of waiting for the next change event. It is called
        /// after a mode switch and from Load, logs the status with the mode at Info level, and then
        /// goes through SetStatus, which may hand the work to the UI thread.
        /// </summary>
        private void FetchAndUpdateStatus()
        {
            if (this._gpsFunction != GpsFunctionEnum.None)
            {
                // Passes true for the internal receiver and false for the external one. With None
                // nothing is fetched and the badge keeps its last state.
                var status = _posStatusManager.GetCurrentStatus(_gpsFunction == GpsFunctionEnum.InternalGps);
                Logger.WriteLog(LogLevelEnum.Info, $"Gps. status: GPS status {status}. Mode:{_gpsFunction}");
                this.SetStatus(status);
            }
        }

        /// <summary>
        /// Only the external receiver keeps a last sentence to replay, so internal and None modes
        /// do nothing here. The replayed line ignores PrintIncomingData and does not advance
        /// _receivedStringsCount.
        /// </summary>
        private void FetchAndPrintLastReceivedString()
        {
            if (this._gpsFunction == GpsFunctionEnum.ExternalGps)
            {
                var nmea = GpsManager.LastExternalReceivedNmeaString;
                if (!string.IsNullOrEmpty(nmea))
                {
                    AddListItem(nmea, 0);
                    // The second argument is false for external sentences. Sentences that yield no
                    // position leave the coordinate labels unchanged.
                    IPosData gpsData = GpsManager.InterpretNmeaString(nmea, false, out _);
                    if (!(gpsData is null))
                        PrintGpsData(gpsData);
                }
            }
        }


        /// <summary>
        /// Method used to print gps data on a control
        /// </summary>
        /// <param name="gpsData">The position data interpreted from the GPS</param>
        private void PrintGpsData(IPosData gpsData)
        {
            // Queued onto the UI thread for the same reason as in AddListItem.
            if (this.tablePanelGpsCoordinates.InvokeRequired)
            {
                // The captured gpsData may be null. The requeued call then takes the else branch
                // and shows dashes.
                this.tablePanelGpsCoordinates.BeginInvoke(new Action(() => PrintGpsData(gpsData)));
                return;
            }

            if (gpsData is not null)
            {
                // N6 keeps six decimals, so 59.1234567 is shown as 59.123457.
                this.labelControlLatitudeValue.Text = string.Format("{0:N6}", gpsData.Latitude);
                this.labelControlLongitudeValue.Text = string.Format("{0:N6}", gpsData.Longitude);
                this.labelControlAltitudeValue.Text = string.Format("{0:N6}", gpsData.Altitude);
                this.labelControlSatellites.Text = $"{Resources.Satellites_Text}: {gpsData.Satellites}";
                this.labelControlFixLevel.Text = $"{Resources.QualityLevel_Text}: {gpsData.FixQuality}";
            }
            else
            {
                // A null result blanks the coordinates. Only the internal path passes null through
                // to here.
                this.labelControlLatitudeValue.Text = "-";
                this.labelControlLongitudeValue.Text = "-";
                this.labelControlAltitudeValue.Text = "-";
                this.labelControlSatellites.Text = "-";
                this.labelControlFixLevel.Text = "";
            }
        }

        /// <summary>
        /// Set the text and backcolor based on the output from positioning manager
        /// </summary>
        /// <param name="status">Positioning systemstatus</param>
        private void SetStatus(PositioningSystemStatusEnum status)
        {
            // Status events may arrive from a non-UI thread.
            if (this.labelControlStatus.InvokeRequired)
            {
                // Re-enters with the same value on the UI thread, so _lastStatus and the badge are
                // only written there.
                this.labelControlStatus.BeginInvoke(new Action(() => SetStatus(status)));
                return;
            }
            // Any status without its own case, OK included, shows the green "OK" badge.
            var color = QuadaLor.Core.Constants.ColorOk;
            string statusText = "OK";
            _lastStatus = status;
            switch (status)
            {
                // Failed, NoData and OldData use the error color. InternalLostSignal,
                // NoSatellites, WrongFixLevel and Warning use the warning color.
                case PositioningSystemStatusEnum.Failed:
                    color = QuadaLor.Core.Constants.ColorError;
                    statusText = Resources.FailedNoData_Text;
                    break;
                case PositioningSystemStatusEnum.InternalLostSignal:
                    color = QuadaLor.Core.Constants.ColorWarning;
                    statusText = Resources.NoPpsMessage_Text;
                    break;
                case PositioningSystemStatusEnum.NoData:
                    color = QuadaLor.Core.Constants.ColorError;
                    statusText = Resources.NoDataReceiver_Text;
                    break;
                case PositioningSystemStatusEnum.NoSatellites:
                    color = QuadaLor.Core.Constants.ColorWarning;
                    statusText = Resources.NoSatellites_Text;
                    break;
                case PositioningSystemStatusEnum.OldData:
                    color = QuadaLor.Core.Constants.ColorError;
                    statusText = Resources.OldData_Text;
                    break;
                case PositioningSystemStatusEnum.WrongFixLevel:
                    color = QuadaLor.Core.Constants.ColorWarning;
                    statusText = Resources.QualityLevelWarning_Text;
                    break;
                // The same status gets different text depending on the mode: a quality warning for
                // external, a missing-PPS message for internal.
                case PositioningSystemStatusEnum.Warning:
                    color = QuadaLor.Core.Constants.ColorWarning;
                    // Only ExternalGps takes the first branch. Any other mode gets the missing-PPS
                    // text, the same text InternalLostSignal shows.
                    if (_gpsFunction == GpsFunctionEnum.ExternalGps)
                    {
                        statusText = Resources.QualityLevelWarning_Text;
                    }
                    else
                    {
                        statusText = Resources.NoPpsMessage_Text;
                    }
                    break;
            }
            // Text and color are both applied after the switch, so every case, including the OK
            // default, sets the pair together.
            this.labelControlStatus.Text = statusText;
            this.labelControlStatus.Appearance.BackColor = color;
        }


        #region Eventhandlers for gps updates


        /// <summary>
        /// Subscribed only while the mode is ExternalGps. It passes the new status straight to
        /// SetStatus, which handles the thread switch.
        /// </summary>
        private void PosStatusManager_ExternalPositioningSystemStatusChanged(PositioningSystemStatusEnum obj)
        {
            SetStatus(obj);
        }

        /// <summary>
        /// Subscribed only while the mode is InternalGps. It passes the new status straight to
        /// SetStatus, which handles the thread switch.
        /// </summary>
        private void PosStatusManager_InternalPositioningSystemStatusChanged(PositioningSystemStatusEnum obj)
        {
            SetStatus(obj);
        }

        /// <summary>
        /// Eventhandler for external string received
        /// </summary>
        /// <param name="obj"></param>
        private void GpsManager_DataReceivedEvent(string obj)
        {
            // Empty strings are ignored, and PrintIncomingData pauses all list and position
            // updates.
            if (!string.IsNullOrEmpty(obj) && PrintIncomingData)
            {
                // Pre-increment makes the first live line number 1, which leaves 0 for the
                // replayed external sentence. The number is taken here, before AddListItem queues
                // the UI update, so numbering follows arrival order.
                _receivedStringsCount++;
                AddListItem(obj, _receivedStringsCount);
                // Position labels update only when the sentence parses to a position, so
                // non-position sentences keep the last values on screen.
                IPosData gpsData = GpsManager.InterpretNmeaString(obj, false, out _);
                if (!(gpsData is null))
                    PrintGpsData(gpsData);
            }
        }


        /// <summary>
        /// Subscribed only in InternalGps mode. It shares the counter and the list with the
        /// external and Ublox handlers, so their lines interleave under one numbering.
        /// </summary>
        private void InternalGpsStringReceived(string e)
        {
            if (!string.IsNullOrEmpty(e) && PrintIncomingData)
            {
                _receivedStringsCount++;
                AddListItem(e, _receivedStringsCount);
                // The second argument is true for internal sentences. Its result goes to
                // PrintGpsData even when null, which resets the labels to dashes.
                IPosData gpsData = GpsManager.InterpretNmeaString(e, true, out _);
                PrintGpsData(gpsData);
            }
        }

        /// <summary>
        /// Attached in one of two ways: by the GpsFunction setter when internal mode is entered
        /// with the box ticked, or by the checkbox handler when the box is ticked.
        /// </summary>
        private void GpsManager_InternalUbloxMessageReceived(string obj)
        {
            // Ublox messages are listed with a "Ublox:" prefix and are never parsed for position.
            if (!string.IsNullOrEmpty(obj) && PrintIncomingData)
            {
                // Ublox lines use the shared counter, so a Ublox message between two NMEA
                // sentences takes the number between theirs.
                _receivedStringsCount++;
                AddListItem("Ublox:" + obj, _receivedStringsCount);
            }
        }

        #endregion


        #region Control events

        private void GpsStatusControl_Resize(object sender, EventArgs e)
        {
            // Keeps a 6 px gap on the right and bottom edges. For example, a width of 586 and a
            // list Left of 3 give a list width of 577.
            int width = this.Width - 6;
            this.tablePanelAdditionalInfo.Width = width - this.tablePanelAdditionalInfo.Left;
            this.tablePanelGpsCoordinates.Width = width - this.tablePanelGpsCoordinates.Left;
            this.listBoxControlReceivedStrings.Width = width - this.listBoxControlReceivedStrings.Left;
            // Height follows the same rule. At the designer height of 437 with the list Top at 73,
            // the list height becomes 437 - 6 - 73 = 358.
            this.listBoxControlReceivedStrings.Height = this.Height - 6 - this.listBoxControlReceivedStrings.Top;
        }

        private void GpsStatusControl_Load(object sender, EventArgs e)
        {
            // Handles a mode that was set before the control loaded, so the badge reflects it.
            this.FetchAndUpdateStatus();
        }

        private void CheckBoxUbloxLogging_CheckedChanged(object sender, EventArgs e)
        {
            // Attaches or detaches the Ublox feed directly, independent of the current mode.
            if (this.checkBoxUbloxLogging.Checked)
            {
                GpsManager.InternalUbloxMessageReceived += GpsManager_InternalUbloxMessageReceived;
            }
            else
            {
                GpsManager.InternalUbloxMessageReceived -= GpsManager_InternalUbloxMessageReceived;
            }
        }

        /// <summary>
        /// Resolves the project settings service at click time instead of holding it. ShowDialog
        /// blocks this handler until the dialog closes.
        /// </summary>
        private void buttonInternalGnssConfig_Click(object sender, EventArgs e)
        {
            var projectSettingsService = Program.ServiceProvider.GetRequiredService<IProjectSettingsService>();
            // Opens the dialog modally with the public ReceiverManager field. That field is not
            // set anywhere in this control.
            new InternalGpsGnssSettingsForm(ReceiverManager, projectSettingsService).ShowDialog();
        }

        #endregion

        #region Designer
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and the check in
        /// Dispose skips it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.LabelControl labelControlSatellites;
        private DevExpress.Utils.Layout.TablePanel tablePanelGpsCoordinates;
        private DevExpress.XtraEditors.LabelControl labelControlCoordinates;
        private DevExpress.XtraEditors.LabelControl labelControlAltitudeValue;
        private DevExpress.XtraEditors.LabelControl labelControlLongitudeValue;
        private DevExpress.XtraEditors.LabelControl labelControlLatitudeCaption;
        private DevExpress.XtraEditors.LabelControl labelControlLongitudeCaption;
        private DevExpress.XtraEditors.LabelControl labelControlLatitudeValue;
        private DevExpress.XtraEditors.LabelControl labelControlAltitudeCaption;
        private DevExpress.XtraEditors.ListBoxControl listBoxControlReceivedStrings;
        private DevExpress.XtraEditors.LabelControl labelControlReceivedStrings;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private DevExpress.XtraEditors.LabelControl labelControlStatus;
        private DevExpress.XtraEditors.LabelControl labelControlFixLevel;
        private DevExpress.Utils.Layout.TablePanel tablePanelAdditionalInfo;
        private CheckBox checkBoxUbloxLogging;
        private Button buttonInternalGnssConfig;

        /// <summary>
        /// Close runs first, while the child controls still exist. The setter's unsubscribing and
        /// title reset therefore act on live controls before the container and the base control are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Close();
            }
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // Detaches the external status handler when the control is disposed.
            _posStatusManager.ExternalPositioningSystemStatusChanged -= PosStatusManager_ExternalPositioningSystemStatusChanged;
        }



        /// <summary>
        /// Builds the two table panels, the labels, the list, the Ublox checkbox and the config
        /// button, and wires the CheckedChanged, Click, Load and Resize handlers. The work sits
        /// between BeginInit/SuspendLayout and EndInit/ResumeLayout, so layout runs once at the
        /// end. The placeholder texts set here stay until the first status or position update
        /// replaces them.
        /// </summary>
        private void InitializeComponent()
        {
            labelControlSatellites = new DevExpress.XtraEditors.LabelControl();
            tablePanelGpsCoordinates = new DevExpress.Utils.Layout.TablePanel();
            labelControlCoordinates = new DevExpress.XtraEditors.LabelControl();
            labelControlAltitudeValue = new DevExpress.XtraEditors.LabelControl();
            labelControlLongitudeValue = new DevExpress.XtraEditors.LabelControl();
            labelControlLatitudeCaption = new DevExpress.XtraEditors.LabelControl();
            labelControlLongitudeCaption = new DevExpress.XtraEditors.LabelControl();
            labelControlLatitudeValue = new DevExpress.XtraEditors.LabelControl();
            labelControlAltitudeCaption = new DevExpress.XtraEditors.LabelControl();
            listBoxControlReceivedStrings = new DevExpress.XtraEditors.ListBoxControl();
            labelControlReceivedStrings = new DevExpress.XtraEditors.LabelControl();
            labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            labelControlStatus = new DevExpress.XtraEditors.LabelControl();
            labelControlFixLevel = new DevExpress.XtraEditors.LabelControl();
            tablePanelAdditionalInfo = new DevExpress.Utils.Layout.TablePanel();
            checkBoxUbloxLogging = new CheckBox();
            buttonInternalGnssConfig = new Button();
            ((System.ComponentModel.ISupportInitialize)tablePanelGpsCoordinates).BeginInit();
            tablePanelGpsCoordinates.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)listBoxControlReceivedStrings).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tablePanelAdditionalInfo).BeginInit();
            tablePanelAdditionalInfo.SuspendLayout();
            SuspendLayout();
            //
            // labelControlSatellites
            //
            tablePanelAdditionalInfo.SetColumn(labelControlSatellites, 0);
            labelControlSatellites.Location = new System.Drawing.Point(3, 6);
            labelControlSatellites.Name = "labelControlSatellites";
            tablePanelAdditionalInfo.SetRow(labelControlSatellites, 0);
            labelControlSatellites.Size = new System.Drawing.Size(53, 13);
            labelControlSatellites.TabIndex = 15;
            labelControlSatellites.Text = "Satellites:0";
            // 
            // tablePanelGpsCoordinates
            // 
            tablePanelGpsCoordinates.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 5F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F) });
            tablePanelGpsCoordinates.Controls.Add(labelControlCoordinates);
            tablePanelGpsCoordinates.Controls.Add(labelControlAltitudeValue);
            tablePanelGpsCoordinates.Controls.Add(labelControlLongitudeValue);
            tablePanelGpsCoordinates.Controls.Add(labelControlLatitudeCaption);
            tablePanelGpsCoordinates.Controls.Add(labelControlLongitudeCaption);
            tablePanelGpsCoordinates.Controls.Add(labelControlLatitudeValue);
            tablePanelGpsCoordinates.Controls.Add(labelControlAltitudeCaption);
            tablePanelGpsCoordinates.Location = new System.Drawing.Point(127, 5);
            tablePanelGpsCoordinates.Name = "tablePanelGpsCoordinates";
            tablePanelGpsCoordinates.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F), new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 26F) });
            tablePanelGpsCoordinates.Size = new System.Drawing.Size(455, 39);
            tablePanelGpsCoordinates.TabIndex = 14;
            // 
            // labelControlCoordinates
            // 
            tablePanelGpsCoordinates.SetColumn(labelControlCoordinates, 0);
            labelControlCoordinates.Location = new System.Drawing.Point(3, 22);
            labelControlCoordinates.Name = "labelControlCoordinates";
            tablePanelGpsCoordinates.SetRow(labelControlCoordinates, 1);
            labelControlCoordinates.Size = new System.Drawing.Size(62, 13);
            labelControlCoordinates.TabIndex = 4;
            labelControlCoordinates.Text = "Coordinates:";
            // 
            // labelControlAltitudeValue
            // 
            labelControlAltitudeValue.Appearance.FontSizeDelta = 1;
            labelControlAltitudeValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            labelControlAltitudeValue.Appearance.Options.UseFont = true;
            tablePanelGpsCoordinates.SetColumn(labelControlAltitudeValue, 3);
            labelControlAltitudeValue.Location = new System.Drawing.Point(329, 22);
            labelControlAltitudeValue.Name = "labelControlAltitudeValue";
            tablePanelGpsCoordinates.SetRow(labelControlAltitudeValue, 1);
            labelControlAltitudeValue.Size = new System.Drawing.Size(10, 14);
            labelControlAltitudeValue.TabIndex = 5;
            labelControlAltitudeValue.Text = "--";
            // 
            // labelControlLongitudeValue
            // 
            labelControlLongitudeValue.Appearance.FontSizeDelta = 1;
            labelControlLongitudeValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            labelControlLongitudeValue.Appearance.Options.UseFont = true;
            tablePanelGpsCoordinates.SetColumn(labelControlLongitudeValue, 2);
            labelControlLongitudeValue.Location = new System.Drawing.Point(200, 22);
            labelControlLongitudeValue.Name = "labelControlLongitudeValue";
            tablePanelGpsCoordinates.SetRow(labelControlLongitudeValue, 1);
            labelControlLongitudeValue.Size = new System.Drawing.Size(10, 14);
            labelControlLongitudeValue.TabIndex = 6;
            labelControlLongitudeValue.Text = "--";
            // 
            // labelControlLatitudeCaption
            // 
            tablePanelGpsCoordinates.SetColumn(labelControlLatitudeCaption, 1);
            labelControlLatitudeCaption.Location = new System.Drawing.Point(71, 3);
            labelControlLatitudeCaption.Name = "labelControlLatitudeCaption";
            tablePanelGpsCoordinates.SetRow(labelControlLatitudeCaption, 0);
            labelControlLatitudeCaption.Size = new System.Drawing.Size(39, 13);
            labelControlLatitudeCaption.TabIndex = 3;
            labelControlLatitudeCaption.Text = "Latitude";
            // 
            // labelControlLongitudeCaption
            // 
            tablePanelGpsCoordinates.SetColumn(labelControlLongitudeCaption, 2);
            labelControlLongitudeCaption.Location = new System.Drawing.Point(200, 3);
            labelControlLongitudeCaption.Name = "labelControlLongitudeCaption";
            tablePanelGpsCoordinates.SetRow(labelControlLongitudeCaption, 0);
            labelControlLongitudeCaption.Size = new System.Drawing.Size(47, 13);
            labelControlLongitudeCaption.TabIndex = 3;
            labelControlLongitudeCaption.Text = "Longitude";
            // 
            // labelControlLatitudeValue
            // 
            labelControlLatitudeValue.Appearance.FontSizeDelta = 1;
            labelControlLatitudeValue.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            labelControlLatitudeValue.Appearance.Options.UseFont = true;
            tablePanelGpsCoordinates.SetColumn(labelControlLatitudeValue, 1);
            labelControlLatitudeValue.Location = new System.Drawing.Point(71, 22);
            labelControlLatitudeValue.Name = "labelControlLatitudeValue";
            tablePanelGpsCoordinates.SetRow(labelControlLatitudeValue, 1);
            labelControlLatitudeValue.Size = new System.Drawing.Size(10, 14);
            labelControlLatitudeValue.TabIndex = 5;
            labelControlLatitudeValue.Text = "--";
            // 
            // labelControlAltitudeCaption
            // 
            tablePanelGpsCoordinates.SetColumn(labelControlAltitudeCaption, 3);
            labelControlAltitudeCaption.Location = new System.Drawing.Point(329, 3);
            labelControlAltitudeCaption.Name = "labelControlAltitudeCaption";
            tablePanelGpsCoordinates.SetRow(labelControlAltitudeCaption, 0);
            labelControlAltitudeCaption.Size = new System.Drawing.Size(37, 13);
            labelControlAltitudeCaption.TabIndex = 3;
            labelControlAltitudeCaption.Text = "Altitude";
            // 
            // listBoxControlReceivedStrings
            // 
            listBoxControlReceivedStrings.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            listBoxControlReceivedStrings.Location = new System.Drawing.Point(3, 73);
            listBoxControlReceivedStrings.Name = "listBoxControlReceivedStrings";
            listBoxControlReceivedStrings.Size = new System.Drawing.Size(579, 362);
            listBoxControlReceivedStrings.TabIndex = 13;
            // 
            // labelControlReceivedStrings
            // 
            labelControlReceivedStrings.Location = new System.Drawing.Point(3, 54);
            labelControlReceivedStrings.Name = "labelControlReceivedStrings";
            labelControlReceivedStrings.Size = new System.Drawing.Size(83, 13);
            labelControlReceivedStrings.TabIndex = 12;
            labelControlReceivedStrings.Text = "Received strings:";
            // 
            // labelControlTitle
            // 
            labelControlTitle.Appearance.FontSizeDelta = 1;
            labelControlTitle.Appearance.Options.UseFont = true;
            labelControlTitle.AppearanceDisabled.FontSizeDelta = 1;
            labelControlTitle.AppearanceDisabled.Options.UseFont = true;
            labelControlTitle.AppearanceHovered.FontSizeDelta = 1;
            labelControlTitle.AppearanceHovered.Options.UseFont = true;
            labelControlTitle.AppearancePressed.FontSizeDelta = 1;
            labelControlTitle.AppearancePressed.Options.UseFont = true;
            labelControlTitle.Location = new System.Drawing.Point(3, 7);
            labelControlTitle.Name = "labelControlTitle";
            labelControlTitle.Size = new System.Drawing.Size(24, 14);
            labelControlTitle.TabIndex = 17;
            labelControlTitle.Text = "Title";
            // 
            // labelControlStatus
            // 
            labelControlStatus.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            labelControlStatus.Appearance.Options.UseFont = true;
            labelControlStatus.Appearance.Options.UseTextOptions = true;
            labelControlStatus.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelControlStatus.AppearanceHovered.FontStyleDelta = System.Drawing.FontStyle.Bold;
            labelControlStatus.AppearanceHovered.Options.UseFont = true;
            labelControlStatus.AppearanceHovered.Options.UseTextOptions = true;
            labelControlStatus.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelControlStatus.AppearancePressed.FontStyleDelta = System.Drawing.FontStyle.Bold;
            labelControlStatus.AppearancePressed.Options.UseFont = true;
            labelControlStatus.AppearancePressed.Options.UseTextOptions = true;
            labelControlStatus.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            labelControlStatus.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Horizontal;
            tablePanelAdditionalInfo.SetColumn(labelControlStatus, 2);
            labelControlStatus.Dock = DockStyle.Fill;
            labelControlStatus.Location = new System.Drawing.Point(230, 2);
            labelControlStatus.Margin = new System.Windows.Forms.Padding(2);
            labelControlStatus.Name = "labelControlStatus";
            tablePanelAdditionalInfo.SetRow(labelControlStatus, 0);
            labelControlStatus.Size = new System.Drawing.Size(224, 21);
            labelControlStatus.TabIndex = 18;
            labelControlStatus.Text = "Status";
            // 
            // labelControlFixLevel
            // 
            tablePanelAdditionalInfo.SetColumn(labelControlFixLevel, 1);
            labelControlFixLevel.Location = new System.Drawing.Point(117, 6);
            labelControlFixLevel.Name = "labelControlFixLevel";
            tablePanelAdditionalInfo.SetRow(labelControlFixLevel, 0);
            labelControlFixLevel.Size = new System.Drawing.Size(69, 13);
            labelControlFixLevel.TabIndex = 19;
            labelControlFixLevel.Text = "Quality level:0";
            //
            // checkBoxUbloxLogging
            //
            checkBoxUbloxLogging.Name = "checkBoxUbloxLogging";
            checkBoxUbloxLogging.Location = new System.Drawing.Point(0, 20);
            checkBoxUbloxLogging.Height = 16;
            checkBoxUbloxLogging.Text = "Show Ublox messages";
            checkBoxUbloxLogging.CheckedChanged += new EventHandler(CheckBoxUbloxLogging_CheckedChanged);
            //
            // buttonInternalGnssConfig
            //
            buttonInternalGnssConfig.Name = "buttonInternalGnssConfig";
            buttonInternalGnssConfig.Location = new System.Drawing.Point(0, 35);
            buttonInternalGnssConfig.Height = 18;
            buttonInternalGnssConfig.Text = "GNSS config";
            buttonInternalGnssConfig.Click += new EventHandler(buttonInternalGnssConfig_Click);
            // 
            // tablePanelAdditionalInfo
            //             
            tablePanelAdditionalInfo.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] { new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F), new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 2F) });
            tablePanelAdditionalInfo.Controls.Add(labelControlSatellites);
            tablePanelAdditionalInfo.Controls.Add(labelControlStatus);
            tablePanelAdditionalInfo.Controls.Add(labelControlFixLevel);
            tablePanelAdditionalInfo.Location = new System.Drawing.Point(127, 48);
            tablePanelAdditionalInfo.Margin = new System.Windows.Forms.Padding(2);
            tablePanelAdditionalInfo.Name = "tablePanelAdditionalInfo";
            tablePanelAdditionalInfo.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] { new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F) });
            tablePanelAdditionalInfo.Size = new System.Drawing.Size(455, 25);
            tablePanelAdditionalInfo.TabIndex = 20;
            // 
            // GpsStatusControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(tablePanelAdditionalInfo);
            Controls.Add(labelControlTitle);
            Controls.Add(tablePanelGpsCoordinates);
            Controls.Add(listBoxControlReceivedStrings);
            Controls.Add(checkBoxUbloxLogging);
            Controls.Add(buttonInternalGnssConfig);
            Controls.Add(labelControlReceivedStrings);
            Margin = new System.Windows.Forms.Padding(2);
            Name = "GpsStatusControl";
            Size = new System.Drawing.Size(586, 437);
            Load += new System.EventHandler(GpsStatusControl_Load);
            Resize += new System.EventHandler(GpsStatusControl_Resize);
            ((System.ComponentModel.ISupportInitialize)tablePanelGpsCoordinates).EndInit();
            tablePanelGpsCoordinates.ResumeLayout(false);
            tablePanelGpsCoordinates.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)listBoxControlReceivedStrings).EndInit();
            ((System.ComponentModel.ISupportInitialize)tablePanelAdditionalInfo).EndInit();
            tablePanelAdditionalInfo.ResumeLayout(false);
            tablePanelAdditionalInfo.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion

        #region Enums
        /// <summary>
        /// Enum used to use the function of the control
        /// </summary>
        public enum GpsFunctionEnum : int
        {
            /// <summary>
            /// No exact information is parsed from gps
            /// </summary>
            None = 0,
            /// <summary>
            /// Information from internl gps is parsed
            /// </summary>
            InternalGps = 1,
            /// <summary>
            /// Information from external gps is parsed
            /// </summary>
            ExternalGps = 2
        };
        #endregion
    }
}
