/*
 * Reads a project folder's settings, map object definitions and total station setups, rebuilds
 * channel and wheel configurations from header files, and writes combined header, trace, time,
 * reference and position files. ReadProjectSettings is the main read path: it reads the *.irp
 * settings file, the map objects and the newest complete set of header files. It then calls
 * FindOrCreateChannelConfigurationFromCurrentData, which reuses the settings file's channel
 * configuration or builds a reconstructed one. Reconstructed channel configurations and wheels go
 * into CoreService's shared lists, and stale reconstructed channel configurations are removed
 * before a new one may be added. The write methods put their output in the combined directory and
 * report failures through an out error string and a bool result.
 */
using QuadaLor.Core;
using QuadaLor.Core.NET;
using RaptorData.NET;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using static System.Math;
using System.Text;
using System.Text.RegularExpressions;

namespace RaptorData
{
    /// <summary>
    /// This class is used for reading and saving settings files in a project folder.
    /// </summary>
    public partial class ProjectFileDataHandler: IProjectDataManager
    {
        #region methods

        /// <summary>
        /// Opens the current project folder (Project.ProjectDirectory) and reads the project settings file (*.irp),
        /// the map objects and the header files.
        /// It then assigns values to the properties of the Project and creates an array channel configuration.
        /// </summary>
        /// <param name="project">A project whose settings are to be assigned. The project's project directory must contain
        /// project files. A project cannot be null. If null, then the current project (Project select from open project) is assigned. </param>
        /// <param name="assignDefaultValuesPriorToRead">If true, all ProjectInfo properties are assigned a default property value. If false, the properties are not changed
        /// prior to the read. </param>
        public ResultStatus<List<ChannelHeaderData>> ReadProjectSettings(ProjectInfo project = null, bool assignDefaultValuesPriorToRead = true)
        {
            // Collects every error of the read and, on success, the header data of the chosen
            // swath; later SetError calls can replace an earlier error or success.
            ResultStatus<List<ChannelHeaderData>> success = new ResultStatus<List<ChannelHeaderData>>();
            // A passed project is filled in, otherwise the handler's current project; the file
            // searches below still use _project.Name and Project.ProjectDirectory, not
            // workProject.
            ProjectInfo workProject = project ?? Project;
            IChannelConfigurationForArray channelConfigurationFromIrpFile = null;
            if (assignDefaultValuesPriorToRead)
            {
                // The configuration returned for the defaults is the starting channel
                // configuration; it may be replaced by the settings file's configuration or by a
                // reconstructed one further down.
                channelConfigurationFromIrpFile = workProject.AssignDefaultPropertyValues();
            }

            // Only the status of the current measurement is reset, so older status entries survive
            // a re-read.
            workProject.ProjectStatus.Clear(ClearEnum.OnlyCurrentMeasureStatus);
            ChannelHeaderData headerInfo = null;
            // This records the error but does not return; Directory.Exists returns false for a
            // null path, so the main block below is skipped and the final checks still run.
            if (Project.ProjectDirectory == null)
            {
                success.SetError(ErrorCodesCommonEnum.GenericError, "No project directory is set. Select a project folder and try again!");
            }
            if (Project != null && Directory.Exists(Project.ProjectDirectory))
            {   
                // first read the project settings file (*.irp)
                try
                {
                    bool irpFileRead = false;
                    // The settings file is only looked for when no project was passed, i.e. when
                    // the handler's own project is being read.
                    if(project == null)
                    {
                        string searchFilter = _project.Name + "*.irp";
                        string[] fileList = Directory.GetFiles(Project.ProjectDirectory, searchFilter);
                        // Exactly one matching *.irp file is required; with none or several,
                        // nothing is read, no error is set and irpFileRead stays false, which
                        // later discards the default configuration.
                        if (fileList != null && fileList.Length == 1)
                        {
                            ResultStatus otherStatus;
                            IChannelConfigurationForArray configFromFile;
                            // On success the configuration from the file replaces the default one;
                            // a failed read becomes an error of the whole call but the map objects
                            // and headers are still read.
                            if ((otherStatus = ReadProjectSettingsFile(fileList[0], out configFromFile)).IsSuccess)
                            {   
                                irpFileRead = true;
                                channelConfigurationFromIrpFile = configFromFile;
                            }
                            else
                            {
                                // The settings file error is copied with the generic error code.
                                success.SetError(ErrorCodesCommonEnum.GenericError, otherStatus.Error);
                            }
                        }
                    }

                    // now read the map objects
                    ResultStatus<MapObjectList> mapObjectStatus = ReadMapObjects();
                    // A map object error does not stop the header search, but it makes
                    // success.IsSuccess false, so no channel configuration is built below.
                    if (mapObjectStatus.IsError)
                    {
                        success.SetError(ErrorCodesCommonEnum.GenericError, mapObjectStatus.Error);
                    }
                    else
                    {
                        // success, assign the read values
                        _project.MapObjects = mapObjectStatus.ReturnValue;
                    }
                 
                    // Header files are matched by project name prefix and the header extension;
                    // the swath number is taken from each file name by GetSwathNumberFromFileName.
                    string searchFilterHeader = _project.Name + "*." + Constants.HeaderFileExtension;
                    string[] fileListHeader = Directory.GetFiles(Project.ProjectDirectory, searchFilterHeader);
                    if (fileListHeader != null && fileListHeader.Length > 0)
                    {
                        // The list is created before the loop; every header that is read without
                        // an error is added, including headers of swaths that are later rejected.
                        success.ReturnValue = new List<ChannelHeaderData>();
                        bool validCount = false;
                        // Walks back from the last header file until one swath has a complete,
                        // non-empty file set: each rejected swath removes all of its files and the
                        // loop retries on the new last file. With files P_001_a, P_001_b and
                        // P_002_a and a two-channel swath 2 header, only one file matches swath 2,
                        // so swath 2 is dropped and swath 1 is checked next.
                        do
                        {
                            // read the last header. makes it possible to read a x0y *.yy3, and a x1y *.xxx even
                            // if the x0y header was not updated (e.g.a channel was disabled in a x1y, all values are not 
                            // updated propperly in the x0y header file)
                            int swathNumberX1 = fileListHeader.Length - 1;
                            // The last element of the array GetFiles returned is taken as the
                            // newest swath.
                            string headerFile = fileListHeader[swathNumberX1];
                            string errorString;
                            // The passed project, possibly null, is handed to ReadHeaderFile; a
                            // read error is recorded but the channel count of the returned header
                            // is still used for the checks below.
                            headerInfo = ReadHeaderFile(headerFile, false, out errorString, project);
                            if (string.IsNullOrEmpty(errorString))
                            {
                                success.ReturnValue.Add(headerInfo);
                            }
                            else
                            {
                                success.SetError(ErrorCodesCommonEnum.GenericError, errorString);
                            }

                            // now verify that all channels are available
                            int swathNumber = GetSwathNumberFromFileName(headerFile);
                            // The pattern needs the swath number as three digits between
                            // underscores; swath 7 gives ".*_007_.*", which matches any path
                            // containing "_007_".
                            string regexSearch = string.Format(".*_{0:000}_.*", swathNumber);
                            Regex re = new Regex(regexSearch);
                            List<string> fileForSwath = fileListHeader.Where(o => re.IsMatch(o)).ToList();
                            // One file per channel is expected; a different count marks the swath
                            // as incomplete.
                            if (fileForSwath.Count != headerInfo.ChannelCount)
                            {
                                // Removing all files of the swath ensures the next iteration's
                                // last file belongs to another swath, so the loop always ends.
                                fileListHeader = fileListHeader.Except(fileForSwath).ToArray();
                                if (fileListHeader.Length != 0)
                                {
                                    // In a do-while, continue evaluates the loop condition;
                                    // validCount is still false, so the next swath is checked.
                                    continue;
                                }
                                else
                                {
                                    // No header files remain; the emptied array sends the code
                                    // past the next block into the no-header branch.
                                    break;
                                }
                            }

                            // now check that the files have data. Empty files may exist since the software allows
                            // recording on.irp files and that it deletes the cached files if no data were acquired.
                            // if some files were deleted, go back to the previous set of files
                            if(fileForSwath.Where(o => new FileInfo(o).Length > 0).ToList().Count != headerInfo.ChannelCount)
                            {
                                // Same rejection as for a wrong file count, here because at least
                                // one channel file of the swath has zero length.
                                fileListHeader = fileListHeader.Except(fileForSwath).ToArray();
                                if (fileListHeader.Length != 0)
                                {
                                    continue;
                                }
                                else
                                {
                                    break;
                                }
                            }

                            // The current last element of fileListHeader now belongs to a complete
                            // swath with data and is used below.
                            validCount = true;
                        } while (!validCount);
                    }
                    
                    // Needs at least one header left after the loop and no earlier error,
                    // including one from the settings file or the map objects.
                    if (fileListHeader != null && fileListHeader.Length > 0 && success.IsSuccess)
                    {
                        // This is the same file the loop accepted, since the loop always ends on
                        // the last element.
                        string headerFile = fileListHeader[fileListHeader.Length - 1];
                        // Stays -1 when an earlier error skips the block below, which also blocks
                        // the channel order read that requires a positive swath.
                        int swathNumber = -1; // indicates no swath
                        if (project == null && !irpFileRead)
                        {
                            // Dropping the default configuration makes
                            // FindOrCreateChannelConfigurationFromCurrentData build a
                            // reconstructed configuration from the header channels.
                            channelConfigurationFromIrpFile = null; // irp file file was not read. We need to construct a channel configuration
                                                                    // from the read channels
                        }

                        // Only the Error validation state fails here; other non-Ok states pass
                        // this check and are handled below.
                        if (headerInfo != null && headerInfo.DataValidationStatus == SuccessEnum.Error)
                        {
                            success.SetError(ErrorCodesCommonEnum.GenericError, headerInfo.DataValidationStatusMessage);
                        }
                        if (success.IsSuccess)
                        {
                            // When the settings file was not read, a non-Ok validation state is
                            // logged as a warning; the final checks at the end still turn that
                            // state into an error.
                            if (!irpFileRead && headerInfo != null && headerInfo.DataValidationStatus != SuccessEnum.Ok)
                            {
                                _logger.WriteLog(LogLevelEnum.Warning, headerInfo.DataValidationStatusMessage);
                            }

                            // Removing the old reconstructed configurations first keeps repeated
                            // reads from piling them up, since the method called below may add a
                            // new one.
                            CoreService.DefinedChannelConfigurations.RemoveAll(c => c.ConfigurationType == ConfigurationTypeEnum.Reconstructed);
                            swathNumber = GetSwathNumberFromFileName(headerFile);
                            List<ChannelData> currentChannels = null;
                            OperationResult<List<ChannelHeaderData>> result;
                            double firstMapObjectTime;
                            // Builds the channel data of all channels of the chosen swath from
                            // their header files; firstMapObjectTime is not used further here.
                            result = CreateChannelDataFromHeaderInformation(swathNumber, out firstMapObjectTime, project);
                            if (result.IsError)
                            {
                                success.SetError(result);
                            }
                            else
                            {
                                // The header data returned by this call replaces the list
                                // collected during the swath search.
                                currentChannels = result.ReturnValue.Select(o => o.ChannelData).ToList();
                                success.ReturnValue = result.ReturnValue;
                            }

                            // create channel configuration when it was not possible to read the irp
                            if (currentChannels != null)
                            {
                                // Receives the settings file configuration, the default one or
                                // null, and returns either that configuration when it matches the
                                // channels or a new reconstructed one.
                                channelConfigurationFromIrpFile = FindOrCreateChannelConfigurationFromCurrentData(channelConfigurationFromIrpFile, swathNumber, currentChannels);
                            }

                            // Wheel triggering needs a wheel configuration; it is looked up by the
                            // name and calibration stored in the last read header.
                            if(workProject.TriggerSourceType == TriggerSourceEnum.Wheel)
                            {
                                WheelInfo wheelInHeaderFile = new WheelInfo(Guid.Empty, ConfigurationTypeEnum.Reconstructed) {
                                    Name = headerInfo.ChannelData.WheelName,
                                    Calibration = headerInfo.ChannelData.WheelCalibration
                                };

                                // A defined wheel matches when its name is equal and its
                                // calibration equals the absolute header calibration, so a header
                                // value of -0.5 matches a stored 0.5.
                                var wheel = CoreService.DefinedWheels.FirstOrDefault(o => o.Calibration == Abs(wheelInHeaderFile.Calibration) && o.Name == wheelInHeaderFile.Name);
                                if (wheel != null)
                                {
                                    // An already set wheel configuration is kept; the found wheel
                                    // is only assigned when none is set.
                                    if (_project.WheelConfiguration == null)
                                    {
                                        _project.WheelConfiguration = wheel;
                                    }
                                }
                                else
                                {
                                    // no wheel with wheel name defined, create a new wheel config
                                    wheelInHeaderFile.ConfigurationType = ConfigurationTypeEnum.Reconstructed;
                                    // The new wheel is added to the shared list so that later
                                    // reads find it by name and calibration.
                                    CoreService.DefinedWheels.Add(wheelInHeaderFile);
                                    if (_project.WheelConfiguration == null)
                                    {
                                        _project.WheelConfiguration = wheelInHeaderFile;
                                    }
                                }
                            }

                            // The sample count of the last read header becomes the project's
                            // sample count, narrowed to ushort.
                            workProject.Samples = (ushort)headerInfo.ChannelData.Samples;
                            
                        }

                        // now read channel order file for current swath
                        if (channelConfigurationFromIrpFile != null && channelConfigurationFromIrpFile.WidthBetweenOuterChannels == 0 && swathNumber > 0)
                        {
                            // The channel order file applies only when the configuration has no
                            // outer channel width and a real swath was found; it supplies channel
                            // positions for that swath.
                            string channelOrderFile = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath);
                            if (!string.IsNullOrEmpty(channelOrderFile))
                            {
                                string tempError;
                                // A failure here only fills tempError, which is not checked, so it
                                // never fails the read.
                                ReadChannelOrderFileAndApplyToCurrentChannelConfig(channelOrderFile, channelConfigurationFromIrpFile, out tempError);
                            }
                            else
                            {
                                // Without a file name the order is skipped and only logged; the
                                // read still succeeds.
                                _logger.WriteLog(LogLevelEnum.Error, $"Channel order file for swath {swathNumber} has an empty name!");
                            }
                        }
                        else if (channelConfigurationFromIrpFile == null && success.IsSuccess)
                        {
                            // when both channel configuration objects are null --> error by definition
                            success.SetError(ErrorCodesCommonEnum.GenericError, "No channel config could be read from header files!");
                        }
                    }
                    else if (success.IsSuccess) // no header files; an earlier error (e.g. an unreadable settings file) stays
                    {
                        // With no header files, every file system entry of the project folder is
                        // checked: an extension outside ProjectFileExtensions means the folder
                        // holds foreign files. The dot is removed before comparing, so ".txt" is
                        // checked as "txt".
                        foreach (string file in Directory.EnumerateFileSystemEntries(Project.ProjectDirectory))
                        {
                            string extension = Path.GetExtension(file);
                            if (!string.IsNullOrEmpty(extension))
                            {
                                // Only entries with an extension are checked; entries without one
                                // are ignored.
                                string noDotExt = extension.Substring(1);
                                if (!ProjectFileExtensions.Contains(noDotExt))
                                {
                                    success.SetError(ErrorCodesCommonEnum.GenericError, MessageStringResource.Error_ProjectDirectoryIsNotEmpty_Text
                                        + "\nFound files with file extension ." + noDotExt);
                                    // The first foreign extension ends the scan, so the message
                                    // names only that extension.
                                    break;
                                }
                            }
                        }

                        // This runs on every pass through this branch, also after the foreign file
                        // error, and records the NoFilesToRead code with an empty message.
                        success.SetError((int)SettingsReadCodesEnum.NoFilesToRead, string.Empty);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from the directory and file access above becomes a generic
                    // error with its message.
                    success.SetError(ErrorCodesCommonEnum.GenericError, "Settings could not be read. Error message:" + ex.Message);
                }
            }

            if(success.IsSuccess)
            {
                // Any validation state other than Ok, including one only logged as a warning
                // above, fails a read that was otherwise successful.
                if(headerInfo != null && headerInfo.DataValidationStatus != SuccessEnum.Ok)
                {
                    success.SetError(ErrorCodesCommonEnum.GenericError, headerInfo.DataValidationStatusMessage);
                }
                else if(headerInfo == null)
                {
                    // A successful run without a header means nothing was read; the caller gets
                    // the NoFilesToRead code.
                    success.SetError((int)SettingsReadCodesEnum.NoFilesToRead, string.Empty);
                }
            }
                        
            if (success.IsSuccess)
            {
                // The channel configuration is assigned only on full success; on failure the
                // project keeps its earlier configuration, or the default one if defaults were
                // assigned.
                workProject.ChannelConfiguration = channelConfigurationFromIrpFile;
            }
            return success;
        }

