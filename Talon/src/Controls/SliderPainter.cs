/*
 * Paints the slider's content by handing its track info to the SliderObjectPainter from
 * SliderViewInfo, and paints the border after the content.
 */
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors.Repository;

namespace Talon.Controls
{
public class SliderPainter : TrackBarPainter
{
	protected override void DrawContent(ControlGraphicsInfoArgs info)
	{
		var viewInfo = info.ViewInfo as SliderViewInfo;
		// The track info takes the full content bounds and the view info's current state before
		// drawing.
		viewInfo.TrackInfo.Bounds = info.Bounds;
		viewInfo.TrackInfo!.State = viewInfo.TrackInfo.ViewInfo.State;
		ObjectPainter.DrawObject(info.Cache, viewInfo.SliderPainter, viewInfo.TrackInfo);
	}
	protected override bool IsDrawBorderLast(ControlGraphicsInfoArgs info)
	{
		// True makes the border draw after the content.
		return true;
	}
}
}
