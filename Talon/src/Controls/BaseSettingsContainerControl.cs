/*
 * A DevExpress user control that stacks setting controls under a bold title label and shrinks or
 * grows its height to fit them. Load and Resize set a flag, and the next paint uses it to rebuild
 * a rounded outline, fill it, and apply any override title colour. Optional arrow buttons docked
 * left and right raise LeftOrRightClicked with the container's Identifier. A click on any directly
 * added child calls SelectedCallback with UserData.
 */
#region Using directives

using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Linq;
using System.Windows.Forms;
using Talon.Properties;

using DevExpress.XtraEditors;
using QuadaLor.Core;

#endregion

namespace Talon.Controls
{
    public class BaseSettingsContainerControl : DevExpress.XtraEditors.XtraUserControl
    {
        #region Data

        /// <summary>
        /// Color.Empty means "not set". OnPaint then skips the indicator circle in the title's
        /// right corner.
        /// </summary>
        public Color IndicatorColor = Color.Empty;
        /// <summary>
        /// When set, it replaces the default fill and also turns on the separator line under the
        /// title.
        /// </summary>
        public Color OverrideBackColor = Color.Empty;
        public Color OverrideForeColor = Color.Empty;
        public string Identifier;
        /// <summary>
        /// Called with UserData by RaiseSelectedEvent and by a click on any child added after
        /// construction.
        /// </summary>
        public Action<object> SelectedCallback;
        public object UserData;

        /// <summary>
        /// Handed to every setting in AddSetting and AddSettings, so it must be assigned before
        /// settings are added.
        /// </summary>
        private readonly IProject Project;
        /// <summary>
        /// Set by Load and Resize and cleared by OnPaint. Until the first Load, roundedRectangle
        /// stays null and no background is drawn.
        /// </summary>
        private bool layoutRecalculationRequired;
        private bool _leftAndRightButtons;
        private GraphicsPath roundedRectangle;
        /// <summary>
        /// Holds the title only while labelControlTitle is null. Once the label exists, Title reads
        /// and writes the label text instead.
        /// </summary>
        private string title;

        #endregion

        #region Contructors 

        public BaseSettingsContainerControl()
        {
            InitializeComponent();
        }

        public BaseSettingsContainerControl(IProject project, BaseSettingControl ctrl = null)
            : this()
        {
            Project = project;
            if (ctrl != null)
                AddSetting(ctrl);
        }

        /// <summary>
        /// The chained constructor already sets Project. The list is added in order, with only its
        /// first item left without a delimiter.
        /// </summary>
        public BaseSettingsContainerControl(IProject project, System.Collections.Generic.List<BaseSettingControl> list)
            : this(project)
        {
            Project = project;
            AddSettings(list);
        }

        #endregion

        #region Private messages

