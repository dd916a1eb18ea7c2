/*
 * Collects GPS NMEA text from a serial port or from callers, turns checksummed GGA sentences into
 * PosData, and tells subscribers through static events. Raw text comes in two ways. Each serial
 * chunk goes to SerialPortObject_SerialDataReceivedEvent and is interpreted whole. Fragments
 * passed to AddReceivedStringAndInterpret are buffered and cut into complete `$...*hh` sentences.
 * Accepted positions store their satellite count and fix quality in shared static fields.
 * IsGpsStateOk and PositioningSystemStatusExternalPositioning read those fields together with the
 * last received times.
 */
using QuadaLor.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.IO.Ports;

namespace ReceiverManager
{
    public static partial class GpsManager
    {
        /// <summary>
        /// Raised with raw text: every serial chunk before parsing, and every string passed to
        /// RaiseGpsDataReceivedEvent, whether or not it became a position.
        /// </summary>
        public static event Action<string> DataReceivedEvent = null;

        /// <summary>
        /// Raised for interpreted positions. In the serial handler a null invocation list also
        /// means the chunk is not parsed at all.
        /// </summary>
        public static event Action<IPosData> GpsDataReceivedEvent = null;

        /// <summary>
        /// AddInternalNmeaStringToLogBuffer raises this for every internal string it is given.
        /// </summary>
        public static event Action<string> InternalGpsStringReceived = null;
        /// <summary>
        /// UbloxMessagesEnabled reports whether this event has any subscriber.
        /// </summary>
        public static event Action<string> InternalUbloxMessageReceived = null;



        /// <summary>
        /// Fix quality of the latest accepted position; compared against ApprovedFixQualityLevels
        /// by PositioningSystemStatusExternalPositioning.
        /// </summary>
        static byte lastGpsFixLevel = 0;
        /// <summary>
        /// Index 0 is the internal receiver and index 1 the external one, as read by the two
        /// properties below. MinValue means nothing has been received, which the status checks
        /// report as no data.
        /// </summary>
        static DateTime[] LastGpsReceivedTime = new DateTime[] { DateTime.MinValue, DateTime.MinValue };
        static int lastGpsSatellites = 0;
        static Action<string> _logFunction = null;
        /// <summary>
        /// Position of the satellite count among the comma-separated GGA fields, the same index
        /// handled by case 7 in InterpretNmeaCoordinated.
        /// </summary>
        const int SatelliteIndex = 7;



        static SerialPortCommunication SerialPortObject = null;

        /// <summary>
        /// Constructed with capacity 100 and read by GetLoggedIncomingNmea. The external buffer
        /// receives sentences accepted by RaiseGpsDataReceivedEvent; the internal buffer receives
        /// every string from AddInternalNmeaStringToLogBuffer.
        /// </summary>
        static RingBuffer<string> ReceivedExternalGpsGga = new RingBuffer<string>(100);
        static RingBuffer<string> ReceivedInternalGpsGga = new RingBuffer<string>(100);

        public static bool EnableLogging = false;

        /// <summary>
        /// Unfinished text carried between calls of AddReceivedStringAndInterpret. It is null after
        /// a reset, and concatenating onto null yields just the new text.
        /// </summary>
        static string ExternalNmeaAddedString;

        /// <summary>
        /// Null disables the fix-level check, so any fix quality counts as Ok.
        /// </summary>
        public static HashSet<int> ApprovedFixQualityLevels = null;

        public static string LastExternalReceivedNmeaString = null;

        public static bool UbloxMessagesEnabled { get { return InternalUbloxMessageReceived != null; } }
        /// <summary>
        /// First name reported by SerialPort.GetPortNames, in the order the system returns them;
        /// null when no ports exist.
        /// </summary>
        public static string FirstComPortName
        {
            get
            {
                string[] ports = SerialPort.GetPortNames();
                if (ports != null && ports.Length > 0)
                    return ports[0];
                else
                    return null;

            }
        }

