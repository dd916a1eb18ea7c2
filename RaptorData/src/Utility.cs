/*
 * Static helpers that convert between sample counts and time or depth using receiver ADC settings
 * and soil velocity, interpolate a voltage from a raw battery level, convert between metric and
 * imperial units, and read header values and coordinate rows from text files. The project-level
 * sample and depth methods take ADC frequency and runs from the project's first receiver. When
 * that receiver cannot be used, they take them from CoreService defaults for a receiver id and
 * reuse the plain GetDepthFromSamples and GetSamplesFromDepth formulas. The only shared state is
 * the read-only constants and battery table. RunLimitedNumberAtATime runs a function over a
 * sequence with a bounded number of concurrent tasks and merges their results into one
 * ResultStatus.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading.Tasks;
using QuadaLor.Core;

namespace RaptorData
{
    public static class Utility
    {
        /// <summary>
        /// Feet per metre, so 1 m becomes 3.2808399 ft. ConvertToMeterFromMeterOrFeet divides by
        /// the same factor, so a round trip returns the input.
        /// </summary>
        private const double MeterToFeetFactor = 3.2808399;
        /// <summary>
        /// Miles per hour for one km/h, so 100 km/h becomes about 62.14 mph.
        /// </summary>
        private const double KphToMph = 0.6213712;
        /// <summary>
        /// Inches per metre, used for both directions by the two inch converters.
        /// </summary>
        private const double MeterToInchFactor = 39.3701;

        /// <summary>
        /// Keyed by antenna id, each list holds {voltage, level} pairs whose level rises from entry
        /// to entry. GetBatteryVoltageFromBatteryLevel interpolates voltage between neighbouring
        /// pairs.
        /// </summary>
        private static readonly Dictionary<uint, List<uint[]>> BatteryLevels = new Dictionary<uint, List<uint[]>>
        {
            {0, new List<uint[]>{new uint[] { 6, 9755 }, new uint[] { 7, 11457 }, new uint[] { 8, 13257 }, new uint[] { 9, 15058 }, new uint[] { 10, 16718 }, new uint[] { 11, 18549 }, new uint[] { 12, 20315 }, new uint[] { 13, 22075 }, new uint[] { 15, 25583 }}},
            {160, new List<uint[]>{new uint[] { 6, 4859 }, new uint[] { 7, 5821 }, new uint[] { 8, 6747 }, new uint[] { 9, 7659 }, new uint[] { 10, 8566 }, new uint[] { 11, 9454 }, new uint[] { 12, 10353 }, new uint[] { 13, 11273 }, new uint[] { 15, 12914 }}}
        };

        /// <summary>
        /// The number is printed as it is, so 250 gives "250 MHz".
        /// </summary>
        public static string GetFrequencyString(uint frequency)
        {
            return $"{frequency} MHz";
        }

        /// <summary>
        /// Piecewise-linear lookup in the battery table, clamped at both ends. For example, antenna
        /// 0 with level 10606 stops at entry 1 (11457) and interpolates (10606 - 9755) / 1702 * 1 +
        /// 6 = 6.5.
        /// </summary>
        public static double GetBatteryVoltageFromBatteryLevel(uint antennaId, uint level)
        {
            int idx;
            // An antenna id with no table entry uses the key-0 table.
            var voltage_levels = BatteryLevels.ContainsKey(antennaId) ? BatteryLevels[antennaId] : BatteryLevels[0];
            // Finds the first entry whose level is above the input, so the result depends on the
            // table's ascending order.
            for (idx = 0; idx < voltage_levels.Count; ++idx)
            {
                if (voltage_levels[idx][1] > level)
                    break;
            }

            double voltage;
            // Level at or above the last table level, for example 30000 on antenna 0, clamps to
            // the top voltage, 15.
            if (idx >= voltage_levels.Count)
            {
                voltage = voltage_levels[voltage_levels.Count - 1][0];
            }
            else if (idx == 0)
            {
                // Level below the first table level clamps to the lowest voltage instead of
                // extrapolating.
                voltage = voltage_levels[0][0];
            }
            else
            {
                double dy_level = voltage_levels[idx][1] - voltage_levels[idx - 1][1];
                double dy_voltage = voltage_levels[idx][0] - voltage_levels[idx - 1][0];
                // The uint subtraction cannot wrap, because the loop only passes entry idx-1 when
                // its level is not above the input. Dividing by the double dy_level keeps the
                // fraction.
                voltage = ((level - voltage_levels[idx - 1][1]) / dy_level) * dy_voltage + voltage_levels[idx - 1][0];
            }

            return voltage;
        }

        /// <summary>
        /// In Depth mode, 1 / (adcFrequency / 1e9 * runs) is the sample spacing in ns. For example,
        /// 2 GHz with 4 runs gives 0.125 ns. 400 samples give 5e-8 s, and at 1e8 m/s halved for the
        /// two-way path that is 2.5 m. adcFrequency / 1e9 is floating-point division, so the long
        /// is not truncated.
        /// </summary>
        public static double GetDepthFromSamples(DepthScaleEnum timeOrDistance, long adcFrequency, uint runs, int samples, double soilVelocity)
        {
            if (timeOrDistance == DepthScaleEnum.Depth)
            {
                // (no_samples * 1/(ADC_frequency[GHz] * UI_runs)[ns] / 1e9 * soil_velocity[m / s] / 2)
                return samples * ((1 / (adcFrequency / 1e9 * runs)) / 1e9) * soilVelocity / 2;
            }
   
            // Time mode returns nanoseconds: with the same settings, 400 samples give 50.
            return samples * ((1 / (adcFrequency / 1e9 * runs)));
        }

        /// <summary>
        /// Converts a sample count to depth or time for a project, returning 0.0 when no usable
        /// frequency and runs can be found.
        /// </summary>
        public static double GetDepthFromSamplesForProject(IProject project, DepthScaleEnum timeOrDistance, int samples, double soilVelocity)
        {
            // A project with receivers but a sample count of zero or less also takes the
            // receiver-defaults branch below.
            if (project.ReceiverList.Count > 0 && samples > 0)
            {
                if (project.ReceiverList[0].AdcFrequency > 0 && project.ReceiverList[0].Runs > 0)
                {
                    if (timeOrDistance == DepthScaleEnum.Depth)
                    {
                        // (no_samples * 1/(ADC_frequency[GHz] * UI_runs)[ns] / 1e9 * soil_velocity[m / s] / 2)
                        return samples * (1 / (project.ReceiverList[0].AdcFrequency / 1e9 * project.ReceiverList[0].Runs) /
                                          1e9) * soilVelocity / 2;
                    }
   
                    // The same value as GetDepthFromSamples' time branch, written as 1e9 /
                    // (frequency * runs).
                    return samples * (1e9 / (project.ReceiverList[0].AdcFrequency * project.ReceiverList[0].Runs));
                }
            }
            else
            {
                // Receiver id used when the project has no ChannelConfiguration.
                uint receiverId = 45;
                if (project.ChannelConfiguration != null)
                    receiverId = project.ChannelConfiguration.ReceiverId;

                // A receiver id of 0 skips the defaults lookup, so the method returns 0.0.
                if (receiverId != 0)
                {
                    var defaultsPerReceiver = CoreService.GetDefaultsForReceiverType(receiverId);
                    if (defaultsPerReceiver != null)
                        return GetDepthFromSamples(timeOrDistance, defaultsPerReceiver.AdcFrequency,
                                                   defaultsPerReceiver.Runs, samples, soilVelocity);
                }
            }

            // Also reached when the first receiver reports zero frequency or zero runs, or when no
            // defaults exist for the id.
            return 0.0;
        }

        /// <summary>
        /// Inverse of GetDepthFromSamples, rounded to the nearest whole sample. Math.Round with no
        /// mode argument rounds halves to the even neighbour.
        /// </summary>
        public static int GetSamplesFromDepth(DepthScaleEnum timeOrDistance, long adcFrequency, uint runs, double depth, double soilVelocity)
        {
            int samples;
            if (timeOrDistance == DepthScaleEnum.Depth)
            {
                // Divides the two-way path by metres per sample. With 2 GHz, 4 runs and 1e8 m/s,
                // 2.5 m gives 5 / 0.0125 = 400.
                samples = (int)Math.Round(depth * 2 / ((1 / (adcFrequency / 1e9 * runs)) / 1e9 * soilVelocity), 0);
            }
            else
            {
                // Time in ns divided by ns per sample. With 2 GHz and 4 runs, 50 gives 400.
                samples = (int)Math.Round(depth / (1e9 / (adcFrequency * runs)), 0);
            }

            return samples;
        }

        /// <summary>
        /// Converts a depth or time to a sample count for a project. A depth in the given unit
        /// system is first turned into metres; 0 is returned when no receiver data or defaults
        /// exist.
        /// </summary>
        public static int GetSamplesFromDepthForProject(IProject project, DepthScaleEnum timeOrDistance, UnitSystemEnum unitSystem, double depth, double soilVelocity)
        {
            if (timeOrDistance == DepthScaleEnum.Depth)  // 0:=time, 1:= distance
            {
                // Only depths are converted from feet. Time values pass through unchanged, and the
                // fallback call below receives the converted depth.
                depth = CoreService.ConvertToMeterFromMeterOrFeet(unitSystem, depth);
            }

            int samples;
            if (project.ReceiverList.Count > 0)
            {
                if (timeOrDistance == DepthScaleEnum.Depth)
                {
                    // Dividing by metres per sample, which already includes the /2, matches
                    // GetSamplesFromDepth's depth * 2 / (spacing * velocity).
                    samples = (int)Math.Round(depth / (1 / (project.ReceiverList[0].AdcFrequency / 1e9 * project.ReceiverList[0].Runs) / 1e9 * soilVelocity / 2), 0);
                }
                else
                {
                    samples =
                        (int)
                        Math.Round(depth / (1e9 / (project.ReceiverList[0].AdcFrequency * project.ReceiverList[0].Runs)),
                                   0);
                }
            }
            else
            {
                // Same fallback as GetDepthFromSamplesForProject: receiver id 45 unless
                // ChannelConfiguration supplies one.
                uint receiverId = 45;
                if (project.ChannelConfiguration != null)
                    receiverId = project.ChannelConfiguration.ReceiverId;

                if (receiverId != 0)
                {
                    var defaultsPerReceiver = CoreService.GetDefaultsForReceiverType(receiverId);
                    if (defaultsPerReceiver != null)
                    {
                        return GetSamplesFromDepth(timeOrDistance, defaultsPerReceiver.AdcFrequency,
                                                   defaultsPerReceiver.Runs, depth, soilVelocity);
                    }
                }

                // No receiver id or no defaults found gives zero samples.
                samples = 0;
            }

            return samples;
        }

        /// <summary>
        /// Returns the digits after the last underscore of the file name without its extension, or
        /// null. For example, "C:\data\line_12.dat" gives "12".
        /// </summary>
        public static string GetSwathStringFromFilename(string fileName)
        {
            var         traceFileNameWOExt = Path.GetFileNameWithoutExtension(fileName);
            var         index              = traceFileNameWOExt.LastIndexOf('_');
            // index > 0 rejects a name that starts with its only underscore, and the length check
            // rejects a trailing underscore.
            if (index > 0 && traceFileNameWOExt.Length > index + 1)
            {
                traceFileNameWOExt = traceFileNameWOExt.Substring(index + 1);
                // The trimmed text, not the parsed int, is returned, so "_007" yields "007".
                if (int.TryParse(traceFileNameWOExt, out _))
                    return traceFileNameWOExt;
            }

            return null;
        }
        /// <summary>
        /// Leaves the value in km/h for any unit system other than Imperial.
        /// </summary>
        public static double ConvertToSpeedFromKph(UnitSystemEnum unitSystem, double speedInKph)
        {
            return unitSystem == UnitSystemEnum.Imperial ? speedInKph * KphToMph : speedInKph;
        }

        public static double ConvertToMeterOrFeetFromMeters(UnitSystemEnum unitSystem, double meterToConvertFrom)
        {
            return unitSystem == UnitSystemEnum.Imperial ? MeterToFeetFactor * meterToConvertFrom : meterToConvertFrom;
        }

        /// <summary>
        /// 0.5 m becomes 19.685 inches in the Imperial system.
        /// </summary>
        public static double ConvertToMeterOrInchFromMeters(UnitSystemEnum unitSystem, double meterToConvertFrom)
        {
            return unitSystem == UnitSystemEnum.Imperial ? MeterToInchFactor * meterToConvertFrom : meterToConvertFrom;
        }

        public static double ConvertToMeterFromMeterOrInch(UnitSystemEnum unitSystem, double distanceInUnitSystem)
        {
            return unitSystem == UnitSystemEnum.Imperial ? distanceInUnitSystem / MeterToInchFactor : distanceInUnitSystem;
        }

        public static double ConvertToMeterFromMeterOrFeet(UnitSystemEnum unitSystem, double distanceInUnitSystem)
        {
            return unitSystem == UnitSystemEnum.Imperial ? distanceInUnitSystem / MeterToFeetFactor : distanceInUnitSystem;
        }

        /// <summary>
        /// Extension on double that formats with the invariant culture, so 1234.5 with "F2" gives
        /// "1234.50" even where the current culture uses a decimal comma.
        /// </summary>
        public static string ConvertToInvariantCultureFormat(this double fieldValue, string formatString = null)
        {
            if (string.IsNullOrEmpty(formatString))
                return fieldValue.ToString(CultureInfo.InvariantCulture);
            return fieldValue.ToString(formatString, CultureInfo.InvariantCulture);
        }
        
        /// <summary>
        /// Reads a total-station position file: a first line "name:version" with version 1 or 2,
        /// four more header lines, then tab-separated rows of trace number, X, Y, Z and time. Any
        /// recorded error makes it return null. With readOnlyHeaderInformation it returns an empty
        /// list plus the station index.
        /// </summary>
        public static List<CoordinateTraceInfo> ReadTotalStationCoordinateAndTraceFile(string fileName, UnitSystemEnum tsUnitSystem, bool readOnlyHeaderInformation, out string error, out int totalStationPositionIndex)
        {
            error = null;
            totalStationPositionIndex = 0;
            List<CoordinateTraceInfo> coordinatesAndTraces = null;

            try
            {
                CoordinateTraceInfo coordinateTraceInfo = null;
                // A missing file leaves the result null and the error set, so the method returns
                // null.
                if (!File.Exists(fileName))
                {
                    error = string.Format("Can not open coordinate/trace info file. File {0} doesn't exist!", fileName);
                }
                else
                {
                    coordinatesAndTraces = new List<CoordinateTraceInfo>();

                    int columnCount = 6;

                    double temp;
                    int rowNumber = 1;

                    int noOfErrors = 0;

                    // FileShare.ReadWrite allows the file to be opened while another process still
                    // has it open for writing.
                    using (var streamReader = new StreamReader(File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
                    {
                        var line = streamReader.ReadLine();
                        // An empty file is not an error: the station index becomes -1, a warning
                        // is logged and null is returned with error still null.
                        if (line == null)
                        {
                            totalStationPositionIndex = -1;

                            Logger.WriteLog(LogLevelEnum.Warning,
                                             "File " + fileName + " does not contain any data!");
                            return null;
                        }

                        int posFileFormatVersion = 0;

                        if (!string.IsNullOrEmpty(line))
                        {
                            var parsed = line.Split(':');
                            // A first line without exactly one colon, or with a non-integer after
                            // it, counts as version 0, which is rejected below.
                            if (parsed.Length != 2 || !int.TryParse(parsed[1], out posFileFormatVersion))
                                posFileFormatVersion = 0;
                        }

                        // Flexible to handle both Stockholm type pos files and new ETL files with meters or feet
                        // Used to have X and Y swapped in Stockholm files so that they could have X as longitude and Y as latitude
                        if (posFileFormatVersion is 1 or 2)
                        {
                            // The second and third lines are skipped unread.
                            streamReader.ReadLine();
                            streamReader.ReadLine();

                            // The fourth line holds the station number as "name:number".
                            var contentString = streamReader.ReadLine();
                            if (!string.IsNullOrEmpty(contentString))
                            {
                                var parsed = contentString.Split(':');
                                // The file number is 1-based and the out value is 0-based, so
                                // "Station:3" gives 2. If parsing fails, the index stays 0 and
                                // only an error is logged.
                                if (parsed.Length == 2 && int.TryParse(parsed[1], out totalStationPositionIndex))
                                    totalStationPositionIndex--;
                                else
                                    Logger.WriteLog(LogLevelEnum.Error, "Could not read and interpret total station number from pos file");
                            }

                            // The fifth line is skipped, so data rows start on line six.
                            streamReader.ReadLine();
                        }
                        else
                        {
                            // With an unsupported version, no rows are read and the non-empty
                            // error makes the method return null.
                            error += string.Format(
                                                   "Total station position file has file format version {0}, which isn't supported. Version must be 1 or above. File {1}\n",
                                                   posFileFormatVersion, fileName);
                        }

                        if (readOnlyHeaderInformation == false && string.IsNullOrEmpty(error))
                        {
                            // Reading stops early after ten conversion errors. A row with three
                            // bad fields counts three.
                            while (streamReader.EndOfStream == false && noOfErrors < 10)
                            {
                                var splitted =
                                    streamReader.ReadLine().Split('\t');


                                // Only rows with exactly six tab-separated fields are parsed; the
                                // sixth field is not read.
                                if (splitted != null && splitted.Length == columnCount)
                                {
                                    // Convert.ToUInt32 throws on a non-numeric trace number, which
                                    // ends the read in the catch block below.
                                    coordinateTraceInfo = new CoordinateTraceInfo { TraceNumber = Convert.ToUInt32(splitted[0]) };

                                    DateTime dt = DateTime.Today;
                                    // Only the time of day is read, in the form "13:45:30:250",
                                    // and added to today's date.
                                    dt = dt.AddHours(DateTime.ParseExact(splitted[4], "HH:mm:ss:fff", CultureInfo.InvariantCulture).TimeOfDay.TotalHours);
                                    coordinateTraceInfo.DateAndTime = dt;

                                    // A failed field is counted and reported, but the row is still
                                    // added. The final error check then discards the whole list.
                                    if (CoreService.TryConvertToDoubleFromInvariantCulture(splitted[1], out coordinateTraceInfo.LongitudeOrX) == false)
                                    {
                                        ++noOfErrors;
                                        error +=
                                            string.Format(
                                                          "Cannot convert x coordinate field value '{0}' in row {1}",
                                                          splitted[1], rowNumber);
                                    }

                                    if (CoreService.TryConvertToDoubleFromInvariantCulture(splitted[2],
                                                                                      out coordinateTraceInfo.
                                                                                      LatitudeOrY) == false)
                                    {
                                        ++noOfErrors;
                                        error +=
                                            string.Format(
                                                          "Cannot convert y coordinate field value '{0}' in row {1}",
                                                          splitted[2],
                                                          rowNumber);
                                    }

                                    if (CoreService.TryConvertToDoubleFromInvariantCulture(splitted[3],
                                                                                      out coordinateTraceInfo.
                                                                                      AltitudeOrZ) == false)
                                    {
                                        ++noOfErrors;
                                        error +=
                                            string.Format(
                                                          "Cannot convert z coordinate field value '{0}' in row {1}",
                                                          splitted[3],
                                                          rowNumber);
                                    }

                                    // Only version 1 reaches this swap, because the header accepts
                                    // only 1 or 2. X and Y are exchanged, and version 2 keeps the
                                    // order as written.
                                    if (posFileFormatVersion < 2)
                                    {
                                        temp = coordinateTraceInfo.LongitudeOrX;
                                        coordinateTraceInfo.LongitudeOrX = coordinateTraceInfo.LatitudeOrY;
                                        coordinateTraceInfo.LatitudeOrY = temp;
                                    }

                                    // Imperial files are in feet; all three axes are converted to
                                    // metres.
                                    if (tsUnitSystem == UnitSystemEnum.Imperial)
                                    {
                                        coordinateTraceInfo.LongitudeOrX =
                                            CoreService.ConvertToMeterFromMeterOrFeet(tsUnitSystem,
                                                                                      coordinateTraceInfo.
                                                                                      LongitudeOrX);
                                        coordinateTraceInfo.LatitudeOrY =
                                            CoreService.ConvertToMeterFromMeterOrFeet(tsUnitSystem,
                                                                                      coordinateTraceInfo.
                                                                                      LatitudeOrY);
                                        coordinateTraceInfo.AltitudeOrZ =
                                            CoreService.ConvertToMeterFromMeterOrFeet(tsUnitSystem,
                                                                                      coordinateTraceInfo.
                                                                                      AltitudeOrZ);
                                    }

                                    coordinatesAndTraces.Add(coordinateTraceInfo);
                                }
                                else
                                {
                                    // Rows with the wrong field count are logged and skipped
                                    // without counting as errors.
                                    Logger.WriteLog(LogLevelEnum.Warning,
                                                     string.Format(
                                                                   "Coordinate and trace file warning. Line # {0} containsed {1} fields. Expected count:{2}",
                                                                   rowNumber,
                                                                   splitted == null ? 0 : splitted.Length,
                                                                   columnCount));
                                }
                            }

                        }

                        streamReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception replaces any error text collected so far with its own message.
                error =
                    String.Format(
                                  "Could not open coordinate and trace file for reading. File:{0}.\nError:{1}",
                                  fileName, ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }

            // Any error text, even one from a single bad field, discards all rows read.
            if (!string.IsNullOrEmpty(error))
            {
                return null;
            }

            return coordinatesAndTraces;
        }

        /// <summary>
        /// Reads the next line as "key:value" and returns the value part untrimmed, so "Version: 2"
        /// gives " 2". It returns null when the key differs or the line holds more than one colon.
        /// The line is consumed in every case.
        /// </summary>
        public static string ReadValue(StreamReader streamReader, string key)
        {
            string text = null;
            // ReadLine returns null only at the end of the stream, so this reads at most one line.
            while (!streamReader.EndOfStream && (text = streamReader.ReadLine()) == null)
            {
            }

            if (text != null)
            {
                var splitted = text.Split(':');
                // Only the file's key part is trimmed; the key argument is compared as given,
                // ignoring case.
                if (splitted.Length == 2 && splitted[0].Trim().ToUpper() == key.ToUpper())
                {
                    return splitted[1];
                }
            }

            return null;
        }

        /// <summary>
        /// Finds the first case-insensitive occurrence of key anywhere in the text and returns what
        /// follows it, minus one separator character, up to the next '\n' or the end.
        /// </summary>
        public static string ReadValue(string text, string key)
        {
            var idx = text.IndexOf(key, StringComparison.OrdinalIgnoreCase);
            if (idx >= 0)
            {
                var nextEOLIdx = text.IndexOf('\n', idx);
                string value;
                if (nextEOLIdx >= 0)
                {
                    // For "Name:abc\nX:1" and key "name", idx is 0 and the newline is at 8, so
                    // Substring(5, 3) gives "abc".
                    value = text.Substring(idx + key.Length + 1, nextEOLIdx - key.Length - idx - 1);
                }
                else
                {
                    value = text.Substring(idx + key.Length + 1);
                }

                return value;
            }
            return null;
        }

        /// <summary>
        /// Runs asyncFunc on each input through Task.Run, with at most numberOfTasksConcurrent
        /// running at a time. It returns one status whose ReturnValue is a List&lt;object&gt; of
        /// the non-null results, in completion order rather than input order.
        /// </summary>
        public static async Task<ResultStatus<object>> RunLimitedNumberAtATime<T>(int numberOfTasksConcurrent, IEnumerable<T> inputList, Func<T, ResultStatus<object>> asyncFunc)
        {
            // A limit of zero or less runs one task at a time instead of none.
            if (numberOfTasksConcurrent <= 0)
            {
                numberOfTasksConcurrent = 1;
            }
            
            var inputQueue   = new Queue<T>(inputList);
            var runningTasks = new List<Task<ResultStatus<object>>>(numberOfTasksConcurrent);

            // Fills the first batch. An empty input starts no tasks, and the method returns an
            // empty list.
            for (var i=0; i< numberOfTasksConcurrent && inputQueue.Count > 0; ++i)
            {
                var input = inputQueue.Dequeue();
                // input is declared inside the loop, so each lambda captures its own item rather
                // than a shared variable.
                runningTasks.Add(Task.Run(()=>asyncFunc.Invoke(input)));
            }

            var resStatus = new ResultStatus<object>();
            var returnValues = new List<object>();

            while (inputQueue.Count > 0)
            {
                // A function that throws leaves a faulted task here. Reading its Result then
                // throws an AggregateException out of this method.
                Task<ResultStatus<object>> firstFinished = await Task.WhenAny(runningTasks);
                // Only the first error is stored. A later failing result falls into the else
                // branch, so its non-null ReturnValue is still collected.
                if (firstFinished.Result.IsError && resStatus.IsSuccess)
                {
                    resStatus.SetError(ErrorCodesCommonEnum.GenericError, firstFinished.Result.Error);
                }
                else if (firstFinished.Result.ReturnValue != null)
                {
                    returnValues.Add(firstFinished.Result.ReturnValue);
                }

                // Removing the finished task keeps WhenAny from returning it again and makes room
                // for the next input.
                runningTasks.Remove(firstFinished);

                var input = inputQueue.Dequeue();
                runningTasks.Add(Task.Run(() => asyncFunc.Invoke(input)));
            }

            // Waits for the last batch; their error states are checked and their return values
            // collected in the same way.
            await Task.WhenAll(runningTasks);

            // The last batch is handled with the same rules as the loop above.
            foreach (var completedTask in runningTasks)
            {
                if (completedTask.Result.IsError && resStatus.IsSuccess)
                {
                    resStatus.SetError(ErrorCodesCommonEnum.GenericError, completedTask.Result.Error);
                }
                else if (completedTask.Result.ReturnValue != null)
                {
                    returnValues.Add(completedTask.Result.ReturnValue);
                }
            }

            // Collected values are stored even when an error was recorded.
            resStatus.ReturnValue = returnValues;
            return resStatus;
        }
    }
}
