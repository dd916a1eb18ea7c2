/*
 * Window whose three image buttons and layout control come from InitializeComponent.
 */
using System.Windows.Forms;
using DevExpress.Utils;

namespace CommonControls
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }
    }
}
