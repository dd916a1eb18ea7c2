/*
 * A mutable pair of doubles. Empty is static but not readonly and holds (0, 0), so any code can
 * reassign it.
 */
namespace QuadaLor.Core
{
    public struct PointD
    {
        //
        // Represents a Point that is (0,0).
        //
        public static PointD Empty = new PointD(0.0D, 0.0D);

        public double X;

        public double Y;

        public PointD(double x, double y)
        {
            this.X = x;
            this.Y = y;
        }
    }
}
