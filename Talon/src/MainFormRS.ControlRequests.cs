/*
 * Handles requests raised by the main form's child controls: the start-of-project choice, commands
 * from the measure panel, and swath selection. It also disposes the form's components. The
 * handlers share the current `_project` and `Settings.Default`. They call `SetTools` to switch the
 * ribbon tool set, so the tools shown follow whether a project ended up open.
 */
using System.IO;
using System.Linq;
using System.Timers;
using System.Windows.Forms;

using CommonControls;

using DevExpress.Images;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Alerter;
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Localization;
using DevExpress.XtraBars.Navigation;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.BandedGrid;
using DevExpress.XtraGrid.Views.Grid;
using DevExpress.XtraLayout.Customization;
using DevExpress.XtraLayout.Utils;
using DevExpress.XtraMap;
using DevExpress.XtraNavBar;

using QuadaLor;
using QuadaLor.Core.Models.Reports;
using QuadaLor.Core.Models.Receiver;
using QuadaLor.Core.Models.Surveying;
using QuadaLor.Helpers;

using RaptorData;
using QuadaLor.Core;
using Talon.Commands;
using Talon.Controls;
using RaptorData.Enums;
using Talon.Properties;
using DevExpress.XtraEditors.TableLayout;
using DevExpress.Utils.Menu;
using QuadaLor.Core.Models.CoreCommon;
using DevExpress.Map.Kml.Model;
using DevExpress.XtraBars.Ribbon;
using System.Drawing;
using Talon.Models.Stakeout;
using RaptorData.Models;
using RaptorData.Models.Stakeout;
using QuadaLor.Helper;
using RaptorData.Services;
using ReceiverManager;
using Talon.Controls.Stakeout;
using QuadaLor.Core.Models;
using CoreCommon.Interfaces;
using DevExpress.XtraEditors.ViewInfo;
using DevExpress.XtraSplashScreen;
using QuadaLor.Environments;
using DevExpress.Map;
using Talon.Models.MenuItems;
using DevExpress.XtraVerticalGrid.Rows;
using DevExpress.Xpo.Metadata.Helpers;
using DevExpress.XtraBars.ToastNotifications;

