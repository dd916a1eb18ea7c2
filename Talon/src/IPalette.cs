using System.Drawing;

namespace Talon
{
    /// <summary>
    /// Raw data must be converted to the colors to display it as an image. The conversion is dynamic and can be altered by changing
    /// the contrast and ApplyPalette function.
    /// </summary>
    public interface IPalette
    {
        /// <summary>
        /// Contrast value.
        /// </summary>
        public int Contrast { get; set; }

        /// <summary>
        /// Transform raw short data to a color.
        /// </summary>
        /// <param name="traceData">Raw trace data.</param>
        /// <returns>Color of this raw data.</returns>
        public Color ApplyPalette(short traceData);

        /// <summary>
        /// Transform raw int data to a color.
        /// </summary>
        /// <param name="traceData">Raw trace data.</param>
        /// <returns>Color of this raw data.</returns>
        public Color ApplyPalette(int traceData);
    }
}
