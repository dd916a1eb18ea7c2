// Stand-in for DevExpress.XtraEditors.Repository (DevExpress WinForms, not served by any package
// registry). A repository item holds an editor's settings ("Properties"); the stand-in controls read
// them and map them onto their Windows Forms base (Changed tells the owner to re-apply them). Grids
// use the same items for their cells.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Mask;

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private int updateCount;
        private bool changedWhileLocked;
        private bool autoHeight = true, readOnly;
        private BorderStyles borderStyle;
        private Padding padding;

        public RepositoryItem()
        {
            Appearance = NewAppearance();
            AppearanceFocused = NewAppearance();
            AppearanceReadOnly = NewAppearance();
            AppearanceDisabled = NewAppearance();
        }

        protected AppearanceObject NewAppearance()
        {
            var appearance = new AppearanceObject();
            appearance.Changed += (s, e) => OnPropertiesChanged();
            return appearance;
        }

        /// <summary>Raised when a setting changes (after EndUpdate when inside BeginUpdate/EndUpdate).</summary>
        internal event EventHandler Changed;

        public string Name { get; set; }

        public virtual string EditorTypeName => GetType().Name.Replace("RepositoryItem", string.Empty);

        public AppearanceObject Appearance { get; }

        public AppearanceObject AppearanceFocused { get; }

        public AppearanceObject AppearanceReadOnly { get; }

        public AppearanceObject AppearanceDisabled { get; }

        public bool AutoHeight { get => autoHeight; set { autoHeight = value; OnPropertiesChanged(); } }

        public bool ReadOnly { get => readOnly; set { readOnly = value; OnPropertiesChanged(); } }

        public BorderStyles BorderStyle { get => borderStyle; set { borderStyle = value; OnPropertiesChanged(); } }

        public Padding Padding { get => padding; set { padding = value; OnPropertiesChanged(); } }

        public event EventHandler EditValueChanged;

        public event EventHandler Click;

        /// <summary>Raised by the editor (or grid cell) that uses this item.</summary>
        internal void RaiseEditValueChanged(object sender)
        {
            EditValueChanged?.Invoke(sender, EventArgs.Empty);
        }

        internal void RaiseClick(object sender)
        {
            Click?.Invoke(sender, EventArgs.Empty);
        }

        /// <summary>Copies the settings of another item of the same kind.</summary>
        public virtual void Assign(RepositoryItem item)
        {
            if (item == null)
                return;
            // This stub's Assign copies only AutoHeight, ReadOnly, BorderStyle and Padding and
            // leaves the four appearances as they were, whereas DevExpress's Assign also copies
            // the appearance settings of the source item.
            BeginUpdate();
            try
            {
                autoHeight = item.autoHeight;
                readOnly = item.readOnly;
                borderStyle = item.borderStyle;
                padding = item.padding;
                OnPropertiesChanged();
            }
            finally
            {
                EndUpdate();
            }
        }

        public virtual void BeginUpdate()
        {
            updateCount++;
        }

        public virtual void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0 && changedWhileLocked)
            {
                changedWhileLocked = false;
                Changed?.Invoke(this, EventArgs.Empty);
            }
        }

        protected void OnPropertiesChanged()
        {
            if (updateCount > 0)
                changedWhileLocked = true;
            else
                Changed?.Invoke(this, EventArgs.Empty);
        }

        public void BeginInit()
        {
            BeginUpdate();
        }

        public void EndInit()
        {
            EndUpdate();
        }

        /// <summary>The text shown for a value (grid cells use it).</summary>
        internal virtual string GetDisplayText(object value)
        {
            return value?.ToString() ?? string.Empty;
        }
    }

    public class RepositoryItemCollection : CollectionBase
    {
        public RepositoryItem this[int index] => (RepositoryItem)List[index];

        public int Add(RepositoryItem item)
        {
            return List.Contains(item) ? List.IndexOf(item) : List.Add(item);
        }

        public void AddRange(RepositoryItem[] items)
        {
            foreach (var item in items)
                Add(item);
        }
    }

    public class MaskProperties
    {
        private string editMask = string.Empty;
        private MaskType maskType;
        private bool useMaskAsDisplayFormat;

        internal MaskProperties()
        {
        }

        public string EditMask { get => editMask; set { editMask = value ?? string.Empty; Changed?.Invoke(this, EventArgs.Empty); } }

        public MaskType MaskType { get => maskType; set { maskType = value; Changed?.Invoke(this, EventArgs.Empty); } }

        public bool UseMaskAsDisplayFormat { get => useMaskAsDisplayFormat; set { useMaskAsDisplayFormat = value; Changed?.Invoke(this, EventArgs.Empty); } }

        internal event EventHandler Changed;

        /// <summary>Decimal places of a numeric mask ("N2", "f0", "0.00"), or -1 when it names none.</summary>
        internal int GetDecimalPlaces()
        {
            string m = editMask.Trim();
            if (m.Length >= 1 && "NnFf".IndexOf(m[0]) >= 0)
                return m.Length > 1 && int.TryParse(m.Substring(1), out int n) ? n : (m.Length == 1 ? 2 : -1);
            int dot = m.IndexOf('.');
            if (dot >= 0)
                return m.Length - dot - 1;
            return m.Length > 0 ? 0 : -1;
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
        private int maxLength;
        private TextEditStyles textEditStyle;

        public RepositoryItemTextEdit()
        {
            Mask = new MaskProperties();
            Mask.Changed += (s, e) => OnPropertiesChanged();
        }

        public MaskProperties Mask { get; }

        public string EditMask { get => Mask.EditMask; set => Mask.EditMask = value; }

        public int MaxLength { get => maxLength; set { maxLength = value; OnPropertiesChanged(); } }

        public TextEditStyles TextEditStyle { get => textEditStyle; set { textEditStyle = value; OnPropertiesChanged(); } }

        public override void Assign(RepositoryItem item)
        {
            BeginUpdate();
            try
            {
                base.Assign(item);
                if (item is RepositoryItemTextEdit source)
                {
                    maxLength = source.maxLength;
                    textEditStyle = source.textEditStyle;
                    Mask.EditMask = source.Mask.EditMask;
                    Mask.MaskType = source.Mask.MaskType;
                    Mask.UseMaskAsDisplayFormat = source.Mask.UseMaskAsDisplayFormat;
                }
            }
            finally
            {
                EndUpdate();
            }
        }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        /// <summary>
        /// The default here is ScrollBars.None, the enum's zero value, unlike DevExpress, where a
        /// memo edit shows a vertical scroll bar by default.
        /// </summary>
        private ScrollBars scrollBars;

        public bool AllowFocused { get; set; } = true;

        public ScrollBars ScrollBars { get => scrollBars; set { scrollBars = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        /// <summary>
        /// ButtonEdit has no Assign override in this stub, so Assign does not copy the Buttons
        /// collection, unlike DevExpress, whose Assign also copies the buttons of the source item.
        /// </summary>
        public RepositoryItemButtonEdit()
        {
            // A new button edit has one (ellipsis) button.
            Buttons.Add(new EditorButton { IsDefault = true });
        }

        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();

        public event ButtonPressedEventHandler ButtonClick;

        /// <summary>Raised by the editor (or grid cell) when one of the buttons is pressed.</summary>
        internal void RaiseButtonClick(object sender, EditorButton button)
        {
            ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button));
        }
    }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        // MinValue and MaxValue both 0: the value is not limited.
        private decimal minValue, maxValue, increment = 1m;
        private bool isFloatValue = true;
        private SpinStyles spinStyle;

        /// <summary>
        /// SpinEdit has no Assign override here, so Assign does not copy MinValue, MaxValue,
        /// Increment, IsFloatValue or SpinStyle, whereas DevExpress's Assign copies the spin
        /// settings too.
        /// </summary>
        public RepositoryItemSpinEdit()
        {
            Buttons.Clear();
            Buttons.Add(new EditorButton(ButtonPredefines.Combo) { IsDefault = true });
        }

        public decimal MinValue { get => minValue; set { minValue = value; OnPropertiesChanged(); } }

        public decimal MaxValue { get => maxValue; set { maxValue = value; OnPropertiesChanged(); } }

        public decimal Increment { get => increment; set { increment = value; OnPropertiesChanged(); } }

        public bool IsFloatValue { get => isFloatValue; set { isFloatValue = value; OnPropertiesChanged(); } }

        public SpinStyles SpinStyle { get => spinStyle; set { spinStyle = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemPopupContainerEdit : RepositoryItemButtonEdit
    {
    }

    public class ComboBoxItemCollection : CollectionBase
    {
        private int updateCount;

        internal event EventHandler Changed;

        public object this[int index] => List[index];

        public int Add(object item)
        {
            return List.Add(item);
        }

        public void BeginUpdate()
        {
            updateCount++;
        }

        public void EndUpdate()
        {
            if (updateCount > 0 && --updateCount == 0)
                OnChanged();
        }

        private void OnChanged()
        {
            if (updateCount == 0)
                Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void OnInsertComplete(int index, object value) => OnChanged();

        protected override void OnRemoveComplete(int index, object value) => OnChanged();

        protected override void OnClearComplete() => OnChanged();
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        /// <summary>
        /// This stub's Assign does not copy Items from another combo box, unlike DevExpress, whose
        /// Assign also copies the item list.
        /// </summary>
        public RepositoryItemComboBox()
        {
            Buttons.Clear();
            Buttons.Add(new EditorButton(ButtonPredefines.Combo) { IsDefault = true });
            Items.Changed += (s, e) => OnPropertiesChanged();
        }

        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
    }

    public class RepositoryItemLookUpEdit : RepositoryItemButtonEdit
    {
        private object dataSource;
        private string displayMember = string.Empty, valueMember = string.Empty;

        /// <summary>
        /// LookUpEdit has no Assign override here, so DataSource, DisplayMember, ValueMember and
        /// Columns are not copied by Assign, unlike DevExpress.
        /// </summary>
        public RepositoryItemLookUpEdit()
        {
            Buttons.Clear();
            Buttons.Add(new EditorButton(ButtonPredefines.Combo) { IsDefault = true });
            AppearanceDropDown = NewAppearance();
        }

        public AppearanceObject AppearanceDropDown { get; }

        public LookUpColumnInfoCollection Columns { get; } = new LookUpColumnInfoCollection();

        public object DataSource { get => dataSource; set { dataSource = value; OnPropertiesChanged(); } }

        public string DisplayMember { get => displayMember; set { displayMember = value ?? string.Empty; OnPropertiesChanged(); } }

        public string ValueMember { get => valueMember; set { valueMember = value ?? string.Empty; OnPropertiesChanged(); } }

        public bool ShowFooter { get; set; } = true;

        public bool ShowHeader { get; set; } = true;

        /// <summary>The rows of the data source.</summary>
        internal IList GetRows()
        {
            if (dataSource is IList list)
                return list;
            if (dataSource is IListSource source)
                return source.GetList();
            var rows = new ArrayList();
            if (dataSource is IEnumerable items)
                foreach (var item in items)
                    rows.Add(item);
            return rows;
        }

        internal object GetMember(object row, string member)
        {
            if (row == null || string.IsNullOrEmpty(member))
                return row;
            PropertyDescriptor property = TypeDescriptor.GetProperties(row).Find(member, true);
            return property != null ? property.GetValue(row) : null;
        }

        internal override string GetDisplayText(object value)
        {
            foreach (var row in GetRows())
                if (Equals(GetMember(row, ValueMember), value))
                    return GetMember(row, DisplayMember)?.ToString() ?? string.Empty;
            return value?.ToString() ?? string.Empty;
        }
    }

    public class CheckBoxOptions
    {
        public CheckBoxStyle Style { get; set; }

        public Color SvgColorUnchecked { get; set; }

        public Size SvgImageSize { get; set; }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string caption = "Check";

        public string Caption { get => caption; set { caption = value; OnPropertiesChanged(); } }

        public CheckBoxOptions CheckBoxOptions { get; } = new CheckBoxOptions();
    }

    public class RepositoryItemToggleSwitch : RepositoryItem
    {
        private string onText = "On", offText = "Off";

        public string OnText { get => onText; set { onText = value; OnPropertiesChanged(); } }

        public string OffText { get => offText; set { offText = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        private PictureSizeMode sizeMode;

        public PictureSizeMode SizeMode { get => sizeMode; set { sizeMode = value; OnPropertiesChanged(); } }

        public ContentAlignment PictureAlignment { get; set; } = ContentAlignment.MiddleCenter;

        public bool ShowMenu { get; set; } = true;

        public DefaultBoolean ShowEditMenuItem { get; set; }

        public CameraMenuItemVisibility ShowCameraMenuItem { get; set; }
    }

    public class RepositoryItemTrackBar : RepositoryItem
    {
        private int minimum, maximum = 10, largeChange = 5, smallChange = 1;
        private bool autoSize = true;

        public RepositoryItemTrackBar()
        {
            LabelAppearance = NewAppearance();
        }

        public int Minimum { get => minimum; set { minimum = value; OnPropertiesChanged(); } }

        public int Maximum { get => maximum; set { maximum = value; OnPropertiesChanged(); } }

        public int LargeChange { get => largeChange; set { largeChange = value; OnPropertiesChanged(); } }

        public int SmallChange { get => smallChange; set { smallChange = value; OnPropertiesChanged(); } }

        public bool AutoSize { get => autoSize; set { autoSize = value; OnPropertiesChanged(); } }

        public AppearanceObject LabelAppearance { get; }

        public bool ShowValueToolTip { get; set; }

        public override void Assign(RepositoryItem item)
        {
            BeginUpdate();
            try
            {
                base.Assign(item);
                if (item is RepositoryItemTrackBar source)
                {
                    minimum = source.minimum;
                    maximum = source.maximum;
                    largeChange = source.largeChange;
                    smallChange = source.smallChange;
                    autoSize = source.autoSize;
                    ShowValueToolTip = source.ShowValueToolTip;
                }
            }
            finally
            {
                EndUpdate();
            }
        }
    }

    public class RepositoryItemZoomTrackBar : RepositoryItemTrackBar
    {
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        private int minimum, maximum = 100;

        public int Minimum { get => minimum; set { minimum = value; OnPropertiesChanged(); } }

        public int Maximum { get => maximum; set { maximum = value; OnPropertiesChanged(); } }
    }

    public class RepositoryItemMarqueeProgressBar : RepositoryItem
    {
        private int marqueeAnimationSpeed = 100;

        public int MarqueeAnimationSpeed { get => marqueeAnimationSpeed; set { marqueeAnimationSpeed = value; OnPropertiesChanged(); } }
    }
}

namespace DevExpress.XtraEditors.Mask
{
    public enum MaskType
    {
        None,
        DateTime,
        DateTimeAdvancingCaret,
        Numeric,
        RegEx,
        Regular,
        Simple,
        Custom
    }
}
