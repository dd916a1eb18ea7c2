/*
 * Scales trace samples by a per-sample gain mask built from three settings: linear gain,
 * exponential gain and contrast, kept at indices 0, 1 and 2 of _values. SetFilterValue stores a
 * setting and rebuilds the mask. ApplyFilter rebuilds it again whenever the first trace's sample
 * count differs from the cached count. It then multiplies each sample by its mask entry and clamps
 * the result to the 16-bit or 32-bit range. Until a setting has been set, the input list is
 * returned unchanged.
 */
using System;
using System.Collections.Generic;
using QuadaLor.Core;

namespace Talon
{
    public class GainAndContrastFilter : IFilter
    {
        private const double gainConstant = 1;
        private double[] _filterMask;
        private long _samplingFrequency;
        private int _samples;
        private double[] _values;
        private int _bitMode = 16;

        public GainAndContrastFilter(long samplingFrequency)
        {
            _samplingFrequency = samplingFrequency;
        }

        public int TracesRequired => 1;

        public IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex)
        {
            if (traces != null && traces.Count > startIndex && _values != null)
            {
                // Only the first trace's bit mode is read, and it picks both the mask scale and
                // the sample array used for every trace in the range.
                byte bitMode = traces[0].BitMode; // Must be the same for all the traces!
                if (traces[0].NumberOfSamples != _samples)
                {
                    _bitMode = bitMode;
                    _samples = traces[0].NumberOfSamples;
                    CreateMask(_values[0], _values[1], _values[2], 0, bitMode, _samples);
                }
                List<ITraceData> filteredTraces = new List<ITraceData>();
                ITraceData index = null;
                // lastIndex is inclusive, so it must be below traces.Count.
                for (int i = startIndex; i <= lastIndex; i++)
                {
                    index = traces[i].CloneWithoutSamples();
                    ITraceData correspondingTrace = traces[i];
                    if (bitMode == 16)
                    {
                        Span<short> cSamples = correspondingTrace.Samples16Array;
                        Span<short> indexArray = index.Samples16Array;
                        for (int j = 0; j < cSamples.Length; j++)
                        {
                            // The cast truncates toward zero before clamping: a mask of 2.0 on
                            // 20000 gives 40000, which is clamped to 32767, and 1.5 on -3 gives
                            // -4.
                            int result = (int)(_filterMask[j] * cSamples[j]);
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
                            long result = (long)(_filterMask[j] * cSamples[j]);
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
            
            return traces;
        }

        /// <summary>
        /// This stores new settings and rebuilds the mask once filter values are set.
        /// </summary>
        public void UpdateFilterSettings(int samples, long samplingFrequency)
        {
            _samples = samples;
            _samplingFrequency = samplingFrequency;
            if (_values != null)
                CreateMask(_values[0], _values[1], _values[2], 0, _bitMode, _samples);
        }

        public void SetFilterValue(int type, double value)
        {
            // Only types 0 to 2 create the settings array, and the mask is then rebuilt with the
            // current bit mode and sample count.
            if (type >= 0 && type <= 2)
            {
                if (_values == null)
                    _values = new double[3];
            }
            _values[type] = value;
            //Re-calc the filter mask:
            CreateMask(_values[0], _values[1], _values[2], 0, _bitMode, _samples);
        }

        public override string ToString()
        {
            return string.Format("{0} - Samples:{1}", base.ToString(), _samples);
        }

        private void CreateMask(double linearGain, double exponentialGain, double contrastValue, int zeroLevelSample, int bitMode, int samples)
        {
            double[] gainFilter = new double[samples];
            double bitModeBasedScaleFactor = 1;
            if (bitMode > 0)
            {
                // For 16-bit traces this is 2^16/2 = 32768; for 32-bit traces it is 2^31.
                bitModeBasedScaleFactor = (Math.Pow(2, bitMode) / 2); // Shorts are the reference values because of ldexp)
            }
            // The scale is spread over the sample count: with 32768 and 512 samples, the linear
            // factor is sqrt(32768)/512 ≈ 0.354 and the exponential factor is ln(32768)/512 ≈
            // 0.0203.
            double linearGainFactor = Math.Sqrt(bitModeBasedScaleFactor) / (samples - zeroLevelSample);
            double exponentialGainFactor = Math.Log(bitModeBasedScaleFactor) / (samples - zeroLevelSample);
            //Limit gain value range:
            const int MAX_VALUE = 255;

            // Each setting is squared and divided by 255, so a setting of 255 gives 255 and a
            // setting of 16 gives about 1.0.
            double linearScaleFactor = Math.Pow(linearGain, 2) / MAX_VALUE;
            double exponentialScaleFactor = Math.Pow(exponentialGain, 2) / MAX_VALUE;
            double contrastScaleFactor = Math.Pow(contrastValue, 2) / MAX_VALUE;
            for (int i = 0; i < samples; i++)
            {
                if (i >= zeroLevelSample)
                {
                    gainFilter[i] = ((i - zeroLevelSample) * linearGainFactor / MAX_VALUE * linearScaleFactor) +
                            (Math.Exp(exponentialGainFactor / MAX_VALUE * (i - zeroLevelSample) * exponentialScaleFactor));
                }
                else
                {
                    gainFilter[i] = 1.0;
                }

                // With all three settings at 0, each entry is 0 + exp(0) = 1. Squaring keeps it at
                // 1 and the contrast term exp(0) is 1, so samples pass unchanged.
                gainFilter[i] = Math.Pow(gainFilter[i], 2);
                // The contrast multiplier is the same for every sample: with contrast 255 at 16
                // bits it is exp(ln(32768)) = 32768.
                gainFilter[i] = gainFilter[i] * Math.Exp((Math.Log(bitModeBasedScaleFactor) / MAX_VALUE) * contrastScaleFactor);
            }
            _filterMask = gainFilter;
        }
    }
}
