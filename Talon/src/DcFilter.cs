/*
 * Subtracts a per-trace DC level, taking the same steps as the background removal filter. For each
 * trace from startIndex to lastIndex, the mean of the samples from half the length to five before
 * the end is removed from every sample of a sample-less clone. Results are limited to the short or
 * int range. The bit mode and length come from traces[0] alone. The settings methods are empty.
 */
using QuadaLor.Core;
using System.Collections.Generic;

namespace Talon
{
    public class DcFilter : IFilter
    {
        #region Properties

        public int TracesRequired => 1;

        #endregion Properties

        #region Methods

        public IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex)
        {
            List<ITraceData> result = new List<ITraceData>();

            ITraceData traceData, dataSource;
            byte bitMode = traces[0].BitMode;
            int length = traces[0].NumberOfSamples;
            int startSample = length / 2;
            // With 1000 samples, the mean covers indices 500 to 994, which is 495 samples.
            int endSample = length - 5;

            for (int j = startIndex; j <= lastIndex; j++)
            {
                // The sum is reset for each trace, so every trace gets its own offset.
                long sum = 0;

                traceData = traces[j].CloneWithoutSamples();
                dataSource = traces[j];

                if (bitMode == 16)
                {
                    int newVal;
                    var source = dataSource.Samples16Array;
                    var target = traceData.Samples16Array;

                    for (int i = startSample; i < endSample; i++)
                    {
                        sum += source[i];
                    }
                    // Integer division truncates, so a sum of -1000 over 495 samples gives an
                    // offset of -2.
                    short avg = (short)(sum / (endSample - startSample));

                    for (int i = 0; i < source.Length; i++)
                    {
                        // Computed as an int and then clamped. An offset of -2 applied to 32767
                        // gives 32769, which stays at 32767.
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
                        // The cast to long keeps the subtraction from overflowing before the
                        // clamp.
                        newVal = ((long)source[i] - avg);
                        if (newVal < int.MinValue)
                            newVal = int.MinValue;
                        if (newVal > int.MaxValue)
                            newVal = int.MaxValue;

                        target[i] = (int)newVal;
                    }
                }

                result.Add(traceData);
            }

            return result;
        }

        public void UpdateFilterSettings(int samples, long samplingFrequency)
        {

        }

        public override string ToString()
        {
            // Returns the type name that object.ToString gives, with the null fallback left as "".
            return base.ToString() ?? "";
        }

        public void SetFilterValue(int type, double value)
        {
        }
        #endregion Methods
    }
}
