// Stand-in for DevExpress.Utils.Layout.TablePanel and StackPanel (DevExpress WinForms, not served by
// any package registry). TablePanel is a Panel that lays its controls out in a grid of rows and
// columns (Absolute pixels, AutoSize to the content, Relative shares of the rest); a control is
// placed by its row, column and spans, may share a cell with others (they overlap, as DevExpress
// allows), and fills the cell when docked or keeps its size by its anchors. A hidden row takes no
// height. StackPanel lines its controls up left to right; a stretched control takes the rest.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.LookAndFeel;

namespace DevExpress.Utils.Layout
{
    /// <summary>
    /// Changing a row or column, its collection, or a control's cell calls PerformLayout on the
    /// owning panel. OnLayout then sizes the columns and then the rows through Distribute. The
    /// columns must come first, because a row measures an AutoSize control at the width its columns
    /// were just given. Each control is then placed in its cell rectangle by PlaceInCell.
    /// GetPreferredSize runs the same sizing with zero space, so Relative entries add nothing to
    /// the size it reports.
    /// </summary>
    public enum TablePanelEntityStyle
    {
        Absolute,
        Relative,
        AutoSize
    }

    public abstract class TablePanelEntity
    {
        private TablePanelEntityStyle style;
        private float size;
        private bool visible = true;

        protected TablePanelEntity(TablePanelEntityStyle style, float size, bool visible)
        {
            this.style = style;
            this.size = size;
            this.visible = visible;
        }

        internal TablePanel Owner { get; set; }

        public TablePanelEntityStyle Style { get => style; set { style = value; Owner?.PerformLayout(); } }

        public bool Visible { get => visible; set { visible = value; Owner?.PerformLayout(); } }

        protected float Size { get => size; set { size = value; Owner?.PerformLayout(); } }

        internal float SizeValue => size;

        /// <summary>The size given by the last layout, in pixels.</summary>
        internal int Actual { get; set; }
    }

    public class TablePanelRow : TablePanelEntity
    {
        public TablePanelRow() : this(TablePanelEntityStyle.Relative, 1f)
        {
        }

        public TablePanelRow(TablePanelEntityStyle style, float height) : this(style, height, true)
        {
        }

        public TablePanelRow(TablePanelEntityStyle style, float height, bool visible) : base(style, height, visible)
        {
        }

        /// <summary>The height setting (pixels for Absolute, a share for Relative).</summary>
        public float Height { get => Size; set => Size = value; }
    }

    public class TablePanelColumn : TablePanelEntity
    {
        public TablePanelColumn() : this(TablePanelEntityStyle.Relative, 1f)
        {
        }

        public TablePanelColumn(TablePanelEntityStyle style, float width) : this(style, width, true)
        {
        }

        public TablePanelColumn(TablePanelEntityStyle style, float width, bool visible) : base(style, width, visible)
        {
        }

        /// <summary>The width setting (pixels for Absolute, a share for Relative).</summary>
        public float Width { get => Size; set => Size = value; }
    }

    public class TablePanelEntityCollection<T> : IEnumerable<T> where T : TablePanelEntity
    {
        private readonly List<T> items = new List<T>();
        private readonly TablePanel owner;

        internal TablePanelEntityCollection(TablePanel owner)
        {
            this.owner = owner;
        }

        public T this[int index] => items[index];

        public int Count => items.Count;

        public void Add(T item)
        {
            Insert(items.Count, item);
        }

        public void AddRange(T[] range)
        {
            foreach (var item in range)
            {
                item.Owner = owner;
                items.Add(item);
            }
            owner.PerformLayout();
        }

        public void Insert(int index, T item)
        {
            item.Owner = owner;
            items.Insert(index, item);
            owner.PerformLayout();
        }

        public void RemoveAt(int index)
        {
            items[index].Owner = null;
            items.RemoveAt(index);
            owner.PerformLayout();
        }

        internal List<T> List => items;

        public IEnumerator<T> GetEnumerator() => items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();
    }

    public class TablePanelRowCollection : TablePanelEntityCollection<TablePanelRow>
    {
        internal TablePanelRowCollection(TablePanel owner) : base(owner)
        {
        }
    }

    public class TablePanelColumnCollection : TablePanelEntityCollection<TablePanelColumn>
    {
        internal TablePanelColumnCollection(TablePanel owner) : base(owner)
        {
        }
    }

    public class TablePanel : Panel, ISupportInitialize
    {
        private class Cell
        {
            public int Row, Column, RowSpan = 1, ColumnSpan = 1;
        }

        private readonly Dictionary<Control, Cell> cells = new Dictionary<Control, Cell>();

        public TablePanel()
        {
            Rows = new TablePanelRowCollection(this);
            Columns = new TablePanelColumnCollection(this);
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
            LookAndFeel = new UserLookAndFeel(this);
        }

        public TablePanelRowCollection Rows { get; }

        public TablePanelColumnCollection Columns { get; }

        public AppearanceObject Appearance { get; }

        public UserLookAndFeel LookAndFeel { get; }

