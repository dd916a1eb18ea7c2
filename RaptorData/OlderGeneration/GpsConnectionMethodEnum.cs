/*
 * Whether GPS data arrives through the master receiver or a PC serial port.
 */
namespace RaptorData
{
    public enum GpsConnectionMethodEnum
    {
        MasterReceiver = 0,
        PcSerialPort = 1
    }
}
