// Stand-in for DevExpress.LookAndFeel (DevExpress WinForms, not served by any package registry).
// UserLookAndFeel only keeps the style settings the code writes; controls draw with the Windows
// Forms look. LookAndFeelPainterHelper keeps the private static `painters` array that
// CommonControls' UltraflatButton replaces entries of by reflection.
using System;
using System.ComponentModel;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle
    {
        Flat,
        UltraFlat,
        Style3D,
        Office2003,
        Skin
    }

    public class UserLookAndFeel : ISkinProvider
    {
        private LookAndFeelStyle style = LookAndFeelStyle.Skin;
        private bool useDefaultLookAndFeel = true;
        private string skinName = "DevExpress Style";

        public UserLookAndFeel(object owner)
        {
        }

        /// <summary>The application-wide look.</summary>
        internal static UserLookAndFeel Default { get; } = new UserLookAndFeel(null);

        internal event EventHandler StyleChanged;

        public LookAndFeelStyle Style { get => style; set { style = value; OnStyleChanged(); } }

        public bool UseDefaultLookAndFeel { get => useDefaultLookAndFeel; set { useDefaultLookAndFeel = value; OnStyleChanged(); } }

        public string SkinName { get => skinName; set { skinName = value; OnStyleChanged(); } }

        /// <summary>The style in force: this one's, or the default's when UseDefaultLookAndFeel is set.</summary>
        internal LookAndFeelStyle ActiveStyle => UseDefaultLookAndFeel && this != Default ? Default.Style : Style;

        private void OnStyleChanged()
        {
            StyleChanged?.Invoke(this, EventArgs.Empty);
        }
    }

    public class DefaultLookAndFeel : Component
    {
        public DefaultLookAndFeel(IContainer container)
        {
            container?.Add(this);
        }
    }

    public class BaseLookAndFeelPainters
    {
        private ObjectPainter button;

        public BaseLookAndFeelPainters(UserLookAndFeel owner)
        {
        }

        internal ObjectPainter Button => button ?? (button = CreateButtonPainter());

        protected virtual ObjectPainter CreateButtonPainter()
        {
            return new StyleObjectPainter();
        }
    }

    public class FlatLookAndFeelPainters : BaseLookAndFeelPainters
    {
        public FlatLookAndFeelPainters(UserLookAndFeel owner) : base(owner)
        {
        }
    }

    public class UltraFlatLookAndFeelPainters : BaseLookAndFeelPainters
    {
        public UltraFlatLookAndFeelPainters(UserLookAndFeel owner) : base(owner)
        {
        }

        protected override ObjectPainter CreateButtonPainter()
        {
            return new UltraFlatButtonObjectPainter();
        }
    }

    public class LookAndFeelPainterHelper
    {
        // Indexed by LookAndFeelStyle; read and written by reflection (CommonControls.UltraflatButton).
        private static BaseLookAndFeelPainters[] painters =
        {
            new FlatLookAndFeelPainters(null),
            new UltraFlatLookAndFeelPainters(null),
            new BaseLookAndFeelPainters(null),
            new BaseLookAndFeelPainters(null),
            new BaseLookAndFeelPainters(null)
        };

        /// <summary>The painters for a look-and-feel (the entry for its active style).</summary>
        internal static BaseLookAndFeelPainters GetPainter(UserLookAndFeel lookAndFeel)
        {
            int index = (int)(lookAndFeel?.ActiveStyle ?? LookAndFeelStyle.Skin);
            return painters[index < painters.Length ? index : 0];
        }
    }
}
