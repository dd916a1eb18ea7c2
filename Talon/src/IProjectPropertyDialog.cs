using System.Windows.Forms;
using QuadaLor.Core;

namespace Talon
{
    /// <summary>
    /// Interface for UI items which cause setter project in to property window.
    /// </summary>
    public interface IProjectPropertyDialog
    {
        /// <summary>
        /// Display text for item in the list.
        /// </summary>
        string DisplayName { get; }

        /// <summary>
        /// The place where items will be load.
        /// </summary>
        public DockStyle Dock { get; set; }

        /// <summary>
        /// Request initial height for user component.
        /// </summary>
        public int Height { get; set; }
        
        /// <summary>
        /// Request initial width for user component.
        /// </summary>
        public int Width { get; set; }

        /// <summary>
        /// Load data for user control. Derived class should be in charge handle this function going after project was changes.
        /// </summary>
        void LoadData(IProject project, IReceiverManager receiverManager = null);

        /// <summary>
        /// Stores all information for user control which is deal with.
        /// </summary>
        /// <param name="error">If error return message about error which occured durin save.</param>
        bool SaveData(out string error);

    }
}
