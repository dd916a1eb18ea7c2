/*
 * Shows a project picker: recent projects grouped by how long ago they were used, plus buttons
 * that replace the picker with an open-project or new-project control. On load, the recent-project
 * entries are sorted newest first and placed into age groups in the accordion. Clicking an entry
 * whose directory still exists sets SelectedProject and closes the dialog with OK. The buttons set
 * ProjectDialogType, whose setter loads the matching control with projectInfo. When the dialog
 * closes with OK, that control's SelectedProject becomes the result.
 */
using DevExpress.XtraBars.Navigation;
using RaptorData;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Talon.Controls;
using Talon.Properties;
using CommonControls;
using DevExpress.XtraEditors;

namespace Talon.DialogBoxes {
    public partial class ProjectForm : XtraForm {
        /// <summary>
        /// The control shown in panelControlMain, or null while the dialog is still in the Select
        /// state; ProjectForm_FormClosing reads its result.
        /// </summary>
        private IProjectControl ProjectControl;
        private ProjectDialogTypeEnum projectDialogType;
        /// <summary>
        /// The dialog's result for the caller, set by a recent-item click or, on an OK close,
        /// copied from ProjectControl.
        /// </summary>
        public MostRecentProject SelectedProject;
        private readonly ProjectInfo projectInfo;
        private readonly MostRecentUsed<MostRecentProject> MruList;

        public ProjectForm(ProjectInfo projectInfo, MostRecentUsed<MostRecentProject> mruList,
            bool startInNewProjectView = false) {
            InitializeComponent();

            Icon = CommonControls.Helper.HostIcon;
            this.projectInfo = projectInfo;
            MruList = mruList;

            // projectDialogType starts as Select, the enum's zero value, so assigning NewProject
            // passes the setter's change check and swaps in the new-project control before the
            // form is shown.
            if (startInNewProjectView)
                ProjectDialogType = ProjectDialogTypeEnum.NewProject;
        }

        public enum ProjectDialogTypeEnum {
            Select,
            OpenProject,
            NewProject
        } 

        ProjectDialogTypeEnum ProjectDialogType {
            get => projectDialogType;
            set {
                // The setter acts only on a real change. Clearing panelControlMain removes the Get
                // Started label, both buttons and the recent list. Assigning Select would leave
                // the panel empty, because no case creates a control for it.
                if (projectDialogType != value) {
                    panelLeft.Visible = false;
                    panelControlMain.Controls.Clear();

                    projectDialogType = value;
                    ProjectControl = null;
                    switch (projectDialogType) {
                        case ProjectDialogTypeEnum.OpenProject:
                            labelTitle.Text = " Open project";
                            ProjectControl = new OpenProjectControl();
                            break;
                        case ProjectDialogTypeEnum.NewProject:
                            labelTitle.Text = " New project";
                            ProjectControl = new NewProjectControl();
                            break;
                    }

                    if (ProjectControl != null) {
                        ((Control) ProjectControl).Dock = DockStyle.Fill;
                        ProjectControl.LoadData(projectInfo);
                        panelControlMain.Controls.Add((Control) ProjectControl);
                    }
                }
            }
        }

        private void ProjectForm_Load(object sender, EventArgs e) {
            if (MruList != null) {
                var items = MruList.GetAll();
                items = items.OrderByDescending(o => o.UsedWhen).ToList();

                var now = DateTime.Now;
                // Each entry's age in whole days goes to the first bound that is at least that
                // age, and the bound's index picks the label. For example, 3 days gives 7 ("Last
                // week") and 10 days gives 30 ("This month"). Groups come out newest first because
                // GroupBy keeps the order in which each key first appears in the sorted list.
                var ranges = new[] {7, 30, 5000};
                var rangeStrings = new[] {"Last week", "This month", "Older"};
                foreach (var interval in items.GroupBy(o =>
                    ranges.FirstOrDefault(r => r >= (now - o.UsedWhen).Days))
                    .Select(g => new {g.Key, Items = g.Select(o => o).ToList()}).ToList()) {
                    var group = accordionControlTopGroup.Elements.Add();
                    group.Text = rangeStrings[Array.IndexOf(ranges, interval.Key)];
                    group.Appearance.Normal.FontSizeDelta = -1;
                    group.Appearance.Hovered.FontSizeDelta = -1;
                    group.Appearance.Pressed.FontSizeDelta = -1;
                    group.Style = ElementStyle.Group;
                    group.ImageOptions.Image = Resources.calendar_32x32;
                    group.Expanded = true;

                    foreach (var recent in interval.Items) {
                        // The MRU entry is stored in Tag so that Item_Click can recover it from
                        // the clicked element.
                        var item = accordionControlRecentProjects.Elements.Add();
                        item.Tag = recent;
                        item.Text = recent.ProjectName;
                        item.Style = ElementStyle.Item;
                        item.Click += Item_Click;
                        group.Elements.Add(item);
                    }
                }
            }

            // Project creation is offered only when the application runs in Default mode.
            simpleButtonCreateProject.Visible = Helper.ApplicationMode == ApplicationModeEnum.Default;
        }

        void Item_Click(object sender, EventArgs e) {
            var item = (AccordionControlElement) sender;
            var project = (MostRecentProject) item.Tag;
            // An entry is accepted only if its directory is still on disk. Otherwise a warning is
            // shown and the element is removed from the accordion; MruList itself is not changed
            // here.
            if (Directory.Exists(project.ProjectDirectory)) {
                SelectedProject = project;
                DialogResult = DialogResult.OK;
            } else {
                MessageBox.Show(
                    string.Format(
                        "The selected project's directory does no longer exist. The item will be removed from most recent list!.\nDirectory:{0}",
                        project.ProjectDirectory), "Directory error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                accordionControlRecentProjects.Elements.Remove(item);
            }
        }

        private void AccordionControlTopGroup_Click(object sender, EventArgs e) {

        }

        private void AccordionControlRecentProjects_ElementClick(object sender, ElementClickEventArgs e) {
            var accordionControl = sender as AccordionControl;
            // The click is hit-tested at the current cursor position. When it lands on an element,
            // the event is marked handled so the accordion skips its own processing of that click.
            var hitInfo = accordionControlRecentProjects.CalcHitInfo(accordionControl.PointToClient(Cursor.Position));

            if (hitInfo.HitTest == AccordionControlHitTest.Element) {
                e.Handled = true;
            }
        }

        private void SimpleButtonOpenProject_Click(object sender, EventArgs e) {
            ProjectDialogType = ProjectDialogTypeEnum.OpenProject;
        }

        private void SimpleButtonCreateProject_Click(object sender, EventArgs e) {
            ProjectDialogType = ProjectDialogTypeEnum.NewProject;
        }

        private void ProjectForm_FormClosing(object sender, FormClosingEventArgs e) {
            // A recent-item click closes with OK while ProjectControl is still null, so the
            // SelectedProject it set is kept; only a hosted control overrides it.
            if (ProjectControl != null && DialogResult == DialogResult.OK) {
                SelectedProject = ProjectControl.SelectedProject;
            }
        }
    }
}
