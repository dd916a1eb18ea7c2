/*
 * Wraps the designer layout of a title label, a check box and an UpDownNumericEdit. The Title
 * setter widens the label to fit its text, and Load copies the numeric edit's font to the label.
 */
using System;
using System.Drawing;

namespace CommonControls
{
    public partial class UpDownWithTitleControl : System.Windows.Forms.UserControl
    {
        private DevExpress.Utils.ToolTipController _toolTipController;

        public UpDownWithTitleControl()
        {
            InitializeComponent();
        }

        private void UpDownWithTitleControl_Load(object sender, EventArgs e)
        {
            labelControlTitle.Font = upDownNumericEdit1.Font;

        }

        private void upDownNumericEdit1_Load(object sender, EventArgs e)
        {

        }

        public string Title
        {
            get => labelControlTitle.Text;
            set
            {
                labelControlTitle.Text = value;
                // Measures with this control's Font rather than the label's, then adds the label's
                // horizontal padding: 40.3 px of text with 2 px on each side gives 44.
                var size = labelControlTitle.CreateGraphics().MeasureString(value, this.Font);
                labelControlTitle.Width = (int)size.Width + labelControlTitle.Padding.Horizontal;
            }
        }

        public string CheckBoxTitle
        {
            get => checkEdit.Text;
            set => checkEdit.Text = value;
        }






    }
}
