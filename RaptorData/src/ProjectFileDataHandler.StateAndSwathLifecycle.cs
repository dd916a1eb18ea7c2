/*
 * Manages the files of one recording swath for the current project. CreateSwath gives each channel
 * a ChannelDataManager with its data storage, opens side writers for trace times, GPS, raw GPS,
 * wheel ticks, battery level and markers as the positioning system, trigger source and flags
 * require, then writes project settings, headers and the channel order file. CloseSwath flushes
 * the channels, pads channels that lag behind the others, closes the side writers, and then either
 * writes headers or deletes the swath's files. The StreamWriter, cache and lock fields are the
 * state shared between the two, so CreateSwath must run before CloseSwath for the same swath.
 * CreateCoordinateAndTraceInformation later merges the closed GPS and trace-time files into a
 * coordinate file, and CheckAndCorrectLastTrace re-derives each channel's trace count from its
 * data file size.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuadaLor.Core;
using Prism.Events;
using System.Runtime.CompilerServices;

namespace RaptorData
{
	public partial class ProjectFileDataHandler : IProjectDataManager
	{
		#region Fields

		/// <summary>
		/// Created together with the raw GPS writer when CreateSwath is asked for a raw GPS file;
		/// set to null otherwise.
		/// </summary>
		private List<string> _cachedGpsRawData;
		/// <summary>
		/// Replaced with a new empty list on every CreateSwath, because the battery level file is
		/// always requested.
		/// </summary>
		private List<ValueTuple<uint, double>> _cachedTraceAndBatteryLevelData;
		/// <summary>
		/// Exists only when wheel-tick output was requested and the trigger source is Wheel; null
		/// otherwise.
		/// </summary>
		private List<ValueTuple<uint, uint>> _cachedTraceAndWheelTicksData;
		/// <summary>
		/// When set, it replaces the directory that CombinedDirectory derives from the project
		/// directory.
		/// </summary>
		private string _userSuppliedCombinedDirectory;
		/// <summary>
		/// Opened by CreateSwath for GPS positioning only. CloseSwath flushes it, closes it and
		/// sets it back to null.
		/// </summary>
		private StreamWriter _gpsDataFileHandle;
		private StreamWriter _gpsRawDataFileHandle;
		/// <summary>
		/// Like the other two per-file locks below, CreateSwath replaces it with a new object or
		/// sets it to null, together with its cache.
		/// </summary>
		private object _lockFileGpsRawData;          // lock object used during synchroniazation of files for concurrency
		private object _lockFileTraceAndBatteryLevelData;    // lock object used during synchroniazation of files for concurrency
		private object _lockFileTraceAndWheelTicksData;      // lock object used during synchroniazation of files for concurrency
		private StreamWriter _markerFileHandle;              // handle to file with markers
		/// <summary>
		/// Nearly every member here dereferences this without a null check, so Project must be
		/// assigned before any of them is used.
		/// </summary>
		private ProjectInfo _project;                      // project information
		/// <summary>
		/// Opened only for GPS positioning. CloseSwath closes it but keeps the reference, and its
		/// delete branch tests that reference.
		/// </summary>
		private StreamWriter _traceInfoFileHandle;           // handle to file with trace info (numer and time)
		private StreamWriter _traceAndBatteryLevelFileHandle;    // handle to file with trace number and battery level
		private StreamWriter _traceAndWheelTicksFileHandle;      // handle to file with trace number and wheel ticks

		private readonly ILogger _logger;

		private readonly object _lockFileWriteLockForTraceAndTime = new object();    // lock object used during synchroniazation of files for concurrency
		private readonly object _lockFileWriteLockForGps = new object();                                    // lock object used during synchroniazation of GPS file for concurrency
		/// <summary>
		/// Readonly, so the same list instance stays in use across swaths.
		/// </summary>
		private readonly List<TraceAndTimeInfo> _cachedTracesNumberAndTimeWritten = new List<TraceAndTimeInfo>();
		private readonly List<TraceTimeAndPositionInfo> _cachedTracesForTotalStationWritten = new List<TraceTimeAndPositionInfo>();

		public string[] ProjectFileExtensions = {
			"irp",
			"oftproj",
			"pos",
			"log",
			"cnf",
		};
		
		#endregion Fields

		#region Constructors

		/// <summary>
		/// Only the logger is set here; Project has to be assigned separately before any file work.
		/// </summary>
		public ProjectFileDataHandler(ILogger logger)
		{
			_logger = logger;
		}

		#endregion Constructors

		#region Properties

		public string CombinedDirectory
		{
			// Example: for ProjectDirectory "C:\data\Field1" this gives
			// "C:\data\Field1\Field1_Combined"; with a trailing separator GetFileName returns an
			// empty string, so the result becomes "C:\data\Field1\_Combined".
			get { return _userSuppliedCombinedDirectory ?? Path.Combine(_project.ProjectDirectory, Path.GetFileName(_project.ProjectDirectory) + "_Combined"); }
			set { _userSuppliedCombinedDirectory = value; }
		}


		/// <summary>
		/// True once the project directory holds at least one header file, that is, after at least
		/// one swath has had its headers written. A missing or null directory gives false instead
		/// of an exception.
		/// </summary>
		public bool DoesAnySwathDataExist
		{
			get
			{
				string headerExtensionSearchPattern = $"*.{Constants.HeaderFileExtension}";
				if (_project.ProjectDirectory != null && Directory.Exists(_project.ProjectDirectory))
				{
					string[] headerFiles = Directory.GetFiles(_project.ProjectDirectory, headerExtensionSearchPattern);
					return (headerFiles != null) && (headerFiles.Length > 0);
				}

				return false;
			}
		}

		/// <summary>
		/// Same test as DoesAnySwathDataExist, but it looks for project settings files with the
		/// "irp" extension.
		/// </summary>
		public bool DoesProjectSettingsExist
		{
			get
			{
				string headerExtensionSearchPattern = "*.irp";
				if (_project.ProjectDirectory != null && Directory.Exists(_project.ProjectDirectory))
				{
					string[] headerFiles = Directory.GetFiles(_project.ProjectDirectory, headerExtensionSearchPattern);
					return (headerFiles != null) && (headerFiles.Length > 0);
				}

				return false;
			}
		}

		/// <summary>
		/// The setter stores a new project only when it differs from the current one. No file
		/// handles are closed or reopened when the project changes.
		/// </summary>
		public ProjectInfo Project
		{
			get { return _project; }

			set
			{
				if (value != _project)
					_project = value;
			}
		}

		/// <summary>
		/// Derives the project id from whichever header file Directory.GetFiles lists first, by
		/// cutting off the last two underscore-separated parts. Unlike the properties above, it
		/// does not check that the directory exists. It returns null when no header file exists or
		/// when the name has fewer than two underscores.
		/// </summary>
		public string ProjectNameFromExistingData
		{
			get
			{
				string[] headerFiles = Directory.GetFiles(_project.ProjectDirectory, $"*.{Constants.HeaderFileExtension}");
				if (headerFiles != null && headerFiles.Length != 0)
				{
					string headerFileNameWithoutExtension = Path.GetFileNameWithoutExtension(headerFiles[0]);
					int idx = headerFileNameWithoutExtension.Length;
					int i = 0;
					// Example: "Site7_Ch1_3" (length 11): the first pass searches back from index
					// 10 and finds '_' at 9, the second searches back from 8 and finds '_' at 5,
					// so "Site7" is returned.
					while (i < 2 && idx >= 0)            // Name of header file is <project id> _ <channel name> _ <swath no>
					{
						idx = headerFileNameWithoutExtension.LastIndexOf('_', idx - 1, idx);
						i++;
					}
					if (i == 2 && idx >= 0)
					{
						return headerFileNameWithoutExtension.Substring(0, idx);
					}
				}

				return null;
			}
		}

		#endregion Properties

		#region Public Methods

		/// <summary>
		/// For each channel of the current swath, this recomputes the trace count as data file
		/// length / samples per trace / bytes per sample. When the count differs from
		/// LastTracesNumber, it rewrites LAST TRACE and STOP POSITION in that channel's header.
		/// Channels with zero samples, or with no data file, are skipped.
		/// </summary>
		public void CheckAndCorrectLastTrace(int swath, double soilVelocity)
		{
			string fileName;
			for (int channelIndex = 0; channelIndex < _project.ChannelCountForCurrentSwath; channelIndex++)
			{
				// Swath file names use one-based channel numbers, while GetChannelData takes the
				// zero-based index.
				fileName = ConstructSwathFileName(swath, channelIndex + 1);
				fileName = Path.Combine(_project.ProjectDirectory, fileName);
				var channelData = (ChannelData)_project.GetChannelData(channelIndex);
				if (channelData.Samples > 0 && File.Exists(fileName + "." + Constants.DataFileExtension))
				{
					var fi = new FileInfo(fileName + "." + Constants.DataFileExtension);
					// Example: 1,024,000 bytes, 512 samples and BitMode 16 give 1,024,000 / 512 /
					// 2 = 1000 traces; integer division drops any partial trailing trace.
					var lastTraceNumber = (int) (fi.Length / channelData.Samples / (channelData.BitMode / 8));
					if (channelData.LastTracesNumber != lastTraceNumber)
					{
						channelData.LastTracesNumber = lastTraceNumber;
						UpdateHeaderFile(fileName + "." + Constants.HeaderFileExtension, channelData, "LAST TRACE", channelData.LastTracesNumber.ToString());
						// The stop position is the trace count times the project trace distance,
						// e.g. 1000 × 0.05 = 50, formatted in invariant culture.
						string stopPosition = Utility.ConvertToInvariantCultureFormat(channelData.LastTracesNumber * _project.TraceDistance, null);
						UpdateHeaderFile(fileName + "." + Constants.HeaderFileExtension, channelData, "STOP POSITION", stopPosition);
						_logger.WriteLog(LogLevelEnum.Info, $"Updated last trace to {lastTraceNumber} for channel {channelData.ChannelIndex + 1}, swath {swath}. Filename:{fileName}");
					}
				}
			}
		}


		/// <summary>
		/// Typically called when corresponding swath has been finished.
		/// </summary>
		public ResultStatus CloseSwath(int soilVelocity, bool writeRemainingData, bool removeSavedData = false)
		{
			// Starts as success and becomes an error only if WriteHeaderFiles fails. Failures
			// while closing files surface as exceptions, not in this status.
			var status = new ResultStatus((int)ErrorCodesCommonEnum.NoError);

			var channelDataList = _project.ChannelDataList._innerList;
			if (channelDataList != null)
			{
				// The list must not be empty here, because Max on an empty sequence throws.
				uint maxTraceNumber = (uint) channelDataList.Max(o => o.LastTracesNumber);
				uint maxTraceNumberAbsolute = maxTraceNumber;
				// The threshold is five traces below the leading channel. Example: a maximum of 3
				// wraps the unsigned subtraction to 4294967294, which is larger than 3, so the
				// threshold is reset to 0.
				maxTraceNumber -= 5;
				if (maxTraceNumber > maxTraceNumberAbsolute)            // check uint overflow
				{
					maxTraceNumber = 0;
				}
				foreach (ChannelData cnl in channelDataList)		// close all channel file handles
				{
					if (writeRemainingData)
					{
						cnl.FlushData(ChannelData.FlushModeEnum.CreateMissingTracesAndFlush);
						// Only when the threshold exceeds 10 does a channel below it get padding.
						// Example: maximum 100 gives threshold 95, so a channel at 90 is padded
						// and one at 97 is not.
						if (maxTraceNumber > 10 && cnl.LastTracesNumber < maxTraceNumber)
						{
							int traceCount = cnl.LastTracesNumber;
							cnl.AddTrace(null, false, false);	// add one empty trace at the end, to make sure that we cover the last lines
							// The missed ranges are queried from the trace after the old last
							// trace. The first range's key becomes a marker position, tagged with
							// the one-based channel number.
							var mtr = cnl.GetMissedTraceRanges((uint) (traceCount + 1));
							if (mtr.Count > 0)
							{
								var kv = mtr.FirstOrDefault();
								Project.AddMarker(new MarkerInfo(kv.Key){MarkerID = (ushort)(cnl.ChannelIndex + 1), Type = 1, State = 0});
							}
						}
					}
					// Every channel is closed, whether or not its remaining data was written.
					cnl.Close(removeSavedData);
				}
			}
			// The handler's own cached data is flushed after the channels have flushed theirs.
			if (writeRemainingData)
				FlushData();

			string traceFileName = null;
			if (_traceInfoFileHandle != null && _traceInfoFileHandle.BaseStream != null && _traceInfoFileHandle.BaseStream.CanWrite)
			{
				// The path is captured before Close so the delete branch below can still remove
				// the file. The cast holds because CreateSwath opens these writers from file
				// paths.
				traceFileName = ((FileStream)_traceInfoFileHandle.BaseStream).Name;
				_traceInfoFileHandle.Close();
				_logger.WriteLog(LogLevelEnum.Info, "Closed trace file " + traceFileName);
			}

			string gpsFileName = null;
			if (_gpsDataFileHandle != null && _gpsDataFileHandle.BaseStream != null && _gpsDataFileHandle.BaseStream.CanWrite)
			{
				_logger.WriteLog(LogLevelEnum.Info, "Closed GPS file");
				gpsFileName = ((FileStream) _gpsDataFileHandle.BaseStream).Name;
				_gpsDataFileHandle.Flush();
				_gpsDataFileHandle.Close();
				_gpsDataFileHandle = null;
			}
			else if (_gpsDataFileHandle != null)
			{
				_logger.WriteLog(LogLevelEnum.Info, "GPS file handle set, but cannot close file");
			}

			string gpsRawFileName = null;
			if (_gpsRawDataFileHandle != null && _gpsRawDataFileHandle.BaseStream != null && _gpsRawDataFileHandle.BaseStream.CanWrite)
			{
				_logger.WriteLog(LogLevelEnum.Info, "Closed GPS raw file");
				gpsRawFileName = ((FileStream)_gpsRawDataFileHandle.BaseStream).Name;
				_gpsRawDataFileHandle.Close();
				_gpsRawDataFileHandle = null;
			}

			string wheelTicksFileName = null;
			if (_traceAndWheelTicksFileHandle != null && _traceAndWheelTicksFileHandle.BaseStream != null && _traceAndWheelTicksFileHandle.BaseStream.CanWrite)
			{
				wheelTicksFileName = ((FileStream)_traceAndWheelTicksFileHandle.BaseStream).Name;
				// Called while the writer is still open so that the cached pairs reach the file
				// before it closes.
				WriteTraceAndWheelTicks(0, 0);	// Push remaining values
				_logger.WriteLog(LogLevelEnum.Info, "Closed trace and wheel ticks file");
				_traceAndWheelTicksFileHandle.Close();
				_traceAndWheelTicksFileHandle = null;
			}
			string batteryLevelFileName = null;
			if (_traceAndBatteryLevelFileHandle != null && _traceAndBatteryLevelFileHandle.BaseStream != null && _traceAndBatteryLevelFileHandle.BaseStream.CanWrite)
			{
				batteryLevelFileName = ((FileStream)_traceAndBatteryLevelFileHandle.BaseStream).Name;
				WriteTraceAndBatteryVoltage(0, 0);		// Push remaining values
				_logger.WriteLog(LogLevelEnum.Info, "Closed trace and battery level file");
				_traceAndBatteryLevelFileHandle.Close();
				_traceAndBatteryLevelFileHandle = null;
			}

			string markerFileName = null;
			// A marker file left empty after closing is deleted, so a swath without markers leaves
			// no marker file behind.
			if (_markerFileHandle != null && _markerFileHandle.BaseStream != null && _markerFileHandle.BaseStream.CanWrite)
			{
				markerFileName = ((FileStream)_markerFileHandle.BaseStream).Name;
				_markerFileHandle.Close();
				var fi = new FileInfo(markerFileName);
				if (fi.Length == 0)
				{
					File.Delete(markerFileName);
				}
			}

			// Keep branch: headers are rewritten only when remaining data was written. The
			// single-receiver file uses ProjectStatus.Swath, not a parameter.
			if (!removeSavedData)
			{
				if (writeRemainingData)
				{
					OperationResult res = WriteHeaderFiles(soilVelocity);
					if (res.IsError)
					{
						_logger.WriteLog(LogLevelEnum.Error, $"Error code:{res.ErrorCode}");
						status.SetError(res);
					}
				}

				if (_project.ReceiverList.Count == 1)
					WriteSingleReceiverModeFile(_project.ProjectStatus.Swath);
			}
			else
			{
				// Trace and GPS files are deleted only if a trace handle was ever created. Marker,
				// battery and wheel-tick files are deleted in any case.
				if (_traceInfoFileHandle != null)
				{
					// Each name is null when its writer was not open and writable at close, so
					// such files are not touched.
					if (traceFileName != null && File.Exists(traceFileName))		// Written file, delete!
						File.Delete(traceFileName);

					if (gpsFileName != null && File.Exists(gpsFileName))		// Written file, delete!
						File.Delete(gpsFileName);
					if (gpsRawFileName != null && File.Exists(gpsRawFileName))		// Written file, delete!
						File.Delete(gpsRawFileName);
				}
				if (markerFileName != null && File.Exists(markerFileName))
					File.Delete(markerFileName);
				if (batteryLevelFileName != null && File.Exists(batteryLevelFileName))
					File.Delete(batteryLevelFileName);
				if (wheelTicksFileName != null && File.Exists(wheelTicksFileName))
					File.Delete(wheelTicksFileName);
			}
			_logger.WriteLog(LogLevelEnum.Info, "File handler: Swath closed: " + (status.IsSuccess ? "Success" : status.ErrorCode.ToString()));
			return status;
		}

		/// <summary>
		/// Creates the coordinate and trace information file - typically when operation has been finalized. 
		/// </summary>
		/// <param name="swath">Swath designation (number)</param>
		/// <param name="error">Error text</param>
		/// <returns>True, if all went OK</returns>
		public SuccessEnum CreateCoordinateAndTraceInformation(int swath, out string error)
		{
			// Only GPS positioning builds a coordinate file; every other positioning system
			// returns Ok without touching any file.
			error = null;
			SuccessEnum success = SuccessEnum.Ok;

			if (Project.PositioningSystem == PositioningSystemEnum.GPS)
			{
				// There are two possibilities:
				// 1. GPS file does not exist. In that case just return, no error.
				// 2. GPS file exists!
				//		a. There are enough lines in GPS file - create info file. 
				//		   If there is also coordinate file with same name, rename the existing file.
				//		b. Not enough lines in GPS file - log an error and exit. Return error indication.
				string traceFileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath,
					FilePathTypeEnum.ProjectPath, 0);
				string coordinateFileName =
					ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath, FilePathTypeEnum.ProjectPath, 0);
				string gpsDataFileName =
					ConstructFileName(FileContentTypeEnum.GpsData, swath, FilePathTypeEnum.ProjectPath, 0);

				if (!string.IsNullOrEmpty(traceFileName) && !string.IsNullOrEmpty(gpsDataFileName) &&
					!string.IsNullOrEmpty(coordinateFileName))
				{
					if (File.Exists(gpsDataFileName) && File.Exists(traceFileName))
					{
						if (File.Exists(coordinateFileName))
						{
							// An existing coordinate file is moved to a ".corbak" backup only if
							// no such backup exists yet. Otherwise the current file is deleted and
							// the older backup is kept.
							string backupFileName = Path.ChangeExtension(coordinateFileName, "corbak");
							if (!File.Exists(backupFileName))
							{
								File.Move(coordinateFileName, backupFileName);
							}
							else
							{
								File.Delete(coordinateFileName);
							}
						}
					}
					else
					{
						// A missing GPS file only gives a Warning. A missing trace file leaves
						// success at Ok with an error text, which the check at the end turns into
						// Error.
						if (!File.Exists(gpsDataFileName))
						{
							success = SuccessEnum.Warning;
							error = $"GPS data file {gpsDataFileName} cannot be found!\n";
						}
						else
						{
							error = $"Trace and time data file {traceFileName} cannot be found!\n";
						}
					}

					// The merge runs only when both input files exist and no earlier step has set
					// an error.
					if (string.IsNullOrEmpty(error))
					{
						StreamReader gpsReader = null;
						StreamReader traceReader = null;
						StreamWriter coordinateWriter = null;
						string readerError = null;
						string gpsReadError = null;
						try
						{
							gpsReader = new StreamReader(gpsDataFileName);
							traceReader = new StreamReader(traceFileName);
							PosData previousGpsPos;
							coordinateWriter = new StreamWriter(coordinateFileName);


							TraceAndTimeInfo traceInfoTemp = null;
							double
								minimumSecondDistance = 0;
							double minimumSecondDistance2 = double.MaxValue;
							UInt32 bestTraceNo = 0;
							UInt32 previousTraceNo = 0;
							int lineNumber = 1;

							// The version line is written first, before any coordinate line.
							coordinateWriter.WriteLine("VERSION:1");

							// For every GPS line find the pair of trace lines around its time (one is below and other is bigger)
							// and take the one with the smallest time difference.
							// Do not collect all lines into some collection! That would crash for big data files.

							// Read first trace line to get one trace line when entering the loop
							traceInfoTemp = ReadTraceNumberAndTime(traceReader, out readerError);

							// Times are compared as seconds within the hour. A missing first trace
							// line leaves this at 0.
							double traceInfoTempHour = 0;
							if (traceInfoTemp != null)
							{
								traceInfoTempHour = GetSecondsInHour(traceInfoTemp.Time);
							}

							bool firstTime = true;
							TraceAndTimeInfo traceInfoTemp2;
							for (previousGpsPos = ReadGpsData(gpsReader, out gpsReadError); previousGpsPos != null; previousGpsPos = ReadGpsData(gpsReader, out gpsReadError))
							{
								double posTimeInHour = GetSecondsInHour(previousGpsPos.Time);

								// Passed by reference, so this call may change the trace time
								// before it is compared with the GPS time.
								AdjustGpsTimesToBeComparable(posTimeInHour, ref traceInfoTempHour);

								// A GPS line is matched only on the first pass or while the
								// current trace is earlier than it. A GPS line that arrives while
								// the current trace is already at or past its time gets no
								// coordinate.
								if (firstTime || traceInfoTemp != null && traceInfoTempHour < posTimeInHour)
								{
									// We have our first GPS line -> we have to read the first trace line too
									firstTime = false;
									// This goes to the end of trace info file and finds the trace info that has the
									// smallest distance to current GPS info
									do
									{
										// Steps through the trace file until the first trace at or
										// after the GPS time, keeping the trace before it in
										// traceInfoTemp2, so the two bracket the GPS time.
										traceInfoTemp2 = traceInfoTemp;
										traceInfoTemp = ReadTraceNumberAndTime(traceReader, out readerError);

										if (traceInfoTemp != null)
										{
											traceInfoTempHour = GetSecondsInHour(traceInfoTemp.Time);
										}

										AdjustGpsTimesToBeComparable(posTimeInHour, ref traceInfoTempHour);
									}
									while (previousGpsPos != null && traceInfoTemp != null && traceInfoTempHour < posTimeInHour);

									// when we get to this point, we have line with time greater than GPS time line.
									// We should get a line, where all values have been read.
									if (previousGpsPos != null && traceInfoTemp != null)
									{
										double traceInfoTemp2Hour = GetSecondsInHour(traceInfoTemp2.Time);
										AdjustGpsTimesToBeComparable(posTimeInHour, ref traceInfoTemp2Hour);

										minimumSecondDistance = Math.Abs(posTimeInHour - traceInfoTempHour);
										if (traceInfoTemp2 != null)
											minimumSecondDistance2 = Math.Abs(posTimeInHour - traceInfoTemp2Hour);
										else
											minimumSecondDistance2 = double.MaxValue;

										// The closer of the two bracketing traces wins, and a tie
										// goes to the later one. Example: GPS at 10.4 s with trace
										// 200 at 10.0 s and trace 201 at 10.5 s gives distances
										// 0.4 and 0.1, so 201 is chosen.
										if (minimumSecondDistance2 < minimumSecondDistance)
										{
											bestTraceNo = traceInfoTemp2.TraceNumber;
										}
										else
										{
											bestTraceNo = traceInfoTemp.TraceNumber;
										}
										// Trace numbers written must strictly increase; a pick
										// equal to or below the last written one is dropped.
										// Because previousTraceNo starts at 0, trace 0 is never
										// written.
										if (bestTraceNo > previousTraceNo)      // there are some situations when traceinfo line does not comply to liveorder, must ignore
										{
											WriteCoordinateInfo(coordinateWriter, bestTraceNo, previousGpsPos, out readerError);
											previousTraceNo = bestTraceNo;
										}
									}
								}

								// Counts the GPS lines taken. If the read of line k fails, the
								// loop ends with this at k, which is the row named in the error.
								lineNumber++;
							}

							// In case of GPS reading errors, the error text gets the line number and is added to the reader error
							if (!string.IsNullOrEmpty(gpsReadError))
							{
								gpsReadError += $" at row {lineNumber}\n";
								readerError += gpsReadError;
								coordinateFileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath,
									FilePathTypeEnum.ProjectPath, 0);
								// A restore happens only when the coordinate file is empty and a
								// "<name>bak" file exists. The writer is closed first so the file
								// can be deleted and replaced.
								string backupFileName = coordinateFileName + "bak";
								if (!string.IsNullOrEmpty(coordinateFileName))
								{
									if (File.Exists(coordinateFileName))
									{
										if (File.Exists(backupFileName))
										{
											var fi = new FileInfo(coordinateFileName);
											if (fi.Length == 0)
											{
												if (coordinateWriter != null && coordinateWriter.BaseStream.CanWrite)
												{
													coordinateWriter.Close();
												}

												coordinateWriter = null;
												File.Delete(coordinateFileName);
												File.Move(backupFileName, coordinateFileName);
											}
										}

									}
								}
								else
								{
									_logger.WriteLog(LogLevelEnum.Error, $"coordinate file name for swath {swath} is empty!");
								}
							}
						}
						catch (Exception ex)
						{
							// Appended rather than assigned, so a missing-file message set earlier
							// is kept.
							error += "Error during operation when creating coordinate info file:" + ex.Message;
							success = SuccessEnum.Error;
							_logger.WriteLog(LogLevelEnum.Error, error, ex);
						}
						finally
						{
							// Each stream is closed only if it is still open; coordinateWriter may
							// already be null after the restore above.
							if (gpsReader != null && gpsReader.BaseStream.CanRead)
							{
								gpsReader.Close();
							}

							if (traceReader != null && traceReader.BaseStream.CanRead)
							{
								traceReader.Close();
							}

							if (coordinateWriter != null && coordinateWriter.BaseStream.CanWrite)
							{
								coordinateWriter.Close();
							}
						}

						// Reader, writer and GPS errors collected during the merge all end as
						// Error, even if the file was partly written.
						if (!string.IsNullOrEmpty(readerError))
						{
							_logger.WriteLog(LogLevelEnum.Error, "Error during creation of coordinate and trace file:" + readerError);
							error = "Could not read gps file correctly:" + readerError;
							success = SuccessEnum.Error;
						}
					}
				}
				else
				{
					// success stays Ok here; the check below turns it into Error.
					error = $"Create coordinate file error:file names are empty: GPS:{gpsDataFileName}, Trace file:{traceFileName}, cor file:{coordinateFileName}";
				}

				// Any error text still paired with Ok is promoted to Error, which covers a missing
				// trace file and empty file names.
				if ((success == SuccessEnum.Ok) && !string.IsNullOrEmpty(error))
				{
					success = SuccessEnum.Error;
					_logger.WriteLog(LogLevelEnum.Error, $"Creation of coordinate info file {coordinateFileName} error:{error}");
				}
			}

			return success;
		}

		/// <summary>
		/// Writes one line, latitude or Y then a tab then longitude or X, each with six decimals in
		/// invariant culture, e.g. "60.123456\t24.654321". An existing file is replaced. A null
		/// center writes nothing and logs nothing. Exceptions inside the try are logged and not
		/// rethrown.
		/// </summary>
		public void CreateCenterCoordinateInfo(string directory, CoordinateTraceInfo center)
		{
			string centerInfoFileName = ConstructFileName(FileContentTypeEnum.CenterFile, 0, FilePathTypeEnum.None, 0);
			centerInfoFileName = Path.Combine(directory, centerInfoFileName);
			StreamWriter centerWriter = null;
			try
			{
				if (!string.IsNullOrEmpty(centerInfoFileName))
				{
					if (center != null)
					{
						if (File.Exists(centerInfoFileName))
						{
							File.Delete(centerInfoFileName);
						}

						centerWriter = new StreamWriter(centerInfoFileName);
						var line = $"{Utility.ConvertToInvariantCultureFormat(center.LatitudeOrY, "F6")}{'\t'}{Utility.ConvertToInvariantCultureFormat(center.LongitudeOrX, "F6")}";
						centerWriter.WriteLine(line);
						centerWriter.Close();
					}
				}
				else
				{
					_logger.WriteLog(LogLevelEnum.Error, $"Create center file: File name empty, no file created");
				}
			}
			catch (Exception ex)
			{
				_logger.WriteLog(LogLevelEnum.Error, ex.Message, ex);
			}
			finally
			{
				if (centerWriter != null && centerWriter.BaseStream != null && centerWriter.BaseStream.CanWrite)
				{
					centerWriter.Close();
				}
			}
		}

		/// <summary>
		/// Writes missing headers for all channels
		/// </summary>
		/// <returns>True, if all went OK</returns>
		public ResultStatus CreateHeaderFile(string filename, double soilVelocity)
		{
			// The status reflects only the storage creation; the result of WriteHeaderFiles is not
			// checked.
			ResultStatus status = new ResultStatus((int)ErrorCodesCommonEnum.NoError);

			// The loop leaves after its first channel on either path, so only the first channel in
			// the list gets a manager and storage here. An empty list still leads to
			// WriteHeaderFiles.
			foreach (ChannelData channelData in _project.ChannelDataList)
			{
				if (channelData._channelDataManager == null)
				{
					// The signature is the path without its extension, e.g. "D:\p\run.xyz" becomes
					// "D:\p\run".
					string signature = Path.Combine(Path.GetDirectoryName(filename), Path.GetFileNameWithoutExtension(filename));
					var manager = new ChannelDataManager(channelData, _logger, signature);
					channelData._channelDataManager = manager;
				}

				if (channelData._channelDataManager.CreateDataStorage(Path.GetDirectoryName(filename), out var error))
				{
					break;
				}
				status.SetError(ErrorCodesCommonEnum.GenericError, error);
				break;
			}
			if (status.IsSuccess)
				WriteHeaderFiles(soilVelocity);
			return status;
		}

		/// <summary>
		/// Inserts necessary info about a new swath to a project. Typically, there is only one swath to a project. It can be composed of many channels.
		/// Typically called when pre-operation has been finished.
		/// </summary>
		/// <param name="soilVelocity"></param>
		/// <param name="swath">Swath index, usually one</param>
		/// <param name="createRawGpsFile">If raw GPS file is created</param>
		/// <param name="createTraceAndWheelTicksFile">if trace and wheel ticks file is created</param>
		/// <returns>True, if all went OK</returns>
		/// <param name="error">Text of error</param>
		public bool CreateSwath(int soilVelocity, int swath, bool createRawGpsFile, bool createTraceAndWheelTicksFile, out string error)
		{
			error = null;
			// Starts at -1 so that a failure before the channel loop shows index -1 in the log.
			int i = -1;

			var channelDataList = _project.ChannelDataList._innerList;
			
			_logger.WriteLog(LogLevelEnum.Info, $"Create swath {swath}. Found {channelDataList?.Count ?? 0} channels.");

			try
			{
				if (channelDataList != null)
				{
					for (i = 0; i < channelDataList.Count; i++)
					{
						int cnl = i + 1;
						var signature = ConstructSwathFileName(swath, cnl);
						// A relative swath file name is resolved against the project directory.
						if (!Path.IsPathRooted(signature))
						{
							signature = Path.Combine(_project.ProjectDirectory, signature); // full path
						}
						var manager = new ChannelDataManager(channelDataList[i], _logger, signature);
						channelDataList[i]._channelDataManager = manager;
						// A storage failure throws, and the catch below closes the swath and
						// deletes its files.
						if (!manager.CreateDataStorage(Path.GetDirectoryName(signature), out error))
						{
							throw new Exception(error);
						}
					}

					switch (_project.PositioningSystem)
					{
						case PositioningSystemEnum.GPS:
							{
								string fileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath,
									FilePathTypeEnum.ProjectPath, 0);
								if (!string.IsNullOrEmpty(fileName))
								{
									// An existing file sets error but does not stop the method.
									// Each such check assigns error, so only the last conflict is
									// reported. A set error blocks the header and channel order
									// steps below, but not the project settings.
									if (File.Exists(fileName))
									{
										error = $"Trace and time file {fileName} already exists. Can not continue!\n";
										_logger.WriteLog(LogLevelEnum.Error, error);
									}
									else
									{
										_traceInfoFileHandle = new StreamWriter(fileName, false);
									}
								}
								else
								{
									_logger.WriteLog(LogLevelEnum.Warning, $"Trace and time file name empty!");
								}

								fileName = ConstructFileName(FileContentTypeEnum.GpsData, swath, FilePathTypeEnum.ProjectPath, 0);
								if (!string.IsNullOrEmpty(fileName))
								{
									if (File.Exists(fileName))
									{
										error = $"GPS data file {fileName} already exists. Can not continue!\n";
										_logger.WriteLog(LogLevelEnum.Error, error);
									}
									else
									{
										_gpsDataFileHandle = new StreamWriter(fileName, false);
										_logger.WriteLog(LogLevelEnum.Info, $"Created GPS file {fileName}");
									}
								}
								else
								{
									_logger.WriteLog(LogLevelEnum.Warning, $"GPS file name empty!");
								}

								if (createRawGpsFile)
								{
									_lockFileGpsRawData = new object();
									_cachedGpsRawData = new List<string>();
									fileName = ConstructFileName(FileContentTypeEnum.GpsRawData, swath, FilePathTypeEnum.ProjectPath, 0);
									if (!string.IsNullOrEmpty(fileName))
									{
										// An existing raw GPS file gives no writer and no error,
										// unlike the main GPS file.
										if (!File.Exists(fileName))
										{
											_gpsRawDataFileHandle = new StreamWriter(fileName, false);
										}
									}
									else
									{
										_logger.WriteLog(LogLevelEnum.Warning, $"GPS raw data file name empty!");
									}
								}
								else
								{
									_gpsRawDataFileHandle = null;
									_lockFileGpsRawData = null;
									_cachedGpsRawData = null;
								}
							}
							break;
						case PositioningSystemEnum.TotalStation:
							{
								// For a total station, the whole coordinate file is written now,
								// with at least one setup even when none are defined.
								var fileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath, FilePathTypeEnum.ProjectPath, 0);
								if (!string.IsNullOrEmpty(fileName))
								{
									if (File.Exists(fileName))
									{
										error = $"Trace and coordinate file {fileName} already exists. Can not continue!\n";
										_logger.WriteLog(LogLevelEnum.Error, error);
									}
									else
									{
										var totalStationSetupCount = (_project.TotalStationSetups == null) ? 0 : _project.TotalStationSetups.Count;
										if (totalStationSetupCount == 0)
											totalStationSetupCount = 1;
										CreateAndPopulateTraceCoordinateFileForTotalStation(fileName, totalStationSetupCount, out error);
									}
								}
								else
								{
									_logger.WriteLog(LogLevelEnum.Warning, $"Total station file name empty!");
								}
							}
							break;
						// The marker handle cleared here is reopened further down, because the
						// marker file is created for every positioning system.
						default:							// no positioning system
							_traceInfoFileHandle = null;
							_gpsDataFileHandle = null;
							_markerFileHandle = null;
							_gpsRawDataFileHandle = null;
							break;
					}

					// Wheel-tick output needs both the flag and a Wheel trigger source; otherwise
					// its writer, lock and cache are cleared.
					if (createTraceAndWheelTicksFile && _project.TriggerSourceType == TriggerSourceEnum.Wheel)
					{
						_lockFileTraceAndWheelTicksData = new object();
						_cachedTraceAndWheelTicksData = new List<ValueTuple<uint, uint>>();
						var fileName = ConstructFileName(FileContentTypeEnum.TraceAndWheelTicksData, swath, FilePathTypeEnum.ProjectPath, 0);
						if (!string.IsNullOrEmpty(fileName))
						{
							if (!File.Exists(fileName))
							{
								_traceAndWheelTicksFileHandle = new StreamWriter(fileName, false);
							}
						}
						else
						{
							_logger.WriteLog(LogLevelEnum.Warning, $"Trace and wheel ticks file name empty!");
						}
					}
					else
					{
						_traceAndWheelTicksFileHandle = null;
						_lockFileTraceAndWheelTicksData = null;
						_cachedTraceAndWheelTicksData = null;
					}

					// The battery level writer, lock and cache are set up for every swath. An
					// existing battery file just means no writer and no error.
					_lockFileTraceAndBatteryLevelData = new object();
					_cachedTraceAndBatteryLevelData = new List<ValueTuple<uint, double>>();
					var subfileName = ConstructFileName(FileContentTypeEnum.TraceAndBatteryLevelData, swath, FilePathTypeEnum.ProjectPath, 0);
					if (!string.IsNullOrEmpty(subfileName))
					{
						if (!File.Exists(subfileName))
						{
							_traceAndBatteryLevelFileHandle = new StreamWriter(subfileName, false);
						}
					}
					else
					{
						_logger.WriteLog(LogLevelEnum.Warning, $"Trace and battery level file name empty!");
					}

					string markerFileName = ConstructFileName(FileContentTypeEnum.MarkerData, swath, FilePathTypeEnum.ProjectPath, 0);
					if (!string.IsNullOrEmpty(markerFileName))
					{
						if (File.Exists(markerFileName))	// Does not create marker file if marker exists at start
						{
							error = $"Marker data file {markerFileName} already exists. Can not continue!\n";
							_logger.WriteLog(LogLevelEnum.Error, error);
						}
						else
						{
							_markerFileHandle = new StreamWriter(markerFileName, false);
						}
					}
					else
					{
						_logger.WriteLog(LogLevelEnum.Warning, $"Marker file name empty!");
					}

					// Project settings are written even after a file conflict, and a failure is
					// appended to any earlier message.
					ResultStatus res = WriteProjectSettings();
					if (res.IsError)
						error += "Could not write project settings!";

					// Headers and then the channel order file are written only while no error has
					// been recorded; each failure appends its text.
					if (string.IsNullOrEmpty(error))
					{
						res = WriteHeaderFiles(soilVelocity);
						if (res.IsError)
						{
							error += $"Error when creating header files: {res.ErrorCode}{(string.IsNullOrEmpty(res.Error) ? "" : ":" + res.Error)}";
						}
					}

					if (string.IsNullOrEmpty(error))
					{
						res = WriteChannelOrderFile(swath);
						if (res.IsError)
							error += res.Error;
					}
				}
			}
			catch (Exception ex)
			{
				// Any exception replaces the collected error text. CloseSwath is then called
				// without writing remaining data and with removal on, so channels are closed and
				// the files opened so far are deleted.
				error = "Could not create files for project. Error:" + ex.Message;
				string msg = $"Error during creation of channel handler instances for channel index {i}: {ex.Message}";
				_logger.WriteLog(LogLevelEnum.Error, msg, ex);
				CloseSwath(soilVelocity, false, true);
			}
			// Success means no error text was recorded at any step.
			return string.IsNullOrEmpty(error);
		}




		#endregion Public Methods

	}
}
