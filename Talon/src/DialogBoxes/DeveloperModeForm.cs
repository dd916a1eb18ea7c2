/*
 * Shows a small fixed dialog that loads three developer options from the application's saved
 * settings into a check box, a receiver-mode drop-down and a second check box, and exposes the
 * user's current choices as read-only properties. The constructor must build the controls before
 * filling them, and the drop-down is bound to a list of mode and label pairs whose content depends
 * on whether mixed channels are allowed. Nothing is written back to the settings here; the getters
 * read the controls live.
 */
using DevExpress.XtraEditors;
using QuadaLor.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Talon.Properties;

namespace Talon.DialogBoxes
{
	/// <summary>
	/// Settings are read when the dialog opens; the caller reads the choices back through the
	/// properties after OK.
	/// </summary>
	public class DeveloperModeForm : XtraForm
	{
		private System.ComponentModel.IContainer components;

		private DevExpress.XtraEditors.CheckEdit checkEditDeveloperMode;

		private DevExpress.XtraEditors.SimpleButton simpleButtonOk;

		private DevExpress.XtraEditors.CheckEdit checkEditAllowMeasureWithoutPosition;
		private System.Windows.Forms.ComboBox comboBoxReceiverMode;
		private System.Windows.Forms.Label labelReceiverMode;

		public DeveloperModeForm()
		{
			// Creates the controls; every later line in the constructor uses them, so this call
			// must come first.
			this.InitializeComponent();

			this.checkEditDeveloperMode.Checked = Settings.Default.DeveloperMode;

			var modeList = new List<ReceiverModeInfo>();

			// Mixed is offered only when mixed channels are allowed; Single and Two are always
			// listed, in that order.
			if (Settings.Default.AllowMixedChannels)
			{
				modeList.Add(new ReceiverModeInfo(ReceiverConfigurationModeEnum.OneReceiver, "One receiver"));
				modeList.Add(new ReceiverModeInfo(ReceiverConfigurationModeEnum.Normal, "Normal"));
				modeList.Add(new ReceiverModeInfo(ReceiverConfigurationModeEnum.Mixed, "Mixed antenna types"));
			}
			else
			{
				modeList.Add(new ReceiverModeInfo(ReceiverConfigurationModeEnum.OneReceiver, "One receiver"));
				modeList.Add(new ReceiverModeInfo(ReceiverConfigurationModeEnum.Normal, "Normal"));
			}

			// ValueMember and DisplayMember are set before DataSource so the binding picks up the
			// property names when the list is attached; "Mode" and "Name" must match
			// ReceiverModeInfo's property names.
			this.comboBoxReceiverMode.ValueMember = "Mode";
			this.comboBoxReceiverMode.DisplayMember = "Name";
			this.comboBoxReceiverMode.DataSource = modeList;

			// The setting is cast to the enum so that it compares equal to the Mode values held by
			// the bound items.
			var mode = (ReceiverConfigurationModeEnum)Settings.Default.ReceiverMode;
			// If the saved mode is not in the list, such as Mixed when mixed channels are not
			// allowed, no item matches and the Normal mode is selected instead.
			this.comboBoxReceiverMode.SelectedValue = mode;
			if (this.comboBoxReceiverMode.SelectedValue == null)
			{
				this.comboBoxReceiverMode.SelectedValue = ReceiverConfigurationModeEnum.Normal;
			}

			this.checkEditAllowMeasureWithoutPosition.Checked = Settings.Default.AllowMeasureWithoutPositioning;
		}

		public bool DeveloperMode
		{
			get { return this.checkEditDeveloperMode.Checked; }
		}

		public ReceiverConfigurationModeEnum ReceiverMode
		{
			// Unboxes SelectedValue, so this relies on the constructor having left an item
			// selected; a null value would throw here.
			get { return (ReceiverConfigurationModeEnum)this.comboBoxReceiverMode.SelectedValue; }
		}

		public bool AllowMeasureWithoutPositioning
		{
			get { return this.checkEditAllowMeasureWithoutPosition.Checked; }
		}