        public static DateTime LastExternalReceivedTime { get { return LastGpsReceivedTime[1]; } }
        public static DateTime LastInternalReceivedTime { get { return LastGpsReceivedTime[0]; } }

        public static bool IsSerialPortOpen { get { return SerialPortObject != null && SerialPortObject.IsSerialPortOpen; } }

        /// <summary>
        /// Stores and announces an internal string without parsing it or touching the shared
        /// satellite and fix fields.
        /// </summary>
        public static void AddInternalNmeaStringToLogBuffer(string nmea)
        {
            ReceivedInternalGpsGga.Add(nmea);
            InternalGpsStringReceived?.Invoke(nmea);
        }
        /// <summary>
        /// Strips NUL characters, the two-character sequence SUB plus ')', and all spaces, appends
        /// the rest to ExternalNmeaAddedString, then extracts sentences until none is complete.
        /// Every complete sentence goes through InterpretNmeaString and RaiseGpsDataReceivedEvent,
        /// so subscribers see both accepted and rejected text. A sentence only counts as complete
        /// once two checksum characters follow its '*'.
        /// </summary>
        public static void AddReceivedStringAndInterpret(string val)
        {
            val = val.Replace("\0", string.Empty);
            val = val.Replace("\u001A)", string.Empty);
            val = val.Replace(" ", string.Empty);
            ExternalNmeaAddedString += val;

            int index;
            do
            {
                index = ExternalNmeaAddedString.IndexOf('$');

                if (index >= 0)
                {
                    // The last '$' is used below to skip fragments that were abandoned before the
                    // first '*'.
                    int lastIndex = ExternalNmeaAddedString.LastIndexOf('$');
                    int endIndex = ExternalNmeaAddedString.IndexOf('*');
                    // Handles a '*' that comes after the first '$'. A missing '*' (-1) or a '*'
                    // before the '$' goes to the error branch instead.
                    if (endIndex > 0 && endIndex > index)
                    {
                        // Needs at least two characters after '*'. Otherwise index becomes -1 and
                        // the text stays buffered for the next call.
                        if (ExternalNmeaAddedString.Length > endIndex + 2)
                        {
                            // Dump earlier strings
                            if (lastIndex < endIndex && lastIndex != index)
                            {
                                index = lastIndex;
                            }
                            // Takes from '$' through the two checksum characters. Any "\r\n" after
                            // them stays in the buffer and is handled on the next pass.
                            string nmeaStr = ExternalNmeaAddedString.Substring(index, endIndex - index + 3);
                            if (EnableLogging && _logFunction != null)
                            {
                                _logFunction.Invoke(nmeaStr);
                            }

                            // Keeps only the text after the checksum, so the loop can look for a
                            // further sentence in the same buffer.
                            ExternalNmeaAddedString = ExternalNmeaAddedString.Substring(endIndex + 3, ExternalNmeaAddedString.Length - (endIndex + 3));

                            PosData posData = GpsManager.InterpretNmeaString(nmeaStr, false, out string reason);

                            if (EnableLogging && !string.IsNullOrEmpty(reason))
                                Logger.WriteLog(LogLevelEnum.Warning, $"Received string {nmeaStr} is not accepted as a valid NMEA string. Reason:{reason}");

                            
                            RaiseGpsDataReceivedEvent(posData, nmeaStr);


                            if (EnableLogging)
                            {
                                if (posData == null)
                                {
                                    Logger.WriteLog(LogLevelEnum.Warning, $"An nmea string was received, but not interpreted:{nmeaStr}");
                                }
                            }
                        }
                        else
                        {
                            index = -1;
                        }

                    }
                    else //Error!
                    {
                        // Leading text before the '$' is reported as raw data with no position,
                        // without its last character. For "\r\n$GP" that reported text is "\r".
                        if (index > 1)
                        {
                            RaiseGpsDataReceivedEvent(null, ExternalNmeaAddedString.Substring(0, index - 1)); //Contains *nn\r\n
                        }
                        // Keeps the buffer from the first '$' on. With index set to -1, the loop
                        // ends and waits for the rest of the sentence.
                        ExternalNmeaAddedString = ExternalNmeaAddedString.Substring(index);
                        index = -1;
                    }
                }
                else //Reset
                {
                    // Text without any '$' cannot start a sentence, so it is all discarded.
                    ExternalNmeaAddedString = null;
                }
                // Bounds the buffer. At 150 characters the first 50 are reported as raw data and
                // the last 100 are kept.
                if (ExternalNmeaAddedString != null && ExternalNmeaAddedString.Length > 110)
                {
                    RaiseGpsDataReceivedEvent(null, ExternalNmeaAddedString.Substring(0, ExternalNmeaAddedString.Length - 100));
                    ExternalNmeaAddedString = ExternalNmeaAddedString.Substring(ExternalNmeaAddedString.Length - 100);

                }

            } while (index >= 0);


        }
        /// <summary>
        /// XORs every character after the '$' up to, and not including, the '*'. If a '$' appears
        /// after position 0, counting starts from the last '$'. For "$AB*" the result is 0x41 ^
        /// 0x42 = 0x03. A null or empty input gives 0.
        /// </summary>
        public static byte CalculateChecksum(string nmea)
        {
            byte checksum = 0;
            if (!string.IsNullOrEmpty(nmea))
            {
                int index = nmea.LastIndexOf('$');
                if (index > 0)
                    nmea = nmea.Substring(index, nmea.Length - index);


                int strLen = nmea.Length;
                for (int i = 1; i < strLen; i++)
                {
                    if (nmea[i] == '*')
                        break;
                    checksum ^= (byte)nmea[i];
                }
            }
            return checksum;
        }

