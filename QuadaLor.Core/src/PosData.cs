/*
 * Mutable position fix from a positioning system, holding time, coordinates, altitude, fix
 * quality, satellite count, trace number and status.
 */
using System;

namespace QuadaLor.Core
{
    public class PosData:IPosData
    {
        public PosData(DateTime utcTime,PositioningSystemEnum system)
        {
            Time = utcTime;
            PositioningSystem = system;
        }
        public double Altitude { get; set; }
        public byte FixQuality { get; set; }
        public double HorizontalDilution { get; set; }
        public double Latitude { get; set; }

        /// <summary>
        /// The hemisphere letter comes from the sign alone: zero or positive gives N (or E),
        /// negative gives S (or W); for example, latitude -12.5 gives S.
        /// </summary>
        public char LatitudeDirection
        {
            get
            {
                return Latitude >= 0 ? 'N': 'S';
            }
        }

        public double Longitude { get ; set; }
        public char LongitudeDirection
        {
            get
            {
                return Longitude >= 0 ? 'E' : 'W';
            }
        }
        public int Satellites { get; set; }

        public DateTime Time { get; set; }

        public PositioningSystemEnum PositioningSystem { get; set; }

        public uint TraceNumber { get; set; }
        public int Status { get; set; }

        /// <summary>
        /// Shows only latitude, longitude, fix quality and satellite count.
        /// </summary>
        public override string ToString()
        {
            return string.Format("Lat:{0}, Long:{1}, Fix:{2}, Sat:{3}", Latitude, Longitude, FixQuality, Satellites);
        }
    }
}
