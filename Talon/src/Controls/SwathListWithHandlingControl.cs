/*
 * Shows the project's swaths in a multi-select list and turns user actions into events for the
 * main window. LoadData stores the project, subscribes to measure start and stop, and calls
 * RefreshData. RefreshData rebinds the list from the project and then calls UpdateButtons.
 * UpdateButtons enables Open and Delete from the measuring state and the selection count. Handlers
 * that may run off the UI thread go back to it through BeginInvoke before they touch controls.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using QuadaLor.Core;
using QuadaLor.Language;

using RaptorData;

namespace Talon.Controls
{
    /// <summary>
    /// The swath list view of the main window: lists the swaths of the project and lets the user
    /// open one, delete the selected ones or close the view.
    /// </summary>
    public partial class SwathListWithHandlingControl : XtraUserControl
    {
        private IProject _project;
        private IReceiverManager _arrayController;

        /// <summary>
        /// The swath to open.
        /// </summary>
        public event EventHandler<SwathInfo> SwathSelectedEvent;

        /// <summary>
        /// Raised after swaths were deleted from the project, with the deleted swaths.
        /// </summary>
        public event EventHandler<List<ISwath>> DeleteSwathsEvent;

        public event EventHandler CloseEvent;

        public SwathListWithHandlingControl()
        {
            InitializeComponent();
            InitLanguage();
        }

        /// <summary>
        /// Subscribes to the measure progress; call once per control.
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            _project = project;
            _arrayController = arrayController;
            // With a null manager there is no subscription, so the buttons follow only selection
            // changes and refreshes, not the start or end of a measurement.
            if (arrayController != null)
            {
                arrayController.StartAndStopMeasureProgressEvent += ArrayController_StartAndStopMeasureProgressEvent;
            }
            RefreshData();
        }

        /// <summary>
        /// Reads the swath list of the project again.
        /// </summary>
        public void RefreshData()
        {
            // RefreshData may be called from any thread; off the UI thread it queues itself and
            // returns, so binding always happens on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshData));
                return;
            }
            // Without a project, swaths is null and the DataSource becomes null, which empties the
            // list.
            List<ISwath> swaths = _project?.GetSwaths(-1, false);
            swathListControl1.DataSource = swaths != null ? new BindingList<ISwath>(swaths) : null;
            // Rebinding changes the selection, so the button states are worked out again
            // afterwards.
            UpdateButtons();
        }

        private void InitLanguage()
        {
            labelControlTitle.Text = Resources.SwathList_Text;
            simpleButtonOpen.Text = Resources.OpenSwath_Text;
            simpleButtonDelete.Text = Resources.DeleteSwaths_Text;
            simpleButtonClose.Text = Resources.Close_text;
        }

        private void UpdateButtons()
        {
            // No project counts as not measuring.
            bool measuring = _project != null && _project.ProjectStatus.MeasureOngoing;
            bool anySelected = swathListControl1.SelectedItems.Count > 0;
            // Open needs exactly one selected swath, while Delete needs at least one, and both
            // stay off while measuring. For example, three selected and not measuring gives Open
            // disabled and Delete enabled.
            simpleButtonOpen.Enabled = !measuring && swathListControl1.SelectedItems.Count == 1;
            simpleButtonDelete.Enabled = !measuring && anySelected;
        }

        private void SwathListControl1_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }

        private void SwathListControl1_SwathSelectedEvent(object sender, SwathInfo e)
        {
            // A double click or Enter goes through the Open button's state, so it is ignored while
            // measuring or when several swaths are selected.
            if (simpleButtonOpen.Enabled)
            {
                SwathSelectedEvent?.Invoke(this, e);
            }
        }

        private void SimpleButtonOpen_Click(object sender, EventArgs e)
        {
            if (swathListControl1.SelectedItem is SwathInfo swath)
            {
                SwathSelectedEvent?.Invoke(this, swath);
            }
        }

        private void SimpleButtonDelete_Click(object sender, EventArgs e)
        {
            // The selection is copied into its own list before any rebinding, so the later delete
            // and event still use it.
            List<ISwath> selected = swathListControl1.SelectedItems.Cast<ISwath>().ToList();
            if (selected.Count == 0)
                return;

            // The confirmation shows the number of swaths, and any answer other than Yes cancels.
            if (XtraMessageBox.Show(string.Format(Resources.M_ThisWillDeleteSwaths_WithCount_String, selected.Count),
                    Resources.DeleteSwaths_Text, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) != DialogResult.Yes)
                return;

            // On failure the message is shown, but the list is still reread and DeleteSwathsEvent
            // is still raised with the whole selection.
            if (!_project.DeleteSwath(selected, out string message))
            {
                XtraMessageBox.Show(message, Resources.DeleteSwaths_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            RefreshData();
            DeleteSwathsEvent?.Invoke(this, selected);
        }

        private void SimpleButtonClose_Click(object sender, EventArgs e)
        {
            CloseEvent?.Invoke(this, EventArgs.Empty);
        }

        private void SwathListWithHandlingControl_VisibleChanged(object sender, EventArgs e)
        {
            // The list is read again each time the view is shown, so new swaths appear.
            if (Visible && _project != null)
            {
                RefreshData();
            }
        }

        private void ArrayController_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateButtons));
                return;
            }
            UpdateButtons();
        }
    }
}
