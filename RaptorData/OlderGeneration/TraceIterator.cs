/*
 * Data holders for traces. TraceData carries one trace's GPS timing, wheel position and samples,
 * stored as either 16-bit or 32-bit integers, with byte-level copy helpers to and from raw
 * buffers. The constructors allocate only one of the two sample arrays, and the members branch on
 * which one is non-null. TraceTimeInfo pairs a trace number with a time, and TraceHandledInfo
 * describes a run of traces by first number and count.
 */
using System;
using QuadaLor.Core.IO;
using QuadaLor.Core.Model;

namespace RaptorData
{
    public class TraceTimeInfo
    {
        public UInt32 TraceNumber;
        public DateTime Time;
    }

    public class TraceData
    {
        public ushort ChannelIndex;
        public UInt32 GpsWeekNumber;
        public UInt32 GpsTicksPerSecond;
        public UInt32 GpsTicksWithinCurrentSecond;
        public uint GpsWeekTimeInMilliseconds;
        public byte ReceivedFrames;
        public ushort Stacks;
        public UInt32 TraceNumber;

        /// <summary>
        /// Not to be averaged or interpolated in any way, 
        /// it makes no sense to do any mathematical computing on raw samples.
        /// The manipulation of these samples should occure only on decompressed in-memory data 
        /// at production stage.
        /// </summary>
        public Int16[] Samples16;
        /// <summary>
        /// This array is used instead of Samples16 when the trace is created with a bitMode other
        /// than 16.
        /// </summary>
        public Int32[] Samples32;
        public UInt32 WheelPosition;

        /// <summary>
        /// A bitMode of 16 allocates Samples16; any other value allocates Samples32. The new array
        /// starts zero-filled.
        /// </summary>
        public TraceData(Byte bitMode, int samples)
        {
            if (bitMode == 16)
                Samples16 = new Int16[samples];
            else
                Samples32 = new Int32[samples];
        }

        /// <summary>
        /// Copies the sample format, sample count, GPS timing, stacks and wheel position. The
        /// sample values, ChannelIndex, ReceivedFrames and TraceNumber are not copied, so the new
        /// samples are all zeros.
        /// </summary>
        public TraceData(TraceData trace) : 
            this((byte)(trace.Samples16 != null ? 16 : 32), 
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
        /// Reads each sample as unsigned offset-binary and subtracts the midpoint, which flips the
        /// top bit. In 16-bit mode, 0x8000 becomes 0, 0 becomes -32768 and 0xFFFF becomes 32767.
        /// </summary>
        public void ConvertDataToSignedFormat()
        {
            if (Samples16 != null)
            {
                for (int i = 0; i < Samples16.Length; i++)
                {
                    int x = (ushort)Samples16[i] - 32768;
                    if (x < short.MinValue) x = short.MinValue;
                    Samples16[i] = (short)x;
                }
            }
            else
            {
                for (int i = 0; i < Samples32.Length; i++)
                {
                    // In the default unchecked context the subtraction wraps, giving the same
                    // mapping for 32 bits: 0 becomes int.MinValue, int.MinValue becomes 0 and -1
                    // becomes int.MaxValue.
                    long x = (uint)(Samples32[i] - Int32.MinValue);
                    if (x < int.MinValue) x = int.MinValue;
                    Samples32[i] = (int)x;
                }
            }
        }

        /// <summary>
        /// Buffer.BlockCopy counts both offsets and the length in bytes, not samples. A sample
        /// index must therefore be doubled in 16-bit mode and multiplied by four in 32-bit mode.
        /// </summary>
        public void CopyDataToTraceArray(byte[] data, int sourceOffset, int destOffset, int bytesToCopy)
        {
            if (Samples16 != null)
            {
                System.Buffer.BlockCopy(data, sourceOffset, Samples16, destOffset, bytesToCopy);
            }
            else
            {
                System.Buffer.BlockCopy(data, sourceOffset, Samples32, destOffset, bytesToCopy);
            }
        }

        public void CopyDataFromTraceArray(int sourceOffset, byte[] destData, int destOffset, int bytesToCopy)
        {
            if (Samples16 != null)
            {
                System.Buffer.BlockCopy(Samples16, sourceOffset, destData, destOffset, bytesToCopy);
            }
            else
            {
                System.Buffer.BlockCopy(Samples32, sourceOffset, destData, destOffset, bytesToCopy);
            }
        }

        /// <summary>
        /// Returns 0 only when neither array is set, which the constructors never leave.
        /// </summary>
        public int NumberOfSamples
        {
            get
            {
                if (Samples16 != null)
                {
                    return Samples16.Length;
                }
                else if (Samples32 != null)
                {
                    return Samples32.Length;
                }
                else
                {
                    return 0;
                }
            }
        }

        public int TraceLengthInBytes
        {
            get
            {
                // Two bytes per sample in 16-bit mode and four otherwise; 512 samples of 16 bits
                // give 1024 bytes.
                return Samples16 != null ? 2 * Samples16.Length : 4 * Samples32.Length;
            }
        }
    }

    public class TraceHandledInfo
    {
        public uint FirstTraceNumber;
        public int TraceCount;
    }
}
