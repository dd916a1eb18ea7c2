/*
 * Lists a project's swaths in a multi-select list and, when OK is pressed, asks the project to
 * delete the selected ones. The list is filled in the Load handler from the project given to
 * LoadData, so LoadData must be called before the form is shown. If the deletion fails, the
 * project's message is shown and the dialog stays open.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using QuadaLor.Core;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Form to select and delete swaths of a project
    /// </summary>
    public class DeleteSwathForm : DevExpress.XtraEditors.XtraForm
    {
        /// <summary>
        /// Stays null until OK is pressed with at least one swath selected; then it holds exactly
        /// the swaths passed to DeleteSwath.
        /// </summary>
        public List<ISwath> DeletedSwaths;

        private IContainer components;
        private Talon.Controls.SwathListControl swathListControl1;
        private DevExpress.XtraEditors.PanelControl panelControlButtons;
        private DevExpress.XtraEditors.SimpleButton simpleButtonOk;
        private DevExpress.XtraEditors.SimpleButton simpleButtonCancel;

        public DeleteSwathForm()
        {
            InitializeComponent();
            this.Icon = CommonControls.Helper.HostIcon;
        }

        private IProject Project;

        public void LoadData(IProject projectInfo)
        {
            Project = projectInfo;
        }

        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            // With nothing selected, no deletion is attempted and the OK button still closes the
            // dialog with DialogResult.OK.
            if (swathListControl1.SelectedItems.Count > 0)
            {
                DeletedSwaths = new List<ISwath>();
                foreach (var item in swathListControl1.SelectedItems)
                {
                    DeletedSwaths.Add((ISwath)item);
                }

                if (!Project.DeleteSwath(DeletedSwaths, out string message))
                {
                    MessageBox.Show(message, "Delete swath", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    // Cancels the close that the OK button's DialogResult would otherwise cause,
                    // so the user can change the selection or cancel.
                    this.DialogResult = DialogResult.None;
                }
            }
        }

        private void DeleteSwathForm_Load(object sender, EventArgs e)
        {
            // Returns null in some cases, and then the list is left empty and in the designer's
            // single-selection mode.
            List<ISwath> displayList = Project.GetSwaths(-1, false);
            if (displayList != null)
            {
                swathListControl1.MultiColumn = true;
                swathListControl1.ColumnWidth = 300;
                BindingList<ISwath> swathBindingList = new BindingList<ISwath>(displayList);
                if (displayList != null)
                {
                    swathListControl1.DataSource = swathBindingList;
                }
                // Replaces the designer's single selection so Shift and Ctrl can pick several
                // swaths.
                swathListControl1.SelectionMode = SelectionMode.MultiExtended;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.panelControlButtons = new DevExpress.XtraEditors.PanelControl();
            this.simpleButtonCancel = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButtonOk = new DevExpress.XtraEditors.SimpleButton();
            this.swathListControl1 = new Talon.Controls.SwathListControl();
            ((ISupportInitialize)this.panelControlButtons).BeginInit();
            this.panelControlButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // panelControlButtons
            // 
            this.panelControlButtons.Controls.Add(this.simpleButtonCancel);
            this.panelControlButtons.Controls.Add(this.simpleButtonOk);
            this.panelControlButtons.Dock = DockStyle.Bottom;
            this.panelControlButtons.Location = new Point(0, 428);
            this.panelControlButtons.Name = "panelControlButtons";
            this.panelControlButtons.Size = new Size(530, 33);
            this.panelControlButtons.TabIndex = 1;
            // 
            // simpleButtonCancel
            // 
            this.simpleButtonCancel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.simpleButtonCancel.DialogResult = DialogResult.Cancel;
            this.simpleButtonCancel.Location = new Point(450, 5);
            this.simpleButtonCancel.Name = "simpleButtonCancel";
            this.simpleButtonCancel.Size = new Size(75, 23);
            this.simpleButtonCancel.TabIndex = 0;
            this.simpleButtonCancel.Text = "Cancel";
            // 
            // simpleButtonOk
            // 
            this.simpleButtonOk.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.simpleButtonOk.DialogResult = DialogResult.OK;
            this.simpleButtonOk.Location = new Point(369, 5);
            this.simpleButtonOk.Name = "simpleButtonOk";
            this.simpleButtonOk.Size = new Size(75, 23);
            this.simpleButtonOk.TabIndex = 0;
            this.simpleButtonOk.Text = "OK";
            this.simpleButtonOk.Click += new EventHandler(this.SimpleButtonOk_Click);
            // 
            // swathListControl1
            // 
            this.swathListControl1.ColumnWidth = 0;
            this.swathListControl1.DataSource = null;
            this.swathListControl1.Dock = DockStyle.Fill;
            this.swathListControl1.Location = new Point(0, 0);
            this.swathListControl1.MultiColumn = false;
            this.swathListControl1.Name = "swathListControl1";
            this.swathListControl1.SelectionMode = SelectionMode.One;
            this.swathListControl1.Size = new Size(530, 461);
            this.swathListControl1.TabIndex = 0;
            // 
            // DeleteSwathForm
            // 
            this.AcceptButton = this.simpleButtonOk;
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.CancelButton = this.simpleButtonCancel;
            this.ClientSize = new Size(530, 461);
            this.Controls.Add(this.panelControlButtons);
            this.Controls.Add(this.swathListControl1);
            this.Name = "DeleteSwathForm";
            this.Text = "Delete Swaths";
            this.Load += new EventHandler(this.DeleteSwathForm_Load);
            ((ISupportInitialize)this.panelControlButtons).EndInit();
            this.panelControlButtons.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
