// Stand-in for DevExpress.XtraWaitForm.WaitForm and ProgressPanel (DevExpress WinForms, not served by
// any package registry). The progress panel is a Panel with a caption, a description and a marquee
// progress bar; the wait form is a borderless XtraForm that SplashScreenManager shows.
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;

namespace DevExpress.XtraWaitForm
{
    public class ProgressPanel : Panel
    {
        private readonly Label captionLabel, descriptionLabel;
        private readonly ProgressBar bar;
        private bool showDescription = true, autoHeight;
        private int imageHorzOffset;

        public ProgressPanel()
        {
            // The progress image is a WinForms marquee ProgressBar docked left and 40 pixels wide,
            // in place of the animated image that DevExpress's ProgressPanel draws.
            bar = new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Left, Width = 40, MarqueeAnimationSpeed = 50 };
            captionLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Text = "Please Wait", TextAlign = System.Drawing.ContentAlignment.BottomLeft };
            descriptionLabel = new Label { Dock = DockStyle.Top, AutoSize = false, Text = "Loading ...", TextAlign = System.Drawing.ContentAlignment.TopLeft };
            var texts = new Panel { Dock = DockStyle.Fill };
            texts.Controls.Add(descriptionLabel);
            texts.Controls.Add(captionLabel);
            Controls.Add(texts);
            Controls.Add(bar);
            Appearance = new AppearanceObject();
            Appearance.Changed += (s, e) => Appearance.ApplyTo(this);
            AppearanceCaption = new AppearanceObject();
            AppearanceCaption.Changed += (s, e) => { AppearanceCaption.ApplyTo(captionLabel); FitHeight(); };
            AppearanceDescription = new AppearanceObject();
            AppearanceDescription.Changed += (s, e) => { AppearanceDescription.ApplyTo(descriptionLabel); FitHeight(); };
            FitHeight();
        }

        public AppearanceObject Appearance { get; }

        public AppearanceObject AppearanceCaption { get; }

        public AppearanceObject AppearanceDescription { get; }

        public string Caption { get => captionLabel.Text; set { captionLabel.Text = value; FitHeight(); } }

        public string Description { get => descriptionLabel.Text; set { descriptionLabel.Text = value; FitHeight(); } }

        public bool ShowDescription { get => showDescription; set { showDescription = value; descriptionLabel.Visible = value; FitHeight(); } }

        /// <summary>Grow to fit the caption and description (several lines).</summary>
        public bool AutoHeight { get => autoHeight; set { autoHeight = value; FitHeight(); } }

        /// <summary>
        /// ContentAlignment is only stored, and nothing in this stub reads it, so the bar and the
        /// labels stay where they are docked; DevExpress's ProgressPanel aligns its content by this
        /// value.
        /// </summary>
        public System.Drawing.ContentAlignment ContentAlignment { get; set; } = System.Drawing.ContentAlignment.MiddleLeft;

        /// <summary>Space between the progress image and the text.</summary>
        public int ImageHorzOffset { get => imageHorzOffset; set { imageHorzOffset = value; bar.Width = 40 + value; } }

        private void FitHeight()
        {
            int width = Math.Max(50, Width - bar.Width);
            int caption = TextRenderer.MeasureText(captionLabel.Text, captionLabel.Font, new Size(width, 0), TextFormatFlags.WordBreak).Height + 4;
            int description = showDescription ? TextRenderer.MeasureText(descriptionLabel.Text, descriptionLabel.Font, new Size(width, 0), TextFormatFlags.WordBreak).Height + 4 : 0;
            captionLabel.Height = caption;
            descriptionLabel.Height = description;
            if (autoHeight)
                Height = Math.Max(Height, caption + description + Padding.Vertical);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            if (captionLabel != null)
                FitHeight();
        }
    }

    public class WaitForm : XtraForm
    {
        public WaitForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
        }

        public virtual void SetCaption(string caption)
        {
        }

        public virtual void SetDescription(string description)
        {
        }

        /// <summary>A command sent to the form by the code that shows it.</summary>
        public virtual void ProcessCommand(Enum cmd, object arg)
        {
        }
    }
}
