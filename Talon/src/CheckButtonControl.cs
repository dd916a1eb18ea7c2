/*
 * A DevExpress check button that draws a green tick image near its right edge, centred vertically,
 * whenever it is checked. The tick size follows the control height through Helper.GetImageHeight.
 * That height is recalculated on every Resize event, which InitializeComponent hooks up. The
 * constructor also calls the resize handler once, so checkedImage exists before the first paint.
 */
using DevExpress.Utils;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Talon
{
    public class CheckButtonControl : DevExpress.XtraEditors.CheckButton
    {
        #region Constructors

        public CheckButtonControl()
        {
            InitializeComponent();
            this.CheckButtonControl_Resize(this, null);
        }

        #endregion Constructors

        #region Properties

        public HorzAlignment TextAlignment
        {
            get { return Appearance.TextOptions.HAlignment; }
            set { Appearance.TextOptions.HAlignment = value; }
        }

        #endregion Properties

        #region Methods

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (Checked)
            {
                // The image sits one pixel in from the right edge, and its top is half the height
                // minus half the image height, computed in integers.
                e.Graphics.DrawImage(this.checkedImage, new PointF(this.Width - this.ImageSize.Width - 1, this.Height / 2 - this.ImageSize.Height / 2));
            }
        }

        private void CheckButtonControl_Resize(object sender, System.EventArgs e)
        {
            int ImageHeight = Helper.GetImageHeight(Height);
            ImageSize = new Size(ImageHeight, ImageHeight);
            // Image heights up to 16 get a 16-pixel bitmap and larger ones get a 32-pixel bitmap,
            // while ImageSize keeps the exact height for positioning. For example, a height of 20
            // positions the image as 20 pixels square but draws the 32-pixel bitmap.
            if (ImageHeight <= 16)
                checkedImage = new Bitmap(Properties.Resources.ic_action_done_greeen, 16, 16);
            else
                checkedImage = new Bitmap(Properties.Resources.ic_action_done_greeen, 32, 32);
        }

        #endregion Methods

        #region Fields

        /// <summary>
        /// Replaced on every resize, and drawn only while Checked.
        /// </summary>
        private Image checkedImage;
        private IContainer components;
        private Size ImageSize = Size.Empty;

        #endregion Fields

        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion Protected Methods

        #region Private Methods

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.Resize += new System.EventHandler(this.CheckButtonControl_Resize);
            this.ResumeLayout(false);
        }

        #endregion Private Methods
    }
}
