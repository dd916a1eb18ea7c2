/*
 * Provides a touch-toolbar button that raises Clicked when pressed and enables itself only when no
 * measurement is running and the project has a directory. LoadData stores the project and
 * subscribes to measurement start/stop and directory-change events. Each of those events re-checks
 * the enabled state through UpdateUI, and so does LoadData. LoadData must run first, since
 * UpdateUI reads the stored project.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using CommonControls;

namespace Talon.Controls
{
    public class SwathListButtonControl : XtraUserControl, IToolForTouchControl
    {
        private System.ComponentModel.IContainer components;
        private UltraflatButton simpleButtonSwathList;

        public SwathListButtonControl()
        {
            this.InitializeComponent();
            this.InitLanguage();
        }

        /// <summary>
        /// Set from the control's width in the Load handler.
        /// </summary>
        public int DefaultWidth { get; private set; }

        public DevExpress.Utils.SuperToolTip SuperTip
        {
            get => this.simpleButtonSwathList.SuperTip; 
            set => this.simpleButtonSwathList.SuperTip = value;
        }
        public int ToolType => 10;
        /// <summary>
        /// Forwarded to the inner button, so InitLanguage relabels the visible button instead of
        /// the user control.
        /// </summary>
        public override string Text
        {
            get => this.simpleButtonSwathList.Text;
            set => this.simpleButtonSwathList.Text = value;
        }
        public event EventHandler Clicked;

        IProject Project;

        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            this.Project = project;

            arrayController.StartAndStopMeasureProgressEvent += new Action<MeasureStartAndStopStatesEnum, MeasureEventArgs>(this.ArrayController_StartAndStopMeasureProgressEvent);

            project.ProjectDirectoryChangedEvent += new Action(this.Project_ProjectDirectoryChangedEvent);

            this.UpdateUI();
        }

        public void RefreshData()
        {
        }

        void InitLanguage()
        {
            this.Text = Resources.SwathList_Text;
        }

        private void UpdateUI()
        {
            // Events may arrive on another thread, so the call is posted to the button's thread
            // and run again there.
            if (this.simpleButtonSwathList.InvokeRequired ==true)
            {
                this.simpleButtonSwathList.BeginInvoke(new Action(() =>
                {
                    UpdateUI();
                }));
                return;
            }
            // For example, a project with a directory and no ongoing measurement enables the
            // control, while an empty directory disables it even when idle.
            this.Enabled = !this.Project.ProjectStatus.MeasureOngoing && !string.IsNullOrEmpty(this.Project.ProjectDirectory);
        }

        private void MarkerControl_Load(object sender, EventArgs e)
        {
            this.DefaultWidth = this.Width;
            this.Font = this.simpleButtonSwathList.Font;
        }

        private void SimpleButtonMarker_Resize(object sender, EventArgs e)
        {
        }
        private void SimpleButtonSwathList_Click(object sender, EventArgs e)
        {
            // Re-raises the click with this control as sender, not the inner button.
            Clicked?.Invoke(this, new EventArgs());
        }

        void ArrayController_StartAndStopMeasureProgressEvent(MeasureStartAndStopStatesEnum arg1, MeasureEventArgs arg2)
        {
            this.UpdateUI();
        }

        void Project_ProjectDirectoryChangedEvent()
        {
            this.UpdateUI();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The button fills the 150x59 control, and InitLanguage later replaces its designer text.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SwathListButtonControl));
            this.simpleButtonSwathList = new UltraflatButton();
            this.SuspendLayout();
            // 
            // simpleButtonSwathList
            // 
            this.simpleButtonSwathList.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.simpleButtonSwathList.Appearance.Options.UseTextOptions = true;
            this.simpleButtonSwathList.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.NoWrap;
            this.simpleButtonSwathList.Dock = DockStyle.Fill;
            this.simpleButtonSwathList.ImageOptions.Image = ((Image)(resources.GetObject("simpleButtonSwathList.ImageOptions.Image")));
            this.simpleButtonSwathList.ImageOptions.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            this.simpleButtonSwathList.Location = new Point(0, 0);
            this.simpleButtonSwathList.Name = "simpleButtonSwathList";
            this.simpleButtonSwathList.Size = new Size(150, 59);
            this.simpleButtonSwathList.TabIndex = 0;
            this.simpleButtonSwathList.Text = "Swath list";
            this.simpleButtonSwathList.Click += new EventHandler(this.SimpleButtonSwathList_Click);
            this.simpleButtonSwathList.Resize += new EventHandler(this.SimpleButtonMarker_Resize);
            // 
            // SwathListButtonControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.simpleButtonSwathList);
            this.Name = "SwathListButtonControl";
            this.Size = new Size(150, 59);
            this.Load += new EventHandler(this.MarkerControl_Load);
            this.ResumeLayout(false);
        }
    }
}
