/*
 * Shows one setting as a title label above a drop-down lookup editor, with the setting type fixed
 * when the control is built. The LoadData overloads and the Load handler fill the list and pick
 * the current value from the project, the channel configuration or the shared serial-port
 * settings. After that, each change the user makes is turned into a uint, written back to the same
 * source and raised through NewValueSelected. The loadComplete flag keeps selections that the code
 * itself makes before loading ends from being written back.
 */
using QuadaLor.Core;
using QuadaLor.Language;
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RaptorData;

namespace Talon.Controls
{
    public partial class SettingWithComboBoxControl : DevExpress.XtraEditors.XtraUserControl, ISettingComponent
    {
        /// <summary>
        /// Raised after each accepted change, with the new value passed as a boxed uint. It is
        /// raised for every setting type, including the ones that write nothing back.
        /// </summary>
        public EventHandler<object> NewValueSelected;
        /// <summary>
        /// Set only by the channel-configuration overload of LoadData. Antenna changes write
        /// ReceiverId here, so that overload must run before the user can pick an antenna.
        /// </summary>
        ChannelConfigurationForArray ChannelConfig;
        /// <summary>
        /// While this is false, the change handler ignores edits. RefreshData's COM port branch
        /// also lowers it for a moment when it clears the selection.
        /// </summary>
        bool loadComplete = false;
        /// <summary>
        /// Comes from the constructor or from LoadData(IProject). The antenna-type and
        /// connection-method branches read it, and connection-method changes write to it.
        /// </summary>
        IProject Project;
        public enum SettingTypeEnum
        {
            ForDesign,
            AntennaType,
            BaudRate,
            ComPort,
            ConnectionMethod,
            DataBits,
            InlineParalell,
            Parity,
            StopBits
        }

        /// <summary>
        /// Fixed at construction. It chooses the branch in LoadData, RefreshData and the change
        /// handler.
        /// </summary>
        readonly SettingTypeEnum SettingType = SettingTypeEnum.ForDesign;

        /// <summary>
        /// The project defaults to null. Any type that reads Project needs a project from here or
        /// from LoadData before the first refresh.
        /// </summary>
        public SettingWithComboBoxControl(ProjectInfo project = null, SettingTypeEnum type = SettingTypeEnum.ForDesign)
        {
            InitializeComponent();
            Project = project;
            SettingType = type;
        }

        #region ISettingComponent Members

        public void CleanUp()
        {

        }

        public void InvalidateControl()
        {
        }

        /// <summary>
        /// RefreshData runs before loadComplete is set, so the values it selects are not written
        /// back to the settings.
        /// </summary>
        public void LoadData(IProject project)
        {
            Project = project;
            RefreshData();
            loadComplete = true;
        }

        /// <summary>
        /// Only the antenna-type and array-placement types build their lists here. Because
        /// loadComplete is set before RefreshData, the antenna selection made there fires the
        /// change handler, which writes ReceiverId and raises NewValueSelected.
        /// </summary>
        public void LoadData(ChannelConfigurationForArray channelConfig)
        {
            ChannelConfig = channelConfig;

            switch (SettingType)
            {
                case SettingTypeEnum.AntennaType:
                    labelControlTitle.Text = Resources.AntennaType_Text;
                    List<TypeInfo> antennaTypes = new List<TypeInfo>() { new TypeInfo(0, "<None>") };
                    foreach (var item in CoreService.GetDefaultsForAllReceiverTypes())
                    {
                        // With no receivers in the project, every receiver type is listed.
                        // Otherwise only the entries whose key equals the first receiver's
                        // AntennaID are listed, after the "<None>" entry with ID 0.
                        if (Project.ReceiverList.Count == 0 || Project.ReceiverList[0].AntennaID == item.Key)
                        {
                            antennaTypes.Add(new TypeInfo(item.Key, item.Value.ReceiverTypeName));
                        }
                    }

                    this.lookUpEdit1.Properties.DataSource = antennaTypes;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";
                    break;
                case SettingTypeEnum.InlineParalell:
                    labelControlTitle.Text = Resources.ArrayPlacement_Text;
                    List<TypeInfo> arrayPlacementOptions = new List<TypeInfo>()
                    {
                        new TypeInfo(0, Resources.Inline_Text),
                        new TypeInfo(1, Resources.Parallel_Text),
                        new TypeInfo(2, Resources.ManualChannelPositioning_Text)
                    };

                    this.lookUpEdit1.Properties.DataSource = arrayPlacementOptions;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";
                    break;
            }
            loadComplete = true;
            RefreshData();
        }

