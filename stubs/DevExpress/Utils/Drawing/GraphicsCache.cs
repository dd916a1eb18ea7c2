// Stand-in for DevExpress.Utils.Drawing.GraphicsCache and its helpers (DevExpress WinForms, not served
// by any package registry). It wraps a System.Drawing.Graphics and draws straight onto it.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace DevExpress.Utils.Drawing
{
    public class GraphicsClipState
    {
        internal GraphicsClipState(Region region)
        {
            Region = region;
        }

        internal Region Region { get; }
    }

    public class GraphicsClipInfo
    {
        private readonly GraphicsCache cache;

        internal GraphicsClipInfo(GraphicsCache cache)
        {
            this.cache = cache;
        }

        public GraphicsClipState SaveAndSetClip(Rectangle rect)
        {
            var state = new GraphicsClipState(cache.Graphics.Clip);
            cache.Graphics.SetClip(rect, CombineMode.Intersect);
            return state;
        }

        public void RestoreClipRelease(GraphicsClipState state)
        {
            if (state == null)
                return;
            cache.Graphics.Clip = state.Region;
            state.Region.Dispose();
        }
    }

    public class GraphicsPaint
    {
        public void DrawRectangle(Graphics g, Color color, float width, Rectangle rect)
        {
            using (var pen = new Pen(color, width))
                g.DrawRectangle(pen, rect);
        }
    }

    public class GraphicsCache : IDisposable
    {
        private readonly Dictionary<Color, SolidBrush> brushes = new Dictionary<Color, SolidBrush>();

        public GraphicsCache(Graphics graphics)
        {
            Graphics = graphics;
            ClipInfo = new GraphicsClipInfo(this);
            Paint = new GraphicsPaint();
        }

        public Graphics Graphics { get; }

        public GraphicsClipInfo ClipInfo { get; }

        public GraphicsPaint Paint { get; }

        public Brush GetSolidBrush(Color color)
        {
            if (!brushes.TryGetValue(color, out var brush))
                brushes[color] = brush = new SolidBrush(color);
            return brush;
        }

        public void FillRectangle(Brush brush, Rectangle rect)
        {
            Graphics.FillRectangle(brush, rect);
        }

        public void DrawString(string text, Font font, Brush brush, Rectangle rect, StringFormat format)
        {
            Graphics.DrawString(text, font, brush, rect, format);
        }

        /// <summary>Draws text turned by <paramref name="angle"/> degrees (90 = bottom-up) inside the rectangle.</summary>
        public void DrawVString(string text, Font font, Brush brush, Rectangle rect, StringFormat format, int angle)
        {
            GraphicsState state = Graphics.Save();
            Graphics.TranslateTransform(rect.X + rect.Width / 2f, rect.Y + rect.Height / 2f);
            Graphics.RotateTransform(-angle);
            bool swap = angle % 180 != 0;
            float w = swap ? rect.Height : rect.Width, h = swap ? rect.Width : rect.Height;
            Graphics.DrawString(text, font, brush, new RectangleF(-w / 2, -h / 2, w, h), format);
            Graphics.Restore(state);
        }

        public void DrawImage(Image image, Point point)
        {
            if (image != null)
                Graphics.DrawImage(image, point);
        }

        public void Dispose()
        {
            foreach (var brush in brushes.Values)
                brush.Dispose();
            brushes.Clear();
        }
    }
}

namespace DevExpress.Utils.Drawing.Helpers
{
    public class Win32SubclasserException
    {
        public static bool Allow { get; set; } = true;
    }
}
