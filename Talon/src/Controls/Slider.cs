using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;

namespace Talon.Controls
{
    /// <summary>
    /// Settings of the level slider: the track bar settings plus the percentage strip above the
    /// track and the image drawn inside the thumb. Registered under the name Slider with
    /// SliderViewInfo and SliderPainter.
    /// </summary>
    [UserRepositoryItem("RegisterSlider")]
    public class RepositoryItemSlider : RepositoryItemTrackBar
    {
        public const string SliderName = "Slider";

        private int increment = 1;

        static RepositoryItemSlider()
        {
            RegisterSlider();
        }

        public RepositoryItemSlider()
        { }

        public override string EditorTypeName
        {
            get
            {
                return SliderName;
            }
        }

        /// <summary>
        /// Step of one small move of the thumb (arrow keys).
        /// </summary>
        public int Increment
        {
            get => increment;
            set
            {
                increment = value;
                SmallChange = value;
            }
        }

        /// <summary>
        /// Number of steps the slider spans, as set by the designer.
        /// </summary>
        public int Range { get; set; }

        /// <summary>
        /// When true a strip of PercentageHeight pixels above the track shows the value as percent.
        /// </summary>
        public bool ShowPercentage { get; set; }

        public int PercentageHeight { get; set; } = 15;

        /// <summary>
        /// Image drawn inside the thumb; null draws the plain thumb.
        /// </summary>
        public Image ThumbImage { get; set; }

        public static void RegisterSlider()
        {
            Image img = null;
            EditorRegistrationInfo.Default.Editors.Add(new EditorClassInfo(SliderName,
                typeof(Slider), typeof(RepositoryItemSlider), typeof(SliderViewInfo),
                new SliderPainter(), true, img));
        }

        public override void Assign(RepositoryItem item)
        {
            BeginUpdate();
            try
            {
                base.Assign(item);
                if (item is RepositoryItemSlider source)
                {
                    increment = source.increment;
                    Range = source.Range;
                    ShowPercentage = source.ShowPercentage;
                    PercentageHeight = source.PercentageHeight;
                    ThumbImage = source.ThumbImage;
                }
            }
            finally
            {
                EndUpdate();
            }
        }
    }

    /// <summary>
    /// Track bar used for the contrast and time-gain levels; its value is the level.
    /// </summary>
    [ToolboxItem(true)]
    public class Slider : TrackBarControl
    {
        static Slider()
        {
            RepositoryItemSlider.RegisterSlider();
        }

        public Slider()
        { }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new RepositoryItemSlider Properties
        {
            get { return base.Properties as RepositoryItemSlider; }
        }

        public override string EditorTypeName
        {
            get
            {
                return RepositoryItemSlider.SliderName;
            }
        }
    }
}
