/*
 * Output formats that a total station's position data may arrive in.
 */
namespace RaptorData
{
    public enum TotalStationOutputFormatEnum
    {
        Trimble = 0,
        PseudoNmea = 1
    }
}
