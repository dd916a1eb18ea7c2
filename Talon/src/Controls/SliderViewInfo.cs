/*
 * Holds slider layout. It reserves a band at the top for the percentage label, supplies the
 * painter and computes the thumb outline.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraEditors.ViewInfo;


namespace Talon.Controls
{
	public class SliderViewInfo : TrackBarViewInfo
	{
		public SliderViewInfo(RepositoryItem item) : base(item)
		{
		}
		public SliderObjectPainter SliderPainter
		{
			get { return GetSliderPainter(); }
		}
		public new RepositoryItemSlider Item
		{
			get { return base.Item as RepositoryItemSlider; }
		}
		public Orientation Orientation
		{
			get { return Orientation.Horizontal; }
		}
		protected override void CalcContentRect(Rectangle bounds)
		{
			RepositoryItemSlider item = Item;
			Rectangle r = bounds;
			if (item.ShowPercentage)
			{
				int percentageHeight = Item.PercentageHeight;
				// Moves the top edge down and shrinks the height; bounds height 40 with
				// PercentageHeight 15 gives a content rect 15 lower and 25 high.
				r = new Rectangle(new Point(bounds.X, bounds.Y + percentageHeight), new Size(bounds.Width, bounds.Height - percentageHeight));
			}
			base.CalcContentRect(r);
		}
		/// <summary>
		/// Each call, and so each read of SliderPainter, creates a new painter.
		/// </summary>
		public virtual SliderObjectPainter GetSliderPainter()
		{
			return new SliderObjectPainter();
		}

		public override Point[] RectThumbRegion
		{
			get
			{
				SliderObjectPainter painter = SliderPainter;
				Rectangle ContentRect = ((BaseControlViewInfo)this).ContentRect;
				int thumbTop = 0;
				int thumbBottom = 0;
				int trackCenterY = (TrackLineRect.Bottom - TrackLineRect.Top) / 2 + TrackLineRect.Top;
				// Content height 30 gives 26; height 12 gives 8, which is under 10, so 10 is used.
				int height = ContentRect.Height - 4;
				if (height < 10)
				{
					height = ContentRect.Height - 2;
				}
				// Every listed style, TickStyle.None included, gives the same span.
				switch (TickStyle)
				{
					case TickStyle.BottomRight:
						thumbTop = trackCenterY - height / 2;
						thumbBottom = trackCenterY + height / 2;
						break;
					case TickStyle.TopLeft:
						thumbTop = trackCenterY - height / 2;
						thumbBottom = trackCenterY + height / 2;
						break;
					case TickStyle.None:
					case TickStyle.Both:
						thumbTop = trackCenterY - height / 2;
						thumbBottom = trackCenterY + height / 2;
						break;
				}
				int thumbHeight = Math.Max(painter.GetThumbBestHeight(this), thumbBottom - thumbTop);
				int thumbWidth = painter.GetThumbBestWidth(this);
				// The larger of thumb height and width sets the side of a square of offsets around
				// ThumbPos.
				int val = Math.Max(thumbHeight, thumbWidth);
				int delta = val / 2;
				int[,] pnts = new[,] {
		{-val / 2, delta},
		{-val / 2, -delta},
		{val / 2, -delta},
		{val / 2, delta},
					  {-val / 2, delta}};
				Point[] rect = new Point[5];
				TransformPoints(pnts, rect, ThumbPos);
				// The Y values are replaced by the computed span, so only the X values come from
				// the transform; track top 20, bottom 24 and height 26 give top 9 and bottom 35.
				rect[0].Y = thumbTop;
				rect[1].Y = thumbBottom;
				rect[2].Y = thumbBottom;
				rect[3].Y = thumbTop;
				rect[4].Y = thumbTop;
				return rect;
			}
		}
	}
}