        /// <summary>
        /// Unsubscribes before closing so the handler is not attached twice after a reopen. The
        /// object is dropped even when the port was not open, so the next SetAndOpenSerialPort
        /// builds a new one.
        /// </summary>
        public static void CloseComPort()
        {
            if (SerialPortObject != null && SerialPortObject.IsSerialPortOpen)
            {
                SerialPortObject.SerialDataReceivedEvent -= SerialPortObject_SerialDataReceivedEvent;
                SerialPortObject.CloseComPort();
            }
            SerialPortObject = null;
        }

        /// <summary>
        /// Joins the stored sentences with "\n\r" (line feed, then carriage return). Returns null
        /// when the chosen buffer is empty.
        /// </summary>
        public static string GetLoggedIncomingNmea(bool external)
        {
            string[] nmeaLog;
            if (external)
                nmeaLog = ReceivedExternalGpsGga.IsEmpty ? null : ReceivedExternalGpsGga.GetAllItems();
            else
                nmeaLog = ReceivedInternalGpsGga.IsEmpty ? null : ReceivedInternalGpsGga.GetAllItems();

            if (nmeaLog != null && nmeaLog.Length > 0)
                return string.Join("\n\r", nmeaLog);

            return null;
        }

        /// <summary>
        /// Accepts only a GGA sentence that passes IsStringValid and has exactly 15 comma fields;
        /// the last field still holds "*hh". Fields are read in index order. Any parse error, or a
        /// latitude or longitude of exactly 0, gives null.
        /// </summary>
        public static PosData InterpretNmeaCoordinated(string nmea, bool useRawCoordinates, int factor = 1)//NMEA sentence GGA
        {
            string error = null;
            // Removes only '\n' characters, at both ends; a '\r' is left in place.
            nmea = nmea.Trim('\n');//Remove linefeed at end

            if (IsStringValid(nmea, out string reason))
            {

                PosData posData = null;
                string[] arr = nmea.Split(',');
                if (arr != null && arr.Length == 15)
                {
                    // The loop stops at the first error. A failed time parse sets the error, so
                    // the later cases, which use posData directly, run only after case 1 has
                    // created it.
                    for (int i = 1; i < arr.Length && string.IsNullOrEmpty(error); i++)
                    {

                        switch (i)
                        {
                            case 1: //Time
                                if (DateTime.TryParseExact(arr[i], "HHmmss.FFFFFFF", null, DateTimeStyles.AssumeLocal, out DateTime dt) || DateTime.TryParseExact(arr[i], "HHmmss", null, DateTimeStyles.AssumeLocal, out dt))
                                {


                                    DateTime now = DateTime.Now.ToUniversalTime();
                                    // Puts the sentence's time of day on today's UTC date.
                                    dt = now.Add(-now.TimeOfDay).Add(dt.TimeOfDay);

                                    // Corrects a day boundary. If the sentence says 23:59:59 and
                                    // UTC is now 00:00:01, dt is about 24 hours ahead, so one day
                                    // is subtracted. In the opposite case one day is added.
                                    if (Math.Abs((dt - now).TotalHours) > 23) //Change day
                                    {
                                        if (dt < now)
                                        {
                                            dt = dt.AddDays(1);
                                        }
                                        else
                                        {
                                            dt = dt.AddDays(-1);
                                        }
                                    }

                                    posData = new PosData(dt, PositioningSystemEnum.GPS);
                                }
                                else
                                {
                                    error += $"Could not interpret time from nmea string {nmea}\n";
                                }
                                break;
                            case 2: //Latitude
                                if (posData != null)
                                {
                                    if (CoreService.TryConvertToDoubleFromInvariantCulture(arr[i], out double r))
                                        if (useRawCoordinates == false) //i.e minutes
                                            posData.Latitude = ((int)(r / 100)) + ((r - ((int)(r / 100) * 100)) / 60);
                                        else
                                            posData.Latitude = (r * factor);
                                    else
                                        error += $"Could not interpret latitude from nmea string {nmea}\n";
                                }
                                break;
                            case 3: //Latitude poles
                                // Only "S" negates. "N", an empty field or anything else leaves
                                // the value positive.
                                if (arr[i] == "S")
                                    posData.Latitude = -posData.Latitude;
                                break;
                            case 4: //Longitude
                                if (CoreService.TryConvertToDoubleFromInvariantCulture(arr[i], out double r2))
                                    if (useRawCoordinates == false) //i.e minutes
                                        posData.Longitude = ((int)(r2 / 100)) + ((r2 - ((int)(r2 / 100) * 100)) / 60);
                                    else
                                        posData.Longitude = (r2 * factor);
                                else
                                    error += $"Could not interpret longitude from nmea string {nmea}\n";
                                break;
                            case 5: //Longitude poles
                                if (arr[i] == "W")
                                    posData.Longitude = -posData.Longitude;
                                break;
                            // An unparsable value leaves the default fix quality in place rather
                            // than causing an error.
                            case 6: //Fix Level
                                if (byte.TryParse(arr[i], out byte lvl))
                                    posData.FixQuality = lvl;
                                break;
                            case 7: //Number of satellites
                                if (int.TryParse(arr[i], out int nmbrSat))
                                    posData.Satellites = nmbrSat;
                                break;
                            // Field 8 has no case and is ignored, as are fields 10 to 14.
                            case 9:
                                if (CoreService.TryConvertToDoubleFromInvariantCulture(arr[i], out double alt))
                                    posData.Altitude = alt;
                                break; //Height
                            case 10:
                                break; //unit
                            case 11:
                                break; //Height tides?
                            case 12:
                                break; //unit
                            case 13:
                                break;
                            case 14:
                                break;

                        }

                    }
                }
                else
                    error = "Not enought fields!";

                // If the field count was wrong the error is already set, so posData is never
                // dereferenced while null.
                if (string.IsNullOrEmpty(error) && posData.Longitude != 0 && posData.Latitude != 0)
                {
                    return posData;
                }
            }
            else
            {
                error = $"Nmea string is not valid. Nmea string:{nmea}\n{(string.IsNullOrEmpty(error) ? "" : "Reason:" + error)}";
            }
            return null;
        }