        /// <summary>
        /// Reads the ObjectFeatureDefinitions.cnf file in the passed folder.
        /// </summary>
        /// <param name="folder">Folder that contains ObjectFeatureDefinitions.cnf file. If null is passed, then
        /// Constants.FolderForMapObjectDefinitions is assumed</param>
        /// <param name="error">
        /// If not empty, then the returned list is empty and the string is value is the error message
        /// </param>
        public static List<MapObjectDefinition> ReadMapObjectDefinitions(string folder, out string error)
        {
            // Null means no error; an empty or null string on return means the list is valid.
            error = null;
            List<MapObjectDefinition> result = new List<MapObjectDefinition>();
            if(folder == null)
            {
                // A null folder falls back to the shared definitions folder; a missing folder or
                // file returns an empty list without an error.
                folder = Constants.FolderForMapObjectDefinitions;
            }

            string cnfFile = null;
            try
            {
                MapObjectDefinition mapObjectDef = null;
                if (Directory.Exists(folder))
                {
                    cnfFile = Path.Combine(folder, "ObjectFeatureDefinitions.cnf");

                    if (File.Exists(cnfFile))
                    {
                        // FileShare.ReadWrite lets the file be read while another process has it
                        // open for writing.
                        using (FileStream fs = File.Open(cnfFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            StreamReader reader = new StreamReader(fs);
                            // The first line must hold an integer VERSION; a value that is not an
                            // integer returns an empty list without an error.
                            string valueString = Utility.ReadValue(reader, "VERSION");
                            if (int.TryParse(valueString, out int version))
                            {
                                // as of 2020-10-06 only version 1 is defined
                                if (version == 1)
                                {
                                    // Holds the object type decided by the first field so that the
                                    // second field's step can still use it when the name is read.
                                    MapObjectTypeEnum objectType = MapObjectTypeEnum.Line;
                                    int value = 1;
                                    double dValue;
                                    // Data rows start at row 2 because the VERSION line is row 1;
                                    // the number is only used in error messages.
                                    int row = 2;
                                    while (!reader.EndOfStream)
                                    {
                                        mapObjectDef = null;
                                        var data = reader.ReadLine().Split('\t');
                                        // A data row must have exactly seven tab-separated fields:
                                        // type, group, name, color, symbol, symbol size and line
                                        // width; other rows are skipped silently.
                                        if (data != null && data.Length == 7)
                                        {

                                            // Steps through the fields in order; the loop ends at
                                            // the first error or when i is set to -1, either by a
                                            // group other than 1 or after field 6 via the default
                                            // case.
                                            for (int i = 0; (i != -1) && string.IsNullOrEmpty(error);)
                                            {
                                                switch (i)
                                                {
                                                    case 0:
                                                        if (!int.TryParse(data[i], out value))
                                                        {
                                                            error += $"Could not interpret feature type at row {row}. Read value:{data[i]}\n";
                                                        }
                                                        else
                                                        {
                                                            // only area features are supported
                                                            objectType = (value == 1) ? MapObjectTypeEnum.Point : MapObjectTypeEnum.Line;
                                                        }
                                                        break;

                                                    case 1:
                                                        if (!int.TryParse(data[i], out value))
                                                        {
                                                            error += $"Could not interpret feature group at row {row}. Read value:{data[i]}\n";
                                                        }
                                                        // only support for group one feature
                                                        if (value != 1)
                                                        {
                                                            // Rows of other groups are dropped; mapObjectDef is
                                                            // still null, so nothing is added and no error is
                                                            // set.
                                                            i = -1; // group is not 1, no go!
                                                        }
                                                        break;

                                                    case 2:
                                                        if (string.IsNullOrEmpty(data[i]))
                                                        {
                                                            error += $"Feature name is blank at row {row}. Cannot read object\n";
                                                        }
                                                        else
                                                        {
                                                            // The definition is created only here; the later
                                                            // fields set properties on it, so this field must be
                                                            // read before them.
                                                            mapObjectDef = new MapObjectDefinition(data[i], objectType);
                                                        }
                                                        break;

                                                    case 3:
                                                        // The color field is parsed as hexadecimal RGB,
                                                        // without a 0x prefix.
                                                        if (!int.TryParse(data[i], NumberStyles.HexNumber, null, out value))
                                                        {
                                                            error += $"Could not interpret feature type at row {row}. Read value:{data[i]}\n"; ;
                                                        }
                                                        else
                                                        {
                                                            // a color with alpha = 0xFF
                                                            mapObjectDef.ObjectColor = Color.FromArgb(value | unchecked((int)0xff000000));
                                                        }
                                                        break;

                                                    case 4:
                                                        if (!int.TryParse(data[i], NumberStyles.HexNumber, null, out value))
                                                        {
                                                            error += $"Could not interpret symbol code at row {row}. Read value:{data[i]}\n"; ;
                                                        }
                                                        else
                                                        {
                                                           
                                                            // The hexadecimal value is read as up to four
                                                            // character bytes, highest byte first: BitConverter
                                                            // gives the low byte first on little-endian
                                                            // machines, so the array is reversed.
                                                            byte[] bytes = BitConverter.GetBytes(value);
                                                            if(BitConverter.IsLittleEndian)
                                                            {
                                                                // reverse the bytes
                                                                Array.Reverse(bytes, 0, bytes.Length);
                                                            }
                                                            string stringsymbol = Encoding.UTF8.GetString(bytes);
                                                            // Padding zero characters are trimmed, so "41"
                                                            // becomes bytes 00 00 00 41, the text "\0\0\0A" and
                                                            // the symbol 'A'; a value of zero leaves the symbol
                                                            // unset.
                                                            stringsymbol = stringsymbol.Trim((char)0);
                                                            if(stringsymbol.Length > 0)
                                                            {
                                                                mapObjectDef.Symbol = stringsymbol[0];
                                                            }
                                                        }
                                                        break;

                                                    case 5:
                                                        // The symbol size field is only read for points; for
                                                        // lines its content is ignored.
                                                        if (mapObjectDef.MapObjectType == MapObjectTypeEnum.Point)
                                                        {
                                                            if (CoreService.TryConvertToDoubleFromInvariantCulture(data[i], out dValue))
                                                            {
                                                                if (dValue > 0)
                                                                {
                                                                    // The file stores thousandths; 2500 gives a symbol
                                                                    // size of 2.5, and zero or negative values leave the
                                                                    // default.
                                                                    mapObjectDef.SymbolSize = dValue / 1000.0;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                error += $"Could not interpret line width at row {row}. Read value:{data[i]}\n"; ;
                                                            }
                                                        }
                                                        break;

                                                    case 6:
                                                        // The width field is only read for lines and is also
                                                        // divided by 1000; non-positive values keep the
                                                        // default.
                                                        if (mapObjectDef.MapObjectType == MapObjectTypeEnum.Line)
                                                        {
                                                            if (CoreService.TryConvertToDoubleFromInvariantCulture(data[i], out dValue))
                                                            {
                                                                if (dValue > 0)
                                                                {
                                                                    mapObjectDef.Width = dValue / 1000.0;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                error += $"Could not interpret line width at row {row}. Read value:{data[i]}\n"; ;
                                                            }
                                                        }
                                                        break;

                                                    default:
                                                        i = -1;
                                                        break;
                                                }

                                                // The field index only advances while there is no
                                                // error, so an error stops the row at the failing
                                                // field.
                                                if (string.IsNullOrEmpty(error) && i != -1)
                                                {
                                                    i++;
                                                }

                                            }

                                            // A row is only added when every field parsed and a
                                            // definition was created, which excludes rows of other
                                            // groups.
                                            if (string.IsNullOrEmpty(error) && mapObjectDef != null)
                                            {
                                                result.Add(mapObjectDef);
                                            }
                                        }

                                        row++;
                                        // Any error ends the whole file read, not just the row.
                                        if (reader.EndOfStream || !string.IsNullOrEmpty(error))
                                        {
                                            break; // exit while loop
                                        }
                                    }
                                }
                                else
                                {
                                    // Any version other than 1 is rejected with an error, which
                                    // empties the result.
                                    error = $"Version {version} of the map object definition file isn't supported! Obtain a new version and try again!";
                                }
                            }
                        }
                    }
                }

                if(!string.IsNullOrEmpty(error))
                {
                    // The file name is prefixed so the caller can tell which file failed.
                    error = $"Error during opening of map object definition file {cnfFile}: {error}";
                }
            }
            catch (Exception ex)
            {
                // Exceptions during the read, for example a locked or unreadable file, are logged
                // and turned into the error string.
                error = $"Could not open map object definition file {cnfFile} for reading.Error:{ex.Message}";
                Logger.WriteLog( LogLevelEnum.Error, error, ex);
            }

            if (!string.IsNullOrEmpty(error))
            {
                // On any error the partly filled list is discarded and an empty list is returned.
                return new List<MapObjectDefinition>();
            }
            return result;
        }

        /// <summary>
        /// reads the Ref_G*.pos files inside the project folder.
        /// </summary>
        /// <param name="error">
        /// If not empty, then the returned list is empty and the string is value is the error message
        /// </param>
        /// <returns></returns>
        public TotalStationSetupList ReadTotalStationSetups(out string error)
        {
            // One setup is added per successfully read file; with an error, the list still holds
            // the setups of the files before the failing one.
            TotalStationSetupList totalStationSetupList = new TotalStationSetupList();
            error = null;

            string searchFilter = string.Format("Ref_G*.{0}", "pos");
            // Reference files are found by the Ref_G*.pos pattern in the project directory; no
            // files returns an empty list and no error.
            string[] fileList = Directory.GetFiles(_project.ProjectDirectory, searchFilter);
            if (fileList != null && fileList.Length > 0)
            {
                // Setup n is file Ref_Gnn (the number the writer gives it); the folder's order is
                // not the name order everywhere (on Linux Ref_G02 can come first).
                Array.Sort(fileList, StringComparer.Ordinal);
                StreamReader reader = null;
                string row;
                string[] rowData;
                // Kept outside the loop so the catch block can name the file that failed.
                int fileNumber = 0;
                try
                {
                    TotalStationSetup totalStationInfo = null;
                    for(fileNumber = 0; fileNumber < fileList.Length; fileNumber++)
                    {
                         // Closes the previous file's reader before opening the next one; the
                         // finally block closes the last one.
                         reader?.Close();
                         reader = new StreamReader(fileList[fileNumber]);
                         // State machine per file: 0 reads VERSION, 1 UNITS, 2 the creation date,
                         // 3 the reference points, and the default case ends the file.
                         int state = 0;
                        int version = 0;
                        // Once an error is set, this loop stops, and for later files it does not
                        // start, so those files are skipped.
                        while (state >= 0 && string.IsNullOrEmpty(error))
                        {
                            switch (state)
                            {
                                case 0:
                                    string tempString = Utility.ReadValue(reader, "VERSION");
                                    if (tempString != null)
                                    {
                                        // A VERSION value that is not an integer leaves version at
                                        // 0.
                                        int.TryParse(tempString, out version);
                                    }
                                    else
                                    {
                                        // file doesn't have VERSION property, rewind!
                                        reader.DiscardBufferedData();
                                        // Without a VERSION line the file is read from the start
                                        // again, so UNITS is searched from the first line and
                                        // version stays 0.
                                        reader.BaseStream.Seek(0, SeekOrigin.Begin);
                                    }
                                    break;

                                case 1:
                                    // UNITS is required but its value is not used; only its
                                    // presence is checked before the setup is created.
                                    tempString = Utility.ReadValue(reader, "UNITS");
                                    if (string.IsNullOrEmpty(tempString))
                                    {
                                        error = "No UNITS property in file exist."; ;
                                        break;
                                    }

                                    totalStationInfo = new TotalStationSetup();
                                    break;

                                case 2:
                                    if (version >= 1)
                                    {
                                        // From version 1 the line after UNITS must hold the
                                        // creation time in the form "yyyy-MM-dd HH:mm", e.g.
                                        // "2021-03-04 14:05"; a line that does not parse leaves
                                        // TimeCreated unset without an error.
                                        tempString = reader.ReadLine();
                                        if (string.IsNullOrEmpty(tempString))
                                        {
                                            error = "No DATE property in file exist.";
                                            break;
                                        }
                                        if (DateTime.TryParseExact(tempString, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateCreated))
                                        {
                                            totalStationInfo.TimeCreated = dateCreated;
                                        }
                                    }
                                    else
                                    {
                                        // the best we can do...
                                        FileInfo fInfo = new FileInfo(fileList[fileNumber]);
                                        // Version 0 files have no date line, so the file's last
                                        // write time is used.
                                        totalStationInfo.TimeCreated = fInfo.LastWriteTime;
                                    }
                                    break;
                                case 3:
                                    // read reference points
                                    {
                                        // Every remaining line is a point with exactly four
                                        // space-separated fields: ID, X, Y and Z, parsed with the
                                        // invariant culture; lines with another field count are
                                        // skipped.
                                        while (!reader.EndOfStream)
                                        {
                                            row = reader.ReadLine();
                                            rowData = row.Split(' ');
                                            if (rowData != null && rowData.Length == 4)
                                            {
                                                TotalStationReferencePoint referencePoint = new TotalStationReferencePoint();
                                                if (!int.TryParse(rowData[0], out int id))
                                                {
                                                    // Errors are appended, so one row can report several
                                                    // bad fields; any error stops points from being
                                                    // added for the rest of the file.
                                                    error += $"Could not read ID value. Read value:{rowData[0]}\n";
                                                }
                                                else
                                                {
                                                    referencePoint.ID = id;
                                                }
                                                if (!CoreService.TryConvertToDoubleFromInvariantCulture(rowData[1], out double value))
                                                {
                                                    error += $"Could not read X coordinate value. Read value:{rowData[1]}\n";
                                                }
                                                else
                                                {
                                                    referencePoint.X = value;
                                                }
                                                if (!CoreService.TryConvertToDoubleFromInvariantCulture(rowData[2], out value))
                                                {
                                                    error += $"Could not read Y coordinate value. Read value:{rowData[2]}\n";
                                                }
                                                else
                                                {
                                                    referencePoint.Y = value;
                                                }
                                                if (!CoreService.TryConvertToDoubleFromInvariantCulture(rowData[3], out value))
                                                {
                                                    error += $"Could not read Z coordinate value. Read value:{rowData[3]}\n";
                                                }
                                                else
                                                {
                                                    referencePoint.Z = value;
                                                }
                                                if (string.IsNullOrEmpty(error))
                                                {
                                                    // Points are added before the version 0 swap and
                                                    // conversion below, which act on the same
                                                    // referencePoint object.
                                                    totalStationInfo.Add(referencePoint);
                                                }
                                                // For version 0 rows, X and Y are swapped. The unit
                                                // conversion runs only when the total station unit
                                                // system is not Metric.
                                                if (version == 0)
                                                {
                                                    // total station unit file written in ft, flip X- and Y- Values
                                                    (referencePoint.Y, referencePoint.X) = (referencePoint.X, referencePoint.Y);
                                                    // and convert from feet to meters
                                                    if (_project.UnitSystemForTotalStation != UnitSystemEnum.Metric)
                                                    {
                                                        // Each coordinate, including Z, is converted with
                                                        // the project's total station unit system.
                                                        referencePoint.X = CoreService.ConvertToMeterFromMeterOrFeet(_project.UnitSystemForTotalStation, referencePoint.X);
                                                        referencePoint.Y = CoreService.ConvertToMeterFromMeterOrFeet(_project.UnitSystemForTotalStation, referencePoint.Y);
                                                        referencePoint.Z = CoreService.ConvertToMeterFromMeterOrFeet(_project.UnitSystemForTotalStation, referencePoint.Z);
                                                    }
                                                }
                                            }

                                            // Ends the point loop at the end of the file; the step
                                            // after state 3 reaches the default case and ends the
                                            // file.
                                            if (reader.EndOfStream)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    break;
                                default:
                                    state = -1;
                                    break;
                            }

                            if (state >= 0)
                            {
                                // Each handled state moves on to the next; the default case sets
                                // -1 so the while loop ends.
                                state++;
                            }
                        }

                        if (string.IsNullOrEmpty(error))
                        {
                            // A file's setup is added only when the file produced no error.
                            totalStationSetupList.Add(totalStationInfo);
                        }
                    } // for-each file
                }
                catch (Exception ex)
                {
                    error += ex.Message;
                    // The file name of the failing index is prefixed to the accumulated error; the
                    // list keeps the setups read before the exception.
                    error = $"In file {fileList[fileNumber]}. Error:{error}";
                }
                finally
                {
                    if (reader != null)
                    {
                        reader.Close();
                    }
                }
            }

            return totalStationSetupList;
        }

        /// <summary>
        /// Finds or creates a configuration matching the list of channel data
        /// </summary>
        /// <param name="proposedConfig"></param>
        /// <param name="swathNumber"></param>
        /// <param name="channels"></param>
        /// <returns></returns>
        private IChannelConfigurationForArray FindOrCreateChannelConfigurationFromCurrentData(
                    IChannelConfigurationForArray proposedConfig, int swathNumber, List<ChannelData> channels)
        {
            // Stays null when the proposed configuration is missing or does not match, which
            // forces a new configuration below.
            IChannelConfigurationForArray channelConfig = null;
            // A proposed configuration is only considered when its number of active channels
            // equals the number of read channels.
            if(proposedConfig != null && proposedConfig.ActiveChannelCount == channels.Count)
            {
                // confirm that the channels match
                bool match = true;
                int chIndex;
                // Pairs each read channel with the next active entry of the proposed
                // configuration, skipping inactive ones; with entries A active, B inactive and C
                // active, channel 0 is compared with A and channel 1 with C.
                for (int chConfigIndex = chIndex = 0; chConfigIndex < channels.Count; chConfigIndex++, chIndex++)
                {
                    while(chIndex < proposedConfig.Count && !proposedConfig[chIndex].Active)
                    {
                        chIndex++;
                    }

                    if(chIndex >= proposedConfig.Count)
                    {
                        break;
                    }
                    
                    // The offsets must be exactly equal; any difference in X or Y rejects the
                    // proposed configuration.
                    if (proposedConfig[chIndex].XposRelative != channels[chConfigIndex].XOffset ||
                        proposedConfig[chIndex].YposRelative != channels[chConfigIndex].YOffset)
                    {
                        match = false;
                        break;
                    }
                }

                // A receiver id other than 0 or uint.MaxValue also requires the runs and ADC
                // frequency of the first channel to match the configuration.
                if(proposedConfig.ReceiverId != 0 && proposedConfig.ReceiverId != uint.MaxValue &&
                    !proposedConfig.AreRunsAndAdcFreqCorrect((uint)channels[0].Runs, channels[0].AdcFrequency))
                {
                    match = false;
                }

                if (match)
                {
                    // The proposed configuration is returned unchanged and is not added to the
                    // shared list again.
                    channelConfig = proposedConfig; // no further construction of channel configuration is required
                }
            }

            if (channels != null)
            {
                // A new configuration is built when there was no match; channels must then hold at
                // least one entry, since the first channel supplies runs and ADC frequency.
                if (channelConfig == null || channelConfig.ActiveChannelCount != channels.Count)
                {
                    // The reconstructed configuration is named by its channel count, e.g. "8 ch.T"
                    // for eight channels, and has an empty Guid.
                    channelConfig = new ChannelConfigurationForArray(Guid.Empty, ConfigurationTypeEnum.Reconstructed) {
                        Name = $"{channels.Count} ch.T",
                        Runs = channels[0].Runs,
                        AdcFrequency = channels[0].AdcFrequency
                    };

                    for (int chIndex = 0; chIndex < channels.Count; chIndex++)
                    {
                        // Channel offsets are assigned in the order of the read channels, so
                        // channel index i gets channels[i]'s X and Y offsets.
                        channelConfig.AssignOffsetToChannel(chIndex, channels[chIndex].XOffset, channels[chIndex].YOffset);
                    }

                    // Receivers are counted by the distinct name part from the first '-' on; names
                    // "1-A", "2-A" and "1-B" give "-A" and "-B", so two receivers. Names without a
                    // '-' after the first character are not counted.
                    List<string> uniqueReceivers = channels.Where(o => !string.IsNullOrEmpty(o.ChannelName) && o.ChannelName.IndexOf('-') > 0)
                                                                .Select(o => o.ChannelName.Substring(o.ChannelName.IndexOf('-'))).Distinct().ToList();
                    channelConfig.ReceiverCount = uniqueReceivers.Count;
                    
                    // now read channel order file
                    string channelOrderFile = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath);
                    if(!string.IsNullOrEmpty(channelOrderFile))
                    {
                        // The channel order file supplies the inactive channels, which header
                        // files do not contain; a read error is ignored and leaves the
                        // configuration as built from the headers.
                        var orderChannelConfiguration = ReadChannelOrderFile(channelOrderFile, out string otherErrorString);
                        if (orderChannelConfiguration != null)
                        {
                            for (int orderIndex = 0; orderIndex < orderChannelConfiguration.Count; orderIndex++)
                            {
                                var orderChConfig = orderChannelConfiguration[orderIndex];
                                if (!orderChConfig.Active)
                                {
                                    // Each inactive entry is inserted at its index in the order
                                    // file with its offsets and marked inactive, so the active
                                    // channels shift to their places in the full array.
                                    channelConfig.InsertChannel(orderIndex, orderChConfig.XposRelative, orderChConfig.YposRelative, false);
                                }

                            }
                        }
                    }
                    else
                    {
                        // Without an order file name the configuration keeps only the active
                        // channels.
                        _logger.WriteLog(LogLevelEnum.Error, $"Channel order file for swath {swathNumber} has an empty name!");
                    }

                    // add it to the cores channel configurations
                    CoreService.DefinedChannelConfigurations.Add(channelConfig);
                }
            }

            // Returns the matching proposed configuration, a new reconstructed one, or null when
            // channels is null and nothing matched.
            return channelConfig;
        }

        /// <summary>
        /// This method writes combined data (trace and header info) into combined data files. For large files, the method is not
        /// aware of disk space and it will write until the file is fully written.
        /// </summary>
        /// <param name="combinedDataType"></param>
        /// <param name="channels">read channel data</param>
        /// <param name="swath"></param>
        /// <param name="combinedDataInfo">If combinedDataType is header, then this parameter must be a CombinedTraceDataInformation object. 
        /// If combinedDataType is Trace, then this parameter must be a CombinedTraceDataInformation
        /// </param>
        /// <param name="error"></param>
        public bool WriteCombinedData(CombinedDataTypeEnum combinedDataType, List<ChannelData> channels, int swath, object combinedDataInfo, 
                                    double distanceBetweenEachTrace, double positionPoleHeight, out string error)
        {   
            // Null means success; the result is true when the called step leaves the error null or
            // empty.
            error = null;
            CombinedTraceDataInformation info;
            switch (combinedDataType)
            {
                case CombinedDataTypeEnum.Header:
                    // Header and trace data both require a CombinedTraceDataInformation; an object
                    // of another type makes the cast throw.
                    info = (CombinedTraceDataInformation)combinedDataInfo;
                    WriteCombinedHeaderFile(channels, swath, info, distanceBetweenEachTrace, positionPoleHeight, out error);
                    break;

                case CombinedDataTypeEnum.TraceData:
                    info = (CombinedTraceDataInformation)combinedDataInfo;
                    // Distance and pole height are only used for the header; trace data ignores
                    // them.
                    WriteCombinedTraceData(channels, swath, info, out error);
                    break;
                case CombinedDataTypeEnum.TraceAndTimeData:
                    // just copy the file to the combined directory
                    try
                    {
                        // FilePathTypeEnum.None yields a bare file name, which serves both as the
                        // search pattern and as the name in both folders.
                        string searchExpression = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath, FilePathTypeEnum.None);
                        string[] files = Directory.GetFiles(_project.ProjectDirectory, searchExpression);
                        // The file is copied only when exactly one file matches; with none or
                        // several nothing is copied and no error is reported.
                        if (files != null && files.Length == 1)
                        {
                            string source = Path.Combine(_project.ProjectDirectory, searchExpression);
                            string destination = Path.Combine(CombinedDirectory, searchExpression);
                            if(File.Exists(destination))
                            {
                                // File.Copy without overwrite throws when the destination exists,
                                // so an older combined copy is deleted first.
                                File.Delete(destination);
                            }
                            File.Copy(source, destination);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Copy and delete failures are logged and returned with the swath number.
                        error = $"Swath {swath}: The trace and time information file (*.{"time"}) could not be copied to the combined directory. Error:{ex.Message}";
                        _logger.WriteLog(LogLevelEnum.Error, error, ex);
                    }
                    break;
                case CombinedDataTypeEnum.ReferencePointsPositionInfo:
                    // Reference point files are copied by a separate method that sets the error
                    // itself.
                    CopyTotalStationReferenceFilesToCombinedDirectory(out error);
                    break;
            }
            
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes the combine position data to a ascii file. The method does not check for available disk space. The
        /// method will close the combined position file and the combined utm zone if an error occurs.
        /// </summary>
        /// <param name="swath"></param>
        /// <param name="totalStationPositionIndex"></param>
        /// <param name="coordinateList"></param>
        /// <param name="utmZone"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool WriteCombinedPositionData(int swath, int totalStationPositionIndex, CoordinateTraceInfoListAndProperties coordinateList, string utmZone, out string error)
        {
            // Null means success; an empty coordinate list writes no file and returns true.
            error = null;
            if (coordinateList != null && coordinateList.CoordinateTraceList.Count < 1)
            {
                return true;
            }
            // Trace numbers are written relative to the first entry, counted from 1: first trace
            // 1000 gives 1, trace 1001 gives 2.
            uint traceNumberOffset = coordinateList.CoordinateTraceList[0].TraceNumber;
            // The position index is stored 1-based in the file name, so index 0 gives file number
            // 1.
            string combinedFileName = ConstructFileName(FileContentTypeEnum.CombinedPosition, swath, FilePathTypeEnum.CombinedDirectory, totalStationPositionIndex + 1);
            _logger.WriteLog(LogLevelEnum.Info, $"Writing combined position file {combinedFileName}");
            StreamWriter writer = null;
            try
            {
                writer = new StreamWriter(combinedFileName);
                // The header line states metres; the coordinates that follow are written as given,
                // without conversion.
                writer.WriteLine("UNITS:m");

                foreach (var traceCoordinate in coordinateList.CoordinateTraceList)
                {
                    // Each row is "trace X Y Z" separated by spaces, with six decimals in the
                    // invariant culture so the decimal point does not depend on the machine's
                    // locale.
                    writer.WriteLine(
                        $"{traceCoordinate.TraceNumber - traceNumberOffset + 1}{' '}" +
                        $"{Utility.ConvertToInvariantCultureFormat(traceCoordinate.LongitudeOrX, "F6")}{' '}" +
                        $"{Utility.ConvertToInvariantCultureFormat(traceCoordinate.LatitudeOrY, "F6")}{' '}" +
                        $"{Utility.ConvertToInvariantCultureFormat(traceCoordinate.AltitudeOrZ, "F6")}");
                }
                // The position file is closed before the writer variable is reused for the UTM
                // zone file.
                writer.Close();

                // also write the utm zone file
                if (!string.IsNullOrEmpty(utmZone))
                {
                    // The UTM zone file is written only for a non-empty zone and uses swath 0, so
                    // its name does not depend on the swath.
                    combinedFileName = ConstructFileName(FileContentTypeEnum.UtmZone, 0, FilePathTypeEnum.CombinedDirectory);
                    writer = new StreamWriter(combinedFileName);
                    writer.WriteLine("VERSION:1");
                    writer.WriteLine($"UTMZONE:{utmZone}");
                    writer.Close();
                }
            }
            catch (Exception ex)
            {
                // Any exception while writing either file is logged and returned; the files may
                // then be partly written.
                error = $"Could not write combined position data. Error:{ex.Message}";
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                // Closes a writer that an exception left open; the checks keep a writer that was
                // already closed normally from being closed again.
                if (writer != null && writer.BaseStream != null && writer.BaseStream.CanWrite)
                {
                    writer.Close();
                }
            }
            return string.IsNullOrEmpty(error);
        }
       
        #endregion
    }
}
