// Stand-in for the DevExpress.Utils.Drawing painter chain (ObjectPainter, ObjectInfoArgs,
// UltraFlatButtonObjectPainter, ...; DevExpress WinForms, not served by any package registry).
// The Windows Forms controls paint themselves; these classes keep the members project painters
// override and call, and draw simply with GDI+ when they are called.
using System;
using System.Drawing;
using DevExpress.Skins;

namespace DevExpress.Utils.Drawing
{
    [Flags]
    public enum ObjectState
    {
        Normal = 0,
        Hot = 1,
        Pressed = 2,
        Disabled = 4,
        Selected = 8
    }

    public class ObjectInfoArgs
    {
        public Rectangle Bounds { get; set; }

        public ObjectState State { get; set; }

        public GraphicsCache Cache { get; set; }

        public Graphics Graphics => Cache?.Graphics;
    }

    public class StyleObjectInfoArgs : ObjectInfoArgs
    {
        public AppearanceObject Appearance { get; set; } = new AppearanceObject();
    }

    public class ObjectPainter
    {
        public static void DrawObject(GraphicsCache cache, ObjectPainter painter, ObjectInfoArgs e)
        {
            if (painter == null || e == null)
                return;
            GraphicsCache old = e.Cache;
            e.Cache = cache;
            try
            {
                painter.DrawObject(e);
            }
            finally
            {
                e.Cache = old;
            }
        }

        public virtual void DrawObject(ObjectInfoArgs e)
        {
        }
    }

    public class StyleObjectPainter : ObjectPainter
    {
    }

    public class UltraFlatButtonObjectPainter : StyleObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            var style = (e as StyleObjectInfoArgs)?.Appearance ?? new AppearanceObject();
            if ((e.State & ObjectState.Pressed) != 0)
                DrawPressed(e, style);
            else if ((e.State & ObjectState.Hot) != 0)
                DrawHotBorder(e, style);
            else if (e is StyleObjectInfoArgs se)
                DrawNormalBorder(se);
        }

        protected virtual Color GetHotBorderColor(ObjectInfoArgs e, bool pressed)
        {
            return SystemColors.Highlight;
        }

        public virtual Color GetBorderColor(ObjectInfoArgs e)
        {
            return SystemColors.ControlDark;
        }

        protected virtual void DrawNormalBorder(StyleObjectInfoArgs e)
        {
            var r = e.Bounds;
            r.Width -= 1;
            r.Height -= 1;
            e.Cache.Paint.DrawRectangle(e.Graphics, GetBorderColor(e), 1f, r);
        }

        protected virtual void DrawHotBorder(ObjectInfoArgs e, AppearanceObject style)
        {
            var r = e.Bounds;
            r.Width -= 1;
            r.Height -= 1;
            e.Cache.Paint.DrawRectangle(e.Graphics, GetHotBorderColor(e, false), 1f, r);
        }

        protected virtual void DrawPressed(ObjectInfoArgs e, AppearanceObject style)
        {
            if (!style.BackColor.IsEmpty)
                e.Cache.FillRectangle(e.Cache.GetSolidBrush(style.BackColor), e.Bounds);
            var r = e.Bounds;
            r.Width -= 1;
            r.Height -= 1;
            e.Cache.Paint.DrawRectangle(e.Graphics, GetHotBorderColor(e, true), 1f, r);
        }
    }

    public class RotateObjectPaintHelper
    {
        /// <summary>Draws the skin element turned by <paramref name="angle"/> degrees around the centre of its bounds.</summary>
        public void DrawRotated(GraphicsCache cache, SkinElementInfo info, SkinElementPainter painter, float angle)
        {
            var g = cache.Graphics;
            var state = g.Save();
            var r = info.Bounds;
            g.TranslateTransform(r.X + r.Width / 2f, r.Y + r.Height / 2f);
            g.RotateTransform(angle);
            g.TranslateTransform(-(r.X + r.Width / 2f), -(r.Y + r.Height / 2f));
            painter.Draw(cache, info);
            g.Restore(state);
        }
    }
}