        private Cell CellOf(Control control)
        {
            if (!cells.TryGetValue(control, out var cell))
                cells[control] = cell = new Cell();
            return cell;
        }

        public void SetRow(Control control, int row)
        {
            CellOf(control).Row = row;
            PerformLayout();
        }

        public void SetColumn(Control control, int column)
        {
            CellOf(control).Column = column;
            PerformLayout();
        }

        public void SetRowSpan(Control control, int rowSpan)
        {
            CellOf(control).RowSpan = Math.Max(1, rowSpan);
            PerformLayout();
        }

        public void SetColumnSpan(Control control, int columnSpan)
        {
            CellOf(control).ColumnSpan = Math.Max(1, columnSpan);
            PerformLayout();
        }

        public void SetCell(Control control, int row, int column)
        {
            var cell = CellOf(control);
            cell.Row = row;
            cell.Column = column;
            PerformLayout();
        }

        /// <summary>The row of a control of this panel (-1 for a control that is not in it).</summary>
        public int GetRow(Control control)
        {
            if (control == null || control.Parent != this)
                return -1;
            return cells.TryGetValue(control, out var cell) ? cell.Row : 0;
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            cells.Remove(e.Control);
            base.OnControlRemoved(e);
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(true);
        }

        // ---- layout ----

        /// <summary>A control takes part in the layout unless it was hidden while the panel is on screen.</summary>
        private bool Participates(Control control) => !Visible || control.Visible;

        private Size ControlSize(Control control, int availableWidth)
        {
            Size size = control.AutoSize ? control.GetPreferredSize(new Size(Math.Max(0, availableWidth), 0)) : control.Size;
            return new Size(size.Width + control.Margin.Horizontal, size.Height + control.Margin.Vertical);
        }

        /// <summary>Works out the pixel size of each row or column for the given space.</summary>
        private static void Distribute<T>(List<T> entities, int space, Func<int, int> autoSize, bool growAbsolute = false) where T : TablePanelEntity
        {
            int used = 0;
            float relative = 0;
            for (int i = 0; i < entities.Count; i++)
            {
                var e = entities[i];
                if (!e.Visible)
                    e.Actual = 0;
                // In an AutoSize panel the controls' own sizes set the layout: an Absolute row is at
                // least as high as its content (SettingContainerListControl's first group sits in the
                // designer's 26-pixel row and was cut off, the next group drawn over it).
                else if (e.Style == TablePanelEntityStyle.Absolute && e.SizeValue > 0)
                    e.Actual = growAbsolute ? Math.Max((int)Math.Round(e.SizeValue), autoSize(i)) : (int)Math.Round(e.SizeValue);
                // An Absolute row of size 0 (SettingContainerListControl adds one per settings group)
                // takes its content's size: the group sets its own height, and a 0-pixel cell made it
                // and the panel resize each other without end.
                else if (e.Style == TablePanelEntityStyle.AutoSize || e.Style == TablePanelEntityStyle.Absolute)
                    e.Actual = autoSize(i);
                else
                {
                    relative += e.SizeValue;
                    continue;
                }
                used += e.Actual;
            }
            int rest = Math.Max(0, space - used), given = 0;
            float shares = 0;
            for (int i = 0; i < entities.Count; i++)
            {
                var e = entities[i];
                if (!e.Visible || e.Style != TablePanelEntityStyle.Relative)
                    continue;
                shares += e.SizeValue;
                int end = relative > 0 ? (int)Math.Round(rest * shares / relative) : 0;
                e.Actual = end - given;
                given = end;
            }
        }

        private void CalcSizes(Size area)
        {
            var controls = Controls.Cast<Control>().Where(Participates).ToList();
            // An Absolute column is at least as wide as its content: GpsStatusControl's and
            // TotalStationStatusControl's 5-pixel first column holds the "Coordinates:" caption, which
            // their designer places 68 pixels wide (it was drawn over the latitude value).
            Distribute(Columns.List, area.Width, column => controls
                .Where(c => CellOf(c).Column == column && CellOf(c).ColumnSpan == 1)
                .Select(c => ControlSize(c, int.MaxValue / 2).Width).DefaultIfEmpty(0).Max(), true);
            Distribute(Rows.List, area.Height, row => controls
                .Where(c => CellOf(c).Row == row && CellOf(c).RowSpan == 1)
                .Select(c => ControlSize(c, SpanSize(Columns.List, CellOf(c).Column, CellOf(c).ColumnSpan)).Height).DefaultIfEmpty(0).Max(), AutoSize);
        }

        private static int Offset<T>(List<T> entities, int index) where T : TablePanelEntity
        {
            int offset = 0;
            for (int i = 0; i < index && i < entities.Count; i++)
                offset += entities[i].Actual;
            return offset;
        }

