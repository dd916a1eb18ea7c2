/*
 * Builds a DevExpress track bar editor registered under the name "CustomEdit2" from five classes:
 * a repository item, the control, a view info, a painter and a skin object painter.
 * RegisterCustomEdit2 adds an EditorClassInfo that ties these types together under that name, so
 * DevExpress can create the editor from its name. Both static constructors call it. The view info
 * hands back the custom skin painter, which draws the track line as the rotated skin track
 * element. That element uses a separate skin image when the editor is disabled.
 */
using System.ComponentModel;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using DevExpress.Skins;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.ViewInfo;
using System.Drawing;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors.Drawing;
using DevExpress.Utils;

namespace Talon
{
    [UserRepositoryItem("RegisterCustomEdit2")]
    public class RepositoryItemCustomEdit2 : RepositoryItemTrackBar
    {
        public const string CustomEditName = "CustomEdit2";

        static RepositoryItemCustomEdit2()
        {
            RegisterCustomEdit2();
        }

        public RepositoryItemCustomEdit2()
        { }

        public override string EditorTypeName
        {
            get
            {
                return CustomEditName;
            }
        }

        public static void RegisterCustomEdit2()
        {
            Image img = null;
            // Registration is triggered by whichever of RepositoryItemCustomEdit2 or CustomEdit2
            // is touched first. No toolbox image is supplied.
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(CustomEditName,
                typeof(CustomEdit2), typeof(RepositoryItemCustomEdit2), typeof(CustomEdit2ViewInfo),
                new CustomEdit2Painter(), true, img));
        }

        public override void Assign(RepositoryItem item)
        {
            // BeginUpdate and EndUpdate bracket the copy so that change notifications are batched.
            // The finally block runs EndUpdate even if base.Assign throws.
            BeginUpdate();
            try
            {
                base.Assign(item);
            }
            finally
            {
                EndUpdate();
            }
        }
    }

    [ToolboxItem(true)]
    public class CustomEdit2 : TrackBarControl
    {
        static CustomEdit2()
        {
            RepositoryItemCustomEdit2.RegisterCustomEdit2();
        }

        public CustomEdit2()
        { }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemCustomEdit2 Properties
        {
            // The as cast yields null if the base properties are some other repository item type.
            get { return base.Properties as RepositoryItemCustomEdit2; }
        }

        public override string EditorTypeName
        {
            get
            {
                return RepositoryItemCustomEdit2.CustomEditName;
            }
        }
    }

    public class CustomEdit2ViewInfo : TrackBarViewInfo 
    {
        public CustomEdit2ViewInfo(RepositoryItem item)
            : base(item)
        {
        }

        public override TrackBarObjectPainter GetTrackPainter()
        {
            // This override is what links the view info to the custom track painter below.
            return new SkinCustomEdit2ObjectPainter(LookAndFeel);
        }
    }

    public class CustomEdit2Painter : TrackBarPainter
    {
        public CustomEdit2Painter()
        { }
    }

    public class SkinCustomEdit2ObjectPainter : SkinTrackBarObjectPainter  
    { 
        public SkinCustomEdit2ObjectPainter(ISkinProvider provider)
            : base(provider)
        {
        }

        protected override void DrawSkinTrackLineCore(TrackBarObjectInfoArgs e, Rectangle bounds)
        {
            SkinElementInfo info = new SkinElementInfo(GetTrack(e.ViewInfo), bounds);
            // The skin image index is 2 for the disabled state and 0 for every other state.
            info.ImageIndex = e.State == ObjectState.Disabled ? 2 : 0;
            // The track element is drawn rotated by the angle the view info reports, so horizontal
            // and vertical orientations share one skin image.
            new RotateObjectPaintHelper().DrawRotated(e.Cache, info, SkinElementPainter.Default, GetTrackLineRotateAngle(e.ViewInfo));

            Rectangle rect = GetFilledRect(e);
            GraphicsClipState state = e.Cache.ClipInfo.SaveAndSetClip(rect);
            e.Cache.ClipInfo.RestoreClipRelease(state);
        }
    }
}
