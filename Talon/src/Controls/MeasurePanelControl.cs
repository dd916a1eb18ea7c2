/*
 * Hosts a measurement side panel with a connect control at the top, a project settings view in the
 * middle, and Receivers and trace view buttons at the bottom. LoadData must be called first. It
 * records the project, decides whether the settings edit that project directly or a clone filled
 * with last-used defaults, and subscribes to project and receiver manager events that keep the
 * Receivers button state and the clone in step. The settings view comes from
 * SettingsControlManager, which calls back here to place nested setting controls and to report
 * confirmation. Confirming a new project raises CommandRequested with CreateProject and, unless a
 * handler cancels it, returns the panel to editing the original project.
 */
using CommonControls;
using DevExpress.Utils;
using DevExpress.Utils.Layout;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using QuadaLor.Language;
using RaptorData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace Talon.Controls
{
    /// <summary>
    /// Actions such as opening the receiver list or trace view, creating a project or closing the
    /// panel are not carried out here; each is requested from the host through CommandRequested,
    /// passing the project currently edited.
    /// </summary>
    public class MeasurePanelControl : XtraUserControl, IToolForTouchControl
    {
        /// <summary>
        /// Chooses what LoadData edits: the project passed in (CurrentProjectSettings) or a clone
        /// of it with defaults for a new project (NewProject).
        /// </summary>
        public enum ModeEnum
        {
            CurrentProjectSettings = 0,
            NewProject = 1
        };

        /// <summary>
        /// LoadData reads this, so it must be set before that call; a create that is not cancelled
        /// switches it back to CurrentProjectSettings.
        /// </summary>
        public ModeEnum ToolMode;

        /// <summary>
        /// The settings view currently shown; CreateAndDisplayProjectSettings detaches it from its
        /// parent and builds a replacement on every call.
        /// </summary>
        private SettingContainerListControl _overViewSettings = new SettingContainerListControl();

        /// <summary>
        /// Receiver manager from LoadData; used for the receiver mode, scanning-state events and
        /// SetProject.
        /// </summary>
        private IReceiverManager _arrayController;

        /// <summary>
        /// Half-transparent cover shown for InputForm settings; it is non-null only while that
        /// cover is open.
        /// </summary>
        private Form _overlayForm;
        /// <summary>
        /// The project the settings view edits, and the project passed with every CommandRequested
        /// call.
        /// </summary>
        private IProject _project;
        /// <summary>
        /// Project given on the first LoadData call; in NewProject mode the clone is synced from
        /// it, and it becomes _project again after a create.
        /// </summary>
        private IProject _projectOriginal;

        /// <summary>
        /// Set from the auto-proposed directory when a clone is built; NewProjectConfirmed uses it
        /// as the parent folder when names are not auto-proposed.
        /// </summary>
        private string _projectDirectoryForNewProject;

        private System.ComponentModel.IContainer components;
        private ConnectControl connectControl1;
        private TablePanel tablePanel1;
        private UltraflatButton simpleButtonReceiverList;
        private TraceViewButtonControl traceViewButtonControl1;

        /// <summary>
        /// The layout is built first because InitLanguage writes to a button that
        /// InitializeComponent creates.
        /// </summary>
        public MeasurePanelControl()
        {
            InitializeComponent();
            InitLanguage();
        }

        /// <summary>
        /// Width captured when the control first loads.
        /// </summary>
        public int DefaultWidth { get; private set; }

        public int ToolType
        {
            get { return 2; }
        }

        /// <summary>
        /// Host hook for every action this panel asks for; a handler can set CommandArgs.Cancel to
        /// stop a create.
        /// </summary>
        public event Action<IProject, ApplicationCommandEnum, CommandArgs> CommandRequested;

        /// <summary>
        /// The first call stores the given project P as the original. A later call in
        /// CurrentProjectSettings with null puts P back, points the receiver manager at P and
        /// clears the original, so the call after that records a new original. The subscriptions
        /// and child LoadData calls below use the project argument, not _project, so in NewProject
        /// mode the base project's changes drive the sync handlers.
        /// </summary>
        public void LoadData(IProject project, IReceiverManager arrayController)
        {
            _arrayController = arrayController;

            if (_projectOriginal == null)
            {
                _projectOriginal = project;
            }
            else if (ToolMode == ModeEnum.CurrentProjectSettings && project == null)
            {
                project = _projectOriginal;
                arrayController.SetProject(project, false);
                _projectOriginal = null;
            }

            switch (ToolMode)
            {
                case ModeEnum.CurrentProjectSettings:
                {
                    _project = project;
                }
                break;
                case ModeEnum.NewProject:
                {
                    // NewProject mode edits a clone built from the given project. The receiver
                    // manager stays on the given project, and scanning-state changes are watched so
                    // the clone can pick up receivers found later.
                    _project = CreateProjectWithDefaultSettings(project);
                    arrayController.ScanningStateChangedEvent += ArrayController_ScanningStateChangedEvent;
                }
                break;
            }

            // The connect control is only ever enabled here, and only when the arrays are reported
            // connected.
            if (project.IsArraysOkAndConnected())
                connectControl1.Enabled = true;
            project.ArrayStatusChanged += Project_ArrayStatusChanged;
            project.PropertyChangedEvent += Project_PropertyChangedEvent;
            project.ReceiverList.ListChanged += Receivers_ListChanged;

            connectControl1.LoadData(project, arrayController);
            traceViewButtonControl1.LoadData(project, arrayController);

            // The Receivers button is usable only while the edited project lists at least one
            // receiver.
            SetControlState(simpleButtonReceiverList, (_project.ReceiverList.Count > 0));

            CreateAndDisplayProjectSettings();
        }

        public void RefreshData()
        {
        }

        /// <summary>
        /// Removes nested setting containers, channel lists and wheel lists from the table. The i--
        /// keeps the index on the control that slides into the freed slot, so adjacent matches are
        /// not skipped.
        /// </summary>
        public void ResetToFirstLevel()
        {
            for (int i = 0; i < tablePanel1.Controls.Count; i++)
            {
                Control c = tablePanel1.Controls[i];
                if (c is ContainerControlWithBackOk || c is ChannelListControl || c is WheelListControl)
                {
                    tablePanel1.Controls.RemoveAt(i--);
                }
            }
        }

        /// <summary>
        /// Rebuilds the settings view for _project and the current mode and puts it in row 1,
        /// spanning both columns. Painting is suspended around the swap so the removal and the
        /// addition appear as one change.
        /// </summary>
        private void CreateAndDisplayProjectSettings()
        {
            // A call from another thread is reposted to the UI thread and returns at once, so the
            // rebuild then happens asynchronously.
            if (InvokeRequired)
            {
                BeginInvoke(new Action(() => { CreateAndDisplayProjectSettings(); }));
                return;
            }

            Win32.SuspendPainting(Handle);

            if (_overViewSettings != null && _overViewSettings.Parent != null)
                _overViewSettings.Parent.Controls.Remove(_overViewSettings);

            // The mode selects which settings set is built; the two callbacks passed below let the
            // manager place nested controls and report confirmation.
            SettingsControlManager.SettingsData settingsData = new SettingsControlManager.SettingsData
            {
                SettingType =
                    ToolMode == ModeEnum.NewProject ? SettingsTypeEnum.NewProject : SettingsTypeEnum.ProjectSettings,
                Project = _project,
                Clear = true,
                SettingObject = null
            };

            // The settings are created for the table's current width.
            _overViewSettings = SettingsControlManager.CreateSettings(settingsData, tablePanel1.Width,
                SettingControlLocationRequest, SettingsConfirmedForNewProject);
            _overViewSettings.Dock = DockStyle.Fill;
            _overViewSettings.BringToFront();

            SuspendLayout();
            tablePanel1.SuspendLayout();
            Control currentControl;

            // For a new project the settings are wrapped in a titled container with a back button,
            // and its own title replaces the settings title. The container's name lets the else
            // branch find it later, and its closing goes to NewProjectConfirmed.
            if (ToolMode == ModeEnum.NewProject)
            {
                ContainerControlWithConfirmCancel containerControlNewProject = new ContainerControlWithConfirmCancel
                {
                    Name = "NewProject",
                    BackOption = ContainerControlWithConfirmCancel.BackOptionEnum.WithBackButton,
                    Title = "New project",
                    Dock = DockStyle.Fill
                };
                containerControlNewProject.AddControl(_overViewSettings, null);
                _overViewSettings.Title = null;

                containerControlNewProject.OnClosing += NewProjectConfirmed;

                currentControl = containerControlNewProject;
            }
            else
            {
                // In CurrentProjectSettings, any NewProject container left from an earlier
                // new-project view is found by name and removed so it does not stay beside the
                // plain settings.
                Control[] tmpNewProject = tablePanel1.Controls.Find("NewProject", false);

                if (tmpNewProject != null && tmpNewProject.Length > 0)
                    tablePanel1.Controls.Remove(tmpNewProject[0]);

                currentControl = _overViewSettings;
            }

            tablePanel1.Controls.Add(currentControl);
            // Row 1 is the middle relative row between the connect control and the bottom buttons.
            tablePanel1.SetCell(currentControl, 1, 0);
            tablePanel1.SetColumnSpan(currentControl, 2);

            ResumeLayout();
            tablePanel1.ResumeLayout();

            _overViewSettings.Refresh();
            Win32.ResumePainting(Handle);

            SetControlState(simpleButtonReceiverList, (_project.ReceiverList.Count > 0));

            Invalidate();
        }

        /// <summary>
        /// Clones the base project and overwrites positioning, bit mode, trigger, name, wheel,
        /// channel configuration and sample settings with last-used application settings or core
        /// defaults. The clone is returned without being handed to the receiver manager.
        /// </summary>
        private ProjectInfo CreateProjectWithDefaultSettings(IProject baseProject)
        {
            Logger.WriteLog(LogLevelEnum.Info,
                $"Create project! base:{(baseProject == null ? "Null" : baseProject.ProjectDirectory)}, Wheels:{(CoreService.DefinedWheels == null ? 0 : CoreService.DefinedWheels.Count)}");

            // Every setting below is written on the returned clone, not on baseProject.
            ProjectInfo projectInfo = (ProjectInfo) baseProject.Clone(true);
            projectInfo.PositioningSystem = (PositioningSystemEnum) Properties.Settings.Default.LastSetPositioningSystem;

            projectInfo.BitMode = Properties.Settings.Default.DefaultBitMode;

            projectInfo.TriggerIntervalTime = Properties.Settings.Default.LastSetTriggerTimeInterval;
            projectInfo.TriggerDistanceInMetersForWheel = Properties.Settings.Default.LastSetWheelTriggerDistance;
            projectInfo.TriggerSourceType = (TriggerSourceEnum) (int) Properties.Settings.Default.LastSetTriggerType;

            if (_arrayController.ReceiverMode != ReceiverConfigurationModeEnum.OneReceiver &&
                projectInfo.TriggerSourceType == TriggerSourceEnum.Wheel)
            {
                projectInfo.TriggerSourceType = TriggerSourceEnum.Wheel;
            }

            // These progress messages are written only when the UI events bit is set in the debug
            // level.
            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.UIevents) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Created project! Continue with assigning  directory");
            }

            // Directory
            _projectDirectoryForNewProject = Helper.GetAutoProposedProjectDirectory();
            // The name is taken from the last segment of the proposed directory, so a proposal
            // ending in Proj7 gives the name Proj7; otherwise it stays null for the user to fill
            // in, and NewProjectConfirmed refuses to go on while it is empty.
            if (Properties.Settings.Default.AutoProposeProjectName)
            {
                projectInfo.Name = Path.GetFileName(_projectDirectoryForNewProject);
            }
            else
            {
                projectInfo.Name = null; // Project name is irrelevant
            }

            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.UIevents) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Created project! Continue with assigning wheel configuration");
            }

            // Wheel
            if (CoreService.DefinedWheels != null && CoreService.DefinedWheels.Count > 0)
            {
                Guid wheelId = Properties.Settings.Default.LastSelectedWheelId;
                if (wheelId == Guid.Empty)
                    projectInfo.WheelConfiguration = CoreService.DefinedWheels[0];
                else
                {
                    projectInfo.WheelConfiguration = CoreService.DefinedWheels.FirstOrDefault(o => o.Id == wheelId);
                    if (projectInfo.WheelConfiguration == null)
                        projectInfo.WheelConfiguration = CoreService.DefinedWheels[0];
                }
            }

            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.UIevents) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Created project! Continue with assigning channel configuration");
            }

            // Channels
            if (CoreService.DefinedChannelConfigurations != null && CoreService.DefinedChannelConfigurations.Count > 0)
            {
                Guid channelId = Properties.Settings.Default.LastSelectedChannelConfiguration;
                // Only array configurations with a real id that are not Reconstructed can be chosen.
                // When receivers are known, the list is narrowed to the current receiver or
                // generic ones (ReceiverId 0) with exactly the current swath channel count. The
                // list may end up empty.
                List<IChannelConfigurationForArray> channelConfigurations =
                    CoreService.DefinedChannelConfigurations.Where(o =>
                        o.Id != Guid.Empty && (o.ConfigurationType != ConfigurationTypeEnum.Reconstructed)).ToList();
                // For example, with CurrentReceiverId 3 and 16 channels for the current swath,
                // only configurations with ReceiverId 0 or 3 and Count 16 remain.
                if (baseProject.ReceiverList.Count > 0)
                {
                    channelConfigurations = channelConfigurations.Where(o =>
                        ((o.ReceiverId == 0 || o.ReceiverId == baseProject.CurrentReceiverId) &&
                         (o.Count == baseProject.ChannelCountForCurrentSwath))).ToList();
                }

                // With no stored choice, the cloned configuration is kept unless it is Reconstructed.
                // In that case it is replaced by the first candidate, or by null when there is
                // none.
                if (channelId == Guid.Empty)
                {
                    // No Channel configuration selected (YET)
                    if (projectInfo.ChannelConfiguration != null &&
                        projectInfo.ChannelConfiguration.ConfigurationType == ConfigurationTypeEnum.Reconstructed)
                    {
                        // A single array is selected (no configurations is selected), but we are restricted on channel config.
                        projectInfo.ChannelConfiguration =
                            (channelConfigurations == null || channelConfigurations.Count == 0)
                                ? null
                                : channelConfigurations[0];
                    }
                }
                else
                {
                    // A Channel configuration is selected LAST TIME
                    IChannelConfigurationForArray chConf =
                        channelConfigurations.FirstOrDefault(o => o.Id == channelId);
                    if (chConf != null)
                        projectInfo.ChannelConfiguration = chConf;

                    // If the stored id is no longer a candidate, the cloned configuration stays,
                    // but only if it is not Reconstructed.
                    if (projectInfo.ChannelConfiguration == null ||
                        projectInfo.ChannelConfiguration.ConfigurationType == ConfigurationTypeEnum.Reconstructed)
                    {
                        // We have not selected a valid Channel configuration, so we try and set one
                        projectInfo.ChannelConfiguration =
                            (channelConfigurations == null || channelConfigurations.Count == 0)
                                ? null
                                : channelConfigurations[0];
                    }
                }
            }

            if ((MainForm._debugLogLevel & DebugLoggingLevelsEnum.UIevents) != 0)
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Created project! Set default samples");
            }

            // Default Samples.

            if (projectInfo.ChannelConfiguration != null)
            {
                CoreService.SampleAndDistanceInfo sampleAndDistanceInfo =
                    CoreService.GetDefaultSamplesAndPointDistanceForRaptorSystemType(projectInfo.ChannelConfiguration
                        .ReceiverId);

                if (sampleAndDistanceInfo != null)
                {
                    projectInfo.Samples = sampleAndDistanceInfo.Samples;
                    projectInfo.TriggerDistanceInMetersForWheel = sampleAndDistanceInfo.PointDistance;
                }
                else
                {
                    projectInfo.Samples = 512; // SET TO SOMETHING SANE

                    projectInfo.TriggerDistanceInMetersForWheel =
                        Properties.Settings.Default.LastSetWheelTriggerDistance; // SET TO SOMETHING SANE
                }
            }
            else
            {
                // Set default for first receiver configuration, if no receiver has been selected.
                CoreService.SampleAndDistanceInfo sampleAndDistanceInfo =
                    CoreService.GetDefaultSamplesAndPointDistanceForRaptorSystemType(projectInfo.CurrentReceiverId);
                // With no channel configuration and no core defaults, the cloned samples and the
                // last-set wheel distance from above stay.
                if (sampleAndDistanceInfo != null)
                {
                    projectInfo.TriggerDistanceInMetersForWheel = sampleAndDistanceInfo.PointDistance;
                    projectInfo.Samples = sampleAndDistanceInfo.Samples;
                }
            }

            return projectInfo;
        }

        private void InitLanguage()
        {
            simpleButtonReceiverList.Text = Resources.Receivers_Text;
        }

        /// <summary>
        /// Callback from SettingsControlManager that places a nested setting control in one of
        /// three ways. A null control means close the overlay: it is unsubscribed, disposed and
        /// cleared, and nothing else happens.
        /// </summary>
        private void SettingControlLocationRequest(Control control, string caption,
            SettingsControlManager.ControlTypeEnum controlType, Action<object, CloseWithObjectEventArgs> settingClosed)
        {
            if (control == null)
            {
                if (_overlayForm != null)
                {
                    _overlayForm.Click -= OverlayForm_Click;
                    _overlayForm.Dispose();
                    _overlayForm = null;
                }

                return;
            }

            Win32.SuspendPainting(Handle);

            switch (controlType)
            {
                // The control is wrapped in a titled container with a back button and shown
                // relative to the connect control through ShowInParent; settingClosed, if given,
                // is told when that container closes.
                case SettingsControlManager.ControlTypeEnum.SettingsWithBackButton:
                {
                    ContainerControlWithBackOk ccwb = new ContainerControlWithBackOk
                    {
                        BackOption = ContainerControlWithBackOk.BackOptionEnum.WithBackButton,
                        Title = caption
                    };

                    ccwb.AddControl(control, null);
                    ccwb.ShowInParent(connectControl1, caption, true, 2, false, false);
                    if (settingClosed != null)
                        ccwb.OnClosing += settingClosed;
                }
                    break;
                case SettingsControlManager.ControlTypeEnum.SettingsWithoutBackButton:
                {
                    // The control is placed from the connect control's row (0 if that row is
                    // negative) across three rows and every column, so it covers the panel, and it
                    // is raised above the existing controls.
                    Control parent = this.tablePanel1;
                    control.Dock = DockStyle.Fill;
                    TablePanel tablePanel = parent as TablePanel;
                    if (tablePanel != null)
                    {
                        int col = 0;
                        int row = tablePanel.GetRow(this.connectControl1);
                        if (row < 0)
                            row = 0;
                        tablePanel.SetColumn(control, col);
                        tablePanel.SetRow(control, row);
                        tablePanel.SetRowSpan(control, 3);
                        tablePanel.SetColumnSpan(control, tablePanel.Columns.Count - col);
                        parent.Controls.Add(control);
                    }

                    control.BringToFront();
                }
                    break;
                // A black, half-opaque, borderless form is sized to this control, placed at its
                // screen position and owned by it. Clicking the form closes it through
                // OverlayForm_Click.
                case SettingsControlManager.ControlTypeEnum.InputForm:
                {
                    _overlayForm = new Form
                    {
                        StartPosition = FormStartPosition.Manual,
                        FormBorderStyle = FormBorderStyle.None,
                        Opacity = 0.5,
                        BackColor = Color.Black,
                        Size = Size,
                        Location = Parent.PointToScreen(Location),
                        ShowInTaskbar = false
                    };
                    _overlayForm.Click += OverlayForm_Click;
                    _overlayForm.Show(this);
                }
                    break;
            }

            Win32.ResumePainting(Handle);
            control.Refresh();
            Refresh();
        }

        /// <summary>
        /// Closes the dimming overlay by sending the null-control request.
        /// </summary>
        private void OverlayForm_Click(object sender, EventArgs e)
        {
            SettingControlLocationRequest(null, null, SettingsControlManager.ControlTypeEnum.InputForm, null);
        }

        /// <summary>
        /// The Enabled change is marshalled to the control's thread when needed, so the receiver
        /// list and array status handlers can call this from any thread.
        /// </summary>
        private void SetControlState(Control ctrl, bool enabled)
        {
            if (ctrl.InvokeRequired)
            {
                ctrl.BeginInvoke(new Action(() => { SetControlState(ctrl, enabled); }));
                return;
            }

            ctrl.Enabled = enabled;
        }

        /// <summary>
        /// Rescales the button image to a square whose side is the height Helper.GetImageHeight
        /// derives from the button height. It does so only when the current image height differs,
        /// so repeated resizes at the same height change nothing.
        /// </summary>
        private void SimpleButtonTraceView_Resize(object sender, EventArgs e)
        {
            SimpleButton sb = (SimpleButton) sender;

            int h1 = Helper.GetImageHeight(sb.Height);
            int h2 = sb.ImageOptions.GetImageSize().Height;

            if (h1 != h2)
            {
                Bitmap image = new Bitmap(sb.ImageOptions.Image, new Size(h1, h1));
                sb.ImageOptions.Image = image;
            }
        }

        private void SimpleButtonSurfaceFeatureManager_Click(object sender, EventArgs e)
        {
            CommandRequested?.Invoke(_project, ApplicationCommandEnum.SurfaceFeatureManager, null);
        }

        private void MeasurePanelControl_Load(object sender, EventArgs e)
        {
            DefaultWidth = Width;
        }

        private void Project_ArrayStatusChanged(int arrayIndex, ArrayStatusEnum obj)
        {
            SetControlState(simpleButtonReceiverList, (_project.ReceiverList.Count > 0));
        }

        private void SimpleButtonTraceView_Click(object sender, EventArgs e)
        {
            CommandRequested?.Invoke(_project, ApplicationCommandEnum.TraceView, null);
        }

        private void SimpleButtonReceiverList_Click(object sender, EventArgs e)
        {
            CommandRequested?.Invoke(_project, ApplicationCommandEnum.ReceiverList, null);
        }

        /// <summary>
        /// Confirmation callback from the settings manager. On OK the project directory becomes a
        /// sibling of the auto-proposed directory named after the project: a proposal Root\Proj7
        /// with the name Road gives Root\Road. Any other result asks the host to close the panel.
        /// Nothing is requested at all when no handler is attached.
        /// </summary>
        private void SettingsConfirmedForNewProject(object sender, DialogResult result)
        {
            if (CommandRequested == null) return;

            if (result == DialogResult.OK)
            {
                _projectDirectoryForNewProject = Path.GetDirectoryName(Helper.GetAutoProposedProjectDirectory());
                _projectDirectoryForNewProject = Path.Combine(_projectDirectoryForNewProject, _project.Name);

                CommandArgs ca = new CommandArgs {Arguments = new object[] {_project, _projectDirectoryForNewProject}};
                CommandRequested.Invoke(_project, ApplicationCommandEnum.CreateProject, ca);
                // If a handler set Cancel, the mode and the view stay as they are.
                if (!ca.Cancel)
                {
                    if (ToolMode == ModeEnum.NewProject)
                    {
                        // _project goes back to the original and the scanning handler is removed,
                        // so later scans no longer copy receivers into the finished clone.
                        _project = _projectOriginal;
                        ToolMode = ModeEnum.CurrentProjectSettings;
                        _arrayController.ScanningStateChangedEvent -= ArrayController_ScanningStateChangedEvent;
                    }

                    CreateAndDisplayProjectSettings();
                }
            }
            else
            {
                CommandRequested?.Invoke(_project, ApplicationCommandEnum.CloseControls, null);
            }
        }

        /// <summary>
        /// Closing handler of the NewProject container; setting e.Cancel keeps the container open.
        /// </summary>
        private void NewProjectConfirmed(object sender, CloseWithObjectEventArgs e)
        {
            if (e.Result == DialogResult.OK)
            {
                // With an empty name the container stays open and an error is shown before any
                // directory is built.
                if (string.IsNullOrEmpty(_project.Name))
                {
                    e.Cancel = true;
                    XtraMessageBox.Show(Resources.Error_EmptyProjectName_Text, Resources.ProjectName_Text,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);

                    return;
                }

                _project.Name = _project.Name.Trim();

                string projectDirectory;
                // With auto-proposed names the folder sits beside the proposed directory;
                // otherwise it is made inside the proposed directory itself, for example
                // Root\Proj7\Road instead of Root\Road.
                if (Properties.Settings.Default.AutoProposeProjectName)
                {
                    projectDirectory = Path.GetDirectoryName(Helper.GetAutoProposedProjectDirectory());
                    projectDirectory = Path.Combine(projectDirectory, _project.Name);
                }
                else
                {
                    projectDirectory = Path.Combine(_projectDirectoryForNewProject, _project.Name);
                }

                CommandArgs ca = new CommandArgs {Arguments = new object[] {_project, projectDirectory}};
                CommandRequested.Invoke(_project, ApplicationCommandEnum.CreateProject, ca);
                e.Cancel = ca.Cancel;
                if (!ca.Cancel)
                {
                    if (ToolMode == ModeEnum.NewProject)
                    {
                        _project = _projectOriginal;
                        ToolMode = ModeEnum.CurrentProjectSettings;
                        _arrayController.ScanningStateChangedEvent -= ArrayController_ScanningStateChangedEvent;
                        // Unlike SettingsConfirmedForNewProject, this hands the original project
                        // to the receiver manager (LoadData leaves the manager on it).
                        _arrayController.SetProject(_project, false);
                    }

                    CreateAndDisplayProjectSettings();
                }
            }
            else
            {
                CommandRequested.Invoke(_project, ApplicationCommandEnum.CloseControls, null);
            }
        }

        /// <summary>
        /// When scanning returns to None in NewProject mode, the receivers and channels now on the
        /// original project are copied into the clone, so the new project reflects receivers found
        /// while it was open.
        /// </summary>
        private void ArrayController_ScanningStateChangedEvent(object sender, StateForScanningEnum e)
        {
            if (e == StateForScanningEnum.None && ToolMode == ModeEnum.NewProject)
            {
                _project.SetReceiversList(_projectOriginal.ReceiverList);
                _projectOriginal.CloneChannels(_project);
            }
        }

        /// <summary>
        /// Keeps the clone in step with the base project for channel count and samples; in
        /// CurrentProjectSettings nothing is copied.
        /// </summary>
        private void Project_PropertyChangedEvent(string obj)
        {
            switch (obj)
            {
                case "ChannelCountForCurrentSwath":
                {
                    if (ToolMode == ModeEnum.NewProject)
                        _projectOriginal.CloneChannels(_project);
                }
                    break;
                case "Samples":
                {
                    if (ToolMode == ModeEnum.NewProject)
                        _project.Samples = _projectOriginal.Samples;
                }
                    break;
            }
        }

        /// <summary>
        /// Refreshes the Receivers button whenever the receiver list changes.
        /// </summary>
        private void Receivers_ListChanged()
        {
            SetControlState(simpleButtonReceiverList, (_project.ReceiverList.Count > 0));
        }

        /// <summary>
        /// Releases the designer components before the base class disposal.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Lays out two equal columns and three rows. The connect control sits in row 0, row 1 is
        /// left for the settings view, and the Receivers and trace view buttons share the
        /// auto-sized row 2. The Receivers button starts disabled until LoadData finds receivers.
        /// </summary>
        private void InitializeComponent()
        {
            tablePanel1 = new TablePanel();
            traceViewButtonControl1 = new TraceViewButtonControl();
            simpleButtonReceiverList = new UltraflatButton();
            connectControl1 = new ConnectControl();
            ((System.ComponentModel.ISupportInitialize) tablePanel1).BeginInit();
            tablePanel1.SuspendLayout();
            SuspendLayout();
            //
            // tablePanel1
            //
            tablePanel1.Columns.AddRange(new TablePanelColumn[]
            {
                new TablePanelColumn(TablePanelEntityStyle.Relative, 50F),
                new TablePanelColumn(TablePanelEntityStyle.Relative, 50F)
            });
            tablePanel1.Controls.Add(traceViewButtonControl1);
            tablePanel1.Controls.Add(simpleButtonReceiverList);
            tablePanel1.Controls.Add(connectControl1);
            tablePanel1.Dock = DockStyle.Fill;
            tablePanel1.Location = new Point(0, 0);
            tablePanel1.Name = "tablePanel1";
            tablePanel1.Rows.AddRange(new TablePanelRow[]
            {
                new TablePanelRow(TablePanelEntityStyle.Relative, 5F),
                new TablePanelRow(TablePanelEntityStyle.Relative, 30F),
                new TablePanelRow(TablePanelEntityStyle.AutoSize, 26F)
            });
            tablePanel1.Size = new Size(570, 478);
            tablePanel1.TabIndex = 0;
            //
            // traceViewButtonControl1
            //
            tablePanel1.SetColumn(traceViewButtonControl1, 1);
            traceViewButtonControl1.Location = new Point(288, 447);
            traceViewButtonControl1.Name = "traceViewButtonControl1";
            tablePanel1.SetRow(traceViewButtonControl1, 2);
            traceViewButtonControl1.Size = new Size(279, 28);
            traceViewButtonControl1.SuperTip = null;
            traceViewButtonControl1.TabIndex = 8;
            traceViewButtonControl1.Clicked += SimpleButtonTraceView_Click;
            //
            // simpleButtonReceiverList
            //
            tablePanel1.SetColumn(simpleButtonReceiverList, 0);
            simpleButtonReceiverList.Enabled = false;
            simpleButtonReceiverList.Location = new Point(3, 447);
            simpleButtonReceiverList.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.UltraFlat;
            simpleButtonReceiverList.Name = "simpleButtonReceiverList";
            tablePanel1.SetRow(simpleButtonReceiverList, 2);
            simpleButtonReceiverList.Size = new Size(279, 28);
            simpleButtonReceiverList.SizeChangedWhenPressed = false;
            simpleButtonReceiverList.TabIndex = 6;
            simpleButtonReceiverList.Text = "Receivers";
            simpleButtonReceiverList.Click += SimpleButtonReceiverList_Click;
            //
            // connectControl1
            //
            connectControl1.Appearance.Font = new Font("Tahoma", 38.2874F, FontStyle.Regular, GraphicsUnit.Point);
            connectControl1.Appearance.Options.UseFont = true;
            tablePanel1.SetColumn(connectControl1, 0);
            tablePanel1.SetColumnSpan(connectControl1, 3);
            connectControl1.Location = new Point(5, 5);
            connectControl1.Margin = new Padding(5, 5, 5, 5);
            connectControl1.Name = "connectControl1";
            tablePanel1.SetRow(connectControl1, 0);
            connectControl1.Size = new Size(560, 53);
            connectControl1.TabIndex = 0;
            //
            // MeasurePanelControl
            //
            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(tablePanel1);
            DoubleBuffered = true;
            Name = "MeasurePanelControl";
            Size = new Size(570, 478);
            Load += MeasurePanelControl_Load;
            ((System.ComponentModel.ISupportInitialize) tablePanel1).EndInit();
            tablePanel1.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
