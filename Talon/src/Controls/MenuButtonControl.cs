using DevExpress.XtraEditors;

using QuadaLor.Language;

namespace Talon.Controls
{
    /// <summary>
    /// The menu button of the main window's title bar; the form handles its Click to open the
    /// application menu.
    /// </summary>
    public class MenuButtonControl : SimpleButton
    {
        public MenuButtonControl()
        {
            Text = Resources.MenuMessage_Text;
            Name = "MenuButtonControl";
        }
    }
}
