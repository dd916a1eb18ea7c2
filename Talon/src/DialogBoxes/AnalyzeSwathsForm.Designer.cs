namespace Talon.DialogBoxes
{
    partial class AnalyzeSwathsForm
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
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonUseFilterAndClose = new DevExpress.XtraEditors.SimpleButton();
            this.swathPositionsFilterControl1 = new Talon.Controls.SwathPositionFilterControl();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).BeginInit();
            this.panelControlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.simpleButtonCancel);
            this.panelControlButtons.Controls.Add(this.simpleButtonUseFilterAndClose);
            this.panelControlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panelControlButtons.Location = new System.Drawing.Point(0, 262);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new System.Drawing.Size(677, 44);
            this.panelControlButtons.TabIndex = 1;
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.simpleButtonCancel.Location = new System.Drawing.Point(590, 12);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonCancel.TabIndex = 0;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // simpleButtonUseFilterAndClose
            // 
            this.simpleButtonUseFilterAndClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.simpleButtonUseFilterAndClose.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.simpleButtonUseFilterAndClose.Location = new System.Drawing.Point(494, 12);
            this.simpleButtonUseFilterAndClose.Name = "simpleButtonUseFilterAndClose";
            this.simpleButtonUseFilterAndClose.Size = new System.Drawing.Size(75, 23);
            this.simpleButtonUseFilterAndClose.TabIndex = 0;
            this.simpleButtonUseFilterAndClose.Text = "Use filter";
            this.simpleButtonUseFilterAndClose.Click += new System.EventHandler(this.SimpleButtonUseFilterAndClose_Click);
            // 
            // swathPositionsFilterControl1
            // 
            this.swathPositionsFilterControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.swathPositionsFilterControl1.Location = new System.Drawing.Point(0, 0);
            this.swathPositionsFilterControl1.Name = "swathPositionsFilterControl1";
            this.swathPositionsFilterControl1.Size = new System.Drawing.Size(677, 262);
            this.swathPositionsFilterControl1.TabIndex = 2;
            // 
            // backgroundWorker1
            // 
            this.backgroundWorker1.DoWork += new System.ComponentModel.DoWorkEventHandler(this.BackgroundWorker1_DoWork);
            // 
            // AnalyzeSwathsForm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(677, 306);
            this.Controls.Add(this.swathPositionsFilterControl1);
            this.Controls.Add(this.panelControlButtons);
            this.MinimizeBox = false;
            this.Name = "AnalyzeSwathsForm";
            this.Text = "Analyze Swaths";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AnalyzeSwathsForm_FormClosing);
            this.Load += new System.EventHandler(AnalyzeSwathsForm_Load);
            this.ResizeBegin += new System.EventHandler(this.AnalyzeSwathsForm_ResizeBegin);
            this.ResizeEnd += new System.EventHandler(this.AnalyzeSwathsForm_ResizeEnd);
            ((System.ComponentModel.ISupportInitialize)(this.panelControlButtons)).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private Controls.SwathPositionFilterControl swathPositionsFilterControl1;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;
        private DevExpress.XtraEditors.SimpleButton simpleButtonUseFilterAndClose;
        private System.ComponentModel.BackgroundWorker backgroundWorker1;
    }
}
