using System.Collections.Generic;

namespace QuadaLor.Core
{
    /// <summary>
    /// One step in a chain of trace filters that process the same list in place.
    /// </summary>
    public interface IFilter
    {
        /// <summary>
        /// Apply filter
        /// </summary>
        /// <param name="traces">Trace data to filter. List is passed as reference against all the filters on the chain.</param>
        /// <param name="startIndex">Start index. Filter must modify traces from start index (though can read 'cache' before that point)</param>
        /// <param name="lastIndex">End index</param>
        /// <returns>Returns traces that are modified in the list</returns>
        IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex);

        /// <summary>
        /// Gets the count of traces to fetch from previous filter
        /// </summary>
        int TracesRequired { get; }

        /// <summary>
        /// The meaning of type is specific to each filter implementation.
        /// </summary>
        void SetFilterValue(int type, double value);

        /// <summary>
        /// Must be called when the sample count or sampling frequency changes, because filter
        /// coefficients depend on both.
        /// </summary>
        void UpdateFilterSettings(int samples, long samplingFrequency);

        string ToString();
    }
}
