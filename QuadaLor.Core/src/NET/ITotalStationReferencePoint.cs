namespace QuadaLor.Core.NET
{
    /// <summary>
    /// A reference point of a total station setup: matched across setups by ID; X, Y and Z are
    /// the setup's local coordinates.
    /// </summary>
    public interface ITotalStationReferencePoint
    {
        int ID { get; set; }
        double X { get; set; }
        double Y { get; set; }
        double Z { get; set; }
    }
}
