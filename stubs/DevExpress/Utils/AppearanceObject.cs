// Stand-in for DevExpress.Utils.AppearanceObject (DevExpress WinForms, not served by any package
// registry). It holds the look of a control or element (font and its deltas, colours, text
// options) and is mapped onto the owning Windows Forms control's Font/BackColor/ForeColor/TextAlign
// whenever it changes.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;

namespace DevExpress.Utils
{
    public class AppearanceOptions
    {
        private readonly AppearanceObject owner;
        private bool useFont, useBackColor, useForeColor, useBorderColor, useTextOptions, useImage;

        internal AppearanceOptions(AppearanceObject owner)
        {
            this.owner = owner;
        }

        public bool UseFont { get => useFont; set { useFont = value; owner.OnChanged(); } }
        public bool UseBackColor { get => useBackColor; set { useBackColor = value; owner.OnChanged(); } }
        public bool UseForeColor { get => useForeColor; set { useForeColor = value; owner.OnChanged(); } }
        public bool UseBorderColor { get => useBorderColor; set { useBorderColor = value; owner.OnChanged(); } }
        public bool UseTextOptions { get => useTextOptions; set { useTextOptions = value; owner.OnChanged(); } }
        public bool UseImage { get => useImage; set { useImage = value; owner.OnChanged(); } }
    }

    public class TextOptions
    {
        private readonly AppearanceObject owner;
        private HorzAlignment hAlignment;
        private VertAlignment vAlignment;
        private WordWrap wordWrap;

        internal TextOptions(AppearanceObject owner)
        {
            this.owner = owner;
        }

        public HorzAlignment HAlignment { get => hAlignment; set { hAlignment = value; owner.OnChanged(); } }
        public VertAlignment VAlignment { get => vAlignment; set { vAlignment = value; owner.OnChanged(); } }
        public WordWrap WordWrap { get => wordWrap; set { wordWrap = value; owner.OnChanged(); } }
    }

    public class AppearanceObject
    {
        private Color backColor, backColor2, foreColor, borderColor;
        private Font font;
        private int fontSizeDelta;
        private FontStyle fontStyleDelta;

        public AppearanceObject()
        {
            Options = new AppearanceOptions(this);
            TextOptions = new TextOptions(this);
        }

        /// <summary>Raised whenever a property changes; the owning control re-applies the look.</summary>
        internal event EventHandler Changed;

        internal void OnChanged()
        {
            Changed?.Invoke(this, EventArgs.Empty);
        }

        public AppearanceOptions Options { get; }

        public TextOptions TextOptions { get; }

        public Color BackColor { get => backColor; set { backColor = value; OnChanged(); } }

        public Color BackColor2 { get => backColor2; set { backColor2 = value; OnChanged(); } }

        public Color ForeColor { get => foreColor; set { foreColor = value; OnChanged(); } }

        public Color BorderColor { get => borderColor; set { borderColor = value; OnChanged(); } }

        public Font Font { get => font; set { font = value; OnChanged(); } }

        public int FontSizeDelta { get => fontSizeDelta; set { fontSizeDelta = value; OnChanged(); } }

        public FontStyle FontStyleDelta { get => fontStyleDelta; set { fontStyleDelta = value; OnChanged(); } }

        public StringFormat GetStringFormat()
        {
            var format = new StringFormat();
            format.Alignment = ToStringAlignment(TextOptions.HAlignment, StringAlignment.Near);
            format.LineAlignment = ToStringAlignment(TextOptions.VAlignment, StringAlignment.Center);
            if (TextOptions.WordWrap == WordWrap.NoWrap)
                format.FormatFlags |= StringFormatFlags.NoWrap;
            return format;
        }

        public Brush GetForeBrush(GraphicsCache cache)
        {
            return cache.GetSolidBrush(ForeColor.IsEmpty ? SystemColors.ControlText : ForeColor);
        }

        // ---- mapping onto Windows Forms (used by the stand-in controls) ----

        /// <summary>The font to show: Font (or the given default) with the size and style deltas.</summary>
        internal Font GetFont(Font defaultFont)
        {
            Font baseFont = (Options.UseFont || FontSizeDelta != 0 || FontStyleDelta != FontStyle.Regular) && font != null ? font : defaultFont;
            if (baseFont == null)
                return null;
            if (FontSizeDelta == 0 && FontStyleDelta == FontStyle.Regular)
                return baseFont;
            float size = Math.Max(1f, baseFont.Size + FontSizeDelta);
            return new Font(baseFont.FontFamily, size, baseFont.Style | FontStyleDelta, baseFont.Unit);
        }

