namespace QuadaLor.Core
{
    /// <summary>
    /// Defines the unit system, Metric as 0 and Imperial as 1.
    /// </summary>
    public enum UnitSystemEnum
    {
        Metric = 0,
        Imperial = 1,
    }
}
