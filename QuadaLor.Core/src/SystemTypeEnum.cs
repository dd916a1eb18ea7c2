namespace QuadaLor.Core
{
    /// <summary>
    /// Defines the system type, with NotDetermined as 0 and three further kinds numbered 1 to 3.
    /// </summary>
    public enum SystemTypeEnum
    {
        NotDetermined = 0,
        Unspecified = 1,
        Raptor = 2,
        Crossover = 3,
    }
}
