// Stand-in for DevExpress.Utils.ToolTipController, SuperToolTip and DefaultToolTipController
// (DevExpress WinForms, not served by any package registry). A hint is shown in a small borderless
// window (ToolTipControllerBaseWindow) held in the private field `toolWindow`, which Talon reads by
// reflection to learn whether a hint is on screen.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Win;

namespace DevExpress.Utils
{
    public class ToolTipItem
    {
        public string Text { get; set; }
    }

    public class ToolTipTitleItem : ToolTipItem
    {
    }

    public class ToolTipItemCollection : List<ToolTipItem>
    {
    }

    public class SuperToolTip
    {
        public ToolTipItemCollection Items { get; } = new ToolTipItemCollection();

        /// <summary>The text of all items, one a line (titles first as written).</summary>
        internal string GetText()
        {
            return string.Join(Environment.NewLine, Items.Where(i => !string.IsNullOrEmpty(i.Text)).Select(i => i.Text));
        }
    }

    public class ToolTipControllerShowEventArgs : EventArgs
    {
        public object SelectedObject { get; set; }

        public SuperToolTip SuperTip { get; set; }

        public string ToolTip { get; set; }

        public ToolTipType ToolTipType { get; set; }

        internal ToolTipLocation ToolTipLocation { get; set; }
    }

    public delegate void ToolTipControllerBeforeShowEventHandler(object sender, ToolTipControllerShowEventArgs e);

    public class ToolTipControllerCalcSizeEventArgs : EventArgs
    {
        public ToolTipControllerCalcSizeEventArgs(Point position, Size size)
        {
            Position = position;
            Size = size;
        }

        public Point Position { get; set; }

        public Size Size { get; set; }
    }

    public delegate void ToolTipControllerCalcSizeEventHandler(object sender, ToolTipControllerCalcSizeEventArgs e);

    public class ToolTipController : Component
    {
        private static ToolTipController defaultController;

        // Read by reflection (Talon SwathPositionFilterControl.IsHintVisible); null until a hint is shown.
        private ToolTipControllerBaseWindow toolWindow;
        private Timer popTimer;

        public ToolTipController()
        {
        }

        public ToolTipController(IContainer container)
        {
            container?.Add(this);
        }

        public static ToolTipController DefaultController => defaultController ?? (defaultController = new ToolTipController());

        public event ToolTipControllerBeforeShowEventHandler BeforeShow;

        public event ToolTipControllerCalcSizeEventHandler CalcSize;

        /// <summary>Milliseconds a hint stays up (0: until hidden).</summary>
        public int AutoPopDelay { get; set; } = 5000;

        public bool Rounded { get; set; }

        public bool KeepWhileHovered { get; set; }

        public void ShowHint(string toolTip)
        {
            ShowHint(new ToolTipControllerShowEventArgs { ToolTip = toolTip }, Cursor.Position + new Size(12, 16));
        }

        public void ShowHint(string toolTip, Point cursorPosition)
        {
            ShowHint(new ToolTipControllerShowEventArgs { ToolTip = toolTip }, cursorPosition);
        }

        public void ShowHint(string toolTip, Control control, ToolTipLocation toolTipLocation)
        {
            var args = new ToolTipControllerShowEventArgs { ToolTip = toolTip, SelectedObject = control, ToolTipLocation = toolTipLocation };
            Point position = control.PointToScreen(Point.Empty);
            ShowHint(args, position, toolTipLocation == ToolTipLocation.LeftTop);
        }

        public void ShowHint(ToolTipControllerShowEventArgs args, Point position)
        {
            ShowHint(args, position, false);
        }

        private void ShowHint(ToolTipControllerShowEventArgs args, Point position, bool leftOf)
        {
            BeforeShow?.Invoke(this, args);
            string text = args.ToolTipType == ToolTipType.SuperTip || string.IsNullOrEmpty(args.ToolTip)
                ? args.SuperTip?.GetText() ?? args.ToolTip
                : args.ToolTip;
            if (string.IsNullOrEmpty(text))
                return;
            if (toolWindow == null || toolWindow.IsDisposed)
                toolWindow = new ToolTipControllerBaseWindow();
            Size size = toolWindow.SetText(text);
            if (leftOf)
                position = new Point(position.X - size.Width, position.Y - size.Height);
            var calc = new ToolTipControllerCalcSizeEventArgs(position, size);
            CalcSize?.Invoke(this, calc);
            toolWindow.Location = calc.Position;
            toolWindow.Size = calc.Size;
            if (!toolWindow.Visible)
                toolWindow.Show();
            StartPopTimer();
        }

        public void HideHint()
        {
            popTimer?.Stop();
            if (toolWindow != null && !toolWindow.IsDisposed)
                toolWindow.Hide();
        }

        private void StartPopTimer()
        {
            if (popTimer == null)
            {
                popTimer = new Timer();
                popTimer.Tick += (s, e) => HideHint();
            }
            popTimer.Stop();
            if (AutoPopDelay > 0)
            {
                popTimer.Interval = AutoPopDelay;
                popTimer.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                popTimer?.Dispose();
                toolWindow?.Dispose();
            }
            base.Dispose(disposing);
        }

        // ---- tooltips of single controls (SimpleButton.ToolTip/SuperTip), shown by a Windows Forms ToolTip ----

        private static ToolTip controlToolTips;

        internal static void SetControlToolTip(Control control, string text)
        {
            if (controlToolTips == null)
                controlToolTips = new ToolTip();
            controlToolTips.SetToolTip(control, text);
        }
    }

    public class DefaultToolTipController : Component
    {
        public DefaultToolTipController()
        {
        }

        public DefaultToolTipController(IContainer container)
        {
            container?.Add(this);
        }

        public ToolTipController DefaultController => ToolTipController.DefaultController;

        /// <summary>HTML in hints is shown as plain text here.</summary>
        public void SetAllowHtmlText(Control control, DefaultBoolean value)
        {
        }
    }
}

namespace DevExpress.Utils.Win
{
    /// <summary>
    /// The window a ToolTipController shows its hint in: a topmost popup window that takes no
    /// keyboard focus (a Form shown under Mono takes it, whatever ShowWithoutActivation says, and
    /// keys meant for the window below then went to the hint).
    /// </summary>
    public class ToolTipControllerBaseWindow : TopmostPopupControl
    {
        private readonly Label label;

        public ToolTipControllerBaseWindow()
        {
            BackColor = SystemColors.Info;
            label = new Label { Dock = DockStyle.Fill, ForeColor = SystemColors.InfoText, Padding = new Padding(4), AutoSize = false };
            Controls.Add(label);
            // Made at once, hidden: Show makes no window for a control without a parent under Mono.
            CreateControl();
            Visible = false;
        }

        internal Size SetText(string text)
        {
            label.Text = text;
            Size size = TextRenderer.MeasureText(text, label.Font);
            return new Size(size.Width + 10, size.Height + 10);
        }
    }
}