namespace Talon
{
    public partial class MainFormRS : RibbonForm, ICommandController, IProcessSettings, ILevelAdjustmentOwner
    {
        //Loads control for start of project, NewOrContinueProjectControl
        private void ProjectControl_ProjectTypeSelection(NewOrContinueProjectControl.ProjectSelectionEnum obj)
        {
            // Set only once a project has been opened, and only after the open call returns
            // without throwing; it decides at the end between project overview tools and
            // select-project tools.
            var openOrCreate = false;

            switch (obj)
            {
                case NewOrContinueProjectControl.ProjectSelectionEnum.NewProject:
                    // NewProject returns early, so the tool switch at the end of the method is
                    // skipped and the NewProject tool set stays in place.
                    SetTools(ToolTypeEnum.NewProject);
                    barButtonItemTotalStation.Visibility = BarItemVisibility.Always;
                    return;
                case NewOrContinueProjectControl.ProjectSelectionEnum.OpenProject:
                    try
                    {
                        var folderBrowserDialog = new XtraFolderBrowserDialog();
                        // The browse dialog starts in the current project's directory, or in the
                        // configured root path when no project directory is set.
                        var directoryList = _project.ProjectDirectory ?? Settings.Default.ProjectRootPath;

                        var folders = Directory.GetDirectories(directoryList);
                        // When the starting directory has subfolders, the dialog path is combined
                        // with the first one returned; with none it stays at the starting
                        // directory.
                        if (folders != null && folders.Length > 0)
                        {
                            directoryList = Path.Combine(directoryList, folders[0]);
                        }

                        folderBrowserDialog.SelectedPath = directoryList;
                        if (folderBrowserDialog.ShowDialog() == DialogResult.OK)
                        {
                            // The project name is the last segment of the chosen folder path;
                            // cancelling the dialog leaves openOrCreate false.
                            OpenOrCreateProject(new MostRecentProject(Path.GetFileName(folderBrowserDialog.SelectedPath), folderBrowserDialog.SelectedPath));
                            openOrCreate = true;
                        }
                    }
                    catch
                    {
                        // Any exception while listing folders, showing the dialog or opening the
                        // project lands here, and openOrCreate stays false, so select-project
                        // tools are shown.
                        MessageBox.Show("Could not display browse dialog. Please try again!", "Dialog issue", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    break;
                case NewOrContinueProjectControl.ProjectSelectionEnum.ContinueLastProject:
                    // The wait form is shown before default properties are read; on the failure
                    // branch it is closed before the error box so the message is not hidden behind
                    // it.
                    splashScreenManagerLoadComponent.ShowWaitForm();
                    ReadAndAssignDefaultProjectProperties();
                    if (!string.IsNullOrEmpty(Settings.Default.LastProjectDirectory) && Directory.Exists(Settings.Default.LastProjectDirectory))
                    {
                        // An empty name is passed here; only the stored last directory identifies
                        // the project.
                        OpenOrCreateProject(new MostRecentProject("", Settings.Default.LastProjectDirectory));

                        // A non-null project directory after the call is taken as a sign that the
                        // open succeeded.
                        if (_project.ProjectDirectory != null)
                        {
                            // Only total station projects push their stored coordinate orientation
                            // to the total station manager.
                            if (_project.PositioningSystem == PositioningSystemEnum.TSE)
                            {
                                TotalStationManager.SetCoordinateOrientation(_project.CoordinateOrientationForTotalStation);
                            }

                            openOrCreate = true;
                        }
                    }
                    else
                    {
                        splashScreenManagerLoadComponent.CloseWaitForm();
                        XtraMessageBox.Show($"Last project open failure! Project folder {(string.IsNullOrEmpty(Settings.Default.LastProjectDirectory) ? "<No directory>" : Settings.Default.LastProjectDirectory)} doesn't exist!", "Project failed", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    }
                    break;
                case NewOrContinueProjectControl.ProjectSelectionEnum.TraceView:
                    // Showing the trace dialog opens no project, so this path ends with
                    // select-project tools.
                    ShowTraceDialog();
                    break;
            }

            if (openOrCreate)
            {
                // In combined-files-only mode the overview control is initialized before the
                // overview tools are selected.
                if (Helper.ApplicationMode == ApplicationModeEnum.OnlyForCombinedFiles)
                {
                    InitializeProjectOverviewControl();
                }

                SetTools(ToolTypeEnum.ProjectOverviewTools);

                // The dock panel is shown again unless it is hidden.
                if (dockPanel2.Visibility != DockVisibility.Hidden)
                {
                    dockPanel2.Show();
                }
            }
            else
            {
                SetTools(ToolTypeEnum.SelectProjectTools);
            }
        }

        //Requested from MeasurePanelControl
        private void MainForm_MeasurePanelCommandRequested(IProject project, ApplicationCommandEnum command, CommandArgs commandData)
        {
            switch (command)
            {
                case ApplicationCommandEnum.TraceView:
                    ShowTraceDialog();
                    break;
                case ApplicationCommandEnum.ReceiverList:
                    // Passes the status of every receiver array together with a null second
                    // argument.
                    ShowReceiverList(_project.Receivers.ArrayInformation.GetStatusForAllArrays(), null);
                    break;
                case ApplicationCommandEnum.CloseControls:
                    SetTools(ToolTypeEnum.SelectProjectTools);
                    break;
                case ApplicationCommandEnum.SurfaceFeatureManager:
                    // Builds a plain host form sized to the surface features control, loaded with
                    // the defined map objects and the project's map objects.
                    var subSurfaceFeaturesForm = new Form();
                    subSurfaceFeaturesForm.Text = $"Surface features";
                    subSurfaceFeaturesForm.Icon = Helper.HostIcon;
                    var control = new SurfaceFeaturesControl();
                    control.LoadData(CoreService.DefinedMapObjects, _project.MapObjects); 
                    subSurfaceFeaturesForm.ClientSize = control.Size;
                    subSurfaceFeaturesForm.Controls.Add(control);
                    // The closing handler is attached only while the modal dialog runs and is
                    // removed once ShowDialog returns, so repeated openings do not stack handlers.
                    subSurfaceFeaturesForm.FormClosing += SurfaceFeatureForm_FormClosing;
                    subSurfaceFeaturesForm.ShowDialog(); 
                    subSurfaceFeaturesForm.FormClosing -= SurfaceFeatureForm_FormClosing;
                    break;
                case ApplicationCommandEnum.CreateProject:
                    // CreateProject does nothing here, and commands not listed in this switch are
                    // ignored.
                    break;
            }
        }

        //Open Swath from LoadSwathControl
        private void OpenSwathListControl_SwathSelectedEvent(object sender, SwathInfo e)
        {
            // The pattern match also rejects a null argument, so no swath is opened then.
            if (e is SwathInfo swath)
            {
                // The application button content is hidden before the swath is opened.
                ribbonControlMain.HideApplicationButtonContentControl();
                OpenAndShowSwath(swath.SwathNumber);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Components are released only on an explicit dispose with a non-null container; the
            // base class is called in every case.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
