namespace QuadaLor.Core.NET
{
    /// <summary>
    /// Declares a single measure of variation between two traces, returned as a double.
    /// </summary>
    public interface ITraceHelperService
    {
        double CalculateTraceVariationBetweenTraces(ITraceData trace1, ITraceData trace2);
    }
}
