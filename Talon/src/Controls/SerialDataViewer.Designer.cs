namespace Talon.Controls {
    partial class SerialDataViewer {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            if (disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.tablePanelSerialPortStatus = new DevExpress.Utils.Layout.TablePanel();
            this.listBoxControl1 = new DevExpress.XtraEditors.ListBoxControl();
            this.simpleButtonPauseSerialDataOutput = new DevExpress.XtraEditors.SimpleButton();
            this.labelControlSerialPortStatus = new DevExpress.XtraEditors.LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelSerialPortStatus)).BeginInit();
            this.tablePanelSerialPortStatus.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).BeginInit();
            this.SuspendLayout();
            // 
            // tablePanelSerialPortStatus
            // 
            this.tablePanelSerialPortStatus.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 5F),
            new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 55F)});
            this.tablePanelSerialPortStatus.Controls.Add(this.listBoxControl1);
            this.tablePanelSerialPortStatus.Controls.Add(this.simpleButtonPauseSerialDataOutput);
            this.tablePanelSerialPortStatus.Controls.Add(this.labelControlSerialPortStatus);
            this.tablePanelSerialPortStatus.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tablePanelSerialPortStatus.Location = new System.Drawing.Point(0, 0);
            this.tablePanelSerialPortStatus.Name = "tablePanelSerialPortStatus";
            this.tablePanelSerialPortStatus.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F),
            new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 22F)});
            this.tablePanelSerialPortStatus.Size = new System.Drawing.Size(750, 231);
            this.tablePanelSerialPortStatus.TabIndex = 19;
            // 
            // listBoxControl1
            // 
            this.tablePanelSerialPortStatus.SetColumn(this.listBoxControl1, 0);
            this.tablePanelSerialPortStatus.SetColumnSpan(this.listBoxControl1, 3);
            this.listBoxControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listBoxControl1.Location = new System.Drawing.Point(3, 3);
            this.listBoxControl1.Name = "listBoxControl1";
            this.tablePanelSerialPortStatus.SetRow(this.listBoxControl1, 0);
            this.listBoxControl1.Size = new System.Drawing.Size(744, 203);
            this.listBoxControl1.TabIndex = 7;
            // 
            // simpleButtonPauseSerialDataOutput
            // 
            this.tablePanelSerialPortStatus.SetColumn(this.simpleButtonPauseSerialDataOutput, 0);
            this.simpleButtonPauseSerialDataOutput.ImageOptions.Image = global::Talon.Properties.Resources.pause_16x161;
            this.simpleButtonPauseSerialDataOutput.Location = new System.Drawing.Point(3, 212);
            this.simpleButtonPauseSerialDataOutput.Name = "simpleButtonPauseSerialDataOutput";
            this.simpleButtonPauseSerialDataOutput.PaintStyle = DevExpress.XtraEditors.Controls.PaintStyles.Light;
            this.tablePanelSerialPortStatus.SetRow(this.simpleButtonPauseSerialDataOutput, 1);
            this.simpleButtonPauseSerialDataOutput.Size = new System.Drawing.Size(22, 16);
            this.simpleButtonPauseSerialDataOutput.TabIndex = 6;
            this.simpleButtonPauseSerialDataOutput.Click += new System.EventHandler(this.SimpleButtonPauseSerialDataOutput_Click);
            // 
            // labelControlSerialPortStatus
            // 
            this.tablePanelSerialPortStatus.SetColumn(this.labelControlSerialPortStatus, 1);
            this.tablePanelSerialPortStatus.SetColumnSpan(this.labelControlSerialPortStatus, 2);
            this.labelControlSerialPortStatus.Location = new System.Drawing.Point(31, 213);
            this.labelControlSerialPortStatus.Name = "labelControlSerialPortStatus";
            this.tablePanelSerialPortStatus.SetRow(this.labelControlSerialPortStatus, 1);
            this.labelControlSerialPortStatus.Size = new System.Drawing.Size(14, 13);
            this.labelControlSerialPortStatus.TabIndex = 4;
            this.labelControlSerialPortStatus.Text = "OK";
            // 
            // SerialDataViewer
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.tablePanelSerialPortStatus);
            this.Name = "SerialDataViewer";
            this.Size = new System.Drawing.Size(750, 231);
            this.Load += new System.EventHandler(this.SerialDataViewer_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelSerialPortStatus)).EndInit();
            this.tablePanelSerialPortStatus.ResumeLayout(false);
            this.tablePanelSerialPortStatus.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.listBoxControl1)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.Utils.Layout.TablePanel tablePanelSerialPortStatus;
        private DevExpress.XtraEditors.SimpleButton simpleButtonPauseSerialDataOutput;
        private DevExpress.XtraEditors.LabelControl labelControlSerialPortStatus;
        private DevExpress.XtraEditors.ListBoxControl listBoxControl1;
    }
}
