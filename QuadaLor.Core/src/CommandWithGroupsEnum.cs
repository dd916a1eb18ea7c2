/*
 * Full 16-bit command codes, each built as a group byte shifted into the high byte and ORed with a
 * command byte in the low byte. The group bytes match CommandGroupEnum, so value >> 8 recovers the
 * group and value & 0xFF recovers the command. For example, SYSTEM_TEMPERATURE is 0xAA << 8 =
 * 0xAA00, ORed with 0x01, giving 0xAA01 (43521). Members are compared by value, so two names with
 * one value would compile silently, and ToString would then return either name.
 */
namespace QuadaLor.Core
{
    /// <summary>
    /// The ushort base means every member must fit 0 to 65535. None, 0xFF &lt;&lt; 8 | 0xFF, takes
    /// the top value 65535.
    /// </summary>
    public enum CommandWithGroupsEnum : ushort
    {
        // __________ MESSAGE STATUS FIELD 0x00xx__________
        None = (0xFF << 8) | 0xFF, //xFFFF
        /// <summary>
        /// With group byte 0x00, each message status code equals its plain status byte. So NO_ERROR
        /// is 0, which is also default(CommandWithGroupsEnum).
        /// </summary>
        MESSAGE_STATUS_NO_ERROR = (0x00 << 8) | 0x00,
        /// <summary>
        /// Status bytes run 0x01 to 0x0C here, then jump to blocks starting at 0x30, 0x40 and 0x60,
        /// so the status range is not contiguous and cannot be checked with one bound.
        /// </summary>
        MESSAGE_STATUS_ACK = (0x00 << 8) | 0x01, //(0x01)
        MESSAGE_STATUS_NACK = (0x00 << 8) | 0x02, //(0x02)
        MESSAGE_STATUS_ERROR_CHECKSUM = (0x00 << 8) | 0x03, //(0x03)
        MESSAGE_STATUS_ERROR_TIMEOUT = (0x00 << 8) | 0x04, //(0x04)
        MESSAGE_STATUS_ERROR_UART = (0x00 << 8) | 0x05, //(0x05)
        MESSAGE_STATUS_ERROR_INVALID_VALUE = (0x00 << 8) | 0x06, //(0x06)
        MESSAGE_STATUS_ERROR_OUT_OF_RANGE = (0x00 << 8) | 0x07, //(0x07)
        MESSAGE_STATUS_ERROR_BUFFER_FULL = (0x00 << 8) | 0x08, //(0x08)
        MESSAGE_STATUS_ERROR_PACKET_MISSING = (0x00 << 8) | 0x09, //(0x09)
        MESSAGE_STATUS_ERROR_INVALID_REGISTER = (0x00 << 8) | 0x0A, //(0x0A)
        MESSAGE_STATUS_ERROR_UPGRADE = (0x00 << 8) | 0x0B, //(0x0B)
        MESSAGE_STATUS_ERROR_BUSY = (0x00 << 8) | 0x0C, //(0x0C)

        MESSAGE_STATUS_ERROR_I2C_INIT = (0x00 << 8) | 0x30, //(0x30)
        MESSAGE_STATUS_ERROR_I2C_BUSY = (0x00 << 8) | 0x31, //(0x31)
        MESSAGE_STATUS_ERROR_I2C_FATAL = (0x00 << 8) | 0x32, //(0x32)
        MESSAGE_STATUS_ERROR_I2C_NO_ACK = (0x00 << 8) | 0x33, //(0x33)

        MESSAGE_STATUS_ERROR_FPGA_INIT = (0x00 << 8) | 0x40, //(0x40)
        MESSAGE_STATUS_ERROR_FPGA_RESET = (0x00 << 8) | 0x41, //(0x41)
        MESSAGE_STATUS_ERROR_SRAM_TEST = (0x00 << 8) | 0x42, //(0x42)
        MESSAGE_STATUS_ERROR_ADC_INIT = (0x00 << 8) | 0x43, //(0x43)
        MESSAGE_STATUS_ERROR_ADC_CONFIG = (0x00 << 8) | 0x44, //(0x44)
        MESSAGE_STATUS_ERROR_ETH_INIT = (0x00 << 8) | 0x45, //(0x45)
        MESSAGE_STATUS_ERROR_ARRAY_DETECTION_CONTROL = (0x00 << 8) | 0x46, //(0x46)
        MESSAGE_STATUS_ERROR_UNDEFINED_POSITION = (0x00 << 8) | 0x47,  //(0x47)

