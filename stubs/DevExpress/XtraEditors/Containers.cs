// Stand-in for the DevExpress.XtraEditors containers XtraForm, XtraUserControl, PanelControl,
// SidePanel and XtraScrollableControl (DevExpress WinForms, not served by any package registry).
// Each derives from the matching Windows Forms class (Form, UserControl, Panel, ScrollableControl)
// and maps Appearance onto Font/BackColor/ForeColor.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraEditors
{
    /// <summary>Keeps a control's look in step with an AppearanceObject.</summary>
    internal static class AppearanceBinding
    {
        public static AppearanceObject Create(Control control)
        {
            var appearance = new AppearanceObject();
            appearance.Changed += (s, e) => appearance.ApplyTo(control);
            control.ParentChanged += (s, e) => appearance.ApplyTo(control);
            return appearance;
        }
    }

    public class XtraForm : Form
    {
        public XtraForm()
        {
            if (WindowsFormsSettings.DefaultFont != null)
                Font = WindowsFormsSettings.DefaultFont;
            Appearance = AppearanceBinding.Create(this);
            LookAndFeel = new UserLookAndFeel(this);
        }

        public AppearanceObject Appearance { get; }

        public UserLookAndFeel LookAndFeel { get; }
    }

    public class XtraUserControl : UserControl
    {
        private bool fontScaling;

        public XtraUserControl()
        {
            Appearance = AppearanceBinding.Create(this);
            LookAndFeel = new UserLookAndFeel(this);
        }

        public AppearanceObject Appearance { get; }

        public UserLookAndFeel LookAndFeel { get; }

        /// <summary>As in Windows Forms, the maximum size is scaled with the control, and a control inside
        /// another keeps its bounds when its own font changes (only its controls are scaled). Mono kept the
        /// maximum size (NewOrContinueProjectControl stayed at its designer size while its table grew past
        /// it) and scaled ConnectControl by its fitted font past the start screen's panel.</summary>
        protected override void ScaleControl(SizeF factor, BoundsSpecified specified)
        {
            if (fontScaling)
                return;
            if ((specified & BoundsSpecified.Size) != 0)
                MaximumSize = new Size((int)Math.Round(MaximumSize.Width * factor.Width), (int)Math.Round(MaximumSize.Height * factor.Height));
            base.ScaleControl(factor, specified);
        }

        protected override void OnFontChanged(EventArgs e)
        {
            fontScaling = Parent != null;
            try
            {
                base.OnFontChanged(e);
            }
            finally
            {
                fontScaling = false;
            }

            // The controls the new font scaled are laid out again (Mono scales them after its layout).
            PerformLayout();
        }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles borderStyle = BorderStyles.Default;

        public PanelControl()
        {
            Appearance = AppearanceBinding.Create(this);
            LookAndFeel = new UserLookAndFeel(this);
            base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
        }

        public AppearanceObject Appearance { get; }

        public UserLookAndFeel LookAndFeel { get; }

        public new BorderStyles BorderStyle
        {
            get => borderStyle;
            set
            {
                borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None
                    : value == BorderStyles.Style3D ? System.Windows.Forms.BorderStyle.Fixed3D
                    : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public bool AllowTouchScroll { get; set; }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class SidePanel : Panel
    {
    }

    public class XtraScrollEventArgs : EventArgs
    {
        public XtraScrollEventArgs(ScrollEventType type, int oldValue, int newValue, ScrollOrientation orientation)
        {
            Type = type;
            OldValue = oldValue;
            NewValue = newValue;
            ScrollOrientation = orientation;
        }

        /// <summary>A horizontal scroll to newValue (the old value is not known).</summary>
        public XtraScrollEventArgs(ScrollEventType type, int newValue)
            : this(type, newValue, newValue, ScrollOrientation.HorizontalScroll)
        {
        }

        public ScrollEventType Type { get; }

        public int OldValue { get; }

        public int NewValue { get; }

        public ScrollOrientation ScrollOrientation { get; }
    }

    public delegate void XtraScrollEventHandler(object sender, XtraScrollEventArgs e);

    public class XtraScrollableControl : ScrollableControl
    {
        public XtraScrollableControl()
        {
            Appearance = AppearanceBinding.Create(this);
            AutoScroll = true;
            base.Scroll += (s, e) => Scroll?.Invoke(this, new XtraScrollEventArgs(e.Type, e.OldValue, e.NewValue, e.ScrollOrientation));
        }

        public AppearanceObject Appearance { get; }

        public bool AllowTouchScroll { get; set; }

        public new event XtraScrollEventHandler Scroll;
    }
}
