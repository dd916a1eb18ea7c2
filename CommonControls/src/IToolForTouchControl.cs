using QuadaLor.Core;

namespace CommonControls
{
    /// <summary>
    /// A tool shown in the centre panel of the main window. The main window keeps one instance
    /// per ToolType, loads it with the current project and receiver manager, and sizes the panel
    /// from DefaultWidth.
    /// </summary>
    public interface IToolForTouchControl
    {
        /// <summary>
        /// Width the tool was designed for, captured when it loads.
        /// </summary>
        int DefaultWidth { get; }

        /// <summary>
        /// Identifies the tool, so the main window can find a cached instance again.
        /// </summary>
        int ToolType { get; }

        void LoadData(IProject project, IReceiverManager arrayController);

        void RefreshData();
    }
}
