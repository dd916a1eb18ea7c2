namespace QuadaLor.Core
{
    /// <summary>
    /// Defines a side, with None as 0, Left as 1 and Right as 2.
    /// </summary>
    public enum SideEnum
    {
        None = 0,
        Left = 1,
        Right = 2,
    }
}