        MESSAGE_STATUS_ERROR_SD_WRITE = (0x00 << 8) | 0x60, //(0x60)
        MESSAGE_STATUS_ERROR_SD_READ = (0x00 << 8) | 0x61, //(0x61)
        MESSAGE_STATUS_ERROR_SD_NOT_READY = (0x00 << 8) | 0x62, //(0x62)
        MESSAGE_STATUS_ERROR_SD_START_WRITE = (0x00 << 8) | 0x63, //(0x63)
        MESSAGE_STATUS_ERROR_SD_START_READ = (0x00 << 8) | 0x64, //(0x64)
        MESSAGE_STATUS_ERROR_SD_STOP = (0x00 << 8) | 0x65, //(0x65)

        // __________ MEASURE SETTINGS FIELD 0x1xxx__________
        MEASURE_SETTINGS_RUNS = (0x10 << 8) | 0x01, //(0x1001)
        /// <summary>
        /// Measure settings share high byte 0x10, with low bytes 0x01 to 0x08 in unbroken order.
        /// </summary>
        MEASURE_SETTINGS_TRANSMISSION_SAMPLES = (0x10 << 8) | 0x02, //(0x1002)
        MEASURE_SETTINGS_STACKS = (0x10 << 8) | 0x03, //(0x1003)
        MEASURE_SETTINGS_AUTOSTACKS = (0x10 << 8) | 0x04, //(0x1004)
        MEASURE_SETTINGS_COLLECTION_SAMPLES = (0x10 << 8) | 0x05, //(0x1005)
        MEASURE_SETTINGS_DATA_MODE = (0x10 << 8) | 0x06, //(0x1006)
        MEASURE_SETTINGS_TIME_WINDOW = (0x10 << 8) | 0x07, //(0x1007)
        MEASURE_SETTINGS_ADC_CHANNEL = (0x10 << 8) | 0x08, //(0x1008)

        // __________ TRIG SETTINGS FIELD 0x2xxx__________
        TRIG_SETTINGS_SOURCE = (0x20 << 8) | 0x01, //(0x2001)
        /// <summary>
        /// Trigger settings use high byte 0x20 with the same unbroken 0x01 to 0x08 low-byte run.
        /// </summary>
        TRIG_SETTINGS_TIME_CONDITION = (0x20 << 8) | 0x02, //(0x2002)
        TRIG_SETTINGS_WHEEL_CONDITION = (0x20 << 8) | 0x03, //(0x2003)
        TRIG_SETTINGS_TRIG_CONDITION = (0x20 << 8) | 0x04, //(0x2004)
        TRIG_SETTINGS_WHEEL_MODE = (0x20 << 8) | 0x05, //(0x2005)
        TRIG_SETTINGS_WHEEL_DIRECTION = (0x20 << 8) | 0x06, //(0x2006)
        TRIG_SETTINGS_SYNC_CONTROL = (0x20 << 8) | 0x07, //(0x2007)
        TRIG_SETTINGS_SHOOTING_CHANNEL = (0x20 << 8) | 0x08, //(0x2008)

        // __________ WHEEL SETTINGS FIELD 0x3xxx__________
        WHEEL_SETTINGS_SELECTED_WHEEL_INDEX = (0x30 << 8) | 0x01, //(0x3001)
        /// <summary>
        /// Wheel settings use low bytes 0x01 to 0x06 and then 0x10 and 0x11, leaving 0x07 to 0x0F
        /// unused in this group.
        /// </summary>
        WHEEL_SETTINGS_WHEEL_CALIBRATION = (0x30 << 8) | 0x02, //(0x3002)
        WHEEL_SETTINGS_WHEEL_NAME = (0x30 << 8) | 0x03, //(0x3003)
        WHEEL_SETTINGS_WHEEL = (0x30 << 8) | 0x04, //(0x3004)
        WHEEL_SETTINGS_CLEAR_WHEEL = (0x30 << 8) | 0x05, //(0x3005)
        WHEEL_SETTINGS_HIGH_PERCISION_MODE = (0x30 << 8) | 0x06, //(0x3006)
        WHEEL_SETTINGS_WHEEL_ID = (0x30 << 8) | 0x10, //(0x3010)
        WHEEL_SETTINGS_WHEEL_TICKS = (0x30 << 8) | 0x11, //(0x3011)

        // __________ ARRAY DETECTION FIELD 0x4xxx__________
        ARRAY_DETECTION_CONTROL = (0x40 << 8) | 0x01, //(0x4001)
        /// <summary>
        /// The array detection group 0x40 holds three consecutive codes.
        /// </summary>
        ARRAY_DETECTION_SYNC = (0x40 << 8) | 0x02, //(0x4002)
        ARRAY_DETECTION_ANTENNA_POSITION = (0x40 << 8) | 0x03, //(0x4003)
        
