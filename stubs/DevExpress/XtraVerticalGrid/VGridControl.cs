// Stand-in for DevExpress XtraVerticalGrid VGridControl (DevExpress WinForms, not served by any package
// registry). A drawn property grid for one record (the first item of DataSource): category rows
// with expand buttons and editor rows with a caption on the left and the field's value on the
// right. A click on a value opens a plain Windows Forms editor chosen from the row's RowEdit and the
// field's type (check boxes toggle at once; look-up and enum fields get a drop-down list; other
// fields a text box). Typing or picking raises CellValueChanging, posting the value writes the
// field and raises CellValueChanged; rows without a bound field use CustomUnboundData, and the
// shown text passes through CustomRecordDisplayText.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using ColumnView = DevExpress.XtraGrid.Views.Base.ColumnView;
using DevExpress.XtraVerticalGrid.Events;
using DevExpress.XtraVerticalGrid.Rows;

namespace DevExpress.XtraVerticalGrid
{
    public enum LayoutViewStyle
    {
        BandsView,
        SingleRecordView,
        MultiRecordView
    }

    public enum CategoryLevelIndentStyle
    {
        Default,
        Offset,
        Indent
    }

    public enum TreeButtonStyle
    {
        Default,
        ExplorerBar,
        TreeView,
        Touch
    }

    /// <summary>
    /// This stub has only five hit kinds, while DevExpress defines many more.
    /// </summary>
    public enum HitInfoTypeEnum
    {
        None,
        HeaderCell,
        ValueCell,
        ExpandButton,
        Empty
    }

    public class VGridOptionsView
    {
        public CategoryLevelIndentStyle CategoryLevelIndentStyle { get; set; }
        public int MinRowAutoHeight { get; set; }
        /// <summary>
        /// ShowFocusedFrame and ShowRootCategories are never read in this stub, so no focus frame
        /// is drawn and root categories always show; DevExpress honours both.
        /// </summary>
        public bool ShowFocusedFrame { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
        public bool ShowRootCategories { get; set; } = true;
    }

    public class VGridOptionsFilter
    {
        public bool AllowFilter { get; set; } = true;
    }

    public class VGridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    /// <summary>What lies at a point of the grid.</summary>
    public class VGridHitInfo
    {
        public HitInfoTypeEnum HitInfoType { get; internal set; }
        public BaseRow Row { get; internal set; }
        public Point PtMouse { get; internal set; }
    }

    /// <summary>A vertical (property) grid.</summary>
    public class VGridControl : Control, ISupportInitialize
    {
        private const int Indent = 16;
        private readonly List<KeyValuePair<BaseRow, Rectangle>> _layout = new List<KeyValuePair<BaseRow, Rectangle>>();
        private readonly System.Windows.Forms.VScrollBar _scrollBar;
        private object _dataSource;
        private IList _list;
        private int _headerWidth = -1;
        private Control _editor;
        private BaseRow _editorRow;
        private bool _editorModified;
        private bool _posting;

        public VGridControl()
        {
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                     ControlStyles.UserPaint | ControlStyles.Selectable, true);
            Rows = new VGridRows(this, null);
            RepositoryItems = new RepositoryItemCollection();
            OptionsView = new VGridOptionsView();
            OptionsFilter = new VGridOptionsFilter();
            OptionsBehavior = new VGridOptionsBehavior();
            BackColor = SystemColors.Window;
            _scrollBar = new System.Windows.Forms.VScrollBar { Dock = DockStyle.Right, Visible = false };
            _scrollBar.ValueChanged += (s, e) =>
            {
                CloseEditor();
                Invalidate();
            };
            Controls.Add(_scrollBar);
        }

