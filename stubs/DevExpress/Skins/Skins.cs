// Stand-in for DevExpress.Skins (DevExpress WinForms, not served by any package registry).
// A skin element here is a plain named colour; the painter fills its bounds with it.
using System.Drawing;
using DevExpress.Utils.Drawing;

namespace DevExpress.Skins
{
    public interface ISkinProvider
    {
        string SkinName { get; }
    }

    public class SkinElement
    {
        public SkinElement(string name, Color color)
        {
            Name = name;
            Color = color;
        }

        public string Name { get; }

        public Color Color { get; }
    }

    public class SkinElementInfo : ObjectInfoArgs
    {
        public SkinElementInfo(SkinElement element, Rectangle bounds)
        {
            Element = element;
            Bounds = bounds;
        }

        public SkinElement Element { get; }

        public int ImageIndex { get; set; }
    }

    public class SkinElementPainter : ObjectPainter
    {
        public static SkinElementPainter Default { get; } = new SkinElementPainter();

        public virtual void Draw(GraphicsCache cache, SkinElementInfo info)
        {
            if (info?.Element == null)
                return;
            // Image index 2 is the disabled look.
            Color color = info.ImageIndex == 2 ? SystemColors.ControlLight : info.Element.Color;
            cache.FillRectangle(cache.GetSolidBrush(color), info.Bounds);
        }

        public override void DrawObject(ObjectInfoArgs e)
        {
            if (e is SkinElementInfo info && e.Cache != null)
                Draw(e.Cache, info);
        }
    }
}
