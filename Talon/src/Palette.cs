using System;
using System.Drawing;
using System.Linq;

namespace Talon
{
    /// <summary>
    /// Defines a palette for conversion from data value in a trace to a color
    /// </summary>
    public class Palette : IPalette
    {
        #region Consts
        // the size of the palette; for the moment it should be 256 (8 bpp)
        private const int PaletteCount = 256;
        #endregion

        #region Fields
        private int contrast = 1;
        /// <summary>
        /// Static, so it is shared by every palette.
        /// </summary>
        private static int maxContrast = 200;
        private readonly int[] paletteColors = new int[PaletteCount];
        private readonly double factorForContrastCalculation = 1.0;
        private readonly int factorForIntDataType = 24;
        private readonly int factorForShortDataType = 8;
        #endregion

        /// <summary>
        /// Constructor; builds a simple palette
        /// </summary>
        public Palette()
        {
            // 256 / 256 = 1, packed into the three colour bytes as 0x010101. Entry i is the grey
            // i,i,i, for example 128 gives 0x808080.
            int colorStep = PaletteCount / paletteColors.Length;
            colorStep = (colorStep << 16) | (colorStep << 8) | colorStep;
            for (int i = 0; i < paletteColors.Length; i++)
            {
                paletteColors[i] = colorStep * i;
            }

            // determine the factor which is applied on contrast when changed
            // this depends on the number of palette colors
            factorForContrastCalculation = (Math.Log(paletteColors.Length) / Math.Log(2));
            factorForContrastCalculation = MaxContrast / factorForContrastCalculation;
        }

        #region Properties
        /// <summary>
        /// Changes the contrast of the palette
        /// </summary>
        /// <remarks>Use values between 0 and max.
        /// Palette colors will stretch from the middle of the palette, black on one end, white on the other</remarks>
        public int Contrast
        {
            get
            {
                return contrast;
            }

            set
            {
                double factor;
                int color;

                contrast = value;

                // 2^(contrast / 25): contrast 0 gives 1, 25 gives 2, and 200 gives 256.
                factor = Math.Pow(2, ((double)contrast) / factorForContrastCalculation);

                double col;
                // The centre is 127.5. Entries are stretched away from it by the factor: with
                // factor 2, i = 0 gives -127.5, clamped to 0, and i = 200 gives 272.5, clamped to
                // 255.
                float x = (float)(paletteColors.Length / 2.0 - 0.5);

                for (int i = 0; i < paletteColors.Length; i++)
                {
                    col = i - x;
                    col *= factor;
                    col += x;
                    if (col < 0)
                    {
                        col = 0;
                    }

                    if (col > 255)
                    {
                        col = 255;
                    }

                    // Truncation toward zero; the value is already within 0 to 255.
                    color = (int)col;
                    color = (color << 16) | (color << 8) | color;
                    paletteColors[i] = color;
                }
            }
        }

        /// <summary>
        /// Gets/sets maximum contrast
        /// </summary>
        /// <remarks>Will change the factor for determining contrast parameter</remarks>
        public static int MaxContrast
        {
            get
            {
                return maxContrast;
            }

            set
            {
                maxContrast = value;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Converts a data value from a trace to a color
        /// </summary>
        /// <param name="traceData">This will determine the color with which the pixel is rendered</param>
        /// <returns>A specific color depending on palette and contrast</returns>
        public Color ApplyPalette(short traceData)
        {
            // Adding 32767 shifts the range to -1 to 65534, and >> 8 brings it to -1 to 255. A
            // value of 0 maps to 127.
            int index = (traceData + short.MaxValue) >> factorForShortDataType;
            if (index < 0)
            {
                index = 0;
            }
            else if (index > PaletteCount)
            {
                index = PaletteCount;
            }

            return Color.FromArgb(paletteColors[index]);
        }
        public Color ApplyPalette(int traceData)
        {
            // Adding in long avoids int overflow. The sum runs from -1 to 2^32 - 2, and >> 24
            // gives -1 to 255; a value of 0 maps to 127.
            int index = (int)((traceData + (long)int.MaxValue) >> factorForIntDataType);
            if (index < 0)
            {
                index = 0;
            }
            else if (index >= PaletteCount)
            {
                index = 255;
            }

            return Color.FromArgb(paletteColors[index]);
        }
        #endregion
    }
}
