// Stand-in for DevExpress XtraGrid LayoutView, the card view (DevExpress WinForms, not served by any
// package registry). A drawn, scrollable list of cards inside the GridControl, one card per data
// row. Each card shows the fields of the template card (LayoutViewCard) at their places: the
// column's caption when the field shows text, and the value as text or, for an image, the image.
// Drawing raises CustomCardLayout (fields hidden on one card) and CustomDrawCardBackground;
// unbound columns get their values from CustomUnboundColumnData; a click on a card focuses it and
// raises CardClick.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Layout.Events;
using DevExpress.XtraGrid.Views.Layout.ViewInfo;
using DevExpress.XtraLayout;

namespace DevExpress.XtraGrid.Views.Layout
{
    public enum LayoutViewMode
    {
        SingleRecord,
        Row,
        Column,
        MultiRow,
        MultiColumn,
        Carousel
    }

    /// <summary>What a card may change in its own layout (CustomCardLayout).</summary>
    public enum LayoutItemDifferenceType
    {
        Visibility,
        ItemSize,
        GroupExpanded
    }

    public enum LayoutCardArrangeRule
    {
        ShowWholeCards,
        AllowPartialCards
    }

    public class LayoutViewOptionsView
    {
        public bool AllowHotTrackFields { get; set; } = true;
        public LayoutCardArrangeRule CardArrangeRule { get; set; }
        /// <summary>
        /// The stub never reads these flags and draws no card caption or expand button, whereas
        /// DevExpress shows a caption above each card when ShowCardCaption is true.
        /// </summary>
        public bool ShowCardCaption { get; set; } = true;
        public bool ShowCardExpandButton { get; set; } = true;
        public bool ShowHeaderPanel { get; set; } = true;
        /// <summary>
        /// The view mode is never read: this stub always stacks the cards in one vertical column,
        /// one card per row, while DevExpress arranges the cards by the chosen mode, for instance
        /// several cards side by side in MultiRow.
        /// </summary>
        public LayoutViewMode ViewMode { get; set; } = LayoutViewMode.MultiRow;
        public int CardsAlignment { get; set; }
    }

    public class LayoutViewOptionsBehavior
    {
        public bool AllowExpandCollapse { get; set; } = true;
        /// <summary>
        /// Editable and ReadOnly are never read: this stub opens no in-place editors and only draws
        /// values as text or images, unlike DevExpress, where a focused card's fields can be
        /// edited.
        /// </summary>
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
    }

    public class LayoutViewOptionsCustomization
    {
        public bool AllowFilter { get; set; } = true;
        public bool AllowSort { get; set; } = true;
    }

    public class LayoutViewOptionsMultiRecordMode
    {
        public bool StretchCardToViewWidth { get; set; }
        public bool StretchCardToViewHeight { get; set; }
    }

    public class LayoutViewAppearances
    {
        public AppearanceObject Card { get; } = new AppearanceObject();
        public AppearanceObject FocusedCardCaption { get; } = new AppearanceObject();
        public AppearanceObject CardCaption { get; } = new AppearanceObject();
        public AppearanceObject FieldCaption { get; } = new AppearanceObject();
        public AppearanceObject FieldValue { get; } = new AppearanceObject();
    }

    public class OptionsItemText
    {
        public int TextToControlDistance { get; set; } = 5;
    }

    /// <summary>The template all cards are laid out from.</summary>
    public class LayoutViewCard : LayoutControlGroup
    {
        public LayoutViewCard()
        {
            OptionsItemText = new OptionsItemText();
        }

        public OptionsItemText OptionsItemText { get; }
        public GroupElementLocation HeaderButtonsLocation { get; set; }
        public bool ExpandButtonVisible { get; set; }
    }

    /// <summary>A field of the template card; a LayoutViewColumn points at it.</summary>
    public class LayoutViewField : LayoutControlItem
    {
        public int EditorPreferredWidth { get; set; }
        public bool StartNewLine { get; set; }
    }

    /// <summary>A card view.</summary>
    public class LayoutView : ColumnView
    {
        private int _focusedRowHandle = GridControl.InvalidRowHandle;

        public LayoutView()
        {
            OptionsView = new LayoutViewOptionsView();
            OptionsBehavior = new LayoutViewOptionsBehavior();
            OptionsCustomization = new LayoutViewOptionsCustomization();
            OptionsMultiRecordMode = new LayoutViewOptionsMultiRecordMode();
            Appearance = new LayoutViewAppearances();
            TemplateCard = new LayoutViewCard();
        }

