// Stand-in for the DevExpress.XtraEditors editors (DevExpress WinForms, not served by any package
// registry). Each derives from the matching Windows Forms control and maps its "Properties"
// (repository item) onto it: TextEdit/ButtonEdit/MemoEdit -> TextBox, SpinEdit -> NumericUpDown,
// CheckEdit/ToggleSwitch -> CheckBox, ComboBoxEdit/LookUpEdit -> ComboBox, PictureEdit -> PictureBox,
// ProgressBarControl/MarqueeProgressBarControl -> ProgressBar, TrackBarControl/ZoomTrackBarControl ->
// TrackBar. EditValue is the editor's value; EditValueChanged is raised when it changes.
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors
{
    public class TextEdit : TextBox
    {
        private readonly RepositoryItemTextEdit properties;
        private bool focused;

        public TextEdit()
        {
            properties = CreateProperties();
            properties.Changed += (s, e) => ApplyProperties();
            ParentChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        internal virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();

        public RepositoryItemTextEdit Properties => properties;

        public virtual object EditValue
        {
            // The getter gives the text, so a value set as a number reads back as a string in this
            // stub, while the DevExpress EditValue keeps the object that was set.
            get => Text;
            set => Text = value == null ? string.Empty : Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        public event EventHandler EditValueChanged;

        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            properties.RaiseEditValueChanged(this);
        }

        /// <summary>A numeric mask takes digits, the minus sign and, when it has decimals, the decimal separator.</summary>
        protected override void OnKeyPress(KeyPressEventArgs e)
        {
            base.OnKeyPress(e);
            if (properties.Mask.MaskType == Mask.MaskType.Numeric && !char.IsControl(e.KeyChar) && !char.IsDigit(e.KeyChar) && e.KeyChar != '-'
                && !(properties.Mask.GetDecimalPlaces() != 0 && CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator.IndexOf(e.KeyChar) >= 0))
                e.Handled = true;
        }

        protected override void OnGotFocus(EventArgs e)
        {
            focused = true;
            ApplyProperties();
            base.OnGotFocus(e);
        }

        protected override void OnLostFocus(EventArgs e)
        {
            focused = false;
            ApplyProperties();
            base.OnLostFocus(e);
        }

        internal virtual void ApplyProperties()
        {
            var state = !Enabled ? properties.AppearanceDisabled : properties.ReadOnly ? properties.AppearanceReadOnly
                : focused ? properties.AppearanceFocused : properties.Appearance;
            properties.Appearance.ApplyTo(this, state == properties.Appearance ? null : state);
            MaxLength = properties.MaxLength > 0 ? properties.MaxLength : 32767;
            ReadOnly = properties.ReadOnly || properties.TextEditStyle != TextEditStyles.Standard;
            BorderStyle = properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
            if (properties.Appearance.Options.UseTextOptions)
                TextAlign = properties.Appearance.TextOptions.HAlignment == HorzAlignment.Center ? HorizontalAlignment.Center
                    : properties.Appearance.TextOptions.HAlignment == HorzAlignment.Far ? HorizontalAlignment.Right : HorizontalAlignment.Left;
        }
    }

    public class ButtonEdit : TextEdit
    {
        private readonly FlowLayoutPanel buttonPanel;

        public ButtonEdit()
        {
            buttonPanel = new FlowLayoutPanel { Dock = DockStyle.Right, AutoSize = true, AutoSizeMode = AutoSizeMode.GrowAndShrink, WrapContents = false, Margin = Padding.Empty, Padding = Padding.Empty };
            Controls.Add(buttonPanel);
            ApplyProperties();
        }

        internal override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEdit();

        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick
        {
            add => Properties.ButtonClick += value;
            remove => Properties.ButtonClick -= value;
        }

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            if (buttonPanel == null)
                return;
            buttonPanel.Controls.Clear();
            foreach (EditorButton button in Properties.Buttons)
            {
                if (!button.Visible)
                    continue;
                EditorButton pressed = button;
                var control = new Button
                {
                    Text = button.ImageOptions.Image == null ? ButtonText(button) : string.Empty,
                    Image = button.ImageOptions.Image,
                    Enabled = button.Enabled,
                    Width = button.Width > 0 ? button.Width : 22,
                    Height = Math.Max(16, ClientSize.Height),
                    Margin = Padding.Empty,
                    TabStop = false
                };
                control.Click += (s, e) => Properties.RaiseButtonClick(this, pressed);
                buttonPanel.Controls.Add(control);
            }
        }

        internal static string ButtonText(EditorButton button)
        {
            if (!string.IsNullOrEmpty(button.Caption))
                return button.Caption;
            switch (button.Kind)
            {
                case ButtonPredefines.Combo: return "▾";
                case ButtonPredefines.Up: return "▴";
                case ButtonPredefines.Down: return "▾";
                case ButtonPredefines.Ellipsis: return "…";
                default: return string.Empty;
            }
        }
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit()
        {
            Multiline = true;
            ApplyProperties();
        }

        internal override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit();

        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;

        internal override void ApplyProperties()
        {
            base.ApplyProperties();
            ScrollBars = Properties.ScrollBars;
            TabStop = Properties.AllowFocused && TabStop;
        }
    }

    public class SpinEdit : NumericUpDown
    {
        private bool applying, typing, formatting;

        public SpinEdit()
        {
            Properties = new RepositoryItemSpinEdit();
            Properties.Changed += (s, e) => ApplyProperties();
            ParentChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        public RepositoryItemSpinEdit Properties { get; }

        public object EditValue
        {
            get => Value;
            set => Value = value == null ? 0m : Clamp(Convert.ToDecimal(value, CultureInfo.CurrentCulture));
        }

        public event EventHandler EditValueChanged;

        private decimal Clamp(decimal value) => Math.Max(Minimum, Math.Min(Maximum, value));

        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (applying)
                return;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        // A number typed into the box is the value at once, as the editor's value follows what is
        // typed (NumericUpDown took it only when the box was left, and under Mono not at all when
        // one keystroke replaced the shown value); the typed text stays as it is typed.
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            if (!formatting && !typing && decimal.TryParse(Text, NumberStyles.Number, CultureInfo.CurrentCulture, out decimal typed) && typed == Clamp(typed))
            {
                typing = true;
                try { Value = typed; }
                finally { typing = false; }
            }
        }

        protected override void UpdateEditText()
        {
            if (typing)
                return;
            formatting = true;
            try { base.UpdateEditText(); }
            finally { formatting = false; }
        }

        private void ApplyProperties()
        {
            applying = true;
            try
            {
                decimal value = Value;
                bool unlimited = Properties.MinValue == 0 && Properties.MaxValue == 0;
                // In DevExpress both limits at 0 mean no limit; this stub uses ±1,000,000,000
                // instead, so a larger value is clamped (EditValue = 2,000,000,000 reads back
                // 1,000,000,000).
                Minimum = unlimited ? -1000000000m : Properties.MinValue;
                Maximum = unlimited ? 1000000000m : Math.Max(Properties.MinValue, Properties.MaxValue);
                Increment = Properties.Increment;
                int places = Properties.Mask.GetDecimalPlaces();
                DecimalPlaces = !Properties.IsFloatValue ? 0 : places >= 0 ? Math.Min(places, 10) : 2;
                ReadOnly = Properties.ReadOnly || Properties.TextEditStyle != TextEditStyles.Standard;
                InterceptArrowKeys = !Properties.ReadOnly;
                // The spinner shows unless the spin style is None or the spin button is hidden.
                bool spinner = Properties.SpinStyle != SpinStyles.None && (Properties.Buttons.Count == 0 || Properties.Buttons[0].Visible);
                foreach (Control child in Controls)
                    if (!(child is TextBox))
                        child.Visible = spinner;
                Properties.Appearance.ApplyTo(this);
                BorderStyle = Properties.BorderStyle == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.Fixed3D;
                if (Value != Clamp(value))
                    Value = Clamp(value);
            }
            finally
            {
                applying = false;
            }
        }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties = new RepositoryItemCheckEdit();
            Properties.Changed += (s, e) => ApplyProperties();
            ParentChanged += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        public RepositoryItemCheckEdit Properties { get; }

        public override string Text
        {
            get => Properties?.Caption ?? base.Text;
            set
            {
                if (Properties != null)
                    Properties.Caption = value;
                else
                    base.Text = value;
            }
        }

        public object EditValue
        {
            get => Checked;
            set => Checked = value is bool b ? b : value != null && value != DBNull.Value && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public event EventHandler EditValueChanged;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        private void ApplyProperties()
        {
            base.Text = Properties.Caption;
            AutoCheck = !Properties.ReadOnly;
            Properties.Appearance.ApplyTo(this);
        }
    }

    public class ToggleSwitch : CheckBox
    {
        public ToggleSwitch()
        {
            Properties = new RepositoryItemToggleSwitch();
            Properties.Changed += (s, e) => ApplyProperties();
            LookAndFeel = new UserLookAndFeel(this);
            // Drawn as a push-style check box whose caption switches between OnText and OffText,
            // unlike the DevExpress ToggleSwitch, which paints a sliding switch.
            Appearance = System.Windows.Forms.Appearance.Button;
            TextAlign = ContentAlignment.MiddleCenter;
            ApplyProperties();
        }

        public RepositoryItemToggleSwitch Properties { get; }

        public UserLookAndFeel LookAndFeel { get; }

        public IDXMenuManager MenuManager { get; set; }

        public bool IsOn
        {
            get => Checked;
            set => Checked = value;
        }

        public object EditValue
        {
            get => Checked;
            set => Checked = value is bool b ? b : value != null && value != DBNull.Value && Convert.ToBoolean(value, CultureInfo.InvariantCulture);
        }

        public event EventHandler Toggled;

        protected override void OnCheckedChanged(EventArgs e)
        {
            base.OnCheckedChanged(e);
            ApplyProperties();
            Toggled?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        private void ApplyProperties()
        {
            base.Text = Checked ? Properties.OnText : Properties.OffText;
            AutoCheck = !Properties.ReadOnly;
        }
    }

    public class ComboBoxEdit : ComboBox
    {
        private bool applying;

        public ComboBoxEdit()
        {
            Properties = new RepositoryItemComboBox();
            Properties.Changed += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        public RepositoryItemComboBox Properties { get; }

        public object EditValue
        {
            get => SelectedItem ?? (string.IsNullOrEmpty(Text) ? null : Text);
            set
            {
                int index = value == null ? -1 : Items.IndexOf(value);
                if (index >= 0 || DropDownStyle == ComboBoxStyle.DropDownList)
                    SelectedIndex = index;
                else
                    Text = Convert.ToString(value, CultureInfo.CurrentCulture);
            }
        }

        public event EventHandler EditValueChanged;

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (applying)
                return;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        private void ApplyProperties()
        {
            applying = true;
            try
            {
                object selected = SelectedItem;
                BeginUpdate();
                Items.Clear();
                foreach (var item in Properties.Items)
                    Items.Add(item);
                EndUpdate();
                DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
                if (selected != null && Items.Contains(selected))
                    SelectedItem = selected;
                Properties.Appearance.ApplyTo(this);
            }
            finally
            {
                applying = false;
            }
        }
    }

    public class LookUpEdit : ComboBox
    {
        private object editValue;
        private bool applying;

        public LookUpEdit()
        {
            Properties = new RepositoryItemLookUpEdit();
            Properties.Changed += (s, e) => ApplyProperties();
            DropDownStyle = ComboBoxStyle.DropDownList;
            ApplyProperties();
        }

        public RepositoryItemLookUpEdit Properties { get; }

        /// <summary>The ValueMember of the selected row (or the value last set when no row has it).</summary>
        public object EditValue
        {
            get => editValue;
            set
            {
                if (Equals(editValue, value))
                    return;
                editValue = value;
                SelectRowOf(value);
                OnEditValueChanged();
            }
        }

        public int ItemIndex
        {
            get => SelectedIndex;
            set => SelectedIndex = value;
        }

        public event EventHandler EditValueChanged;

        private void OnEditValueChanged()
        {
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        private void SelectRowOf(object value)
        {
            applying = true;
            try
            {
                int index = -1;
                IList rows = Properties.GetRows();
                for (int i = 0; i < rows.Count; i++)
                    if (Equals(Properties.GetMember(rows[i], Properties.ValueMember), value))
                    {
                        index = i;
                        break;
                    }
                SelectedIndex = index < Items.Count ? index : -1;
            }
            finally
            {
                applying = false;
            }
        }

        protected override void OnSelectedIndexChanged(EventArgs e)
        {
            base.OnSelectedIndexChanged(e);
            if (applying || SelectedIndex < 0)
                return;
            IList rows = Properties.GetRows();
            object value = SelectedIndex < rows.Count ? Properties.GetMember(rows[SelectedIndex], Properties.ValueMember) : null;
            if (!Equals(editValue, value))
            {
                editValue = value;
                OnEditValueChanged();
            }
        }

        private void ApplyProperties()
        {
            applying = true;
            try
            {
                BeginUpdate();
                Items.Clear();
                foreach (var row in Properties.GetRows())
                    Items.Add(Properties.GetMember(row, Properties.DisplayMember)?.ToString() ?? string.Empty);
                EndUpdate();
            }
            finally
            {
                applying = false;
            }
            SelectRowOf(editValue);
            Properties.Appearance.ApplyTo(this);
        }
    }

    public class PictureEdit : PictureBox
    {
        private object editValue;

        public PictureEdit()
        {
            Properties = new RepositoryItemPictureEdit();
            Properties.Changed += (s, e) => ApplyProperties();
            ApplyProperties();
        }

        public RepositoryItemPictureEdit Properties { get; }

        /// <summary>The picture: an Image or the bytes of one.</summary>
        public object EditValue
        {
            get => editValue;
            set
            {
                editValue = value;
                if (value is Image image)
                    Image = image;
                else if (value is byte[] bytes && bytes.Length > 0)
                    Image = Image.FromStream(new MemoryStream(bytes));
                else
                    Image = null;
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler EditValueChanged;

        private void ApplyProperties()
        {
            switch (Properties.SizeMode)
            {
                case PictureSizeMode.Stretch:
                case PictureSizeMode.StretchHorizontal:
                case PictureSizeMode.StretchVertical:
                    SizeMode = PictureBoxSizeMode.StretchImage;
                    break;
                case PictureSizeMode.Zoom:
                    SizeMode = PictureBoxSizeMode.Zoom;
                    break;
                case PictureSizeMode.Squeeze:
                    // Shrinks large pictures to fit, shows small ones at their size.
                    SizeMode = Image != null && (Image.Width > Width || Image.Height > Height) ? PictureBoxSizeMode.Zoom : PictureBoxSizeMode.CenterImage;
                    break;
                default:
                    SizeMode = PictureBoxSizeMode.Normal;
                    break;
            }
            BorderStyle = Properties.BorderStyle == BorderStyles.NoBorder || Properties.BorderStyle == BorderStyles.Default
                ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            if (!Properties.Appearance.BackColor.IsEmpty)
                AppearanceObject.SetBackColor(this, Properties.Appearance.BackColor);
        }
    }

    public class ProgressBarControl : ProgressBar
    {
        public ProgressBarControl()
        {
            Properties = new RepositoryItemProgressBar();
            Properties.Changed += (s, e) =>
            {
                Minimum = Properties.Minimum;
                Maximum = Math.Max(Properties.Minimum, Properties.Maximum);
            };
            Step = 1;
        }

        public RepositoryItemProgressBar Properties { get; }

        public object EditValue
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, value == null ? Minimum : Convert.ToInt32(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>Moves the position by the given amount (clamped to the range).</summary>
        public new void Increment(int value)
        {
            Value = Math.Max(Minimum, Math.Min(Maximum, Value + value));
        }

        /// <summary>Back to the minimum.</summary>
        public void Reset()
        {
            Value = Minimum;
        }
    }

    public class MarqueeProgressBarControl : ProgressBar
    {
        public MarqueeProgressBarControl()
        {
            Properties = new RepositoryItemMarqueeProgressBar();
            Properties.Changed += (s, e) => MarqueeAnimationSpeed = Properties.MarqueeAnimationSpeed;
            Style = ProgressBarStyle.Marquee;
            MarqueeAnimationSpeed = Properties.MarqueeAnimationSpeed;
        }

        public RepositoryItemMarqueeProgressBar Properties { get; }

        /// <summary>The text shown with the bar (kept; the Windows Forms bar shows no text).</summary>
        public object EditValue { get; set; }
    }

    public class TrackBarControl : TrackBar
    {
        private bool applying;

        public TrackBarControl()
        {
            Properties = CreateRepositoryItem();
            Properties.Changed += (s, e) => ApplyProperties();
            LookAndFeel = new UserLookAndFeel(this);
            ApplyProperties();
            // Mono's TrackBar raises ValueChanged without calling OnValueChanged, so the event is handled.
            ValueChanged += TrackBarControl_ValueChanged;
        }

        /// <summary>The repository item registered for EditorTypeName (EditorRegistrationInfo), else a plain one.</summary>
        private RepositoryItemTrackBar CreateRepositoryItem()
        {
            Type type = EditorRegistrationInfo.Default.Editors[EditorTypeName]?.PropertiesType;
            if (type != null && typeof(RepositoryItemTrackBar).IsAssignableFrom(type))
                return (RepositoryItemTrackBar)Activator.CreateInstance(type);
            return CreateDefaultProperties();
        }

        internal virtual RepositoryItemTrackBar CreateDefaultProperties() => new RepositoryItemTrackBar();

        public virtual string EditorTypeName => "TrackBarControl";

        public RepositoryItemTrackBar Properties { get; }

        public UserLookAndFeel LookAndFeel { get; }

        public IDXMenuManager MenuManager { get; set; }

        public object EditValue
        {
            get => Value;
            set => Value = Math.Max(Minimum, Math.Min(Maximum, value == null ? Minimum : Convert.ToInt32(value, CultureInfo.InvariantCulture)));
        }

        /// <summary>The position; a value outside the range is clamped to it (the Windows Forms track bar throws).</summary>
        public new int Value
        {
            get => base.Value;
            set => base.Value = Math.Max(Minimum, Math.Min(Maximum, value));
        }

        public event EventHandler EditValueChanged;

        private void TrackBarControl_ValueChanged(object sender, EventArgs e)
        {
            if (Properties.ShowValueToolTip)
                ToolTipController.SetControlToolTip(this, Value.ToString(CultureInfo.CurrentCulture));
            if (applying)
                return;
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            Properties.RaiseEditValueChanged(this);
        }

        private void ApplyProperties()
        {
            applying = true;
            try
            {
                SetRange(Properties.Minimum, Math.Max(Properties.Minimum, Properties.Maximum));
                LargeChange = Math.Max(0, Properties.LargeChange);
                SmallChange = Math.Max(0, Properties.SmallChange);
                // Tick spacing is always a tenth of the range here, at least 1 (0 to 100 gives 10,
                // 0 to 5 gives 1), and no tick frequency of the repository item is read, unlike
                // DevExpress, which follows RepositoryItemTrackBar.TickFrequency.
                TickFrequency = Math.Max(1, (Maximum - Minimum) / 10);
                AutoSize = Properties.AutoSize;
            }
            finally
            {
                applying = false;
            }
        }
    }

    public class ZoomTrackBarControl : TrackBarControl
    {
        public ZoomTrackBarControl()
        {
            TickStyle = TickStyle.None;
        }

        internal override RepositoryItemTrackBar CreateDefaultProperties() => new RepositoryItemZoomTrackBar();

        public override string EditorTypeName => "ZoomTrackBarControl";

        public new RepositoryItemZoomTrackBar Properties => (RepositoryItemZoomTrackBar)base.Properties;
    }

    public class HScrollBar : System.Windows.Forms.HScrollBar
    {
    }

    public class VScrollBar : System.Windows.Forms.VScrollBar
    {
    }
}
