using System.Drawing;
using System.Drawing.Imaging;
using CommonControls;
using Xunit;

namespace Talon.Tests.CommonControls
{
    /// <summary>
    /// The drawing canvas of the swath views (combine dialog) and radargrams: what is drawn on it
    /// reaches the bitmap that is shown (one block copy through kernel32's RtlCopyMemory, mapped
    /// for Mono by CommonControls.dll.config).
    /// </summary>
    public class DirectBitmapTests
    {
        [Fact]
        public void GetBitmap_CopiesTheCanvas()
        {
            using (var canvas = new DirectBitmap(8, 4, PixelFormat.Format24bppRgb, fillBackground: true))
            {
                using (var brush = new SolidBrush(Color.FromArgb(255, 10, 20, 30)))
                    canvas.FillRectangle(brush, new Rectangle(5, 2, 1, 1), false);
                using (var shown = canvas.GetBitmap(new Bitmap(8, 4, PixelFormat.Format24bppRgb)))
                {
                    Assert.Equal(Color.FromArgb(255, 10, 20, 30), shown.GetPixel(5, 2));
                    Assert.Equal(Color.FromArgb(255, 255, 255, 255), shown.GetPixel(4, 2));
                }
            }
        }
    }
}
