/*
 * Shows the array receivers in a grid for low-level debugging. It reads FPGA status registers from
 * each receiver and lets the user drive individual pins and registers. LoadData wraps the
 * project's receivers in a ReceiverDebugInfoList, binds it through receiversBindingSource and
 * starts an initial read of every register. Checkbox edits pass through
 * GridView1_CellValueChanging into PerformCommandAsync. That method sends the write on a pool
 * thread, reads the affected status back from every receiver, then rebinds the grid on the UI
 * thread through RefreshDataBinding. The Refresh button, the one-second auto-update timer and
 * every pin command share the lockDataRefresh counter, so overlapping commands are dropped; the Up
 * and Down button columns reorder the list in place.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraGrid.Views.Grid.ViewInfo;
using QuadaLor;

#pragma warning disable VSTHRD110 // Observe result of async calls
namespace Talon.DialogBoxes
{
    /// <summary>
    /// Debug dialog whose handlers are wired to grid, button and check box events in
    /// InitializeComponent, and to the auto-update timer in CheckEditAutoUpdate_CheckedChanged.
    /// </summary>
    public class DebugArrayForm : XtraForm
    {
        // Job settings
        private List<GridColumn> ActionColumns;

        /// <summary>
        /// Shared by every header draw: it keeps the rotated caption on one line and cuts it with
        /// an ellipsis when it is longer than the header.
        /// </summary>
        private static StringFormat stringFormat = new StringFormat() { Trimming = StringTrimming.EllipsisCharacter, FormatFlags = StringFormatFlags.NoWrap };

        /// <summary>
        /// Template button editors keyed by action, built in Init. Only their first buttons are
        /// used, and they are copied into the per-cell editors.
        /// </summary>
        private readonly Dictionary<ActionEnum, RepositoryItemButtonEdit> buttons = new Dictionary<ActionEnum, RepositoryItemButtonEdit>();
        /// <summary>
        /// Row object under the cursor at the last mouse down in the grid, or null. Both move
        /// handlers act on this row.
        /// </summary>
        private ReceiverDebugInfo clickedReceiver;

        /// <summary>
        /// Count of PerformCommandAsync calls in progress. A call does its work only when its
        /// Interlocked increment returns 1.
        /// </summary>
        private int lockDataRefresh;
        private RaptorData.ProjectInfo ProjectSettings;
        private ReceiverDebugInfoList ReceiverList;
        private QuadaLor.Core.IReceiverManager ReceiverManager;
        private readonly BindingSource receiversBindingSource = new BindingSource();
        private bool showActionColumns;
        /// <summary>
        /// Task of the most recent command. The next command blocks on it before starting its own.
        /// </summary>
        private Task taskCommand;
        /// <summary>
        /// Auto-update timer; it is null while auto-update is off.
        /// </summary>
        private System.Timers.Timer updateTimer;


        /// <summary>
        /// The 180-pixel header row is set after InitializeComponent, which turns header auto
        /// height off. This leaves room for the vertically drawn captions.
        /// </summary>
        public DebugArrayForm()
        {
            InitializeComponent();
            this.Init();

            this.gridView1.ColumnPanelRowHeight = 180;
        }

        /// <summary>
        /// The setter calls SetActionColumn only when the value changes. Setting the current value
        /// again does nothing.
        /// </summary>
        private bool ShowActionColumns
        {
            get
            {
                return this.showActionColumns;
            }
            set
            {
                if (this.showActionColumns != value)
                {
                    this.showActionColumns = value;
                    this.SetActionColumn(value);
                }
            }
        }

        /// <summary>
        /// Loads calibration table values
        /// </summary>
        /// <param name="projectSettings">
        /// Settings
        /// </param>
        /// <param name="receiverManager">
        /// Receiver Manager - used to perform commands
        /// </param>
        public void LoadData(RaptorData.ProjectInfo projectSettings, QuadaLor.Core.IReceiverManager receiverManager)
        {
            // Both fields must be set before any command runs, because PerformCommandAsync reads
            // ReceiverManager and ReceiverList.
            this.ProjectSettings = projectSettings;
            this.ReceiverManager = receiverManager;

            if (ProjectSettings.Receivers != null && ProjectSettings.Receivers.Count > 0)
            {
                foreach (QuadaLor.Core.IReceiverInfo r in ProjectSettings.Receivers)
                {
                    // Only the first receiver below the supported firmware triggers the message,
                    // and loading continues either way.
                    if (r.HasSupportedFirmware == false)
                    {
                        string strVersion = QuadaLor.Core.CoreService.GetFirmwareVersionAsFormattedText(r.FirmwareVersion, 0x50000000u);

                        MessageBox.Show("One or more receivers do not have the minimum required firmware version " + strVersion + "! Please upgrade and try again!", "Firmware version", MessageBoxButtons.OK, MessageBoxIcon.Information);

                        break;
                    }
                }

                // The debug list is rebuilt only when the project has receivers. With none,
                // ReceiverList keeps whatever it held before.
                this.ReceiverList = new ReceiverDebugInfoList(ProjectSettings.Receivers);

                this.SetReceiversToShow(this.ReceiverList);
            }

            // Starts the initial read of all registers without awaiting it. The grid updates when
            // that command finishes.
            Helper.ForgetTaskResultButNotExceptions(this.PerformCommandAsync(DebugCommandTypeEnum.InitializeParameters, null));
        }

        /// <summary>
        /// Sets the list of receivers to be displayed in the grid. 
        /// </summary>
        /// <param name="receiverList">
        /// The list of receivers to be displayed in the grid.
        /// </param>
        public void SetReceiversToShow(ReceiverDebugInfoList receiverList)
        {
            // After binding, every column except Name and SerialNumber is narrowed to 20 pixels,
            // to match the rotated headers.
            this.ReceiverList = receiverList;
            this.receiversBindingSource.DataSource = receiverList;

            this.gridControlReceivers.DataSource = this.receiversBindingSource;
            foreach (GridColumn c in this.gridView1.Columns)
            {
                if ((c.FieldName != "Name") && (c.FieldName != "SerialNumber"))
                    c.Width = 20;
            }
        }

        /// <summary>
        /// Builds the two template editors whose first button carries an ActionEnum in its Tag.
        /// CustomRowCellEdit copies these buttons into each cell's editor, and Actions_ButtonClick
        /// reads the Tag back.
        /// </summary>
        private void Init()
        {
            RepositoryItemButtonEdit upEdit = new RepositoryItemButtonEdit
            {
                TextEditStyle = TextEditStyles.DisableTextEditor,
            };

            upEdit.Buttons[0].Caption = "Move down";
            upEdit.Buttons[0].Kind = ButtonPredefines.Glyph;
            upEdit.Buttons[0].Tag = ActionEnum.MoveDown;

            RepositoryItemButtonEdit downEdit = new RepositoryItemButtonEdit
            {
                TextEditStyle = TextEditStyles.DisableTextEditor,
            };

            downEdit.Buttons[0].Caption = "Move up";
            downEdit.Buttons[0].Kind = ButtonPredefines.Separator;
            downEdit.Buttons[0].Tag = ActionEnum.MoveUp;

            this.buttons.Add(ActionEnum.MoveDown, upEdit);
            this.buttons.Add(ActionEnum.MoveUp, downEdit);
        }

        /// <summary>
        /// Switches by a button regarding what action is taking place.
        /// </summary>
        /// <param name="receiver">
        /// The receiver to perform the change on.
        /// </param>
        /// <param name="action">
        /// The action to perform the change on.
        /// </param>
        private void PerformButtonAction(ReceiverDebugInfo receiver, ActionEnum action)
        {
            // Reorders by removing and reinserting in the BindingList, which raises the
            // list-change events the bound grid follows. Moving up at index 0 or down at the last
            // index does nothing, as does a receiver not in the list, including a null one (index
            // -1). Example: moving index 2 down in a list of 4 removes it and reinserts it at
            // index 3.
            int receiverIndex = this.ReceiverList.IndexOf(receiver);
            if (receiverIndex >= 0)
            {
                switch (action)
                {
                    case ActionEnum.MoveUp:
                        {
                            if (receiverIndex == 0)
                                break;

                            this.ReceiverList.RemoveAt(receiverIndex);
                            this.ReceiverList.Insert(receiverIndex - 1, receiver);
                            break;
                        }
                    case ActionEnum.MoveDown:
                        {
                            if (receiverIndex >= this.ReceiverList.Count - 1)
                                break;

                            this.ReceiverList.RemoveAt(receiverIndex);
                            this.ReceiverList.Insert(receiverIndex + 1, receiver);
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Performs the debug commands by a command theat arrived
        /// </summary>
        /// <param name="debugCommandType">
        /// The command to perform
        /// </param>
        /// <param name="receiver">
        /// The receiver that needs the command
        /// </param>
        [SuppressMessage("Critical Code Smell", "S3265:Non-flags enums should not be used in bitwise operations", Justification = "<Pending>")]
        [SuppressMessage("Critical Code Smell", "S2589:Boolean expressions should not be gratuitous", Justification = "<Pending>")]
        [SuppressMessage("Critical Code Smell", "S3358:Ternary operators should not be nested", Justification = "<Pending>")]
        private async Task PerformCommandAsync(DebugCommandTypeEnum debugCommandType, ReceiverDebugInfo receiver)
        {
            // The first caller gets 1 and runs. A call that arrives while a command is in progress
            // gets 2 or more and falls through to the decrement at the end.
            if (Interlocked.Increment(ref this.lockDataRefresh) == 1)
            {
                // Add this to make sure this code is thread safe.
                if (taskCommand != null)
                    ((IAsyncResult)taskCommand).AsyncWaitHandle.WaitOne();

                // The hardware I/O runs on a pool thread, and the awaiting caller resumes when it
                // finishes. ReceiverList rows are written from that thread and reach the screen
                // only through RefreshDataBinding.
                taskCommand = Task.Run(() =>
                {
                    // Bit masks applied to word 1 of the register replies. For example,
                    // FPGA_CLOCK_STATUS is 1 << 3 = 0x08 and SYNC_IN is 1 << 12 = 0x1000.
                    const uint FPGA_CLOCK_STATUS = (1 << 0x03);
                    const uint COLLECT_FROM_RADAR = (1 << 0x07);
                    const uint BUSY_TO_RADAR = (1 << 0x05);
                    const uint SELECT_TO_RADAR = (1 << 0x0B);
                    const uint RESET_TO_RADAR = (1 << 0x0A);
                    const uint LEFTMOST_RECEIVER = (1 << 0x07);
                    const uint RIGHTMOST_RECEIVER = 1 << 0x06;
                    const uint SYNC_IN = (1 << 0x0C);

                    uint[] uiArgs;
                    byte[] arg;
                    uint u;
                    switch (debugCommandType)
                    {
                        case DebugCommandTypeEnum.InitializeParameters:
                        case DebugCommandTypeEnum.Refresh:
                            {
                                // InitializeParameters and Refresh share this full read of every
                                // register the grid shows, one receiver at a time. A reply whose
                                // ReturnValue is not a uint array makes the cast throw, which ends
                                // the task.
                                for (int i = 0; i < this.ReceiverList.Count; i++)
                                {
                                    // Reading the collect/busy/select/reset status register
                                    arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(18);
                                    // Each register read sends its address as a big-endian word.
                                    // The value then comes from word 1 of the returned uint array.
                                    var resStatus = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, QuadaLor.Core.AnswerWaitModeEnum.Wait,arg);
                                    uiArgs = (uint[])resStatus.ReturnValue;
                                    // Example: if word 1 is 0x1088, bits 3, 7 and 12 are set.
                                    // FpgaClockStatus, CollectFromReceiver and SyncIn become true,
                                    // while Busy, Select and Reset become false.
                                    this.ReceiverList[i].CollectFromReceiver = (uiArgs[0x01] & COLLECT_FROM_RADAR) != 0;
                                    this.ReceiverList[i].Busy = (uiArgs[0x01] & BUSY_TO_RADAR) != 0;
                                    this.ReceiverList[i].Select = (uiArgs[0x01] & SELECT_TO_RADAR) != 0;
                                    this.ReceiverList[i].Reset = (uiArgs[0x01] & RESET_TO_RADAR) != 0;
                                    this.ReceiverList[i].SyncIn = (uiArgs[0x01] & SYNC_IN) != 0;
                                    this.ReceiverList[i].FpgaClockStatus = (uiArgs[0x01] & FPGA_CLOCK_STATUS) != 0;

                                    // Reading the leftmost/rightmost status register
                                    arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(2);
                                    resStatus = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, QuadaLor.Core.AnswerWaitModeEnum.Wait,arg);
                                    uiArgs = (uint[])resStatus.ReturnValue;
                                    // LEFTMOST_RECEIVER uses bit 7 like COLLECT_FROM_RADAR, but
                                    // here it is tested on the reply to address 2, a different
                                    // register read.
                                    this.ReceiverList[i].LeftMostReceiver = (uiArgs[0x01] & LEFTMOST_RECEIVER) != 0;
                                    this.ReceiverList[i].RightMostReceiver = (uiArgs[0x01] & RIGHTMOST_RECEIVER) != 0;

                                    // Reading repetition rate from register
                                    var resRepRate = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, QuadaLor.Core.AnswerWaitModeEnum.Wait, QuadaLor.Core.ByteOrderManager.ToBigEndian(0x20));
                                    // The ushort cast keeps only the low 16 bits of word 1; for
                                    // example, 0x00012345 becomes 0x2345.
                                    this.ReceiverList[i].SetRealRepRate((ushort)((uint[])resRepRate.ReturnValue)[0x01]);

                                    // Reading hold time window from register
                                    var resHold = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, QuadaLor.Core.AnswerWaitModeEnum.Wait, QuadaLor.Core.ByteOrderManager.ToBigEndian(0x18));
                                    // Address 0x18 is the same register GridView1_CellValueChanged
                                    // writes for HoldTimeWindow, so this read shows what the
                                    // receiver holds after an edit.
                                    this.ReceiverList[i].HoldTimeWindow = (ushort)((uint[])resHold.ReturnValue)[0x01];

                                    // Reading rep rate setup from register
                                    var resRep = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, QuadaLor.Core.AnswerWaitModeEnum.Wait, QuadaLor.Core.ByteOrderManager.ToBigEndian(0x36));
                                    // Address 0x36 matches the RepRateSetup write in
                                    // GridView1_CellValueChanged.
                                    this.ReceiverList[i].RepRateSetup = (ushort)((uint[])resRep.ReturnValue)[0x01];
                                }

                                // Still on the pool thread; RefreshDataBinding moves the rebind to
                                // the UI thread.
                                this.RefreshDataBinding();
                            }
                            break;

                        case DebugCommandTypeEnum.SyncOut:
                            // Sync out is a fpga pin and not a register - no further need to look up at it.
                            arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(receiver.SyncOut ? 1u : 0u);
                            // The value sent comes from receiver.SyncOut, which
                            // GridView1_CellValueChanging sets from the new cell value just before
                            // this call: 1 when checked, 0 when not.
                            var resSyncOut = this.ReceiverManager.PerformCommand(receiver.Receiver, QuadaLor.Core.CommandGroupEnum.ARRAY_DETECTION, QuadaLor.Core.CommandWithGroupsEnum.ARRAY_DETECTION_SYNC, QuadaLor.Core.AnswerWaitModeEnum.Wait, arg);

                            // All receivers are polled only after a successful write. After a
                            // failed write the grid is still rebound, showing the previous
                            // read-back values.
                            if (resSyncOut.IsSuccess)
                            {
                                // Reading sync in
                                for (int i = 0; i < this.ReceiverList.Count; i++)
                                {
                                    // This read-back sends ARRAY_DETECTION_SYNC without an argument and
                                    // takes word 0 of the reply, not word 1. Bit 9 (0x200) is the
                                    // return signal and bit 12 (0x1000) is sync in, the same bit
                                    // as SYNC_IN.
                                    resSyncOut = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.ARRAY_DETECTION, QuadaLor.Core.CommandWithGroupsEnum.ARRAY_DETECTION_SYNC, QuadaLor.Core.AnswerWaitModeEnum.Wait);
                                    u = ((uint[])resSyncOut.ReturnValue)[0];
                                    this.ReceiverList[i].ReturnSignal = (u & (1 << 9)) != 0;
                                    this.ReceiverList[i].SyncIn = (u & (1 << 12)) != 0;
                                    // Waits 100 ms after each receiver, so with four receivers the
                                    // read-back takes at least 400 ms.
                                    Thread.Sleep(100);
                                }
                            }
                            this.RefreshDataBinding();
                            break;

                        case DebugCommandTypeEnum.Collect:
                        case DebugCommandTypeEnum.Busy:
                        case DebugCommandTypeEnum.Select:
                        case DebugCommandTypeEnum.Reset:
                            // The inner switch sets resetOption for each of the four outer cases.
                            // It pairs that pin command with 1 or 0 from the matching
                            // StateToReceiver property, so the None check below passes for all of
                            // them.
                            QuadaLor.Core.CommandWithGroupsEnum resetOption = QuadaLor.Core.CommandWithGroupsEnum.None;
                            int resetValue = 0;

                            switch (debugCommandType)
                            {
                                case DebugCommandTypeEnum.Collect:
                                    resetOption = QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_PIN_COLLECT;
                                    resetValue = receiver.CollectStateToReceiver ? 1 : 0;
                                    break;

                                case DebugCommandTypeEnum.Busy:
                                    resetOption = QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_PIN_BUSY;
                                    resetValue = receiver.BusyStateToReceiver ? 1 : 0;
                                    break;

                                case DebugCommandTypeEnum.Select:
                                    resetOption = QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_PIN_SELECT;
                                    resetValue = receiver.SelectStateToReceiver ? 1 : 0;
                                    break;

                                case DebugCommandTypeEnum.Reset:
                                    resetOption = QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_PIN_RESET;
                                    resetValue = receiver.ResetStateToReceiver ? 1 : 0;
                                    break;
                            }

                            if (resetOption != QuadaLor.Core.CommandWithGroupsEnum.None)
                            {
                                arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(resetValue);
                                var resSelect = this.ReceiverManager.PerformCommand(receiver.Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, resetOption, QuadaLor.Core.AnswerWaitModeEnum.Wait, arg);

                                // Sending 18 to request the status of collect/busy/select/reset
                                arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(18);

                                // Reads all commands that have changed
                                for (int i = 0; i < this.ReceiverList.Count; i++)
                                {
                                    // After a write to one receiver, every receiver is reread, so
                                    // the grid shows each one's current pin state.
                                    var resSelectAll = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, QuadaLor.Core.AnswerWaitModeEnum.Wait,arg);
                                    uiArgs = (uint[])resSelectAll.ReturnValue;

                                    this.ReceiverList[i].CollectFromReceiver = (uiArgs[0x01] & COLLECT_FROM_RADAR) != 0;
                                    this.ReceiverList[i].Busy = (uiArgs[0x01] & BUSY_TO_RADAR) != 0;
                                    this.ReceiverList[i].Select = (uiArgs[0x01] & SELECT_TO_RADAR) != 0;
                                    this.ReceiverList[i].Reset = (uiArgs[0x01] & RESET_TO_RADAR) != 0;
                                    this.ReceiverList[i].SyncIn = (uiArgs[0x01] & SYNC_IN) != 0;
                                    this.ReceiverList[i].FpgaClockStatus = (uiArgs[0x01] & FPGA_CLOCK_STATUS) != 0;
                                }

                                RefreshDataBinding();
                            }
                            break;

                        case DebugCommandTypeEnum.LeftMost:
                        case DebugCommandTypeEnum.RightMost:

                            // Writing the leftmost/rightmost control bits
                            if (debugCommandType == DebugCommandTypeEnum.LeftMost)
                                arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(receiver.LeftMostReceiver ? 0x02u : 0x03u);
                            else
                                arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(receiver.RightMostReceiver ? 0x01u : 0x03u);
                            // Example: checking Leftmost sends 0x02 and unchecking sends 0x03;
                            // checking Rightmost sends 0x01 and unchecking sends 0x03. The write's
                            // result is not checked, and the variable is reused for the read-back.
                            var resLeftMost = this.ReceiverManager.PerformCommand(receiver.Receiver, QuadaLor.Core.CommandGroupEnum.ARRAY_DETECTION, QuadaLor.Core.CommandWithGroupsEnum.ARRAY_DETECTION_ANTENNA_POSITION, QuadaLor.Core.AnswerWaitModeEnum.Wait,arg);

                            // Sending 2 to request the status of leftmost/rightmost
                            arg = QuadaLor.Core.ByteOrderManager.ToBigEndian(2);

                            // Reads all commands that have changed 
                            for (int i = 0; i < this.ReceiverList.Count; i++)
                            {
                                resLeftMost = this.ReceiverManager.PerformCommand(this.ReceiverList[i].Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, QuadaLor.Core.AnswerWaitModeEnum.Wait,arg);
                                uiArgs = (uint[])resLeftMost.ReturnValue;

                                // Leftmost/Rightmost
                                this.ReceiverList[i].LeftMostReceiver = (uiArgs[0x01] & LEFTMOST_RECEIVER) != 0;
                                this.ReceiverList[i].RightMostReceiver = (uiArgs[0x01] & RIGHTMOST_RECEIVER) != 0;
                            }

                            this.RefreshDataBinding();
                            break;

                        default:
                            break;
                    }
                });
                // The counter is released in finally, so a command that throws still lets later
                // commands run. The exception rethrows to the awaiting caller.
                try
                {
                    await taskCommand;
                }
                finally
                {
                    Interlocked.Decrement(ref this.lockDataRefresh);
                }
                return;
            }
            // Reached when another command holds the counter. The call is dropped without queuing;
            // for example, a timer tick during a pin write undoes its increment and returns.
            Interlocked.Decrement(ref this.lockDataRefresh);
        }

        /// <summary>
        /// Refreshing the data by sending refresh command.
        /// </summary>
        /// <returns></returns>
        private async Task RefreshData()
        {
            // Goes through the same counter as every other command, so a refresh requested while a
            // command runs is skipped.
            await PerformCommandAsync(DebugCommandTypeEnum.Refresh, null);
        }

        private void RefreshDataBinding()
        {
            // Callers on a pool thread, such as the command task or timer ticks, post the rebind
            // to the grid's UI thread with BeginInvoke and return without waiting. On the UI
            // thread, ResetBindings(false) makes bound controls reread every item, which is how
            // field changes that raise no PropertyChanged reach the grid.
            if (this.gridControlReceivers.InvokeRequired)
            {
                this.gridControlReceivers.BeginInvoke((Action)(() =>
                {
                    RefreshDataBinding();
                }));
                return;
            }
            this.receiversBindingSource.ResetBindings(false);
        }

        /// <summary>
        /// Changing the visibilty of the action columns.
        /// </summary>
        /// <param name="show">
        /// Flag to show or hide.
        /// </param>
        private void SetActionColumn(bool show)
        {
            // The first call creates the Up and Down columns, visible, whatever show is. Later
            // calls only toggle their visibility.
            if (ActionColumns == null)
            {
                // Create column
                ActionColumns = new List<GridColumn>();

                GridColumn columnA = new GridColumn();
                this.ActionColumns.Add(columnA);
                columnA.Caption = "Up";
                // ReceiverDebugInfo has no Up or Down property. CustomRowCellEdit and both click
                // handlers recognise these columns by their field name.
                columnA.FieldName = "Up";
                // Setting VisibleIndex to the current column count places the column at the right
                // edge. BestFit, then capping MaxWidth and disabling sizing, keeps it at its
                // fitted width.
                columnA.VisibleIndex = this.gridView1.Columns.Count;
                columnA.BestFit();
                columnA.MaxWidth = columnA.Width;
                columnA.OptionsColumn.AllowSize = false;
                this.gridView1.Columns.Add(columnA);

                columnA = new GridColumn();
                this.ActionColumns.Add(columnA);
                columnA.Caption = "Down";
                columnA.FieldName = "Down";
                columnA.VisibleIndex = this.gridView1.Columns.Count;
                columnA.BestFit();
                columnA.MaxWidth = columnA.Width;
                columnA.OptionsColumn.AllowSize = false;
                this.gridView1.Columns.Add(columnA);
            }
            else
            {
                foreach (GridColumn g in this.ActionColumns)
                {
                    g.Visible = show;
                }
            }
        }

        /// <summary>
        /// Changing the property from false to true runs SetActionColumn once, which adds the Up
        /// and Down columns after the bound columns.
        /// </summary>
        private void DebugArrayForm_Load(object sender, EventArgs e)
        {
            this.ShowActionColumns = true;
        }

        /// <summary>
        /// Actually Performing the command after the cell changed his value.
        /// </summary>
        /// <param name="sender">
        /// sender
        /// </param>
        /// <param name="e">
        /// The <see cref="CellValueChangedEventArgs"/> instance containing the event data.
        /// </param>
        private void GridView1_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            // Runs after the grid has stored the edited value in the row, and uses the row handle
            // as the index into ReceiverList.
            ReceiverDebugInfo r = this.ReceiverList[e.RowHandle];
            bool needToRefresh = false;

            switch (e.Column.FieldName)
            {
                case "HoldTimeWindow":
                    // Writes the new value to register address 0x18 as a two-word parameter array;
                    // this is the same address Refresh reads HoldTimeWindow from.
                    this.ReceiverManager.PerformCommandWithParameters(r.Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, new uint[] { 0x18, r.HoldTimeWindow }, QuadaLor.Core.AnswerWaitModeEnum.Wait);
                    needToRefresh = true;
                    break;

                case "RepRateSetup":
                    this.ReceiverManager.PerformCommandWithParameters(r.Receiver, QuadaLor.Core.CommandGroupEnum.SYSTEM, QuadaLor.Core.CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA, new uint[] { 0x36, r.RepRateSetup }, QuadaLor.Core.AnswerWaitModeEnum.Wait);
                    needToRefresh = true;
                    break;

                default:
                    break;
            }

            // After a register write, it pauses 100 ms on the calling thread, then starts a
            // refresh without awaiting it, so the grid shows the value read back from the
            // receiver.
            if (needToRefresh)
            {
                Thread.Sleep(100);
                this.RefreshData();
            }
        }

        /// <summary>
        /// Performing the command before the cell actually changes his value.
        /// </summary>
        /// <param name="sender">
        /// sender
        /// </param>
        /// <param name="e">
        /// The <see cref="CellValueChangedEventArgs"/> instance containing the event data.
        /// </param>
        private async void GridView1_CellValueChanging(object sender, CellValueChangedEventArgs e)
        {
            // Runs before the grid commits the edit, so the new checkbox value is copied into the
            // row object first. PerformCommandAsync reads it from the matching property to choose
            // the value it sends. If another command is running, the write is dropped but the row
            // property keeps the new value.
            ReceiverDebugInfo r = this.gridView1.GetRow(e.RowHandle) as ReceiverDebugInfo;
            switch (e.Column.FieldName)
            {
                case "SyncOut":
                    r.SyncOut = (bool)e.Value;
                    await PerformCommandAsync(DebugCommandTypeEnum.SyncOut, r);
                    break;

                case "CollectStateToReceiver":
                    r.CollectStateToReceiver = (bool)e.Value;
                    await PerformCommandAsync(DebugCommandTypeEnum.Collect, r);
                    break;

                case "BusyStateToReceiver":
                    r.BusyStateToReceiver = (bool)e.Value;
                    await PerformCommandAsync(DebugCommandTypeEnum.Busy, r);
                    break;

                case "SelectStateToReceiver":
                    r.SelectStateToReceiver = (bool)e.Value;
                    await PerformCommandAsync(DebugCommandTypeEnum.Select, r);
                    break;

                case "ResetStateToReceiver":
                    r.ResetStateToReceiver = (bool)e.Value;
                    await PerformCommandAsync(DebugCommandTypeEnum.Reset, r);
                    break;

                case "LeftMostReceiver":
                    r.LeftMostReceiver = (bool)e.Value;
                    await PerformCommandAsync(DebugCommandTypeEnum.LeftMost, r);
                    break;

                case "RightMostReceiver":
                    r.RightMostReceiver = (bool)e.Value;
                    await PerformCommandAsync(DebugCommandTypeEnum.RightMost, r);
                    break;

                default:
                    break;
            }
        }

        private void GridView1_CustomDrawCell(object sender, RowCellCustomDrawEventArgs e)
        {
        }

        /// <summary>
        /// Depending on the state changes the color to green or red.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void GridView1_RowCellStyle(object sender, RowCellStyleEventArgs e)
        {
            // Only the read-back status columns are styled; every other column keeps its default
            // appearance. The star columns are always green, which is visible only when they hold
            // "*", while the clock column is green for "*" and red for "NO".
            if ((e.Column.FieldName != "SyncInState") &&
                (e.Column.FieldName != "ResetState") &&
                (e.Column.FieldName != "CollectStateFromReceiver") &&
                (e.Column.FieldName != "SelectState") &&
                (e.Column.FieldName != "BusyState") &&
                (e.Column.FieldName != "ReturnSignalState") &&
                (e.Column.FieldName != "FpgaClockStatusString"))
                return;

            ReceiverDebugInfo r = this.gridView1.GetRow(e.RowHandle) as ReceiverDebugInfo;
            if (e.Column.FieldName == "FpgaClockStatusString")
            {
                if (r.FpgaClockStatus)
                {
                    e.Appearance.ForeColor = Color.Green;
                }
                else
                {
                    e.Appearance.ForeColor = Color.Red;
                }
            }
            else
            {
                e.Appearance.ForeColor = Color.Green;
            }
        }

        /// <summary>
        /// Updating (only) the Relevant buttons (up and down) for each row.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The <see cref="CustomRowCellEditEventArgs"/> instance containing the event data.
        /// </param>
        private void GridView1_CustomRowCellEdit(object sender, CustomRowCellEditEventArgs e)
        {
            // Supplies a per-cell button editor for the Up and Down columns only. Row 0 gets only
            // a Down button and the last row only an Up button; returning early keeps the column's
            // default editor. Example with three rows: row 0 shows Down, row 1 shows both, and row
            // 2 shows Up. With a single row, the row 0 branch wins, so only Down appears.
            if ((e.Column.FieldName != "Up") && (e.Column.FieldName != "Down"))
                return;

            if (this.gridView1.GetRow(e.RowHandle) is ReceiverDebugInfo)
            {
                RepositoryItemButtonEdit editor = new RepositoryItemButtonEdit();

                editor.Buttons.Clear();
                editor.TextEditStyle = TextEditStyles.DisableTextEditor;
                editor.AutoHeight = true;

                if (e.RowHandle == 0)
                {
                    if (e.Column.FieldName == "Down")
                        editor.Buttons.Add(this.buttons[ActionEnum.MoveDown].Buttons[0]);
                    else
                        return;
                }
                else if (e.RowHandle == this.ReceiverList.Count - 1)
                {
                    if (e.Column.FieldName == "Up")
                        editor.Buttons.Add(this.buttons[ActionEnum.MoveUp].Buttons[0]);
                    else
                        return;
                }
                else
                {
                    if (e.Column.FieldName == "Up")
                        editor.Buttons.Add(this.buttons[ActionEnum.MoveUp].Buttons[0]);
                    if (e.Column.FieldName == "Down")
                        editor.Buttons.Add(this.buttons[ActionEnum.MoveDown].Buttons[0]);
                }

                // Each call creates a new editor and subscribes Actions_ButtonClick to it. The row
                // to move comes from clickedReceiver, not from this editor.
                editor.ButtonClick += this.Actions_ButtonClick;

                e.RepositoryItem = editor;
            }
            else
            {
                e.RepositoryItem = null;
            }
        }

        /// <summary>
        /// The Tag set in Init decides the direction. The target is the row recorded by the last
        /// mouse down.
        /// </summary>
        private void Actions_ButtonClick(object sender, ButtonPressedEventArgs e)
        {
            ActionEnum action = (ActionEnum)e.Button.Tag;

            switch (action)
            {
                case ActionEnum.MoveUp:
                    PerformButtonAction(this.clickedReceiver, ActionEnum.MoveUp);
                    break;

                case ActionEnum.MoveDown:
                    PerformButtonAction(this.clickedReceiver, ActionEnum.MoveDown);
                    break;
            }
        }

        /// <summary>
        /// A click on an Up or Down cell also moves the row recorded at mouse down. Clicks on other
        /// columns, or with no recorded row, do nothing.
        /// </summary>
        private void GridControlReceivers_Click(object sender, EventArgs e)
        {
            if (this.clickedReceiver != null)
            {
                Point pt = Control.MousePosition;
                pt = this.gridControlReceivers.PointToClient(pt);
                GridHitInfo hitInfo = this.gridView1.CalcHitInfo(pt);

                if (hitInfo.Column != null)
                {
                    if (hitInfo.Column.FieldName == "Down")
                        PerformButtonAction(this.clickedReceiver, ActionEnum.MoveDown);
                    else if (hitInfo.Column.FieldName == "Up")
                        PerformButtonAction(this.clickedReceiver, ActionEnum.MoveUp);
                }
            }
        }

        /// <summary>
        /// Recomputes the hit from the current cursor position and keeps the row object under it.
        /// The field becomes null when the point is not on a data row, which gives a negative row
        /// handle, for example on a header.
        /// </summary>
        private void GridControlReceivers_MouseDown(object sender, MouseEventArgs e)
        {
            Point pt = Control.MousePosition;
            pt = this.gridControlReceivers.PointToClient(pt);
            GridHitInfo hitInfo = this.gridView1.CalcHitInfo(pt);

            this.clickedReceiver = null;

            if (hitInfo.RowHandle >= 0)
            {
                this.clickedReceiver = gridView1.GetRow(hitInfo.RowHandle) as ReceiverDebugInfo;
            }
        }

        /// <summary>
        /// Centres the same read-back status columns that GridView1_RowCellStyle colours, so their
        /// "*" marks line up.
        /// </summary>
        private void GridView1_RowCellDefaultAlignment(object sender, RowCellAlignmentEventArgs e)
        {
            if ((e.Column.FieldName == "SyncInState") ||
                (e.Column.FieldName == "ResetState") ||
                (e.Column.FieldName == "CollectStateFromReceiver") ||
                (e.Column.FieldName == "SelectState") ||
                (e.Column.FieldName == "BusyState") ||
                (e.Column.FieldName == "ReturnSignalState") ||
                (e.Column.FieldName == "FpgaClockStatusString"))
            {
                e.HorzAlignment = DevExpress.Utils.HorzAlignment.Center;
            }
        }

        private void SimpleButtonResetOrder_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Follows the same path as a timer tick. Because the refresh is awaited, an exception from
        /// the command rethrows in this handler.
        /// </summary>
        private async void SimpleButtonRefresh_Click(object sender, EventArgs e)
        {
            await RefreshData();
        }

        /// <summary>
        /// Setting the auto update timer.
        /// </summary>
        /// <param name="sender">
        /// The sender.
        /// </param>
        /// <param name="e">
        /// The event arguments.
        /// </param>
        private void CheckEditAutoUpdate_CheckedChanged(object sender, EventArgs e)
        {
            // The Refresh button is disabled while auto-update is on. Checking the box creates a
            // new one-second timer each time; System.Timers.Timer raises Elapsed on pool threads
            // and repeats by default. Unchecking stops and disposes the timer and clears the
            // field.
            this.simpleButtonRefresh.Enabled = !this.checkEditAutoUpdate.Checked;
            if (this.checkEditAutoUpdate.Checked)
            {
                updateTimer = new System.Timers.Timer(1000D);
                updateTimer.Elapsed += new ElapsedEventHandler(this.UpdateTimer_Elapsed);
                updateTimer.Enabled = true;
            }
            else
            {
                if (updateTimer != null)
                {
                    updateTimer.Enabled = false;
                    updateTimer.Stop();
                    updateTimer.Dispose();
                }
                updateTimer = null;
            }
        }

        /// <summary>
        /// Closing with auto update on stops the timer: the dialog is shown with ShowDialog and
        /// not disposed, so Dispose alone would leave it refreshing the hardware.
        /// </summary>
        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stops the auto-update timer when the dialog closes, before the base handling runs.
            DisposeUpdateTimer();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Stops and disposes the auto-update timer if there is one. With the field already null it
        /// does nothing, so both OnFormClosed and Dispose can call it.
        /// </summary>
        private void DisposeUpdateTimer()
        {
            updateTimer?.Stop();
            updateTimer?.Dispose();
            updateTimer = null;
        }

        /// <summary>
        /// Runs on a pool thread every second. A tick that overlaps a running command is dropped,
        /// not queued.
        /// </summary>
        private void UpdateTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Helper.ForgetTaskResultButNotExceptions(RefreshData());
        }

        /// <summary>
        /// Draws the header background through the painter with the caption blanked, then draws the
        /// caption rotated 90 degrees into the caption area. Handled stops the default header
        /// drawing. Together with the 180-pixel header row and 20-pixel columns, this gives
        /// vertical column titles.
        /// </summary>
        private void gridView1_CustomDrawColumnHeader(object sender, ColumnHeaderCustomDrawEventArgs e)
        {
            e.Info.Caption = String.Empty;
            e.Painter.DrawObject(e.Info);
            if (e.Column != null)
                e.Cache.DrawVString(e.Column.GetTextCaption(), e.Appearance.Font, e.Appearance.GetForeBrush(e.Cache), e.Info.CaptionRect, stringFormat, 90);
            e.Handled = true;
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Disposed in Dispose when set. InitializeComponent never creates it, so it stays null
        /// here.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private DevExpress.XtraEditors.PanelControl panelControlControls;
        private DevExpress.XtraEditors.PanelControl panelControlData;
        private DevExpress.XtraGrid.GridControl gridControlReceivers;
        private DevExpress.XtraGrid.Views.Grid.GridView gridView1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonResetOrder;
        private DevExpress.XtraEditors.SimpleButton simpleButtonRefresh;
        private DevExpress.XtraEditors.CheckEdit checkEditAutoUpdate;
        private DevExpress.XtraEditors.LabelControl labelControlInfo;

        /// <summary>
        /// On an explicit dispose, this releases the designer components and the auto-update timer
        /// before the base form.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            if (disposing)
            {
                DisposeUpdateTimer();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the bottom control panel and the fill panel holding the grid. It wires the grid,
        /// button, check box and Load handlers of this class.
        /// </summary>
        private void InitializeComponent()
        {
            DevExpress.XtraGrid.GridLevelNode gridLevelNode1 = new DevExpress.XtraGrid.GridLevelNode();
            this.panelControlControls = new DevExpress.XtraEditors.PanelControl();
            this.labelControlInfo = new DevExpress.XtraEditors.LabelControl();
            this.checkEditAutoUpdate = new DevExpress.XtraEditors.CheckEdit();
            this.simpleButtonRefresh = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonResetOrder = new DevExpress.XtraEditors.SimpleButton();
            this.panelControlData = new DevExpress.XtraEditors.PanelControl();
            this.gridControlReceivers = new DevExpress.XtraGrid.GridControl();
            this.gridView1 = new DevExpress.XtraGrid.Views.Grid.GridView();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlControls)).BeginInit();
            this.panelControlControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAutoUpdate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlData)).BeginInit();
            this.panelControlData.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridControlReceivers)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // panelControlControls
            // 
            this.panelControlControls.Controls.Add(this.labelControlInfo);
            this.panelControlControls.Controls.Add(this.checkEditAutoUpdate);
            this.panelControlControls.Controls.Add(this.simpleButtonRefresh);
            this.panelControlControls.Controls.Add(this.simpleButtonResetOrder);
            this.panelControlControls.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlControls.Location = new System.Drawing.Point(0, 274);
            this.panelControlControls.Name = "panelControlControls";
            this.panelControlControls.Size = new System.Drawing.Size(1240, 63);
            this.panelControlControls.TabIndex = 0;
            // 
            // labelControlInfo
            // 
            this.labelControlInfo.Location = new System.Drawing.Point(221, 11);
            this.labelControlInfo.Name = "labelControlInfo";
            this.labelControlInfo.Size = new System.Drawing.Size(376, 13);
            this.labelControlInfo.TabIndex = 3;
            this.labelControlInfo.Text = "Sync in/out requires that Reset is set. Otherwise their values  could be wrong.";
            // 
            // checkEditAutoUpdate
            // 
            this.checkEditAutoUpdate.Location = new System.Drawing.Point(106, 6);
            this.checkEditAutoUpdate.Name = "checkEditAutoUpdate";
            this.checkEditAutoUpdate.Properties.Caption = "Auto update";
            this.checkEditAutoUpdate.Size = new System.Drawing.Size(75, 20);
            this.checkEditAutoUpdate.TabIndex = 2;
            this.checkEditAutoUpdate.CheckedChanged += new System.EventHandler(this.CheckEditAutoUpdate_CheckedChanged);
            // 
            // simpleButtonRefresh
            // 
            this.simpleButtonRefresh.Location = new System.Drawing.Point(106, 28);
            this.simpleButtonRefresh.Name = "simpleButtonRefresh";
            this.simpleButtonRefresh.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonRefresh.TabIndex = 0;
            this.simpleButtonRefresh.Text = "Refresh";
            this.simpleButtonRefresh.Click += new System.EventHandler(this.SimpleButtonRefresh_Click);
            // 
            // simpleButtonResetOrder
            // 
            this.simpleButtonResetOrder.Location = new System.Drawing.Point(12, 28);
            this.simpleButtonResetOrder.Name = "simpleButtonResetOrder";
            this.simpleButtonResetOrder.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonResetOrder.TabIndex = 0;
            this.simpleButtonResetOrder.Text = "Reset order";
            this.simpleButtonResetOrder.Click += new System.EventHandler(this.SimpleButtonResetOrder_Click);
            // 
            // panelControlData
            // 
            this.panelControlData.Controls.Add(this.gridControlReceivers);
            this.panelControlData.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlData.Location = new System.Drawing.Point(0, 0);
            this.panelControlData.Name = "panelControlData";
            this.panelControlData.Size = new System.Drawing.Size(1240, 274);
            this.panelControlData.TabIndex = 1;
            // 
            // gridControlReceivers
            // 
            this.gridControlReceivers.Dock = System.Windows.Forms.DockStyle.Fill;
            gridLevelNode1.RelationName = "Level1";
            this.gridControlReceivers.LevelTree.Nodes.AddRange(new DevExpress.XtraGrid.GridLevelNode[] {
            gridLevelNode1});
            this.gridControlReceivers.Location = new System.Drawing.Point(2, 2);
            this.gridControlReceivers.MainView = this.gridView1;
            this.gridControlReceivers.Name = "gridControlReceivers";
            this.gridControlReceivers.Size = new System.Drawing.Size(1236, 270);
            this.gridControlReceivers.TabIndex = 0;
            this.gridControlReceivers.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView1});
            this.gridControlReceivers.Click += new System.EventHandler(this.GridControlReceivers_Click);
            this.gridControlReceivers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GridControlReceivers_MouseDown);
            // 
            // gridView1
            // 
            this.gridView1.GridControl = this.gridControlReceivers;
            this.gridView1.Name = "gridView1";
            this.gridView1.OptionsView.ColumnHeaderAutoHeight = DevExpress.Utils.DefaultBoolean.False;
            this.gridView1.OptionsView.ShowGroupPanel = false;
            this.gridView1.CustomDrawColumnHeader += new DevExpress.XtraGrid.Views.Grid.ColumnHeaderCustomDrawEventHandler(this.gridView1_CustomDrawColumnHeader);
            this.gridView1.CustomDrawCell += new DevExpress.XtraGrid.Views.Base.RowCellCustomDrawEventHandler(this.GridView1_CustomDrawCell);
            this.gridView1.RowCellStyle += new DevExpress.XtraGrid.Views.Grid.RowCellStyleEventHandler(this.GridView1_RowCellStyle);
            this.gridView1.CustomRowCellEdit += new DevExpress.XtraGrid.Views.Grid.CustomRowCellEditEventHandler(this.GridView1_CustomRowCellEdit);
            this.gridView1.CellValueChanged += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.GridView1_CellValueChanged);
            this.gridView1.CellValueChanging += new DevExpress.XtraGrid.Views.Base.CellValueChangedEventHandler(this.GridView1_CellValueChanging);
            this.gridView1.RowCellDefaultAlignment += new DevExpress.XtraGrid.Views.Base.RowCellAlignmentEventHandler(this.GridView1_RowCellDefaultAlignment);
            // 
            // DebugArrayForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1240, 337);
            this.Controls.Add(this.panelControlData);
            this.Controls.Add(this.panelControlControls);
            this.Name = "DebugArrayForm";
            this.Text = "DebugArrayForm";
            this.Load += new System.EventHandler(this.DebugArrayForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlControls)).EndInit();
            this.panelControlControls.ResumeLayout(false);
            this.panelControlControls.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditAutoUpdate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlData)).EndInit();
            this.panelControlData.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridControlReceivers)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridView1)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion

        #region Debug classes

        /// <summary>
        /// Wraps each receiver of the project list in a ReceiverDebugInfo, in the same order. As a
        /// BindingList, it raises the list-change events the grid follows when PerformButtonAction
        /// reorders it.
        /// </summary>
        public class ReceiverDebugInfoList : BindingList<ReceiverDebugInfo>
        {
            public ReceiverDebugInfoList(RaptorData.ReceiverInfoList list)
            {
                for (int n = 0; n < list.Count; n++)
                {
                    this.Add(new ReceiverDebugInfo(list[n]));
                }
            }
        }

        /// <summary>
        /// One grid row per receiver. Read-back status sits in public fields, shown through string
        /// properties that return "*" or null, while the StateToReceiver properties hold what the
        /// user chose to drive onto the pins.
        /// </summary>
        public class ReceiverDebugInfo : INotifyPropertyChanged
        {
            public event PropertyChangedEventHandler PropertyChanged;

            private void NotifyPropertyChanged(string info)
            {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(info));
            }

            /// <summary>
            /// The receiver passed to every ReceiverManager command issued for this row.
            /// </summary>
            public QuadaLor.Core.IReceiverInfo Receiver;

            public bool ReturnSignal;

            public bool SyncIn;
            private bool syncOut;

            public bool Reset;

            public bool CollectFromReceiver;
            private bool collectStateToReceiver;

            public bool Busy;
            private bool busyStateToReceiver;

            private bool selectStateToReceiver;

            private bool resetStateToReceiver;

            public bool Select;
            /// <summary>
            /// Starts true, so the clock column shows "*" until the first register read.
            /// </summary>
            public bool FpgaClockStatus = true;

            /// <summary>
            /// Leftmost and Rightmost start from the receiver's configured role. The first refresh
            /// overwrites them with the register bits.
            /// </summary>
            public ReceiverDebugInfo(QuadaLor.Core.IReceiverInfo receiver)
            {
                this.Receiver = receiver;
                this.LeftMostReceiver = receiver.ReceiverRole == QuadaLor.Core.ReceiverRoleEnum.Left;
                this.RightMostReceiver = receiver.ReceiverRole == QuadaLor.Core.ReceiverRoleEnum.Right;
            }

            public string Name
            {
                get
                {
                    return string.Format("{0}", this.Receiver.Name);
                }
            }

            public string SerialNumber
            {
                get
                {
                    // Parses the receiver's serial number as hexadecimal and shows it in decimal;
                    // for example, "1A" shows as "26". A string that is not hex throws
                    // FormatException when the cell is read.
                    return Convert.ToUInt64(this.Receiver.SerialNumber, 16).ToString();  // Serial number displayed in Debug as decimal
                }
            }
            /// <summary>
            /// Written only through SetRealRepRate during a refresh, so the grid cannot edit it.
            /// </summary>
            public ushort RealRepRate { get; private set; }

            /// <summary>
            /// Editable; GridView1_CellValueChanged writes an edit to the receiver.
            /// </summary>
            public ushort HoldTimeWindow { get; set; }

            public ushort RepRateSetup { get; set; }

            /// <summary>
            /// Gets Fpga clock status.
            /// </summary>
            [DisplayName("Fpga clock")]
            public string FpgaClockStatusString
            {
                get
                {
                    // Unlike the other status strings, a false clock shows as "NO" rather than an
                    // empty cell.
                    if (!this.FpgaClockStatus)
                        return "NO";

                    return "*";
                }
            }

            public string ReturnSignalState
            {
                get
                {
                    if (!this.ReturnSignal)
                        return null;

                    return "*";
                }
            }

            public string SyncInState
            {
                get
                {
                    if (!this.SyncIn)
                        return null;

                    return "*";
                }
            }

            /// <summary>
            /// The only property that raises PropertyChanged, and only when the value actually
            /// changes. Every other column is refreshed through ResetBindings.
            /// </summary>
            public bool SyncOut
            {
                get
                {
                    return this.syncOut;
                }
                set
                {
                    if (this.syncOut != value)
                    {
                        this.syncOut = value;
                        NotifyPropertyChanged("SyncOut");
                    }
                }
            }

            /// <summary>
            /// Shares the "Reset" caption with ResetStateToReceiver: this column shows the state
            /// read back, and the bool drives the pin. The Collect, Busy and Select pairs follow
            /// the same split.
            /// </summary>
            [DisplayName("Reset")]
            public string ResetState
            {
                get
                {
                    if (!this.Reset)
                        return null;
                    return "*";
                }
            }

            [DisplayName("Reset")]
            public bool ResetStateToReceiver
            {
                get
                {
                    return (this.resetStateToReceiver);
                }
                set
                {
                    this.resetStateToReceiver = value;
                }
            }

            [DisplayName("Collect")]
            public string CollectStateFromReceiver
            {
                get
                {
                    if (!this.CollectFromReceiver)
                        return null;

                    return "*";
                }
            }

            [DisplayName("Collect")]
            public bool CollectStateToReceiver
            {
                get
                {
                    return (this.collectStateToReceiver);
                }
                set
                {
                    this.collectStateToReceiver = value;
                }
            }

            [DisplayName("Busy")]
            public string BusyState
            {
                get
                {
                    if (!this.Busy)
                        return null;

                    return "*";
                }
            }

            [DisplayName("Busy")]
            public bool BusyStateToReceiver
            {
                get
                {
                    return (this.busyStateToReceiver);
                }
                set
                {
                    this.busyStateToReceiver = value;
                }
            }

            [DisplayName("Select")]
            public string SelectState
            {
                get
                {
                    if (!this.Select)
                        return null;

                    return "*";
                }
            }

            [DisplayName("Select")]
            public bool SelectStateToReceiver
            {
                get
                {
                    return (this.selectStateToReceiver);
                }
                set
                {
                    this.selectStateToReceiver = value;
                }
            }

            /// <summary>
            /// GridView1_CellValueChanging sets this before PerformCommandAsync writes the antenna
            /// position, and the register read-back then overwrites it.
            /// </summary>
            [DisplayName("Leftmost")]
            public bool LeftMostReceiver
            { get; set; }

            [DisplayName("Rightmost")]
            public bool RightMostReceiver
            { get; set; }

            public void SetRealRepRate(ushort repRate)
            {
                this.RealRepRate = repRate;
            }
        }

        /// <summary>
        /// Command kinds dispatched by PerformCommandAsync. InitializeParameters and Refresh run
        /// the same reads.
        /// </summary>
        private enum DebugCommandTypeEnum
        {
            InitializeParameters,
            Refresh,
            SyncOut,
            Collect,
            Busy,
            Select,
            Reset,
            LeftMost,
            RightMost,
        }

        /// <summary>
        /// Row move direction, stored in the Tag of the template buttons.
        /// </summary>
        private enum ActionEnum
        {
            MoveUp,
            MoveDown
        }

        #endregion
    }
}
