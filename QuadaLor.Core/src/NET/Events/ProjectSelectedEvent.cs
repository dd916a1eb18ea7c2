/*
 * Prism event carrying the selected project together with a flag telling whether it is a new
 * project, both set in the constructor.
 */
using Prism.Events;

namespace QuadaLor.Core.NET.Events
{
    public class ProjectSelectedEvent : PubSubEvent<ProjectSelectedInfo>
    { }

    public class ProjectSelectedInfo
    {
        public ProjectSelectedInfo(IProject project, bool isNewProject)
        {
            Project = project;
            IsNewProject = isNewProject;

        }
        public IProject Project;
        public bool IsNewProject;
    }
}
