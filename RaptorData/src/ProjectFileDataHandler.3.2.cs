/*
 * Loads a project from the files in its directory and writes combined output beside it.
 * ReadProjectSettings drives the load: it reads an optional .irp settings file and the map
 * objects, then scans the channel header files for the last swath in the directory listing whose
 * channel files are all present and non-empty. It builds channel data for that swath and hands it
 * to FindOrCreateChannelConfigurationFromCurrentData, which reuses the proposed configuration or
 * registers a new current one. Both steps share CoreService.DefinedChannelConfigurations, and
 * ReadProjectSettings removes the current-type entries before a new one is added.
 * ReadMapObjectDefinitions and ReadTotalStationSetups parse line-based text files into lists,
 * while the two write methods copy or produce files in the combined directory.
 */
using QuadaLor.Core;
using RaptorData.NET;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace RaptorData
{
    public partial class ProjectFileDataHandler : IProjectDataManager
    {
        /// <summary>
        /// Reads current project settings and channel configuration setup
        /// </summary>
        /// <returns>OperationResult with read settings and channel configuration</returns>
        public ResultStatus<List<ChannelHeaderData>> ReadProjectSettings(ProjectInfo project = null, bool assignDefaultValuesPriorToRead = true)
        {
            // Errors are collected through SetError while the method keeps going; later steps test
            // res.IsSuccess, so an earlier failure stops the configuration from being assigned at
            // the end.
            ResultStatus<List<ChannelHeaderData>> res = new ResultStatus<List<ChannelHeaderData>>();

            // Store information to current array configuration
            ProjectInfo p = (project == null) ? this.Project : project;
            IChannelConfigurationForArray cc = null;
            // When defaults are assigned, the configuration they return is the starting candidate.
            // It can be replaced by the settings file, dropped when the own project has no
            // settings file, or compared against the header data later.
            if (assignDefaultValuesPriorToRead)
            {
                cc = p.AssignDefaultPropertyValues();
            }

            p.ProjectStatus.Clear();
            ChannelHeaderData chd = null;
            // A missing directory only records an error and execution continues. Directory.Exists
            // returns false for a null path, so the whole read block is skipped and the final
            // checks see a failed result.
            if (this.Project.ProjectDirectory == null)
            {
                res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, "No project directory is set. Select a project folder and try again!");
            }
            // The directory checked and searched below is the handler's own project directory,
            // also when a different project is passed in; the passed project is used for defaults,
            // header reading and the final assignments.
            if (this.Project != null && Directory.Exists(this.Project.ProjectDirectory))
            {
                try
                {
                    bool channelConfigWasReadFromSettingsFile = false;
                    // Read project settings
                    if (project == null)
                    {
                        // The settings file is looked up only when reading the handler's own
                        // project, and only a single match is accepted; zero or several .irp files
                        // leave cc unchanged without an error.
                        string promPattern = this._project.Name + "*.irp";
                        string[] sarr = Directory.GetFiles(this.Project.ProjectDirectory, promPattern);
                        if (sarr != null && sarr.Length == 1)
                        {
                            ResultStatus resTemp1 = this.ReadProjectSettingsFile(sarr[0], out IChannelConfigurationForArray readConfig);
                            if (resTemp1.IsSuccess)
                            {
                                // The flag later keeps cc from being discarded and suppresses the
                                // warning log for the data validation status.
                                channelConfigWasReadFromSettingsFile = true;
                                cc = readConfig;
                            }
                            else
                            {
                                res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, resTemp1.Error);
                            }
                        }
                    }

                    // Read map objects
                    ResultStatus<MapObjectList> resTemp = this.ReadMapObjects();
                    // A map object read failure is recorded but does not stop the channel headers
                    // from being read.
                    if (resTemp.IsError)
                    {
                        res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, resTemp.Error);
                    }
                    else
                    {
                        this._project.MapObjects = resTemp.ReturnValue;
                    }

                    // Find data for each channel
                    string pattern = this._project.Name + "*." + Constants.HeaderFileExtension;
                    // The header files of every swath match this pattern; the loop below narrows
                    // the list down to one usable swath.
                    string[] fileFarr = Directory.GetFiles(this.Project.ProjectDirectory, pattern);
                    if (fileFarr != null && fileFarr.Length != 0)
                    {
                        res.ReturnValue = new List<ChannelHeaderData>();
                        bool done = false;
                        // Each pass takes the last remaining header file, reads it to learn the
                        // swath's expected channel count, and checks that swath's file set. An
                        // incomplete swath is removed from fileFarr and the new last file is
                        // tried. The loop ends with done set when a complete swath is found, or by
                        // break with fileFarr empty when none is; continue jumps to the while
                        // condition, which is still true.
                        do
                        {
                            string headerFile = fileFarr[fileFarr.Length - 1];
                            chd = ReadHeaderFile(headerFile, false, out string error1, project);
                            if (string.IsNullOrEmpty(error1))
                            {
                                // Headers from every swath tried, complete or not, are appended
                                // here; a successful channel data build below replaces this list.
                                res.ReturnValue.Add(chd);
                            }
                            else
                            {
                                res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, error1);
                            }

                            int swathNumber = GetSwathNumberFromFileName(headerFile);
                            // Selects the swath's files by its three-digit number between
                            // underscores; for swath 7 the pattern is .*_007_.* and matches any
                            // path containing _007_.
                            string regexPattern = string.Format(".*_{0:000}_.*", swathNumber);

                            Regex re = new Regex(regexPattern);
                            // Filter channel related files
                            List<string> chFiles = fileFarr.Where(o => re.IsMatch(o)).ToList();

                            // A file count that differs from the channel count stated in the
                            // header marks the swath as incomplete; its files are dropped so the
                            // next pass starts from another swath.
                            if (chFiles.Count != chd.ChannelCount)
                            {
                                fileFarr = fileFarr.Except(chFiles).ToArray();
                                if (fileFarr.Length != 0) continue;
                                break;
                            }

                            // Filter non-zero length files
                            if (chFiles.Where(o => new FileInfo(o).Length > 0).ToList().Count != chd.ChannelCount)
                            {
                                // Reached when at least one of the swath's header files has zero
                                // length; the swath is dropped the same way as above.
                                fileFarr = fileFarr.Except(chFiles).ToArray(); ;
                                if (fileFarr.Length != 0) continue;
                                break;
                            }
                            // fileFarr still holds the accepted swath's files at its end, which
                            // the code below relies on.
                            done = true;
                        } while (!done);
                    }

                    // An empty fileFarr here means either that no header files existed or that
                    // every swath was dropped as incomplete; both cases go to the else branch
                    // below.
                    if (fileFarr != null && fileFarr.Length != 0 && res.IsSuccess)
                    {
                        // The last entry belongs to the swath accepted by the loop, since every
                        // dropped swath was removed from the array.
                        string val = fileFarr[fileFarr.Length - 1];

                        int swathNumber = -1;

                        // For the own project, a configuration that came only from default values
                        // is discarded, so FindOrCreateChannelConfigurationFromCurrentData builds
                        // one from the header data instead of comparing against defaults.
                        if (project == null && !channelConfigWasReadFromSettingsFile) // If the information was not found from the project settings file as well
                        {
                            cc = null;
                        }

                        // chd is the header of the accepted swath; a content warning on it is
                        // treated as a failure.
                        if (chd != null && chd.DataValidationStatus == SuccessEnum.WarningAroundDataContent)
                        {
                            res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, chd.DataValidationStatusMessage);
                        }

                        if (res.IsSuccess)
                        {
                            // Other non-success statuses are only logged here, and only when the
                            // configuration was not taken from the settings file; the check after
                            // the try block still turns them into an error.
                            if (!channelConfigWasReadFromSettingsFile && chd != null && chd.DataValidationStatus != SuccessEnum.Success)
                            {
                                this._logger.WriteLog(LogLevelEnum.Warning, chd.DataValidationStatusMessage);
                            }

                            // Removes every current-type configuration from the shared list before
                            // FindOrCreateChannelConfigurationFromCurrentData may add a new one,
                            // so entries from earlier reads do not remain.
                            CoreService.DefinedChannelConfigurations.RemoveAll(c => c.ConfigurationType == ConfigurationTypeEnum.Current);

                            // The swath number is parsed from the accepted header file's name.
                            swathNumber = this.GetSwathNumberFromFileName(val);

                            List<ChannelData> channels = null;
                            // Builds channel data for the accepted swath; on success its result
                            // replaces the header list collected in the loop.
                            var hdres = this.CreateChannelDataFromHeaderInformation(swathNumber, out double elapsedTime, project);
                            if (hdres.IsError)
                            {
                                res.SetError(hdres);
                            }
                            else
                            {
                                channels = hdres.ReturnValue.Select(o => o.ChannelData).ToList();
                                res.ReturnValue = hdres.ReturnValue;
                            }

                            if (channels != null)
                            {
                                // Runs only when channel data was built; otherwise cc keeps its
                                // earlier value.
                                cc = this.FindOrCreateChannelConfigurationFromCurrentData(cc, swathNumber, channels);
                            }

                            // Wheel configuration
                            if (p.TriggerSourceType == TriggerSourceEnum.Wheel1)
                            {
                                WheelInfo info = new WheelInfo(Guid.Empty, ConfigurationTypeEnum.Current);
                                info.Name = chd.ChannelData.WheelName;
                                info.Calibration = chd.ChannelData.WheelCalibration;
                                // An existing wheel is matched by name and by the absolute value
                                // of the header's calibration; when none matches, the header's
                                // wheel is registered in the shared list. The project's wheel is
                                // set only if it has none yet, so an already chosen wheel is kept.
                                WheelInfo newWheel = CoreService.DefinedWheels.FirstOrDefault(o => o.Calibration == Math.Abs(info.Calibration) && o.Name == info.Name);
                                if (newWheel != null)
                                {
                                    if (this._project.WheelConfiguration == null)
                                    {
                                        this._project.WheelConfiguration = newWheel;
                                    }
                                }
                                else
                                {
                                    info.ConfigurationType = ConfigurationTypeEnum.Current;
                                    CoreService.DefinedWheels.Add(info);
                                    if (this._project.WheelConfiguration == null)
                                    {
                                        this._project.WheelConfiguration = info;
                                    }
                                }
                            }
                            // The sample count comes from the accepted swath's header and is
                            // stored as ushort.
                            p.Samples = (ushort)chd.ChannelData.Samples;
                        }

                        // A configuration without a width between outer channels is completed from
                        // the swath's channel order file. swathNumber stays -1 when the success
                        // block above was skipped, which also skips this step.
                        if (cc != null && cc.WidthBetweenOuterChannels == 0.0 && swathNumber > 0)
                        {
                            string fileName = this.ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath, 0);
                            if (!string.IsNullOrEmpty(fileName))
                            {
                                string driftFileError;
                                this.ReadChannelOrderFileAndApplyToCurrentChannelConfig(fileName, cc, out driftFileError);
                            }
                            else
                            {
                                this._logger.WriteLog(LogLevelEnum.Error, string.Format("Channel order file for swath {0} has an empty name!", swathNumber));
                            }
                        }
                        else if (cc == null && res.IsSuccess)
                        {
                            // Reached when no configuration was found or built and no earlier
                            // error was recorded.
                            res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, "No channel config could be read from header files!");
                        }
                    }
                    else
                    {
                        // With no usable header files, the directory is checked for files whose
                        // extension is not a project file extension; the first such file records
                        // an error naming that extension.
                        foreach (var item in Directory.EnumerateFileSystemEntries(this.Project.ProjectDirectory))
                        {
                            string ext = Path.GetExtension(item);
                            if (!string.IsNullOrEmpty(ext))
                            {
                                string tmp = string.Concat(ext);
                                // Path.GetExtension keeps the leading dot, so .xyz becomes xyz
                                // before the lookup.
                                string extwithoutdot = tmp.Substring(1, tmp.Length - 1);
                                if (!this.ProjectFileExtensions.Contains(extwithoutdot))
                                {
                                    res.SetError(ErrorCodesCommonEnum.ErrorDialogExceptionMessage,
                                        MessageStringResource.Error_ProjectDirectoryIsNotEmpty_Text + "\nFound files with file extension ." + extwithoutdot);
                                    break;
                                }
                            }
                        }

                        // The no-header-files code is set after the scan in every case, with an
                        // empty message.
                        res.SetError((int)ErrorCodesPDAEnum.NoHeaderFilesFound, string.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from file access or parsing inside the block becomes a read
                    // error carrying its message.
                    res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, "Settings could not be read. Error message:" + ex.Message);
                }
            }
            // These checks run even when the try block was skipped: a non-success validation
            // status on the last read header, or no header at all, makes the read fail.
            if (res.IsSuccess)
            {
                if (chd != null && chd.DataValidationStatus != SuccessEnum.Success)
                {
                    res.SetError(ErrorCodesCommonEnum.ErrorDuringOpeningFileForReading, chd.DataValidationStatusMessage);
                }
                else if (chd == null)
                {
                    res.SetError((int)ErrorCodesPDAEnum.NoHeaderFilesFound, string.Empty);
                }
            }
            // The project's configuration is assigned only on full success; a failed read does not
            // assign it here.
            if (res.IsSuccess) p.ChannelConfiguration = cc;

            return res;
        }

        /// <summary>
        /// Reads map object definition file to list of map object definitions
        /// </summary>
        /// <returns>List of map object definitions</returns>
        public static List<MapObjectDefinition> ReadMapObjectDefinitions(string folder, out string error)
        {
            error = null;
            List<MapObjectDefinition> res = new List<MapObjectDefinition>();
            // A null folder falls back to the default definition folder. A missing folder or file
            // is not an error: the method returns an empty list with error left null.
            if (folder == null)
            {
                folder = Constants.FolderForMapObjectDefinitions;
            }
            string fileName = null;
            try
            {
                MapObjectDefinition currentDefition = null;
                if (Directory.Exists(folder))
                {
                    fileName = Path.Combine(folder, "ObjectFeatureDefinitions.cnf");
                    if (File.Exists(fileName))
                    {
                        // FileShare.ReadWrite lets the file be opened while another process holds
                        // it open for writing.
                        using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            int tmpI = 1;
                            double tmpD;
                            // The row counter is used only in messages; it starts at 2, so the
                            // first line read in the loop below is reported as row 2.
                            int row = 2;
                            MapObjectTypeEnum currentMapObjectType = MapObjectTypeEnum.Polyline;

                            bool done = false;
                            using (StreamReader sr = new StreamReader(stream))
                            {
                                string tmpStr = null;
                                // The version value is read first through Utility.ReadValue; an
                                // unparseable version ends the read with an empty list and no
                                // error, and any version other than 1 is rejected below.
                                if (Int32.TryParse(Utility.ReadValue(sr, "VERSION"), out int version))
                                {
                                    if (version == 1)
                                    {
                                        // Nothing left after the version ends the read with no
                                        // definitions.
                                        if (sr.EndOfStream) done = true;
                                        while (!done)
                                        {
                                            currentDefition = null;
                                            string line = sr.ReadLine();
                                            // Fields are tab separated; a line with other than
                                            // seven fields is skipped without an error, though it
                                            // still counts as a row.
                                            string[] what = line.Split('\t');
                                            if (what != null && what.Length == 7)
                                            {
                                                // Walks the seven fields as a small state machine:
                                                // each case handles one column, column becomes -1 to
                                                // reject or end the row, and any error stops both
                                                // this loop and the outer read loop.
                                                for (int column = 0; column != -1 && string.IsNullOrEmpty(error);)
                                                {
                                                    switch (column)
                                                    {
                                                        case (0):
                                                            if (Int32.TryParse(what[column], out tmpI))
                                                            {
                                                                // Type code 1 means polygon; any other parsed
                                                                // integer means polyline.
                                                                currentMapObjectType = tmpI == 1 ? MapObjectTypeEnum.Polygon : MapObjectTypeEnum.Polyline;
                                                            }
                                                            else
                                                            {
                                                                error += string.Format("Could not interpret feature type at row {0}. Read value:{1}\n", row, what[column]);
                                                            }
                                                            break;
                                                        case (1):
                                                            if (!Int32.TryParse(what[column], out tmpI))
                                                            {
                                                                error += string.Format("Could not interpret feature group at row {0}. Read value:{1}\n", row, what[column]);
                                                            }
                                                            // Only group 1 rows are used; other groups leave
                                                            // currentDefition null, so the row is not added. A
                                                            // failed parse leaves tmpI at 0, but the recorded
                                                            // error ends the loop first.
                                                            if (tmpI != 1) column = -1; // Row can not be used
                                                            break;
                                                        case (2):
                                                            if (!string.IsNullOrEmpty(what[column]))
                                                            {
                                                                // A blank name records an error, which stops the
                                                                // loop before the later columns would use
                                                                // currentDefition.
                                                                currentDefition = new MapObjectDefinition(what[column], currentMapObjectType);
                                                            }
                                                            else
                                                            {
                                                                error += string.Format("Feature name is blank at row {0}. Cannot read object\n", row);
                                                            }
                                                            break;
                                                        case (3):
                                                            if (Int32.TryParse(what[column], System.Globalization.NumberStyles.HexNumber, null, out tmpI))
                                                            {
                                                                // The hex value is an RGB colour; OR-ing in
                                                                // 0xff000000 forces full opacity, so FF0000 becomes
                                                                // opaque red.
                                                                currentDefition.ObjectColor = Color.FromArgb(unchecked((int)0xff000000) | tmpI);
                                                            }
                                                            else
                                                            {
                                                                error += string.Format("Could not interpret feature type at row {0}. Read value:{1}\n", row, what[column]);
                                                            }
                                                            break;
                                                        case (4):
                                                            if (Int32.TryParse(what[column], System.Globalization.NumberStyles.HexNumber, null, out tmpI))
                                                            {
                                                                // The hex value holds the symbol's UTF-8 bytes
                                                                // right-aligned in an int. Reversing them on
                                                                // little-endian machines puts them in big-endian
                                                                // order before decoding, and the zero padding is
                                                                // trimmed; for 41 the bytes are 00 00 00 41 and the
                                                                // symbol is A. Only the first decoded character is
                                                                // kept.
                                                                byte[] bytes = BitConverter.GetBytes(tmpI);
                                                                if (BitConverter.IsLittleEndian) Array.Reverse(bytes, 0, bytes.Length);
                                                                tmpStr = Encoding.UTF8.GetString(bytes);
                                                                tmpStr = tmpStr.Trim('\0');
                                                                if (tmpStr.Length > 0) currentDefition.Symbol = tmpStr[0];
                                                            }
                                                            else
                                                            {
                                                                error += string.Format("Could not interpret symbol code at row {0}. Read value:{1}\n", row, what[column]);
                                                            }
                                                            break;
                                                        case (5):
                                                            if (currentDefition.MapObjectType == MapObjectTypeEnum.Polygon)
                                                            {
                                                                if (CoreService.TryConvertToDoubleFromInvariantCulture(what[column], out tmpD))
                                                                {
                                                                    // Polygons take a symbol size from column 5, scaled
                                                                    // by 1/1000, so 2500 becomes 2.5; zero or negative
                                                                    // values keep whatever the definition already holds.
                                                                    // The column is ignored for polylines.
                                                                    if (tmpD > 0.0) currentDefition.SymbolSize = tmpD / 1000.0;
                                                                }
                                                                else
                                                                {
                                                                    error += string.Format("Could not interpret line width at row {0}. Read value:{1}\n", row, what[column]);
                                                                }
                                                            }
                                                            break;
                                                        case (6):
                                                            if (currentDefition.MapObjectType == MapObjectTypeEnum.Polyline)
                                                            {
                                                                if (CoreService.TryConvertToDoubleFromInvariantCulture(what[column], out tmpD))
                                                                {
                                                                    // Polylines take their width from column 6, scaled
                                                                    // the same way; the column is ignored for polygons.
                                                                    if (tmpD > 0.0) currentDefition.Width = tmpD / 1000.0;
                                                                }
                                                                else
                                                                {
                                                                    error += string.Format("Could not interpret line width at row {0}. Read value:{1}\n", row, what[column]);
                                                                }
                                                            }
                                                            break;
                                                        default:
                                                            // Reached after column 6 has been handled and column
                                                            // advanced to 7, which ends the row.
                                                            column = -1;
                                                            break;
                                                    }
                                                    // Columns advance only while no error exists and the
                                                    // row has not been rejected.
                                                    if (string.IsNullOrEmpty(error) && column != -1) column++;
                                                }

                                                // A row is added only when all its columns parsed
                                                // and its group was 1.
                                                if (string.IsNullOrEmpty(error) && currentDefition != null)
                                                {
                                                    res.Add(currentDefition);
                                                }
                                            }
                                            row += 1;
                                            // Reading stops at end of stream or at the first
                                            // error; the error then causes the whole result to be
                                            // discarded below.
                                            if (sr.EndOfStream || !string.IsNullOrEmpty(error)) done = true;
                                        }
                                    }
                                    else
                                    {
                                        error = string.Format("Version {0} of the map object definition file isn't supported! Obtain a new version and try again!", version);
                                    }
                                }
                            }
                        }
                    }
                }
                if (!string.IsNullOrEmpty(error))
                {
                    // Prefixes any parse error with the file name.
                    error = string.Format("Error during opening of map object definition file {0}: {1}", fileName, error);
                }
            }
            catch (Exception ex)
            {
                error = string.Format("Could not open map object definition file {0} for reading.Error:{1}", fileName, ex.Message);
                // Exceptions are logged as well as returned, unlike parse errors.
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            // Any error returns a new empty list, so definitions parsed before the failing row are
            // dropped.
            if (!string.IsNullOrEmpty(error))
            {
                return new List<MapObjectDefinition>();
            }
            return res;
        }

        /// <summary>
        /// Reads total station setups from files
        /// </summary>
        /// <param name="error">Error message if the operation has failed</param>
        /// <returns>List of total station reference point setups</returns>
        public TotalStationSetupList ReadTotalStationSetups(out string error)
        {
            TotalStationSetupList res = new TotalStationSetupList();
            error = null;
            // Matches reference files named Ref_G*.pos in the project directory; each file becomes
            // one setup.
            string pattern = string.Format("Ref_G*.{0}", "pos");
            // This call sits outside the try block, so a missing or invalid project directory
            // surfaces as an exception to the caller.
            string[] refFiles = Directory.GetFiles(_project.ProjectDirectory, pattern);
            if (refFiles != null && refFiles.Length != 0)
            {
                // One reader is reused across files; the previous one is closed before the next
                // file opens, and the finally block closes the last.
                StreamReader sr = null;
                int fileI = 0;
                try
                {
                    TotalStationSetup tss = null;
                    for (fileI = 0; fileI < refFiles.Length; fileI++)
                    {
                        if (sr != null) sr.Close();
                        sr = new StreamReader(refFiles[fileI]);
                        int step = 0;
                        // The file version is reset for each file and stays 0 when no VERSION
                        // value is present.
                        int intTemp = 0;
                        // Steps 0 to 3 read version, units, date and points in that order. The
                        // loop stops at the first error, and since error is never cleared, files
                        // after a failing one are neither parsed nor added.
                        while (step >= 0 && string.IsNullOrEmpty(error))
                        {
                            switch (step)
                            {
                                case (0):
                                    // A null result means there is no VERSION entry; the reader's
                                    // buffer is discarded and the stream rewound so the UNITS
                                    // lookup starts at the top of the file. Without
                                    // DiscardBufferedData the reader would go on from its buffered
                                    // data.
                                    string tmp = Utility.ReadValue(sr, "VERSION");
                                    if (tmp != null)
                                    {
                                        Int32.TryParse(tmp, out intTemp);
                                    }
                                    else
                                    {
                                        sr.DiscardBufferedData();
                                        sr.BaseStream.Seek(0, SeekOrigin.Begin);
                                    }
                                    break;
                                case (1):
                                    // UNITS must be present but its value is not used; unit
                                    // conversion below follows the project's total station unit
                                    // system.
                                    tmp = Utility.ReadValue(sr, "UNITS");
                                    if (string.IsNullOrEmpty(tmp))
                                    {
                                        error = "No UNITS property in file exist.";
                                        break;
                                    }
                                    // The setup object exists only once UNITS has been found, so
                                    // every later step can rely on it.
                                    tss = new TotalStationSetup();
                                    break;
                                case (2):
                                    // Version 1 and later files carry a creation date line in
                                    // yyyy-MM-dd HH:mm; an empty line is an error, while an
                                    // unparseable date leaves TimeCreated unchanged. Older files
                                    // use the file's last write time instead.
                                    if (intTemp >= 1)
                                    {
                                        tmp = sr.ReadLine();
                                        if (string.IsNullOrEmpty(tmp))
                                        {
                                            error = "No DATE property in file exist.";
                                            break;
                                        }
                                        if (DateTime.TryParseExact(tmp, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
                                        {
                                            tss.TimeCreated = parsed;
                                        }
                                    }
                                    else
                                    {
                                        FileInfo fi = new FileInfo(refFiles[fileI]);
                                        tss.TimeCreated = fi.LastWriteTime;
                                    }
                                    break;
                                case (3):
                                    break;
                                default:
                                    step = -1;
                                    break;
                            }
                            // Step 3 reads the rest of the file as point lines until end of
                            // stream, then sets step to -1 to end the outer loop.
                            while (step == 3)
                            {
                                if (sr.EndOfStream)
                                {
                                    step = -1;
                                    break;
                                }
                                string line = sr.ReadLine();
                                if (line == null)
                                {
                                    step = -1;
                                    break;
                                }
                                string[] spr = line.Split(' ');
                                // Point lines hold ID, X, Y and Z separated by single spaces;
                                // lines with another token count, such as those with doubled
                                // spaces, are skipped silently.
                                if (spr != null && spr.Length == 4)
                                {
                                    TotalStationReferencePoint newRef = new TotalStationReferencePoint();
                                    if (!Int32.TryParse(spr[0], out int id))
                                    {
                                        error += string.Format("Could not read ID value. Read value:{0}\n", spr[0]);
                                    }
                                    else
                                    {
                                        newRef.ID = id;
                                    }
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(spr[1], out double d))
                                    {
                                        error += string.Format("Could not read X coordinate value. Read value:{0}\n", spr[1]);
                                    }
                                    else
                                    {
                                        newRef.X = d;
                                    }
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(spr[2], out d))
                                    {
                                        error += string.Format("Could not read Y coordinate value. Read value:{0}\n", spr[2]);
                                    }
                                    else
                                    {
                                        newRef.Y = d;
                                    }
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(spr[3], out d))
                                    {
                                        error += string.Format("Could not read Z coordinate value. Read value:{0}\n", spr[3]);
                                    }
                                    else
                                    {
                                        newRef.Z = d;
                                    }
                                    // A point is added only while no error has been recorded for
                                    // this file, but parsing continues to the end of the file, so
                                    // error can collect several messages.
                                    if (string.IsNullOrEmpty(error))
                                    {
                                        tss.Add(newRef);
                                    }
                                    // Only version 0 files get X and Y exchanged and, with an
                                    // imperial project unit system, all three coordinates
                                    // converted to metres; newer files keep their coordinates as
                                    // read.
                                    if (intTemp == 0) // In old versions of tse files, coordinates were labeled incorrectly! Fix this if file is old enough
                                    {
                                        double apu;
                                        apu = newRef.Y;
                                        newRef.Y = newRef.X;
                                        newRef.X = apu;

                                        // Convert to meter if needed
                                        if (_project.UnitSystemForTotalStation == UnitSystemEnum.Imperial)
                                        {
                                            newRef.X = CoreService.ConvertToMeterFromMeterOrFeet(_project.UnitSystemForTotalStation, newRef.X);
                                            newRef.Y = CoreService.ConvertToMeterFromMeterOrFeet(_project.UnitSystemForTotalStation, newRef.Y);
                                            newRef.Z = CoreService.ConvertToMeterFromMeterOrFeet(_project.UnitSystemForTotalStation, newRef.Z);

                                        }
                                    }
                                }
                            }
                            // Advances to the next step unless step 3 or the default case has
                            // ended the loop.
                            if (step >= 0) step++;
                        }
                        // A file's setup is added only when no error occurred.
                        if (string.IsNullOrEmpty(error))
                        {
                            res.Add(tss);
                        }
                    }
                }
                catch (Exception ex)
                {
                    error += ex.Message;
                    // The message names the file that was being read when the exception occurred.
                    error = string.Format("In file {0}. Error:{1}", refFiles[fileI], error);
                }
                finally
                {
                    if (sr != null)
                        sr.Close();
                }
            }

            // Setups from files read before an error are still returned alongside the error.
            return res;
        }

        /// <summary>
        /// Gets or creates channel config from array channel information
        /// </summary>
        /// <returns>Channel config for array or null</returns>
        private IChannelConfigurationForArray FindOrCreateChannelConfigurationFromCurrentData(IChannelConfigurationForArray proposedConfig, int swathNumber, List<ChannelData> channels)
        {
            // Reuses proposedConfig when its active channels match the channel data, otherwise
            // builds and registers a new current-type configuration.
            IChannelConfigurationForArray result = null;

            // Do we have suitable current configuration already defined
            if (proposedConfig != null && proposedConfig.ActiveChannelCount == channels.Count)
            {
                bool configurationsAreEqual = true;
                // Compare positions
                int channelIndex;
                // channelIndex walks all configured channels and dataI the data channels; inactive
                // configured channels are skipped so the nth active channel is compared with the
                // nth data channel. With configured channels active, inactive, active, data
                // channel 1 is compared with configured channel 2.
                int dataI = channelIndex = 0;
                while (dataI < channels.Count)
                {
                    while (channelIndex < proposedConfig.Count && !proposedConfig[channelIndex].Active) channelIndex++;
                    // Running out of configured channels ends the comparison with the
                    // configurations still counted as equal.
                    if (channelIndex >= proposedConfig.Count)
                    {
                        break;
                    }
                    // Offsets are compared for exact equality, so any difference in the stored
                    // doubles rejects the configuration.
                    if (proposedConfig[channelIndex].XposRelative != channels[dataI].XOffset ||
                        proposedConfig[channelIndex].YposRelative != channels[dataI].YOffset)
                    {
                        configurationsAreEqual = false;
                        break;
                    }
                    channelIndex++;
                    dataI++;
                }
                // Compare other parameters
                if (configurationsAreEqual &&
                    proposedConfig.ReceiverId != 0 &&
                    proposedConfig.ReceiverId != UInt32.MaxValue &&
                    !proposedConfig.AreRunsAndAdcFreqCorrect((uint)channels[0].Runs, channels[0].AdcFrequency)) configurationsAreEqual = false;

                // Runs and ADC frequency are checked only when the configuration has a receiver ID
                // other than 0 and UInt32.MaxValue; the first data channel's values stand for all
                // channels.
                if (configurationsAreEqual)
                {
                    result = proposedConfig;
                }
            }

            // If not then define a new one
            if (channels != null && (result == null || result.ActiveChannelCount != channels.Count))
            {
                // The new configuration is named from the channel count, so 16 channels give "16
                // ch.T", takes runs and ADC frequency from the first channel, and is added to
                // CoreService.DefinedChannelConfigurations once built. A reused proposedConfig is
                // not added again.
                result = new ChannelConfigurationForArray(Guid.Empty, ConfigurationTypeEnum.Current)
                {
                    Name = string.Format("{0} ch.T", channels.Count),
                    Runs = channels[0].Runs,
                    AdcFrequency = channels[0].AdcFrequency
                };

                // Offsets are assigned by data index, so each channel of the new configuration
                // starts from the header data.
                for (int i = 0; i < channels.Count; i++)
                {
                    result.AssignOffsetToChannel(i, channels[i].XOffset, channels[i].YOffset);
                }

                // Calculate number of receivers
                List<string> receiverIDList = channels.Where(o => !string.IsNullOrEmpty(o.ChannelName) && o.ChannelName.IndexOf('-') > 0).Select(o =>
                                               { var s = o.ChannelName; var i = o.ChannelName.IndexOf('-'); return s.Substring(i, (s.Length - i)); }).Distinct().ToList();
                // Receivers are counted as distinct name suffixes from the first '-' onwards, dash
                // included; names without a dash or starting with one are ignored. For A-1, B-1
                // and C-2 the suffixes are -1 and -2, giving 2.
                result.ReceiverCount = receiverIDList.Count;

                // Add channel positions from file if the file exist
                string temp = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath, 0);
                // Inactive channel positions come from the swath's channel order file when it can
                // be read; a null result from ReadChannelOrderFile leaves only the active
                // channels.
                if (!string.IsNullOrEmpty(temp))
                {
                    ChannelConfigurationForArray defCC = ReadChannelOrderFile(temp, out string error);
                    if (defCC != null)
                    {
                        // Inserting in ascending index order places each inactive channel at the
                        // index it had in the file, shifting the channels after it.
                        for (int index = 0; index < defCC.Count; index++)
                        {
                            var item = defCC[index];
                            if (!item.Active)
                            {
                                result.InsertChannel(index, item.XposRelative, item.YposRelative, false);
                            }
                        }
                    }
                }
                else
                {
                    // An empty file name is only logged; the configuration is still registered
                    // without inactive channels.
                    _logger.WriteLog(LogLevelEnum.Error, string.Format("Channel order file for swath {0} has an empty name!", swathNumber));
                }

                // Now the configuration has been defined fully
                CoreService.DefinedChannelConfigurations.Add(result);
            }
            return result;
        }

        /// <summary>
        /// Writes combined data to combined directory in project folder
        /// </summary>
        /// <param name="combinedDataType">Type of the combined data which is going to be written</param>
        /// <param name="channels">Combined data which is used to write data</param>
        /// <param name="swath">Aray swath number</param>
        /// <param name="combinedDataInfo">Extra information which is needed to write combined data</param>
        /// <param name="error">Error message if the operation has failed</param>
        /// <returns>True if data could be written, otherwise false</returns>
        public bool WriteCombinedData(CombinedDataTypeEnum combinedDataType, List<ChannelData> channels,
                                      int swath, object combinedDataInfo, double distanceBetweenEachTrace,
                                      double positionPoleHeight, out string error)
        {
            error = null;

            // Dispatches on the data type; a type with no case leaves error null and reports
            // success.
            switch (combinedDataType)
            {
                case CombinedDataTypeEnum.Header:
                    // Header and trace data require combinedDataInfo to be a
                    // CombinedTraceDataInformation, since the direct cast throws for any other
                    // type. distanceBetweenEachTrace and positionPoleHeight are used only for the
                    // header.
                    CombinedTraceDataInformation comDataInfo = (CombinedTraceDataInformation)combinedDataInfo;
                    WriteCombinedHeaderFile(channels, swath, comDataInfo, distanceBetweenEachTrace, positionPoleHeight, out error);
                    break;
                case CombinedDataTypeEnum.TraceData:
                    comDataInfo = (CombinedTraceDataInformation)combinedDataInfo;
                    WriteCombinedTraceData(channels, swath, comDataInfo, out error);
                    break;
                case CombinedDataTypeEnum.TraceAndTimeData:
                    try
                    {
                        // The constructed name serves both as search pattern and as file name; the
                        // copy happens only when exactly one project file matches, and otherwise
                        // nothing is copied and no error is set.
                        string pattern = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath, FilePathTypeEnum.None, 0);
                        string[] files = Directory.GetFiles(_project.ProjectDirectory, pattern);
                        if (files != null && files.Length == 1)
                        {
                            string source = Path.Combine(_project.ProjectDirectory, pattern);
                            string dest = Path.Combine(this.CombinedDirectory, pattern);
                            // File.Copy without the overwrite flag throws when the destination
                            // exists, so an older combined copy is deleted first.
                            if (File.Exists(dest))
                            {
                                File.Delete(dest);
                            }
                            File.Copy(source, dest);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Exceptions from the copy are turned into the returned error and logged.
                        error = string.Format("Swath {0}: The trace and time information file (*.{1}) could not be copied to the combined directory. Error:{2}", swath,
                                               "time", ex.Message);
                        _logger.WriteLog(LogLevelEnum.Error, error, ex);
                    }
                    break;
                case CombinedDataTypeEnum.ReferencePointsPositionInfo:
                    CopyTotalStationReferenceFilesToCombinedDirectory(out error);
                    break;
            }
            // Success means no case produced an error message.
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes combined position data to .pos file
        /// </summary>
        /// <param name="swath">Swath number of the data</param>
        /// <param name="totalStationPositionIndex">Index of the total station position</param>
        /// <param name="coordinateList">List of the coordinates which correlates to current swath and position</param>
        /// <param name="utmZone">UTM zone if any</param>
        /// <param name="error">Error message if the operation has failed</param>
        /// <returns>True if data could be written, otherwise false</returns>
        public bool WriteCombinedPositionData(int swath, int totalStationPositionIndex, CoordinateTraceInfoListAndProperties coordinateList, string utmZone, out string error)
        {
            error = null;
            // An empty coordinate list writes nothing and reports success.
            if (coordinateList != null && coordinateList.CoordinateTraceList.Count < 1)
            {
                return true;
            }
            // Trace numbers are written relative to the first entry, so traces 120, 121 and 125
            // become 1, 2 and 6.
            uint firstTrace = coordinateList.CoordinateTraceList[0].TraceNumber;

            // Position files in the combined directory are numbered from 1, so index 0 gets file
            // number 1.
            string fileName = ConstructFileName(FileContentTypeEnum.CombinedPosition, swath, FilePathTypeEnum.CombinedDirectory, totalStationPositionIndex + 1);

            _logger.WriteLog(LogLevelEnum.Info, string.Format("Writing combined position file {0}", fileName));

            StreamWriter sw = null;
            try
            {
                // A StreamWriter opened on a path replaces any existing file of that name.
                sw = new StreamWriter(fileName);
                // The file starts with a UNITS:m line followed by one "trace X Y Z" line per
                // coordinate, each value with six decimals in invariant culture.
                sw.WriteLine(string.Format("UNITS:{0}", "m"));
                foreach (var item in coordinateList.CoordinateTraceList)
                {
                    sw.WriteLine(string.Format("{1}{0}{2}{0}{3}{0}{4}", ' ', item.TraceNumber - firstTrace + 1, item.LongitudeOrX.ConvertToInvariantCultureFormat("F6"), item.LatitudeOrY.ConvertToInvariantCultureFormat("F6"), item.AltitudeOrZ.ConvertToInvariantCultureFormat("F6")));
                }
                // Close the file so we can write UTM zone into the same file
                sw.Close();

                // The UTM zone goes to its own file, named with swath 0 and index 0, holding a
                // VERSION:1 line and the zone; an empty zone writes no zone file.
                if (!string.IsNullOrEmpty(utmZone))
                {
                    fileName = ConstructFileName(FileContentTypeEnum.UtmZone, 0, FilePathTypeEnum.CombinedDirectory, 0);
                    sw = new StreamWriter(fileName);
                    sw.WriteLine(string.Format("VERSION:1"));
                    sw.WriteLine(string.Format("UTMZONE:{0}", utmZone));
                    sw.Close();
                }
            }
            catch (Exception ex)
            {
                error = string.Format("Could not write combined position data. Error:{0}", ex.Message);
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                // Closes a writer left open by an exception; a writer already closed above is
                // skipped by the BaseStream checks.
                if (sw != null && sw.BaseStream != null && sw.BaseStream.CanWrite)
                    sw.Close();
            }
            // Success means no exception occurred while writing either file.
            return string.IsNullOrEmpty(error);
        }
    }
}