        /// <summary>
        /// Returns true only for a sentence whose characters 3 to 5 read "GGA", such as "$GPGGA",
        /// and whose two hex digits after '*' equal the XOR of the characters between '$' and '*'.
        /// Other sentences return false with reason left null. reason is set only for a checksum
        /// mismatch.
        /// </summary>
        static bool IsStringValid(string nmea, out string reason)
        {
            reason = null;
            if (!string.IsNullOrEmpty(nmea))
            {
                nmea = nmea.Replace("\r\n", "");

                byte checksum = 0;
                int strLen = 0;
                int i;
                string chkSumStr = null;
                int index = nmea.LastIndexOf('$');
                if (index > 0)
                    nmea = nmea.Substring(index);

                // Here strLen acts as a flag, 0 for GGA, before it is reused as the string length.
                if (nmea.Length > 5 && nmea.Substring(3, 3) == "GGA")
                    strLen = 0;
                else
                    strLen = 1;

                if (strLen == 0)
                {
                    strLen = nmea.Length;
                    for (i = 1; i < strLen; i++)
                    {
                        if (nmea[i] == '*')
                        {
                            chkSumStr = nmea.Substring(i + 1, nmea.Length - (i + 1));
                            break;
                        }
                        checksum ^= (byte)nmea[i];
                    }

                    // Exactly two characters must follow the '*'. Trailing characters other than
                    // "\r\n" make the sentence invalid.
                    if (chkSumStr != null && chkSumStr.Length == 2)
                    {
                        if (int.TryParse(chkSumStr, System.Globalization.NumberStyles.HexNumber, CultureInfo.InvariantCulture, out int givenChkSum))
                        {
                            if (checksum != givenChkSum)
                            {
                                reason = "Checksum error";

                            }

                            return checksum == givenChkSum;

                        }

                    }

                }

            }
            return false;
        }


