// Stand-in for DevExpress XtraGrid columns (DevExpress WinForms, not served by any package registry).
// A GridColumn names a field of the bound rows (or an unbound field filled by the view's
// CustomUnboundColumnData) and keeps its caption, width, visibility and order; the view that owns it
// shows it as a DataGridView column (GridView) or as a field of the card template (LayoutView).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Layout;

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        private readonly GridColumn _owner;
        private bool _allowEdit = true;
        private bool _readOnly;
        private bool _allowSize = true;

        internal OptionsColumn(GridColumn owner)
        {
            _owner = owner;
        }

        public bool AllowEdit
        {
            get => _allowEdit;
            set
            {
                _allowEdit = value;
                _owner.Changed(false);
            }
        }

        public bool ReadOnly
        {
            get => _readOnly;
            set
            {
                _readOnly = value;
                _owner.Changed(false);
            }
        }

        public bool AllowSize
        {
            get => _allowSize;
            set
            {
                _allowSize = value;
                _owner.Changed(false);
            }
        }

        public bool AllowMove { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public DefaultBoolean AllowSort { get; set; }
        public bool ShowCaption { get; set; } = true;
        public bool FixedWidth { get; set; }
    }

    public class OptionsColumnFilter
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowAutoFilter { get; set; } = true;
    }

    public class GridColumnImageOptions
    {
        public Image Image { get; set; }
        public HorzAlignment Alignment { get; set; }
    }

    /// <summary>A column of a grid view.</summary>
    public class GridColumn
    {
        private string _caption;
        private string _fieldName = string.Empty;
        private int _width = 75;
        private int _maxWidth;
        private int _minWidth = 20;
        private int _visibleIndex = -1;
        private RepositoryItem _columnEdit;

        public GridColumn()
        {
            OptionsColumn = new OptionsColumn(this);
            OptionsFilter = new OptionsColumnFilter();
            AppearanceCell = new AppearanceObject();
            AppearanceHeader = new AppearanceObject();
            ImageOptions = new GridColumnImageOptions();
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public string ToolTip { get; set; }
        public OptionsColumn OptionsColumn { get; }
        public OptionsColumnFilter OptionsFilter { get; }
        public AppearanceObject AppearanceCell { get; }
        public AppearanceObject AppearanceHeader { get; }
        public GridColumnImageOptions ImageOptions { get; }
        public UnboundColumnType UnboundType { get; set; }
        public Type UnboundDataType { get; set; }
        public string UnboundExpression { get; set; }
        public string CustomizationCaption { get; set; }
        public FormatInfo DisplayFormat { get; } = new FormatInfo();

        /// <summary>The view that shows the column.</summary>
        public ColumnView View { get; internal set; }

        public string Caption
        {
            get => _caption ?? string.Empty;
            set
            {
                _caption = value;
                Changed(false);
            }
        }

        public string FieldName
        {
            get => _fieldName;
            set
            {
                _fieldName = value ?? string.Empty;
                Changed(true);
            }
        }

        public int Width
        {
            get => _width;
            set
            {
                int width = Math.Max(value, _minWidth);
                if (_maxWidth > 0)
                    width = Math.Min(width, _maxWidth);
                _width = width;
                Changed(false);
            }
        }

        public int MaxWidth
        {
            get => _maxWidth;
            set
            {
                _maxWidth = value;
                if (value > 0 && _width > value)
                    _width = value;
                Changed(false);
            }
        }

        public int MinWidth
        {
            get => _minWidth;
            set
            {
                _minWidth = value;
                Changed(false);
            }
        }

        public RepositoryItem ColumnEdit
        {
            get => _columnEdit;
            set
            {
                _columnEdit = value;
                Changed(false);
            }
        }

        /// <summary>Position among the visible columns; -1 when the column is hidden.</summary>
        public int VisibleIndex
        {
            get => _visibleIndex;
            set
            {
                if (View != null)
                    View.SetColumnVisibleIndex(this, value);
                else
                    _visibleIndex = value;
            }
        }

        public bool Visible
        {
            get => _visibleIndex >= 0;
            set
            {
                if (value == Visible)
                    return;
                if (View != null)
                    View.SetColumnVisibleIndex(this, value ? int.MaxValue : -1);
                else
                    // A column shown before it joins a view goes after the visible columns there.
                    _visibleIndex = value ? int.MaxValue : -1;
            }
        }

        /// <summary>Index of the column in the view's Columns collection.</summary>
        public int AbsoluteIndex => View?.Columns.IndexOf(this) ?? -1;

        public int ColumnHandle => AbsoluteIndex;

        /// <summary>The width the column takes on screen (0 when hidden).</summary>
        public virtual int VisibleWidth => Visible ? Width : 0;

        /// <summary>True when the column's values come from CustomUnboundColumnData.</summary>
        public bool IsUnbound => UnboundType != UnboundColumnType.Bound || UnboundDataType != null;

        internal void SetVisibleIndexCore(int index)
        {
            _visibleIndex = index;
        }

        internal void SetWidthCore(int width)
        {
            _width = width;
        }

        /// <summary>The caption to show: the Caption, or the field name split into words.</summary>
        public string GetTextCaption()
        {
            if (!string.IsNullOrEmpty(_caption))
                return _caption;
            return SplitName(FieldName);
        }

        public string GetCaption() => GetTextCaption();

        internal static string SplitName(string name)
        {
            if (string.IsNullOrEmpty(name))
                return string.Empty;
            var builder = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (i > 0 && char.IsUpper(c) && (char.IsLower(name[i - 1]) || (i + 1 < name.Length && char.IsLower(name[i + 1]) && char.IsUpper(name[i - 1]))))
                    builder.Append(' ');
                builder.Append(c == '_' ? ' ' : c);
            }

            return builder.ToString();
        }

        /// <summary>Sizes the shown column to its caption and cell texts; a column in no view keeps its width.</summary>
        public void BestFit()
        {
            View?.BestFitColumn(this);
        }

        internal void Changed(bool structure)
        {
            View?.OnColumnChanged(this, structure);
        }

        public override string ToString() => GetTextCaption();
    }

    /// <summary>The columns of a view.</summary>
    public class GridColumnCollection : IEnumerable<GridColumn>
    {
        private readonly List<GridColumn> _columns = new List<GridColumn>();
        private readonly ColumnView _view;

        public GridColumnCollection(ColumnView view)
        {
            _view = view;
        }

        public int Count => _columns.Count;
        public GridColumn this[int index] => _columns[index];

        /// <summary>The column with that field name (or, failing that, that name); null when none.</summary>
        public GridColumn this[string fieldName] => ColumnByFieldName(fieldName) ?? ColumnByName(fieldName);

        public GridColumn ColumnByFieldName(string fieldName) => _columns.FirstOrDefault(o => o.FieldName == fieldName);

        public GridColumn ColumnByName(string name) => _columns.FirstOrDefault(o => o.Name == name);

        public int IndexOf(GridColumn column) => _columns.IndexOf(column);

        public GridColumn Add()
        {
            var column = _view != null ? _view.CreateColumn() : new GridColumn();
            Add(column);
            return column;
        }

        public void Add(GridColumn column)
        {
            Insert(_columns.Count, column);
        }

        public GridColumn AddField(string fieldName)
        {
            GridColumn column = Add();
            column.FieldName = fieldName;
            return column;
        }

        public GridColumn AddVisible(string fieldName, string caption = null)
        {
            GridColumn column = Add();
            column.FieldName = fieldName;
            column.Caption = caption;
            column.Visible = true;
            return column;
        }

        public void Insert(int index, GridColumn column)
        {
            if (_columns.Contains(column))
                return;
            index = Math.Max(0, Math.Min(index, _columns.Count));
            _columns.Insert(index, column);
            _view?.OnColumnAdded(column);
        }

        public void AddRange(GridColumn[] columns)
        {
            foreach (GridColumn column in columns)
                Add(column);
        }

        public void Remove(GridColumn column)
        {
            if (_columns.Remove(column))
                _view?.OnColumnRemoved(column);
        }

        public void RemoveAt(int index)
        {
            Remove(_columns[index]);
        }

        public void Clear()
        {
            foreach (GridColumn column in _columns.ToList())
                Remove(column);
        }

        public bool Contains(GridColumn column) => _columns.Contains(column);

        public IEnumerator<GridColumn> GetEnumerator() => _columns.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _columns.GetEnumerator();
    }

    /// <summary>Display format of a column or row.</summary>
    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = string.Empty;

        internal string Format(object value)
        {
            if (value == null)
                return string.Empty;
            // FormatType is not checked here, so a non-empty FormatString is applied to any
            // IFormattable value; DevExpress applies FormatString only when FormatType is set to
            // something other than None.
            if (!string.IsNullOrEmpty(FormatString) && value is IFormattable formattable)
            {
                try
                {
                    return FormatString.Contains("{")
                        ? string.Format(FormatString, value)
                        : formattable.ToString(FormatString, null);
                }
                catch (FormatException)
                {
                }
            }

            return value.ToString();
        }
    }

    /// <summary>A column of a LayoutView, shown as a field of each card.</summary>
    public class LayoutViewColumn : GridColumn
    {
        public LayoutViewField LayoutViewField { get; set; }

        /// <summary>Width of the field's editor area in the card.</summary>
        public override int VisibleWidth
        {
            get
            {
                LayoutViewField layoutField = LayoutViewField;
                if (layoutField == null)
                    return base.VisibleWidth;
                int text = layoutField.TextVisible ? layoutField.TextSize.Width : 0;
                return Math.Max(0, layoutField.Size.Width - text - layoutField.Padding.Width);
            }
        }
    }

    /// <summary>The columns of a LayoutView.</summary>
    public class LayoutViewColumnCollection : GridColumnCollection
    {
        public LayoutViewColumnCollection(ColumnView view) : base(view)
        {
        }

        public new LayoutViewColumn this[int index] => (LayoutViewColumn)base[index];

        public new LayoutViewColumn this[string fieldName] => (LayoutViewColumn)base[fieldName];

        public new LayoutViewColumn ColumnByFieldName(string fieldName) => (LayoutViewColumn)base.ColumnByFieldName(fieldName);

        public void AddRange(LayoutViewColumn[] columns)
        {
            foreach (LayoutViewColumn column in columns)
                Add(column);
        }
    }
}
