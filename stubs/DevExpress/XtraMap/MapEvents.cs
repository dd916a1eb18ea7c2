// Stand-in for DevExpress XtraMap (DevExpress.XtraMap; not served by any registry; the map renderer is not rebuilt):
// the event arguments, delegates and enums of the map that the project handles or sets.
using System;
using DevExpress.Map;

namespace DevExpress.XtraMap
{
    /// <summary>
    /// How the map draws. The stand-in always draws with GDI+; the value is only kept.
    /// </summary>
    public enum RenderMode
    {
        Auto,
        DirectX,
        GdiPlus
    }

    public enum OpenStreetMapKind
    {
        Standard
    }

    /// <summary>
    /// Unit of the Cartesian coordinate system.
    /// </summary>
    public enum MeasureUnit
    {
        Meter
    }

    public class MapItemClickEventArgs : EventArgs
    {
        public MapItemClickEventArgs(MapItem item)
        {
            Item = item;
        }

        public MapItem Item { get; }
    }

    public delegate void MapItemClickEventHandler(object sender, MapItemClickEventArgs e);

    /// <summary>
    /// The visible area of the map: its top-left and bottom-right corners.
    /// </summary>
    public class ViewportChangedEventArgs : EventArgs
    {
        public ViewportChangedEventArgs(CoordPoint topLeft, CoordPoint bottomRight)
        {
            TopLeft = topLeft;
            BottomRight = bottomRight;
        }

        public CoordPoint TopLeft { get; }

        public CoordPoint BottomRight { get; }
    }

    public delegate void ViewportChangedEventHandler(object sender, ViewportChangedEventArgs e);

    public class DataLoadedEventArgs : EventArgs
    {
    }

    public delegate void DataLoadedEventHandler(object sender, DataLoadedEventArgs e);

    public class DataAdapterChangedEventArgs : EventArgs
    {
    }

    public delegate void DataAdapterChangedEventHandler(object sender, DataAdapterChangedEventArgs e);
}
