/*
 * Builds the names of project files and moves project data between disk and memory. It names files
 * by content type and swath, copies total-station reference files into the combined directory,
 * reads per-channel header files, channel order files, map object files and GPS rows, and writes
 * the header of the total-station trace file. Most readers report failure through an error string
 * or an OperationResult and return null or an empty result instead of throwing.
 * CreateAndPopulateTraceCoordinateFileForTotalStation opens the shared _traceInfoFileHandle, and
 * FlushData later appends cached rows to it under _lockFileWriteLockForTraceAndTime and clears the
 * caches. Swath file names mostly follow the pattern project name, underscore, three-digit swath
 * number, which GetSwathNumberFromFileName parses back.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using QuadaLor.Core;

namespace RaptorData
{
    public partial class ProjectFileDataHandler : IProjectDataManager
    {
        /// <summary>
        /// Constructs the file name based on its type.
        /// </summary>
        /// <param name="fileContentType">File content type</param>
        /// <param name="swathNumber">Swath number for the current project</param>
        /// <param name="pathType">If the path within the file will be appended, and which directory path that should be used</param>
        /// <param name="totalStationRefPoint">Index of total station reference point if used</param>
        private string ConstructFileName(FileContentTypeEnum fileContentType, int swathNumber, FilePathTypeEnum pathType, int totalStationRefPoint = 0)
        {
            // Content types that have no case below leave this empty string as the result.
            string fileName = "";

            // Every name needs a non-empty project name, even names that do not contain it, such
            // as center.ccc or utmzone.info. Otherwise the error is logged and the empty string is
            // returned.
            if (!string.IsNullOrEmpty(_project.Name))
            {
                switch (fileContentType)
                {
                    case FileContentTypeEnum.GpsData:
                        {
                            // The swath number is zero-padded to at least three digits, so project
                            // "Survey" and swath 7 give "Survey_007.gps", and swath 1234 prints
                            // all four digits.
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "gps");
                            break;
                        }
                    case FileContentTypeEnum.GpsRawData:
                        {
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "gpsraw");
                            break;
                        }
                    case FileContentTypeEnum.CenterFile:
                        {
                            // The center file has a fixed name that is the same for every swath
                            // and project.
                            fileName = string.Format("center.{0}", "ccc");
                            break;
                        }
                    case FileContentTypeEnum.CombinedDataFile16bit:
                        {
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "ipr");
                            break;
                        }
                    case FileContentTypeEnum.CombinedPosition:
                        {
                            // The reference point is padded to two digits after a G. Swath 7 with
                            // point 3 gives "Survey_007_G03.pos".
                            fileName = string.Format("{0}_{1:D3}_G{2:D2}.{3}", _project.Name, swathNumber, totalStationRefPoint, "pos");
                            break;
                        }
                    case FileContentTypeEnum.CombinedHeader:
                        {
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "iph");
                            break;
                        }
                    case FileContentTypeEnum.MarkerData:
                        {
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, Constants.MarkerFileExtension);
                            break;
                        }
                    case FileContentTypeEnum.TraceAndTimeData:
                        {
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "time");
                            break;
                        }
                    case FileContentTypeEnum.CoordinateAndTraceInfo:
                        {
                            // The extension depends on the project's positioning system: tsp for
                            // total station and cor for GPS.
                            if (_project.PositioningSystem == PositioningSystemEnum.TotalStation)
                            {
                                fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "tsp");
                            }
                            else if (_project.PositioningSystem == PositioningSystemEnum.GPS)
                            {
                                fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "cor");
                            }
                            else
                            {
                                // Any other positioning system returns null at once, so no
                                // directory is prepended and nothing is logged.
                                return null;
                            }
                            break;
                        }
                    case FileContentTypeEnum.ChannelOrderInfo:
                        {
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "ord");
                            break;
                        }
                    case FileContentTypeEnum.SingleReceiverModeInfo:
                        {
                            fileName = string.Format("{0}_{1:D3}.{2}", _project.Name, swathNumber, "info");
                            break;
                        }
                    case FileContentTypeEnum.TotalStationSetupFile:
                        {
                            // A setup file needs a real reference point, so the default argument
                            // of 0 is rejected with an exception instead of producing Ref_G00.pos.
                            if (totalStationRefPoint == 0)
                            {
                                throw new Exception("For a total station reference point file, the reference point cannot be 0!");
                            }

                            // Point 3 gives "Ref_G03.pos".
                            // CopyTotalStationReferenceFilesToCombinedDirectory relies on the
                            // "Ref" prefix of these names when it copies them.
                            fileName = string.Format("Ref_G{0:00}.{1}", totalStationRefPoint, "pos");

                            break;
                        }
                    case FileContentTypeEnum.TotalStationSetupFileSearchPattern:
                        {
                            // Used as a directory search pattern, each ? is a single-character
                            // wildcard, so this matches names such as Ref_G03.pos.
                            fileName = string.Format("Ref_G??.{0}", "pos");
                            break;
                        }
                    case FileContentTypeEnum.ObjectFeatures:
                        {
                            // There is one object feature file per project, and its name carries
                            // no swath number.
                            fileName = string.Format("{0}.{1}", _project.Name, Constants.ObjectFeatureFileExtension);
                            break;
                        }
                    case FileContentTypeEnum.ObjectFeaturesDefinition:
                        {
                            // The definition file name is fixed and does not depend on the project
                            // or swath.
                            fileName = "ObjectFeatureDefinitions.cnf";
                            break;
                        }
                    case FileContentTypeEnum.TraceAndBatteryLevelData:
                        {
                            // This name has no project name in it, only the padded swath number:
                            // swath 7 gives "TraceAndBatteryLevel_007.lvl".
                            fileName = string.Format("TraceAndBatteryLevel_{0:D3}.{1}", swathNumber, "lvl");
                            break;
                        }
                    case FileContentTypeEnum.TraceAndWheelTicksData:
                        {
                            // Swath 7 gives "TraceAndWheelTicks_007.twf".
                            fileName = $"TraceAndWheelTicks_{swathNumber:D3}.twf";
                            break;
                        }
                    case FileContentTypeEnum.UtmZone:
                        // A single fixed name per project directory, independent of the swath.
                        fileName = "utmzone.info";
                        break;
                }

                // With FilePathTypeEnum.None the bare file name is returned unchanged.
                if (null != fileName && pathType != FilePathTypeEnum.None)
                {
                    switch (pathType)
                    {
                        case FilePathTypeEnum.ProjectPath:
                            if (!string.IsNullOrEmpty(_project.ProjectDirectory))
                            {
                                fileName = Path.Combine(_project.ProjectDirectory, fileName);
                            }
                            else
                            {
                                // An empty project directory is logged, but the bare file name is
                                // still returned, so the caller gets a relative name.
                                _logger.WriteLog(LogLevelEnum.Error, $"Project directory is empty when constructing file name for {fileContentType}!");
                            }
                            break;
                        case FilePathTypeEnum.CombinedDirectory:
                            // The combined directory is prepended as it is, without an emptiness
                            // check.
                            fileName = Path.Combine(CombinedDirectory, fileName);
                            break;
                    }
                }
            }
            else
            {
                _logger.WriteLog(LogLevelEnum.Error, $"Cannot construct file name for {fileContentType}. Project has an empty name!");
            }

            return fileName;
        }


        /// <summary>
        /// Construct file name for project file
        /// </summary>
        /// <param name="swathNumber">Swath number</param>
        /// <param name="channelNumber">Channel number). If 0, assume all channels. Although this doesn'tt make sense for file names.</param>
        /// <returns>File name</returns>
        private string ConstructSwathFileName(int swathNumber, int channelNumber)
        {
            // Channel 0 yields a trailing * so the result can serve as a search pattern over all
            // channels of the swath, e.g. "Survey_007_A*".
            if (channelNumber == 0)
            {
                return string.Format("{0}_{1:D3}_A*", _project.Name, swathNumber);
            }

            // Channel 3 of swath 7 gives "Survey_007_A03"; callers append the extension
            // themselves.
            return string.Format("{0}_{1:D3}_A{2:D2}", _project.Name, swathNumber, channelNumber);
        }


        /// <summary>
        /// The total station reference files are copied to the combined directory as .tie files since this is the format required by RAPTOR for viewing equidistant coordinates in the Y-axis
        /// </summary>
        private void CopyTotalStationReferenceFilesToCombinedDirectory(out string error)
        {
            // error stays null only when every file was copied. It holds the last message when a
            // file was skipped or an exception ended the copy.
            error = null;

            try
            {
                // The combined directory is created on demand so File.Copy has a target folder.
                if (!Directory.Exists(CombinedDirectory))
                {
                    Directory.CreateDirectory(CombinedDirectory);
                }

                // Get all total station reference files in project directory
                string[] totalStationReferenceFiles = Directory.GetFiles(_project.ProjectDirectory, "*.pos");

                if (null != totalStationReferenceFiles && totalStationReferenceFiles.Length > 0)
                {
                    for (int fileCounter = 0; fileCounter < totalStationReferenceFiles.Length; fileCounter++)
                    {
                        string newFileName = Path.GetFileName(totalStationReferenceFiles[fileCounter]);

                        // Only names that start with Ref are copied. Any other .pos file in the
                        // project directory is logged and skipped, and the loop goes on with the
                        // next file.
                        if (newFileName.IndexOf("Ref") != 0)
                        {
                            error = string.Format("The file {0} doesn't contain {1} at start of its name. It is not transferred to the combined directory!", newFileName, "Ref");
                            _logger.WriteLog(LogLevelEnum.Error, error);
                            continue;
                        }

                        // Replace 'Ref' with 'Tie'
                        newFileName = newFileName.Replace("Ref", "Tie");
                        // Replace changes every occurrence of Ref, not only the prefix.
                        // "Ref_G03.pos" becomes "Tie_G03.pos" in the combined directory.
                        newFileName = Path.Combine(CombinedDirectory, newFileName);

                        // If it already exists, delete it before copying to combined folder
                        if (File.Exists(newFileName))
                        {
                            // File.Copy without the overwrite flag throws when the target exists,
                            // so an older copy is deleted first.
                            File.Delete(newFileName);
                        }

                        File.Copy(totalStationReferenceFiles[fileCounter], newFileName);
                    }
                }
            }
            catch (Exception ex)
            {
                // Files copied before the exception stay in the combined directory.
                error = $"Error when copying total station reference files to combined directory. Error:{ex.Message}";
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
        }


        /// <summary>
        /// Reads the header file of channel 1 of the swath to learn the channel count, then reads
        /// channels 2 to N into one list in channel order, each with a zero-based ChannelIndex. The
        /// pole height is taken from the channel 1 header alone. ReturnValue ends up null unless
        /// every channel was read and added without error.
        /// </summary>
        private OperationResult<List<ChannelHeaderData>> CreateChannelDataFromHeaderInformation(int swathNumber, out double positionPoleHeight, ProjectInfo project = null)
        {
            // The project passed in is used for every channel header of the swath.
            var actualProject = project ?? Project;

            var returnValue = new OperationResult<List<ChannelHeaderData>>();

            ushort channelNumber = 1;
            var fileName = ConstructSwathFileName(swathNumber, channelNumber);
            // Header files are looked up in Project.ProjectDirectory, while the project argument
            // is only passed on to ReadHeaderFile. For swath 7 the first file is Survey_007_A01
            // plus the header extension.
            var fullFileName = Path.Combine(Project.ProjectDirectory, fileName) + "." + Constants.HeaderFileExtension;

            var mainChannelData = ReadHeaderFile(fullFileName, false, out string error, actualProject);
            positionPoleHeight = mainChannelData.PositionPoleHeight;

            if (string.IsNullOrEmpty(error))
            {
                // A header that was read but failed validation marks the result as an error, which
                // skips building the list.
                if (mainChannelData.DataValidationStatus == SuccessEnum.Error)
                {
                    returnValue.SetError(ErrorCodesCommonEnum.GenericError, mainChannelData.DataValidationStatusMessage);
                }

                // The channel count comes from the first channel's header and sets how many
                // further files are read.
                int channels = mainChannelData.ChannelCount;
                // Channel numbers in file names start at 1 and ChannelIndex is zero-based, so
                // channel 1 gets index 0.
                mainChannelData.ChannelData.ChannelIndex = (ushort)(channelNumber - 1);

                if (returnValue.IsSuccess)
                {
                    returnValue.ReturnValue = new List<ChannelHeaderData>(channels)
                    {
                        mainChannelData
                    };

                    // channelListPerSwath is the same list object as ReturnValue, so adding to it
                    // fills the result.
                    var channelListPerSwath = returnValue.ReturnValue;

                    channelNumber++;

                    // channelCounter only counts the remaining channels, while channelNumber names
                    // the file. With 4 channels the loop runs for counters 1 to 3 and reads A02,
                    // A03 and A04. It stops after the first channel that sets an error.
                    for (int channelCounter = 1; channelCounter < channels && returnValue.IsSuccess; channelCounter++)
                    {
                        fileName = ConstructSwathFileName(swathNumber, channelNumber);
                        fullFileName = Path.Combine(Project.ProjectDirectory, fileName) + "." + Constants.HeaderFileExtension;

                        mainChannelData = ReadHeaderFile(fullFileName, false, out error, actualProject);

                        if (!string.IsNullOrEmpty(error))
                        {
                            // Read errors are prefixed with the channel number so the failing file
                            // can be told apart.
                            returnValue.SetError(ErrorCodesCommonEnum.GenericError, $"Channel {channelNumber}: {error}\n");
                        }
                        if (mainChannelData.DataValidationStatus == SuccessEnum.Error) // This case happens when total station or gps data is wrong
                        {
                            // A validation message is only set while the result is still a
                            // success, so it does not replace an earlier read error.
                            if (returnValue.IsSuccess)
                            {
                                returnValue.SetError(ErrorCodesCommonEnum.GenericError, mainChannelData.DataValidationStatusMessage);
                            }
                        }
                        else if (mainChannelData.ChannelData != null)
                        {
                            mainChannelData.ChannelData.ChannelIndex = (ushort)(channelNumber - 1);
                            if (returnValue.IsSuccess)
                            {
                                channelListPerSwath.Add(mainChannelData);
                            }
                        }

                        channelNumber++;
                    }

                    // A channel whose header has no ChannelData is not added, so a short list also
                    // counts as failure. With 4 channels and one missing, Count is 3 and
                    // ReturnValue becomes null.
                    if (returnValue.IsError || (null != channelListPerSwath && channelListPerSwath.Count != channels))
                    {
                        returnValue.ReturnValue = null;
                    }
                }
            }

            return returnValue;
        }


        /// <summary>
        /// Creates or truncates the tsp file, stores the writer in the shared _traceInfoFileHandle
        /// and writes the header lines; FlushData appends the data rows later. The last header line
        /// names the tab-separated columns that FlushData writes for each total station trace.
        /// Returns true when no exception occurred.
        /// </summary>
        private bool CreateAndPopulateTraceCoordinateFileForTotalStation(string fileName, int totalStationPositionId, out string error)
        {
            error = null;

            try
            {
                // Add tsp information
                _logger.WriteLog(LogLevelEnum.Info, "Creating tsp file " + fileName);

                // The writer stays open in the field instead of being disposed here, and it
                // replaces any writer the field already held.
                _traceInfoFileHandle = new StreamWriter(fileName);
                _traceInfoFileHandle.WriteLine("$VERSION:2");
                _traceInfoFileHandle.WriteLine(string.Format("$DATE:{0}", DateTime.Today.ToString("yyyy-MM-dd")));
                // FFFFFF prints up to six fraction digits and drops trailing zeros.
                _traceInfoFileHandle.WriteLine(string.Format("$Time:{0}", DateTime.Now.ToString("HH:mm:ss:FFFFFF")));
                _traceInfoFileHandle.WriteLine(string.Format("$TS Position:{0}", totalStationPositionId));
                // These column names match the order of the total station rows written in
                // FlushData.
                _traceInfoFileHandle.WriteLine("$Trace\tX\tY\tZ\tTime\tStatus");

                _logger.WriteLog(LogLevelEnum.Info, "Successfully created tsp file " + fileName);
            }
            catch (Exception ex)
            {
                error = string.Format("Error during creation of trace and coordinate file {0} for total station: {1}", fileName, ex.Message);
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }

            return string.IsNullOrEmpty(error);
        }


        /// <summary>
        /// Writes all cached trace rows to the open trace info file, flushes it and empties both
        /// caches, then hands pending raw GPS data to WriteGpsRaw. Each part runs under its own
        /// lock, so the caches are read and cleared as one step with respect to other code holding
        /// the same lock.
        /// </summary>
        private void FlushData()
        {
            // When there is no writer or its stream can no longer write, the caches are left
            // untouched and nothing is cleared.
            if (null != _traceInfoFileHandle && _traceInfoFileHandle.BaseStream.CanWrite)
            {
                lock (_lockFileWriteLockForTraceAndTime)
                {
                    if (_cachedTracesNumberAndTimeWritten.Count > 0)
                    {
                        for (var traceCounter = 0; traceCounter < _cachedTracesNumberAndTimeWritten.Count; traceCounter++)
                        {
                            // Time rows hold the trace number, the date and the time, separated by
                            // tabs, with exactly three millisecond digits.
                            _traceInfoFileHandle.WriteLine($"{_cachedTracesNumberAndTimeWritten[traceCounter].TraceNumber}{'\t'}{_cachedTracesNumberAndTimeWritten[traceCounter].Time.ToString("yyyy-MM-dd")}{'\t'}{_cachedTracesNumberAndTimeWritten[traceCounter].Time.ToString("HH:mm:ss:fff")}");
                        }
                    }

                    if (_cachedTracesForTotalStationWritten.Count > 0)
                    {
                        for (var traceCounter = 0; traceCounter < _cachedTracesForTotalStationWritten.Count; traceCounter++)
                        {
                            // Total station rows are the trace number, X, Y and Z with six
                            // decimals in invariant culture, then the time and the status, all
                            // tab-separated.
                            _traceInfoFileHandle.WriteLine($"{_cachedTracesForTotalStationWritten[traceCounter].TraceNumber}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[traceCounter].Position.X, "F6")}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[traceCounter].Position.Y, "F6")}{'\t'}{Utility.ConvertToInvariantCultureFormat(_cachedTracesForTotalStationWritten[traceCounter].Position.Z, "F6")}{'\t'}{_cachedTracesForTotalStationWritten[traceCounter].Time.ToString("HH:mm:ss:fff")}{'\t'}{_cachedTracesForTotalStationWritten[traceCounter].Status}");
                        }
                    }

                    // The flush comes before clearing, so cached rows reach the file before they
                    // are discarded.
                    _traceInfoFileHandle.Flush();
                    _cachedTracesNumberAndTimeWritten.Clear();
                    _cachedTracesForTotalStationWritten.Clear();
                }
            }
            // Write raw gps data
            if (null != _gpsRawDataFileHandle)
            {
                lock (_lockFileGpsRawData)
                {
                    // The raw GPS writer is driven under its own lock, independent of the trace
                    // file lock.
                    WriteGpsRaw(null);
                }
            }

        }


        /// <summary>
        /// Subtracting whole hours from the seconds since midnight leaves the seconds within the
        /// current hour, fractions kept. For 13:05:07.25 this is 47107.25 - 46800 = 307.25.
        /// </summary>
        private static double GetSecondsInHour(DateTime time)
        {
            return time.TimeOfDay.TotalSeconds - (time.Hour * 3600);
        }


        /// <summary>
        /// Parses the swath number out of a project file name such as "Proj_007_A01" with any
        /// extension. It returns 0 when the name is too short or the number cannot be parsed.
        /// </summary>
        private int GetSwathNumberFromFileName(string fileName)
        {
            int swathNumber = 0;
            // Only the file name counts; the directory and the extension are removed first.
            fileName = Path.GetFileNameWithoutExtension(fileName);
            int projectNameLength = _project.Name.Length;
            // The project name plus an underscore and three digits is the shortest name that can
            // hold a swath number. Shorter names return 0 without a warning.
            int swathNumberStart = _project.Name.Length + 4;

            if (fileName.Length >= swathNumberStart)
            {
                int lastIndexOfUnderscoreInFileName = fileName.LastIndexOf('_');
                // A last underscore at or before index projectNameLength is inside the project
                // name or is the separator right after it. In that case the number runs to the end
                // of the file name instead.
                if (lastIndexOfUnderscoreInFileName <= projectNameLength)
                {
                    lastIndexOfUnderscoreInFileName = fileName.Length;
                }

                // The swath number is the text between the underscore after the project name and
                // the last underscore (or the end of a name without one, as "Proj_007"). For
                // project "Proj" and "Proj_007_A01", this is Substring(5, 3), which is "007",
                // giving 7. If parsing fails, TryParse sets swathNumber to 0, so 0 means "no swath
                // number".
                if (!int.TryParse(fileName.Substring(projectNameLength + 1, lastIndexOfUnderscoreInFileName - projectNameLength - 1), out swathNumber))
                {
                    _logger.WriteLog(LogLevelEnum.Warning, string.Format("The file name {0} didn't contain a swath number!", fileName));
                }
            }

            return swathNumber;
        }


        /// <summary>
        /// Reads info for both single and multi channel system
        /// </summary>
        /// <param name="fileName">File name of the channel order file</param>
        /// <param name="error">Error message if the file couldn't be read</param>
        private static ChannelConfigurationForArray ReadChannelOrderFile(string fileName, out string error)
        {
            error = null;
            // When the file does not exist, this empty configuration is returned with no error.
            ChannelConfigurationForArray returnValue = new ChannelConfigurationForArray();
            ChannelPositionsInfo newChannelPositionsInfo;
            StreamReader reader = null;

            try
            {
                if (File.Exists(fileName))
                {
                    reader = new StreamReader(fileName);

                    string rowValue;
                    string[] rowSplit;
                    int channelNumber = 0;

                    // Reading stops at the end of the file or at the first row that sets an error.
                    while (string.IsNullOrEmpty(error) && !reader.EndOfStream && null != (rowValue = reader.ReadLine()))
                    {
                        // Rows are split on single spaces, so two spaces in a row produce an empty
                        // field and change the field count.
                        rowSplit = rowValue.Split(' ');

                        // Field 0 is not read. Fields 1 and 2 are the X and Y position in
                        // invariant culture, and field 3 is the active flag. A blank line splits
                        // into one field and counts as an error.
                        if (rowSplit != null && rowSplit.Length == 4)
                        {
                            if (CoreService.TryConvertToDoubleFromInvariantCulture(rowSplit[1], out double rowPositionX) &&
                                CoreService.TryConvertToDoubleFromInvariantCulture(rowSplit[2], out double rowPositionY))
                            {
                                // The row order in the file is the channel order of the result.
                                newChannelPositionsInfo = new ChannelPositionsInfo(rowPositionX, rowPositionY);

                                if (int.TryParse(rowSplit[3], out int activeState))
                                {
                                    // Only 1 means active; any other integer, such as 0 or 2,
                                    // makes the channel inactive.
                                    newChannelPositionsInfo.Active = (activeState == 1);

                                    returnValue.Add(newChannelPositionsInfo);
                                }
                                else
                                {
                                    error = string.Format("Couldn't interpret asctive state for channel {0}. Read value:{1}!\n", channelNumber + 1, rowSplit[3]);
                                }
                            }
                            else
                            {
                                error = string.Format("Couldn't interpret coordinate for channel {0}. Read values:{1}, {2}!\n", channelNumber + 1, rowSplit[1], rowSplit[2]);
                            }
                        }
                        else
                        {
                            error = string.Format("Channel order row encountered with wrong number of fields ({0})", rowSplit == null ? 0 : rowSplit.Length);
                        }

                        // channelNumber counts rows, so messages name the failing row as a 1-based
                        // channel.
                        channelNumber++;
                    }

                    reader.Close();
                }
            }
            catch (Exception channelOrderReadException)
            {
                error = string.Format("Could not read channel order file. Error:{0}", channelOrderReadException.Message);
            }
            finally
            {
                // Closes the reader when an exception skipped the normal Close.
                if (null != reader && null != reader.BaseStream && reader.BaseStream.CanRead)
                {
                    reader.Close();
                }
            }

            if (!string.IsNullOrEmpty(error))
            {
                Logger.WriteLog(LogLevelEnum.Error, error);
            }

            // Any error discards the rows already read, so callers get either a complete
            // configuration or null.
            return string.IsNullOrEmpty(error) ? returnValue : null;
        }


        /// <summary>
        /// Copies the relative X and Y positions from the channel order file onto the given
        /// channels by index. The active flags read from the file are not applied here.
        /// </summary>
        private static bool ReadChannelOrderFileAndApplyToCurrentChannelConfig(string fileName, IChannelConfigurationForArray channels, out string error)
        {
            var readChannelOrderValues = ReadChannelOrderFile(fileName, out error);

            // Positions are applied only when the file has exactly one row per channel, matched by
            // position in the list.
            if (string.IsNullOrEmpty(error) && null != readChannelOrderValues && readChannelOrderValues.Count == channels.Count)
            {
                for (var channelIndex = 0; channelIndex < readChannelOrderValues.Count; channelIndex++)
                {
                    var readPosition = readChannelOrderValues[channelIndex];
                    channels[channelIndex].XposRelative = readPosition.XposRelative;
                    channels[channelIndex].YposRelative = readPosition.YposRelative;
                }
            }
            else
            {
                // A read failure or a count mismatch clears the error here and leaves the channels
                // unchanged. ReadChannelOrderFile has already logged its own error.
                error = null;
            }

            if (!string.IsNullOrEmpty(error))
            {
                Logger.WriteLog(LogLevelEnum.Error, error);
            }

            return string.IsNullOrEmpty(error);
        }


        /// <summary>
        /// Read map objects from project
        /// </summary>
        private ResultStatus<MapObjectList> ReadMapObjects()
        {
            // The result starts as an empty list, so a missing file or an unreadable version
            // yields an empty list.
            var returnValue = new OperationResult<MapObjectList>();

            var mapObjects = new MapObjectList();

            returnValue.ReturnValue = mapObjects;

            string fileName = null;
            MapObject mapObject;
            Position3D position;

            try
            {
                mapObject = null;
                // The object feature file name has no swath number, so 0 is passed.
                fileName = ConstructFileName(FileContentTypeEnum.ObjectFeatures, 0, FilePathTypeEnum.ProjectPath);

                if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
                {
                    // FileShare.ReadWrite lets the file be opened while another handle has it open
                    // for writing.
                    using (var mapDataFile = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        var coordinateReadingValid = true;
                        double tempCoordinateValue = 1;
                        bool switchedOrder = false;

                        var dataReader = new StreamReader(mapDataFile);
                        // The file must start with a VERSION value read by Utility.ReadValue. A
                        // value that is not an integer skips all reading and sets no error.
                        var strReadValue = Utility.ReadValue(dataReader, "VERSION");

                        if (int.TryParse(strReadValue, out int version))
                        {
                            // Only version 1 is understood. Its layout is header lines, a ---
                            // line, then for each object a name line, a TS line and tab-separated
                            // X, Y, Z rows, with objects separated by ---.
                            if (version == 1)
                            {
                                // Move to "---"
                                while (!dataReader.EndOfStream && dataReader.ReadLine() != "---")
                                { }

                                // A file without a --- line contains no objects.
                                if (dataReader.EndOfStream)
                                {
                                    coordinateReadingValid = false;
                                }
                                else
                                {
                                    do
                                    {
                                        strReadValue = dataReader.ReadLine();
                                        // The name line holds one field, or two tab-separated
                                        // fields; more fields end reading without an error.
                                        string[] splitValues = strReadValue.Split('\t');

                                        if (splitValues.Length == 2)
                                        {
                                            // The two fields are handed to MapObject as they are;
                                            // a single field leaves the second argument null.
                                            mapObject = new MapObject(splitValues[0], splitValues[1]);
                                        }
                                        else if (splitValues.Length == 1)
                                        {
                                            mapObject = new MapObject(splitValues[0], null);
                                        }
                                        else
                                        {
                                            break;
                                        }

                                        strReadValue = Utility.ReadValue(dataReader, "TS");

                                        if (!string.IsNullOrEmpty(strReadValue))
                                        {
                                            // An unparsable TS value leaves TotalStationSetupIndex
                                            // at 0 without an error.
                                            int.TryParse(strReadValue, out mapObject.TotalStationSetupIndex);
                                        }
                                        else
                                        {
                                            returnValue.SetError(ErrorCodes.InvalidValueRead, PropertyTypeEnum.Name, strReadValue, fileName);
                                        }

                                        // Coordinate rows run until the next --- or the end of the
                                        // file. Rows that do not have exactly three fields are
                                        // skipped.
                                        while (!dataReader.EndOfStream && (strReadValue = dataReader.ReadLine()) != "---")
                                        {
                                            splitValues = strReadValue.Split('\t');

                                            if (splitValues != null && splitValues.Length == 3)
                                            {
                                                position = new Position3D();

                                                // A bad coordinate sets an error, but the row is
                                                // still added to this object. The error then keeps
                                                // the object out of the list and stops reading.
                                                if (CoreService.TryConvertToDoubleFromInvariantCulture(splitValues[0], out tempCoordinateValue))
                                                {
                                                    position.X = tempCoordinateValue;
                                                }
                                                else
                                                {
                                                    returnValue.SetError(ErrorCodes.InvalidValueRead, PropertyTypeEnum.Coordinate, splitValues[0], fileName);
                                                }
                                                if (CoreService.TryConvertToDoubleFromInvariantCulture(splitValues[1], out tempCoordinateValue))
                                                {
                                                    position.Y = tempCoordinateValue;
                                                }
                                                else
                                                {
                                                    returnValue.SetError(ErrorCodes.InvalidValueRead, PropertyTypeEnum.Coordinate, splitValues[1], fileName);
                                                }
                                                if (CoreService.TryConvertToDoubleFromInvariantCulture(splitValues[2], out tempCoordinateValue))
                                                {
                                                    position.Z = tempCoordinateValue;
                                                }
                                                else
                                                {
                                                    returnValue.SetError(ErrorCodes.InvalidValueRead, PropertyTypeEnum.Coordinate, splitValues[2], fileName);
                                                }

                                                if (switchedOrder)
                                                {
                                                    position.Z = position.X;
                                                    position.X = position.Y;
                                                    position.Y = position.Z;
                                                    position.Z = 0;
                                                }

                                                // Each valid row adds one point, in file order, to
                                                // the current object.
                                                mapObject.Positions.Add(position);
                                            }
                                        }

                                        // The last object needs no closing ---. The end of the
                                        // file ends the loop after it, and it is still added when
                                        // no error occurred.
                                        if (dataReader.EndOfStream || returnValue.IsError)
                                        {
                                            coordinateReadingValid = false;
                                        }

                                        // An object is added only while the result has no error,
                                        // so one bad coordinate drops its whole object.
                                        if (returnValue.IsSuccess)
                                        {
                                            mapObjects.AddObject(mapObject);
                                        }
                                    }
                                    while (coordinateReadingValid);
                                }
                            }
                            else
                            {
                                returnValue.SetError(ErrorCodes.FileVersionError, fileName);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions become a FileReadError carrying the file name and message, and are
                // logged.
                returnValue.SetError(ErrorCodes.FileReadError, fileName, e.Message);
                _logger.WriteLog(LogLevelEnum.Error, returnValue.Error, e);
            }

            if (returnValue.ReturnValue is null)
            {
                returnValue.ReturnValue = new MapObjectList();   // Make sure we don't return null as we treat it as an empty list
            }

            return returnValue;
        }


        /// <summary>
        /// Read gps data file, but only a row at a time
        /// </summary>
        /// <returns>Returns the position data of the read row, or null when no data is left in file or the row couldn't be interpreted</returns>
        private static PosData ReadGpsData(StreamReader gpsDataFile, out string error)
        {
            // Returns null both at the end of the file and for a bad row. Callers tell them apart
            // by error, which stays null only at the end of the file.
            error = null;

            string rowValue = null;
            PosData returnValue = null;

            try
            {
                if (gpsDataFile.EndOfStream)
                {
                    return null;
                }

                rowValue = gpsDataFile.ReadLine();
                string[] splitStrings = rowValue.Split('\t');

                if (splitStrings != null)
                {
                    // rowTime starts as today's midnight, so case 0 adds no time to the parsed
                    // date; case 1 adds the time of day.
                    var rowTime = DateTime.Today;

                    // Raw rows have eight fields: date, time, longitude, latitude, altitude,
                    // FixQuality, horizontal dilution and satellite count.
                    if (splitStrings.Length == 8) // Raw file
                    {
                        // The loop stops at the first error, so a failed date never leaves later
                        // cases working on a null returnValue.
                        for (var index = 0; string.IsNullOrEmpty(error) && index < splitStrings.Length; index++)
                        {
                            switch (index)
                            {
                                case 0:
                                    if (!DateTime.TryParseExact(splitStrings[index], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                                    {
                                        error = string.Format("Could not interpret date value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        date = date.Add(rowTime.TimeOfDay);
                                        // Every row is tagged as GPS data, whichever of the two
                                        // layouts it uses.
                                        returnValue = new PosData(date, PositioningSystemEnum.GPS);
                                    }
                                    break;
                                case 1:
                                    // FFF allows fewer than three fraction digits, while the
                                    // organized layout below uses fff, which needs exactly three.
                                    if (!DateTime.TryParseExact(splitStrings[index], "HH:mm:ss:FFF", CultureInfo.InvariantCulture, DateTimeStyles.None, out rowTime))
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        // The parsed time of day is added to the date at midnight:
                                        // 13:05:07:250 gives that date at 13:05:07.250.
                                        returnValue.Time = returnValue.Time.Add(rowTime.TimeOfDay);
                                    }
                                    break;
                                case 2:
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(splitStrings[index], out var longitude))
                                    {
                                        error = string.Format("Could not interpret longitude value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Longitude = longitude;
                                    }
                                    break;
                                case 3:
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(splitStrings[index], out var latitude))
                                    {
                                        error = string.Format("Could not interpret latitude value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Latitude = latitude;
                                    }
                                    break;
                                case 4:
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(splitStrings[index], out var altitude))
                                    {
                                        error = string.Format("Could not interpret altitude value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Altitude = altitude;
                                    }
                                    break;
                                case 5:
                                    if (!byte.TryParse(splitStrings[index], out var fixQuality))
                                    {
                                        error = string.Format("Could not interpret fix quantity value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.FixQuality = fixQuality;
                                    }
                                    break;
                                case 6:
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(splitStrings[index], out var horizontalDilution))
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.HorizontalDilution = horizontalDilution;
                                    }
                                    break;
                                case 7:
                                    if (!int.TryParse(splitStrings[index], out var satellites))
                                    {
                                        error = string.Format("Could not interpret number of satellites value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Satellites = satellites;
                                    }
                                    break;
                            }
                        }
                    }
                    else if (splitStrings.Length == 9) // Organized file
                    {
                        // Organized rows have nine fields: date, time, latitude, N or S,
                        // longitude, E or W, altitude, an eighth field that no case reads, and
                        // FixQuality.
                        for (var index = 0; string.IsNullOrEmpty(error) && index < splitStrings.Length; index++)
                        {
                            switch (index)
                            {
                                case 0:
                                    if (!DateTime.TryParseExact(splitStrings[index], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var date))
                                    {
                                        error = string.Format("Could not interpret date value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        date = date.Add(rowTime.TimeOfDay);
                                        returnValue = new PosData(date, PositioningSystemEnum.GPS);
                                    }
                                    break;
                                case 1:
                                    if (!DateTime.TryParseExact(splitStrings[index], "HH:mm:ss:fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out rowTime))
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Time = returnValue.Time.Add(rowTime.TimeOfDay);
                                    }
                                    break;
                                case 2:
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(splitStrings[index], out var latitude))
                                    {
                                        error = string.Format("Could not interpret Latitude value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Latitude = latitude;
                                    }
                                    break;
                                case 3:
                                    // The hemisphere follows its value, so this sign change relies
                                    // on case 2 having run first: 12.5 with S becomes -12.5.
                                    // Anything other than N or S is an error.
                                    if (splitStrings[index] == "S")
                                    {
                                        returnValue.Latitude *= -1;
                                    }
                                    else if (splitStrings[index] != "N")
                                    {
                                        error = string.Format("Could not interpret Latitude direction value {0}", splitStrings[index]);
                                    }
                                    break;
                                case 4:
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(splitStrings[index], out var longitude))
                                    {
                                        error = string.Format("Could not interpret Longitude value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Longitude = longitude;
                                    }
                                    break;
                                case 5:
                                    // Same as the latitude: 7.25 with W becomes -7.25, and
                                    // anything other than E or W is an error.
                                    if (splitStrings[index] == "W")
                                    {
                                        returnValue.Longitude *= -1;
                                    }
                                    else if (splitStrings[index] != "E")
                                    {
                                        error = string.Format("Could not interpret Longitude direction value {0}", splitStrings[index]);
                                    }
                                    break;
                                case 6:
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(splitStrings[index], out var altitude))
                                    {
                                        error = string.Format("Could not interpret altitude value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.Altitude = altitude;
                                    }
                                    break;
                                case 8:
                                    if (!byte.TryParse(splitStrings[index], out var fixQuality))
                                    {
                                        error = string.Format("Could not interpret fix quantity value from string {0}", splitStrings[index]);
                                    }
                                    else
                                    {
                                        returnValue.FixQuality = fixQuality;
                                    }
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // Rows with any other field count, blank lines included, set an error and
                        // return null.
                        error = string.Format("Number of fields read from GPS file is wrong! Found {0}. Should be 8 or 9  fields!", splitStrings.Length);
                    }
                }
                else
                {
                    error = "The row with text {0} doesn't contain the correct number of fields! (delimited by \t";
                }
            }
            catch (Exception ex)
            {
                // Exceptions are logged here, while field parse errors are only passed back
                // through error.
                error = string.Format("Error during reading of gps data file. Read data:{0}; error:{1}", rowValue ?? "Nothing", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }

            // On any error the partly filled object is discarded and null is returned.
            return string.IsNullOrEmpty(error) ? returnValue : null;
        }
    }
}
