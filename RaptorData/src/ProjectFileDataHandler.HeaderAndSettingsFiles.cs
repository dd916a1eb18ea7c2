/*
 * Reads and writes the plain-text key:value files that describe a project and its swaths:
 * per-channel header files, the project settings file, tab-separated trace number and time rows,
 * channel order files and the combined header of a swath. Each INI-style file is parsed with an
 * IniDataParser set to accept keys outside sections, ':' as the separator and no spacing around
 * it, so every value lands in the global section. ReadHeaderFile fills a ChannelHeaderData and,
 * unless asked for channel data only, copies project-wide values into a ProjectInfo.
 * ReadProjectSettingsFile loads settings into _project through ReadSettingsFile and may rewrite
 * the settings file afterwards. The write methods build their output from _project and from
 * channel lists. Most failures are reported through error strings or result objects and logged
 * rather than thrown.
 */
namespace RaptorData
{
    using QuadaLor.Core;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Manages marker data, log data, etc. to and from files.
    /// </summary>
    public partial class ProjectFileDataHandler : IProjectDataManager
    {
        #region Methods

        /// <summary>
        /// Read and interpret contents of header file
        /// </summary>
        /// <param name="fileName">String containing full filename (including path) for the header file</param>
        /// <param name="readDataForChannelOnly">if true, just set channel related values and don't set project related.</param>
        /// <param name="project">Project object where to read values. If NULL, use object level Project object (when handling just a single channel)</param>
        /// <param name="error">Contains error if reading wasn't succesful, otherwise null.</param>
        /// <returns>Channel header object containing interpreted values of the header file, if succesful, otherwise empty/default object (with IsValid == false)</returns>
        private ChannelHeaderData ReadHeaderFile(string fileName, bool readDataForChannelOnly, out string error, ProjectInfo project = null)
        {
            // Starts as a default object and is replaced only once the file has parsed, so a bad
            // name or a missing file returns this empty header.
            ChannelHeaderData header = new ChannelHeaderData();
            error = null;
            // A null or empty name and a file that does not exist are both reported before any
            // open is tried; the parse block below runs only when neither check set an error.
            if (string.IsNullOrEmpty(fileName))
            {
                error = "File name for header file is set to nothing! Could not read any header information!";
            }
            else
            {
                if (!File.Exists(fileName))
                {
                    error = string.Format("Could not find file {0}!", Path.GetFileName(fileName));
                }
            }
            if (string.IsNullOrEmpty(error))
            {
                IniParser.Parser.IniDataParser iniParser = new IniParser.Parser.IniDataParser();
                IniParser.Model.IniData iniData = null;
                try
                {
                    // These settings let the parser read the flat header format: keys with no
                    // [section] go to iniData.Global, ':' separates key and value, no spaces are
                    // added around it, and lines end with CRLF.
                    iniParser.Configuration.AllowKeysWithoutSection = true;
                    iniParser.Configuration.KeyValueAssigmentChar = ':';
                    iniParser.Configuration.AssigmentSpacer = "";
                    iniParser.Configuration.NewLineStr = "\r\n";

                    // FileShare.ReadWrite lets the header be read while another handle still has
                    // it open for writing.
                    using (var fh = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        using (StreamReader reader = new StreamReader(fh, Encoding.UTF8))
                        {
                            // The whole file is read into memory and parsed in one call.
                            iniData = iniParser.Parse(reader.ReadToEnd());
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any open, read or parse exception becomes the error text, and iniData then
                    // stays null.
                    error = ex.Message;
                }
                if (string.IsNullOrEmpty(error) && iniData != null)
                {
                    //we'll temporarily create a channel data object, because we need to read data for it during the file data reading
                    ChannelData channel = new ChannelData(null, 16, null, _logger, 0, 5000)
                    {
                        _channelDataManager = new ChannelDataManager(null, _logger, Path.ChangeExtension(fileName, null))
                    };
                    //read data from the header file's "global" section.
                    var validationStatus = channel.GetChannelInfo(iniData, out error);

                    // The header keeps the temporary channel, so channel values read below (bit
                    // mode, offsets, wheel data, zero level) reach the caller through
                    // header.ChannelData.
                    header = new ChannelHeaderData
                    {
                        ChannelData = channel
                    };
                    // For Warning or Error, the status and message are stored on the header and
                    // error is cleared, so the remaining keys are still read; the header status
                    // may be raised to Error later if the project section fails.
                    if (validationStatus == SuccessEnum.Warning || validationStatus == SuccessEnum.Error)
                    {
                        header.DataValidationStatus = validationStatus;
                        header.DataValidationStatusMessage = error;

                        //error wasn't fatal, continue
                        error = null;
                    }

                    string keyValue;
                    //SWATH LENGTH REMOVED, STOP POSITION WILL BE READ
                    if (!iniData.TryGetKey("STOP POSITION", out keyValue) ||
                        !CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out var length))
                    {
                        // STOP POSITION is required in both modes, and this error also skips the
                        // whole project section below, because that block runs only when error is
                        // empty.
                        error = string.Format("Could not read or interpret stop position value! Value read:{0}\n",
                            keyValue != null ? keyValue : "Nothing");
                    }
                    else
                    {
                        header.SwathLength = length;
                    }
                    // LAST TRACE is optional: when it is absent or not a valid unsigned number,
                    // LastTraceNumber keeps its default and no error is set.
                    if (iniData.TryGetKey("LAST TRACE", out keyValue) && uint.TryParse(keyValue, out uint lastTrace))
                    {
                        header.LastTraceNumber = lastTrace;
                    }

                    // Project-wide values are read only when the caller wants them and everything
                    // so far succeeded; otherwise the header holds only channel-level data. When
                    // no project is passed, the handler's own Project becomes the target and is
                    // overwritten.
                    if (string.IsNullOrEmpty(error) && !readDataForChannelOnly)
                    {
                        string headerVersionFieldName;
                        //handle project settings
                        ProjectInfo target = project ?? Project;

                        // Without a HEADER VERSION that parses as an int, none of the following
                        // keys are read.
                        if (!iniData.TryGetKey("HEADER VERSION", out keyValue) || !int.TryParse(keyValue, out int headerVersion))
                        {
                            error = "Could not read or interpret header version!\n";
                        }
                        else
                        {
                            // The bit length is stored under different keys by header version:
                            // version 10 or lower reads DATA VERSION, version 11 and up reads BIT
                            // LENGTH.
                            if (headerVersion <= 10)
                            {
                                headerVersionFieldName = "DATA VERSION";
                            }
                            else
                            {
                                headerVersionFieldName = "BIT LENGTH";
                            }
                            // The value must fit in a byte (0 to 255); it is written to both the
                            // channel and the target project so the two agree.
                            if (!iniData.TryGetKey(headerVersionFieldName, out keyValue) || !byte.TryParse(keyValue, out byte bitLength))
                            {
                                error = string.Format("Could not read bit length of trace data (field {0})!\n", headerVersionFieldName);
                            }
                            else
                            {
                                channel.BitMode = bitLength;
                                target.BitMode = bitLength;
                            }

                            // DATE (yyyy-MM-dd) gives midnight of the swath's day, and START TIME
                            // (HH:mm:ss) is added to it as hours. For START TIME 09:30:00,
                            // TotalHours is 9.5, so the start becomes that day at 09:30.
                            if (iniData.TryGetKey("DATE", out keyValue) && DateTime.TryParseExact(keyValue, "yyyy-MM-dd",
                                CultureInfo.InvariantCulture, DateTimeStyles.None, out var StartTimeOfFile))
                            {
                                target.ProjectStatus.StartTimeForCurrentSwath = StartTimeOfFile;
                                if (iniData.TryGetKey("START TIME", out keyValue) && DateTime.TryParseExact(keyValue, "HH:mm:ss",
                                    CultureInfo.InvariantCulture, DateTimeStyles.None, out var StartTimeForSwath))
                                {
                                    // The project's current swath start and the channel's creation
                                    // time both receive the combined value. If START TIME is
                                    // absent or malformed, only the date is kept, DateCreated is
                                    // not set, and no error is raised.
                                    channel.DateCreated = target.ProjectStatus.StartTimeForCurrentSwath = target.ProjectStatus.StartTimeForCurrentSwath.AddHours(StartTimeForSwath.TimeOfDay.TotalHours);
                                }
                            }
                            else
                            {
                                error = string.Format("Could not read or interpret date value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }

                            // Each required key from here on sets error when it fails, but reading
                            // continues, so a later failure overwrites an earlier message and only
                            // the last one is reported.
                            if (!iniData.TryGetKey("ANTENNA SEPARATION", out keyValue) || !CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out header.AntennaSeparation))
                            {
                                error = string.Format("Could not read or interpret antenna separation value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }

                            // Matching is exact and case-sensitive: 'wheel' and 'manual' map to
                            // their values, and any other text, such as 'time' or 'unknown',
                            // becomes Time.
                            if (iniData.TryGetKey("TRIG SOURCE", out keyValue))
                            {
                                switch (keyValue)
                                {
                                    case "wheel":
                                        target.TriggerSourceType = TriggerSourceEnum.Wheel;
                                        break;

                                    case "manual":
                                        target.TriggerSourceType = TriggerSourceEnum.Manual;
                                        break;

                                    default:
                                        target.TriggerSourceType = TriggerSourceEnum.Time;
                                        break;
                                }
                            }
                            else
                            {
                                error = "Could not read trigger source!\n";
                            }

                            // An absent key is not an error. The conversion fills
                            // header.PositionPoleHeight even when the project keeps its own
                            // nonzero value.
                            if (iniData.TryGetKey("POSITION POLE HEIGHT", out keyValue) &&
                                CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out header.PositionPoleHeight) &&
                                target.PositionPoleHeight == 0d)
                            {
                                //may have values in project file instead. if so, this will have priority.
                                target.PositionPoleHeight = header.PositionPoleHeight;
                            }
                            if (!iniData.TryGetKey("SOIL VELOCITY", out keyValue) || !CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out header.SoilVelocity))
                            {
                                error = string.Format("Could not read or interpret soil velocity value! Value read:{0}\n",
                                    keyValue != null ? keyValue : "Nothing");
                            }
                            // length is reused here as a scratch double; a successful read sets
                            // the project's trigger interval time.
                            if (!iniData.TryGetKey("TIME INTERVAL", out keyValue) || !CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out length))
                            {
                                error = string.Format("Could not read or interpret time interval value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }
                            else
                            {
                                target.TriggerIntervalTime = length;
                            }

                            // WHEEL NAME only has to exist; its text is taken as it stands.
                            if (iniData.TryGetKey("WHEEL NAME", out keyValue))
                            {
                                channel.WheelName = keyValue;
                            }
                            else
                            {
                                error = string.Format("Could not read or interpret wheel name value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }
                            // The calibration is converted directly into the channel's
                            // WheelCalibration field.
                            if (!iniData.TryGetKey("WHEEL CALIBRATION", out keyValue) || !CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out channel.WheelCalibration))
                            {
                                error = string.Format("Could not read or interpret wheel calibration value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }
                            // ZERO LEVEL must parse as an unsigned 16-bit value, 0 to 65535;
                            // negative or larger numbers fail.
                            if (!iniData.TryGetKey("ZERO LEVEL", out keyValue) || !ushort.TryParse(keyValue, out ushort zeroLevel))
                            {
                                error = string.Format("Could not read or interpret zero level value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }
                            else
                            {
                                channel.ZeroLevel = zeroLevel;
                            }
                            if (!iniData.TryGetKey("POSITIONING", out keyValue) || !int.TryParse(keyValue, out int posSystemValue))
                            {
                                error = string.Format("Could not read or interpret positioning system value! Value read:{0}\n",
                                    keyValue != null ? keyValue : "Nothing");
                            }
                            else
                            {
                                // Header files code positioning as the number WriteHeaderFiles
                                // writes, (int)PositioningSystem: 1 means total station, 2 means
                                // GPS, and anything else means no positioning. The project
                                // settings file instead goes through Enum.TryParse.
                                target.PositioningSystem = posSystemValue switch
                                {
                                    1 => PositioningSystemEnum.TotalStation,
                                    2 => PositioningSystemEnum.GPS,
                                    _ => PositioningSystemEnum.None
                                };
                            }
                            // The TryParse result is ignored, so a CHANNELS value that is present
                            // but not numeric gives a count of 0 without an error.
                            if (iniData.TryGetKey("CHANNELS", out keyValue))
                            {
                                int.TryParse(keyValue, out int channelCount);
                                header.ChannelCount = channelCount;
                            }
                            else
                            {
                                error = "Could not read number of channels!\n";
                            }
                            // Both offsets are required and stored on the channel; the combined
                            // header writer reads XOffset and YOffset from each channel it is
                            // given.
                            if (iniData.TryGetKey("CH_X_OFFSET", out keyValue) && CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out length))
                            {
                                channel.XOffset = length;
                            }
                            else
                            {
                                error = string.Format("Could not read or interpret x offset value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }
                            if (iniData.TryGetKey("CH_Y_OFFSET", out keyValue) && CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out length))
                            {
                                channel.YOffset = length;
                            }
                            else
                            {
                                error = string.Format("Could not read or interpret y offset value! Value read:{0}\n", keyValue != null ? keyValue : "Nothing");
                            }
                            // USER DISTANCE INTERVAL and ANTENNA SERIAL are optional and set no
                            // error when absent.
                            if (iniData.TryGetKey("USER DISTANCE INTERVAL", out keyValue) && CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out length))
                            {
                                target.TriggerDistanceInMetersForWheel = length;
                            }

                            if (iniData.TryGetKey("ANTENNA SERIAL", out keyValue))
                            {
                                header.AntennaSerial = keyValue;
                            }
                        }
                        // Any failure in the project section is prefixed with the file name and
                        // marks the header as Error, replacing a Warning set earlier from
                        // GetChannelInfo.
                        if (!string.IsNullOrEmpty(error))
                        {
                            error = string.Format("In file {0}:{1}\n", fileName, error);
                            header.DataValidationStatus = SuccessEnum.Error;
                            header.DataValidationStatusMessage = error;
                        }
                    }
                }
                else if (iniData == null)
                {
                    // This branch is also reached after a read exception, because iniData is then
                    // null; this message replaces the exception text.
                    error = string.Format("In file " + fileName +
                                          ": Could not read information!");
                }
            }

            // Every failure path, including a missing file or an empty name, is logged here once,
            // together with the file name.
            if (!string.IsNullOrEmpty(error))
            {
                _logger.WriteLog(LogLevelEnum.Error, string.Format("Header file read error for file {0}: {1}",
                    fileName, error), null);
            }

            // A status still at Ok while an error exists becomes NotSet, so callers do not treat a
            // partly read header as valid.
            if (!string.IsNullOrEmpty(error) && header.DataValidationStatus == SuccessEnum.Ok)
            {
                header.DataValidationStatus = SuccessEnum.NotSet;
            }
            return header;
        }

        /// <summary>
        /// Opens the file with shared read/write access and parses it with the same flat key:value
        /// settings as the header reader; mode decides how much of the file is parsed. All parses
        /// the whole file, FirstRow parses only the first line, and UntilError merges rows one at a
        /// time. Any exception sets a GenericError carrying the exception message, and ReturnValue
        /// is then left unset.
        /// </summary>
        private static ResultStatus<IniParser.Model.IniData> ReadSettingsFile(string fileName, ReadSettingFileMode mode)
        {
            var rs = new ResultStatus<IniParser.Model.IniData>();
            IniParser.Parser.IniDataParser iniParser = new IniParser.Parser.IniDataParser();
            IniParser.Model.IniData iniData = null;
            try
            {
                iniParser.Configuration.AllowKeysWithoutSection = true;
                iniParser.Configuration.KeyValueAssigmentChar = ':';
                iniParser.Configuration.AssigmentSpacer = "";
                iniParser.Configuration.NewLineStr = "\r\n";

                using (var fh = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader reader = new StreamReader(fh, Encoding.UTF8))
                    {
                        switch (mode)
                        {
                            case ReadSettingFileMode.All:
                                iniData = iniParser.Parse(reader.ReadToEnd());
                                break;

                            case ReadSettingFileMode.FirstRow:
                                // Only the first line is handed to the parser; the rest of the
                                // file is not read.
                                iniData = iniParser.Parse(reader.ReadLine());
                                break;

                            // Each row is parsed on its own, and only its global keys are merged.
                            // Reading stops at the end of the file or at the first row whose read
                            // or parse throws, and the rows before it are kept.
                            case ReadSettingFileMode.UntilError:
                                iniData = new IniParser.Model.IniData();
                                bool continueRead;
                                string row;
                                do
                                {
                                    continueRead = false;
                                    IniParser.Model.IniData oneRowIniData = null;
                                    try
                                    {
                                        row = reader.ReadLine();
                                        if (row == null)
                                        {
                                            // A null from ReadLine marks the end of the file;
                                            // break leaves the do-while with iniData holding every
                                            // row merged so far.
                                            break;
                                        }
                                        oneRowIniData = iniParser.Parse(row);
                                    }
                                    catch
                                    {
                                    }
                                    if (oneRowIniData != null)
                                    {
                                        foreach (var nextRow in oneRowIniData.Global)
                                        {
                                            // Only global keys are copied. Because the parser
                                            // allows keys without sections, flat 'KEY:value' rows
                                            // end up there.
                                            iniData.Global.AddKey(nextRow);
                                        }
                                        continueRead = true;
                                    }
                                } while (continueRead);
                                break;
                        }

                        // This is set inside the using block after the switch, so an exception
                        // anywhere above leaves ReturnValue unset.
                        rs.ReturnValue = iniData;
                        reader.Close();
                    }
                }
            }
            catch (IOException e)
            {
                rs.SetError(ErrorCodesCommonEnum.GenericError, e.Message);
            }
            catch (Exception e)
            {
                rs.SetError(ErrorCodesCommonEnum.GenericError, e.Message);
            }

            return rs;
        }

        /// <summary>
        /// Read and interpret contents of project settings file
        /// </summary>
        /// <param name="fileName">String containing full filename (including path) for the project settings file</param>
        /// <param name="channelConfig">Configuration object to be returned</param>
        /// <returns>ResultStatus object</returns>
        private ResultStatus ReadProjectSettingsFile(string fileName, out IChannelConfigurationForArray channelConfig)
        {
            var rs = new ResultStatus();
            channelConfig = null;
            // Set only by the STACKS handling below. It is checked after the try/catch, so the
            // settings file is rewritten once all reading has finished.
            bool overwriteFile = false;
            try
            {
                // The whole settings file is parsed. A read or parse failure returns at once with
                // its message and leaves channelConfig null.
                var iniDataResult = ReadSettingsFile(fileName, ReadSettingFileMode.All);
                if (iniDataResult.IsError)
                {
                    rs.SetError(ErrorCodesCommonEnum.GenericError, iniDataResult.Error);
                    return rs;
                }
                var iniData = iniDataResult.ReturnValue;

                // A VERSION value that does not parse as an int ends in the version error, and
                // nothing is read into _project.
                string keyValue = iniData.Global["VERSION"];
                Guid channelConfigId = Guid.Empty;
                Guid wheelConfigId = Guid.Empty;

                if (int.TryParse(keyValue, out int version))
                {
                    // Negative versions are rejected. Version 1 reads only the channel
                    // configuration id, version 2 and higher read the full settings, and version 3
                    // adds more keys.
                    if (version < 0)
                    {
                        rs.SetError(ErrorCodesCommonEnum.GenericError,
                            $"Project file is of version {version}. This is not supported by current version of the application!");
                    }
                    else
                    {
                        if (version == 1)
                        {
                            //read previous version of the file
                            keyValue = iniData.Global["CHANNEL CONFIG"];
                            if (!string.IsNullOrEmpty(keyValue))
                            {
                                // A malformed GUID leaves channelConfigId as Guid.Empty, so no
                                // channel configuration is looked up.
                                Guid.TryParse(keyValue, out channelConfigId);
                            }
                            keyValue = iniData.Global["COM SETTINGS"];
                        }
                        else
                        {
                            // The comparison ignores case. Any other non-empty value selects
                            // Metric, and an empty value leaves the unit system unchanged.
                            keyValue = iniData.Global["TS UNIT SYSTEM"];
                            if (!string.IsNullOrEmpty(keyValue))
                            {
                                if (keyValue.ToLower() == "imperial")
                                {
                                    _project.UnitSystemForTotalStation = UnitSystemEnum.Imperial;
                                }
                                else
                                {
                                    _project.UnitSystemForTotalStation = UnitSystemEnum.Metric;
                                }
                            }
                            keyValue = iniData.Global["CHANNEL CONFIG"];
                            if (!string.IsNullOrEmpty(keyValue))
                            {
                                Guid.TryParse(keyValue, out channelConfigId);
                            }
                            keyValue = iniData.Global["WHEEL CONFIG"];
                            if (!string.IsNullOrEmpty(keyValue))
                            {
                                Guid.TryParse(keyValue, out wheelConfigId);
                            }
                            // Each optional key below is applied only when it is non-empty and
                            // converts; otherwise the project keeps its current value.
                            keyValue = iniData.Global["POSITIONING"];
                            if (!string.IsNullOrEmpty(keyValue) &&
                                Enum.TryParse(keyValue, out PositioningSystemEnum posValueResult))
                            {
                                _project.PositioningSystem = posValueResult;
                            }

                            keyValue = iniData.Global["ACQUIRE TYPE"];
                            if (!string.IsNullOrEmpty(keyValue) && Enum.TryParse(keyValue, out TriggerSourceEnum acquireType))
                            {
                                _project.TriggerSourceType = acquireType;
                            }
                            keyValue = iniData.Global["TIME INTERVAL"];
                            if (!string.IsNullOrEmpty(keyValue) && CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out double doubleResult))
                            {
                                _project.TriggerIntervalTime = doubleResult;
                            }
                            keyValue = iniData.Global["DISTANCE INTERVAL"];
                            if (!string.IsNullOrEmpty(keyValue) && CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out doubleResult))
                            {
                                _project.TriggerDistanceInMetersForWheel = doubleResult;
                            }
                            keyValue = iniData.Global["SAMPLES"];
                            if (!string.IsNullOrEmpty(keyValue) && UInt16.TryParse(keyValue, out ushort ushortResult))
                            {
                                _project.Samples = ushortResult;
                            }
                            keyValue = iniData.Global["MEASURE DIRECTION"];
                            if (!string.IsNullOrEmpty(keyValue) && Enum.TryParse(keyValue, out DirectionEnum measureDirection))
                            {
                                _project.WheelMeasurementDirection = measureDirection;
                            }
                            // Version 3 and later also carry the position pole height and the
                            // stack count.
                            if (version >= 3)
                            {
                                keyValue = iniData.Global["POSITION POLE HEIGHT"];
                                if (!string.IsNullOrEmpty(keyValue) && CoreService.TryConvertToDoubleFromInvariantCulture(keyValue, out doubleResult))
                                {
                                    // This is applied whenever the value converts, so the settings
                                    // file's pole height replaces any earlier value.
                                    // ReadHeaderFile fills it only while it is still 0.
                                    _project.PositionPoleHeight = doubleResult;
                                }
                                bool stacksDefined = false;
                                keyValue = iniData.Global["STACKS"];
                                // A positive STACKS value is stored. A stored 0 is never applied
                                // to the project.
                                if (!string.IsNullOrEmpty(keyValue) && uint.TryParse(keyValue, out uint uintValue))
                                {
                                    stacksDefined = true;
                                    if (uintValue > 0)
                                    {
                                        _project.StacksForSingleReceiverMode = uintValue;
                                    }
                                    else if (_project.StacksForSingleReceiverMode > 0)
                                    {
                                        //could have read actual value of channels earlier from the header file; now, if 0 has been saved
                                        //to the settings file (previously during use, GNSS was selected), we'll write the correct # of stacks
                                        overwriteFile = true;
                                    }
                                }
                                if (stacksDefined)
                                {
                                    keyValue = iniData.Global["CHANNEL"];
                                    if (!string.IsNullOrEmpty(keyValue) && version >= 5)
                                    {
                                        keyValue = iniData.Global["PURPOSE"];
                                    }
                                }
                            }
                        }

                        //then, handle globally defined definations
                        if (channelConfigId != Guid.Empty)
                        {
                            // The id is matched against the globally defined configurations.
                            // channelConfig stays null when that list is null or no entry matches.
                            var channelConfigurationDefinations = CoreService.DefinedChannelConfigurations;
                            channelConfig = channelConfigurationDefinations?.Where(o => o.Id == channelConfigId).FirstOrDefault();
                        }

                        if (wheelConfigId != Guid.Empty)
                        {
                            var whInfoDefinitions = CoreService.DefinedWheels;
                            // WheelConfiguration is assigned even when no defined wheel matches,
                            // so an unknown id sets it to null.
                            WheelInfo wheelInfo = whInfoDefinitions?.Where(o => o.Id == wheelConfigId).FirstOrDefault();
                            _project.WheelConfiguration = wheelInfo;
                        }
                    }
                }
                else
                {
                    rs.SetError(ErrorCodesCommonEnum.GenericError, "Could not interpret file version string in project file!");
                }
            }
            catch (Exception e)
            {
                // Only exceptions are logged here. Errors set earlier through rs.SetError are
                // returned without logging.
                rs.SetError(ErrorCodesCommonEnum.GenericError, string.Format("Error when reading project settings from file {0}. Error:{1}", fileName, e.Message));
                _logger.WriteLog(LogLevelEnum.Error, rs.Error, e);
            }

            if (overwriteFile)
            {
                // The rewrite runs after reading, so the file written by WriteProjectSettings
                // reflects the values now held in _project.
                WriteProjectSettings();
            }
            return rs;
        }

        /// <summary>
        /// Reads and interpretes nbr of trace and diff of time from the input file
        /// </summary>
        /// <param name="fileHandle">Stream reader object</param>
        /// <param name="error">Contains error if reading wasn't succesful, otherwise null.</param>
        /// <returns>TraceAndTimeInfo if succesful, otherwise null</returns>
        private static TraceAndTimeInfo ReadTraceNumberAndTime(StreamReader fileHandle, out string error)
        {
            error = null;
            string readString = null;
            TraceAndTimeInfo traceAndTime = null;
            try
            {
                // End of stream returns null with error still null. This lets the caller tell a
                // finished file (null, no error) from a bad row (null with an error).
                if (fileHandle.EndOfStream)
                {
                    //end of file - no error
                    return null;
                }
                readString = fileHandle.ReadLine();

                // A row must have exactly three tab-separated fields: trace number, date and time.
                // Any other count is an error.
                string[] rowFields = readString.Split('\t');
                if (rowFields != null && rowFields.Length == 3)
                {
                    // time starts at today's date and is replaced by the date parsed from field 1,
                    // and field 0 fills traceNr, so both are ready when field 2 builds the result.
                    DateTime time = DateTime.Today;
                    uint traceNr = 0;
                    // The loop stops at the first field that fails, leaving traceAndTime null.
                    for (int i = 0; string.IsNullOrEmpty(error) && i < rowFields.Length; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                //get trace number

                                if (!uint.TryParse(rowFields[i], out traceNr))
                                {
                                    error = string.Format("Could not interpret trace number value from string {0}", rowFields[i]);
                                }
                                break;

                            case 1:
                                //get date
                                if (!DateTime.TryParseExact(rowFields[i], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                                {
                                    error = string.Format("Could not interpret date value from string {0}", rowFields[i]);
                                }
                                break;

                            // The primary time format is HH:mm:ss:FFF, with up to three fraction
                            // digits after a colon; for example, '14:05:09:250' adds 14:05:09.250
                            // to the parsed date.
                            case 2:
                                //get time
                                if (!DateTime.TryParseExact(rowFields[i], "HH:mm:ss:FFF", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime parsed))
                                {
                                    //check a format that was used earlier
                                    if (rowFields[i].Length == 13)
                                    {
                                        // The 13-character form is split by position: characters 0
                                        // to 7 are HH:mm:ss, character 8 is skipped, and the
                                        // remaining four are milliseconds. For example,
                                        // '14:05:09.0250' gives 14:05:09 plus 250 ms.
                                        if (DateTime.TryParseExact(rowFields[i].Substring(0, 8), "HH:mm:ss",
                                            CultureInfo.InvariantCulture, DateTimeStyles.None, out parsed))
                                        {
                                            if (int.TryParse(rowFields[i].Substring(9), out int milliseconds))
                                            {
                                                parsed = parsed.AddMilliseconds(milliseconds);
                                                time = time.Add(parsed.TimeOfDay);
                                                traceAndTime = new TraceAndTimeInfo
                                                {
                                                    Time = time,
                                                    TraceNumber = traceNr
                                                };
                                            }
                                            else
                                            {
                                                error = string.Format("Could not interpret time value from string {0}", rowFields[i]);
                                            }
                                        }
                                        else
                                        {
                                            error = string.Format("Could not interpret time value from string {0}", rowFields[i]);
                                        }
                                    }
                                    else
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", rowFields[i]);
                                    }
                                }
                                else
                                {
                                    time = time.Add(parsed.TimeOfDay);
                                    traceAndTime = new TraceAndTimeInfo
                                    {
                                        Time = time,
                                        TraceNumber = traceNr
                                    };
                                }
                                break;

                            default:
                                break;
                        }
                    }
                }
                else
                {
                    error = string.Format("The row with text {0} doesn't contain the correct number of fields! (delimited by \t", readString);
                }
            }
            catch (Exception e)
            {
                // Exceptions from reading are logged through the static Logger and turned into the
                // error text that names the row read so far.
                error = string.Format("Error during reading of trace and time data file. Read data:{0}; error:{1}", readString ?? "Nothing", e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            // Any error discards a partly built result, so callers get either a complete
            // TraceAndTimeInfo or null.
            if (!string.IsNullOrEmpty(error))
            {
                return null;
            }

            return traceAndTime;
        }

        /// <summary>
        /// Updates header file contents. Updates only given property and leaves everything else intact.
        /// </summary>
        /// <param name="fileName">String containing full filename (including path) for the header file</param>
        /// <param name="channel">Channel data where filename to be read from</param>
        /// <param name="propertyName">Name of the property to be searched and replaced</param>
        /// <param name="newValue">New value to be written to the file</param>
        /// <returns>Returns operation result object</returns>
        private static OperationResult UpdateHeaderFile(string fileName, ChannelData channel, string propertyName, string newValue)
        {
            // The file is parsed in full, one key in the global section is set to newValue, and
            // the whole data set is handed to the channel's data manager to write. Other keys are
            // passed on as parsed.
            var rs = new OperationResult(ErrorCodes.None, null);
            IniParser.Parser.IniDataParser iniParser = new IniParser.Parser.IniDataParser();
            IniParser.Model.IniData iniData = null;
            try
            {
                iniParser.Configuration.AllowKeysWithoutSection = true;
                iniParser.Configuration.KeyValueAssigmentChar = ':';
                iniParser.Configuration.AssigmentSpacer = "";
                iniParser.Configuration.NewLineStr = "\n";
                // The file is opened read-only with shared access; the write goes through
                // WriteChannelInfo after this handle is closed.
                using (var fh = System.IO.File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader reader = new StreamReader(fh, Encoding.UTF8))
                    {
                        iniData = iniParser.Parse(reader.ReadToEnd());
                    }

                }
            }
            catch (IOException e)
            {
                // Only IOException is turned into FileReadError; other exceptions from opening or
                // parsing propagate to the caller.
                rs.SetError(ErrorCodes.FileReadError, fileName, e.Message);
            }
            // Nothing is written when reading failed.
            if (rs.IsSuccess && iniData != null)
            {
                iniData.Global[propertyName] = newValue;
                var result = channel._channelDataManager.WriteChannelInfo(iniData);
                if (result.IsError)
                {
                    // The write result's error is copied into the returned result.
                    rs.SetError(result);
                }
            }
            return rs;
        }

        /// <summary>
        /// Writes channel order file
        /// </summary>
        /// <param name="swathNumber">Swath number (0, .. n)</param>
        /// <returns>Operation result object</returns>
        private OperationResult WriteChannelOrderFile(int swathNumber)
        {
            var rs = new OperationResult(ErrorCodes.None, null);
            // The name is built for the swath's channel order file in the project path. An empty
            // name is only logged, and the method still returns success.
            string fileName = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath);
            StreamWriter fh = null;
            if (!string.IsNullOrEmpty(fileName))
            {
                try
                {
                    StringBuilder sb = new StringBuilder();
                    // The file is created or truncated before the configuration is checked, so it
                    // is left empty when there is no channel configuration or the current swath
                    // has no channels.
                    fh = new StreamWriter(fileName);
                    if (_project.ChannelConfiguration != null && _project.ChannelCountForCurrentSwath > 0)
                    {
                        for (int i = 0, channelCount = _project.ChannelConfiguration.Count; i < channelCount; i++)
                        {
                            IChannelPositionsInfo chAtPos = _project.ChannelConfiguration[i];
                            // Each line holds the index, the relative X and Y positions and 1 or 0
                            // for active, separated by single spaces.
                            sb.Append(i).Append(' ');
                            if (i < _project.ChannelConfiguration.Count)
                            {
                                //write real channel

                                sb.Append(Utility.ConvertToInvariantCultureFormat(chAtPos.XposRelative, null)).Append(' ')
                                    .Append(Utility.ConvertToInvariantCultureFormat(chAtPos.YposRelative, null)).Append(' ')
                                    .Append(chAtPos.Active ? "1" : "0");
                            }
                            else
                            {
                                //write nil channel - program handles the nil-channel separately, but we use this 
                                //to span the array of channels to the same width as in the other arrays
                                sb.Append(0).Append(' ')
                                    .Append(0).Append(' ')
                                    .Append('0');
                            }

                            fh.WriteLine(sb.ToString());
                            // The builder is cleared after each write, so every line holds exactly
                            // one channel.
                            sb.Clear();
                        }
                    }
                }
                catch (Exception e)
                {
                    rs.SetError(ErrorCodes.FileWriteError, fileName, e.Message);
                    _logger.WriteLog(LogLevelEnum.Error, rs.Error, e);
                }
                finally
                {
                    // Closing the writer flushes the buffered lines to the file.
                    if (fh != null && fh.BaseStream.CanWrite)
                    {
                        fh.Close();
                    }
                }
            }
            else
            {
                _logger.WriteLog(LogLevelEnum.Error, string.Format("Channel order file for swath {0} has an empty name!", swathNumber), null);
            }
            return rs;
        }

        /// <summary>
        /// Writes combined header file
        /// </summary>
        /// <param name="channels">List of single channels to be used to write combined header file</param>
        /// <param name="swathNumber">Swath number (0, .. n)</param>
        /// <param name="combinedDataInfo">Combine trace data information</param>
        /// <param name="distanceInterval">distance between traces</param>
        /// <param name="error">Contains error if writing wasn't succesful, otherwise null.</param>
        /// <returns>true if succesful, otherwise false</returns>
        public bool WriteCombinedHeaderFile(List<ChannelData> channels, int swathNumber,
            CombinedTraceDataInformation combinedDataInfo, double distanceInterval, double positionPoleHeight, out string error)
        {
            // Returns true when no error text was set. A null or empty channel list writes nothing
            // and returns true, and so does an empty file name, which is only logged.
            error = null;
            _logger.WriteLog(LogLevelEnum.Info, string.Format("{0}: Writing combined header file for swath {1}", _project.Name, swathNumber), null);
            if (channels != null && channels.Count > 0)
            {
                string triggerSource;
                // Date, time and sampling frequency come from the first channel only.
                ChannelData firstChannel = channels[0];
                IniParser.Model.IniData iniData = new IniParser.Model.IniData();
                // This is the same flat key:value layout the readers use, with '\n' as the line
                // break.
                iniData.Configuration.AllowKeysWithoutSection = true;
                iniData.Configuration.KeyValueAssigmentChar = ':';
                iniData.Configuration.AssigmentSpacer = "";
                iniData.Configuration.NewLineStr = "\n";

                // The header version is written as 1; ReadHeaderFile maps versions up to 10 to the
                // DATA VERSION key, which is where the bit mode is written here.
                iniData.Global.AddKey("HEADER VERSION", "1");
                iniData.Global.AddKey("DATA VERSION", _project.BitMode.ToString());
                iniData.Global.AddKey("DATE", firstChannel.DateCreated.ToString("yyyy-MM-dd"));
                iniData.Global.AddKey("TIME", firstChannel.DateCreated.ToString("HH:mm"));

                iniData.Global.AddKey("SAMPLES", combinedDataInfo.Samples.ToString());
                // The sampling frequency is divided by 1,000,000 and written with six decimals.
                iniData.Global.AddKey("FREQUENCY", Utility.ConvertToInvariantCultureFormat(firstChannel.SamplingFrequency / 1000000, "F6"));
                // Each known trigger source is written as lower-case text, and any other value is
                // written as 'unknown'.
                switch (_project.TriggerSourceType)
                {
                    case TriggerSourceEnum.Time:
                        triggerSource = "time";
                        break;

                    case TriggerSourceEnum.Wheel:
                        triggerSource = "wheel";
                        break;

                    case TriggerSourceEnum.Manual:
                        triggerSource = "manual";
                        break;

                    default:
                        triggerSource = "unknown";
                        break;
                }
                iniData.Global.AddKey("TRIG SOURCE", triggerSource);
                iniData.Global.AddKey("TIME INTERVAL", Utility.ConvertToInvariantCultureFormat(_project.TriggerIntervalTime, "F6"));
                iniData.Global.AddKey("DISTANCE INTERVAL", Utility.ConvertToInvariantCultureFormat(distanceInterval, "F6"));
                // Without a channel configuration, the separation is written as '0'.
                iniData.Global.AddKey("ANTENNA SEPARATION", _project.ChannelConfiguration == null ? "0" : Utility.ConvertToInvariantCultureFormat(_project.ChannelConfiguration.RxTxSeparation, "F3"));
                iniData.Global.AddKey("NUMBER_OF_CH", channels.Count.ToString());
                // These keys are added with '-' placeholders and replaced below by the joined
                // offset lists.
                iniData.Global.AddKey("CH_X_OFFSETS", "-");
                iniData.Global.AddKey("CH_Y_OFFSETS", "-");
                iniData.Global.AddKey("POSITION POLE HEIGHT", Utility.ConvertToInvariantCultureFormat(positionPoleHeight, "F6"));

                // Offsets are joined with single spaces in channel order, three decimals each;
                // offsets 0 and 0.25 give '0.000 0.250'.
                string str = string.Join(' '.ToString(), channels.Select(o => Utility.ConvertToInvariantCultureFormat(o.XOffset, "F3")).ToArray());
                iniData.Global["CH_X_OFFSETS"] = str;
                str = string.Join(' '.ToString(), channels.Select(o => Utility.ConvertToInvariantCultureFormat(o.YOffset, "F3")).ToArray());
                iniData.Global["CH_Y_OFFSETS"] = str;

                try
                {
                    // The combined header is named per swath and placed in the combined directory.
                    var fileName = ConstructFileName(FileContentTypeEnum.CombinedHeader, swathNumber, FilePathTypeEnum.CombinedDirectory);
                    if (!string.IsNullOrEmpty(fileName))
                    {
                        _logger.WriteLog(LogLevelEnum.Info, string.Format("Writing header file {0}", fileName), null);
                        var fh = new IniParser.FileIniDataParser();
                        // FileIniDataParser writes the whole data set to the named file.
                        fh.WriteFile(fileName, iniData);
                    }
                    else
                    {
                        _logger.WriteLog(LogLevelEnum.Error, string.Format("Header file for swath {0} has en empty name!", swathNumber), null);
                    }
                }
                catch (IOException e)
                {
                    error = string.Format("Could not write combined header file for swath {0}: {1}\n", swathNumber, e.Message);
                    _logger.WriteLog(LogLevelEnum.Error, error, e);
                }
                catch (Exception e)
                {
                    error = string.Format("Could not write combined header file for swath {0}: {1}\n", swathNumber, e.Message);
                    _logger.WriteLog(LogLevelEnum.Error, error, e);
                }
            }
            return string.IsNullOrEmpty(error);
        }

        #endregion Methods
    }
}
