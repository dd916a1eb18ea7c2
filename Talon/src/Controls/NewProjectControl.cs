/*
 * Lets the user name a new project and previews its folder under the configured root path. Editing
 * the name refreshes that preview and enables Create once the name is non-empty. On load it can
 * propose a name built from an optional pattern and the current timestamp. Clicking Create builds
 * a MostRecentProject from the previewed path and exposes it through SelectedProject.
 */
using System;
using System.IO;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using RaptorData;
using Talon.Properties;

namespace Talon.Controls
{
    public partial class NewProjectControl : XtraUserControl, IProjectControl
    {
        public NewProjectControl()
        {
            InitializeComponent();
        }

        public void LoadData(ProjectInfo projectInfo)
        {
        }

        private void TextEditProjectName_EditValueChanged(object sender, EventArgs e)
        {
            string projectName = textEditProjectName.Text;
            // Example: root C:\Projects and name Demo show C:\Projects\Demo.
            labelFullPath.Text = Path.Combine(Settings.Default.ProjectRootPath, projectName);
            buttonCreate.Enabled = !string.IsNullOrEmpty(projectName);
        }

        private void NewProjectControl_Load(object sender, EventArgs e)
        {
            labelFullPath.Text = Settings.Default.ProjectRootPath;
            if (Settings.Default.AutoProposeProjectName)
            {
                string projectNamme;
                if (string.IsNullOrEmpty(Settings.Default.ProjectNamePattern))
                {
                    projectNamme = $"{DateTime.Now.ToString().Replace(':', '_')}";
                }
                else
                {
                    projectNamme = $"{Settings.Default.ProjectNamePattern}_{DateTime.Now.ToString().Replace(':', '_')}";
                }
                // Splitting on invalid file-name characters and rejoining with "_" replaces each
                // one, such as a '/' in the date, with an underscore.
                projectNamme = string.Join("_", projectNamme.Split(Path.GetInvalidFileNameChars()));
                // Setting Text raises EditValueChanged, which fills the path label and enables
                // Create.
                textEditProjectName.Text = projectNamme;
            }
        }

        public MostRecentProject SelectedProject { get; private set; }

        private void ButtonCreate_Click(object sender, EventArgs e)
        {
            // The name is taken back from the previewed full path, not read from the text box.
            Name = ProjectInfo.GetProjectNameFromDirectoryName(labelFullPath.Text);
            SelectedProject = new MostRecentProject(Name, labelFullPath.Text){UsedWhen = DateTime.Now};
        }
    }
}
