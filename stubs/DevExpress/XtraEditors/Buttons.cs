// Stand-in for DevExpress.XtraEditors.SimpleButton and CheckButton (DevExpress WinForms, not served
// by any package registry). They derive from Windows Forms Button: Appearance (and the hovered,
// pressed and disabled looks) maps onto Font/BackColor/ForeColor/TextAlign, ImageOptions onto
// Image/ImageAlign/TextImageRelation, a flat look-and-feel onto FlatStyle.Flat. With the UltraFlat
// style the button is drawn by the look-and-feel's button painter (LookAndFeelPainterHelper), and
// the view info hears of each state change.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.ViewInfo;

namespace DevExpress.XtraEditors
{
    public enum ImageAlignToText
    {
        None,
        LeftTop,
        LeftCenter,
        LeftBottom,
        RightTop,
        RightCenter,
        RightBottom,
        TopLeft,
        TopCenter,
        TopRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public enum ImageLocation
    {
        Default,
        TopLeft,
        TopCenter,
        TopRight,
        MiddleLeft,
        MiddleCenter,
        MiddleRight,
        BottomLeft,
        BottomCenter,
        BottomRight
    }

    public class SimpleButtonImageOptions
    {
        private readonly SimpleButton owner;
        private Image image;
        private ImageAlignToText imageToTextAlignment;
        private ImageLocation location;

        internal SimpleButtonImageOptions(SimpleButton owner)
        {
            this.owner = owner;
        }

        public Image Image { get => image; set { image = value; owner.ApplyImageOptions(); } }

        public ImageAlignToText ImageToTextAlignment { get => imageToTextAlignment; set { imageToTextAlignment = value; owner.ApplyImageOptions(); } }

        public ImageLocation Location { get => location; set { location = value; owner.ApplyImageOptions(); } }

        public Size SvgImageSize { get; set; }

        public Size GetImageSize()
        {
            return image != null ? image.Size : SvgImageSize;
        }
    }

    public class SimpleButton : Button
    {
        private bool hovered, pressed, allowFocus = true, spaceDown;
        private Form focusForm;
        // While Mono's own button painter runs it reads Text: it gets the shown (tag-free) text then.
        private bool systemPainting;
        private DefaultBoolean showFocusRectangle = DefaultBoolean.Default, allowHtmlDraw = DefaultBoolean.Default;
        private PaintStyles paintStyle;
        private SuperToolTip superTip;
        private string toolTip, rawText = string.Empty;
        private BaseStyleControlViewInfo viewInfo;

        public SimpleButton()
        {
            Appearance = CreateAppearance();
            AppearanceHovered = CreateAppearance();
            AppearancePressed = CreateAppearance();
            AppearanceDisabled = CreateAppearance();
            ImageOptions = new SimpleButtonImageOptions(this);
            LookAndFeel = new UserLookAndFeel(this);
            LookAndFeel.StyleChanged += (s, e) => ApplyAppearance();
            UseVisualStyleBackColor = true;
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

        public SimpleButtonImageOptions ImageOptions { get; }

        public UserLookAndFeel LookAndFeel { get; }

        public PaintStyles PaintStyle { get => paintStyle; set { paintStyle = value; ApplyAppearance(); } }

        public bool AllowFocus
        {
            get => allowFocus;
            set
            {
                allowFocus = value;
                SetStyle(ControlStyles.Selectable, value);
                TabStop = value;
            }
        }

        public DefaultBoolean ShowFocusRectangle { get => showFocusRectangle; set { showFocusRectangle = value; Invalidate(); } }

        /// <summary>With True, simple HTML tags in Text are shown as plain text.</summary>
        public DefaultBoolean AllowHtmlDraw { get => allowHtmlDraw; set { allowHtmlDraw = value; Text = rawText; } }

        public SuperToolTip SuperTip
        {
            get => superTip;
            set
            {
                superTip = value;
                // In this stub the super tip reaches the control only as one plain tooltip string
                // from GetText, and that string is used instead of ToolTip unless it is null;
                // DevExpress shows a SuperToolTip in its own window, with its title and items
                // formatted.
                ToolTipController.SetControlToolTip(this, value?.GetText() ?? toolTip);
            }
        }

        public string ToolTip
        {
            get => toolTip;
            set
            {
                toolTip = value;
                ToolTipController.SetControlToolTip(this, superTip?.GetText() ?? value);
            }
        }

        public override string Text
        {
            get => systemPainting ? base.Text : rawText;
            set
            {
                rawText = value ?? string.Empty;
                // With AllowHtmlDraw True the tags are dropped and only the bare text is shown,
                // whereas DevExpress renders them as formatting such as bold, italic or colour.
                base.Text = allowHtmlDraw == DefaultBoolean.True ? LabelControl.StripHtml(rawText) : rawText;
            }
        }

        protected override bool ShowFocusCues => showFocusRectangle != DefaultBoolean.False && base.ShowFocusCues;

        /// <summary>The size that fits the text and image with the padding.</summary>
        public virtual Size CalcBestFit(Graphics g)
        {
            Size text = TextRenderer.MeasureText(g, base.Text, Font);
            Size image = ImageOptions.Image != null ? ImageOptions.Image.Size : Size.Empty;
            bool beside = TextImageRelation == TextImageRelation.ImageBeforeText || TextImageRelation == TextImageRelation.TextBeforeImage;
            int width = beside ? text.Width + image.Width + 4 : Math.Max(text.Width, image.Width);
            int height = beside ? Math.Max(text.Height, image.Height) : text.Height + image.Height;
            return new Size(width + Padding.Horizontal + 12, height + Padding.Vertical + 8);
        }

        // ---- view info and state ----

        protected virtual BaseStyleControlViewInfo CreateViewInfo()
        {
            return new SimpleButtonViewInfo(this);
        }

        internal BaseStyleControlViewInfo ViewInfo => viewInfo ?? (viewInfo = CreateViewInfo());

        internal ObjectState State => !Enabled ? ObjectState.Disabled : pressed ? ObjectState.Pressed : hovered ? ObjectState.Hot : ObjectState.Normal;

        private void SetState(bool isHovered, bool isPressed)
        {
            hovered = isHovered;
            pressed = isPressed;
            ViewInfo.ChangeState(State);
            ApplyAppearance();
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            SetState(true, pressed);
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            SetState(false, false);
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left)
                SetState(hovered, true);
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            SetState(hovered, false);
            base.OnMouseUp(e);
        }

