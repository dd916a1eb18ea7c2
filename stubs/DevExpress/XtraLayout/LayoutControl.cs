// Stand-in for DevExpress XtraLayout (DevExpress WinForms, not served by any package registry):
// LayoutControl is a plain Windows Forms Panel; its Root group and the layout items keep the
// settings the designers write (names, sizes, text, padding, table-layout rows) so that the
// code reading them (card templates of the grid's LayoutView, SerialPortConfigurationControl)
// works. Items that are hidden to customization are left out of the layout.
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraLayout
{
    /// <summary>Container that lays out controls in groups; here a panel holding its Root group.</summary>
    public class LayoutControl : Panel, ISupportInitialize
    {
        private LayoutControlGroup _root;

        public LayoutControlGroup Root
        {
            get => _root;
            set
            {
                _root = value;
                if (_root != null)
                    _root.Owner = this;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
            PerformLayout();
        }
    }

    /// <summary>Base of every layout item (groups, fields of a card template).</summary>
    public class BaseLayoutItem : ISupportInitialize
    {
        public BaseLayoutItem()
        {
            OptionsTableLayoutItem = new OptionsTableLayoutItem();
            TextVisible = true;
            Visible = true;
        }

        public string Name { get; set; }
        public string Text { get; set; }
        public string CustomizationFormText { get; set; }
        public Point Location { get; set; }
        public Size Size { get; set; }
        public Utils.Padding Padding { get; set; }
        public Size TextSize { get; set; }
        public bool TextVisible { get; set; }
        public bool Visible { get; set; }
        public OptionsTableLayoutItem OptionsTableLayoutItem { get; }
        public LayoutControlGroup Parent { get; internal set; }

        /// <summary>True after HideToCustomization: the item no longer takes part in the layout.</summary>
        public bool IsHidden { get; private set; }

        public Rectangle Bounds => new Rectangle(Location, Size);

        public void HideToCustomization()
        {
            IsHidden = true;
            Visible = false;
            Parent?.Update();
        }

        public void RestoreFromCustomization()
        {
            IsHidden = false;
            Visible = true;
            Parent?.Update();
        }

        public virtual void BeginInit()
        {
        }

        public virtual void EndInit()
        {
        }
    }

    /// <summary>A layout item that holds a control.</summary>
    public class LayoutControlItem : BaseLayoutItem
    {
        public Control Control { get; set; }
    }

    public class OptionsTableLayoutItem
    {
        public int RowIndex { get; set; }
        public int ColumnIndex { get; set; }
        public int RowSpan { get; set; } = 1;
        public int ColumnSpan { get; set; } = 1;
    }

    /// <summary>Group of layout items.</summary>
    public class LayoutControlGroup : BaseLayoutItem
    {
        public LayoutControlGroup()
        {
            Items = new LayoutGroupItemCollection(this);
            OptionsTableLayoutGroup = new OptionsTableLayoutGroup();
            GroupBordersVisible = true;
        }

        public LayoutGroupItemCollection Items { get; }
        public OptionsTableLayoutGroup OptionsTableLayoutGroup { get; }
        public DefaultBoolean EnableIndentsWithoutBorders { get; set; }
        public bool GroupBordersVisible { get; set; }
        internal LayoutControl Owner { get; set; }

        /// <summary>Re-applies the layout after items changed.</summary>
        public void Update()
        {
            Owner?.PerformLayout();
            Owner?.Invalidate();
        }
    }

    public class LayoutGroupItemCollection : IEnumerable<BaseLayoutItem>
    {
        private readonly List<BaseLayoutItem> _items = new List<BaseLayoutItem>();
        private readonly LayoutControlGroup _owner;

        internal LayoutGroupItemCollection(LayoutControlGroup owner)
        {
            _owner = owner;
        }

        public int Count => _items.Count;
        public BaseLayoutItem this[int index] => _items[index];

        public BaseLayoutItem this[string name] => _items.Find(o => o.Name == name);

        public void Add(BaseLayoutItem item)
        {
            item.Parent = _owner;
            _items.Add(item);
        }

        public void AddRange(BaseLayoutItem[] items)
        {
            foreach (BaseLayoutItem item in items)
                Add(item);
        }

        public void Remove(BaseLayoutItem item)
        {
            if (_items.Remove(item))
                item.Parent = null;
        }

        public IEnumerator<BaseLayoutItem> GetEnumerator() => _items.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _items.GetEnumerator();
    }

    public class OptionsTableLayoutGroup
    {
        public OptionsTableLayoutGroup()
        {
            RowDefinitions = new RowDefinitions();
            ColumnDefinitions = new ColumnDefinitions();
        }

        public RowDefinitions RowDefinitions { get; }
        public ColumnDefinitions ColumnDefinitions { get; }
        public int RowCount => RowDefinitions.Count;
        public int ColumnCount => ColumnDefinitions.Count;
    }

    public class RowDefinition
    {
        public double Height { get; set; }
        public SizeType SizeType { get; set; }
    }

    public class ColumnDefinition
    {
        public double Width { get; set; }
        public SizeType SizeType { get; set; }
    }

    public class RowDefinitions : System.Collections.ObjectModel.Collection<RowDefinition>
    {
        public void AddRange(RowDefinition[] rows)
        {
            foreach (RowDefinition row in rows)
                Add(row);
        }
    }

    public class ColumnDefinitions : System.Collections.ObjectModel.Collection<ColumnDefinition>
    {
        public void AddRange(ColumnDefinition[] columns)
        {
            foreach (ColumnDefinition column in columns)
                Add(column);
        }
    }
}

namespace DevExpress.XtraLayout.Utils
{
    /// <summary>Padding of a layout item (its own type, written fully qualified by the designers).</summary>
    public struct Padding
    {
        public Padding(int all) : this(all, all, all, all)
        {
        }

        public Padding(int left, int right, int top, int bottom)
        {
            Left = left;
            Right = right;
            Top = top;
            Bottom = bottom;
        }

        public int Left { get; set; }
        public int Right { get; set; }
        public int Top { get; set; }
        public int Bottom { get; set; }
        public int Width => Left + Right;
        public int Height => Top + Bottom;
    }
}

namespace DevExpress.XtraLayout.Customization
{
    /// <summary>Placeholder of the customization namespace (only imported by the project).</summary>
    public class LayoutCustomizationPlaceholder
    {
    }
}

namespace DevExpress.XtraLayout.Customization.Controls
{
    /// <summary>Placeholder of the customization controls namespace (only imported by the project).</summary>
    public class LayoutCustomizationControlsPlaceholder
    {
    }
}
