using DevExpress.Utils.Layout;
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace Talon.Controls
{
    partial class MeasureControls
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        IContainer components = null;

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureControls));
            this.simpleButtonClose = new CommonControls.UltraflatButton();
            this.tablePanel1 = new DevExpress.Utils.Layout.TablePanel();
            this.checkButtonContinuousMeasure = new DevExpress.XtraEditors.CheckButton();
            this.swathListButton1 = new Talon.Controls.SwathListButtonControl();
            this.totalStationSetupButtonControl1 = new Talon.Controls.TotalStationSetupButtonControl();
            this.surfaceFeatureControl1 = new Talon.Controls.SurfaceFeatureControl();
            this.startStopMeasureButton1 = new Talon.Controls.StartStopMeasureButton();
            this.simpleButtonSwitchView = new CommonControls.UltraflatButton();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).BeginInit();
            this.tablePanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // simpleButtonClose
            // 
            this.tablePanel1.SetColumn(this.simpleButtonClose, 0);
            this.simpleButtonClose.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonClose.ImageOptions.Image = global::Talon.Properties.Resources.cancel_32x322;
            this.simpleButtonClose.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.BottomCenter;
            this.simpleButtonClose.Location = new System.Drawing.Point(3, 302);
            this.simpleButtonClose.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.simpleButtonClose.Name = "simpleButtonClose";
            this.simpleButtonClose.Padding = new System.Windows.Forms.Padding(3);
            this.tablePanel1.SetRow(this.simpleButtonClose, 7);
            this.simpleButtonClose.Size = new System.Drawing.Size(182, 46);
            this.simpleButtonClose.TabIndex = 1;
            this.simpleButtonClose.Text = "Close Project";
            this.simpleButtonClose.Click += new System.EventHandler(this.SimpleButtonClose_Click);
            // 
            // tablePanel1
            // 
            this.tablePanel1.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 55F)});
            this.tablePanel1.Controls.Add(this.checkButtonContinuousMeasure);
            this.tablePanel1.Controls.Add(this.swathListButton1);
            this.tablePanel1.Controls.Add(this.totalStationSetupButtonControl1);
            this.tablePanel1.Controls.Add(this.surfaceFeatureControl1);
            this.tablePanel1.Controls.Add(this.startStopMeasureButton1);
            this.tablePanel1.Controls.Add(this.simpleButtonClose);
            this.tablePanel1.Controls.Add(this.simpleButtonSwitchView);
            this.tablePanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanel1.Location = new System.Drawing.Point(0, 0);
            this.tablePanel1.Name = "tablePanel1";
            this.tablePanel1.Padding = new System.Windows.Forms.Padding(3);
            this.tablePanel1.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 5F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F, false),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 1F)});
            this.tablePanel1.Size = new System.Drawing.Size(188, 351);
            this.tablePanel1.TabIndex = 3;
            // 
            // checkButtonContinuousMeasure
            // 
            this.checkButtonContinuousMeasure.AppearancePressed.BackColor = System.Drawing.Color.Yellow;
            this.checkButtonContinuousMeasure.AppearancePressed.Options.UseBackColor = true;
            this.tablePanel1.SetColumn(this.checkButtonContinuousMeasure, 0);
            this.checkButtonContinuousMeasure.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkButtonContinuousMeasure.ImageOptions.Image = global::Talon.Properties.Resources.reset2_32x32;
            this.checkButtonContinuousMeasure.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.BottomCenter;
            this.checkButtonContinuousMeasure.Location = new System.Drawing.Point(3, 210);
            this.checkButtonContinuousMeasure.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.checkButtonContinuousMeasure.Name = "checkButtonContinuousMeasure";
            this.tablePanel1.SetRow(this.checkButtonContinuousMeasure, 5);
            this.checkButtonContinuousMeasure.Size = new System.Drawing.Size(182, 43);
            this.checkButtonContinuousMeasure.TabIndex = 8;
            this.checkButtonContinuousMeasure.Text = "Auto restart";
            this.checkButtonContinuousMeasure.CheckedChanged += new System.EventHandler(this.CheckButtonContinuousMeasure_CheckedChanged);
            // 
            // swathListButton1
            // 
            this.tablePanel1.SetColumn(this.swathListButton1, 0);
            this.swathListButton1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.swathListButton1.Location = new System.Drawing.Point(3, 256);
            this.swathListButton1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.swathListButton1.Name = "swathListButton1";
            this.tablePanel1.SetRow(this.swathListButton1, 6);
            this.swathListButton1.Size = new System.Drawing.Size(182, 43);
            this.swathListButton1.SuperTip = null;
            this.swathListButton1.TabIndex = 7;
            this.swathListButton1.Clicked += new System.EventHandler(this.SwathListButton1_Click);
            // 
            // totalStationSetupButtonControl1
            // 
            this.tablePanel1.SetColumn(this.totalStationSetupButtonControl1, 0);
            this.totalStationSetupButtonControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.totalStationSetupButtonControl1.Location = new System.Drawing.Point(3, 164);
            this.totalStationSetupButtonControl1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.totalStationSetupButtonControl1.Name = "totalStationSetupButtonControl1";
            this.tablePanel1.SetRow(this.totalStationSetupButtonControl1, 4);
            this.totalStationSetupButtonControl1.Size = new System.Drawing.Size(182, 43);
            this.totalStationSetupButtonControl1.SuperTip = null;
            this.totalStationSetupButtonControl1.TabIndex = 6;
            this.totalStationSetupButtonControl1.Clicked += new System.EventHandler(this.SimpleButtonTotalStation_Click);
            // 
            // surfaceFeatureControl1
            // 
            this.tablePanel1.SetColumn(this.surfaceFeatureControl1, 0);
            this.surfaceFeatureControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.surfaceFeatureControl1.Location = new System.Drawing.Point(3, 72);
            this.surfaceFeatureControl1.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.surfaceFeatureControl1.Name = "surfaceFeatureControl1";
            this.tablePanel1.SetRow(this.surfaceFeatureControl1, 2);
            this.surfaceFeatureControl1.Size = new System.Drawing.Size(182, 43);
            this.surfaceFeatureControl1.SuperTip = null;
            this.surfaceFeatureControl1.TabIndex = 5;
            this.surfaceFeatureControl1.Clicked += new System.EventHandler<bool>(this.MarkerControl1_Clicked);
            this.surfaceFeatureControl1.ErrorRaised += new System.EventHandler<string>(this.SurfaceFeatureControl1_ErrorRaised);
            // 
            // startStopMeasureButton1
            // 
            this.startStopMeasureButton1.Appearance.Font = new System.Drawing.Font("Tahoma", 8.635818F);
            this.startStopMeasureButton1.Appearance.Options.UseFont = true;
            this.tablePanel1.SetColumn(this.startStopMeasureButton1, 0);
            this.startStopMeasureButton1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.startStopMeasureButton1.ImageOptions.Image = ((System.Drawing.Image)(resources.GetObject("startStopMeasureButton1.ImageOptions.Image")));
            this.startStopMeasureButton1.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.BottomCenter;
            this.startStopMeasureButton1.Location = new System.Drawing.Point(3, 3);
            this.startStopMeasureButton1.Margin = new System.Windows.Forms.Padding(0);
            this.startStopMeasureButton1.Name = "startStopMeasureButton1";
            this.startStopMeasureButton1.Padding = new System.Windows.Forms.Padding(3);
            this.tablePanel1.SetRow(this.startStopMeasureButton1, 0);
            this.startStopMeasureButton1.Size = new System.Drawing.Size(182, 46);
            this.startStopMeasureButton1.TabIndex = 0;
            // 
            // simpleButtonSwitchView
            // 
            this.tablePanel1.SetColumn(this.simpleButtonSwitchView, 0);
            this.simpleButtonSwitchView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.simpleButtonSwitchView.Enabled = false;
            this.simpleButtonSwitchView.ImageOptions.Image = global::Talon.Properties.Resources.arrangegroups_32x32;
            this.simpleButtonSwitchView.ImageOptions.ImageToTextAlignment = DevExpress.XtraEditors.ImageAlignToText.BottomCenter;
            this.simpleButtonSwitchView.Location = new System.Drawing.Point(3, 118);
            this.simpleButtonSwitchView.Margin = new System.Windows.Forms.Padding(0, 3, 0, 0);
            this.simpleButtonSwitchView.Name = "simpleButtonSwitchView";
            this.tablePanel1.SetRow(this.simpleButtonSwitchView, 3);
            this.simpleButtonSwitchView.Size = new System.Drawing.Size(182, 43);
            this.simpleButtonSwitchView.TabIndex = 2;
            this.simpleButtonSwitchView.Text = "Switch view (F3)";
            this.simpleButtonSwitchView.Click += new System.EventHandler(this.SimpleButtonSwitchView_Click);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // MeasureControls
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tablePanel1);
            this.Name = "MeasureControls";
            this.Size = new System.Drawing.Size(188, 351);
            this.Load += new System.EventHandler(this.MeasureControls_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanel1)).EndInit();
            this.tablePanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        private CommonControls.UltraflatButton simpleButtonClose;
        private CommonControls.UltraflatButton simpleButtonSwitchView;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private TablePanel tablePanel1;
        private SurfaceFeatureControl surfaceFeatureControl1;
        private TotalStationSetupButtonControl totalStationSetupButtonControl1;
        private SwathListButtonControl swathListButton1;
        private DevExpress.XtraEditors.CheckButton checkButtonContinuousMeasure;
        private ImageList imageList1;
        private StartStopMeasureButton startStopMeasureButton1;
    }
}
