/*
 * Holds one trace of samples in either a short array (16-bit) or an int array (32-bit), together
 * with GPS timing, stacking and wheel fields. The constructor allocates only one of the two
 * arrays, and nearly every member branches on whether Samples16 is null to choose which one to
 * read. Raw bytes move in and out of the active array through Buffer.BlockCopy, and the Convert
 * methods turn offset-binary values into signed ones. Analysis members scan the samples for range,
 * calibration steps at run borders, a first arrival after a threshold, and peaks near an index.
 * FindPeak builds on FindNearestPeak for one of its modes.
 */
using QuadaLor.Core;
using System;
using System.Linq;

namespace RaptorData
{
    public class TraceData : ITraceData
    {
        /// <summary>
        /// The copy constructor, CloneWithoutSamples and Clone carry the GPS, Stacks and
        /// WheelPosition fields across, but not ChannelIndex, ReceivedFrames, SequenceNumber or
        /// TraceNumber.
        /// </summary>
        public ushort ChannelIndex;
        public ushort GpsWeekNumber;
        public uint GpsTicksPerSecond;
        public uint GpsTicksWithinCurrentSecond;
        public uint GpsWeekTimeInMilliseconds;
        public ushort ReceivedFrames;
        /// <summary>
        /// A non-null Samples16 selects 16-bit handling everywhere; otherwise Samples32 is used,
        /// and many members read it without a null check.
        /// </summary>
        public short[] Samples16;
        public int[] Samples32;
        public uint SequenceNumber;
        public ushort Stacks;
        public uint TraceNumber;
        public uint WheelPosition;

        /// <summary>
        /// A bitMode of 16 allocates the short array. Any other value, such as 8 or 24, falls
        /// through to the int array. Either array starts zero-filled.
        /// </summary>
        public TraceData(byte bitMode, int samples)
        {
            switch (bitMode)
            {
                case 16:
                    Samples16 = new short[samples];
                    break;
                default:
                    Samples32 = new int[samples];
                    break;
            }
        }

        /// <summary>
        /// The source must hold one of the two arrays, because its length sizes the new one.
        /// Samples are not copied, so the new trace's array is all zeros.
        /// </summary>
        public TraceData(TraceData trace) : this(
            (byte) (trace.Samples16 != null ? 16 : 32),
            trace.Samples16 != null ? trace.Samples16.Length : trace.Samples32.Length)
        {
            GpsWeekNumber = trace.GpsWeekNumber;
            GpsTicksPerSecond = trace.GpsTicksPerSecond;
            GpsTicksWithinCurrentSecond = trace.GpsTicksWithinCurrentSecond;
            GpsWeekTimeInMilliseconds = trace.GpsWeekTimeInMilliseconds;
            Stacks = trace.Stacks;
            WheelPosition = trace.WheelPosition;
        }

        /// <summary>
        /// Reads whichever array is active; 16-bit samples are widened to int.
        /// </summary>
        public int this[int index] => Samples16 != null ? Samples16[index] : Samples32[index];

        /// <summary>
        /// Reports 32 whenever Samples16 is null, even when Samples32 is null as well.
        /// </summary>
        public byte BitMode => (byte) (Samples16 != null ? 16 : 32);

        public int NumberOfSamples
        {
            get
            {
                if (Samples16 != null)
                {
                    return Samples16.Length;
                }

                // When neither array is allocated, the count is 0 rather than an exception.
                return Samples32?.Length ?? 0;
            }
        }

        /// <summary>
        /// Each sample takes two or four bytes, e.g. 512 16-bit samples give 1024. This matches the
        /// byte counts Buffer.BlockCopy works in.
        /// </summary>
        public int TraceLengthInBytes => Samples16 != null ? 2 * Samples16.Length : 4 * Samples32.Length;

        /// <summary>
        /// AsSpan on a null array gives an empty span, so the span for the inactive width is empty.
        /// Writes through a span change this trace's samples.
        /// </summary>
        public Span<short> Samples16Array => Samples16.AsSpan();

        public Span<int> Samples32Array => Samples32.AsSpan();

        /// <summary>
        ///     Gets the signal delta present in the trace.
        /// </summary>
        /// <value>The signal delta.</value>
        public int SignalDelta
        {
            // Gives the peak-to-peak range from two full scans. It is 0 when neither array exists,
            // but an allocated empty array makes Enumerable.Min throw.
            get
            {
                var min = 0;
                var max = 0;

                if (Samples16 != null)
                {
                    min = Samples16.Min();
                    max = Samples16.Max();
                }
                else if (Samples32 != null)
                {
                    min = Samples32.Min();
                    max = Samples32.Max();
                }

                return max - min;
            }
        }

