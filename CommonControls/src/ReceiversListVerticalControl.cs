/*
 * Shows a project's receivers in a DevExpress grid and lets the user switch a receiver to master
 * or make a receiver's LEDs blink so it can be found. SetReceiversToShow fills each row's Info
 * text and rebinds the grid. Rebinding raises GridReceivers_DataSourceChanged, which styles the
 * columns, adds the action columns and calls CheckToShowColumnsBasedOnArrayStatus to reveal the
 * column for the first failing array status. Entry points that may run off the UI thread re-post
 * themselves with BeginInvoke, and DataLoaded, set by the Load handler, decides whether column and
 * message changes are applied yet. Clicks go from MouseDown, which records clickedReceiver,
 * through the button editors or GridReceivers_Click into PerformAction, which calls
 * ReceiverManager; a 500 ms System.Timers timer alternates the blinking receiver's LED pattern on
 * a pool thread, with an Interlocked counter skipping overlapping runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Scrolling;
using DevExpress.XtraGrid.Views.Base.ViewInfo;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using QuadaLor.Core;
using QuadaLor.Core.NET;

namespace CommonControls
{
    public class ReceiversListVerticalControl : BaseControlForProjectData
    {
        #region Constants

        /// <summary>
        /// Lower bounds that UpdateGridSize applies to the measured grid width and height; the
        /// width bound gives way to the space actually left in the control.
        /// </summary>
        private const int GridMinWidth = 400;
        private const int GridMinHeight = 200;
        /// <summary>
        /// Field names of the two unbound action columns created by SetActionColumn. The rows have
        /// no such properties, so CustomRowCellEdit, GridReceivers_Click and the tooltip table
        /// recognise these columns by these strings.
        /// </summary>
        private const string ActionMasterFieldName = "ActionMaster";
        private const string ActionBlinkFieldName = "ActionBlink";

        /// <summary>
        /// Must be subset of allColumns
        /// </summary>
        private readonly string[] advancedColumns = new string[]
        {
            "ConnectionState", "IpAddress", "AntennaID", "AntennaModel", "FPGAversion", "ClockFpgaStateOk", "Info",
            "Runs", "Samples", "Stacks",
            "AutoStacks"
        };

        /// <summary>
        /// Must be superset of advancedColumns array
        /// </summary>
        private readonly string[] allColumns = new string[]
        {
            "ConnectionState", "Name", "State", "Master", "ReceiverMode", "IpAddress", "AntennaID", "AntennaModel", "FPGAversion",
            "ClockFpgaStateOk", "Info", "Runs", "Samples", "Stacks",
            "AutoStacks", "FirmwareVersionAsString", "Find"
        };

        /// <summary>
        /// Background colours cycled by array letter in GridView1_RowCellStyle. The index is
        /// (ArrayIdentifier - 'A') % 3, so 'A' gets AliceBlue, 'B' Orange, 'C' YellowGreen, and 'D'
        /// wraps back to AliceBlue.
        /// </summary>
        private static readonly Color[] ArrayColors = new Color[]
        {
            Color.AliceBlue, Color.Orange, Color.YellowGreen
        };

        /// <summary>
        /// Button-only cell editors. CustomRowCellEdit gives the mode column editSlave or
        /// editSetAsMaster by the row's receiver mode. It gives the blink column editFind2 for the
        /// receiver that is blinking and editFind otherwise. Each button's Tag carries the
        /// ActionEnum that Actions_ButtonClick passes to PerformAction.
        /// </summary>
        private readonly RepositoryItemButtonEdit
            editFind = new RepositoryItemButtonEdit(),
            editFind2 = new RepositoryItemButtonEdit(),
            editSetAsMaster = new RepositoryItemButtonEdit(),
            editSlave = new RepositoryItemButtonEdit(),
            editNothing = new RepositoryItemButtonEdit();

        /// <summary>
        /// Maps an action key to its editor. InitActionButton adds one entry per editor, and
        /// Dictionary.Add throws on a repeated key, so each key can be registered only once. The
        /// key of editSetAsMaster is SetAsMaster while its button Tag is Slave.
        /// </summary>
        private readonly Dictionary<ActionEnum, RepositoryItemButtonEdit>
            buttons = new Dictionary<ActionEnum, RepositoryItemButtonEdit>(); //Will be filled in Init()

        /// <summary>
        /// Header hints keyed by column field name, or by caption when a column has no field name.
        /// GridView1_MouseUp looks a clicked header up here and shows nothing for keys that are
        /// absent.
        /// </summary>
        private readonly Dictionary<string,string> _columnToolTips = new()
        {
            {"ActionMaster", "In which mode the receiver operates. Click to set the master receiver"},
            {"ReceiverType", "The receiver type. A master type can have a wheel and GPS connected to it"},
            {"FirmwareVersionAsString", "The firmware version in the receivers"},
            {"Name", "The receiver name"},
            {"State", "The connection state to previous and next receiver. If link is broken, the left-most receiver cannot be identified"},
            {"ActionBlink", "Flashes the LEDs on the receiver for identifying it in the array"},
            {"ConnectionState", "The state of its connection with this computer"}
        };

        #endregion

        /// <summary>
        /// BlinkActivated gates the blink timer's work and rearming; SetBlinkMode clears it when
        /// stopping and sets it after a successful start. BlinkLEDsOn flips on every working tick
        /// to choose which LED pattern is sent next.
        /// </summary>
        private bool BlinkActivated = true,
            BlinkLEDsOn = true;

        /// <summary>
        /// Pending action recorded by CheckAndDisplayErrors. Only SetAntennaId is acted on, by the
        /// Load handler, which then asks the user to enter antenna IDs.
        /// </summary>
        private ActionEnum ActionToPerformWhenFirstDisplayed = ActionEnum.None;
        /// <summary>
        /// Message for the red label under the grid. It is shown only once DataLoaded is true and
        /// is cleared by ResetErrorMessage.
        /// </summary>
        private string ArrayMessage;
        /// <summary>
        /// Null until SetActionColumn is first called with true; after that the same two columns
        /// are only shown or hidden.
        /// </summary>
        private List<GridColumn> ActionColumns;
        /// <summary>
        /// Receiver under the mouse at the last MouseDown, or null when the press was outside a
        /// data row. Actions_ButtonClick acts on this receiver, not on the focused row.
        /// </summary>
        private IReceiverInfo clickedReceiver;
        private ColumnModeEnum columnMode;
        private readonly ReceiverViewInfo ContextMenuReceiver;
        /// <summary>
        /// Set by the Load handler. Until then CheckToShowColumnsBasedOnArrayStatus and
        /// CheckAndDisplayErrors only record what to show and leave the switch, columns and label
        /// alone.
        /// </summary>
        private bool DataLoaded = false;
        /// <summary>
        /// Nesting counter for ResetBindingsInUIThread; only the outermost call rebinds.
        /// </summary>
        private int lockReceiverListUpdate;
        /// <summary>
        /// The list bound to the grid; PerformAction, the context menu handler and
        /// ResetBindingsInUIThread refresh the grid through it.
        /// </summary>
        private BindingList<ReceiverViewInfo> ReceiverViewList;
        /// <summary>
        /// Receiver whose LEDs the timer toggles, or null when none blinks. It becomes non-null
        /// only after a successful start, which also creates timerBlink, so timerBlink exists
        /// whenever this is set. It is compared by reference with row receivers to pick the blink
        /// editor.
        /// </summary>
        private IReceiverInfo ReceiverWithBlinkingLEDs;
        private bool showActionColumns = true;
        private bool showAdvancedColumnsAtStartup = false;
        /// <summary>
        /// Field name of the column to reveal for the current failure, applied through ShowColumn
        /// once data is loaded. It is set from row data in CheckAndDisplayErrors and may be
        /// overwritten by the project's array status.
        /// </summary>
        private string showFailureColumnAtStartup;
        /// <summary>
        /// Created on the first successful blink start with a 500 ms interval and reused
        /// afterwards; its Elapsed handler runs on a pool thread.
        /// </summary>
        private System.Timers.Timer timerBlink;
        /// <summary>
        /// Re-entry guard for TimerBlink_Elapsed: a tick that finds another one still working skips
        /// its own work.
        /// </summary>
        private int timerLockCounter;

        private IContainer components;
        private ImageList imageListStates;
        private PopupMenu popupMenu1;
        private BarSubItem barSubItemSetAsMaster;
        private BarManager barManager1;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private ContextMenuStrip contextMenuStrip1;
        private BarStaticItem barStaticItemMaster;
        /// <summary>
        /// The grid and its single view; most behaviour hangs off the view events wired in
        /// InitializeComponent.
        /// </summary>
        private DevExpress.XtraGrid.GridControl gridReceivers;
        private GridView gridView1;
        private PanelControl panelControlDebugControls;
        private ToggleSwitch toggleSwitchAdvanced;
        private LabelControl labelControlAdvanced;
        private LabelControl labelControlArrayMessage;
        private ImageList imageListIcons;
        private ToolTipController toolTipController1;

        public ReceiversListVerticalControl()
        {
            InitializeComponent();
            InitLanguage();
            // Init reads imageListIcons and registers editors on gridReceivers, so it has to run
            // after InitializeComponent has created them.
            Init();
        }


        /// <summary>
        /// Mode to display columns
        /// </summary>
        public enum ColumnModeEnum
        {
            /// <summary>
            /// Display all columns from data-source, sorted on name
            /// </summary>
            FromDataSource,

            /// <summary>
            /// Display columns required for binary update: Mac, IP, Revision
            /// </summary>
            ForBinaryUpdate
        }

        #region Public Properties & Methods

        /// <summary>
        /// Chose mode for displaying columns
        /// </summary>
        public ColumnModeEnum ColumnMode
        {
            get => columnMode;
            set
            {
                // Setting the current value does nothing. A new control starts in FromDataSource,
                // the enum's default, so assigning FromDataSource first leaves the grid untouched.
                if (columnMode != value)
                {
                    columnMode = value;
                    // Auto-population is on only in FromDataSource mode. In ForBinaryUpdate the
                    // columns are cleared and only the four fixed columns below are shown,
                    // stretched to fill the view. ToggleSwitchAdvanced_Toggled ignores the switch
                    // in this mode.
                    gridView1.OptionsBehavior.AutoPopulateColumns = columnMode == ColumnModeEnum.FromDataSource;
                    if (columnMode == ColumnModeEnum.ForBinaryUpdate)
                    {
                        gridView1.Columns.Clear();

                        gridView1.OptionsView.ColumnAutoWidth = true;
                        GridColumn column = new GridColumn {FieldName = "Name", Caption = Resources.Name_Text, Visible = true};
                        gridView1.Columns.Add(column);
                        column = new GridColumn {FieldName = "IpAddress", Caption = Resources.IpAddress_Text, Visible = true};
                        gridView1.Columns.Add(column);
                        column = new GridColumn
                        {
                            FieldName = "FirmwareVersionAsString", Caption = Resources.Firmware_Text,
                            Visible = true
                        };
                        gridView1.Columns.Add(column);
                        column = new GridColumn
                            {FieldName = "FPGAversion", Caption = Resources.FpgaVersion_Text, Visible = true};
                        gridView1.Columns.Add(column);
                    }
                    else
                    {
                        // Leaving ForBinaryUpdate only restores auto-population and fixed widths;
                        // the four added columns are not removed here.
                        gridView1.OptionsView.ColumnAutoWidth = false;
                    }
                }
            }
        }

        /// <summary>
        /// Add columns to the grid for picking next/previous and display identifying blinking
        /// </summary>
        public bool ShowActionColumns
        {
            get => showActionColumns;
            set
            {
                // SetActionColumn creates the two action columns the first time this becomes true
                // and afterwards only toggles their visibility.
                if (showActionColumns != value)
                {
                    showActionColumns = value;
                    SetActionColumn(value);
                }
            }
        }

        /// <summary>
        /// Show or hide the panel with toggle advance option
        /// </summary>
        public bool ShowAdvancedSwitch
        {
            // Visibility of the bottom panel that holds the advanced-columns switch.
            get => panelControlDebugControls.Visible;
            set => panelControlDebugControls.Visible = value;
        }

        /// <summary>
        /// Records the message and decides what to highlight. A row with a non-null
        /// ClockFpgaStateOk selects that column, which the project status check called next may
        /// override. Then the first entry in arrayStatus that is not AllOk is examined, and
        /// WrongAntennaId queues the antenna ID prompt for Load. For [AllOk, SamplesMismatch,
        /// WrongAntennaId] the first such entry is SamplesMismatch, so no prompt is queued.
        /// </summary>
        public void CheckAndDisplayErrors(List<ArrayStatusAndMessageInfo> arrayStatus,
            string arrayMessage = null)
        {
            ArrayMessage = arrayMessage;
            BindingList<ReceiverViewInfo> receivers = ReceiverViewList;
            if (receivers != null)
            {
                foreach (ReceiverViewInfo ri in receivers)
                {
                    // There is no break: any one row with a non-null value is enough.
                    if (ri.ClockFpgaStateOk != null)
                        showFailureColumnAtStartup = nameof(ReceiverViewInfo.ClockFpgaStateOk);
                }
            }

            // Runs after the row scan, so a failing project array status replaces the column
            // chosen above.
            CheckToShowColumnsBasedOnArrayStatus();
            if (arrayStatus != null)
            {
                ArrayStatusAndMessageInfo status = arrayStatus.FirstOrDefault(o => o.ArrayStatus != ArrayStatusEnum.AllOk);
                // status is null for an empty list or when all entries are AllOk, and null matches
                // no case.
                switch (status?.ArrayStatus)
                {
                    case ArrayStatusEnum.WrongAntennaId:
                        ActionToPerformWhenFirstDisplayed = ActionEnum.SetAntennaId;
                        break;
                }
            }

            // Before Load the label stays hidden; the Load path shows the stored message later.
            if (DataLoaded)
            {
                if (!string.IsNullOrEmpty(ArrayMessage))
                {
                    labelControlArrayMessage.Visible = true;
                    labelControlArrayMessage.Text = ArrayMessage;
                }
            }
        }

        /// <summary>
        /// Stops blinking first, which sends LED commands to every project receiver, then detaches
        /// the grid from the list.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
            if (ReceiverWithBlinkingLEDs != null)
            {
                // Stop Blinking receivers
                SetBlinkMode(null, false);
            }

            gridReceivers.DataSource = null;
        }

        /// <summary>
        /// Re-posts itself to the label's UI thread when called from another thread, then clears
        /// the message and hides the label.
        /// </summary>
        public void ResetErrorMessage()
        {
            if (labelControlArrayMessage.InvokeRequired)
            {
                labelControlArrayMessage.BeginInvoke(new Action(() => ResetErrorMessage()));
                return;
            }

            ArrayMessage = null;
            labelControlArrayMessage.Visible = false;
        }

        /// <summary>
        /// Re-posts itself to the grid's thread. The grid is detached while each row's Info is
        /// rewritten and then reattached, which raises DataSourceChanged and reapplies the column
        /// setup. The list must not be null because it is enumerated directly.
        /// </summary>
        public void SetReceiversToShow(BindingList<ReceiverViewInfo> receiverViewList,
            IFirmwareCheckerService firmwareCheckerService)
        {
            if (gridReceivers.InvokeRequired)
            {
                gridReceivers.BeginInvoke(new Action(() => SetReceiversToShow(receiverViewList, firmwareCheckerService)));
                return;
            }

            gridReceivers.DataSource = null;
            ReceiverViewList = receiverViewList;
            foreach (ReceiverViewInfo ri in receiverViewList)
            {
                // Rows with unsupported firmware get a minimum-version message when a
                // ReceiverManager is present. Every other row, including unsupported ones without
                // a ReceiverManager, takes the receiver's own warning text.
                if (!ri.HasSupportedFirmware && ReceiverManager != null)
                {
                    ri.Info = $"Minimum supported FW-version is {CoreService.GetFirmwareVersionAsFormattedText(firmwareCheckerService.GetMinimumSupportedFirmwareVersion(ri.Receiver))}";
                }
                else
                {
                    ri.Info = ri.Receiver.WarningMessage;
                }
            }

            gridReceivers.DataSource = ReceiverViewList;
        }

        /// <summary>
        /// Sizes the grid to its content through UpdateGridSize.
        /// </summary>
        public void CalculateBestFit()
        {
            UpdateGridSize();
        }

        #endregion

        #region Private Methods

        private void Init()
        {
            // The two mode editors carry swapped tags: editSetAsMaster's button is tagged Slave
            // and editSlave's button SetAsMaster. PerformAction treats both alike, so either
            // button makes the row's receiver the master.
            InitActionButton(editSetAsMaster, Resources.Master_Text, "MasterSymbol", ActionEnum.Slave, ActionEnum.SetAsMaster);
            InitActionButton(editSlave, Resources.Slave_Text, "SlaveSymbol", ActionEnum.SetAsMaster, ActionEnum.Slave);
            InitActionButton(editFind, Resources.Find_Text, "Find", ActionEnum.FindReceiver, ActionEnum.FindReceiver);
            InitActionButton(editFind2, Resources.Find_Text, "Hide", ActionEnum.FindReceiver2, ActionEnum.FindReceiver2);

            // Editor without any buttons
            editNothing.Buttons.Clear();
            // editNothing has no buttons; it is registered with the grid so it lives in the grid's
            // repository.
            gridReceivers.RepositoryItems.Add(editNothing);
            // Buttons are drawn in every row, not only in the focused cell.
            gridView1.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
        }

        /// <summary>
        /// Sets up an editor's first button as a glyph with the given caption and icon, and stores
        /// the action in its Tag for Actions_ButtonClick. It also wires the click handler and
        /// registers the editor in the grid and in the buttons table. The image key must exist in
        /// imageListIcons.
        /// </summary>
        private void InitActionButton(RepositoryItemButtonEdit edit, string caption, string imageKey,
            ActionEnum buttonAction, ActionEnum key)
        {
            edit.TextEditStyle = TextEditStyles.DisableTextEditor;
            edit.ButtonClick += Actions_ButtonClick;
            EditorButton button = edit.Buttons[0];
            button.Caption = caption;
            button.Kind = ButtonPredefines.Glyph;
            button.ImageOptions.Image = imageListIcons.Images[imageKey];
            button.Tag = buttonAction;
            buttons.Add(key, edit);
            gridReceivers.RepositoryItems.Add(edit);
        }

        /// <summary>
        /// Sizes the grid to its visible content. It reads GridView's non-public scrollInfo field
        /// by reflection, so it depends on that field existing. Width starts at the indicator width
        /// and adds each visible column's width, plus the vertical scrollbar when one is shown.
        /// Height comes from CalcRealViewHeight with unbounded height, plus the horizontal
        /// scrollbar when shown.
        /// </summary>
        private void UpdateGridSize()
        {
            GridViewInfo info = (GridViewInfo) gridView1.GetViewInfo();
            ScrollInfo scroll =
                (ScrollInfo) typeof(GridView).GetField("scrollInfo", BindingFlags.NonPublic | BindingFlags.Instance)
                    .GetValue(gridView1);
            // Update width
            int width = info.ViewRects.IndicatorWidth;
            foreach (GridColumn column in gridView1.VisibleColumns)
            {
                // While summing, LeftCoord is set to the width added up so far for columns whose
                // left edge lies within the column panel.
                if (info.GetColumnLeftCoord(column) < info.ViewRects.ColumnPanelWidth)
                    gridView1.LeftCoord = width;
                width += info.ColumnsInfo[column].Bounds.Width;
            }

            if (scroll.VScrollVisible)
                width += scroll.VScrollSize;
            // Update height
            int height = info.CalcRealViewHeight(new Rectangle(0, 0, ClientSize.Width, int.MaxValue), true);
            if (scroll.HScrollVisible)
                height += scroll.HScrollSize;
            // The 400 minimum is applied first and the available width last, so the available
            // width wins. Example: indicator 20 plus columns 350 gives 370, which is raised to
            // 400; in a 380-pixel client with the grid at X 0 it ends at 380. Height has only the
            // 200 minimum.
            width = Math.Max(GridMinWidth, width);
            width = Math.Min(ClientSize.Width - gridReceivers.Location.X, width);
            height = Math.Max(GridMinHeight, height);
            gridReceivers.Size = new Size(width, height);
            // Makes the view recompute its layout for the new size.
            gridView1.LayoutChanged();
        }

        /// <summary>
        /// Before Load it runs on the caller's thread and only records flags; afterwards it
        /// re-posts to the UI thread. Any exception is swallowed, which keeps whatever changes were
        /// already made.
        /// </summary>
        private void CheckToShowColumnsBasedOnArrayStatus()
        {
            if (DataLoaded && toggleSwitchAdvanced.InvokeRequired)
            {
                toggleSwitchAdvanced.BeginInvoke(new Action(() => CheckToShowColumnsBasedOnArrayStatus()));
                return;
            }

            try
            {
                if (Project != null)
                {
                    // The array letter column is looked up by column name and shown only when the
                    // project has more than one array.
                    GridColumn column = gridView1.Columns.ColumnByName("colArrayIdentifier");
                    if (column != null)
                    {
                        column.Visible = Project.ReceiverList.ArrayInformation.Count > 1;
                    }

                    // Show failure columns
                    List<ArrayStatusAndMessageInfo> arrayStatus = Project.ReceiverList.ArrayInformation.GetStatusForAllArrays();
                    if (arrayStatus != null)
                    {
                        // Only the first non-AllOk array status decides which column is
                        // highlighted; a status without a case leaves the earlier choice in place.
                        ArrayStatusAndMessageInfo status = arrayStatus.FirstOrDefault(o => o.ArrayStatus != ArrayStatusEnum.AllOk);
                        switch (status?.ArrayStatus)
                        {
                            case ArrayStatusEnum.OtherFailure:
                            case ArrayStatusEnum.OtherError:
                            case ArrayStatusEnum.FpgaClockFailure:
                                showFailureColumnAtStartup = nameof(ReceiverViewInfo.Info);
                                break;

                            case ArrayStatusEnum.WrongAntennaId:
                            case ArrayStatusEnum.NoMasterReceiver:
                                showFailureColumnAtStartup = nameof(ReceiverViewInfo.AntennaID);
                                showAdvancedColumnsAtStartup = true;
                                break;

                            case ArrayStatusEnum.SamplesMismatch:
                                showFailureColumnAtStartup = nameof(ReceiverViewInfo.Samples);
                                break;

                            case ArrayStatusEnum.ConnectionLeftRightBroken:
                                showFailureColumnAtStartup = nameof(ReceiverViewInfo.ConnectionState);
                                break;
                        }
                    }

                    if (DataLoaded)
                    {
                        if (showAdvancedColumnsAtStartup)
                        {
                            // Turning the switch on lets its Toggled handler show the advanced
                            // columns.
                            toggleSwitchAdvanced.EditValue = true;
                        }
                        else
                        {
                            // Applies the switch's current state directly, so the advanced
                            // columns' visibility matches the switch after a rebind.
                            ToggleSwitchAdvanced_Toggled(toggleSwitchAdvanced, EventArgs.Empty);
                        }

                        if (!string.IsNullOrEmpty(showFailureColumnAtStartup))
                        {
                            ShowColumn(showFailureColumnAtStartup);
                            // Best fit is skipped when the grid has one column or no rows.
                            if (gridView1.Columns.Count > 1 && gridView1.RowCount > 0)
                            {
                                AdjustColumnWidths();
                            }
                        }

                        if (!string.IsNullOrEmpty(ArrayMessage))
                        {
                            labelControlArrayMessage.Visible = true;
                            labelControlArrayMessage.Text = ArrayMessage;
                        }
                    }
                }
            }
            catch
            {
            }
        }

        private void InitLanguage()
        {
            // Label text comes from the localised resources.
            labelControlAdvanced.Text = Resources.ShowAdvancedColumns_Text;
        }

        /// <summary>
        /// Cell actions
        /// </summary>
        private enum ActionEnum
        {
            None,
            SetAsMaster,
            FindReceiver,
            FindReceiver2,
            /// <summary>
            /// PerformAction does not handle SetAntennaId; it serves only as the pending action
            /// checked on Load.
            /// </summary>
            SetAntennaId,
            Slave
        }

        /// <summary>
        /// Carries out a cell action on a receiver. For a master change the array's current master
        /// is reconfigured first, with internal GPS off and external GPS settings at baud 0. Then
        /// the new receiver is asked to become master, so the old master is reset whatever the
        /// outcome. On success, if the receiver reports Master, its internal GPS is enabled and the
        /// external baud rate is copied from CoreService. Find toggles blinking, and ResetBindings
        /// refreshes the grid afterwards.
        /// </summary>
        private void PerformAction(IReceiverInfo receiver, ActionEnum action)
        {
            switch (action)
            {
                case ActionEnum.SetAsMaster:
                case ActionEnum.Slave: //Default action after click is master, will be fixed below
                    IReceiverInfo oldMaster = Project.GetMasterReceiver(receiver.ArrayIndex);
                    if (oldMaster != null)
                    {
                        ReceiverManager.SetInternalGpsMode(oldMaster, false);
                        ReceiverManager.SetExternalGpsCommunicationSettings(oldMaster, 0u, out _);
                    }

                    // On refusal the text from ReceiverManager is shown and the new receiver's GPS
                    // settings are left unchanged.
                    if (!ReceiverManager.SetReceiverType(receiver, ReceiverProductionLineEnum.Master, out string text))
                    {
                        MessageBox.Show(text, Resources.MasterAntennaAssignment_Text, MessageBoxButtons.OK,
                            MessageBoxIcon.Error);
                    }
                    else if (receiver.ReceiverProductionLine == ReceiverProductionLineEnum.Master)
                    {
                        ReceiverManager.SetInternalGpsMode(receiver, true);
                        ReceiverManager.SetExternalGpsCommunicationSettings(receiver, (uint)CoreService.SerialPortSettingsForExternalAppliance.BaudRate, out _);
                    }

                    ReceiverViewList.ResetBindings();
                    break;
                case ActionEnum.FindReceiver:
                case ActionEnum.FindReceiver2:
                    // Find receivers
                    bool blink = receiver != ReceiverWithBlinkingLEDs;
                    SetBlinkMode(receiver, blink);
                    ReceiverViewList.ResetBindings();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Called with false before any column exists it does nothing, so the columns are created
        /// only when first shown. The mode column is inserted at visible index 3 and the blink
        /// column is appended last. Each is fixed at its best-fit width and cannot be resized.
        /// </summary>
        private void SetActionColumn(bool show)
        {
            if (ActionColumns == null)
            {
                if (show)
                {
                    ActionColumns = new List<GridColumn>();
                    // First the master
                    GridColumn col = new GridColumn();
                    ActionColumns.Add(col);
                    col.Caption = Resources.Mode_Text;
                    col.FieldName = ActionMasterFieldName;
                    col.VisibleIndex = 3;
                    col.BestFit();
                    col.MaxWidth = col.Width;
                    col.OptionsColumn.AllowSize = false;
                    gridView1.Columns.Insert(col.VisibleIndex, col);

                    col = new GridColumn();
                    ActionColumns.Add(col);
                    col.Caption = Resources.IdentifyReceiver_Text;
                    col.FieldName = ActionBlinkFieldName;
                    col.VisibleIndex = gridView1.Columns.Count;
                    col.BestFit();
                    col.MaxWidth = col.Width;
                    col.OptionsColumn.AllowSize = false;
                    gridView1.Columns.Add(col);
                }
            }
            else
            {
                foreach (GridColumn column in ActionColumns)
                {
                    column.Visible = show;
                }
            }
        }

        /// <summary>
        /// Starts or stops identification blinking. The LED control command with val (3 when
        /// starting, 1 when stopping) goes to every receiver in the project. When starting, each
        /// receiver also gets a manual LED command with four zero bytes. The loop stops at the
        /// first error; the blinking receiver and timer are updated only on success, and an error
        /// is shown in a message box.
        /// </summary>
        private void SetBlinkMode(IReceiverInfo ri, bool blink)
        {
            ResultStatus rs = new ResultStatus(0, null, StatusMessageEnum.NotAcknowledged);
            int val = blink ? 3 : 1;
            byte[] array = new byte[4];
            // Stopping disables the timer and clears BlinkActivated before the commands are sent,
            // so later ticks skip sending patterns.
            if (!blink && ReceiverWithBlinkingLEDs != null)
            {
                // Stop timer if running
                timerBlink.Enabled = false;
                BlinkActivated = false;
            }

            foreach (IReceiverInfo info in Project.ReceiverList)
            {
                rs = ReceiverManager.PerformCommand(info, CommandGroupEnum.SYSTEM,
                    CommandWithGroupsEnum.SYSTEM_LED_CONTROL, AnswerWaitModeEnum.Wait,
                    ByteOrderManager.ToBigEndian(val));
                if (blink)
                {
                    if (rs.IsSuccess)
                    {
                        rs = ReceiverManager.PerformCommand(info, CommandGroupEnum.SYSTEM,
                            CommandWithGroupsEnum.SYSTEM_LED_MANUAL, AnswerWaitModeEnum.Wait, array);
                    }
                }

                if (rs.IsError)
                    break;
            }

            if (rs.IsSuccess)
            {
                if (blink)
                {
                    // The timer is created on first use and reused on later starts.
                    if (timerBlink == null)
                    {
                        timerBlink = new System.Timers.Timer {Interval = 500};
                        timerBlink.Elapsed += TimerBlink_Elapsed;
                        timerBlink.Enabled = true;
                    }
                    else
                    {
                        timerBlink.Enabled = true;
                    }

                    // Set only when the last command succeeded; ri is the receiver whose LEDs the
                    // timer will toggle.
                    ReceiverWithBlinkingLEDs = ri;
                    BlinkActivated = true;
                }
                else
                {
                    ReceiverWithBlinkingLEDs = null;
                }
            }

            if (rs.IsError)
                MessageBox.Show(rs.Error, Resources.Find_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Re-posts to the grid's thread, then best-fits all columns.
        /// </summary>
        private void AdjustColumnWidths()
        {
            if (gridReceivers.InvokeRequired)
            {
                gridReceivers.BeginInvoke(new Action(() => AdjustColumnWidths()));
                return;
            }

            gridView1.BestFitColumns();
        }

        /// <summary>
        /// The tab is hidden, so unsubscribe events
        /// </summary>
        protected override void UnsubscribeEvents()
        {
            // Detaches from the project's array status event while the tab is hidden, and
            // SubscribeEvents re-attaches it. Both skip this step when there is no project.
            base.UnsubscribeEvents();
            if (Project != null)
            {
                Project.ArrayStatusChanged -= Project_ArrayStatusChanged;
            }
        }

        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            if (Project != null)
            {
                Project.ArrayStatusChanged += Project_ArrayStatusChanged;
            }
        }


        /// <summary>
        /// Called on another thread, o schedule some work in UI-thread
        /// </summary>
        private void ResetBindingsInUIThread()
        {
            if (gridReceivers.InvokeRequired)
            {
                gridReceivers.BeginInvoke(new Action(() => ResetBindingsInUIThread()));
                return;
            }

            try
            {
                // Only the call that raises the counter from 0 to 1 rebinds; a call nested inside
                // that rebind sees 2 and skips.
                if (Interlocked.Increment(ref lockReceiverListUpdate) == 1)
                {
                    // Only do this once per nested stack
                    gridReceivers.DataSource = null;
                    gridReceivers.DataSource = ReceiverViewList;
                }

                Interlocked.Decrement(ref lockReceiverListUpdate);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Show column that has warning/error information
        /// </summary>
        /// <param name="fieldName"></param>
        private void ShowColumn(string fieldName)
        {
            if (gridReceivers.InvokeRequired)
            {
                gridReceivers.BeginInvoke(new Action(() => ShowColumn(fieldName)));
                return;
            }

            var col = gridView1.Columns.ColumnByFieldName(fieldName);
            if (col == null)
            {
                col = new GridColumn {FieldName = fieldName, VisibleIndex = gridView1.Columns.Count};
                col.BestFit();
                gridView1.Columns.Add(col);
            }
            else
            {
                // Show it where it fits-in
                int idx = Array.IndexOf(allColumns, fieldName);
                // A field not listed in allColumns goes to the last visible position.
                if (idx < 0)
                {
                    // not a a know column, just add it at end
                    idx = gridView1.VisibleColumns.Count - 1;
                }
                else
                {
                    // The position is the count of visible columns whose VisibleIndex is below the
                    // field's allColumns index. Example: "Samples" is at index 12; with visible
                    // columns at indexes 0 to 7 the count is 8, so it goes to position 8.
                    idx = gridView1.VisibleColumns.Where(o => o.VisibleIndex < idx).Count();
                }

                col.Visible = true;
                col.VisibleIndex = idx;
            }
        }

        /// <summary>
        /// Runs on a pool thread every 500 ms. The Interlocked counter lets only one tick work at a
        /// time, so a tick that arrives while another waits for the receiver's answer goes straight
        /// to the decrement. Working ticks alternate between two four-byte manual LED patterns sent
        /// to the blinking receiver.
        /// </summary>
        private void TimerBlink_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            timerBlink.Enabled = true;
            if (Interlocked.Increment(ref timerLockCounter) == 1)
            {
                if (BlinkActivated && ReceiverWithBlinkingLEDs != null)
                {
                    byte[] value;
                    if (BlinkLEDsOn)
                    {
                        value = new byte[] {0,0,0,(byte)0b00001111};
                    }
                    else
                    {
                        value = new byte[4];
                    }

                    // Flipped before sending, so the next tick sends the other pattern even if
                    // this command fails.
                    BlinkLEDsOn = !BlinkLEDsOn;
                    ReceiverManager.PerformCommand(ReceiverWithBlinkingLEDs, CommandGroupEnum.SYSTEM,
                        CommandWithGroupsEnum.SYSTEM_LED_MANUAL,
                        AnswerWaitModeEnum.Wait, value);
                }

                if (BlinkActivated)
                    timerBlink.Enabled = true;
            }

            Interlocked.Decrement(ref timerLockCounter);
        }

        #endregion

        #region Event functions

        /// <summary>
        /// DataLoaded is set before binding so that the DataSourceChanged path and the status check
        /// apply column changes instead of only recording them.
        /// </summary>
        private void ReceiversListControl_Load(object sender, EventArgs e)
        {
            DataLoaded = true;
            if (!DesignMode)
            {
                gridReceivers.DataSource = ReceiverViewList;
                CheckToShowColumnsBasedOnArrayStatus();
                // After a wrong antenna ID was reported the user may enter IDs. The first receiver
                // whose ID has known defaults supplies the starting value, or 0 when none does,
                // and a dialog is shown for each receiver without known defaults. Cancel stops the
                // loop and leaves the remaining receivers unchanged.
                if (ActionToPerformWhenFirstDisplayed == ActionEnum.SetAntennaId)
                {
                    if (XtraMessageBox.Show(Resources.Error_NotAllAntennaHasValidTypeWithQuestion_Text,
                        Resources.SetAntennaType_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) ==
                        DialogResult.Yes)
                    {
                        // User must set IDs
                        ReceiverViewInfo first =
                            ReceiverViewList.FirstOrDefault(o => CoreService.GetDefaultsForReceiverType(o.AntennaID) != null);
                        // Use first valid receiver as starting point
                        SetReceiverIdForm antennaForm = new SetReceiverIdForm();
                        foreach (ReceiverViewInfo info in ReceiverViewList)
                        {
                            if (CoreService.GetDefaultsForReceiverType(info.AntennaID) == null)
                            {
                                // Invalid id, so get a new one
                                antennaForm.LoadData(info.Receiver, ReceiverManager, first?.AntennaID ?? 0u);
                                if (antennaForm.ShowDialog() == DialogResult.Cancel)
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs on every rebind. Fixes the widths of the State, ReceiverType and ReceiverMode
        /// columns, colours Info red, and makes every column read-only and non-editable. The action
        /// columns are created after this loop, so on the first binding they are outside it, while
        /// on later bindings they are already in the collection. Then the action columns and
        /// status-driven columns are applied.
        /// </summary>
        private void GridReceivers_DataSourceChanged(object sender, EventArgs e)
        {
            foreach (GridColumn column in gridView1.Columns)
            {
                switch (column.FieldName)
                {
                    case "State":
                        column.Width = 60;
                        column.OptionsColumn.AllowSize = false;
                        column.MaxWidth = 60;
                        break;
                    case "ReceiverType":
                        column.Width = 110;
                        column.OptionsColumn.AllowSize = false;
                        column.MaxWidth = 110;
                        break;
                    case "ReceiverMode":
                        column.Width = 110;
                        column.OptionsColumn.AllowSize = false;
                        column.MaxWidth = 110;
                        break;
                    case "Info":
                        column.AppearanceCell.ForeColor = Color.Red;
                        break;
                }

                column.OptionsColumn.ReadOnly = true;
                column.OptionsColumn.AllowEdit = false;
            }

            // Show actionColumns
            SetActionColumn(showActionColumns);

            CheckToShowColumnsBasedOnArrayStatus();
        }

        /// <summary>
        /// Only State, Info, FirmwareVersionAsString and ClockFpgaStateOk are handled. State is
        /// painted fully here, and Handled is set so the grid skips its own drawing. The other
        /// three only change colour or value and return early, so default drawing still happens.
        /// </summary>
        private void GridView1_CustomDrawCell(object sender, DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventArgs e)
        {
            if (e.Column.FieldName != "State" && e.Column.FieldName != "Info" &&
                e.Column.FieldName != "FirmwareVersionAsString" && e.Column.FieldName != "ClockFpgaStateOk")
                return;

            switch (e.Column.FieldName)
            {
                case "State":
                {
                    ReceiverViewInfo ri = gridView1.GetRow(e.RowHandle) as ReceiverViewInfo;

                    // Draw connections
                    Point pt = e.Bounds.Location;
                    // Centres the image vertically: with a 25-pixel cell and a 16-pixel image the
                    // offset is 12 - 8 = 4.
                    pt.Y += e.Bounds.Height / 2 -
                            imageListStates.ImageSize.Height / 2;
                    // Draw left
                    if (ri.ConnectionLeft)
                    {
                        e.Cache.DrawImage(imageListStates.Images["ConnectedPrevious"],
                            pt);
                    }
                    else
                    {
                        e.Cache.DrawImage(imageListStates.Images["FaultedPrevious"],
                            pt);
                    }

                    // draw right
                    pt.X = e.Bounds.Right - imageListStates.ImageSize.Width;
                    pt = new Point(e.Bounds.Right - imageListStates.ImageSize.Width,
                        e.Bounds.Y + e.Bounds.Height / 2 -
                        imageListStates.ImageSize.Height / 2);
                    if (ri.ConnectionRight)
                    {
                        e.Cache.DrawImage(imageListStates.Images["ConnectedNext"], pt);
                    }
                    else
                    {
                        e.Cache.DrawImage(imageListStates.Images["FaultedNext"], pt);
                    }

                    break;
                }
                case "Info":
                {
                    e.Appearance.ForeColor = Color.Red;
                    return;
                }
                case "ClockFpgaStateOk":
                {
                    // The cell shows the row's ClockFpgaStateOk value taken directly from the row
                    // object.
                    e.CellValue = ((ReceiverViewInfo) gridView1.GetRow(e.RowHandle)).ClockFpgaStateOk;
                    return;
                }
                case "FirmwareVersionAsString":
                {
                    ReceiverViewInfo ri = gridView1.GetRow(e.RowHandle) as ReceiverViewInfo;
                    // For unsupported firmware the version cell shows the row's Info text in red
                    // instead of the version.
                    if (!ri.HasSupportedFirmware)
                    {
                        e.Appearance.ForeColor = Color.Red;
                        e.CellValue = ri.Info;
                    }

                    return;
                }
                default:
                    break;
            }

            e.Handled = true;
        }

        /// <summary>
        /// Picks an editor per action cell. Rows in Slave mode get editSlave in the mode column,
        /// and all other rows get editSetAsMaster. The blink column gets editFind2 when the row's
        /// receiver is the blinking one, else editFind.
        /// </summary>
        private void GridView1_CustomRowCellEdit(object sender, DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventArgs e)
        {
            if (e.Column.FieldName != ActionMasterFieldName && e.Column.FieldName != ActionBlinkFieldName)
                return;

            ReceiverViewInfo receiver = gridView1.GetRow(e.RowHandle) as ReceiverViewInfo;
            IArrayInfo array = Project.ReceiverList.ArrayInformation[receiver.Receiver.ArrayIndex];
            int masterIndex = array?.MasterReceiverIndex ?? -1;
            switch (e.Column.FieldName)
            {
                case ActionMasterFieldName:
                {
                    if (receiver != null && receiver.ReceiverMode == ReceiverProductionLineEnum.Slave)
                    {
                        e.RepositoryItem = editSlave;
                    }
                    else
                    {
                        e.RepositoryItem = editSetAsMaster;
                    }

                    break;
                }
                case ActionBlinkFieldName:
                {
                    if (ReceiverWithBlinkingLEDs == receiver.Receiver)
                    {
                        e.RepositoryItem = editFind2;
                    }
                    else
                    {
                        e.RepositoryItem = editFind;
                    }

                    break;
                }
                default:
                    break;
            }
        }

        /// <summary>
        /// Only glyph and ellipsis buttons act, and their Tag holds the ActionEnum. The action
        /// applies to clickedReceiver, recorded by GridReceivers_MouseDown, and the open editor is
        /// closed afterwards.
        /// </summary>
        private void Actions_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            // Find button that was pressed
            if (e.Button.Kind == ButtonPredefines.Glyph || e.Button.Kind == ButtonPredefines.Ellipsis)
            {
                ActionEnum action = (ActionEnum) e.Button.Tag;

                PerformAction(clickedReceiver, action);
                gridView1.CloseEditor();
            }
        }

        /// <summary>
        /// Handles clicks on action cells without an open editor, mapping the current mouse
        /// position into the grid. It builds a ButtonPressedEventArgs from the matching editor's
        /// button and routes it through Actions_ButtonClick.
        /// </summary>
        private void GridReceivers_Click(object sender, EventArgs e)
        {
            Point pt = Control.MousePosition;
            pt = gridReceivers.PointToClient(pt);
            GridHitInfo hit = gridView1.CalcHitInfo(pt);
            if (hit.Column != null && hit.RowHandle >= 0)
            {
                ReceiverViewInfo receiver = gridView1.GetRow(hit.RowHandle) as ReceiverViewInfo;
                // Handle click on cell for actions
                switch (hit.Column.FieldName)
                {
                    // A mode click acts only when the array's master index is 0 or more and that
                    // master is not this row's receiver. Clicking the current master, or a row of
                    // an array whose index is negative, does nothing. editSetAsMaster's button is
                    // tagged Slave, which PerformAction handles as a master change.
                    case ActionMasterFieldName:
                    {
                        // Only set master on slave receivers
                        if (Project.ReceiverList.ArrayInformation[receiver.Receiver.ArrayIndex].MasterReceiverIndex >=
                            0 && Project.ReceiverList[Project.ReceiverList.ArrayInformation[receiver.Receiver.ArrayIndex].MasterReceiverIndex] != receiver.Receiver)
                        {
                            Actions_ButtonClick(gridReceivers,
                                new ButtonPressedEventArgs(editSetAsMaster.Buttons[0]));
                        }

                        break;
                    }
                    // Always passes editFind's button; PerformAction still stops blinking when the
                    // row's receiver is already the blinking one.
                    case ActionBlinkFieldName:
                        // always blink find
                        Actions_ButtonClick(gridReceivers, new ButtonPressedEventArgs(editFind.Buttons[0]));
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// MouseDown comes before Click, so the receiver stored here is the one Actions_ButtonClick
        /// acts on.
        /// </summary>
        private void GridReceivers_MouseDown(object sender, MouseEventArgs e)
        {
            Point pt = Control.MousePosition;
            pt = gridReceivers.PointToClient(pt);
            GridHitInfo hit = gridView1.CalcHitInfo(pt);
            clickedReceiver = null;
            if (hit.RowHandle >= 0)
            {
                clickedReceiver = (gridView1.GetRow(hit.RowHandle) as ReceiverViewInfo).Receiver;
            }
        }

        /// <summary>
        /// Acts only in FromDataSource mode, with columns present and a column named colState.
        /// Switching on places the advanced columns right after colState in advancedColumns order,
        /// and missing ones are skipped without using a position. For example, colState at 2 puts
        /// ConnectionState at 3 and IpAddress at 4. Switching off hides them, and exceptions are
        /// swallowed.
        /// </summary>
        private void ToggleSwitchAdvanced_Toggled(object sender, EventArgs e)
        {
            try
            {
                bool onOff = toggleSwitchAdvanced.IsOn;
                if (columnMode == ColumnModeEnum.FromDataSource && gridView1.Columns.Count > 0)
                {
                    GridColumn anc = gridView1.Columns.ColumnByName("colState");
                    if (anc != null)
                    {
                        int baseIdx = anc.VisibleIndex + 1;
                        for (int i = 0; i < advancedColumns.Length; i++)
                        {
                            var col = gridView1.Columns[advancedColumns[i]];
                            if (col != null)
                            {
                                col.Visible = onOff;
                                if (onOff)
                                    col.VisibleIndex = baseIdx++;
                            }
                        }

                        gridView1.BestFitColumns();
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Both bar items invoke this. It sets the context menu receiver to master without the GPS
        /// changes PerformAction makes, reports a refusal, and refreshes the list either way.
        /// </summary>
        private void BarSubItemSetAsMaster_ItemClick(object sender, ItemClickEventArgs e)
        {
            // Was clicked from context menu
            ReceiverViewInfo sender1 = ContextMenuReceiver;
            if (!ReceiverManager.SetReceiverType(sender1.Receiver, ReceiverProductionLineEnum.Master, out string text))
            {
                XtraMessageBox.Show(text, Resources.MasterAntennaAssignment_Text, MessageBoxButtons.OK,
                    MessageBoxIcon.Error);
            }

            ReceiverViewList.ResetBindings();
        }

        /// <summary>
        /// Matches the control's client size to the grid's size.
        /// </summary>
        private void GridReceivers_Resize(object sender, EventArgs e)
        {
            ClientSize = gridReceivers.Size;
        }

        /// <summary>
        /// Cancels editing in a master receiver's row unless the array's MasterReceiverIndex equals
        /// -2; rows not in master mode are not restricted here.
        /// </summary>
        private void GridView1_ShowingEditor(object sender, System.ComponentModel.CancelEventArgs e)
        {
            ReceiverViewInfo ri = gridView1.GetRow(gridView1.FocusedRowHandle) as ReceiverViewInfo;
            if (ri.ReceiverMode == ReceiverProductionLineEnum.Master &&
                Project.ReceiverList.ArrayInformation[ri.Receiver.ArrayIndex].MasterReceiverIndex != -2)
            {
                // Disallow this change
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Per-cell styling. Array letters are coloured only when there is more than one array.
        /// Antenna IDs that are 0 or lack defaults get an error background, and the
        /// NoMasterReceiver status from the last verify gives error-coloured text. A non-null
        /// ClockFpgaStateOk and the name of a NotConnected receiver are shown in bold error colour.
        /// </summary>
        private void GridView1_RowCellStyle(object sender, DevExpress.XtraGrid.Views.Grid.RowCellStyleEventArgs e)
        {
            switch (e.Column.FieldName)
            {
                case nameof(ReceiverViewInfo.ArrayIdentifier):
                    {
                        ReceiverViewInfo ri = gridView1.GetRow(e.RowHandle) as ReceiverViewInfo;
                        if (Project.ReceiverList.ArrayInformation.Count > 1)
                        {
                            e.Appearance.BackColor = ArrayColors[(ri.ArrayIdentifier - 'A') % ArrayColors.Length];
                        }

                        break;
                    }
                case nameof(ReceiverViewInfo.AntennaID):
                    {
                        ReceiverViewInfo ri = gridView1.GetRow(e.RowHandle) as ReceiverViewInfo;
                        // The background check comes first: an invalid ID is highlighted this way
                        // even when the array also has no master.
                        if (ri.AntennaID == 0 || CoreService.GetDefaultsForReceiverType(ri.AntennaID) == null)
                        {
                            // highlight that field
                            e.Appearance.BackColor = Constants.ColorError;
                            e.Appearance.FontStyleDelta = FontStyle.Bold;
                        }
                        else if (Project.ReceiverList.ArrayInformation[ri.Receiver.ArrayIndex].ArrayStatusFromLastVerify ==
                                 ArrayStatusEnum.NoMasterReceiver)
                        {
                            // Foreground warning
                            e.Appearance.ForeColor = Constants.ColorError;
                            e.Appearance.FontStyleDelta = FontStyle.Bold;
                        }

                        break;
                    }
                case nameof(ReceiverViewInfo.ClockFpgaStateOk):
                    {
                        ReceiverViewInfo ri = gridView1.GetRow(e.RowHandle) as ReceiverViewInfo;
                        if (ri.ClockFpgaStateOk != null)
                        {
                            e.Appearance.ForeColor = Constants.ColorError;
                            e.Appearance.FontStyleDelta = FontStyle.Bold;
                        }

                        break;
                    }
                case nameof(ReceiverViewInfo.Name):
                    {
                        ReceiverViewInfo ri = gridView1.GetRow(e.RowHandle) as ReceiverViewInfo;
                        if (ri.ConnectionState == ChannelStatusEnum.NotConnected)
                        {
                            e.Appearance.ForeColor = Constants.ColorError;
                            e.Appearance.FontStyleDelta = FontStyle.Bold;
                        }

                        break;
                    }
                default:
                    break;
            }
        }

        /// <summary>
        /// Status for at least one receiver has changed.
        /// But which one can we not know ? 
        /// </summary>
        private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum arrayStatus)
        {
            ResetBindingsInUIThread();
        }

        /// <summary>
        /// A mouse-up on a column header shows that column's hint, if the table has one.
        /// </summary>
        private void GridView1_MouseUp(object sender, MouseEventArgs e)
        {
            GridHitInfo hit = gridView1.CalcHitInfo(e.Location);
            if (hit.InColumnPanel && hit.Column != null)
            {
                string field = string.IsNullOrEmpty(hit.Column.FieldName) ? hit.Column.Caption : hit.Column.FieldName;
                if (_columnToolTips.ContainsKey(field))
                {
                    toolTipController1.ShowHint(_columnToolTips[field]);
                }
            }
        }

        private void ToolTipController1_BeforeShow(object sender, DevExpress.Utils.ToolTipControllerShowEventArgs e)
        {
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Disposes the designer container and the components created with it, then the base
        /// control.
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
        /// Designer layout. Docked controls are laid out in reverse order of addition, so the
        /// bottom-docked panel and the message label take their space first and the grid fills the
        /// rest. The key names given to imageListStates and imageListIcons here are the keys that
        /// CustomDrawCell and InitActionButton use to look images up.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReceiversListVerticalControl));
            this.imageListStates = new System.Windows.Forms.ImageList(this.components);
            this.popupMenu1 = new DevExpress.XtraBars.PopupMenu(this.components);
            this.barStaticItemMaster = new DevExpress.XtraBars.BarStaticItem();
            this.barManager1 = new DevExpress.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
            this.barSubItemSetAsMaster = new DevExpress.XtraBars.BarSubItem();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.gridReceivers = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.panelControlDebugControls = new DevExpress.XtraEditors.PanelControl();
            this.toggleSwitchAdvanced = new DevExpress.XtraEditors.ToggleSwitch();
            this.labelControlAdvanced = new DevExpress.XtraEditors.LabelControl();
            this.labelControlArrayMessage = new DevExpress.XtraEditors.LabelControl();
            this.imageListIcons = new System.Windows.Forms.ImageList(this.components);
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridReceivers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDebugControls)).BeginInit();
            this.panelControlDebugControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAdvanced.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // imageListStates
            // 
            this.imageListStates.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageListStates.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListStates.ImageStream")));
            this.imageListStates.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListStates.Images.SetKeyName(0, "Connected");
            this.imageListStates.Images.SetKeyName(1, "Faulted");
            this.imageListStates.Images.SetKeyName(2, "ConnectedPrevious");
            this.imageListStates.Images.SetKeyName(3, "ConnectedNext");
            this.imageListStates.Images.SetKeyName(4, "FaultedPrevious");
            this.imageListStates.Images.SetKeyName(5, "FaultedNext");
            // 
            // popupMenu1
            // 
            this.popupMenu1.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.barStaticItemMaster)});
            this.popupMenu1.Manager = this.barManager1;
            this.popupMenu1.Name = "popupMenu1";
            // 
            // barStaticItemMaster
            // 
            this.barStaticItemMaster.Caption = "Set as Master";
            this.barStaticItemMaster.Id = 1;
            this.barStaticItemMaster.Name = "barStaticItemMaster";
            this.barStaticItemMaster.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarSubItemSetAsMaster_ItemClick);
            // 
            // barManager1
            // 
            this.barManager1.DockControls.Add(this.barDockControlTop);
            this.barManager1.DockControls.Add(this.barDockControlBottom);
            this.barManager1.DockControls.Add(this.barDockControlLeft);
            this.barManager1.DockControls.Add(this.barDockControlRight);
            this.barManager1.Form = this;
            this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.barSubItemSetAsMaster,
            this.barStaticItemMaster});
            this.barManager1.MaxItemId = 2;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Manager = this.barManager1;
            this.barDockControlTop.Size = new System.Drawing.Size(893, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 393);
            this.barDockControlBottom.Manager = this.barManager1;
            this.barDockControlBottom.Size = new System.Drawing.Size(893, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Manager = this.barManager1;
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 393);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(893, 0);
            this.barDockControlRight.Manager = this.barManager1;
            this.barDockControlRight.Size = new System.Drawing.Size(0, 393);
            // 
            // barSubItemSetAsMaster
            // 
            this.barSubItemSetAsMaster.AllowDrawArrow = DevExpress.Utils.DefaultBoolean.False;
            this.barSubItemSetAsMaster.Caption = "Set as Master";
            this.barSubItemSetAsMaster.Id = 0;
            this.barSubItemSetAsMaster.Name = "barSubItemSetAsMaster";
            this.barSubItemSetAsMaster.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.BarSubItemSetAsMaster_ItemClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(61, 4);
            // 
            // gridReceivers
            // 
            this.gridReceivers.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridReceivers.Location = new System.Drawing.Point(0, 0);
            this.gridReceivers.MainView = this.gridView1;
            this.gridReceivers.MenuManager = this.barManager1;
            this.gridReceivers.Name = "gridReceivers";
            this.gridReceivers.Size = new System.Drawing.Size(893, 359);
            this.gridReceivers.TabIndex = 5;
            this.gridReceivers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridReceivers.DataSourceChanged += new System.EventHandler(this.GridReceivers_DataSourceChanged);
            this.gridReceivers.Click += new System.EventHandler(this.GridReceivers_Click);
            this.gridReceivers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GridReceivers_MouseDown);
            // 
            // gridView1
            // 
            this.gridView1.Appearance.HeaderPanel.Options.UseTextOptions = true;
            this.gridView1.Appearance.HeaderPanel.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.gridView1.ColumnPanelRowHeight = 35;
            this.gridView1.FixedLineWidth = 4;
            this.gridView1.GridControl = this.gridReceivers;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsCustomization.AllowSort = false;
            this.gridView1.OptionsView.ColumnAutoWidth = false;
            this.gridView1.OptionsView.ShowButtonMode = DevExpress.XtraGrid.Views.Base.ShowButtonModeEnum.ShowAlways;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.RowHeight = 25;
            this.gridView1.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.GridView1_CustomDrawCell);
            this.gridView1.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.GridView1_RowCellStyle);
            this.gridView1.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.GridView1_CustomRowCellEdit);
            this.gridView1.ShowingEditor += new System.ComponentModel.CancelEventHandler(this.GridView1_ShowingEditor);
            this.gridView1.MouseUp += new System.Windows.Forms.MouseEventHandler(this.GridView1_MouseUp);
            // 
            // panelControlDebugControls
            // 
            this.panelControlDebugControls.Controls.Add(this.toggleSwitchAdvanced);
            this.panelControlDebugControls.Controls.Add(this.labelControlAdvanced);
            this.panelControlDebugControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlDebugControls.Location = new System.Drawing.Point(0, 372);
            this.panelControlDebugControls.Name = "panelControlDebugControls";
            this.panelControlDebugControls.Size = new System.Drawing.Size(893, 21);
            this.panelControlDebugControls.TabIndex = 15;
            // 
            // toggleSwitchAdvanced
            // 
            this.toggleSwitchAdvanced.Location = new System.Drawing.Point(149, 3);
            this.toggleSwitchAdvanced.MenuManager = this.barManager1;
            this.toggleSwitchAdvanced.Name = "toggleSwitchAdvanced";
            this.toggleSwitchAdvanced.Properties.OffText = "Off";
            this.toggleSwitchAdvanced.Properties.OnText = "On";
            this.toggleSwitchAdvanced.Size = new System.Drawing.Size(95, 18);
            this.toggleSwitchAdvanced.TabIndex = 1;
            this.toggleSwitchAdvanced.Toggled += new System.EventHandler(this.ToggleSwitchAdvanced_Toggled);
            // 
            // labelControlAdvanced
            // 
            this.labelControlAdvanced.Location = new System.Drawing.Point(4, 4);
            this.labelControlAdvanced.Name = "labelControlAdvanced";
            this.labelControlAdvanced.Size = new System.Drawing.Size(121, 13);
            this.labelControlAdvanced.TabIndex = 0;
            this.labelControlAdvanced.Text = "Show advanced columns:";
            // 
            // labelControlArrayMessage
            // 
            this.labelControlArrayMessage.Appearance.ForeColor = System.Drawing.Color.Red;
            this.labelControlArrayMessage.Appearance.Options.UseForeColor = true;
            this.labelControlArrayMessage.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.labelControlArrayMessage.Location = new System.Drawing.Point(0, 359);
            this.labelControlArrayMessage.Name = "labelControlArrayMessage";
            this.labelControlArrayMessage.Size = new System.Drawing.Size(63, 13);
            this.labelControlArrayMessage.TabIndex = 20;
            this.labelControlArrayMessage.Text = "labelControl1";
            this.labelControlArrayMessage.Visible = false;
            // 
            // imageListIcons
            // 
            this.imageListIcons.ColorDepth = System.Windows.Forms.ColorDepth.Depth24Bit;
            this.imageListIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageListIcons.ImageStream")));
            this.imageListIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.imageListIcons.Images.SetKeyName(0, "SetMaster");
            this.imageListIcons.Images.SetKeyName(1, "Find");
            this.imageListIcons.Images.SetKeyName(2, "Hide");
            this.imageListIcons.Images.SetKeyName(3, "MasterSymbol");
            this.imageListIcons.Images.SetKeyName(4, "SlaveSymbol");
            // 
            // toolTipController1
            // 
            this.toolTipController1.BeforeShow += new DevExpress.Utils.ToolTipControllerBeforeShowEventHandler(this.ToolTipController1_BeforeShow);
            // 
            // ReceiversListVerticalControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.gridReceivers);
            this.Controls.Add(this.labelControlArrayMessage);
            this.Controls.Add(this.panelControlDebugControls);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "ReceiversListVerticalControl";
            this.Size = new System.Drawing.Size(893, 393);
            this.Load += new System.EventHandler(this.ReceiversListControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.popupMenu1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridReceivers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDebugControls)).EndInit();
            this.panelControlDebugControls.ResumeLayout(false);
            this.panelControlDebugControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.toggleSwitchAdvanced.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