        public void RefreshData()
        {
            switch (SettingType)
            {
                case SettingTypeEnum.AntennaType:

                    uint antennaType = 45;
                    // A CurrentReceiverId of 0 falls back to 45. The value is matched against the
                    // TypeInfo IDs built in LoadData.
                    antennaType = Project.CurrentReceiverId == 0 ? 45 : Project.CurrentReceiverId;
                    this.lookUpEdit1.EditValue = antennaType;

                    break;
                case SettingTypeEnum.BaudRate:

                    labelControlTitle.Text = Resources.BaudRate_Text;

                    // Each rate becomes its own ID and name, so 9600 gives ID 9600 shown as
                    // "9600". That lets the saved rate be used as the edit value directly.
                    var baudrate = Constants.BaudRates.Select(o => new TypeInfo((uint)o, o.ToString())).ToList();

                    this.lookUpEdit1.Properties.DataSource = baudrate;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";
                    this.lookUpEdit1.EditValue = CoreService.SerialPortSettingsForExternalAppliance.BaudRate;

                    break;
                case SettingTypeEnum.ComPort:

                    labelControlTitle.Text = Resources.ComPort_Text;

                    // IDs are positions in the port list, not port numbers. With ports COM3 and
                    // COM7, COM3 gets ID 0 and COM7 gets ID 1. This is why the saved port name has
                    // to be looked up to find the index.
                    var ports = SerialPort.GetPortNames().Select((o, i) => new TypeInfo((uint)i, o)).ToList();

                    this.lookUpEdit1.Properties.DataSource = ports;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";

                    var comPortIndex = ports.FindIndex(t => t.Name == CoreService.SerialPortSettingsForExternalAppliance.ComPortName);
                    if (comPortIndex < 0)
                    {
                        // Show no selection without writing anything back to the saved setting.
                        var wasLoaded = loadComplete;
                        loadComplete = false;
                        this.lookUpEdit1.EditValue = null;
                        // The earlier flag is restored rather than set to true, so a control that
                        // has not finished loading still ignores changes.
                        loadComplete = wasLoaded;
                    }
                    else
                    {
                        this.lookUpEdit1.EditValue = comPortIndex;
                    }
                    break;
                case SettingTypeEnum.ConnectionMethod:

                    labelControlTitle.Text = Resources.ConnectionMethod_Text;

                    var conMethods = new List<TypeInfo>()
                    {
                        new TypeInfo(0, Resources.ThroughMasterReceiver_Text),
                        new TypeInfo(1, Resources.ThroughPcComPort_Text),
                    };

                    this.lookUpEdit1.Properties.DataSource = conMethods;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";
                    // The enum's integer value is matched against the list IDs 0 and 1.
                    this.lookUpEdit1.EditValue = (int)Project.GpsConnectionMethod;

                    break;
                case SettingTypeEnum.Parity:

                    labelControlTitle.Text = Resources.Parity_Text;

                    // Each ID is the numeric value of System.IO.Ports.Parity. On change it is cast
                    // by number into SerialPortSettings.ParityEnum, so the two enums are linked
                    // only by their numeric values.
                    var parities = ((Parity[])Enum.GetValues(typeof(Parity))).Select(o => new TypeInfo((uint)o, o.ToString())).ToList();

                    this.lookUpEdit1.Properties.DataSource = parities;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";

                    this.lookUpEdit1.EditValue = CoreService.SerialPortSettingsForExternalAppliance.Parity;

                    break;
                case SettingTypeEnum.StopBits:

                    labelControlTitle.Text = Resources.StopBits_Text;

                    // Every StopBits value is listed, None included. As with parity, the ID maps
                    // to SerialPortSettings.StopBitsEnum by number.
                    var stopBits = ((StopBits[])Enum.GetValues(typeof(StopBits))).Select(o => new TypeInfo((uint)o, o.ToString())).ToList();

                    this.lookUpEdit1.Properties.DataSource = stopBits;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";

                    this.lookUpEdit1.EditValue = CoreService.SerialPortSettingsForExternalAppliance.StopBits;

                    break;
                case SettingTypeEnum.DataBits:

                    labelControlTitle.Text = Resources.DataBits_Text;

                    // The choices are fixed at 5 to 8 bits, and each ID equals the bit count.
                    var dataBits = new int[] { 5, 6, 7, 8 }.Select(o => new TypeInfo((uint)o, o.ToString())).ToList();

                    this.lookUpEdit1.Properties.DataSource = dataBits;
                    this.lookUpEdit1.Properties.DisplayMember = "Name";
                    this.lookUpEdit1.Properties.ValueMember = "ID";

                    this.lookUpEdit1.EditValue = CoreService.SerialPortSettingsForExternalAppliance.DataBits;

                    break;
                // The array-placement list is built only in LoadData, and no current value is
                // selected for it.
                case SettingTypeEnum.InlineParalell:
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs the first refresh only when no LoadData has already finished. This covers controls
        /// that are shown without being loaded.
        /// </summary>
        private void SettingWithUpDownControl_Load(object sender, EventArgs e)
        {
            if (!loadComplete)
            {
                RefreshData();

                loadComplete = true;

                // Trims the unused space below the editor. With the designer sizes and zero bottom
                // padding, 39 - (16 + 20 + 0) = 3, so the height drops to 36.
                var buf = this.Height - (this.lookUpEdit1.Bottom + Padding.Bottom);
                this.Height -= buf;
            }
        }
        #endregion

        private void LookUpEdit1_EditValueChanged(object sender, EventArgs e)
        {
            if (loadComplete)
            {
                // All list IDs are uint, and a null edit value converts to 0.
                var newValue = Convert.ToUInt32(this.lookUpEdit1.EditValue);

                switch (SettingType)
                {
                    case SettingTypeEnum.AntennaType:
                        ChannelConfig.ReceiverId = newValue;
                        break;
                    case SettingTypeEnum.BaudRate:
                        CoreService.SerialPortSettingsForExternalAppliance.BaudRate = (int)newValue;
                        break;
                    case SettingTypeEnum.ComPort:
                        // The settings store the port name, so the list-position ID is mapped back
                        // to its entry's Name.
                        var typeinfo = (this.lookUpEdit1.Properties.DataSource as List<TypeInfo>).SingleOrDefault(o => o.ID == newValue);
                        CoreService.SerialPortSettingsForExternalAppliance.ComPortName = typeinfo.Name;
                        break;
                    case SettingTypeEnum.DataBits:
                        CoreService.SerialPortSettingsForExternalAppliance.DataBits = (int)newValue;
                        break;
                    case SettingTypeEnum.Parity:
                        // The cast to int before the enum cast unboxes nothing here; newValue is
                        // already a uint, so this is a plain numeric conversion.
                        CoreService.SerialPortSettingsForExternalAppliance.Parity = (SerialPortSettings.ParityEnum)(int)newValue;
                        break;
                    case SettingTypeEnum.StopBits:
                        CoreService.SerialPortSettingsForExternalAppliance.StopBits = (SerialPortSettings.StopBitsEnum)(int)newValue;
                        break;
                    case SettingTypeEnum.ConnectionMethod:
                        Project.GpsConnectionMethod = (GpsConnectionMethodEnum)(int)newValue;
                        break;
                    default:
                        break;
                }

                NewValueSelected?.Invoke(this, newValue);
            }
        }

        private void SettingWithComboBoxControl_Resize(object sender, EventArgs e)
        {
        }
    }
}
