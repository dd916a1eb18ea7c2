using System;

namespace QuadaLor.Core
{
    /// <summary>
    /// Listens for position messages from GPS and total station sources and reports status changes
    /// through the events below.
    /// </summary>
    public interface IPositioningSystemService
    {
        /// <summary>
        /// Called when status changes from external gps (accuracy)
        /// </summary>
        event Action<int> ExternalGpsFixLevelChanged;

        /// <summary>
        /// Called upon status change
        /// </summary>
        event Action<PositioningSystemStatusEnum> PositioningSystemStatusChanged;

        /// <summary>
        /// Called when external positioning status changes (i.e. to ok, to error, etc.)
        /// </summary>
        event Action<PositioningSystemStatusEnum> ExternalPositioningSystemStatusChanged;

        /// <summary>
        /// Called when internal positioning status changes (i.e. to ok, to error, etc.)
        /// </summary>
        event Action<PositioningSystemStatusEnum> InternalPositioningSystemStatusChanged;

        /// <summary>
        /// Called when positioning system changes
        /// </summary>
        event Action<PositioningSystemEnum> PositioningSystemChanged;

        /// <summary>
        /// Gets the status
        /// </summary>
        /// <param name="internalPositioning">Get the internal positioning system status</param>
        /// <returns>Status</returns>
        PositioningSystemStatusEnum GetCurrentStatus(bool internalPositioning);

        /// <summary>
        /// Gets the current positioning system
        /// </summary>
        PositioningSystemEnum PositioningSystem { get; }

        /// <summary>
        /// Gets the current status of the positioning system for the external supported positioning system
        /// </summary>
        PositioningSystemStatusEnum Status { get; }

        /// <summary>
        /// Gets the external positioning system status
        /// </summary>
        bool IsStatusExternalOk { get; }

        /// <summary>
        /// Registers the listener for positions. forceReinit restarts listening even when it is
        /// already running; the bool result reports whether listening is active.
        /// </summary>
        ResultStatus<bool> StartListenOnIncomingPositioningMessages(IProject project, IReceiverManager receiverManager, Action<IPosData> listener = null, bool forceReinit = false);

        /// <summary>
        /// Must be given the same delegate that was passed to
        /// StartListenOnIncomingPositioningMessages so it can be removed.
        /// </summary>
        void StopListenOnIncomingPositioningMessages(Action<IPosData> listener);
    }
}