        public LayoutView(GridControl grid) : this()
        {
            GridControl = grid;
        }

        public new LayoutViewColumnCollection Columns => (LayoutViewColumnCollection)base.Columns;
        public LayoutViewOptionsView OptionsView { get; }
        public LayoutViewOptionsBehavior OptionsBehavior { get; }
        public LayoutViewOptionsCustomization OptionsCustomization { get; }
        public LayoutViewOptionsMultiRecordMode OptionsMultiRecordMode { get; }
        public LayoutViewAppearances Appearance { get; }
        public LayoutViewCard TemplateCard { get; set; }
        public Size CardMinSize { get; set; }
        public bool DetailAutoHeight { get; set; }
        /// <summary>
        /// Neither interval is read: this stub spaces the cards by its own fixed CardGap of 4
        /// pixels, whereas DevExpress uses CardHorzInterval and CardVertInterval as the gaps
        /// between cards.
        /// </summary>
        public int CardHorzInterval { get; set; } = 2;
        public int CardVertInterval { get; set; } = 2;

        public event CardClickEventHandler CardClick;
        public event LayoutViewCustomCardLayoutEventHandler CustomCardLayout;
        public event LayoutViewCustomDrawCardBackgroundEventHandler CustomDrawCardBackground;

        internal LayoutViewPresenter Cards => Presenter as LayoutViewPresenter;

        internal override GridColumnCollection CreateColumnCollection() => new LayoutViewColumnCollection(this);

        internal override GridColumn CreateColumn() => new LayoutViewColumn();

        internal override Control CreatePresenter() => new LayoutViewPresenter(this);

        public override int FocusedRowHandle
        {
            get => _focusedRowHandle;
            set
            {
                int old = _focusedRowHandle;
                _focusedRowHandle = value;
                if (old != value)
                {
                    RefreshRow(old);
                    RefreshRow(value);
                    RaiseFocusedRowChanged();
                }
            }
        }

        /// <summary>Index of the first card shown.</summary>
        public int VisibleRecordIndex
        {
            get => Cards?.FirstVisibleCard ?? 0;
            set => Cards?.ScrollToCard(value);
        }

        internal void RaiseCardClick(CardClickEventArgs e) => CardClick?.Invoke(this, e);

        internal void RaiseCustomCardLayout(LayoutViewCustomCardLayoutEventArgs e) => CustomCardLayout?.Invoke(this, e);

        internal bool RaiseCustomDrawCardBackground(LayoutViewCustomDrawCardBackgroundEventArgs e)
        {
            CustomDrawCardBackground?.Invoke(this, e);
            return e.Handled;
        }

        internal override void OnListChanged(bool reset)
        {
            if (_focusedRowHandle >= RowCount)
                _focusedRowHandle = RowCount - 1;
            Cards?.UpdateLayoutSize();
        }

        internal override void OnColumnChanged(GridColumn column, bool structure)
        {
            Cards?.Invalidate();
        }

        public override void RefreshRow(int rowHandle)
        {
            Cards?.InvalidateCard(rowHandle);
        }

        public override void LayoutChanged()
        {
            Cards?.UpdateLayoutSize();
            base.LayoutChanged();
        }

        /// <summary>What lies at a point given in grid coordinates.</summary>
        public LayoutViewHitInfo CalcHitInfo(Point point)
        {
            return Cards?.CalcHitInfo(point) ?? new LayoutViewHitInfo();
        }

        public LayoutViewHitInfo CalcHitInfo(int x, int y) => CalcHitInfo(new Point(x, y));
    }

    /// <summary>The drawn card list of a LayoutView.</summary>
    internal class LayoutViewPresenter : ScrollableControl
    {
        private const int CardGap = 4;
        private readonly LayoutView _view;
        private Point _mouseDownLocation;

        public LayoutViewPresenter(LayoutView view)
        {
            _view = view;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw |
                     ControlStyles.UserPaint | ControlStyles.Selectable, true);
            AutoScroll = true;
            BackColor = SystemColors.ControlLight;
        }

