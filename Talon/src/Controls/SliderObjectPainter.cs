/*
 * Draws a horizontal slider: background, track line, round thumb and an optional percentage label.
 * DrawObject sets the order, and the thumb is drawn over the line. Tick points and the marker hook
 * draw nothing.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;

namespace Talon.Controls
{
	public class SliderObjectPainter : TrackBarObjectPainter
	{
		public SliderObjectPainter()
		{ }

		protected internal virtual TrackBarInfoCalculator GetCalculator(SliderViewInfo viewInfo)
		{
			return new TrackBarInfoCalculator(viewInfo, this);
		}

		public override void DrawObject(ObjectInfoArgs e)
		{
			// The as-cast yields null for any other argument type, so only TrackBarObjectInfoArgs
			// can be drawn.
			TrackBarObjectInfoArgs pe = e as TrackBarObjectInfoArgs;
			this.DrawBackground(pe);
			if (this.AllowTick(pe.ViewInfo))
				this.DrawPoints(pe);
			this.DrawTrackLine(pe);
			this.DrawThumb(pe);
			this.DrawMarker(pe);
			if (((SliderViewInfo)(object)pe.ViewInfo).Item.ShowPercentage)
				this.DrawPercentage(pe);
		}

		public void DrawPercentage(TrackBarObjectInfoArgs e)
		{
			Graphics cache = e.Graphics;
			// Math.Max keeps the divisor nonzero when Maximum equals Minimum; min 0, max 100, value
			// 50 gives 50/100.
			string percentageString = String.Format("{0:P0}", (float)(e.ViewInfo.Value - e.ViewInfo.Item.Minimum) / (float)Math.Max(1, e.ViewInfo.Item.Maximum - e.ViewInfo.Item.Minimum));
			using (Font fnt = new Font("Arial", 8))
			{
				SizeF sz = cache.MeasureString(percentageString, fnt);
				// Centres the text over the bounds at y 0, the band above the content that
				// CalcContentRect reserves; left 10, right 210, text width 30 gives x = 100 + 10 -
				// 15 = 95.
				cache.DrawString(percentageString, fnt, Brushes.Blue, new Point((int)((e.ViewInfo.Bounds.Right - e.ViewInfo.Bounds.Left) / 2 + e.ViewInfo.Bounds.Left - sz.Width / 2), 0));
			}
		}

		public override void DrawTrackLine(TrackBarObjectInfoArgs e)
		{
			Graphics cache = e.Graphics;
			using (Pen pen = new Pen(Color.Blue, 2.0f))
			{
				// Draw blue line from the beginning to the thumb.
				cache.DrawLine(pen, e.ViewInfo.TrackLineRect.Location, new Point(e.ViewInfo.ThumbBounds.Left, e.ViewInfo.TrackLineRect.Top));

				// Draw red line from the end of the thumb to the end.
				pen.Color = Color.Red;
				cache.DrawLine(pen, e.ViewInfo.ThumbBounds.Right, e.ViewInfo.TrackLineRect.Top, e.ViewInfo.TrackLineRect.Right, e.ViewInfo.TrackLineRect.Top);
			}
		}

		public override void DrawThumb(TrackBarObjectInfoArgs e)
		{
			var cache = e.Graphics;
			Image? thumbImage = ((SliderViewInfo)(object)e.ViewInfo).Item.ThumbImage;
			cache.FillEllipse(Brushes.White, e.ViewInfo.ThumbBounds);
			using (Pen pen = new Pen(Color.Blue, 2.0f))
			{
				cache.DrawEllipse(pen, e.ViewInfo.ThumbBounds);
			}
			// Inflating by -3 shrinks each side by 3 pixels, so a 20x20 thumb shows its image in a
			// 14x14 square inside the blue ring.
			Rectangle drawingThumbImageRectangle = e.ViewInfo.ThumbBounds;
			drawingThumbImageRectangle.Inflate(-3, -3);
			if (thumbImage != null)
			{
				cache.DrawImage(thumbImage, drawingThumbImageRectangle);
			}
		}

		/// <summary>
		/// Left empty, so no tick marks are drawn.
		/// </summary>
		public override void DrawPoints(TrackBarObjectInfoArgs e, bool bMirror)
		{
		}


		public override void DrawBackground(TrackBarObjectInfoArgs e)
		{
			base.DrawBackground(e);
		}

		/// <summary>
		/// Empty hook that derived painters can override to draw over the thumb.
		/// </summary>
		public virtual void DrawMarker(TrackBarObjectInfoArgs e)
		{
		}
	}
}
