/*
 * Removes a constant DC offset from traces: for each trace in the inclusive range
 * startIndex..lastIndex it averages the samples in the latter part of the trace and subtracts that
 * mean from every sample, writing the result into a sample-less clone. The filter needs only one
 * trace at a time and ignores filter values and settings. The returned list holds only the
 * processed clones, so its item 0 matches input startIndex.
 */
using System.Collections.Generic;

namespace QuadaLor.Core
{
    public class DcFilter : IFilter
    {
        #region Public Properties
        public int TracesRequired => 1;
        #endregion

        #region Public Methods
        public void SetFilterValue(int type, double value) {}

        public IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex)
        {
            List<ITraceData> filteredTraces = new();

            // The bit mode and sample count of the first trace in the list choose the path and the
            // averaging window for every trace.
            byte bitMode = traces[0].BitMode;
            int samples = traces[0].NumberOfSamples;
            // The window runs from the middle up to five samples before the end; with 1024 samples
            // it averages samples 512 to 1018, 507 values. The count to - from must be positive,
            // which needs at least 11 samples.
            int from = samples / 2;
            int to = samples - 5;

            for (int traceIndex = startIndex; traceIndex <= lastIndex; traceIndex++)
            {
                // Calculate average sample value from sample with number from to sample with number to.
                long average = 0;
                ITraceData tracey = traces[traceIndex].CloneWithoutSamples();
                ITraceData trace = traces[traceIndex];

                if (bitMode == 16)
                {
                    System.Span<short> thisSamples = trace.Samples16Array;
                    System.Span<short> filteredSamples = tracey.Samples16Array;
                    for (int sample = from; sample < to; sample++)
                    {
                        average += thisSamples[sample];
                    }

                    // Integer division truncates toward zero, so a mean of -2.7 becomes an offset
                    // of -2.
                    short offset = (short)(average / (to - from));

                    // filter
                    for (int sample = 0; sample < thisSamples.Length; sample++)
                    {
                        int result = thisSamples[sample] - offset;

                        // Subtracting in int avoids wrap-around; e.g. -32700 minus an offset of
                        // 100 gives -32800, clamped to -32768.
                        if (result < short.MinValue)
                        {
                            result = short.MinValue;
                        }
                        else if (result > short.MaxValue)
                        {
                            result = short.MaxValue;
                        }

                        filteredSamples[sample] = (short)result;
                    }
                }
                else
                {
                    System.Span<int> thisSamples = trace.Samples32Array;
                    System.Span<int> filteredSamples = tracey.Samples32Array;
                    for (int sample = from; sample < to; sample++)
                    {
                        average += thisSamples[sample];
                    }

                    int offset = (int)(average / (to - from));

                    // filter
                    for (int sample = 0; sample < thisSamples.Length; sample++)
                    {
                        long result = (long)thisSamples[sample] - offset;

                        if (result < int.MinValue)
                        {
                            result = int.MinValue;
                        }
                        else if (result > int.MaxValue)
                        {
                            result = int.MaxValue;
                        }

                        filteredSamples[sample] = (int)result;
                    }
                }

                filteredTraces.Add(tracey);
            }

            return filteredTraces;
        }

        public void UpdateFilterSettings(int samples, long samplingFrequency) {}
        public override string ToString()
        {
            return base.ToString() ?? "";
        }
        #endregion
    }
}