		protected override void Dispose(bool disposing)
		{
			// The designer container is released only on an explicit dispose, not when called from
			// a finalizer.
			if (disposing && (components != null))
			{
				components.Dispose();
			}

			base.Dispose(disposing);
		}
		private void InitializeComponent()
		{
			this.checkEditDeveloperMode = new DevExpress.XtraEditors.CheckEdit();
			this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
			this.checkEditAllowMeasureWithoutPosition = new DevExpress.XtraEditors.CheckEdit();
			this.comboBoxReceiverMode = new System.Windows.Forms.ComboBox();
			this.labelReceiverMode = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.checkEditDeveloperMode.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEditAllowMeasureWithoutPosition.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// checkEditDeveloperMode
			// 
			this.checkEditDeveloperMode.Location = new System.Drawing.Point(12, 12);
			this.checkEditDeveloperMode.Name = "checkEditDeveloperMode";
			this.checkEditDeveloperMode.Properties.Caption = "Developer mode";
			this.checkEditDeveloperMode.Size = new System.Drawing.Size(119, 20);
			this.checkEditDeveloperMode.TabIndex = 0;
			// 
			// simpleButtonOk
			// 
			this.simpleButtonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.simpleButtonOk.Location = new System.Drawing.Point(132, 92);
			this.simpleButtonOk.Name = "simpleButtonOk";
			this.simpleButtonOk.Size = new System.Drawing.Size(75, 23);
			this.simpleButtonOk.TabIndex = 1;
			this.simpleButtonOk.Text = "OK";
			// 
			// checkEditAllowMeasureWithoutPosition
			// 
			this.checkEditAllowMeasureWithoutPosition.Location = new System.Drawing.Point(12, 66);
			this.checkEditAllowMeasureWithoutPosition.Name = "checkEditAllowMeasureWithoutPosition";
			this.checkEditAllowMeasureWithoutPosition.Properties.Caption = "Allow measure even if no position";
			this.checkEditAllowMeasureWithoutPosition.Size = new System.Drawing.Size(195, 20);
			this.checkEditAllowMeasureWithoutPosition.TabIndex = 3;
			// 
			// comboBoxReceiverMode
			// 
			this.comboBoxReceiverMode.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.comboBoxReceiverMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxReceiverMode.FormattingEnabled = true;
			this.comboBoxReceiverMode.Location = new System.Drawing.Point(96, 38);
			this.comboBoxReceiverMode.Name = "comboBoxReceiverMode";
			this.comboBoxReceiverMode.Size = new System.Drawing.Size(121, 21);
			this.comboBoxReceiverMode.TabIndex = 4;
			// 
			// labelReceiverMode
			// 
			this.labelReceiverMode.AutoSize = true;
			this.labelReceiverMode.Location = new System.Drawing.Point(12, 41);
			this.labelReceiverMode.Name = "labelReceiverMode";
			this.labelReceiverMode.Size = new System.Drawing.Size(78, 13);
			this.labelReceiverMode.TabIndex = 5;
			this.labelReceiverMode.Text = "Receiver mode";
			// 
			// DeveloperModeForm
			// 
			this.AcceptButton = this.simpleButtonOk;
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(224, 127);
			this.Controls.Add(this.labelReceiverMode);
			this.Controls.Add(this.comboBoxReceiverMode);
			this.Controls.Add(this.checkEditAllowMeasureWithoutPosition);
			this.Controls.Add(this.simpleButtonOk);
			this.Controls.Add(this.checkEditDeveloperMode);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "DeveloperModeForm";
			this.Text = "Developer Mode";
			((System.ComponentModel.ISupportInitialize)(this.checkEditDeveloperMode.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.checkEditAllowMeasureWithoutPosition.Properties)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Pairs a receiver mode with the label shown for it as one drop-down entry.
		/// </summary>
		public class ReceiverModeInfo
		{
			public ReceiverModeInfo(ReceiverConfigurationModeEnum mode, String name)
			{
				this.Mode = mode;
				this.Name = name;
			}

			public ReceiverConfigurationModeEnum Mode { get; set; }
			public string Name { get; set; }
		}
	}
}
