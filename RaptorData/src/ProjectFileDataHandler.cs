/*
 * Utilize this class in order to place data gathered from a GPR into a directory of atwill.
 * This class is NOT thread-safe, so you should ensure that access to this object is per thread only!
 */

using QuadaLor.Core;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace RaptorData
{
    /// <summary>
    /// Performs writes to a file and deals with all the necessary partitioning dictated by the sample rate.
    /// </summary>
    public partial class ProjectFileDataHandler : IProjectDataManager
    {
        #region Public 

        /// <summary>
        /// Delete a number of swaths in the project directory, including the combined directory files
        /// </summary>
        /// <param name="swathsToDelete">Swaths to be deleted, inlcuing the combined file</param>
        /// <param name="error">An error string, specifying which swaths could not be deleted</param>
        /// <returns>true if successful, false if an error has occured</returns>
        public bool DeleteSwath(List<ISwath> swathsToDelete, out string error)
        {
            string fileNamePattern;
            string[] files;
            string fileName;
            error = null;
            // Every element must be a SwathInfo. The cast runs outside the try block, so any other
            // ISwath ends the method with an InvalidCastException.
            foreach (SwathInfo swath in swathsToDelete.Cast<SwathInfo>())
            {
                try
                {
                    // Delete genuine radar files
                    fileNamePattern = ConstructSwathFileName(swath.SwathNumber, 0);         // Remove the last channel part!
                    // The channel-0 name is used as a search pattern, so every matching file of
                    // the swath in the project directory is removed.
                    files = Directory.GetFiles(_project.ProjectDirectory, fileNamePattern);
                    if ((files != null) && (files.Length > 0))
                    {
                        for (int i = 0; i < files.Length; i++)
                        {
                            File.Delete(files[i]);
                        }
                    }

                    // File.Delete does nothing for a file that does not exist, so each content
                    // type can be deleted without checking first.
                    fileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath.SwathNumber, FilePathTypeEnum.ProjectPath, 0);
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);

                    // Path.ChangeExtension returns null for a null name, so the backup is skipped
                    // together with its main file.
                    fileName = Path.ChangeExtension(fileName, "timebak");   // Backup file extension
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);

                    fileName = ConstructFileName(FileContentTypeEnum.MarkerData, swath.SwathNumber, FilePathTypeEnum.ProjectPath, 0);
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);

                    fileName = ConstructFileName(FileContentTypeEnum.GpsData, swath.SwathNumber, FilePathTypeEnum.ProjectPath, 0);
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);

                    fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath.SwathNumber, FilePathTypeEnum.ProjectPath, 0);
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);

                    fileName = Path.ChangeExtension(fileName, "corbak");        // Backup file extension
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);

                    fileName = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swath.SwathNumber, FilePathTypeEnum.ProjectPath, 0);
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);

                    fileName = ConstructFileName(FileContentTypeEnum.TraceAndBatteryLevelData, swath.SwathNumber, FilePathTypeEnum.ProjectPath, 0);
                    if (!string.IsNullOrEmpty(fileName))
                        File.Delete(fileName);
                }
                catch (Exception exc)
                {
                    // An exception skips only the remaining files of this swath; the loop goes on
                    // with the next swath.
                    error += string.Format("Swath {0}: Cannot delete all files. Error:{1}", swath.SwathNumber, exc.Message);
                    _logger.WriteLog(LogLevelEnum.Error, error, exc);
                }
            }

            // True only when no swath reported an error.
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Check if the coordinate and trace information file exist
        /// </summary>
        /// <param name="swath">The swath number, that the coordinate and trace information has appeared for</param>
        /// <returns>True if the file exist, otherwise false</returns>
        public bool DoesCoordinateAndTraceInformationExist(int swath)
        {
            string fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath, FilePathTypeEnum.ProjectPath, 0);
            if ((!string.IsNullOrEmpty(fileName)) && (File.Exists(fileName)))
            {
                FileInfo fileInformation = new FileInfo(fileName);
                // An empty file counts as absent.
                if ((fileInformation != null) && (fileInformation.Length > 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Check if a specific combined directory exists, and if so it will check that there is at least one file created for that directory. 
        /// </summary>
        /// <param name="combinedDirectory">The combined directory</param>
        /// <returns>True if the directory exist and that there is at least one file created, otherwise false</returns>
        public bool DoesCombinedDirectoryExistWithFiles(string combinedDirectory)
        {
            // Files of any name count; subdirectories alone do not.
            return (Directory.Exists(combinedDirectory) && Directory.GetFiles(combinedDirectory).Length > 0);
        }

        /// <summary>
        /// Gets the center coordinate of all swaths in a coordinate center file. 
        /// </summary>
        /// <returns>The center coordinate, which is a CoordinateTraceInfo object having latitude/longitude. Null is returned if none exist.</returns>
        public CoordinateTraceInfo GetCenterCoordinate(string combinedDirectory)
        {
            CoordinateTraceInfo info = null;
            string filename = "*.ccc";
            // Directory.GetFiles runs outside the try block, so a missing combinedDirectory throws
            // to the caller. Only the first .ccc file found is read.
            string[] files = Directory.GetFiles(combinedDirectory, filename);
            if ((files != null) && (files.Length > 0))
            {
                try
                {
                    // FileShare.ReadWrite lets the file be read while another handle has it open
                    // for writing.
                    using (FileStream fileStream = File.Open(files[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        StreamReader reader = new StreamReader(fileStream);
                        // Every row is read. The last row with exactly two tab-separated fields,
                        // latitude then longitude, decides the result, and a row whose numbers
                        // fail to parse sets it back to null.
                        while (!reader.EndOfStream)     // there should be only one row
                        {
                            string[] fields = reader.ReadLine().Split('\t');
                            if ((fields != null) && (fields.Length == 2))
                            {
                                info = new CoordinateTraceInfo();
                                if ((!CoreService.TryConvertToDoubleFromInvariantCulture(fields[0], out info.LatitudeOrY)) || (!CoreService.TryConvertToDoubleFromInvariantCulture(fields[1], out info.LongitudeOrX)))
                                {
                                    info = null;
                                }
                            }
                        }
                        fileStream.Close();
                    }
                }
                catch (Exception exc)
                {
                    _logger.WriteLog(LogLevelEnum.Error, string.Format("Could not read center file {0}. Error:{1}", files[0], exc.Message), exc);
                }
            }

            return info;
        }

        /// <summary>
        /// Gets the total size of the combined data binary data.
        /// </summary>
        /// <param name="combinedPath"></param>
        public long GetCombinedBinaryDataSize(string combinedPath, List<int> swaths)
        {
            long totalSize = 0;
            if ((swaths != null) && (swaths.Count > 0))
            {
                // ConstructFileName resolves against CombinedDirectory, so the property is
                // switched to combinedPath for the loop and restored in finally, even after an
                // exception. This changes shared state, so no other caller may use the object
                // meanwhile.
                string oldCombinedDir = CombinedDirectory;
                CombinedDirectory = combinedPath;
                int swath = 0;
                try
                {
                    for (int i = 0; i < swaths.Count; i++)
                    {
                        swath = swaths[i];
                        string fileName = ConstructFileName(FileContentTypeEnum.CombinedDataFile16bit, swath, FilePathTypeEnum.CombinedDirectory, 0);
                        // Swaths without a 16-bit combined file add nothing to the total.
                        if ((!string.IsNullOrEmpty(fileName)) && (File.Exists(fileName)))
                        {
                            FileInfo fileInformation = new FileInfo(fileName);
                            totalSize += fileInformation.Length;
                        }
                    }
                }
                catch (Exception exc)
                {
                    // After an error, the size summed so far is still returned.
                    _logger.WriteLog(LogLevelEnum.Error, string.Format("Cannot get binary file size for swath {0}:{1}", swath, exc.Message), exc);
                }
                finally
                {
                    CombinedDirectory = oldCombinedDir;
                }
            }

            return totalSize;
        }

        /// <summary>
        /// Gets the total station data version used in the 'total_station_setup_&lt;N&gt;.tsp' files
        /// </summary>
        /// <returns>Version number (0 means that no version is present or that the file is corrupt)</returns>
        public int GetTotalStationPositionDataVersion()
        {
            int version = 0;
            try
            {
                if ((_project.ProjectDirectory != null) && Directory.Exists(_project.ProjectDirectory))
                {
                    string search_version = "*.tsp";
                    // Only the first .tsp file found is read.
                    string[] files = Directory.GetFiles(_project.ProjectDirectory, search_version);
                    if (files.Length > 0)
                    {
                        StreamReader reader = new StreamReader(files[0]);
                        string value = Utility.ReadValue(reader, "$VERSION");
                        if (!string.IsNullOrEmpty(value))
                        {
                            // An unparsable version leaves 0, the same result as having no file.
                            int.TryParse(value, out version);
                        }
                        reader.Close();
                    }
                }
            }
            catch (Exception exc)
            {
                _logger.WriteLog(LogLevelEnum.Error, string.Format("Could not determine total station data version, which is usewd to determine coordinate orientation (left- or right-handed). Error:{0}", exc.Message), exc);
            }
            return version;
        }

        /// <summary>
        /// Gets the next available swath number
        /// </summary>
        /// <param name="error">Error message, if an error occurs</param>
        /// <returns>Next swath number. -1 is returned in case of an error.</returns>
        public int GetNextSwathNumber(out string error)
        {
            error = null;
            int nextSwath = 0;
            if (string.IsNullOrEmpty(_project.Name))
            {
                error = "Project name is blank. Please provide a project name and try again!";
                return -1;
            }

            if (Directory.Exists(_project.ProjectDirectory))
            {
                // Project name length plus one separator and three digits, e.g. 8 for project
                // "Site".
                int minFileLength = _project.Name.Length + 4;
                string swathString;
                string fileName;
                string[] swathFiles = Directory.GetFiles(_project.ProjectDirectory, "*." + Constants.DataFileExtension);
                if ((swathFiles != null) && (swathFiles.Length > 0))
                {
                    for (int i = 0; i < swathFiles.Length; i++)
                    {
                        fileName = Path.GetFileNameWithoutExtension(swathFiles[i]);
                        if (fileName.Length >= minFileLength)
                        {
                            // The three characters after the separator are taken before the checks
                            // below; the minimum length guarantees they exist.
                            swathString = fileName.Substring(_project.Name.Length + 1, 3);
                            // The name must be the project name, one non-digit separator and
                            // exactly three digits. For project "Site" (4 characters), "Site_007"
                            // gives 7. "Site2_007" fails on the digit right after the name, and
                            // "Site_0071" fails on the digit at position 8.
                            if ((!char.IsDigit(fileName[_project.Name.Length])) && ((fileName.Length <= minFileLength) || (!char.IsDigit(fileName[minFileLength]))))
                            {
                                if (int.TryParse(swathString, out int swath))
                                {
                                    // The result is kept one above the highest number seen, so
                                    // numbers freed by deleted swaths are never handed out again.
                                    if (swath >= nextSwath)
                                        nextSwath = swath + 1;
                                }
                            }
                        }
                    }
                }

                // With no matching data files the first swath is numbered 1.
                if (nextSwath == 0)
                    nextSwath = 1;
            }
            else
            {
                error = "The project directory doesn't exist:" + _project.ProjectDirectory;
                return -1;
            }
            return nextSwath;
        }

        /// <summary>
        /// Gets a swath info, which is corresponding to a swath number
        /// </summary>
        /// <param name="swathNumber">The swath number that a SwathInfo shall be retrieved for</param>
        /// <param name="error">Possible error message, if SwathInfo is null</param>
        /// <returns>A SwathInfo, which is null if an error has occured, or if the swath numner cannot be found. In such a case, the error message will contain information.</returns>
        public SwathInfo GetSwathInfo(int swathNumber, out string error)
        {
            error = null;
            SwathInfo swathInfo = null;
            if (string.IsNullOrEmpty(_project.Name))
            {
                error = "Project name is blank. Please provide a project name and try again!";
            }
            else if (Directory.Exists(_project.ProjectDirectory))
            {
                // Only the header of channel 1 is read, and it stands for the whole swath.
                string fileName = ConstructSwathFileName(swathNumber, 1);
                fileName = Path.Combine(_project.ProjectDirectory, fileName) + "." + Constants.HeaderFileExtension;
                ChannelHeaderData channelHeaderData = ReadHeaderFile(fileName, true, out error);
                if (channelHeaderData != null)
                {
                    try
                    {
                        swathInfo = new SwathInfo(swathNumber);
                        // The length depends on the trigger source. Distance uses the header's
                        // swath length. Time multiplies the trigger interval by the last trace
                        // number, e.g. 0.5 × 400 = 200. Positioning_system uses the last trace
                        // number itself. Any other trigger source leaves LengthOfSwath unset.
                        switch (Project.TriggerSourceType)
                        {
                            case TriggerSourceEnum.Wheel:
                                swathInfo.LengthOfSwath = channelHeaderData.SwathLength;
                                break;

                            case TriggerSourceEnum.Time:
                                swathInfo.LengthOfSwath = this.Project.TriggerIntervalTime * channelHeaderData.LastTraceNumber;
                                break;

                            case TriggerSourceEnum.Manual:
                                swathInfo.LengthOfSwath = channelHeaderData.LastTraceNumber;
                                break;
                        }
                        // The data size sums every file of the swath, whatever its channel or
                        // content type, e.g. "Site_007*.*" for swath 7 of project "Site".
                        fileName = string.Format("{0}_{1:000}*.*", _project.Name, swathNumber);
                        string[] files = Directory.GetFiles(_project.ProjectDirectory, fileName);
                        if ((files != null) && (files.Length > 0))
                        {
                            foreach (string file in files)
                            {
                                FileInfo fileInfo = new FileInfo(file);
                                swathInfo.DataSize += fileInfo.Length;
                            }
                        }
                    }
                    catch (Exception exc)
                    {
                        error = string.Format("Error during retrieval of swath info for swath {0}:{1}", swathNumber, exc.Message);
                        _logger.WriteLog(LogLevelEnum.Error, error, exc);
                    }
                }
            }
            // Any message, including one from ReadHeaderFile, turns the result into null.
            if (string.IsNullOrEmpty(error))
            {
                return swathInfo;
            }
            return null;
        }

        /// <summary>
        /// Gets a list of SwathInfo objects, which are corresponding to all the swaths of a specific project
        /// </summary>
        /// <param name="swathNumber">The swath number that a SwathInfo object shall be retrieved for (or -1 for all swaths)</param>
        /// <param name="readSwathInfo">true if the swath info shall be read (the individual files have no time glitches) or just swath identifiers (a bit quicker)</param>
        /// <returns>A list of SwathInfo objects, which is null in case of an error or if no swath (reference) files exists</returns>
        public List<SwathInfo> GetSwaths(int swathNumber, bool readSwathInfo = false)
        {
            List<SwathInfo> swaths = null;
            string error = null;
            try
            {
                if (string.IsNullOrEmpty(_project.Name))
                {
                    error = "Project name is blank. Please provide a project name and try again!";
                }
                else if ((!string.IsNullOrEmpty(_project.ProjectDirectory)) && Directory.Exists(_project.ProjectDirectory))
                {
                    int minFileLength = _project.Name.Length + 4;
                    string swathString;
                    string fileName;
                    // Swaths are discovered from .ord files only; a swath without one is not
                    // listed.
                    string[] swathFiles = Directory.GetFiles(_project.ProjectDirectory, "*.ord");
                    // Directory.GetFiles never returns null, so a directory without .ord files
                    // yields an empty list. Null results when the project name is blank or the
                    // directory is missing.
                    if (swathFiles != null)
                    {
                        swaths = new List<SwathInfo>();
                        for (int i = 0; i < swathFiles.Length; i++)
                        {
                            fileName = Path.GetFileNameWithoutExtension(swathFiles[i]);
                            if (fileName.Length >= minFileLength)
                            {
                                string subError = null;
                                // Everything after the project name and separator must parse as a
                                // number, e.g. "Site_007" gives 7. Any suffix after the digits
                                // excludes the file.
                                swathString = fileName.Substring(_project.Name.Length + 1);
                                if (int.TryParse(swathString, out int swath))
                                {
                                    // A swathNumber below 1 selects every swath; a positive value
                                    // selects only that swath.
                                    if ((swathNumber <= 0) || (swathNumber == swath))
                                    {
                                        SwathInfo swathInfo;
                                        if (readSwathInfo)
                                        {
                                            swathInfo = GetSwathInfo(swath, out subError);
                                            if ((string.IsNullOrEmpty(subError)) && (_project.PositioningSystem == PositioningSystemEnum.TotalStation))
                                            {
                                                // Total station swaths are kept even if their setup
                                                // cannot be read. They then keep the default setup
                                                // index, and the message is added to the log text.
                                                OpenCoordinateAndTraceInfo(swath, out int totalStationSetupIndex, out subError, true); // Just for reading the current total station setup and to know whether it can be read correctly!
                                                if (string.IsNullOrEmpty(subError))
                                                {
                                                    swathInfo.TotalStationSetupIndex = totalStationSetupIndex;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            swathInfo = new SwathInfo(swath);
                                        }
                                        // GetSwathInfo returns null on failure, so such a swath is
                                        // left out and only its message is logged.
                                        if (swathInfo != null)
                                        {
                                            swaths.Add(swathInfo);
                                        }
                                    }
                                }
                                if (!string.IsNullOrEmpty(subError))
                                {
                                    // Per-swath messages are collected and logged only at Info
                                    // level. They neither stop the listing nor reach the caller.
                                    error = error + "Swath " + swathString + ": " + subError + "\n";
                                }
                            }
                            // With swathNumber 0 the loop stops at the first swath added. That is
                            // whichever .ord file the file system lists first, since
                            // Directory.GetFiles returns no fixed order.
                            if ((swathNumber == 0) && (swaths.Count == 1))
                            {
                                break;
                            }
                        }
                    }
                }
                else
                {
                    error = "The project directory doesn't exist:" + _project.ProjectDirectory;
                }
            }
            catch (Exception exc)
            {
                // After an exception, the swaths gathered so far are still returned.
                _logger.WriteLog(LogLevelEnum.Error, "Get swath error: " + exc.Message, exc);
            }
            if (!string.IsNullOrEmpty(error))
            {
                _logger.WriteLog(LogLevelEnum.Info, "Get swath list error:" + error, null);
            }

            return swaths;
        }

        /// <summary>
        /// Gets the corresponding available ChannelData for a specific swath. This function will not retrieve the sample data themselves, so check the channel header for radar data file name. 
        /// </summary>
        /// <param name="swathNumber">The swath number</param>
        /// <param name="channelIndex">The channel number (starts with index 0)</param>
        /// <returns>ChannelData, which is null if the specific swath and channel number can not be found. A null value will also be returned if an error has occurred.</returns>
        public ChannelData GetChannelDataForSwath(int swathNumber, int channelIndex)
        {
            // channelIndex is zero-based, while file names count channels from 1.
            string fileName = ConstructSwathFileName(swathNumber, channelIndex + 1);
            fileName = Path.Combine(Project.ProjectDirectory, fileName);
            fileName = fileName + "." + Constants.HeaderFileExtension;
            // The read error is dropped, so null is the only failure signal.
            ChannelHeaderData headerData = ReadHeaderFile(fileName, true, out string error);
            if (headerData != null)
            {
                return headerData.ChannelData;
            }
            return null;
        }

        /// <summary>
        /// Gets list of channel data fgor a given swath number. This function will open all associated channel files found in the project directory for the swath number. 
        /// The other files such as GPS, marker information etc. will also be read if present.
        /// You do not need to read this function more than once on the same swath. 
        /// This function returns null in case of any error (f.ex no files exist or cannot be read). 
        /// error is null in case of success or an error message in case of a critical error
        /// </summary>
        /// <param name="swathNumber">Swath number: ID of an recorded layer.</param>
        /// <param name="positionPoleHeight">The value specified for the positioning system pole height</param>
        /// <param name="error">Error message in case of a failure</param>
        /// <returns>List of channel data for that swath. Null in case of an unrecoverable error.</returns>
        public List<ChannelData> OpenSwath(int swathNumber, out double positionPoleHeight, out string error)
        {
            error = null;
            positionPoleHeight = 0;
            List<ChannelData> channelDataList = null;
            int channelIndex = 1;
            string fileName = null;
            try
            {
                new ChannelHeaderData();
                fileName = ConstructSwathFileName(swathNumber, channelIndex);
                fileName = Path.Combine(_project.ProjectDirectory, fileName) + "." + Constants.HeaderFileExtension;
                // This call supplies the header data for all channels of the swath as well as the
                // pole height. Null entries are dropped from the list.
                OperationResult<List<ChannelHeaderData>> channelHeaderDataResult = CreateChannelDataFromHeaderInformation(swathNumber, out positionPoleHeight, null);
                if (channelHeaderDataResult.IsSuccess)
                {
                    if (channelHeaderDataResult.ReturnValue != null)
                    {
                        channelDataList = channelHeaderDataResult.ReturnValue.Where(o => o != null).Select(o => o.ChannelData).ToList();
                    }
                    // Markers are stored on the project as a side effect, replacing earlier ones.
                    // They become null when there is no marker file, and they stay unchanged when
                    // reading fails.
                    _project.Markers = ReadMarkers(swathNumber);
                } 
                else 
                {   // Some data processing failed
                    error = channelHeaderDataResult.Error;
                }
            }
            catch (Exception exc)
            {
                error = string.Format("Could not open swath file {0} for reading. Error:{1}", fileName, exc.Message);
                _logger.WriteLog(LogLevelEnum.Error, error, exc);
            }

            // Any error yields null, even if channel data was read.
            return string.IsNullOrEmpty(error) ? channelDataList : null;
        }

        /// <summary>
        /// Get the latitude, longitude and altitude of all the coordinate and trace information collected for a swath
        /// </summary>
        /// <param name="swathNumber">The swath number that we desire to retrieve coordinate and trace information for</param>
        /// <param name="totalStationPositionIndex">The index starting with 0, which specifies the used total station setup on input and on output which version was actual used. </param>
        /// <param name="error">An error message (in case of an error)</param>
        /// <param name="readOnlyHeaderInformation">If true, no need to read all coordinate values (if possible, only read the header of the coordinate file)</param>
        /// <param name="performReconstructionOnOldVersions">(=true) default is to recreates the old header file, if false throws FormatException if header file does not exist</param>
        /// <returns>A list of latitude, longitude and altitude values, where date and times are given as well. In case of an critical error, null is returned. </returns>
        public List<CoordinateTraceInfo> OpenCoordinateAndTraceInfo(int swathNumber, out int totalStationPositionIndex, out string error, bool readOnlyHeaderInformation = false, bool performReconstructionOnOldVersions = true)
        {
            error = null;
            List<CoordinateTraceInfo> coordinateTraceInfos = null;
            totalStationPositionIndex = 0;
            string fileName = "";

            try
            {
                CoordinateTraceInfo coordinateTraceInfo = null;
                // Only GPS and total station are handled. Any other positioning system returns
                // null with no error message.
                switch (_project.PositioningSystem)
                {
                    case PositioningSystemEnum.GPS:
                        fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swathNumber, FilePathTypeEnum.ProjectPath, 0);
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            if (!File.Exists(fileName))
                            {
                                // A missing file is generated first. A failed generation leaves
                                // error set, which makes the final result null even if a file is
                                // read below.
                                if (CreateCoordinateAndTraceInformation(swathNumber, out error) != SuccessEnum.Ok)
                                {
                                    error = string.Format("File for coordinate/trace info doesn't exist! File name:{0}", fileName);
                                }
                            }

                            if (File.Exists(fileName))
                            {
                                coordinateTraceInfos = new List<CoordinateTraceInfo>();
                                int lineNumber = 1;
                                int totalFaultCount = 0;
                                using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    string line;
                                    string[] fields;
                                    int gpsStatus = 1;

                                    int fileVersion = 0;
                                    StreamReader fileReader = new StreamReader(fileStream);
                                    if (!fileReader.EndOfStream)
                                    {
                                        line = fileReader.ReadLine();
                                        if (line != null)
                                        {
                                            if (!int.TryParse(Utility.ReadValue(line, "VERSION"), out fileVersion))
                                            {
                                                fileVersion = 0;
                                                // The first line had no version, so the reader is
                                                // rewound. DiscardBufferedData is needed because the
                                                // reader has already buffered past that line, and
                                                // moving only the stream position would let the next
                                                // ReadLine continue from the stale buffer.
                                                fileStream.Position = 0;
                                                fileReader.DiscardBufferedData();
                                            }
                                        }
                                    }

                                    // Files without a version are rebuilt and then read again with
                                    // reconstruction switched off, so this recursion goes at most
                                    // one level deep.
                                    if (performReconstructionOnOldVersions && fileVersion == 0)
                                    {
                                        _logger.WriteLog(LogLevelEnum.Info, string.Format("Coordinate and trace file shall be recreated!"), null);
                                        // The stream is closed first so this reader no longer
                                        // holds the file while it is recreated.
                                        fileStream.Close();
                                        if (CreateCoordinateAndTraceInformation(swathNumber, out error) != SuccessEnum.Warning) {
                                            coordinateTraceInfos = OpenCoordinateAndTraceInfo(swathNumber, out totalStationPositionIndex, out error, readOnlyHeaderInformation, false);
                                        }
                                    }
                                    else
                                    {
                                        string dateInput = null; //The format is detected from the time interval length
                                        // Reading stops after ten faults. Only bad field counts
                                        // and unparsable numbers add to that count; date and time
                                        // failures add only to the error text.
                                        for (; !fileReader.EndOfStream && totalFaultCount < 10; lineNumber++)
                                        {
                                            line = fileReader.ReadLine();
                                            fields = line.Split('\t');
                                            if (fields != null)
                                            {
                                                // A data row has 10 or 14 tab-separated fields:
                                                // trace number, date, time, latitude, N/S,
                                                // longitude, E/W, altitude, an unread field and the
                                                // fix status. Any other row, such as a header line,
                                                // is logged and counted as a fault.
                                                if (fields.Length == 10 || fields.Length == 14) // headers are optional now!
                                                {
                                                    if (!DateTime.TryParseExact(fields[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                                                    {
                                                        error += string.Format("Cannot read date value at row {0}! Read value:{1}\n", lineNumber, fields[1]);
                                                    }
                                                    else
                                                    {
                                                        // Convert.ToUInt32 throws on a non-numeric trace
                                                        // number, and the outer catch then turns the whole
                                                        // call into null.
                                                        coordinateTraceInfo = new CoordinateTraceInfo
                                                        {
                                                            TraceNumber = Convert.ToUInt32(fields[0]),
                                                            DateAndTime = date,
                                                        };
                                                    }
                                                    if (coordinateTraceInfo != null)
                                                    {
                                                        if (dateInput == null)
                                                        {
                                                            // The time format is fixed from the first row's time
                                                            // field by cutting the pattern to that field's
                                                            // length. "12:34:56" selects "HH:mm:ss" and
                                                            // "12:34:56:789" selects "HH:mm:ss:FFF". A first
                                                            // time field longer than 15 characters makes
                                                            // Substring throw, and the whole call then returns
                                                            // null.
                                                            dateInput = "HH:mm:ss:FFFFFF".Substring(0, fields[2].Length);
                                                        }
                                                        if (!DateTime.TryParseExact(fields[2], dateInput, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                                                        {
                                                            error += string.Format("Cannot read time value at row {0}! Read value:{1}\n", lineNumber, fields[2]);
                                                        }
                                                        coordinateTraceInfo.DateAndTime = coordinateTraceInfo.DateAndTime.Add(time.TimeOfDay);

                                                        if (!CoreService.TryConvertToDoubleFromInvariantCulture(fields[3], out coordinateTraceInfo.LatitudeOrY))
                                                        {
                                                            totalFaultCount++;
                                                            error += string.Format("Cannot convert latitude field value '{0}' in row {1}", fields[3], lineNumber);
                                                        }
                                                        // Hemisphere letters carry the sign: "S" negates
                                                        // latitude and "W" negates longitude. Any other
                                                        // letter leaves the value positive.
                                                        if (fields[4] == "S")
                                                        {
                                                            coordinateTraceInfo.LatitudeOrY = -coordinateTraceInfo.LatitudeOrY;
                                                        }

                                                        if (!CoreService.TryConvertToDoubleFromInvariantCulture(fields[5], out coordinateTraceInfo.LongitudeOrX))
                                                        {
                                                            totalFaultCount++;
                                                            error += string.Format("Cannot convert longitude field value '{0}' in row {1}", fields[5], lineNumber);
                                                        }
                                                        if (fields[6] == "W")
                                                        {
                                                            coordinateTraceInfo.LongitudeOrX = -coordinateTraceInfo.LongitudeOrX;
                                                        }

                                                        if (!CoreService.TryConvertToDoubleFromInvariantCulture(fields[7], out coordinateTraceInfo.AltitudeOrZ))
                                                        {
                                                            totalFaultCount++;
                                                            error += string.Format("Cannot convert altitude field value '{0}' in row {1}", fields[7], lineNumber);
                                                        }

                                                        if (!int.TryParse(fields[9], out gpsStatus))
                                                        {
                                                            totalFaultCount++;
                                                            error += string.Format("Cannot convert GPS fix field value '{0}' in row {1}", fields[9], lineNumber);
                                                        }
                                                        else
                                                        {
                                                            // The cast keeps only the low byte under the default
                                                            // unchecked arithmetic, e.g. 257 becomes 1.
                                                            coordinateTraceInfo.GpsFix = (int)(byte)gpsStatus;
                                                        }
                                                        coordinateTraceInfos.Add(coordinateTraceInfo);
                                                    }
                                                    continue;
                                                }
                                            }
                                            _logger.WriteLog(LogLevelEnum.Warning, string.Format("Coordinate and trace file warning. Line # {0} containsed {1} fields. Expected count:{2}", lineNumber, fields == null ? 0 : fields.Length, "10 or 14"), null);
                                            totalFaultCount++;
                                        }
                                    }
                                    fileStream.Close();
                                }
                            }
                        }
                        else
                        {
                            _logger.WriteLog(LogLevelEnum.Error, "File for coordinate/trace info has an empty name!", null);
                        }
                        break;

                    case PositioningSystemEnum.TotalStation:
                        fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swathNumber, FilePathTypeEnum.ProjectPath, 0);
                        if (!string.IsNullOrEmpty(fileName))
                        {
                            // The total station reader also supplies the setup index. It is the
                            // only reader that uses readOnlyHeaderInformation; the GPS branch only
                            // passes it on in the recursive call.
                            coordinateTraceInfos = Utility.ReadTotalStationCoordinateAndTraceFile(fileName, _project.UnitSystemForTotalStation, readOnlyHeaderInformation, out error, out totalStationPositionIndex);
                        }
                        break;
                }
            }
            catch (Exception exc)
            {
                error = string.Format("Could not open coordinate and trace file for swath {0} for reading. File:{1}.\nError:{2}", swathNumber, fileName, exc.Message);
                _logger.WriteLog(LogLevelEnum.Error, error, exc);
            }

            // Any text in error, even from a single bad row, makes the result null, so partial
            // lists never reach the caller.
            return string.IsNullOrEmpty(error) ? coordinateTraceInfos : null;
        }

        /// <summary>
        /// Reads trace and time data, which are made by creating a coordinate and trace file by calling OpenSwath
        /// </summary>
        /// <param name="swathNumber">The swath number</param>
        /// <param name="error">An error message, which is null in case there is no error</param>
        /// <returns>TraceTimeInfo objects in case of success, otherwise null</returns>
        public List<TraceTimeInfo> OpenTraceAndTimeData(int swathNumber, out string error)
        {
            error = null;
            List<TraceTimeInfo> traceTimeList = null;
            try
            {
                string fileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swathNumber, FilePathTypeEnum.ProjectPath, 0);
                if (!string.IsNullOrEmpty(fileName))
                {
                    if (!File.Exists(fileName))
                    {
                        error = string.Format("File for trace and time info info doesn't exist! File name:{0}", fileName);
                    }
                    else
                    {
                        traceTimeList = new List<TraceTimeInfo>();
                        int lineNumber = 1;
                        int totalFaultCount = 0;
                        using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            string line;
                            string[] fields;
                            StreamReader fileReader = new StreamReader(fileStream);
                            while (!fileReader.EndOfStream && totalFaultCount < 10)
                            {
                                line = fileReader.ReadLine();
                                fields = line.Split('\t');
                                // A row needs exactly three fields: trace number, date as
                                // yyyy-MM-dd and time as HH:mm:ss:FFFFFF.
                                if ((fields != null) && (fields.Length == 3))
                                {
                                    if (uint.TryParse(fields[0], out uint traceNo))
                                    {
                                        if (DateTime.TryParseExact(fields[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime date))
                                        {
                                            if (DateTime.TryParseExact(fields[2], "HH:mm:ss:FFFFFF", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                                            {
                                                // A time field longer than 12 characters, such as
                                                // "12:34:56:000250", is taken as the extended form.
                                                // Whole milliseconds from the parse are removed, and
                                                // the digits after the third colon (here 250) are
                                                // added as milliseconds.
                                                if (fields[2].Length > 12)      // (Windows 2016) Detect that extended time format is being used
                                                {
                                                    time = time.AddMilliseconds(-time.Millisecond);         // We will use microseconds instead of milliseconds
                                                    if (int.TryParse(fields[2].Substring(9), out int microseconds))     // The format is 00:00:00:000000 and we add microseconds (0-999)
                                                    {
                                                        time = time.AddMilliseconds(microseconds);
                                                    }
                                                }

                                                // Date and time of day are merged into one DateTime,
                                                // keeping the sub-second part.
                                                date = date.AddMilliseconds(time.TimeOfDay.TotalMilliseconds);
                                                traceTimeList.Add(new TraceTimeInfo
                                                {
                                                    Time = date,
                                                    TraceNumber = traceNo
                                                });
                                                // lineNumber advances on every path, so it always
                                                // holds the 1-based row number used in messages.
                                                lineNumber++;
                                                continue;
                                            }
                                        }
                                    }
                                    // Only the first five bad rows are described in error, and
                                    // reading stops once ten have been counted. Rows with the
                                    // wrong field count are only logged and do not count.
                                    if (totalFaultCount++ < 5)
                                    {
                                        error += string.Format("Swath {0}: Trace and time info file: Could not interpret data at row {1}. Read data:{2}\n", swathNumber, lineNumber, line);
                                    }
                                }
                                else
                                {
                                    _logger.WriteLog(LogLevelEnum.Warning, string.Format("Swath {0}: trace and time file warning. Line # {1} containsed {2} fields. Expected count:{3}", swathNumber, lineNumber, fields == null ? 0 : fields.Length, 3), null);
                                }
                                lineNumber++;
                            }
                            fileStream.Close();
                        }
                    }
                }
                else
                {
                    _logger.WriteLog(LogLevelEnum.Warning, "File for trace and time info has amoty name", null);
                }
            }
            catch (Exception exc)
            {
                error += string.Format("Could not read trace and time file for swath {0}:{1}", swathNumber, exc.Message);
                _logger.WriteLog(LogLevelEnum.Error, string.Format("Error during reading of trace and time file for swath {0}:{1}", swathNumber, exc.Message), exc);
            }

            // Unlike OpenCoordinateAndTraceInfo, this method returns the list even when error
            // holds text, so callers must check error as well. When the file is missing, the list
            // is null.
            return traceTimeList;
        }

        /// <summary>
        /// Test function
        /// </summary>
        /// <param name="function"></param>
        public void PerformTestFunction(int function)
        {
            List<SwathInfo> swaths = GetSwaths(-1);
            if (swaths.Count > 0)
            {
                foreach (SwathInfo swath in swaths)
                {
                    string truncatedFileName = ConstructSwathFileName(swath.SwathNumber, 1);
                    string fileName = Path.Combine(_project.ProjectDirectory, truncatedFileName + "." + Constants.HeaderFileExtension);
                    ChannelHeaderData channelHeaderData = ReadHeaderFile(fileName, false, out string readError);
                    // The first channel's header supplies the channel count. Channels without a
                    // header file are skipped below.
                    int totalChannels = channelHeaderData.ChannelCount;
                    for (int channelnumber = 0; channelnumber < totalChannels; channelnumber++)
                    {
                        truncatedFileName = ConstructSwathFileName(swath.SwathNumber, channelnumber + 1);
                        fileName = Path.Combine(_project.ProjectDirectory, truncatedFileName + "." + Constants.HeaderFileExtension);
                        if (File.Exists(fileName))
                        {
                            channelHeaderData = ReadHeaderFile(fileName, false, out readError);
                            fileName = Path.Combine(_project.ProjectDirectory, truncatedFileName + "." + Constants.DataFileExtension);
                            FileInfo fileInfo = new FileInfo(fileName);
                            // The expected size is last trace number × bytes per sample × samples,
                            // evaluated left to right, e.g. 1000 × 16 / 8 × 512 = 1,024,000 bytes.
                            int correctFileLength = channelHeaderData.ChannelData.LastTracesNumber * channelHeaderData.ChannelData.BitMode / 8 * channelHeaderData.ChannelData.Samples;
                            // Only longer files are cut back to the expected size; shorter ones
                            // are left as they are.
                            if (fileInfo.Length > correctFileLength)
                            {
                                using (FileStream fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Write))
                                {
                                    fileStream.SetLength(correctFileLength);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the combined data storage in the folder of the project directory. Set the CombinedDirectory property first. This is a preparation for the fusion algorithm.
        /// </summary>
        /// <param name="swath">Unique identifier of the swath in the project directory that the combined data will be made from</param>
        /// <returns>success state</returns>
        public SuccessEnum PrepareCombinedDataStorage(int swath, out string error)
        {
            SuccessEnum status = SuccessEnum.Ok;
            error = null;
            try
            {
                string combinedFileName = ConstructFileName(FileContentTypeEnum.CombinedPosition, 10, FilePathTypeEnum.CombinedDirectory, 0);
                // The length limit is checked on a combined file name before anything is created,
                // so an over-long path returns early with nothing written.
                if (combinedFileName.Length > 256)
                {
                    error = string.Format("The combined files will have a total path which exceed 256 characters. Put the project in a shorter path and try again!");
                    return SuccessEnum.Warning;
                }

                // CombinedDirectory must be set before the call; the directory is created here
                // when missing.
                if (!Directory.Exists(CombinedDirectory))
                {
                    Directory.CreateDirectory(CombinedDirectory);
                }
                // Creating and deleting a GUID-named temporary file proves that the directory
                // accepts new files. A failure becomes a recoverable status with the reason in
                // error.
                string fileName = Path.Combine(CombinedDirectory, Guid.NewGuid().ToString() + ".tmp");
                try
                {
                    using (File.Create(fileName))
                    {
                    }
                    File.Delete(fileName);
                    // A UTM zone file for this swath left in the combined directory is removed.
                    fileName = ConstructFileName(FileContentTypeEnum.UtmZone, swath, FilePathTypeEnum.CombinedDirectory, 0);
                    if ((!string.IsNullOrEmpty(fileName)) && File.Exists(fileName))
                    {
                        File.Delete(fileName);
                    }
                }
                catch (Exception exc)
                {
                    status = SuccessEnum.Warning;
                    error = string.Format("A file cannot be created in the combined directory {0}. Error during file creation:{1}", CombinedDirectory, exc.Message);
                }
            }
            catch (Exception exc)
            {
                status = SuccessEnum.Warning;
                error = string.Format("Error during combined data creation:{0}. Directory:{1}", exc.Message, CombinedDirectory);
                _logger.WriteLog(LogLevelEnum.Error, error, exc);
            }
            // Any error text forces a non-success status.
            if ((!string.IsNullOrEmpty(error)) && (status == SuccessEnum.Ok))
            {
                status = SuccessEnum.Warning;
            }

            return status;
        }

        /// <summary>
        /// Read the marker positions for a swath. This is usually done, when reading a swath, but might be used if only a marker file shall be read.
        /// </summary>
        /// <param name="swath">Swath number</param>
        /// <returns>List of markers. If there are no markers, null is being returned</returns>
        public List<MarkerInfo> ReadMarkers(int swath)
        {
            List<MarkerInfo> markerList = null;
            string fileName = ConstructFileName(FileContentTypeEnum.MarkerData, swath, FilePathTypeEnum.ProjectPath, 0);
            if (!string.IsNullOrEmpty(fileName) && File.Exists(fileName))
            {
                int usedMarkerFileVersion = 100;
                char[] delimiterChars = { ' ', '\t' };
                try
                {
                    using (FileStream fileStream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        string fileData = new StreamReader(fileStream).ReadToEnd();
                        // An empty file gives null, while a file with no valid rows gives an empty
                        // list.
                        if (!string.IsNullOrEmpty(fileData))
                        {
                            string[] lines = fileData.Split(new char[] { '\n' });
                            markerList = new List<MarkerInfo>();
                            // usedMarkerFileVersion is fixed at 100, so this branch always runs.
                            if (usedMarkerFileVersion == 100) // Latest version currently
                            {
                                string[] values;
                                MarkerInfo markerInfo;
                                for (int l = 0; l < lines.Length; l++)
                                {
                                    // Rows are split on '\n' only. A trailing '\r' survives the
                                    // split on spaces and tabs, but byte.TryParse accepts it as
                                    // trailing white space, so CRLF files parse too.
                                    values = lines[l].Split(delimiterChars, StringSplitOptions.RemoveEmptyEntries);
                                    // A row holds trace number, marker ID and type, in that order.
                                    // Rows that do not parse are skipped without any message.
                                    if (values.Length == 3 && uint.TryParse(values[0], out uint traceNumber) && byte.TryParse(values[2], out byte type) && ushort.TryParse(values[1], out ushort markerId))
                                    {
                                        markerInfo = new MarkerInfo(traceNumber)
                                        {
                                            Type = type,
                                            MarkerID = markerId
                                        };
                                        markerList.Add(markerInfo);
                                    }
                                }
                            }
                        }
                        fileStream.Close();
                    }
                }
                catch (Exception exc)
                {
                    _logger.WriteLog(LogLevelEnum.Error, string.Format("Could not read marker file {0}:{1}", fileName, exc.Message), exc);
                }
            }

            return markerList;
        }

        #endregion
    }
}
