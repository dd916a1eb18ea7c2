/*
 * Removes a constant offset from each trace from startIndex to lastIndex inclusive. For each trace
 * it works out the mean of the samples from the middle of the trace to five samples before its
 * end. It subtracts that mean from every sample of a copy made with CloneWithoutSamples, limiting
 * each result to the sample type's range. The bit mode and sample count are read from traces[0]
 * and used for every trace. If startIndex exceeds lastIndex, an empty list comes back.
 * SetFilterValue and UpdateFilterSettings do nothing, so the filter has no settings.
 */
using System.Security;
using QuadaLor.Core;
using System.Collections.Generic;

namespace Talon
{
    public class BackgroundRemovalFilter : IFilter
    {
        #region Properties

        public int TracesRequired => 1;

        #endregion Properties

        #region Methods

        public void SetFilterValue(int type, double value)
        {
        }

        public IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex)
        {
            List<ITraceData> result = new List<ITraceData>();

            ITraceData traceData, dataSource;
            byte bitMode = traces[0].BitMode;
            int length = traces[0].NumberOfSamples;
            // The mean window starts at half the length and stops before endSample. With 512
            // samples that is indices 256 to 506, which is 251 samples.
            int startSample = length / 2;
            int endSample = length - 5;

            for(int j = startIndex; j<=lastIndex; j++)
            {
                long sum = 0;

                traceData = traces[j].CloneWithoutSamples();
                dataSource = traces[j];

                // Any bit mode other than 16 goes down the 32-bit path.
                if (bitMode == 16)
                {
                    int newVal; 
                    var source = dataSource.Samples16Array;
                    var target = traceData.Samples16Array;

                    for (int i = startSample; i < endSample; i++)
                    {
                        sum += source[i];
                    }
                    // Integer division truncates toward zero, so a sum of 1003 over 251 samples
                    // gives an offset of 3.
                    short avg = (short)(sum / (endSample - startSample));

                    for (int i = 0; i < source.Length; i++)
                    {
                        // A short minus a short is computed as an int, so the difference can leave
                        // the short range before the clamp. For example, -32768 minus an offset of
                        // 10 gives -32778, which is clamped back to -32768.
                        newVal = (source[i] - avg);
                        if (newVal < short.MinValue)
                            newVal = short.MinValue;
                        if (newVal > short.MaxValue)
                            newVal = short.MaxValue;

                        target[i] = (short)newVal;
                    }
                }
                else
                {
                    long newVal;
                    var source = dataSource.Samples32Array;
                    var target = traceData.Samples32Array;

                    for (int i = startSample; i < endSample; i++)
                    {
                        sum += source[i];
                    }
                    int avg = (int)(sum / (endSample - startSample));

                    for (int i = 0; i < source.Length; i++)
                    {
                        // The sample is widened to long so that subtracting the offset from a
                        // value near an int limit is clamped instead of wrapping.
                        newVal = ((long)source[i] - avg);
                        if (newVal < int.MinValue)
                            newVal = int.MinValue;
                        if (newVal > int.MaxValue)
                            newVal = int.MaxValue;

                        target[i] = (int)newVal;
                    }
                }

                // Only the clones are returned, and the source arrays are only read.
                result.Add(traceData);
            }

            return result;
        }

        public void UpdateFilterSettings(int samples, long samplingFrequency)
        {
            
        }

        #endregion Methods
    }
}
