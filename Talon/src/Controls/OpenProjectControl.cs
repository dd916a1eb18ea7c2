/*
 * Lets the user pick a project folder and turns the choice into a MostRecentProject. On load, the
 * path label shows the configured root path and a background worker starts; when the worker
 * completes, it opens the folder dialog, which the Browse button can reopen. A chosen folder fills
 * in the name, path and creation info, and enables Open unless the folder is the root itself.
 * Clicking Open builds SelectedProject from the path label, stamped with the current time.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using Config = Talon.Properties.Settings;

using DevExpress.XtraEditors;

using RaptorData;

namespace Talon.Controls
{
    public partial class OpenProjectControl : XtraUserControl, IProjectControl
    {
        /// <summary>
        /// Set by LoadData; while null, BrowseFolder leaves the dialog's start folder unset.
        /// </summary>
        ProjectInfo projectInfo;

        #region  Initialization stuff
        public OpenProjectControl()
        {
            InitializeComponent();
        }

        private void OpenProjectControl_Load(object sender, EventArgs e)
        {
            // Read ProjectRootPath from the app.config configuration file.
            labelFullPath.Text = Config.Default.ProjectRootPath;
            // Its completion handler calls BrowseFolder, so the dialog appears once loading is
            // done.
            backgroundWorker1.RunWorkerAsync();
        }
        #endregion  Initialization stuff

        #region  Event handlers
        private void ButtonOpen_Click(object sender, EventArgs e)
        {
            Name = ProjectInfo.GetProjectNameFromDirectoryName(labelFullPath.Text);
            // Reads the path label, which still holds the root path until a folder has been
            // browsed.
            SelectedProject = new MostRecentProject(Name, labelFullPath.Text) { UsedWhen = DateTime.Now };
        }

        public void LoadData(ProjectInfo projectInfo)
        {
            this.projectInfo = projectInfo;
        }
        #endregion  Event handlers

        #region  Methods
        private void BrowseFolder()
        {
            try
            {
                XtraFolderBrowserDialog fbd = new();
                if (projectInfo != null)
                {
                    if (projectInfo.ProjectDirectory != null) fbd.SelectedPath = projectInfo.ProjectDirectory;
                    else fbd.SelectedPath = Config.Default.ProjectRootPath;
                }
                // If the dialog is cancelled, the labels and the Open button keep their previous
                // state.
                if (fbd.ShowDialog() == DialogResult.OK)
                {
                    // Get the project directory and fill in the project path and name on the UI
                    labelControlProjectNameValue.Text = Path.GetFileName(fbd.SelectedPath);

                    // Get project folder path and fill in the project path
                    labelFullPath.Text = fbd.SelectedPath;

                    // Get project creation date
                    string[] ordFiles = Directory.GetFiles(fbd.SelectedPath, "*.ord");
                    // Only the first .ord file returned by GetFiles supplies the date shown.
                    if (ordFiles.Length > 0)
                    {
                        DateTime dateTime = File.GetCreationTime(ordFiles[0]);
                        labelControlProjectInfoValue.Text = string.Format("Created {0}", dateTime);
                    }
                    else labelControlProjectInfoValue.Text = string.Format("No files in project directory");
                    // Enable Open project button only if user browsed to folder
                    buttonOpen.Enabled = fbd.SelectedPath != Config.Default.ProjectRootPath;
                }
            }
            catch
            {
                // If GetFiles throws, the name and path labels are already updated but the info
                // label and the Open button are not.
                MessageBox.Show("Could not display browse dialog. Please try again!", "Dialog issue", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }
        #endregion  Methods

        /// <summary>
        /// Null until Open is clicked.
        /// </summary>
        public MostRecentProject SelectedProject { get; private set; }

        private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            BrowseFolder();
        }

        private void SimpleButtonBrowse_Click(object sender, EventArgs e)
        {
            BrowseFolder();
        }
    }
}
