/*
 * Command group codes, matching the high bytes used in CommandWithGroupsEnum. None is -1, so it
 * equals no byte value.
 */
namespace QuadaLor.Core
{
    public enum CommandGroupEnum
    {
        None = -1,
        MESSAGE_STATUS = 0x00,
        MEASURE_SETTINGS = 0x10,
        TRIG_SETTINGS = 0x20,
        WHEEL_SETTINGS = 0x30,
        ARRAY_DETECTION = 0x40,
        ANTENNA_SETTINGS = 0x50,
        CONTROL_COMMANDS = 0x60,
        MEASUREMENT_DATA = 0x70,
        OTHER_DATA = 0x80,
        WIFI = 0x90,
        INTERNAL_GPS = 0x91,
        EXTERNAL_GPS = 0x92,
        SYSTEM = 0xAA,
        RemoveAnswer = 0xFF,
    }
}