        // __________ ANTENNA SETTINGS FIELD 0x5xxx__________
        ANTENNA_SETTINGS_SIGNAL_POSITION = (0x50 << 8) | 0x01, //(0x5001)
        /// <summary>
        /// Antenna settings use high byte 0x50 with low bytes 0x01 to 0x09.
        /// </summary>
        ANTENNA_SETTINGS_ZERO_LEVEL = (0x50 << 8) | 0x02, //(0x5002)
        ANTENNA_SETTINGS_ANTENNA_SEPARATION = (0x50 << 8) | 0x03, //(0x5003)
        ANTENNA_SETTINGS_CALIBRATION = (0x50 << 8) | 0x04, //(0x5004)
        ANTENNA_SETTINGS_CLIPPED_SAMPLES = (0x50 << 8) | 0x05, //(0x5005)
        ANTENNA_SETTINGS_SELECT_REPRATE = (0x50 << 8) | 0x06, //(0x5006)
        ANTENNA_SETTINGS_CHANNEL_ACTIVATED = (0x50 << 8) | 0x07, //(0x5007)
        ANTENNA_SETTINGS_ANTENNA_NUMBER = (0x50 << 8) | 0x08, //(0x5008)
        ANTENNA_SETTINGS_GPS_MODE = (0x50 << 8) | 0x09, //(0x5009)

        // __________ CONTROL COMMANDS FIELD 0x6xxx__________
        CONTROL_COMMANDS_START_MEASUREMENT = (0x60 << 8) | 0xAA, //(0x60AA)
        /// <summary>
        /// The three start variants are consecutive low bytes 0xAA to 0xAC. A range check on 0x60AA
        /// to 0x60AC therefore picks out exactly the starts, while trigger, pause, stop and
        /// simulate sit apart.
        /// </summary>
        CONTROL_COMMANDS_START_MEASUREMENT_SINGLECHANNEL = (0x60 << 8) | 0xAB, //(0x60AB)
        CONTROL_COMMANDS_START_MEASUREMENT_SINGLE_RECEIVER = (0x60 << 8) | 0xAC, //(0x60AC)
        CONTROL_COMMANDS_TRIG_SINGLE_TRACE = (0x60 << 8) | 0xAF, //(0x60AF)
        CONTROL_COMMANDS_PAUSE_MEASUREMENT = (0x60 << 8) | 0xBB, //(0x60BB)
        CONTROL_COMMANDS_STOP_MEASUREMENT = (0x60 << 8) | 0xCC, //(0x60CC)
        CONTROL_COMMANDS_SIMULATE_MEASUREMENT = (0x60 << 8) | 0xDD, //(0x60DD)

        // __________ MEASUREMENT DATA FIELD 0x7xxx__________
        MEASUREMENT_DATA_TRACE_DATA = (0x70 << 8) | 0x00, //(0x7000)
        /// <summary>
        /// Trace data has low byte 0x00, so its code is just the group 0x70 shifted up: 0x7000, or
        /// 28672.
        /// </summary>
        MEASUREMENT_DATA_MISSED_TRACE = (0x70 << 8) | 0x77, //(0x7077)

        // __________ OTHER DATA FIELD 0x8xxx__________
        OTHER_DATA_RELAY_MESSAGE_FROM_INTERNAL_GPS = (0x80 << 8) | 0x91, //(0x8091)
        /// <summary>
        /// Both relay-from-GPS codes use the GPS group bytes 0x91 and 0x92 as their low byte,
        /// matching INTERNAL_GPS and EXTERNAL_GPS in CommandGroupEnum.
        /// </summary>
        OTHER_DATA_RELAY_MESSAGE_FROM_EXTERNAL_GPS = (0x80 << 8) | 0x92, //(0x8092)
        OTHER_DATA_KEEP_ALIVE = (0x80 << 8) | 0xFF, //(0x80FF)

