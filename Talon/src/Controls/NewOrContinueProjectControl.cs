/*
 * Shows a start screen with three project buttons (new, continue last, open), a connection panel,
 * a trace-view button and a picture that doubles as a hidden developer-settings trigger. Every
 * choice is reported only through the ProjectTypeSelection event as a ProjectSelectionEnum value,
 * and the host acts on it. The host passes the receiver manager to LoadData and calls RefreshData
 * to update the continue button from the stored last project directory. Picture clicks share a
 * counter with a one-second timer, and five clicks without a one-second pause raise the
 * developer-settings selection.
 */
namespace Talon.Controls
{
    using System;
    using QuadaLor.Core;
    using DevExpress.XtraEditors;
    using System.Drawing;
    using System.Windows.Forms;
    using System.Timers;
    using System.Threading;
    using QuadaLor.Language;

    public class NewOrContinueProjectControl : XtraUserControl, CommonControls.IToolForTouchControl
    {
        /// <summary>
        /// this controls which project button is clicked
        /// </summary>
        public enum ProjectSelectionEnum
        {
            /// <summary>
            /// this is for new project
            /// </summary>
            NewProject,

            /// <summary>
            /// this is for continuing last project
            /// </summary>
            ContinueLastProject,

            /// <summary>
            /// this is for opening/loading other project
            /// </summary>
            OpenProject,

            /// <summary>
            ///  this is for open last receiver trace xml file
            /// </summary>
            TraceView,

            /// <summary>
            /// open developer mode settings control
            /// </summary>
            OpenDeveloperModeSettings
        }

        /// <summary>
        /// Receiver manager instance
        /// </summary>
        private IReceiverManager _arrayController;
        /// <summary>
        /// Counts picture clicks in the current burst; it goes back to zero on the fifth click or
        /// when the timer elapses.
        /// </summary>
        private int _numberOfClicks = 0;
        private System.Timers.Timer timer = new System.Timers.Timer();
        /// <summary>
        /// Zero when no click burst is timing; each click below five increments it, so a result of
        /// 1 marks the click that opens a new burst.
        /// </summary>
        private int _timerOngoing;

        private System.ComponentModel.IContainer components = null;
        private DevExpress.Utils.Layout.TablePanel tablePanelMain;
        private LabelControl labelControlTitle;
        private CommonControls.UltraflatButton simpleButtonContinue;
        private CommonControls.UltraflatButton simpleButtonNewProject;
        private CommonControls.UltraflatButton simpleButtonOpenProject;
        private CommonControls.ConnectControl connectControl1;
        private TraceViewButtonControl traceViewButtonControl1;
        private PictureEdit pictureEdit1;

        /// <summary>
        /// constructor, initialize helper
        /// </summary>
        public NewOrContinueProjectControl()
        {
            InitializeComponent();
            InitLanguage();
            // Each click restarts this one-second countdown, so one second is the longest gap
            // allowed between hidden-trigger clicks.
            timer.Interval = 1000;
            timer.Elapsed += new ElapsedEventHandler(Timer_Elapsed);
        }

        /// <summary>
        /// Gets DefaultWidth
        /// </summary>
        public int DefaultWidth { get; private set; }

        /// <summary>
        /// Gets the tool type
        /// </summary>
        public int ToolType
        {
            get
            {
                return 1;
            }
        }

        private DateTime _lastClickTime = DateTime.MinValue;

        /// <summary>
        /// this event is triggered to determine which project button is clicked
        /// </summary>
        public event Action<ProjectSelectionEnum> ProjectTypeSelection;

        /// <summary>
        /// loading data to control
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            _arrayController = arrayController;
            // With no manager the connect panel is disabled and neither child control receives
            // data.
            if (_arrayController == null)
            {
                this.connectControl1.Enabled = false;
            }
            else
            {
                this.connectControl1.LoadData(project, arrayController);
                this.traceViewButtonControl1.LoadData(project, arrayController);
            }
        }

