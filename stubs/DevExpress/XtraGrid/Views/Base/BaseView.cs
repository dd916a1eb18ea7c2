// Stand-in for DevExpress XtraGrid base views (DevExpress WinForms, not served by any package registry).
// A view reads the rows of its GridControl's DataSource (any list, BindingList or BindingSource),
// follows the list's change notifications, keeps its columns and shows the rows through a Windows
// Forms control that it puts into the GridControl (a DataGridView for GridView, a drawn card list
// for LayoutView). Mouse events of that control are raised as the view's and the grid's events.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum
    {
        Default,
        ShowAlways,
        ShowForFocusedRow,
        ShowForFocusedCell,
        ShowOnlyInEditor
    }

    public delegate void CellValueChangedEventHandler(object sender, CellValueChangedEventArgs e);

    public class CellValueChangedEventArgs : EventArgs
    {
        public CellValueChangedEventArgs(int rowHandle, GridColumn column, object value)
        {
            RowHandle = rowHandle;
            Column = column;
            Value = value;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object Value { get; }
    }

    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class CustomColumnDataEventArgs : EventArgs
    {
        public CustomColumnDataEventArgs(GridColumn column, int listSourceRowIndex, object value, bool isGetData)
        {
            Column = column;
            ListSourceRowIndex = listSourceRowIndex;
            Value = value;
            IsGetData = isGetData;
        }

        public GridColumn Column { get; }
        public int ListSourceRowIndex { get; }
        public object Row { get; internal set; }
        public bool IsGetData { get; }
        public bool IsSetData => !IsGetData;
        public object Value { get; set; }
    }

    public delegate void RowCellAlignmentEventHandler(object sender, RowCellAlignmentEventArgs e);

    public class RowCellAlignmentEventArgs : EventArgs
    {
        public RowCellAlignmentEventArgs(int rowHandle, GridColumn column, HorzAlignment alignment)
        {
            RowHandle = rowHandle;
            Column = column;
            HorzAlignment = alignment;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public HorzAlignment HorzAlignment { get; set; }
    }

    public delegate void RowCellCustomDrawEventHandler(object sender, RowCellCustomDrawEventArgs e);

    /// <summary>Drawing of one cell; a handler that draws it itself sets Handled.</summary>
    public class RowCellCustomDrawEventArgs : EventArgs
    {
        public RowCellCustomDrawEventArgs(GraphicsCache cache, Rectangle bounds, AppearanceObject appearance, int rowHandle,
            GridColumn column, object cellValue, string displayText)
        {
            Cache = cache;
            Bounds = bounds;
            Appearance = appearance;
            RowHandle = rowHandle;
            Column = column;
            CellValue = cellValue;
            DisplayText = displayText;
        }

        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public Rectangle Bounds { get; }
        public AppearanceObject Appearance { get; }
        public int RowHandle { get; }
        public GridColumn Column { get; }
        public object CellValue { get; set; }
        public string DisplayText { get; set; }
        public bool Handled { get; set; }
    }

    /// <summary>Base of the grid's views.</summary>
    public abstract class BaseView : Component, ISupportInitialize
    {
        private GridControl _gridControl;

        public string Name { get; set; }
        public object Tag { get; set; }

        public GridControl GridControl
        {
            get => _gridControl;
            set
            {
                if (_gridControl == value)
                    return;
                _gridControl = value;
                OnGridControlChanged();
            }
        }

        public event MouseEventHandler MouseDown;
        public event MouseEventHandler MouseUp;
        public event MouseEventHandler MouseMove;
        public event MouseEventHandler MouseWheel;
        public event EventHandler Click;
        public event EventHandler DoubleClick;
        public event KeyEventHandler KeyDown;
        public event EventHandler DataSourceChanged;

        /// <summary>The control that shows this view inside the GridControl.</summary>
        internal Control Presenter { get; private set; }

        internal Control GetOrCreatePresenter()
        {
            if (Presenter == null || Presenter.IsDisposed)
                Presenter = CreatePresenter();
            return Presenter;
        }

        internal abstract Control CreatePresenter();

        internal virtual void OnGridControlChanged()
        {
        }

        internal virtual void OnDataSourceChanged()
        {
            DataSourceChanged?.Invoke(this, EventArgs.Empty);
        }

        internal void RaiseMouseDown(MouseEventArgs e) => MouseDown?.Invoke(this, e);
        internal void RaiseMouseUp(MouseEventArgs e) => MouseUp?.Invoke(this, e);
        internal void RaiseMouseMove(MouseEventArgs e) => MouseMove?.Invoke(this, e);
        internal void RaiseMouseWheel(MouseEventArgs e) => MouseWheel?.Invoke(this, e);
        internal void RaiseClick(EventArgs e) => Click?.Invoke(this, e);
        internal void RaiseDoubleClick(EventArgs e) => DoubleClick?.Invoke(this, e);
        internal void RaiseKeyDown(KeyEventArgs e) => KeyDown?.Invoke(this, e);

        /// <summary>Gives the input focus to the view.</summary>
        public void Focus()
        {
            Presenter?.Focus();
        }

        public bool IsFocusedView => Presenter != null && Presenter.ContainsFocus;

        /// <summary>Re-applies the view's settings to its control.</summary>
        public virtual void LayoutChanged()
        {
            Presenter?.Invalidate();
        }

        /// <summary>
        /// RefreshData here only calls LayoutChanged, which invalidates the presenter; it does not
        /// re-read the data source. DevExpress reloads the view's data from the source.
        /// </summary>
        public virtual void RefreshData()
        {
            LayoutChanged();
        }

        public void Invalidate()
        {
            Presenter?.Invalidate();
        }

        /// <summary>
        /// BeginInit has an empty body in this stub, so nothing is held back until EndInit; EndInit
        /// only calls LayoutChanged. In DevExpress, BeginInit suspends the view's initialization
        /// until EndInit.
        /// </summary>
        public virtual void BeginInit()
        {
        }

        public virtual void EndInit()
        {
            LayoutChanged();
        }

        /// <summary>
        /// BeginUpdate has an empty body here, so every change still repaints at once, and
        /// EndUpdate just calls LayoutChanged. DevExpress locks the view's updates until a matching
        /// EndUpdate.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
            LayoutChanged();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Presenter?.Dispose();
            base.Dispose(disposing);
        }
    }

    /// <summary>A view with columns bound to the fields of the rows.</summary>
    public abstract class ColumnView : BaseView
    {
        private IList _list;
        private IBindingList _bindingList;
        private PropertyDescriptorCollection _properties;

        protected ColumnView()
        {
            Columns = CreateColumnCollection();
        }

        public GridColumnCollection Columns { get; }

        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CancelEventHandler ShowingEditor;
        public event EventHandler FocusedRowChanged;

        /// <summary>The visible columns in their display order.</summary>
        public GridColumnReadOnlyCollection VisibleColumns =>
            new GridColumnReadOnlyCollection(Columns.Where(o => o.Visible).OrderBy(o => o.VisibleIndex).ToList());

        /// <summary>Number of data rows.</summary>
        public int RowCount => _list?.Count ?? 0;

        public int DataRowCount => RowCount;

        internal IList List => _list;

        internal virtual GridColumnCollection CreateColumnCollection() => new GridColumnCollection(this);

        internal virtual GridColumn CreateColumn() => new GridColumn();

        public object GetRow(int rowHandle)
        {
            if (_list == null || rowHandle < 0 || rowHandle >= _list.Count)
                return null;
            return _list[rowHandle];
        }

        public object GetFocusedRow() => GetRow(FocusedRowHandle);

        /// <summary>
        /// Row handles equal list indices in this stub. For example, list index 3 is handle 3,
        /// because nothing is sorted, filtered or grouped. DevExpress maps between the two, so the
        /// numbers differ once the view is sorted or grouped.
        /// </summary>
        public int GetRowHandle(int listSourceIndex) => listSourceIndex;

        public int GetDataSourceRowIndex(int rowHandle) => rowHandle;

        public bool IsDataRow(int rowHandle) => rowHandle >= 0 && rowHandle < RowCount;

        /// <summary>
        /// Only data rows and NewItemRowHandle count as valid here. DevExpress also accepts the
        /// negative handles of group rows.
        /// </summary>
        public bool IsValidRowHandle(int rowHandle) => IsDataRow(rowHandle) || rowHandle == GridControl.NewItemRowHandle;

        public abstract int FocusedRowHandle { get; set; }

        internal void RaiseFocusedRowChanged() => FocusedRowChanged?.Invoke(this, EventArgs.Empty);

        public object GetRowCellValue(int rowHandle, string fieldName)
        {
            GridColumn column = Columns.ColumnByFieldName(fieldName);
            if (column != null)
                return GetRowCellValue(rowHandle, column);
            return GetFieldValue(GetRow(rowHandle), fieldName);
        }

        /// <summary>The value of a cell: a field of the row, or the unbound value from CustomUnboundColumnData.</summary>
        public object GetRowCellValue(int rowHandle, GridColumn column)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null)
                return null;
            PropertyDescriptor property = FindProperty(column.FieldName);
            if (column.IsUnbound || property == null)
            {
                if (CustomUnboundColumnData == null)
                    return null;
                var args = new CustomColumnDataEventArgs(column, rowHandle, null, true) { Row = row };
                CustomUnboundColumnData(this, args);
                return args.Value;
            }

            return property.GetValue(row);
        }

        /// <summary>
        /// The display text here comes from the column's DisplayFormat alone. DevExpress also
        /// formats through the column's editor and raises its display-text event.
        /// </summary>
        public string GetRowCellDisplayText(int rowHandle, GridColumn column)
        {
            object value = GetRowCellValue(rowHandle, column);
            return column.DisplayFormat.Format(value);
        }

        public void SetRowCellValue(int rowHandle, string fieldName, object value)
        {
            GridColumn column = Columns.ColumnByFieldName(fieldName);
            if (column != null)
                SetRowCellValue(rowHandle, column, value);
            else if (SetFieldValue(GetRow(rowHandle), fieldName, value))
                RefreshRow(rowHandle);
        }

        /// <summary>Writes a cell value to the row and raises CellValueChanged.</summary>
        public void SetRowCellValue(int rowHandle, GridColumn column, object value)
        {
            if (!WriteCell(rowHandle, column, value))
                return;
            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
            RefreshRow(rowHandle);
        }

        /// <summary>A value typed or picked in a cell: CellValueChanging, the write, CellValueChanged.</summary>
        internal void PostEditorValue(int rowHandle, GridColumn column, object value)
        {
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
            if (WriteCell(rowHandle, column, value))
                CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(rowHandle, column, value));
        }

        private bool WriteCell(int rowHandle, GridColumn column, object value)
        {
            object row = GetRow(rowHandle);
            if (row == null || column == null)
                return false;
            PropertyDescriptor property = FindProperty(column.FieldName);
            if (column.IsUnbound || property == null)
            {
                if (CustomUnboundColumnData == null)
                    return false;
                CustomUnboundColumnData(this, new CustomColumnDataEventArgs(column, rowHandle, value, false) { Row = row });
                return true;
            }

            if (property.IsReadOnly)
                return false;
            property.SetValue(row, ConvertValue(value, property.PropertyType));
            return true;
        }

        /// <summary>Asks the handlers of ShowingEditor whether a cell may be edited.</summary>
        internal bool RaiseShowingEditor()
        {
            var args = new CancelEventArgs();
            ShowingEditor?.Invoke(this, args);
            return !args.Cancel;
        }

        internal static object ConvertValue(object value, Type type)
        {
            if (value == null)
                return null;
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (target.IsInstanceOfType(value))
                return value;
            if (value is string text && string.IsNullOrEmpty(text) && (Nullable.GetUnderlyingType(type) != null || !type.IsValueType))
                return null;
            TypeConverter converter = TypeDescriptor.GetConverter(target);
            if (converter.CanConvertFrom(value.GetType()))
                return converter.ConvertFrom(null, System.Globalization.CultureInfo.CurrentCulture, value);
            return Convert.ChangeType(value, target, System.Globalization.CultureInfo.CurrentCulture);
        }

        internal PropertyDescriptor FindProperty(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName) || _properties == null)
                return null;
            PropertyDescriptor property = _properties.Find(fieldName, false);
            // Rows typed by an interface: the property may sit on a base interface or the row class.
            if (property == null && _list != null && _list.Count > 0 && _list[0] != null)
                property = TypeDescriptor.GetProperties(_list[0]).Find(fieldName, false);
            return property;
        }

        /// <summary>The list behind a data source (a list, a list source such as a BindingSource or DataTable, or one object).</summary>
        internal static IList GetList(object source)
        {
            switch (source)
            {
                case null:
                    return null;
                case IList list:
                    return list;
                case IListSource listSource:
                    return listSource.GetList();
                default:
                    return new[] { source };
            }
        }

        /// <summary>The fields of the list's rows.</summary>
        internal static PropertyDescriptorCollection GetItemProperties(IList list)
        {
            if (list == null)
                return null;
            if (list is ITypedList typed)
                return typed.GetItemProperties(null);
            Type itemType = list.GetType().GetProperty("Item", new[] { typeof(int) })?.PropertyType;
            if (itemType != null && itemType != typeof(object))
                return TypeDescriptor.GetProperties(itemType);
            if (list.Count > 0 && list[0] != null)
                return TypeDescriptor.GetProperties(list[0]);
            return new PropertyDescriptorCollection(null);
        }

        internal Type GetColumnType(GridColumn column)
        {
            if (column.UnboundDataType != null)
                return column.UnboundDataType;
            switch (column.UnboundType)
            {
                case UnboundColumnType.String: return typeof(string);
                case UnboundColumnType.Object: return typeof(object);
            }

            return FindProperty(column.FieldName)?.PropertyType ?? typeof(object);
        }

        internal bool IsColumnReadOnly(GridColumn column)
        {
            PropertyDescriptor property = FindProperty(column.FieldName);
            return property == null ? !column.IsUnbound : property.IsReadOnly;
        }

        internal static object GetFieldValue(object row, string fieldName)
        {
            if (row == null || string.IsNullOrEmpty(fieldName))
                return null;
            object current = row;
            foreach (string part in fieldName.Split('.'))
            {
                if (current == null)
                    return null;
                PropertyDescriptor property = TypeDescriptor.GetProperties(current).Find(part, false);
                if (property == null)
                    return null;
                current = property.GetValue(current);
            }

            return current;
        }

        internal static bool SetFieldValue(object row, string fieldName, object value)
        {
            if (row == null || string.IsNullOrEmpty(fieldName))
                return false;
            string[] parts = fieldName.Split('.');
            object current = row;
            for (int i = 0; i < parts.Length - 1 && current != null; i++)
                current = TypeDescriptor.GetProperties(current).Find(parts[i], false)?.GetValue(current);
            PropertyDescriptor property = current == null ? null : TypeDescriptor.GetProperties(current).Find(parts[parts.Length - 1], false);
            if (property == null || property.IsReadOnly)
                return false;
            property.SetValue(current, ConvertValue(value, property.PropertyType));
            return true;
        }

        /// <summary>Re-reads the list from the grid's data source.</summary>
        internal override void OnDataSourceChanged()
        {
            if (_bindingList != null)
                _bindingList.ListChanged -= List_ListChanged;
            object source = GridControl?.DataSource;
            _list = GetList(source);
            _properties = GetItemProperties(_list);
            _bindingList = _list as IBindingList;
            if (_bindingList != null)
                _bindingList.ListChanged += List_ListChanged;
            OnListChanged(true);
            base.OnDataSourceChanged();
        }

        private void List_ListChanged(object sender, ListChangedEventArgs e)
        {
            if (e.ListChangedType == ListChangedType.PropertyDescriptorAdded ||
                e.ListChangedType == ListChangedType.PropertyDescriptorChanged ||
                e.ListChangedType == ListChangedType.PropertyDescriptorDeleted)
                _properties = GetItemProperties(_list);
            Control presenter = Presenter;
            if (presenter != null && presenter.IsHandleCreated && presenter.InvokeRequired)
            {
                presenter.BeginInvoke(new Action(() => OnListChanged(e.ListChangedType == ListChangedType.Reset)));
                return;
            }

            OnListChanged(e.ListChangedType == ListChangedType.Reset);
        }

        /// <summary>Shows the changed rows.</summary>
        internal abstract void OnListChanged(bool reset);

        /// <summary>The bound fields that columns can be made for.</summary>
        internal PropertyDescriptorCollection ItemProperties => _properties;

        /// <summary>Makes one visible column per bound field.</summary>
        public virtual void PopulateColumns()
        {
            if (_properties == null)
                return;
            int index = Columns.Count(o => o.Visible);
            foreach (PropertyDescriptor property in _properties)
            {
                if (!property.IsBrowsable || Columns.ColumnByFieldName(property.Name) != null)
                    continue;
                GridColumn column = CreateColumn();
                column.FieldName = property.Name;
                column.Name = "col" + property.Name;
                if (!string.IsNullOrEmpty(property.DisplayName) && property.DisplayName != property.Name)
                    column.Caption = property.DisplayName;
                column.SetVisibleIndexCore(index++);
                Columns.Add(column);
            }
        }

        public abstract void RefreshRow(int rowHandle);

        internal virtual bool BestFitColumn(GridColumn column) => false;

        internal virtual void OnColumnAdded(GridColumn column)
        {
            column.View = this;
            int requested = column.VisibleIndex;
            column.SetVisibleIndexCore(-1);
            if (requested >= 0)
                SetColumnVisibleIndex(column, requested);
            else
                OnColumnChanged(column, true);
        }

        internal virtual void OnColumnRemoved(GridColumn column)
        {
            if (column.Visible)
                SetColumnVisibleIndex(column, -1);
            column.View = null;
            OnColumnChanged(column, true);
        }

        /// <summary>Moves a column to a position among the visible columns (or hides it for -1).</summary>
        internal void SetColumnVisibleIndex(GridColumn column, int index)
        {
            var visible = Columns.Where(o => o.Visible && o != column).OrderBy(o => o.VisibleIndex).ToList();
            if (index >= 0)
                visible.Insert(Math.Min(index, visible.Count), column);
            else
                column.SetVisibleIndexCore(-1);
            for (int i = 0; i < visible.Count; i++)
                visible[i].SetVisibleIndexCore(i);
            OnColumnChanged(column, true);
        }

        /// <summary>Shows a change of a column; structure changes (order, visibility, field) rebuild the columns.</summary>
        internal abstract void OnColumnChanged(GridColumn column, bool structure);

        internal static Font GetFont(Font baseFont, AppearanceObject appearance)
        {
            if (appearance == null || !(appearance.Options.UseFont || appearance.FontSizeDelta != 0 || appearance.FontStyleDelta != FontStyle.Regular))
                return baseFont;
            Font start = appearance.Options.UseFont && appearance.Font != null ? appearance.Font : baseFont;
            return new Font(start.FontFamily, Math.Max(1f, start.Size + appearance.FontSizeDelta), start.Style | appearance.FontStyleDelta);
        }
    }

    /// <summary>The visible columns of a view, in display order.</summary>
    public class GridColumnReadOnlyCollection : ReadOnlyCollectionBase, System.Collections.Generic.IEnumerable<GridColumn>
    {
        internal GridColumnReadOnlyCollection(System.Collections.Generic.IList<GridColumn> columns)
        {
            foreach (GridColumn column in columns)
                InnerList.Add(column);
        }

        public GridColumn this[int index] => (GridColumn)InnerList[index];

        public new System.Collections.Generic.IEnumerator<GridColumn> GetEnumerator() => InnerList.Cast<GridColumn>().GetEnumerator();
    }
}

namespace DevExpress.XtraGrid.Views.Base.ViewInfo
{
    /// <summary>Base of the layout information of a shown view (GetViewInfo).</summary>
    public abstract class BaseViewInfo
    {
    }
}
