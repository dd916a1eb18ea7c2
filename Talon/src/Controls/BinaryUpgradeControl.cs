/*
 * A WinForms user control that lets the user pick an .elf or .bin file and send it to the
 * project's receivers through the receiver manager, with the receivers shown in a vertical list
 * control. The UpgradeType setter switches the caption, the file filter and the icon between
 * firmware and FPGA modes. The mode can be changed from a right-click menu on the picture, or by
 * five quick clicks on it, which set FPGA mode. The upgrade button checks the file, runs
 * UpdateBinary on a worker thread and restores the UI afterwards. Visibility changes subscribe or
 * unsubscribe the receiver list's change event, and each change rebuilds the grid.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;

using CommonControls;

using DevExpress.XtraEditors;

using QuadaLor.Core;
using QuadaLor.Core.NET;
using QuadaLor.Language;

using Prism.Events;

namespace Talon.Controls
{
    /// <summary>
    /// Binary Upgrade Control.
    /// </summary>
    public class BinaryUpgradeControl : BaseControlForProjectData
    {
        /// <summary>
        /// Control mode.
        /// </summary>
        public enum UpgradeTypeEnum
        {
            /// <summary>
            /// Firmware mode.
            /// </summary>
            Firmware,

            /// <summary>
            /// FPGA mode.
            /// </summary>
            FPGA
        }

        /// <summary>
        /// Type for upgrade.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private UpgradeTypeEnum upgradeType;

        /// <summary>
        /// Filter for file browse box.
        /// </summary>
        private string FileFilter = "Firmware files|*.elf";

        /// <summary>
        /// Container owning designer components such as behaviorManager1; it is disposed in
        /// Dispose.
        /// </summary>
        private IContainer components;
        private LabelControl labelControlCaption;
        private DevExpress.Utils.Behaviors.BehaviorManager behaviorManager1;
        private LabelControl labelControlFile;
        private SimpleButton simpleButtonUpgrade;
        private PictureBox pictureBox1;
        private ReceiversListVerticalControl receiversListVerticalControl1;
        private PanelControl panelControlTop;
        private MarqueeProgressBarControl marqueeProgressBarControlUpdateProgress;
        private SimpleButton simpleButtonSelectFile;

        /// <summary>
        /// Control constructor.
        /// </summary>
        public BinaryUpgradeControl(UpgradeTypeEnum upgradeType = UpgradeTypeEnum.Firmware)
        {
            // InitializeComponent must run first because InitLanguage and the UpgradeType setter
            // both write to controls it creates; the setter then replaces the generic caption with
            // the mode-specific one.
            InitializeComponent();
            InitLanguage();

            UpgradeType = upgradeType;
            
            // Only right-click handling is wired here; left clicks reach PictureBox1_Click through
            // the designer.
            pictureBox1.MouseUp += PictureBox1_MouseUp;
        }

        /// <summary>
        /// Mode for the firmware update.
        /// </summary>
        public UpgradeTypeEnum UpgradeType
        {
            get
            {
                return upgradeType;
            }

            set
            {
                upgradeType = value;

                // There is no default branch, so a value outside the two modes keeps the previous
                // caption, filter and image.
                switch (upgradeType)
                {
                    case UpgradeTypeEnum.Firmware:
                        labelControlCaption.Text = Resources.UpgradeFirmware_Text;
                        FileFilter = "Firmware files|*.elf";
                        pictureBox1.Image = Properties.Resources.update_icon;
                        break;
                    case UpgradeTypeEnum.FPGA:
                        labelControlCaption.Text = Resources.UpgradeFpga_Text;
                        FileFilter = "FPGA binary|*.bin";
                        pictureBox1.Image = Properties.Resources.chip_48x48;
                        break;
                }
            }
        }

        #region Overrides of BaseControl
        /// <summary>
        /// Forwards unchanged to the base, which supplies Project and ReceiverManager used
        /// throughout this control.
        /// </summary>
        public override void InitializeControl(IProject projectInfo, IReceiverManager receiverManager = null)
        {
            base.InitializeControl(projectInfo, receiverManager);
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Set language.
        /// </summary>
        private void InitLanguage()
        {
            labelControlCaption.Text = Resources.Upgrade_Text;
            simpleButtonSelectFile.Text = Resources.SelectFile_Text;
            simpleButtonUpgrade.Text = Resources.Upgrade_Text;
        }

        /// <summary>
        /// Check file for the type of firmware.
        /// </summary>
        /// <param name="fileName">File to check.</param>
        /// <returns></returns>
        private bool IsFileOfCorrectType(string fileName)
        {
            // Reads at most 10 characters through StreamReader's text decoding. The buffer starts
            // zero-filled, so a shorter file leaves trailing '\0' characters in the header string.
            StreamReader reader = null;
            var buildReturnValue = false;

            try
            {
                reader = new StreamReader(fileName);

                var buff = new char[10];
                var buffLen = reader.Read(buff, 0, buff.Length);

                switch (upgradeType)
                {
                    case UpgradeTypeEnum.Firmware:
                        // Firmware accepts the file when "ELF" or "RAP" appears anywhere in the
                        // first 10 characters, e.g. a standard ELF file starting 0x7F 'E' 'L' 'F'.
                        // An empty file returns false.
                        if (buffLen > 0)
                        {
                            var header = new string(buff);
                            buildReturnValue = header.Contains("ELF");
                            
                            // For backward compatibility
                            if (!buildReturnValue)
                            {
                                buildReturnValue = header.Contains("RAP");
                            }
                        }
                        break;
                    case UpgradeTypeEnum.FPGA:
                        // FPGA mode accepts any non-empty file whose first 10 characters lack
                        // "ELF", so an ELF image picked in FPGA mode is rejected.
                        if (buffLen > 0)
                        {
                            var header = new string(buff);
                            buildReturnValue = !header.Contains("ELF");
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Any read failure is logged and the method returns false, which the caller
                // reports as a wrong image type.
                Logger.WriteLog(LogLevelEnum.Error, $"Error in check files for upgrade:{ex.Message}", ex);
            }
            finally
            {
                // The reader is closed only when its stream still reports CanRead.
                if (reader != null && reader.BaseStream != null && reader.BaseStream.CanRead)
                {
                    reader.Close();
                }
            }

            return buildReturnValue;
        }

        /// <summary>
        /// Perform upgrade async.
        /// </summary>
        /// <param name="fileName">Firmware to upgrade.</param>
        private async Task<ResultStatus> PerformUpgradeAsync(string fileName)
        {
            // Starts as a new ResultStatus and has an error set only on the three failure paths
            // below.
            var buildReturnValue = new ResultStatus();

            if (File.Exists(fileName))
            {
                if (IsFileOfCorrectType(fileName))
                {
                    // Task.Run moves the synchronous UpdateBinary call off the UI thread. The
                    // receiver list is copied with ToList, so changes to the project list during
                    // the upgrade do not affect this call.
                    var task = Task.Run(() => ReceiverManager.UpdateBinary(upgradeType == UpgradeTypeEnum.Firmware ? UpdateBinaryTypeEnum.Firmware : UpdateBinaryTypeEnum.FPGA, fileName, Project.ReceiverList.ToList(), null));
                    await task;

                    // The task has completed after the await, so reading Result here does not
                    // block.
                    if (task.Result.IsError)
                    {
                        buildReturnValue.SetError(task.Result);
                    }
                }
                else
                {
                    // A wrong file type is only returned as an error, while a missing file below
                    // is also logged at Info level.
                    buildReturnValue.SetError(ErrorCodesCommonEnum.GenericError, string.Format(Resources.Error_UpgradeDoesNotCotainCorrectImage_String, upgradeType == UpgradeTypeEnum.Firmware ? Resources.Firmware_Text : Resources.FPGA_Text, fileName));
                }
            }
            else
            {
                buildReturnValue.SetError(ErrorCodesCommonEnum.GenericError, string.Format(Resources.Error_UpgradeFileDoesntExist_String, upgradeType == UpgradeTypeEnum.Firmware ? Resources.Firmware_Text : Resources.FPGA_Text, fileName));
                Logger.WriteLog(LogLevelEnum.Info, buildReturnValue.Error);
            }

            return buildReturnValue;
        }

        /// <summary>
        /// Assign receiver list to the grid.
        /// </summary>
        private void AssignReceiverListToGrid()
        {
            // With no project loaded the grid is left unchanged.
            if (Project != null)
            {
                receiversListVerticalControl1.InitializeControl(Project, ReceiverManager);

                // A new BindingList of ReceiverViewInfo wrappers is built on every call, so the
                // grid always reflects the current project list.
                var receiverInfos = new BindingList<ReceiverViewInfo>(Project.ReceiverList.Select(o => new ReceiverViewInfo(o)).ToList());

                // If ReceiverManager does not implement IFirmwareCheckerService, the cast yields
                // null.
                receiversListVerticalControl1.SetReceiversToShow(receiverInfos, ReceiverManager as IFirmwareCheckerService);
            }
        }

        /// <summary>
        /// InitLanguage resets the caption to the generic text, and the UpgradeType setter then
        /// overwrites it with the FPGA caption.
        /// </summary>
        private void SetToFpgaMode()
        {
            InitLanguage();
            UpgradeType = UpgradeTypeEnum.FPGA;
        }
        #endregion

        #region Methods override
        protected override void SubscribeEvents()
        {
            base.SubscribeEvents();
            if (Project != null)
            {
                // Called when the control becomes visible; UnsubscribeEvents below removes the
                // same handler when it is hidden.
                Project.ReceiverList.ListChanged += Receivers_ListChanged;
            }
        }

        protected override void UnsubscribeEvents()
        {
            base.UnsubscribeEvents();

            if (Project != null)
            {
                Project.ReceiverList.ListChanged -= Receivers_ListChanged;
            }
        }
        #endregion

        #region Event handlers
        private void PictureBox1_MouseUp(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                // A fresh menu is built on each right click, offering only the opposite mode, with
                // the target mode stored in Tag for MenuItem_Click.
                var cm = new ContextMenuStrip();
                var item = UpgradeType == UpgradeTypeEnum.Firmware
                    ? new ToolStripMenuItem("Switch to FPGA mode"){ Tag = UpgradeTypeEnum.FPGA }
                    : new ToolStripMenuItem("Switch to Firmware mode") {Tag = UpgradeTypeEnum.Firmware};
                item.Click += MenuItem_Click;
                cm.Items.Add(item);

                var point = Control.MousePosition;
                cm.Show(point);
            }
        }

        private void MenuItem_Click(object sender, EventArgs e)
        {
            if (sender is ToolStripMenuItem mi)
            {
                if (mi.Tag is UpgradeTypeEnum mode)
                {
                    UpgradeType = mode;
                    // The shown path is cleared because the file filter changed with the mode.
                    labelControlFile.Text = string.Empty;
                }
            }
        }

        private void BinaryUpgradeControl_Load(object sender, EventArgs e)
        {
            AssignReceiverListToGrid();
            // The designer text "<None>" is not an existing path, so the button starts disabled
            // until a real file is chosen.
            simpleButtonUpgrade.Enabled = System.IO.File.Exists(labelControlFile.Text);
        }
        #endregion
        #region Mobile code
        // ReSharper disable once NotAccessedField.Local
        private System.Timers.Timer _timer;

        // ReSharper disable once NotAccessedField.Local
        private int _clicks;

        /// <summary>
        /// Each click restarts a 500 ms timer. Clicks 1–4 each restart it, and a fifth click within
        /// 500 ms of the previous one calls SetToFpgaMode. If 500 ms pass without a click,
        /// _timer_Elapsed resets the count to zero.
        /// </summary>
        private void PictureBox1_Click(object sender, EventArgs e)
        {
            if (_timer == null)
            {
                _timer = new System.Timers.Timer
                {
                    Interval = 500
                };
                _timer.Elapsed += _timer_Elapsed;
            }
            _clicks++;
            _timer.Stop();
            if (_clicks == 5)
            {
                _timer.Stop();
                SetToFpgaMode();
            }
            else
            {
                _timer.Start();
            }
        }
        #endregion

        /// <summary>
        /// Disables both buttons and shows the marquee bar so no second upgrade or file change can
        /// start while one runs.
        /// </summary>
        private async void SimpleButtonUpgrade_Click(object sender, EventArgs e)
        {
            simpleButtonUpgrade.Enabled = false;
            simpleButtonSelectFile.Enabled = false;
            marqueeProgressBarControlUpdateProgress.Visible = true;
            // Keep-alive checks are turned off for the duration of the upgrade and turned back on
            // below, whether it succeeded, failed or threw.
            ReceiverManager.EnableKeepAliveChecks = false;
            var task = PerformUpgradeAsync(Convert.ToString(labelControlFile.Text));
            // If PerformUpgradeAsync throws, its error is shown as a failed upgrade, and keep-alive
            // checks, the progress bar and the buttons are restored as after any upgrade.
            Exception upgradeException = null;
            try
            {
                await task;
            }
            catch (Exception ex)
            {
                upgradeException = ex;
                Logger.WriteLog(LogLevelEnum.Error, $"Error in upgrade:{ex.Message}", ex);
            }
            ReceiverManager.EnableKeepAliveChecks = true;
            marqueeProgressBarControlUpdateProgress.Visible = false;

            // The null check short-circuits, so task.Result is not read when the task threw,
            // because reading Result on a faulted task would throw again.
            if (upgradeException != null || task.Result.IsError)
            {
                MessageBox.Show(upgradeException?.Message ?? task.Result.Error, Resources.FailedUpgrade_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                MessageBox.Show(Resources.M_SuccessfulUpgrade_Reconnect_Text, Resources.UpgradeSuccessful_Text, MessageBoxButtons.OK, MessageBoxIcon.Information);
                // Show new firmware version
                AssignReceiverListToGrid();
            }

            simpleButtonUpgrade.Enabled = true;
            simpleButtonSelectFile.Enabled = true;
        }

        /// <summary>
        /// Raised on a thread-pool thread by System.Timers.Timer. It ends the click window so that
        /// the count in PictureBox1_Click starts again from zero.
        /// </summary>
        private void _timer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            _timer.Stop();
            _clicks = 0;
        }

        /// <summary>
        /// Rebuilds the grid whenever the project's receiver list changes while the control is
        /// visible.
        /// </summary>
        private void Receivers_ListChanged()
        {
            AssignReceiverListToGrid();
        }

        private void SimpleButtonSelectFile_Click(object sender, EventArgs e)
        {
            // The filter comes from FileFilter, so the dialog offers *.elf or *.bin depending on
            // the current mode.
            var dialog = new XtraOpenFileDialog
            {
                Filter = FileFilter
            };

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                labelControlFile.Text = dialog.FileName;
            }

            // The upgrade button is enabled only when the dialog's FileName names an existing
            // file.
            simpleButtonUpgrade.Enabled = System.IO.File.Exists(dialog.FileName);
        }

        private void BinaryUpgradeControl_VisibleChanged(object sender, EventArgs e)
        {
            // Subscribing on show and unsubscribing on hide keeps the list handler attached only
            // while the control is displayed; the grid is refreshed on show to catch changes made
            // while it was hidden.
            if (Visible)
            {
                SubscribeEvents();
                AssignReceiverListToGrid();
            }
            else
            {
                UnsubscribeEvents();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Managed components are released only on an explicit Dispose, not from a finalizer
            // path.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Builds a top-docked panel holding the picture, caption, file label, buttons and marquee
        /// bar, with the receiver list filling the remaining space below it.
        /// </summary>
        private void InitializeComponent()
        {
            components = new Container();
            labelControlCaption = new LabelControl();
            behaviorManager1 = new DevExpress.Utils.Behaviors.BehaviorManager(components);
            labelControlFile = new LabelControl();
            simpleButtonUpgrade = new SimpleButton();
            pictureBox1 = new PictureBox();
            receiversListVerticalControl1 = new ReceiversListVerticalControl();
            panelControlTop = new PanelControl();
            simpleButtonSelectFile = new SimpleButton();
            marqueeProgressBarControlUpdateProgress = new MarqueeProgressBarControl();
            ((ISupportInitialize)behaviorManager1).BeginInit();
            ((ISupportInitialize)pictureBox1).BeginInit();
            ((ISupportInitialize)panelControlTop).BeginInit();
            panelControlTop.SuspendLayout();
            ((ISupportInitialize)marqueeProgressBarControlUpdateProgress.Properties).BeginInit();
            SuspendLayout();
            // 
            // labelControlCaption
            // 
            labelControlCaption.Appearance.Font = new System.Drawing.Font("Tahoma", 15F);
            labelControlCaption.Appearance.Options.UseFont = true;
            labelControlCaption.Location = new System.Drawing.Point(98, 30);
            labelControlCaption.Margin = new Padding(5);
            labelControlCaption.Name = "labelControlCaption";
            labelControlCaption.Size = new System.Drawing.Size(75, 24);
            labelControlCaption.TabIndex = 0;
            labelControlCaption.Text = "Upgrade";
            // 
            // labelControlFile
            // 
            labelControlFile.Location = new System.Drawing.Point(232, 132);
            labelControlFile.Margin = new Padding(5);
            labelControlFile.Name = "labelControlFile";
            labelControlFile.Size = new System.Drawing.Size(72, 23);
            labelControlFile.TabIndex = 1;
            labelControlFile.Text = "<None>";
            // 
            // simpleButtonUpgrade
            // 
            simpleButtonUpgrade.Enabled = false;
            simpleButtonUpgrade.Location = new System.Drawing.Point(8, 184);
            simpleButtonUpgrade.Margin = new Padding(5);
            simpleButtonUpgrade.Name = "simpleButtonUpgrade";
            simpleButtonUpgrade.Size = new System.Drawing.Size(167, 51);
            simpleButtonUpgrade.TabIndex = 5;
            simpleButtonUpgrade.Text = "Upgrade";
            simpleButtonUpgrade.Click += SimpleButtonUpgrade_Click;
            // 
            // pictureBox1
            // 
            pictureBox1.Image = Properties.Resources.update_icon;
            pictureBox1.Location = new System.Drawing.Point(8, 9);
            pictureBox1.Margin = new Padding(5);
            pictureBox1.Name = "pictureBox1";
            pictureBox1.Size = new System.Drawing.Size(48, 48);
            pictureBox1.SizeMode = PictureBoxSizeMode.AutoSize;
            pictureBox1.TabIndex = 6;
            pictureBox1.TabStop = false;
            pictureBox1.Click += PictureBox1_Click;
            // 
            // receiversListVerticalControl1
            // 
            receiversListVerticalControl1.ColumnMode = ReceiversListVerticalControl.ColumnModeEnum.ForBinaryUpdate;
            receiversListVerticalControl1.Dock = DockStyle.Fill;
            receiversListVerticalControl1.Location = new System.Drawing.Point(0, 264);
            receiversListVerticalControl1.Margin = new Padding(13, 16, 13, 16);
            receiversListVerticalControl1.Name = "receiversListVerticalControl1";
            receiversListVerticalControl1.ShowActionColumns = false;
            receiversListVerticalControl1.ShowAdvancedSwitch = false;
            receiversListVerticalControl1.Size = new System.Drawing.Size(903, 258);
            receiversListVerticalControl1.TabIndex = 7;
            // 
            // panelControlTop
            // 
            panelControlTop.Controls.Add(simpleButtonSelectFile);
            panelControlTop.Controls.Add(marqueeProgressBarControlUpdateProgress);
            panelControlTop.Controls.Add(pictureBox1);
            panelControlTop.Controls.Add(labelControlCaption);
            panelControlTop.Controls.Add(labelControlFile);
            panelControlTop.Controls.Add(simpleButtonUpgrade);
            panelControlTop.Dock = DockStyle.Top;
            panelControlTop.Location = new System.Drawing.Point(0, 0);
            panelControlTop.Margin = new Padding(5);
            panelControlTop.Name = "panelControlTop";
            panelControlTop.Size = new System.Drawing.Size(903, 264);
            panelControlTop.TabIndex = 8;
            // 
            // simpleButtonSelectFile
            // 
            simpleButtonSelectFile.ImageOptions.Image = Properties.Resources.open_32x32;
            simpleButtonSelectFile.Location = new System.Drawing.Point(8, 104);
            simpleButtonSelectFile.Margin = new Padding(5);
            simpleButtonSelectFile.Name = "simpleButtonSelectFile";
            simpleButtonSelectFile.Size = new System.Drawing.Size(167, 51);
            simpleButtonSelectFile.TabIndex = 8;
            simpleButtonSelectFile.Text = "Select file";
            simpleButtonSelectFile.Click += SimpleButtonSelectFile_Click;
            // 
            // marqueeProgressBarControlUpdateProgress
            // 
            marqueeProgressBarControlUpdateProgress.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            marqueeProgressBarControlUpdateProgress.EditValue = 0;
            marqueeProgressBarControlUpdateProgress.Location = new System.Drawing.Point(232, 184);
            marqueeProgressBarControlUpdateProgress.Margin = new Padding(5);
            marqueeProgressBarControlUpdateProgress.Name = "marqueeProgressBarControlUpdateProgress";
            marqueeProgressBarControlUpdateProgress.Properties.MarqueeAnimationSpeed = 200;
            marqueeProgressBarControlUpdateProgress.Size = new System.Drawing.Size(663, 51);
            marqueeProgressBarControlUpdateProgress.TabIndex = 7;
            marqueeProgressBarControlUpdateProgress.Visible = false;
            // 
            // BinaryUpgradeControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(receiversListVerticalControl1);
            Controls.Add(panelControlTop);
            Margin = new Padding(8, 9, 8, 9);
            Name = "BinaryUpgradeControl";
            Size = new System.Drawing.Size(903, 522);
            Load += BinaryUpgradeControl_Load;
            VisibleChanged += BinaryUpgradeControl_VisibleChanged;
            ((ISupportInitialize)behaviorManager1).EndInit();
            ((ISupportInitialize)pictureBox1).EndInit();
            ((ISupportInitialize)panelControlTop).EndInit();
            panelControlTop.ResumeLayout(false);
            panelControlTop.PerformLayout();
            ((ISupportInitialize)marqueeProgressBarControlUpdateProgress.Properties).EndInit();
            ResumeLayout(false);
        }
        #endregion
    }
}
