using System;
using System.Windows.Forms;

using DevExpress.XtraEditors;

using QuadaLor.Core;
using QuadaLor.Language;

namespace Talon.Controls
{
    /// <summary>
    /// Setting that offers a title and an accept button, and a cancel button unless the type is
    /// OnlyAccept. A click raises ButtonClicked with OK or Cancel.
    /// </summary>
    public partial class SettingWithOkCancelControl : XtraUserControl, ISettingComponent
    {
        public enum SettingTypeEnum
        {
            OkCancel,
            OnlyAccept
        }

        private IProject Project;
        private readonly SettingTypeEnum SettingType;

        public event EventHandler<DialogResult> ButtonClicked;

        public SettingWithOkCancelControl(IProject project = null, SettingTypeEnum type = SettingTypeEnum.OkCancel)
        {
            InitializeComponent();
            Project = project;
            SettingType = type;
            simpleButtonOk.Text = Resources.Ok_Text;
            simpleButtonCancel.Text = Resources.Cancel_Text;
            simpleButtonCancel.Visible = SettingType != SettingTypeEnum.OnlyAccept;
        }

        public void CleanUp()
        {
            ButtonClicked = null;
        }

        public void InvalidateControl()
        {
        }

        public void LoadData(IProject project)
        {
            Project = project;
            RefreshData();
        }

        public void RefreshData()
        {
        }

        /// <summary>
        /// Sets the text of the accept button and the title shown above it.
        /// </summary>
        public void SetButtonText(string acceptText, string title)
        {
            simpleButtonOk.Text = acceptText;
            labelControlTitle.Text = title;
        }

        private void SimpleButtonOk_Click(object sender, EventArgs e)
        {
            ButtonClicked?.Invoke(this, DialogResult.OK);
        }

        private void SimpleButtonCancel_Click(object sender, EventArgs e)
        {
            ButtonClicked?.Invoke(this, DialogResult.Cancel);
        }
    }
}