        /// <summary>
        ///     Calculates the calibration accuracy from the samples around the run borders, starting after the first run border.
        /// </summary>
        /// <param name="runs">The number of samples between run borders.</param>
        /// <param name="firstRunBorderIndex">The offset where the first run border starts.</param>
        /// <returns>System.Double.</returns>
        public double CalculateCalibrationAccuracy(ushort runs, uint firstRunBorderIndex)
        {
            var hasData = false;
            // Each border reads samples i-2 through i+1, so a first border at index 0 or 1 is
            // passed over by moving one run ahead.
            var i = (int) firstRunBorderIndex;
            if (i - 1 <= 0)
                i += runs;
            var length = Samples16 != null ? Samples16.Length : Samples32.Length;
            if (length > 0)
            {
                var total = 0d;
                // The loop stops once i+1 would fall outside the trace, stepping one run per
                // border.
                for (; i + 1 < length; i += runs)
                {
                    double z, d1, d2;
                    // z is the step into the sample before the border, d1 is the step across the
                    // border, and d2 is the step after it.
                    double z2 = Samples16 != null ? Samples16[i - 1 - 1] : Samples32[i - 1 - 1];
                    if (Samples16 != null)
                    {
                        z = Samples16[i - 1] - z2;
                        d1 = Samples16[i] - Samples16[i - 1];
                        d2 = Samples16[i + 1] - Samples16[i];
                    }
                    else
                    {
                        z = Samples32[i - 1] - z2;
                        d1 = Samples32[i] - Samples32[i - 1];
                        d2 = Samples32[i + 1] - Samples32[i];
                    }

                    // Only borders where the steps before and after share a sign, with neither
                    // zero, count. The term measures the crossing step against the mean
                    // neighbouring step, minus one. For 10,20,30,40 it is 2*10/20-1 = 0. For
                    // 10,20,40,50 it is 2*20/20-1 = 1.
                    if (z * d2 > 0)
                    {
                        total += 2 * d1 / (z + d2) - 1;
                        hasData = true;
                    }
                }

                // Returns the sum over counted borders, not an average, and -1 when the trace is
                // empty or no border qualified.
                if (hasData)
                {
                    return total;
                }
            }

            return -1;
        }

        /// <summary>
        ///     Calculates the first arrival peak in the trace.
        /// </summary>
        /// <param name="threshold">The threshold.</param>
        /// <returns>System.UInt16.</returns>
        public ushort CalculateFirstArrivalPeak(int threshold)
        {
            // 0 serves both as the result for a zero threshold and as "not found".
            var firstArrivalPeak = (ushort) 0;
            if (threshold != 0)
            {
                var aboveThreshold = false;
                var slope = 0;
                if (Samples16 != null && Samples16.Length != 0)
                {
                    short v, p = Samples16[0];
                    for (var x = 1; x < Samples16.Length; x++)
                    {
                        v = Samples16[x];
                        // Until the threshold is passed, each step records the slope: 1 for
                        // rising, -1 for falling, and equal values leave it unchanged. After that,
                        // the first sample that does not continue the slope ends the search, and
                        // the peak is the sample before it. With threshold 5 and samples
                        // 0,3,6,8,7, the values rise, 6 passes the threshold, 8 still rises, and 7
                        // does not, so the result is 3.
                        if (firstArrivalPeak == 0)
                        {
                            if (aboveThreshold && slope != 0)
                            {
                                if (v >= p && slope == -1)
                                    firstArrivalPeak = (ushort) (x - 1);
                                else if (v <= p && slope == 1) firstArrivalPeak = (ushort) (x - 1);
                                // A reversal at index 1 gives firstArrivalPeak 0, which looks like "not found",
                                // so the search keeps going.
                                if (firstArrivalPeak != 0)
                                    break;
                            }
                            else
                            {
                                if (v > p)
                                    slope = 1;
                                else if (v < p)
                                    slope = -1;
                            }

                            p = v;
                        }

                        // The threshold test runs after the slope logic, so a crossing takes
                        // effect from the next sample. A negative threshold is crossed downward (v
                        // <= threshold) and a positive one upward.
                        if (!aboveThreshold)
                            if (threshold < 0 && v <= threshold || threshold > 0 && v >= threshold)
                                aboveThreshold = true;
                    }
                }
                else if (Samples32 != null && Samples32.Length != 0)
                {
                    // The 32-bit branch repeats the 16-bit logic step for step.
                    int v, p = Samples32[0];
                    for (var x = 1; x < Samples32.Length; x++)
                    {
                        v = Samples32[x];
                        if (firstArrivalPeak == 0)
                        {
                            if (aboveThreshold && slope != 0)
                            {
                                if (v >= p && slope == -1)
                                    firstArrivalPeak = (ushort) (x - 1);
                                else if (v <= p && slope == 1) firstArrivalPeak = (ushort) (x - 1);
                                if (firstArrivalPeak != 0)
                                    break;
                            }
                            else
                            {
                                if (v > p)
                                    slope = 1;
                                else if (v < p)
                                    slope = -1;
                            }

                            p = v;
                        }

                        if (!aboveThreshold)
                            if (threshold < 0 && v <= threshold || threshold > 0 && v >= threshold)
                                aboveThreshold = true;
                    }
                }
            }

            return firstArrivalPeak;
        }