        /// <summary>
        /// Creates and subscribes the port wrapper only once, then reuses it for every open. The
        /// result and error come from OpenSerialPort.
        /// </summary>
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

        /// <summary>
        /// The callback runs only while EnableLogging is true. It receives raw serial chunks and
        /// the sentences extracted by AddReceivedStringAndInterpret.
        /// </summary>
        public static void SetLogging(Action<string> logFunction)
        {
            _logFunction = logFunction;
        }
        /// <summary>
        /// Each serial chunk is treated as one sentence, with no buffering across chunks. A parsed
        /// chunk updates the satellite and fix fields directly, not through
        /// RaiseGpsDataReceivedEvent, and is not added to the external ring buffer.
        /// </summary>
        private static void SerialPortObject_SerialDataReceivedEvent(string obj)
        {
            if (EnableLogging && _logFunction != null)
            {
                _logFunction.Invoke(obj);
            }
            DataReceivedEvent?.Invoke(obj);
            if (GpsDataReceivedEvent != null)
            {
                PosData posData = InterpretNmeaString(obj, false, out string reason);
                if (posData != null)
                {
                    LastExternalReceivedNmeaString = obj;
                    if (GpsDataReceivedEvent != null)
                    {
                        lastGpsSatellites = posData.Satellites;
                        lastGpsFixLevel = posData.FixQuality;
                        GpsDataReceivedEvent(posData);
                    }
                }
            }
        }

        public static void RaiseInternalUbloxMessage(string message)
        {
            InternalUbloxMessageReceived?.Invoke(message);
        }


