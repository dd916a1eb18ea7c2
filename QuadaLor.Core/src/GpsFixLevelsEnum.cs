/*
 * GPS fix qualities numbered 0 (Invalid) to 8 (SimulationMode) by declaration order, so reordering
 * changes their values.
 */
namespace QuadaLor.Core
{
    public enum GpsFixLevelsEnum
    {
        Invalid,
        GpsFix,
        DifferentialGpsFix,
        PpsFix,
        RealTimeKinematic,
        FloatRealTimeKinematic,
        Estimated,
        ManualInputMode,
        SimulationMode,
    }
}
