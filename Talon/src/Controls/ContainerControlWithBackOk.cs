/*
 * Hosts a content control inside a docked panel framed by either a caption bar with a back button
 * or an OK/Cancel button row, and removes itself from its parent when one of those buttons is
 * clicked. ShowInParent docks it into the parent of a given control, placing it in a TablePanel
 * cell when the parent is one. AddControl then supplies the content. Each of the three buttons
 * raises OnClosing with its DialogResult and the object stored in Tag, and a handler may set
 * Cancel to keep the control shown.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Talon.Controls {
    public partial class ContainerControlWithBackOk: DevExpress.XtraEditors.XtraUserControl
    {
        public string? Identifier;

        public enum BackOptionEnum
        {
            None,
            WithBackButton,
            OkCancel
        }

        /// <summary>
        /// Starts as WithBackButton to match the designer layout, where the caption is visible and
        /// the button row hidden. Because the setter acts only on a change, assigning
        /// WithBackButton first never re-applies visibility.
        /// </summary>
        BackOptionEnum backOption = BackOptionEnum.WithBackButton;
        public event Action<object?, CloseWithObjectEventArgs>? OnClosing = null;

        public ContainerControlWithBackOk() {
            InitializeComponent();
            InitLanguage();
        }
        public BackOptionEnum BackOption {
            get { return backOption; }
            set {
                if (backOption !=value) {
                    backOption = value;

                    switch (backOption) {
                        case BackOptionEnum.None:
                            panelControlCaption.Visible = false;
                            panelControlButtons.Visible = false;
                            break;
                        case BackOptionEnum.WithBackButton:
                            panelControlCaption.Visible = true;
                            panelControlButtons.Visible = false;
                            break;
                        case BackOptionEnum.OkCancel:
                            panelControlCaption.Visible = false;
                            panelControlButtons.Visible = true;
                            break;
                    }
                }
            }
        }

        public string? Title {
            get { return labelControlSettingsCaption.Text; }
            set { labelControlSettingsCaption.Text = value; }
        }

        public void AddControl(Control ctrl, object? handledObject = null) {
            ctrl.Dock = DockStyle.Fill;
            // The handled object is kept in Tag and later passed as HandledObject to OnClosing
            // handlers. A second call overwrites it.
            base.Tag = handledObject;
            this.panelControlCenter.Controls.Add(ctrl);
            // Moving ctrl to the front of the z-order makes WinForms dock it last, so Fill takes
            // only the space the caption and button panels leave.
            ctrl.BringToFront();
        }

        public Control GetControl() {
           // Index 0 is the control most recently brought to front by AddControl. With nothing
           // added, it is the caption panel.
           return this.panelControlCenter.Controls[0];
        }


        public void ShowInParent(Control childControl, string title, 
                            bool spanAllColumnsIfTable = true, int rowSpan = 1,
                            bool useSpecifiedParent = false, 
                            bool supressDialogResult = false) {

            // With useSpecifiedParent the given control itself becomes the host. Otherwise its
            // Parent may be null, and then this control is not attached anywhere but is still
            // brought to front.
            Control? parentControl = useSpecifiedParent ? childControl : childControl.Parent;
            this.Dock = DockStyle.Fill;
            labelControlSettingsCaption.Text = title;
            Helper.SetLabelStyle(labelControlSettingsCaption, 2, true, true);

            // Clearing these makes OnClosing report DialogResult.None for the OK and back buttons.
            if (supressDialogResult) {
                this.simpleButtonOk.DialogResult = DialogResult.None;
                this.simpleButton1.DialogResult  = DialogResult.None;
            }
            if (parentControl != null) {
                if (parentControl is DevExpress.Utils.Layout.TablePanel tableContainer) {
                    int column = 0;
                    int row = tableContainer.GetRow(childControl);

                    // A negative row from GetRow is clamped to the first row.
                    if (row < 0) {row =0;}

                    tableContainer.SetColumn(this,column);
                    tableContainer.SetRow(this, row);

                    if (rowSpan  > 1) {
                        tableContainer.SetRowSpan(this, rowSpan);
                    }
                    if (spanAllColumnsIfTable) {
                        // Column is always 0, so the span covers every column; a four-column table
                        // gives a span of 4.
                        tableContainer.SetColumnSpan(this, tableContainer.Columns.Count -column);
                    }

                    parentControl.Controls.Add(this);
                } else {
                    parentControl.Controls.Add(this);
                }
            }
            this.BringToFront();

        }

        private void InitLanguage() {
            this.simpleButtonOk.Text = QuadaLor.Language.Resources.Ok_Text;
            this.simpleButtonCancel.Text = QuadaLor.Language.Resources.Cancel_Text;
        }

        private void SimpleButtonBack_Click(object sender, EventArgs e) {
            if (Parent != null) {
                CloseWithObjectEventArgs args = new CloseWithObjectEventArgs{
                                    HandledObject = Tag, Result = ((DevExpress.XtraEditors.SimpleButton)sender).DialogResult
                               };
                if (Identifier!=null) {
                  args.SelectionInfo = new SelectionInfo();
                  args.SelectionInfo.SettingIdentifier = Identifier;
                }

                OnClosing?.Invoke(this, args);
                // A handler that sets Cancel keeps this control in its parent.
                if (!args.Cancel) {
                    Parent.Controls.Remove(this);
                }
            }
        }
    }
}
