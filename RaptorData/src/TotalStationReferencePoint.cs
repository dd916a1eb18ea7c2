/*
 * A reference point with an integer ID and X, Y, Z coordinates; ToString prints the ID first and
 * the coordinates to one decimal.
 */
namespace RaptorData
{
    public class TotalStationReferencePoint : QuadaLor.Core.NET.ITotalStationReferencePoint
    {
        public int ID { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Z { get; set; }

        public override string ToString()
        {
            return string.Format("ID={3}: X={0:N1}, Y={1:N1}, Z={2:N1}", X, Y, Z, ID);
        }
    }
}
