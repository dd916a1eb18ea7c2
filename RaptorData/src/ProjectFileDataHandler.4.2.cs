/*
 * Writes a project's measurement and configuration data to text files: GPS fixes, raw NMEA
 * sentences, markers, map object features and their definitions, project settings, receiver
 * temperatures, trace/battery and trace/wheel-tick pairs, total station positions and setups, and
 * trace times. Long-lived writer handles are fields opened elsewhere, and each streaming writer
 * only writes while its handle exists. Several writers collect entries in a cache guarded by a
 * per-file lock object and write them in batches. A sentinel call (a null sentence or trace 0) or
 * a pending measurement stop writes out the rest. Files that get replaced are first written under
 * a temporary or backup name and then moved into place. Where exceptions are caught, they are
 * logged and reported through a bool, an out string or an OperationResult.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using QuadaLor.Core;

namespace RaptorData
{
    public partial class ProjectFileDataHandler : IProjectDataManager
    {
        /// <summary>
        /// Writes one tab-separated line per fix: date, time with milliseconds, longitude,
        /// latitude, altitude, fix quality, horizontal dilution and satellite count. The result is
        /// true only when the line was handed to the writer. A missing or unwritable handle logs a
        /// warning and gives false, and an exception logs an error and also gives false. This
        /// method does not flush the stream.
        /// </summary>
        public bool WriteGpsData(QuadaLor.Core.IPosData gpsData)
        {
            // Serializes writers of the shared GPS stream so lines from concurrent callers cannot
            // interleave.
            lock (_lockFileWriteLockForGps)
            {
                try
                {
                    if (_gpsDataFileHandle != null && _gpsDataFileHandle.BaseStream.CanWrite)
                    {
                        // The time uses a colon before the milliseconds, so 09:41:03.250 is
                        // written as 09:41:03:250. Coordinates go through the invariant-culture
                        // conversion, so the decimal separator does not depend on the machine's
                        // locale.
                        _gpsDataFileHandle.WriteLine(string.Format($"{gpsData.Time.ToString("yyyy-MM-dd")}\t{gpsData.Time.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture)}\t{Utility.ConvertToInvariantCultureFormat(gpsData.Longitude)}\t{Utility.ConvertToInvariantCultureFormat(gpsData.Latitude)}\t{Utility.ConvertToInvariantCultureFormat(gpsData.Altitude)}\t{gpsData.FixQuality}\t{Utility.ConvertToInvariantCultureFormat(gpsData.HorizontalDilution)}\t{gpsData.Satellites}"));
                        return true;
                    }
                    else
                        _logger.WriteLog(LogLevelEnum.Warning, $"Cannot write gps data {gpsData}");
                }
                catch (Exception ex)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Write GPS file failed: " + ex.Message, ex);
                }
            }
            return false;
        }

        /// <summary>
        /// A null nmea only flushes the cache. Otherwise sentences are collected and written in
        /// batches of 20, each ending in CRLF, and the stream is flushed after each batch.
        /// </summary>
        public void WriteGpsRaw(string nmea)
        {
            // The handle check comes before the lock. While no raw file is open, incoming
            // sentences are neither written nor cached.
            if (_gpsRawDataFileHandle != null)
            {
                try
                {
                    lock (_lockFileGpsRawData)
                    {
                        // Only real sentences are cached. The null sentinel only triggers the
                        // write below, and with an empty cache that write is an empty string
                        // followed by a flush.
                        if (nmea != null)
                        {
                            _cachedGpsRawData.Add(nmea);
                        }
                        // Example: 19 sentences are cached and a 20th arrives, so the count
                        // reaches 20 and all 20 are written. A null call with 7 cached writes
                        // those 7.
                        if (nmea == null || _cachedGpsRawData.Count >= 20)
                        {
                            _gpsRawDataFileHandle.Write(string.Concat(_cachedGpsRawData.Select(s => s + "\r\n")));
                            _gpsRawDataFileHandle.Flush();
                            // The cache is cleared only after the write and flush succeed. If they
                            // throw, the cache keeps its entries, its count stays at 20 or more,
                            // and every later call tries to write the whole cache again.
                            _cachedGpsRawData.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Gps Raw file write error " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Writes trace number, marker ID and type as one tab-separated line and flushes at once,
        /// so each marker reaches the file immediately. There is no lock and no exception handling
        /// here, so a writer exception reaches the caller and State keeps its old value. State
        /// becomes LineStored only after a successful write, and false means nothing was written
        /// and State is untouched.
        /// </summary>
        public bool WriteMarkerData(MarkerInfo mi)
        {
            if (_markerFileHandle != null && _markerFileHandle.BaseStream.CanWrite)
            {
                _markerFileHandle.WriteLine(string.Format($"{mi.TraceNumber}\t{mi.MarkerID}\t{mi.Type}"));
                _markerFileHandle.Flush();
                mi.State = MarkerInfo.StateEnum.LineStored;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Saves map objects in one pass per MapObjectTypeEnum value. In project mode every pass
        /// appends to one temporary file, which replaces the final file after the loop. In combined
        /// mode each type goes to its own .pobj or .lobj file, written to a temporary name and
        /// moved into place at the end of that pass. Afterwards the object definitions file is
        /// merged and rewritten. The result is true only if neither the features step nor the
        /// definitions step recorded an error.
        /// </summary>
        public bool WriteObjectFeatures(MapObjectList objectList, bool forCombinedData, out string error)
        {
            error = null;
            // Only Point is treated specially below, so every other enum value selects the objects
            // with more than one position.
            var allEnumValues = (MapObjectTypeEnum[])Enum.GetValues(typeof(MapObjectTypeEnum));
            string fileTempName = null;
            string filenName = null;

            foreach (var type in allEnumValues)
            {
                List<MapObject> objectsInList;
                if (type == MapObjectTypeEnum.Point)
                {
                    // Objects with exactly one position count as points. Objects with no positions
                    // fall into neither group and are never written.
                    objectsInList = objectList.TheList.Where(o => o.Positions.Count == 1).ToList();
                }
                else
                {
                    objectsInList = objectList.TheList.Where(o => o.Positions.Count > 1).ToList();
                }
                if (objectsInList != null && objectsInList.Count > 0)
                {
                    // In combined mode fileTempName is reset after every pass, so each type builds
                    // a new name. In project mode it stays set after the first non-empty pass, so
                    // the temp file is deleted once and later types append to it.
                    if (fileTempName == null)
                    {
                        // First construct the destination file name
                        filenName = ConstructFileName(FileContentTypeEnum.ObjectFeatures, 0, forCombinedData ? FilePathTypeEnum.CombinedDirectory : FilePathTypeEnum.ProjectPath);
                        // With an empty name fileTempName stays null, the writer constructor below
                        // throws, and the pass ends in the logged error.
                        if (!string.IsNullOrEmpty(filenName))
                        {
                            if (forCombinedData)
                                filenName = Path.ChangeExtension(filenName, type == MapObjectTypeEnum.Point ? "pobj" : "lobj");
                            // The temporary file is the final name plus "1", e.g. name.pobj
                            // becomes name.pobj1.
                            fileTempName = filenName + "1";
                            // A leftover temp file is removed so the append-mode writer below
                            // starts at position 0 and writes the version header.
                            if (File.Exists(fileTempName))
                                File.Delete(fileTempName);
                        }
                    }

                    try
                    {
                        // Opened in append mode. Position 0 therefore means the file is new, which
                        // in project mode is true only for the first non-empty type.
                        var sw = new StreamWriter(fileTempName, true, Encoding.UTF8);

                        // check if file is new or to be appended -> write version on top if new
                        if (sw.BaseStream.Position == 0) // file is new
                        {
                            // The header depends on the file kind: combined point files get
                            // VERSION:3, combined line files VERSION:2, and the project file
                            // VERSION:1.
                            if (forCombinedData)
                            {
                                switch (type)
                                {
                                    case MapObjectTypeEnum.Point:
                                        sw.WriteLine("VERSION:3");
                                        break;

                                    case MapObjectTypeEnum.Line:
                                        sw.WriteLine("VERSION:2");
                                        break;
                                }
                            }
                            else
                            {
                                sw.WriteLine("VERSION:1");
                            }
                        }

                        // Each record is a "---" separator, a feature code and name line, a TS:
                        // setup index line in project mode only, and one X, Y, Z line per
                        // position.
                        foreach (var theObject in objectsInList)
                        {
                            if (theObject.Positions.Count > 0)
                            {
                                sw.WriteLine("---");
                                // Format arguments: {0} is the tab, so the line reads feature
                                // code, tab, object name.
                                sw.WriteLine(string.Format("{1}{0}{2}", '\t', theObject.FeatureCode, theObject.ObjectName));
                                if (!forCombinedData)
                                {
                                    sw.WriteLine(string.Format("TS:{0}", theObject.TotalStationSetupIndex));
                                }
                                for (var i = 0; i < theObject.Positions.Count; i++)
                                {
                                    sw.WriteLine(string.Format("{1}{0}{2}{0}{3}", '\t', Utility.ConvertToInvariantCultureFormat(theObject.Positions[i].X), Utility.ConvertToInvariantCultureFormat(theObject.Positions[i].Y), Utility.ConvertToInvariantCultureFormat(theObject.Positions[i].Z)));
                                }

                                // write swath number and distance ...
                                if (forCombinedData && type == MapObjectTypeEnum.Point)
                                {
                                    // Objects that carry no swath data still get two zero lines,
                                    // so every combined point record has the same number of
                                    // trailing lines.
                                    if (theObject is MapObjectForCombinedFiles moc)
                                    {
                                        sw.WriteLine(string.Format($"{moc.SwathNumber}"));
                                        // If the conversion returns null, an empty line is written
                                        // so the two-line tail stays intact.
                                        sw.WriteLine(Utility.ConvertToInvariantCultureFormat(moc.DistanceFromSwathStart) ?? "");
                                    }
                                    else
                                    {
                                        sw.WriteLine($"0");      // no swath number
                                        sw.WriteLine($"0");      // not distance from swath start
                                    }
                                }
                            }
                        }
                        // Closing flushes the buffered lines, and the file move below depends on
                        // that.
                        sw.Close();
                    }
                    catch (Exception ex)
                    {
                        // Only the message of the latest failing pass is kept in error.
                        error = $"Object feature save error with file {fileTempName}. Error:{ex.Message}";
                        _logger.WriteLog(LogLevelEnum.Error, error, ex);
                    }
                }

                // We do this inside type loop, because it might be more clever to store to temporary location with this logic,
                // If we are saving to different directories, both for point and line features
                if (forCombinedData && fileTempName != null)
                {
                    // Delete the old existing combined data file first if it still exists
                    if (File.Exists(filenName))
                        File.Delete(filenName);
                    // The destination was deleted just above because File.Move throws when the
                    // target exists. These deletes and moves sit outside the try, so their
                    // exceptions reach the caller.
                    File.Move(fileTempName, filenName);
                    // Clearing both names makes the next type start its own temp file under its
                    // own extension.
                    fileTempName = null;
                    filenName = null;
                }
            }

            // Project mode moves the shared temp file once, after all types. If no type had
            // objects, filenName is still null and the existing file is left as it was.
            if (!forCombinedData && filenName != null)
            {
                if (File.Exists(fileTempName))
                {
                    if (File.Exists(filenName))
                        File.Delete(filenName);
                    File.Move(fileTempName, filenName);
                }
            }

            // Saved because the definitions calls below reuse error as an out parameter and would
            // overwrite a feature failure.
            var featuresError = error;
            // Then also handle saving of map object definitions in (new) format
            if (objectList != null && objectList.Count > 0)
            {
                try
                {
                    List<MapObjectDefinition> definitions = null;
                    // This name is used here only to check whether a definitions file already
                    // exists in the project directory.
                    fileTempName = ConstructFileName(FileContentTypeEnum.ObjectFeaturesDefinition, 0, FilePathTypeEnum.ProjectPath);
                    if (!string.IsNullOrEmpty(fileTempName))
                    {
                        // 2021-11-25 Need to merge the objects that are already stored before with newly read object definitions,
                        // because in many cases a data file contains only some of the possible features.
                        if (File.Exists(fileTempName)) // There is already object feature definitions file in the project directory
                        {
                            // The definitions are read from the project directory even in combined
                            // mode.
                            definitions = ReadMapObjectDefinitions(_project.ProjectDirectory, out error);
                            if (definitions.Count > 0)      // We already have something in the definitions
                            {
                                // Merge step: definitions already on disk are kept, and defined
                                // objects whose FeatureCode is missing are appended. For example,
                                // disk A,B plus defined A,C gives A,B,C.
                                var notFoundOnes = CoreService.DefinedMapObjects.Where(o => !definitions.Any((o1) => o1.FeatureCode == o.FeatureCode)).ToList();
                                if (notFoundOnes.Count > 0)     // There are some object definitions that are not yet stored in the project directory
                                {
                                    definitions.AddRange(notFoundOnes);
                                }
                            }
                        }

                    }

                    else
                        _logger.WriteLog(LogLevelEnum.Warning, "Object features definition file name is empty!");


                    // If we haven't found any features from file system during this project, we take the ones defined initially ot project creation and later modifications.
                    if (definitions == null || definitions.Count == 0)
                        definitions = new List<MapObjectDefinition>(CoreService.DefinedMapObjects);     // make a copy since WriteMapObjectDefinitions does not handle empty list...


                    // In combined mode the old combined definitions file is deleted before
                    // writing. If the write then fails, the combined directory holds no
                    // definitions file.
                    if (forCombinedData)
                    {
                        var tempName = ConstructFileName(FileContentTypeEnum.ObjectFeaturesDefinition, 0, FilePathTypeEnum.CombinedDirectory);
                        if (!string.IsNullOrEmpty(tempName) && File.Exists(tempName))           // old definition file found in the combined data, delete it since we will write both kind of definitions anyway.
                            File.Delete(tempName);
                        if (definitions != null && definitions.Count > 0)
                            WriteMapObjectDefinitions(_project.CombinedDirectory, definitions, out error);
                    }
                    else
                    {
                        if (definitions != null && definitions.Count > 0)
                            WriteMapObjectDefinitions(_project.ProjectDirectory, definitions, out error);
                    }
                }
                catch (Exception ex)
                {
                    // This catch only logs and leaves error untouched, so an exception here does
                    // not change the return value.
                    _logger.WriteLog(LogLevelEnum.Error, $"Error during handling of map object definitions for {(forCombinedData ? "combined" : "project")} data:{ex.Message}");
                }
            }

            // error holds the features failure if there was one, otherwise the last failure of the
            // definitions step.
            if (!string.IsNullOrEmpty(featuresError))
                error = featuresError;
            // Example: features saved but the definitions directory is missing gives error set by
            // WriteMapObjectDefinitions, so the result is false.
            return (string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// Rewrites the project settings file "&lt;ProjectDirectory&gt;/&lt;Name&gt;.irp" from
        /// scratch as VERSION:6 followed by fixed "KEY:value" lines. The result is an
        /// OperationResult holding NoError, or ProjectSettingsCouldNotBeWritten with the exception
        /// message.
        /// </summary>
        public ResultStatus WriteProjectSettings()
        {
            var errorReturn = new OperationResult(ErrorCodes.NoError, null);

            StreamWriter psStream = null;

            // The name is built from the project name plus ".irp". StreamWriter without append
            // replaces any existing file.
            var fileName = Path.Combine(_project.ProjectDirectory, _project.Name) + ".irp";

            try
            {
                psStream = new StreamWriter(fileName);

                // NOTE! If you are changig anything in the project settings file by adding/removing lines
                // please be sure to reflect the changes also in class SettingsReader => GetProjectSetting method!

                psStream.WriteLine("VERSION:6");

                psStream.WriteLine(string.Format($"TS UNIT SYSTEM:{_project.UnitSystemForTotalStation}"));
                // When no channel configuration is set, the value is left empty ("CHANNEL
                // CONFIG:"), and the wheel line below works the same way.
                psStream.WriteLine(string.Format($"CHANNEL CONFIG:{(_project.ChannelConfiguration == null ? "" : _project.ChannelConfiguration.Id.ToString())}"));
                psStream.WriteLine(string.Format($"WHEEL CONFIG:{(_project.WheelConfiguration == null ? "" : _project.WheelConfiguration.Id.ToString())}"));
                psStream.WriteLine(string.Format($"POSITIONING:{_project.PositioningSystem.ToString()}"));
                psStream.WriteLine(string.Format($"ACQUIRE TYPE:{_project.TriggerSourceType}"));
                // "F4" gives four decimals in invariant format, e.g. 0.05 becomes 0.0500.
                psStream.WriteLine(string.Format($"TIME INTERVAL:{Utility.ConvertToInvariantCultureFormat(_project.TriggerIntervalTime, "F4")}"));
                psStream.WriteLine(string.Format($"DISTANCE INTERVAL:{Utility.ConvertToInvariantCultureFormat(_project.TriggerDistanceInMetersForWheel, "F4")}"));
                psStream.WriteLine(string.Format($"SAMPLES:{_project.Samples}"));
                psStream.WriteLine(string.Format($"MEASURE DIRECTION:{_project.WheelMeasurementDirection}"));
                psStream.WriteLine(string.Format($"POSITION POLE HEIGHT:{Utility.ConvertToInvariantCultureFormat(_project.PositionPoleHeight, "F4")}"));
                // The stack count is written only when there is exactly one receiver. With two or
                // more receivers STACKS is 0.
                psStream.WriteLine(string.Format($"STACKS:{(_project.ReceiverList.Count == 1 ? _project.StacksForSingleReceiverMode : 0)}"));
                psStream.WriteLine("CHANNEL:LEFT");
                psStream.WriteLine(string.Format("PURPOSE:ReceiverMeasure"));
                psStream.WriteLine(string.Format($"WHEEL TRIGGER RESOLUTION MODE:{_project.WheelTriggerResolutionMode}"));
            }
            catch (IOException ex)
            {
                errorReturn.SetError(ErrorCodes.ProjectSettingsCouldNotBeWritten, ex.Message);
                _logger.WriteLog(LogLevelEnum.Error, "Could not write to project setting file. Error:" + ex.Message, ex);
            }
            catch (Exception ex)
            {
                errorReturn.SetError(ErrorCodes.ProjectSettingsCouldNotBeWritten, ex.Message);
                _logger.WriteLog(LogLevelEnum.Error, "Could not write to project setting file. Error:" + ex.Message, ex);
            }
            finally
            {
                // Closing in finally flushes the lines written before any failure. CanWrite is
                // false once the stream is already closed.
                if (psStream != null)
                {
                    if (psStream.BaseStream.CanWrite)
                        psStream.Close();
                }
            }

            return errorReturn;
        }

        /// <summary>
        /// Writes ObjectFeatureDefinitions.cnf into the folder, replacing any existing file, as a
        /// VERSION:1 header plus one tab-separated line per definition. A null folder falls back to
        /// Constants.FolderForMapObjectDefinitions. The folder must already exist, because a
        /// missing one is reported as an error and no file is written. This method is static, so it
        /// logs through Logger rather than the instance logger.
        /// </summary>
        public static bool WriteMapObjectDefinitions(string folder, List<MapObjectDefinition> mapObjectDefinitions, out string error)
        {
            error = null;
            StreamWriter sw = null;
            if (folder == null)
                folder = Constants.FolderForMapObjectDefinitions;

            try
            {
                if (Directory.Exists(folder))
                {
                    sw = new StreamWriter(Path.Combine(folder, "ObjectFeatureDefinitions.cnf"));
                    sw.WriteLine("VERSION:1");

                    foreach (var theDefinition in mapObjectDefinitions)
                    {
                        // Fields are: type as int, coordinate ID code, feature code, RGB as six
                        // hex digits with alpha masked off, the symbol's UTF-8 bytes in hex,
                        // size×1000 for points (else 0), and width×1000 for lines (else 0).
                        // Example: color FF336699 gives 336699, symbol 'A' gives 41, and size 0.25
                        // gives 250. The int cast truncates, so 0.0015 gives 1.
                        var outLine = string.Format($"{(int)theDefinition.MapObjectType}{'\t'}{(int)IdCodeEnum.AssumedLocalCoordinateMetersAccordingUtm}{'\t'}{theDefinition.FeatureCode}{'\t'}{(theDefinition.ObjectColor.ToArgb() & 0xffffff).ToString("X6")}{'\t'}{BitConverter.ToString(Encoding.UTF8.GetBytes(theDefinition.Symbol.ToString())).Replace("-", "")}{'\t'}{(theDefinition.MapObjectType == MapObjectTypeEnum.Point ? (int)(theDefinition.SymbolSize * 1000) : 0)}{'\t'}{(theDefinition.MapObjectType == MapObjectTypeEnum.Point ? 0 : (int)(theDefinition.Width * 1000))}");
                        sw.WriteLine(outLine);
                    }
                    sw.Close();
                }
                else
                {
                    error = $"Directory {folder} doesn't exist when writing map object definition file. No file is written!";
                    Logger.WriteLog(LogLevelEnum.Error, error);
                }
            }
            catch (Exception ex)
            {
                error = $"Could not save map object definitions. Error:{ex.Message}";
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                // This close runs only when the normal close above was skipped by an exception.
                if (sw != null && sw.BaseStream != null && sw.BaseStream.CanWrite)
                {
                    sw.Close();
                }
            }
            return (string.IsNullOrEmpty(error));
        }

        /// <summary>
        /// Appends one line per receiver to Temperature.log in the project directory. All lines
        /// from one call share a single UTC timestamp taken before the loop. The timestamp uses
        /// default DateTime formatting, so its text follows the current culture.
        /// </summary>
        public void WriteTemperatureForReceivers()
        {
            var tempName = Path.Combine(_project.ProjectDirectory, "Temperature.log");

            StreamWriter sw = null;

            try
            {
                sw = new StreamWriter(tempName, true);
                var timeNow = DateTime.Now.ToUniversalTime();
                foreach (var oneRec in _project.Receivers)
                {
                    sw.WriteLine(string.Format($"{timeNow}\t{oneRec.Status.TemperatureCelsius}\t{oneRec.Name}"));
                }
            }
            catch (Exception ex)
            {
                var msg = $"Could not write temperatur to file. Error:{ex.Message}";
                _logger.WriteLog(LogLevelEnum.Error, msg, ex);
            }
            finally
            {
                if (sw != null)
                {
                    if (sw.BaseStream.CanWrite)
                        sw.Close();
                }
            }
        }

        /// <summary>
        /// Caches (trace, voltage) pairs and writes them 200 at a time. Calling with trace 0 adds
        /// nothing and writes whatever is cached, which is how the end of a measurement empties the
        /// cache. The voltage is formatted through interpolation, which uses the current culture
        /// rather than the invariant conversion used elsewhere.
        /// </summary>
        public void WriteTraceAndBatteryVoltage(uint trace, double batteryVoltage)
        {
            if (_traceAndBatteryLevelFileHandle != null)
            {
                try
                {
                    lock (_lockFileTraceAndBatteryLevelData)
                    {
                        if (trace > 0)           // This kind of method call we used at the end of a measurement, just to write out the rest of the cached data
                            _cachedTraceAndBatteryLevelData.Add((trace, batteryVoltage));
                        if (trace == 0 || _cachedTraceAndBatteryLevelData.Count >= 200)
                        {
                            // Example: the 200th pair arrives, and 200 "trace<TAB>voltage" lines
                            // go out in one write, followed by a flush. If the write throws, the
                            // cache is not cleared and the next call retries everything.
                            _traceAndBatteryLevelFileHandle.Write(string.Concat(_cachedTraceAndBatteryLevelData.Select(o => $"{o.trace}\t{o.batteryVoltage}\r\n")));
                            _traceAndBatteryLevelFileHandle.Flush();
                            _cachedTraceAndBatteryLevelData.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Trace and battery voltage file write error " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Works the same way as WriteTraceAndBatteryVoltage, for wheel tick counts: batches of
        /// 200, trace 0 flushes the remainder, and the cache is kept when a write fails.
        /// </summary>
        public void WriteTraceAndWheelTicks(uint trace, uint wheelTicks)
        {
            if (_traceAndWheelTicksFileHandle != null)
            {
                try
                {
                    lock (_lockFileTraceAndWheelTicksData)
                    {
                        if (trace > 0)           // This kind of method call we used at the end of a measurement, just to write out the rest of the cached data 
                            _cachedTraceAndWheelTicksData.Add((trace, wheelTicks));
                        if (trace == 0 || _cachedTraceAndWheelTicksData.Count >= 200)
                        {
                            _traceAndWheelTicksFileHandle.Write(string.Concat(_cachedTraceAndWheelTicksData.Select(o => $"{o.trace}\t{o.wheelTicks}\r\n")));
                            _traceAndWheelTicksFileHandle.Flush();
                            _cachedTraceAndWheelTicksData.Clear();
                        }
                    }
                }
                catch (Exception ex)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Trace and wheel ticks file write error " + ex.Message, ex);
                }
            }
        }

        /// <summary>
        /// Delegates to the channel data object for channelIndex, and its result is passed through
        /// unchanged.
        /// </summary>
        public WriteTraceResultEnum WriteTraces(List<TraceData> traces, int channelIndex)
        {
            return _project.GetChannelDataInternal(channelIndex).WriteTraces(traces);
        }

        /// <summary>
        /// Caches one total station position per trace and writes the cache to the trace info file
        /// every 30 entries, or as soon as the first array's master receiver has a stop pending. X
        /// holds longitude, Y latitude and Z altitude, each written with six decimals. It shares
        /// the lock and writer with WriteTraceNumberAndTime. If the writer is absent when a batch
        /// is due, the exception is caught, error is set and the cache is kept.
        /// </summary>
        public bool WriteTotalStationInfo(IPosData totalStationData, out string error)
        {
            error = null;

            try
            {
                lock (_lockFileWriteLockForTraceAndTime)
                {
                    // Since this method is called only once per trace, we need to cache the traces first and then write all the existing traces in the cache with 100 Hz interval
                    _cachedTracesForTotalStationWritten.Add(
                        new TraceTimeAndPositionInfo
                        {
                            Status = totalStationData.Status,
                            Position = new Position3D
                            {
                                X = totalStationData.Longitude,
                                Y = totalStationData.Latitude,
                                Z = totalStationData.Altitude
                            },
                            Time = totalStationData.Time,
                            TraceNumber = totalStationData.TraceNumber
                        });

                    // The stop check first confirms an array entry exists and its master index is
                    // non-negative before indexing Receivers.
                    if (_cachedTracesForTotalStationWritten.Count >= 30 || (_project.Receivers.ArrayInformation.Count > 0 && _project.Receivers.ArrayInformation[0].MasterReceiverIndex >= 0 && _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex].Status.StopMeasurePending))
                    {
                        for (var i = 0; i < _cachedTracesForTotalStationWritten.Count; i++)
                        {
                            // This time format does not pass InvariantCulture, unlike the
                            // trace-and-time lines.
                            _traceInfoFileHandle.WriteLine(string.Format($"{_cachedTracesForTotalStationWritten[i].TraceNumber}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[i].Position.X, "F6")}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[i].Position.Y, "F6")}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[i].Position.Z, "F6")}{'\t'}{_cachedTracesForTotalStationWritten[i].Time.ToString("HH:mm:ss:fff")}{'\t'}{_cachedTracesForTotalStationWritten[i].Status}"));
                        }
                        _traceInfoFileHandle.Flush();           // If there are deadlocks here undercertain circumstances, we can "break" the lock first during ReceiverMeasure
                        _cachedTracesForTotalStationWritten.Clear();
                    }
                }
            }
            catch (Exception ex)
            {
                error = $"Trace and coordinate file write error:{ex.Message}";
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Brings two second counts within one hour of each other. When they differ by more than
        /// 3000 s, timeToCompare moves 3600 s toward gpsSeconds. Example: gps 10 and compare 3590
        /// gives 3590-3600 = -10, and gps 3595 and compare 5 gives 3605. Values 3000 s apart or
        /// less are left unchanged.
        /// </summary>
        private static void AdjustGpsTimesToBeComparable(double gpsSeconds, ref double timeToCompare)
        {
            if (Math.Abs(gpsSeconds - timeToCompare) > 3000)
            {
                if (timeToCompare < gpsSeconds)
                    timeToCompare += 3600;
                else
                    timeToCompare -= 3600;       // the width from element 0 and element 59 is limited to 3000 seconds when computing differences in time
            }
        }

        /// <summary>
        /// Writes one reference point file for each total station setup that has no file in the
        /// project directory yet, so existing files are never rewritten. A setup's ID is its
        /// 1-based position in _project.TotalStationSetups. A failed file sets error, but the
        /// remaining setups are still attempted, and the result is true only when none failed.
        /// </summary>
        public bool WriteTotalStationSetups(out string error)
        {
            error = null;

            // Use empty hashset instead of null
            var totalStationSetupsAlreadyExisting = new HashSet<int>();

            if (_project.TotalStationSetups != null && _project.TotalStationSetups.Count > 0)
            {
                // First categorize all total station setups that already exist in the project directory
                var fileSearchPattern = ConstructFileName(FileContentTypeEnum.TotalStationSetupFileSearchPattern, 0, FilePathTypeEnum.None);
                if (!string.IsNullOrEmpty(fileSearchPattern))
                {
                    var allExistingTSSetups = Directory.GetFiles(_project.ProjectDirectory, fileSearchPattern);
                    if (allExistingTSSetups != null && allExistingTSSetups.Length > 0)
                    {
                        for (var i = 0; i < allExistingTSSetups.Length; i++)
                        {
                            var noPath = Path.GetFileNameWithoutExtension(allExistingTSSetups[i]);
                            // Only seven-character base names are considered. The two characters
                            // from index 5 are parsed as the setup ID, and any name whose tail is
                            // not a number is ignored.
                            if (noPath.Length == 7)       // just to avoid filenames without postfix 
                            {
                                var noBase = noPath;
                                if (Int32.TryParse(noBase.Substring(5, noBase.Length - 5), out var idFromFile)) // Now with ts1...ts9 we are handling last number => the file index, len = number of chars to handle from the end of the sting towards source beginning
                                    totalStationSetupsAlreadyExisting.Add(idFromFile);
                            }
                        }
                    }
                }
                else
                    _logger.WriteLog(LogLevelEnum.Error, "search pattern for total station setups is empty!");

                // Then list the newly definedones not existing in the project directory yet and write those
                var allNotExistingSetupsID = _project.TotalStationSetups.Where((o, i) => !totalStationSetupsAlreadyExisting.Contains(i + 1)).ToList();
                // The Where index is zero-based, hence the i + 1 when matching IDs. Example: three
                // setups with files for IDs 1 and 3 means only the second setup is written, as ID
                // 2.
                if (allNotExistingSetupsID != null && allNotExistingSetupsID.Count > 0)
                {
                    for (var i = 0; i < allNotExistingSetupsID.Count; i++)
                    {
                        // The list position is recovered with IndexOf to rebuild the same 1-based
                        // ID used in the filter above.
                        var idFromFile = _project.TotalStationSetups.IndexOf(allNotExistingSetupsID[i]) + 1;
                        var fullPath = ConstructFileName(FileContentTypeEnum.TotalStationSetupFile, 0, FilePathTypeEnum.ProjectPath, idFromFile);
                        if (!string.IsNullOrEmpty(fullPath))
                        {
                            try
                            {
                                var sw = new StreamWriter(fullPath);
                                sw.WriteLine("VERSION:1");
                                sw.WriteLine("UNITS:m");
                                // The header is VERSION:1, UNITS:m and the creation time to the
                                // minute. Then comes one "ID X Y Z" line per point,
                                // space-separated, with six invariant decimals.
                                sw.WriteLine(allNotExistingSetupsID[i].TimeCreated.ToString("yyyy-MM-dd HH:mm"));
                                for (var j = 0; j < allNotExistingSetupsID[i].Count; j++)
                                {
                                    sw.WriteLine($"{(allNotExistingSetupsID[i][j].ID)}{" "}{Utility.ConvertToInvariantCultureFormat(allNotExistingSetupsID[i][j].X, "F6")}{" "}{Utility.ConvertToInvariantCultureFormat(allNotExistingSetupsID[i][j].Y, "F6")}{" "}{Utility.ConvertToInvariantCultureFormat(allNotExistingSetupsID[i][j].Z, "F6")}");
                                }
                                sw.Close();
                            }
                            catch (Exception ex)
                            {
                                error = $"Total station reference point file: File {fullPath} failed with error {ex.Message}";
                                _logger.WriteLog(LogLevelEnum.Error, error, ex);
                            }
                        }
                        else
                            _logger.WriteLog(LogLevelEnum.Error, "Total station setup file name is empty!");
                    }
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Caches (trace, time) pairs and writes them to the trace info file 200 at a time, or as
        /// soon as the first array's master receiver has a stop pending. Without an open, writable
        /// handle it returns false and caches nothing. Otherwise it returns true even when the
        /// entry was only cached. Each line is trace, date and time with milliseconds,
        /// tab-separated.
        /// </summary>
        public bool WriteTraceNumberAndTime(uint traceNumber, DateTime time)
        {
            if (_traceInfoFileHandle != null && _traceInfoFileHandle.BaseStream.CanWrite)
            {
                lock (_lockFileWriteLockForTraceAndTime)
                {
                    // Since this method is called only once per trace, we need to cache the traces first and then write all the existing traces in the cache with 100 Hz interval
                    _cachedTracesNumberAndTimeWritten.Add(new TraceAndTimeInfo { Time = time, TraceNumber = traceNumber });

                    // Check if it's the time to actually write the traces. Traces are written if they fill the cached, or the receiver piling it's waiting to stop
                    if (_cachedTracesNumberAndTimeWritten.Count >= 200 || (_project.Receivers.ArrayInformation[0].MasterReceiverIndex >= 0 && _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex].Status.StopMeasurePending))
                    {
                        for (var i = 0; i < _cachedTracesNumberAndTimeWritten.Count; i++)
                        {
                            _traceInfoFileHandle.WriteLine(string.Format($"{_cachedTracesNumberAndTimeWritten[i].TraceNumber}{'\t'}{_cachedTracesNumberAndTimeWritten[i].Time.ToString("yyyy-MM-dd")}{'\t'}{_cachedTracesNumberAndTimeWritten[i].Time.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture)}"));
                        }
                        _traceInfoFileHandle.Flush();           // If there are deadlocks here undercertain circumstances, we can "break" the lock first during ReceiverMeasure
                        _cachedTracesNumberAndTimeWritten.Clear();
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Rewrites the trace-and-time file of one swath from a complete list. It runs only when no
        /// trace info writer is open and the list has entries, and otherwise returns true without
        /// writing. An existing file is kept as a .timebak backup, and the list is written through
        /// WriteTraceNumberAndTime using a temporary writer in _traceInfoFileHandle. If writing
        /// fails, the backup is moved back.
        /// </summary>
        public bool WriteTraceNumberAndTimeList(int swathNumber, List<TraceTimeInfo> traceTimeList, out string error)
        {
            error = null;
            if (_traceInfoFileHandle == null && traceTimeList != null && traceTimeList.Count > 0)
            {
                // The swath number selects which trace-and-time file is rewritten.
                var fullPath = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swathNumber, FilePathTypeEnum.ProjectPath);
                var fullpathExists = false;
                string bakName = null;

                // With an empty name, error stays null, so the writer constructor below throws and
                // the call still ends with error set.
                if (!string.IsNullOrEmpty(fullPath))
                {
                    bakName = Path.ChangeExtension(fullPath, "timebak");
                    try
                    {

                        // Alter any existing file name to "backup"
                        if (File.Exists(fullPath))
                        {
                            fullpathExists = true;
                            // An existing backup is never overwritten. The current file is deleted
                            // instead, so the oldest backup survives repeated rewrites.
                            if (!File.Exists(bakName))
                                File.Move(fullPath, bakName);
                            else
                                File.Delete(fullPath);
                        }

                    }
                    catch (Exception ex)
                    {
                        error = $"Could not make a backup of the time file {fullPath}. Error:{ex.Message}";
                        _logger.WriteLog(LogLevelEnum.Error, error, ex);
                    }
                }
                else
                    _logger.WriteLog(LogLevelEnum.Error, "trace and time data file in WriteTraceNumberAndTimeList has an empty name!");

                if (string.IsNullOrEmpty(error))
                {
                    try
                    {
                        // The writer must live in the field, because WriteTraceNumberAndTime
                        // writes only through _traceInfoFileHandle.
                        _traceInfoFileHandle = new StreamWriter(fullPath);
                        for (var i = 0; i < traceTimeList.Count; i++)
                        {
                            // Each call caches the entry and writes full batches of 200. Example:
                            // 450 entries give two batches here and 50 left for the block below.
                            WriteTraceNumberAndTime(traceTimeList[i].TraceNumber, traceTimeList[i].Time);
                        }
                        // Writes the entries left in the cache after the last full batch, under
                        // the same lock as the batch writer.
                        lock (_lockFileWriteLockForTraceAndTime)
                        {
                            foreach (var cached in _cachedTracesNumberAndTimeWritten)
                                _traceInfoFileHandle.WriteLine(string.Format($"{cached.TraceNumber}{'\t'}{cached.Time.ToString("yyyy-MM-dd")}{'\t'}{cached.Time.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture)}"));
                            _cachedTracesNumberAndTimeWritten.Clear();
                        }
                    }
                    catch (Exception ex)
                    {
                        error = $"Could not write the list of trace and time info to file {fullPath}!Error:{ex.Message}";
                        _logger.WriteLog(LogLevelEnum.Error, error, ex);

                        // Try to restore the original situation
                        if (fullpathExists) // We made a backup of the original existing file
                        {
                            // Removes the partial file so the backup can be moved back under the
                            // original name.
                            if (File.Exists(fullPath))     // We couldn't write to the originally requested filename
                                File.Delete(fullPath);      // just make such doesn't exist, and move the original back to the original name (where there was no file with existing name)
                            if (!string.IsNullOrEmpty(bakName) && File.Exists(bakName))
                                File.Move(bakName, fullPath);
                        }
                    }
                    finally
                    {
                        // Closing flushes the file. Setting the field back to null restores the
                        // state the guard above requires, and later WriteTraceNumberAndTime calls
                        // return false until another writer is opened.
                        _traceInfoFileHandle?.Close();
                        _traceInfoFileHandle = null;
                    }
                }
            }

            return string.IsNullOrEmpty(error);

        }

    }
}
