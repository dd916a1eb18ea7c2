namespace QuadaLor.Core
{
    /// <summary>
    /// Defines two total station output formats with values 0 and 1.
    /// </summary>
    public enum TotalStationOutputFormatEnum
    {
        Trimble = 0,
        LeicaPseudoNmea = 1,
    }
}
