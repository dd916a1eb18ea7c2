using System;

namespace QuadaLor.Core
{
    /// <summary>
    /// Position information on gps + total station
    /// </summary>
    public interface IPosData
    {
        /// <summary>
        /// Read altitude value
        /// </summary>
        double Altitude { get; set; }

        /// <summary>
        /// Recived fix level
        /// </summary>
        byte FixQuality { get; set; }

        /// <summary>
        /// Distance error in besques
        /// </summary>
        double HorizontalDilution { get; set; }

        /// <summary>
        /// Latitude value; the hemisphere is reported separately in LatitudeDirection.
        /// </summary>
        double Latitude { get; set; }

        /// <summary>
        /// Read only because the direction follows from the sign of Latitude.
        /// </summary>
        char LatitudeDirection { get; }

        double Longitude { get; set; }

        /// <summary>
        /// Read only because the direction follows from the sign of Longitude.
        /// </summary>
        char LongitudeDirection { get; }

        int Satellites { get; set; }

        DateTime Time { get; set; }

        /// <summary>
        /// GPS or total station
        /// </summary>
        PositioningSystemEnum PositioningSystem { get; set; }

        /// <summary>
        /// For trace correlation
        /// </summary>
        uint TraceNumber { get; set; }

        /// <summary>
        /// Status position is fixed or does not in GPS
        /// </summary>
        int Status { get; set; }
    }
}
