/*
 * Lets a caller who supplies the stored password view and change three test-mode settings: a
 * debug-features flag, an optional fixed stack count and a wheel-move flag. The caller must call
 * LoadData before showing the form. On a match, LoadData enables the controls and fills them from
 * Settings.Default. Otherwise it reports access denied and sets DialogResult to Cancel. OK copies
 * the controls back into Settings and saves them, while the stack checkbox switches the numeric
 * editor on and off.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CommonControls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using Talon.Properties;

namespace Talon.DialogBoxes
{
    public class HiddenFeaturesConfigurationForm : DevExpress.XtraEditors.XtraForm
    {
        private IContainer components;
        private CheckEdit checkEditEnableDebugFeatures;
        private SimpleButton simpleButtonOk;
        private SimpleButton simpleButtonCancel;
        private CheckEdit checkEditManualStackSetting;
        private UpDownNumericEdit upDownNumericEditStacks;
        private CheckEdit checkEditWheelMove;

        public HiddenFeaturesConfigurationForm()
        {
            InitializeComponent();
            Icon = CommonControls.Helper.HostIcon;

        }
        /// <summary>
        /// Unlocks the dialog only when the given string equals the stored PasswordHash. On a
        /// mismatch, every control keeps its disabled designer state, so OK cannot save, and the
        /// method returns false.
        /// </summary>
        public bool LoadData(string encryptedPassword)
        {
            // The argument is compared exactly as given, and this method does no hashing, so the
            // caller must pass the same form of the value that is stored.
            if (Settings.Default.PasswordHash == encryptedPassword)
            {
                // Every control starts disabled in the designer, including OK. This loop also
                // enables the stack editor, so both branches below set its state again.
                foreach (Control control in Controls) control.Enabled = true;

                checkEditEnableDebugFeatures.Checked = Settings.Default.TestModeActive;
                // A TestModeManualStacks value of 0 means no fixed stack count, and any positive
                // value is the count itself.
                if (Settings.Default.TestModeManualStacks > 0)
                {
                    checkEditManualStackSetting.Checked = true;
                    upDownNumericEditStacks.Enabled = true;
                    upDownNumericEditStacks.Value = Settings.Default.TestModeManualStacks;
                }
                else
                {
                    checkEditManualStackSetting.Checked = false;
                    upDownNumericEditStacks.Enabled = false;
                    // This 4 is only a display default. OK stores 0 while the box is unchecked.
                    upDownNumericEditStacks.Value = 4;
                }

                checkEditWheelMove.Checked = Settings.Default.TestModeWheelMove;
            }
            else
            {
                MessageBox.Show("No valid password aupplied!", "Access denied", MessageBoxButtons.OK, MessageBoxIcon.Error);
                DialogResult = DialogResult.Cancel;
                return false;
            }

            return true;
        }

        private void HiddenFeaturesConfigurationForm_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Cancel has no click handler, so OK is the only path that writes anything to Settings.
        /// </summary>
        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            Settings.Default.TestModeActive = checkEditEnableDebugFeatures.Checked;
            if (checkEditManualStackSetting.Checked)
            {
                // The editor accepts whole numbers from 1 to 1024, so the cast drops nothing.
                Settings.Default.TestModeManualStacks = (int) upDownNumericEditStacks.Value;
            }
            else
            {
                // Unchecking the box throws away the editor's value, so the next LoadData finds 0
                // and shows the display default of 4.
                Settings.Default.TestModeManualStacks = 0;
            }

            Settings.Default.TestModeWheelMove = checkEditWheelMove.Checked;
            // Without Save, these choices last only for the current session.
            Settings.Default.Save();
        }

        private void CheckEditManualStackSetting_CheckedChanged(object sender, EventArgs e)
        {
            // This handler runs only when Checked actually changes. In LoadData's else branch,
            // Checked stays false and this does not fire, which is why that branch disables the
            // editor itself after the enable loop.
            upDownNumericEditStacks.Enabled = checkEditManualStackSetting.Checked;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout sets every control except Cancel to disabled. The form's AcceptButton
        /// and CancelButton map Enter to OK and Escape to Cancel, so before a successful LoadData,
        /// Enter does nothing.
        /// </summary>
        private void InitializeComponent()
        {
            this.checkEditEnableDebugFeatures = new CheckEdit();
            this.simpleButtonOk = new SimpleButton();
            this.simpleButtonCancel = new SimpleButton();
            this.checkEditManualStackSetting = new CheckEdit();
            this.upDownNumericEditStacks = new UpDownNumericEdit();
            this.checkEditWheelMove = new CheckEdit();
            ((ISupportInitialize)(this.checkEditEnableDebugFeatures.Properties)).BeginInit();
            ((ISupportInitialize)(this.checkEditManualStackSetting.Properties)).BeginInit();
            ((ISupportInitialize)(this.upDownNumericEditStacks.Properties)).BeginInit();
            ((ISupportInitialize)(this.checkEditWheelMove.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // checkEditEnableDebugFeatures
            // 
            this.checkEditEnableDebugFeatures.Enabled = false;
            this.checkEditEnableDebugFeatures.Location = new Point(20, 21);
            this.checkEditEnableDebugFeatures.Margin = new Padding(5);
            this.checkEditEnableDebugFeatures.Name = "checkEditEnableDebugFeatures";
            this.checkEditEnableDebugFeatures.Properties.Caption = "Features for test/debug";
            this.checkEditEnableDebugFeatures.Size = new Size(280, 27);
            this.checkEditEnableDebugFeatures.TabIndex = 0;
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.simpleButtonOk.DialogResult = DialogResult.OK;
            this.simpleButtonOk.Enabled = false;
            this.simpleButtonOk.Location = new Point(217, 126);
            this.simpleButtonOk.Margin = new Padding(5);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.Size = new Size(125, 41);
            this.simpleButtonOk.TabIndex = 1;
            this.simpleButtonOk.Text = "Ok";
            this.simpleButtonOk.Click += new EventHandler(this.SimpleButtonOk_Click);
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(352, 126);
            this.simpleButtonCancel.Margin = new Padding(5);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new Size(125, 41);
            this.simpleButtonCancel.TabIndex = 1;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // checkEditManualStackSetting
            // 
            this.checkEditManualStackSetting.Enabled = false;
            this.checkEditManualStackSetting.Location = new Point(20, 53);
            this.checkEditManualStackSetting.Margin = new Padding(5);
            this.checkEditManualStackSetting.Name = "checkEditManualStackSetting";
            this.checkEditManualStackSetting.Properties.Caption = "Use fixed stacks";
            this.checkEditManualStackSetting.Size = new Size(280, 27);
            this.checkEditManualStackSetting.TabIndex = 2;
            this.checkEditManualStackSetting.CheckedChanged += new EventHandler(this.CheckEditManualStackSetting_CheckedChanged);
            // 
            // upDownNumericEditStacks
            // 
            this.upDownNumericEditStacks.Enabled = false;
            this.upDownNumericEditStacks.Location = new Point(255, 50);
            this.upDownNumericEditStacks.MaxValue = new decimal(new int[] { 1024, 0, 0, 0 });
            this.upDownNumericEditStacks.Name = "upDownNumericEditStacks";
            this.upDownNumericEditStacks.Properties.AutoHeight = false;
            this.upDownNumericEditStacks.Properties.IsFloatValue = false;
            this.upDownNumericEditStacks.Properties.Mask.EditMask = "N00";
            this.upDownNumericEditStacks.Properties.MaxValue = new decimal(new int[] { 1024, 0, 0, 0 });
            this.upDownNumericEditStacks.Properties.MinValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.upDownNumericEditStacks.Properties.Padding = new Padding(2);
            this.upDownNumericEditStacks.Properties.SpinStyle = SpinStyles.Vertical;
            this.upDownNumericEditStacks.Size = new Size(119, 30);
            this.upDownNumericEditStacks.TabIndex = 3;
            this.upDownNumericEditStacks.TextEditEnabled = true;
            this.upDownNumericEditStacks.Value = new decimal(new int[] { 1, 0, 0, 0 });
            // 
            // checkEditWheelMove
            // 
            this.checkEditWheelMove.Enabled = false;
            this.checkEditWheelMove.Location = new Point(20, 90);
            this.checkEditWheelMove.Margin = new Padding(5);
            this.checkEditWheelMove.Name = "checkEditWheelMove";
            this.checkEditWheelMove.Properties.Caption = "Wheel will always move (debug)";
            this.checkEditWheelMove.Size = new Size(291, 27);
            this.checkEditWheelMove.TabIndex = 4;
            // 
            // HiddenFeaturesConfigurationForm
            // 
            this.AcceptButton = this.simpleButtonOk;
            this.AutoScaleDimensions = new SizeF(10F, 23F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(497, 188);
            this.Controls.Add(this.checkEditWheelMove);
            this.Controls.Add(this.upDownNumericEditStacks);
            this.Controls.Add(this.checkEditManualStackSetting);
            this.Controls.Add(this.simpleButtonCancel);
            this.Controls.Add(this.simpleButtonOk);
            this.Controls.Add(this.checkEditEnableDebugFeatures);
            this.Margin = new Padding(5);
            this.Name = "HiddenFeaturesConfigurationForm";
            this.Text = "HiddenFeaturesConfigurationForm";
            this.Load += new EventHandler(this.HiddenFeaturesConfigurationForm_Load);
            ((ISupportInitialize)(this.checkEditEnableDebugFeatures.Properties)).EndInit();
            ((ISupportInitialize)(this.checkEditManualStackSetting.Properties)).EndInit();
            ((ISupportInitialize)(this.upDownNumericEditStacks.Properties)).EndInit();
            ((ISupportInitialize)(this.checkEditWheelMove.Properties)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