        private IEnumerable<LayoutViewField> Fields =>
            _view.TemplateCard?.Items.OfType<LayoutViewField>().Where(o => !o.IsHidden) ?? Enumerable.Empty<LayoutViewField>();

        private int TemplateWidth => Fields.Select(o => o.Location.X + o.Size.Width).DefaultIfEmpty(0).Max();

        private int CardHeight
        {
            get
            {
                int height = Fields.Select(o => o.Location.Y + o.Size.Height).DefaultIfEmpty(0).Max();
                return Math.Max(Math.Max(height, _view.CardMinSize.Height), 20);
            }
        }

        private int CardWidth
        {
            get
            {
                int width = Math.Max(TemplateWidth, _view.CardMinSize.Width);
                if (_view.OptionsMultiRecordMode.StretchCardToViewWidth)
                    width = Math.Max(width, ClientSize.Width - 2 * CardGap);
                return Math.Max(width, 20);
            }
        }

        /// <summary>Bounds of a card in content coordinates (not scrolled).</summary>
        private Rectangle CardBounds(int rowHandle) =>
            new Rectangle(CardGap, CardGap + rowHandle * (CardHeight + CardGap), CardWidth, CardHeight);

        public int FirstVisibleCard => Math.Max(0, -AutoScrollPosition.Y / (CardHeight + CardGap));

        public void ScrollToCard(int index)
        {
            if (index < 0)
                return;
            AutoScrollPosition = new Point(0, index * (CardHeight + CardGap));
            Invalidate();
        }

