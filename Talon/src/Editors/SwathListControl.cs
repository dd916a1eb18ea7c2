/*
 * An empty user control; its constructor runs only the designer setup.
 */
using System.Windows.Forms;

namespace Talon.Editors
{
    public partial class SwathListControl : UserControl
    {
        public SwathListControl()
        {
            InitializeComponent();
        }
    }
}
