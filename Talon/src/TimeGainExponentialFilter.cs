/*
 * Applies exponential time gain: sample i is multiplied by exp(gain × t), where t is i sampling
 * intervals in nanoseconds. The product is clamped to the short or int range. Setting Gain, or
 * FilterValue, which forwards to it, rebuilds the mask only when the value changes.
 * UpdateFilterSettings stores a new sample count and frequency and rebuilds the mask if one
 * already exists. ApplyFilter returns null while no mask exists or if any exception escapes its
 * work.
 */
using QuadaLor.Core;
using System;
using System.Collections.Generic;

namespace Talon
{
    public class TimeGainExponentialFilter : IFilter
    {
        #region Fields

        /// <summary>
        /// Starts at 0. Because the setter acts only on a change, assigning 0 first builds no mask
        /// and ApplyFilter keeps returning null.
        /// </summary>
        private double gain;
        private const double gainConstant = 1d;
        private double[] FilterMask;
        private long SamplingFrequency;
        private int Samples;
        private readonly double SoilVelocity;

        #endregion Fields

        #region Constructors

        public TimeGainExponentialFilter(int samples, long samplingFrequency, double soilVelocity)
        {
            SoilVelocity = soilVelocity;
            Samples = samples;
            SamplingFrequency = samplingFrequency;
        }

        #endregion Constructors

        #region Properties

        public double Gain
        {
            get
            {
                return this.gain;
            }
            set
            {
                if (this.gain != value)
                {
                    this.gain = value;
                    // Uses the current Samples and SamplingFrequency; UpdateFilterSettings
                    // rebuilds an existing mask with the new values.
                    CreateMask(this.gain, this.Samples);
                }
            }
        }

        public int TracesRequired => 1;

        public double FilterValue
        {
            get
            {
                return this.Gain;
            }
            set
            {
                this.Gain = value;
            } 
        }
        #endregion Properties

        #region Methods

        public IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex)
        {
            List<ITraceData> result = new List<ITraceData>();

            try
            {
                // An empty mask from a zero sample count is treated the same as no mask.
                if (FilterMask != null && FilterMask.Length > 0)
                {
                    ITraceData traceData = null;
                    ITraceData dataSource;
                    byte bitMode = traces[0].BitMode;
                    for (int j = startIndex; j <= lastIndex; j++)
                    {
                        traceData = traces[j].CloneWithoutSamples();
                        dataSource = traces[j];

                        if (bitMode == 16)
                        {
                            var source = dataSource.Samples16Array;
                            var target = traceData.Samples16Array;

                            // The loop follows the source length. A trace longer than the mask
                            // throws an index error, the catch below swallows it, and the whole
                            // call returns null. A shorter trace uses only the front of the mask.
                            for (int i = 0; i < source.Length; i++)
                            {
                                // Clamped as a double, so a product beyond the int range still
                                // ends at the limit of its own sign.
                                double newVal = FilterMask[i] * source[i];
                                if (newVal < short.MinValue)
                                {
                                    newVal = short.MinValue;
                                }
                                if (newVal > short.MaxValue)
                                {
                                    newVal = short.MaxValue;
                                }
                                target[i] = (short)newVal;
                            }
                        }
                        else
                        {
                            var source = dataSource.Samples32Array;
                            var target = traceData.Samples32Array;

                            for (int i = 0; i < source.Length; i++)
                            {
                                double newVal = FilterMask[i] * source[i];
                                if (newVal < int.MinValue)
                                {
                                    newVal = int.MinValue;
                                }
                                if (newVal > int.MaxValue)
                                {
                                    newVal = int.MaxValue;
                                }
                                target[i] = (int)newVal;
                            }
                        }
                        result.Add(traceData);
                    }
                    return result;
                }
            }
            catch (Exception)
            {
            }
            return null;
        }

        public void UpdateFilterSettings(int samples, long samplingFrequency)
        {
            this.Samples = samples;
            this.SamplingFrequency = samplingFrequency;
            // Before any gain change has built a mask, this only records the new values.
            if (FilterMask != null)
            {
                CreateMask(this.gain, this.Samples);
            }
        }

        public override string ToString()
        {
            // Reports the current sample count and gain alongside the type name.
            return string.Format("{0} - Samples:{1}; Gain: {2}", base.ToString(), Samples, Gain);
        }

        private void CreateMask(double α, int samples)
        {
            FilterMask = new double[samples];
            double nsSincePulse = 0;
            // Gives the sample spacing in nanoseconds. At 1 GHz it is 1 ns, and at 5 GHz it is 0.2
            // ns.
            double sampleTime = (1 / (double)SamplingFrequency) * 1000000000;

            for (int i = 0; i < samples; i++)
            {
                // Sample 0 always gets a factor of 1. With a gain of 0.01 and 1 ns spacing, sample
                // 100 is at t = 100 ns and gets exp(1), about 2.718. A negative gain makes the
                // factor decay instead.
                FilterMask[i] = (Math.Exp(α * nsSincePulse));
                nsSincePulse += sampleTime;
            }
        }

        public void SetFilterValue(int type, double value)
        {
        }
        #endregion Methods
    }
}
