/*
 * Lets the user choose which directions a zoom may change, using two check boxes, and ask for a
 * zoom reset with a button. The check boxes are the only state the control holds. Each check box
 * change rewrites the info label and raises ZoomLockedEvent with both current flags. The button
 * raises ResetZoomEvent and changes nothing else.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace CommonControls
{
    /// <summary>
    /// Zoom options for a single trace view: which directions a rubber band zoom may change, and
    /// a button that resets the zoom.
    /// </summary>
    public class ZoomControl : XtraUserControl
    {
        #region Variables
        private IContainer components;
        private LabelControl labelControlInfo;
        private CheckEdit checkEditHorizontal;
        private CheckEdit checkEditVertical;
        private SimpleButton simpleButtonReset;
        #endregion

        #region Constructor
        public ZoomControl()
        {
            InitializeComponent();
            // This must run after InitializeComponent because it writes to labelControlInfo; both
            // boxes start checked, so the label first names horizontal and vertical.
            UpdateInfoText();
        }
        #endregion

        #region Events
        /// <summary>
        /// Raised when a direction is switched on or off: (horizontal, vertical), true where the
        /// zoom may change.
        /// </summary>
        public event Action<bool, bool> ZoomLockedEvent;

        /// <summary>
        /// Raised when the user asks to go back to no zoom.
        /// </summary>
        public event Action ResetZoomEvent;
        #endregion

        #region Public Properties
        public bool ZoomHorizontal
        {
            get => checkEditHorizontal.Checked;
            set => checkEditHorizontal.Checked = value;
        }

        public bool ZoomVertical
        {
            get => checkEditVertical.Checked;
            set => checkEditVertical.Checked = value;
        }
        #endregion

        #region Private Methods
        private void UpdateInfoText()
        {
            string options;
            if (ZoomHorizontal && ZoomVertical)
                options = "horizontal and vertical";
            else if (ZoomHorizontal)
                options = "horizontal";
            else if (ZoomVertical)
                options = "vertical";
            else
                options = "none";
            // For example, with only the vertical box checked, the text "vertical" is formatted
            // into Resources.ZoomInfo_String.
            labelControlInfo.Text = string.Format(Resources.ZoomInfo_String, options);
        }

        private void CheckEdit_CheckedChanged(object sender, EventArgs e)
        {
            UpdateInfoText();
            // Both flags are sent, not only the one that changed, so a subscriber always gets the
            // full state; setting ZoomHorizontal or ZoomVertical from code to a new value also
            // ends up here.
            ZoomLockedEvent?.Invoke(ZoomHorizontal, ZoomVertical);
        }

        private void SimpleButtonReset_Click(object sender, EventArgs e)
        {
            ResetZoomEvent?.Invoke();
        }
        #endregion

        #region Component Designer generated code
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Checked is set to true before CheckedChanged is hooked up, so building the control
        /// raises no ZoomLockedEvent; the controls are added bottom-up because with Dock Top the
        /// last one added is stacked at the top.
        /// </summary>
        private void InitializeComponent()
        {
            this.labelControlInfo = new DevExpress.XtraEditors.LabelControl();
            this.checkEditHorizontal = new DevExpress.XtraEditors.CheckEdit();
            this.checkEditVertical = new DevExpress.XtraEditors.CheckEdit();
            this.simpleButtonReset = new DevExpress.XtraEditors.SimpleButton();
            this.SuspendLayout();
            // 
            // labelControlInfo
            // 
            this.labelControlInfo.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControlInfo.Dock = System.Windows.Forms.DockStyle.Top;
            this.labelControlInfo.Name = "labelControlInfo";
            this.labelControlInfo.Padding = new System.Windows.Forms.Padding(5);
            this.labelControlInfo.Size = new System.Drawing.Size(331, 50);
            // 
            // checkEditHorizontal
            // 
            this.checkEditHorizontal.Checked = true;
            this.checkEditHorizontal.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkEditHorizontal.Name = "checkEditHorizontal";
            this.checkEditHorizontal.Text = "Zoom horizontal";
            this.checkEditHorizontal.Size = new System.Drawing.Size(331, 27);
            this.checkEditHorizontal.CheckedChanged += new System.EventHandler(this.CheckEdit_CheckedChanged);
            // 
            // checkEditVertical
            // 
            this.checkEditVertical.Checked = true;
            this.checkEditVertical.Dock = System.Windows.Forms.DockStyle.Top;
            this.checkEditVertical.Name = "checkEditVertical";
            this.checkEditVertical.Text = "Zoom vertical";
            this.checkEditVertical.Size = new System.Drawing.Size(331, 27);
            this.checkEditVertical.CheckedChanged += new System.EventHandler(this.CheckEdit_CheckedChanged);
            // 
            // simpleButtonReset
            // 
            this.simpleButtonReset.Dock = System.Windows.Forms.DockStyle.Top;
            this.simpleButtonReset.Name = "simpleButtonReset";
            this.simpleButtonReset.Size = new System.Drawing.Size(331, 40);
            this.simpleButtonReset.Text = "Reset zoom";
            this.simpleButtonReset.Click += new System.EventHandler(this.SimpleButtonReset_Click);
            // 
            // ZoomControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 23F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonReset);
            this.Controls.Add(this.checkEditVertical);
            this.Controls.Add(this.checkEditHorizontal);
            this.Controls.Add(this.labelControlInfo);
            this.Name = "ZoomControl";
            this.Size = new System.Drawing.Size(331, 149);
            this.ResumeLayout(false);
        }
        #endregion
    }
}
