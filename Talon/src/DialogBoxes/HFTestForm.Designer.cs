namespace Talon.DialogBoxes
{
	partial class HFTestForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HFTestForm));
			this.checkEditShowLines = new DevExpress.XtraEditors.CheckEdit();
			this.simpleButtonSaveToFlash = new DevExpress.XtraEditors.SimpleButton();
			this.checkEditAutoUpdate = new DevExpress.XtraEditors.CheckEdit();
			this.simpleButtonTrig = new DevExpress.XtraEditors.SimpleButton();
			this.sidePanelControls = new DevExpress.XtraEditors.SidePanel();
			this.checkBoxLiveData = new System.Windows.Forms.CheckBox();
			this.calibrationControl1 = new CommonControls.CalibrationControl();
			this.zoomControl1 = new CommonControls.ZoomControl();
			this.panelControlPulseControls = new DevExpress.XtraEditors.PanelControl();
			this.checkEditEnableSampleMarker = new DevExpress.XtraEditors.CheckEdit();
			this.checkEditTraceOverlay = new DevExpress.XtraEditors.CheckEdit();
			this.simpleButtonTest = new DevExpress.XtraEditors.SimpleButton();
			this.singleTraceViewControl1 = new CommonControls.SingleTraceViewControl();
			((System.ComponentModel.ISupportInitialize)(this.checkEditShowLines.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEditAutoUpdate.Properties)).BeginInit();
			this.sidePanelControls.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControlPulseControls)).BeginInit();
			this.panelControlPulseControls.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.checkEditEnableSampleMarker.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEditTraceOverlay.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// checkEditShowLines
			// 
			this.checkEditShowLines.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkEditShowLines.Location = new System.Drawing.Point(2, 70);
			this.checkEditShowLines.Margin = new System.Windows.Forms.Padding(5);
			this.checkEditShowLines.Name = "checkEditShowLines";
			this.checkEditShowLines.Properties.Caption = "Show lines";
			this.checkEditShowLines.Size = new System.Drawing.Size(327, 27);
			this.checkEditShowLines.TabIndex = 1;
			this.checkEditShowLines.CheckedChanged += new System.EventHandler(this.CheckEditShowLines_CheckedChanged);
			// 
			// simpleButtonSaveToFlash
			// 
			this.simpleButtonSaveToFlash.Dock = System.Windows.Forms.DockStyle.Top;
			this.simpleButtonSaveToFlash.Location = new System.Drawing.Point(2, 151);
			this.simpleButtonSaveToFlash.Margin = new System.Windows.Forms.Padding(5);
			this.simpleButtonSaveToFlash.Name = "simpleButtonSaveToFlash";
			this.simpleButtonSaveToFlash.Size = new System.Drawing.Size(327, 41);
			this.simpleButtonSaveToFlash.TabIndex = 0;
			this.simpleButtonSaveToFlash.Text = "Save to flash";
			this.simpleButtonSaveToFlash.Click += new System.EventHandler(this.SimpleButtonSaveToFlash_Click);
			// 
			// checkEditAutoUpdate
			// 
			this.checkEditAutoUpdate.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkEditAutoUpdate.Location = new System.Drawing.Point(2, 2);
			this.checkEditAutoUpdate.Margin = new System.Windows.Forms.Padding(5);
			this.checkEditAutoUpdate.Name = "checkEditAutoUpdate";
			this.checkEditAutoUpdate.Properties.Caption = "Auto update";
			this.checkEditAutoUpdate.Size = new System.Drawing.Size(327, 27);
			this.checkEditAutoUpdate.TabIndex = 5;
			this.checkEditAutoUpdate.CheckedChanged += new System.EventHandler(this.CheckEditAutoUpdate_CheckedChanged);
			// 
			// simpleButtonTrig
			// 
			this.simpleButtonTrig.Dock = System.Windows.Forms.DockStyle.Top;
			this.simpleButtonTrig.Location = new System.Drawing.Point(2, 29);
			this.simpleButtonTrig.Margin = new System.Windows.Forms.Padding(5);
			this.simpleButtonTrig.Name = "simpleButtonTrig";
			this.simpleButtonTrig.Size = new System.Drawing.Size(327, 41);
			this.simpleButtonTrig.TabIndex = 0;
			this.simpleButtonTrig.Text = "Trig pulse";
			this.simpleButtonTrig.Click += new System.EventHandler(this.SimpleButtonTrig_Click);
			// 
			// sidePanelControls
			// 
			this.sidePanelControls.AutoScroll = true;
			this.sidePanelControls.Controls.Add(this.checkBoxLiveData);
			this.sidePanelControls.Controls.Add(this.calibrationControl1);
			this.sidePanelControls.Controls.Add(this.zoomControl1);
			this.sidePanelControls.Controls.Add(this.panelControlPulseControls);
			this.sidePanelControls.Controls.Add(this.simpleButtonTest);
			this.sidePanelControls.Dock = System.Windows.Forms.DockStyle.Right;
			this.sidePanelControls.Location = new System.Drawing.Point(623, 0);
			this.sidePanelControls.Margin = new System.Windows.Forms.Padding(5);
			this.sidePanelControls.Name = "sidePanelControls";
			this.sidePanelControls.Size = new System.Drawing.Size(332, 1185);
			this.sidePanelControls.TabIndex = 6;
			this.sidePanelControls.Text = "sidePanel1";
			this.sidePanelControls.Layout += new System.Windows.Forms.LayoutEventHandler(this.SidePanelControls_Layout);
			this.sidePanelControls.Resize += new System.EventHandler(this.XtraScrollableControlSide_Resize);
			// 
			// checkBoxLiveData
			// 
			this.checkBoxLiveData.AutoSize = true;
			this.checkBoxLiveData.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.checkBoxLiveData.Location = new System.Drawing.Point(1, 258);
			this.checkBoxLiveData.Margin = new System.Windows.Forms.Padding(5);
			this.checkBoxLiveData.Name = "checkBoxLiveData";
			this.checkBoxLiveData.Size = new System.Drawing.Size(331, 27);
			this.checkBoxLiveData.TabIndex = 5;
			this.checkBoxLiveData.Text = "Live data mode";
			this.checkBoxLiveData.UseVisualStyleBackColor = true;
			this.checkBoxLiveData.CheckedChanged += new System.EventHandler(this.CheckBoxLiveData_CheckedChanged);
			// 
			// calibrationControl1
			// 
			this.calibrationControl1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
			this.calibrationControl1.DirtyFlag = false;
			this.calibrationControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.calibrationControl1.Location = new System.Drawing.Point(1, 285);
			this.calibrationControl1.Margin = new System.Windows.Forms.Padding(13, 16, 13, 16);
			this.calibrationControl1.Name = "calibrationControl1";
			this.calibrationControl1.Settings = null;
			this.calibrationControl1.Size = new System.Drawing.Size(331, 525);
			this.calibrationControl1.TabIndex = 4;
			this.calibrationControl1.PropertyChanged += new System.Action<QuadaLor.Core.CommandEnum, uint>(this.CalibrationControl1_PropertyChanged);
			this.calibrationControl1.PropertyChangedNewStructure += new System.Action<QuadaLor.Core.CommandGroupEnum, QuadaLor.Core.CommandWithGroupsEnum, uint>(this.CalibrationControl1_PropertyChangedNewStructure);
			this.calibrationControl1.Resize += new System.EventHandler(this.CalibrationControl1_Resize);
			// 
			// zoomControl1
			// 
			this.zoomControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.zoomControl1.Location = new System.Drawing.Point(1, 810);
			this.zoomControl1.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
			this.zoomControl1.Name = "zoomControl1";
			this.zoomControl1.Size = new System.Drawing.Size(331, 149);
			this.zoomControl1.TabIndex = 2;
			this.zoomControl1.ZoomLockedEvent += new System.Action<bool, bool>(this.ZoomControl1_ZoomLockedEvent);
			this.zoomControl1.ResetZoomEvent += new System.Action(this.ZoomControl1_ResetZoomEvent);
			// 
			// panelControlPulseControls
			// 
			this.panelControlPulseControls.Controls.Add(this.simpleButtonSaveToFlash);
			this.panelControlPulseControls.Controls.Add(this.checkEditEnableSampleMarker);
			this.panelControlPulseControls.Controls.Add(this.checkEditTraceOverlay);
			this.panelControlPulseControls.Controls.Add(this.checkEditShowLines);
			this.panelControlPulseControls.Controls.Add(this.simpleButtonTrig);
			this.panelControlPulseControls.Controls.Add(this.checkEditAutoUpdate);
			this.panelControlPulseControls.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelControlPulseControls.Location = new System.Drawing.Point(1, 959);
			this.panelControlPulseControls.Margin = new System.Windows.Forms.Padding(5);
			this.panelControlPulseControls.Name = "panelControlPulseControls";
			this.panelControlPulseControls.Size = new System.Drawing.Size(331, 226);
			this.panelControlPulseControls.TabIndex = 0;
			// 
			// checkEditEnableSampleMarker
			// 
			this.checkEditEnableSampleMarker.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkEditEnableSampleMarker.Location = new System.Drawing.Point(2, 124);
			this.checkEditEnableSampleMarker.Margin = new System.Windows.Forms.Padding(5);
			this.checkEditEnableSampleMarker.Name = "checkEditEnableSampleMarker";
			this.checkEditEnableSampleMarker.Properties.Caption = "Enable sample marker";
			this.checkEditEnableSampleMarker.Size = new System.Drawing.Size(327, 27);
			this.checkEditEnableSampleMarker.TabIndex = 1;
			this.checkEditEnableSampleMarker.CheckedChanged += new System.EventHandler(this.CheckEditEnableSampleMarker_CheckedChanged);
			// 
			// checkEditTraceOverlay
			// 
			this.checkEditTraceOverlay.Dock = System.Windows.Forms.DockStyle.Top;
			this.checkEditTraceOverlay.Location = new System.Drawing.Point(2, 97);
			this.checkEditTraceOverlay.Margin = new System.Windows.Forms.Padding(5);
			this.checkEditTraceOverlay.Name = "checkEditTraceOverlay";
			this.checkEditTraceOverlay.Properties.Caption = "Trace overlay";
			this.checkEditTraceOverlay.Size = new System.Drawing.Size(327, 27);
			this.checkEditTraceOverlay.TabIndex = 1;
			this.checkEditTraceOverlay.CheckedChanged += new System.EventHandler(this.CheckEditTraceOverlay_CheckedChanged);
			// 
			// simpleButtonTest
			// 
			this.simpleButtonTest.Dock = System.Windows.Forms.DockStyle.Top;
			this.simpleButtonTest.Location = new System.Drawing.Point(1, 0);
			this.simpleButtonTest.Margin = new System.Windows.Forms.Padding(5);
			this.simpleButtonTest.Name = "simpleButtonTest";
			this.simpleButtonTest.Size = new System.Drawing.Size(331, 41);
			this.simpleButtonTest.TabIndex = 0;
			this.simpleButtonTest.Text = "Test detect";
			this.simpleButtonTest.Visible = false;
			this.simpleButtonTest.Click += new System.EventHandler(this.SimpleButtonTest_Click);
			// 
			// singleTraceViewControl1
			// 
			this.singleTraceViewControl1.AllowZoom = true;
			this.singleTraceViewControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.singleTraceViewControl1.FirstArrivalSample = ((ushort)(0));
			this.singleTraceViewControl1.FunctionToEnable = CommonControls.SingleTraceViewControl.FunctionEnum.FocusPulse;
			this.singleTraceViewControl1.LiveData = true;
			this.singleTraceViewControl1.Location = new System.Drawing.Point(0, 0);
			this.singleTraceViewControl1.Margin = new System.Windows.Forms.Padding(13, 16, 13, 16);
			this.singleTraceViewControl1.MeasurePeakAutomatically = false;
			this.singleTraceViewControl1.MessageText = null;
			this.singleTraceViewControl1.Name = "singleTraceViewControl1";
			this.singleTraceViewControl1.SamplesToAdjust = 0;
			this.singleTraceViewControl1.SelectedMode = 0;	
			this.singleTraceViewControl1.ShowLinesEachRunInterval = false;
			this.singleTraceViewControl1.ShowReferenceLine = false;
			this.singleTraceViewControl1.ShowTimeZero = false;
			this.singleTraceViewControl1.Size = new System.Drawing.Size(623, 1185);
			this.singleTraceViewControl1.TabIndex = 1;
			this.singleTraceViewControl1.Threshold = 0;
			this.singleTraceViewControl1.TraceNumber = ((uint)(0u));
			this.singleTraceViewControl1.TraceOverlay = false;
			this.singleTraceViewControl1.ZoomLevel = ((System.Drawing.PointF)(resources.GetObject("singleTraceViewControl1.ZoomLevel")));
			this.singleTraceViewControl1.TraceAndSampleSelected += new System.Action<uint, int, bool>(this.SingleTraceViewControl1_TraceAndSampleSelected);
			this.singleTraceViewControl1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.SingleTraceViewControl1_KeyUp);
			// 
			// HFTestForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(955, 1185);
			this.Controls.Add(this.singleTraceViewControl1);
			this.Controls.Add(this.sidePanelControls);
			this.KeyPreview = true;
			this.Margin = new System.Windows.Forms.Padding(5);
			this.Name = "HFTestForm";
			this.Text = "HFTestForm";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HFTestForm_FormClosing);
			this.Load += new System.EventHandler(this.HFTestForm_Load);
			this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.HFTestForm_KeyUp);
			this.Layout += new System.Windows.Forms.LayoutEventHandler(this.HFTestForm_Layout);
			((System.ComponentModel.ISupportInitialize)(this.checkEditShowLines.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEditAutoUpdate.Properties)).EndInit();
			this.sidePanelControls.ResumeLayout(false);
			this.sidePanelControls.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.panelControlPulseControls)).EndInit();
			this.panelControlPulseControls.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.checkEditEnableSampleMarker.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEditTraceOverlay.Properties)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		private DevExpress.XtraEditors.SimpleButton simpleButtonTrig;
		private CommonControls.SingleTraceViewControl singleTraceViewControl1;
		private DevExpress.XtraEditors.CheckEdit checkEditAutoUpdate;
		private DevExpress.XtraEditors.SidePanel sidePanelControls;
		private DevExpress.XtraEditors.PanelControl panelControlPulseControls;
		private CommonControls.ZoomControl zoomControl1;
		private DevExpress.XtraEditors.SimpleButton simpleButtonSaveToFlash;
		private CommonControls.CalibrationControl calibrationControl1;
		private DevExpress.XtraEditors.CheckEdit checkEditShowLines;
		private DevExpress.XtraEditors.SimpleButton simpleButtonTest;
		private DevExpress.XtraEditors.CheckEdit checkEditTraceOverlay;
		private System.Windows.Forms.CheckBox checkBoxLiveData;
		private DevExpress.XtraEditors.CheckEdit checkEditEnableSampleMarker;
	}
}
