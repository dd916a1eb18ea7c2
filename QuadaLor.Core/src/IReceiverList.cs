using QuadaLor.Core.NET;
using System;
using System.Collections.Generic;

namespace QuadaLor.Core
{
    /// <summary>
    /// List of the detected receivers together with the array information derived from them.
    /// </summary>
    public interface IReceiverList : IList<IReceiverInfo>
    {
        /// <summary>
        /// Raised whenever receivers are added, removed or cleared.
        /// </summary>
        event Action ListChanged;

        /// <summary>
        /// Gets or sets the array information. I.e. how min / max receiver ids are (like for mixed array)
        /// </summary>
        IArrayHandler ArrayInformation { get; set; }

        /// <summary>
        /// Count of receivers whose connection is currently established.
        /// </summary>
        int ConnectedReceivers { get; }

        /// <summary>
        /// Error while detecting the array (not necessarily are - so it is informational only)
        /// </summary>
        string DetectionError { get; set; }

        /// <summary>
        /// Length of the synchronisation cable between receivers, which affects trigger timing.
        /// </summary>
        double SyncCableLength { get; }

        /// <summary>
        /// Adds range of receiver infos into the list
        /// </summary>
        /// <param name="list">Receiver info container</param>
        void AddRange(IList<IReceiverInfo> list);

        /// <summary>
        /// Clear all (and detect array again)
        /// </summary>
        void Clear(bool clearDetectedArrays);

        /// <summary>
        /// Gets all receivers in this list
        /// </summary>
        /// <returns>List</returns>
        List<IReceiverInfo> GetAll();

        /// <summary>
        /// Drops receivers that are not connected, keeping the connected ones in order.
        /// </summary>
        void RemoveAllNonConnected();
    }
}
