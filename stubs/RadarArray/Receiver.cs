// Stand-in for the radar hardware (the receiver array, a device these machines lack): one
// receiver of the array, its settings and how it answers each command.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using QuadaLor.Core;

namespace RadarArray
{
    internal enum MeasureMode
    {
        Off,
        Array,
        SingleChannel,
        SingleReceiver
    }

    /// <summary>
    /// Word positions in the 39-word answer to SYSTEM_READ_PARAMETERS (ReceiverManager's
    /// ReceiverPropertyIndices; 0 and 1 are fixed there as firmware and FPGA version).
    /// </summary>
    internal static class PropertyIndex
    {
        public const int Count = 39;
        public const int Firmware = 0;
        public const int Fpga = 1;
        public const int PmacRevision = 2;
        public const int AntennaId = 3;
        public const int AntennaModel = 4;
        public const int FpgaRevision = 5;
        public const int DelayAdjustment = 6;
        public const int AntennaNumber = 7;
        public const int InternalChannelSetting = 8;
        public const int Samples = 9;
        public const int Runs = 10;
        public const int Stacks = 11;
        public const int AutoStacks = 12;
        public const int RepeatRate = 13;
        public const int AdcFrequency = 14;
        public const int ClockChipFrequency = 15;
        public const int ClippedSamples = 16;
        public const int SignalPosition = 17;
        public const int SerialNumber = 18;
        public const int BitMode = 19;
        public const int AdcChannel = 20;
        public const int ShootingChannel = 21;
        public const int TriggerSource = 22;
        public const int KeepAliveInterval = 23;
    }

    internal sealed class Receiver
    {
        /// <summary>
        /// Version numbers are constants, so every receiver of the array reports the same firmware,
        /// FPGA version and FPGA revision, and no command changes them.
        /// </summary>
        public const uint Firmware = 0x50201000;
        public const uint FpgaVersion = 0x00020105;
        public const uint FpgaRevision = 3;
        public const uint ProductionLineMaster = 101;
        public const uint ProductionLineSlave = 100;
        public const uint KeepAliveOff = 0xFFFFFFFF;
        public const uint DefaultAntennaId = 160;

        /// <summary>
        /// Commands whose first payload word selects a channel or register: one word reads
        /// [index, value], two words write it.
        /// </summary>
        private static readonly HashSet<CommandWithGroupsEnum> IndexedCommands = new HashSet<CommandWithGroupsEnum>
        {
            CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION,
            CommandWithGroupsEnum.ANTENNA_SETTINGS_ZERO_LEVEL,
            CommandWithGroupsEnum.ANTENNA_SETTINGS_ANTENNA_SEPARATION,
            CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES,
            CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA,
            CommandWithGroupsEnum.SYSTEM_REGISTER_ADC,
            CommandWithGroupsEnum.SYSTEM_REGISTER_CLOCK,
            CommandWithGroupsEnum.SYSTEM_ANTENNA_FREQUENCY,
        };

        /// <summary>
        /// Both sample counts name the one number of samples a trace has.
        /// </summary>
        private static readonly CommandWithGroupsEnum[] SampleCommands =
        {
            CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES,
            CommandWithGroupsEnum.MEASURE_SETTINGS_COLLECTION_SAMPLES,
        };

        private readonly StandIn _array;
        private readonly Dictionary<CommandWithGroupsEnum, uint[]> _settings = new Dictionary<CommandWithGroupsEnum, uint[]>();
        private readonly Dictionary<(CommandWithGroupsEnum, uint), uint> _indexed = new Dictionary<(CommandWithGroupsEnum, uint), uint>();
        private readonly Dictionary<CommandEnum, uint> _legacySettings = new Dictionary<CommandEnum, uint>();
        private ushort _packetNumber;
        private uint _uploadedBytes;

        public Receiver(StandIn array, int index, uint serial, uint antennaId, IPAddress address, Socket socket)
        {
            _array = array;
            Index = index;
            Serial = serial;
            Address = address;
            Socket = socket;
            SetDefaults(antennaId);
        }

        public int Index { get; }
        public uint Serial { get; }
        public IPAddress Address { get; }
        public Socket Socket { get; }