        /// <summary>
        ///     Clones this instance without samples.
        /// </summary>
        /// <returns>TraceData.</returns>
        public ITraceData CloneWithoutSamples()
        {
            // Builds a zero-filled trace of the same width and length, carrying the same subset of
            // fields as the copy constructor.
            return new TraceData((byte) (Samples16 != null ? 16 : 32),
                Samples16 != null
                    ? Samples16.Length
                    : Samples32.Length)
            {
                GpsWeekNumber = GpsWeekNumber,
                GpsTicksPerSecond = GpsTicksPerSecond,
                GpsTicksWithinCurrentSecond = GpsTicksWithinCurrentSecond,
                GpsWeekTimeInMilliseconds = GpsWeekTimeInMilliseconds,
                Stacks = Stacks,
                WheelPosition = WheelPosition
            };
        }

        /// <summary>
        ///     Clones this instance.
        /// </summary>
        /// <returns>TraceData.</returns>
        public ITraceData Clone()
        {
            var trace = (TraceData) CloneWithoutSamples();

            // BitMode 16 holds exactly when Samples16 is non-null.
            if (BitMode == 16)
            {
                // The zero array made by CloneWithoutSamples is replaced. BlockCopy counts bytes,
                // hence the factors of 2 and 4, and the clone gets its own sample array.
                trace.Samples16 = new short[Samples16.Length];
                Buffer.BlockCopy(Samples16, 0, trace.Samples16, 0, Samples16.Length * 2);
            }
            else
            {
                trace.Samples32 = new int[Samples32.Length];
                Buffer.BlockCopy(Samples32, 0, trace.Samples32, 0, Samples32.Length * 4);
            }

            return trace;
        }

