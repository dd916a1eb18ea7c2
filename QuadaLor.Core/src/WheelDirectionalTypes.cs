namespace QuadaLor.Core
{
    /// <summary>
    /// Defines three wheel direction types, numbered 0 to 2.
    /// </summary>
    public enum WheelDirectionalTypes
    {
        SingleDirectional = 0,
        TwoWay = 1,
        Automatic = 2,
    }
}
