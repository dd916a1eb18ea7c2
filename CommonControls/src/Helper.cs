using System;
using System.Drawing;
using System.Windows.Forms;
using QuadaLor.Core;

namespace CommonControls
{
    /// <summary>
    /// Helpers shared by CommonControls and the program. Talon.Helper holds the same
    /// GetFontToFitControl and GetImageHeight; they live here so both layers can use them.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Icon of the host program, set once by the main window and used by every dialog. Null
        /// means the default form icon.
        /// </summary>
        public static Icon HostIcon { get; set; }

        /// <summary>
        /// percentageFreeSpace is a fraction, for example 0.8 for 80% of the area left after the
        /// image width. Example: an area of 160x40 and measured text of 80x10 give a zoom of min(2,
        /// 4) = 2, so a 9 pt font becomes 18 pt. The font is never smaller than minimumFontSize;
        /// with minimumFontSize 0 the result is null when the zoom is not positive, such as when
        /// the image is wider than the control. Empty text returns the control's own font. A newly
        /// created font belongs to the caller.
        /// </summary>
        public static Font GetFontToFitControl(Control ctrl, float percentageFreeSpace, string text, int imageWidth, int minimumFontSize = 0)
        {
            Font fontToFit = null;
            if (!string.IsNullOrEmpty(text))
            {
                Size areaSize = new Size((int)(percentageFreeSpace * (ctrl.ClientRectangle.Width - imageWidth)), (int)(percentageFreeSpace * ctrl.ClientRectangle.Height));
                using (var grf = ctrl.CreateGraphics())
                {
                    var currSize = grf.MeasureString(text, ctrl.Font);
                    var zoomFactor = Math.Min(areaSize.Width / (float)currSize.Width, areaSize.Height / (float)currSize.Height);
                    if (zoomFactor > 0 || minimumFontSize > 0)
                    {
                        fontToFit = new Font(ctrl.Font.FontFamily, Math.Max(ctrl.Font.Size * zoomFactor, minimumFontSize), FontStyle.Regular);
                    }
                }
            }
            else
            {
                fontToFit = ctrl.Font;
            }
            return fontToFit;
        }

        /// <summary>
        /// Image size for a control of the given height, chosen by the limits in Constants.
        /// </summary>
        public static int GetImageHeight(int controlHeight)
        {
            int imageHeight = 64;
            // Only the 48x48 limit decides the result. Above it the image is 90% of the control
            // height (100 gives 90). Below it the size is 48. Exactly at the limit it is 64.
            if (controlHeight > Constants.HeightLimitFor48x48Image)
            {
                imageHeight = (int)(0.9 * controlHeight);
            }
            else if (controlHeight < Constants.HeightLimitFor48x48Image)
            {
                imageHeight = 48;
            }
            else if (controlHeight < Constants.HeightLimitFor32x32Image)
            {
                imageHeight = 32;
            }
            else if (controlHeight < Constants.HeightLimitFor16x16Image)
            {
                imageHeight = 16;
            }

            return imageHeight;
        }

        /// <summary>
        /// Image size that fits a control of the given height with margin pixels free above and
        /// below, e.g. 30 with margin 2 gives 26. Small heights give zero or negative sizes, which
        /// callers skip.
        /// </summary>
        public static int GetImageHeight(int controlHeight, int margin)
        {
            return controlHeight - 2 * margin;
        }
    }
}
