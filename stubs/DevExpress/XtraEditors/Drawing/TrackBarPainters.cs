// Stand-in for DevExpress.XtraEditors.Drawing (DevExpress WinForms, not served by any package
// registry): editor painters and the track bar's object painters. Project painters subclass them;
// the defaults draw a plain track (line, ticks, thumb) with GDI+.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors.Drawing
{
    public class ControlGraphicsInfoArgs
    {
        public ControlGraphicsInfoArgs(BaseControlViewInfo viewInfo, GraphicsCache cache, Rectangle bounds)
        {
            ViewInfo = viewInfo;
            Cache = cache;
            Bounds = bounds;
        }

        public BaseControlViewInfo ViewInfo { get; }

        public GraphicsCache Cache { get; }

        public Rectangle Bounds { get; }

        public Graphics Graphics => Cache.Graphics;
    }

    public class BaseEditPainter
    {
        /// <summary>Draws the editor: content, and the border before or after it.</summary>
        public virtual void Draw(ControlGraphicsInfoArgs info)
        {
            if (!IsDrawBorderLast(info))
                DrawBorder(info);
            DrawContent(info);
            if (IsDrawBorderLast(info))
                DrawBorder(info);
        }

        protected virtual void DrawContent(ControlGraphicsInfoArgs info)
        {
        }

        protected virtual void DrawBorder(ControlGraphicsInfoArgs info)
        {
        }

        protected virtual bool IsDrawBorderLast(ControlGraphicsInfoArgs info)
        {
            return false;
        }
    }

    public class TrackBarPainter : BaseEditPainter
    {
        protected override void DrawContent(ControlGraphicsInfoArgs info)
        {
            if (info.ViewInfo is TrackBarViewInfo viewInfo)
            {
                viewInfo.TrackInfo.Bounds = info.Bounds;
                viewInfo.TrackInfo.State = viewInfo.State;
                ObjectPainter.DrawObject(info.Cache, viewInfo.GetTrackPainter(), viewInfo.TrackInfo);
            }
        }
    }

    public class TrackBarObjectInfoArgs : ObjectInfoArgs
    {
        public TrackBarObjectInfoArgs(TrackBarViewInfo viewInfo)
        {
            ViewInfo = viewInfo;
        }

        public TrackBarViewInfo ViewInfo { get; }
    }

    public class TrackBarObjectPainter : ObjectPainter
    {
        public override void DrawObject(ObjectInfoArgs e)
        {
            var args = (TrackBarObjectInfoArgs)e;
            DrawBackground(args);
            if (AllowTick(args.ViewInfo))
                DrawPoints(args);
            DrawTrackLine(args);
            DrawThumb(args);
        }

        public virtual void DrawBackground(TrackBarObjectInfoArgs e)
        {
        }

        public void DrawPoints(TrackBarObjectInfoArgs e)
        {
            DrawPoints(e, false);
            if (e.ViewInfo.TickStyle == TickStyle.Both)
                DrawPoints(e, true);
        }

        /// <summary>Draws a tick per step below the track (above it when mirrored).</summary>
        public virtual void DrawPoints(TrackBarObjectInfoArgs e, bool bMirror)
        {
            var vi = e.ViewInfo;
            int min = vi.Item.Minimum, max = vi.Item.Maximum;
            if (max <= min)
                return;
            Rectangle track = vi.TrackLineRect;
            // Ticks here fall at a fixed twentieth of the range, at least 1 (0 to 100 gives a tick
            // every 5, 0 to 10 a tick every 1), rather than at the track bar's TickFrequency as in
            // DevExpress.
            int step = Math.Max(1, (max - min) / 20);
            int y = bMirror ? track.Top - 6 : track.Bottom + 3;
            for (int v = min; v <= max; v += step)
            {
                int x = vi.ValueToPoint(v);
                e.Graphics.DrawLine(SystemPens.ControlDark, x, y, x, y + 3);
            }
        }

        public virtual void DrawTrackLine(TrackBarObjectInfoArgs e)
        {
            Rectangle r = e.ViewInfo.TrackLineRect;
            e.Graphics.FillRectangle(SystemBrushes.ControlDark, r);
        }

        public virtual void DrawThumb(TrackBarObjectInfoArgs e)
        {
            Rectangle r = e.ViewInfo.ThumbBounds;
            e.Graphics.FillRectangle((e.State & ObjectState.Disabled) != 0 ? SystemBrushes.ControlLight : SystemBrushes.Highlight, r);
            e.Graphics.DrawRectangle(SystemPens.ControlDarkDark, r.X, r.Y, r.Width - 1, r.Height - 1);
        }

        public virtual bool AllowTick(TrackBarViewInfo viewInfo)
        {
            return viewInfo.TickStyle != TickStyle.None;
        }

        public virtual int GetThumbBestHeight(TrackBarViewInfo viewInfo)
        {
            return 18;
        }

        public virtual int GetThumbBestWidth(TrackBarViewInfo viewInfo)
        {
            return 10;
        }
    }

    public class SkinTrackBarObjectPainter : TrackBarObjectPainter
    {
        public SkinTrackBarObjectPainter(ISkinProvider provider)
        {
            Provider = provider;
        }

        public ISkinProvider Provider { get; }

        public override void DrawTrackLine(TrackBarObjectInfoArgs e)
        {
            DrawSkinTrackLineCore(e, e.ViewInfo.TrackLineRect);
        }

        protected virtual void DrawSkinTrackLineCore(TrackBarObjectInfoArgs e, Rectangle bounds)
        {
            var info = new SkinElementInfo(GetTrack(e.ViewInfo), bounds);
            new RotateObjectPaintHelper().DrawRotated(e.Cache, info, SkinElementPainter.Default, GetTrackLineRotateAngle(e.ViewInfo));
        }

        protected SkinElement GetTrack(TrackBarViewInfo viewInfo)
        {
            // This stub gives a new plain element with a fixed colour for any viewInfo and never
            // asks Provider for a skin, whereas DevExpress takes the track element from the active
            // skin.
            return new SkinElement("Track", SystemColors.ControlDark);
        }

        /// <summary>0 for a horizontal track, 90 for a vertical one.</summary>
        protected float GetTrackLineRotateAngle(TrackBarViewInfo viewInfo)
        {
            return viewInfo.TrackBarOrientation == Orientation.Vertical ? 90f : 0f;
        }

        /// <summary>The part of the track between its start and the thumb.</summary>
        protected Rectangle GetFilledRect(TrackBarObjectInfoArgs e)
        {
            Rectangle track = e.ViewInfo.TrackLineRect;
            int thumbCentre = e.ViewInfo.ThumbBounds.Left + e.ViewInfo.ThumbBounds.Width / 2;
            return Rectangle.FromLTRB(track.Left, track.Top, Math.Max(track.Left, thumbCentre), track.Bottom);
        }
    }
}
