using System;
using System.Linq;
using QuadaLor.Core;
using RaptorData;
using System.Globalization;

namespace ReceiverManager
{
    /// <summary>
    /// Static, so there is one total station connection and one assembly state per process; all
    /// callers share the expected identifier and the partly built position.
    /// </summary>
    public static class TotalStationManager
    {
        /// <summary>
        /// A position arrives as three separate messages with prefixes 37, 38 and 39, in that
        /// order; this enum tracks which prefix is expected next.
        /// </summary>
        private enum PositionStringIdentifierEnum { X37, Y38, Z39 }

        /// <summary>
        /// What the total station has delivered: nothing yet, positions, or positions of a
        /// left-handed coordinate system.
        /// </summary>
        public enum ReceivedDataStatusEnum { Unknown, Values, ValuesLeftHand }

        /// <summary>
        /// Gets the status of the data received from the total station.
        /// </summary>
        public static ReceivedDataStatusEnum Status { get; private set; } = ReceivedDataStatusEnum.Unknown;

        /// <summary>
        /// Occurs when the status of the received data changes.
        /// </summary>
        public static event Action<ReceivedDataStatusEnum> TotalStationStatusChangedEvent = null;

        /// <summary>
        /// Gets/sets the project the positions are measured for.
        /// </summary>
        public static IProject Project { get; set; }

        /// <summary>
        /// Orientation of the total station's coordinate system.
        /// </summary>
        private static CoordinateOrientationForTotalStationEnum CoordinateOrientation = CoordinateOrientationForTotalStationEnum.NA;

        /// <summary>
        /// Sets the orientation of the total station's coordinate system; positions received from
        /// now on are reported with the matching status.
        /// </summary>
        public static void SetCoordinateOrientation(CoordinateOrientationForTotalStationEnum orientation)
        {
            CoordinateOrientation = orientation;
            if (Status != ReceivedDataStatusEnum.Unknown)
            {
                SetStatus(orientation == CoordinateOrientationForTotalStationEnum.LeftHanded ? ReceivedDataStatusEnum.ValuesLeftHand : ReceivedDataStatusEnum.Values);
            }
        }

        private static void SetStatus(ReceivedDataStatusEnum status)
        {
            if (Status != status)
            {
                Status = status;
                TotalStationStatusChangedEvent?.Invoke(status);
            }
        }

        /// <summary>
        /// Gets/sets totalstation manufacturer
        /// </summary>
        public static TotalStationOutputFormatEnum TotalStationOutputFormat { get; set; } = default(TotalStationOutputFormatEnum);

        /// <summary>
        /// Occurs when data received.
        /// </summary>
        public static event Action<string> DataReceivedEvent = null;

        /// <summary>
        /// Occurs when total station position received.
        /// </summary>
        public static event Action<IPosData> TotalStationDataReceivedEvent = null;

        /// <summary>
        /// The position string identifier enumeration telling the type of data possible from the total station
        /// </summary>
        private static PositionStringIdentifierEnum ExpectedPositionIndentifier = PositionStringIdentifierEnum.X37;

        /// <summary>
        /// Gets the first COM port name.
        /// </summary>
        public static string FirstComPortName
        {
            get
            {
                string[] portNames = System.IO.Ports.SerialPort.GetPortNames();
                if (portNames != null && portNames.Length > 0)
                {
                    return portNames[0];
                }

                return null; // Only true if no COM ports
            }
        }

        /// <summary>
        /// Constant of milliseconds of a valid message
        /// </summary>
        private const int TimeLimitForValidMessage = 2 * 1000;  // Two seconds

        /// <summary>
        /// Time the last message of valid point was received
        /// </summary>
        private static DateTime LastReceivedValidMessage = DateTime.MinValue;

