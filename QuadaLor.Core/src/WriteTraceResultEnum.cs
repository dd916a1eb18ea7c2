namespace QuadaLor.Core
{
    /// <summary>
    /// Defines four trace write outcomes, where FailedAndLastTrace (3) combines failure with the
    /// last trace.
    /// </summary>
    public enum WriteTraceResultEnum
    {
        Success = 0,
        LastTrace = 1,
        Failed = 2,
        FailedAndLastTrace = 3,
    }
}
