using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace Talon.DialogBoxes
{
    public class DebugSettingsForm : XtraForm
    {
        private BitVector32 _checkBoxSettings;
        private readonly List<CheckEdit> _checkBoxes = new List<CheckEdit>();
        public int LoggingOptions;
        private System.ComponentModel.IContainer components;

        public DebugSettingsForm()
        {
            InitializeComponent();
        }


        private void SimpleButtonClose_Click(object sender, EventArgs e)
        {
            _checkBoxSettings[Helper.RadarGramDisabledFlag] = checkEditRadargramDisabled.Checked;
            _checkBoxSettings[Helper.MapDisabledFlag] = checkEditMapDisabled.Checked;
            _checkBoxSettings[Helper.NoWheelPosFromTraceFlag] = checkEditNoWheelPositionFromTrace.Checked;
            _checkBoxSettings[Helper.WriteTraceAndWheelTicksFlag] = checkEditWriteTraceAndWheelTicks.Checked;
            Properties.Settings.Default.DebugSettings = _checkBoxSettings.Data;
            var updateInterval = (int) spinEditRadargramUpdateInterval.Value;
            if (updateInterval >= 10) Properties.Settings.Default.UpdateIntervalRadargram = updateInterval;
            Properties.Settings.Default.Save();
            LoggingOptions = 0;
            for (var i = 0; i < _checkBoxes.Count; i++)
            {
                if (_checkBoxes[i].Checked)
                {
                    var debugLog = (QuadaLor.Core.DebugLoggingLevelsEnum)_checkBoxes[i].Tag;
                    LoggingOptions |= (int) debugLog;
                }
            }
        }


        private void DebugSettingsForm_Load(object sender, EventArgs e)
        {
            _checkBoxSettings = new BitVector32(Properties.Settings.Default.DebugSettings);
            checkEditRadargramDisabled.Checked = _checkBoxSettings[Helper.RadarGramDisabledFlag];
            checkEditMapDisabled.Checked = _checkBoxSettings[Helper.MapDisabledFlag];
            checkEditNoWheelPositionFromTrace.Checked = _checkBoxSettings[Helper.NoWheelPosFromTraceFlag];
            checkEditWriteTraceAndWheelTicks.Checked = _checkBoxSettings[Helper.WriteTraceAndWheelTicksFlag];
            var debugLoggingLevelsArray =
                (QuadaLor.Core.DebugLoggingLevelsEnum[])Enum.GetValues(
                    typeof(QuadaLor.Core.DebugLoggingLevelsEnum));
            var top = 4;
            foreach (QuadaLor.Core.DebugLoggingLevelsEnum debugLog in debugLoggingLevelsArray)
            {
                if (debugLog == QuadaLor.Core.DebugLoggingLevelsEnum.None) continue;
                var cb = new CheckEdit
                {
                    Text = debugLog.ToString(),
                    Tag = debugLog
                };
                cb.CheckedChanged += Check_CheckedChanged;
                _checkBoxes.Add(cb);
                cb.Width = Width - checkEditRadargramDisabled.Left - 10;
                cb.Location = new Point(checkEditRadargramDisabled.Left, top);
                panelDebugSettings.Controls.Add(cb);
                top += cb.Height;
            }
            Height = top + panelButtons.Height + 55;

            spinEditRadargramUpdateInterval.Value = Properties.Settings.Default.UpdateIntervalRadargram;
        }

        private void Check_CheckedChanged(object sender, EventArgs e)
        {
        }


        private void simpleButtonSizeForManual_Click(object sender, EventArgs e)
        {
            var owner = Owner?.FindForm();
            if (owner == null)
            {
                return;
            }

            if (owner.WindowState != FormWindowState.Normal)
            {
                owner.WindowState = FormWindowState.Normal;
            }

            owner.Size = new Size(1300, 800);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkEditRadargramDisabled = new DevExpress.XtraEditors.CheckEdit();
            this.simpleButtonClose = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonSizeForManual = new DevExpress.XtraEditors.SimpleButton();
            this.panelDebugSettings = new System.Windows.Forms.Panel();
            this.panelButtons = new System.Windows.Forms.Panel();
            this.panelLeft = new System.Windows.Forms.Panel();
            this.spinEditRadargramUpdateInterval = new DevExpress.XtraEditors.SpinEdit();
            this.labelRadargramUpdateInterval = new System.Windows.Forms.Label();
            this.checkEditNoWheelPositionFromTrace = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditMapDisabled = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditWriteTraceAndWheelTicks = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditRadargramDisabled.Properties)).BeginInit();
            this.panelButtons.SuspendLayout();
            this.panelLeft.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditRadargramUpdateInterval.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditNoWheelPositionFromTrace.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditMapDisabled.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditWriteTraceAndWheelTicks.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkEditRadargramDisabled
            // 
            this.checkEditRadargramDisabled.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkEditRadargramDisabled.Location = new System.Drawing.Point(5, 21);
            this.checkEditRadargramDisabled.Margin = new System.Windows.Forms.Padding(2);
            this.checkEditRadargramDisabled.Name = "checkEditRadargramDisabled";
            this.checkEditRadargramDisabled.Properties.Caption = "Radargram disabled";
            this.checkEditRadargramDisabled.Size = new System.Drawing.Size(125, 20);
            this.checkEditRadargramDisabled.TabIndex = 0;
            // 
            // simpleButtonClose
            // 
            this.simpleButtonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonClose.Location = new System.Drawing.Point(331, 9);
            this.simpleButtonClose.Margin = new System.Windows.Forms.Padding(2);
            this.simpleButtonClose.Name = "simpleButtonClose";
            this.simpleButtonClose.Size = new System.Drawing.Size(71, 18);
            this.simpleButtonClose.TabIndex = 1;
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.Click += new System.EventHandler(this.SimpleButtonClose_Click);
            // 
            // simpleButtonSizeForManual
            // 
            this.simpleButtonSizeForManual.Location = new System.Drawing.Point(5, 2);
            this.simpleButtonSizeForManual.Margin = new System.Windows.Forms.Padding(2);
            this.simpleButtonSizeForManual.Name = "simpleButtonSizeForManual";
            this.simpleButtonSizeForManual.Size = new System.Drawing.Size(122, 15);
            this.simpleButtonSizeForManual.TabIndex = 2;
            this.simpleButtonSizeForManual.Text = "Size for manual";
            this.simpleButtonSizeForManual.Click += new System.EventHandler(this.simpleButtonSizeForManual_Click);
            // 
            // panelDebugSettings
            // 
            this.panelDebugSettings.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelDebugSettings.Location = new System.Drawing.Point(0, 0);
            this.panelDebugSettings.Name = "panelDebugSettings";
            this.panelDebugSettings.Size = new System.Drawing.Size(191, 300);
            this.panelDebugSettings.TabIndex = 3;
            // 
            // panelButtons
            // 
            this.panelButtons.Controls.Add(this.simpleButtonClose);
            this.panelButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelButtons.Location = new System.Drawing.Point(0, 300);
            this.panelButtons.Name = "panelButtons";
            this.panelButtons.Size = new System.Drawing.Size(404, 29);
            this.panelButtons.TabIndex = 4;
            // 
            // panelLeft
            // 
            this.panelLeft.Controls.Add(this.checkEditWriteTraceAndWheelTicks);
            this.panelLeft.Controls.Add(this.spinEditRadargramUpdateInterval);
            this.panelLeft.Controls.Add(this.labelRadargramUpdateInterval);
            this.panelLeft.Controls.Add(this.checkEditNoWheelPositionFromTrace);
            this.panelLeft.Controls.Add(this.checkEditMapDisabled);
            this.panelLeft.Controls.Add(this.simpleButtonSizeForManual);
            this.panelLeft.Controls.Add(this.checkEditRadargramDisabled);
            this.panelLeft.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelLeft.Location = new System.Drawing.Point(191, 0);
            this.panelLeft.Name = "panelLeft";
            this.panelLeft.Size = new System.Drawing.Size(213, 300);
            this.panelLeft.TabIndex = 5;
            // 
            // spinEditRadargramUpdateInterval
            // 
            this.spinEditRadargramUpdateInterval.EditValue = new decimal(new int[] {
            0,
            0,
            0,
            0});
            this.spinEditRadargramUpdateInterval.Location = new System.Drawing.Point(101, 125);
            this.spinEditRadargramUpdateInterval.Name = "spinEditRadargramUpdateInterval";
            this.spinEditRadargramUpdateInterval.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.spinEditRadargramUpdateInterval.Size = new System.Drawing.Size(100, 20);
            this.spinEditRadargramUpdateInterval.TabIndex = 6;
            // 
            // labelRadargramUpdateInterval
            // 
            this.labelRadargramUpdateInterval.AutoSize = true;
            this.labelRadargramUpdateInterval.Location = new System.Drawing.Point(6, 128);
            this.labelRadargramUpdateInterval.Name = "labelRadargramUpdateInterval";
            this.labelRadargramUpdateInterval.Size = new System.Drawing.Size(81, 13);
            this.labelRadargramUpdateInterval.TabIndex = 5;
            this.labelRadargramUpdateInterval.Text = "Update interval";
            // 
            // checkEditNoWheelPositionFromTrace
            // 
            this.checkEditNoWheelPositionFromTrace.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkEditNoWheelPositionFromTrace.Location = new System.Drawing.Point(5, 69);
            this.checkEditNoWheelPositionFromTrace.Margin = new System.Windows.Forms.Padding(2);
            this.checkEditNoWheelPositionFromTrace.Name = "checkEditNoWheelPositionFromTrace";
            this.checkEditNoWheelPositionFromTrace.Properties.Caption = "No wheel pos from trace";
            this.checkEditNoWheelPositionFromTrace.Size = new System.Drawing.Size(166, 20);
            this.checkEditNoWheelPositionFromTrace.TabIndex = 4;
            // 
            // checkEditMapDisabled
            // 
            this.checkEditMapDisabled.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkEditMapDisabled.Location = new System.Drawing.Point(5, 45);
            this.checkEditMapDisabled.Margin = new System.Windows.Forms.Padding(2);
            this.checkEditMapDisabled.Name = "checkEditMapDisabled";
            this.checkEditMapDisabled.Properties.Caption = "Map disabled";
            this.checkEditMapDisabled.Size = new System.Drawing.Size(125, 20);
            this.checkEditMapDisabled.TabIndex = 3;
            // 
            // checkEditWriteTraceAndWheelTicks
            // 
            this.checkEditWriteTraceAndWheelTicks.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.checkEditWriteTraceAndWheelTicks.Location = new System.Drawing.Point(5, 93);
            this.checkEditWriteTraceAndWheelTicks.Margin = new System.Windows.Forms.Padding(2);
            this.checkEditWriteTraceAndWheelTicks.Name = "checkEditWriteTraceAndWheelTicks";
            this.checkEditWriteTraceAndWheelTicks.Properties.Caption = "Write trace and wheel ticks";
            this.checkEditWriteTraceAndWheelTicks.Size = new System.Drawing.Size(166, 20);
            this.checkEditWriteTraceAndWheelTicks.TabIndex = 7;
            // 
            // DebugSettingsForm
            // 
            this.AcceptButton = this.simpleButtonClose;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(404, 329);
            this.Controls.Add(this.panelLeft);
            this.Controls.Add(this.panelDebugSettings);
            this.Controls.Add(this.panelButtons);
            this.Margin = new System.Windows.Forms.Padding(2);
            this.Name = "DebugSettingsForm";
            this.Text = "DebugSettingsForm";
            this.Load += new System.EventHandler(this.DebugSettingsForm_Load);
            ((System.ComponentModel.ISupportInitialize)(this.checkEditRadargramDisabled.Properties)).EndInit();
            this.panelButtons.ResumeLayout(false);
            this.panelLeft.ResumeLayout(false);
            this.panelLeft.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditRadargramUpdateInterval.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditNoWheelPositionFromTrace.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditMapDisabled.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditWriteTraceAndWheelTicks.Properties)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private CheckEdit checkEditRadargramDisabled;
        private SimpleButton simpleButtonClose;
        private SimpleButton simpleButtonSizeForManual;
        private System.Windows.Forms.Panel panelDebugSettings;
        private System.Windows.Forms.Panel panelButtons;
        private System.Windows.Forms.Panel panelLeft;
        private CheckEdit checkEditMapDisabled;
        private CheckEdit checkEditNoWheelPositionFromTrace;
        private SpinEdit spinEditRadargramUpdateInterval;
        private Label labelRadargramUpdateInterval;
        private CheckEdit checkEditWriteTraceAndWheelTicks;
    }
}
