/*
 * Plain holder for calibration output: two integer deltas, a frequency and two integer reflector
 * points.
 */
namespace QuadaLor.Core.NET
{
    public class CalibrationResults
    {
        public int FirstArrivalDeltaX;
        public int ReflectionDeltaX;
        public double Frequency;
        public System.Drawing.Point ReflectorPoint1;
        public System.Drawing.Point ReflectorPoint2;
    }
}
