using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using RaptorData;

namespace Talon.Controls
{
    /// <summary>
    /// List of the swaths of a project (the caller binds DataSource to the swaths). A double
    /// click or Enter on a swath raises SwathSelectedEvent with it.
    /// </summary>
    public class SwathListControl : ListBoxControl
    {
        public event EventHandler<SwathInfo> SwathSelectedEvent;

        public SwathListControl()
        {
            DisplayMember = "Name";
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            RaiseSwathSelected();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Enter)
            {
                RaiseSwathSelected();
            }
        }

        private void RaiseSwathSelected()
        {
            if (SelectedItem is SwathInfo swath)
            {
                SwathSelectedEvent?.Invoke(this, swath);
            }
        }
    }
}
