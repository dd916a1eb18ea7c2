// Stand-in for DevExpress XtraBars.Docking2010 WindowsUIButtonPanel and its buttons, with the
// button-panel base types of DevExpress.XtraEditors.ButtonPanel they build on (DevExpress WinForms,
// not served by any package registry). The panel shows each button as a Windows Forms button
// (push) or a button-like CheckBox (check) in a flow layout; a click toggles a check button, raises
// ButtonChecked / ButtonUnchecked and then ButtonClick.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.ButtonPanel;

namespace DevExpress.XtraEditors.ButtonPanel
{
    /// <summary>Settings of a panel button.</summary>
    public class ButtonProperties
    {
        private readonly BaseButton _owner;

        internal ButtonProperties(BaseButton owner)
        {
            _owner = owner;
        }

        public string Caption
        {
            get => _owner.Caption;
            set => _owner.Caption = value;
        }

        public bool Checked
        {
            get => _owner.Checked;
            set => _owner.Checked = value;
        }

        public bool Visible
        {
            get => _owner.Visible;
            set => _owner.Visible = value;
        }

        public bool Enabled
        {
            get => _owner.Enabled;
            set => _owner.Enabled = value;
        }

        public object Tag
        {
            get => _owner.Tag;
            set => _owner.Tag = value;
        }
    }

    /// <summary>A button of a button panel.</summary>
    public interface IBaseButton
    {
        ButtonProperties Properties { get; }
        bool? IsChecked { get; }
    }

    /// <summary>Common base of panel buttons.</summary>
    public class BaseButton : IBaseButton
    {
        private string _caption;
        private bool _checked;
        private bool _visible = true;
        private bool _enabled = true;

        public BaseButton()
        {
            Properties = new ButtonProperties(this);
        }

        public ButtonProperties Properties { get; }
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public bool UseCaption { get; set; } = true;
        /// <summary>
        /// Stored only, so checking a button here never unchecks others with the same index, unlike
        /// DevExpress, where check buttons sharing a GroupIndex act as one radio group.
        /// </summary>
        public int GroupIndex { get; set; } = -1;

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                Changed?.Invoke(this, EventArgs.Empty);
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>Null for a button that cannot be checked.</summary>
        public virtual bool? IsChecked => Checked;

        internal event EventHandler Changed;
        internal event EventHandler CheckedChanged;
    }
}

namespace DevExpress.XtraBars.Docking2010
{
    public enum ButtonStyle
    {
        PushButton,
        CheckButton,
        CheckBox
    }

    public delegate void ButtonEventHandler(object sender, ButtonEventArgs e);

    public class ButtonEventArgs : EventArgs
    {
        public ButtonEventArgs(IBaseButton button)
        {
            Button = button;
        }

        public IBaseButton Button { get; }
    }

    public class WindowsUIButtonImageOptions
    {
        public Image Image { get; set; }

        /// <summary>The vector image of the button; here any image (the project's resources hold bitmaps).</summary>
        public Image SvgImage { get; set; }

        public Size SvgImageSize { get; set; }
    }

    /// <summary>A button of a WindowsUIButtonPanel.</summary>
    public class WindowsUIButton : BaseButton
    {
        public WindowsUIButton()
        {
            ImageOptions = new WindowsUIButtonImageOptions();
        }

        public WindowsUIButton(string caption, ButtonStyle style) : this()
        {
            Caption = caption;
            Style = style;
        }

        public WindowsUIButton(string caption, bool useCaption, WindowsUIButtonImageOptions imageOptions, ButtonStyle style,
            string toolTip, int width, bool enabled, SuperToolTip superTip, bool visible, bool isChecked, bool useImage,
            object tag, int groupIndex, bool isSeparator)
        {
            ImageOptions = imageOptions ?? new WindowsUIButtonImageOptions();
            Caption = caption;
            UseCaption = useCaption;
            Style = style;
            ToolTip = toolTip;
            Width = width;
            Enabled = enabled;
            SuperTip = superTip;
            Visible = visible;
            Checked = isChecked;
            UseImage = useImage;
            Tag = tag;
            GroupIndex = groupIndex;
            IsSeparator = isSeparator;
        }

