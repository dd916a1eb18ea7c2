/*
 * Writes a project's recorded data to disk: GPS fixes, raw NMEA sentences, markers, map object
 * features and their definitions, project settings, receiver temperatures, trace-to-battery and
 * trace-to-wheel-tick pairs, total station positions and setups, and trace times. The streaming
 * writers append to file handles held in fields and opened elsewhere. Most of them take a lock
 * field, and several buffer rows in a list and flush them in batches. The one-shot writers open,
 * fill and close their own StreamWriter. Failures are logged and reported as false, an error
 * string or an OperationResult. WriteTotalStationInfo, WriteTraceNumberAndTime and
 * WriteTraceNumberAndTimeList all share _traceInfoFileHandle and
 * _lockFileWriteLockForTraceAndTime.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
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
        /// Appends one tab-separated GPS row: date, time with milliseconds after a colon,
        /// longitude, latitude, altitude, fix quality, horizontal dilution and satellite count.
        /// Coordinates and dilution go through the invariant formatter, so the decimal mark does
        /// not depend on the machine's culture. Returns true only when the row was handed to the
        /// open, writable stream.
        /// </summary>
        public bool WriteGpsData(IPosData gpsData)
        {
            // The lock keeps rows from concurrent callers from interleaving within one line of the
            // GPS file.
            lock (_lockFileWriteLockForGps)
            {
                try
                {
                    if (_gpsDataFileHandle != null && _gpsDataFileHandle.BaseStream.CanWrite)
                    {
                        _gpsDataFileHandle.WriteLine(
                            $"{gpsData.Time.ToString("yyyy-MM-dd")}\t{gpsData.Time.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture)}\t{Utility.ConvertToInvariantCultureFormat(gpsData.Longitude)}\t{Utility.ConvertToInvariantCultureFormat(gpsData.Latitude)}\t{Utility.ConvertToInvariantCultureFormat(gpsData.Altitude)}\t{gpsData.FixQuality}\t{Utility.ConvertToInvariantCultureFormat(gpsData.HorizontalDilution)}\t{gpsData.Satellites}");
                        return true;
                    }

                    // Reached when the handle is null or its stream can no longer write; the fix
                    // is dropped, not queued for later.
                    _logger.WriteLog(LogLevelEnum.Error, $"Cannot write gps data {gpsData}");
                }
                catch (Exception exception)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Write GPS file failed: " + exception.Message, exception);
                }
            }
            return false;
        }

        public void WriteGpsRaw(string nmea)
        {
            // With no raw file handle the sentence is discarded outright and not even cached.
            if (_gpsRawDataFileHandle != null)
            {
                try
                {
                    lock (_lockFileGpsRawData)
                    {
                        if (nmea != null)
                        {
                            _cachedGpsRawData.Add(nmea);
                        }
                        // Raw sentences are written in batches of 20, each ending its line. A null
                        // sentence is not stored and forces whatever is cached out to the file.
                        if (nmea == null || _cachedGpsRawData.Count >= 20)
                        {
                            // Every sentence gets an explicit CRLF and the whole batch goes out in
                            // one Write, e.g. cached "A" and "B" become "A\r\nB\r\n".
                            _gpsRawDataFileHandle.Write(string.Concat(_cachedGpsRawData.Select(o => o + "\r\n")));
                            _gpsRawDataFileHandle.Flush();
                            // Clear is reached only after Write and Flush succeed, so on an
                            // exception the cached sentences stay in the list and go out with a
                            // later batch.
                            _cachedGpsRawData.Clear();
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Gps Raw file write error " + exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Writes one tab-separated row of trace number, marker ID and type, and flushes it at
        /// once. On success the MarkerInfo is set to Written, which lets callers tell written
        /// markers from pending ones. When the handle is missing or unwritable it returns false and
        /// leaves State unchanged. This method takes no lock.
        /// </summary>
        public bool WriteMarkerData(MarkerInfo mi)
        {
            if (_markerFileHandle != null && _markerFileHandle.BaseStream.CanWrite)
            {
                _markerFileHandle.WriteLine($"{mi.TraceNumber}\t{mi.MarkerID}\t{mi.Type}");
                _markerFileHandle.Flush();
                mi.State = MarkerInfo.StateEnum.Written;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Writes map objects grouped by MapObjectTypeEnum value and then refreshes the feature
        /// definitions file. Each group is written into a temporary file (the real name plus "1")
        /// and then moved over the real file, so the real file is replaced only once the group is
        /// complete. For combined data each type gets its own file and rename. For project data all
        /// types append into one file that is renamed once after the loop. Returns true only when
        /// no error message was produced.
        /// </summary>
        public bool WriteObjectFeatures(MapObjectList objectList, bool forCombinedData, out string error)
        {
            error = null;

            var mapObjectTypes = (MapObjectTypeEnum[]) Enum.GetValues(typeof(MapObjectTypeEnum));
            string fileToWritePoint = null;
            string realFilePoint = null;
            List<MapObject> objectsToWrite;
            foreach (var type in mapObjectTypes)
            {
                var codesForDifferentTypes = CoreService.DefinedMapObjects.Where(o => o.MapObjectType == type)
                    .Select(o1 => o1.FeatureCode).ToHashSet();
                if (type == MapObjectTypeEnum.Point)
                {
                    // A Point is any object with exactly one position.
                    objectsToWrite = objectList.TheList.Where(o => o.Positions.Count == 1).ToList();
                }
                else
                {
                    // Every type other than Point takes the objects with more than one position,
                    // so objects with no positions are never written.
                    objectsToWrite = objectList.TheList.Where(o => o.Positions.Count > 1).ToList();
                }


                if (objectsToWrite != null && objectsToWrite.Count > 0)
                {
                    // fileToWritePoint is null before the first group of project data, and before
                    // every group of combined data because the rename step below resets it.
                    if (fileToWritePoint == null)
                    {
                        realFilePoint = ConstructFileName(FileContentTypeEnum.ObjectFeatures,
                            0,
                            forCombinedData ? FilePathTypeEnum.CombinedDirectory : FilePathTypeEnum.ProjectPath,
                            0);
                        if (!string.IsNullOrEmpty(realFilePoint))
                        {
                            if (forCombinedData)
                            {
                                // ChangeExtension replaces the extension ConstructFileName gave,
                                // so point and line objects land in two files with the same base
                                // name.
                                realFilePoint = Path.ChangeExtension(realFilePoint,
                                    type == MapObjectTypeEnum.Point ? "pobj" : "lobj");
                            }

                            // Deleting a leftover temporary file means the append below starts
                            // from an empty file, and the version header gets written.
                            fileToWritePoint = realFilePoint + "1";
                            if (File.Exists(fileToWritePoint))
                            {
                                File.Delete(fileToWritePoint);
                            }
                        }
                    }

                    try
                    {
                        // The writer opens in append mode. Position 0 therefore means the file is
                        // empty, so the header appears once even when project data reopens the
                        // same temporary file for a second type.
                        var fileForPointFeatures = new StreamWriter(fileToWritePoint, true, Encoding.UTF8);
                        if (fileForPointFeatures.BaseStream.Position == 0)
                        {
                            // The header marks the record layout: combined point files have two
                            // extra trailing lines per record, combined line files have none, and
                            // project files have a TS line.
                            if (forCombinedData)
                            {
                                switch (type)
                                {
                                    case MapObjectTypeEnum.Point:
                                        fileForPointFeatures.WriteLine("VERSION:3");
                                        break;
                                    case MapObjectTypeEnum.Line:
                                        fileForPointFeatures.WriteLine("VERSION:2");
                                        break;
                                }
                            }
                            else
                            {
                                fileForPointFeatures.WriteLine("VERSION:1");
                            }
                        }

                        foreach (var mapObject in objectsToWrite)
                        {
                            if (0 < mapObject.Positions.Count)
                            {
                                // Record layout: a "---" separator, the feature code and name
                                // separated by a tab, an optional TS line, then one tab-separated
                                // X Y Z line per position.
                                fileForPointFeatures.WriteLine("---");
                                fileForPointFeatures.WriteLine($"{mapObject.FeatureCode}{'\t'}{mapObject.ObjectName}");

                                if (!forCombinedData)
                                {
                                    fileForPointFeatures.WriteLine($"TS:{mapObject.TotalStationSetupIndex}");
                                }

                                for (var i = 0; i < mapObject.Positions.Count; i++)
                                {
                                    fileForPointFeatures.WriteLine(
                                        $"{Utility.ConvertToInvariantCultureFormat(mapObject.Positions[i].X)}{'\t'}{Utility.ConvertToInvariantCultureFormat(mapObject.Positions[i].Y)}{'\t'}{Utility.ConvertToInvariantCultureFormat(mapObject.Positions[i].Z)}");
                                }

                                //write swath number and offset
                                if (forCombinedData && type == MapObjectTypeEnum.Point)
                                {
                                    // Objects of the plain MapObject type get "0" and "0", so
                                    // every record in a combined point file has the same number of
                                    // trailing lines.
                                    if (mapObject is MapObjectForCombinedFiles obj)
                                    {
                                        fileForPointFeatures.WriteLine(obj.SwathNumber.ToString());
                                        // If the formatter returns null, the ?? turns it into an
                                        // empty line, so the record keeps its line count.
                                        fileForPointFeatures.WriteLine(
                                                Utility.ConvertToInvariantCultureFormat(obj
                                                    .DistanceFromSwathStart)
                                            ??
                                            "");
                                    }
                                    else
                                    {
                                        fileForPointFeatures.WriteLine("0");
                                        fileForPointFeatures.WriteLine("0");
                                    }
                                }

                            }
                        }

                        // Closing flushes the writer and releases the file, which must happen
                        // before File.Move below can rename it.
                        fileForPointFeatures.Close();
                    }
                    catch (Exception exception)
                    {
                        // The loop goes on with the next type after a failure; when several types
                        // fail, only the last message remains in error.
                        error = $"Object feature save error with file {fileToWritePoint}. Error:{exception.Message}";
                        _logger.WriteLog(LogLevelEnum.Error, error, exception);
                    }
                }

                // Combined data is renamed right after its own type. Resetting both names makes
                // the next type build a fresh file name with its own extension.
                if (forCombinedData && fileToWritePoint != null)
                {
                    // File.Move does not overwrite, so any existing target has to be deleted
                    // first.
                    if (File.Exists(realFilePoint))
                    {
                        File.Delete(realFilePoint);
                    }

                    File.Move(fileToWritePoint, realFilePoint);
                    fileToWritePoint = null;
                    realFilePoint = null;
                }
            }

            // The File.Exists check skips the rename when no temporary file was ever created, for
            // example when ConstructFileName returned an empty name.
            if (!forCombinedData && realFilePoint != null && File.Exists(fileToWritePoint))
            {
                if (File.Exists(realFilePoint))
                {
                    File.Delete(realFilePoint);
                }

                File.Move(fileToWritePoint, realFilePoint);
            }

            // The features outcome is saved here because the definitions calls below reuse error
            // as their out parameter.
            var featuresError = error;
            if (objectList != null && objectList.Count > 0)
            {
                try
                {
                    //deal with the defintions!
                    List<MapObjectDefinition> definitions = null;
                    fileToWritePoint = ConstructFileName(FileContentTypeEnum.ObjectFeaturesDefinition, 0,
                        FilePathTypeEnum.ProjectPath, 0);
                    if (!string.IsNullOrEmpty(fileToWritePoint))
                    {
                        if (File.Exists(fileToWritePoint))
                        {
                            // Existing definitions are always read from the project directory,
                            // even for combined data. Any defined map object whose feature code is
                            // missing from that file is appended, so entries already in the file
                            // are kept and the list only grows.
                            definitions = ReadMapObjectDefinitions(_project.ProjectDirectory, out error);
                            if (definitions.Count > 0)
                            {
                                var newOnes = CoreService.DefinedMapObjects
                                    .Where(o => definitions.Any(o1 => o1.FeatureCode == o.FeatureCode) == false)
                                    .ToList();
                                if (newOnes.Count > 0)
                                {
                                    definitions.AddRange(newOnes);
                                }
                            }
                        }
                    }
                    else
                    {
                        _logger.WriteLog(LogLevelEnum.Error,
                            "Object features definition file name is empty!");
                    }

                    // The full CoreService list is used when the file name is empty, the file does
                    // not exist, or it yields no definitions.
                    if (definitions == null || definitions.Count == 0)
                    {
                        definitions =  new List<MapObjectDefinition>(CoreService.DefinedMapObjects);
                    }

                    //write the definitions.
                    if (forCombinedData)
                    {
                        // The old combined definitions file is removed first, so a failed write
                        // leaves no definitions file in the combined directory rather than an old
                        // one.
                        var fileToDeleteForCombinedData = ConstructFileName(FileContentTypeEnum.ObjectFeaturesDefinition, 0,
                            FilePathTypeEnum.CombinedDirectory, 0);
                        if (!string.IsNullOrEmpty(fileToDeleteForCombinedData))
                        {
                            if (File.Exists(fileToDeleteForCombinedData))
                            {
                                File.Delete(fileToDeleteForCombinedData);
                            }
                        }
                        if (definitions != null && definitions.Count > 0)
                        {
                            WriteMapObjectDefinitions(_project.CombinedDirectory, definitions, out error);
                        }
                    }
                    else
                    {
                        if (definitions != null && definitions.Count > 0)
                        {
                            WriteMapObjectDefinitions(_project.ProjectDirectory, definitions, out error);
                        }
                    }
                }
                catch (Exception exception)
                {
                    // This catch only logs and does not set error, so an exception here does not
                    // change the return value.
                    _logger.WriteLog(LogLevelEnum.Error, "Error during handling of map object definitions for " + (forCombinedData ? "combined" : "project") + " data:"  + exception.Message);
                }
            }

            // A failure of the features step is kept; the definitions step must not clear it.
            if (!string.IsNullOrEmpty(featuresError))
                error = featuresError;
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes the project settings file.
        /// </summary>
        public ResultStatus WriteProjectSettings()
        {
            // The result starts with no error and becomes an error only in the catch below.
            var result = new OperationResult(ErrorCodes.None);

            // The settings file is <ProjectDirectory>/<Name>.irp, and the non-append StreamWriter
            // replaces any previous content.
            var filename = Path.Combine(_project.ProjectDirectory, _project.Name) +
                           ".irp";
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(filename);
                sw.WriteLine("VERSION:6");
                sw.WriteLine($"TS UNIT SYSTEM:{_project.UnitSystemForTotalStation}");
                // The ?. and ?? write an empty value when no configuration is set, so the key line
                // is always present.
                sw.WriteLine($"CHANNEL CONFIG:{_project.ChannelConfiguration?.Id.ToString() ?? ""}");
                sw.WriteLine($"WHEEL CONFIG:{_project.WheelConfiguration?.Id.ToString() ?? ""}");
                sw.WriteLine($"POSITIONING:{_project.PositioningSystem.ToString()}");
                sw.WriteLine($"ACQUIRE TYPE:{_project.TriggerSourceType}");
                sw.WriteLine(
                    $"TIME INTERVAL:{Utility.ConvertToInvariantCultureFormat(_project.TriggerIntervalTime, "F4")}");
                sw.WriteLine(
                    $"DISTANCE INTERVAL:{Utility.ConvertToInvariantCultureFormat(_project.TriggerDistanceInMetersForWheel, "F4")}");
                sw.WriteLine($"SAMPLES:{_project.Samples}");
                sw.WriteLine(
                    $"MEASURE DIRECTION:{_project.WheelMeasurementDirection}");
                sw.WriteLine(
                    $"POSITION POLE HEIGHT:{Utility.ConvertToInvariantCultureFormat(_project.PositionPoleHeight, "F4")}");
                // A non-zero stack count is written only with exactly one receiver; with two
                // receivers the line is "STACKS:0".
                sw.WriteLine($"STACKS:{(_project.ReceiverList.Count == 1 ? _project.StacksForSingleReceiverMode : 0)}");
                sw.WriteLine("CHANNEL:LEFT"); //this is obsolete and is just a stub for backwards compability.
                // PURPOSE is always written as ReceiverMeasure, whatever the project holds.
                sw.WriteLine($"PURPOSE:{ProjectPurpose.ReceiverMeasure}");

                sw.WriteLine("WHEEL TRIGGER RESOLUTION MODE:Normal"); //this is obsolete and is just a stub for backwards compability.
            }
            catch (Exception exception)
            {
                result.SetError(ErrorCodes.ProjectSettingsCouldNotBeWritten, exception.Message);
                _logger.WriteLog(LogLevelEnum.Error, "Could not write to project setting file. Error:" + exception.Message, exception);
            }
            finally
            {
                // This is the only Close on the success path too; keeping it in finally releases
                // the file when a write throws.
                if (sw != null && sw.BaseStream.CanWrite)
                {
                    sw.Close();
                }
            }

            return result;
        }

        /// <summary>
        /// Writes ObjectFeatureDefinitions.cnf into folder, using
        /// Constants.FolderForMapObjectDefinitions when folder is null. The file has a VERSION:1
        /// header and one tab-separated line per definition. The directory is never created, so a
        /// missing one produces an error and no file. Static, so it logs through Logger instead of
        /// the instance _logger.
        /// </summary>
        public static bool WriteMapObjectDefinitions(string folder, List<MapObjectDefinition> mapObjectDefinitions, out string error)
        {
            error = null;
            StreamWriter writer = null;
            try
            {
                if (folder == null)
                {
                    folder = Constants.FolderForMapObjectDefinitions;
                }

                if (Directory.Exists(folder))
                {
                    writer = new StreamWriter(Path.Combine(folder, "ObjectFeatureDefinitions.cnf"));
                    writer.WriteLine("VERSION:1");
                    foreach (MapObjectDefinition mapObjectDefinition in mapObjectDefinitions)
                    {
                        // Columns are: type as int, a constant 1, feature code, and the colour as
                        // six hex digits with alpha masked off (ARGB 0xFF00FF00 becomes "00FF00").
                        // Next comes the symbol's UTF-8 bytes as hex with dashes removed. The last
                        // two columns are SymbolSize times 1000 truncated for points (1.5 gives
                        // 1500) and Width times 1000 for other types, each written as 0 where it
                        // does not apply.
                        var line =
                            $"{(int) mapObjectDefinition.MapObjectType}{'\t'}{1}{'\t'}{mapObjectDefinition.FeatureCode}{'\t'}{(mapObjectDefinition.ObjectColor.ToArgb() & 0xffffff).ToString("X6")}{'\t'}{BitConverter.ToString(Encoding.UTF8.GetBytes(mapObjectDefinition.Symbol.ToString())).Replace("-", "") /*converts directly to a string of hex values*/}{'\t'}{(mapObjectDefinition.MapObjectType == MapObjectTypeEnum.Point ? (int)(mapObjectDefinition.SymbolSize * 1000) : 0)}{'\t'}{(mapObjectDefinition.MapObjectType == MapObjectTypeEnum.Point ? 0 : (int)(mapObjectDefinition.Width* 1000))}";
                        writer.WriteLine(line);
                    }
                    writer.Close();
                }
                else
                {
                    error = $"Directory {folder} doesn't exist when writing map object definition file. No file is written!";
                    Logger.WriteLog(LogLevelEnum.Error, error);
                }
            }
            catch (Exception exception)
            {
                error = $"Could not save map object definitions. Error:{exception.Message}";
                Logger.WriteLog(LogLevelEnum.Error, error, exception);
            }
            finally
            {
                // After the Close in the try, BaseStream is null, so this branch only closes a
                // writer left open by an exception.
                if (writer != null && writer.BaseStream != null && writer.BaseStream.CanWrite)
                {
                    writer.Close();
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Appends one line per receiver to Temperature.log in the project directory: time,
        /// temperature in Celsius and receiver name, separated by tabs. The time uses the default
        /// DateTime formatting of the current culture. Errors are only logged, and nothing reports
        /// them to the caller.
        /// </summary>
        public void WriteTemperatureForReceivers()
        {
            var filename = Path.Combine(_project.ProjectDirectory, "Temperature.log");
            StreamWriter sw = null;
            try
            {
                sw = new StreamWriter(filename, true);
                // The UTC time is taken once, so all receiver lines from one call share the same
                // timestamp.
                var utcTime = DateTime.Now.ToUniversalTime();
                foreach (var rInfo in _project.Receivers)
                {
                    sw.WriteLine($"{utcTime}{'\t'}{rInfo.Status.TemperatureCelsius}{'\t'}{rInfo.Name}");
                }
            }
            catch (Exception exception)
            {
                var errorMessage = $"Could not write temperatur to file. Error:{exception.Message}";
                _logger.WriteLog(LogLevelEnum.Error, errorMessage, exception);
            }
            finally
            {
                if (sw != null && sw.BaseStream.CanWrite)
                {
                    sw.Close();
                }
            }
        }

        /// <summary>
        /// Buffers trace and battery voltage pairs and writes them in batches of
        /// Constants.MaximumTraceCachedBeforeWrite. A trace number of 0 is never stored; it forces
        /// the cached pairs out to the file, e.g. five cached pairs followed by a call with trace 0
        /// write five lines. With no file handle, the pair is discarded.
        /// </summary>
        public void WriteTraceAndBatteryVoltage(uint trace, double batteryVoltage)
        {
            if (_traceAndBatteryLevelFileHandle != null)
            {
                try
                {
                    lock (_lockFileTraceAndBatteryLevelData)
                    {
                        if (trace > 0)
                        {
                            _cachedTraceAndBatteryLevelData.Add((trace, batteryVoltage));
                        }
                        if (trace == 0 || _cachedTraceAndBatteryLevelData.Count >= Constants.MaximumTraceCachedBeforeWrite)
                        {
                            // Each pair becomes "trace\tvoltage\r\n". The voltage goes through
                            // plain interpolation, so it follows the current culture's number
                            // format.
                            _traceAndBatteryLevelFileHandle.Write(string.Concat(
                                _cachedTraceAndBatteryLevelData.Select(o => $"{o.Item1}\t{o.Item2}\r\n")));
                            _traceAndBatteryLevelFileHandle.Flush();
                            _cachedTraceAndBatteryLevelData.Clear();
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Trace and battery voltage file write error " + exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Same batching as the battery writer, with trace 0 as the flush signal. It has its own
        /// lock and cache, so the two streams never wait on each other.
        /// </summary>
        public void WriteTraceAndWheelTicks(uint trace, uint wheelTicks)
        {
            if (_traceAndWheelTicksFileHandle != null)
            {
                try
                {
                    lock (_lockFileTraceAndWheelTicksData)
                    {
                        if (trace > 0)
                        {
                            _cachedTraceAndWheelTicksData.Add((trace, wheelTicks));
                        }
                        if (trace == 0 || _cachedTraceAndWheelTicksData.Count >= Constants.MaximumTraceCachedBeforeWrite)
                        {
                            _traceAndWheelTicksFileHandle.Write(string.Concat(
                                _cachedTraceAndWheelTicksData.Select(o => $"{o.Item1}\t{o.Item2}\r\n")));
                            _traceAndWheelTicksFileHandle.Flush();
                            _cachedTraceAndWheelTicksData.Clear();
                        }
                    }
                }
                catch (Exception exception)
                {
                    _logger.WriteLog(LogLevelEnum.Error, "Trace and wheel ticks file write error " + exception.Message, exception);
                }
            }
        }

        /// <summary>
        /// Hands the traces to the channel data object for channelIndex and passes its result back
        /// unchanged.
        /// </summary>
        public WriteTraceResultEnum WriteTraces(List<TraceData> traces, int channelIndex)
        {
            return _project.GetChannelDataInternal(channelIndex) .WriteTraces(traces);
        }

        /// <summary>
        /// Caches one total station row, mapping longitude, latitude and altitude to X, Y and Z.
        /// The batch is written once the cache reaches
        /// Constants.MaximumTotalStationTraceCachedBeforeWrite, or as soon as the first array's
        /// master receiver has a stop pending, so the rows at the end of a measurement are not left
        /// in the cache.
        /// </summary>
        public bool WriteTotalStationInfo(IPosData totalStationData, out string error)
        {
            error = null;
            try
            {
                lock (_lockFileWriteLockForTraceAndTime)
                {
                    _cachedTracesForTotalStationWritten.Add(new TraceTimeAndPositionInfo()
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
                    // The master check needs a non-empty ArrayInformation and a non-negative
                    // master index before it indexes Receivers; without a master, only the count
                    // triggers a write.
                    if (_cachedTracesForTotalStationWritten.Count >= Constants.MaximumTotalStationTraceCachedBeforeWrite || (_project.Receivers.ArrayInformation.Count > 0 && _project.Receivers.ArrayInformation[0].MasterReceiverIndex >= 0 && _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex].Status.StopMeasurePending))
                    {
                        for (var index = 0; index < _cachedTracesForTotalStationWritten.Count; index++)
                        {
                            // Each row is the trace number, then X, Y and Z with six invariant
                            // decimals, then time as HH:mm:ss:fff with no date, then status, all
                            // tab-separated.
                            _traceInfoFileHandle.WriteLine(
                                $"{_cachedTracesForTotalStationWritten[index].TraceNumber}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[index].Position.X, "F6")}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[index].Position.Y, "F6")}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[index].Position.Z, "F6")}{'\t'}{_cachedTracesForTotalStationWritten[index].Time.ToString("HH:mm:ss:fff")}{'\t'}{_cachedTracesForTotalStationWritten[index].Status}");
                        }

                        _traceInfoFileHandle.Flush();
                        _cachedTracesForTotalStationWritten.Clear();
                    }
                }
            }
            catch (Exception exception)
            {
                // On an exception the message is returned through error and the method returns
                // false.
                error = "Trace and coordinate file write error:" + exception.Message;
                _logger.WriteLog(LogLevelEnum.Error, error, exception);
            }
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes a file for each total station setup that has no file yet. Setup i in the list
        /// (0-based) belongs to file number i+1. The existing numbers are found by listing the
        /// project directory with the search pattern from ConstructFileName. Returns false when any
        /// setup file failed; error then holds the last failure.
        /// </summary>
        public bool WriteTotalStationSetups(out string error)
        {
            error = null;
            var totalStationSetupsAlreadyExisting = new HashSet<int>();
            if (_project.TotalStationSetups != null && _project.TotalStationSetups.Count > 0)
            {
                //read the exsisting files first so we only add new ones!
                var valueString = ConstructFileName(FileContentTypeEnum.TotalStationSetupFileSearchPattern, 0,
                    FilePathTypeEnum.None);
                if (!string.IsNullOrEmpty(valueString))
                {
                    var filesAll = Directory.GetFiles(_project.ProjectDirectory, valueString);
                    if (filesAll != null && filesAll.Length > 0)
                    {
                        foreach (var fileString in filesAll)
                        {
                            var nameWithoutExtension = Path.GetFileNameWithoutExtension(fileString);
                            // Only 7-character names count, and the last two characters are parsed
                            // as the setup number, e.g. a name ending in "03" yields 3.
                            if (nameWithoutExtension.Length == (5 + 1 + 1))
                            {
                                if (int.TryParse(nameWithoutExtension.Substring(5), out var result))
                                {
                                    totalStationSetupsAlreadyExisting.Add(result);
                                }
                            }
                        }
                    }
                }
                else
                {
                    _logger.WriteLog(LogLevelEnum.Error, "search pattern for total station setups is empty!");
                }

                // The indexed Where keeps setups whose 1-based position has no file yet, e.g. with
                // files 1 and 2 present only the third setup onward is written.
                var totalStationToWrite = _project.TotalStationSetups.Where((o, i) => totalStationSetupsAlreadyExisting.Contains(i + 1) == false).ToList();
                if (totalStationToWrite != null && totalStationToWrite.Count > 0)
                {
                    //write the one that are missing.
                    for (var index = 0; index < totalStationToWrite.Count; index++)
                    {
                        // ix is the 1-based setup number; it names the file and, as ix - 1,
                        // indexes back into TotalStationSetups.
                        var ix = _project.TotalStationSetups.IndexOf(totalStationToWrite[index]) + 1;
                        var filename = ConstructFileName(FileContentTypeEnum.TotalStationSetupFile, 0,
                            FilePathTypeEnum.ProjectPath, ix);
                        if (!string.IsNullOrEmpty(filename))
                        {
                            try
                            {
                                // Each file holds VERSION:1, UNITS:m, the creation time to the
                                // minute, then one space-separated "ID X Y Z" line per point with
                                // six invariant decimals.
                                var sw = new StreamWriter(filename);
                                sw.WriteLine("VERSION:1");
                                sw.WriteLine("UNITS:m");
                                sw.WriteLine(_project.TotalStationSetups[ix - 1].TimeCreated.ToString("yyyy-MM-dd HH:mm"));
                                for (var iy = 0; iy < _project.TotalStationSetups[ix - 1].Count; iy++)
                                {
                                    sw.WriteLine(
                                        $"{_project.TotalStationSetups[ix - 1][iy].ID}{" "}{Utility.ConvertToInvariantCultureFormat(_project.TotalStationSetups[ix - 1][iy].X, "F6")}{" "}{Utility.ConvertToInvariantCultureFormat(_project.TotalStationSetups[ix - 1][iy].Y, "F6")}{" "}{Utility.ConvertToInvariantCultureFormat(_project.TotalStationSetups[ix - 1][iy].Z, "F6")}");
                                }
                                sw.Close();
                            }
                            catch (Exception exception)
                            {
                                // The loop goes on with the remaining setups after a failure.
                                error = $"Total station reference point file: File {filename} failed with error {exception.Message}";
                                _logger.WriteLog(LogLevelEnum.Error, error, exception);
                            }
                        }
                        else
                        {
                            _logger.WriteLog(LogLevelEnum.Error, "Total station setup file name is empty!");
                        }
                    }
                }
            }

            return string.IsNullOrEmpty(error);
        }


        /// <summary>
        /// Caches a trace number and time row under the same lock and on the same handle as
        /// WriteTotalStationInfo. It flushes on the same two triggers: batch size, or a stop
        /// pending on the master receiver. Returns true whenever the handle is open, even if the
        /// row is only cached. Returns false without caching when the handle is missing or
        /// unwritable.
        /// </summary>
        public bool WriteTraceNumberAndTime(uint traceNumber, DateTime time)
        {
            if (_traceInfoFileHandle != null && _traceInfoFileHandle.BaseStream.CanWrite)
            {
                lock (_lockFileWriteLockForTraceAndTime)
                {
                    _cachedTracesNumberAndTimeWritten.Add(new TraceAndTimeInfo { TraceNumber = traceNumber, Time = time });
                    if (_cachedTracesNumberAndTimeWritten.Count >= Constants.MaximumTraceCachedBeforeWrite || (_project.Receivers.ArrayInformation.Count > 0 && (_project.Receivers.ArrayInformation[0].MasterReceiverIndex) >= 0 && _project.Receivers[_project.Receivers.ArrayInformation[0].MasterReceiverIndex].Status.StopMeasurePending))
                    {
                        for (var index = 0; index < _cachedTracesNumberAndTimeWritten.Count; index++)
                        {
                            // Each row is the trace number, a yyyy-MM-dd date and an invariant
                            // HH:mm:ss:fff time, separated by tabs.
                            _traceInfoFileHandle.WriteLine(
                                $"{_cachedTracesNumberAndTimeWritten[index].TraceNumber}{'\t'}{_cachedTracesNumberAndTimeWritten[index].Time.ToString("yyyy-MM-dd")}{'\t'}{_cachedTracesNumberAndTimeWritten[index].Time.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture)}");
                        }

                        _traceInfoFileHandle.Flush();
                        _cachedTracesNumberAndTimeWritten.Clear();
                    }
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Rebuilds one swath's trace and time file from a list. It acts only when no trace info
        /// handle is open and the list is non-empty; otherwise it returns true and does nothing.
        /// The current file is backed up first and restored if the write fails. Returns false if
        /// either the backup step or the write failed.
        /// </summary>
        public bool WriteTraceNumberAndTimeList(int swathNumber, List<TraceTimeInfo> traceTimeList, out string error)
        {
            error = null;
            if (_traceInfoFileHandle == null && traceTimeList != null && traceTimeList.Count > 0)
            {
                var traceAndTimeFile = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swathNumber,
                    FilePathTypeEnum.ProjectPath);
                var fileExists = false;
                string backUpFile = null;
                if (!string.IsNullOrEmpty(traceAndTimeFile))
                {
                    // The backup uses the same path with the timebak extension. When a backup
                    // already exists it is kept, and the current file is deleted instead.
                    backUpFile = Path.ChangeExtension(traceAndTimeFile, "timebak");
                    try
                    {
                        if (File.Exists(traceAndTimeFile))
                        {
                            fileExists = true;
                            if (!File.Exists(backUpFile))
                            {
                                File.Move(traceAndTimeFile, backUpFile);
                            }
                            else
                            {
                                File.Delete(traceAndTimeFile);
                            }
                        }
                    }
                    catch (Exception exception)
                    {
                        error =
                            $"Could not make a backup of the time file {traceAndTimeFile}. Error:{exception.Message}";
                        _logger.WriteLog(LogLevelEnum.Error, error, exception);
                    }
                }
                else
                {
                    _logger.WriteLog(LogLevelEnum.Error, "trace and time data file in WriteTraceNumberAndTimeList has an empty name!");
                }

                // Writing goes ahead only when the backup step produced no error.
                if (string.IsNullOrEmpty(error))
                {
                    try
                    {
                        // The new writer is stored in the shared field, because
                        // WriteTraceNumberAndTime writes through _traceInfoFileHandle.
                        _traceInfoFileHandle = new StreamWriter(traceAndTimeFile);
                        for (var i = 0; i < traceTimeList.Count; i++)
                        {
                            WriteTraceNumberAndTime(traceTimeList[i].TraceNumber, traceTimeList[i].Time);
                        }
                        // Rows still cached (fewer than a batch) go out before the handle closes.
                        FlushData();
                    }
                    catch (Exception exception)
                    {
                        error =
                            $"Could not write the list of trace and time info to file {traceAndTimeFile}!Error:{exception.Message}";
                        _logger.WriteLog(LogLevelEnum.Error, error, exception);

                        // Restoring applies only when an original file existed: the partial file
                        // is removed and the backup is moved back under the real name.
                        if (fileExists)
                        {
                            if (File.Exists(traceAndTimeFile))
                            {
                                File.Delete(traceAndTimeFile);
                            }

                            if (!string.IsNullOrEmpty(backUpFile) && File.Exists(backUpFile))
                            {
                                File.Move(backUpFile, traceAndTimeFile);
                            }
                        }
                    }
                    finally
                    {
                        // Closing and nulling the field returns it to the null state this method
                        // required on entry.
                        _traceInfoFileHandle?.Close();
                        _traceInfoFileHandle = null;
                    }
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Brings timeToCompare into the same hour as gpsSeconds when the two differ by more than
        /// 50 minutes, adding or subtracting 3600. Example: gpsSeconds 3590 and timeToCompare 10
        /// differ by 3580, more than 3000. Since 10 is smaller, it becomes 3610, now 20 seconds
        /// from gpsSeconds.
        /// </summary>
        private static void AdjustGpsTimesToBeComparable(double gpsSeconds, ref double timeToCompare)
        {
            //Make sure the time is always within the same hour! Otherwise it might give skewed results 
            if (Math.Abs(gpsSeconds - timeToCompare) > (50 * 60))
            {
                if (timeToCompare < gpsSeconds)
                {
                    timeToCompare += 3600;
                }
                else
                {
                    timeToCompare -= 3600;
                }
            }
        }
    }
}
