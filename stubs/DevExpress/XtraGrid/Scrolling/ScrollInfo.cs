// Stand-in for DevExpress XtraGrid.Scrolling.ScrollInfo (DevExpress WinForms, not served by any package
// registry): the scroll bar state of a grid view, read from the scroll bars of the DataGridView that
// shows the view. GridView keeps one in its private field "scrollInfo", which project code reads by
// reflection.
using System;
using System.Windows.Forms;

namespace DevExpress.XtraGrid.Scrolling
{
    public class ScrollInfo
    {
        private readonly Func<ScrollBar> _vertical;
        private readonly Func<ScrollBar> _horizontal;

        internal ScrollInfo(Func<ScrollBar> vertical, Func<ScrollBar> horizontal)
        {
            _vertical = vertical;
            _horizontal = horizontal;
        }

        public bool VScrollVisible => _vertical()?.Visible ?? false;
        public bool HScrollVisible => _horizontal()?.Visible ?? false;
        public int VScrollSize => VScrollVisible ? _vertical().Width : SystemInformation.VerticalScrollBarWidth;
        public int HScrollSize => HScrollVisible ? _horizontal().Height : SystemInformation.HorizontalScrollBarHeight;
    }
}