        public WindowsUIButtonImageOptions ImageOptions { get; }
        public ButtonStyle Style { get; set; }
        public int Width { get; set; } = -1;
        /// <summary>
        /// Stored only, so no super tooltip ever appears in this stub, unlike DevExpress, which
        /// shows it on hover.
        /// </summary>
        public SuperToolTip SuperTip { get; set; }
        public bool UseImage { get; set; } = true;
        /// <summary>
        /// Stored only: Rebuild still makes an ordinary clickable button for a separator, where
        /// DevExpress draws a divider instead.
        /// </summary>
        public bool IsSeparator { get; set; }

        public override bool? IsChecked => Style == ButtonStyle.PushButton ? (bool?)null : Checked;
    }

    /// <summary>The buttons of a panel.</summary>
    public class WindowsUIButtonCollection : IEnumerable<IBaseButton>
    {
        private readonly List<IBaseButton> _buttons = new List<IBaseButton>();
        private readonly WindowsUIButtonPanel _owner;

        internal WindowsUIButtonCollection(WindowsUIButtonPanel owner)
        {
            _owner = owner;
        }

        public int Count => _buttons.Count;
        public IBaseButton this[int index] => _buttons[index];

        public void Add(IBaseButton button)
        {
            _buttons.Add(button);
            _owner.Rebuild();
        }

        public void AddRange(IBaseButton[] buttons)
        {
            _buttons.AddRange(buttons);
            _owner.Rebuild();
        }

        public void Clear()
        {
            _buttons.Clear();
            _owner.Rebuild();
        }

        public IEnumerator<IBaseButton> GetEnumerator() => _buttons.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _buttons.GetEnumerator();
    }

    /// <summary>A panel of big flat buttons.</summary>
    public class WindowsUIButtonPanel : Panel
    {
        private readonly FlowLayoutPanel _flow;
        private readonly ToolTip _toolTip = new ToolTip();
        private readonly List<Action> _detach = new List<Action>();
        private Orientation _orientation = Orientation.Horizontal;
        private ContentAlignment _contentAlignment = ContentAlignment.MiddleCenter;

        public WindowsUIButtonPanel()
        {
            _flow = new FlowLayoutPanel { Dock = DockStyle.Fill, WrapContents = false, AutoScroll = true };
            Controls.Add(_flow);
            Buttons = new WindowsUIButtonCollection(this);
        }

        public WindowsUIButtonCollection Buttons { get; }
        public bool AllowGlyphSkinning { get; set; }
        public bool UseButtonBackgroundImages { get; set; }
        /// <summary>
        /// Stored only, so the flow layout keeps its default control margins, whereas DevExpress
        /// uses this value as the gap between buttons.
        /// </summary>
        public Size ButtonInterval { get; set; }

        public Orientation Orientation
        {
            get => _orientation;
            set
            {
                _orientation = value;
                _flow.FlowDirection = value == Orientation.Vertical ? FlowDirection.TopDown : FlowDirection.LeftToRight;
                Rebuild();
            }
        }

        public ContentAlignment ContentAlignment
        {
            get => _contentAlignment;
            // Stored only, so buttons always start at the leading edge of the flow here instead of
            // being aligned as DevExpress aligns them.
            set => _contentAlignment = value;
        }

        public event ButtonEventHandler ButtonClick;
        public event ButtonEventHandler ButtonChecked;
        public event ButtonEventHandler ButtonUnchecked;

