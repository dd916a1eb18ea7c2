/*
 * Dialog that shows the given error message and reports the user's choice through DialogResult:
 * Abort stops the measure, Retry keeps waiting for a position.
 */
using System;
using System.Windows.Forms;

namespace Talon.DialogBoxes
{
    public partial class PositionIssue : Form
    {
        public PositionIssue(string errorMessage)
        {
            InitializeComponent();
            // Set after InitializeComponent so it replaces the designer's default text.
            labelErrorMessage.Text = errorMessage;
        }
        private void buttonAbortMeasure_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Abort;
            Close();
        }
        private void buttonWaitForPosition_Click(object sender, EventArgs e)
        {
            DialogResult = DialogResult.Retry;
            Close();
        }
    }
}
