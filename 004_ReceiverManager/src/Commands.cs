using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using QuadaLor.Core;

namespace ReceiverManager
{
    public class Commands
    {
        #region Fields

        public static List<CommandGroupInfo> commandStructure = new List<CommandGroupInfo>()
        {
            new CommandGroupInfo(CommandGroupEnum.RXPARAMETERS)
            {
                new CommandInfo(CommandWithGroupsEnum.NUMBER_IN_ARRAY, "Antenna number in array")
                {
                    IsDualCommand = false,
                },
                new CommandInfo(CommandWithGroupsEnum.AMPLIFIER, "Channel","Antenna Separation")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.CALIBRATION, "Calibration"),
                new CommandInfo(CommandWithGroupsEnum.CHANNEL_DETAILS, "Activated Channels"),
                new CommandInfo(CommandWithGroupsEnum.CHANNEL_REQUEST)
                {
                    Parameters = new List<ParameterInfo>(){
                        new ParameterInfo("Channel",0)
                        {
                            IsRaptorParameter = false
                        },
                        new ParameterInfo("Clipped Samples")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.GPS_MODE, "GPS Mode")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.REPRATE, "Reprate")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.SIGNAL_POSITION_REQUEST)
                {
                    Parameters = new List<ParameterInfo>(){
                        new ParameterInfo("Channel",0)
                        {
                            InputParameter = true
                        },
                        new ParameterInfo("Signal Position")
                        {
                            InputParameter = false
                        }
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.ZERO_LEVEL, "Channel","Zero Level")
                {
                    IsRaptorCommand = false
                }

            }
            ,
            new CommandGroupInfo(CommandGroupEnum.SYNCIN)
            {
                new CommandInfo(CommandWithGroupsEnum.WHEEL_DATA, "Position"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.EC, "Command"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.SYNC_CONTROL, "Sync Out Control"){IsDualCommand = false},
            },
            new CommandGroupInfo(CommandGroupEnum.TransmissionCONTROL)
            {
                new CommandInfo(CommandWithGroupsEnum.TX_CONTROL)
                {
                    IsDualCommand = false,
                    IsRaptorCommand = true
                },
                new CommandInfo(CommandWithGroupsEnum.TX_STATUS, "Pause Status"),
                new CommandInfo(CommandWithGroupsEnum.OUT_VOLTAGE)
                {
                    IsDualCommand = false,
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.ACTIVE_PRF),
                new CommandInfo(CommandWithGroupsEnum.ACTIVE_MODULES_LF),
                new CommandInfo(CommandWithGroupsEnum.ACTIVE_MODULES_HF),
                new CommandInfo(CommandWithGroupsEnum.OUT_ATTENUATOR_LEVEL)
            },
            new CommandGroupInfo(CommandGroupEnum.WRAPPER)
            {
                new CommandInfo(CommandWithGroupsEnum.WRAPPER_SET_BAUDRATE, "Baudrate"),
                new CommandInfo(CommandWithGroupsEnum.WRAPPER_GET_BYPASS, "Bypass Status"),
                new CommandInfo(CommandWithGroupsEnum.WRAPPER_MESSAGE_FROM_PC)
                {
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Message Data",512)
                    }
                }
            },
            new CommandGroupInfo(CommandGroupEnum.TRANSLATE)
            {
                new CommandInfo(CommandWithGroupsEnum.TRANSLATE_SET_BAUDRATE_ANT, "Baudrate"),
                new CommandInfo(CommandWithGroupsEnum.TRANSLATE_MESSAGE_FROM_ANTENNA)
                {
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Message Data",512)
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.TRANSLATE_GET_BYPASS_ANT),
                new CommandInfo(CommandWithGroupsEnum.TRANSLATE_MESSAGE_TO_ANTENNA),
            },
            new CommandGroupInfo(CommandGroupEnum.DSPCONTROL)
            {
                new CommandInfo(CommandWithGroupsEnum.SCANS, "Autostacks"),
                new CommandInfo(CommandWithGroupsEnum.COLLECTION_SAMPLES, "Collection Samples"),
                new CommandInfo(CommandWithGroupsEnum.DATA_MODE, "Data Mode"),
                new CommandInfo(CommandWithGroupsEnum.RUNS, "Runs"),
                new CommandInfo(CommandWithGroupsEnum.STACKS, "Stacks"),
                new CommandInfo(CommandWithGroupsEnum.RESTART, "Restart","Delay"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TRANSMISSION_SAMPLES, "Transmission Samples"),
                new CommandInfo(CommandWithGroupsEnum.ADCCHAN, "ADC Channel"){IsDualCommand = false}
            },
            new CommandGroupInfo(CommandGroupEnum.RESET)
            {
                new CommandInfo(CommandWithGroupsEnum.RESET_DSP),
                new CommandInfo(CommandWithGroupsEnum.RESET_TXALARM),
                new CommandInfo(CommandWithGroupsEnum.RESET_RX_PERIODIC_ERROR),
                new CommandInfo(CommandWithGroupsEnum.RESET_TX_PERIODIC_ERROR),
                new CommandInfo(CommandWithGroupsEnum.RESET_ANT),
                new CommandInfo(CommandWithGroupsEnum.RESET_MB),
                new CommandInfo(CommandWithGroupsEnum.RESET_PC_INTERFACE),
                new CommandInfo(CommandWithGroupsEnum.RESET_RX_INTERFACE),
                new CommandInfo(CommandWithGroupsEnum.RESET_RX_TIMER),
                new CommandInfo(CommandWithGroupsEnum.RESET_TX_TIMER),
                new CommandInfo(CommandWithGroupsEnum.RESET_TIMERS),
                new CommandInfo(CommandWithGroupsEnum.RESET_RADAR),
                new CommandInfo(CommandWithGroupsEnum.REBOOT_DSP),
                new CommandInfo(CommandWithGroupsEnum.RESET_DELAY),
                new CommandInfo(CommandWithGroupsEnum.RESET_ERROR),
                new CommandInfo(CommandWithGroupsEnum.RESTART_TXCHIPS),
                new CommandInfo(CommandWithGroupsEnum.RESET_TX_INTERFACE),
                new CommandInfo(CommandWithGroupsEnum.RESET_ANT_INTERFACE),
                new CommandInfo(CommandWithGroupsEnum.RESET_RADAR_HARD),
                new CommandInfo(CommandWithGroupsEnum.RESET_TXALARM_ACTIVATE),
                new CommandInfo(CommandWithGroupsEnum.RESET_RX_BUFFER),
                new CommandInfo(CommandWithGroupsEnum.RESET_TX_BUFFER),
                new CommandInfo(CommandWithGroupsEnum.RESET_BUFFERS),
                new CommandInfo(CommandWithGroupsEnum.RESET_HARDWARE),
                new CommandInfo(CommandWithGroupsEnum.RESET_ANT_PERIODIC_ERROR),
                new CommandInfo(CommandWithGroupsEnum.RESET_RX),
                new CommandInfo(CommandWithGroupsEnum.RESET_TX),
                new CommandInfo(CommandWithGroupsEnum.RESET_ANT_TIMER),
                new CommandInfo(CommandWithGroupsEnum.RESET_SETTINGS),
                new CommandInfo(CommandWithGroupsEnum.REBOOT_RADAR),
                new CommandInfo(CommandWithGroupsEnum.RESET_NONE),
            },
            new CommandGroupInfo(CommandGroupEnum.ERROR)
            {
                new CommandInfo(CommandWithGroupsEnum.REQUEST_ERRORLOG, "Trace number")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.GET_PING)
                {
                    IsRaptorCommand = false,
                    IsDualCommand = false
                },
            },
            new CommandGroupInfo(CommandGroupEnum.UGLYHACK)
            {
                new CommandInfo(CommandWithGroupsEnum.TRACENUMBER),
                new CommandInfo(CommandWithGroupsEnum.TRANSLATE_MEASURE_NOW),
                new CommandInfo(CommandWithGroupsEnum.CONSOLE_ERROR_PACKAGE),
            },
            new CommandGroupInfo(CommandGroupEnum.HARDWARE)
            {
                new CommandInfo(CommandWithGroupsEnum.TX_CALIBRATE)
                {
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Channel",0){InputParameter = true},
                        new ParameterInfo("Frequency")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.TX_MODULES_QUERY, "Antenna ID"),
                new CommandInfo(CommandWithGroupsEnum.TX_MODULE_DETAILS, "Antenna Model ID"),
                new CommandInfo(CommandWithGroupsEnum.TX_MODULE_SERIAL, "Antenna Serial"),
                new CommandInfo(CommandWithGroupsEnum.IETH_ADDRESS),
                new CommandInfo(CommandWithGroupsEnum.HISTORY_FILEHEAD),
                new CommandInfo(CommandWithGroupsEnum.TRIGGER_CONFIG_COUNT, "IP Number"),
                new CommandInfo(CommandWithGroupsEnum.HARDWARE_POWER),
                new CommandInfo(CommandWithGroupsEnum.TX_CALIBRATE_MODULE_NEVER)
                {
                    IsDualCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.READ_TX16_PARAM)
                {
                    IsDualCommand = true,IsRaptorCommand = true,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Parameternummer",0){InputParameter = true},
                        new ParameterInfo("New value")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.WRITE_TX16_PARAM)
                {
                    IsDualCommand = true,IsRaptorCommand = true,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Parameternummer",0){InputParameter = true},
                        new ParameterInfo("New value")
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.BOARD_VERSION)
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
                new CommandInfo(CommandWithGroupsEnum.HEARTBEAT, "Interval"),
                new CommandInfo(CommandWithGroupsEnum.HB_LED_GET, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.HB_LED_CONTROL_GET, "LED Control Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.PWR_LED_GET, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.RX_LED_GET, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.LEDSTATUS_GET, "LED Status Mask"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TX_LED_GET, "LED Status"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.ACCESS_CODE, "Function","Code")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.PFPGA_EPCS_GET_DATAMANIPULATOR, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.PFPGA_EPCS_GET_SLZ, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.GET_TX16_CLK_PIN, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.PFPGA_EPCS_GET_STATUS_LED, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.GET_TX16_PUP_PIN, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.PFPGA_EPCS_REG_PING_STATUS, "Pin Status"),
                new CommandInfo(CommandWithGroupsEnum.PRODUCTIONLINE, "Production Line"),
                new CommandInfo(CommandWithGroupsEnum.FTDI_GET_PPM),
                new CommandInfo(CommandWithGroupsEnum.FTDI_SET_I2C)
                {
                    Parameters = new List<ParameterInfo>
                        {
                            new ParameterInfo("Address",0){InputParameter = true},
                            new ParameterInfo("Value")
                        }
                },
                new CommandInfo(CommandWithGroupsEnum.FTDI_GET_I2C)
                {
                    Parameters = new List<ParameterInfo>
                        {
                            new ParameterInfo("Address",0){InputParameter = true},
                            new ParameterInfo("Value")
                        }
                },
                new CommandInfo(CommandWithGroupsEnum.FTDI_GET_GPIO, "Direction"),
                new CommandInfo(CommandWithGroupsEnum.FTDI_GET_SPI)
                {
                    Parameters = new List<ParameterInfo>()
                        {
                            new ParameterInfo("Address",0){InputParameter = true},
                            new ParameterInfo("Value")
                        }
                },
                new CommandInfo(CommandWithGroupsEnum.FTDI_SET_FTDI_PROGRAM),
                new CommandInfo(CommandWithGroupsEnum.FTDI_GET_GPIO_SUPPORT)
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.FTDI_SET_GPIO_SUPPORT)
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.HISTORY_READAHEAD),
                new CommandInfo(CommandWithGroupsEnum.TX16_DRIVER_UP_DOWN_DISPLAY),
                new CommandInfo(CommandWithGroupsEnum.PRODUCTIONLINE_NOTCAL){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.READ_PRODUCTION_STATUS_REG){IsDualCommand = false},
            },
            new CommandGroupInfo(CommandGroupEnum.TRIGGER)
            {
                new CommandInfo(CommandWithGroupsEnum.TRIGGER_SOURCE, "Trigger Source"),
                new CommandInfo(CommandWithGroupsEnum.TRIGGER_CONTROL, "Sync Control"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TRIGGER_TIME, "Time Trigger Condition (milliseconds)"){IsRaptorCommand = false},
                new CommandInfo(CommandWithGroupsEnum.TRIGGER_CONDITION, "Trigger Condition (Milliseconds Or Pulse Ticks Depending On Trigger Source)","Zone"){IsDualCommand = false},
                new CommandInfo(CommandWithGroupsEnum.WHEEL_TRIGGER, "Wheel Trigger Condition (Pulse Ticks)"){IsRaptorCommand = false},
                new CommandInfo(CommandWithGroupsEnum.WHEEL_DIR, "Wheel Direction"),
                new CommandInfo(CommandWithGroupsEnum.WHEEL_MODE, "Wheel Mode"),
                new CommandInfo(CommandWithGroupsEnum.TRIGGER_CHANNEL, "Shooting channel"){IsDualCommand = false},
            },
            new CommandGroupInfo(CommandGroupEnum.TRACECALIBRATOR)
            {
                new CommandInfo(CommandWithGroupsEnum.CALIBRATIONS_INDEX_WHEEL, "Wheel Index")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.CALIBRATIONS_INDEX_ALL, "Selected Wheel Index")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.CALIBRATIONS_SET_SAMPLE)
                {
                    IsRaptorCommand = false,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Wheel Index",0),
                        new ParameterInfo("Wheel Calibration"),
                        new ParameterInfo("Wheel Name",20),
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.CALIBRATIONS_STATUS, "Wheel Index","Wheel Calibration")
                {
                    IsRaptorCommand = false
                },
                new CommandInfo(CommandWithGroupsEnum.CALIBRATIONS_INDEX_ALL_CMD),
                new CommandInfo(CommandWithGroupsEnum.CALIBRATIONS_ADD_CALIBRATION_WHEEL)
                {
                    IsRaptorCommand = false,
                    Parameters = new List<ParameterInfo>()
                    {
                        new ParameterInfo("Wheel Index",0),
                        new ParameterInfo("Wheel Name",20),
                    }
                },
                new CommandInfo(CommandWithGroupsEnum.CALIBRATIONS_DELETE_ALL)
            },
            new CommandGroupInfo(CommandGroupEnum.MISCELLANEOUS)
            {
                new CommandInfo(CommandWithGroupsEnum.MAXPACKETSIZE)
            }
        };

        public static List<CommandInfo> GetCommandStructureAsFlatListWithParentChildLinks()
        {
            var flatListOfCommands = commandStructure.Select(o => new CommandInfo(o.GroupType))
                .OrderBy(o1 => o1.GroupType)
                .ToList();
            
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
            
            flatListOfCommands.AddRange(commandGroupInfos);

            return flatListOfCommands;
        }

        private static readonly Dictionary<CommandGroupEnum, CommandGroupInfo> CommandGroupDictionary = null;

        #endregion

        #region Constructor

        static Commands()
        {
            foreach (var cs in commandStructure)
            {
                foreach (var command in cs)
                {
                    command.UpdateName(cs.GroupType);
                }
            }

            CommandGroupDictionary = commandStructure.ToDictionary(x => x.GroupType
                , x => x);
        }

        #endregion

        #region Properties

        public Dictionary<CommandGroupEnum, string> CommandGroupNames
        {
            get
            {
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
            if (group == (CommandGroupEnum) (-1))
            {
                group = (CommandGroupEnum)(((short)command & 0xFF00)>>8);

            }
            if (CommandGroupDictionary.ContainsKey(group))
            {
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
            if (CommandGroupDictionary.ContainsKey(group))
            {
                var commandInfo = CommandGroupDictionary[group].FirstOrDefault(o => o.CommandType == command);
                if (commandInfo != null)
                {
                    return commandInfo.PayloadSize / 4;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                return 0;
            }
        }

        #endregion
    }
}
