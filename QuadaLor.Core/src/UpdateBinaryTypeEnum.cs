namespace QuadaLor.Core
{
    /// <summary>
    /// Defines the two update binary kinds, Firmware as 0 and FPGA as 1.
    /// </summary>
    public enum UpdateBinaryTypeEnum
    {
        Firmware = 0,
        FPGA = 1,
    }
}
