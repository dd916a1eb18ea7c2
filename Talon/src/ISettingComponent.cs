using QuadaLor.Core;

namespace Talon
{
    /// <summary>
    /// A settings page that loads from a project, refreshes, and releases resources in CleanUp.
    /// </summary>
    public interface ISettingComponent
    {
        void CleanUp();

        /// <summary>
        /// The function which should be called when derived class is not actual anymore.
        /// </summary>
        void InvalidateControl();

        void LoadData(IProject project);

        void RefreshData();
    }
}
