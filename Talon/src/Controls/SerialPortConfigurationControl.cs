/*
 * Shows a serial port's COM port, baud rate, data bits, parity and stop bits in one editor each,
 * and writes the user's edits into a settings object. The constructor builds the editors and fills
 * their choice lists. LoadData then shows a given settings object, keeps it, and turns on change
 * handling. From then on, each edit is copied into that object and announced through
 * SettingsChanged. DisplayMode hides grid rows and resizes the control to fit the rows that stay
 * visible.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraLayout;
using QuadaLor.Core;

namespace Talon.Controls;

public partial class SerialPortConfigurationControl : XtraUserControl
{
	private class ParityInfo
	{
		public Parity Parity { get; set; }
	}

	/// <summary>
	/// The grid has three rows: COM port in row 0, baud rate and data bits in row 1, parity and
	/// stop bits in row 2. All is the default value.
	/// </summary>
	public enum DisplayModeEnum
	{
		All,
		OnlyBaudRate,
		ComPortAndBaudRate,
	}

	#region properties

	public SerialPortConfigurationControl()
	{
		// Initialize fills the editors that InitializeComponent creates, so it must run second.
		InitializeComponent();

		Initialize();
	}

	private DisplayModeEnum displayMode;

	public DisplayModeEnum DisplayMode
	{
		get { return displayMode; }
		set
		{
			// Assigning the current mode does nothing, so setting All on a new control leaves the
			// layout untouched.
			if (displayMode != value)
			{
				displayMode = value;

				List<int> rowIndexesToRemove = null;
				//Reset pre every row
				for (int i = 0; i < tablePanelSettings.Rows.Count; i++)
				{
					tablePanelSettings.Rows[i].Style = DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize;
				}

				float height = 0;
				switch (displayMode)
				{
					case DisplayModeEnum.All:
						for (int i = 0; i < tablePanelSettings.Rows.Count; i++)
						{
							tablePanelSettings.Rows[i].Visible = true;
						}

						rowIndexesToRemove = new List<int> { 0, 1, 2 };
						height = tablePanelSettings.Rows[0].Height;
						break;

					case DisplayModeEnum.ComPortAndBaudRate:
						tablePanelSettings.Rows[2].Visible = false;

						rowIndexesToRemove = new List<int> { 0, 1, };
						height = tablePanelSettings.Rows[0].Height;
						break;

					case DisplayModeEnum.OnlyBaudRate:
						tablePanelSettings.Rows[1].Visible = false;
						tablePanelSettings.Rows[2].Visible = false;

						rowIndexesToRemove = new List<int> { 1 };
						height = tablePanelSettings.Rows[0].Height;
						break;
				}

				// The row height is multiplied by the number of listed rows, and the caption panel
				// and padding are added. For example, with 26-pixel rows, ComPortAndBaudRate gives
				// 2 × 26 + 21 = 73 pixels, plus the vertical padding.
				height *= rowIndexesToRemove.Count;
				Height = (int)Math.Ceiling(height + panelControlCaption.Height + Padding.Vertical);
			}
		}
	}

	private void RemoveTableRowAt(LayoutControlGroup group, int index)
	{
		if (index >= group.OptionsTableLayoutGroup.RowCount)
		{
			return;
		}

		group.Items.OfType<BaseLayoutItem>().Where(item => item.OptionsTableLayoutItem.RowIndex == index)
			 .ToList()
			 .ForEach(item => item.HideToCustomization());
		group.OptionsTableLayoutGroup.RowDefinitions.RemoveAt(index);
		group.Update();
	}

	public string ComPortMessage
	{
		get { return labelControlMessage.Text; }
		set
		{
			labelControlMessage.Text = value;
			// A null or empty message hides both the label and the Refresh button.
			simpleButtonRetryConnection.Visible = labelControlMessage.Visible = !string.IsNullOrEmpty(value);
		}
	}

	#endregion

	#region public mentord

	public void LoadData(SerialPortSettings comSettings)
	{
		settings = comSettings;
		// A port name that is not in the list leaves no item selected, so the first port is used
		// instead.
		comboBoxEditComPort.SelectedItem = comSettings.ComPortName;
		if (comboBoxEditComPort.SelectedIndex < 0)
		{
			comboBoxEditComPort.SelectedIndex = 0;
		}

		comboBoxEditBaudRate.SelectedItem = comSettings.BaudRate;
		lookUpEditParity.EditValue = comSettings.Parity;
		lookUpEditDataBits.EditValue = comSettings.DataBits;
		lookUpEditStopBits.EditValue = comSettings.StopBits;

		// Handling stays off until the first load finishes, so the assignments above do not write
		// back into the settings or raise SettingsChanged.
		EnableEvents = true;
	}

	public bool SaveData(out string error)
	{
		error = null;

		return string.IsNullOrEmpty(error);
	}

	private bool EnableEvents;
	private SerialPortSettings settings;

	private void Initialize()
	{
		//Com port list
		string[] ports = SerialPort.GetPortNames();

		var collection = comboBoxEditComPort.Properties.Items;
		collection.BeginUpdate();
		try
		{
			foreach (var port in ports)
			{
				collection.Add(port);
			}
		}
		finally
		{
			collection.EndUpdate();
		}

		//Baud rate list
		collection = comboBoxEditBaudRate.Properties.Items;
		collection.BeginUpdate();
		try
		{
			foreach (var rate in Constants.BaudRates)
			{
				collection.Add(rate);
			}
		}
		finally
		{
			collection.EndUpdate();
		}

		//LookUpEdit parity
		Parity[] enumerableParity = (Parity[])Enum.GetValues(typeof(Parity));
		lookUpEditParity.Properties.DisplayMember = "Parity";
		lookUpEditParity.Properties.ValueMember = "Parity";
		// Each list item has one property, whose name is used as both DisplayMember and
		// ValueMember, so EditValue holds the bare enum or int value.
		lookUpEditParity.Properties.DataSource = enumerableParity.Select(o => new { Parity = o }).ToList();

		//LookUpEdit stop bits
		StopBits[] enumerableStopBits = (StopBits[])Enum.GetValues(typeof(StopBits));
		lookUpEditStopBits.Properties.DisplayMember = "StopBits";
		lookUpEditStopBits.Properties.ValueMember = "StopBits";
		lookUpEditStopBits.Properties.DataSource = enumerableStopBits.Select(o => new { StopBits = o }).ToList();

		//Data bit list
		int[] dataBits = new[] { 5, 6, 7, 8, };
		lookUpEditDataBits.Properties.DisplayMember = "DataBits";
		lookUpEditDataBits.Properties.ValueMember = "DataBits";
		lookUpEditDataBits.Properties.DataSource = dataBits.Select(o => new { DataBits = o }).ToList();
	}

	protected override void OnResize(EventArgs e)
	{
		base.OnResize(e);

		// The table is kept as wide as the client area.
		tablePanelSettings.Width = ClientSize.Width;
	}

	#endregion

	#region delegate

	private void OnSettingChanged(object sender, EventArgs e)
	{
		// Only the setting that matches the sender is updated; the event is then raised with the
		// whole settings object.
		if (EnableEvents)
		{
			// ReSharper disable once MergeConditionalExpression
			if (sender == comboBoxEditComPort)
			{
				settings.ComPortName = (string)comboBoxEditComPort.EditValue;
			}
			else if (sender == lookUpEditParity)
			{
				settings.Parity = (SerialPortSettings.ParityEnum)lookUpEditParity.EditValue;
			}
			else if (sender == lookUpEditStopBits)
			{
				settings.StopBits = (SerialPortSettings.StopBitsEnum)lookUpEditStopBits.EditValue;
			}
			else if (sender == lookUpEditDataBits)
			{
				settings.DataBits = (int)lookUpEditDataBits.EditValue;
			}
			else if (sender == comboBoxEditBaudRate)
			{
				settings.BaudRate = (int)comboBoxEditBaudRate.EditValue;
			}

			SettingsChanged?.Invoke(settings);
		}
	}

	private void SimpleButtonRetryConnection_Click(object sender, EventArgs e)
	{
		// A null sender matches no branch, so the stored settings are announced again unchanged.
		OnSettingChanged(null, null);
	}
	#endregion
}
