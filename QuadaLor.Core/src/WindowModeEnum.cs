namespace QuadaLor.Core
{
    /// <summary>
    /// Defines the window mode, FullScreen as 0 and Normal as 1.
    /// </summary>
    public enum WindowModeEnum
    {
        FullScreen = 0,
        Normal = 1,
    }
}