        /// <summary>
        /// Gets a value indicating whether this instance has valid position been received.
        /// </summary>
        public static bool HasValidPositionBeenReceived
        {
            get
            {
                // A position counts as current only if the last complete X, Y, Z set arrived
                // within two seconds; with DateTime.MinValue this is false until the first full
                // set.
                return (DateTime.Now - LastReceivedValidMessage).TotalMilliseconds <= TimeLimitForValidMessage;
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
        /// Holds the totalstation data currently being gathered from the total station positions
        /// </summary>
        private static PosData TotalStationDataCurrentlyReceived = null;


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
                // Anything before the last '$' is dropped; a '$' at index 0 leaves the string
                // unchanged.
                if (beginningOfNmeaString > 0)
                {
                    nmea = nmea.Substring(beginningOfNmeaString);
                }

                length = nmea.Length;
                // Starts at 1 to skip the '$' and stops at '*', so the XOR covers only the body
                // between them, e.g. "$AB*" gives 'A' ^ 'B' = 0x03.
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
            // The handler is detached only when the port is open; a closed but existing object is
            // still dropped by the next line, and the next open creates a fresh one.
            if (SerialPortObject != null && SerialPortObject.IsSerialPortOpen == true)
            {
                SerialPortObject.SerialDataReceivedEvent -= SerialPortObject_SerialDataReceivedEvent;
                SerialPortObject.CloseComPort();
            }

            SerialPortObject = null;
        }

        /// <summary>
        /// Interprets the position string.
        /// </summary>
        /// <param name="totalStationmanufacturer">The total station manufacturer and output format</param>
        /// <param name="posString">The position string.</param>
        /// <param name="error">The error.</param>
        /// <returns>The data</returns>
        public static IPosData InterpretPositionString(TotalStationOutputFormatEnum totalStationmanufacturer, string posString, out string error)
        {
            error = null;

            // Throws on a null string; strings shorter than six characters are rejected with an
            // error and leave the expected identifier unchanged.
            if (posString.Length >= 6) // Make sure we have at least this info. Third or fourth datablock longer but that is the data coming in at this stage.
            {
                bool seemsToBeAValidNmeaString = false;
                if (posString.Length > 3)
                {
                    try
                    {
                        double position;
                        string firstCharacters = posString.Substring(0, 2);

                        // Leica
                        switch (ExpectedPositionIndentifier)
                        {
                            case PositionStringIdentifierEnum.X37:

                                if (firstCharacters == "37")
                                {
                                    seemsToBeAValidNmeaString = true;
                                }
                                break;
                            case PositionStringIdentifierEnum.Y38:

                                if (firstCharacters == "38")
                                {
                                    seemsToBeAValidNmeaString = true;
                                }
                                break;

                            case PositionStringIdentifierEnum.Z39:

                                if (firstCharacters == "39")
                                {
                                    seemsToBeAValidNmeaString = true;
                                }
                                break;
                        }

                        if (seemsToBeAValidNmeaString)
                        {
                            // Skips the two-digit prefix and one separator character; the value is
                            // parsed from index 3 with the invariant culture.
                            string secondCharacters = posString.Substring(3);

                            if (secondCharacters.Length > 0 && CoreService.TryConvertToDoubleFromInvariantCulture(secondCharacters, out position))
                            {
                                // One instance is filled across the three messages; a new one is
                                // started after each complete position.
                                if (TotalStationDataCurrentlyReceived == null)
                                {
                                    TotalStationDataCurrentlyReceived = new PosData(DateTime.Now, PositioningSystemEnum.TotalStation);
                                }

                                switch (ExpectedPositionIndentifier)
                                {
                                    case PositionStringIdentifierEnum.X37:
                                        // The 37 value goes to Y (Latitude) and the 38 value to
                                        // X (Longitude); the axes are swapped on purpose relative
                                        // to the prefix names.
                                        TotalStationDataCurrentlyReceived.Latitude = position;
                                        ExpectedPositionIndentifier = PositionStringIdentifierEnum.Y38;
                                        break;

                                    case PositionStringIdentifierEnum.Y38:
                                        TotalStationDataCurrentlyReceived.Longitude = position;
                                        ExpectedPositionIndentifier = PositionStringIdentifierEnum.Z39;
                                        break;

                                    case PositionStringIdentifierEnum.Z39:
                                        TotalStationDataCurrentlyReceived.Altitude = position;
                                        ExpectedPositionIndentifier = PositionStringIdentifierEnum.X37;
                                        break;

                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                // This was not a valid message anyway
                                seemsToBeAValidNmeaString = false;
                                ExpectedPositionIndentifier = PositionStringIdentifierEnum.X37;
                            }
                        }
                        else if (ExpectedPositionIndentifier != PositionStringIdentifierEnum.X37)
                        {
                            // Any unexpected prefix resets the sequence, so a partial X/Y set is
                            // abandoned and its values are overwritten by the next sequence.
                            ExpectedPositionIndentifier = PositionStringIdentifierEnum.X37;
                        }

                    }
                    catch (Exception excep)
                    {
                        error += string.Format("Could not interpret incoming total station string {0}", posString);
                        Logger.WriteLog(LogLevelEnum.Error,error, excep);
                    }
                }

                // The identifier wraps back to X37 only after a Z39 value is stored, so this is
                // true only when a full triple has just been completed.
                if (seemsToBeAValidNmeaString == true && ExpectedPositionIndentifier == PositionStringIdentifierEnum.X37)
                {
                    // Yes, all went well, it has arrived one message at the time
                    LastReceivedValidMessage = DateTime.Now;

                    // The time of day is taken from the local clock on arrival, not from the
                    // instrument, so it includes serial and processing delay.
                    DateTime currentTime = DateTime.Now;
                    TotalStationDataCurrentlyReceived.Time = currentTime;
                    SetStatus(CoordinateOrientation == CoordinateOrientationForTotalStationEnum.LeftHanded ? ReceivedDataStatusEnum.ValuesLeftHand : ReceivedDataStatusEnum.Values);
                    var completePosition = TotalStationDataCurrentlyReceived;
                    TotalStationDataCurrentlyReceived = null;
                    return completePosition;
                }
            }
            else
            {
                error = "Position string is not valid. String:" + posString;
            }
            return null;
        }

        /// <summary>
        /// Raises the total station data received event.
        /// </summary>
        /// <param name="totalStationData">The total station data.</param>
        public static void RaiseTotalStationDataReceivedEvent(IPosData totalStationData)
        {
            if (TotalStationDataReceivedEvent != null && totalStationData != null)
            {
                TotalStationDataReceivedEvent(totalStationData);
            }
        }

        /// <summary>
        /// Sets the and open serial port.
        /// </summary>
        /// <param name="settings">The settings.</param>
        /// <param name="error">The error.</param>
        /// <returns></returns>
        public static bool SetAndOpenSerialPort(SerialPortSettings settings, out string error)
        {
            error = null;
            if (SerialPortObject == null)
            {
                SerialPortObject = new SerialPortCommunication();
                SerialPortObject.SerialDataReceivedEvent += SerialPortObject_SerialDataReceivedEvent;
            }

            return SerialPortObject.OpenSerialPort(settings, out error);
        }

        #region From double.cs

        /// <summary>
        /// Returns the index after an optional sign and sets value to -1 or 1; with no sign the
        /// index is unchanged.
        /// </summary>
        private static int ParseSign(string str, int index, out int value)
        {
            value = 1;
            if (index < str.Length)
            {
                char sign = str[index];
                if (sign == '-')
                {
                    value = -1;
                    return index + 1;
                }

                if (sign == '+')
                    return index + 1;
            }
            return index;
        }

        private static int SkipLeadingZeros(string str, int index)
        {
            for (; index < str.Length; index++)
            {
                if (str[index] != '0')
                    break;
            }

            return index;
        }

        private static int SkipWhiteSpace(string str, int index)
        {
            for (; index < str.Length; index++)
            {
                char ch = str[index];
                switch (ch)
                {
                    case '\t':
                    case '\r':
                    case '\n':
                    case ' ':
                        continue;
                    default:
                        break;
                }
                break;
            }

            return index;
        }

        /// <summary>
        /// Consumes all digits but accumulates at most maxDigits of them, so a long input cannot
        /// overflow a long; the extra digits are discarded, not rounded.
        /// </summary>
        private static int ParseNumber(int maxDigits, string str, int index, ref long value)
        {
            for (; index < str.Length; index++)
            {
                char ch = str[index];
                if (ch < '0' || ch > '9')
                    break;

                if (--maxDigits >= 0)
                {
                    value = value * 10 + (ch - '0');
                }
            }

            return index;
        }

        /// <summary>
        /// The decimal point is not tracked, so "12.5" yields the significand 125; the result is
        /// the digits joined, not scaled.
        /// </summary>
        private static int ParseSignificand(string str, int startIndex, out long significand)
        {
            significand = 0;

            int parseTerminationIndex = ParseNumber(18, str, startIndex, ref significand);
            int lenDigits = parseTerminationIndex - startIndex;
            if (parseTerminationIndex < str.Length && str[parseTerminationIndex] == '.')
            {
                parseTerminationIndex++;
                if (lenDigits == 0)
                {
                    parseTerminationIndex = SkipLeadingZeros(str, parseTerminationIndex);
                }
                parseTerminationIndex = ParseNumber(18 - lenDigits, str, parseTerminationIndex, ref significand);

                // A lone "." with no digits on either side counts as no number, and the start
                // index is returned.
                if ((parseTerminationIndex - startIndex) == 1)
                {
                    return startIndex;
                }
            }

            return parseTerminationIndex;
        }

        private static double MakeDouble(long significand)
        {
            return (double)significand;
        }

        /// <summary>
        /// Converts a text string to a double value
        /// </summary>
        /// <param name="input">Source text string to convert.
        /// </param>
        /// <param name="start">Starting index from which we start to convert. If not in range than ArgumentOutOfRangeException exception 
        /// is thrown.
        /// </param>
        /// <param name="end">Output value here stores the index of first number after this conversion procedure. This value can be
        /// a length of the original string. I.e. it can point to the first character after string. If conversion fails it shows a starting
        /// position of the conversion, i.e. value of parameter start
        /// </param>
        /// <returns>Conversion result</returns>
        private static double Parse(string input, int start, out int end)
        {
            end = 0;
            if (input == null)
                throw new ArgumentNullException("input");

            if (start < 0)
            {
                throw new ArgumentOutOfRangeException("start", "Value cannot be negative.");
            }

            if (start > input.Length)
            {
                throw new ArgumentOutOfRangeException("start", "Value must be less then input.Length");
            }

            int startSkip = SkipWhiteSpace(input, start);
            long significand;
            int sign;
            int signIndex = ParseSign(input, startSkip, out sign);
            int skipped = SkipLeadingZeros(input, signIndex);
            skipped = ParseSignificand(input, skipped, out significand);

            int lenDigits = (skipped - signIndex);
            if (lenDigits > 0)
            {
                end = skipped;
                return MakeDouble(significand * sign);
            }
            else
            {
                // On failure end equals start and the result is zero, so callers must compare end
                // with start to tell a parsed 0 apart from a failure.
                end = start;
                return 0;
            }
        }

        #endregion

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
                int length = 0;
                string checksumFromStringInHex = null;

                // Strip characters from the beginning
                int beginningOfNmeaString = nmea.LastIndexOf('$');
                if (beginningOfNmeaString > 0)
                {
                    nmea = nmea.Substring(beginningOfNmeaString);
                }

                if (acceptedNmeaTypes != null && acceptedNmeaTypes.Length > 0)
                {
                    length = (-1); // Make sure we don't go through the checks below if no nmea types are found. Set to -1
                    for (int i = 0; i < acceptedNmeaTypes.Length; i++)
                    {
                        // Compares prefixes by ordinal substring match; if no accepted type
                        // matches, length stays -1 and the checksum step is skipped.
                        if (nmea.Length >= acceptedNmeaTypes[i].Length && nmea.Substring(0, acceptedNmeaTypes[i].Length) == acceptedNmeaTypes[i]) // Check if string starts with name like GPGGA, GPRMC or GPHDT,
                        {
                            length = 0;
                            break;
                        }
                    }
                }

                // A null or empty type list leaves length at 0, so any string is then checksummed.
                if (length == 0)
                {
                    length = nmea.Length;
                    for (int i = 1; i < length; i++)
                    {
                        if (nmea[i] == '*')
                        {
                            // Here Substring throws if fewer than two characters follow '*'.
                            checksumFromStringInHex = nmea.Substring(i + 1, 2);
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

            // Parsing happens only when someone listens for positions, so without a subscriber the
            // X/Y/Z sequence state does not advance.
            if (TotalStationDataReceivedEvent != null)
            {
                string error = null;
                IPosData totalStationData = InterpretPositionString(TotalStationOutputFormat, obj, out error);
                if (TotalStationDataReceivedEvent != null && totalStationData != null)
                {
                    TotalStationDataReceivedEvent(totalStationData);
                }
            }
        }
    }
}
