/*
 * Reads and writes a project's per-swath text files: channel headers parsed as section-less
 * key:value INI data, the project settings file, tab-separated trace number and time rows, a
 * channel order file and a combined header. The header and settings readers copy parsed values
 * onto the returned object, a new ChannelData and the shared project info, so reading a file also
 * changes project state. Failures are reported through out error strings or result objects and
 * logged, not thrown, apart from exception types the methods do not catch. UpdateHeaderFile and
 * WriteCombinedHeaderFile use the same colon-separated, section-less layout that ReadHeaderFile
 * parses.
 */
using QuadaLor.Core;
using Prism.Events;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace RaptorData
{
	public partial class ProjectFileDataHandler : IProjectDataManager
	{
		/// <summary>
		/// Read header information from a given channel header file. 
		/// </summary>
		/// <param name="fileName">Full name of header file</param>
		/// <param name="readDataForChannelOnly"></param>
		/// <param name="error"></param>
		/// <param name="project">case of null use the project ofinfo where this object is created</param>
		/// <returns></returns>
		private ChannelHeaderData ReadHeaderFile(string fileName, bool readDataForChannelOnly, out string error, ProjectInfo project = null)
		{
			// The result starts as an empty header, so every path returns a non-null object; it is
			// replaced once the file has parsed.
			var result = new ChannelHeaderData();
			error = null;
			// An empty name or a missing file sets error and skips all parsing; the empty result
			// is then marked Failure at the end.
			if (string.IsNullOrEmpty(fileName))
				error = "File name for header file is set to nothing! Could not read any header information!";
			else if (!File.Exists(fileName))
				error = $"Could not find file {Path.GetFileName(fileName)}!";

			if (string.IsNullOrEmpty(error))
			{
				ChannelData chData;
				var parser = new IniParser.Parser.IniDataParser();
				IniParser.Model.IniData iniData = null;
				try
				{
					// Header lines look like "SAMPLES:512", with no section, a colon as separator
					// and no spaces around it.
					parser.Configuration.AllowKeysWithoutSection = true;
					parser.Configuration.KeyValueAssigmentChar = ':';
					parser.Configuration.AssigmentSpacer = "";
					parser.Configuration.NewLineStr = "\r\n";

					// FileShare.ReadWrite lets the header be read while another handle still has
					// it open for writing.
					using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
					using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
					{
						iniData = parser.Parse(sr.ReadToEnd());
					}
				}
				catch (IOException e)
				{
					// Only IOException is caught here; exceptions of other types, for example from
					// the parser, propagate to the caller.
					error = e.Message;
				}

				if (string.IsNullOrEmpty(error) && iniData != null)
				{
					// The ChannelData has no owner and a fixed sector size of 16. Its data manager
					// gets the header path with the extension removed, e.g. "dir\name.ext" gives
					// "dir\name".
					chData = new ChannelData(null, diskSectorSize: 16, logger: _logger)
					{
						_channelDataManager = new ChannelDataManager(null, _logger, Path.ChangeExtension(fileName, null))
					};

					var status = chData.GetChannelInfo(iniData, out error);
					result = new ChannelHeaderData()
					{
						ChannelData = chData
					};

					// A warning or partial success is kept as the result's status and message, and
					// error is cleared so the remaining fields are still read. Any other status
					// that set an error leaves error set, which skips the project-level fields
					// below.
					if (status == SuccessEnum.Warning || status == SuccessEnum.PartialSuccess)
					{
						result.DataValidationStatus = status;
						result.DataValidationStatusMessage = error;
						error = null;
					}


					//Use invariant culture to parse string containing decimal value

					if (!iniData.TryGetKey("STOP POSITION", out var value) || !CoreService.TryConvertToDoubleFromInvariantCulture(value, out var swathLength))
					{
						// Failures assign error rather than append to it, so when several fields
						// fail only the last message is logged and stored.
						error = $"Could not read or interpret stop position value! Value read:{value ?? "Nothing"}\n";
					}
					else
						result.SwathLength = swathLength;

					// LAST TRACE is optional; a missing or non-numeric value is not an error and
					// leaves LastTraceNumber unchanged.
					uint lastTraceNumber;
					if (iniData.TryGetKey("LAST TRACE", out value) && uint.TryParse(value, out lastTraceNumber))
					{
						result.LastTraceNumber = lastTraceNumber;
					}

					// Project-level fields are read only when nothing has failed so far and the
					// caller wants more than channel data; with readDataForChannelOnly set, the
					// shared project info is not touched.
					if (string.IsNullOrEmpty(error) && !readDataForChannelOnly)
					{
					// An explicitly passed project takes precedence over this handler's Project,
					// and every setting below is written into the chosen one.
					var projectInfo = project ?? Project; 



						string fieldName;
						if (!iniData.TryGetKey("HEADER VERSION", out value) || !int.TryParse(value, out var headerVersion))
						{
							error = "Could not read or interpret header version!\n";
						}
						else
						{
							// The key holding the bit length depends on the header version:
							// version 10 reads DATA VERSION, and version 11 reads BIT LENGTH.
							// WriteCombinedHeaderFile writes HEADER VERSION 1 with DATA VERSION,
							// which matches the first branch.
							fieldName = headerVersion <= 10 ? "DATA VERSION" : "BIT LENGTH";
							if (!iniData.TryGetKey(fieldName, out value) || !byte.TryParse(value, out var bitLength))
							{
								error = $"Could not read bit length of trace data (field {fieldName})!\n";
							}
							else
							{
								// The bit length goes onto both the channel and the project, so
								// reading any channel header changes the project's bit mode.
								chData.BitMode = bitLength;
								projectInfo.BitMode = bitLength;
							}

							
							
							// DATE alone sets the swath start at midnight. START TIME is added as
							// hours, so 13:30:00 adds 13.5. DateCreated is set only when both
							// parse.
							if (iniData.TryGetKey("DATE", out value) && DateTime.TryParseExact(value, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var startDate))
							{
								projectInfo.ProjectStatus.StartTimeForCurrentSwath = startDate;
								if (iniData.TryGetKey("START TIME", out value) && DateTime.TryParseExact(value, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var startTime))
									chData.DateCreated = projectInfo.ProjectStatus.StartTimeForCurrentSwath = projectInfo.ProjectStatus.StartTimeForCurrentSwath.AddHours(startTime.TimeOfDay.TotalHours);
							}
							else
								error = $"Could not read or interpret date value! Value read:{value ?? "Nothing"}\n";

							if (!iniData.TryGetKey("ANTENNA SEPARATION", out value) || !CoreService.TryConvertToDoubleFromInvariantCulture(value, out result.AntennaSeparation))
							{
								error = $"Could not read or interpret antenna separation value! Value read:{value ?? "Nothing"}\n";
							}

							// Matching is exact and case-sensitive. "wheel" and "manual" select
							// those modes, and any other value, including the "time" or "unknown"
							// written by WriteCombinedHeaderFile, selects Time.
							if (iniData.TryGetKey("TRIG SOURCE", out value))
								switch (value)
								{
									case "wheel":
										projectInfo.TriggerSourceType = TriggerSourceEnum.Wheel;
										break;
									case "manual":
										projectInfo.TriggerSourceType = TriggerSourceEnum.Manual;
										break;
									default:
										projectInfo.TriggerSourceType = TriggerSourceEnum.Time;
										break;
								}
							else
								error = $"Could not read trigger source!\n";

							// The pole height is optional and is not an error when missing. The
							// header value only fills the project's pole height while that is
							// still 0, so a value already set on the project is kept.
							if (iniData.TryGetKey("POSITION POLE HEIGHT", out value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out result.PositionPoleHeight))
							{
								if (projectInfo.PositionPoleHeight == 0)
									projectInfo.PositionPoleHeight = result.PositionPoleHeight;
							}

							if (!iniData.TryGetKey("SOIL VELOCITY", out value) || !CoreService.TryConvertToDoubleFromInvariantCulture(value, out result.SoilVelocity))
							{
								error = $"Could not read or interpret soil velocity value! Value read:{value ?? "Nothing"}\n";
							}

							if (!iniData.TryGetKey("TIME INTERVAL", out value) || !CoreService.TryConvertToDoubleFromInvariantCulture(value, out var triggerInterval))
							{
								error = $"Could not read or interpret time interval value! Value read:{value ?? "Nothing"}\n";
							}
							else
								projectInfo.TriggerIntervalTime = triggerInterval;

							if (iniData.TryGetKey("WHEEL NAME", out value))
								chData.WheelName = value;
							else
							{
								error = $"Could not read or interpret wheel name value! Value read:{value ?? "Nothing"}\n";
							}

							if (!iniData.TryGetKey("WHEEL CALIBRATION", out value) || !CoreService.TryConvertToDoubleFromInvariantCulture(value, out chData.WheelCalibration))
							{
								error = $"Could not read or interpret wheel calibration value! Value read:{value ?? "Nothing"}\n";
							}

							// The zero level must fit a ushort (0 to 65535); a larger or negative
							// value is reported as unreadable.
							if (!iniData.TryGetKey("ZERO LEVEL", out value) || !ushort.TryParse(value, out var zeroLevel))
							{
								error = $"Could not read or interpret zero level value! Value read:{value ?? "Nothing"}\n";
							}
							else
								chData.ZeroLevel = zeroLevel;

							int positioningSystem;
							if (!iniData.TryGetKey("POSITIONING", out value) || !int.TryParse(value, out positioningSystem))
							{
								error = $"Could not read or interpret positioning system value! Value read:{value ?? "Nothing"}\n";
							}
							else
							{
								// 1 maps to GPS and 2 to TotalStation; any other integer, such as
								// 0 or 3, maps to NotUsed.
								projectInfo.PositioningSystem = positioningSystem == 1 ? PositioningSystemEnum.GPS : positioningSystem == 2 ? PositioningSystemEnum.TotalStation : PositioningSystemEnum.NotUsed;
							}

							// Only a missing CHANNELS key is an error. A non-integer value is not
							// reported, and int.TryParse then leaves ChannelCount at 0.
							if (iniData.TryGetKey("CHANNELS", out value))
								int.TryParse(value, out result.ChannelCount);
							else
								error = "Could not read number of channels!\n";
							// triggerInterval is reused as a scratch variable; its value was
							// already copied to the project, so TriggerIntervalTime is not
							// affected.
							if (iniData.TryGetKey("CH_X_OFFSET", out value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out triggerInterval))
							{
								chData.XOffset = triggerInterval;
							}
							else
							{
								error = $"Could not read or interpret x offset value! Value read:{value ?? "Nothing"}\n";
							}
							if (iniData.TryGetKey("CH_Y_OFFSET", out value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out triggerInterval))
							{
								chData.YOffset = triggerInterval;
							}
							else
							{
								error = $"Could not read or interpret y offset value! Value read:{value ?? "Nothing"}\n";
							}
							//Distance interval can be in header file but not defined in project file (if it is belt mode project) 
							if (iniData.TryGetKey("USER DISTANCE INTERVAL", out value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out triggerInterval))
							{
								projectInfo.TriggerDistanceInMetersForWheel = triggerInterval;
							}

							// ANTENNA SERIAL is optional and leaves AntennaSerial unchanged when
							// missing.
							if (iniData.TryGetKey("ANTENNA SERIAL", out value))
							{
								result.AntennaSerial = value;
							}

						}
						// Any failure among the project-level fields prefixes the file name and
						// downgrades the result to PartialSuccess. error stays set so it is
						// logged, and because the status is no longer Success the final check does
						// not turn it into Failure.
						if (!string.IsNullOrEmpty(error))
						{

							error = $"In file {fileName}:{error}\n";
							result.DataValidationStatus = SuccessEnum.PartialSuccess;
							result.DataValidationStatusMessage = error;
						}
					
					}
				}
				else if (iniData == null)
				{
					// Reached when reading failed or parsing produced nothing; a message from a
					// caught IOException is replaced by this generic one.
					error = $"In file " + fileName + ": Could not read information!";
				}
			}

			if (!string.IsNullOrEmpty(error))
			{
				_logger.WriteLog(LogLevelEnum.Error, $"Header file read error for file {fileName}: {error}");
			}

			// An error that set no validation status, such as a missing STOP POSITION or an
			// unreadable file, marks the result Failure. A Warning or PartialSuccess status
			// already set is kept.
			if (!string.IsNullOrEmpty(error) && result.DataValidationStatus ==
				SuccessEnum.Success)
				result.DataValidationStatus = SuccessEnum.Failure;
			return result; 
		}

		/// <summary>
		/// Read the main project file, sitting in the root, with xxx.irp
		/// this file contains all the info required for running the project and all reference to the db_files with the traces and positions. 
		/// </summary>
		/// <param name="fileName"></param>
		/// <returns>Also returns code indicating if there were any problems </returns>
		private ResultStatus ReadProjectSettingsFile(string fileName, out IChannelConfigurationForArray channelConfig)
		{
			var result = new ResultStatus();
			StreamReader streamReader = null;
			channelConfig = null;
			
			try
			{
				// Keys are requested in file order. As the STACKS handling below relies on, each
				// ReadValue searches from the reader's current position, so reordering these calls
				// can leave later keys unfound.
				streamReader = new StreamReader(fileName);

				//Read project version number
				var value = Utility.ReadValue(streamReader, "VERSION");
				Guid channelConfigId = Guid.Empty;
				Guid wheelConfigId = Guid.Empty;
				// A non-numeric version is an error and no settings are read. A negative version
				// is rejected, version 1 reads only the channel config id, and any other version,
				// including 0, takes the full path.
				if (int.TryParse(value, out var version))
				{
					if (version < 0)
					{
						result.SetError(ErrorCodesCommonEnum.FileContentError, $"Project file is of version {version}. This is not supported by current version of the application!");
					}
					else if (version == 1)
					{
						value = Utility.ReadValue(streamReader, "CHANNEL CONFIG");
						if (!string.IsNullOrEmpty(value))
							Guid.TryParse(value, out channelConfigId);
						value = Utility.ReadValue(streamReader, "COM SETTINGS");
					}
					else
					{
						value = Utility.ReadValue(streamReader, "TS UNIT SYSTEM");
						// "imperial" in any letter case selects Imperial, any other non-empty
						// value selects Metric, and a missing key leaves the setting unchanged.
						if (!string.IsNullOrEmpty(value))
							if (value.ToLower() == "imperial")
								_project.UnitSystemForTotalStation = UnitSystemEnum.Imperial;
							else
								_project.UnitSystemForTotalStation = UnitSystemEnum.Metric;
						value = Utility.ReadValue(streamReader, "CHANNEL CONFIG");
						if (!string.IsNullOrEmpty(value))
							Guid.TryParse(value, out channelConfigId);
						value = Utility.ReadValue(streamReader, "WHEEL CONFIG");
						if (!string.IsNullOrEmpty(value))
							Guid.TryParse(value, out wheelConfigId);

						//Read the rest of the values, as above but for the later version of the project files
						value = Utility.ReadValue(streamReader, "POSITIONING");
						double doubleValue;
						ushort ushortValue;
						DirectionEnum direction;
						PositioningSystemEnum pSysEnum;
						// Enum.TryParse here is case-sensitive and also accepts numeric strings.
						// Like every setting below, the project value is only overwritten when the
						// key is present and parses.
						if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out pSysEnum))
							_project.PositioningSystem = pSysEnum;

						value = Utility.ReadValue(streamReader, "ACQUIRE TYPE");
						TriggerSourceEnum triggerTypeEnum;
						if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out triggerTypeEnum))
							_project.TriggerSourceType = triggerTypeEnum;

						value = Utility.ReadValue(streamReader, "TIME INTERVAL");
						if (!string.IsNullOrEmpty(value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out doubleValue))
							_project.TriggerIntervalTime = doubleValue;

						value = Utility.ReadValue(streamReader, "DISTANCE INTERVAL");
						if (!string.IsNullOrEmpty(value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out doubleValue))
							_project.TriggerDistanceInMetersForWheel = doubleValue;
						value = Utility.ReadValue(streamReader, "SAMPLES");
						if (!string.IsNullOrEmpty(value) && ushort.TryParse(value, out ushortValue))
							_project.Samples = ushortValue;

						value = Utility.ReadValue(streamReader, "MEASURE DIRECTION");
						if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out direction))
							_project.WheelMeasurementDirection = direction;
						// Fields are read only from the version that introduced them; for example,
						// version 4 reads pole height and STACKS but not PURPOSE.
						if (version >= 3)
						{
							value = Utility.ReadValue(streamReader, "POSITION POLE HEIGHT");
							if (!string.IsNullOrEmpty(value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out doubleValue))
							{
								_project.PositionPoleHeight = doubleValue;
							}
							// STACKS is optional. If it is missing or unreadable, the reader is
							// rewound to the start, its buffer discarded, and read again up to
							// POSITION POLE HEIGHT, so the search for CHANNEL starts from the same
							// place.
							value = Utility.ReadValue(streamReader, "STACKS");
							if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var intValue))
								_project.StacksForSingleReceiverMode = intValue;
							else
							{
								streamReader.BaseStream.Position = 0;
								streamReader.DiscardBufferedData();
								while (!streamReader.EndOfStream && Utility.ReadValue(streamReader, "POSITION POLE HEIGHT") == null)
								{
								}
							}
							value = Utility.ReadValue(streamReader, "CHANNEL");
							if (!string.IsNullOrEmpty(value))
							{
								if (version >= 5)
								{
									value = Utility.ReadValue(streamReader, "PURPOSE");
								}
							}
						}

						// This check sits outside the version 3 block, but any version from 6
						// upward has also passed that one.
						if (version >= 6)
						{
							value = Utility.ReadValue(streamReader, "WHEEL TRIGGER RESOLUTION MODE");
							WheelTriggerResolutionModes resolutionMode;
							if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out resolutionMode))
								_project.WheelTriggerResolutionMode = resolutionMode;
						}
					}
				}
				else
				{
					result.SetError(ErrorCodesCommonEnum.FileContentError, "Could not interpret file version string in project file!");
				}				

				if (channelConfigId != Guid.Empty)
				{
					// channelConfig stays null when no configurations are defined or none has this
					// id; it reaches the caller through the out parameter, not through the
					// project.
					channelConfig = CoreService.DefinedChannelConfigurations?.Where(o => o.Id == channelConfigId).FirstOrDefault();
				}
				if (wheelConfigId != Guid.Empty)
				{
					// Unlike the channel config, the wheel configuration is assigned directly, so
					// an id with no match sets the project's wheel configuration to null.
					var wheelConfiguration = CoreService.DefinedWheels?.Where(o => o.Id == wheelConfigId).FirstOrDefault();
					_project.WheelConfiguration = wheelConfiguration;
				}
			}
			catch (Exception e)
			{
				// Any exception, including a missing file, becomes a FileContentError carrying the
				// message and is logged; settings already applied stay on the project.
				result.SetError(ErrorCodesCommonEnum.FileContentError, $"Error when reading project settings from file {fileName}. Error:{e.Message}");
				_logger.WriteLog(LogLevelEnum.Error, result.Error, e);
			}
			finally
			{
				// The reader is closed on both the success and the error path.
				if (streamReader != null && streamReader.BaseStream.CanRead)
					streamReader.Close();
			}

			return result;
		}

		/// <summary>
		/// Reads one row of the form "trace&lt;TAB&gt;yyyy-MM-dd&lt;TAB&gt;HH:mm:ss:fff". It
		/// returns null both at end of stream, with error null, and for a bad row, with error set,
		/// so callers tell the two apart by error.
		/// </summary>
		private static TraceAndTimeInfo ReadTraceNumberAndTime(StreamReader fileHandle, out string error)
		{
			error = null;
			string buffer = null;
			TraceAndTimeInfo result = null;
			try
			{
				if (fileHandle.EndOfStream)
				{
					return null;
				}
				buffer = fileHandle.ReadLine();
				string[] parts = buffer.Split('\t');

				if (parts != null && parts.Length == 3)
				{
					// The initial Today value is replaced by the date parsed from field 1 before
					// field 2 adds the time to it.
					DateTime dateTime = DateTime.Today, time;
					uint traceNumber = 0; 
					//Date doesn't exist by default. Get date first from the date string and then calculate the right date. Add the time part to it. 
					for (int i = 0; string.IsNullOrEmpty(error) && i < parts.Length; i++)
					{
						// The loop condition stops at the first failed field, so no later field is
						// parsed after an error.
						switch (i)
						{
							case 0:
								if (!uint.TryParse(parts[i], out traceNumber))
								{
									error = $"Could not interpret trace number value from string {parts[i]}";
								}

								break;

							case 1:
								if (!DateTime.TryParseExact(parts[i], "yyyy-MM-dd", CultureInfo.InvariantCulture,
									DateTimeStyles.None, out dateTime))
								{
									error = $"Could not interpret date value from string {parts[i]}";
								}

								break;

							case 2:
								// A fraction of up to three digits parses directly; for example,
								// "10:20:30:125" gives 125 ms.
								if (!DateTime.TryParseExact(parts[i], "HH:mm:ss:FFF", CultureInfo.InvariantCulture,
									DateTimeStyles.None, out time))
								{
									//Fix some of the values read from this file. This doesn't always contain milli seconds.  
									if (parts[i].Length == 13)
									{
										// A 13-character value has a four-digit fraction, which
										// FFF rejects. The first eight characters give the time,
										// and the digits from index 9 are added as milliseconds,
										// so "10:20:30:1500" becomes 10:20:31.500.
										if (DateTime.TryParseExact(parts[i].Substring(0, 8), "HH:mm:ss", CultureInfo.InvariantCulture,
											DateTimeStyles.None, out time))
										{
											if (int.TryParse(parts[i].Substring(9, parts[i].Length - 9), out var milliseconds))
											{
												time = time.AddMilliseconds(milliseconds);
												// Only the time of day is used; the date part comes
												// from field 1.
												dateTime = dateTime.Add(time.TimeOfDay);
												result = new TraceAndTimeInfo { Time = dateTime, TraceNumber = traceNumber };
											}
											else
											{
												error = $"Could not interpret time value from string {parts[i]}";
											}
										}
										else
											error = $"Could not interpret time value from string {parts[i]}";
									}
									else
										error = $"Could not interpret time value from string {parts[i]}";
								}
								else
								{
									dateTime = dateTime.Add(time.TimeOfDay);
									result = new TraceAndTimeInfo { Time = dateTime, TraceNumber = traceNumber };
								}
									

								break;
						}
					}
				}
				else
				{
					error = $"The row with text {buffer} doesn't contain the correct number of fields! (delimited by \t)";
				}
			}
			catch (Exception e)
			{
				error = $"Error during reading of trace and time data file. Read data:{buffer ?? "Nothing"}; error:{e.Message}";
				// The method is static, so it logs through the static Logger instead of the
				// instance logger.
				Logger.WriteLog(LogLevelEnum.Error, error, e);
			}
			// Any error discards a result that was already built.
			if (!string.IsNullOrEmpty(error))
				return null;

			return result;
		}

		/// <summary>
		/// Re-reads a header, sets one global key to newValue and writes the data back. The write
		/// goes through the channel's data manager, not directly to fileName.
		/// </summary>
		private static OperationResult UpdateHeaderFile(string fileName, ChannelData channel, string propertyName, string newValue)
		{
			var result = new OperationResult();
			var parser = new IniParser.Parser.IniDataParser();
			IniParser.Model.IniData iniData = null;
			try
			{
				parser.Configuration.AllowKeysWithoutSection = true;
				parser.Configuration.KeyValueAssigmentChar = ':';
				parser.Configuration.AssigmentSpacer = "";
				parser.Configuration.NewLineStr = "\n";

				using (var fs = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (StreamReader sr = new StreamReader(fs, Encoding.UTF8))
				{
					iniData = parser.Parse(sr.ReadToEnd());
				}
			}
			catch (IOException e)
			{
				// A missing file raises FileNotFoundException, which derives from IOException, so
				// it is reported here as FileReadError.
				result.SetError(ErrorCodes.FileReadError, fileName, e.Message);
			}

			if (result.IsSuccess && iniData != null)
			{
				// Assigning through the global indexer sets only propertyName; all other keys keep
				// their parsed values.
				iniData.Global[propertyName] = newValue;
				var wResult = channel._channelDataManager.WriteChannelInfo(iniData);
				if (wResult.IsError)
				{
					result.SetError(wResult);
				}
			}
			return result;
		}

		

		/// <summary>
		/// Writes one space-separated line per configured channel: index, relative x, relative y
		/// and 1 or 0 for active. Numbers use invariant culture, so the decimal separator is always
		/// a point.
		/// </summary>
		private OperationResult WriteChannelOrderFile(int swathNumber)
		{
			var result = new OperationResult();

			var fileName = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath, 0);
			StreamWriter stream = null;

			if (!string.IsNullOrEmpty(fileName))
			{

				try
				{
					var stringBuilder = new StringBuilder();
					// The writer creates or truncates the file before the checks below, so with no
					// configuration or a zero channel count the file is left empty.
					stream = new StreamWriter(fileName);
					if (_project.ChannelConfiguration != null && _project.ChannelCountForCurrentSwath > 0)
					{
						for (var i = 0; i < _project.ChannelConfiguration.Count; i++)
						{
							var configuration = _project.ChannelConfiguration[i];
							stringBuilder.Append(i).Append(' ');
							if (i < _project.ChannelConfiguration.Count)
							{
								stringBuilder.Append(Utility.ConvertToInvariantCultureFormat(configuration.XposRelative)).Append(' ').
									Append(Utility.ConvertToInvariantCultureFormat(configuration.YposRelative)).Append(' ').
									Append(configuration.Active ? "1" : "0");
							}
							else
								stringBuilder.Append(0).Append(' ').Append(0).Append(' ').Append('0');
							stream.WriteLine(stringBuilder.ToString());
							// Clearing lets the builder be reused for the next line.
							stringBuilder.Clear();
						}
					}
				}
				catch (Exception e)
				{
					// Any exception is returned as FileWriteError with the file name and logged.
					result.SetError(ErrorCodes.FileWriteError, fileName, e.Message);
					_logger.WriteLog(LogLevelEnum.Error, result.Error, e);
				}
				finally
				{
					if (stream != null && stream.BaseStream.CanWrite)
						stream.Close();
				}
			}
			else
			{
				_logger.WriteLog(LogLevelEnum.Error, $"Channel order file for swath {swathNumber} has an empty name!");
			}

			return result;
		}

		/// <summary>
		/// Returns true when there is nothing to write (a null or empty list) and when the file
		/// name is empty; only an exception while writing returns false.
		/// </summary>
		public bool WriteCombinedHeaderFile(List<ChannelData> channels, int swathNumber, CombinedTraceDataInformation combinedDataInfo, double distanceInterval, double positionPoleHeight, out string error)
		{
			error = null;
			_logger.WriteLog(LogLevelEnum.Info, $"{_project.Name}: Writing combined header file for swath {swathNumber}");
			if (channels != null && channels.Count > 0)
			{
				// The date, time and sampling frequency all come from the first channel only.
				var aChannel = channels[0];
				var iniData = new IniParser.Model.IniData();

				iniData.Configuration.AllowKeysWithoutSection = true;
				iniData.Configuration.KeyValueAssigmentChar = ':';
				iniData.Configuration.AssigmentSpacer = "";
				iniData.Configuration.NewLineStr = "\n";

				iniData.Global.AddKey("HEADER VERSION", "1");
				iniData.Global.AddKey("DATA VERSION", _project.BitMode.ToString());
				iniData.Global.AddKey("DATE", aChannel.DateCreated.ToString("yyyy-MM-dd"));
				// The time is written to the minute, so seconds are dropped.
				iniData.Global.AddKey("TIME", aChannel.DateCreated.ToString("HH:mm"));
				iniData.Global.AddKey("SAMPLES", combinedDataInfo.Samples.ToString());
				// The frequency is divided by 1,000,000 and written with six decimals; for
				// example, 2,500,000,000 becomes "2500.000000".
				iniData.Global.AddKey("FREQUENCY", Utility.ConvertToInvariantCultureFormat(aChannel.SamplingFrequency / 1000000, "F6"));
				// These strings match the ones ReadHeaderFile checks; "unknown" is read back as
				// Time.
				var triggerSourceString = _project.TriggerSourceType == TriggerSourceEnum.Time ? "time" : _project.TriggerSourceType == TriggerSourceEnum.Wheel ? "wheel" : _project.TriggerSourceType == TriggerSourceEnum.Manual ? "manual" : "unknown";
				iniData.Global.AddKey("TRIG SOURCE", triggerSourceString);
				iniData.Global.AddKey("TIME INTERVAL", Utility.ConvertToInvariantCultureFormat(_project.TriggerIntervalTime, "F6"));
				iniData.Global.AddKey("DISTANCE INTERVAL", Utility.ConvertToInvariantCultureFormat(distanceInterval, "F6"));

				// The antenna separation is written as 0 when the project has no channel
				// configuration.
				iniData.Global.AddKey("ANTENNA SEPARATION", _project.ChannelConfiguration == null ? "0" : Utility.ConvertToInvariantCultureFormat(_project.ChannelConfiguration.RxTxSeparation, "F3"));
				iniData.Global.AddKey("NUMBER_OF_CH", channels.Count.ToString());
				iniData.Global.AddKey("CH_X_OFFSETS", "-");
				iniData.Global.AddKey("CH_Y_OFFSETS", "-");
				iniData.Global.AddKey("POSITION POLE HEIGHT", Utility.ConvertToInvariantCultureFormat(positionPoleHeight, "F6"));

				// The "-" placeholders are replaced by the channels' offsets joined with spaces;
				// for example, offsets 0.1 and -0.25 give "0.100 -0.250".
				var strVal = string.Join(' '.ToString(), channels.Select(o => Utility.ConvertToInvariantCultureFormat(o.XOffset, "F3")).ToArray());
				iniData.Global["CH_X_OFFSETS"] = strVal;

				strVal = string.Join(' '.ToString(), channels.Select(o => Utility.ConvertToInvariantCultureFormat(o.YOffset, "F3")).ToArray());
				iniData.Global["CH_Y_OFFSETS"] = strVal;

				try
				{
					// The combined header goes into the combined directory for this swath; an
					// empty name is only logged and nothing is written.
					var fileName = ConstructFileName(FileContentTypeEnum.CombinedHeader, swathNumber, FilePathTypeEnum.CombinedDirectory, 0);
					if (!string.IsNullOrEmpty(fileName))
					{
						_logger.WriteLog(LogLevelEnum.Info, $"Writing header file {fileName}");
						var data = new IniParser.FileIniDataParser();
						data.WriteFile(fileName, iniData);
					}
					else
					{
						_logger.WriteLog(LogLevelEnum.Error, $"Header file for swath {swathNumber} has en empty name!");
					}
				}
				catch (IOException e)
				{
					error = $"Could not write combined header file for swath {swathNumber}: {e.Message}\n";
					_logger.WriteLog(LogLevelEnum.Error, error, e);
				}
				catch (Exception e)
				{
					error = $"Could not write combined header file for swath {swathNumber}: {e.Message}\n";
					_logger.WriteLog(LogLevelEnum.Error, error, e);
				}
			}


			return string.IsNullOrEmpty(error);
		}
	}
}
