using System.Collections.Generic;

namespace QuadaLor.Core.NET
{
    /// <summary>
    /// Describes an indexed collection of total station setups that also exposes the underlying
    /// list.
    /// </summary>
    public interface ITotalStationSetupList
    {
        ITotalStationSetup this[int index] { get; }

        IList<ITotalStationSetup> TheList { get; }

        int Count { get; }

        /// <summary>
        /// Creates a new setup and returns it.
        /// </summary>
        ITotalStationSetup AddNewSetup();

        /// <summary>
        /// Reports whether positions can be transformed from the source setup to the destination
        /// setup, both given by index, and gives the reason through error when they cannot.
        /// </summary>
        bool CanConversionBeDoneBetweenSetups(int sourceTotalStationSetupIndex, int destTotalStationSetupIndex, out string error);

        /// <summary>
        /// Transforms a Position3D between two setups; a second overload does the same for Coord.
        /// </summary>
        Position3D TransformPositionBetweenTotalStationSetups(Position3D pos, int sourceTotalStationSetupIndex, int destTotalStationSetupIndex);

        Coord TransformPositionBetweenTotalStationSetups(Coord pos, int sourceTotalStationSetupIndex, int destTotalStationSetupIndex);
    }
}
