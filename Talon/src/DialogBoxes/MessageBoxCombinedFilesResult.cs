/*
 * Builds a fixed-size modal dialog in code, showing the given caption and message. Each button
 * carries a DialogResult, so a click closes the form with that answer and no click handlers are
 * needed.
 */
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace Talon.DialogBoxes
{
    /// <summary>
    /// Result box after combined files were created. "Close" answers Yes, which also closes the
    /// combine dialog; "Continue" answers No and keeps it open.
    /// </summary>
    public class MessageBoxCombinedFilesResult : XtraForm
    {
        private readonly LabelControl labelControlMessage;
        private readonly SimpleButton simpleButtonClose;
        private readonly SimpleButton simpleButtonContinue;

        public MessageBoxCombinedFilesResult(string caption, string message)
        {
            Text = caption;
            Icon = CommonControls.Helper.HostIcon;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(420, 150);

            // The label has a fixed size, so the text stays inside the 396 by 90 area above the
            // buttons.
            labelControlMessage = new LabelControl
            {
                Text = message,
                AutoSizeMode = LabelAutoSizeMode.None,
                Location = new Point(12, 12),
                Size = new Size(396, 90)
            };

            simpleButtonClose = new SimpleButton { Text = "Close", DialogResult = DialogResult.Yes, Location = new Point(226, 112), Size = new Size(88, 28) };
            simpleButtonContinue = new SimpleButton { Text = "Continue", DialogResult = DialogResult.No, Location = new Point(320, 112), Size = new Size(88, 28) };

            Controls.Add(labelControlMessage);
            Controls.Add(simpleButtonClose);
            Controls.Add(simpleButtonContinue);
            // Enter picks Close (Yes) and Esc picks Continue (No). Closing with the title-bar
            // button gives Cancel, which is neither of the two answers.
            AcceptButton = simpleButtonClose;
            CancelButton = simpleButtonContinue;
        }
    }
}
