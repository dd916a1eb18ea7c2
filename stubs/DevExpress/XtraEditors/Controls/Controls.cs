// Stand-in for DevExpress.XtraEditors.Controls (editor buttons, look-up columns, check-list items,
// enumerations and event arguments; DevExpress WinForms, not served by any package registry).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles
    {
        Default,
        NoBorder,
        Simple,
        Flat,
        HotFlat,
        UltraFlat,
        Style3D,
        Office2003
    }

    public enum ButtonPredefines
    {
        Glyph,
        Ellipsis,
        Combo,
        SpinUp,
        SpinDown,
        SpinLeft,
        SpinRight,
        Up,
        Down,
        Left,
        Right,
        OK,
        Plus,
        Minus,
        Delete,
        Close,
        Undo,
        Redo,
        Search,
        Clear,
        Separator
    }

    public enum TextEditStyles
    {
        Standard,
        DisableTextEditor,
        HideTextEditor
    }

    public enum SpinStyles
    {
        Vertical,
        Horizontal,
        None
    }

    public enum PictureSizeMode
    {
        Clip,
        Stretch,
        Zoom,
        StretchHorizontal,
        StretchVertical,
        Squeeze
    }

    public enum PaintStyles
    {
        Default,
        Light
    }

    public enum CameraMenuItemVisibility
    {
        Auto,
        Always,
        Never
    }

    public enum CheckBoxStyle
    {
        Default,
        CheckBox,
        Radio,
        SvgToggle1
    }

    public class EditorButtonImageOptions
    {
        public Image Image { get; set; }
    }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis)
        {
        }

        public EditorButton(ButtonPredefines kind)
        {
            Kind = kind;
        }

        /// <summary>
        /// The shortcut, the four appearance objects, superTip and toolTipAnchor are accepted but
        /// dropped in this stub, while the DevExpress button keeps each of them in its own
        /// properties.
        /// </summary>
        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            EditorButtonImageOptions imageOptions, KeyShortcut shortcut, AppearanceObject appearance, AppearanceObject appearanceHovered,
            AppearanceObject appearancePressed, AppearanceObject appearanceDisabled, string toolTip, object tag, SuperToolTip superTip,
            ToolTipAnchor toolTipAnchor)
        {
            Kind = kind;
            Caption = caption;
            Width = width;
            Enabled = enabled;
            Visible = visible;
            IsLeft = isLeft;
            ImageOptions = imageOptions ?? new EditorButtonImageOptions();
            ToolTip = toolTip;
            Tag = tag;
        }

        public ButtonPredefines Kind { get; set; }

        public string Caption { get; set; } = string.Empty;

        public int Width { get; set; } = -1;

        public bool Enabled { get; set; } = true;

        public bool Visible { get; set; } = true;

        public bool IsLeft { get; set; }

        public EditorButtonImageOptions ImageOptions { get; private set; } = new EditorButtonImageOptions();

        public string ToolTip { get; set; }

        public object Tag { get; set; }

        /// <summary>True for the button a new button edit starts with, until it is changed or others are added.</summary>
        internal bool IsDefault { get; set; }
    }

    public class EditorButtonCollection : CollectionBase
    {
        public EditorButton this[int index] => (EditorButton)List[index];

        public int Add(EditorButton button)
        {
            // Unlike DevExpress, whose Add simply appends after the button a new button edit
            // starts with, this stub first removes that starting button while it is still an
            // untouched Ellipsis with no caption or tag, so adding one button leaves one button,
            // not two.
            RemoveUntouchedDefault();
            return List.Add(button);
        }

        public void AddRange(EditorButton[] buttons)
        {
            RemoveUntouchedDefault();
            foreach (var button in buttons)
                List.Add(button);
        }

        private void RemoveUntouchedDefault()
        {
            if (Count == 1 && this[0].IsDefault && this[0].Kind == ButtonPredefines.Ellipsis && this[0].Tag == null
                && string.IsNullOrEmpty(this[0].Caption))
                List.RemoveAt(0);
            else if (Count > 0)
                this[0].IsDefault = false;
        }
    }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button)
        {
            Button = button;
        }

        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class LookUpColumnInfo
    {
        public LookUpColumnInfo(string fieldName, string caption)
        {
            FieldName = fieldName;
            Caption = caption;
        }

        /// <summary>
        /// allowSort is ignored in this stub, whereas the DevExpress column keeps it as its
        /// AllowSort setting.
        /// </summary>
        public LookUpColumnInfo(string fieldName, string caption, int width, FormatType formatType, string formatString, bool visible,
            HorzAlignment alignment, ColumnSortOrder sortOrder, DefaultBoolean allowSort)
            : this(fieldName, caption)
        {
            Width = width;
            FormatType = formatType;
            FormatString = formatString;
            Visible = visible;
            Alignment = alignment;
            SortOrder = sortOrder;
        }

        public string FieldName { get; set; }

        public string Caption { get; set; }

        public int Width { get; set; }

        public FormatType FormatType { get; set; }

        public string FormatString { get; set; }

        public bool Visible { get; set; } = true;

        public HorzAlignment Alignment { get; set; }

        public ColumnSortOrder SortOrder { get; set; }
    }

    public class LookUpColumnInfoCollection : List<LookUpColumnInfo>
    {
    }

    public class CheckedListBoxItem
    {
        public CheckedListBoxItem(object value, string description, CheckState checkState)
        {
            Value = value;
            Description = description;
            CheckState = checkState;
        }

        public object Value { get; set; }

        public string Description { get; set; }

        public CheckState CheckState { get; set; }

        public override string ToString() => Description ?? Value?.ToString() ?? string.Empty;
    }

    public class RadioGroupItem
    {
        public RadioGroupItem(object value, string description)
        {
            Value = value;
            Description = description;
        }

        public object Value { get; set; }

        public string Description { get; set; }

        public override string ToString() => Description ?? Value?.ToString() ?? string.Empty;
    }

    public class ItemCheckEventArgs : EventArgs
    {
        public ItemCheckEventArgs(int index, CheckState state)
        {
            Index = index;
            State = state;
        }

        public int Index { get; }

        public CheckState State { get; }
    }

    public delegate void ItemCheckEventHandler(object sender, ItemCheckEventArgs e);
}
