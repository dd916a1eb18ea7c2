using System;
using System.Collections.Generic;

namespace QuadaLor.Core.NET
{
    /// <summary>
    /// Makes a total station setup a list of reference points that also carries its creation time.
    /// </summary>
    public interface ITotalStationSetup : IList<ITotalStationReferencePoint>
    {
        DateTime TimeCreated { get; set; }

        /// <summary>
        /// Creates a new reference point and returns it to the caller.
        /// </summary>
        ITotalStationReferencePoint AddNewReferencePoint();
    }
}
