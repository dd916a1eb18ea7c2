using System;
using System.Drawing;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraEditors;
using System.Reflection;
using DevExpress.Utils.Drawing;

namespace CommonControls
{    
    /// <summary>
    /// Extra settings
    /// </summary>
    public class ExtraSetting
    {
        /// <summary>
        /// Get or set if the size should change when the button is pressed.
        /// </summary>
        public bool SizeChangeWhenPressed { get; set; }
    }

    /// <summary>
    /// Flat push button whose pressed frame can be drawn inset, depending on
    /// SizeChangedWhenPressed.
    /// </summary>
    public class UltraflatButton : SimpleButton
    {
        /// <summary>
        /// This same instance is handed to the painter, so changing SizeChangedWhenPressed takes
        /// effect on the next paint.
        /// </summary>
        private ExtraSetting Settings = new ExtraSetting();

        public UltraflatButton()
        {
            // Change the painter
            SetMyUltraFlatPainter();

            // Color settings
            LookAndFeel.Style = LookAndFeelStyle.UltraFlat;
            LookAndFeel.UseDefaultLookAndFeel = false;

            // Set the colors
            Appearance.BackColor = Color.White;
            Appearance.BorderColor = Color.Gray;

            AppearanceDisabled.BackColor = Color.FromKnownColor(KnownColor.Control);
            AppearanceHovered.BackColor = Color.AliceBlue;
            AppearancePressed.BackColor = Color.Azure;
        }

        /// <summary>
        /// The painter array is static, so writing index 1 affects every control that uses that
        /// slot. Each button puts its painter, with its Settings, there when constructed and again
        /// before it paints, so a button is drawn with its own Settings. If the private field is
        /// renamed or removed, GetField returns null and construction throws.
        /// </summary>
        private void SetMyUltraFlatPainter()
        {
            // The painter collection in the LookAndFeelPainterHelper is private. We have to be creative.
            var painters = (BaseLookAndFeelPainters[])typeof(LookAndFeelPainterHelper).GetField("painters", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null); // here we can get those painters :-)
            painters[1] = new CustomUltraFlatLookAndFeelPainters(null, Settings);
        }

        protected override BaseStyleControlViewInfo CreateViewInfo()
        {
            return new UltraflatButtonViewInfo(this);
        }


        /// <summary>
        /// Gets or sets if the size should change when the button is pressed.
        /// </summary>
        public bool SizeChangedWhenPressed
        {
            get => Settings.SizeChangeWhenPressed;
            set => Settings.SizeChangeWhenPressed = value;
        }

        protected override void OnClick(EventArgs e)
        {
            base.OnClick(e);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            SetMyUltraFlatPainter();
            base.OnPaint(e);
        }

    }

    public class UltraflatButtonViewInfo : SimpleButtonViewInfo
    {
        private bool _isPressed;

        public UltraflatButtonViewInfo(SimpleButton owner) 
            : base(owner)
        {
        }


        protected override void OnBeforeStateChanged(ObjectState newState)
        {
            // On the first pressed notification, the owner repaints at once so the inset pressed
            // frame shows immediately. _isPressed stops repeated pressed notifications from
            // forcing further refreshes.
            if ((newState & ObjectState.Pressed) != 0 && !_isPressed && OwnerControl != null)
            {
                _isPressed = true;
                OwnerControl.Refresh();
                return;
            }

            // Any state without Pressed re-arms the refresh for the next press.
            if ((newState & ObjectState.Pressed) == 0)
            {
                _isPressed = false;
            }     
        }


    }

    // Implementation of the painter
    class CustomUltraFlatLookAndFeelPainters : UltraFlatLookAndFeelPainters
    {
        private readonly ExtraSetting _settings;

        public CustomUltraFlatLookAndFeelPainters(DevExpress.LookAndFeel.UserLookAndFeel owner, ExtraSetting settings)
            : base(owner)
        {
            _settings = settings;
        }

        protected override ObjectPainter CreateButtonPainter()
        {
            return new CustomUltraFlatButtonObjectPainter(_settings);
        }
    }

    class CustomUltraFlatButtonObjectPainter : UltraFlatButtonObjectPainter
    {
        private readonly ExtraSetting _setting;
        private int BORDER_THICKNESS = 1;
        private Color BORDER_COLOR = Color.FromArgb(140, 140, 140);

        public CustomUltraFlatButtonObjectPainter(ExtraSetting setting)
        {
            _setting = setting;
        }

        /// <summary>
        /// Hot, pressed and normal borders all share one color, so hovering only changes the
        /// background.
        /// </summary>
        protected override Color GetHotBorderColor(ObjectInfoArgs e, bool pressed)
        {
            return BORDER_COLOR;
        }
        public override Color GetBorderColor(ObjectInfoArgs e)
        {
            return BORDER_COLOR;
        }


        protected override void DrawNormalBorder(StyleObjectInfoArgs e)
        {
            var rectangle = e.Bounds;
            // Width and height are reduced by one so the right and bottom lines fall inside the
            // bounds instead of one pixel outside.
            rectangle.Width -= 1;
            rectangle.Height -= 1;
            e.Cache.Paint.DrawRectangle(e.Graphics, BORDER_COLOR, (float)BORDER_THICKNESS, rectangle);
        }


        protected override void DrawPressed(ObjectInfoArgs e, AppearanceObject style)
        {
            // Inset per side is 0 for height 10 or less, 2 for heights 11 to 29, and 4 from 30 up.
            // For example, 40x25 becomes 36x21. e.Bounds is replaced, so base.DrawPressed paints
            // the smaller rectangle.
            if (_setting.SizeChangeWhenPressed)
            {
                var r = e.Bounds;
                var z = 0;
                if (e.Bounds.Height > 10)
                {
                    if (e.Bounds.Height < 30)
                        z = 2;
                    else
                        z = 4;
                }
                r.Inflate(-z, -z);
                e.Bounds = r;                
            }
            base.DrawPressed(e, style);
        }

    }


}