        /// <summary>Makes one Windows Forms button per panel button.</summary>
        internal void Rebuild()
        {
            _flow.SuspendLayout();
            foreach (Action detach in _detach)
                detach();
            _detach.Clear();
            foreach (Control control in _flow.Controls)
                control.Dispose();
            _flow.Controls.Clear();
            foreach (IBaseButton button in Buttons)
            {
                var baseButton = button as BaseButton;
                var uiButton = button as WindowsUIButton;
                ButtonBase control;
                if (uiButton != null && uiButton.Style != ButtonStyle.PushButton)
                    control = new CheckBox { Appearance = Appearance.Button, AutoCheck = false };
                else
                    control = new Button();
                control.FlatStyle = FlatStyle.Flat;
                control.FlatAppearance.BorderSize = 0;
                control.TextImageRelation = TextImageRelation.ImageAboveText;
                control.AutoSize = false;
                control.Tag = button;
                control.Click += (s, e) => OnButtonClick((IBaseButton)((Control)s).Tag);
                if (baseButton != null)
                {
                    void Apply()
                    {
                        control.Text = baseButton.UseCaption ? baseButton.Caption : string.Empty;
                        control.Visible = baseButton.Visible;
                        control.Enabled = baseButton.Enabled;
                        if (control is CheckBox check)
                            check.Checked = baseButton.Checked;
                        if (uiButton != null && uiButton.UseImage)
                            control.Image = uiButton.ImageOptions.Image ?? uiButton.ImageOptions.SvgImage;
                        if (!string.IsNullOrEmpty(baseButton.ToolTip))
                            _toolTip.SetToolTip(control, baseButton.ToolTip);
                    }

                    Apply();
                    EventHandler changed = (s, e) =>
                    {
                        if (control.IsDisposed)
                            return;
                        if (control.InvokeRequired)
                            control.BeginInvoke(new Action(Apply));
                        else
                            Apply();
                    };
                    EventHandler checkedChanged = (s, e) =>
                    {
                        var args = new ButtonEventArgs(button);
                        if (baseButton.Checked)
                            ButtonChecked?.Invoke(this, args);
                        else
                            ButtonUnchecked?.Invoke(this, args);
                    };
                    baseButton.Changed += changed;
                    baseButton.CheckedChanged += checkedChanged;
                    _detach.Add(() =>
                    {
                        baseButton.Changed -= changed;
                        baseButton.CheckedChanged -= checkedChanged;
                    });
                }

                _flow.Controls.Add(control);
            }

            SizeButtons();
            _flow.ResumeLayout(true);
        }

        private void SizeButtons()
        {
            if (_flow == null)
                return;
            int inner = Orientation == Orientation.Vertical
                ? _flow.ClientSize.Width - _flow.Padding.Horizontal - 6
                : _flow.ClientSize.Height - _flow.Padding.Vertical - 6;
            inner = Math.Max(inner, 40);
            foreach (Control control in _flow.Controls)
            {
                int width = (control.Tag as WindowsUIButton)?.Width ?? -1;
                control.Size = Orientation == Orientation.Vertical
                    ? new Size(inner, Math.Max(inner, 60))
                    : new Size(width > 0 ? width : Math.Max(inner, 60), inner);
            }
        }

        protected override void OnResize(EventArgs eventargs)
        {
            base.OnResize(eventargs);
            SizeButtons();
        }

        private void OnButtonClick(IBaseButton button)
        {
            if (button is WindowsUIButton uiButton && uiButton.Style != ButtonStyle.PushButton)
                uiButton.Checked = !uiButton.Checked;
            ButtonClick?.Invoke(this, new ButtonEventArgs(button));
        }
    }
}

namespace DevExpress.XtraBars.Docking2010.Views
{
    /// <summary>Placeholder of the document-manager views namespace (only imported by the project).</summary>
    public class DocumentManagerViewsPlaceholder
    {
    }
}

namespace DevExpress.XtraBars.Docking2010.Views.Widget
{
    /// <summary>Placeholder of the widget view namespace (only imported by the project).</summary>
    public class WidgetViewPlaceholder
    {
    }
}