        /// <summary>
        /// used to refresh data when project is changed
        /// </summary>
        public void RefreshData()
        {
            // The plain text and disabled state are kept unless the stored directory is non-empty,
            // exists and yields a non-empty project name.
            string continueLastText = QuadaLor.Language.Resources.ContinueLast_Text;
            bool isEnabled = false;
            if (Talon.Properties.Settings.Default.LastProjectDirectory != null && Talon.Properties.Settings.Default.LastProjectDirectory != "")
            {
                if (System.IO.Directory.Exists(Talon.Properties.Settings.Default.LastProjectDirectory))
                {
                    string lastProjectName = Helper.GetProjectNameFromDirectory(Talon.Properties.Settings.Default.LastProjectDirectory);
                    if (!String.IsNullOrEmpty(lastProjectName))
                    {
                        // The cast binds before the subtraction, so a font size of 8.25 gives
                        // (int)8.25 - 2 = 6 as the first format argument. The project name is the
                        // second.
                        continueLastText = string.Format(QuadaLor.Language.Resources.ContinueLastWithInfo_String, (int)simpleButtonContinue.Font.Size - 2, lastProjectName);
                        isEnabled = true;
                    }
                }
            }
            simpleButtonContinue.Text = continueLastText;
            simpleButtonContinue.Enabled = isEnabled;
        }

        #region helper

        /// <summary>
        /// Replaces the designer's literal texts with localized resources; RefreshData later
        /// overwrites the continue button's text again.
        /// </summary>
        private void InitLanguage()
        {
            labelControlTitle.Text = Resources.ProjectOptions_Text;
            simpleButtonNewProject.Text = Resources.New_Text;
            simpleButtonContinue.Text = Resources.ContinueLast_Text;
            simpleButtonOpenProject.Text = Resources.Open_Text;
        }

        #endregion

        #region events

        /// <summary>
        /// new project button is clicked, or this event trigger is activated to check which types of 
        /// project is clicked.
        /// </summary>
        private void SimpleButtonNewProject_Click(object sender, EventArgs e)
        {
            this.ProjectTypeSelection?.Invoke(ProjectSelectionEnum.NewProject);
        }

        /// <summary>
        /// continue recently project button is clicked, or this event trigger is activated to check which types of 
        /// project is clicked.
        /// </summary>
        private void SimpleButtonContinue_Click(object sender, EventArgs e)
        {
            this.ProjectTypeSelection?.Invoke(ProjectSelectionEnum.ContinueLastProject);
        }

        /// <summary>
        /// open project button is clicked, or this event trigger is activated to check which types of 
        /// project is clicked.
        /// </summary>
        private void SimpleButtonOpenProject_Click(object sender, EventArgs e)
        {
            this.ProjectTypeSelection?.Invoke(ProjectSelectionEnum.OpenProject);
        }

        #endregion

        private void NewOrContinueProjectControl_Load(object sender, EventArgs e)
        {
            // Records the width at load time, after InitializeComponent has set it to 361 under a
            // matching maximum size.
            DefaultWidth = this.Width;
        }

        private void traceViewButtonControl1_Clicked(object sender, EventArgs e)
        {
            ProjectTypeSelection?.Invoke(ProjectSelectionEnum.TraceView);
        }

        /// <summary>
        /// Example: clicks at 0, 0.5, 1.2, 1.8 and 2.4 s are each under a second apart, so the
        /// timer never elapses and the fifth click raises the selection. A pause longer than a
        /// second resets the count.
        /// </summary>
        private void pictureEdit1_MouseClick(object sender, MouseEventArgs e)
        {
            _numberOfClicks++;
            if (_numberOfClicks >= 5)
            {
                // Stopping the timer and clearing the count lets the next burst start from one;
                // _timerOngoing stays nonzero, so later clicks take the restart branch, which also
                // starts the stopped timer.
                timer.Stop();
                _numberOfClicks = 0;
                this.ProjectTypeSelection?.Invoke(ProjectSelectionEnum.OpenDeveloperModeSettings);
            }
            else
            {
                // The first click after a reset turns 0 into 1 and starts the timer. Later clicks
                // give 2, 3 or 4, and Stop followed by Start restarts the full one-second
                // countdown.
                if (Interlocked.Increment(ref _timerOngoing) == 1)
                {
                    timer.Start();
                }
                else
                {
                    timer.Stop();
                    timer.Start();
                }
            }
        }

