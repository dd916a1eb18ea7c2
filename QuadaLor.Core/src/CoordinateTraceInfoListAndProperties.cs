/*
 * Holds a list of coordinate records keyed by trace number and an optional list of distances
 * between positions, whose sum gives the total distance covered.
 */
using QuadaLor.Core;
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuadaLor.Core
{
    /// <summary>
    /// GPS data supporting dual GPS structures.
    /// </summary>
    public class CoordinateTraceInfoListAndProperties
    {
        public double AverageDistanceBetweenEachTrace;

        public bool Use = true;

        public List<CoordinateTraceInfo> CoordinateTraceList = new List<CoordinateTraceInfo>();

        /// <summary>
        /// The distance to between each position
        /// </summary>
        public List<double> DistanceBetweenPositions;

        /// <summary>
        /// Initializes a new instance of the <see cref="CoordinateTraceInfoListAndProperties"/> class.
        /// </summary>
        public CoordinateTraceInfoListAndProperties(bool collectDistanceBetweenEachPosition)
        {
            // Without this flag DistanceBetweenPositions stays null, so callers must check for
            // null before adding distances.
            if (collectDistanceBetweenEachPosition)
                DistanceBetweenPositions = new List<double>();
        }

        /// <summary>
        /// Gets the total distance.
        /// </summary>
        /// <returns></returns>
        public double GetTotalDistance()
        {
            // A missing or empty list gives 0; otherwise the distances are added, e.g. 1.5, 2.0
            // and 0.5 give 4.0.
            if (DistanceBetweenPositions == null || DistanceBetweenPositions.Count == 0) return 0;
            return DistanceBetweenPositions.Sum();
        }
    }
    public class CoordinateTraceInfo
    {
        public uint TraceNumber { get; set; }

        public int GpsFix { get; set; }

        public DateTime DateAndTime;
        public double LatitudeOrY;
        public double LongitudeOrX;
        public double AltitudeOrZ;
        public string ZoneAndBand;

        public CoordinateTraceInfo() { }

        public CoordinateTraceInfo(uint traceNumber)
        {
            TraceNumber = traceNumber;        
        }


        public override string ToString()
        {
            // Prints longitude as X first and latitude as Y second, the reverse of the field order
            // above.
            return string.Format("Coordinate and trace# {0}: X:{1}, Y:{2}, Z:{3}",
                TraceNumber, LongitudeOrX, LatitudeOrY, AltitudeOrZ);
        }
    }
}
