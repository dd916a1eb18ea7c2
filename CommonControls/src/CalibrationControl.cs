/*
 * Shows the receiver's numeric settings as a column of up-down rows and sends every edit to the
 * receiver. CreateRows builds all eight rows once at construction. LoadData, and later assignments
 * to Settings, run LoadValues, which shows only the rows of the receiver's command structure and
 * fills each edit from the receiver, from Settings or from the row minimum. An edit then reaches
 * ValueChanged, which records the value in settings, sends it through ReceiverManager and, on
 * success, sets DirtyFlag and raises one of the two events. LoadValues turns EnableEvents off so
 * that filling the edits sends nothing back.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using QuadaLor.Core;

namespace CommonControls
{
    /// <summary>
    /// Numeric settings of one receiver used while calibrating the pulse in the HF test. Each
    /// change is sent to the receiver at once and reported through PropertyChanged (old command
    /// structure) or PropertyChangedNewStructure; nothing is stored in flash here, DirtyFlag tells
    /// that the receiver holds unsaved values.
    /// </summary>
    public class CalibrationControl : BaseControlForProjectData
    {
        #region Variables
        /// <summary>
        /// Rows are kept in creation order, and each row owns the edit control AddRow creates for
        /// it.
        /// </summary>
        private readonly List<SettingRow> Rows = new List<SettingRow>();
        private IReceiverInfo Receiver;
        private byte InternalChannel;
        /// <summary>
        /// May stay null until the owner assigns Settings; ValueChanged creates it on the first
        /// accepted edit.
        /// </summary>
        private Dictionary<string, string> settings;
        private IContainer components;
        private LabelControl labelControlReceiver;
        private SimpleButton simpleButtonReferenceLine;
        #endregion

        #region Constructor
        public CalibrationControl()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the label and button are already in Controls when
            // the rows are docked.
            CreateRows();
        }
        #endregion

        #region Events
        /// <summary>
        /// A setting of a receiver with the old command structure was changed, or, with
        /// CommandEnum.NoCommand_ReferenceLines, the reference line was toggled.
        /// </summary>
        public event Action<CommandEnum, uint> PropertyChanged;

        /// <summary>
        /// A setting of a receiver with the new command structure was changed.
        /// </summary>
        public event Action<CommandGroupEnum, CommandWithGroupsEnum, uint> PropertyChangedNewStructure;
        #endregion

        #region Public Properties
        /// <summary>
        /// True once a value has been sent to the receiver and not yet saved to its flash.
        /// </summary>
        [DefaultValue(false)]
        public bool DirtyFlag { get; set; }

        /// <summary>
        /// The last value entered per setting title, kept between sessions by the owner. Values
        /// that the receiver does not report (the clock chip settings) start from here.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<string, string> Settings
        {
            get => settings;
            set
            {
                // Before LoadData has given a receiver, only the dictionary is kept and LoadData
                // loads the values later.
                settings = value;
                if (Receiver != null)
                {
                    LoadValues();
                }
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Shows the settings of the receiver; the internal channel is the one the trace view
        /// shows.
        /// </summary>
        public void LoadData(IProject project, IReceiverInfo receiver, byte internalChannel)
        {
            Project = project;
            Receiver = receiver;
            InternalChannel = internalChannel;
            // Without a receiver the label shows the error text instead of the name and channel.
            labelControlReceiver.Text = receiver != null ? $"{receiver.Name}, {Resources.Channel_Text} {internalChannel}" : Resources.Error_NoReceiverAssignedToView_Text;
            LoadValues();
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// False when no receiver is set, so LoadValues then shows only the clock chip rows.
        /// </summary>
        private bool IsNewStructure => Receiver != null && Receiver.FirmwareVersion >= Constants.StartFirmwareForNewStructure;

        private void CreateRows()
        {
            // New command structure: the values the receiver reports, with the commands that set
            // them. Signal position and clipped samples take the channel index first, as in the
            // trace view.
            AddRow(new SettingRow("Signal position", CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION, true, r => r.SignalPosition, 0, short.MaxValue - 1));
            // Range 0 to 255; the samples, runs and stacks rows start at 1.
            AddRow(new SettingRow("Clipped samples", CommandGroupEnum.ANTENNA_SETTINGS, CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES, true, r => r.ClippedSamples, 0, byte.MaxValue));
            AddRow(new SettingRow(Resources.Samples_Text, CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_COLLECTION_SAMPLES, false, r => r.SamplesToUse, 1, ushort.MaxValue));
            AddRow(new SettingRow("Runs", CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS, false, r => r.Runs, 1, byte.MaxValue));
            AddRow(new SettingRow("Stacks", CommandGroupEnum.MEASURE_SETTINGS, CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, false, r => r.Stacks, 1, ushort.MaxValue));
            // Old command structure: the clock chip, which the receiver does not report back.
            AddRow(new SettingRow("Clock chip phase", CommandEnum.SetClockChipPhase, 0, ushort.MaxValue));
            AddRow(new SettingRow("Clock chip offset", CommandEnum.SetClockChipOffset, 0, ushort.MaxValue));
            AddRow(new SettingRow("Clock chip step", CommandEnum.SetClockChipStep, 0, ushort.MaxValue));
        }

        private void AddRow(SettingRow row)
        {
            // The name takes Rows.Count before the add, giving upDownWithTitle0 to
            // upDownWithTitle7.
            row.Edit = new UpDownWithTitleControl
            {
                Dock = DockStyle.Top,
                Height = 30,
                Name = "upDownWithTitle" + Rows.Count,
            };
            row.Edit.checkEdit.Visible = false;
            row.Edit.Title = row.Title;
            row.Edit.upDownNumericEdit1.MaxValue = row.Max;
            row.Edit.upDownNumericEdit1.Properties.MinValue = row.Min;
            row.Edit.upDownNumericEdit1.SetNumericFormat(0, 1);
            // The lambda captures its row, so a single ValueChanged serves every edit.
            row.Edit.upDownNumericEdit1.EditValueChanged += (s, e) => ValueChanged(row);
            Rows.Add(row);
            // Docked top, so the last added is shown first; insert after the button and label.
            Controls.Add(row.Edit);
            row.Edit.BringToFront();
        }

        private void LoadValues()
        {
            // Setting Value below raises EditValueChanged; with events off ValueChanged returns at
            // once, and they are switched back on only after the loop.
            EnableEvents = false;
            bool newStructure = IsNewStructure;
            foreach (var row in Rows)
            {
                // With the new structure the five receiver rows show and the three clock chip rows
                // hide; otherwise the reverse.
                row.Edit.Visible = row.IsNewStructure == newStructure;
                // Only new-structure rows have Read, so they take the receiver's value. Old rows
                // take the stored text, parsed with the invariant culture, or Min when it is
                // missing or does not parse.
                decimal value = row.Min;
                if (Receiver != null && row.Read != null)
                {
                    value = row.Read(Receiver);
                }
                else if (settings != null && settings.TryGetValue(row.Title, out string text) && decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal stored))
                {
                    value = stored;
                }
                // Clamps into the row's range: a stored clock chip phase of "70000" shows as
                // 65535, and a read signal position of -5 shows as 0.
                row.Edit.upDownNumericEdit1.Value = Math.Min(Math.Max(value, row.Min), row.Max);
            }
            EnableEvents = true;
        }

        private void ValueChanged(SettingRow row)
        {
            // Ignores edits made while loading, and edits made before a receiver and receiver
            // manager are available.
            if (!EnableEvents || Receiver == null || ReceiverManager == null)
            {
                return;
            }

            // Min is never below 0, so the cast does not go negative.
            uint value = (uint)row.Edit.upDownNumericEdit1.Value;
            settings ??= new Dictionary<string, string>();
            // Stored before the command is sent, so Settings keeps the value even if the receiver
            // rejects it.
            settings[row.Title] = value.ToString(CultureInfo.InvariantCulture);

            if (row.IsNewStructure)
            {
                // Signal position and clipped samples send channel 0 first: a value of 120 becomes
                // {0, 120}.
                var payload = row.WithChannel ? new uint[] { 0, value } : new uint[] { value };
                var result = ReceiverManager.PerformCommandWithParameters(Receiver, row.Group, row.Command, payload);
                // On error the message is shown and the method returns, leaving DirtyFlag and the
                // events untouched while the edit still shows the new value.
                if (result.IsError)
                {
                    XtraMessageBox.Show(result.Error, row.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                DirtyFlag = true;
                PropertyChangedNewStructure?.Invoke(row.Group, row.Command, value);
            }
            else
            {
                // The old structure sends the value alone with its CommandEnum.
                var result = ReceiverManager.PerformCommand(Receiver, row.OldCommand, new uint[] { value });
                if (result.IsError)
                {
                    XtraMessageBox.Show(result.Error, row.Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }
                DirtyFlag = true;
                PropertyChanged?.Invoke(row.OldCommand, value);
            }
        }

        private void SimpleButtonReferenceLine_Click(object sender, EventArgs e)
        {
            // The 0 carries no setting; the owner reacts to the command alone.
            PropertyChanged?.Invoke(CommandEnum.NoCommand_ReferenceLines, 0);
        }
        #endregion

        #region Nested types
        /// <summary>
        /// Describes one setting row. The first constructor builds a new-structure row; the second
        /// leaves Group, Command, Read and WithChannel at their defaults and IsNewStructure false.
        /// </summary>
        private class SettingRow
        {
            public readonly string Title;
            public readonly bool IsNewStructure;
            public readonly CommandGroupEnum Group;
            public readonly CommandWithGroupsEnum Command;
            public readonly CommandEnum OldCommand;
            public readonly bool WithChannel;
            public readonly Func<IReceiverInfo, decimal> Read;
            public readonly decimal Min;
            public readonly decimal Max;
            /// <summary>
            /// Assigned by AddRow; it is the only field set after construction.
            /// </summary>
            public UpDownWithTitleControl Edit;

            public SettingRow(string title, CommandGroupEnum group, CommandWithGroupsEnum command, bool withChannel, Func<IReceiverInfo, decimal> read, decimal min, decimal max)
            {
                Title = title;
                IsNewStructure = true;
                Group = group;
                Command = command;
                WithChannel = withChannel;
                Read = read;
                Min = min;
                Max = max;
            }

            public SettingRow(string title, CommandEnum oldCommand, decimal min, decimal max)
            {
                Title = title;
                OldCommand = oldCommand;
                Min = min;
                Max = max;
            }
        }
        #endregion

        #region Component Designer generated code
        /// <summary>
        /// Releases the designer component container before the base control.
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
        /// Lays out the receiver label docked at the top and the reference line button docked at
        /// the bottom; the rows are added later by CreateRows.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlReceiver = new DevExpress.XtraEditors.LabelControl();
            this.simpleButtonReferenceLine = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // labelControlReceiver
            // 
            this.labelControlReceiver.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlReceiver.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlReceiver.Name = "labelControlReceiver";
            this.labelControlReceiver.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlReceiver.Size = new System.Drawing.Size(331, 30);
            // 
            // simpleButtonReferenceLine
            // 
            this.simpleButtonReferenceLine.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.simpleButtonReferenceLine.Name = "simpleButtonReferenceLine";
            this.simpleButtonReferenceLine.Size = new System.Drawing.Size(331, 40);
            this.simpleButtonReferenceLine.Text = "Reference line";
            this.simpleButtonReferenceLine.Click += new System.EventHandler(this.SimpleButtonReferenceLine_Click);
            // 
            // CalibrationControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonReferenceLine);
            this.Controls.Add(this.labelControlReceiver);
            this.Name = "CalibrationControl";
            this.Size = new System.Drawing.Size(331, 525);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