        /// <summary>
        /// Left- or right-docked arrow buttons span the full client height. Counting them would pin
        /// Height to its current value, so they are skipped.
        /// </summary>
        private void AdjustHeightToContent()
        {
            var maxBottom = 0;
            foreach (Control ctrl in Controls)
            {
                if (ctrl.Dock != DockStyle.Right && ctrl.Dock != DockStyle.Left && ctrl.Bottom > maxBottom)
                    maxBottom = ctrl.Bottom;
            }

            Height = maxBottom;
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (layoutRecalculationRequired)
            {
                if (OverrideForeColor != Color.Empty)
                    labelControlTitle.ForeColor = OverrideForeColor;
                layoutRecalculationRequired = false;
                // Rebuilt only when flagged, so the outline follows the latest client size with 5
                // px corners.
                roundedRectangle = RoundedRect(ClientRectangle, 5);
            }
            if (roundedRectangle is not null)
            {
                using var brushInterior = new SolidBrush(BackColor);
                // The brush starts as BackColor but is always recoloured: to the override if set,
                // otherwise to the shared touch-control background.
                if (OverrideBackColor != Color.Empty)
                    brushInterior.Color = OverrideBackColor;
                else
                    brushInterior.Color = Constants.ColorBackgroundTouchControls;
                e.Graphics.FillPath(brushInterior, roundedRectangle);

                if (OverrideBackColor != Color.Empty)
                {
                    using var penLine = new Pen(OverrideForeColor, 2f);
                    // The separator is 2 px thick, sits 1 px below the title, and leaves a 2 px
                    // margin at each side.
                    e.Graphics.DrawLine(penLine, 2, labelControlTitle.Bottom + 1, Width - 2, labelControlTitle.Bottom + 1);
                }
            }
            if (IndicatorColor != Color.Empty)
            {
                using var brush = new SolidBrush(IndicatorColor);
                // The indicator square is as tall as the title. For example, with Width 150 and
                // title height 19, the rectangle (129,0,19,19) shrinks to (131,2,15,15).
                var sz = labelControlTitle.Height;
                var rc = new Rectangle(Width - sz - 2, 0, sz, sz);
                rc.Inflate(-2, -2);

                e.Graphics.FillEllipse(brush, rc);
                e.Graphics.DrawEllipse(Pens.Black, rc);
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components is not null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Each corner uses a 2*radius square. The arc moves clockwise from top-left, and
        /// CloseFigure draws the straight edges between arcs. With radius 5, the squares are 10x10.
        /// Radius 0 returns a plain rectangle.
        /// </summary>
        private GraphicsPath RoundedRect(Rectangle bounds, int radius)
        {
            int diameter = radius * 2;
            Size sz = new Size(diameter, diameter);
            Rectangle arc = new Rectangle(bounds.Location, sz);
            GraphicsPath path = new GraphicsPath();

            if (radius == 0)
            {
                path.AddRectangle(bounds);
                return path;
            }

            path.AddArc(arc, 180, 90); // top left arc 

            arc.X = bounds.Right - diameter; // top right arc 
            path.AddArc(arc, 270, 90);

            arc.Y = bounds.Bottom - diameter; // bottom right arc 
            path.AddArc(arc, 0, 90);

            arc.X = bounds.Left; // bottom left arc
            path.AddArc(arc, 90, 90);

            path.CloseFigure();
            return path;
        }

        #endregion

        #region Public members

        public bool LeftAndRightButtons
        {
            get { return _leftAndRightButtons; }
            set
            {
                // Buttons are created only when the value actually changes to true, so repeated
                // true assignments add no duplicates.
                if (_leftAndRightButtons == value)
                    return;
                _leftAndRightButtons = value;
                if (_leftAndRightButtons)
                {
                    // Btn_Click relies on these names to tell the direction.
                    var btn = new SimpleButton
                    {
                        Name = "LeftButton",
                        Text = "",
                        Dock = DockStyle.Left,
                        AllowFocus = false,
                        Width = 55
                    };
                    btn.LookAndFeel.UseDefaultLookAndFeel = false;
                    btn.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
                    // Alpha 0 makes the button background fully transparent, so the rounded fill
                    // shows behind the arrow image.
                    btn.Appearance.BackColor = Color.FromArgb(0, Color.White);
                    btn.ImageOptions.Image = Properties.Resources.LeftArraw_52x85;
                    btn.Click += Btn_Click;
                    this.Controls.Add(btn);

                    var btnRight = new SimpleButton
                    {
                        Name = "RightButton",
                        Text = "",
                        Dock = DockStyle.Right,
                        AllowFocus = false,
                        Width = 55
                    };
                    btnRight.LookAndFeel.UseDefaultLookAndFeel = false;
                    btnRight.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Flat;
                    btnRight.Appearance.BackColor = Color.FromArgb(0, Color.White);
                    btnRight.ImageOptions.Image = Properties.Resources.RightArraw_52x85;
                    btnRight.Click += Btn_Click;
                    this.Controls.Add(btnRight);
                }
            }
        }
        public string Title
        {
            get
            {
                if (labelControlTitle is not null)
                    return labelControlTitle.Text;
                return title;
            }
            set
            {
                if (labelControlTitle is not null)
                    labelControlTitle.Text = value;
                else
                    title = value;
            }
        }

        /// <summary>
        /// Raised by either arrow button with the container's Identifier and the side clicked.
        /// </summary>
        public event Action<string, LeftRightEnum> LeftOrRightClicked;

        public void AddSetting(BaseSettingControl setting, string insertBeforeIdentity = null)
        {
            setting.Project = Project;
            setting.Padding = Padding;
            // The setting is docked to the top, so only its height matters; its width follows the
            // container.
            setting.Size = new Size(Width, setting.Height);
            setting.Dock = DockStyle.Top;
            // The title label is already one child, so the first setting added gets no delimiter.
            // Every later one is drawn with a delimiter line.
            if (this.Controls.Count > 1)
                setting.DelimiterLine = true;

            if (!string.IsNullOrEmpty(insertBeforeIdentity))
            {
                foreach (Control child in this.Controls)
                {
                    if (child is BaseSettingControl bsc && bsc.Identifier == insertBeforeIdentity)
                    {
                        // Top-docked controls are laid out from the highest child index down.
                        // Placing the setting at idx + 1 puts it directly above the matched
                        // control, which then needs its own delimiter. If no identifier matches,
                        // nothing is added.
                        var idx = Controls.GetChildIndex(child);
                        Controls.Add(setting);
                        Controls.SetChildIndex(setting, idx + 1);
                        bsc.DelimiterLine = true;
                        break;
                    }
                }
                AdjustHeightToContent();
            }
            else
            {
                this.Controls.Add(setting);
                // BringToFront moves the setting to index 0, which is docked last, so it appears
                // below everything already stacked.
                setting.BringToFront();
                AdjustHeightToContent();
            }
        }
        public void AddSettings(System.Collections.Generic.List<BaseSettingControl> settings)
        {
            // Layout is suspended for the batch. The height is measured only after ResumeLayout,
            // so the Bottom values reflect the final docking.
            SuspendLayout();
            bool isFirst = true;
            foreach (BaseSettingControl setting in settings)
            {
                setting.Project = Project;
                setting.Padding = Padding;
                setting.Size = new Size(Width, setting.Height);
                setting.Dock = DockStyle.Top;
                // Only the first item of the list skips the delimiter, even when settings already
                // exist.
                if (!isFirst)
                    setting.DelimiterLine = true;
                Controls.Add(setting);
                setting.BringToFront();
                isFirst = false;
            }
            ResumeLayout();
            AdjustHeightToContent();
        }
        /// <summary>
        /// Returns the first child with a matching Identifier, or null. The title label is never a
        /// match.
        /// </summary>
        public BaseSettingControl FindSetting(string identifier)
        {
            foreach (var item in Controls)
            {
                if (item is BaseSettingControl ctrl && ctrl.Identifier == identifier)
                    return ctrl;
            }
            return null;
        }
        public System.Collections.Generic.IEnumerable<BaseSettingControl> GetAllSettings()
        {
            return Controls.OfType<BaseSettingControl>().AsEnumerable();
        }
        /// <summary>
        /// Removes only the first match. Delimiter flags on the remaining settings are left
        /// unchanged.
        /// </summary>
        public void RemoveSetting(string identifier)
        {
            foreach (Control item in Controls)
            {
                if (item is BaseSettingControl ctrl && ctrl.Identifier == identifier)
                {
                    Controls.Remove(item);
                    AdjustHeightToContent();
                    return;
                }
            }
        }
        /// <summary>
        /// Pair with ResumePainting, which re-enables drawing and repaints all children.
        /// </summary>
        public void SuspendPainting()
        {
            Win32.SuspendPainting(Handle);
        }
        public void RaiseSelectedEvent()
        {
            SelectedCallback?.Invoke(UserData);
        }
        public void ResumePainting()
        {
            // Invalidate(true) repaints the children too, so updates made while painting was off
            // become visible.
            Win32.ResumePainting(Handle);
            InvalidateAll();
        }
        public void InvalidateAll()
        {
            Invalidate(true);
        }

        #endregion

        #region Event handling
        /// <summary>
        /// At Load the children have their final sizes. The flag makes the first paint build the
        /// outline.
        /// </summary>
        private void BaseSettingsContainerControl_Load(object sender, EventArgs e)
        {
            AdjustHeightToContent();
            layoutRecalculationRequired = true;
        }

        private void Btn_Click(object sender, EventArgs e)
        {
            // Any sender not named RightButton, including non-controls, counts as Left.
            var direction = sender is Control button && button.Name == "RightButton" ? LeftRightEnum.Right : LeftRightEnum.Left;
            LeftOrRightClicked?.Invoke(Identifier, direction);
        }

        /// <summary>
        /// A new size needs a new outline, and the height is refit to the children again.
        /// </summary>
        private void BaseSettingsContainerControl_Resize(object sender, EventArgs e)
        {
            layoutRecalculationRequired = true;
            AdjustHeightToContent();
        }

        /// <summary>
        /// The title label is added before this handler is attached, so it is not wired. Settings
        /// and arrow buttons added later are, so an arrow click also triggers the selection
        /// callback.
        /// </summary>
        private void BaseSettingsContainerControl_ControlAdded(object sender, ControlEventArgs e)
        {
            e.Control.Click += Control_Click;
        }

        private void Control_Click(object sender, EventArgs e)
        {
            SelectedCallback?.Invoke(UserData);
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private LabelControl labelControlTitle;

        /// <summary>
        /// Passed to LeftOrRightClicked to say which arrow was pressed.
        /// </summary>
        public enum LeftRightEnum { Left, Right }

        /// <summary>
        /// The title label docks to the top with vertical auto-size, so its height follows its font
        /// and padding. ControlAdded is attached only after the label is added.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlTitle = new DevExpress.XtraEditors.LabelControl();
            this.SuspendLayout();
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.AppearanceHovered.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlTitle.AppearanceHovered.Options.UseFont = true;
            this.labelControlTitle.AppearancePressed.FontStyleDelta = System.Drawing.FontStyle.Bold;
            this.labelControlTitle.AppearancePressed.Options.UseFont = true;
            this.labelControlTitle.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlTitle.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlTitle.Location = new System.Drawing.Point(0, 0);
            this.labelControlTitle.Name = "labelControlTitle";
            this.labelControlTitle.Padding = new System.Windows.Forms.Padding(7, 3, 3, 3);
            this.labelControlTitle.Size = new System.Drawing.Size(150, 19);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "Title";
            // 
            // BaseSettingsContainerControl
            // 
            this.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.Appearance.Options.UseBackColor = true;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.labelControlTitle);
            this.Name = "BaseSettingsContainerControl";
            this.Load += new System.EventHandler(this.BaseSettingsContainerControl_Load);
            this.ControlAdded += new System.Windows.Forms.ControlEventHandler(this.BaseSettingsContainerControl_ControlAdded);
            this.Resize += new System.EventHandler(this.BaseSettingsContainerControl_Resize);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
