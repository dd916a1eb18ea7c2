// Part of the stand-in for DevExpress (DevExpress WinForms, not served by any package registry): raises
// the events of repository items (editor settings) for the in-place editors of the vertical grid,
// with an editor as sender, as the editors of the real library do.
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraVerticalGrid
{
    internal static class RepositoryItemEvents
    {
        /// <summary>The editor of a repository item was clicked.</summary>
        internal static void RaiseClick(RepositoryItem item, object editor)
        {
            item.RaiseClick(editor);
        }

        /// <summary>A look-up editor got a new value; the sender is a LookUpEdit holding it.</summary>
        internal static void RaiseLookUpEditValueChanged(RepositoryItemLookUpEdit item, object value)
        {
            var edit = new LookUpEdit();
            edit.EditValue = value;
            item.RaiseEditValueChanged(edit);
        }
    }
}
