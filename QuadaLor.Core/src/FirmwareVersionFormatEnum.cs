/*
 * Firmware version format selector, currently with a single member.
 */
namespace QuadaLor.Core
{
    public enum FirmwareVersionFormatEnum
    {
        HexFourLastDigits
    }
}
