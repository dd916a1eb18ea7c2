/*
 * Exposes one receiver's raw values as display-ready properties for grids and property editors,
 * turning numbers into text such as array letters, hex strings and role-tagged names. Besides the
 * local Info text, only InternChannelSetting and ReceiverMode write back to the receiver, and
 * ReceiverMode does so without notifying.
 */
using System;
using System.ComponentModel;
using QuadaLor.Core;

namespace CommonControls
{
    /// <summary>
    /// Wraps one receiver for grids and property views. Getters read the receiver live on each
    /// call, and only InternChannelSetting raises PropertyChanged.
    /// </summary>
    public class ReceiverViewInfo : INotifyPropertyChanged
    {
        /// <summary>
        /// Every getter reads through this field, so assigning a different receiver changes all
        /// displayed values at once, with no PropertyChanged raised.
        /// </summary>
        public IReceiverInfo Receiver;

        public ReceiverViewInfo(IReceiverInfo receiver)
        {
            Receiver = receiver;
        }

        public uint AntennaID => Receiver.AntennaID;

        public uint AntennaModel => Receiver.AntennaModel;

        [DisplayName("Array")]
        public char ArrayIdentifier => (char)(0x41 + Receiver.ArrayIndex);

        public bool AutoStacks => Receiver.AutoStacks;

        /// <summary>
        /// True whenever a left neighbour link is present.
        /// </summary>
        [Browsable(false)]
        public bool ConnectionLeft => Receiver.ConnectionToLeft is not null;

        [Browsable(false)]
        public bool ConnectionRight => Receiver.ConnectionToRight is not null;

        public ChannelStatusEnum ConnectionState => Receiver.Status.ConnectionStatus;

        [DisplayName("FPGA Clock")]
        public string ClockFpgaStateOk
        {
            get
            {
                // Null means the FPGA clock is fine, which leaves the cell empty.
                if (Receiver.Failure == ReceiverFailureEnum.ERROR_FPGA_INIT || Receiver.Failure == ReceiverFailureEnum.ERROR_ADC_INIT)
                {
                    return "FPGA fail";
                }
                return null;
            }
        }

        /// <summary>
        /// Values below 0x50000000 keep only their low 16 bits, so 0x12345678 becomes 0x5678, while
        /// larger values are returned whole.
        /// </summary>
        [Browsable(false)]
        public uint FirmwareVersion => (Receiver.FirmwareVersion < (5 << 28))? (Receiver.FirmwareVersion & ((uint) 0xffff)) : Receiver.FirmwareVersion;

        [DisplayName("FPGA version")]
        public string FPGAversion => Receiver.FPGAversion.ToString("X8");

        [Browsable(false)]
        public bool HasSupportedFirmware => Receiver.HasSupportedFirmware;

        public string Info { get; set; }

        public InternChannelEnum InternChannelSetting
        {
            // A stored byte outside 0, 1 and 255 still casts, giving an unnamed enum value.
            get { return (InternChannelEnum)Receiver.InternalChannelSetting; }
            set
            {
                // Writes and notifies only on a real change. Both is stored as byte 255.
                if (Receiver.InternalChannelSetting != (byte)value)
                {
                    Receiver.InternalChannelSetting = (byte)value;
                    OnPropertyChanged(nameof(InternChannelSetting));
                }
            }
        }

        /// <summary>
        /// A receiver with no endpoint shows "&lt;None&gt;" instead of an address.
        /// </summary>
        public string IpAddress => Receiver.IpEndPoint is not null ? Receiver.IpEndPoint.Address.ToString() : "<None>";

        public string Name => Receiver.ReceiverRole switch
        {
            ReceiverRoleEnum.Right => $"{Receiver.Name} (Rightmost)",
            ReceiverRoleEnum.Left => $"{Receiver.Name} (Leftmost)",
            _ => $"{Receiver.Name}",
        };

        /// <summary>
        /// Below 0x50000000 the receiver formats the last four hex digits. Otherwise the top 12
        /// bits and the next 12 bits become three-digit hex parts, and a nonzero low byte adds a
        /// beta suffix. For example, 0x50100203 gives "501.002(03β)", and 0x50100200 gives
        /// "501.002".
        /// </summary>
        [DisplayName("Firmware")]
        public string FirmwareVersionAsString => (Receiver.FirmwareVersion < (5 << 28)) ? Receiver.GetFirmwareVersion(FirmwareVersionFormatEnum.HexFourLastDigits)
                                          : (((Receiver.FirmwareVersion & (uint) 0xff) == 0 ) ? $"{(((Receiver.FirmwareVersion & (uint) 0xfff00000) >> 20).ToString("X3"))}.{(((Receiver.FirmwareVersion & (uint) 0xfff00) >> 8).ToString("X3"))}"
                                                                                     : $"{(((Receiver.FirmwareVersion & (uint) 0xfff00000) >> 20).ToString("X3"))}.{(((Receiver.FirmwareVersion & (uint) 0xfff00) >> 8).ToString("X3"))}({(Receiver.FirmwareVersion & (uint) 0xff).ToString("X2")}β)");

        [Browsable(false)]
        public ReceiverProductionLineEnum ReceiverMode
        {
            get { return Receiver.ReceiverProductionLine; }
            set { Receiver.ReceiverProductionLine = value; }
        }

        [DisplayName("Receiver type")]
        public string ReceiverType => Receiver.WheelConnector ? "Master" : "Slave";

        public int Runs => Receiver.Runs;

        public ushort Samples => Receiver.SamplesToUse;

        public uint Stacks => Receiver.Stacks;
        public object State => null;

        public enum InternChannelEnum : byte { Left = 0, Right = 1, Both = 255 };

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers this does nothing.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
