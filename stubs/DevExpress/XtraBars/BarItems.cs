// Stand-in for DevExpress XtraBars bar items (DevExpress WinForms, not served by any package registry).
// Each bar item keeps its settings (Caption, Visibility, Enabled, images, check state) and maps them
// onto the Windows Forms ToolStripItems made for it wherever it is linked (a bar's ToolStrip, the
// status bar's StatusStrip, a PopupMenu's ContextMenuStrip, a sub-menu). A click on such a
// ToolStripItem raises the item's ItemClick (and CheckedChanged for a BarCheckItem).
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link)
        {
            Item = item;
            Link = link;
        }

        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    public enum BarItemVisibility
    {
        Always,
        Never,
        OnlyInCustomizing,
        OnlyInRuntime
    }

    public enum BarButtonStyle
    {
        Default,
        Check,
        DropDown,
        CheckDropDown
    }

    public enum BarItemLinkAlignment
    {
        Default,
        Left,
        Right
    }

    public enum BarItemPaintStyle
    {
        Standard,
        Caption,
        CaptionInMenu,
        CaptionGlyph
    }

    public enum BarStaticItemSize
    {
        None,
        Content,
        Spring
    }

    public enum MenuDrawMode
    {
        Default,
        SmallImagesText,
        LargeImagesText,
        LargeImagesTextDescription
    }

    /// <summary>Keyboard shortcut of a bar item.</summary>
    public class BarShortcut
    {
        public static readonly BarShortcut Empty = new BarShortcut(Keys.None);

        public BarShortcut(Keys key)
        {
            Key = key;
        }

        public Keys Key { get; }
    }

    /// <summary>Images of a bar item.</summary>
    public class BarItemImageOptions
    {
        public Image Image { get; set; }
        public Image LargeImage { get; set; }
        /// <summary>
        /// ImageIndex and LargeImageIndex are stored, but ApplyTo never reads them, so an item that
        /// has only an index shows no image. In DevExpress, these indexes pick an image from the
        /// manager's image collection.
        /// </summary>
        public int ImageIndex { get; set; } = -1;
        public int LargeImageIndex { get; set; } = -1;
    }

    /// <summary>Base of all bar items.</summary>
    public class BarItem : Component
    {
        private string _caption = string.Empty;
        private bool _enabled = true;
        private BarItemVisibility _visibility = BarItemVisibility.Always;
        private string _hint;
        private readonly List<BarItemLink> _links = new List<BarItemLink>();

        public BarItem()
        {
            ImageOptions = new BarItemImageOptions();
            ItemShortcut = BarShortcut.Empty;
        }

        public string Name { get; set; }
        public int Id { get; set; }
        public object Tag { get; set; }
        public BarManager Manager { get; set; }
        public BarItemImageOptions ImageOptions { get; }
        public BarShortcut ItemShortcut { get; set; }
        /// <summary>
        /// SuperTip is stored but not shown here, because ApplyTo copies only Hint into
        /// ToolTipText. DevExpress shows the SuperTip as the item's hint.
        /// </summary>
        public SuperToolTip SuperTip { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        /// <summary>
        /// PaintStyle and AllowHtmlText have no effect here: ApplyTo always sets both the text and
        /// the image and shows the caption as written. In DevExpress, PaintStyle chooses whether
        /// the caption, the glyph or both appear, and AllowHtmlText formats HTML tags in the
        /// caption.
        /// </summary>
        public BarItemPaintStyle PaintStyle { get; set; }
        public bool AllowHtmlText { get; set; }

        /// <summary>The links (places where the item is shown).</summary>
        public IReadOnlyList<BarItemLink> Links => _links;

        public string Caption
        {
            get => _caption;
            set
            {
                _caption = value ?? string.Empty;
                UpdateStripItems();
            }
        }

        public bool Enabled
        {
            get => _enabled;
            set
            {
                _enabled = value;
                UpdateStripItems();
            }
        }

        public BarItemVisibility Visibility
        {
            get => _visibility;
            set
            {
                _visibility = value;
                UpdateStripItems();
            }
        }

        public string Hint
        {
            get => _hint;
            set
            {
                _hint = value;
                UpdateStripItems();
            }
        }

        public event ItemClickEventHandler ItemClick;

        /// <summary>Clicks the item in code.</summary>
        public void PerformClick()
        {
            OnItemClick(_links.Count > 0 ? _links[0] : null);
        }

        internal virtual BarItemLink CreateLink()
        {
            return new BarItemLink(this);
        }

        internal void RegisterLink(BarItemLink link)
        {
            if (!_links.Contains(link))
                _links.Add(link);
        }

        internal void UnregisterLink(BarItemLink link)
        {
            _links.Remove(link);
        }

        /// <summary>Called when a ToolStripItem of the item (link) is clicked.</summary>
        internal virtual void OnItemClick(BarItemLink link)
        {
            ItemClick?.Invoke(Manager ?? (object)this, new ItemClickEventArgs(this, link));
            Manager?.RaiseItemClick(new ItemClickEventArgs(this, link));
        }

        /// <summary>Makes the ToolStripItem that shows this item on a bar or in a menu.</summary>
        internal virtual ToolStripItem CreateStripItem(bool inMenu, bool inStatusBar, BarItemLink link)
        {
            ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripButton();
            item.Click += (s, e) => OnItemClick(link);
            return item;
        }

        internal void UpdateStripItems()
        {
            foreach (BarItemLink link in _links)
                if (link.StripItem != null)
                    ApplyTo(link.StripItem, link);
        }

        /// <summary>Copies the item's state onto one of its ToolStripItems.</summary>
        internal virtual void ApplyTo(ToolStripItem stripItem, BarItemLink link)
        {
            if (stripItem.Owner != null && stripItem.Owner.InvokeRequired)
            {
                stripItem.Owner.BeginInvoke(new Action(() => ApplyTo(stripItem, link)));
                return;
            }

            stripItem.Text = Caption;
            stripItem.Enabled = Enabled;
            stripItem.Visible = link.Visible && (Visibility == BarItemVisibility.Always ||
                                                 Visibility == BarItemVisibility.OnlyInRuntime);
            Image image = stripItem is ToolStripMenuItem || ImageOptions.LargeImage == null
                ? ImageOptions.Image ?? ImageOptions.LargeImage
                : ImageOptions.LargeImage;
            if (!(stripItem is ToolStripLabel) || image != null)
                stripItem.Image = image;
            stripItem.ToolTipText = Hint;
            if (Alignment == BarItemLinkAlignment.Right)
                stripItem.Alignment = ToolStripItemAlignment.Right;
            // The shortcut is set only on ToolStripMenuItems, so an item linked only to a bar or
            // the status bar gets no shortcut here, unlike DevExpress, where the BarManager
            // handles item shortcuts. A key combination that Windows Forms rejects as a menu
            // shortcut throws InvalidEnumArgumentException, and it is dropped silently.
            if (stripItem is ToolStripMenuItem menuItem && ItemShortcut != null && ItemShortcut.Key != Keys.None)
            {
                try
                {
                    menuItem.ShortcutKeys = ItemShortcut.Key;
                }
                catch (InvalidEnumArgumentException)
                {
                }
            }
        }
    }

    /// <summary>A button on a bar or in a menu.</summary>
    public class BarButtonItem : BarItem
    {
        private bool _down;

        public BarButtonItem()
        {
        }

        public BarButtonItem(BarManager manager, string caption)
        {
            Manager = manager;
            Caption = caption;
            manager?.Items.Add(this);
        }

        public BarButtonStyle ButtonStyle { get; set; }
        public bool ActAsDropDown { get; set; }
        /// <summary>
        /// GroupIndex and AllowAllUp are only stored: a click on a check-style button toggles its
        /// own Down alone. In DevExpress, check buttons that share a nonzero GroupIndex act as a
        /// radio group.
        /// </summary>
        public int GroupIndex { get; set; }
        public bool AllowAllUp { get; set; }

        /// <summary>A PopupMenu or PopupControlContainer opened by the button's drop-down.</summary>
        public object DropDownControl { get; set; }

        public bool Down
        {
            get => _down;
            set
            {
                _down = value;
                UpdateStripItems();
            }
        }

        public event ItemClickEventHandler DownChanged;

        internal override BarItemLink CreateLink()
        {
            return new BarButtonItemLink(this);
        }

        internal override ToolStripItem CreateStripItem(bool inMenu, bool inStatusBar, BarItemLink link)
        {
            if (!inMenu && (ButtonStyle == BarButtonStyle.DropDown || ActAsDropDown))
            {
                var split = new ToolStripSplitButton();
                split.ButtonClick += (s, e) =>
                {
                    if (ActAsDropDown)
                        ((BarButtonItemLink)link).ShowPopup();
                    else
                        OnItemClick(link);
                };
                split.DropDownOpening += (s, e) => ((BarButtonItemLink)link).ShowPopup();
                return split;
            }

            return base.CreateStripItem(inMenu, inStatusBar, link);
        }

        internal override void OnItemClick(BarItemLink link)
        {
            if (ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown)
            {
                Down = !Down;
                DownChanged?.Invoke(Manager ?? (object)this, new ItemClickEventArgs(this, link));
            }

            base.OnItemClick(link);
        }

        internal override void ApplyTo(ToolStripItem stripItem, BarItemLink link)
        {
            base.ApplyTo(stripItem, link);
            if (stripItem is ToolStripButton button)
                button.Checked = Down;
            else if (stripItem is ToolStripMenuItem menuItem)
                menuItem.Checked = Down;
        }
    }

    /// <summary>Link of a BarButtonItem; it can open the button's drop-down control.</summary>
    public class BarButtonItemLink : BarItemLink
    {
        public BarButtonItemLink(BarButtonItem item) : base(item)
        {
        }

        public new BarButtonItem Item => (BarButtonItem)base.Item;

        /// <summary>Opens the DropDownControl of the button below the link.</summary>
        public void ShowPopup()
        {
            Point location = ScreenBounds.IsEmpty ? Cursor.Position : new Point(ScreenBounds.Left, ScreenBounds.Bottom);
            switch (Item.DropDownControl)
            {
                case PopupMenu menu:
                    menu.ShowPopup(location);
                    break;
                case PopupControlContainer container:
                    container.ShowPopup(location);
                    break;
            }
        }
    }

    /// <summary>A check button.</summary>
    public class BarCheckItem : BarItem
    {
        private bool _checked;

        public bool Checked
        {
            get => _checked;
            set
            {
                if (_checked == value)
                    return;
                _checked = value;
                UpdateStripItems();
                CheckedChanged?.Invoke(Manager ?? (object)this, new ItemClickEventArgs(this, Links.Count > 0 ? Links[0] : null));
            }
        }

        public BarCheckStyles CheckStyle { get; set; }
        public int GroupIndex { get; set; }

        public event ItemClickEventHandler CheckedChanged;

        internal override void OnItemClick(BarItemLink link)
        {
            Checked = !Checked;
            base.OnItemClick(link);
        }

        internal override void ApplyTo(ToolStripItem stripItem, BarItemLink link)
        {
            base.ApplyTo(stripItem, link);
            if (stripItem is ToolStripButton button)
                button.Checked = Checked;
            else if (stripItem is ToolStripMenuItem menuItem)
                menuItem.Checked = Checked;
        }
    }

    public enum BarCheckStyles
    {
        Standard,
        Radio
    }

    /// <summary>A text item (status texts).</summary>
    public class BarStaticItem : BarItem
    {
        private int _width;
        private BarStaticItemSize _autoSize = BarStaticItemSize.Content;

        public BarStaticItemSize AutoSize
        {
            get => _autoSize;
            set
            {
                _autoSize = value;
                UpdateStripItems();
            }
        }

        public int Width
        {
            get => _width;
            set
            {
                _width = value;
                UpdateStripItems();
            }
        }

        public StringAlignment TextAlignment { get; set; } = StringAlignment.Near;
        /// <summary>
        /// LeftIndent and RightIndent are ignored here; DevExpress indents the item's text by them.
        /// </summary>
        public int LeftIndent { get; set; }
        public int RightIndent { get; set; }

        internal override ToolStripItem CreateStripItem(bool inMenu, bool inStatusBar, BarItemLink link)
        {
            ToolStripItem item;
            if (inMenu)
                item = new ToolStripMenuItem();
            else if (inStatusBar)
                item = new ToolStripStatusLabel();
            else
                item = new ToolStripLabel();
            item.Click += (s, e) => OnItemClick(link);
            return item;
        }

        internal override void ApplyTo(ToolStripItem stripItem, BarItemLink link)
        {
            base.ApplyTo(stripItem, link);
            int width = link.Width > 0 ? link.Width : Width;
            if (stripItem is ToolStripStatusLabel status)
                status.Spring = AutoSize == BarStaticItemSize.Spring;
            if (AutoSize == BarStaticItemSize.None && width > 0 && !(stripItem is ToolStripMenuItem))
            {
                stripItem.AutoSize = false;
                stripItem.Width = width;
            }

            stripItem.TextAlign = TextAlignment == StringAlignment.Center ? ContentAlignment.MiddleCenter :
                TextAlignment == StringAlignment.Far ? ContentAlignment.MiddleRight : ContentAlignment.MiddleLeft;
        }
    }

    /// <summary>An item that hosts an editor given by a repository item; shown as its caption.</summary>
    public class BarEditItem : BarItem
    {
        public RepositoryItem Edit { get; set; }
        /// <summary>
        /// Setting EditValue neither refreshes the strip items nor raises EditValueChanged, unlike
        /// DevExpress, which raises that event when the value changes. The new value appears only
        /// once another property setter calls UpdateStripItems.
        /// </summary>
        public object EditValue { get; set; }
        /// <summary>
        /// EditWidth, EditHeight and CanOpenEdit have no effect, because no editor is hosted.
        /// </summary>
        public int EditWidth { get; set; }
        public int EditHeight { get; set; }
        public bool CanOpenEdit { get; set; } = true;

        public event EventHandler EditValueChanged;

        internal override ToolStripItem CreateStripItem(bool inMenu, bool inStatusBar, BarItemLink link)
        {
            ToolStripItem item = inMenu ? (ToolStripItem)new ToolStripMenuItem() : new ToolStripLabel();
            item.Click += (s, e) => OnItemClick(link);
            return item;
        }

        internal override void ApplyTo(ToolStripItem stripItem, BarItemLink link)
        {
            base.ApplyTo(stripItem, link);
            if (EditValue != null)
                stripItem.Text = string.IsNullOrEmpty(Caption) ? EditValue.ToString() : Caption + " " + EditValue;
        }
    }

    /// <summary>A sub-menu holding further item links.</summary>
    public class BarSubItem : BarItem
    {
        public BarSubItem()
        {
            ItemLinks = new BarItemLinkCollection(null);
            LinksPersistInfo = new LinksInfo(ItemLinks);
        }

        public DefaultBoolean AllowDrawArrow { get; set; }
        public BarItemLinkCollection ItemLinks { get; }
        public LinksInfo LinksPersistInfo { get; }
        /// <summary>
        /// MenuDrawMode is ignored, so sub-menu items are drawn in the ToolStrip's default layout
        /// whatever mode is set.
        /// </summary>
        public MenuDrawMode MenuDrawMode { get; set; }

        public event EventHandler Popup;
        public event EventHandler CloseUp;

        public BarItemLink AddItem(BarItem item)
        {
            return ItemLinks.Add(item);
        }

        public void AddItems(BarItem[] items)
        {
            foreach (BarItem item in items)
                ItemLinks.Add(item);
        }

        internal override ToolStripItem CreateStripItem(bool inMenu, bool inStatusBar, BarItemLink link)
        {
            ToolStripDropDownItem dropDown = inMenu ? (ToolStripDropDownItem)new ToolStripMenuItem() : new ToolStripDropDownButton();
            if (!inMenu && AllowDrawArrow == DefaultBoolean.False)
                ((ToolStripDropDownButton)dropDown).ShowDropDownArrow = false;
            dropDown.DropDownOpening += (s, e) =>
            {
                dropDown.DropDownItems.Clear();
                foreach (BarItemLink sub in ItemLinks)
                    dropDown.DropDownItems.AddRange(sub.BuildStripItems(true, false));
                Popup?.Invoke(this, EventArgs.Empty);
            };
            dropDown.DropDownClosed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
            // A sub-item with links opens them; one without links acts as a button.
            dropDown.Click += (s, e) =>
            {
                if (ItemLinks.Count == 0)
                    OnItemClick(link);
            };
            // The drop-down must have an item to open at all; it is refilled on opening.
            if (ItemLinks.Count > 0)
                dropDown.DropDownItems.Add(new ToolStripSeparator());
            return dropDown;
        }
    }
}
