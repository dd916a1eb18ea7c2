using System;
using System.Linq;

namespace QuadaLor.Core
{
    /// <summary>
    /// One recorded trace whose samples are stored as 16 or 32 bit values depending on BitMode.
    /// </summary>
    public interface ITraceData
    {
        /// <summary>
        /// Sample value at the index, widened to int whatever the bit mode.
        /// </summary>
        int this[int index] { get; }

        /// <summary>
        /// Selects whether Samples16Array or Samples32Array holds the data.
        /// </summary>
        byte BitMode { get; }

        int NumberOfSamples { get; }

        /// <summary>
        /// Meaningful only when the trace is in 16 bit mode.
        /// </summary>
        Span<short> Samples16Array { get; }

        /// <summary>
        /// Meaningful only when the trace is in 32 bit mode.
        /// </summary>
        Span<int> Samples32Array { get; }

        /// <summary>
        /// Get the length of the current trace in bytes taking into account the bit mode selected for the samples.
        /// </summary>
        /// <value>Length in bytes</value>
        int TraceLengthInBytes { get; }

        /// <summary>
        /// Calculates the first arrival peak value. The value is got by checking values against threshold from the start of the sampling.
        /// The value is decimal number, based on two neighbouring values so the resolution is higher.
        /// </summary>
        /// <param name="threshold">Threshold</param>
        /// <returns>Value, or 0 if not found</returns>
        ushort CalculateFirstArrivalPeak(int threshold);

        /// <summary>
        /// Clones trace data without the bytedata so the system can start filling it up with new data
        /// </summary>
        /// <returns>Clone without data</returns>
        ITraceData CloneWithoutSamples();

        /// <summary>
        /// Clone this trace data
        /// </summary>
        /// <returns>Cloned items</returns>
        ITraceData Clone();

        /// <summary>
        /// Convert highest sample bit (32. / 16.) to minus so we get signed numbers.
        /// </summary>
        void ConvertDataToSignedFormat();

        /// <summary>
        /// Insert new samples into the data array from new byte array
        /// </summary>
        /// <param name="data">Byte data</param>
        /// <param name="srcIndex">Source index</param>
        /// <param name="sourceLength">Source length</param>
        /// <param name="destIndex">Destination index in trace samples array</param>
        void InsertSamples(byte[] data, int srcIndex, int sourceLength, int destIndex);

        /// <summary>
        /// Smallest sample value in the trace.
        /// </summary>
        int Min();

        /// <summary>
        /// Largest sample value in the trace.
        /// </summary>
        int Max();

        /// <summary>
        /// Accuracy measure for calibration; firstRunBorderIndex marks where the first run ends in
        /// the sample data.
        /// </summary>
        double CalculateCalibrationAccuracy(ushort runs, uint firstRunBorderIndex);

        /// <summary>
        /// Finds the nearest peak from the starting index. The point is searched inside the buffer according to mode (min/max).
        /// If cannot find a proper peak (e.g. if below threshold in values), returns start sample
        /// </summary>
        /// <param name="fromSample">Start sample</param>
        /// <param name="maxSamplesToCheck">Maximum count of samples to check (0 for default distance, InvariantsH for everything)</param>
        /// <param name="sampleIndexNotAllowed">Any index that is not allowed if needed to avoid. If not needed, set to default (used to find 2. peak from calibration product)</param>
        /// <param name="direction">0 for Closest value (default), 1 up the trace, -1 down the trace</param>
        int FindNearestPeak(float fromSample, int maxSamplesToCheck, int sampleIndexNotAllowed = -1, int direction = 0);

        /// <summary>
        /// Find a peak on the trace.
        /// </summary>
        /// <param name="peakType">Type of the peak</param>
        /// <param name="startSample">Start sample</param>
        /// <param name="maxSamplesToCheck">Count of the samples to check (if leave to zero, checks all samples)</param>
        /// <returns>Tuple item1: peak value, item2: index</returns>
        Tuple<int, int> FindPeak(PeakTypeEnum peakType, int startSample, int maxSamplesToCheck = 0);
    }
}
