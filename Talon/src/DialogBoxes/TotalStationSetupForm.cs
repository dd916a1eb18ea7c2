/*
 * Runs the dialog that records a new total station setup and shows serial data while it is open.
 * LoadData must be called first: it keeps the caller's list and gives the setup control an empty
 * setup plus the count of setups already saved. The OK handler asks the control to validate and
 * save, then appends the setup to the kept list only if it shares enough reference points with an
 * earlier setup. The caller reads the result back through TotalStationSetups. Closing the form
 * cleans up the serial viewer, and resizing shows or hides that viewer depending on the form's
 * height.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using CommonControls;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using Talon.Controls;

namespace Talon.DialogBoxes
{
    public partial class TotalStationSetupForm : XtraForm
    {
        public TotalStationSetupForm()
        {
            InitializeComponent();
            Icon = CommonControls.Helper.HostIcon;
        }

        private RaptorData.TotalStationSetupList totalStationSetups;
        private Size OriginalSize;

        private IContainer components;

        public void LoadData(IProject project, QuadaLor.Core.NET.ITotalStationSetupList setupList)
        {
            // A null list becomes a new empty one, so Count is 0 and the OK handler skips the
            // shared-point check for a first setup.
            if (setupList == null) setupList = new RaptorData.TotalStationSetupList();
            var setup = new RaptorData.TotalStationSetup();

            // The caller's list is kept by reference, so setups added on OK land in the caller's
            // list and are also returned by TotalStationSetups.
            totalStationSetups = (RaptorData.TotalStationSetupList)setupList;
            totalStationSetupControl1.InitializeControl(null, null);
            totalStationSetupControl1.LoadData(project, setup, totalStationSetups.Count);
            serialDataViewer1.LoadData(project, null);
        }

        private void SimpleButtonOK_Click(object sender, EventArgs e)
        {
            // If the control refuses to save, its error is shown and the dialog stays open with
            // nothing added.
            if (!totalStationSetupControl1.SaveData(out string error))
            {
                MessageBox.Show(error, Resources.TotalStationSetup_Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
            else
            {
                if (totalStationSetups.Count > 0)
                {
                    bool connectionFound = false;
                    for (int i = 0; i < totalStationSetups.Count; i++)
                    {
                        // This counts the IDs in the current configuration that are missing from
                        // setup i. Example: current A, B, C against saved B, C, D leaves only A,
                        // so the count is 1.
                        int noCommonCount = totalStationSetupControl1.TotalStationSetupConfiguration.Select(o1 => o1.ID).Except(((RaptorData.TotalStationSetup)totalStationSetups[i]).Select(o => o.ID)).Count();
                        // Configuration size minus the missing count gives the points shared with
                        // setup i. In the example this is 3 minus 1, which is 2, so a link is
                        // found.
                        if (totalStationSetupControl1.TotalStationSetupConfiguration.Count - noCommonCount >= 2)
                        {
                            connectionFound = true;
                            break;
                        }
                    }

                    if (!connectionFound)
                    {
                        // The warning lists each saved setup's point IDs, numbered from 1, so the
                        // user can see which points a new setup could share.
                        string message = $"{Resources.M_CurrentTieinPointDoesNotShareReferencePoints_Text}\n";

                        for (int i = 0; i < totalStationSetups.Count; i++)
                        {
                            message += string.Format("{0} {1}: {2}\n", Resources.Setup_Text, i + 1, string.Join(", ", ((RaptorData.TotalStationSetup)totalStationSetups[i]).Select(o => o.ID)));
                        }
                        message += $"{Resources.M_CurrentSetupWillNotBeSaved_Text}";
                        MessageBox.Show(message, Resources.TotalStationSetups_Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        return;
                    }
                }
                // Points are sorted by ID before they are stored.
                List<QuadaLor.Core.NET.ITotalStationReferencePoint> ListToSave = totalStationSetupControl1.TotalStationSetupConfiguration.OrderBy(o => o.ID).ToList();
                totalStationSetups.Add(new RaptorData.TotalStationSetup(ListToSave));
                // The OK button has no DialogResult of its own: Mono closes a modal form as soon as
                // one is set, before this handler, so a refused setup closed the dialog. The dialog
                // closes here, once the setup is accepted; a refused one keeps it open.
                DialogResult = DialogResult.OK;
            }
        }

        private void TotalStationSetupForm_Load(object sender, EventArgs e)
        {

        }
        public RaptorData.TotalStationSetupList TotalStationSetups { get { return totalStationSetups; } }
        private void TotalStationSetupForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The serial viewer is cleaned up on every close, whether through OK, Cancel or the
            // window frame.
            serialDataViewer1.CleanUp();
        }
        #region SerialDataViewer functionality
        private void totalStationSetupControl1_Load(object sender, EventArgs e)
        {
            // The form's size when the setup control loads becomes the reference height for the
            // Resize handler.
            OriginalSize = Size;
        }
        private void TotalStationSetupForm_Resize(object sender, EventArgs e)
        {
            // Resize can fire before the control's Load, while OriginalSize is still empty, and
            // those calls are ignored.
            if (OriginalSize != Size.Empty)
            {
                // Shrinking the form below its reference height hides the serial panel, leaving
                // the setup control the remaining space.
                if (Size.Height < OriginalSize.Height)
                {
                    panelControlSerialStatus.Visible = false;
                }
                else
                {
                    panelControlSerialStatus.Visible = true;
                }
            }
        }
        #endregion
    }
}
