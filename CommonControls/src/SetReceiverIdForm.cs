/*
 * Lets the user pick a receiver type for one receiver and writes the chosen ID to it. LoadData
 * stores the receiver, manager and proposed ID and fills the info label. The Load handler builds
 * the choice list, and whichever of the two runs last selects the proposed ID. Choosing OK sends
 * the ID to the receiver and then saves its parameters to flash.
 */
using System.Collections.Generic;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using System;
using System.Linq;

namespace CommonControls
{
    public partial class SetReceiverIdForm : XtraForm
    {
        /// <summary>
        /// Set by the Load handler once the list exists. Until then SetProposedAntennaId does
        /// nothing, so LoadData may be called before the form is shown.
        /// </summary>
        private bool LoadComplete = false;
        private uint ProposedId;
        private IReceiverInfo Receiver;
        private IReceiverManager Manager;

        public SetReceiverIdForm()
        {
            InitializeComponent();
        }

        public void LoadData(IReceiverInfo receiver, IReceiverManager manager, uint proposedId)
        {
            Receiver = receiver;
            Manager = manager;
            ProposedId = proposedId;

            labelControlInfo.Text = string.Format(Resources.ReceiverHasWrongId_WithCurrentValue_String, Receiver.SerialNumber, Receiver.AntennaID);

            SetProposedAntennaId();
        }

        private void InitializeReceiverForm_Load(object sender, EventArgs e)
        {
            // Create Menu for Receiver id.
            List<TypeInfo> typesDS = new()
            {
                new TypeInfo(0, Resources.NoneTextWithSymbols_Text)
            };

            foreach (KeyValuePair<uint, DefaultsPerReceiverId> type in CoreService.GetDefaultsForAllReceiverTypes())
            {
                if (type.Key != 20) // Receiver type 20 is not offered in this list.
                {
                    typesDS.Add(new TypeInfo(type.Key, type.Value.ReceiverTypeName));
                }
            }
            lookUpEditReceiverType.Properties.DataSource = typesDS;

            LoadComplete = true;

            SetProposedAntennaId();
        }

        private void SetProposedAntennaId()
        {
            if (LoadComplete)
            {
                var typesDS = (List<TypeInfo>)lookUpEditReceiverType.Properties.DataSource;
                // For example, a proposed ID of 20 is never in the list, so the selection falls
                // back to entry 0.
                if (typesDS.FirstOrDefault(o => o.ID == ProposedId) == null)
                {
                    ProposedId = typesDS.FirstOrDefault().ID;
                }
                lookUpEditReceiverType.EditValue = ProposedId;
            }
        }

        private void LookUpEditReceiverType_EditValueChanged(object sender, EventArgs e)
        {
            object value = lookUpEditReceiverType.EditValue;
            // OK stays disabled until a value is selected, because the designer creates the button
            // disabled.
            simpleButtonOk.Enabled = value != null;
        }

        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            if (Manager != null)
            {
                uint id = (uint)lookUpEditReceiverType.EditValue;
                DefaultsPerReceiverId defaults = CoreService.GetDefaultsForReceiverType(id);

                // Sets the antenna ID and then saves the parameters to flash, each call waiting
                // for an answer. Reversing the two would save before the new ID is set.
                Manager.PerformCommandWithParameters(Receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_ANTENNA_ID, new uint[1] { id }, AnswerWaitModeEnum.Wait); // Parameters: Antenna ID
                Manager.PerformCommand(Receiver, CommandGroupEnum.SYSTEM, CommandWithGroupsEnum.SYSTEM_SAVE_PARAMETERS_TO_FLASH, AnswerWaitModeEnum.Wait);
            }
            else
            {
                XtraMessageBox.Show("There is no receiver manager specified when loading data into this form!", "Receiver manager missing", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
    }
}
