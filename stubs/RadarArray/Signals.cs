// Stand-in for the radar hardware (the receiver array, a device these machines lack): what the
// receivers measure, computed from their state instead of from a real ground and GPS.
using System;
using System.Globalization;
using System.Text;

namespace RadarArray
{
    /// <summary>
    /// Computes the samples of one trace: a direct wave at the signal position, a reflector whose
    /// depth follows the trace number (a slow wave over 400 traces), a flat deeper layer and a
    /// little deterministic noise, decaying with depth.
    /// </summary>
    internal static class TraceSynth
    {
        public static double[] Compute(int samples, int signalPosition, uint traceNumber, int channel, int receiverIndex, uint serial)
        {
            var values = new double[samples];
            double width = Math.Max(3.0, samples / 120.0);
            double direct = signalPosition > 0 && signalPosition < samples ? signalPosition : samples * 0.05;
            double reflector = samples * (0.4 + 0.15 * Math.Sin(2 * Math.PI * traceNumber / 400.0)) + channel * 3 + receiverIndex * 2;
            double layer = samples * 0.75;
            uint hash = serial * 2654435761u ^ traceNumber * 40503u ^ (uint)channel * 97u;

            for (int i = 0; i < samples; i++)
            {
                double decay = Math.Exp(-2.0 * i / samples);
                double value = Ricker(i - direct, width)
                             + 0.45 * decay * Ricker(i - reflector, width)
                             - 0.25 * decay * Ricker(i - layer, width);
                hash = hash * 1664525u + 1013904223u;
                value += ((hash >> 8) / (double)(1 << 24) - 0.5) * 0.01;
                values[i] = value;
            }

            return values;
        }

        private static double Ricker(double t, double width)
        {
            double x = t / width;
            return (1 - 2 * x * x) * Math.Exp(-x * x);
        }

        /// <summary>
        /// Big-endian, unsigned offset (16-bit: value + 32768; 32-bit: value - int.MinValue), as
        /// TraceData.ConvertDataToSignedFormat undoes it.
        /// </summary>
        public static byte[] Encode(double[] values, int bytesPerSample)
        {
            var bytes = new byte[values.Length * bytesPerSample];
            for (int i = 0; i < values.Length; i++)
            {
                if (bytesPerSample == 4)
                {
                    long v = (long)Math.Round(values[i] * 30000.0 * 32768.0) - int.MinValue;
                    Wire.WriteU32(bytes, 4 * i, (uint)Math.Max(0, Math.Min(uint.MaxValue, v)));
                }
                else
                {
                    int v = (int)Math.Round(values[i] * 30000.0) + 32768;
                    Wire.WriteU16(bytes, 2 * i, (ushort)Math.Max(0, Math.Min(ushort.MaxValue, v)));
                }
            }

            return bytes;
        }
    }

    /// <summary>
    /// The path of the cart: lanes 60 m long, 1 m apart, driven back and forth from a start point,
    /// positioned by the distance the cart has moved. Gives NMEA GGA sentences as an RTK receiver
    /// sends them.
    /// </summary>
    internal static class Track
    {
        private const double StartLatitude = 57.70887;
        private const double StartLongitude = 11.97456;
        private const double LaneLength = 60.0;
        private const double LaneSpacing = 1.0;
        private const double MetersPerDegreeLatitude = 111320.0;

        public static void Position(double distance, out double latitude, out double longitude)
        {
            int lane = (int)(distance / (LaneLength + LaneSpacing));
            double along = distance - lane * (LaneLength + LaneSpacing);
            double east;
            double north = lane * LaneSpacing;
            if (along > LaneLength)
            {
                north += along - LaneLength;
                along = LaneLength;
            }

            east = lane % 2 == 0 ? along : LaneLength - along;
            latitude = StartLatitude + north / MetersPerDegreeLatitude;
            longitude = StartLongitude + east / (MetersPerDegreeLatitude * Math.Cos(StartLatitude * Math.PI / 180));
        }

        public static string Gga(DateTime utc, double distance, int fixQuality, int satellites)
        {
            Position(distance, out double latitude, out double longitude);
            var body = string.Format(CultureInfo.InvariantCulture,
                "GPGGA,{0:HHmmss.ff},{1},N,{2},E,{4},{5:00},0.8,{3:0.00},M,36.10,M,1.0,0000",
                utc, Angle(latitude, 2), Angle(longitude, 3), 12.5 + 0.5 * Math.Sin(distance / 20.0), fixQuality, satellites);
            byte check = 0;
            foreach (char c in body)
            {
                check ^= (byte)c;
            }

            return "$" + body + "*" + check.ToString("X2") + "\r\n";
        }

        private static string Angle(double degrees, int degreeDigits)
        {
            int whole = (int)degrees;
            double minutes = (degrees - whole) * 60.0;
            return whole.ToString(new string('0', degreeDigits), CultureInfo.InvariantCulture) + minutes.ToString("00.000000", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// GPS week and milliseconds within the week up to the start of the current second, as
        /// the program reads them: week + milliseconds + ticks within the second give UTC.
        /// </summary>
        public static void GpsTime(DateTime utc, out ushort week, out uint weekMilliseconds)
        {
            var sinceEpoch = utc - new DateTime(1980, 1, 6, 0, 0, 0, DateTimeKind.Utc);
            week = (ushort)(sinceEpoch.Days / 7);
            weekMilliseconds = (uint)(sinceEpoch.Ticks / TimeSpan.TicksPerSecond - week * 7L * 86400L) * 1000u;
        }

        public static byte[] Ascii(string text)
        {
            return Encoding.ASCII.GetBytes(text);
        }
    }
}
