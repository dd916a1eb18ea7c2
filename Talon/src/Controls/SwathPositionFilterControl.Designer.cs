namespace Talon.Controls
{
    partial class SwathPositionFilterControl
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.sidePanelMain = new DevExpress.XtraEditors.SidePanel();
            this.panelSwathControls = new DevExpress.XtraEditors.XtraScrollableControl();
            this.progressPanel1 = new DevExpress.XtraWaitForm.ProgressPanel();
            this.sidePanel1 = new DevExpress.XtraEditors.SidePanel();
            this.distanceScaleControl1 = new DistanceScaleControl();
            this.checkedListBoxControlGpsFix = new DevExpress.XtraEditors.CheckedListBoxControl();
            this.labelControlGpsFix = new DevExpress.XtraEditors.LabelControl();
            this.panelControlDistanceFilter = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonAdjustGpsCenter = new DevExpress.XtraEditors.SimpleButton();
            this.spinEditFilterDistance = new CommonControls.UpDownNumericEdit();
            this.labelControlMinimumDistance = new DevExpress.XtraEditors.LabelControl();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.sidePanelTop = new DevExpress.XtraEditors.SidePanel();
            this.panelControlTotalStationInfo = new DevExpress.XtraEditors.PanelControl();
            this.labelControlPositionSystemInfo = new DevExpress.XtraEditors.LabelControl();
            this.panelControlTopFilter = new DevExpress.XtraEditors.PanelControl();
            this.toolTipController1 = new DevExpress.Utils.ToolTipController(this.components);
            this.sidePanelMain.SuspendLayout();
            this.panelSwathControls.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControlGpsFix)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDistanceFilter)).BeginInit();
            this.panelControlDistanceFilter.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.spinEditFilterDistance.Properties)).BeginInit();
            this.sidePanelTop.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTotalStationInfo)).BeginInit();
            this.panelControlTotalStationInfo.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTopFilter)).BeginInit();
            this.panelControlTopFilter.SuspendLayout();
            this.SuspendLayout();
            // 
            // sidePanelMain
            // 
            this.sidePanelMain.Controls.Add(this.panelSwathControls);
            this.sidePanelMain.Controls.Add(this.sidePanel1);
            this.sidePanelMain.Controls.Add(this.distanceScaleControl1);
            this.sidePanelMain.Dock = System.Windows.Forms.DockStyle.Fill;
            this.sidePanelMain.Location = new System.Drawing.Point(0, 82);
            this.sidePanelMain.Name = "sidePanelMain";
            this.sidePanelMain.Size = new System.Drawing.Size(639, 446);
            this.sidePanelMain.TabIndex = 0;
            this.sidePanelMain.Text = "sidePanel1";
            // 
            // panelSwathControls
            // 
            this.panelSwathControls.Controls.Add(this.progressPanel1);
            this.panelSwathControls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelSwathControls.Location = new System.Drawing.Point(0, 38);
            this.panelSwathControls.Name = "panelSwathControls";
            this.panelSwathControls.Size = new System.Drawing.Size(639, 408);
            this.panelSwathControls.TabIndex = 8;
            this.panelSwathControls.Scroll += new DevExpress.XtraEditors.XtraScrollEventHandler(this.panelSwathControls_Scroll);
            // 
            // progressPanel1
            // 
            this.progressPanel1.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.progressPanel1.Appearance.Options.UseBackColor = true;
            this.progressPanel1.Caption = "Working";
            this.progressPanel1.ContentAlignment = System.Drawing.ContentAlignment.MiddleCenter;
            this.progressPanel1.Description = " ";
            this.progressPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.progressPanel1.Location = new System.Drawing.Point(0, 0);
            this.progressPanel1.Name = "progressPanel1";
            this.progressPanel1.Size = new System.Drawing.Size(639, 408);
            this.progressPanel1.TabIndex = 6;
            this.progressPanel1.Text = "progressPanel1";
            // 
            // sidePanel1
            // 
            this.sidePanel1.Location = new System.Drawing.Point(431, 100);
            this.sidePanel1.Name = "sidePanel1";
            this.sidePanel1.Size = new System.Drawing.Size(8, 8);
            this.sidePanel1.TabIndex = 7;
            this.sidePanel1.Text = "sidePanel1";
            // 
            // distanceScaleControl1
            // 
            this.distanceScaleControl1.DistanceFrom = 0D;
            this.distanceScaleControl1.DistanceTo = 0D;
            this.distanceScaleControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.distanceScaleControl1.Location = new System.Drawing.Point(0, 0);
            this.distanceScaleControl1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.distanceScaleControl1.Name = "distanceScaleControl1";
            this.distanceScaleControl1.Padding = new System.Windows.Forms.Padding(10, 0, 0, 0);
            this.distanceScaleControl1.Size = new System.Drawing.Size(639, 38);
            this.distanceScaleControl1.TabIndex = 0;
            this.distanceScaleControl1.MouseHover += new System.EventHandler(this.DistanceScaleControl1_MouseHover);
            this.distanceScaleControl1.MouseMove += new System.Windows.Forms.MouseEventHandler(this.DistanceScaleControl1_MouseMove);
            // 
            // checkedListBoxControlGpsFix
            // 
            this.checkedListBoxControlGpsFix.CheckOnClick = true;
            this.checkedListBoxControlGpsFix.Dock = System.Windows.Forms.DockStyle.Fill;
            this.checkedListBoxControlGpsFix.Location = new System.Drawing.Point(2, 25);
            this.checkedListBoxControlGpsFix.MultiColumn = true;
            this.checkedListBoxControlGpsFix.Name = "checkedListBoxControlGpsFix";
            this.checkedListBoxControlGpsFix.Size = new System.Drawing.Size(407, 54);
            this.checkedListBoxControlGpsFix.TabIndex = 1;
            this.checkedListBoxControlGpsFix.ItemCheck += new DevExpress.XtraEditors.Controls.ItemCheckEventHandler(this.CheckedListBoxControlGpsFix_ItemCheck);
            this.checkedListBoxControlGpsFix.DrawItem += new DevExpress.XtraEditors.ListBoxDrawItemEventHandler(this.CheckedListBoxControlGpsFix_DrawItem);
            // 
            // labelControlGpsFix
            // 
            this.labelControlGpsFix.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlGpsFix.Location = new System.Drawing.Point(2, 2);
            this.labelControlGpsFix.Name = "labelControlGpsFix";
            this.labelControlGpsFix.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlGpsFix.Size = new System.Drawing.Size(74, 23);
            this.labelControlGpsFix.TabIndex = 0;
            this.labelControlGpsFix.Text = "GPS fix types";
            // 
            // panelControlDistanceFilter
            // 
            this.panelControlDistanceFilter.Controls.Add(this.simpleButtonAdjustGpsCenter);
            this.panelControlDistanceFilter.Controls.Add(this.spinEditFilterDistance);
            this.panelControlDistanceFilter.Controls.Add(this.labelControlMinimumDistance);
            this.panelControlDistanceFilter.Dock = System.Windows.Forms.DockStyle.Left;
            this.panelControlDistanceFilter.Location = new System.Drawing.Point(0, 0);
            this.panelControlDistanceFilter.Name = "panelControlDistanceFilter";
            this.panelControlDistanceFilter.Size = new System.Drawing.Size(228, 81);
            this.panelControlDistanceFilter.TabIndex = 0;
            // 
            // simpleButtonAdjustGpsCenter
            // 
            this.simpleButtonAdjustGpsCenter.Location = new System.Drawing.Point(5, 52);
            this.simpleButtonAdjustGpsCenter.Name = "simpleButtonAdjustGpsCenter";
            this.simpleButtonAdjustGpsCenter.Size = new System.Drawing.Size(183, 18);
            this.simpleButtonAdjustGpsCenter.TabIndex = 16;
            this.simpleButtonAdjustGpsCenter.Text = "Adjust GPS/Prism center position";
            this.simpleButtonAdjustGpsCenter.Click += new System.EventHandler(this.SimpleButtonAdjustGpsCenter_Click);
            // 
            // spinEditFilterDistance
            // 
            this.spinEditFilterDistance.Location = new System.Drawing.Point(5, 25);
            this.spinEditFilterDistance.Margin = new System.Windows.Forms.Padding(4);
            this.spinEditFilterDistance.MaxValue = new decimal(new int[] { 10, 0, 0, 0 });
            this.spinEditFilterDistance.Name = "spinEditFilterDistance";
            this.spinEditFilterDistance.Properties.Mask.EditMask = "N2";
            this.spinEditFilterDistance.Properties.Mask.UseMaskAsDisplayFormat = true;
            this.spinEditFilterDistance.Properties.MaxValue = new decimal(new int[] { 10, 0, 0, 0 });
            this.spinEditFilterDistance.Size = new System.Drawing.Size(100, 17);
            this.spinEditFilterDistance.TabIndex = 4;
            this.spinEditFilterDistance.TextEditEnabled = true;
            this.spinEditFilterDistance.Value = new decimal(new int[] { 0, 0, 0, 0 });
            this.spinEditFilterDistance.EditValueChanged += new System.EventHandler(this.TextEditMinimumDistance_EditValueChanged);
            // 
            // labelControlMinimumDistance
            // 
            this.labelControlMinimumDistance.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlMinimumDistance.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlMinimumDistance.Location = new System.Drawing.Point(2, 2);
            this.labelControlMinimumDistance.Name = "labelControlMinimumDistance";
            this.labelControlMinimumDistance.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlMinimumDistance.Size = new System.Drawing.Size(224, 23);
            this.labelControlMinimumDistance.TabIndex = 1;
            this.labelControlMinimumDistance.Text = "Minimum distance between points (m):";
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1_DoWork);
            this.backgroundWorker1.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.BackgroundWorker1_RunWorkerCompleted);
            // 
            // sidePanelTop
            // 
            this.sidePanelTop.Controls.Add(this.panelControlTotalStationInfo);
            this.sidePanelTop.Controls.Add(this.panelControlTopFilter);
            this.sidePanelTop.Controls.Add(this.panelControlDistanceFilter);
            this.sidePanelTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.sidePanelTop.Location = new System.Drawing.Point(0, 0);
            this.sidePanelTop.Name = "sidePanelTop";
            this.sidePanelTop.Size = new System.Drawing.Size(639, 82);
            this.sidePanelTop.TabIndex = 7;
            this.sidePanelTop.Text = "sidePanel1";
            // 
            // panelControlTotalStationInfo
            // 
            this.panelControlTotalStationInfo.Controls.Add(this.labelControlPositionSystemInfo);
            this.panelControlTotalStationInfo.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlTotalStationInfo.Location = new System.Drawing.Point(228, 0);
            this.panelControlTotalStationInfo.Name = "panelControlTotalStationInfo";
            this.panelControlTotalStationInfo.Size = new System.Drawing.Size(411, 81);
            this.panelControlTotalStationInfo.TabIndex = 7;
            this.panelControlTotalStationInfo.Visible = false;
            // 
            // labelControlPositionSystemInfo
            // 
            this.labelControlPositionSystemInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlPositionSystemInfo.Location = new System.Drawing.Point(2, 2);
            this.labelControlPositionSystemInfo.Name = "labelControlPositionSystemInfo";
            this.labelControlPositionSystemInfo.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlPositionSystemInfo.Size = new System.Drawing.Size(151, 23);
            this.labelControlPositionSystemInfo.TabIndex = 1;
            this.labelControlPositionSystemInfo.Text = "Total station axis orientation:";
            // 
            // panelControlTopFilter
            // 
            this.panelControlTopFilter.Controls.Add(this.checkedListBoxControlGpsFix);
            this.panelControlTopFilter.Controls.Add(this.labelControlGpsFix);
            this.panelControlTopFilter.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelControlTopFilter.Location = new System.Drawing.Point(228, 0);
            this.panelControlTopFilter.Name = "panelControlTopFilter";
            this.panelControlTopFilter.Size = new System.Drawing.Size(411, 81);
            this.panelControlTopFilter.TabIndex = 1;
            // 
            // SwathPositionFilterControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.sidePanelMain);
            this.Controls.Add(this.sidePanelTop);
            this.Name = "SwathPositionFilterControl";
            this.Size = new System.Drawing.Size(639, 528);
            this.Load += new System.EventHandler(this.FilterControl_Load);
            this.Resize += new System.EventHandler(this.SwathPositionFilterControl_Resize);
            this.sidePanelMain.ResumeLayout(false);
            this.panelSwathControls.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.checkedListBoxControlGpsFix)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlDistanceFilter)).EndInit();
            this.panelControlDistanceFilter.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.spinEditFilterDistance.Properties)).EndInit();
            this.sidePanelTop.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTotalStationInfo)).EndInit();
            this.panelControlTotalStationInfo.ResumeLayout(false);
            this.panelControlTotalStationInfo.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlTopFilter)).EndInit();
            this.panelControlTopFilter.ResumeLayout(false);
            this.panelControlTopFilter.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private DevExpress.XtraEditors.SidePanel sidePanelMain;
        private DevExpress.XtraEditors.LabelControl labelControlGpsFix;
        private DevExpress.XtraEditors.CheckedListBoxControl checkedListBoxControlGpsFix;
        private DevExpress.XtraEditors.PanelControl panelControlDistanceFilter;
        private DevExpress.XtraEditors.LabelControl labelControlMinimumDistance;
        private DistanceScaleControl distanceScaleControl1;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
        private DevExpress.XtraWaitForm.ProgressPanel progressPanel1;
        private DevExpress.XtraEditors.SidePanel sidePanel1;
        private DevExpress.XtraEditors.SidePanel sidePanelTop;
        private DevExpress.XtraEditors.PanelControl panelControlTopFilter;
        private DevExpress.XtraEditors.XtraScrollableControl panelSwathControls;
        private CommonControls.UpDownNumericEdit spinEditFilterDistance;
        private DevExpress.Utils.ToolTipController toolTipController1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonAdjustGpsCenter;
        private DevExpress.XtraEditors.PanelControl panelControlTotalStationInfo;
        private DevExpress.XtraEditors.LabelControl labelControlPositionSystemInfo;
    }
}
