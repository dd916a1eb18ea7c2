using QuadaLor.Core;
using System;

namespace ReceiverManager
{
    /// <summary>
    /// The NMEA entry points the GPS manager calls: a whole GGA sentence to a position, and the
    /// satellite count of a sentence from the internal GPS. Ported from the older GPS manager.
    /// </summary>
    public static partial class GpsManager
    {
        /// <summary>
        /// Interprets a GGA sentence of the external or the internal GPS. A sentence that passes
        /// the checksum counts as received, even if its fields cannot be used.
        /// </summary>
        /// <param name="nmea">The sentence, "$..*hh".</param>
        /// <param name="internalGps">True when the sentence comes from the internal GPS (as the callers pass it).</param>
        /// <param name="reason">Why no position was returned, otherwise null.</param>
        public static PosData InterpretNmeaString(string nmea, bool internalGps, out string reason)
        {
            if (!IsStringValid(nmea, out reason))
            {
                reason = reason ?? "Nmea string is not valid. Nmea string:" + nmea;
                return null;
            }

            // If we have found a valid nmea string, we set to last time we got one. Other methods depend on this.
            LastGpsReceivedTime[internalGps ? 0 : 1] = DateTime.Now;

            var posData = InterpretNmeaCoordinated(nmea, false);
            if (posData == null)
            {
                reason = $"Could not interpret nmea string {nmea}";
            }
            return posData;
        }

        /// <summary>
        /// Gets the number of satellites from a GGA sentence: -1 (with a warning) for a sentence
        /// that is not valid, 0 (with a warning) when the satellite field cannot be read.
        /// </summary>
        /// <param name="nmea">The sentence.</param>
        /// <param name="internalGps">True when the sentence comes from the internal GPS.</param>
        public static ResultStatus<int> GetNumberOfSatellitesFromNmea(string nmea, bool internalGps)
        {
            var result = new ResultStatus<int> { ReturnValue = -1 };

            if (!IsStringValid(nmea, out string reason))
            {
                result.SetError(ErrorCodesCommonEnum.GenericWarning, reason ?? "Nmea string is not valid. Nmea string:" + nmea);
                return result;
            }

            LastGpsReceivedTime[internalGps ? 0 : 1] = DateTime.Now;

            string[] data = nmea.Split(',');
            if (data.Length <= SatelliteIndex || !int.TryParse(data[SatelliteIndex], out result.ReturnValue))
            {
                result.ReturnValue = 0;
                result.SetError(ErrorCodesCommonEnum.GenericWarning,
                    $"The satellite field could not be interpreted. Field in NMEA string:{(data.Length > SatelliteIndex ? data[SatelliteIndex] : "null")}");
            }
            return result;
        }
    }
}
