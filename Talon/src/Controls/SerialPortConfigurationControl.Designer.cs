using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO.Ports;
using System.Windows.Forms;
using DevExpress.XtraLayout;
using QuadaLor.Core;

namespace Talon.Controls;

public partial class SerialPortConfigurationControl
{
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private IContainer components = null;

	public event Action<SerialPortSettings> SettingsChanged;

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
		this.lookUpEditParity = new DevExpress.XtraEditors.LookUpEdit();
		this.lookUpEditStopBits = new DevExpress.XtraEditors.LookUpEdit();
		this.lookUpEditDataBits = new DevExpress.XtraEditors.LookUpEdit();
		this.comboBoxEditComPort = new DevExpress.XtraEditors.ComboBoxEdit();
		this.comboBoxEditBaudRate = new DevExpress.XtraEditors.ComboBoxEdit();
		this.labelControldataBits = new DevExpress.XtraEditors.LabelControl();
		this.labelControlCaption = new DevExpress.XtraEditors.LabelControl();
		this.panelControlCaption = new DevExpress.XtraEditors.PanelControl();
		this.simpleButtonRetryConnection = new DevExpress.XtraEditors.SimpleButton();
		this.labelControlMessage = new DevExpress.XtraEditors.LabelControl();
		this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
		this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
		this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
		this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
		this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
		this.tablePanelSettings = new DevExpress.Utils.Layout.TablePanel();
		((System.ComponentModel.ISupportInitialize)this.lookUpEditParity.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.lookUpEditStopBits.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.lookUpEditDataBits.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.comboBoxEditComPort.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)this.comboBoxEditBaudRate.Properties).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).BeginInit();
		this.panelControlCaption.SuspendLayout();
		((System.ComponentModel.ISupportInitialize)(this.tablePanelSettings)).BeginInit();
		this.tablePanelSettings.SuspendLayout();
		this.SuspendLayout();
		// 
		// lookUpEditParity
		// 
		this.tablePanelSettings.SetColumn(this.lookUpEditParity, 1);
		this.lookUpEditParity.Location = new System.Drawing.Point(60, 55);
		this.lookUpEditParity.Name = "lookUpEditParity";
		this.lookUpEditParity.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.lookUpEditParity.Properties.ShowFooter = false;
		this.lookUpEditParity.Properties.ShowHeader = false;
		this.tablePanelSettings.SetRow(this.lookUpEditParity, 2);
		this.lookUpEditParity.Size = new System.Drawing.Size(262, 20);
		this.lookUpEditParity.TabIndex = 11;
		this.lookUpEditParity.EditValueChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// lookUpEditStopBits
		// 
		this.tablePanelSettings.SetColumn(this.lookUpEditStopBits, 3);
		this.lookUpEditStopBits.Location = new System.Drawing.Point(381, 55);
		this.lookUpEditStopBits.Name = "lookUpEditStopBits";
		this.lookUpEditStopBits.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.lookUpEditStopBits.Properties.ShowFooter = false;
		this.lookUpEditStopBits.Properties.ShowHeader = false;
		this.tablePanelSettings.SetRow(this.lookUpEditStopBits, 2);
		this.lookUpEditStopBits.Size = new System.Drawing.Size(262, 20);
		this.lookUpEditStopBits.TabIndex = 12;
		this.lookUpEditStopBits.EditValueChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// lookUpEditDataBits
		// 
		this.tablePanelSettings.SetColumn(this.lookUpEditDataBits, 3);
		this.lookUpEditDataBits.Location = new System.Drawing.Point(381, 29);
		this.lookUpEditDataBits.Name = "lookUpEditDataBits";
		this.lookUpEditDataBits.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.lookUpEditDataBits.Properties.ShowFooter = false;
		this.lookUpEditDataBits.Properties.ShowHeader = false;
		this.tablePanelSettings.SetRow(this.lookUpEditDataBits, 1);
		this.lookUpEditDataBits.Size = new System.Drawing.Size(262, 20);
		this.lookUpEditDataBits.TabIndex = 14;
		this.lookUpEditDataBits.EditValueChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// comboBoxEditComPort
		// 
		this.tablePanelSettings.SetColumn(this.comboBoxEditComPort, 1);
		this.comboBoxEditComPort.EditValue = "COM port:";
		this.comboBoxEditComPort.Location = new System.Drawing.Point(60, 3);
		this.comboBoxEditComPort.Name = "comboBoxEditComPort";
		this.comboBoxEditComPort.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.comboBoxEditComPort.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
		this.tablePanelSettings.SetRow(this.comboBoxEditComPort, 0);
		this.comboBoxEditComPort.Size = new System.Drawing.Size(262, 20);
		this.comboBoxEditComPort.TabIndex = 1;
		this.comboBoxEditComPort.SelectedIndexChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// comboBoxEditBaudRate
		// 
		this.tablePanelSettings.SetColumn(this.comboBoxEditBaudRate, 1);
		this.comboBoxEditBaudRate.Location = new System.Drawing.Point(60, 29);
		this.comboBoxEditBaudRate.Name = "comboBoxEditBaudRate";
		this.comboBoxEditBaudRate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
			new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
		this.comboBoxEditBaudRate.Properties.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
		this.tablePanelSettings.SetRow(this.comboBoxEditBaudRate, 1);
		this.comboBoxEditBaudRate.Size = new System.Drawing.Size(262, 20);
		this.comboBoxEditBaudRate.TabIndex = 4;
		this.comboBoxEditBaudRate.SelectedIndexChanged += new System.EventHandler(this.OnSettingChanged);
		// 
		// labelControldataBits
		// 
		this.labelControldataBits.Location = new System.Drawing.Point(95, 23);
		this.labelControldataBits.Name = "labelControldataBits";
		this.labelControldataBits.Size = new System.Drawing.Size(47, 13);
		this.labelControldataBits.TabIndex = 12;
		this.labelControldataBits.Text = "Data bits:";
		// 
		// labelControlCaption
		// 
		this.labelControlCaption.Dock = System.Windows.Forms.DockStyle.Fill;
		this.labelControlCaption.Location = new System.Drawing.Point(2, 2);
		this.labelControlCaption.Name = "labelControlCaption";
		this.labelControlCaption.Size = new System.Drawing.Size(90, 13);
		this.labelControlCaption.TabIndex = 4;
		this.labelControlCaption.Text = "Serial port settings";
		// 
		// panelControlCaption
		// 
		this.panelControlCaption.Controls.Add(this.simpleButtonRetryConnection);
		this.panelControlCaption.Controls.Add(this.labelControlMessage);
		this.panelControlCaption.Controls.Add(this.labelControlCaption);
		this.panelControlCaption.Dock = System.Windows.Forms.DockStyle.Top;
		this.panelControlCaption.Location = new System.Drawing.Point(0, 0);
		this.panelControlCaption.Name = "panelControlCaption";
		this.panelControlCaption.Size = new System.Drawing.Size(646, 21);
		this.panelControlCaption.TabIndex = 5;
		// 
		// simpleButtonRetryConnection
		// 
		this.simpleButtonRetryConnection.Dock = System.Windows.Forms.DockStyle.Right;
		this.simpleButtonRetryConnection.Location = new System.Drawing.Point(569, 2);
		this.simpleButtonRetryConnection.Name = "simpleButtonRetryConnection";
		this.simpleButtonRetryConnection.Size = new System.Drawing.Size(75, 17);
		this.simpleButtonRetryConnection.TabIndex = 6;
		this.simpleButtonRetryConnection.Text = "Refresh";
		this.simpleButtonRetryConnection.Click += new System.EventHandler(this.SimpleButtonRetryConnection_Click);
		// 
		// labelControlMessage
		// 
		this.labelControlMessage.Appearance.Font = new System.Drawing.Font("Tahoma", 7F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point);
		this.labelControlMessage.Appearance.ForeColor = System.Drawing.Color.Red;
		this.labelControlMessage.Appearance.Options.UseFont = true;
		this.labelControlMessage.Appearance.Options.UseForeColor = true;
		this.labelControlMessage.Location = new System.Drawing.Point(114, 5);
		this.labelControlMessage.Name = "labelControlMessage";
		this.labelControlMessage.Size = new System.Drawing.Size(54, 11);
		this.labelControlMessage.TabIndex = 5;
		this.labelControlMessage.Text = "labelControl1";
		this.labelControlMessage.Visible = false;
		// 
		// labelControl1
		// 
		this.tablePanelSettings.SetColumn(this.labelControl1, 0);
		this.labelControl1.Location = new System.Drawing.Point(3, 6);
		this.labelControl1.Name = "labelControl1";
		this.tablePanelSettings.SetRow(this.labelControl1, 0);
		this.labelControl1.Size = new System.Drawing.Size(48, 13);
		this.labelControl1.TabIndex = 0;
		this.labelControl1.Text = "Com port:";
		// 
		// labelControl2
		// 
		this.tablePanelSettings.SetColumn(this.labelControl2, 0);
		this.labelControl2.Location = new System.Drawing.Point(3, 32);
		this.labelControl2.Name = "labelControl2";
		this.tablePanelSettings.SetRow(this.labelControl2, 1);
		this.labelControl2.Size = new System.Drawing.Size(51, 13);
		this.labelControl2.TabIndex = 2;
		this.labelControl2.Text = "Baud rate:";
		// 
		// labelControl3
		// 
		this.tablePanelSettings.SetColumn(this.labelControl3, 2);
		this.labelControl3.Location = new System.Drawing.Point(328, 32);
		this.labelControl3.Name = "labelControl3";
		this.tablePanelSettings.SetRow(this.labelControl3, 1);
		this.labelControl3.Size = new System.Drawing.Size(47, 13);
		this.labelControl3.TabIndex = 5;
		this.labelControl3.Text = "Data bits:";
		// 
		// labelControl4
		// 
		this.tablePanelSettings.SetColumn(this.labelControl4, 0);
		this.labelControl4.Location = new System.Drawing.Point(3, 58);
		this.labelControl4.Name = "labelControl4";
		this.tablePanelSettings.SetRow(this.labelControl4, 2);
		this.labelControl4.Size = new System.Drawing.Size(32, 13);
		this.labelControl4.TabIndex = 15;
		this.labelControl4.Text = "Parity:";
		// 
		// labelControl5
		// 
		this.tablePanelSettings.SetColumn(this.labelControl5, 2);
		this.labelControl5.Location = new System.Drawing.Point(328, 58);
		this.labelControl5.Name = "labelControl5";
		this.tablePanelSettings.SetRow(this.labelControl5, 2);
		this.labelControl5.Size = new System.Drawing.Size(46, 13);
		this.labelControl5.TabIndex = 16;
		this.labelControl5.Text = "Stop bits:";
		// 
		// tablePanelSettings
		// 
		this.tablePanelSettings.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
			new DevExpress.Utils.Layout.TablePanelColumn { Width = 5F },
			new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
			new DevExpress.Utils.Layout.TablePanelColumn { Width = 5F },
			new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
		this.tablePanelSettings.Controls.Add(this.labelControl1);
		this.tablePanelSettings.Controls.Add(this.lookUpEditStopBits);
		this.tablePanelSettings.Controls.Add(this.labelControl5);
		this.tablePanelSettings.Controls.Add(this.lookUpEditParity);
		this.tablePanelSettings.Controls.Add(this.labelControl4);
		this.tablePanelSettings.Controls.Add(this.lookUpEditDataBits);
		this.tablePanelSettings.Controls.Add(this.labelControl3);
		this.tablePanelSettings.Controls.Add(this.comboBoxEditBaudRate);
		this.tablePanelSettings.Controls.Add(this.labelControl2);
		this.tablePanelSettings.Controls.Add(this.comboBoxEditComPort);
		this.tablePanelSettings.Dock = System.Windows.Forms.DockStyle.Fill;
		this.tablePanelSettings.Location = new System.Drawing.Point(0, 21);
		this.tablePanelSettings.Name = "tablePanelSettings";
		this.tablePanelSettings.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
			new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F),
			new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F),
			new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 26F)});
		this.tablePanelSettings.Size = new System.Drawing.Size(646, 77);
		this.tablePanelSettings.TabIndex = 17;
		// 
		// SerialPortConfigurationControl
		// 
		this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
		this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
		this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
		this.Controls.Add(this.tablePanelSettings);
		this.Controls.Add(this.panelControlCaption);
		this.Name = "SerialPortConfigurationControl";
		this.Size = new System.Drawing.Size(646, 98);
		((System.ComponentModel.ISupportInitialize)this.lookUpEditParity.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)this.lookUpEditStopBits.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)this.lookUpEditDataBits.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)this.comboBoxEditComPort.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)this.comboBoxEditBaudRate.Properties).EndInit();
		((System.ComponentModel.ISupportInitialize)(this.panelControlCaption)).EndInit();
		this.panelControlCaption.ResumeLayout(false);
		this.panelControlCaption.PerformLayout();
		((System.ComponentModel.ISupportInitialize)(this.tablePanelSettings)).EndInit();
		this.tablePanelSettings.ResumeLayout(false);
		this.tablePanelSettings.PerformLayout();
		this.ResumeLayout(false);
	}

	#endregion

	private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditComPort;
	private DevExpress.XtraEditors.ComboBoxEdit comboBoxEditBaudRate;
	private DevExpress.XtraEditors.LookUpEdit lookUpEditParity;
	private DevExpress.XtraEditors.LookUpEdit lookUpEditStopBits;
	private DevExpress.XtraEditors.LookUpEdit lookUpEditDataBits;
	private DevExpress.XtraEditors.LabelControl labelControldataBits;
	private DevExpress.XtraEditors.LabelControl labelControlCaption;
	private DevExpress.XtraEditors.PanelControl panelControlCaption;
	private DevExpress.XtraEditors.LabelControl labelControlMessage;
	private DevExpress.XtraEditors.SimpleButton simpleButtonRetryConnection;
	private DevExpress.Utils.Layout.TablePanel tablePanelSettings;
	private DevExpress.XtraEditors.LabelControl labelControl1;
	private DevExpress.XtraEditors.LabelControl labelControl5;
	private DevExpress.XtraEditors.LabelControl labelControl4;
	private DevExpress.XtraEditors.LabelControl labelControl3;
	private DevExpress.XtraEditors.LabelControl labelControl2;
}
