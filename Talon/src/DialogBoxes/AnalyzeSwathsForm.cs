/*
 * A dialog that hosts a swath position filter control. The caller passes the project and swaths in
 * through LoadData, and the user adjusts the filter. When the user clicks OK, the control saves
 * its data and its filtered positions are copied into FilteredPositionsPerSwath. The form restores
 * its stored size on load and saves the size again on closing.
 */
using DevExpress.XtraEditors;
using CommonControls;
using QuadaLor.Core;
using RaptorData;
using System;
using System.Collections.Generic;

namespace Talon.DialogBoxes
{
    public partial class AnalyzeSwathsForm : XtraForm
    {
        public AnalyzeSwathsForm()
        {
            InitializeComponent();
            Icon = CommonControls.Helper.HostIcon;
        }

        // Public properties
        public double FilterDistance { get { return swathPositionsFilterControl1.FilterDistance; } }

        public bool[] GpsFixFilter { get { return swathPositionsFilterControl1.GpsFixFilter; } }

        /// <summary>
        /// Stays null until the Use filter button is clicked, so after Cancel the caller reads null
        /// here.
        /// </summary>
        public Dictionary<int, CoordinateTraceInfoListAndProperties> FilteredPositionsPerSwath;

        // Methods
        public void LoadData(ProjectInfo project, List<ISwath> swathList, double filterDistance, bool[] gpsFixFilter)
        {
            swathPositionsFilterControl1.LoadData(project, swathList, filterDistance, gpsFixFilter);
        }

        /// <summary>
        /// Pairs with ResizeBegin, which suspends the control's layout; the refresh then repaints
        /// it at the final size.
        /// </summary>
        private void AnalyzeSwathsForm_ResizeEnd(object sender, EventArgs e)
        {
            // Resume layout of the swath position filter control
            swathPositionsFilterControl1.ResumeLayout();
            swathPositionsFilterControl1.Refresh();
        }

        private void AnalyzeSwathsForm_Load(object sender, EventArgs e)
        {
            // A stored size with zero width or height is ignored, and the form keeps its designer
            // size.
            var lastSize = Properties.Settings.Default.AnalyzeSwathFormSize;
            if (lastSize.Width > 0 && lastSize.Height > 0)
                Size = lastSize;
        }

        /// <summary>
        /// The filtered positions are copied even when SaveData fails; that failure is only logged.
        /// The button's DialogResult.OK then closes the modal form.
        /// </summary>
        private void SimpleButtonUseFilterAndClose_Click(object sender, EventArgs e)
        {
            // Only save data if we decided to use the filter result
            if (!swathPositionsFilterControl1.SaveData(out var error))
                Logger.WriteLog(LogLevelEnum.Error, $"Save data for swath filter failed with error {error}");

            // Save the filter results so it is accessible from the caller
            FilteredPositionsPerSwath = swathPositionsFilterControl1.FilteredPositionsPerSwath;
        }

        private void AnalyzeSwathsForm_ResizeBegin(object sender, EventArgs e)
        {
            // Suspend layout of the swath position filter control while resizing
            swathPositionsFilterControl1.SuspendLayout();
        }

        private void BackgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {

        }

        private void AnalyzeSwathsForm_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Save form size
            if (Width > 100 && Height > 100)
            {
                // A size of 100 pixels or less in either dimension is not saved, so a shrunken
                // window is not restored next time.
                Properties.Settings.Default.AnalyzeSwathFormSize = Size;
                Properties.Settings.Default.Save();
            }
        }
    }
}
