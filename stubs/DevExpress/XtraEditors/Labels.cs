// Stand-in for DevExpress.XtraEditors.LabelControl and HyperlinkLabelControl (DevExpress WinForms,
// not served by any package registry). They derive from Windows Forms Label; Appearance maps onto
// Font/colours/TextAlign, LabelAutoSizeMode onto AutoSize (Vertical: fixed width, height grows to
// the wrapped text). The pressed/hovered looks apply while the mouse is on the label.
using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using DevExpress.Utils;

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode
    {
        Default,
        None,
        Horizontal,
        Vertical
    }

    public class LabelControl : Label
    {
        private LabelAutoSizeMode autoSizeMode = LabelAutoSizeMode.Default;
        private bool hovered, pressed;
        private string rawText = string.Empty;
        private bool allowHtmlString;
        private bool showing;

        public LabelControl()
        {
            Appearance = CreateAppearance();
            AppearanceHovered = CreateAppearance();
            AppearancePressed = CreateAppearance();
            AppearanceDisabled = CreateAppearance();
            base.AutoSize = true;
            ParentChanged += (s, e) => ApplyAppearance();
        }

        private AppearanceObject CreateAppearance()
        {
            var appearance = new AppearanceObject();
            appearance.Changed += (s, e) => ApplyAppearance();
            return appearance;
        }

        public AppearanceObject Appearance { get; }

        public AppearanceObject AppearanceHovered { get; }

        public AppearanceObject AppearancePressed { get; }

        public AppearanceObject AppearanceDisabled { get; }

        /// <summary>Text may hold simple HTML tags (&lt;b&gt;, &lt;br&gt;, ...); they are shown as plain text.</summary>
        public bool AllowHtmlString
        {
            get => allowHtmlString;
            set
            {
                allowHtmlString = value;
                Text = rawText;
            }
        }

        /// <summary>The text with its tags; while the label is drawn or measured, the text shown.</summary>
        public override string Text
        {
            get => showing ? base.Text : rawText;
            set
            {
                rawText = value ?? string.Empty;
                // With AllowHtmlString the tags are removed and the text between them is drawn
                // unformatted. DevExpress draws such tags as formatting, such as bold or italics.
                base.Text = AllowHtmlString ? StripHtml(rawText) : rawText;
                FitHeight();
            }
        }

        public LabelAutoSizeMode AutoSizeMode
        {
            get => autoSizeMode;
            set
            {
                autoSizeMode = value;
                base.AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal;
                FitHeight();
            }
        }

        internal static string StripHtml(string text)
        {
            text = Regex.Replace(text, @"<br\s*/?>", Environment.NewLine, RegexOptions.IgnoreCase);
            return Regex.Replace(text, @"</?[a-zA-Z][^<>]*>", string.Empty);
        }

        /// <summary>The appearance in force for the current state, falling back to Appearance.</summary>
        private AppearanceObject StateAppearance => !Enabled ? AppearanceDisabled : pressed ? AppearancePressed : hovered ? AppearanceHovered : Appearance;

        private void ApplyAppearance()
        {
            var state = StateAppearance;
            Appearance.ApplyTo(this, state == Appearance ? null : state);
            var textOptions = state.Options.UseTextOptions ? state : Appearance;
            if (textOptions.Options.UseTextOptions)
                TextAlign = textOptions.GetContentAlignment(TextAlign);
            FitHeight();
        }

        private void FitHeight()
        {
            if (autoSizeMode != LabelAutoSizeMode.Vertical || Width <= 0)
                return;
            Size size = TextRenderer.MeasureText(base.Text, Font, new Size(Width - Padding.Horizontal, int.MaxValue),
                TextFormatFlags.WordBreak | TextFormatFlags.TextBoxControl);
            int height = size.Height + Padding.Vertical;
            if (Height != height)
                Height = height;
        }

        // Windows Forms draws and measures a label by its Text, which holds the tags.
        protected override void OnPaint(PaintEventArgs e)
        {
            showing = true;
            try
            {
                base.OnPaint(e);
            }
            finally
            {
                showing = false;
            }
        }

        public override Size GetPreferredSize(Size proposedSize)
        {
            showing = true;
            try
            {
                return base.GetPreferredSize(proposedSize);
            }
            finally
            {
                showing = false;
            }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            FitHeight();
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            FitHeight();
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            ApplyAppearance();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            hovered = true;
            ApplyAppearance();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            hovered = false;
            pressed = false;
            ApplyAppearance();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            pressed = true;
            ApplyAppearance();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            pressed = false;
            ApplyAppearance();
            base.OnMouseUp(e);
        }
    }

    public class HyperlinkLabelControl : LabelControl
    {
        private static readonly Regex HrefPattern = new Regex("<href\\s*=\\s*\"?([^\">]*)\"?\\s*>(.*?)</href>", RegexOptions.IgnoreCase);

        public HyperlinkLabelControl()
        {
            AllowHtmlString = true;
            Appearance.ForeColor = Color.Blue;
            Cursor = Cursors.Hand;
        }

        public event HyperlinkClickEventHandler HyperlinkClick;

        protected override void OnClick(EventArgs e)
        {
            // This stub raises HyperlinkClick for a click anywhere on the label, even when the
            // text holds an href part. DevExpress raises it only when the link part of the text is
            // clicked.
            base.OnClick(e);
            // The link is the href of the text (<href=...>text</href>), or the text itself.
            Match match = HrefPattern.Match(Text);
            string link = match.Success ? (match.Groups[1].Value.Length > 0 ? match.Groups[1].Value : match.Groups[2].Value) : StripHtml(Text);
            HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs { Link = link });
        }
    }
}
