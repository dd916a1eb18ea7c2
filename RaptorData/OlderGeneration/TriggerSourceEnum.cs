/*
 * What triggers a trace to be taken: elapsed time or the wheel.
 */
namespace RaptorData
{
    public enum TriggerSourceEnum
    {
        Time,
        Wheel
    }
}
