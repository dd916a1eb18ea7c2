namespace Talon.Controls
{
    partial class ProjectOverview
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlProjectName = new DevExpress.XtraEditors.LabelControl();
            this.labelControlProjectNameValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlSamplesValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlSamples = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTriggerSourceValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTriggerSource = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTriggerIntervalValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlTriggerInterval = new DevExpress.XtraEditors.LabelControl();
            this.labelControlProjectOverviewTitle = new DevExpress.XtraEditors.LabelControl();
            this.labelControlBitModeValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlBitMode = new DevExpress.XtraEditors.LabelControl();
            this.labelControlPositioningSystemValue = new DevExpress.XtraEditors.LabelControl();
            this.labelControlPositioningSystem = new DevExpress.XtraEditors.LabelControl();
            this.panelControl1 = new DevExpress.XtraEditors.PanelControl();            
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).BeginInit();
            this.panelControl1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelControlProjectName
            // 
            this.labelControlProjectName.Location = new System.Drawing.Point(14, 46);
            this.labelControlProjectName.Name = "labelControlProjectName";
            this.labelControlProjectName.Size = new System.Drawing.Size(68, 13);
            this.labelControlProjectName.TabIndex = 0;
            this.labelControlProjectName.Text = "Project Name:";
            // 
            // labelControlProjectNameValue
            // 
            this.labelControlProjectNameValue.Location = new System.Drawing.Point(111, 46);
            this.labelControlProjectNameValue.Name = "labelControlProjectNameValue";
            this.labelControlProjectNameValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlProjectNameValue.TabIndex = 1;
            this.labelControlProjectNameValue.Text = "-";
            // 
            // labelControlSamplesValue
            // 
            this.labelControlSamplesValue.Location = new System.Drawing.Point(111, 65);
            this.labelControlSamplesValue.Name = "labelControlSamplesValue";
            this.labelControlSamplesValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlSamplesValue.TabIndex = 3;
            this.labelControlSamplesValue.Text = "-";
            // 
            // labelControlSamples
            // 
            this.labelControlSamples.Location = new System.Drawing.Point(14, 65);
            this.labelControlSamples.Name = "labelControlSamples";
            this.labelControlSamples.Size = new System.Drawing.Size(43, 13);
            this.labelControlSamples.TabIndex = 2;
            this.labelControlSamples.Text = "Samples:";
            // 
            // labelControlTriggerSourceValue
            // 
            this.labelControlTriggerSourceValue.Location = new System.Drawing.Point(111, 84);
            this.labelControlTriggerSourceValue.Name = "labelControlTriggerSourceValue";
            this.labelControlTriggerSourceValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlTriggerSourceValue.TabIndex = 5;
            this.labelControlTriggerSourceValue.Text = "-";
            // 
            // labelControlTriggerSource
            // 
            this.labelControlTriggerSource.Location = new System.Drawing.Point(14, 84);
            this.labelControlTriggerSource.Name = "labelControlTriggerSource";
            this.labelControlTriggerSource.Size = new System.Drawing.Size(73, 13);
            this.labelControlTriggerSource.TabIndex = 4;
            this.labelControlTriggerSource.Text = "Trigger source:";
            // 
            // labelControlTriggerIntervalValue
            // 
            this.labelControlTriggerIntervalValue.Location = new System.Drawing.Point(111, 104);
            this.labelControlTriggerIntervalValue.Name = "labelControlTriggerIntervalValue";
            this.labelControlTriggerIntervalValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlTriggerIntervalValue.TabIndex = 7;
            this.labelControlTriggerIntervalValue.Text = "-";
            // 
            // labelControlTriggerInterval
            // 
            this.labelControlTriggerInterval.Location = new System.Drawing.Point(14, 104);
            this.labelControlTriggerInterval.Name = "labelControlTriggerInterval";
            this.labelControlTriggerInterval.Size = new System.Drawing.Size(77, 13);
            this.labelControlTriggerInterval.TabIndex = 6;
            this.labelControlTriggerInterval.Text = "Trigger interval:";
            // 
            // labelControlProjectOverviewTitle
            // 
            this.labelControlProjectOverviewTitle.Appearance.FontSizeDelta = 2;
            this.labelControlProjectOverviewTitle.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlProjectOverviewTitle.Appearance.ForeColor = System.Drawing.Color.Green;
            this.labelControlProjectOverviewTitle.Appearance.Options.UseFont = true;
            this.labelControlProjectOverviewTitle.Appearance.Options.UseForeColor = true;
            this.labelControlProjectOverviewTitle.Location = new System.Drawing.Point(14, 15);
            this.labelControlProjectOverviewTitle.Name = "labelControlProjectOverviewTitle";
            this.labelControlProjectOverviewTitle.Size = new System.Drawing.Size(111, 17);
            this.labelControlProjectOverviewTitle.TabIndex = 8;
            this.labelControlProjectOverviewTitle.Text = "Project Settings";
            // 
            // labelControlBitModeValue
            // 
            this.labelControlBitModeValue.Location = new System.Drawing.Point(111, 123);
            this.labelControlBitModeValue.Name = "labelControlBitModeValue";
            this.labelControlBitModeValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlBitModeValue.TabIndex = 10;
            this.labelControlBitModeValue.Text = "-";
            // 
            // labelControlBitMode
            // 
            this.labelControlBitMode.Location = new System.Drawing.Point(14, 123);
            this.labelControlBitMode.Name = "labelControlBitMode";
            this.labelControlBitMode.Size = new System.Drawing.Size(45, 13);
            this.labelControlBitMode.TabIndex = 9;
            this.labelControlBitMode.Text = "Bit mode:";
            // 
            // labelControlPositioningSystemValue
            // 
            this.labelControlPositioningSystemValue.Location = new System.Drawing.Point(111, 142);
            this.labelControlPositioningSystemValue.Name = "labelControlPositioningSystemValue";
            this.labelControlPositioningSystemValue.Size = new System.Drawing.Size(4, 13);
            this.labelControlPositioningSystemValue.TabIndex = 12;
            this.labelControlPositioningSystemValue.Text = "-";
            // 
            // labelControlPositioningSystem
            // 
            this.labelControlPositioningSystem.Location = new System.Drawing.Point(14, 142);
            this.labelControlPositioningSystem.Name = "labelControlPositioningSystem";
            this.labelControlPositioningSystem.Size = new System.Drawing.Size(55, 13);
            this.labelControlPositioningSystem.TabIndex = 11;
            this.labelControlPositioningSystem.Text = "Positioning:";
            // 
            // panelControl1
            // 
            this.panelControl1.Controls.Add(this.labelControlProjectOverviewTitle);            
            this.panelControl1.Controls.Add(this.labelControlPositioningSystemValue);
            this.panelControl1.Controls.Add(this.labelControlProjectName);
            this.panelControl1.Controls.Add(this.labelControlPositioningSystem);
            this.panelControl1.Controls.Add(this.labelControlProjectNameValue);
            this.panelControl1.Controls.Add(this.labelControlBitModeValue);
            this.panelControl1.Controls.Add(this.labelControlSamples);
            this.panelControl1.Controls.Add(this.labelControlBitMode);
            this.panelControl1.Controls.Add(this.labelControlSamplesValue);
            this.panelControl1.Controls.Add(this.labelControlTriggerSource);
            this.panelControl1.Controls.Add(this.labelControlTriggerIntervalValue);
            this.panelControl1.Controls.Add(this.labelControlTriggerSourceValue);
            this.panelControl1.Controls.Add(this.labelControlTriggerInterval);
            this.panelControl1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelControl1.Location = new System.Drawing.Point(0, 0);
            this.panelControl1.Name = "panelControl1";
            this.panelControl1.Size = new System.Drawing.Size(305, 165);
            this.panelControl1.TabIndex = 14;
            // 
            // ProjectOverview
            // 
            this.Appearance.BackColor = System.Drawing.Color.White;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.panelControl1);
            this.Name = "ProjectOverview";
            this.Size = new System.Drawing.Size(305, 259);
            ((System.ComponentModel.ISupportInitialize)(this.panelControl1)).EndInit();
            this.panelControl1.ResumeLayout(false);
            this.panelControl1.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.LabelControl labelControlProjectName;
        private DevExpress.XtraEditors.LabelControl labelControlProjectNameValue;
        private DevExpress.XtraEditors.LabelControl labelControlSamplesValue;
        private DevExpress.XtraEditors.LabelControl labelControlSamples;
        private DevExpress.XtraEditors.LabelControl labelControlTriggerSourceValue;
        private DevExpress.XtraEditors.LabelControl labelControlTriggerSource;
        private DevExpress.XtraEditors.LabelControl labelControlTriggerIntervalValue;
        private DevExpress.XtraEditors.LabelControl labelControlTriggerInterval;
        private DevExpress.XtraEditors.LabelControl labelControlProjectOverviewTitle;
        private DevExpress.XtraEditors.LabelControl labelControlBitModeValue;
        private DevExpress.XtraEditors.LabelControl labelControlBitMode;
        private DevExpress.XtraEditors.LabelControl labelControlPositioningSystemValue;
        private DevExpress.XtraEditors.LabelControl labelControlPositioningSystem;
        private DevExpress.XtraEditors.PanelControl panelControl1;
    }
}