        // __________  GPS 0x91xx / 0x92xx __________
        INTERNAL_GPS_RELAY_MESSAGE_TO_INTERNAL_GPS = ((int)CommandGroupEnum.INTERNAL_GPS << 8) | 0x01, //(0x9101)
        /// <summary>
        /// From here the group byte is taken from CommandGroupEnum cast to int, because C# defines
        /// no shift on enum values. Changing INTERNAL_GPS, EXTERNAL_GPS, SYSTEM or WIFI there
        /// changes these codes too.
        /// </summary>
        INTERNAL_GPS_STOP_MESSAGES_FROM_INTERNAL_GPS = ((int)CommandGroupEnum.INTERNAL_GPS << 8) | 0x10, //(0x9110)
        INTERNAL_GPS_SAVE_INTERNAL_GPS_CONFIG = ((int)CommandGroupEnum.INTERNAL_GPS << 8) | 0x11, //(0x9111)
        INTERNAL_GPS_INTERNAL_GPS_BAUDRATE = ((int)CommandGroupEnum.INTERNAL_GPS << 8) | 0x60, //(0x9160)

        /// <summary>
        /// Both GPS groups use low byte 0x01 for relaying to the GPS and 0x60 for baud rate, so the
        /// two differ only in the high byte.
        /// </summary>
        EXTERNAL_GPS_RELAY_MESSAGE_TO_EXTERNAL_GPS = ((int)CommandGroupEnum.EXTERNAL_GPS << 8) | 0x01, //(0x9201)
        EXTERNAL_GPS_BAUDRATE = ((int)CommandGroupEnum.EXTERNAL_GPS << 8) | 0x60, //(0x9260)
        EXTERNAL_GPS_BYPASS_VOLTAGE_CONVERTER = ((int)CommandGroupEnum.EXTERNAL_GPS << 8) | 0x61, //(0x9261)

        
        // __________ SYSTEM FIELD 0xAAxx__________
        SYSTEM_STARTUP_STATUS = ((int)CommandGroupEnum.SYSTEM << 8) | 0x00, //(0xAA00)
        /// <summary>
        /// System codes share high byte 0xAA (43520 once shifted). Their low bytes cluster in
        /// blocks: registers and FPGA at 0x10 to 0x16, pins at 0x20 to 0x25 and LEDs at 0x30 to
        /// 0x35.
        /// </summary>
        SYSTEM_TEMPERATURE = ((int)CommandGroupEnum.SYSTEM << 8) | 0x01, //(0xAA01)
        SYSTEM_BATTERY = ((int)CommandGroupEnum.SYSTEM << 8) | 0x02, //(0xAA02)
        SYSTEM_PRODUCTION_LINE = ((int)CommandGroupEnum.SYSTEM << 8) | 0x03, //(0xAA03)
        SYSTEM_ANTENNA_SERIAL = ((int)CommandGroupEnum.SYSTEM << 8) | 0x04, //(0xAA04)
        SYSTEM_ANTENNA_ID = ((int)CommandGroupEnum.SYSTEM << 8) | 0x05, //(0xAA05)
        SYSTEM_ANTENNA_MODEL_ID = ((int)CommandGroupEnum.SYSTEM << 8) | 0x06, //(0xAA06)
        SYSTEM_HARDWARE_INFORMATION = ((int)CommandGroupEnum.SYSTEM << 8) | 0x07, //(0xAA07)
        SYSTEM_PERMISSIONS = ((int)CommandGroupEnum.SYSTEM << 8) | 0x08, //(0xAA08)
        SYSTEM_KEEP_ALIVE_INTERVAL = ((int)CommandGroupEnum.SYSTEM << 8) | 0x09, //(0xAA09)
        SYSTEM_READ_PARAMETERS = ((int)CommandGroupEnum.SYSTEM << 8) | 0x0A, //(0xAA0A)
        SYSTEM_SAVE_PARAMETERS_TO_FLASH = ((int)CommandGroupEnum.SYSTEM << 8) | 0x0B, //(0xAA0B)
        SYSTEM_ANTENNA_FREQUENCY = ((int)CommandGroupEnum.SYSTEM << 8) | 0x0C, //(0xAA0C)
        SYSTEM_REGISTER_FPGA = ((int)CommandGroupEnum.SYSTEM << 8) | 0x10, //(0xAA10)
        SYSTEM_REGISTER_ADC = ((int)CommandGroupEnum.SYSTEM << 8) | 0x12, //(0xAA12)
        SYSTEM_REGISTER_CLOCK = ((int)CommandGroupEnum.SYSTEM << 8) | 0x13, //(0xAA13)
        SYSTEM_FPGA_CLOCK = ((int)CommandGroupEnum.SYSTEM << 8) | 0x14, //(0xAA14)
        SYSTEM_FPGA_CONFIG_TABLE = ((int)CommandGroupEnum.SYSTEM << 8) | 0x15, //(0xAA15)
        SYSTEM_FPGA_CONFIG_TABLE_WITHTEMPERATURE = ((int)CommandGroupEnum.SYSTEM << 8) | 0x16, //(0xAA16)
        SYSTEM_PIN_BUSY = ((int)CommandGroupEnum.SYSTEM << 8) | 0x20, //(0xAA20)
        SYSTEM_PIN_COLLECT = ((int)CommandGroupEnum.SYSTEM << 8) | 0x21, //(0xAA21)
        SYSTEM_PIN_SELECT = ((int)CommandGroupEnum.SYSTEM << 8) | 0x22, //(0xAA22)
        SYSTEM_PIN_SPARE = ((int)CommandGroupEnum.SYSTEM << 8) | 0x23, //(0xAA23)
        SYSTEM_PIN_RESET = ((int)CommandGroupEnum.SYSTEM << 8) | 0x24, //(0xAA24)
        SYSTEM_PIN_SELECT2 = ((int)CommandGroupEnum.SYSTEM << 8) | 0x25, //(0xAA25)
        SYSTEM_LED_CONTROL = ((int)CommandGroupEnum.SYSTEM << 8) | 0x30, //(0xAA30)
        SYSTEM_LED_MANUAL = ((int)CommandGroupEnum.SYSTEM << 8) | 0x31, //(0xAA31)
        SYSTEM_LED_GREEN_LEFT = ((int)CommandGroupEnum.SYSTEM << 8) | 0x32, //(0xAA32)
        SYSTEM_LED_GREEN_RIGHT = ((int)CommandGroupEnum.SYSTEM << 8) | 0x33, //(0xAA33)
        SYSTEM_LED_RED = ((int)CommandGroupEnum.SYSTEM << 8) | 0x34, //(0xAA34)
        SYSTEM_LED_BLUE = ((int)CommandGroupEnum.SYSTEM << 8) | 0x35, //(0xAA35)
        SYSTEM_PROTOCOLSTRUCTURE = ((int)CommandGroupEnum.SYSTEM << 8) | 0x41, //(0xAA41)
        /// <summary>
        /// Group and command byte are both 0xAA here, giving 0xAAAA, or 43690.
        /// </summary>
        SYSTEM_FILE_TRANSFER = ((int)CommandGroupEnum.SYSTEM << 8) | 0xAA, //(0xAAAA)        
        SYSTEM_UPGRADE_FIRMWARE = ((int)CommandGroupEnum.SYSTEM << 8) | 0xBB, //(0xAABB)
        SYSTEM_UPGRADE_FPGA = ((int)CommandGroupEnum.SYSTEM << 8) | 0xCC, //(0xAACC)
        
