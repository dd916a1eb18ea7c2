using System;
using System.Drawing;


namespace Talon
{
    /// <summary>
    /// Grayscale palette of 256 entries, each holding equal red, green and blue bytes.
    /// </summary>
    public class Palette : IPalette
    {
        private const int PaletteCount = 256;

        private static int maxContrast = 200;

        private int contrast = 1;
        private readonly int[] paletteColors = new int[PaletteCount];
        private readonly double factorForContrastCalculation = 1.0;
        private readonly int factorForIntDataType = 24;
        private readonly int factorForShortDataType = 8;

        // Constructor
        public Palette()
        {
            // Calculate the color values. Equal red, green and blue
            // gives gray scale.
            int stepSize = PaletteCount / paletteColors.Length;
            // stepSize is 256 / 256 = 1, so color is 0x010101 and entry i becomes i in each
            // channel, e.g. entry 128 is 0x808080.
            int color = (stepSize << 16) | (stepSize << 8) | stepSize;

            for (int i = 0; i < paletteColors.Length; i++)
            {
                paletteColors[i] = color * i;
            }

            // Calculate the factor needed when increasing/decreasing the contrast.
            // contrast_value = maxContrast / log2(paletteColors.Length)
            // I.e. "If I want to reach maxContrast when I'm at paletteColors.Length,
            // how much do I need to increase per level?"
            factorForContrastCalculation = Math.Log(paletteColors.Length) / Math.Log(2);
            // With 256 entries log2 gives 8, so the default factor is 200 / 8 = 25; a contrast of
            // 25 then doubles the slope.
            factorForContrastCalculation = MaxContrast / factorForContrastCalculation;
        }

        // Gets or sets the contrast level.
        public int Contrast
        {
            get => contrast;
            set
            {
                contrast = value;
                // The slope is 2^(contrast / factor); contrast 0 gives slope 1, and negative
                // values flatten the palette.
                double factor = Math.Pow(2, contrast / factorForContrastCalculation);

                // Calculate the color for each index, with applied contrast
                // Don't let color exceed the limits (i.e. 256 = 0xff)
                int color;
                double newValue;
                // The midpoint 127.5 stays fixed, so contrast stretches the values around
                // mid-gray.
                float movePoint = (float) (paletteColors.Length / 2 - 0.5);

                for (int i = 0; i < paletteColors.Length; i++)
                {
                    newValue = i - movePoint;
                    newValue = newValue * factor + movePoint;
                    if (newValue < 0) newValue = 0;
                    // Clamping to 0..255 keeps every value inside one byte, so channels never
                    // spill into each other.
                    if (newValue > PaletteCount - 1) newValue = PaletteCount - 1;

                    // Calculate the color value
                    color = (int) newValue;
                    // The clamped level is copied into all three channels, keeping the entry gray.
                    color = (color << 16) | (color << 8) | color;
                    paletteColors[i] = color;
                }
            }
        }

        // Gets or sets the maximum contrast level
        public static int MaxContrast
        {
            get => maxContrast;
            set => maxContrast = value;
        }

        /// <summary>
        /// Converts a trace data short value to a color value in this palette.
        /// </summary>
        /// <param name="traceData">The trace data value that will be converted to an color value.</param>
        /// <returns>The color value that corresponds to the selected value of trace data.</returns>
        public Color ApplyPalette(short traceData)
        {
            // Convert to value between 0 to 255. 
            int index = (traceData + short.MaxValue) >> factorForShortDataType;

            // Limit values if needed.
            if (index < 0)
            {
                index = 0;
            }
            else if (index > PaletteCount)
            {
                index = PaletteCount;
            }

            // Color.FromArgb with this int gives an alpha byte of zero.
            return Color.FromArgb(paletteColors[index]);
        }

        /// <summary>
        /// Converts a trace data int value to a color value in this palette.
        /// </summary>
        /// <param name="traceData">The trace data value that will be converted to an color value.</param>
        /// <returns>The color value that corresponds to the selected value of trace data.</returns>
        public Color ApplyPalette(int traceData)
        {
            // Convert to value between -128 and 127, then to value between 0 to 255. 
            int index = (int) ((traceData + (long) int.MaxValue) >> factorForIntDataType);

            // Limit values if needed.
            if (index < 0)
            {
                // The sum is computed in long so adding int.MaxValue cannot overflow; shifting by
                // 24 maps the full int range to 0..255, e.g. 0 gives 127.
                index = 0;
            }
            else if (index >= PaletteCount)
            {
                // Clamping to PaletteCount - 1 keeps the index inside the array.
                index = PaletteCount - 1;
            }

            return Color.FromArgb(paletteColors[index]);
        }
    }
}
