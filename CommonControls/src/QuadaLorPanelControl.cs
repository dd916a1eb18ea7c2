using DevExpress.XtraEditors;

namespace CommonControls
{
    /// <summary>
    /// Panel used for the grouped sections of the settings pages. It is a PanelControl; the
    /// designers set its colours, border and padding.
    /// </summary>
    public class QuadaLorPanelControl : PanelControl
    {
        public QuadaLorPanelControl()
        {
        }
    }
}