        protected override void OnEnabledChanged(EventArgs e)
        {
            base.OnEnabledChanged(e);
            SetState(hovered, pressed);
        }

        // A focused button that leaves its window (its page removed or hidden, by its own click on
        // OK, Cancel, Back or later by a view switch) hands the keyboard focus back to the window,
        // as Windows gives it to the window's next control: under Mono the button kept it, and the
        // window's keys (KeyPreview) went to no window. This is done once the page has gone: while
        // it goes, the window's active controls still name it.
        protected override void OnGotFocus(EventArgs e)
        {
            focusForm = FindForm();
            spaceDown = false;
            base.OnGotFocus(e);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            Form form = focusForm;
            if (Focused && form != null && form.IsHandleCreated)
                form.BeginInvoke((Action)(() =>
                {
                    if (!form.IsDisposed && Focused && (!Visible || FindForm() != form))
                        form.Focus();
                }));
        }

        // As on Windows, a Space clicks the button when it comes up only if the button saw it go
        // down: under Mono a Space the window took (KeyPreview, SuppressKeyPress) clicked it.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            spaceDown |= e.KeyData == Keys.Space;
            base.OnKeyDown(e);
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyData == Keys.Space && !spaceDown)
                return;
            spaceDown = false;
            base.OnKeyUp(e);
        }

        // ---- mapping onto Windows Forms ----

        /// <summary>The look for the current state (checked buttons show the pressed look).</summary>
        internal virtual AppearanceObject StateAppearance => !Enabled ? AppearanceDisabled : pressed ? AppearancePressed : hovered ? AppearanceHovered : Appearance;

        private bool IsFlat => paintStyle == PaintStyles.Light || (!LookAndFeel.UseDefaultLookAndFeel
            && (LookAndFeel.Style == LookAndFeelStyle.Flat || LookAndFeel.Style == LookAndFeelStyle.UltraFlat));

        private bool IsPainted => !LookAndFeel.UseDefaultLookAndFeel && LookAndFeel.Style == LookAndFeelStyle.UltraFlat;

        internal void ApplyAppearance()
        {
            var state = StateAppearance;
            Appearance.ApplyTo(this, state == Appearance ? null : state);
            var textOptions = state.Options.UseTextOptions ? state : Appearance;
            TextAlign = textOptions.Options.UseTextOptions ? textOptions.GetContentAlignment(ContentAlignment.MiddleCenter) : ContentAlignment.MiddleCenter;
            if (IsFlat)
            {
                FlatStyle = FlatStyle.Flat;
                Color border = !state.BorderColor.IsEmpty ? state.BorderColor : Appearance.BorderColor;
                // With the Light paint style the flat border is 0 wide in every state, whereas
                // DevExpress shows a Light button's border while the mouse is over it.
                FlatAppearance.BorderSize = paintStyle == PaintStyles.Light ? 0 : 1;
                if (!border.IsEmpty && border.A == 255)
                    FlatAppearance.BorderColor = border;
                if (!AppearanceHovered.BackColor.IsEmpty)
                    FlatAppearance.MouseOverBackColor = AppearanceHovered.BackColor;
                if (!AppearancePressed.BackColor.IsEmpty)
                    FlatAppearance.MouseDownBackColor = AppearancePressed.BackColor;
            }
            else if (FlatStyle == FlatStyle.Flat)
                FlatStyle = FlatStyle.Standard;
            Invalidate();
        }