        public VGridRows Rows { get; }
        public RepositoryItemCollection RepositoryItems { get; }
        public VGridOptionsView OptionsView { get; }
        public VGridOptionsFilter OptionsFilter { get; }
        public VGridOptionsBehavior OptionsBehavior { get; }
        /// <summary>
        /// LayoutStyle, RecordWidth and FocusedRecord are only stored in this stub, which always
        /// lays out one column of values for the first record; DevExpress arranges rows and records
        /// according to LayoutStyle and RecordWidth.
        /// </summary>
        public LayoutViewStyle LayoutStyle { get; set; } = LayoutViewStyle.MultiRecordView;
        public TreeButtonStyle TreeButtonStyle { get; set; }
        public int RecordWidth { get; set; } = 100;
        public int RowHeaderWidth { get; set; } = 100;
        public BaseRow FocusedRow { get; set; }
        public int FocusedRecord { get; set; }

        public object DataSource
        {
            get => _dataSource;
            set
            {
                CancelEditor();
                _dataSource = value;
                _list = ColumnView.GetList(value);
                UpdateRows();
            }
        }

        /// <summary>The value in the open editor; null when no editor is open.</summary>
        public object EditingValue => _editor == null ? null : EditorValue();

        public event CellValueChangedEventHandler CellValueChanged;
        public event CellValueChangedEventHandler CellValueChanging;
        public event CustomDataEventHandler CustomUnboundData;
        public event CustomRecordDisplayTextEventHandler CustomRecordDisplayText;

        /// <summary>
        /// Only the first item of the bound list is shown or edited, unlike DevExpress, which
        /// presents every record of the source.
        /// </summary>
        private object Record => _list != null && _list.Count > 0 ? _list[0] : null;

        private int ButtonSize => TreeButtonStyle == TreeButtonStyle.Touch ? 22 : 14;

        private int HeaderWidth
        {
            get
            {
                // If BestFit has not run, the caption column is at least 150 pixels however small
                // RowHeaderWidth is, whereas DevExpress uses RowHeaderWidth as set. For example,
                // RowHeaderWidth 100 in a 300-pixel client gives min(150, max(40, 260)) = 150.
                int width = _headerWidth > 0 ? _headerWidth : Math.Max(RowHeaderWidth, 150);
                return Math.Min(width, Math.Max(40, ContentWidth - 40));
            }
        }

        private int ContentWidth => ClientSize.Width - (_scrollBar.Visible ? _scrollBar.Width : 0);

        private int RowHeight(BaseRow row)
        {
            if (row.Height > 0)
                return row.Height;
            return Math.Max(OptionsView.MinRowAutoHeight, Font.Height + 10);
        }

        /// <summary>
        /// This is empty in the stub, so each change made during initialization still lays out the
        /// rows again; DevExpress defers updates until EndInit.
        /// </summary>
        public void BeginInit()
        {
        }

        public void EndInit()
        {
            UpdateRows();
        }

