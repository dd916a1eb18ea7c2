/*
 * Shows the live state of a total station: its last X/Y/Z position, a rolling list of raw received
 * strings and a coloured status line. The constructor reads the static TotalStationManager.Status,
 * subscribes to three static TotalStationManager events and, when a service is passed, to the
 * service's status-changed event. Close must be called to detach those handlers. Handlers may run
 * off the UI thread, so each method that writes to a control checks InvokeRequired and re-posts
 * itself with BeginInvoke. _totalStationStatus is shared: the status-changed handler writes it,
 * and SetStatus reads it to word a Warning.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuadaLor.Core;
using QuadaLor.Language;
using ReceiverManager;

namespace Talon.Controls {
    public partial class TotalStationStatusControl : DevExpress.XtraEditors.XtraUserControl {
        /// <summary>
        /// Upper bound on list entries. Once it is exceeded, the oldest lines are dropped from the
        /// top.
        /// </summary>
        const Int32 MaxCount = 300;
        private IPositioningSystemService _posStatusManager;
        /// <summary>
        /// Last total station state seen. SetStatus reads it only in the Warning case.
        /// </summary>
        private TotalStationManager.ReceivedDataStatusEnum _totalStationStatus = TotalStationManager.ReceivedDataStatusEnum.Unknown;

        /// <summary>
        /// When false, received strings are neither listed nor counted.
        /// </summary>
        public bool PrintIncomingData = true;
        /// <summary>
        /// Running number shown before each listed string. It counts only strings that were
        /// actually listed, so the first listed string is numbered 1.
        /// </summary>
        int ReceivedStringsCount = 0;

        public TotalStationStatusControl(IPositioningSystemService posStatusManager) {
            InitializeComponent();
            _posStatusManager = posStatusManager;

            // Update TS status variable and update panel status (if necessary
            _totalStationStatus = TotalStationManager.Status;
            SubscribeEvents();
            // Values and Unknown leave the label on its designer text here. Any other state is
            // shown as a Warning named after that state, or as "Left hand system".
            if (_totalStationStatus != TotalStationManager.ReceivedDataStatusEnum.Values &&
                _totalStationStatus != TotalStationManager.ReceivedDataStatusEnum.Unknown) {
                SetStatus(PositioningSystemStatusEnum.Warning);
            }
        }

        /// <summary>
        /// Detaches every handler added in SubscribeEvents. The manager events are static, so
        /// without this call they keep referencing this control and keep invoking it.
        /// </summary>
        public void Close() {
            UnsubscribeEvents();
        }

        #region Private methods
        private void SubscribeEvents() {
            TotalStationManager.DataReceivedEvent += TotalStationManager_DataReceivedEvent;
            TotalStationManager.TotalStationDataReceivedEvent += TotalStationManager_TotalStationDataReceivedEvent;
            TotalStationManager.TotalStationStatusChangedEvent += TotalStationManager_TotalStationStatusChangedEvent;
            if (_posStatusManager != null) {
                _posStatusManager.PositioningSystemStatusChanged += PosStatusManager_PositioningSystemStatusChanged;
            }
        }

        private void UnsubscribeEvents() {
            TotalStationManager.DataReceivedEvent -= TotalStationManager_DataReceivedEvent;
            TotalStationManager.TotalStationDataReceivedEvent -= TotalStationManager_TotalStationDataReceivedEvent;
            TotalStationManager.TotalStationStatusChangedEvent -= TotalStationManager_TotalStationStatusChangedEvent;
            if (_posStatusManager != null) {
                _posStatusManager.PositioningSystemStatusChanged -= PosStatusManager_PositioningSystemStatusChanged;
            }
        }

        /// <summary>
        /// Posts itself to the UI thread when called from another thread. The count is passed in,
        /// so the number taken when the string arrived travels with it.
        /// </summary>
        private void AddListItem(String item, int receivedStringCount) {
            if (this.listBoxControlReceivedStrings.InvokeRequired) {
                this.listBoxControlReceivedStrings.BeginInvoke(new Action(() => AddListItem(item, receivedStringCount)));

            } else {
                this.listBoxControlReceivedStrings.Items.Add(String.Format("{0}:{1}", receivedStringCount, item));
                // Trims from the front so at most MaxCount (300) lines remain. For example, adding
                // entry 301 removes entry 1.
                while (listBoxControlReceivedStrings.ItemCount > MaxCount) {
                    listBoxControlReceivedStrings.Items.RemoveAt(0);
                }
                // Scrolls the list to the newest entry.
                this.listBoxControlReceivedStrings.MakeItemVisible(this.listBoxControlReceivedStrings.ItemCount - 1);
            }
        }

        /// <summary>
        /// Runs from the Load handler. It asks the service for its current status and shows the
        /// result.
        /// </summary>
        private void FetchAndUpdateStatus() {
            var posStatus = _posStatusManager.GetCurrentStatus(false);
            SetStatus(posStatus);
        }

        /// <summary>
        /// Writes the position into the coordinate table. A null position resets all three values
        /// to a single dash.
        /// </summary>
        private void PrintTotalStationData(IPosData tsData) {

            if (this.tablePanelGpsCoordinates.InvokeRequired) {
                this.tablePanelGpsCoordinates.BeginInvoke(new Action(() => PrintTotalStationData(tsData)));

            } else {
                if (tsData != null) {
                    // X shows Longitude, Y shows Latitude and Z shows Altitude. Each uses six
                    // decimals with the current culture's group separators.
                    labelControlXValue.Text = string.Format("{0:N6}", tsData.Longitude);
                    labelControlYValue.Text = string.Format("{0:N6}", tsData.Latitude);
                    labelControlZValue.Text = string.Format("{0:N6}", tsData.Altitude);

                } else {
                    labelControlXValue.Text = "-";
                    labelControlYValue.Text = "-";
                    labelControlZValue.Text = "-";
                }
            }
        }
        #endregion

        #region Status
        private void SetStatus(PositioningSystemStatusEnum status) {
            if (this.labelControlStatus.InvokeRequired) {
                this.labelControlStatus.BeginInvoke(new Action(() => SetStatus(status)));

            } else {
                // Ok and None keep these defaults and show OK.
                Color color = Constants.ColorOk;
                string message = "OK";

                switch (status) {
                    case PositioningSystemStatusEnum.Warning:
                        // Warning is read against the last stored total station state.
                        // Unknown means nothing has been received, so it is shown as an error,
                        // while other states are warnings named after the enum value.
                        if (_totalStationStatus != TotalStationManager.ReceivedDataStatusEnum.Unknown) {
                            color = Constants.ColorWarning;
                            if (_totalStationStatus == TotalStationManager.ReceivedDataStatusEnum.ValuesLeftHand) {
                                message = "Left hand system";
                            } else {
                                message = _totalStationStatus.ToString();
                            }

                        } else {
                            color = Constants.ColorError;
                            message = Resources.FailedNoData_Text;
                        }
                        break;
                    case PositioningSystemStatusEnum.NoData:
                        color = Constants.ColorError;
                        message = Resources.NoDataReceiver_Text;
                        break;
                    case PositioningSystemStatusEnum.OldData:
                        color = Constants.ColorError;
                        message = Resources.OldData_Text;
                        break;
                    case PositioningSystemStatusEnum.Ok:
                        // Do nothing
                        break;
                    case PositioningSystemStatusEnum.None:
                        break;
                };

                this.labelControlStatus.Text = message;
                this.labelControlStatus.Appearance.BackColor = color;
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Stores the new state before calling SetStatus, because SetStatus's Warning branch reads
        /// it.
        /// </summary>
        private void TotalStationManager_TotalStationStatusChangedEvent(TotalStationManager.ReceivedDataStatusEnum obj) {
            _totalStationStatus = obj;
            // Only Values is reported as Ok; Unknown and ValuesLeftHand go through the Warning
            // branch.
            SetStatus(obj == TotalStationManager.ReceivedDataStatusEnum.Values ? PositioningSystemStatusEnum.Ok : PositioningSystemStatusEnum.Warning);
        }

        private void PosStatusManager_PositioningSystemStatusChanged(PositioningSystemStatusEnum obj) {
            SetStatus(obj);
        }

        /// <summary>
        /// Null or empty strings are ignored.
        /// </summary>
        private void TotalStationManager_DataReceivedEvent(string obj) {
            if (!string.IsNullOrEmpty(obj)) {
                if ((this.PrintIncomingData)) {
                    // Only line feeds at either end are removed, so a trailing carriage return
                    // stays in the text.
                    obj = obj.Trim('\n');
                    // The counter is incremented on the calling thread, before marshalling, so
                    // each string keeps its own number.
                    ReceivedStringsCount++;
                    AddListItem(obj, ReceivedStringsCount);
                }
            }
        }

        private void TotalStationManager_TotalStationDataReceivedEvent(IPosData obj) {
            PrintTotalStationData(obj);
        }

        /// <summary>
        /// Keeps a 6-pixel margin on the right and bottom. With the designer size 376×265, w = 370.
        /// The table (Left 127) becomes 243 wide, and the list (Left 3, Top 73) becomes 367 wide
        /// and 265 - 6 - 73 = 186 high.
        /// </summary>
        private void TotalStationStatusControl_Resize(object sender, EventArgs e) {
            var w = this.Width - 6;
            this.tablePanelGpsCoordinates.Width = w - this.tablePanelGpsCoordinates.Left;
            this.listBoxControlReceivedStrings.Width = w - this.listBoxControlReceivedStrings.Left;
            this.listBoxControlReceivedStrings.Height = this.Height - 6 - this.listBoxControlReceivedStrings.Top;
        }
        private void TotalStationStatusControl_Load(object sender, EventArgs e) {
            FetchAndUpdateStatus();
        }

        #endregion


    }
}
