/*
 * Shows live positioning status in one of two layouts. For GPS projects, a table panel holds two
 * GpsStatusControls: external in row 0 and internal in row 1. For total-station projects, LoadData
 * replaces both with a single TotalStationStatusControl. LoadData(project, manager) must run
 * before the form is shown, because the Load handler reads Project to choose which GPS functions
 * to start. Closing sets both GPS functions back to None and closes every status control. The
 * Pause button switches printing of incoming data off and on in both GPS controls.
 */
using System;
using System.ComponentModel;
using System.IO.Ports;
using System.Windows.Forms;

using DevExpress.XtraEditors;
using DevExpress.LookAndFeel;

using QuadaLor.Core;
using QuadaLor.Language;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Dialog box for displaying current positioning status
    /// </summary>
    public class PositioningStatusForm : XtraForm
    {
        IPositioningSystemService _posStatusManager;
        IProject Project;
        /// <summary>
        /// Created only in total-station mode and null otherwise, which is why the closing handler
        /// closes it with a null-conditional call.
        /// </summary>
        Talon.Controls.TotalStationStatusControl totalStationControl;

        private System.ComponentModel.IContainer components;
        private DevExpress.XtraEditors.SimpleButton simpleButtonClose;
        private DevExpress.XtraEditors.CheckButton checkButtonPause;
        private DevExpress.Utils.Layout.TablePanel tablePanelGpsControls;
        private Talon.Controls.GpsStatusControl gpsStatusControlInternal;
        private Talon.Controls.GpsStatusControl gpsStatusControlExternal;
        private DevExpress.XtraEditors.PanelControl panelControlBottom;
        private DevExpress.XtraEditors.LabelControl labelControlStatusInfo;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="receiverManager"></param>
        public PositioningStatusForm(IReceiverManager receiverManager)
        {
            InitializeComponent();
            InitLanguage();
            Icon = CommonControls.Helper.HostIcon;
            // Only the internal GPS control gets the receiver manager; the external control gets
            // nothing here.
            gpsStatusControlInternal.ReceiverManager = receiverManager;
        }

        /// <summary>
        /// Used for viewing only
        /// </summary>
        public void LoadData()
        {
        }

        /// <summary>
        /// Load data from GpsStatusManager
        /// </summary>
        /// <param name="project"></param>
        /// <param name="posStatusManager"></param>
        public void LoadData(IProject project, IPositioningSystemService posStatusManager)
        {
            _posStatusManager = posStatusManager;
            Project = project;
            if (Project.PositioningSystem == PositioningSystemEnum.TotalStation)
            {
                tablePanelGpsControls.SuspendLayout();
                // Drops the second row so the single total-station control fills the whole panel;
                // the suspend/resume pair applies the row and control changes as one layout pass.
                tablePanelGpsControls.Rows.RemoveAt(1);
                tablePanelGpsControls.Controls.Remove(gpsStatusControlExternal);
                tablePanelGpsControls.Controls.Remove(gpsStatusControlInternal);
                totalStationControl = new Talon.Controls.TotalStationStatusControl(posStatusManager);
                tablePanelGpsControls.Controls.Add(totalStationControl);
                tablePanelGpsControls.SetColumn(totalStationControl, 0);
                tablePanelGpsControls.SetRow(totalStationControl, 0);
                totalStationControl.Dock = DockStyle.Fill;
                tablePanelGpsControls.ResumeLayout();
            }
        }

        /// <summary>
        /// Internationalize
        /// </summary>
        private void InitLanguage()
        {
            Text = Resources.PositionngStatus_Text;
            labelControlStatusInfo.Text = Resources.PositioningStatus_InfoText_Text;
            simpleButtonClose.Text = Resources.Close_text;
            checkButtonPause.Text = Resources.Pause_Text;
        }

        /// <summary>
        /// Making component modifications thread safe
        /// </summary>
        /// <param name="c"></param>
        /// <param name="text"></param>
        private void SetControlText(Control c, string text)
        {
            // Make thread safe if necessary
            if (c.InvokeRequired)
                c.BeginInvoke(new Action(() => { SetControlText(c, text); }));
            else
            {
                // Reached directly on the UI thread, or through the re-entry that BeginInvoke
                // posts when the call comes from another thread; in that case the caller returns
                // before the text is set.
                c.Text = text;
            }
        }

        /// <summary>
        /// Handle load event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PositioningStatusForm_Load(object sender, EventArgs e)
        {
            // The external GPS function is started only for GPS projects, while the internal one
            // on the next line is started in every mode, including total station, where its
            // control has been removed from the panel.
            if(Project.PositioningSystem == PositioningSystemEnum.GPS)
            {
                gpsStatusControlExternal.GpsFunction = Talon.Controls.GpsStatusControl.GpsFunctionEnum.ExternalGps;
            }

            gpsStatusControlInternal.GpsFunction = Talon.Controls.GpsStatusControl.GpsFunctionEnum.InternalGps;
            Screen screen = Screen.FromControl(this);
            if (this.Bottom > screen.WorkingArea.Bottom)
            {
                // Shrinks the form only when it is taller than the space above the working area's
                // bottom edge, e.g. bottom 728 and height 800 gives 728 - 800 = -72, so the height
                // becomes the working area height.
                if (screen.WorkingArea.Bottom - this.Height < 0)
                {
                    this.Height = screen.WorkingArea.Height;
                }
            }
        }

        /// <summary>
        /// Handle close event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PositioningStatusForm_FormClosing(object sender, FormClosingEventArgs e)
        {
                // Stopping both GPS functions before closing the controls ends their data feeds
                // first.
                gpsStatusControlExternal.GpsFunction = Talon.Controls.GpsStatusControl.GpsFunctionEnum.None;
            gpsStatusControlInternal.GpsFunction = Talon.Controls.GpsStatusControl.GpsFunctionEnum.None;
            gpsStatusControlExternal.Close();
            gpsStatusControlInternal.Close();
            totalStationControl?.Close();
        }

        /// <summary>
        /// Handles clicking copy button
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SimpleButtonCopy_Click(object sender, EventArgs e)
        {
        }

        private void CheckButtonPause_CheckedChanged(object sender, EventArgs e)
        {
            // A checked Pause stops both GPS controls printing incoming data; unchecking resumes
            // it.
            gpsStatusControlExternal.PrintIncomingData = !checkButtonPause.Checked;
            gpsStatusControlInternal.PrintIncomingData = !checkButtonPause.Checked;
        }

        private void SimpleButtonClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void PositioningStatusForm_Resize(object sender, EventArgs e)
        {
        }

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
        /// Both GPS controls start with GpsFunction None; the Load handler sets their real
        /// functions.
        /// </summary>
        private void InitializeComponent()
        {
            this.simpleButtonClose = new DevExpress.XtraEditors.SimpleButton();
            this.checkButtonPause = new DevExpress.XtraEditors.CheckButton();
            this.tablePanelGpsControls = new DevExpress.Utils.Layout.TablePanel();
            this.gpsStatusControlInternal = new Talon.Controls.GpsStatusControl();
            this.gpsStatusControlExternal = new Talon.Controls.GpsStatusControl();
            this.panelControlBottom = new DevExpress.XtraEditors.PanelControl();
            this.labelControlStatusInfo = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelGpsControls)).BeginInit();
            this.tablePanelGpsControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).BeginInit();
            this.panelControlBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // simpleButtonClose
            // 
            this.simpleButtonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonClose.Location = new System.Drawing.Point(487, 4);
            this.simpleButtonClose.Name = "simpleButtonClose";
            this.simpleButtonClose.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonClose.TabIndex = 3;
            this.simpleButtonClose.Text = "Close";
            this.simpleButtonClose.Click += new System.EventHandler(this.SimpleButtonClose_Click);
            // 
            // checkButtonPause
            // 
            this.checkButtonPause.Location = new System.Drawing.Point(5, 5);
            this.checkButtonPause.Name = "checkButtonPause";
            this.checkButtonPause.Size = new System.Drawing.Size(75, 23);
            this.checkButtonPause.TabIndex = 11;
            this.checkButtonPause.Text = "Pause";
            this.checkButtonPause.CheckedChanged += new System.EventHandler(this.CheckButtonPause_CheckedChanged);
            // 
            // tablePanelGpsControls
            // 
            this.tablePanelGpsControls.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F)});
            this.tablePanelGpsControls.Controls.Add(this.gpsStatusControlInternal);
            this.tablePanelGpsControls.Controls.Add(this.gpsStatusControlExternal);
            this.tablePanelGpsControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanelGpsControls.Location = new System.Drawing.Point(0, 0);
            this.tablePanelGpsControls.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.tablePanelGpsControls.Name = "tablePanelGpsControls";
            this.tablePanelGpsControls.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F)});
            this.tablePanelGpsControls.Size = new System.Drawing.Size(566, 396);
            this.tablePanelGpsControls.TabIndex = 12;
            // 
            // gpsStatusControlInternal
            // 
            this.tablePanelGpsControls.SetColumn(this.gpsStatusControlInternal, 0);
            this.gpsStatusControlInternal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpsStatusControlInternal.GpsFunction = Talon.Controls.GpsStatusControl.GpsFunctionEnum.None;
            this.gpsStatusControlInternal.Location = new System.Drawing.Point(1, 199);
            this.gpsStatusControlInternal.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.gpsStatusControlInternal.Name = "gpsStatusControlInternal";
            this.tablePanelGpsControls.SetRow(this.gpsStatusControlInternal, 1);
            this.gpsStatusControlInternal.Size = new System.Drawing.Size(564, 196);
            this.gpsStatusControlInternal.TabIndex = 14;
            // 
            // gpsStatusControlExternal
            // 
            this.tablePanelGpsControls.SetColumn(this.gpsStatusControlExternal, 0);
            this.gpsStatusControlExternal.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gpsStatusControlExternal.GpsFunction = Talon.Controls.GpsStatusControl.GpsFunctionEnum.None;
            this.gpsStatusControlExternal.Location = new System.Drawing.Point(1, 1);
            this.gpsStatusControlExternal.Margin = new System.Windows.Forms.Padding(1, 1, 1, 1);
            this.gpsStatusControlExternal.Name = "gpsStatusControlExternal";
            this.tablePanelGpsControls.SetRow(this.gpsStatusControlExternal, 0);
            this.gpsStatusControlExternal.Size = new System.Drawing.Size(564, 196);
            this.gpsStatusControlExternal.TabIndex = 13;
            // 
            // panelControlBottom
            // 
            this.panelControlBottom.Controls.Add(this.labelControlStatusInfo);
            this.panelControlBottom.Controls.Add(this.checkButtonPause);
            this.panelControlBottom.Controls.Add(this.simpleButtonClose);
            this.panelControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlBottom.Location = new System.Drawing.Point(0, 396);
            this.panelControlBottom.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.panelControlBottom.Name = "panelControlBottom";
            this.panelControlBottom.Size = new System.Drawing.Size(566, 32);
            this.panelControlBottom.TabIndex = 14;
            // 
            // labelControlStatusInfo
            // 
            this.labelControlStatusInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.labelControlStatusInfo.Location = new System.Drawing.Point(194, 2);
            this.labelControlStatusInfo.Margin = new System.Windows.Forms.Padding(2, 2, 2, 2);
            this.labelControlStatusInfo.Name = "labelControlStatusInfo";
            this.labelControlStatusInfo.Size = new System.Drawing.Size(280, 31);
            this.labelControlStatusInfo.TabIndex = 12;
            this.labelControlStatusInfo.Text = "Status info: Yellow - warnings exist.\r\nMeasures can be conducted";
            // 
            // PositioningStatusForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.simpleButtonClose;
            this.ClientSize = new System.Drawing.Size(566, 428);
            this.Controls.Add(this.tablePanelGpsControls);
            this.Controls.Add(this.panelControlBottom);
            this.Name = "PositioningStatusForm";
            this.Text = "Positioning Status";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.PositioningStatusForm_FormClosing);
            this.Load += new System.EventHandler(this.PositioningStatusForm_Load);
            this.Resize += new System.EventHandler(this.PositioningStatusForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelGpsControls)).EndInit();
            this.tablePanelGpsControls.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).EndInit();
            this.panelControlBottom.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