        /// <summary>Sizes the caption column to the widest caption.</summary>
        public void BestFit()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(BestFit));
                return;
            }

            int width = 60;
            using (var bold = new Font(Font, FontStyle.Bold))
            {
                foreach (KeyValuePair<BaseRow, Rectangle> pair in Flatten())
                {
                    BaseRow row = pair.Key;
                    int indent = CaptionIndent(row);
                    int text = TextRenderer.MeasureText(row.Properties.Caption, row is CategoryRow ? bold : Font).Width;
                    if (!(row is CategoryRow))
                        width = Math.Max(width, indent + text + 12);
                }
            }

            _headerWidth = width;
            UpdateRows();
        }

        /// <summary>Lays out the shown rows.</summary>
        internal void UpdateRows()
        {
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateRows));
                return;
            }

            _layout.Clear();
            _layout.AddRange(Flatten());
            int total = _layout.Count == 0 ? 0 : _layout[_layout.Count - 1].Value.Bottom;
            bool scroll = total > ClientSize.Height && ClientSize.Height > 0;
            _scrollBar.Visible = scroll;
            if (scroll)
            {
                _scrollBar.Maximum = total;
                _scrollBar.LargeChange = Math.Max(1, ClientSize.Height);
                _scrollBar.SmallChange = Math.Max(1, Font.Height + 10);
                if (_scrollBar.Value > total - ClientSize.Height + 1)
                    _scrollBar.Value = Math.Max(0, total - ClientSize.Height + 1);
            }
            else
            {
                _scrollBar.Value = 0;
            }

            PlaceEditor();
            Invalidate();
        }

        private List<KeyValuePair<BaseRow, Rectangle>> Flatten()
        {
            var result = new List<KeyValuePair<BaseRow, Rectangle>>();
            int y = 0;
            AddRows(Rows, result, ref y);
            return result;
        }

        private void AddRows(IEnumerable<BaseRow> rows, List<KeyValuePair<BaseRow, Rectangle>> result, ref int y)
        {
            foreach (BaseRow row in rows)
            {
                if (!row.Visible)
                    continue;
                int height = RowHeight(row);
                result.Add(new KeyValuePair<BaseRow, Rectangle>(row, new Rectangle(0, y, Math.Max(1, ContentWidth), height)));
                y += height;
                if (row.Expanded && row.HasChildren)
                    AddRows(row.ChildRows, result, ref y);
            }
        }

        private int CaptionIndent(BaseRow row)
        {
            int indent = row.Level * Indent;
            if (row is CategoryRow || row.HasChildren)
                indent += ButtonSize + 6;
            else if (OptionsView.CategoryLevelIndentStyle == CategoryLevelIndentStyle.Offset || row.Level > 0)
                indent += 6;
            return indent + 4;
        }

        private Rectangle Shown(Rectangle content) => new Rectangle(content.X, content.Y - _scrollBar.Value, content.Width, content.Height);

        private Rectangle ExpandButtonBounds(BaseRow row, Rectangle bounds) =>
            new Rectangle(bounds.X + row.Level * Indent + 4, bounds.Y + (bounds.Height - ButtonSize) / 2, ButtonSize, ButtonSize);

        private Rectangle ValueBounds(Rectangle bounds) =>
            new Rectangle(bounds.X + HeaderWidth, bounds.Y, Math.Max(1, bounds.Width - HeaderWidth), bounds.Height);

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateRows();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics graphics = e.Graphics;
            using (var bold = new Font(Font, FontStyle.Bold))
            using (var linePen = new Pen(SystemColors.ControlLight))
            {
                foreach (KeyValuePair<BaseRow, Rectangle> pair in _layout)
                {
                    BaseRow row = pair.Key;
                    Rectangle bounds = Shown(pair.Value);
                    if (bounds.Bottom < 0 || bounds.Top > ClientSize.Height)
                        continue;
                    if (row is CategoryRow)
                    {
                        graphics.FillRectangle(SystemBrushes.Control, bounds);
                        DrawExpandButton(graphics, row, bounds);
                        var caption = new Rectangle(bounds.X + CaptionIndent(row), bounds.Y, Math.Max(1, bounds.Width - CaptionIndent(row)), bounds.Height);
                        TextRenderer.DrawText(graphics, row.Properties.Caption, bold, caption, SystemColors.ControlText,
                            TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
                        continue;
                    }

                    if (row.HasChildren)
                        DrawExpandButton(graphics, row, bounds);
                    int indent = CaptionIndent(row);
                    var header = new Rectangle(bounds.X + indent, bounds.Y, Math.Max(1, HeaderWidth - indent), bounds.Height);
                    TextRenderer.DrawText(graphics, row.Properties.Caption, Font, header, SystemColors.ControlText,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix | TextFormatFlags.WordBreak);
                    if (row != _editorRow || _editor == null)
                        DrawValue(graphics, row, ValueBounds(bounds));
                    if (OptionsView.ShowHorzLines)
                        graphics.DrawLine(linePen, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
                    if (OptionsView.ShowVertLines)
                        graphics.DrawLine(linePen, bounds.X + HeaderWidth - 1, bounds.Top, bounds.X + HeaderWidth - 1, bounds.Bottom);
                }
            }
        }

        private void DrawExpandButton(Graphics graphics, BaseRow row, Rectangle bounds)
        {
            Rectangle button = ExpandButtonBounds(row, bounds);
            graphics.FillRectangle(SystemBrushes.Window, button);
            graphics.DrawRectangle(SystemPens.ControlDark, button);
            int middle = button.Y + button.Height / 2;
            graphics.DrawLine(SystemPens.ControlText, button.X + 3, middle, button.Right - 3, middle);
            if (!row.Expanded)
            {
                int center = button.X + button.Width / 2;
                graphics.DrawLine(SystemPens.ControlText, center, button.Y + 3, center, button.Bottom - 3);
            }
        }

        private void DrawValue(Graphics graphics, BaseRow row, Rectangle bounds)
        {
            object value = GetRowValue(row);
            RepositoryItem edit = row.Properties.RowEdit;
            Type type = GetRowType(row);
            if (type == typeof(bool) && !(edit is RepositoryItemToggleSwitch) && (edit == null || edit is RepositoryItemCheckEdit))
            {
                Size size = CheckBoxRenderer.GetGlyphSize(graphics, System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                var location = new Point(bounds.X + 6, bounds.Y + (bounds.Height - size.Height) / 2);
                CheckBoxRenderer.DrawCheckBox(graphics, location, value is true
                    ? System.Windows.Forms.VisualStyles.CheckBoxState.CheckedNormal
                    : System.Windows.Forms.VisualStyles.CheckBoxState.UncheckedNormal);
                return;
            }

            string text = GetDisplayText(row, value);
            TextFormatFlags flags = TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix;
            if (row.AppearanceCell.Options.UseTextOptions && row.AppearanceCell.TextOptions.HAlignment == HorzAlignment.Center)
                flags |= TextFormatFlags.HorizontalCenter;
            else if (row.AppearanceCell.Options.UseTextOptions && row.AppearanceCell.TextOptions.HAlignment == HorzAlignment.Far)
                flags |= TextFormatFlags.Right;
            TextRenderer.DrawText(graphics, text, Font, Rectangle.Inflate(bounds, -4, 0), ForeColor, flags);
        }

        private string GetDisplayText(BaseRow row, object value)
        {
            RepositoryItem edit = row.Properties.RowEdit;
            string text;
            if (edit is RepositoryItemToggleSwitch toggle && value is bool on)
                text = on ? toggle.OnText : toggle.OffText;
            else if (edit is RepositoryItemLookUpEdit lookUp)
                text = LookUpText(lookUp, value);
            else
                text = row.Properties.DisplayFormat.Format(value);
            var args = new CustomRecordDisplayTextEventArgs(row.Properties, 0, value, text);
            CustomRecordDisplayText?.Invoke(this, args);
            return args.DisplayText;
        }

        private static IList LookUpItems(RepositoryItemLookUpEdit lookUp) => ColumnView.GetList(lookUp.DataSource);

        private static object ItemMember(object item, string member) =>
            string.IsNullOrEmpty(member) ? item : ColumnView.GetFieldValue(item, member);

        private static string LookUpText(RepositoryItemLookUpEdit lookUp, object value)
        {
            IList items = LookUpItems(lookUp);
            if (items != null)
            {
                foreach (object item in items)
                    if (Equals(ItemMember(item, lookUp.ValueMember), value))
                        return Convert.ToString(ItemMember(item, lookUp.DisplayMember));
            }

            return value == null ? string.Empty : value.ToString();
        }

        /// <summary>The field's property (following a dotted path) and the object that holds it.</summary>
        private PropertyDescriptor FindProperty(BaseRow row, out object owner)
        {
            owner = Record;
            string fieldName = row.Properties.FieldName;
            if (owner == null || string.IsNullOrEmpty(fieldName))
                return null;
            string[] parts = fieldName.Split('.');
            for (int i = 0; i < parts.Length - 1 && owner != null; i++)
                owner = TypeDescriptor.GetProperties(owner).Find(parts[i], false)?.GetValue(owner);
            return owner == null ? null : TypeDescriptor.GetProperties(owner).Find(parts[parts.Length - 1], false);
        }

        private Type GetRowType(BaseRow row)
        {
            PropertyDescriptor property = FindProperty(row, out _);
            if (property != null)
                return Nullable.GetUnderlyingType(property.PropertyType) ?? property.PropertyType;
            return GetRowValue(row)?.GetType() ?? typeof(string);
        }

        /// <summary>The value a row shows: its bound field, else what CustomUnboundData gives.</summary>
        public object GetCellValue(BaseRow row, int recordIndex) => GetRowValue(row);

        private object GetRowValue(BaseRow row)
        {
            PropertyDescriptor property = FindProperty(row, out object owner);
            if (property != null)
                return property.GetValue(owner);
            if (Record == null || CustomUnboundData == null)
                return null;
            var args = new CustomDataEventArgs(row, 0, true, null);
            CustomUnboundData(this, args);
            return args.Value;
        }

        /// <summary>Writes a value to the row's field (or through CustomUnboundData).</summary>
        public void SetCellValue(BaseRow row, int recordIndex, object value)
        {
            PropertyDescriptor property = FindProperty(row, out object owner);
            if (property != null)
            {
                if (!property.IsReadOnly)
                    property.SetValue(owner, ColumnView.ConvertValue(value, property.PropertyType));
            }
            else if (Record != null)
            {
                CustomUnboundData?.Invoke(this, new CustomDataEventArgs(row, 0, false, value));
            }

            InvalidateRow(row);
        }

        private void InvalidateRow(BaseRow row)
        {
            foreach (KeyValuePair<BaseRow, Rectangle> pair in _layout)
                if (pair.Key == row)
                    Invalidate(Shown(pair.Value));
        }

        /// <summary>A new value from an editor: CellValueChanging, the write, CellValueChanged.</summary>
        private void PostValue(BaseRow row, object value)
        {
            CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(row, 0, value));
            try
            {
                SetCellValue(row, 0, value);
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is NotSupportedException || ex is ArgumentException)
            {
                // A value the field cannot take is dropped; the row shows the field again.
                InvalidateRow(row);
                return;
            }

            CellValueChanged?.Invoke(this, new CellValueChangedEventArgs(row, 0, value));
        }

        public VGridHitInfo CalcHitInfo(Point point)
        {
            var info = new VGridHitInfo { PtMouse = point, HitInfoType = HitInfoTypeEnum.Empty };
            foreach (KeyValuePair<BaseRow, Rectangle> pair in _layout)
            {
                Rectangle bounds = Shown(pair.Value);
                if (!bounds.Contains(point))
                    continue;
                BaseRow row = pair.Key;
                info.Row = row;
                if ((row is CategoryRow || row.HasChildren) && Rectangle.Inflate(ExpandButtonBounds(row, bounds), 2, 2).Contains(point))
                    info.HitInfoType = HitInfoTypeEnum.ExpandButton;
                else if (row is CategoryRow || point.X < bounds.X + HeaderWidth)
                    info.HitInfoType = HitInfoTypeEnum.HeaderCell;
                else
                    info.HitInfoType = HitInfoTypeEnum.ValueCell;
                break;
            }

            return info;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            Focus();
            VGridHitInfo hit = CalcHitInfo(e.Location);
            if (hit.Row == null)
                return;
            FocusedRow = hit.Row;
            if (hit.HitInfoType == HitInfoTypeEnum.ValueCell && e.Button == MouseButtons.Left && OptionsBehavior.Editable)
                ActivateEditor(hit.Row, true);
        }

        /// <summary>A double click on a category caption opens or closes the category.</summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            VGridHitInfo hit = CalcHitInfo(e.Location);
            if (hit.HitInfoType == HitInfoTypeEnum.HeaderCell && hit.Row != null && hit.Row.HasChildren)
                hit.Row.Expanded = !hit.Row.Expanded;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (!_scrollBar.Visible)
                return;
            int value = _scrollBar.Value - Math.Sign(e.Delta) * _scrollBar.SmallChange * 3;
            _scrollBar.Value = Math.Max(0, Math.Min(value, _scrollBar.Maximum - _scrollBar.LargeChange + 1));
        }

        /// <summary>Opens the editor of a row (check boxes toggle at once).</summary>
        private void ActivateEditor(BaseRow row, bool byMouse)
        {
            CloseEditor();
            if (row.Properties.ReadOnly || !row.Properties.AllowEdit)
                return;
            PropertyDescriptor property = FindProperty(row, out _);
            if (property != null && property.IsReadOnly)
                return;
            RepositoryItem edit = row.Properties.RowEdit;
            Type type = GetRowType(row);
            object value = GetRowValue(row);
            if (type == typeof(bool) && (edit == null || edit is RepositoryItemCheckEdit || edit is RepositoryItemToggleSwitch))
            {
                PostValue(row, !(value is true));
                return;
            }

            Rectangle bounds = _layout.Where(o => o.Key == row).Select(o => ValueBounds(Shown(o.Value))).FirstOrDefault();
            if (bounds.IsEmpty)
                return;
            if (edit is RepositoryItemLookUpEdit lookUp)
                _editor = CreateLookUpEditor(row, lookUp, value);
            else if (type.IsEnum && edit == null)
                _editor = CreateEnumEditor(row, type, value);
            else
                _editor = CreateTextEditor(row, edit, value);
            _editorRow = row;
            _editorModified = false;
            Controls.Add(_editor);
            PlaceEditor();
            _editor.Focus();
            InvalidateRow(row);
            if (byMouse && _editor is TextBox textEditor && edit != null)
                BeginInvoke(new Action(() => RepositoryItemEvents.RaiseClick(edit, textEditor)));
            if (byMouse && _editor is ComboBox combo)
                BeginInvoke(new Action(() =>
                {
                    if (!combo.IsDisposed)
                        combo.DroppedDown = true;
                }));
        }

        private Control CreateLookUpEditor(BaseRow row, RepositoryItemLookUpEdit lookUp, object value)
        {
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            IList items = LookUpItems(lookUp);
            var entries = new List<LookUpEntry>();
            if (items != null)
                foreach (object item in items)
                    entries.Add(new LookUpEntry(ItemMember(item, lookUp.ValueMember), Convert.ToString(ItemMember(item, lookUp.DisplayMember))));
            combo.Items.AddRange(entries.Cast<object>().ToArray());
            combo.SelectedItem = entries.FirstOrDefault(o => Equals(o.Value, value));
            combo.SelectionChangeCommitted += (s, e) =>
            {
                if (!(combo.SelectedItem is LookUpEntry entry))
                    return;
                _editorModified = true;
                RepositoryItemEvents.RaiseLookUpEditValueChanged(lookUp, entry.Value);
                CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(row, 0, entry.Value));
            };
            combo.DropDownClosed += (s, e) => BeginInvoke(new Action(CloseEditor));
            combo.Tag = (Func<object>)(() => (combo.SelectedItem as LookUpEntry)?.Value);
            return combo;
        }

        private Control CreateEnumEditor(BaseRow row, Type type, object value)
        {
            var combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
            foreach (object item in Enum.GetValues(type))
                combo.Items.Add(item);
            combo.SelectedItem = value;
            combo.SelectionChangeCommitted += (s, e) =>
            {
                _editorModified = true;
                CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(row, 0, combo.SelectedItem));
            };
            combo.DropDownClosed += (s, e) => BeginInvoke(new Action(CloseEditor));
            combo.Tag = (Func<object>)(() => combo.SelectedItem);
            return combo;
        }

        private Control CreateTextEditor(BaseRow row, RepositoryItem edit, object value)
        {
            var text = new TextBox { Text = value == null ? string.Empty : Convert.ToString(value), BorderStyle = BorderStyle.FixedSingle };
            text.TextChanged += (s, e) =>
            {
                _editorModified = true;
                CellValueChanging?.Invoke(this, new CellValueChangedEventArgs(row, 0, text.Text));
            };
            text.KeyDown += (s, e) =>
            {
                if (e.KeyCode == Keys.Enter)
                {
                    e.SuppressKeyPress = true;
                    CloseEditor();
                }
                else if (e.KeyCode == Keys.Escape)
                {
                    e.SuppressKeyPress = true;
                    CancelEditor();
                }
            };
            text.Leave += (s, e) => BeginInvoke(new Action(CloseEditor));
            if (edit != null)
                text.Click += (s, e) => RepositoryItemEvents.RaiseClick(edit, text);
            text.Tag = (Func<object>)(() => text.Text);
            if (edit is RepositoryItemButtonEdit buttons)
            {
                foreach (EditorButton button in buttons.Buttons.Cast<EditorButton>().Where(o => o.Visible).Reverse())
                {
                    var control = new Button
                    {
                        Text = string.IsNullOrEmpty(button.Caption) ? "…" : button.Caption,
                        Image = button.ImageOptions.Image,
                        Dock = DockStyle.Right,
                        Width = button.Width > 0 ? button.Width : 24
                    };
                    EditorButton pressed = button;
                    control.Click += (s, e) => buttons.RaiseButtonClick(text, pressed);
                    text.Controls.Add(control);
                }
            }

            return text;
        }

        private object EditorValue() => (_editor?.Tag as Func<object>)?.Invoke();

        private void PlaceEditor()
        {
            if (_editor == null || _editorRow == null)
                return;
            KeyValuePair<BaseRow, Rectangle> pair = _layout.FirstOrDefault(o => o.Key == _editorRow);
            if (pair.Key == null)
            {
                CancelEditor();
                return;
            }

            Rectangle bounds = Rectangle.Inflate(ValueBounds(Shown(pair.Value)), -2, -2);
            _editor.Bounds = new Rectangle(bounds.X, bounds.Y + Math.Max(0, (bounds.Height - _editor.Height) / 2), bounds.Width, Math.Min(bounds.Height, _editor.Height));
        }

        /// <summary>Closes the open editor, posting its value when it was changed.</summary>
        public void CloseEditor()
        {
            if (_editor == null || _posting)
                return;
            _posting = true;
            try
            {
                BaseRow row = _editorRow;
                object value = EditorValue();
                bool modified = _editorModified;
                RemoveEditor();
                if (modified)
                    PostValue(row, value);
            }
            finally
            {
                _posting = false;
            }
        }

        /// <summary>Closes the open editor without posting its value.</summary>
        public void CancelEditor()
        {
            if (_editor == null || _posting)
                return;
            RemoveEditor();
        }

        public void HideEditor() => CancelEditor();

        public void ShowEditor()
        {
            if (FocusedRow != null)
                ActivateEditor(FocusedRow, false);
        }

        /// <summary>
        /// This stub always returns true, even when PostValue drops a value the field cannot take;
        /// DevExpress returns false when the value is not posted.
        /// </summary>
        public bool PostEditor()
        {
            CloseEditor();
            return true;
        }

        private void RemoveEditor()
        {
            Control editor = _editor;
            BaseRow row = _editorRow;
            _editor = null;
            _editorRow = null;
            _editorModified = false;
            if (editor != null)
            {
                Controls.Remove(editor);
                editor.Dispose();
            }

            if (row != null)
                InvalidateRow(row);
        }

        private sealed class LookUpEntry
        {
            public LookUpEntry(object value, string text)
            {
                Value = value;
                Text = text;
            }

            public object Value { get; }
            public string Text { get; }
            public override string ToString() => Text;
        }
    }
}
