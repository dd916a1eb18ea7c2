// Part of the DevExpress stand-in, no DevExpress type: the base of its popup windows (the hint
// window, the wait form's window).
using System.Windows.Forms;

namespace DevExpress.Utils
{
    /// <summary>
    /// A topmost popup window that takes no keyboard focus (a Form shown under Mono takes it).
    /// </summary>
    public abstract class TopmostPopupControl : Control
    {
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                // WS_POPUP in place of WS_CHILD; WS_EX_TOOLWINDOW | WS_EX_TOPMOST.
                cp.Style = (cp.Style & ~0x40000000) | unchecked((int)0x80000000);
                cp.ExStyle = 0x80 | 0x08;
                return cp;
            }
        }
    }
}
