/*
 * Serializable point with X, Y and Z, tagged with a trace number.
 */
using System;

namespace QuadaLor.Core
{
    [Serializable]
    public class Position3D
    {
        public double X;
        public double Y;
        public double Z;
        public uint TraceNumber;

        public Position3D()
        {
        }

        /// <summary>
        /// Copies all four fields; pos must not be null.
        /// </summary>
        public Position3D(Position3D pos)
        {
            X = pos.X;
            Y = pos.Y;
            Z = pos.Z;
            TraceNumber = pos.TraceNumber;
        }

        public Position3D(uint traceNumber, double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
            TraceNumber = traceNumber;
        }
        /// <summary>
        /// Exact comparison: only a point whose X, Y and Z are all exactly 0 counts as empty, and
        /// the trace number is ignored.
        /// </summary>
        public bool IsEmpty => X == 0 && Y == 0 && Z == 0;

        /// <summary>
        /// The text leaves out Z.
        /// </summary>
        public override string ToString()
        {
            return $"Trace#:{TraceNumber}, x={X}, y={Y}";
        }
    }
}
