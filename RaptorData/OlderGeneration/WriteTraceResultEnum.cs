/*
 * Outcome of writing a trace, keeping failure separate from reaching the last trace.
 */
namespace RaptorData
{
    public enum WriteTraceResultEnum
    {
        Success = 0,
        LastTrace,
        Failed,
        FailedAndLastTrace
    }
}