        /// <summary>
        /// These two carry only a low byte, so their high byte is 0x00. As 0x00BB and 0x00CC they
        /// fall in the message status range and share low bytes with SYSTEM_UPGRADE_FIRMWARE and
        /// SYSTEM_UPGRADE_FPGA, and value &gt;&gt; 8 gives 0, not 0xAA.
        /// </summary>
        UpgradeFirmware = 0xBB, 
        UpgradeFpga = 0xCC,
        
        /// <summary>
        /// These SD card codes live in the SYSTEM group at 0xD0 and 0xD1, apart from the SD status
        /// errors in the zero group.
        /// </summary>
        SYSTEM_SD_CARD_MAX_BLOCK = ((int)CommandGroupEnum.SYSTEM << 8) | 0xD0, //(0xAAD0)
        SYSTEM_SD_CARD_MAX_BUSY = ((int)CommandGroupEnum.SYSTEM << 8) | 0xD1, //(0xAAD1)
        SYSTEM_DUMP_INTERNAL_FLASH = ((int)CommandGroupEnum.SYSTEM << 8) | 0xDD, //(0xAADD)
        /// <summary>
        /// SYSTEM_BROADCAST is 0xAAF0. That differs from CommandEnum.Broadcast, which is
        /// ushort.MaxValue and therefore numerically equal to None here (65535).
        /// </summary>
        SYSTEM_BROADCAST = ((int)CommandGroupEnum.SYSTEM << 8) | 0xF0, //(0xAAF0)
        SYSTEM_COLLECTION_SOFTWARE_IP = ((int)CommandGroupEnum.SYSTEM << 8) | 0xFF, //(0xAAFF)

        /// <summary>
        /// Declared last, this code still sorts by value between the GPS groups and SYSTEM
        /// (0x9001), since declaration order does not affect enum values.
        /// </summary>
        WIFI_TEST_MSG = ((int)CommandGroupEnum.WIFI << 8) | 0x01, //(0x9001)
    }
}
