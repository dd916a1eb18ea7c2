/*
 * Bundles a dialog result, a handled object, a cancel flag and selection information.
 */
using System.Windows.Forms;

namespace Talon
{
    public class CloseWithObjectEventArgs
    {
        public DialogResult Result;
        public object HandledObject;
        public bool Cancel;
        public SelectionInfo SelectionInfo;
    }
}
