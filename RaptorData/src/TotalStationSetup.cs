/*
 * One total station setup, held as a list of its reference points, with a creation time and a
 * back-link index used when setups are chained.
 */
using System;
using System.Collections.Generic;
using QuadaLor.Core.NET;

namespace RaptorData
{
    public class TotalStationSetup : List<ITotalStationReferencePoint>, ITotalStationSetup
    {
        public DateTime TimeCreated { get; set; } = DateTime.Now;

        /// <summary>
        /// Reset to -1 before each path search, then set to the index of the setup it was first
        /// reached from.
        /// </summary>
        public int PreviousIndexWhenChained;

        public TotalStationSetup() { }

        public TotalStationSetup(List<ITotalStationReferencePoint> list) : base()
        {
            AddRange(list);
        }


        public ITotalStationReferencePoint AddNewReferencePoint()
        {
            var tsrp = new TotalStationReferencePoint();
            Add(tsrp);
            return tsrp;
        }
    }
}
