using System;
using System.Linq;
using QuadaLor.Core;
using RaptorData;
using System.Globalization;


namespace ReceiverManager
{
    /// <summary>
    /// Static, so one GPS port and one last-received time are shared by the process; only GGA
    /// sentences from GPS or combined constellations are accepted.
    /// </summary>
    public static class GpsManager
    {
        /// <summary>
        ///  The nmea strings to accept. These are identifiers at the beginning of the GPS string (GPGGA and GNGGA)
        /// </summary>
        private static string[] AcceptedNmeaStringTypes = new string[] { "$GPGGA", "$GNGGA" };

        /// <summary>
        /// An array of the fix quality levels that are acceptable. If no fix qualities are specified, then all are accepted.
        /// </summary>
        public static int[] ApprovedFixQualityLevels = null;

        /// <summary>
        /// Occurs when data received.
        /// </summary>
        public static event Action<string> DataReceivedEvent = null;

        /// <summary>
        /// Occurs when gps data received.
        /// </summary>
        public static event Action<GpsData> GpsDataReceivedEvent = null;

        /// <summary>
        /// The time when the last gps data arrived
        /// </summary>
        public static DateTime LastGpsReceivedTime = DateTime.MinValue;

        /// <summary>
        /// Gets the first COM port name.
        /// </summary>
        public static string FirstComPortName
        {
            get 
            {
                string[] portNames = System.IO.Ports.SerialPort.GetPortNames();
                if(portNames != null && portNames.Length > 0)
                {
                    return portNames[0];
                }

                return null; // Only true if no COM ports
            }
        }

        /// <summary>
        /// The serial port communication object
        /// </summary>
        private static SerialPortCommunication SerialPortObject = null;

        /// <summary>
        /// Gets a value indicating whether the serial port comminication is open.
        /// </summary>
        public static bool IsSerialPortOpen
        {
            get
            {
                return SerialPortObject != null && SerialPortObject.IsSerialPortOpen == true;
            }
        }


        /// <summary>
        /// Calculates the checksum 
        /// </summary>
        /// <param name="nmea">The nmea</param>
        /// <returns>Checksum of the nmea</returns>
        public static byte CalculateChecksum(string nmea)
        {
            byte checksum = 0;
            if (!string.IsNullOrEmpty(nmea))
            {
                int length = 0;
                // Strip characters from the beginning
                int beginningOfNmeaString = nmea.LastIndexOf('$');
                if(beginningOfNmeaString > 0)
                {
                    nmea = nmea.Substring(beginningOfNmeaString);
                }

                length = nmea.Length;
                for (int i = 1; i < length; i++)
                {
                    if (nmea[i] == '*')
                        break;
                    checksum ^= (byte)(nmea[i]);
                }
            }
            return checksum;
        }

        /// <summary>
        /// Closes the com port.
        /// </summary>
        public static void CloseComPort()
        {
            if(SerialPortObject != null && SerialPortObject.IsSerialPortOpen == true)
            {
                SerialPortObject.SerialDataReceivedEvent -= SerialPortObject_SerialDataReceivedEvent;
                SerialPortObject.CloseComPort();
            }

            SerialPortObject = null;
        }

