namespace Talon.DialogBoxes
{
    partial class ProcessSettings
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
            this.checkEditTraceFilters = new DevExpress.XtraEditors.CheckEdit();
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.checkEditShowTrace = new DevExpress.XtraEditors.CheckEdit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTraceFilters.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditShowTrace.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkEditTraceFilters
            // 
            this.checkEditTraceFilters.Location = new System.Drawing.Point(12, 40);
            this.checkEditTraceFilters.Name = "checkEditTraceFilters";
            this.checkEditTraceFilters.Properties.Caption = "Apply trace filters";
            this.checkEditTraceFilters.Size = new System.Drawing.Size(116, 18);
            this.checkEditTraceFilters.TabIndex = 0;
            this.checkEditTraceFilters.CheckedChanged += new System.EventHandler(this.CheckEditTraceFilters_CheckedChanged);
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Location = new System.Drawing.Point(12, 12);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Size = new System.Drawing.Size(195, 13);
            this.labelControlTitle.TabIndex = 1;
            this.labelControlTitle.Text = "Set which processes that shall be active:";
            // 
            // checkEditShowTrace
            // 
            this.checkEditShowTrace.Location = new System.Drawing.Point(12, 63);
            this.checkEditShowTrace.Name = "checkEditShowTrace";
            this.checkEditShowTrace.Properties.Caption = "Show trace while collected";
            this.checkEditShowTrace.Size = new System.Drawing.Size(166, 18);
            this.checkEditShowTrace.TabIndex = 0;
            this.checkEditShowTrace.CheckedChanged += new System.EventHandler(this.CheckEditShowTrace_CheckedChanged);
            // 
            // ProcessSettings
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(298, 94);
            this.Controls.Add(this.labelControlTitle);
            this.Controls.Add(this.checkEditShowTrace);
            this.Controls.Add(this.checkEditTraceFilters);
            this.Name = "ProcessSettings";
            this.Text = "Process Settings";
            this.Load += new System.EventHandler(this.ProcessSettings_Load);
            ((System.ComponentModel.ISupportInitialize)(this.checkEditTraceFilters.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.checkEditShowTrace.Properties)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private DevExpress.XtraEditors.CheckEdit checkEditTraceFilters;
        private DevExpress.XtraEditors.LabelControl labelControlTitle;
        private DevExpress.XtraEditors.CheckEdit checkEditShowTrace;
    }
}
