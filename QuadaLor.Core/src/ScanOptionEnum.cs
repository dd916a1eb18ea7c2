namespace QuadaLor.Core
{
    /// <summary>
    /// Defines whether a scan runs without (0) or with (1) an FPGA error check.
    /// </summary>
    public enum ScanOptionEnum
    {
        WithoutFpgaErrorCheck = 0,
        WithFpgaErrorCheck = 1,
    }
}
