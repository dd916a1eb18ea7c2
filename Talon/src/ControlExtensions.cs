/*
 * Converts a point in a control's client coordinates into coordinates relative to the top-left
 * corner of the screen that contains the control. On a second monitor this removes that monitor's
 * offset from the virtual desktop position.
 */
using System.Windows.Forms;

namespace Talon
{
    static class ControlExtensions
    {
        #region Methods

        public static System.Drawing.Point PointToCurrentScreen(this Control self, System.Drawing.Point location)
        {
            var screen = Screen.FromControl(self).Bounds;
            var ptClient = self.PointToScreen(location);
            return new System.Drawing.Point(ptClient.X - screen.X, ptClient.Y - screen.Y);
        }

        #endregion Methods
    }
}
