namespace Talon.Controls
{
    /// <summary>
    /// Instance of this enum determine User Control behevior.
    /// </summary>
    public enum DepthScalePreferencesEnum
    {
        /// <summary>
        /// Chooses whether the vertical scale is labelled in time or in depth.
        /// </summary>
        Time, Depth
    }
}
