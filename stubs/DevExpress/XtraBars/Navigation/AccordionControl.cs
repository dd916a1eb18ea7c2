// Stand-in for DevExpress XtraBars.Navigation AccordionControl (DevExpress WinForms, not served by any
// package registry). A drawn, scrollable list of elements: groups (with image, expandable) and the
// items inside them. A click raises the control's ElementClick and then the element's Click; when
// ElementClick is not handled, a click on a group with children expands or collapses it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;

namespace DevExpress.XtraBars.Navigation
{
    public enum ElementStyle
    {
        Group,
        Item
    }

    public enum ScrollBarMode
    {
        Default,
        Auto,
        Fluent,
        Touch,
        Hidden
    }

    public enum AccordionControlHitTest
    {
        None,
        Item,
        Group,
        Element,
        Button,
        ContentContainer,
        ScrollBar
    }

    public delegate void ElementClickEventHandler(object sender, ElementClickEventArgs e);

    public class ElementClickEventArgs : EventArgs
    {
        public ElementClickEventArgs(AccordionControlElement element, MouseButtons button)
        {
            Element = element;
            MouseButton = button;
        }

        public AccordionControlElement Element { get; }
        public MouseButtons MouseButton { get; }
        public bool Handled { get; set; }
    }

    /// <summary>Appearances of an element in its three states.</summary>
    public class AccordionElementStateAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
        public AppearanceObject Hovered { get; } = new AppearanceObject();
        public AppearanceObject Pressed { get; } = new AppearanceObject();
        /// <summary>
        /// DrawRow never reads this state, so a disabled element looks like an enabled one here and
        /// only its clicks are dropped, unlike DevExpress, which draws it dimmed.
        /// </summary>
        public AppearanceObject Disabled { get; } = new AppearanceObject();
    }

    /// <summary>Appearances of groups and items of the control.</summary>
    public class AccordionControlAppearances
    {
        public AccordionElementStateAppearances Group { get; } = new AccordionElementStateAppearances();
        public AccordionElementStateAppearances Item { get; } = new AccordionElementStateAppearances();
        public AppearanceObject AccordionControl { get; } = new AppearanceObject();
    }

    public class AccordionControlElementImageOptions
    {
        public Image Image { get; set; }
        public Size SvgImageSize { get; set; }
    }

    public class AccordionOptionsMinimizing
    {
        public DefaultBoolean AllowMinimizeMode { get; set; }
        public int NormalWidth { get; set; }
        public MinimizeState State { get; set; }
    }

    public enum MinimizeState
    {
        Expanded,
        Minimized
    }

    /// <summary>Element (group or item) of an accordion.</summary>
    public class AccordionControlElement : Component
    {
        private string _text = string.Empty;
        private bool _visible = true;
        private bool _expanded;
        private ElementStyle _style = ElementStyle.Group;

        public AccordionControlElement()
        {
            Elements = new AccordionControlElementCollection(null, this);
            ImageOptions = new AccordionControlElementImageOptions();
            Appearance = new AccordionElementStateAppearances();
        }

        public AccordionControlElement(ElementStyle style) : this()
        {
            _style = style;
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        /// <summary>
        /// Never shown as a tooltip in this stub, unlike DevExpress, which shows the hint when the
        /// pointer rests on the element.
        /// </summary>
        public string Hint { get; set; }
        public bool Enabled { get; set; } = true;
        public AccordionControlElementCollection Elements { get; }
        public AccordionControlElementImageOptions ImageOptions { get; }
        public AccordionElementStateAppearances Appearance { get; }
        public AccordionControlElement OwnerElement { get; internal set; }
        public AccordionControl AccordionControl { get; internal set; }

        public string Text
        {
            get => _text;
            set
            {
                _text = value ?? string.Empty;
                Changed();
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                Changed();
            }
        }

        public bool Expanded
        {
            get => _expanded;
            set
            {
                _expanded = value;
                Changed();
            }
        }

        public ElementStyle Style
        {
            get => _style;
            set
            {
                _style = value;
                Changed();
            }
        }

        public int Level => OwnerElement == null ? 0 : OwnerElement.Level + 1;

        public event EventHandler Click;

        internal void RaiseClick()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }

        internal AccordionControl Control => AccordionControl ?? OwnerElement?.Control;

        private void Changed()
        {
            Control?.RefreshElements();
        }
    }

    /// <summary>The elements of an accordion or of a group. Adding an element moves it here from its
    /// previous place.</summary>
    public class AccordionControlElementCollection : IEnumerable<AccordionControlElement>
    {
        private readonly List<AccordionControlElement> _elements = new List<AccordionControlElement>();
        private readonly AccordionControl _control;
        private readonly AccordionControlElement _owner;

        internal AccordionControlElementCollection(AccordionControl control, AccordionControlElement owner)
        {
            _control = control;
            _owner = owner;
        }

        public int Count => _elements.Count;
        public AccordionControlElement this[int index] => _elements[index];
        public AccordionControlElement this[string name] => _elements.FirstOrDefault(o => o.Name == name);

        /// <summary>Makes a new element at the end of this collection.</summary>
        public AccordionControlElement Add()
        {
            var element = new AccordionControlElement();
            Add(element);
            return element;
        }

        public void Add(AccordionControlElement element)
        {
            DetachFromOwner(element);
            element.AccordionControl = _control;
            element.OwnerElement = _owner;
            _elements.Add(element);
            Changed();
        }

        public void AddRange(AccordionControlElement[] elements)
        {
            foreach (AccordionControlElement element in elements)
                Add(element);
        }

        /// <summary>Removes the element, wherever in the tree it is.</summary>
        public void Remove(AccordionControlElement element)
        {
            if (!_elements.Remove(element))
            {
                DetachFromOwner(element);
                return;
            }

            element.AccordionControl = null;
            element.OwnerElement = null;
            Changed();
        }

        public void Clear()
        {
            _elements.Clear();
            Changed();
        }

        public bool Contains(AccordionControlElement element) => _elements.Contains(element);

        public IEnumerator<AccordionControlElement> GetEnumerator() => _elements.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _elements.GetEnumerator();

        private void DetachFromOwner(AccordionControlElement element)
        {
            if (element.OwnerElement != null && element.OwnerElement.Elements != this)
                element.OwnerElement.Elements.Remove(element);
            else if (element.AccordionControl != null && element.AccordionControl.Elements != this)
                element.AccordionControl.Elements.Remove(element);
        }

        private void Changed()
        {
            (_control ?? _owner?.Control)?.RefreshElements();
        }
    }

    /// <summary>Drawn state of one element.</summary>
    public class AccordionElementBaseViewInfo
    {
        internal AccordionElementBaseViewInfo(AccordionControlElement element, Rectangle bounds)
        {
            Element = element;
            HeaderBounds = bounds;
        }

        public AccordionControlElement Element { get; }
        public Rectangle HeaderBounds { get; }
    }

    public class AccordionGroupViewInfo : AccordionElementBaseViewInfo
    {
        internal AccordionGroupViewInfo(AccordionControlElement element, Rectangle bounds) : base(element, bounds)
        {
        }
    }

    public class AccordionItemViewInfo : AccordionElementBaseViewInfo
    {
        internal AccordionItemViewInfo(AccordionControlElement element, Rectangle bounds) : base(element, bounds)
        {
        }
    }

    public class AccordionControlHitInfo
    {
        internal AccordionControlHitInfo(AccordionControlHitTest hitTest, AccordionElementBaseViewInfo itemInfo)
        {
            HitTest = hitTest;
            ItemInfo = itemInfo;
        }

        public AccordionControlHitTest HitTest { get; }
        public AccordionElementBaseViewInfo ItemInfo { get; }
        public bool IsInElement => ItemInfo != null;
    }

    /// <summary>Side menu of groups and items.</summary>
    public class AccordionControl : ScrollableControl, ISupportInitialize
    {
        private const int GroupHeight = 36;
        private const int ItemHeight = 30;
        private const int LevelIndent = 16;
        private readonly List<AccordionElementBaseViewInfo> _rows = new List<AccordionElementBaseViewInfo>();
        private AccordionControlElement _hot;
        private AccordionControlElement _pressed;

        public AccordionControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.UserPaint, true);
            Elements = new AccordionControlElementCollection(this, null);
            Appearance = new AccordionControlAppearances();
            OptionsMinimizing = new AccordionOptionsMinimizing();
            LookAndFeel = new UserLookAndFeel(this);
            AutoScroll = true;
            BackColor = SystemColors.Window;
        }

        public AccordionControlElementCollection Elements { get; }
        public AccordionControlAppearances Appearance { get; }
        /// <summary>
        /// Stored only, so the control never shrinks to a minimized state here, unlike DevExpress
        /// with minimize mode allowed.
        /// </summary>
        public AccordionOptionsMinimizing OptionsMinimizing { get; }
        public UserLookAndFeel LookAndFeel { get; }
        public int ChildLevelIndent { get; set; }
        public bool ShowGroupExpandButtons { get; set; } = true;
        /// <summary>
        /// Stored only, so an item with children never shows an expand arrow here, since DrawRow
        /// draws arrows for groups alone, unlike DevExpress.
        /// </summary>
        public bool ShowItemExpandButtons { get; set; } = true;
        public bool AllowItemSelection { get; set; }
        /// <summary>
        /// Set by a click when AllowItemSelection is on, but DrawRow never highlights it, unlike
        /// DevExpress, which paints the selected item.
        /// </summary>
        public AccordionControlElement SelectedElement { get; set; }

        private ScrollBarMode _scrollBarMode;

        public ScrollBarMode ScrollBarMode
        {
            get => _scrollBarMode;
            set
            {
                _scrollBarMode = value;
                // Only Hidden has an effect, turning scrolling off; every other mode gives
                // standard Windows scroll bars here rather than the DevExpress scroll bar styles.
                AutoScroll = value != ScrollBarMode.Hidden;
            }
        }

        public event ElementClickEventHandler ElementClick;

        public AccordionControlHitInfo CalcHitInfo(Point point)
        {
            Point content = new Point(point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y);
            AccordionElementBaseViewInfo row = _rows.FirstOrDefault(o => o.HeaderBounds.Contains(content));
            // Every row hit is reported as Item, group headers included, and kinds such as Group,
            // Button or ScrollBar never occur in this stub, unlike DevExpress, which tells groups,
            // items and expand buttons apart.
            return new AccordionControlHitInfo(row == null ? AccordionControlHitTest.None : AccordionControlHitTest.Item, row);
        }

        /// <summary>
        /// Does nothing in this stub, so element changes made before EndInit still lay the rows out
        /// at once, whereas DevExpress defers such updates until EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
            RefreshElements();
        }

        public void ExpandAll()
        {
            foreach (AccordionControlElement element in AllElements(Elements))
                element.Expanded = true;
        }

        public void CollapseAll()
        {
            foreach (AccordionControlElement element in AllElements(Elements))
                element.Expanded = false;
        }

        private static IEnumerable<AccordionControlElement> AllElements(IEnumerable<AccordionControlElement> elements)
        {
            foreach (AccordionControlElement element in elements)
            {
                yield return element;
                foreach (AccordionControlElement child in AllElements(element.Elements))
                    yield return child;
            }
        }

        /// <summary>Lays the visible elements out as rows.</summary>
        internal void RefreshElements()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(RefreshElements));
                return;
            }

            _rows.Clear();
            int y = 0;
            AddRows(Elements, 0, ref y);
            AutoScrollMinSize = new Size(0, y);
            Invalidate();
        }

        private void AddRows(IEnumerable<AccordionControlElement> elements, int level, ref int y)
        {
            foreach (AccordionControlElement element in elements)
            {
                if (!element.Visible)
                    continue;
                bool group = element.Style == ElementStyle.Group;
                int height = group ? GroupHeight : ItemHeight;
                var bounds = new Rectangle(0, y, Math.Max(ClientSize.Width, 1), height);
                _rows.Add(group ? new AccordionGroupViewInfo(element, bounds) : (AccordionElementBaseViewInfo)new AccordionItemViewInfo(element, bounds));
                y += height;
                if (element.Expanded && element.Elements.Count > 0)
                    AddRows(element.Elements, level + 1, ref y);
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            RefreshElements();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.TranslateTransform(AutoScrollPosition.X, AutoScrollPosition.Y);
            foreach (AccordionElementBaseViewInfo row in _rows)
                DrawRow(e.Graphics, row);
        }

        private void DrawRow(Graphics g, AccordionElementBaseViewInfo row)
        {
            AccordionControlElement element = row.Element;
            bool group = element.Style == ElementStyle.Group;
            AccordionElementStateAppearances controlAppearance = group ? Appearance.Group : Appearance.Item;
            AppearanceObject state;
            AppearanceObject own;
            if (element == _pressed)
            {
                state = controlAppearance.Pressed;
                own = element.Appearance.Pressed;
            }
            else if (element == _hot)
            {
                state = controlAppearance.Hovered;
                own = element.Appearance.Hovered;
            }
            else
            {
                state = controlAppearance.Normal;
                own = element.Appearance.Normal;
            }

            Rectangle bounds = row.HeaderBounds;
            Color back = own.Options.UseBackColor ? own.BackColor : state.Options.UseBackColor ? state.BackColor :
                element == _hot ? SystemColors.ControlLight : Color.Empty;
            if (back != Color.Empty)
            {
                using (var brush = new SolidBrush(back))
                    g.FillRectangle(brush, bounds);
            }

            int x = 6 + Math.Max(0, element.Level * (LevelIndent + ChildLevelIndent));
            Image image = element.ImageOptions.Image;
            if (image != null)
            {
                int size = Math.Min(bounds.Height - 8, 24);
                g.DrawImage(image, new Rectangle(x, bounds.Y + (bounds.Height - size) / 2, size, size));
                x += size + 6;
            }

            Font baseFont = group ? new Font(Font, FontStyle.Bold) : Font;
            Font font = GetFont(baseFont, state, own);
            Color fore = own.Options.UseForeColor ? own.ForeColor : state.Options.UseForeColor ? state.ForeColor : ForeColor;
            int right = bounds.Right - 4;
            if (group && ShowGroupExpandButtons && element.Elements.Count > 0)
            {
                right -= 16;
                TextRenderer.DrawText(g, element.Expanded ? "▲" : "▼", Font, new Rectangle(right, bounds.Y, 16, bounds.Height), fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.HorizontalCenter);
            }

            TextRenderer.DrawText(g, element.Text, font, new Rectangle(x, bounds.Y, Math.Max(right - x, 1), bounds.Height), fore,
                TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            if (!ReferenceEquals(font, baseFont))
                font.Dispose();
            if (!ReferenceEquals(baseFont, Font))
                baseFont.Dispose();
        }

        private static Font GetFont(Font baseFont, AppearanceObject state, AppearanceObject own)
        {
            AppearanceObject source = own.Options.UseFont ? own : state.Options.UseFont ? state : null;
            if (source == null)
                return baseFont;
            Font start = source.Font ?? baseFont;
            float size = Math.Max(1f, start.Size + source.FontSizeDelta);
            return new Font(start.FontFamily, size, start.Style | source.FontStyleDelta | baseFont.Style);
        }

        private AccordionControlElement ElementAt(Point point)
        {
            return CalcHitInfo(point).ItemInfo?.Element;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            AccordionControlElement hot = ElementAt(e.Location);
            if (hot != _hot)
            {
                _hot = hot;
                Invalidate();
            }
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            _hot = null;
            Invalidate();
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            _pressed = ElementAt(e.Location);
            Invalidate();
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            AccordionControlElement pressed = _pressed;
            _pressed = null;
            Invalidate();
            AccordionControlElement element = ElementAt(e.Location);
            if (element == null || element != pressed || !element.Enabled)
                return;
            var args = new ElementClickEventArgs(element, e.Button);
            ElementClick?.Invoke(this, args);
            element.RaiseClick();
            if (!args.Handled && element.Elements.Count > 0)
                element.Expanded = !element.Expanded;
            if (AllowItemSelection)
                SelectedElement = element;
        }
    }
}