        public void UpdateLayoutSize()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new Action(UpdateLayoutSize));
                return;
            }

            AutoScrollMinSize = new Size(_view.OptionsMultiRecordMode.StretchCardToViewWidth ? 0 : CardWidth + 2 * CardGap,
                _view.RowCount * (CardHeight + CardGap) + CardGap);
            Invalidate();
        }

        public void InvalidateCard(int rowHandle)
        {
            if (rowHandle < 0 || rowHandle >= _view.RowCount || IsDisposed)
                return;
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => InvalidateCard(rowHandle)));
                return;
            }

            Rectangle bounds = CardBounds(rowHandle);
            bounds.Offset(AutoScrollPosition);
            Invalidate(Rectangle.Inflate(bounds, 2, 2));
        }

        /// <summary>Place of a field on a card: text fields take the extra width of a stretched card,
        /// fields right of them move right by it.</summary>
        private Rectangle FieldBounds(LayoutViewField field, Rectangle card)
        {
            int extra = Math.Max(0, card.Width - TemplateWidth);
            int textRight = Fields.Where(o => !IsImageField(o)).Select(o => o.Location.X + o.Size.Width).DefaultIfEmpty(0).Max();
            var bounds = new Rectangle(card.X + field.Location.X, card.Y + field.Location.Y, field.Size.Width, field.Size.Height);
            if (!IsImageField(field))
                bounds.Width += extra;
            else if (field.Location.X >= textRight && textRight > 0)
                bounds.X += extra;
            return bounds;
        }

        private LayoutViewColumn ColumnOf(LayoutViewField field) =>
            _view.Columns.OfType<LayoutViewColumn>().FirstOrDefault(o => o.LayoutViewField == field);

        private bool IsImageField(LayoutViewField field)
        {
            LayoutViewColumn column = ColumnOf(field);
            return column != null && (column.ColumnEdit is RepositoryItemPictureEdit || column.IsUnbound);
        }

        private HashSet<string> HiddenFields(int rowHandle)
        {
            var args = new LayoutViewCustomCardLayoutEventArgs(rowHandle);
            _view.RaiseCustomCardLayout(args);
            return args.CardDifferences.HiddenItems;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            int count = _view.RowCount;
            if (count == 0)
                return;
            using var cache = new GraphicsCache(e.Graphics);
            int step = CardHeight + CardGap;
            int first = Math.Max(0, (-AutoScrollPosition.Y) / step);
            for (int row = first; row < count; row++)
            {
                Rectangle card = CardBounds(row);
                card.Offset(AutoScrollPosition);
                if (card.Top > ClientSize.Height)
                    break;
                DrawCard(e.Graphics, cache, row, card);
            }
        }

        private void DrawCard(Graphics graphics, GraphicsCache cache, int row, Rectangle card)
        {
            bool focused = row == _view.FocusedRowHandle;
            void DefaultDraw()
            {
                graphics.FillRectangle(SystemBrushes.Window, card);
                Color border = focused && _view.Appearance.FocusedCardCaption.Options.UseBackColor
                    ? _view.Appearance.FocusedCardCaption.BackColor
                    : focused ? SystemColors.Highlight : SystemColors.ControlDark;
                using (var pen = new Pen(border, focused ? 2 : 1))
                    graphics.DrawRectangle(pen, card.X, card.Y, card.Width - 1, card.Height - 1);
            }

            var args = new LayoutViewCustomDrawCardBackgroundEventArgs(cache, card, row, focused, DefaultDraw);
            if (!_view.RaiseCustomDrawCardBackground(args))
                DefaultDraw();

            HashSet<string> hidden = HiddenFields(row);
            foreach (LayoutViewField field in Fields)
            {
                if (!field.Visible || (field.Name != null && hidden.Contains(field.Name)))
                    continue;
                LayoutViewColumn column = ColumnOf(field);
                if (column == null)
                    continue;
                DrawField(graphics, row, field, column, FieldBounds(field, card));
            }
        }

        private void DrawField(Graphics graphics, int row, LayoutViewField field, LayoutViewColumn column, Rectangle bounds)
        {
            XtraLayout.Utils.Padding padding = field.Padding;
            var inner = new Rectangle(bounds.X + padding.Left, bounds.Y + padding.Top,
                Math.Max(1, bounds.Width - padding.Width), Math.Max(1, bounds.Height - padding.Height));
            if (field.TextVisible && column.OptionsColumn.ShowCaption && field.TextSize.Width > 0)
            {
                var textBounds = new Rectangle(inner.X, inner.Y, field.TextSize.Width + 4, inner.Height);
                TextRenderer.DrawText(graphics, column.GetTextCaption() + ":", Font, textBounds, SystemColors.GrayText,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis);
                int distance = (_view.TemplateCard?.OptionsItemText.TextToControlDistance ?? 5) + field.TextSize.Width;
                inner = new Rectangle(inner.X + distance, inner.Y, Math.Max(1, inner.Width - distance), inner.Height);
            }

            object value = _view.GetRowCellValue(row, column);
            if (value is Image image)
            {
                float scale = Math.Min((float)inner.Width / Math.Max(1, image.Width), (float)inner.Height / Math.Max(1, image.Height));
                scale = Math.Min(scale, 1f);
                int width = (int)(image.Width * scale);
                int height = (int)(image.Height * scale);
                graphics.DrawImage(image, new Rectangle(inner.X + (inner.Width - width) / 2, inner.Y + (inner.Height - height) / 2, width, height));
                return;
            }

            if (value == null)
                return;

            TextRenderer.DrawText(graphics, column.DisplayFormat.Format(value), Font, inner, ForeColor,
                TextFormatFlags.VerticalCenter | TextFormatFlags.Left | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }

        public LayoutViewHitInfo CalcHitInfo(Point point)
        {
            var info = new LayoutViewHitInfo { HitPoint = point };
            var content = new Point(point.X - AutoScrollPosition.X, point.Y - AutoScrollPosition.Y);
            int step = CardHeight + CardGap;
            int row = (content.Y - CardGap) / step;
            if (content.Y < CardGap || row < 0 || row >= _view.RowCount)
                return info;
            Rectangle card = CardBounds(row);
            if (!card.Contains(content))
                return info;
            info.RowHandle = row;
            info.InCard = true;
            HashSet<string> hidden = HiddenFields(row);
            foreach (LayoutViewField field in Fields)
            {
                if (!field.Visible || (field.Name != null && hidden.Contains(field.Name)))
                    continue;
                if (FieldBounds(field, card).Contains(content))
                {
                    info.Column = ColumnOf(field);
                    info.LayoutItem = field;
                    info.InField = info.Column != null;
                    break;
                }
            }

            return info;
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            _mouseDownLocation = e.Location;
            base.OnMouseDown(e);
            LayoutViewHitInfo hit = CalcHitInfo(e.Location);
            if (hit.InCard)
                _view.FocusedRowHandle = hit.RowHandle;
            _view.GridControl?.RaiseMouseDown(e);
            _view.RaiseMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            _view.GridControl?.RaiseMouseUp(e);
            _view.RaiseMouseUp(e);
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            _view.GridControl?.RaiseMouseMove(e);
            _view.RaiseMouseMove(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            _view.GridControl?.RaiseMouseWheel(e);
            _view.RaiseMouseWheel(e);
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
            LayoutViewHitInfo hit = CalcHitInfo(_mouseDownLocation);
            _view.GridControl?.RaiseClick(e);
            _view.RaiseClick(e);
            if (hit.InCard)
                _view.RaiseCardClick(new CardClickEventArgs(hit.RowHandle, _mouseDownLocation));
        }

        protected override void OnDoubleClick(EventArgs e)
        {
            base.OnDoubleClick(e);
            _view.GridControl?.RaiseDoubleClick(e);
            _view.RaiseDoubleClick(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            UpdateLayoutSize();
        }
    }
}

namespace DevExpress.XtraGrid.Views.Layout.Events
{
    public delegate void CardClickEventHandler(object sender, CardClickEventArgs e);

    public class CardClickEventArgs : EventArgs
    {
        public CardClickEventArgs(int rowHandle, Point location)
        {
            RowHandle = rowHandle;
            Location = location;
        }

        public int RowHandle { get; }

        /// <summary>The clicked point in grid coordinates.</summary>
        public Point Location { get; }
    }

    /// <summary>How one card differs from the template card.</summary>
    public class LayoutViewCardDifferences
    {
        internal HashSet<string> HiddenItems { get; } = new HashSet<string>();

        public void AddItemDifference(string itemName, LayoutItemDifferenceType differenceType, object value)
        {
            // Only Visibility differences take effect in this stub, and ItemSize and GroupExpanded
            // differences are dropped, while DevExpress applies all three kinds to the single
            // card.
            if (differenceType != LayoutItemDifferenceType.Visibility || itemName == null)
                return;
            if (value is bool visible && !visible)
                HiddenItems.Add(itemName);
            else
                HiddenItems.Remove(itemName);
        }
    }

    public delegate void LayoutViewCustomCardLayoutEventHandler(object sender, LayoutViewCustomCardLayoutEventArgs e);

    public class LayoutViewCustomCardLayoutEventArgs : EventArgs
    {
        public LayoutViewCustomCardLayoutEventArgs(int rowHandle)
        {
            RowHandle = rowHandle;
            CardDifferences = new LayoutViewCardDifferences();
        }

        public int RowHandle { get; }
        public LayoutViewCardDifferences CardDifferences { get; }
    }

    public delegate void LayoutViewCustomDrawCardBackgroundEventHandler(object sender, LayoutViewCustomDrawCardBackgroundEventArgs e);

    /// <summary>Drawing of a card's background; DefaultDraw draws the normal background.</summary>
    public class LayoutViewCustomDrawCardBackgroundEventArgs : EventArgs
    {
        private readonly Action _defaultDraw;

        public LayoutViewCustomDrawCardBackgroundEventArgs(GraphicsCache cache, Rectangle bounds, int rowHandle, bool isFocused, Action defaultDraw)
        {
            Cache = cache;
            Bounds = bounds;
            RowHandle = rowHandle;
            IsFocused = isFocused;
            _defaultDraw = defaultDraw;
        }

        public GraphicsCache Cache { get; }
        public Graphics Graphics => Cache.Graphics;
        public Rectangle Bounds { get; }
        public int RowHandle { get; }
        public bool IsFocused { get; }
        public bool Handled { get; set; }

        /// <summary>Draws the normal background; the card then needs no further background drawing.</summary>
        public void DefaultDraw()
        {
            _defaultDraw?.Invoke();
            Handled = true;
        }
    }
}

namespace DevExpress.XtraGrid.Views.Layout.ViewInfo
{
    /// <summary>What lies at a point of a card view.</summary>
    public class LayoutViewHitInfo
    {
        public Point HitPoint { get; internal set; }
        public int RowHandle { get; set; } = GridControl.InvalidRowHandle;
        public LayoutViewColumn Column { get; internal set; }
        public BaseLayoutItem LayoutItem { get; internal set; }
        public bool InCard { get; internal set; }
        public bool InField { get; internal set; }
        /// <summary>
        /// The stub keeps no separate value area, so a point on a field's caption also counts as
        /// being in the value, unlike DevExpress, where InFieldValue is true only over the value
        /// part of the field.
        /// </summary>
        public bool InFieldValue => InField;
    }
}
