namespace Talon.DialogBoxes {

	partial class ReceiverListForm {

		private System.ComponentModel.IContainer components = null;

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent() {
			this.panelControlBottom = new DevExpress.XtraEditors.PanelControl();
			this.simpleButtonHelpResolveError = new DevExpress.XtraEditors.SimpleButton();
			this.simpleButtonClose = new DevExpress.XtraEditors.SimpleButton();
			this.receiversListVerticalControl1 = new CommonControls.ReceiversListVerticalControl();
			((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).BeginInit();
			this.panelControlBottom.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelControlBottom
			// 
			this.panelControlBottom.Controls.Add(this.simpleButtonHelpResolveError);
			this.panelControlBottom.Controls.Add(this.simpleButtonClose);
			this.panelControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.panelControlBottom.Location = new System.Drawing.Point(0, 489);
			this.panelControlBottom.Name = "panelControlBottom";
			this.panelControlBottom.Size = new System.Drawing.Size(1103, 70);
			this.panelControlBottom.TabIndex = 0;
			// 
			// simpleButtonHelpResolveError
			// 
			this.simpleButtonHelpResolveError.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this.simpleButtonHelpResolveError.ImageOptions.Image = Talon.Properties.Resources.question_32x32;
			this.simpleButtonHelpResolveError.Location = new System.Drawing.Point(12, 12);
			this.simpleButtonHelpResolveError.Name = "simpleButtonHelpResolveError";
			this.simpleButtonHelpResolveError.Size = new System.Drawing.Size(277, 53);
			this.simpleButtonHelpResolveError.TabIndex = 0;
			this.simpleButtonHelpResolveError.Text = "Help me resolve the error";
			this.simpleButtonHelpResolveError.Visible = false;
			this.simpleButtonHelpResolveError.Click += new System.EventHandler(this.simpleButtonHelpResolveError_Click);
			// 
			// simpleButtonClose
			// 
			this.simpleButtonClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.simpleButtonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.simpleButtonClose.ImageOptions.Image = Talon.Properties.Resources.close_32x321;
			this.simpleButtonClose.Location = new System.Drawing.Point(958, 12);
			this.simpleButtonClose.Name = "simpleButtonClose";
			this.simpleButtonClose.Size = new System.Drawing.Size(140, 53);
			this.simpleButtonClose.TabIndex = 0;
			this.simpleButtonClose.Text = "Close";
			this.simpleButtonClose.Click += new System.EventHandler(this.SimpleButtonClose_Click);
			// 
			// receiversListVerticalControl1
			// 
			this.receiversListVerticalControl1.ColumnMode = CommonControls.ReceiversListVerticalControl.ColumnModeEnum.FromDataSource;
			this.receiversListVerticalControl1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.receiversListVerticalControl1.Location = new System.Drawing.Point(0, 0);
			this.receiversListVerticalControl1.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
			this.receiversListVerticalControl1.Name = "receiversListVerticalControl1";
			this.receiversListVerticalControl1.ShowActionColumns = true;
			this.receiversListVerticalControl1.ShowAdvancedSwitch = true;
			this.receiversListVerticalControl1.Size = new System.Drawing.Size(1103, 489);
			this.receiversListVerticalControl1.TabIndex = 1;
			// 
			// ReceiverListForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.simpleButtonClose;
			this.ClientSize = new System.Drawing.Size(1103, 559);
			this.Controls.Add(this.receiversListVerticalControl1);
			this.Controls.Add(this.panelControlBottom);
			this.Name = "ReceiverListForm";
			this.Text = "Receiver List";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ReceiverListForm_FormClosing_1);
			this.Load += new System.EventHandler(this.ReceiverListForm_Load);
			this.ResizeEnd += new System.EventHandler(this.ReceiverListForm_ResizeEnd);
			this.Resize += new System.EventHandler(this.ReceiverListForm_Resize);
			((System.ComponentModel.ISupportInitialize)(this.panelControlBottom)).EndInit();
			this.panelControlBottom.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		private DevExpress.XtraEditors.PanelControl panelControlBottom;
		private DevExpress.XtraEditors.SimpleButton simpleButtonClose;
		private CommonControls.ReceiversListVerticalControl receiversListVerticalControl1;
		private DevExpress.XtraEditors.SimpleButton simpleButtonHelpResolveError;
	}

}
