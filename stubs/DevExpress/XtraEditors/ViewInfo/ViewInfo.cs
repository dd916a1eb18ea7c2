// Stand-in for DevExpress.XtraEditors.ViewInfo (DevExpress WinForms, not served by any package
// registry): the view infos that hold a control's bounds and state for its painter. Project
// classes subclass them; the stand-in controls call them when the state changes.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.ViewInfo
{
    public class BaseControlViewInfo
    {
        public Rectangle Bounds { get; set; }

        public Rectangle ContentRect { get; protected set; }

        public ObjectState State { get; set; }

        public Control OwnerControl { get; protected set; }

        /// <summary>Sets the bounds and works out the content rectangle.</summary>
        public virtual void CalcViewInfo(Rectangle bounds)
        {
            Bounds = bounds;
            CalcContentRect(bounds);
        }

        protected virtual void CalcContentRect(Rectangle bounds)
        {
            ContentRect = bounds;
        }

        internal void ChangeState(ObjectState newState)
        {
            if (newState == State)
                return;
            OnBeforeStateChanged(newState);
            State = newState;
        }

        protected virtual void OnBeforeStateChanged(ObjectState newState)
        {
        }
    }

    public class BaseStyleControlViewInfo : BaseControlViewInfo
    {
    }

    public class SimpleButtonViewInfo : BaseStyleControlViewInfo
    {
        public SimpleButtonViewInfo(SimpleButton owner)
        {
            OwnerControl = owner;
        }
    }

    public class BaseEditViewInfo : BaseStyleControlViewInfo
    {
        public BaseEditViewInfo(RepositoryItem item)
        {
            Item = item;
        }

        public RepositoryItem Item { get; }

        /// <summary>The look-and-feel of the editor that uses the item (the default one when none).</summary>
        public UserLookAndFeel LookAndFeel => (OwnerControl as TrackBarControl)?.LookAndFeel ?? UserLookAndFeel.Default;

        internal void SetOwner(Control owner)
        {
            OwnerControl = owner;
        }
    }
}

namespace DevExpress.XtraEditors.ViewInfo
{
    /// <summary>Track bar layout: the track line across the content, the thumb at the value.</summary>
    public class TrackBarViewInfo : BaseEditViewInfo
    {
        public TrackBarViewInfo(RepositoryItem item) : base(item)
        {
            TrackInfo = new TrackBarObjectInfoArgs(this);
        }

        public new RepositoryItemTrackBar Item => base.Item as RepositoryItemTrackBar;

        public TrackBarObjectInfoArgs TrackInfo { get; }

        public int Value { get; set; }

        public TickStyle TickStyle { get; set; } = TickStyle.BottomRight;

        internal Orientation TrackBarOrientation { get; set; } = Orientation.Horizontal;

        public Rectangle TrackLineRect { get; private set; }

        public Rectangle ThumbBounds { get; private set; }

        /// <summary>The x position of the thumb's centre.</summary>
        public int ThumbPos => ValueToPoint(Value);

        public virtual TrackBarObjectPainter GetTrackPainter()
        {
            return new TrackBarObjectPainter();
        }

        protected override void CalcContentRect(Rectangle bounds)
        {
            base.CalcContentRect(bounds);
            var painter = GetTrackPainter();
            int thumbWidth = painter.GetThumbBestWidth(this), thumbHeight = painter.GetThumbBestHeight(this);
            int centreY = bounds.Top + bounds.Height / 2;
            TrackLineRect = new Rectangle(bounds.Left + thumbWidth / 2, centreY - 2, Math.Max(0, bounds.Width - thumbWidth), 4);
            ThumbBounds = new Rectangle(ThumbPos - thumbWidth / 2, centreY - thumbHeight / 2, thumbWidth, thumbHeight);
        }

        internal int ValueToPoint(int value)
        {
            int min = Item?.Minimum ?? 0, max = Item?.Maximum ?? 10;
            if (max <= min)
                return TrackLineRect.Left;
            value = Math.Max(min, Math.Min(max, value));
            return TrackLineRect.Left + (int)((long)(value - min) * TrackLineRect.Width / (max - min));
        }

        /// <summary>The outline of the thumb (closed polygon).</summary>
        public virtual Point[] RectThumbRegion
        {
            get
            {
                Rectangle r = ThumbBounds;
                return new[] { new Point(r.Left, r.Bottom), new Point(r.Left, r.Top), new Point(r.Right, r.Top), new Point(r.Right, r.Bottom), new Point(r.Left, r.Bottom) };
            }
        }

        /// <summary>Places template offsets (x, y pairs) around the thumb position on the track line.</summary>
        protected void TransformPoints(int[,] points, Point[] result, int thumbPos)
        {
            int centreY = TrackLineRect.Top + TrackLineRect.Height / 2;
            for (int i = 0; i < result.Length && i < points.GetLength(0); i++)
                result[i] = TrackBarOrientation == Orientation.Horizontal
                    ? new Point(thumbPos + points[i, 0], centreY + points[i, 1])
                    : new Point(centreY + points[i, 1], thumbPos + points[i, 0]);
        }
    }

    public class TrackBarInfoCalculator
    {
        public TrackBarInfoCalculator(TrackBarViewInfo viewInfo, TrackBarObjectPainter painter)
        {
            ViewInfo = viewInfo;
            Painter = painter;
        }

        public TrackBarViewInfo ViewInfo { get; }

        public TrackBarObjectPainter Painter { get; }
    }
}
