/*
 * Lets the user pick a receiver type and send its ID to the project's receivers as the
 * SYSTEM_ANTENNA_MODEL_ID parameter. Load fills the lookup, selecting an entry enables the send
 * button, and clicking sends the chosen ID to each receiver in list order, or only to the first if
 * the check box is set. LoadData must run before the click, which reads Project and Manager.
 */
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Ethernet;
using QuadaLor.Language;
using Microsoft.WindowsAPICodePack.Dialogs;
using RaptorData;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Talon.DialogBoxes {
    public partial class InitializeReceiverForm : XtraForm {
        private ProjectInfo Project;
        private IReceiverManager Manager;

        public InitializeReceiverForm() {
            InitializeComponent();
        }

        /// <summary>
        /// Stores the project whose receivers are sent to and the manager that sends the command.
        /// </summary>
        public void LoadData(ProjectInfo project, IReceiverManager manager) {
            Project = project;
            Manager = manager;
        }

        private void InitializeReceiverForm_Load(object sender, EventArgs e) {
            //Fill list of available receiver types
            List<QuadaLor.Core.TypeInfo> dataSource = new List<QuadaLor.Core.TypeInfo>() { new QuadaLor.Core.TypeInfo(0, Resources.NoneTextWithSymbols_Text) };
            // The none entry comes first with ID 0, followed by one entry per key from the
            // defaults; the lookup shows Name and returns ID.
            foreach (var kvp in CoreService.GetDefaultsForAllReceiverTypes()) {
                dataSource.Add(new QuadaLor.Core.TypeInfo(kvp.Key, kvp.Value.ReceiverTypeName));
            }
            lookUpEditReceiverType.Properties.DataSource = dataSource;
        }

        private void SimpleButtonSendToReceiver_Click(object sender, EventArgs e) {
            if (Manager is not null) {
                //Send to receiver(s)
                IReceiverInfo receiver;
                // EditValue holds the selected entry's ID, so choosing none sends 0.
                uint receiverType = Convert.ToUInt32(lookUpEditReceiverType.EditValue);
                for (int i = 0; i < Project.Receivers.Count; ++i) {
                    receiver = Project.Receivers[i];
                    Manager.PerformCommandWithParameters(receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_ANTENNA_MODEL_ID, new uint[] { receiverType });
                    if (checkEditOnlyFirstReceiver.Checked) //In case only the first selected receiver should be sent
                        break;
                }
            } else
                XtraMessageBox.Show("There is no receiver manager specified when loading data into this form!", "Receiver manager missing", MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        private void LookUpEditReceiverType_EditValueChanged(object sender, EventArgs e) {
            object editValue = lookUpEditReceiverType.EditValue;
            // Sending is enabled once any entry, including none, is selected.
            simpleButtonSendToReceiver.Enabled = editValue is not null;
        }
    }
}
