using System.Collections.Generic;

namespace QuadaLor.Core
{
    /// <summary>
    /// Creates, opens and accepts projects, and tracks the active one.
    /// </summary>
    public interface IProjectFactory
    {
        /// <summary>
        /// Gets the active project
        /// </summary>
        IProject ActiveProject { get; }

        /// <summary>
        /// Cretae new project object
        /// </summary>
        /// <param name="projectType"></param>
        /// <param name="talonSettings"></param>
        /// <returns></returns>
        IProject CreateProject(ProjectTypeEnum projectType, IProjectSettingsService talonSettings);

        /// <summary>
        /// Deletes swaths of the active project by swath number.
        /// </summary>
        void DeleteSwaths(IList<int> swaths);

        /// <summary>
        /// Open project and make it a current project
        /// </summary>
        /// <param name="projectName">Project name</param>
        /// <returns>Project if found, null if not found</returns>
        ResultStatus<IProject> OpenProject(string projectName);

        /// <summary>
        /// Makes a project created earlier the active, permanent project.
        /// </summary>
        ResultStatus AcceptNewProject(IProject project);

        /// <summary>
        /// Drops a project created but not yet accepted.
        /// </summary>
        void DiscardNewProject();
    }
}
