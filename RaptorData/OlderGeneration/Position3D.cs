/*
 * Holds a 3D point and its trace number, built empty, copied field by field from another point, or
 * taken from a CoordinateTraceInfo.
 */
using System;

namespace RaptorData
{
    [Serializable()]
    public class Position3D
    {
        public double X;
        public double Y;
        public double Z;
        public UInt32 TraceNumber;

        public Position3D() { }
        public Position3D(Position3D pos)
        {
            X = pos.X;
            Y = pos.Y;
            Z = pos.Z;
            TraceNumber = pos.TraceNumber;
        }

        public Position3D(CoordinateTraceInfo cti)
        {
            X = cti.LongitudeOrX;
            Y = cti.LatitudeOrY;
            Z = cti.AltitudeOrZ;
            TraceNumber = cti.TraceNumber;
        }

        /// <summary>
        /// True only when X, Y and Z are all exactly zero, whatever the TraceNumber is.
        /// </summary>
        public bool IsEmpty


        {
            get { return X == 0 && Y == 0 && Z == 0; }
        }

        public override string ToString()
        {
            // Z is left out, so two points that differ only in height print the same.
            return string.Format("Trace#:{0}, x={1}, y={2}", TraceNumber, X, Y);
        }
    }
}
