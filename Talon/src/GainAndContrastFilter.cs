/*
 * Scales each sample by a per-sample gain mask built from three slider values (linear, exponential
 * and contrast) and the sample count. SetGainAndContrastValues stores the sliders and builds a
 * mask. UpdateFilterSettings takes a new sample count and, once sliders exist, rebuilds the mask
 * for it. A new mask goes into FilterMask with a changed flag. ApplyFilter adopts it as the active
 * mask at the start of its next call. ApplyFilter multiplies each cloned sample by its mask entry,
 * clamps the result to the sample type's range, and returns null while no mask exists or the mask
 * length differs from traces[0].NumberOfSamples.
 */
using QuadaLor.Core;
using System;
using System.Collections.Generic;

namespace Talon
{
    public class GainAndContrastFilter : IFilter
    {
        #region Fields

        /// <summary>
        /// The mask that ApplyFilter actually reads. It changes only at the start of an ApplyFilter
        /// call.
        /// </summary>
        private double[] _activeFilterMask;
        /// <summary>
        /// Taken from the constructor and used only for the mask's maximum value. ApplyFilter
        /// branches on each trace set's own BitMode instead.
        /// </summary>
        private int _bitMode = 16;
        private const double gainConstant = 1d;
        private double[] FilterMask;
        private bool _filterMaskChanged = false;
        private long SamplingFrequency;
        private int Samples;
        /// <summary>
        /// Holds the slider values in the order linear, exponential, contrast. It is null until
        /// SetGainAndContrastValues runs, and until then UpdateFilterSettings builds no mask.
        /// </summary>
        private int[] _sliderValues;

        #endregion Fields

        #region Constructors

        public GainAndContrastFilter(int samples, int bitMode, long samplingFrequency)
        {
            _bitMode = bitMode;
            Samples = samples;
            SamplingFrequency = samplingFrequency;
        }

        #endregion Constructors

        #region Properties

        public int TracesRequired => 1;

        public double FilterValue { get; set; }

        #endregion Properties

        #region Methods

        public IList<ITraceData> ApplyFilter(IList<ITraceData> traces, int startIndex, int lastIndex)
        {
            List<ITraceData> result = new List<ITraceData>();

            if (_filterMaskChanged)
            {
                _activeFilterMask = FilterMask;
                _filterMaskChanged = false;
            }

            // A mask built for another sample count disables the filter for the whole call. For
            // example, a 512-entry mask returns null for 1024-sample traces.
            if (_activeFilterMask != null && _activeFilterMask.Length == traces[0].NumberOfSamples)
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

                        for (int i = 0; i < source.Length; i++)
                        {
                            // Clamped as a double, so a product beyond the int range still ends
                            // at the limit of its own sign.
                            double newVal = _activeFilterMask[i] * source[i];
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
                            double newVal = _activeFilterMask[i] * source[i];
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
            // The caller gets null, not the unfiltered traces.
            return null;
        }

        public void UpdateFilterSettings(int samples, long samplingFrequency)
        {
            this.Samples = samples;
            this.SamplingFrequency = samplingFrequency;
            if (_sliderValues != null)
            {
                // Rebuilds the mask from the stored sliders so its length follows the new sample
                // count.
                CreateMask(_sliderValues[0], _sliderValues[1], _sliderValues[2], 0, Samples);
            }
        }

        public void SetGainAndContrastValues(int linearSliderValue, int exponentialSliderValue, int contrastSliderValue)
        {
            _sliderValues = new[] { linearSliderValue, exponentialSliderValue, contrastSliderValue };
            CreateMask(
                linearSliderValue,
                exponentialSliderValue,
                contrastSliderValue,
                0,
                Samples);
        }

        public override string ToString()
        {
            return string.Format("{0} - Samples:{1}", base.ToString(), Samples);
        }

        private void CreateMask(double linearSliderValue, double exponentialSliderValue, double contrastSliderValue, int zeroLevelSample, int samples)
        {
            double[] filterMask = new double[samples];
            // For 16 bits this is 32768. The linear coefficient spreads its square root (about
            // 181.0) over the samples, and the exponential coefficient spreads its natural log
            // (about 10.4).
            double maximumRadarValue = Math.Pow(2, _bitMode) / 2;
            double linearSliderCoefficient = Math.Sqrt(maximumRadarValue) / (samples - zeroLevelSample);
            double exponentialSliderCoefficient = Math.Log(maximumRadarValue) / (samples - zeroLevelSample);
            int sliderMaximum = 255;
            // Each slider is squared and divided by 255, so a slider at 255 gives a power of 255
            // and a slider at 0 gives 0.
            double linearSliderPower = Math.Pow(linearSliderValue, 2) / sliderMaximum;
            double exponentialSliderPower = Math.Pow(exponentialSliderValue, 2) / sliderMaximum;
            double contrastSliderPower = Math.Pow(contrastSliderValue, 2) / sliderMaximum;
            for (int i = 0; i < samples; i++)
            {
                // Both callers pass zero for zeroLevelSample, so every sample takes the formula
                // branch.
                if (i >= zeroLevelSample)
                {
                    // A linear ramp plus an exponential term. With both sliders at 0 this is 0 +
                    // exp(0) = 1.
                    filterMask[i] = ((i - zeroLevelSample) * linearSliderCoefficient / sliderMaximum) * linearSliderPower + Math.Exp((exponentialSliderCoefficient / sliderMaximum) * (i - zeroLevelSample) * exponentialSliderPower);
                }
                else
                {
                    filterMask[i] = 1d;
                }

                filterMask[i] = Math.Pow(filterMask[i], 2);
                // The contrast factor equals maximumRadarValue raised to contrastPower/255. With
                // all sliders at 0 every mask entry stays 1, which leaves the samples unchanged.
                // With contrast at 255 and the others at 0, each entry becomes 32768 for 16 bits.
                filterMask[i] *= Math.Exp((Math.Log(maximumRadarValue) / sliderMaximum) * contrastSliderPower);
            }
            this.FilterMask = filterMask;
            // The flag hands the finished mask to the next ApplyFilter call.
            _filterMaskChanged = true;
        }

        public void SetFilterValue(int type, double value)
        {
        }
        #endregion Methods
    }
}
