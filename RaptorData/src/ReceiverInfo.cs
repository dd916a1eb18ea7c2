using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData.NET;
using System;
using System.Buffers.Binary;
using System.ComponentModel;
using System.Linq;
using System.Net;
namespace RaptorData
{
    /// <summary>
    ///     Represents Receiver Information object
    /// </summary>
    public class ReceiverInfo : IReceiverInfo, INotifyPropertyChanged
    {
        /// <summary>
        ///     See <see cref="SdCardStatus"/>
        /// </summary>
        public uint SdCardStatus;
        /// <summary>
        ///     See <see cref="Permissions"/>
        /// </summary>
        public uint Permissions;
        /// <summary>
        ///     See <see cref="RepRateMode"/>
        /// </summary>
        public uint RepRateMode;
        /// <summary>
        /// The default of 0 means a single channel, internal channel 0.
        /// </summary>
        private byte _internalChannelSetting;
        /// <summary>
        ///     See <see cref="MeasurementSamples"/>
        /// </summary>
        public ushort MeasurementSamples;
        /// <summary>
        ///     See <see cref="IpEndPointInternal"/>
        /// </summary>
        public IPEndPoint IpEndPointInternal;
        private bool _autoStacks;
        private uint _firmwareVersion;
        private string _name;
        private uint _productionLine;
        /// <summary>
        /// The default of 32 already meets the rule enforced by the Runs setter.
        /// </summary>
        private ushort _runs = 32;
        private ushort _samplesToUse;
        private short _signalPosition;
        private uint _stacks;

        /// <summary>
        ///     Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        ///     Gets the Communication status info.
        /// </summary>
        /// <value>
        ///     The communication status info.
        /// </value>
        public CommunicationResultStatus CommunicationStatusInfo { get; } = new CommunicationResultStatus();

        /// <summary>
        ///     Gets or sets the delay adjustment.
        /// </summary>
        /// <value>
        ///     The delay adjustment.
        /// </value>
        public uint DelayAdjustment { get; set; } = 625;

        /// <summary>
        ///     Gets the frequency.
        /// </summary>
        /// <value>
        ///     The frequency.
        /// </value>
        public uint[] Frequency { get; } = new uint[2];

        /// <summary>
        ///     The hardware information
        /// </summary>
        public uint[] HardwareInfo = new uint[7];

        private readonly byte[] _macAddress = new byte[6];

        /// <summary>
        ///     Gets the status.
        /// </summary>
        /// <value>
        ///     The status.
        /// </value>
        public IReceiverStatus Status { get; } = new ReceiverStatus();

        /// <summary>
        ///     Initializes a new instance of the <see cref="ReceiverInfo" /> class.
        /// </summary>
        /// <param name="ipEndPoint">The ip end point.</param>
        public ReceiverInfo(IPEndPoint ipEndPoint)
        {
            IpEndPoint = ipEndPoint;
        }

        /// <summary>
        ///     Gets the production line master.
        /// </summary>
        /// <value>
        ///     The production line master.
        /// </value>
        public static int ProductionLineMaster => 101;

        /// <summary>
        ///     Gets the production line slave.
        /// </summary>
        /// <value>
        ///     The production line slave.
        /// </value>
        public static int ProductionLineSlave => 100;

        /// <summary>
        ///     Gets the production line other.
        /// </summary>
        /// <value>
        ///     The production line other.
        /// </value>
        public static int ProductionLineOther => 1;


        /// <summary>
        ///     Gets or sets the index of the array. 0 = left, 1 = right
        /// </summary>
        /// <value>
        ///     The index of the array.
        /// </value>
        public int ArrayIndex { get; set; }

        /// <summary>
        ///     Gets or sets the ADC frequency.
        /// </summary>
        /// <value>
        ///     The ADC frequency.
        /// </value>
        public long AdcFrequency { get; set; }

        /// <summary>
        ///     Gets or sets the ID of the antenna.
        /// </summary>
        /// <value>
        ///     The antenna ID.
        /// </value>
        public uint AntennaID { get; set; }

        /// <summary>
        ///     Gets or sets the antenna number.
        /// </summary>
        /// <value>
        ///     The antenna number.
        /// </value>
        public uint AntennaNumber { get; set; }

