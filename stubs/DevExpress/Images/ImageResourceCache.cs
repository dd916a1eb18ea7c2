// Stand-in for DevExpress.Images.ImageResourceCache (DevExpress WinForms, not served by any package
// registry), the library of built-in icons addressed by paths such as
// "images/status/error_32x32.png". The icons themselves cannot be had: each path gets a blank
// placeholder of the size its name gives (16x16 when it names none), made once and kept. The
// permission icon (a padlock, which the settings tiles draw beside a setting that is locked) is
// drawn as a simple padlock, so a locked tile does not look like a check box.
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;

namespace DevExpress.Images
{
    public class ImageResourceCache
    {
        private static readonly Regex SizePattern = new Regex(@"_(\d+)x(\d+)\.\w+$");
        private readonly Dictionary<string, Image> images = new Dictionary<string, Image>();

        public static ImageResourceCache Default { get; } = new ImageResourceCache();

        public Image GetImage(string path)
        {
            lock (images)
            {
                if (path != null && images.TryGetValue(path, out var image))
                    return image;
                Match match = SizePattern.Match(path ?? string.Empty);
                int width = match.Success ? int.Parse(match.Groups[1].Value) : 16;
                int height = match.Success ? int.Parse(match.Groups[2].Value) : 16;
                var bitmap = new Bitmap(width, height);
                using (var g = Graphics.FromImage(bitmap))
                {
                    if (path != null && path.Contains("bopermission"))
                    {
                        using (var shackle = new Pen(Color.DimGray, width / 8f))
                            g.DrawArc(shackle, width / 4f, 1, width / 2f, height / 2f, 180, 180);
                        g.FillRectangle(Brushes.Goldenrod, width / 8f, height / 2f - 1, width * 3 / 4f, height / 2f);
                    }
                    else
                        g.DrawRectangle(Pens.Gray, 0, 0, width - 1, height - 1);
                }
                if (path != null)
                    images[path] = bitmap;
                return bitmap;
            }
        }
    }
}