        /// <summary>
        /// Interprets the NMEA string.
        /// </summary>
        /// <param name="nmea">The nmea.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public static RaptorData.GpsData InterpretNmeaString(string nmea, out string error)
        {
            error = null;

            if (IsStringValid(AcceptedNmeaStringTypes, nmea))
            {
                GpsData gpsData = null; 

                string[] data = nmea.Split(',');
                // A GGA sentence split on commas has 15 fields; any other count returns null, but
                // the receive time below is still updated.
                if (data != null && data.Length == 15)
                {
                    for (int i = 1; i < data.Length; i++)
                    {
                        // If the time in field 1 could not be parsed, gpsData is null and the loop
                        // stops at field 3, so the result is null.
                        if (i > 2 && gpsData == null)
                        {
                            break;
                        }

                        switch (i)
                        {
                            case 1:
                                DateTime time;
                                // Not sure how accurate the time is this time?
                                if (DateTime.TryParseExact(data[i], "HHmmss.ff", null, DateTimeStyles.AssumeLocal, out time) || DateTime.TryParseExact(data[i], "HHmmss", null, DateTimeStyles.AssumeLocal, out time))
                                {
                                    DateTime current = DateTime.Now.ToUniversalTime();
                                    // The time of day from the sentence is placed on today's UTC
                                    // date; a difference over 23 hours means midnight was crossed,
                                    // and one day is added or removed. E.g. 23:59:59 received at
                                    // 00:00:01 UTC is moved back one day.
                                    time = current.Add(-current.TimeOfDay).Add(time.TimeOfDay);
                                    if (Math.Abs((time - current).TotalHours) > 23)
                                    {
                                        if (time < current)
                                            time = time.AddDays(1);
                                        else
                                            time = time.AddDays(-1);
                                    }

                                    gpsData = new GpsData(time);
                                }
                                else
                                {
                                    error += string.Format("Could not interpret time from nmea string {0}\n", nmea);
                                }
                                break;

                            case 2: // Latitude
                                if(gpsData == null)
                                {
                                    continue;
                                }

                                if (!RaptorData.Utility.TryConvertToDoubleFromInvariantCulture(data[i], out gpsData.Latitude))
                                {
                                    error += string.Format("Could not interpret latitude from nmea string {0}\n", nmea);
                                    continue;
                                }
                                // Converts ddmm.mmmm to decimal degrees: 5930.5 gives 59 + 30.5/60
                                // = 59.5083.
                                gpsData.Latitude = (int)(gpsData.Latitude / 100) + ((gpsData.Latitude - ((int)(gpsData.Latitude / 100)) * 100) / 60);
                                break;

                            case 3: // Latitude direction
                                // Relies on case 2 having set the latitude; the sign is applied
                                // after conversion, so S and W make the value negative.
                                if (data[i] == "S")
                                    gpsData.Latitude = -1 * gpsData.Latitude;
                                else if (data[i] != "N")
                                    error += string.Format("Could not interpret latitude direction from nmea string {0}\n", nmea);
                                break;

                            case 4: // Longitude
                                if (!RaptorData.Utility.TryConvertToDoubleFromInvariantCulture(data[i], out gpsData.Longitude))
                                {
                                    error += string.Format("Could not interpret longitude from nmea string {0}\n", nmea);
                                    continue;
                                }
                                gpsData.Longitude = (int)(gpsData.Longitude / 100) + ((gpsData.Longitude - ((int)(gpsData.Longitude / 100)) * 100) / 60);
                                break;

                            case 5: // Longitude direction
                                if (data[i] == "W")
                                    gpsData.Longitude = -1 * gpsData.Longitude;
                                else if (data[i] != "E")
                                    error += string.Format("Could not interpret longitude direction from nmea string {0}\n", nmea);
                                break;

                            case 6:
                                if (!Byte.TryParse(data[i], out gpsData.FixQuality))
                                {
                                    error += string.Format("Could not interpret fix quality from nmea string {0}\n", nmea);
                                }
                                break;

                            case 7: // Satellites
                                if (!Int32.TryParse(data[i], out gpsData.Satellites))
                                {
                                    error += string.Format("Could not interpret number of satellites from nmea string {0}\n", nmea);
                                }
                                break;

                            case 8:
                                if (!RaptorData.Utility.TryConvertToDoubleFromInvariantCulture(data[i], out gpsData.HorizontalDilution))
                                {
                                    error += string.Format("Could not interpret horizontal dilution from nmea string {0}\n", nmea);
                                }
                                break;

                            case 9:
                                if (!RaptorData.Utility.TryConvertToDoubleFromInvariantCulture(data[i], out gpsData.Altitude))
                                {
                                    error += string.Format("Could not interpret altitude from nmea string {0}\n", nmea);
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }

                // If we have found a valid nmea string, we set to last time we got one. Other methods depend on this.
                LastGpsReceivedTime = DateTime.Now;

                return gpsData;
            }
            else
            {
                error = "Nmea string is not valid. Nmea string:" + nmea;
            }

            return null;
        }

        /// <summary>
        /// Gets the number of satellites from nmea string.
        /// </summary>
        /// <param name="nmea">The nmea.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public static int GetNumberOfSatellitesFromNmea(string nmea, out string error)
        {
            int numSatellites = -1;
            error = null;
            
            if (IsStringValid(AcceptedNmeaStringTypes, nmea))
            {
                string[] data = nmea.Split(',');
                numSatellites = 0;

                // Satellite count is field 7; it returns -1 for an invalid sentence and 0 when the
                // field does not parse.
                if (Int32.TryParse(data[Constants.SatelliteIndex], out numSatellites) == false)
                {
                    error = string.Format("The satellite field could not be interpreted. Field in NMEA string:{0}", data[Constants.SatelliteIndex] ?? "null");
                    return numSatellites;
                }
            }

            return numSatellites;
        }

        /// <summary>
        /// Raises the gps data received event.
        /// </summary>
        /// <param name="gpsData">The gps data.</param>
        public static void RaiseGpsDataReceivedEvent(GpsData gpsData)
        {
            if (GpsDataReceivedEvent != null && gpsData != null)
            {
                GpsDataReceivedEvent(gpsData);
            }
        }

        /// <summary>
        /// Sets and open serial port.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public static bool SetAndOpenSerialPort(SerialPortSettings settings, out string error)
        {
            error = null;
            if(SerialPortObject == null)
            {
                SerialPortObject = new SerialPortCommunication();
                SerialPortObject.SerialDataReceivedEvent += SerialPortObject_SerialDataReceivedEvent;
            }

            return SerialPortObject.OpenSerialPort(settings, out error);
        }

        /// <summary>
        /// Checks if the string is valid nmea string.
        /// </summary>
        /// <param name="acceptedNmeaTypes">Types that are accepted gotten from string</param>
        /// <param name="nmea">The nmea to check.</param>
        /// <returns><c>true</c> if the nmea is valid, <c>false</c> otherwise </returns>
        private static bool IsStringValid(string[] acceptedNmeaTypes, string nmea)
        {
            if (!string.IsNullOrEmpty(nmea))
            {
                byte checksum = 0;
                int result = 0;
                string checksumFromStringInHex = null;

                // Strip characters from the beginning
                int beginningOfNmeaString = nmea.LastIndexOf('$');
                if (beginningOfNmeaString > 0)
                {
                    nmea = nmea.Substring(beginningOfNmeaString);
                }

                if (acceptedNmeaTypes != null && acceptedNmeaTypes.Length > 0)
                {
                    result = (-1); // Make sure we don't go through the checks below if no nmea types are found. Set to -1
                    for (int i = 0; i < acceptedNmeaTypes.Length; i++)
                    {
                        if (nmea.Length >= acceptedNmeaTypes[i].Length && nmea.Substring(0, acceptedNmeaTypes[i].Length) == acceptedNmeaTypes[i]) // Check if string starts with name like GPGGA, GPRMC or GPHDT,
                        {
                            result = 0;
                            break;
                        }
                    }
                }

                if (result == 0)
                {
                    result = nmea.Length;
                    for (int i = 1; i < result; i++)
                    {
                        if (nmea[i] == '*')
                        {
                            // Requires two characters after '*' before taking them, so a truncated
                            // checksum makes the sentence invalid instead of throwing.
                            if (i + 2 < result)
                            {
                                checksumFromStringInHex = nmea.Substring(i + 1, 2);
                            }
                            break;
                        }
                        checksum ^= (byte)(nmea[i]);
                    }

                    int checksumStringValue = 0;
                    if (checksumFromStringInHex != null && checksumFromStringInHex.Length == 2 && int.TryParse(checksumFromStringInHex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out checksumStringValue))
                    {
                        return checksum == checksumStringValue;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Event when serial port data is received
        /// </summary>
        /// <param name="obj">Value received</param>
        private static void SerialPortObject_SerialDataReceivedEvent(string obj)
        {
            if (DataReceivedEvent != null)
            {
                DataReceivedEvent(obj);
            }
            if (GpsDataReceivedEvent != null)
            {
                string error = null;
                RaptorData.GpsData gpsData = InterpretNmeaString(obj, out error);
                if (GpsDataReceivedEvent != null && gpsData != null)
                {
                    GpsDataReceivedEvent(gpsData);
                }
            }
        }

        /// <summary>
        /// Constants used in the class
        /// </summary>
        private static class Constants
        {
            /// <summary>
            /// The index of the satellite number in the NMEA string
            /// </summary>
            public const int SatelliteIndex = 7;
        }
    }
}