        internal bool HasFont => (Options.UseFont && font != null) || FontSizeDelta != 0 || FontStyleDelta != FontStyle.Regular;

        internal ContentAlignment GetContentAlignment(ContentAlignment defaultAlignment)
        {
            int column = TextOptions.HAlignment == HorzAlignment.Center ? 1 : TextOptions.HAlignment == HorzAlignment.Far ? 2
                : TextOptions.HAlignment == HorzAlignment.Near ? 0 : ColumnOf(defaultAlignment);
            int row = TextOptions.VAlignment == VertAlignment.Top ? 0 : TextOptions.VAlignment == VertAlignment.Bottom ? 2
                : TextOptions.VAlignment == VertAlignment.Center ? 1 : RowOf(defaultAlignment);
            return (ContentAlignment)(1 << (row * 4 + column));
        }

        /// <summary>Copies the look onto a Windows Forms control (font from its parent, colours).</summary>
        internal void ApplyTo(Control control)
        {
            ApplyTo(control, null);
        }

        /// <summary>
        /// Copies the look onto a control, taking each value from <paramref name="state"/> (the hovered,
        /// pressed or disabled look) where it sets one, else from this appearance; unset values go back
        /// to the control's ambient ones.
        /// </summary>
        internal void ApplyTo(Control control, AppearanceObject state)
        {
            AppearanceObject fontSource = state != null && state.HasFont ? state : HasFont ? this : null;
            if (fontSource != null)
            {
                Font parentFont = control.Parent?.Font ?? Control.DefaultFont;
                Font f = fontSource.GetFont(fontSource.Options.UseFont && fontSource.font != null ? fontSource.font : parentFont);
                if (f != null && !f.Equals(control.Font))
                    control.Font = f;
                fontSetBy.Remove(control);
                fontSetBy.Add(control, this);
            }
            else if (fontSetBy.TryGetValue(control, out _))
            {
                fontSetBy.Remove(control);
                control.ResetFont();
            }
            Color back = state != null && !state.backColor.IsEmpty ? state.backColor : backColor;
            if (!back.IsEmpty)
            {
                SetBackColor(control, back);
                backColorSetBy.Remove(control);
                backColorSetBy.Add(control, this);
            }
            else if (state != null || backColorSetBy.TryGetValue(control, out _))
            {
                backColorSetBy.Remove(control);
                control.ResetBackColor();
            }
            Color fore = state != null && !state.foreColor.IsEmpty ? state.foreColor : foreColor;
            if (!fore.IsEmpty)
                control.ForeColor = fore;
            else if (state != null)
                control.ResetForeColor();
        }

        /// <summary>Sets the back colour; a see-through one on a control that cannot show it leaves the colour as it is.</summary>
        internal static void SetBackColor(Control control, Color color)
        {
            try
            {
                control.BackColor = color;
            }
            catch (ArgumentException)
            {
            }
        }

        // Controls whose font an appearance has set (so it may be reset when no appearance sets one).
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Control, AppearanceObject> fontSetBy =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Control, AppearanceObject>();

        // Controls whose back colour an appearance has set (so a colour set back to Empty restores the default).
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Control, AppearanceObject> backColorSetBy =
            new System.Runtime.CompilerServices.ConditionalWeakTable<Control, AppearanceObject>();

        private static int ColumnOf(ContentAlignment a)
        {
            int bit = (int)Math.Log((int)a, 2);
            return bit % 4;
        }

        private static int RowOf(ContentAlignment a)
        {
            int bit = (int)Math.Log((int)a, 2);
            return bit / 4;
        }

        private static StringAlignment ToStringAlignment(HorzAlignment h, StringAlignment d)
        {
            return h == HorzAlignment.Near ? StringAlignment.Near : h == HorzAlignment.Center ? StringAlignment.Center
                : h == HorzAlignment.Far ? StringAlignment.Far : d;
        }

        private static StringAlignment ToStringAlignment(VertAlignment v, StringAlignment d)
        {
            return v == VertAlignment.Top ? StringAlignment.Near : v == VertAlignment.Center ? StringAlignment.Center
                : v == VertAlignment.Bottom ? StringAlignment.Far : d;
        }
    }

    public class SerializableAppearanceObject : AppearanceObject
    {
    }
}