        internal void ApplyImageOptions()
        {
            Image = ImageOptions.Image;
            switch (ImageOptions.ImageToTextAlignment)
            {
                case ImageAlignToText.LeftTop:
                case ImageAlignToText.LeftCenter:
                case ImageAlignToText.LeftBottom:
                    TextImageRelation = TextImageRelation.ImageBeforeText;
                    break;
                case ImageAlignToText.RightTop:
                case ImageAlignToText.RightCenter:
                case ImageAlignToText.RightBottom:
                    TextImageRelation = TextImageRelation.TextBeforeImage;
                    break;
                case ImageAlignToText.TopLeft:
                case ImageAlignToText.TopCenter:
                case ImageAlignToText.TopRight:
                    TextImageRelation = TextImageRelation.ImageAboveText;
                    break;
                case ImageAlignToText.BottomLeft:
                case ImageAlignToText.BottomCenter:
                case ImageAlignToText.BottomRight:
                    TextImageRelation = TextImageRelation.TextAboveImage;
                    break;
                default:
                    TextImageRelation = TextImageRelation.Overlay;
                    break;
            }
            ImageLocation location = ImageOptions.Location;
            ImageAlign = location == ImageLocation.Default ? (TextImageRelation == TextImageRelation.Overlay ? ContentAlignment.MiddleLeft : ContentAlignment.MiddleCenter)
                : (ContentAlignment)(1 << (((int)location - 1) / 3 * 4 + ((int)location - 1) % 3));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // Only the UltraFlat look-and-feel goes through the painter here; the default and
            // every other style are drawn by the Windows Forms button, whereas DevExpress paints
            // the button itself in each style.
            if (!IsPainted)
            {
                systemPainting = true;
                try { base.OnPaint(e); }
                finally { systemPainting = false; }
                return;
            }
            // UltraFlat: background, then the look-and-feel's button painter, then image and text.
            var state = StateAppearance;
            Color back = !Appearance.BackColor.IsEmpty ? Appearance.BackColor : BackColor;
            using (var cache = new GraphicsCache(e.Graphics))
            {
                cache.FillRectangle(cache.GetSolidBrush(!Enabled && !AppearanceDisabled.BackColor.IsEmpty ? AppearanceDisabled.BackColor
                    : hovered && !pressed && !AppearanceHovered.BackColor.IsEmpty ? AppearanceHovered.BackColor : back), ClientRectangle);
                var args = new StyleObjectInfoArgs { Bounds = ClientRectangle, State = State, Appearance = state };
                ObjectPainter.DrawObject(cache, LookAndFeelPainterHelper.GetPainter(LookAndFeel).Button, args);
                Rectangle content = Rectangle.Inflate(args.Bounds, -2, -2);
                if (Image != null)
                {
                    Rectangle imageRect = new Rectangle(content.X, content.Y + (content.Height - Image.Height) / 2, Image.Width, Image.Height);
                    if (TextImageRelation == TextImageRelation.Overlay || string.IsNullOrEmpty(base.Text))
                        imageRect.X = content.X + (content.Width - Image.Width) / 2;
                    else
                        content = Rectangle.FromLTRB(imageRect.Right + 2, content.Top, content.Right, content.Bottom);
                    e.Graphics.DrawImage(Image, imageRect);
                }
                TextRenderer.DrawText(e.Graphics, base.Text, Font, content, Enabled ? ForeColor : SystemColors.GrayText,
                    ToTextFormat(TextAlign) | TextFormatFlags.WordBreak);
            }
        }

        private static TextFormatFlags ToTextFormat(ContentAlignment a)
        {
            int bit = (int)Math.Round(Math.Log((int)a, 2));
            TextFormatFlags h = bit % 4 == 0 ? TextFormatFlags.Left : bit % 4 == 1 ? TextFormatFlags.HorizontalCenter : TextFormatFlags.Right;
            TextFormatFlags v = bit / 4 == 0 ? TextFormatFlags.Top : bit / 4 == 1 ? TextFormatFlags.VerticalCenter : TextFormatFlags.Bottom;
            return h | v;
        }
    }

    public class CheckButton : SimpleButton
    {
        private bool isChecked;

        public event EventHandler CheckedChanged;

        public bool Checked
        {
            get => isChecked;
            set
            {
                if (isChecked == value)
                    return;
                isChecked = value;
                ApplyAppearance();
                CheckedChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        internal override AppearanceObject StateAppearance => Enabled && isChecked ? AppearancePressed : base.StateAppearance;

        protected override void OnClick(EventArgs e)
        {
            Checked = !Checked;
            base.OnClick(e);
        }
    }
}