        private static int SpanSize<T>(List<T> entities, int index, int span) where T : TablePanelEntity
        {
            int size = 0;
            for (int i = index; i < index + span && i < entities.Count; i++)
                size += entities[i].Actual;
            return size;
        }

        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            if (Rows.Count == 0 && Columns.Count == 0)
                return;
            Rectangle area = DisplayRectangle;
            area = new Rectangle(area.X + Padding.Left, area.Y + Padding.Top, Math.Max(0, area.Width - Padding.Horizontal), Math.Max(0, area.Height - Padding.Vertical));
            CalcSizes(area.Size);
            foreach (Control control in Controls)
            {
                var cell = CellOf(control);
                Rectangle bounds = new Rectangle(
                    area.X + (Columns.Count > 0 ? Offset(Columns.List, cell.Column) : 0),
                    area.Y + (Rows.Count > 0 ? Offset(Rows.List, cell.Row) : 0),
                    Columns.Count > 0 ? SpanSize(Columns.List, cell.Column, cell.ColumnSpan) : area.Width,
                    Rows.Count > 0 ? SpanSize(Rows.List, cell.Row, cell.RowSpan) : area.Height);
                control.Bounds = PlaceInCell(control, bounds);
            }
        }

        /// <summary>The bounds of a control in its cell: docked controls fill it, others keep their size by the anchors.</summary>
        private Rectangle PlaceInCell(Control control, Rectangle cell)
        {
            Rectangle inner = new Rectangle(cell.X + control.Margin.Left, cell.Y + control.Margin.Top,
                Math.Max(0, cell.Width - control.Margin.Horizontal), Math.Max(0, cell.Height - control.Margin.Vertical));
            if (cell.Height == 0)
                return new Rectangle(inner.X, cell.Y, inner.Width, 0);
            if (control.Dock == DockStyle.Fill)
                return inner;
            Size size = control.AutoSize ? control.GetPreferredSize(new Size(inner.Width, 0)) : control.Size;
            AnchorStyles anchor = control.Dock == DockStyle.Top ? AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right
                : control.Dock == DockStyle.Bottom ? AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right
                : control.Dock == DockStyle.Left ? AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom
                : control.Dock == DockStyle.Right ? AnchorStyles.Right | AnchorStyles.Top | AnchorStyles.Bottom
                : control.Anchor;
            int x, y, w = size.Width, h = size.Height;
            bool left = (anchor & AnchorStyles.Left) != 0, right = (anchor & AnchorStyles.Right) != 0;
            bool top = (anchor & AnchorStyles.Top) != 0, bottom = (anchor & AnchorStyles.Bottom) != 0;
            if (left && right)
                w = inner.Width;
            if (top && bottom)
                h = inner.Height;
            x = left || !right ? (left ? inner.X : inner.X + (inner.Width - w) / 2) : inner.Right - w;
            y = top || !bottom ? (top ? inner.Y : inner.Y + (inner.Height - h) / 2) : inner.Bottom - h;
            return new Rectangle(x, y, w, h);
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            CalcSizes(new Size(0, 0));
            int width = Columns.List.Sum(c => c.Actual) + Padding.Horizontal;
            int height = Rows.List.Sum(r => r.Actual) + Padding.Vertical;
            return new Size(Math.Max(width, MinimumSize.Width), Math.Max(height, MinimumSize.Height));
        }
    }

    public class StackPanel : Panel, ISupportInitialize
    {
        private readonly HashSet<Control> stretched = new HashSet<Control>();

        public void SetStretched(Control control, bool value)
        {
            if (value)
                stretched.Add(control);
            else
                stretched.Remove(control);
            PerformLayout();
        }

        protected override void OnControlRemoved(ControlEventArgs e)
        {
            stretched.Remove(e.Control);
            base.OnControlRemoved(e);
        }

        /// <summary>
        /// This stub lays the controls out left to right only. The DevExpress StackPanel can also
        /// stack them in other directions through its LayoutDirection property.
        /// </summary>
        protected override void OnLayout(LayoutEventArgs levent)
        {
            base.OnLayout(levent);
            Rectangle area = DisplayRectangle;
            area = new Rectangle(area.X + Padding.Left, area.Y + Padding.Top, Math.Max(0, area.Width - Padding.Horizontal), Math.Max(0, area.Height - Padding.Vertical));
            var controls = Controls.Cast<Control>().Where(c => !Visible || c.Visible).ToList();
            int fixedWidth = controls.Where(c => !stretched.Contains(c)).Sum(c => c.Width + c.Margin.Horizontal);
            int stretchedCount = controls.Count(c => stretched.Contains(c));
            int rest = stretchedCount > 0 ? Math.Max(0, area.Width - fixedWidth) / stretchedCount : 0;
            int x = area.X;
            foreach (var control in controls)
            {
                int width = stretched.Contains(control) ? Math.Max(0, rest - control.Margin.Horizontal) : control.Width;
                int height = control.Dock == DockStyle.Fill ? area.Height - control.Margin.Vertical : control.Height;
                int y = area.Y + control.Margin.Top + Math.Max(0, (area.Height - control.Margin.Vertical - height) / 2);
                control.Bounds = new Rectangle(x + control.Margin.Left, y, width, height);
                x += width + control.Margin.Horizontal;
            }
        }

        public void BeginInit()
        {
            SuspendLayout();
        }

        public void EndInit()
        {
            ResumeLayout(true);
        }
    }
}
