// Stand-in for DevExpress.XtraEditors.ListBoxControl and CheckedListBoxControl (DevExpress WinForms,
// not served by any package registry). Both derive from Windows Forms ListBox; the checked list
// draws its items itself (check box and text) and lets DrawItem handlers draw them instead.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.TableLayout;

namespace DevExpress.XtraEditors
{
    public class ItemTemplateCollection : List<ItemTemplateBase>
    {
    }

    public class ListBoxControl : ListBox, System.ComponentModel.ISupportInitialize
    {
        public ListBoxControl()
        {
            IntegralHeight = false;
        }

        public int ItemCount => Items.Count;

        /// <summary>Item layouts; items are shown as text here.</summary>
        public ItemTemplateCollection Templates { get; } = new ItemTemplateCollection();

        /// <summary>Scrolls so that the item is in view.</summary>
        public void MakeItemVisible(int index)
        {
            if (index < 0 || index >= Items.Count)
                return;
            int visible = Math.Max(1, ClientSize.Height / Math.Max(1, ItemHeight));
            if (index < TopIndex)
                TopIndex = index;
            else if (index >= TopIndex + visible)
                TopIndex = Math.Max(0, index - visible + 1);
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }
    }

    public class ListBoxDrawItemEventArgs : EventArgs
    {
        public ListBoxDrawItemEventArgs(GraphicsCache cache, AppearanceObject appearance, Rectangle bounds, int index, DrawItemState state)
        {
            Cache = cache;
            Appearance = appearance;
            Bounds = bounds;
            Index = index;
            State = state;
        }

        public GraphicsCache Cache { get; }

        public Graphics Graphics => Cache.Graphics;

        public AppearanceObject Appearance { get; }

        public Rectangle Bounds { get; }

        public int Index { get; }

        public DrawItemState State { get; }

        public bool Handled { get; set; }
    }

    public delegate void ListBoxDrawItemEventHandler(object sender, ListBoxDrawItemEventArgs e);

    public class CheckedListBoxControl : ListBoxControl
    {
        public CheckedListBoxControl()
        {
            base.DrawMode = DrawMode.OwnerDrawFixed;
        }

        public bool CheckOnClick { get; set; }

        public new event ListBoxDrawItemEventHandler DrawItem;

        public new event Controls.ItemCheckEventHandler ItemCheck;

        /// <summary>The text of the item at the index (its description).</summary>
        public string GetItemText(int index)
        {
            return index >= 0 && index < Items.Count ? Items[index]?.ToString() ?? string.Empty : string.Empty;
        }

        internal CheckState GetItemCheckState(int index)
        {
            // In this stub, an item added to Items as a plain object, rather than as a
            // CheckedListBoxItem, has no check state. It always reads as unchecked, and
            // SetItemCheckState ignores it, so clicks and Space never check it. DevExpress wraps
            // objects added to the checked list's Items in CheckedListBoxItem, so every item there
            // can be checked.
            return Items[index] is CheckedListBoxItem item ? item.CheckState : CheckState.Unchecked;
        }

        internal void SetItemCheckState(int index, CheckState state)
        {
            if (!(Items[index] is CheckedListBoxItem item) || item.CheckState == state)
                return;
            item.CheckState = state;
            Invalidate(GetItemRectangle(index));
            ItemCheck?.Invoke(this, new Controls.ItemCheckEventArgs(index, state));
        }

        private void Toggle(int index)
        {
            if (index >= 0 && index < Items.Count)
                SetItemCheckState(index, GetItemCheckState(index) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            int index = IndexFromPoint(e.Location);
            if (index < 0)
                return;
            Rectangle r = GetItemRectangle(index);
            // Clicking the box always toggles; clicking the text only with CheckOnClick.
            if (CheckOnClick || e.X < r.X + 18)
                Toggle(index);
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.KeyCode == Keys.Space)
                Toggle(SelectedIndex);
        }

        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            if (e.Index < 0 || e.Index >= Items.Count)
                return;
            DrawItemState state = e.State;
            if (GetItemCheckState(e.Index) == CheckState.Checked)
                state |= DrawItemState.Checked;
            var appearance = new AppearanceObject { Font = e.Font, ForeColor = e.ForeColor, BackColor = e.BackColor };
            appearance.TextOptions.VAlignment = VertAlignment.Center;
            using (var cache = new GraphicsCache(e.Graphics))
            {
                var args = new ListBoxDrawItemEventArgs(cache, appearance, e.Bounds, e.Index, state);
                DrawItem?.Invoke(this, args);
                if (args.Handled)
                    return;
                e.DrawBackground();
                int glyph = CheckBoxRenderer.GetGlyphSize(e.Graphics, CheckBoxState.CheckedNormal).Height;
                CheckBoxRenderer.DrawCheckBox(e.Graphics, new Point(e.Bounds.X + 2, e.Bounds.Y + (e.Bounds.Height - glyph) / 2),
                    (state & DrawItemState.Checked) != 0 ? CheckBoxState.CheckedNormal : CheckBoxState.UncheckedNormal);
                Rectangle text = Rectangle.FromLTRB(e.Bounds.X + glyph + 4, e.Bounds.Y, e.Bounds.Right, e.Bounds.Bottom);
                TextRenderer.DrawText(e.Graphics, GetItemText(e.Index), e.Font, text, e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.Left);
            }
        }
    }
}

namespace DevExpress.XtraEditors.TableLayout
{
    public class TableDefinitionLength
    {
        public double Value { get; set; }
    }

    public class TableColumnDefinition
    {
        public TableDefinitionLength Length { get; } = new TableDefinitionLength();
    }

    public class TableRowDefinition
    {
        public TableDefinitionLength Length { get; } = new TableDefinitionLength();
    }

    public class TableSpan
    {
        public int RowIndex { get; set; }

        public int ColumnIndex { get; set; }

        public int RowSpan { get; set; } = 1;

        public int ColumnSpan { get; set; } = 1;
    }

    public class TemplatedItemElementAppearances
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public class TemplatedItemElementImageOptions
    {
        public Image Image { get; set; }

        public TileItemContentAlignment ImageAlignment { get; set; }

        public TileItemImageScaleMode ImageScaleMode { get; set; }
    }

    public class TemplatedItemElement
    {
        public TemplatedItemElementAppearances Appearance { get; } = new TemplatedItemElementAppearances();

        public TemplatedItemElementImageOptions ImageOptions { get; } = new TemplatedItemElementImageOptions();

        public int ColumnIndex { get; set; }

        public int RowIndex { get; set; }

        public string FieldName { get; set; }

        public string Text { get; set; }

        public TileItemContentAlignment TextAlignment { get; set; }
    }

    public class ItemTemplateBase
    {
        public string Name { get; set; }

        public List<TableColumnDefinition> Columns { get; } = new List<TableColumnDefinition>();

        public List<TableRowDefinition> Rows { get; } = new List<TableRowDefinition>();

        public List<TemplatedItemElement> Elements { get; } = new List<TemplatedItemElement>();

        public List<TableSpan> Spans { get; } = new List<TableSpan>();
    }
}

namespace DevExpress.XtraEditors
{
    public enum TileItemContentAlignment
    {
        Default,
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight,
        Manual
    }

    public enum TileItemImageScaleMode
    {
        Default,
        NoScale,
        Stretch,
        ZoomInside,
        ZoomOutside,
        Squeeze
    }
}
