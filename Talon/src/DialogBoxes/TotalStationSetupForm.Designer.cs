namespace Talon.DialogBoxes
{
    partial class TotalStationSetupForm
    {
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
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.xtraScrollableControl1 = new DevExpress.XtraEditors.XtraScrollableControl();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonOK = new DevExpress.XtraEditors.SimpleButton();
            this.panelControlSerialStatus = new DevExpress.XtraEditors.PanelControl();
            this.serialDataViewer1 = new Talon.Controls.SerialDataViewer();
            this.totalStationSetupControl1 = new Talon.Controls.TotalStationSetupControl();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlSerialStatus)).BeginInit();
            this.panelControlSerialStatus.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.xtraScrollableControl1);
            this.panelControlButtons.Controls.Add(this.simpleButtonCancel);
            this.panelControlButtons.Controls.Add(this.simpleButtonOK);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 671);
            this.panelControlButtons.Margin = new System.Windows.Forms.Padding(5);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new System.Drawing.Size(705, 65);
            this.panelControlButtons.TabIndex = 0;
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(560, 16);
            this.simpleButtonCancel.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(125, 41);
            this.simpleButtonCancel.TabIndex = 1;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // simpleButtonOK
            // 
            this.simpleButtonOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonOK.Location = new System.Drawing.Point(425, 16);
            this.simpleButtonOK.Margin = new System.Windows.Forms.Padding(5);
            this.simpleButtonOK.Name = "simpleButtonOK";
            this.simpleButtonOK.Size = new System.Drawing.Size(125, 41);
            this.simpleButtonOK.TabIndex = 0;
            this.simpleButtonOK.Text = "Save and exist";
            this.simpleButtonOK.Click += new System.EventHandler(this.SimpleButtonOK_Click);
            // 
            // panelControlSerialStatus
            // 
            this.panelControlSerialStatus.Controls.Add(this.serialDataViewer1);
            this.panelControlSerialStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlSerialStatus.Location = new System.Drawing.Point(0, 434);
            this.panelControlSerialStatus.Margin = new System.Windows.Forms.Padding(5);
            this.panelControlSerialStatus.Name = "panelControlSerialStatus";
            this.panelControlSerialStatus.Size = new System.Drawing.Size(705, 237);
            this.panelControlSerialStatus.TabIndex = 2;
            // 
            // serialDataViewer1
            // 
            this.serialDataViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.serialDataViewer1.Location = new System.Drawing.Point(2, 2);
            this.serialDataViewer1.Margin = new System.Windows.Forms.Padding(13, 16, 13, 16);
            this.serialDataViewer1.Name = "serialDataViewer1";
            this.serialDataViewer1.Size = new System.Drawing.Size(701, 233);
            this.serialDataViewer1.TabIndex = 0;
            this.serialDataViewer1.UseSkins = true;
            // 
            // totalStationSetupControl1
            // 
            this.totalStationSetupControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.totalStationSetupControl1.Location = new System.Drawing.Point(0, 0);
            this.totalStationSetupControl1.Margin = new System.Windows.Forms.Padding(13, 16, 13, 16);
            this.totalStationSetupControl1.Name = "totalStationSetupControl1";
            this.totalStationSetupControl1.Size = new System.Drawing.Size(705, 434);
            this.totalStationSetupControl1.TabIndex = 1;
            this.totalStationSetupControl1.Load += new System.EventHandler(this.totalStationSetupControl1_Load);
            // 
            // xtraScrollableControl1
            // 
            this.xtraScrollableControl1.Location = new System.Drawing.Point(113, 23);
            this.xtraScrollableControl1.Name = "xtraScrollableControl1";
            this.xtraScrollableControl1.Size = new System.Drawing.Size(75, 23);
            this.xtraScrollableControl1.TabIndex = 2;
            // 
            // TotalStationSetupForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(705, 736);
            this.Controls.Add(this.totalStationSetupControl1);
            this.Controls.Add(this.panelControlSerialStatus);
            this.Controls.Add(this.panelControlButtons);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.SizableToolWindow;
            this.Margin = new System.Windows.Forms.Padding(5);
            this.Name = "TotalStationSetupForm";
            this.Text = "Total Station Setups";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.TotalStationSetupForm_FormClosing);
            this.Load += new System.EventHandler(this.TotalStationSetupForm_Load);
            this.Resize += new System.EventHandler(this.TotalStationSetupForm_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlSerialStatus)).EndInit();
            this.panelControlSerialStatus.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOK;
        private Controls.TotalStationSetupControl totalStationSetupControl1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.PanelControl panelControlSerialStatus;
        private Controls.SerialDataViewer serialDataViewer1;
        private DevExpress.XtraEditors.XtraScrollableControl xtraScrollableControl1;
    }
}
