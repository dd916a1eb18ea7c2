using System;
using QuadaLor.Core;
using RaptorData;

namespace Talon
{
    /// <summary>
    /// Represent clickable object. On obtain project the load data member shold be invoked.
    /// </summary>
    public interface IProjectControl
    {
        /// <summary>
        /// Perform load data. This method can be called even if the invokering instance is not IProjectControl implementation.
        /// </summary>
        /// <param name="projectInfo">Information about project. May be derrived class from ProjectInfo type.</param>
        void LoadData(ProjectInfo projectInfo);

        /// <summary>
        /// Information about project. Object one can be used for use history after restart application.
        /// </summary>
        MostRecentProject SelectedProject { get; }
    }

}
