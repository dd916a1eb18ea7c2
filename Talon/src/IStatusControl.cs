using QuadaLor.Core;

namespace Talon
{
    /// <summary>
    /// Provides text information for status indicator
    /// </summary>
    public interface IStatusControl
    {
        /// <summary>
        /// Reports status bar text and reacts to project and data changes; Initialize comes before
        /// NewData or RefreshData.
        /// </summary>
        void CloseOpenedControls();

        void Initialize(IProject project, IReceiverManager receiverManager);

        void NewData();

        void RefreshData();

        /// <summary>
        /// The text which should be shown to status bar as hint.
        /// </summary>
        string TooltipText { get; }
    }
}
