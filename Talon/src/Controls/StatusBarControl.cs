using System.Collections.Generic;
using System.Windows.Forms;

using DevExpress.XtraEditors;

namespace Talon.Controls
{
    /// <summary>
    /// The status bar of the main window: holds the status controls side by side, each with its
    /// tooltip text, in the order they are added.
    /// </summary>
    public class StatusBarControl : XtraUserControl
    {
        private readonly List<IStatusControl> _statusControls = new List<IStatusControl>();
        private readonly FlowLayoutPanel flowLayoutPanelStatus;
        private readonly ToolTip toolTipStatus = new ToolTip();

        public StatusBarControl()
        {
            flowLayoutPanelStatus = new FlowLayoutPanel
            {
                Dock = DockStyle.Fill,
                Name = "flowLayoutPanelStatus",
                WrapContents = false,
                Margin = new Padding(0)
            };
            Controls.Add(flowLayoutPanelStatus);
            Name = "StatusBarControl";
            Size = new System.Drawing.Size(816, 24);
        }

        /// <summary>
        /// Adds a status control, a Control implementing IStatusControl, at the end of the bar.
        /// </summary>
        public void AddStatusControl(IStatusControl statusControl)
        {
            var control = (Control)statusControl;
            _statusControls.Add(statusControl);
            // In a flow panel a control takes the bar's height, less its margins, instead of docking
            // (anchored to top and bottom, Mono's flow layout shrank every control of the bar to height 0).
            control.Dock = DockStyle.None;
            control.Height = flowLayoutPanelStatus.ClientSize.Height - control.Margin.Vertical;
            control.Anchor = AnchorStyles.Top | AnchorStyles.Left;
            flowLayoutPanelStatus.Controls.Add(control);
            toolTipStatus.SetToolTip(control, statusControl.TooltipText);
        }

        /// <summary>
        /// Lets every status control read its data from the project again, e.g. after another
        /// project was opened.
        /// </summary>
        public void RefreshDataFromProject()
        {
            foreach (var statusControl in _statusControls)
            {
                statusControl.NewData();
                toolTipStatus.SetToolTip((Control)statusControl, statusControl.TooltipText);
            }
        }
    }
}