        /// <summary>
        /// The external time must not be MinValue, must be at most
        /// maximumAgeSinceLastReceivedMessage milliseconds old, and there must be satellites. With
        /// a 2000 ms limit, a message 3.5 s old fails with the "too old" reason. Unless
        /// checkOnlyExternalGps is set, the internal time must also be fresh. Both checks use the
        /// same shared satellite count.
        /// </summary>
        public static bool IsGpsStateOk(int maximumAgeSinceLastReceivedMessage, bool checkOnlyExternalGps, out string reason)
        {
            reason = null;
            var ok = ((LastExternalReceivedTime != DateTime.MinValue && (DateTime.Now - LastExternalReceivedTime).TotalMilliseconds <= maximumAgeSinceLastReceivedMessage) && lastGpsSatellites > 0);
            if (!ok)
            {
                if (LastExternalReceivedTime == DateTime.MinValue)
                {
                    reason = $"No external GPS message has been received. Cannot start measure\n";
                }
                else if (lastGpsSatellites == 0)
                    reason = "No satellites for GPS";
                else
                    reason = $"Last external GPS message is too old. Last received at:{LastExternalReceivedTime.ToShortTimeString()} ({(DateTime.Now - LastExternalReceivedTime).TotalSeconds:N0} seconds ago)\n";
            }
            // Runs only after the external check passed, so reason always describes the first
            // failure.
            if (ok && !checkOnlyExternalGps)
            {
                ok = ((LastInternalReceivedTime != DateTime.MinValue && (DateTime.Now - LastInternalReceivedTime).TotalMilliseconds <= maximumAgeSinceLastReceivedMessage) && lastGpsSatellites > 0);
                if (!ok)
                {
                    if (LastInternalReceivedTime == DateTime.MinValue)
                    {
                        reason = $"No internal GPS message has been received. Cannot start measure\n";
                    }
                    else
                        reason = $"Last internal GPS message is too old. Last received at:{LastInternalReceivedTime.ToShortTimeString()} ({(DateTime.Now - LastInternalReceivedTime).TotalSeconds:N0} seconds ago)\nCannot start measure!\n";
                }
            }
            return ok;
        }

        /// <summary>
        /// Checks are applied in this order: never received gives NoData, too old gives OldData,
        /// zero or fewer satellites gives NoSatellites, a fix outside the approved set gives
        /// WrongFixLevel, otherwise Ok. With an approved set {4, 5} and fix 1, the result is
        /// WrongFixLevel.
        /// </summary>
        public static PositioningSystemStatusEnum PositioningSystemStatusExternalPositioning(int maximumAgeSinceLastReceivedMessage)
        {

            PositioningSystemStatusEnum pss = PositioningSystemStatusEnum.NoData;

            if (LastExternalReceivedTime != DateTime.MinValue)
            {
                if ((DateTime.Now - LastExternalReceivedTime).TotalMilliseconds > maximumAgeSinceLastReceivedMessage)
                    pss = PositioningSystemStatusEnum.OldData;
                else if (lastGpsSatellites <= 0) //zero satellites
                    pss = PositioningSystemStatusEnum.NoSatellites;
                else
                {
                    if (ApprovedFixQualityLevels != null && !ApprovedFixQualityLevels.Contains(lastGpsFixLevel)) //Wrong Fix type
                    {
                        pss = PositioningSystemStatusEnum.WrongFixLevel;
                    }
                    else
                        pss = PositioningSystemStatusEnum.Ok;
                }

            }


            return pss;
        }
        /// <summary>
        /// A non-null position updates the shared satellite and fix fields, raises
        /// GpsDataReceivedEvent and stores the sentence in the external ring buffer. Raw text is
        /// announced in both cases.
        /// </summary>
        public static void RaiseGpsDataReceivedEvent(IPosData gpsData, string nmea)
        {
            if (gpsData != null)
            {
                if (EnableLogging)
                    Logger.WriteLog(LogLevelEnum.Info, "Approved gga nmea:" + nmea);
                lastGpsSatellites = gpsData.Satellites;
                lastGpsFixLevel = gpsData.FixQuality;
                GpsDataReceivedEvent?.Invoke(gpsData);
                ReceivedExternalGpsGga.Add(nmea);
            }
            else if (EnableLogging)
                Logger.WriteLog(LogLevelEnum.Info, "Not a correct GGA NMEA: " + nmea);

            DataReceivedEvent?.Invoke(nmea);

        }


    }

}