        /// <summary>
        /// No SynchronizingObject is set, so this handler may run on a thread-pool thread rather
        /// than the UI thread.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping keeps the auto-resetting timer from firing again, and the exchange clears
            // the burst flag so the next click starts a fresh countdown.
            timer.Stop();
            Interlocked.Exchange(ref _timerOngoing, 0);
            _numberOfClicks = 0;
        }

        protected override void Dispose(bool disposing)
        {
            // The timer is stopped and released only while it is running; child components are
            // disposed only on explicit disposal.
            if (timer.Enabled)
            {
                timer.Stop();
                timer = null;
            }

            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region layout

        /// <summary>
        /// Builds a three-column, four-row table. The picture fills the fixed 100-pixel row 0, the
        /// connect panel spans row 1, and the title and trace button share row 2. Row 3 holds new,
        /// continue and open in columns 0, 1 and 2.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewOrContinueProjectControl));
            this.tablePanelMain = new DevExpress.Utils.Layout.TablePanel();
            this.pictureEdit1 = new PictureEdit();
            this.traceViewButtonControl1 = new TraceViewButtonControl();
            this.connectControl1 = new CommonControls.ConnectControl();
            this.simpleButtonOpenProject = new CommonControls.UltraflatButton();
            this.simpleButtonContinue = new CommonControls.UltraflatButton();
            this.simpleButtonNewProject = new CommonControls.UltraflatButton();
            this.labelControlTitle = new LabelControl();
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelMain)).BeginInit();
            this.tablePanelMain.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).BeginInit();
            this.SuspendLayout();
            // 
            // tablePanelMain
            // 
            this.tablePanelMain.Columns.AddRange(new DevExpress.Utils.Layout.TablePanelColumn[] {
                new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
                new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F),
                new DevExpress.Utils.Layout.TablePanelColumn(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
            this.tablePanelMain.Controls.Add(this.pictureEdit1);
            this.tablePanelMain.Controls.Add(this.traceViewButtonControl1);
            this.tablePanelMain.Controls.Add(this.connectControl1);
            this.tablePanelMain.Controls.Add(this.simpleButtonOpenProject);
            this.tablePanelMain.Controls.Add(this.simpleButtonContinue);
            this.tablePanelMain.Controls.Add(this.simpleButtonNewProject);
            this.tablePanelMain.Controls.Add(this.labelControlTitle);
            this.tablePanelMain.Dock = DockStyle.Fill;
            this.tablePanelMain.Location = new Point(0, 0);
            this.tablePanelMain.Name = "tablePanelMain";
            this.tablePanelMain.Rows.AddRange(new DevExpress.Utils.Layout.TablePanelRow[] {
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Absolute, 100F),
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 22F),
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.AutoSize, 26F),
                new DevExpress.Utils.Layout.TablePanelRow(DevExpress.Utils.Layout.TablePanelEntityStyle.Relative, 50F)});
            this.tablePanelMain.Size = new Size(361, 291);
            this.tablePanelMain.TabIndex = 0;
            // 
            // pictureEdit1
            // 
            this.tablePanelMain.SetColumn(this.pictureEdit1, 0);
            this.tablePanelMain.SetColumnSpan(this.pictureEdit1, 3);
            this.pictureEdit1.Dock = DockStyle.Fill;
            this.pictureEdit1.EditValue = resources.GetObject("pictureEdit1.EditValue");
            this.pictureEdit1.Location = new Point(3, 3);
            this.pictureEdit1.Name = "pictureEdit1";
            this.pictureEdit1.Properties.Appearance.BackColor = Color.Transparent;
            this.pictureEdit1.Properties.Appearance.Options.UseBackColor = true;
            this.pictureEdit1.Properties.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pictureEdit1.Properties.ReadOnly = true;
            this.pictureEdit1.Properties.ShowCameraMenuItem = DevExpress.XtraEditors.Controls.CameraMenuItemVisibility.Auto;
            this.pictureEdit1.Properties.ShowMenu = false;
            this.pictureEdit1.Properties.SizeMode = DevExpress.XtraEditors.Controls.PictureSizeMode.Zoom;
            this.tablePanelMain.SetRow(this.pictureEdit1, 0);
            this.pictureEdit1.Size = new Size(355, 94);
            this.pictureEdit1.TabIndex = 6;
            this.pictureEdit1.MouseClick += new MouseEventHandler(this.pictureEdit1_MouseClick);
            // 
            // traceViewButtonControl1
            // 
            this.tablePanelMain.SetColumn(this.traceViewButtonControl1, 2);
            this.traceViewButtonControl1.Location = new Point(244, 154);
            this.traceViewButtonControl1.Name = "traceViewButtonControl1";
            this.tablePanelMain.SetRow(this.traceViewButtonControl1, 2);
            this.traceViewButtonControl1.Size = new Size(114, 18);
            this.traceViewButtonControl1.SuperTip = null;
            this.traceViewButtonControl1.TabIndex = 5;
            this.traceViewButtonControl1.Clicked += new EventHandler(this.traceViewButtonControl1_Clicked);
            // 
            // connectControl1
            // 
            this.connectControl1.Appearance.Font = new Font("Tahoma", 12.95015F, FontStyle.Regular, GraphicsUnit.Point);
            this.connectControl1.Appearance.Options.UseFont = true;
            this.tablePanelMain.SetColumn(this.connectControl1, 0);
            this.tablePanelMain.SetColumnSpan(this.connectControl1, 3);
            this.connectControl1.Location = new Point(6, 106);
            this.connectControl1.Margin = new Padding(6);
            this.connectControl1.Name = "connectControl1";
            this.tablePanelMain.SetRow(this.connectControl1, 1);
            this.connectControl1.Size = new Size(349, 39);
            this.connectControl1.TabIndex = 4;
            // 
            // simpleButtonOpenProject
            // 
            this.tablePanelMain.SetColumn(this.simpleButtonOpenProject, 2);
            this.simpleButtonOpenProject.Dock = DockStyle.Fill;
            this.simpleButtonOpenProject.ImageOptions.Image = Talon.Properties.Resources.projectdirectory_32x32;
            this.simpleButtonOpenProject.ImageOptions.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            this.simpleButtonOpenProject.Location = new Point(244, 178);
            this.simpleButtonOpenProject.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            this.simpleButtonOpenProject.Name = "simpleButtonOpenProject";
            this.tablePanelMain.SetRow(this.simpleButtonOpenProject, 3);
            this.simpleButtonOpenProject.Size = new Size(114, 110);
            this.simpleButtonOpenProject.SizeChangedWhenPressed = false;
            this.simpleButtonOpenProject.TabIndex = 3;
            this.simpleButtonOpenProject.Text = "Open";
            this.simpleButtonOpenProject.Click += new EventHandler(this.SimpleButtonOpenProject_Click);
            // 
            // simpleButtonContinue
            // 
            this.simpleButtonContinue.AllowHtmlDraw = DevExpress.Utils.DefaultBoolean.True;
            this.simpleButtonContinue.Appearance.Options.UseTextOptions = true;
            this.simpleButtonContinue.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.simpleButtonContinue.AppearanceDisabled.Options.UseTextOptions = true;
            this.simpleButtonContinue.AppearanceDisabled.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.simpleButtonContinue.AppearanceHovered.Options.UseTextOptions = true;
            this.simpleButtonContinue.AppearanceHovered.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.simpleButtonContinue.AppearancePressed.Options.UseTextOptions = true;
            this.simpleButtonContinue.AppearancePressed.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.tablePanelMain.SetColumn(this.simpleButtonContinue, 1);
            this.simpleButtonContinue.Dock = DockStyle.Fill;
            this.simpleButtonContinue.ImageOptions.Image = Talon.Properties.Resources.project_32x32;
            this.simpleButtonContinue.ImageOptions.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            this.simpleButtonContinue.Location = new Point(123, 178);
            this.simpleButtonContinue.Name = "simpleButtonContinue";
            this.tablePanelMain.SetRow(this.simpleButtonContinue, 3);
            this.simpleButtonContinue.Size = new Size(114, 110);
            this.simpleButtonContinue.TabIndex = 2;
            this.simpleButtonContinue.Text = "Continue last";
            this.simpleButtonContinue.Click += new EventHandler(this.SimpleButtonContinue_Click);
            // 
            // simpleButtonNewProject
            // 
            this.tablePanelMain.SetColumn(this.simpleButtonNewProject, 0);
            this.simpleButtonNewProject.Dock = DockStyle.Fill;
            this.simpleButtonNewProject.ImageOptions.Image = Talon.Properties.Resources.projectfile_32x32;
            this.simpleButtonNewProject.ImageOptions.ImageToTextAlignment = ImageAlignToText.LeftCenter;
            this.simpleButtonNewProject.Location = new Point(3, 178);
            this.simpleButtonNewProject.Name = "simpleButtonNewProject";
            this.tablePanelMain.SetRow(this.simpleButtonNewProject, 3);
            this.simpleButtonNewProject.Size = new Size(114, 110);
            this.simpleButtonNewProject.TabIndex = 1;
            this.simpleButtonNewProject.Text = "New";
            this.simpleButtonNewProject.Click += new EventHandler(this.SimpleButtonNewProject_Click);
            // 
            // labelControlTitle
            // 
            this.labelControlTitle.Appearance.FontSizeDelta = 1;
            this.labelControlTitle.Appearance.Options.UseFont = true;
            this.labelControlTitle.Appearance.Options.UseTextOptions = true;
            this.labelControlTitle.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControlTitle.AppearanceDisabled.FontSizeDelta = 1;
            this.labelControlTitle.AppearanceDisabled.Options.UseFont = true;
            this.labelControlTitle.AppearanceHovered.FontSizeDelta = 1;
            this.labelControlTitle.AppearanceHovered.Options.UseFont = true;
            this.labelControlTitle.AppearancePressed.FontSizeDelta = 1;
            this.labelControlTitle.AppearancePressed.Options.UseFont = true;
            this.tablePanelMain.SetColumn(this.labelControlTitle, 0);
            this.tablePanelMain.SetColumnSpan(this.labelControlTitle, 2);
            this.labelControlTitle.Location = new Point(3, 156);
            this.labelControlTitle.Name = "labelControlTitle";
            this.tablePanelMain.SetRow(this.labelControlTitle, 2);
            this.labelControlTitle.Size = new Size(87, 14);
            this.labelControlTitle.TabIndex = 0;
            this.labelControlTitle.Text = "Project options:";
            // 
            // NewOrContinueProjectControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tablePanelMain);
            this.MaximumSize = new Size(361, 291);
            this.Name = "NewOrContinueProjectControl";
            this.Size = new Size(361, 291);
            this.Load += new EventHandler(this.NewOrContinueProjectControl_Load);
            ((System.ComponentModel.ISupportInitialize)(this.tablePanelMain)).EndInit();
            this.tablePanelMain.ResumeLayout(false);
            this.tablePanelMain.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureEdit1.Properties)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
