/*
 * Defines a fixed table of command groups and their commands and answers lookups over it. The
 * static constructor runs once, before first use. It trims each command's name by its group prefix
 * and indexes the groups by group type in a dictionary, which GetCommandInfo,
 * GetNumberOfResponseParametersForCommand and CommandGroupNames all read.
 * GetCommandStructureAsFlatListWithParentChildLinks works from the table itself and builds a fresh
 * flat list of new CommandInfo objects. Groups come first in that list, and each command is linked
 * to its group through ParentID. GetCommandInfo, by contrast, returns the table's own CommandInfo
 * objects, so changes to them affect every later lookup.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QuadaLor.Core;

namespace ReceiverManager
{
    /// <summary>
    /// All data is static. An instance only reaches the instance members GetCommandInfo and
    /// CommandGroupNames, which read the same shared dictionary as the static method.
    /// </summary>
    public class Commands
    {
        #region Fields

        /// <summary>
        /// Each CommandGroupInfo is itself a List&lt;CommandInfo&gt;, so the nested braces call Add
        /// for each command. Commands created here keep GroupType at its -1 default; their group is
        /// known only from the list that contains them. Each group type may appear only once,
        /// because the static constructor's ToDictionary throws on a repeated key. Within a group,
        /// lookups take the first command with a matching CommandType, so a repeated command type
        /// would hide the later entry.
        /// </summary>
        public static List<CommandGroupInfo> commandStructure = new List<CommandGroupInfo>()
        {
            new CommandGroupInfo(CommandGroupEnum.ANTENNA_SETTINGS)
            {
                // Strings after the command type become parameters, in order, through the params
                // constructor. The object initializer then overrides flags, both of which default
                // to true.
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_ANTENNA_NUMBER, "Antenna number in array")
                {
                    // Only the flags named in an initializer change; the constructor has already
                    // set Name, ID and Parameters.
                    IsDualCommand = false,
                },
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_ANTENNA_SEPARATION, "Channel","Antenna Separation")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_CALIBRATION, "Calibration"),
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_CHANNEL_ACTIVATED, "Activated Channels"),
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_CLIPPED_SAMPLES)
                {
                    Parameters = new List<ParameterInfo>(){
                        new ParameterInfo("Channel",0)
                        {
                            // When a parameter needs settings beyond its name, the list is
                            // assigned in the initializer instead. It replaces the null Parameters
                            // left by the one-argument constructor.
                            IsRaptorParameter = false
                        },
                        new ParameterInfo("Clipped Samples")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_GPS_MODE, "GPS Mode")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_SELECT_REPRATE, "Reprate")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_SIGNAL_POSITION)
                {
                    Parameters = new List<ParameterInfo>(){
                        new ParameterInfo("Channel",0)
                        {
                            // Property initializers on a ParameterInfo run after its constructor,
                            // so these flags override whatever that constructor set.
                            InputParameter = true
                        },
                        new ParameterInfo("Signal Position")
                        {
                            InputParameter = false
                        }
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.ANTENNA_SETTINGS_ZERO_LEVEL, "Channel","Zero Level")
                {
                    IsRaptorCommand = false
                }

            }
            ,
            new CommandGroupInfo(CommandGroupEnum.ARRAY_DETECTION)
            {
                new CommandInfo(CommandWithGroupsEnum.ARRAY_DETECTION_ANTENNA_POSITION, "Position"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.ARRAY_DETECTION_CONTROL, "Command"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.ARRAY_DETECTION_SYNC, "Sync Out Control"){IsDualCommand = false},
            },
            new CommandGroupInfo(CommandGroupEnum.CONTROL_COMMANDS)
            {
                new CommandInfo(CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT)
                {
                    // Setting IsRaptorCommand to true restates the default; only false changes
                    // that flag. A command given no parameter names keeps Parameters null, so its
                    // PayloadSize and its response-parameter count are both 0.
                    IsDualCommand = false,
                    IsRaptorCommand = true
                },
                new CommandInfo(CommandWithGroupsEnum.CONTROL_COMMANDS_PAUSE_MEASUREMENT, "Pause Status"),
                new CommandInfo(CommandWithGroupsEnum.CONTROL_COMMANDS_SIMULATE_MEASUREMENT)
                {
                    IsDualCommand = false,
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT_SINGLECHANNEL),
                new CommandInfo(CommandWithGroupsEnum.CONTROL_COMMANDS_START_MEASUREMENT_SINGLE_RECEIVER),
                new CommandInfo(CommandWithGroupsEnum.CONTROL_COMMANDS_TRIG_SINGLE_TRACE),
                new CommandInfo(CommandWithGroupsEnum.CONTROL_COMMANDS_STOP_MEASUREMENT)
            },
            new CommandGroupInfo(CommandGroupEnum.EXTERNAL_GPS)
            {
                new CommandInfo(CommandWithGroupsEnum.EXTERNAL_GPS_BAUDRATE, "Baudrate"),
                new CommandInfo(CommandWithGroupsEnum.EXTERNAL_GPS_BYPASS_VOLTAGE_CONVERTER, "Bypass Status"),
                new CommandInfo(CommandWithGroupsEnum.EXTERNAL_GPS_RELAY_MESSAGE_TO_EXTERNAL_GPS)
                {
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Message Data",512)
                    }
                }
            },
            new CommandGroupInfo(CommandGroupEnum.INTERNAL_GPS)
            {
                new CommandInfo(CommandWithGroupsEnum.INTERNAL_GPS_INTERNAL_GPS_BAUDRATE, "Baudrate"),
                new CommandInfo(CommandWithGroupsEnum.INTERNAL_GPS_RELAY_MESSAGE_TO_INTERNAL_GPS)
                {
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Message Data",512)
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.INTERNAL_GPS_STOP_MESSAGES_FROM_INTERNAL_GPS),
                new CommandInfo(CommandWithGroupsEnum.INTERNAL_GPS_SAVE_INTERNAL_GPS_CONFIG),
            },
            new CommandGroupInfo(CommandGroupEnum.MEASURE_SETTINGS)
            {
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_AUTOSTACKS, "Autostacks"),
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_COLLECTION_SAMPLES, "Collection Samples"),
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_DATA_MODE, "Data Mode"),
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_RUNS, "Runs"),
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_STACKS, "Stacks"),
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_TIME_WINDOW, "Restart","Delay"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_TRANSMISSION_SAMPLES, "Transmission Samples"),
                new CommandInfo(CommandWithGroupsEnum.MEASURE_SETTINGS_ADC_CHANNEL, "ADC Channel"){IsDualCommand = false}
            },
            new CommandGroupInfo(CommandGroupEnum.MESSAGE_STATUS)
            {
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_NO_ERROR),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ACK),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_NACK),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_CHECKSUM),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_TIMEOUT),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_UART),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_INVALID_VALUE),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_OUT_OF_RANGE),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_BUFFER_FULL),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_PACKET_MISSING),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_INVALID_REGISTER),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_UPGRADE),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_BUSY),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_I2C_INIT),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_I2C_BUSY),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_I2C_FATAL),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_I2C_NO_ACK),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_FPGA_INIT),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_FPGA_RESET),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_SRAM_TEST),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_ADC_INIT),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_ADC_CONFIG),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_ETH_INIT),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_ARRAY_DETECTION_CONTROL),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_UNDEFINED_POSITION),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_SD_WRITE),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_SD_READ),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_SD_NOT_READY),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_SD_START_WRITE),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_SD_START_READ),
                new CommandInfo(CommandWithGroupsEnum.MESSAGE_STATUS_ERROR_SD_STOP),
            },
            new CommandGroupInfo(CommandGroupEnum.MEASUREMENT_DATA)
            {
                new CommandInfo(CommandWithGroupsEnum.MEASUREMENT_DATA_MISSED_TRACE, "Trace number")
                {
                    // Group order and command order in the table do not matter to the flat list,
                    // which sorts both by enum value.
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.MEASUREMENT_DATA_TRACE_DATA)
                {
                    IsRaptorCommand = false,
                    IsDualCommand = false
                },
            },
            new CommandGroupInfo(CommandGroupEnum.OTHER_DATA)
            {
                new CommandInfo(CommandWithGroupsEnum.OTHER_DATA_KEEP_ALIVE),
                new CommandInfo(CommandWithGroupsEnum.OTHER_DATA_RELAY_MESSAGE_FROM_INTERNAL_GPS),
                new CommandInfo(CommandWithGroupsEnum.OTHER_DATA_RELAY_MESSAGE_FROM_EXTERNAL_GPS),
            },
            new CommandGroupInfo(CommandGroupEnum.SYSTEM)
            {
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_ANTENNA_FREQUENCY)
                {
                    // PayloadSize sums every entry in this list, including the input Channel, so
                    // GetNumberOfResponseParametersForCommand counts input parameters as well.
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Channel",0){InputParameter = true},
                        new ParameterInfo("Frequency")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_ANTENNA_ID, "Antenna ID"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_ANTENNA_MODEL_ID, "Antenna Model ID"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_ANTENNA_SERIAL, "Antenna Serial"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_COLLECTION_SOFTWARE_IP),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_FILE_TRANSFER),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_BROADCAST, "IP Number"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_BATTERY),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_STARTUP_STATUS)
                {
                    IsDualCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_FPGA_CONFIG_TABLE)
                {
                    IsDualCommand = true,IsRaptorCommand = true,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Parameternummer",0){InputParameter = true},
                        new ParameterInfo("New value")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_FPGA_CONFIG_TABLE_WITHTEMPERATURE)
                {
                    IsDualCommand = true,IsRaptorCommand = true,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Parameternummer",0){InputParameter = true},
                        new ParameterInfo("New value")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_HARDWARE_INFORMATION)
                {
                        Parameters = new List<ParameterInfo>()
                        {
                            new ParameterInfo("System voltage", 0),
                            new ParameterInfo("MCU Revision"),
                            new ParameterInfo("ADC Revision"),
                            new ParameterInfo("HV Board Revision"),
                            new ParameterInfo("Tx Revision"),
                            new ParameterInfo("LF amp"),
                            new ParameterInfo("HF amp")
                        }
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_KEEP_ALIVE_INTERVAL, "Interval"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_LED_CONTROL, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_LED_MANUAL, "LED Control Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_LED_GREEN_LEFT, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_LED_GREEN_RIGHT, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_LED_RED, "LED Status Mask"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_LED_BLUE, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PERMISSIONS, "Function","Code")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PIN_BUSY, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PIN_COLLECT, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PIN_SELECT, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PIN_SPARE, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PIN_RESET, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PIN_SELECT2, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PRODUCTION_LINE, "Production Line"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_TEMPERATURE),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_REGISTER_FPGA)
                {
                    Parameters = new List<ParameterInfo>
                        {
                            new ParameterInfo("Address",0){InputParameter = true},
                            new ParameterInfo("Value")
                        }
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_REGISTER_ADC)
                {
                    Parameters = new List<ParameterInfo>
                        {
                            new ParameterInfo("Address",0){InputParameter = true},
                            new ParameterInfo("Value")
                        }
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_FPGA_CLOCK, "Direction"),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_REGISTER_CLOCK)
                {
                    Parameters = new List<ParameterInfo>()
                        {
                            new ParameterInfo("Address",0){InputParameter = true},
                            new ParameterInfo("Value")
                        }
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_UPGRADE_FIRMWARE),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_READ_PARAMETERS)
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH)
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_SD_CARD_MAX_BLOCK),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_SD_CARD_MAX_BUSY),
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_UPGRADE_FPGA){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYSTEM_PROTOCOLSTRUCTURE){IsDualCommand = false},
            },
            new CommandGroupInfo(CommandGroupEnum.TRIG_SETTINGS)
            {
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_SOURCE, "Trigger Source"),
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_SYNC_CONTROL, "Sync Control"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_TIME_CONDITION, "Time Trigger Condition (milliseconds)"){IsRaptorCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_TRIG_CONDITION, "Trigger Condition (Milliseconds Or Pulse Ticks Depending On Trigger Source)","Zone"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_CONDITION, "Wheel Trigger Condition (Pulse Ticks)"){IsRaptorCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_DIRECTION, "Wheel Direction"),
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_WHEEL_MODE, "Wheel Mode"),
                new CommandInfo(CommandWithGroupsEnum.TRIG_SETTINGS_SHOOTING_CHANNEL, "Shooting channel"){IsDualCommand = false},
            },
            new CommandGroupInfo(CommandGroupEnum.WHEEL_SETTINGS)
            {
                new CommandInfo(CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_ID, "Wheel Index")
                {
                    // Flags belong to each command; the table sets no defaults per group, so every
                    // entry lists its own overrides.
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.WHEEL_SETTINGS_SELECTED_WHEEL_INDEX, "Selected Wheel Index")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL)
                {
                    IsRaptorCommand = false,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Wheel Index",0),
                        new ParameterInfo("Wheel Calibration"),
                        new ParameterInfo("Wheel Name",20),
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_CALIBRATION, "Wheel Index","Wheel Calibration")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_TICKS),
                new CommandInfo(CommandWithGroupsEnum.WHEEL_SETTINGS_WHEEL_NAME)
                {
                    IsRaptorCommand = false,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Wheel Index",0),
                        new ParameterInfo("Wheel Name",20),
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.WHEEL_SETTINGS_CLEAR_WHEEL)
            },
            new CommandGroupInfo(CommandGroupEnum.WIFI)
            {
                new CommandInfo(CommandWithGroupsEnum.WIFI_TEST_MSG)
            }
        };

        /// <summary>
        /// Builds a list ready for a tree: one node per group, whose ID is the group's unique ID,
        /// then one node per command, whose ParentID equals that ID. Every node is a new object, so
        /// edits to the list leave the table untouched. Command nodes come from the one-argument
        /// constructor, so their Parameters are null and their PayloadSize is 0.
        /// </summary>
        public static List<CommandInfo> GetCommandStructureAsFlatListWithParentChildLinks()
        {
            // Group nodes use the group constructor, which gives them CommandType 0xFFFF, a group
            // ID and a label such as "0x03 - NAME". They are sorted by group enum value.
            var flatListOfCommands = commandStructure.Select(o => new CommandInfo(o.GroupType))
                .OrderBy(o1 => o1.GroupType)
                .ToList();
            
            // SelectMany pairs each group p with each of its commands c. The initializer runs
            // after the constructor, so Name replaces the constructor's full upper-case name with
            // the command's low byte plus the already trimmed name: command 0x0312 named
            // CALIBRATION gives "0x12 - CALIBRATION". GroupType comes from the containing group,
            // because table entries keep -1. Sorting by group and then by command groups the
            // children in enum order.
            var commandGroupInfos = commandStructure.SelectMany(o => o,
                    (p, c) => new CommandInfo(c.CommandType)
                    {
                        GroupType = p.GroupType,
                        Name = $"0x{(int) c.CommandType & 0xFF:X2} - {c.Name}",
                        ParentID = CommandInfo.GetUniqueIDFromGroupID(p.GroupType),
                        IsDualCommand = c.IsDualCommand,
                        IsRaptorCommand = c.IsRaptorCommand
                    })
                .OrderBy(o1 => o1.GroupType)
                .ThenBy(o2 => o2.CommandType)
                .ToList();
            
            // Appending after the groups places every parent before its children in the returned
            // list.
            flatListOfCommands.AddRange(commandGroupInfos);

            return flatListOfCommands;
        }

        /// <summary>
        /// Static field initializers run in textual order before the static constructor body. This
        /// null is therefore set after commandStructure is built and is then replaced by the
        /// constructor.
        /// </summary>
        private static readonly Dictionary<CommandGroupEnum, CommandGroupInfo> CommandGroupDictionary = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Runs once, before any static member is used or any instance is created. The table's
        /// names are therefore already trimmed, and the dictionary already filled, when any method
        /// reads them.
        /// </summary>
        static Commands()
        {
            // This must come before any lookup, because GetCommandInfo and the flat list show the
            // trimmed names.
            foreach (var cs in commandStructure)
            {
                foreach (var command in cs)
                {
                    // Removes the group name and its separator from the command name, so
                    // ANTENNA_SETTINGS_CALIBRATION in group ANTENNA_SETTINGS becomes CALIBRATION.
                    command.UpdateName(cs.GroupType);
                }
            }

            // Keys are the groups' GroupType values. The values are the same CommandGroupInfo
            // objects held in commandStructure, so a change made through either one is seen
            // through both.
            CommandGroupDictionary = commandStructure.ToDictionary(x => x.GroupType
                , x => x);
        }

        #endregion

        #region Properties

        /// <summary>
        /// An instance property over static data; every Commands instance returns the same content.
        /// </summary>
        public Dictionary<CommandGroupEnum, string> CommandGroupNames
        {
            get
            {
                // Builds a new dictionary on every read. Each group gets the same "0xNN - NAME"
                // label as CommandGroupInfo.Name, with NN taken from characters 6–7 of the group's
                // hex text.
                return CommandGroupDictionary.ToDictionary(x => x.Key, x => $"0x{x.Key.ToString("X").Substring(6, 2)} - {x.Value.CommandGroupName}");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns the command information for a command with specified command type and a group
        /// </summary>
        /// <param name="command">Command</param>
        /// <param name="group">Group (optional, if not specified, the group is derived from the command passed)</param>
        /// <returns></returns>
        public CommandInfo GetCommandInfo(CommandWithGroupsEnum command, CommandGroupEnum group = (CommandGroupEnum) (-1))
        {
            // The default argument is -1, so passing -1 explicitly behaves the same as omitting
            // the group.
            if (group == (CommandGroupEnum) (-1))
            {
                // The group is the command's high byte: command 0x0312 gives (0x0312 & 0xFF00) >>
                // 8 = 0x03.
                group = (CommandGroupEnum)(((short)command & 0xFF00)>>8);

            }
            // A group that is not in the dictionary yields null rather than an exception.
            if (CommandGroupDictionary.ContainsKey(group))
            {
                // Returns null when the group does not list the command, including when an
                // explicit group differs from the command's own high byte. A match is the table's
                // own instance, not a copy.
                return CommandGroupDictionary[group].FirstOrDefault(o => o.CommandType == command);
            }
            else
            {
                return null;
            }
        }




        /// <summary>
        /// Return the number of expected response paramters for a specified command. This is based on the number of parameters
        /// itself, and not the response parameters. This method is used to analyze responses. 
        /// </summary>
        /// <param name="group">The group for the command</param>
        /// <param name="command">The command as a command with groups enum</param>
        /// <returns>0 if the command is not defined</returns>
        public static int GetNumberOfResponseParametersForCommand(CommandGroupEnum group, CommandWithGroupsEnum command)
        {
            // Unlike GetCommandInfo, this method needs the group and does not derive it from the
            // command.
            if (CommandGroupDictionary.ContainsKey(group))
            {
                var commandInfo = CommandGroupDictionary[group].FirstOrDefault(o => o.CommandType == command);
                if (commandInfo != null)
                {
                    // Uses integer division by 4: a PayloadSize of 8 gives 2, and 6 gives 1. A
                    // command whose Parameters is null has a PayloadSize of 0, so it also returns
                    // 0.
                    return commandInfo.PayloadSize / 4;
                }
                else
                {
                    // The group exists but does not list this command.
                    return 0;
                }
            }
            else
            {
                // The group is not in the table.
                return 0;
            }
        }

        #endregion
    }
}
