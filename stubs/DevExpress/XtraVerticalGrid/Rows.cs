// Stand-in for DevExpress XtraVerticalGrid rows and events (DevExpress WinForms, not served by any
// package registry). A CategoryRow groups rows under an expandable caption; an EditorRow shows one
// field of the bound record (Properties.FieldName, dotted paths allowed) with the editor named by
// Properties.RowEdit.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid.Rows
{
    /// <summary>Settings of a row: caption, field, editor.</summary>
    public class RowProperties
    {
        private readonly BaseRow _row;
        private string _caption;

        internal RowProperties(BaseRow row)
        {
            _row = row;
            DisplayFormat = new FormatInfo();
        }

        public BaseRow Row => _row;
        public string FieldName { get; set; } = string.Empty;
        public RepositoryItem RowEdit { get; set; }
        /// <summary>
        /// UnboundType is stored but never read. A row whose FieldName finds no property goes to
        /// CustomUnboundData whatever this holds, whereas DevExpress treats a row as unbound only
        /// when UnboundType is not Bound.
        /// </summary>
        public UnboundColumnType UnboundType { get; set; }
        public FormatInfo DisplayFormat { get; }
        public bool ReadOnly { get; set; }
        public bool AllowEdit { get; set; } = true;
        /// <summary>
        /// ToolTip is stored only and never shown, unlike DevExpress, which shows it for the row
        /// header.
        /// </summary>
        public string ToolTip { get; set; }

        public string Caption
        {
            get => _caption ?? string.Empty;
            set
            {
                _caption = value;
                _row.Grid?.Invalidate();
            }
        }
    }

    /// <summary>Base of grid rows.</summary>
    public class BaseRow
    {
        private bool _visible = true;
        private bool _expanded = true;
        private int _height = -1;

        public BaseRow()
        {
            Properties = new RowProperties(this);
            ChildRows = new VGridRows(null, this);
            AppearanceCell = new AppearanceObject();
            AppearanceHeader = new AppearanceObject();
        }

        public string Name { get; set; }
        public object Tag { get; set; }
        public RowProperties Properties { get; }
        public VGridRows ChildRows { get; }
        public AppearanceObject AppearanceCell { get; }
        public AppearanceObject AppearanceHeader { get; }
        public BaseRow ParentRow { get; internal set; }
        public bool HasChildren => ChildRows.Count > 0;

        internal VGridControl OwnerGrid { get; set; }
        public VGridControl Grid => OwnerGrid ?? ParentRow?.Grid;

        public int Level => ParentRow == null ? 0 : ParentRow.Level + 1;

        public bool Visible
        {
            get => _visible;
            set
            {
                _visible = value;
                Grid?.UpdateRows();
            }
        }

        public bool Expanded
        {
            get => _expanded;
            set
            {
                _expanded = value;
                Grid?.UpdateRows();
            }
        }

        public int Height
        {
            get => _height;
            set
            {
                _height = value;
                Grid?.UpdateRows();
            }
        }
    }

    /// <summary>An expandable group of rows.</summary>
    public class CategoryRow : BaseRow
    {
        public CategoryRow()
        {
        }

        public CategoryRow(string caption)
        {
            Properties.Caption = caption;
        }
    }

    /// <summary>A row that shows and edits one field.</summary>
    public class EditorRow : BaseRow
    {
        public EditorRow()
        {
        }

        public EditorRow(string fieldName)
        {
            Properties.FieldName = fieldName;
        }
    }
}

namespace DevExpress.XtraVerticalGrid
{
    /// <summary>The rows of a grid or the child rows of a row.</summary>
    public class VGridRows : IEnumerable<BaseRow>
    {
        private readonly List<BaseRow> _rows = new List<BaseRow>();
        private readonly VGridControl _grid;
        private readonly BaseRow _parent;

        internal VGridRows(VGridControl grid, BaseRow parent)
        {
            _grid = grid;
            _parent = parent;
        }

        public int Count => _rows.Count;
        public BaseRow this[int index] => _rows[index];
        public BaseRow this[string name] => _rows.FirstOrDefault(o => o.Name == name);

        public void Add(BaseRow row)
        {
            row.ParentRow = _parent;
            row.OwnerGrid = _grid;
            _rows.Add(row);
            (_grid ?? _parent?.Grid)?.UpdateRows();
        }

        public void AddRange(BaseRow[] rows)
        {
            foreach (BaseRow row in rows)
                Add(row);
        }

        public void Remove(BaseRow row)
        {
            if (_rows.Remove(row))
                (_grid ?? _parent?.Grid)?.UpdateRows();
        }

        public void Clear()
        {
            _rows.Clear();
            (_grid ?? _parent?.Grid)?.UpdateRows();
        }

        /// <summary>The row with that name anywhere below this collection.</summary>
        public BaseRow GetRowByFieldName(string fieldName)
        {
            foreach (BaseRow row in _rows)
            {
                if (row.Properties.FieldName == fieldName)
                    return row;
                BaseRow child = row.ChildRows.GetRowByFieldName(fieldName);
                if (child != null)
                    return child;
            }

            return null;
        }

        public IEnumerator<BaseRow> GetEnumerator() => _rows.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => _rows.GetEnumerator();
    }
}

namespace DevExpress.XtraVerticalGrid.Events
{
    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(BaseRow row, int recordIndex, object value)
        {
            Row = row;
            RecordIndex = recordIndex;
            Value = value;
        }

        public BaseRow Row { get; }
        public int RecordIndex { get; }
        public object Value { get; }
    }

    public delegate void CustomDataEventHandler(object sender, CustomDataEventArgs e);

    public class CustomDataEventArgs : EventArgs
    {
        public CustomDataEventArgs(BaseRow row, int listSourceRowIndex, bool isGetData, object value)
        {
            Row = row;
            ListSourceRowIndex = listSourceRowIndex;
            IsGetData = isGetData;
            Value = value;
        }

        public BaseRow Row { get; }
        public int ListSourceRowIndex { get; }
        public bool IsGetData { get; }
        public bool IsSetData => !IsGetData;
        public object Value { get; set; }
    }

    public delegate void CustomRecordDisplayTextEventHandler(object sender, CustomRecordDisplayTextEventArgs e);

    public class CustomRecordDisplayTextEventArgs : EventArgs
    {
        public CustomRecordDisplayTextEventArgs(RowProperties properties, int record, object value, string displayText)
        {
            Properties = properties;
            Record = record;
            Value = value;
            DisplayText = displayText;
        }

        public RowProperties Properties { get; }
        public BaseRow Row => Properties.Row;
        public int Record { get; }
        public object Value { get; }
        public string DisplayText { get; set; }
    }
}