        /// <summary>
        ///     Gets or sets the antenna model.
        /// </summary>
        /// <value>
        ///     The antenna model.
        /// </value>
        public uint AntennaModel { get; set; }

        /// <summary>
        ///     Gets or sets the clipped samples.
        /// </summary>
        /// <value>
        ///     The clipped samples.
        /// </value>
        public uint ClippedSamples { get; set; }

        /// <summary>
        ///     Gets or sets the failure.
        /// </summary>
        /// <value>
        ///     The failure.
        /// </value>
        public ReceiverFailureEnum Failure { get; set; }

        /// <summary>
        ///     Gets or sets the firmware version.
        /// </summary>
        /// <value>
        ///     The firmware version.
        /// </value>
        public uint FirmwareVersion
        {
            get => _firmwareVersion;
            set
            {
                // A change event is raised only when the value actually differs.
                if (value != _firmwareVersion)
                {
                    _firmwareVersion = value;
                    OnPropertyChanged(nameof(FirmwareVersion));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the FPGA version.
        /// </summary>
        /// <value>
        ///     The FPGA version.
        /// </value>
        public uint FPGAversion { get; set; }

        /// <summary>
        ///     Gets the system voltage revision.
        /// </summary>
        /// <value>
        ///     The hardware system voltage revision.
        /// </value>
        public uint SystemVoltageRevision => HardwareInfo[0];

        /// <summary>
        ///     Gets or sets the FPGA revision.
        /// </summary>
        /// <value>
        ///     The FPGA revision.
        /// </value>
        public uint FpgaRevision { get; set; }

        /// <summary>
        ///     Gets or sets the production line.
        /// </summary>
        /// <value>
        ///     The production line.
        /// </value>
        public uint ProductionLine
        {
            get => _productionLine;
            set
            {
                // A change of production line resets the battery level to 0. No change event is
                // raised here; ReceiverProductionLine raises it.
                if (_productionLine != value)
                {
                    _productionLine = value;
                    Status.BatteryLevel = 0;
                }
            }
        }

        /// <summary>
        ///     Gets or set custom user data.
        /// </summary>
        /// <value>
        ///     The user data.
        /// </value>
        public object UserData { get; set; }

        /// <summary>
        ///     Gets a value indicating whether this <see cref="ReceiverInfo" /> contains a wheel connector.
        /// </summary>
        /// <value>
        ///     <c> true</c> if wheel connector; otherwise, <c> false</c>.
        /// </value>
        public bool WheelConnector => WheelId <= 12288;

        /// <summary>
        ///     Gets or sets the ADC channel that is used in the receiver.
        /// </summary>
        /// <value>
        ///     The ADC channel.
        /// </value>
        /// <remarks>
        /// This setting should be considered read only, use <see cref="InternalChannelSetting"/> to change the channel setting in the reciever! 
        /// </remarks>
        public byte AdcChannel { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether auto stacks is used in receiver.
        /// </summary>
        /// <value>
        ///     <c>true</c> if auto stacks; otherwise, <c>false</c>.
        /// </value>
        public bool AutoStacks
        {
            get => _autoStacks;
            set
            {
                if (_autoStacks != value)
                {
                    _autoStacks = value;
                    OnPropertyChanged(nameof(AutoStacks));
                }
            }
        }

        /// <summary>
        ///     Gets the internal channels available in the device.
        /// </summary>
        /// <value>
        ///     The internal channels.
        /// </value>
        public byte InternalChannels => (byte)(InternalChannelSetting == 255 ? 2 : 1);

        /// <summary>
        ///     Gets or sets the internal channel setting.
        /// </summary>
        /// <value>
        ///     The internal channel setting.
        /// </value>
        public byte InternalChannelSetting
        {
            get => _internalChannelSetting;
            set
            {
                if (_internalChannelSetting != value)
                {
                    _internalChannelSetting = value;
                    // During a firmware upgrade the new value is stored, but the status channel
                    // index is not updated and no change is raised.
                    if (!FirmwareUpgradeOngoing)
                    {
                        StatusObj.UpdateChannelIndex(this);
                        OnPropertyChanged(nameof(InternalChannelSetting));
                    }
                }
            }
        }

        /// <summary>
        ///     Gets or sets the runs.
        /// </summary>
        /// <value>
        ///     The runs.
        /// </value>
        public ushort Runs
        {
            get => _runs;
            set
            {
                // Values that are odd or outside 2 to 1024 are ignored without any notice. For
                // example, 3 and 1026 leave Runs unchanged.
                if (_runs != value && (value >= 2 && value <= 1024 && value % 2 == 0))
                {
                    _runs = value;
                    OnPropertyChanged(nameof(Runs));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the samples to use.
        /// </summary>
        /// <value>
        ///     The samples to use.
        /// </value>
        public ushort SamplesToUse
        {
            get => _samplesToUse;
            set
            {
                if (_samplesToUse != value)
                {
                    _samplesToUse = value;
                    OnPropertyChanged(nameof(SamplesToUse));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the signal position.
        /// </summary>
        /// <value>
        ///     The signal position.
        /// </value>
        public short SignalPosition
        {
            get => _signalPosition;
            set
            {
                // Values outside 3 to 1000 are dropped silently, and accepted values raise no
                // change event. Until a value is accepted, the field stays at 0.
                if (value >= 3 && value <= 1000)
                {
                    _signalPosition = value;
                }
            }
        }

        /// <summary>
        ///     Gets or sets the stacks.
        /// </summary>
        /// <value>
        ///     The stacks.
        /// </value>
        public uint Stacks
        {
            get => _stacks;
            set
            {
                if (_stacks != value)
                {
                    _stacks = value;
                    OnPropertyChanged(nameof(Stacks));
                }
            }
        }

        /// <summary>
        ///     Gets or sets the type of the system. Can be receiver, connection cable or transmitter
        /// </summary>
        /// <value>
        ///     The type of the system.
        /// </value>
        public SystemTypeEnum SystemType { get; set; }

        /// <summary>
        ///     Gets or sets the wheel identifier.
        /// </summary>
        /// <value>
        ///     The wheel identifier.
        /// </value>
        public ushort WheelId { get; set; }

        /// <summary>
        ///     Gets or sets the receiver connected to the left.
        /// </summary>
        /// <value>
        ///     The connection to left.
        /// </value>
        public IReceiverInfo ConnectionToLeft { get; set; }

        /// <summary>
        ///     Gets or sets the receiver connected to the right.
        /// </summary>
        /// <value>
        ///     The connection to right.
        /// </value>
        public IReceiverInfo ConnectionToRight { get; set; }

        /// <summary>
        ///     Gets or sets the external appliance baud rate.
        /// </summary>
        /// <value>
        ///     The external appliance baud rate.
        /// </value>
        public int ExternalApplianceBaudRate { get; set; }

        /// <summary>
        ///     Gets or sets a value indicating whether firmware upgrade ongoing.
        /// </summary>
        /// <value>
        ///     <c>true</c> if firmware upgrade ongoing; otherwise, <c>false</c>.
        /// </value>
        public bool FirmwareUpgradeOngoing { get; set; }

        /// <summary>
        ///     Gets or sets the internal ip address.
        /// </summary>
        /// <value>
        ///     The ip end point.
        /// </value>
        public IPEndPoint IpEndPoint
        {
            // The property and the public field share one storage, so writing either one changes
            // both.
            get => IpEndPointInternal;
            set => IpEndPointInternal = value;
        }

        /// <summary>
        ///     Gets a value indicating whether [firmware support new system command structure for binary upgrade].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [firmware support new system command structure for binary upgrade]; otherwise, <c>false</c>.
        /// </value>
        public bool IsNewCommandStructureSupportedForBinaryUpgrade => FirmwareVersion >= Constants.StartFirmwareForNewBinaryUpgrade;

        /// <summary>
        ///     Gets or sets a value indicating whether [has supported firmware].
        /// </summary>
        /// <value>
        ///     <c>true</c> if [has supported firmware]; otherwise, <c>false</c>.
        /// </value>
        public bool HasSupportedFirmware { get; set; }

        /// <summary>
        ///     Gets the name.
        /// </summary>
        /// <value>
        ///     The name.
        /// </value>
        public string Name
        {
            // An unset or null name falls back to the serial number, so setting null restores the
            // fallback.
            get => _name ?? SerialNumber;
            set => _name = value;
        }

        /// <summary>
        ///     Gets the position within array of the receiver. 0 equals left. 1 equals right
        /// </summary>
        /// <value>
        ///     The position within array.
        /// </value>
        public byte PositionWithinArray { get; set; }

        /// <summary>
        ///     Gets or sets the protocol structure version.
        /// </summary>
        /// <value>
        ///     The protocol structure version.
        /// </value>
        public int ProtocolStructureVersion { get; set; }

        /// <summary>
        ///     Gets the type of the production line.
        /// </summary>
        /// <value>
        ///     The type of the production line.
        /// </value>
        public ReceiverProductionLineEnum ReceiverProductionLine
        {
            // Any value other than 100 or 101 reads as Other. These numbers match
            // ProductionLineSlave and ProductionLineMaster.
            get => ProductionLine switch
                   {
                       ReceiverInfoProductionLine.ProductionLineForSlaveReceiver => ReceiverProductionLineEnum.Slave,
                       ReceiverInfoProductionLine.ProductionLineForMasterReceiver => ReceiverProductionLineEnum.Master,
                       _ => ReceiverProductionLineEnum.Other
                   };
            set
            {
                // Setting Other while the line already reads as Other, for example 5, leaves the
                // stored number as it is; only a real change writes 1.
                if (ReceiverProductionLine != value)
                {
                    switch (value)
                    {
                        case ReceiverProductionLineEnum.Master:
                            ProductionLine = ReceiverInfoProductionLine.ProductionLineForMasterReceiver;
                            break;
                        case ReceiverProductionLineEnum.Slave:
                            ProductionLine = ReceiverInfoProductionLine.ProductionLineForSlaveReceiver;
                            break;
                        case ReceiverProductionLineEnum.Other:
                            ProductionLine = ReceiverInfoProductionLine.ProductionLineForOtherReceiver;
                            break;
                    }

                    OnPropertyChanged(nameof(ReceiverProductionLine));
                }
            }
        }

        /// <summary>
        ///     Gets the type of the receiver.
        /// </summary>
        /// <value>
        ///     The type of the receiver.
        /// </value>
        public ReceiverRoleEnum ReceiverRole { get; set; }

        /// <summary>
        ///     Gets or sets the repeat rate.
        /// </summary>
        /// <value>
        ///     The repeat rate.
        /// </value>
        public uint RepeatRate { get; set; }

        /// <summary>
        ///     Gets the serialnumber.
        /// </summary>
        /// <value>
        ///     The serialnumber.
        /// </value>
        public string SerialNumber
        {
            get
            {
                if (_macAddress == null || _macAddress.Length != 6)
                {
                    return MessageStringResource.None_Text;
                }

                // The last four MAC bytes are read big-endian: the reversed array starts with byte
                // 5, and on a little-endian host that byte becomes the lowest. For example, a MAC
                // ending 00-00-01-02 gives 258. The result depends on host byte order, because
                // BitConverter reads in machine order.
                return BitConverter.ToUInt32(Enumerable.Reverse(_macAddress).ToArray(), 0).ToString();
            }
        }

        /// <summary>
        /// Gets the serial number as number.
        /// </summary>
        /// <value>
        /// The serial number as number.
        /// </value>
        public uint SerialNumberAsNumber
        {
            get
            {
                if (_macAddress == null)
                {
                    return 0;
                }

                // This reads bytes 2 to 5 in machine order, without reversing them first, so the
                // number can differ from the decimal text that SerialNumber returns for the same
                // MAC.
                return BitConverter.ToUInt32(_macAddress, 2);
            }
        }

        /// <summary>
        ///     Gets or sets the channel that is used to initate the trig. In the receiver, over the wire, initiates the
        ///     shooting.
        /// </summary>
        /// <value>
        ///     The shooting channel.
        /// </value>
        public byte ShootingChannel { get; set; }

        /// <summary>
        ///     Gets the status.
        /// </summary>
        /// <value>
        ///     The status.
        /// </value>
        public ReceiverStatus StatusObj => (ReceiverStatus)Status;

        /// <summary>
        /// Gets or sets a value indicating whether [trig cancelled].
        /// </summary>
        /// <value>
        /// <c>true</c> if [trig cancelled]; otherwise, <c>false</c>.
        /// </value>
        public bool TrigCancelled { get; set; }

        /// <summary>
        /// Gets or sets the warning message.
        /// </summary>
        /// <value>
        /// The warning message.
        /// </value>
        public string WarningMessage { get; set; }

        /// <summary>
        ///     Gets or sets the zero level-s.
        /// </summary>
        /// <value>
        ///     The zero levels.
        /// </value>
        public ushort[] ZeroLevelPerChannel { get; set; }

        /// <summary>
        ///     Determines whether [receiver contains the channel with the specified channel identifier].
        /// </summary>
        /// <param name="channelIndex">Index of the channel.</param>
        /// <returns>
        ///     <c>true</c> if [contains channel index]; otherwise, <c>false</c>.
        /// </returns>
        public bool DoesContainChannelIndex(int channelIndex)
        {
            return false;
        }

        /// <summary>
        ///     Gets the channel data.
        /// </summary>
        /// <param name="internalChannel">The internal channel</param>
        /// <returns>The channel status.</returns>
        public IChannelData GetChannelData(byte internalChannel)
        {
            return StatusObj.GetChannelStatus(internalChannel);
        }

        /// <summary>
        ///     Gets the channel data array.
        /// </summary>
        /// <returns>The channel status array.</returns>
        public IChannelData[] GetChannelData()
        {
            return StatusObj.GetChannelStatus();
        }

        /// <summary>
        ///     Gets the index of the channel.
        /// </summary>
        /// <param name="internalChannel">The internal channel.</param>
        /// <returns>The index</returns>
        public int GetChannelIndex(byte internalChannel)
        {
            // Channel 17 always maps to the first slot, whatever the channel setting.
            if (internalChannel == 17)
            {
                return StatusObj.StartIndexForChannelData;
            }

            // Setting 255 means both internal channels, so the index is the start plus the
            // channel. For example, a start of 4 and channel 1 give 5.
            if (InternalChannelSetting == 255)
            {
                return StatusObj.StartIndexForChannelData + internalChannel;
            }

            // With a single channel, only the configured channel number maps to the start slot;
            // any other channel number gives -1.
            if (internalChannel == InternalChannelSetting)
            {
                return StatusObj.StartIndexForChannelData;
            }

            return -1;
        }

        /// <summary>
        ///     Gets the name of the channel.
        /// </summary>
        /// <param name="internalChannel">The internal channel.</param>
        /// <returns>
        ///     The channel name from the status object. Will return null if the internalChannel is more than the configured
        ///     channels.
        /// </returns>
        public string GetChannelName(byte internalChannel)
        {
            // Only channel numbers below InternalChannels are looked up. That is channel 0, or
            // channels 0 and 1 under setting 255; anything else returns null.
            return internalChannel < InternalChannels ? StatusObj.GetChannelStatus(internalChannel).ChannelName : null;
        }

        /// <summary>
        ///     Gets the firmware version.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns>The version represented as a string</returns>
        public string GetFirmwareVersion(FirmwareVersionFormatEnum format)
        {
            if (format == FirmwareVersionFormatEnum.HexFourLastDigits)
            {
                // "X4" pads to at least four hex digits and only the last four are kept. For
                // example, 0x50200200 gives "0200". Any other format returns null.
                var version = FirmwareVersion.ToString("X4");
                return version.Substring(version.Length - 4, 4);
            }

            return null;
        }

        /// <summary>
        ///     Gets the hardware information.
        /// </summary>
        /// <returns> The Hardware information array.</returns>
        public uint[] GetHardwareInfo()
        {
            // The live array is returned, so a caller that writes into it changes this receiver's
            // hardware info.
            return HardwareInfo;
        }

        /// <summary>
        ///     Gets the internal channel index from 0-based index.
        /// </summary>
        /// <param name="channelIndex">The channel index.</param>
        /// <returns>The channel</returns>
        public byte GetInternalChannel(int channelIndex)
        {
            // This undoes GetChannelIndex. For example, with a start of 4 and setting 255, index 5
            // becomes channel 1. An index outside the configured channels throws
            // ArgumentOutOfRangeException.
            channelIndex -= StatusObj.StartIndexForChannelData;
            return GetInternalChannelNumberFromInternalChannelIndex(channelIndex);
        }

        /// <summary>
        ///     Determines whether [has supported firmware for specified functionality].
        /// </summary>
        /// <param name="functionality">The functionality.</param>
        /// <returns>
        ///     <c>true</c> if [has supported firmware for functionality]; otherwise, <c>false</c>.
        /// </returns>
        public bool HasSupportedFirmwareForFunctionality(ReceiverFunctionality functionality)
        {
            // Only receivers are checked; every other system type, and any functionality not
            // listed, reports false.
            if (SystemType == SystemTypeEnum.Raptor)
            {
                switch (functionality)
                {
                    case ReceiverFunctionality.SignalPositioning:
                        return FirmwareVersion >= 0x50200200;
                    // All bits of 0xDA00 must be set in the FPGA version, and its low byte must be
                    // at least 0x78. For example, 0xDA80 passes and 0xDA70 fails. The firmware
                    // version must also reach the threshold.
                    case ReceiverFunctionality.DcBaseline:
                        return FirmwareVersion >= 0x50200502 
                            && ((FPGAversion & 0xDA00) == 0xDA00)
                            && !((FPGAversion & 0xFF) < 0x78);
                }
            }

            return false;
        }

        /// <summary>
        ///     Determines whether receiver settings are according to requirements
        /// </summary>
        /// <param name="error">The error.</param>
        /// <returns>
        ///     <c>true</c> if [is receiver settings according to requirements]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsReceiverSettingsAccordingToRequirements(out string error)
        {
            error = null;
            // A missing antenna ID only sets the error text; the checks below still run, so the
            // method can return true while error is non-null. A parameter mismatch only logs and
            // leaves error unchanged.
            if (AntennaID == 0)
            {
                error = $"No antenna ID is set. Required settings cannot be determined!";
            }

            bool isCorrect = true;
            // Receivers on the Other production line skip every check and count as correct.
            if (ReceiverProductionLine != ReceiverProductionLineEnum.Other)
            {
                var defaults = CoreService.GetDefaultsForReceiverType(AntennaID);
                if (defaults != null)
                {
                    isCorrect = defaults.Runs == Runs;
                }
                else
                {
                    // With no factory defaults for this antenna, the Runs comparison is treated as
                    // passed and only the stack and repeat-rate rules apply.
                    isCorrect = true;
                }

                if (isCorrect)
                {
                    // Both rules must hold: auto stacks on with a repeat rate of 312500, and
                    // stacks equal to 512.
                    if (!AutoStacks || RepeatRate != 312500)
                    {
                        isCorrect = false;
                    }
                    else if (Stacks != 512 || !AutoStacks)
                    {
                        isCorrect = false;
                    }
                }
            }

            if (!isCorrect)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Receiver {SerialNumber} has mismatch in parameters. Runs:{Runs}. Reset to factory defaults!");
            }

            return isCorrect;
        }

        /// <summary>
        ///     Prepares for Measure
        /// </summary>
        /// <param name="error">out - The error message</param>
        /// <returns>True if successfull.</returns>
        public bool PrepareForMeasure(out string error)
        {
            error = null;
            // The pending-stop flag is reset before a measurement starts.
            StatusObj.StopMeasurePending = false;
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        ///     Sets the channel info.
        /// </summary>
        /// <param name="channels">The channels.</param>
        /// <param name="startIndexForChannelData">The start index for channel data.</param>
        public void SetChannelInfo(IChannelData[] channels, int startIndexForChannelData)
        {
            // The status object receives the channels before they are marked Idle and bound to
            // this receiver. A null array is still passed on, but the loop is skipped.
            StatusObj.SetChannelData(this, channels, startIndexForChannelData);
            if (channels != null)
            {
                for (var index = 0; index < channels.Length; index++)
                {
                    var channel = channels[index];
                    channel.ChannelState = ChannelStatusEnum.Unknown;
                    channel.SetReceiver(this);
                }
            }
        }

        /// <summary>
        ///     Sets the mac.
        /// </summary>
        /// <param name="macAddress">The mac address.</param>
        public void SetMac(byte[] macAddress)
        {
            if (macAddress == null)
            {
                throw new InvalidOperationException("MAC address cannot be null");
            }

            // A null input throws InvalidOperationException and a longer input throws
            // ArgumentException, so the stored MAC is never more than six bytes.
            if (macAddress.Length <= 6)
            {
                // Inputs shorter than six bytes are right-aligned. For example, a 4-byte input
                // lands in positions 2 to 5. The leading bytes are not cleared, so they keep what
                // an earlier call wrote, or zero. An empty array copies nothing.
                Buffer.BlockCopy(macAddress, 0, _macAddress, 6 - macAddress.Length, macAddress.Length);
            }
            else
            {
                throw new ArgumentException("MAC address is invalid. Can only be 6 bytes long!");
            }
        }

        /// <summary>
        ///     Sets the stop pending for channel
        /// </summary>
        /// <param name="lastTraceLeftChannel">The last trace left channel.</param>
        /// <param name="lastTraceRightChannel">The last trace right channel.</param>
        public void SetStopPending(uint lastTraceLeftChannel, uint lastTraceRightChannel)
        {
            // Setting 0 uses the left trace, setting 1 the right trace, and 255 both; with any
            // other setting nothing is marked, but the log line is still written.
            if (InternalChannelSetting == 0 || InternalChannelSetting == 255)
            {
                StatusObj.SetStopPending(0, lastTraceLeftChannel);
            }

            if (InternalChannelSetting == 1 || InternalChannelSetting == 255)
            {
                StatusObj.SetStopPending(1, lastTraceRightChannel);
            }

            Logger.WriteLog(LogLevelEnum.Info,
                $"Stop pending for {Name}: Last trace: left:{lastTraceLeftChannel}; Right:{lastTraceRightChannel}");
        }

        /// <summary>
        ///     Returns a <see cref="System.String" /> that represents this instance.
        /// </summary>
        /// <returns>
        ///     A <see cref="System.String" /> that represents this instance.
        /// </returns>
        public override string ToString()
        {
            return SerialNumber;
        }

        /// <summary>
        ///     Gets the internal channel index from 0-based index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns></returns>
        public byte GetInternalChannelNumberFromInternalChannelIndex(int index)
        {
            // Setting 1 means index 0 stands for internal channel 1, setting 0 means it stands for
            // channel 0, and setting 255 maps indexes 0 and 1 straight through.
            if (InternalChannelSetting == 1)
            {
                if (index == 0)
                {
                    return 1;
                }
            }
            else if (InternalChannelSetting == 0)
            {
                if (index == 0)
                {
                    return 0;
                }
            }
            else if (InternalChannelSetting == 255)
            {
                if (index <= 1)
                {
                    return (byte)index;
                }
            }

            // Any other setting, or an index past the configured channels, ends here.
            throw new ArgumentOutOfRangeException(nameof(index),
                $"Out of range. Number of internal channels are {(InternalChannelSetting == 255 ? 2 : 1)}");
        }

        /// <summary>
        ///     Sets the hardware information.
        /// </summary>
        /// <param name="systemVoltage">The system voltage.</param>
        /// <param name="mcuRev">The MCU revision.</param>
        /// <param name="adcRev">The ADC revision.</param>
        /// <param name="highVoltageRev">High voltage revision.</param>
        /// <param name="txRev">The transmission revision.</param>
        /// <param name="ampLf"></param>
        /// <param name="ampHf"></param>
        public void SetHardwareInfo(uint systemVoltage, uint mcuRev, uint adcRev, uint highVoltageRev, uint txRev, uint ampLf, uint ampHf)
        {
            HardwareInfo[0] = systemVoltage;
            HardwareInfo[1] = mcuRev;
            HardwareInfo[2] = adcRev;
            HardwareInfo[3] = highVoltageRev;
            HardwareInfo[4] = txRev;
            HardwareInfo[5] = ampLf;
            HardwareInfo[6] = ampHf;
        }

        /// <summary>
        /// Called when [property changed].
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers, no event is raised.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
