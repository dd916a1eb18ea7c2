/*
 * Enumerates five command kinds with explicit values, zero through four.
 */
namespace Talon
{
	public enum ApplicationCommandEnum
    {
        TraceView       = 0,
        CreateProject   = 1,
        CloseControls   = 2,
        ReceiverList    = 3,
        SurfaceFeatureManager = 4
    }
}
