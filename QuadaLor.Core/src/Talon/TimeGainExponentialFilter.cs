/*
 * Multiplies each trace sample by exp(gain × t), where t is the sample's time from the first
 * sample, so a positive gain boosts later samples more. The mask is rebuilt when Gain changes,
 * when settings are updated, and when the first trace's sample count differs from the cached
 * count. ApplyFilter clamps the products to the 16-bit or 32-bit sample range. It returns null
 * instead of traces when input is missing, no mask exists, or an exception is raised.
 */
using System;
using System.Collections.Generic;
using QuadaLor.Core;

namespace Talon
{
    public class TimeGainExponentialFilter : IFilter
    {
        private const double gainConstant = 1;
        private double[] FilterMask;
        private double _gain;
        private long _samplingFrequency;
        private int _samples;
        private readonly double _soilVelocity;

        public TimeGainExponentialFilter(long samplingFrequency, double soilVelocity)
        {
            _soilVelocity = soilVelocity;
            _samplingFrequency = samplingFrequency;
        }

        public double Gain
        {
            get
            {
                return _gain;
            }
            set
            {
                // The mask is rebuilt only on a change, so because _gain starts at 0, setting 0
                // first builds no mask.
                if(_gain != value)
                {
                    _gain = value;
                    CreateMask(_gain, _samples, _samplingFrequency);
                }
            }
        }

        public int TracesRequired => 1;

        public IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex)
        {
            if(traces != null && traces.Count > startIndex)
            {
                if(traces[0].NumberOfSamples != _samples)
                {
                    _samples = traces[0].NumberOfSamples;
                    CreateMask(_gain, _samples, _samplingFrequency);
                }

                List<ITraceData> filteredTraces = new List<ITraceData>();
                try
                {
                    // FilterMask stays null until samples and sampling frequency are both
                    // positive; until then the method falls through and returns null.
                    if(FilterMask != null && FilterMask.Length > 0)
                    {
                        ITraceData index = null, correspondingTrace;
                        byte bitMode = traces[0].BitMode; // Must be the same for all the traces!
                        for (int i = startIndex; i <= lastIndex; i++)
                        {
                            index = traces[i].CloneWithoutSamples();
                            correspondingTrace = traces[i];
                            if (bitMode == 16)
                            {
                                Span<short> cSamples = correspondingTrace.Samples16Array;
                                Span<short> indexArray = index.Samples16Array;
                                for (int j = 0; j < cSamples.Length; j++)
                                {
                                    // Products are truncated toward zero and then clamped: a mask
                                    // of 3.0 on 15000 gives 45000, which is stored as 32767.
                                    int result = (int)(FilterMask[j] * cSamples[j]);
                                    if (result < short.MinValue)
                                        result = short.MinValue;
                                    if (result > short.MaxValue)
                                        result = short.MaxValue;
                                    indexArray[j] = (short)result;
                                }
                            }
                            else
                            {
                                Span<int> cSamples = correspondingTrace.Samples32Array;
                                Span<int> indexArray = index.Samples32Array;
                                for (int j = 0; j < cSamples.Length; j++)
                                {
                                    long result = (long)(FilterMask[j] * cSamples[j]);
                                    if (result < int.MinValue)
                                        result = int.MinValue;
                                    if (result > int.MaxValue)
                                        result = int.MaxValue;
                                    indexArray[j] = (int)result;
                                }
                            }

                            filteredTraces.Add(index);
                        }
                     
                        return filteredTraces;
                    }
                }
                catch (Exception) { }
            }
            // Reached when traces is null, startIndex is out of range, there is no mask, or an
            // exception was caught.
            return null;
        }

        public void SetFilterValue(int type, double value)
        {
            // The type argument is ignored, and every value becomes the gain.
            Gain = value;
        }

        public void UpdateFilterSettings(int samples, long samplingFrequency)
        {
            _samples = samples;
            _samplingFrequency = samplingFrequency;
            CreateMask(_gain, _samples, _samplingFrequency);
        }

        public override string ToString()
        {
            return string.Format("{0} - Samples:{1}; Gain: {2}", base.ToString(), _samples, Gain);
        }

        private void CreateMask(double α, int samples, long samplingFrequency)
        {
            // Non-positive inputs leave the previous mask in place.
            if(samples > 0 && samplingFrequency > 0)
            {
                FilterMask = new double[samples];
                double currentTimeUS = 0;
                // This is the sample period in nanoseconds: 1e9 Hz gives 1 and 5e9 Hz gives 0.2,
                // so the gain is applied per nanosecond.
                double timeDelta = (1d / samplingFrequency) * 1000000000; //ns
                for (int i = 0; i < samples; i++)
                {
                    // With gain 0.01 and 1 ns steps, sample 0 gets exp(0) = 1 and sample 100 gets
                    // exp(1) ≈ 2.718; a gain of 0 gives a mask of all ones.
                    FilterMask[i] = Math.Exp(α * currentTimeUS);
                    currentTimeUS += timeDelta;
                }
            }
        }
    }
}