        /// <summary>
        /// Where the program talks from; keep-alive, trace and GPS packets go there.
        /// </summary>
        public EndPoint Host { get; set; }

        public bool SyncOut { get; private set; }
        public MeasureMode Mode { get; private set; }
        public bool Paused { get; private set; }
        public uint[] LastTrace { get; } = new uint[2];
        public DateTime NextKeepAlive { get; set; }
        public DateTime NextNmea { get; set; }
        public DateTime NextInternalNmea { get; set; }
        public bool InternalGgaConfigured { get; set; }
        public bool InternalGpsStopped { get; private set; }

        public bool IsMaster => Setting(CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE) == ProductionLineMaster;
        public uint KeepAliveInterval => Setting(CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL);
        public uint ExternalGpsBaudRate => Setting(CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE);
        public bool WheelTrigger => Setting(CommandWithGroupsEnum.TRIG_SETTINGS_SOURCE) == 'W';
        public uint TimeIntervalMilliseconds => Math.Max(1, Setting(CommandWithGroupsEnum.TRIG_SETTINGS_TIME_CONDITION));
        public uint WheelTickInterval => Math.Max(1, Setting(CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_CONDITION));
        public int BytesPerSample => Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_DATA_MODE) == 32 ? 4 : 2;

        public int Samples => (int)Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES);

        /// <summary>
        /// The ADC frequency of the receiver's antenna ID, as the program's defaults for that type
        /// give it (the default ID's when the ID has none).
        /// </summary>
        public uint AdcFrequency => (uint)Defaults(Setting(CommandWithGroupsEnum.SYSTEM_ANTENNA_ID)).AdcFrequency;

        public string Name => $"{Address} #{Serial}";

        /// <summary>
        /// The program's defaults for a receiver type (ADC frequency, production runs), the default
        /// ID's for an ID it does not know.
        /// </summary>
        private static DefaultsPerReceiverId Defaults(uint antennaId)
        {
            return CoreService.GetDefaultsForReceiverType(antennaId) ?? CoreService.GetDefaultsForReceiverType(DefaultAntennaId);
        }

        private void SetDefaults(uint antennaId)
        {
            // The settings a receiver keeps in flash, as it comes out of production.
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS, Defaults(antennaId).Runs);
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, 512);
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, 4);
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS, 1);
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_COLLECTION_SAMPLES, 512);
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_DATA_MODE, 16);
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_TIME_WINDOW, 510, 120);
            Put(CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL, 0);
            Put(CommandWithGroupsEnum.TRIG_SETTINGS_SOURCE, 'T');
            Put(CommandWithGroupsEnum.TRIG_SETTINGS_TIME_CONDITION, 100, 0);
            Put(CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_CONDITION, 10, 0);
            Put(CommandWithGroupsEnum.TRIG_SETTINGS_TRIG_CONDITION, 100, 0);
            Put(CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_MODE, 0);
            Put(CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_DIRECTION, 1);
            Put(CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL, 0);
            Put(CommandWithGroupsEnum.WHEEL_SETTINGS_SELECTED_WHEEL_INDEX, 0);
            Put(CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_CALIBRATION, StandIn.TicksPerMeter);
            Put(CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_ID, 0);
            Put(CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION, 0);
            Put(CommandWithGroupsEnum.ANTENNA_SETTINGS_SELECT_REPRATE, 100);
            Put(CommandWithGroupsEnum.ANTENNA_SETTINGS_CHANNEL_ACTIVATED, 0xFF);
            Put(CommandWithGroupsEnum.ANTENNA_SETTINGS_ANTENNA_NUMBER, (uint)Index + 1);
            Put(CommandWithGroupsEnum.ANTENNA_SETTINGS_GPS_MODE, 0);
            Put(CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE, Index == 0 ? ProductionLineMaster : ProductionLineSlave);
            Put(CommandWithGroupsEnum.SYSTEM_ANTENNA_SERIAL, Serial);
            Put(CommandWithGroupsEnum.SYSTEM_ANTENNA_ID, antennaId);
            Put(CommandWithGroupsEnum.SYSTEM_ANTENNA_MODEL_ID, 1);
            Put(CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL, KeepAliveOff);
            _indexed[(CommandWithGroupsEnum.SYSTEM_ANTENNA_FREQUENCY, 0)] = 400;
            Put(CommandWithGroupsEnum.INTERNAL_GPS_INTERNAL_GPS_BAUDRATE, 9600);
            Put(CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE, 0);
            for (uint channel = 0; channel < 2; channel++)
            {
                _indexed[(CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION, channel)] = 30;
                _indexed[(CommandWithGroupsEnum.ANTENNA_SETTINGS_ANTENNA_SEPARATION, channel)] = 100;
            }
        }

        private void Put(CommandWithGroupsEnum command, params uint[] words)
        {
            _settings[command] = words;
        }

        private void Put(CommandWithGroupsEnum command, char value)
        {
            _settings[command] = new uint[] { value };
        }

        public uint Setting(CommandWithGroupsEnum command)
        {
            return _settings.TryGetValue(command, out var words) && words.Length > 0 ? words[0] : 0;
        }

        private uint Indexed(CommandWithGroupsEnum command, uint index)
        {
            return _indexed.TryGetValue((command, index), out var value) ? value : 0;
        }

        /// <summary>
        /// Channels that send traces: the activated channels (0, 1 or 0xFF for both), narrowed to
        /// the shooting channel when started for a single channel.
        /// </summary>
        public int[] ActiveChannels(int onlyChannel = -1)
        {
            var activated = Setting(CommandWithGroupsEnum.ANTENNA_SETTINGS_CHANNEL_ACTIVATED);
            var channels = activated == 0 ? new[] { 0 } : activated == 1 ? new[] { 1 } : new[] { 0, 1 };
            if (Mode == MeasureMode.SingleChannel)
            {
                var shooting = (int)(Setting(CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL) & 1);
                channels = channels.Contains(shooting) ? new[] { shooting } : new[] { channels[0] };
            }

            return onlyChannel < 0 ? channels : channels.Where(o => o == onlyChannel).ToArray();
        }

        public int SignalPosition(int channel)
        {
            return (int)Indexed(CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION, (uint)channel);
        }

        #region Legacy (v1) commands

        /// <summary>
        /// Answers a legacy command; the answer echoes the request's packet number.
        /// </summary>
        public string HandleV1(byte[] request, EndPoint from)
        {
            var command = Wire.ReadU16(request, 16);
            var parameters = Wire.V1Parameters(request);
            uint[] words;
            string name = Enum.IsDefined(typeof(CommandEnum), (int)command) ? ((CommandEnum)command).ToString() : $"0x{command:X4}";

            switch ((CommandEnum)command)
            {
                case CommandEnum.Broadcast:
                    // Word 0 echoes the search command, which puts FF FF at bytes 24-25: the
                    // broadcast-answer marker. The serial number sits at bytes 8-11.
                    words = new uint[] { command, Firmware, FpgaVersion, Setting(CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE) };
                    break;

                case CommandEnum.GetVersion:
                    words = MachineParameters();
                    break;

                case CommandEnum.DoTrig:
                    // Parameter 0 is the channel to trigger.
                    words = new uint[] { 0 };
                    _array.AfterReply(() => EmitTriggeredTrace(parameters.Length > 0 ? (int)(parameters[0] & 1) : -1));
                    break;

                case CommandEnum.ResetWheelPosition:
                    _array.ResetWheel();
                    words = new uint[] { 0 };
                    break;

                case CommandEnum.ResetTimeCounter:
                case CommandEnum.Save:
                case CommandEnum.PC_WORK:
                case CommandEnum.Test_Reset:
                case CommandEnum.Test_InitArraySizeAndPos:
                case CommandEnum.Test_SendNmea:
                    words = new uint[] { 0 };
                    break;

                case CommandEnum.Test_GetTestMode:
                case CommandEnum.Test_SetTestMode:
                    if (parameters.Length > 0 && (CommandEnum)command == CommandEnum.Test_SetTestMode)
                    {
                        _legacySettings[CommandEnum.Test_SetTestMode] = parameters[0];
                    }

                    words = new uint[] { _legacySettings.TryGetValue(CommandEnum.Test_SetTestMode, out var mode) ? mode : 0 };
                    break;

                case CommandEnum.Test_StopMeasure:
                    StopMeasure();
                    words = new uint[] { LastTrace[0], LastTrace[1] };
                    break;

                case CommandEnum.SetClockChipPhase:
                    // Parameter 1 steps the phase up, 0 steps it down.
                    _legacySettings.TryGetValue(CommandEnum.GetClockChipPhase, out var phase);
                    phase = parameters.Length > 0 && parameters[0] == 0 ? phase - 1 : phase + 1;
                    _legacySettings[CommandEnum.GetClockChipPhase] = phase;
                    words = new uint[] { phase };
                    break;

                case CommandEnum.GetClockChipPhase:
                    words = new uint[] { _legacySettings.TryGetValue(CommandEnum.GetClockChipPhase, out var current) ? current : 0 };
                    break;

                case CommandEnum.SetClockChipOffset:
                case CommandEnum.SetClockChipStep:
                    if (parameters.Length > 0)
                    {
                        _legacySettings[(CommandEnum)command] = parameters[0];
                    }

                    words = new uint[] { _legacySettings.TryGetValue((CommandEnum)command, out var value) ? value : 0 };
                    break;

                // The byte count is only added to _uploadedBytes and the packet is acknowledged;
                // no image is applied, and later answers carry the same Firmware and FpgaVersion
                // constants.
                case CommandEnum.UpdateBinary:
                    // Data packets carry the frame id at 14 and the byte count at 22.
                    _uploadedBytes += parameters.Length > 0 ? parameters[0] : 0;
                    words = new uint[] { Wire.ReadU16(request, 14), 1 };
                    break;

                default:
                    // The "data not found" word ReceiverManager checks for in legacy answers.
                    words = new uint[] { 0xCCCCCCCC };
                    name += " (unknown)";
                    break;
            }

            Send(Wire.V1Answer(request, Serial, ++_packetNumber, (byte)Index, words), from);
            return $"v1 {name} #{Wire.ReadU16(request, 12)} -> [{Words(words)}]";
        }

        /// <summary>
        /// The legacy machine parameters: firmware, (unused), FPGA, production line, antenna id,
        /// antenna model, system voltage in mV, serial number.
        /// </summary>
        private uint[] MachineParameters()
        {
            return new uint[]
            {
                Firmware, 0, FpgaVersion, Setting(CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE),
                Setting(CommandWithGroupsEnum.SYSTEM_ANTENNA_ID), Setting(CommandWithGroupsEnum.SYSTEM_ANTENNA_MODEL_ID),
                (uint)Math.Round(_array.BatteryVoltage() * 1000), Serial
            };
        }

        #endregion

        #region New-structure (v2) commands

        public string HandleV2(byte[] request, EndPoint from)
        {
            byte group = request[4];
            byte commandByte = request[5];
            var code = (ushort)((group << 8) | commandByte);
            int length = Wire.ReadU16(request, 6);
            string name = Enum.IsDefined(typeof(CommandWithGroupsEnum), code) ? ((CommandWithGroupsEnum)code).ToString() : $"0x{code:X4}";

            if (Wire.V2HeaderLength + length > request.Length)
            {
                Send(Wire.V2Status(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_PACKET_MISSING, group, commandByte), from);
                return $"v2 {name} length {length} > {request.Length - Wire.V2HeaderLength} -> ERROR_PACKET_MISSING";
            }

            Wire.Checksum(request, Wire.V2HeaderLength + length, out byte a, out byte b);
            if (a != request[2] || b != request[3])
            {
                Send(Wire.V2Status(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_CHECKSUM, group, commandByte), from);
                return $"v2 {name} checksum {request[2]:X2}{request[3]:X2} != {a:X2}{b:X2} -> ERROR_CHECKSUM";
            }

            if (group == (byte)CommandGroupEnum.MESSAGE_STATUS)
            {
                // Status packets from the program need no answer.
                return $"v2 {name} (status, no answer)";
            }

            var payload = Wire.V2Words(request, length);
            uint[] reply;
            CommandWithGroupsEnum status = CommandWithGroupsEnum.MESSAGE_STATUS_NO_ERROR;
            var command = (CommandWithGroupsEnum)code;

            switch (command)
            {
                case CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT:
                case CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT_SINGLECHANNEL:
                case CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT_SINGLE_RECEIVER:
                    StartMeasure(command == CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT ? MeasureMode.Array :
                                 command == CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT_SINGLECHANNEL ? MeasureMode.SingleChannel : MeasureMode.SingleReceiver);
                    reply = new uint[] { 0 };
                    break;

                case CommandWithGroupsEnum.CONTROL_COMMANDS_STOP_MEASUREMENT:
                    StopMeasure();
                    reply = new uint[] { LastTrace[0], LastTrace[1] };
                    break;

                case CommandWithGroupsEnum.CONTROL_COMMANDS_PAUSE_MEASUREMENT:
                    Paused = payload.Length == 0 || payload[0] != 0;
                    reply = new uint[] { Paused ? 1u : 0u };
                    break;

                case CommandWithGroupsEnum.CONTROL_COMMANDS_TRIG_SINGLE_TRACE:
                    reply = new uint[] { 0 };
                    _array.AfterReply(() => EmitTriggeredTrace(-1));
                    break;

                case CommandWithGroupsEnum.SYSTEM_STARTUP_STATUS:
                    // One word per start-up check as StartupStatus reads them (FPGA, clock chip,
                    // temperature sensor, ADC, FPGA reset, SRAM, battery, Ethernet, 2 spare,
                    // antenna position, 7 internal GPS configuration steps); 0 = passed.
                    reply = new uint[18];
                    break;

                case CommandWithGroupsEnum.SYSTEM_TEMPERATURE:
                    reply = new uint[] { (uint)_array.Temperature(this) };
                    break;

                case CommandWithGroupsEnum.SYSTEM_BATTERY:
                    reply = new uint[] { _array.BatteryLevel(Setting(CommandWithGroupsEnum.SYSTEM_ANTENNA_ID)) };
                    break;

                // Apart from the voltage, these words are fixed numbers, the same for every
                // receiver and every request.
                case CommandWithGroupsEnum.SYSTEM_HARDWARE_INFORMATION:
                    // System voltage (mV), MCU, ADC, HV board and Tx revisions, LF and HF amplifier.
                    reply = new uint[] { (uint)Math.Round(_array.BatteryVoltage() * 1000), 3, 2, 1, 4, 1, 1 };
                    break;

                case CommandWithGroupsEnum.SYSTEM_READ_PARAMETERS:
                    reply = ReadParameters();
                    break;

                case CommandWithGroupsEnum.SYSTEM_PROTOCOLSTRUCTURE:
                    // Version 1: stop answers carry plain last trace numbers.
                    reply = new uint[] { 1 };
                    break;

                case CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH:
                    reply = new uint[] { 0 };
                    break;

                // Upload packets are only counted in _uploadedBytes and acknowledged. No file,
                // firmware or FPGA image is applied, so later answers carry the same Firmware and
                // FpgaVersion constants.
                case CommandWithGroupsEnum.SYSTEM_FILE_TRANSFER:
                case CommandWithGroupsEnum.SYSTEM_UPGRADE_FIRMWARE:
                case CommandWithGroupsEnum.SYSTEM_UPGRADE_FPGA:
                    // Data packets carry their packet number in word 0; answer [packet, 1 = taken].
                    _uploadedBytes += (uint)Math.Max(0, length - 4);
                    reply = new uint[] { payload.Length > 0 ? payload[0] : 0, 1 };
                    break;

                case CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_TICKS:
                    if (payload.Length > 0)
                    {
                        _array.SetWheelTicks((int)payload[0]);
                    }

                    reply = new uint[] { (uint)_array.WheelTicks };
                    break;

                case CommandWithGroupsEnum.ARRAY_DETECTION_SYNC:
                    if (payload.Length > 0)
                    {
                        _settings[command] = payload;
                        SyncOut = payload[0] == 1;
                    }

                    // Word 0: 0x200 = own sync-out comes back (right end of the chain), 0x1000 =
                    // sync-in high (left neighbour drives its sync-out); word 1: the setting.
                    reply = new uint[] { _array.SyncBits(this), Setting(command) };
                    break;

                case CommandWithGroupsEnum.ARRAY_DETECTION_CONTROL:
                    // Entering or leaving order detection drops the sync-out.
                    if (payload.Length > 0)
                    {
                        _settings[command] = payload;
                        SyncOut = false;
                    }

                    reply = new uint[] { Setting(command) };
                    break;

                case CommandWithGroupsEnum.INTERNAL_GPS_RELAY_MESSAGE_TO_INTERNAL_GPS:
                    reply = new uint[] { 0 };
                    _array.AfterReply(() => _array.AcknowledgeUblox(this, request, length));
                    break;

                case CommandWithGroupsEnum.INTERNAL_GPS_STOP_MESSAGES_FROM_INTERNAL_GPS:
                    // 1 stops the messages of the internal GPS, 0 lets them run again.
                    InternalGpsStopped = payload.Length == 0 || payload[0] != 0;
                    reply = new uint[] { InternalGpsStopped ? 1u : 0u };
                    break;

                case CommandWithGroupsEnum.EXTERNAL_GPS_RELAY_MESSAGE_TO_EXTERNAL_GPS:
                case CommandWithGroupsEnum.INTERNAL_GPS_SAVE_INTERNAL_GPS_CONFIG:
                    reply = new uint[] { 0 };
                    break;

                default:
                    if (!Enum.IsDefined(typeof(CommandWithGroupsEnum), code) || group == 0xFF)
                    {
                        Send(Wire.V2Status(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_INVALID_REGISTER, group, commandByte), from);
                        return $"v2 {name} [{Words(payload)}] -> ERROR_INVALID_REGISTER (unknown command)";
                    }

                    status = Store(command, payload, out reply);
                    break;
            }

            if (status != CommandWithGroupsEnum.MESSAGE_STATUS_NO_ERROR)
            {
                Send(Wire.V2Status(status, group, commandByte), from);
                return $"v2 {name} [{Words(payload)}] -> {status}";
            }

            Send(Wire.V2Packet(group, commandByte, reply), from);
            return $"v2 {name} [{Words(payload)}] -> [{Words(reply)}]";
        }

        /// <summary>
        /// A settings command: with payload it sets the value (after a range check), without it
        /// reads; the answer is the value held afterwards.
        /// </summary>
        private CommandWithGroupsEnum Store(CommandWithGroupsEnum command, uint[] payload, out uint[] reply)
        {
            reply = null;
            if (IndexedCommands.Contains(command))
            {
                uint index = payload.Length > 0 ? payload[0] : 0;
                if (payload.Length > 1)
                {
                    _indexed[(command, index)] = payload[1];
                }

                reply = new uint[] { index, Indexed(command, index) };
                return CommandWithGroupsEnum.MESSAGE_STATUS_NO_ERROR;
            }

            if (payload.Length > 0)
            {
                if (!IsInRange(command, payload[0]))
                {
                    return CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_OUT_OF_RANGE;
                }

                foreach (var target in SampleCommands.Contains(command) ? SampleCommands : new[] { command })
                {
                    _settings[target] = payload;
                }

                if (command == CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL)
                {
                    NextKeepAlive = DateTime.UtcNow;
                }

                if (command == CommandWithGroupsEnum.SYSTEM_ANTENNA_ID)
                {
                    // Another type runs with its own production runs.
                    Put(CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS, Defaults(payload[0]).Runs);
                }
            }

            reply = _settings.TryGetValue(command, out var words) ? words : new uint[] { 0 };
            return CommandWithGroupsEnum.MESSAGE_STATUS_NO_ERROR;
        }

        private static bool IsInRange(CommandWithGroupsEnum command, uint value)
        {
            switch (command)
            {
                case CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES:
                case CommandWithGroupsEnum.MEASURE_SETTINGS_COLLECTION_SAMPLES:
                    return value >= 1 && value <= 16384;
                case CommandWithGroupsEnum.MEASURE_SETTINGS_DATA_MODE:
                    return value == 16 || value == 32;
                case CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS:
                    return value >= 1 && value <= 65535;
                case CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL:
                    return value == KeepAliveOff || (value >= 50 && value <= 2000);
                default:
                    return true;
            }
        }

        private uint[] ReadParameters()
        {
            var words = new uint[PropertyIndex.Count];
            words[PropertyIndex.Firmware] = Firmware;
            words[PropertyIndex.Fpga] = FpgaVersion;
            words[PropertyIndex.PmacRevision] = Setting(CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE);
            words[PropertyIndex.AntennaId] = Setting(CommandWithGroupsEnum.SYSTEM_ANTENNA_ID);
            words[PropertyIndex.AntennaModel] = Setting(CommandWithGroupsEnum.SYSTEM_ANTENNA_MODEL_ID);
            words[PropertyIndex.FpgaRevision] = FpgaRevision;
            words[PropertyIndex.DelayAdjustment] = Setting(CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION);
            words[PropertyIndex.AntennaNumber] = Setting(CommandWithGroupsEnum.ANTENNA_SETTINGS_ANTENNA_NUMBER);
            words[PropertyIndex.InternalChannelSetting] = Setting(CommandWithGroupsEnum.ANTENNA_SETTINGS_CHANNEL_ACTIVATED);
            words[PropertyIndex.Samples] = (uint)Samples;
            words[PropertyIndex.Runs] = Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS);
            words[PropertyIndex.Stacks] = Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS);
            words[PropertyIndex.AutoStacks] = Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS);
            words[PropertyIndex.RepeatRate] = Setting(CommandWithGroupsEnum.ANTENNA_SETTINGS_SELECT_REPRATE);
            words[PropertyIndex.AdcFrequency] = AdcFrequency;
            // The clock chip frequency is the value stored for SYSTEM_ANTENNA_FREQUENCY at index 0
            // (400 after SetDefaults), not a measured clock.
            words[PropertyIndex.ClockChipFrequency] = Indexed(CommandWithGroupsEnum.SYSTEM_ANTENNA_FREQUENCY, 0);
            words[PropertyIndex.ClippedSamples] = Indexed(CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES, 0);
            words[PropertyIndex.SignalPosition] = Indexed(CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION, 0);
            words[PropertyIndex.SerialNumber] = Serial;
            words[PropertyIndex.BitMode] = Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_DATA_MODE);
            words[PropertyIndex.AdcChannel] = Setting(CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL);
            words[PropertyIndex.ShootingChannel] = Setting(CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL);
            words[PropertyIndex.TriggerSource] = Setting(CommandWithGroupsEnum.TRIG_SETTINGS_SOURCE);
            words[PropertyIndex.KeepAliveInterval] = KeepAliveInterval;
            return words;
        }

        #endregion

        #region Measuring

        private void StartMeasure(MeasureMode mode)
        {
            Mode = mode;
            Paused = false;
            LastTrace[0] = 0;
            LastTrace[1] = 0;
            _array.MeasureStarted(this);
        }

        /// <summary>
        /// A trace triggered outside a measure is numbered 1: the program's channel expects trace 1
        /// after each trigger (ChannelData.SetChannelForManualTrig).
        /// </summary>
        private void EmitTriggeredTrace(int onlyChannel)
        {
            if (Mode == MeasureMode.Off)
            {
                LastTrace[0] = 0;
                LastTrace[1] = 0;
            }

            _array.EmitTrace(this, onlyChannel);
        }

        private void StopMeasure()
        {
            Mode = MeasureMode.Off;
            Paused = false;
        }

        #endregion

        public void Send(byte[] packet, EndPoint to)
        {
            try
            {
                Socket.SendTo(packet, to);
            }
            catch (SocketException ex)
            {
                _array.Log($"{Name}: send to {to} failed: {ex.Message}");
            }
        }

        private static string Words(uint[] words)
        {
            if (words.Length > 8)
            {
                return string.Join(" ", words.Take(8).Select(o => o.ToString())) + $" ... ({words.Length} words)";
            }

            return string.Join(" ", words.Select(o => o.ToString()));
        }
    }
}