        /// <summary>
        /// sourceOffset, destOffset and bytesToCopy are byte counts, not sample indices. The bytes
        /// are copied in the host's memory byte order.
        /// </summary>
        public void CopyDataFromTraceArray(int sourceOffset, byte[] destData, int destOffset, int bytesToCopy)
        {
            // Any exception, such as an out-of-range span or a null destData, is caught and
            // discarded, and the method returns normally.
            try
            {
                if (Samples16 != null)
                    Buffer.BlockCopy(Samples16, sourceOffset, destData, destOffset, bytesToCopy);
                else
                    Buffer.BlockCopy(Samples32, sourceOffset, destData, destOffset, bytesToCopy);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        ///     Turns the samples in tracedata to a signed format, keeping zero zero.
        /// </summary>
        public void ConvertCollectedDataToSignedFormat()
        {
            if (Samples16 != null)
            {
                // Reads each value as offset binary: subtracting 32768 from its unsigned form
                // flips the top bit. Raw 0x8000 becomes 0, 0xFFFF becomes 32767, and 0x0001
                // becomes -32767. Zeros are skipped; they would otherwise become -32768.
                for (var i = 0; i < Samples16.Length; ++i)
                    if (Samples16[i] != 0)
                        Samples16[i] = (short) ((ushort) Samples16[i] - 32768);
            }
            else
            {
                for (var i = 0; i < Samples32.Length; ++i)
                {
                    if (Samples32[i] == 0) continue;
                    // Under C#'s default unchecked arithmetic, subtracting int.MinValue and
                    // casting back to int together flip the top bit. The int.MinValue bit pattern
                    // becomes 0, and 1 becomes -2147483647.
                    var d = (long) (uint) (Samples32[i] - int.MinValue);
                    Samples32[i] = d < int.MinValue ? int.MinValue : (int) d;
                }
            }
        }

        /// <summary>
        /// Works like the method above, except that zeros are converted too, to the minimum value.
        /// Because each value only has its top bit flipped, a second call restores the original
        /// samples.
        /// </summary>
        public void ConvertDataToSignedFormat()
        {
            if (Samples16 != null)
            {
                for (var i = 0; i < Samples16.Length; ++i) Samples16[i] = (short) ((ushort) Samples16[i] - 32768);
            }
            else
            {
                for (var i = 0; i < Samples32.Length; ++i)
                {
                    var d = (long) (uint) (Samples32[i] - int.MinValue);
                    Samples32[i] = d < int.MinValue ? int.MinValue : (int) d;
                }
            }
        }

        /// <summary>
        /// Both offsets are in bytes, so destOffset is not a sample index as in InsertSamples. No
        /// byte swapping happens, and exceptions propagate.
        /// </summary>
        public void CopyDataToTraceArray(byte[] data, int sourceOffset, int destOffset, int bytesToCopy)
        {
            if (Samples16 != null)
                Buffer.BlockCopy(data, sourceOffset, Samples16, destOffset, bytesToCopy);
            else
                Buffer.BlockCopy(data, sourceOffset, Samples32, destOffset, bytesToCopy);
        }

        /// <summary>
        ///     Finds the nearest peak amplitude index.
        /// </summary>
        /// <param name="fromSample">
        ///     The floating-point sample index from where we start searching.
        ///     In direction left to right, the next sample is always further ahead.
        ///     In direction right to left, the next sample is always closer.
        /// </param>
        /// <param name="maxSamplesToCheck">The maximum samples to check.</param>
        /// <param name="sampleIndexNotAllowed">The sample index not allowed.</param>
        /// <param name="direction">
        ///     The direction of search.
        ///     Default value of 0 means that the search starts from right to left first. Then
        ///     the search goes in the direction left to right.
        ///     If the direction is 1, the search runs only from left to right,
        ///     if -1, the search runs only from right to left.
        /// </param>
        /// <returns>System.Int32.</returns>
        public int FindNearestPeak(float fromSample, int maxSamplesToCheck, int sampleIndexNotAllowed = -1,
            int direction = 0)
        {
            // A direction of 0 starts with the leftward pass.
            var dir = (sbyte) (direction == 0 ? -1 : direction);

            var length = Samples16 != null ? Samples16.Length : Samples32.Length;
            // Rounds toward the first pass: up when going left, down when going right. In two-way
            // mode it is computed once, so the rounded-up start serves both passes.
            var original = (int) (dir < 0 ? Math.Ceiling(fromSample) : Math.Floor(fromSample));

            int index, v;
            int samples, lastValue, sample;
            sbyte z, lastSlope;
            bool quit, leftPeak = false;
            var kSamples = 0;
            do
            {
                quit = false;
                // Each pass starts one sample behind original, so its first step lands on original
                // and compares it with that neighbour. The neighbour is read without a range
                // check, so original±1 must lie inside the trace.
                index = original;
                index += dir < 0 ? 1 : -1;
                lastSlope = 0;
                lastValue = Samples16 != null ? Samples16[index] : Samples32[index];
                // samples counts the steps taken, with original itself as step 0.
                samples = -1;
                do
                {
                    index += dir;
                    if (sampleIndexNotAllowed >= 0)
                        if (index == sampleIndexNotAllowed)
                            break;
                    if (index >= 0 && index < length)
                    {
                        ++samples;
                        v = Samples16 != null ? Samples16[index] : Samples32[index];
                        // z is -1, 0 or 1, and a flat run keeps lastSlope at 0 until the first
                        // change. Any reversal counts as a peak, so local minima are found too.
                        z = (sbyte) (v == lastValue ? 0 : v < lastValue ? -1 : 1);
                        if (lastSlope == 0)
                        {
                            lastSlope = z;
                        }
                        else
                        {
                            if (z < 0 && lastSlope > 0 ||
                                z > 0 && lastSlope < 0)
                            {
                                // In two-way mode the left pass only records its reversal, which
                                // lies at original-(kSamples-1). The right peak wins only if it is
                                // reached in fewer steps; ties go left. For samples 5,3,1,4,8,9,7
                                // from 3, the left pass reverses after 2 steps (peak 2) and the
                                // right pass after 3, so 2 is returned.
                                if (direction == 0)
                                {
                                    if (dir < 0)
                                    {
                                        leftPeak = true;
                                        break;
                                    }
                                    if (!leftPeak || samples < kSamples)
                                        return index - dir;
                                    return original - (kSamples - 1);
                                }

                                // With an explicit direction, the result is the sample just before
                                // the reversal.
                                return index - dir;
                            }
                        }

                        lastValue = v;
                    }
                } while (samples != maxSamplesToCheck && index >= 0 && index < length);

                // kSamples keeps the left pass's step count unless that pass stopped on the
                // forbidden index.
                if (dir < 0 && index != sampleIndexNotAllowed)
                    kSamples = samples;

                if (dir == -1)
                {
                    dir = 1;
                }
                else
                {
                    quit = true;
                }
            } while (!quit);

            // If the rightward pass made no in-range step, the left pass's result is returned.
            if (samples == 0 && kSamples != 0) return original - (kSamples - 1);

            index = (int) Math.Ceiling(fromSample);
            // The left peak lies one sample nearer than the left pass went; without one, the
            // search ends where the left pass stopped.
            return leftPeak ? index - (kSamples - 1) : index - kSamples;
        }

        /// <summary>
        ///     Finds the sample index and the value of a peak using a reference sample index.
        /// </summary>
        /// <param name="peakType">Type of the peak to search for.</param>
        /// <param name="startSample">The sample index that is used as reference for where the peak should be searched for.</param>
        /// <param name="maxSamplesToCheck">If not zero, sets the maximum samples to check for the Absolute, Maximum and Minimum peak types.</param>
        /// <returns>The sample index and the value of the peak.</returns>
        public Tuple<int, int> FindPeak(PeakTypeEnum peakType, int startSample, int maxSamplesToCheck = 0)
        {
            switch (peakType)
            {
                case PeakTypeEnum.MaximumPeakAbsoluteValue:
                    if (Samples16 != null)
                    {
                        // Select runs before Skip, so Index is the position in the whole trace.
                        // Math.Abs(short.MinValue) would throw, so it maps to short.MaxValue. The
                        // window is the rest of the trace, or maxSamplesToCheck clipped at the
                        // end: with length 100, start 90 and max 20, it takes 10.
                        var window = Samples16.Select((o, i) => new IndexedSampleMagnitude<int, short, short>(i, o == short.MinValue ? short.MaxValue : Math.Abs(o), o))
                            .Skip(startSample)
                            .Take(maxSamplesToCheck == 0 ? Samples16.Length - startSample :
                                startSample + maxSamplesToCheck >= Samples16.Length
                                    ? Samples16.Length - startSample
                                    : maxSamplesToCheck);
                        // The window is a deferred query and is enumerated twice. FirstOrDefault
                        // picks the earliest index among equal magnitudes. An empty window makes
                        // Max throw.
                        var maxMagnitude = window.Max(o => o.Magnitude);
                        var peak = window.FirstOrDefault(o => o.Magnitude == maxMagnitude);
                        return Tuple.Create(peak.Index, (int) peak.Value);
                    }

                    // int.MinValue has no positive int, so its magnitude is taken as
                    // int.MaxValue; the original signed value is kept for the result.
                    var a32 = Samples32.Select((o, i) => new IndexedSampleMagnitude<int, int, int>(i, o == int.MinValue ? int.MaxValue : Math.Abs(o), o))
                        .Skip(startSample)
                        .Take(maxSamplesToCheck == 0 ? Samples32.Length - startSample :
                            startSample + maxSamplesToCheck >= Samples32.Length
                                ? Samples32.Length - startSample
                                : maxSamplesToCheck);
                    var a32Max = a32.Max(o => o.Magnitude);
                    var a32Peak = a32.FirstOrDefault(o => o.Magnitude == a32Max);
                    return Tuple.Create(a32Peak.Index, a32Peak.Value);
                case PeakTypeEnum.Maximum:
                    if (Samples16 != null)
                    {
                        var window = Samples16.Select((o, i) => new IndexedSample<int, short>(i, o))
                            .Skip(startSample)
                            .Take(maxSamplesToCheck == 0 ? Samples16.Length - startSample :
                                startSample + maxSamplesToCheck >= Samples16.Length
                                    ? Samples16.Length - startSample
                                    : maxSamplesToCheck);
                        var maxValue = window.Max(o => o.Value);
                        var peak = window.FirstOrDefault(o => o.Value == maxValue);
                        return Tuple.Create(peak.Index, (int) peak.Value);
                    }

                    // The 32-bit branch ignores startSample and maxSamplesToCheck and returns the
                    // first index of the maximum over the whole trace.
                    return Tuple.Create(Array.IndexOf(Samples32, Samples32.Max()), Samples32.Max());
                case PeakTypeEnum.Minimum:
                    if (Samples16 != null)
                    {
                        var window = Samples16.Select((o, i) => new IndexedSample<int, short>(i, o))
                            .Skip(startSample)
                            .Take(maxSamplesToCheck == 0 ? Samples16.Length - startSample :
                                startSample + maxSamplesToCheck >= Samples16.Length
                                    ? Samples16.Length - startSample
                                    : maxSamplesToCheck);
                        var minValue = window.Min(o => o.Value);
                        var peak = window.FirstOrDefault(o => o.Value == minValue);
                        return Tuple.Create(peak.Index, (int) peak.Value);
                    }

                    // Like the Maximum case, this scans the whole 32-bit trace for the first
                    // minimum.
                    return Tuple.Create(Array.IndexOf(Samples32, Samples32.Min()), Samples32.Min());
                case PeakTypeEnum.NearestPeakWithHighestPeakValue:
                    // Both searches run in two-way mode over up to the whole trace, with
                    // startSample forbidden so neither steps onto it. next starts one sample above
                    // startSample, prev one below.
                    var next = FindNearestPeak(startSample + 1, NumberOfSamples, startSample);
                    var nextValue = 0;
                    if (next >= 0) nextValue = Samples16 != null ? Samples16[next] : Samples32[next];
                    var prev = FindNearestPeak(startSample - 1, NumberOfSamples, startSample);
                    // prev is returned only when its value is strictly below nextValue; otherwise
                    // next is returned, including on ties.
                    if (prev >= 0 && (Samples16 != null ? Samples16[prev] : Samples32[prev]) < nextValue)
                        return Tuple.Create(prev, Samples16 != null ? Samples16[prev] : Samples32[prev]);
                    return Tuple.Create(next, Samples16 != null ? Samples16[next] : Samples32[next]);
                default:
                    // Peak types without a case return null.
                    return null;
            }
        }

        public void InsertSamples(byte[] data, int srcIndex, int sourceLength, int destIndex)
        {
            // data holds big-endian samples. On little-endian hosts, reversing the whole byte
            // range swaps the bytes within each sample but also reverses the sample order, which
            // the later Array.Reverse undoes. Bytes A1 A0 B1 B0 become B0 B1 A0 A1, read as B,A
            // and then reversed to A,B. The caller's data is changed in place.
            if (BitConverter.IsLittleEndian) Array.Reverse(data, srcIndex, sourceLength);

            if (Samples16 != null)
            {
                // destIndex counts samples and is scaled to a byte offset. sourceLength is in
                // bytes.
                Buffer.BlockCopy(data, srcIndex, Samples16, destIndex * 2, sourceLength);
                Array.Reverse(Samples16, destIndex, sourceLength / 2);
            }
            else
            {
                Buffer.BlockCopy(data, srcIndex, Samples32, destIndex * 4, sourceLength);
                Array.Reverse(Samples32, destIndex, sourceLength / 4);
            }
        }

        /// <summary>
        ///     Returns the smallest value found in the Samples array.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int Min()
        {
            // Returns 0 when no array exists, but an allocated empty array makes Enumerable.Min
            // throw.
            if (Samples16 != null)
                return Samples16.Min();
            if (Samples32 != null)
                return Samples32.Min();
            return 0;
        }

        /// <summary>
        ///     Returns the largest value found in the trace Samples.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int Max()
        {
            // Returns 0 when no array exists; an allocated empty array makes Enumerable.Max throw.
            if (Samples16 != null)
                return Samples16.Max();
            if (Samples32 != null)
                return Samples32.Max();
            return 0;
        }

        /// <summary>
        ///     Returns a diagnostic string.
        /// </summary>
        /// <returns>System.String.</returns>
        public override string ToString()
        {
            // base.ToString gives the full type name, e.g. "RaptorData.TraceData - Trace:12, #:3".
            return $"{base.ToString()} - Trace:{TraceNumber}, #:{SequenceNumber}";
        }
    }
}
