/*
 * Whether GPS data arrives through the master receiver or a PC serial port.
 */
namespace QuadaLor.Core
{
    public enum GpsConnectionMethodEnum
    {
        MasterReceiver,
        PcSerialPort
    }
}
