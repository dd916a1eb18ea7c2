/*
 * Builds a small modal dialog in code with a masked text box and OK and Cancel buttons. The caller
 * shows it with ShowDialog and then reads SuppliedPassword. The buttons carry DialogResult values,
 * so they close the form without any click handlers.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Asks for the hidden-features password (Ctrl+Alt+H). It only collects the text; the caller
    /// hands SuppliedPassword to HiddenFeaturesConfigurationForm.LoadData, which compares it with
    /// the PasswordHash setting.
    /// </summary>
    public class PasswordForm : XtraForm
    {
        private readonly TextEdit textEditPassword;
        private readonly SimpleButton simpleButtonOk;
        private readonly SimpleButton simpleButtonCancel;

        public PasswordForm()
        {
            Text = "Password";
            Icon = CommonControls.Helper.HostIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(300, 90);

            textEditPassword = new TextEdit { Location = new Point(12, 12), Size = new Size(276, 24) };
            // Masks the typed characters on screen; the Text property still returns the plain
            // input.
            textEditPassword.UseSystemPasswordChar = true;

            simpleButtonOk = new SimpleButton { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(106, 50), Size = new Size(88, 28) };
            simpleButtonCancel = new SimpleButton { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(200, 50), Size = new Size(88, 28) };

            Controls.Add(textEditPassword);
            Controls.Add(simpleButtonOk);
            Controls.Add(simpleButtonCancel);
            // Enter answers OK and Esc answers Cancel. SuppliedPassword returns the text whichever
            // way the dialog closed, so the caller has to check the DialogResult first.
            AcceptButton = simpleButtonOk;
            CancelButton = simpleButtonCancel;
        }

        /// <summary>
        /// The password as typed.
        /// </summary>
        public string SuppliedPassword => textEditPassword.Text;
    }
}
