// Stand-in for DevExpress XtraBars BarManager, Bar, BarDockControl and item links (DevExpress WinForms,
// not served by any package registry). The manager turns each Bar into a Windows Forms strip
// (MenuStrip for the main menu, StatusStrip for the status bar, ToolStrip otherwise) placed in the
// BarDockControl docked at the bar's side of the form; the items linked to the bar become
// ToolStripItems. It is the menu manager (IDXMenuManager) that editors and grids are given.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils.Menu;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle
    {
        None,
        Left,
        Top,
        Right,
        Bottom,
        Standalone
    }

    [Flags]
    public enum BarCanDockStyle
    {
        None = 0,
        Floating = 1,
        Left = 2,
        Top = 4,
        Right = 8,
        Bottom = 16,
        Standalone = 32,
        All = 63
    }

    [Flags]
    public enum BarLinkUserDefines
    {
        None = 0,
        PaintStyle = 1,
        Caption = 2,
        Width = 4,
        KeyTip = 8,
        Glyph = 16
    }

    /// <summary>One place where an item is shown (on a bar, in a menu).</summary>
    public class BarItemLink
    {
        private bool _visible = true;

        public BarItemLink(BarItem item)
        {
            Item = item;
        }

        public BarItem Item { get; }
        public bool BeginGroup { get; set; }
        public int Width { get; set; }
        public string Caption => Item.Caption;

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (StripItem != null)
                    Item.ApplyTo(StripItem, this);
            }
        }

        /// <summary>The ToolStripItem that currently shows this link.</summary>
        internal ToolStripItem StripItem { get; set; }

        /// <summary>Bounds of the link in the client area of its bar.</summary>
        public Rectangle Bounds => StripItem?.Bounds ?? Rectangle.Empty;

        /// <summary>Bounds of the link on the screen.</summary>
        public Rectangle ScreenBounds
        {
            get
            {
                ToolStrip owner = StripItem?.Owner;
                if (owner == null || !owner.IsHandleCreated)
                    return Rectangle.Empty;
                return owner.RectangleToScreen(StripItem.Bounds);
            }
        }

        /// <summary>Makes the strip items for this link (a separator first when it begins a group).</summary>
        internal ToolStripItem[] BuildStripItems(bool inMenu, bool inStatusBar)
        {
            ToolStripItem stripItem = Item.CreateStripItem(inMenu, inStatusBar, this);
            StripItem = stripItem;
            Item.RegisterLink(this);
            Item.ApplyTo(stripItem, this);
            if (BeginGroup)
                return new ToolStripItem[] { new ToolStripSeparator(), stripItem };
            return new[] { stripItem };
        }
    }

    /// <summary>The links of a bar, menu or sub-menu.</summary>
    public class BarItemLinkCollection : IEnumerable<BarItemLink>
    {
        private readonly List<BarItemLink> _links = new List<BarItemLink>();
        private readonly Action _changed;

        internal BarItemLinkCollection(Action changed)
        {
            _changed = changed;
        }

        public int Count => _links.Count;
        public BarItemLink this[int index] => _links[index];

        public BarItemLink Add(BarItem item)
        {
            return Add(item, false);
        }

        public BarItemLink Add(BarItem item, bool beginGroup)
        {
            BarItemLink link = item.CreateLink();
            link.BeginGroup = beginGroup;
            _links.Add(link);
            item.RegisterLink(link);
            _changed?.Invoke();
            return link;
        }

        public void Remove(BarItemLink link)
        {
            if (_links.Remove(link))
            {
                link.Item.UnregisterLink(link);
                _changed?.Invoke();
            }
        }

        public void Clear()
        {
            foreach (BarItemLink link in _links)
                link.Item.UnregisterLink(link);
            _links.Clear();
            _changed?.Invoke();
        }

        public IEnumerator<BarItemLink> GetEnumerator() => _links.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _links.GetEnumerator();
    }

    /// <summary>How the designer stores a link: it is turned into a link of the owner at once.</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false)
        {
        }

        public LinkPersistInfo(BarItem item, bool beginGroup)
        {
            Item = item;
            BeginGroup = beginGroup;
            Visible = true;
        }

        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string keyTip, bool beginGroup, bool visible, bool mostRecentlyUsed, int width)
        {
            UserDefine = userDefine;
            Item = item;
            BeginGroup = beginGroup;
            Visible = visible;
            Width = width;
        }

        /// <summary>
        /// The caption, key tip and most-recently-used arguments are dropped by this stub, so a
        /// link always shows its item's caption through BarItemLink.Caption. In DevExpress, a
        /// caption given with the Caption flag in userDefine becomes the link's own caption.
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, bool beginGroup, string caption, string keyTip, bool visible, bool mostRecentlyUsed, int width)
            : this(userDefine, item, keyTip, beginGroup, visible, mostRecentlyUsed, width)
        {
        }

        public BarItem Item { get; }
        public BarLinkUserDefines UserDefine { get; }
        public bool BeginGroup { get; }
        public bool Visible { get; }
        public int Width { get; }
    }

    /// <summary>The LinksPersistInfo collection of a bar or menu.</summary>
    public class LinksInfo : IEnumerable<LinkPersistInfo>
    {
        private readonly List<LinkPersistInfo> _infos = new List<LinkPersistInfo>();
        private readonly BarItemLinkCollection _links;

        internal LinksInfo(BarItemLinkCollection links)
        {
            _links = links;
        }

        public int Count => _infos.Count;

        public void Add(LinkPersistInfo info)
        {
            _infos.Add(info);
            BarItemLink link = _links.Add(info.Item, info.BeginGroup);
            link.Width = (info.UserDefine & BarLinkUserDefines.Width) != 0 ? info.Width : 0;
            link.Visible = info.Visible;
        }

        public void AddRange(LinkPersistInfo[] infos)
        {
            foreach (LinkPersistInfo info in infos)
                Add(info);
        }

        public IEnumerator<LinkPersistInfo> GetEnumerator() => _infos.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _infos.GetEnumerator();
    }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
        /// <summary>
        /// UseWholeRow and MultiLine are stored but never read by this stub. A bar here never
        /// stretches over its whole row and never wraps its links onto more lines, unlike
        /// DevExpress, which does both when these are set.
        /// </summary>
        public bool UseWholeRow { get; set; }
        public bool MultiLine { get; set; }
        public bool DrawBorder { get; set; } = true;
        public bool DrawSizeGrip { get; set; }
        public bool AllowRename { get; set; }
    }

    /// <summary>A tool bar, the main menu or the status bar; shown as a strip in its dock control.</summary>
    public class Bar
    {
        private string _text;
        private bool _visible = true;

        public Bar()
        {
            ItemLinks = new BarItemLinkCollection(() => Manager?.UpdateBars());
            LinksPersistInfo = new LinksInfo(ItemLinks);
            OptionsBar = new BarOptions();
            DockStyle = BarDockStyle.Top;
            CanDockStyle = BarCanDockStyle.All;
        }

        public Bar(BarManager manager, string name) : this()
        {
            BarName = name;
            Text = name;
            manager?.Bars.Add(this);
        }

        public BarManager Manager { get; internal set; }
        public string BarName { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }
        public BarOptions OptionsBar { get; }
        public BarDockStyle DockStyle { get; set; }
        public BarCanDockStyle CanDockStyle { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public int Offset { get; set; }
        public Point FloatLocation { get; set; }

        public string Text
        {
            get => _text;
            set
            {
                _text = value;
                if (Strip != null)
                    Strip.Text = value;
            }
        }

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                if (Strip != null)
                    Strip.Visible = value;
            }
        }

        /// <summary>The strip that shows the bar.</summary>
        internal ToolStrip Strip { get; private set; }

        internal bool IsStatusBar => Manager != null && Manager.StatusBar == this;
        internal bool IsMainMenu => Manager != null && Manager.MainMenu == this;

        public void AddItem(BarItem item)
        {
            ItemLinks.Add(item);
        }

        internal ToolStrip BuildStrip()
        {
            ToolStrip strip;
            if (IsMainMenu)
                strip = new MenuStrip();
            else if (IsStatusBar)
                strip = new StatusStrip { SizingGrip = OptionsBar.DrawSizeGrip };
            else
                strip = new ToolStrip { GripStyle = OptionsBar.DrawDragBorder ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden };
            strip.Text = Text;
            strip.Visible = Visible;
            strip.Tag = this;
            if (DockStyle == BarDockStyle.Left || DockStyle == BarDockStyle.Right)
            {
                strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                strip.Dock = System.Windows.Forms.DockStyle.Left;
            }
            else
            {
                strip.Dock = System.Windows.Forms.DockStyle.Top;
            }

            foreach (BarItemLink link in ItemLinks)
                strip.Items.AddRange(link.BuildStripItems(false, IsStatusBar));
            Strip = strip;
            return strip;
        }
    }

    /// <summary>The bars of a manager.</summary>
    public class Bars : IEnumerable<Bar>
    {
        private readonly List<Bar> _bars = new List<Bar>();
        private readonly BarManager _manager;

        internal Bars(BarManager manager)
        {
            _manager = manager;
        }

        public int Count => _bars.Count;
        public Bar this[int index] => _bars[index];
        public Bar this[string name] => _bars.FirstOrDefault(o => o.BarName == name);

        public void Add(Bar bar)
        {
            bar.Manager = _manager;
            _bars.Add(bar);
            _manager.UpdateBars();
        }

        public void AddRange(Bar[] bars)
        {
            foreach (Bar bar in bars)
            {
                bar.Manager = _manager;
                _bars.Add(bar);
            }

            _manager.UpdateBars();
        }

        public void Remove(Bar bar)
        {
            _bars.Remove(bar);
            _manager.UpdateBars();
        }

        public IEnumerator<Bar> GetEnumerator() => _bars.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _bars.GetEnumerator();
    }

    /// <summary>The items a manager owns.</summary>
    public class BarManagerItems : IEnumerable<BarItem>
    {
        private readonly List<BarItem> _items = new List<BarItem>();
        private readonly BarManager _manager;

        internal BarManagerItems(BarManager manager)
        {
            _manager = manager;
        }

        public int Count => _items.Count;
        public BarItem this[int index] => _items[index];
        public BarItem this[string name] => _items.FirstOrDefault(o => o.Name == name);

        public void Add(BarItem item)
        {
            if (_items.Contains(item))
                return;
            item.Manager = _manager;
            _items.Add(item);
        }

        public void AddRange(BarItem[] items)
        {
            foreach (BarItem item in items)
                Add(item);
        }

        public void Remove(BarItem item)
        {
            _items.Remove(item);
        }

        public BarItem FindById(int id) => _items.FirstOrDefault(o => o.Id == id);

        public IEnumerator<BarItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    /// <summary>The dock controls of a manager.</summary>
    public class BarDockControls : IEnumerable<BarDockControl>
    {
        private readonly List<BarDockControl> _controls = new List<BarDockControl>();
        private readonly BarManager _manager;

        internal BarDockControls(BarManager manager)
        {
            _manager = manager;
        }

        public int Count => _controls.Count;
        public BarDockControl this[int index] => _controls[index];

        public BarDockControl this[BarDockStyle dock] => _controls.FirstOrDefault(o => o.DockStyle == dock);

        public void Add(BarDockControl control)
        {
            if (_controls.Contains(control))
                return;
            _controls.Add(control);
            control.Manager = _manager;
        }

        public IEnumerator<BarDockControl> GetEnumerator() => _controls.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _controls.GetEnumerator();
    }

    /// <summary>The strip of bars docked at one side of the form.</summary>
    public class BarDockControl : Panel
    {
        private BarManager _manager;

        public BarDockControl()
        {
            SetStyle(ControlStyles.Selectable, false);
        }

        public BarManager Manager
        {
            get => _manager;
            set
            {
                _manager = value;
                value?.DockControls.Add(this);
            }
        }

        /// <summary>The side this control shows bars for, from its Dock.</summary>
        public BarDockStyle DockStyle
        {
            get
            {
                switch (Dock)
                {
                    case System.Windows.Forms.DockStyle.Top: return BarDockStyle.Top;
                    case System.Windows.Forms.DockStyle.Bottom: return BarDockStyle.Bottom;
                    case System.Windows.Forms.DockStyle.Left: return BarDockStyle.Left;
                    case System.Windows.Forms.DockStyle.Right: return BarDockStyle.Right;
                    default: return BarDockStyle.Standalone;
                }
            }
        }

        /// <summary>Replaces the shown strips; the control grows to hold them (a strip counts when its bar
        /// is visible: before the form is shown no strip reports itself visible).</summary>
        internal void SetStrips(IList<ToolStrip> strips)
        {
            SuspendLayout();
            Controls.Clear();
            // Docked controls added last are laid out first, so the first bar is added last.
            for (int i = strips.Count - 1; i >= 0; i--)
                Controls.Add(strips[i]);
            ResumeLayout(true);
            bool horizontal = Dock == System.Windows.Forms.DockStyle.Top || Dock == System.Windows.Forms.DockStyle.Bottom;
            if (horizontal)
                Height = strips.Where(o => o.Tag is Bar bar ? bar.Visible : o.Visible).Sum(o => o.PreferredSize.Height);
            else
                Width = strips.Where(o => o.Tag is Bar bar ? bar.Visible : o.Visible).Sum(o => o.PreferredSize.Width);
        }
    }

    /// <summary>Manages the bars and items of a form or user control.</summary>
    public class BarManager : Component, ISupportInitialize, IDXMenuManager
    {
        private bool _initializing;
        private Control _form;

        public BarManager()
        {
            Bars = new Bars(this);
            Items = new BarManagerItems(this);
            DockControls = new BarDockControls(this);
        }

        public BarManager(IContainer container) : this()
        {
            container?.Add(this);
        }

        public Bars Bars { get; }
        public BarManagerItems Items { get; }
        public BarDockControls DockControls { get; }
        public int MaxItemId { get; set; }
        public Bar MainMenu { get; set; }
        public Bar StatusBar { get; set; }
        public Docking.DockManager DockManager { get; set; }
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public bool AllowCustomization { get; set; } = true;
        public bool AllowQuickCustomization { get; set; } = true;
        public bool AllowShowToolbarsPopup { get; set; } = true;
        public bool ShowFullMenus { get; set; }
        public Utils.ToolTipController ToolTipController { get; set; }

        /// <summary>The form or control whose sides the bars dock to.</summary>
        public Control Form
        {
            get => _form;
            set
            {
                _form = value;
                UpdateBars();
            }
        }

        public event ItemClickEventHandler ItemClick;

        internal void RaiseItemClick(ItemClickEventArgs e)
        {
            ItemClick?.Invoke(this, e);
        }

        public void BeginInit()
        {
            _initializing = true;
        }

        public void EndInit()
        {
            _initializing = false;
            UpdateBars();
        }

        public void BeginUpdate()
        {
            _initializing = true;
        }

        public void EndUpdate()
        {
            EndInit();
        }

        /// <summary>Builds the strips of all bars and puts them into the dock controls.</summary>
        internal void UpdateBars()
        {
            if (_initializing || _form == null)
                return;
            if (_form.InvokeRequired)
            {
                _form.BeginInvoke(new Action(UpdateBars));
                return;
            }

            foreach (BarDockControl dockControl in DockControls)
            {
                // A dock control never reports BarDockStyle.None, so a bar docked None matches no
                // dock control and is never built or shown in this stub. DevExpress shows such a
                // floating bar in a window of its own.
                var strips = Bars.Where(o => o.DockStyle == dockControl.DockStyle)
                    .OrderBy(o => o.DockRow).ThenBy(o => o.DockCol)
                    .Select(o => o.BuildStrip()).ToList();
                dockControl.SetStrips(strips);
            }
        }
    }
}
