/*
 * Reads and writes all files of one project directory, as the handler behind IProjectDataManager.
 * Per swath these are the channel data and header files, position files (.gps, .time and .cor for
 * GPS, .tsp for a total station), marker, channel order and settings files; the project also has
 * map object files and total station setup files, and the combined directory receives the merged
 * outputs. CreateSwath opens a new swath's files, the Write* methods append to them while traces
 * arrive, and CloseSwath closes them, first writing cached rows and final headers when asked to.
 * The reading methods parse the same layouts back, and WriteCombinedData builds the interleaved
 * trace file, its header and copies in the combined directory. State shared between calls is the
 * project, three open text writers and a cache of trace/time rows; the nested ChannelHandler owns
 * each channel's data file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using QuadaLor.Core;
using IniParser;
using IniParser.Model;
using QuadaLor.Core.Positioning;

namespace RaptorData
{
    /// <summary>
    /// Stores and reads one project's swath files in the project directory and builds the merged
    /// files in the combined directory. Every swath file name starts with the project name, then
    /// '_' and the swath number as three digits, so `project` must be set before any method here is
    /// called.
    /// </summary>
    public class ProjectFileDataHandler : IProjectDataManager
    {
        #region Construct/destruct area

        #endregion

        #region Enums and structs area

        #region Enums area

        /// <summary>
        /// Kinds of file this handler names. ConstructFileName maps each kind to its file name and
        /// extension.
        /// </summary>
        enum FileContentTypeEnum
        {
            /// <summary>
            /// Maps to "&lt;name&gt;_NNN.gps" in the project directory. WriteGpsData appends one
            /// tab-separated row per GPS fix while a GPS swath is being recorded.
            /// </summary>
            GpsData,
            /// <summary>
            /// Maps to the fixed name center.ccc, which does not depend on the project name or the
            /// swath number.
            /// </summary>
            CenterFile,
            /// <summary>
            /// Maps to "&lt;name&gt;_NNN.ipr" in the combined directory; WriteCombinedTraceData
            /// fills it with the channels' samples in their own bit mode.
            /// </summary>
            CombinedDataFile16bit,
            /// <summary>
            /// Maps to "&lt;name&gt;_NNN_GNN.pos", where the last number is the 1-based total
            /// station setup passed to ConstructFileName.
            /// </summary>
            CombinedPosition,
            /// <summary>
            /// Maps to "&lt;name&gt;_NNN.iph", the header that WriteCombinedHeaderFile writes next
            /// to the combined trace file.
            /// </summary>
            CombinedHeader,
            /// <summary>
            /// Maps to "&lt;name&gt;_NNN" with the marker extension from Constants; WriteMarkerData
            /// writes it and ReadMarkers reads it.
            /// </summary>
            MarkerData,
            /// <summary>
            /// Maps to "&lt;name&gt;_NNN.time": one row per trace with its date and time, used to
            /// match traces with GPS rows.
            /// </summary>
            TraceAndTimeData,
            /// <summary>
            /// Maps to .tsp for a total station and .cor for GPS; with no positioning system
            /// ConstructFileName returns null for this kind.
            /// </summary>
            CoordinateAndTraceInfo,
            /// <summary>
            /// Maps to "&lt;name&gt;_NNN.ord", the channel order file that CreateSwath writes and
            /// GetSwaths uses to list swaths.
            /// </summary>
            ChannelOrderInfo,
            /// <summary>
            /// Maps to "&lt;name&gt;" with the object feature extension from Constants; the swath
            /// number is not part of the name.
            /// </summary>
            ObjectFeatures,
            /// <summary>
            /// Maps to the fixed name ObjectFeatureDefinitions.cnf, the same name the static read
            /// and write methods use.
            /// </summary>
            ObjectFeaturesDefinition,
            /// <summary>
            /// Maps to "Ref_GNN.pos"; the number must be at least 1, and 0 makes ConstructFileName
            /// throw.
            /// </summary>
            TotalStationSetupFile,
            /// <summary>
            /// Maps to the pattern "Ref_G??.pos", used with Directory.GetFiles to find existing
            /// setup files.
            /// </summary>
            TotalStationSetupFileSearchPattern,
            /// <summary>
            /// Maps to the fixed name utmzone.info, shared by all swaths of the combined directory.
            /// </summary>
            UtmZone
            
        }

        /// <summary>
        /// Chooses the directory that ConstructFileName puts in front of a name. None returns the
        /// bare name, which the callers use as a search pattern or combine with a directory
        /// themselves.
        /// </summary>
        enum FilePathTypeEnum
        {
            None,
            /// <summary>
            /// ProjectPath puts project.ProjectDirectory in front; CombinedDirectory goes through
            /// the CombinedDirectory property, so a temporary override of that property also
            /// applies.
            /// </summary>
            ProjectPath,
            CombinedDirectory
        }

        #endregion Enums area

        #region StructEnums area

        /// <summary>
        /// One row of the trace-and-time file: the trace number and the time it was recorded.
        /// </summary>
        private class TraceAndTimeInfo
        {
            /// <summary>
            /// Trace number as received; the GPS matching in CreateCoordinateAndTraceInformation
            /// relies on these rising from row to row.
            /// </summary>
            public uint TraceNumber;
            /// <summary>
            /// Written with millisecond precision as "yyyy-MM-dd" and "HH:mm:ss:fff" in two
            /// tab-separated columns.
            /// </summary>
            public DateTime Time;
        }
        #endregion StructEnums

        #endregion Enums and structs

        #region Variable area

        /// <summary>
        /// Null means the CombinedDirectory getter derives the folder from the project directory;
        /// any non-null value is used as is.
        /// </summary>
        private string UserSuppliedCombinedDirectory;
        /// <summary>
        /// Open only between CreateSwath and CloseSwath of a GPS swath; WriteGpsData writes through
        /// it under lockFileWriteLockForGps.
        /// </summary>
        private StreamWriter GpsDataFileHandle = null;
 
        /// <summary>
        /// Separate locks, because trace/time rows and GPS rows can be written from different
        /// threads at once.
        /// </summary>
        private object lockFileWriteLockForTraceAndTime = new object();
        private object lockFileWriteLockForGps = new object();
        /// <summary>
        /// Backing field of Project. Assigning this field directly skips the settings read that the
        /// Project setter performs, so code inside the class that changes projects should go
        /// through the property.
        /// </summary>
        private ProjectInfo project;
        /// <summary>
        /// Opened for both GPS and total station swaths; WriteMarkerData checks it and returns
        /// false when it is null.
        /// </summary>
        private StreamWriter MarkerFileHandle = null;
        /// <summary>
        /// Shared by two formats: the .time file of a GPS swath and the .tsp file of a total
        /// station swath. WriteTraceNumberAndTimeList also opens it for a moment and needs it to be
        /// null beforehand.
        /// </summary>
        private StreamWriter TraceInfoFileHandle = null;
        /// <summary>
        /// Trace/time rows are held here and written in blocks of 200. Rows still held when a swath
        /// ends are written by FlushData.
        /// </summary>
        private List<TraceAndTimeInfo> cachedTracesNumberAndTimeWritten = new List<TraceAndTimeInfo>();

        #endregion Variable area

        #region Public properties area

        /// <summary>
        /// When no directory has been set, this is "&lt;project dir&gt;\&lt;last folder
        /// name&gt;_Combined". For example, C:\Data\Site gives C:\Data\Site\Site_Combined. Setting
        /// null goes back to this default.
        /// </summary>
        public string CombinedDirectory
        {
            // project is only read when no directory has been supplied, so the derived default
            // needs both project and its ProjectDirectory to be set.
            get => UserSuppliedCombinedDirectory != null ? UserSuppliedCombinedDirectory : Path.Combine(project.ProjectDirectory, Path.GetFileName(project.ProjectDirectory) + "_Combined");
            set => UserSuppliedCombinedDirectory = value;
        }
        

        

        /// <summary>
        /// Setting a different project reads its settings from disk straight away. Problems are
        /// only logged, and setting the same instance again does nothing.
        /// </summary>
        public ProjectInfo Project
        {
            get => project;
            set
            {
                if (value != project)
                {
                    project = value;
                    ChannelHeaderData header;
                    // ReadProjectSettings is passed null, so it resets this new project to its
                    // defaults, reads its .irp settings file and map objects, and fills values
                    // from the first header file; the header object it returns is not used here.
                    SuccessEnum result = ReadProjectSettings(out string message, out header, null);
                    // The setter never throws on these results; NoData and Success log nothing,
                    // and the other results are only written to the log.
                    if (result == SuccessEnum.Error)
                    {
                        Logger.WriteLog(LogLevelEnum.Error, string.Format("Project file data handler error when reading settings for the project:{0}", message));
                    }
                    else if (result == SuccessEnum.Warning)
                    {
                        Logger.WriteLog(LogLevelEnum.Warning, string.Format("Project file data handler warning when reading settings for the project:{0}", message));
                    }
                    else if (result == SuccessEnum.Exception)
                    {
                        // Exception from ReadProjectSettings means some header keys were missing
                        // or unreadable, so it is logged as a warning, not as an error.
                        Logger.WriteLog(LogLevelEnum.Warning, string.Format("Project file data handler: Not all properties could be read for the project:{0}", message));
                    }
                }
            }
        }

        /// <summary>
        /// Takes the project name from the first header file by cutting off the last two '_' parts.
        /// For example, "Site_001_A01" finds '_' at 8, then '_' at 4, and returns "Site". Returns
        /// null when there is no header file or fewer than two '_' in the name.
        /// </summary>
        public string ProjectNameFromExistingData
        {
            get
            {
                // Only the first header file returned is examined; Directory.GetFiles gives no
                // guaranteed order, so with several swaths any of their headers may be used.
                string[] HeaderFiles = Directory.GetFiles(project.ProjectDirectory, "*." + Constants.HeaderFileExtension);
                if (HeaderFiles != null && HeaderFiles.Length > 0)
                {
                    string withoutEx = Path.GetFileNameWithoutExtension(HeaderFiles[0]);
                    // Starting at the full length makes the first LastIndexOf search cover the
                    // whole name, from the last character back to the first.
                    int index = withoutEx.Length;
                    int subCount = 0;
                    // index becomes -1 when a search finds no '_', which ends the loop before the
                    // second '_' is counted.
                    while (subCount < 2 && index >= 0)
                    {
                        // The start index goes back one each time, so the second search only looks
                        // in front of the '_' already found.
                        index = withoutEx.LastIndexOf('_', index - 1, index); // Search backward from the previous position
                        subCount++;
                    }

                    if (subCount == 2 && index >= 0)
                        return withoutEx.Substring(0, index);
                }

                return null;
            }
        }
        #endregion Public properties area

        #region Public methods area

        /// <summary>
        /// Fills in LAST TRACE for channels whose header still says zero traces by counting the
        /// traces in the data file. soilVelocity is not used here.
        /// </summary>
        public void CheckAndCorrectLastTrace(int swath, double soilVelocity)
        {
            // Holds the channel's file name without extension; the data and header extensions are
            // appended where each file is needed.
            string fileNameWithoutExtenstion = null;
            string error = null;
            ChannelData channel = null;

            // Channel indexes here are 0-based, while the file names use 1-based channel numbers,
            // hence channelIndex + 1 below.
            for (int channelIndex = 0; channelIndex < project.ChannelCountForCurrentSwath; channelIndex++)
            {
                fileNameWithoutExtenstion = ConstructSwathFileName(swath, channelIndex + 1);
                fileNameWithoutExtenstion = Path.Combine(project.ProjectDirectory, fileNameWithoutExtenstion);
                channel = project.GetChannelData(channelIndex);
                // Only channels that still report zero traces and have a data file on disk are
                // touched, so a header with a real count is never rewritten here.
                if (channel.TracesReceived == 0 && File.Exists(fileNameWithoutExtenstion + "." + Constants.DataFileExtension))
                {
                    FileInfo fileToCheck = new FileInfo(fileNameWithoutExtenstion + "." + Constants.DataFileExtension);
                    // Trace count = file bytes / samples / bytes per sample. For example,
                    // 2,048,000 bytes with 512 samples at 16 bit gives 2,048,000 / 512 / 2 = 2000
                    // traces. A partial trace at the end of the file is dropped by the integer
                    // division.
                    int totTraces = (int) (fileToCheck.Length / channel.Samples / (channel.BitMode / 8));
                    // The count is stored on the channel first, so later header writes, such as
                    // WriteHeaderFiles, also see the corrected value.
                    channel.TracesReceived = totTraces;
                    // UpdateHeaderFile changes only the LAST TRACE key and writes the rest of the
                    // parsed header back unchanged through the channel's data manager.
                    UpdateHeaderFile(fileNameWithoutExtenstion + "." + Constants.HeaderFileExtension, channel, "LAST TRACE", channel.TracesReceived.ToString(), out error);
                    Logger.WriteLog(LogLevelEnum.Info, string.Format("Updated last trace to {0} for channel {1}, swath {2}. Filename:{3}", totTraces, channel.ChannelIndex + 1, swath, fileNameWithoutExtenstion)  );
                }
            }
        }

        /// <summary>
        /// Ends a swath. Channels are flushed and closed first, then the cached trace/time rows are
        /// written, then the text files are closed. Header files are written last, so they hold the
        /// final trace counts. With removeSavedData the channel files and the position/marker files
        /// of this swath are deleted.
        /// </summary>
        public bool CloseSwath(int soilVelocity, bool writeRemainingData, out string error, bool removeSavedData = false)
        {
            error = null;
            // When GetChannels returns null, no channel is flushed or closed, but the text files
            // below are still closed.
            List<ChannelData> channels = project.GetChannels();
            if (channels != null)
            {
                foreach (ChannelData channel in channels)
                {
                    // CreateMissingTracesAndFlush makes the channels write out the traces they
                    // still hold before they are closed.
                    if (writeRemainingData)
                        channel.FlushData(ChannelData.FlushModeEnum.CreateMissingTracesAndFlush);

                    // removeSavedData is passed on, so each channel decides with it whether its
                    // saved data is removed as it closes.
                    channel.Close(removeSavedData);
                }
            }

            // This must run before TraceInfoFileHandle is closed below, or the cached rows are
            // lost.
            if (writeRemainingData)
                FlushData();

            string traceInfoFileName = null;
            string gpsDataFileName = null;
            string markerFileName = null;
            // The checks skip a handle that was never opened for this swath or no longer has a
            // writable stream.
            if (TraceInfoFileHandle != null && TraceInfoFileHandle.BaseStream != null && TraceInfoFileHandle.BaseStream.CanWrite)
            {
                // The file name is taken before closing, because it is needed for deleting the
                // file below.
                traceInfoFileName = ((FileStream)TraceInfoFileHandle.BaseStream).Name;
                TraceInfoFileHandle.Close();
            }

            // This handle is only opened for GPS swaths, so for total station and non-positioned
            // swaths this block does nothing.
            if (GpsDataFileHandle != null && GpsDataFileHandle.BaseStream != null && GpsDataFileHandle.BaseStream.CanWrite)
            {
                gpsDataFileName = ((FileStream)GpsDataFileHandle.BaseStream).Name;
                GpsDataFileHandle.Close();
            }

            // The marker file is opened for both positioning systems; with no positioning system
            // the handle is null and nothing is closed.
            if (MarkerFileHandle != null && MarkerFileHandle.BaseStream != null && MarkerFileHandle.BaseStream.CanWrite)
            {
                markerFileName = ((FileStream)MarkerFileHandle.BaseStream).Name;
                MarkerFileHandle.Close();
            }

            if (!removeSavedData)
            {
                // Headers are only rewritten when remaining data was written, so a swath that was
                // cut short keeps its earlier header.
                if (writeRemainingData && !WriteHeaderFiles(soilVelocity, out error))
                {
                    // The header error stays in error, so besides being logged it also makes
                    // CloseSwath return false.
                    Logger.WriteLog(LogLevelEnum.Error, error);
                }
            }
            else
            {
                // The position and marker files are only deleted when a trace/time handle was ever
                // opened, that is, for GPS swaths.
                if (TraceInfoFileHandle != null)
                {
                    if (traceInfoFileName != null && File.Exists(traceInfoFileName))
                        File.Delete(traceInfoFileName);

                    if (gpsDataFileName != null && File.Exists(gpsDataFileName))
                        File.Delete(gpsDataFileName);

                    if (markerFileName != null && File.Exists(markerFileName))
                        File.Delete(markerFileName);
                }
            }

            // Only a failed header write sets error here; closing streams and deleting files never
            // change the result.
            return String.IsNullOrEmpty(error);
        }

        
        // Reads the GPS data file and the trace and time file of a swath.
        // This function needs to run in a separate thread if the app needs to be responsive.
        public SuccessEnum CreateCoordinateAndTraceInformation(int swath, out string error)
        {
            error = null;
            // Create trace gps file
            //****************************************************************************************
            SuccessEnum ret = SuccessEnum.Success;
            string gpsDataFileName;
            string dateTimeFileName = null;
            // The .time and .gps names are fixed per swath, while the .cor name depends on the
            // project's positioning system.
            dateTimeFileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath, FilePathTypeEnum.ProjectPath);
            string traceXyzInfoFile = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath, FilePathTypeEnum.ProjectPath);
            gpsDataFileName = ConstructFileName(FileContentTypeEnum.GpsData, swath, FilePathTypeEnum.ProjectPath);

            // An existing .cor file is kept once as .corbak. If a backup already exists, the old
            // .cor is simply dropped before it is rebuilt.
            if (File.Exists(gpsDataFileName) && File.Exists(dateTimeFileName))
            {
                // Rename the old corr file and reconstruct
                if (File.Exists(traceXyzInfoFile))
                {
                    string backupFile = Path.ChangeExtension(traceXyzInfoFile, "corbak");
                    if (!File.Exists(backupFile))
                        File.Move(traceXyzInfoFile, backupFile);
                    else
                        File.Delete(traceXyzInfoFile);
                }
            }
            else if (!File.Exists(gpsDataFileName))
            {
                // A missing GPS file is only a warning. The final check below still turns it into
                // an error because error is set.
                ret = SuccessEnum.Warning;
                error = string.Format("GPS data file {0} cannot be found!\n", gpsDataFileName);
            }
            else
            {
                error = string.Format("Trace and time data file {0} cannot be found!\n", dateTimeFileName);
            }

            // Reading only starts when both source files exist, which is the only branch above
            // that leaves error unset.
            if (String.IsNullOrEmpty(error))
            {
                StreamReader gpsDataFile = null;
                StreamReader timeFile = null;
                StreamWriter traceInfoFile = null;
                string traceErrorMessage = null;
                string gpsErrorMessage = null;
                try
                {
                    gpsDataFile = new StreamReader(gpsDataFileName);
                    timeFile = new StreamReader(dateTimeFileName);
                    // The .cor file is created before any row is matched, so a run in which no GPS
                    // row finds a trace still leaves a file holding only the version line.
                    traceInfoFile = new StreamWriter(traceXyzInfoFile);
                    // The version line tells OpenCoordinateAndTraceInfo that times carry
                    // milliseconds, so it will not rebuild the file again.
                    traceInfoFile.WriteLine("VERSION:1");
                    TraceAndTimeInfo currentTraceTimeInfo = null;
                    GpsData gpsData;
                    // traceToWrite is the trace picked for the current GPS row; traceWritten is
                    // the last trace given a position. It starts at 0, so only trace numbers above
                    // 0 can be written.
                    uint traceToWrite = 0;
                    uint traceWritten = 0;
                    int row = 1;
                    double gpsSeconds;
                    double diff1, diff2;
                    TraceAndTimeInfo prevTrace;
                    bool first = true;
                    // Holds the current trace's seconds within the hour, possibly shifted by one
                    // hour by AdjustGpsTimesToBeComparable so it can be compared with the GPS
                    // seconds.
                    double hourToWriteToGps;

                    // Get first read trace and adjust gps time to comparable
                    currentTraceTimeInfo = ReadTraceNumberAndTime(timeFile, out traceErrorMessage);
                    hourToWriteToGps = 0;
                    if (currentTraceTimeInfo != null)
                        hourToWriteToGps = GetSecondsInHour(currentTraceTimeInfo.Time);
                    first = true;
                    // ReadGpsData returns null both at the end of the file and on a row it cannot
                    // parse, so either case ends the loop.
                    while ((gpsData = ReadGpsData(gpsDataFile, out gpsErrorMessage)) != null)
                    {
                        gpsSeconds = GetSecondsInHour(gpsData.Time);
                        // Undoes a jump across the hour boundary before comparing. See
                        // AdjustGpsTimesToBeComparable.
                        AdjustGpsTimesToBeComparable(gpsSeconds, ref hourToWriteToGps);

                        // The first GPS row always triggers a search. After that, a search only
                        // runs once the GPS time has passed the current trace time.
                        if (first || (currentTraceTimeInfo != null && hourToWriteToGps < gpsSeconds))
                        {
                            first = false;
                            // Moves forward through the trace file until the first trace that is
                            // not earlier than this GPS time. prevTrace keeps the trace just
                            // before it.
                            do
                            {
                                // On the first search prevTrace is the row read before the loop;
                                // later it is the last row read before the GPS time was passed.
                                prevTrace = currentTraceTimeInfo;
                                currentTraceTimeInfo = ReadTraceNumberAndTime(timeFile, out traceErrorMessage);
                                if (currentTraceTimeInfo != null)
                                    hourToWriteToGps = GetSecondsInHour(currentTraceTimeInfo.Time);
                                // Adjusted against the same GPS time, so a trace just after an
                                // hour change is still compared on the same scale.
                                AdjustGpsTimesToBeComparable(gpsSeconds, ref hourToWriteToGps);
                            }
                            while (gpsData != null && currentTraceTimeInfo != null && hourToWriteToGps < gpsSeconds);

                            // Assume start time on the gps is ok (+/- 1 second)
                            if (gpsData != null && currentTraceTimeInfo != null)
                            {
                                double prevTraceSeconds = GetSecondsInHour(prevTrace.Time);
                                AdjustGpsTimesToBeComparable(gpsSeconds, ref prevTraceSeconds);

                                // Whichever of the two neighbouring traces is closer in time gets
                                // this GPS position. For example, GPS 10.40 with traces at 10.30
                                // and 10.55 gives diff2 0.10 < diff1 0.15, so the earlier trace is
                                // chosen.
                                diff1 = Math.Abs(gpsSeconds - hourToWriteToGps);
                                // prevTrace is null only when no earlier trace exists; its
                                // distance is then set to Double.MaxValue so the later trace wins.
                                if (prevTrace != null)
                                    diff2 = Math.Abs(gpsSeconds - prevTraceSeconds);
                                else
                                    diff2 = Double.MaxValue;

                                // A tie goes to the later trace, because only a strictly smaller
                                // diff2 picks prevTrace.
                                if (diff2 < diff1)
                                    traceToWrite = prevTrace.TraceNumber;
                                else
                                    traceToWrite = currentTraceTimeInfo.TraceNumber;

                                // Trace numbers in the file only go up. A GPS row that maps to a
                                // trace already written is skipped, so each trace gets at most one
                                // position.
                                if (traceToWrite > traceWritten)
                                {
                                    // Writes one .cor row; its date and time are taken from the
                                    // GPS row, not from the trace it is paired with.
                                    WriteCoordinateInfo(traceInfoFile, traceToWrite, gpsData, out traceErrorMessage);
                                    traceWritten = traceToWrite;
                                }
                            }
                        }
                        // Counts GPS rows so a read error can be reported with its row number.
                        row++;
                    }
                    // A GPS row that fails to parse makes ReadGpsData return null, which ends the
                    // loop. The row number is then added to the message.
                    if (!String.IsNullOrEmpty(gpsErrorMessage))
                    {
                        gpsErrorMessage += string.Format(" at row {0}\n", row);
                        // traceErrorMessage is what gets reported below, so a GPS parse error
                        // reaches the caller through it, with its row number.
                        traceErrorMessage += gpsErrorMessage;
                    }

                }
                catch (Exception e)
                {
                    // A thrown exception sets the result to Error and is logged with its stack;
                    // the three streams are still closed in the finally block.
                    error += "Error during operation when creating coordinate info file:" + e.Message;
                    ret = SuccessEnum.Error;
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }
                finally
                {
                    // Each stream is closed here whether the loop ended normally or through an
                    // exception.
                    if (gpsDataFile != null && gpsDataFile.BaseStream.CanRead)
                    {
                        gpsDataFile.Close();
                    }

                    if (timeFile != null && timeFile.BaseStream.CanRead)
                    {
                        timeFile.Close();
                    }

                    if (traceInfoFile != null && traceInfoFile.BaseStream.CanWrite)
                    {
                        traceInfoFile.Close();
                    }
                }

                // Any read or write message turns the whole result into Error, even though the
                // .cor file already holds the rows written before the problem.
                if (!String.IsNullOrEmpty(traceErrorMessage))
                {
                    Logger.WriteLog(LogLevelEnum.Error, "Error during creation of coordinate and trace file:" + traceErrorMessage);
                    error = "Could not read gps file correctly:" + traceErrorMessage;
                    ret = SuccessEnum.Error;
                }
            }

            // Any message left over with Success (for example, a missing time file) is reported as
            // an error.
            if (ret == SuccessEnum.Success && !String.IsNullOrEmpty(error))
            {
                ret = SuccessEnum.Error;
                Logger.WriteLog(LogLevelEnum.Error, string.Format("Creation of coordinate info file {0} error:{1}", traceXyzInfoFile, error));
            }
            return ret;
        }
        
        /// <summary>
        /// Writes "&lt;lat/Y&gt;\t&lt;lon/X&gt;" with 6 decimals to center.ccc in the given
        /// directory. Nothing is written when center is null.
        /// </summary>
        public void CreateCenterCoordinateInfo(string directory, CoordinateTraceInfo center)
        {
            // Create center file
            //****************************************************************************************
            string fileName = ConstructFileName(FileContentTypeEnum.CenterFile, 0, FilePathTypeEnum.None);
            // The file goes to the directory the caller gives; the CombinedDirectory property is
            // not used here.
            fileName = Path.Combine(directory, fileName);
            StreamWriter trajFile = null;
            try
            {
                if (center != null)
                {
                    // An existing center file is deleted first, so the file always holds exactly
                    // the one line written below.
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                    trajFile = new StreamWriter(fileName);
                    // Y goes first and X second, the order GetCenterCoordinate reads back;
                    // invariant formatting keeps '.' as the decimal separator whatever the system
                    // culture.
                    trajFile.WriteLine(string.Format("{1}{0}{2}", '\t', Utility.ConvertToInvariantCultureFormat(center.LatitudeOrY, "F6"), Utility.ConvertToInvariantCultureFormat(center.LongitudeOrX, "F6")));
                    trajFile.Close();
                }
            }
            catch (Exception e)
            {
                // Errors are only logged; the method returns nothing, so the caller cannot tell
                // whether the file was written.
                Logger.WriteLog(LogLevelEnum.Error, e.Message, e);
            }
            finally
            {
                // Covers the case where WriteLine threw after the writer was opened, so the file
                // is not left open.
                if (trajFile != null && trajFile.BaseStream != null && trajFile.BaseStream.CanWrite)
                    trajFile.Close();
            }
        }

        /// <summary>
        /// Opens new files for a swath: one data file per channel, then the position and marker
        /// files for the positioning system, then the settings, header and channel order files. Any
        /// exception closes the swath again and deletes what was created.
        /// </summary>
        public bool CreateSwath(int soilVelocity, int swath, out string error)
        {
            error = null;
            string message, fileNameWithoutExtension = null;
            // i is the channel index the loop reached; after the loop it equals the channel count,
            // so the catch message names a real channel only when a channel step failed.
            int i = -1;

            // Called outside the try block, so an exception from GetChannels goes straight to the
            // caller without any cleanup.
            List<ChannelData> channels = project.GetChannels();
            try
            {
                // With no channel list, no files are opened and no settings, headers or order file
                // are written; error stays null and CreateSwath returns true.
                if (channels != null)
                {
                    for (i = 0; i < channels.Count; i++)
                    {
                        // File names use 1-based channel numbers: list index 0 gives "_A01", index
                        // 1 gives "_A02".
                        int channelNumber = i + 1;
                        fileNameWithoutExtension = ConstructSwathFileName(swath, channelNumber);
                        // ConstructSwathFileName returns a bare name, so this puts the project
                        // directory in front of it.
                        if (!Path.IsPathRooted(fileNameWithoutExtension))
                            fileNameWithoutExtension = Path.Combine(project.ProjectDirectory, fileNameWithoutExtension);
                        // Each channel gets its own handler, which owns the channel's data file
                        // for this swath and later writes its header file.
                        ChannelHandler handler = new ChannelHandler(channels[i], fileNameWithoutExtension);
                        channels[i].ChannelDataManager = handler;
                        // The handler refuses to overwrite an existing data file, and the
                        // exception sends control to the cleanup in the catch block.
                        if (!handler.CreateDataStorage(out error))
                        {
                            throw new Exception(error);
                        }
                    }

                    switch (project.PositioningSystem)
                    {
                        case PositioningSystemEnum.TotalStation:
                            {
                                fileNameWithoutExtension = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath, FilePathTypeEnum.ProjectPath);
                                // An existing file only records an error and does not throw; the
                                // marker file below is still checked, but the settings, header and
                                // order steps are then skipped.
                                if (File.Exists(fileNameWithoutExtension))
                                {
                                    error = string.Format("Trace and coordinate file {0} already exists. Can not continue!\n", fileNameWithoutExtension);
                                    Logger.WriteLog(LogLevelEnum.Error, error);
                                }
                                else
                                {
                                    // For a total station the .tsp file is written through
                                    // TraceInfoFileHandle. The setup count is stored as the
                                    // position id in its header.
                                    CreateAndPopulateTraceCoordinateFileForTotalStation(fileNameWithoutExtension, project.TotalStationSetups.Count, out error);
                                }

                                fileNameWithoutExtension = ConstructFileName(FileContentTypeEnum.MarkerData, swath, FilePathTypeEnum.ProjectPath);
                                if (File.Exists(fileNameWithoutExtension))
                                {
                                    error = string.Format("Marker data file {0} already exists. Can not continue!\n", fileNameWithoutExtension);
                                    Logger.WriteLog(LogLevelEnum.Error, error);
                                }
                                else
                                {
                                    // false means overwrite, but this branch is only reached when
                                    // the file does not exist yet.
                                    MarkerFileHandle = new StreamWriter(fileNameWithoutExtension, false);
                                }

                            }
                            break;

                        case PositioningSystemEnum.GPS:
                            {
                                fileNameWithoutExtension = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath, FilePathTypeEnum.ProjectPath);
                                if (File.Exists(fileNameWithoutExtension))
                                {
                                    error = string.Format("Trace and time file {0} already exists. Can not continue!\n", fileNameWithoutExtension);
                                    Logger.WriteLog(LogLevelEnum.Error, error);
                                }
                                else
                                {
                                    // For GPS the trace/time file is written through the same
                                    // TraceInfoFileHandle that a total station uses for its .tsp
                                    // file.
                                    TraceInfoFileHandle = new StreamWriter(fileNameWithoutExtension, false);
                                }
                                fileNameWithoutExtension = ConstructFileName(FileContentTypeEnum.GpsData, swath, FilePathTypeEnum.ProjectPath);
                                if (File.Exists(fileNameWithoutExtension))
                                {
                                    error = string.Format("GPS data file {0} already exists. Can not continue!\n", fileNameWithoutExtension);
                                    Logger.WriteLog(LogLevelEnum.Error, error);
                                }
                                else
                                {
                                    // The .gps file receives raw fixes during recording; the .cor
                                    // file is not written here but built later from .gps and
                                    // .time.
                                    GpsDataFileHandle = new StreamWriter(fileNameWithoutExtension, false);
                                }

                                fileNameWithoutExtension = ConstructFileName(FileContentTypeEnum.MarkerData, swath, FilePathTypeEnum.ProjectPath);
                                if (File.Exists(fileNameWithoutExtension))
                                {
                                    error = string.Format("Marker data file {0} already exists. Can not continue!\n", fileNameWithoutExtension);
                                    Logger.WriteLog(LogLevelEnum.Error, error);
                                }
                                else
                                {
                                    MarkerFileHandle = new StreamWriter(fileNameWithoutExtension, false);
                                }
                            }
                            break;

                        // With no positioning system no position or marker files are opened, so
                        // the Write* methods for them return false.
                        default:
                            // Clears handles left over from an earlier swath, so for this swath
                            // the position and marker writers return false instead of writing to
                            // old files.
                            TraceInfoFileHandle = null;
                            GpsDataFileHandle = null;
                            MarkerFileHandle = null;
                            break;

                    }

                    // Each later step only runs if nothing has failed so far. error collects the
                    // messages.
                    if (!WriteProjectSettings(out message))
                        error += message;

                    // Headers are written now with the values known at the start, and rewritten by
                    // CloseSwath when it writes the remaining data.
                    if (String.IsNullOrEmpty(error) && !WriteHeaderFiles(soilVelocity, out message))
                        error += message;

                    // The .ord file is what GetSwaths lists, so a swath whose order file was not
                    // written does not appear in the swath list.
                    if (String.IsNullOrEmpty(error) && !WriteChannelOrderFile(swath, out message))
                        error += message;

                }
            }
            catch (Exception e)
            {
                // error is replaced, so the caller only sees the exception's message, not messages
                // gathered before it.
                error = "Could not create files for project. Error:" + e.Message;
                string errMessage = string.Format("Error during creation of channel handler instances for channel index {0}: {1}", i, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, errMessage, e);
                // Cleanup writes nothing (writeRemainingData is false) and removes saved data; its
                // own error message is not used.
                CloseSwath(soilVelocity, false, out message, true);
            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Deletes every file of the listed swaths. An error on one swath is recorded, and the loop
        /// goes on with the next swath.
        /// </summary>
        public bool DeleteSwath(List<SwathInfo> swathsToDelete, out string error)
        {
            error = null;
            string fileNameWithoutExtenstion;

            // Each swath is handled in its own try block, so a failure on one swath does not stop
            // the rest; the list itself must not be null.
            foreach (SwathInfo info in swathsToDelete)
            {
                try
                {
                    // Channel number 0 gives the pattern "<name>_<swath>_A*", which matches the
                    // data and header files of all channels.
                    fileNameWithoutExtenstion = ConstructSwathFileName(info.SwathNumber, 0);
                    string[] fileList = Directory.GetFiles(project.ProjectDirectory, fileNameWithoutExtenstion);
                    if ( fileList != null && fileList.Length > 0)
                    {
                        for (int i = 0; i < fileList.Length; i++)
                        {
                            File.Delete(fileList[i]);
                        }
                    }
                    fileNameWithoutExtenstion = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, info.SwathNumber, FilePathTypeEnum.ProjectPath);
                    // File.Delete does nothing for a missing file, so swaths without a given file
                    // type go through here without error.
                    File.Delete(fileNameWithoutExtenstion);
                    fileNameWithoutExtenstion = ConstructFileName(FileContentTypeEnum.MarkerData, info.SwathNumber, FilePathTypeEnum.ProjectPath);
                    File.Delete(fileNameWithoutExtenstion);
                    fileNameWithoutExtenstion = ConstructFileName(FileContentTypeEnum.GpsData, info.SwathNumber, FilePathTypeEnum.ProjectPath);
                    File.Delete(fileNameWithoutExtenstion);
                    // With no positioning system this name is null and the delete is skipped;
                    // File.Delete throws on a null path.
                    fileNameWithoutExtenstion = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, info.SwathNumber, FilePathTypeEnum.ProjectPath);
                    if (fileNameWithoutExtenstion != null)
                        File.Delete(fileNameWithoutExtenstion);
                    fileNameWithoutExtenstion = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, info.SwathNumber, FilePathTypeEnum.ProjectPath);
                    File.Delete(fileNameWithoutExtenstion);
                }
                catch (Exception e)
                {
                    // Messages for several swaths are appended one after another in error.
                    error += string.Format("Swath {0}: Cannot delete all files. Error:{1}", info.SwathNumber, e.Message);
                    // error holds every message so far, so each log line also repeats the messages
                    // of earlier failed swaths.
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }
            }
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// An empty .cor or .tsp file counts as missing.
        /// </summary>
        public bool DoesCoordinateAndTraceInformationExist(int swath)
        {
            // With no positioning system the name is null, File.Exists(null) is false, and the
            // method returns false.
            string fileNameWithoutExtenstion = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swath, FilePathTypeEnum.ProjectPath);
            if (File.Exists(fileNameWithoutExtenstion))
            {
                FileInfo fileInfo = new FileInfo(fileNameWithoutExtenstion);
                if (fileInfo != null && fileInfo.Length > 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True only when the directory exists and holds at least one file directly in it;
        /// subdirectories and their files do not count.
        /// </summary>
        public bool DoesCombinedDirectoryExistWithFiles(string combinedDirectory)
        {
            return (Directory.Exists(combinedDirectory) && Directory.GetFiles(combinedDirectory).Length > 0);
        }

        /// <summary>
        /// Reads the first *.ccc file in the directory. The last valid "Y\tX" line wins, and a line
        /// that fails to parse sets the result back to null.
        /// </summary>
        public CoordinateTraceInfo GetCenterCoordinate(string combinedDirectory)
        {
            CoordinateTraceInfo ret = null;
            
            string pattern = "*.ccc";
            // Any *.ccc file counts, not only center.ccc; with several, the first returned is
            // read. This call sits outside the try block, so a missing directory throws to the
            // caller.
            string[] fileList = Directory.GetFiles(combinedDirectory, pattern);
            if (fileList != null && fileList.Length > 0)
            {
                try
                {
                    // FileShare.ReadWrite lets the file be read while another process or writer
                    // still has it open.
                    using (FileStream fileHandle = File.Open(fileList[0], FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        StreamReader file = new StreamReader(fileHandle);
                        string[] fields;
                        while (!file.EndOfStream)
                        {
                            // Lines without exactly two tab-separated fields, such as blank lines,
                            // are skipped and keep the result of the previous line.
                            fields = file.ReadLine().Split('\t');
                            if (fields != null && fields.Length == 2)
                            {
                                ret = new CoordinateTraceInfo();
                                // The out arguments fill the new object's fields directly; if
                                // either value fails to parse, the whole result for this line is
                                // dropped.
                                if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[0], out ret.LatitudeOrY) || !Utility.TryConvertToDoubleFromInvariantCulture(fields[1], out ret.LongitudeOrX))
                                    ret = null;
                            }
                        }
                        fileHandle.Close();
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Could not read center file {0}. Error:{1}", fileList[0], e.Message), e);
                }
            }
            
            return ret;
        }

        /// <summary>
        /// Adds up the sizes of the combined .ipr files of the given swaths in combinedPath. Swaths
        /// without a file add nothing.
        /// </summary>
        public long GetCombinedBinaryDataSize(string combinedPath, List<int> swaths)
        {
            long size = 0;
            if (swaths != null && swaths.Count > 0)
            {
                string savePath = CombinedDirectory;
                // CombinedDirectory is swapped in for a while so ConstructFileName points at
                // combinedPath. The finally block restores it, even after an exception.
                CombinedDirectory = combinedPath;
                int swath = 0;
                FileInfo fileInfo = null;

                try
                {
                    for (int i = 0; i < swaths.Count; i++)
                    {
                        swath = swaths[i];
                        // Only the combined .ipr trace file is counted; the combined header and
                        // position files do not add to the size.
                        string tracesFileName = ConstructFileName(FileContentTypeEnum.CombinedDataFile16bit, swath, FilePathTypeEnum.CombinedDirectory);
                        if (File.Exists(tracesFileName))
                        {
                            fileInfo = new FileInfo(tracesFileName);
                            size += fileInfo.Length;
                        }
                    }
                    

                }
                catch (Exception e)
                {
                    // After an exception, the sizes added before it are still returned, so the
                    // total may be partial.
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Cannot get binary file size for swath {0}:{1}", swath, e.Message), e);
                }
                finally
                {
                    CombinedDirectory = savePath;
                }
            } // End if

            return size;

        }

        

        /// <summary>
        /// Reads $VERSION from the first *.tsp file in the project. Returns 0 when there is no file
        /// or no version.
        /// </summary>
        public int GetTotalStationPositionDataVersion()
        {
            int ret = 0;
            try
            {
                string searchPattern = "*.tsp";
                // Any .tsp file of the project is read, so the version found in one swath's file
                // stands for the whole project.
                string[] files = Directory.GetFiles(project.ProjectDirectory, searchPattern);
                if (files.Length > 0)
                {
                    StreamReader handle = new StreamReader(files[0]);
                    // The key includes the '$', matching the "$VERSION:2" line that
                    // CreateAndPopulateTraceCoordinateFileForTotalStation writes.
                    string str = Utility.ReadValue(handle, "$VERSION");
                    if (!String.IsNullOrEmpty(str))
                    {
                        // A value that fails to parse sets ret to 0, the same as when no version
                        // is found.
                        Int32.TryParse(str, out ret);
                    }
                    handle.Close();
                }
            }
            catch (Exception e)
            {
                // Errors are only logged, and 0 is returned, the same value as for a project
                // without a version.
                Logger.WriteLog(LogLevelEnum.Error, string.Format("Could not determine total station data version, which is usewd to determine coordinate orientation (left- or right-handed). Error:{0}", e.Message), e);
            }
            return ret;
        }

        /// <summary>
        /// Returns one more than the highest swath number among the data files, or 1 when there are
        /// none. Returns -1 when the name is blank or the directory is missing.
        /// </summary>
        public int GetNextSwathNumber(out string error)
        {
            error = null;
            int swath = 0;
            // project.Name is the prefix of every swath file name, so without it no existing swath
            // can be recognised.
            if (String.IsNullOrEmpty(project.Name))
            {
                error = "Project name is blank. Please provide a project name and try again!";
                return -1;
            }

            if (Directory.Exists(project.ProjectDirectory))
            {
                // Names look like "<name>_NNN_A01". For name "Site", index 4 must not be a digit,
                // "NNN" is taken from 5..7, and index 8 must not be a digit.
                int projectNameIndex = project.Name.Length;
                // The index just after the project name, the '_' and three digits. For "Site"
                // (length 4) this is 8.
                int swathNumberEndIndex = project.Name.Length + 4;

                string numberString;
                string test;
                // Only data files count, so a swath whose data file has been deleted no longer
                // holds its number, and that number can be given out again.
                string[] projectFiles = Directory.GetFiles(project.ProjectDirectory, "*." + Constants.DataFileExtension);
                
                if (projectFiles != null && projectFiles.Length > 0 )
                {
                    for (int i = 0; i < projectFiles.Length; i++)
                    {
                        test = Path.GetFileNameWithoutExtension(projectFiles[i]);
                        // Files shorter than the name plus four characters cannot hold a
                        // three-digit number and are passed over.
                        if (test.Length >= swathNumberEndIndex)
                        {
                            // Only character positions are checked; the text before them is not
                            // compared with the project name.
                            numberString = test.Substring(projectNameIndex + 1, 3);
                            // A digit right after the project name means the file belongs to a
                            // longer project name, for example "Site2_...".
                            if (!char.IsDigit(test[projectNameIndex]))
                            {
                                // A digit after the three-digit number would mean a swath number
                                // with more digits, so such files are left out.
                                if (test.Length <= swathNumberEndIndex || !char.IsDigit(test[swathNumberEndIndex]))
                                {
                                    int swathNumber;
                                    // Values that do not parse are skipped. swath ends up one
                                    // above the highest number, for example data files with 001,
                                    // 004 and 002 give 5.
                                    if (Int32.TryParse(numberString, out swathNumber) && swathNumber >= swath)
                                    {
                                        swath = swathNumber + 1;
                                    }
                                }
                            }
                        }
                    }
                }
                if (swath == 0)
                    swath = 1;
            }
            else
            {
                error = "The project directory doesn't exist:" + project.ProjectDirectory;
                return -1;
            }

            return swath;
        }

        /// <summary>
        /// Reads channel 1's header for the swath length and adds up the sizes of all files of the
        /// swath. Returns null on any error, including a blank project name.
        /// </summary>
        public SwathInfo GetSwathInfo(int swathNumber, out string error)
        {
            error = null;
            SwathInfo ret = null;

            if (String.IsNullOrEmpty(project.Name))
            {
                error = "Project name is blank. Please provide a project name and try again!";
            }
            else if (Directory.Exists(project.ProjectDirectory))
            {
                string fileNameWithoutExtenstion = ConstructSwathFileName(swathNumber, 1);
                fileNameWithoutExtenstion = Path.Combine(project.ProjectDirectory, fileNameWithoutExtenstion) + "." + Constants.HeaderFileExtension;

                // readDataForChannelOnly is true, so only the channel keys and STOP POSITION are
                // read and the project itself is not changed.
                ChannelHeaderData channelHeaderData = ReadHeaderFile(fileNameWithoutExtenstion, true);
                // ReadHeaderFile always returns an object; when STOP POSITION could not be read,
                // SwathLength keeps its initial value.
                if (channelHeaderData != null)
                {
                    try
                    {
                        ret = new SwathInfo(swathNumber);
                        ret.Length = channelHeaderData.SwathLength;

                        // Get swath file sizes
                        string pattern = string.Format("{0}_{1:000}*.*", project.Name, swathNumber);
                        string[] files = Directory.GetFiles(project.ProjectDirectory, pattern);
                        if (files != null && files.Length > 0)
                        {
                            FileInfo fileInfo;
                            foreach (string file in files)
                            {
                                fileInfo = new FileInfo(file);
                                ret.DataSize += fileInfo.Length;
                            }
                        }
                    }
                    catch (Exception e)
                    {

                        error = string.Format("Error during retrieval of swath info for swath {0}:{1}", swathNumber, e.Message);
                        Logger.WriteLog(LogLevelEnum.Error, error, e);
                    }
                }
            }

            if (String.IsNullOrEmpty(error))
                return ret;
            else
                return null;
        }

        /// <summary>
        /// Lists swaths from the .ord files, which CreateSwath writes for every swath. swathNumber
        /// &gt; 0 picks only that swath. 0 stops after the first match. Values below 0 list all.
        /// </summary>
        public List<SwathInfo> GetSwaths(int swathNumber, bool readTotalStationSetupPositionIndex = false)
        {
            // Stays null when the name is blank or the directory is missing; an empty list means
            // the directory holds no .ord files.
            List<SwathInfo> ret = null;
            string error = null;

            if (String.IsNullOrEmpty(project.Name))
            {
                error = "Project name is blank. Please provide a project name and try again!";
            }
            else if (Directory.Exists(project.ProjectDirectory))
            {
                int projectNameIndex = project.Name.Length;
                int swathNumberEndIndex = project.Name.Length + 4;

                string numberString;
                string test;
                string[] posFiles = Directory.GetFiles(project.ProjectDirectory, "*.ord");

                if (posFiles != null)
                {
                    ret = new List<SwathInfo>();
                    for (int i = 0; i < posFiles.Length; i++)
                    {
                        test = Path.GetFileNameWithoutExtension(posFiles[i]);
                        if (test.Length >= swathNumberEndIndex)
                        {
                            numberString = test.Substring(projectNameIndex + 1, 3);
                            if (!char.IsDigit(test[projectNameIndex]))
                            {
                                if (test.Length <= swathNumberEndIndex || !char.IsDigit(test[swathNumberEndIndex]))
                                {
                                    int number;
                                    if (Int32.TryParse(numberString, out number))
                                    {
                                        if (swathNumber <= 0 || swathNumber == number)
                                        {
                                            FileInfo fileInfo = new FileInfo(posFiles[i]);
                                            // The swath's date is the creation time of its .ord
                                            // file, which CreateSwath writes when the swath
                                            // starts.
                                            SwathInfo swathInfo = new SwathInfo(number, fileInfo.CreationTime);
                                            if (readTotalStationSetupPositionIndex)
                                            {
                                                // Reading only the header gives a total station
                                                // swath's setup index quickly; for a GPS project
                                                // this call may still rebuild the .cor file.
                                                List<CoordinateTraceInfo> coordinateList = OpenCoordinateAndTraceInfo(number, out int totalStationSetupPositionId, out error, true, true); // Read only header
                                                // error is shared across the loop, so a failure for
                                                // one swath is also in the log line written at the
                                                // end.
                                                if (String.IsNullOrEmpty(error))
                                                    swathInfo.TotalStationSetupIndex = totalStationSetupPositionId;
                                            }
                                            ret.Add(swathInfo);
                                        }
                                    }
                                }
                            }
                        }
                        // Only swathNumber 0 stops early. A negative value keeps going.
                        if (swathNumber == 0 && ret.Count == 1)
                            break;
                    }
                }
            }
            else
            {
                error = "The project directory doesn't exist:" + project.ProjectDirectory;
            }

            // Logged at Info level; the caller only notices through a null list.
            if (!String.IsNullOrEmpty(error))
                Logger.WriteLog(LogLevelEnum.Info, "Get swath list error:" + error);

            return ret;
        }
        
        // Opens swath files (only header info) All channels. If updateStatus is false, don't update project status.
        public List<ChannelData> OpenSwath(int swathNumber, out string error, bool updateStatus = true)
        {
            error = null;

            List<ChannelData> ret = null;
            int channelNumber = 1;
            string headerFile = null;
            try
            {
                ChannelHeaderData channelHeaderData = new ChannelHeaderData();
                string fileNameWithoutExtenstion = ConstructSwathFileName(swathNumber, channelNumber);
                // headerFile is only built for the error message; the headers themselves are read
                // inside CreateChannelDataFromHeaderInformation.
                headerFile = Path.Combine(project.ProjectDirectory, fileNameWithoutExtenstion) + "." + Constants.HeaderFileExtension;
                // Builds ChannelData for every channel from the swath's headers and .ord file; no
                // data file is opened here.
                ret = CreateChannelDataFromHeaderInformation(swathNumber, out error);
                
                if (updateStatus)
                {
                    project.ProjectStatus.Swath = swathNumber;
                }
                // Markers are replaced even when the header read failed, and a missing marker file
                // sets them to null.
                project.Markers = ReadMarkers(swathNumber);
            }
            catch (Exception e)
            {
                error = string.Format("Could not open swath file {0} for reading. Error:{1}", headerFile, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            // Any error gives null, even though some channels may already have been built.
            if (!String.IsNullOrEmpty(error))
                return null;
            return ret;
        }

        /// <summary>
        /// Reads the positions of a swath. For GPS a missing or unversioned .cor file is first
        /// rebuilt from the .gps and .time files. For a total station the .tsp header gives the
        /// zero-based setup index. Returns null when any error is recorded.
        /// </summary>
        public List<CoordinateTraceInfo> OpenCoordinateAndTraceInfo(int swathNumber, out int totalStationPositionIndex, out string error, bool readOnlyHeaderInformation = false, bool performReconstructionOnOldVersions = true)
        {
            error = null;

            List<CoordinateTraceInfo> ret = null;
            // Stays 0 for GPS projects, which have no total station setup.
            totalStationPositionIndex = 0;
            string corFileName = "";
            try
            {
                // 6 columns is the total station row layout (trace, X, Y, Z, time, status). GPS
                // rows have 10.
                int columnCount = 6;
                CoordinateTraceInfo info = null;

                switch (project.PositioningSystem)
                {
                    case PositioningSystemEnum.GPS:
                        {
                            columnCount = 10;
                            corFileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swathNumber, FilePathTypeEnum.ProjectPath);
                            if (!File.Exists(corFileName))
                            {
                                // A rebuild from the .gps and .time files is tried; if the file
                                // exists afterwards it is still read below, but a recorded error
                                // makes the method return null.
                                if (CreateCoordinateAndTraceInformation(swathNumber, out error) != SuccessEnum.Success)
                                {
                                    error = string.Format("File for coordinate/trace info doesn't exist! File name:{0}", corFileName);
                                }
                            }

                            if (File.Exists(corFileName))
                            {
                                ret = new List<CoordinateTraceInfo>();
                                
                                int row = 1;
                                int error_count = 0;
                                using (FileStream fileHandle = File.Open(corFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    string line;
                                    string[] fields;
                                    DateTime date;
                                    DateTime time;
                                    int gpsFix = 1;
                                    // 0 means the file has no VERSION line, which marks a file
                                    // written before times carried milliseconds.
                                    int version = 0;

                                    StreamReader file = new StreamReader(fileHandle);
                                    if (!file.EndOfStream)
                                    {
                                        line = file.ReadLine();
                                        // A first line without VERSION is a data row. Reading goes
                                        // back to the start, and the buffer is dropped so that row
                                        // is read again.
                                        if (line != null && !Int32.TryParse(Utility.ReadValue(line, "VERSION"), out version))
                                        {
                                            version = 0; // No version info, rewind
                                            fileHandle.Position = 0;
                                            file.DiscardBufferedData();
                                        }
                                    }

                                    // Unversioned .cor files only have times to the second, so
                                    // they are rebuilt once. The recursive call passes false so it
                                    // cannot loop.
                                    if (performReconstructionOnOldVersions && version == 0)
                                    {
                                        Logger.WriteLog(LogLevelEnum.Info, string.Format("Coordinate and trace file shall be recreated!"));
                                        // Time is only in seconds. cor file doesn't contain millisecond timing, we need to recreate again
                                        fileHandle.Close();
                                        // The file is closed first so the rebuild can move it to
                                        // .corbak and write a new one.
                                        if (CreateCoordinateAndTraceInformation(swathNumber, out error) != SuccessEnum.Error)
                                        {
                                            ret = OpenCoordinateAndTraceInfo(swathNumber, out totalStationPositionIndex, out error, readOnlyHeaderInformation, false); // Take away rewrite flag so we don't recreate once again
                                        }
                                    }
                                    else
                                    {
                                        string gpsTimeFraction = null;
                                        // Reading stops after 10 bad rows. Rows already read are
                                        // kept, but error makes the method return null.
                                        while (!file.EndOfStream && error_count < 10)
                                        {
                                            line = file.ReadLine();
                                            fields = line.Split('\t');
                                            if (fields != null && (fields.Length == columnCount || fields.Length == 14)) // only coordinate data. If 14 contains also assumed and calculated camera positions
                                            {
                                                if (!DateTime.TryParseExact(fields[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                                                {
                                                    error += string.Format("Cannot read date value at row {0}! Read value:{1}\n", row, fields[1]);
                                                }
                                                else
                                                {
                                                    // Convert.ToUInt32 throws on a bad trace number,
                                                    // which ends the whole read through the catch block.
                                                    info = new CoordinateTraceInfo() { TraceNumber = Convert.ToUInt32(fields[0]), DateAndTime = date };
                                                }

                                                if (info == null)
                                                {
                                                    row++;
                                                    continue;
                                                }

                                                if ( gpsTimeFraction == null)
                                                {
                                                    // The time format is fitted to the length of the
                                                    // first time field. For example, "12:30:45:123" (12
                                                    // characters) gives "HH:mm:ss:FFF". Later rows must
                                                    // have a fraction of the same length.
                                                    gpsTimeFraction = "HH:mm:ss:FFFFFF".Substring(0, fields[2].Length);
                                                }
                                                if (!DateTime.TryParseExact(fields[2], gpsTimeFraction, CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                                                {
                                                    error += string.Format("Cannot read time value at row {0}! Read value:{1}\n", row, fields[2]);
                                                }
                                                // A time that fails to parse comes out as
                                                // DateTime.MinValue, whose time of day is zero, so
                                                // nothing is added.
                                                info.DateAndTime = info.DateAndTime.Add(time.TimeOfDay);

                                                if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[3], out info.LatitudeOrY))
                                                {
                                                    error_count++;
                                                    error += string.Format("Cannot convert latitude field value '{0}' in row {1}", fields[3], row);
                                                }
                                                // Coordinates are stored as absolute values with N/S
                                                // and E/W letters, so the sign comes back here.
                                                if (fields[4] == "S")
                                                    info.LatitudeOrY = -info.LatitudeOrY;

                                                if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[5], out info.LongitudeOrX))
                                                {
                                                    error_count++;
                                                    error += string.Format("Cannot convert longitude field value '{0}' in row {1}", fields[5], row);
                                                }
                                                if (fields[6] == "W")
                                                    info.LongitudeOrX = -info.LongitudeOrX;

                                                if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[7], out info.AltitudeOrZ))
                                                {
                                                    error_count++;
                                                    error += string.Format("Cannot convert altitude field value '{0}' in row {1}", fields[7], row);
                                                }

                                                // Field 8 is the 'M' altitude unit and is not read.
                                                // Field 9 is the fix quality.
                                                if (!Int32.TryParse(fields[9], out gpsFix))
                                                {
                                                    error_count++;
                                                    error += string.Format("Cannot convert GPS fix field value '{0}' in row {1}", fields[9], row);
                                                }
                                                else
                                                {
                                                    info.GpsFix = (byte)gpsFix;
                                                }
                                                // Rows with conversion errors are still added; each
                                                // error only counts toward the stop after 10.
                                                ret.Add(info);
                                            }
                                            else
                                            {
                                                Logger.WriteLog(LogLevelEnum.Warning, string.Format("Coordinate and trace file warning. Line # {0} containsed {1} fields. Expected count:{2}", row, fields == null ? 0 : fields.Length, "10 or 14"));
                                                error_count++;
                                            }
                                            row++;
                                        }
                                        fileHandle.Close();
                                    }
                                }
                            }
                        }
                        break;

                    case PositioningSystemEnum.TotalStation:
                        {
                            corFileName = ConstructFileName(FileContentTypeEnum.CoordinateAndTraceInfo, swathNumber, FilePathTypeEnum.ProjectPath);
                            if (!File.Exists(corFileName))
                            {
                                error = string.Format("Can not open coordinate/trace info file for swath {0}. File {1} doesn't exist!", swathNumber, corFileName);
                            }
                            else
                            {
                                ret = new List<CoordinateTraceInfo>();

                                int row = 1;
                                int error_count = 0;
                                
                                double holder;
                                using (FileStream fileHandle = File.Open(corFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                                {
                                    string[] fields;

                                    StreamReader file = new StreamReader(fileHandle);
                                    string str = Utility.ReadValue(file, "$VERSION");
                                    // The version must be 1 or 2. The next two lines (date and time)
                                    // are skipped to reach "$TS Position".
                                    if (Int32.TryParse(str, out int version))
                                    {
                                        if (!String.IsNullOrEmpty(str) && Int32.TryParse(str, out version) && (version == 1 || version == 2))
                                        {
                                            file.ReadLine(); // Read the date row
                                            file.ReadLine();// Read the time row
                                            // CreateSwath writes the number of setups at swath
                                            // start as "$TS Position", so after the -1 below this
                                            // is the index of the latest setup at that time.
                                            str = Utility.ReadValue(file, "$TS Position");
                                            if (!Int32.TryParse(str, out totalStationPositionIndex))
                                            {
                                                Logger.WriteLog(LogLevelEnum.Error, "Could not read and interpret total station number from pos file");
                                            }
                                            else
                                            {
                                                // The file stores the position 1-based, and callers
                                                // get it 0-based.
                                                totalStationPositionIndex -= 1;
                                            }
                                            file.ReadLine(); // Skip the header information line

                                        }
                                        else
                                        {
                                            if (version != 0)
                                                error += string.Format("Total station position file has file format version {0}, which isn't supported. Version must be 1 or 2. File {1}\n", version, corFileName);
                                            else
                                                error += string.Format("Could not read version information from positioning file {0}. Read value:{1}\n", corFileName, str == null ? "Nothing" : str);
                                        }
                                        // readOnlyHeaderInformation stops after the header so
                                        // swath lists can get the setup index quickly.
                                        if (!readOnlyHeaderInformation && String.IsNullOrEmpty(error))
                                        {
                                            // Rows with the wrong field count are only logged here
                                            // and not counted, so the limit of 10 applies to
                                            // coordinate parse errors only.
                                            while (!file.EndOfStream && error_count < 10)
                                            {
                                                fields = file.ReadLine().Split('\t');
                                                if (fields != null && fields.Length == columnCount)
                                                {
                                                    info = new CoordinateTraceInfo() { TraceNumber = Convert.ToUInt32(fields[0]) };
                                                    DateTime today = DateTime.Today;
                                                    // Only the time of day is in the file, so it is
                                                    // placed on today's date.
                                                    info.DateAndTime = today.AddHours(DateTime.ParseExact(fields[4], "HH:mm:ss:fff", CultureInfo.InvariantCulture).TimeOfDay.TotalHours);
  
                                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[1], out info.LongitudeOrX))
                                                    {
                                                        error_count++;
                                                        error += string.Format("Cannot convert x coordinate field value '{0}' in row {1}", fields[3], row);
                                                    }
                                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[2], out info.LatitudeOrY))
                                                    {
                                                        error_count++;
                                                        error += string.Format("Cannot convert y coordinate field value '{0}' in row {1}", fields[5], row);
                                                    }
                                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[3], out info.AltitudeOrZ))
                                                    {
                                                        error_count++;
                                                        error += string.Format("Cannot convert z coordinate field value '{0}' in row {1}", fields[7], row);
                                                    }

                                                    // For left-handed setups X and Y are swapped, so
                                                    // positions come out right-handed.
                                                    if (project.CoordinateOrientationForTotalStation == CoordinateOrientationForTotalStationEnum.LeftHanded)
                                                    {
                                                        holder = info.LongitudeOrX;
                                                        info.LongitudeOrX = info.LatitudeOrY;
                                                        info.LatitudeOrY = holder;
                                                    }

                                                    // Imperial coordinates are converted to meters. All
                                                    // later processing works in meters.
                                                    if (project.UnitSystemForTotalStation == UnitSystemEnum.Imperial)
                                                    {
                                                        info.LongitudeOrX = Utility.ConvertToMeterFromMeterOrFeet(project.UnitSystemForTotalStation, info.LongitudeOrX);
                                                        info.LatitudeOrY = Utility.ConvertToMeterFromMeterOrFeet(project.UnitSystemForTotalStation, info.LatitudeOrY);
                                                        info.AltitudeOrZ = Utility.ConvertToMeterFromMeterOrFeet(project.UnitSystemForTotalStation, info.AltitudeOrZ);
                                                    }
                                                    ret.Add(info);
                                                }
                                                else
                                                {
                                                    Logger.WriteLog(LogLevelEnum.Warning, string.Format("Coordinate and trace file warning. Line # {0} containsed {1} fields. Expected count:{2}", row, fields == null ? 0 : fields.Length, columnCount));
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        error += string.Format("Could not read version information from file {0}.", corFileName);
                                        Logger.WriteLog(LogLevelEnum.Error, error);
                                    }
                                    fileHandle.Close();
                                } // End using
                            } // End else File exist
                        }
                        break;
                }
            }
            catch (Exception e)
            {
                // A thrown exception replaces every message collected so far, and the method
                // returns null.
                error = string.Format("Could not open coordinate and trace file for swath {0} for reading. File:{1}.\nError:{2}", swathNumber, corFileName, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            if (!String.IsNullOrEmpty(error))
                return null;
            return ret;
        }

        /// <summary>
        /// Reads the .time rows "trace\tyyyy-MM-dd\tHH:mm:ss:FFFFFF". Unlike the other readers,
        /// this returns the parsed list even when error is set.
        /// </summary>
        public List<TraceTimeInfo> OpenTraceAndTimeData(int swathNumber, out string error)
        {
            error = null;
            List<TraceTimeInfo> ret = null;

            try
            {
                string corFileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swathNumber, FilePathTypeEnum.ProjectPath); ;
                if (!File.Exists(corFileName))
                {
                    // ret stays null here, so a missing file gives both null and an error.
                    error = string.Format("File for trace and time info info doesn't exist! File name:{0}", corFileName);
                }
                else
                {
                    ret = new List<TraceTimeInfo>();
                    int row = 1;
                    
                    int error_count = 0;
                    using (FileStream fileHandle = File.Open(corFileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        string line;
                        string[] fields;
                        DateTime date, time;
                        uint trace;

                        StreamReader file = new StreamReader(fileHandle);
                        // Reading stops after 10 rejected rows; only the first 5 are described in
                        // error.
                        while (!file.EndOfStream && error_count < 10)
                        {
                            line = file.ReadLine();
                            fields = line.Split('\t');
                            // Rows without exactly three fields are only logged and do not count
                            // toward the limit of 10.
                            if (fields != null && fields.Length == 3)
                            {
                                if ( UInt32.TryParse(fields[0], out trace) && 
                                    DateTime.TryParseExact(fields[1], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date) && 
                                    DateTime.TryParseExact(fields[2], "HH:mm:ss:FFFFFF", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                                {
                                    // A time field longer than 12 characters has more than three
                                    // fraction digits. The parsed milliseconds are replaced by the
                                    // value after position 9.
                                    if (fields[2].Length > 12)
                                    {
                                        // More than milliseconds written, interpret the fraction as milliseconds
                                        time = time.AddMilliseconds(-time.Millisecond);
                                        if (Int32.TryParse(fields[2].Substring(9), out int micros))
                                            time = time.AddMilliseconds(micros);
                                    }

                                    date = date.AddMilliseconds(time.TimeOfDay.TotalMilliseconds);
                                    ret.Add(new TraceTimeInfo() { Time = date, TraceNumber = trace });
                                }
                                else if ( error_count++ < 5)
                                {
                                    error += string.Format("Swath {0}: Trace and time info file: Could not interpret data at row {1}. Read data:{2}\n", swathNumber, row, line);
                                }
                            }
                            else
                            {
                                Logger.WriteLog(LogLevelEnum.Warning, string.Format("Swath {0}: trace and time file warning. Line # {1} containsed {2} fields. Expected count:{3}", swathNumber, row, fields == null ? 0 : fields.Length, "3"));
                            }
                            row++;
                        }
                        fileHandle.Close();
                    }
                }
            }
            catch (Exception e)
            {
                // += keeps the row messages gathered before the exception, and ret still holds the
                // rows parsed so far.
                error += string.Format("Could not read trace and time file for swath {0}:{1}", swathNumber, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, string.Format("Error during reading of trace and time file for swath {0}:{1}", swathNumber, e.Message), e);
            }

            return ret;
        }

        /// <summary>
        /// Makes sure the combined directory exists and can be written to by creating and deleting
        /// a temporary file. It also removes an old utmzone.info, so a new zone is only there if
        /// position writing sets one.
        /// </summary>
        public SuccessEnum PrepareCombinedDataStorage(int swath, out string error)
        {
            SuccessEnum ret = SuccessEnum.Success;
            error = null;
            try
            {
                if (!Directory.Exists(CombinedDirectory))
                {
                    Directory.CreateDirectory(CombinedDirectory);
                }
                

                // A new GUID name keeps the write test away from any real file in the directory.
                string fileName = Path.Combine(CombinedDirectory, Guid.NewGuid().ToString() + ".tmp");
                try
                {
                    // The empty using block creates the file and closes it at once, so it can be
                    // deleted straight after.
                    using (File.Create(fileName))
                    {
                    }
                    File.Delete(fileName);

                    // Remove old UTM zone information file
                    string test = ConstructFileName(FileContentTypeEnum.UtmZone, swath, FilePathTypeEnum.CombinedDirectory);
                    if ( File.Exists(test) )
                    {
                        File.Delete(test);
                    }


                }
                catch (Exception e)
                {
                    // Errors from the write test are only stored; only the outer catch below
                    // writes to the log.
                    ret = SuccessEnum.Error;
                    error = string.Format("A file cannot be created in the combined directory {0}. Error during file creation:{1}", CombinedDirectory, e.Message);
                }
            }
            catch (Exception e)
            {
                ret = SuccessEnum.Error;
                error = string.Format("Error during combined data creation:{0}. Directory:{1}",e.Message, CombinedDirectory);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            if (!String.IsNullOrEmpty(error) && ret == SuccessEnum.Success)
                ret = SuccessEnum.Error;
            return ret;
        }
        

        /// <summary>
        /// Reads the marker file rows "trace type-ignored value". Only lines with three numeric
        /// parts are kept. Returns null when the file is missing or empty.
        /// </summary>
        public List<MarkerInfo> ReadMarkers(int swath)
        {
            List<MarkerInfo> ret = null;
            string fileName = ConstructFileName(FileContentTypeEnum.MarkerData, swath, FilePathTypeEnum.ProjectPath);
            if (File.Exists(fileName))
            {
                // No version is read from the file, so the version-100 layout is always assumed.
                int version = 100;
                // Space and tab both separate values, and RemoveEmptyEntries drops runs of them,
                // so "12\t0\t100" and "12 0 100" read the same.
                char[] separator = new char[] { ' ', '\t' };
                try
                {
                    using (FileStream fileHandle = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        StreamReader file = new StreamReader(fileHandle);
                        string fileContents = file.ReadToEnd();

                        if (!String.IsNullOrEmpty(fileContents))
                        {
                            // With CRLF line ends each line keeps a trailing '\r'; byte.TryParse
                            // accepts it as trailing white space, and blank lines give no values
                            // and are skipped.
                            string[] lines = fileContents.Split('\n');

                            ret = new List<MarkerInfo>();
                            switch (version)
                            {
                                case 100:
                                    string[] values;
                                    uint trace;
                                    byte type;
                                    MarkerInfo marker;
                                    for (int i = 0; i < lines.Length; i++)
                                    {
                                        values = lines[i].Split(separator, StringSplitOptions.RemoveEmptyEntries);
                                        if (values.Length == 3 && UInt32.TryParse(values[0], out trace) && byte.TryParse(values[2], out type))
                                        {
                                            marker = new MarkerInfo(trace);
                                            marker.Type = type;
                                            ret.Add(marker);
                                        }
                                    }
                                    break;

                                default:

                                    break;
                            }
                        }
                        fileHandle.Close();
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Could not read marker file {0}:{1}", fileName, e.Message), e);
                }
            }

            return ret;
        }

        /// <summary>
        /// Resets the project to its default values and then fills it from the .irp settings file,
        /// the map objects and the first header file. With project == null the handler's own
        /// project is used, and the settings file is read. The result is NoData when no header file
        /// exists, Warning when the folder holds other files, or the header's validation status.
        /// </summary>
        public SuccessEnum ReadProjectSettings(out string message, out ChannelHeaderData channelHeaderData, ProjectInfo project = null)
        {
            // The .irp settings and map objects always go to the handler's own project, while
            // defaults, header values and the channel configuration go to proj.
            ProjectInfo proj = project == null ? Project : project;
            // Defaults and a cleared status come first, so anything not found on disk keeps its
            // default value.
            proj.AssignDefaultPropertyValues();
            proj.ProjectStatus.Clear(); 
            message = null;
            channelHeaderData = null;
            
            if (Project.ProjectDirectory == null)
            {
                message = "No project directory is set. Select a project folder and try again!\n";
            }

            if (Project != null && Directory.Exists(Project.ProjectDirectory))
            {
                try
                {
                    // Read project setting file if exist
                    bool okToIgnoreHeaderInfo = false;
                    string searchPattern;
                    string[] fileList;
                    // Only the handler's own project reads the .irp file. A successful read means
                    // header validation warnings are not logged.
                    if (project == null)
                    {
                        // Matches "<name>*.irp"; exactly one match is needed, and with none or
                        // several the settings file is not read.
                        searchPattern = this.project.Name + "*.irp";
                        fileList = Directory.GetFiles(Project.ProjectDirectory, searchPattern);
                        if (fileList != null && fileList.Length == 1)
                        {
                            if (ReadProjectSettingsFile(fileList[0], out message))
                                okToIgnoreHeaderInfo = true;
                        }
                    }

                    // Read map objects, if existing
                    this.project.MapObjects = ReadMapObjects(out message);

                    // Read header file info for any channel
                    searchPattern = this.project.Name + "*." + Constants.HeaderFileExtension;
                    // Headers of every swath match this pattern; only the first one returned is
                    // read.
                    fileList = Directory.GetFiles(Project.ProjectDirectory, searchPattern);
                    if (fileList != null && fileList.Length > 0)
                    {
                        // The third argument is the caller's project, which is null when the
                        // handler's own project is meant; ReadHeaderFile then fills Project.
                        channelHeaderData = ReadHeaderFile(fileList[0], false, project);
                        
                        if (channelHeaderData != null && channelHeaderData.DataValidationStatus == SuccessEnum.Error)
                            message = channelHeaderData.DataValidationStatusMessage;

                        if (String.IsNullOrEmpty(message))
                        {
                            if (!okToIgnoreHeaderInfo && channelHeaderData.DataValidationStatus !=  SuccessEnum.Success)
                                Logger.WriteLog(LogLevelEnum.Warning, channelHeaderData.DataValidationStatusMessage);

                            // If we read file info directly from header file
                            if (proj.ChannelConfiguration == null || proj.ChannelConfiguration.Count != channelHeaderData.ChannelCount)
                            {
                                ChannelPositionConfiguration configuration = null;
                                if (project == null) // Called from application 
                                {
                                    // The swath number is taken from the header file name so that
                                    // all channel headers of that swath can be read.
                                    int swath = GetSwathNumberFromFileName(fileList[0]);
                                    // This reads every channel header of that swath and its .ord
                                    // file, and may also set project.ChannelConfiguration, which
                                    // is replaced just below.
                                    List<ChannelData> channels = CreateChannelDataFromHeaderInformation(swath, out message);
                                    if (channels != null && String.IsNullOrEmpty(message))
                                    {
                                        // The new configuration is registered in the shared
                                        // DefinedChannelConfigurations list, so each such read
                                        // adds another entry there.
                                        configuration = new ChannelPositionConfiguration(Guid.Empty, ConfigurationTypeEnum.Reconstructed) { Name = proj.Name };
                                        ProjectInfo.DefinedChannelConfigurations.Add(configuration);
                                        // One position per channel, in channel order, taken from
                                        // the offsets the headers and the .ord file gave.
                                        configuration.AddRange(channels.Select(o => new ChannelPositionInfo(o.XOffset, o.YOffset)).ToList());
                                        proj.ChannelConfiguration = configuration;
                                    }
                                }
                                else
                                {
                                    // For an external project only the first channel's offsets are
                                    // known from the header.
                                    configuration = new ChannelPositionConfiguration(Guid.Empty, ConfigurationTypeEnum.Reconstructed);
                                    configuration.SetValuesFromChannelData(channelHeaderData.ChannelData.ChannelIndex, channelHeaderData.ChannelData.XOffset, channelHeaderData.ChannelData.YOffset);
                                    // The pole height comes from proj, which ReadHeaderFile may
                                    // just have set from POSITION POLE HEIGHT.
                                    configuration.HeightOfPositionCentre = proj.PositionPoleHeight;
                                    ProjectInfo.DefinedChannelConfigurations.Add(configuration);
                                    proj.ChannelConfiguration = configuration;
                                }
                            }

                            // Set wheel name and calibration
                            if (proj.TriggerSourceType == TriggerSourceEnum.Wheel)
                            {
                                WheelInfo info = new WheelInfo(Guid.Empty, ConfigurationTypeEnum.Reconstructed) { Name = channelHeaderData.ChannelData.WheelName, Calibration = channelHeaderData.ChannelData.WheelCalibration }; 
                                if ( ProjectInfo.DefinedWheels == null )
                                    ProjectInfo.DefinedWheels = new List<WheelInfo>();
                                // A known wheel is matched on name and on the absolute
                                // calibration, because the header stores calibration × direction.
                                WheelInfo wheel = ProjectInfo.DefinedWheels.FirstOrDefault(o => o.Calibration == Math.Abs(info.Calibration) && o.Name == info.Name ); 
                                // A wheel configuration already set on the project is kept; only a
                                // missing one is filled with the matched or new wheel.
                                if ( wheel != null )
                                {
                                    if (this.project.WheelConfiguration == null)
                                        this.project.WheelConfiguration = wheel;
                                }
                                else 
                                {
                                    info.ConfigurationType = ConfigurationTypeEnum.Reconstructed ; // Reconstructed
                                    ProjectInfo.DefinedWheels.Add(info);
                                    if (this.project.WheelConfiguration == null)
                                        this.project.WheelConfiguration = info;
                                }
                            }

                            // The header's sample count becomes the project's sample count, cast
                            // to ushort.
                            proj.Samples = (ushort) channelHeaderData.ChannelData.Samples;
                        }
                    }
                    else // No header files, is the folder empty..., ignore other project files
                    {
                        // .oftproj and .pos files may sit in a folder without headers. Any other
                        // entry means the folder has foreign content.
                        foreach (string file in Directory.EnumerateFileSystemEntries(Project.ProjectDirectory))
                        {
                            // Subfolders are listed too; a folder name without an extension also
                            // counts as foreign content.
                            string ext = Path.GetExtension(file);
                            if (ext != ".oftproj" && ext != ".pos")
                            {
                                message = "Directory is not empty and doesn't contain any project header files. Use the directory at your own risk!\n";
                                return SuccessEnum.Warning;
                            }
                        }

                        return SuccessEnum.NoData;
                    }
                }
                catch (Exception e)
                {
                    message = "Settings could not be read. Error message:" + e.Message + "\n";
                    return SuccessEnum.Error;
                }
            }

            if (channelHeaderData != null && channelHeaderData.DataValidationStatus != SuccessEnum.Success && String.IsNullOrEmpty(message))
                message = channelHeaderData.DataValidationStatusMessage;
            else if (channelHeaderData == null)
                return SuccessEnum.NoData;

            // The status is the one ReadHeaderFile set: Success, Warning or Exception for missing
            // keys, or Error for a failed read.
            if (channelHeaderData != null)
                return channelHeaderData.DataValidationStatus;
            return SuccessEnum.Success;

        }

        /// <summary>
        /// Loads every Ref_G*.pos setup file. Rows are: VERSION (optional), UNITS, then DATE for
        /// version ≥ 1, then "ID X Y Z" lines split by spaces. A file with an error is not added to
        /// the list.
        /// </summary>
        public TotalStationSetupList ReadTotalStationSetups(out string error)
        {
            TotalStationSetupList ret = new TotalStationSetupList();
            error = null;
            string line;
            
            // Matches Ref_G01.pos and so on, the files WriteTotalStationSetups writes.
            string searchPattern = string.Format("Ref_G*.{0}", "pos");
            string[] fileList = Directory.GetFiles(project.ProjectDirectory, searchPattern);

            if (fileList != null && fileList.Length > 0)
            {
                StreamReader file = null;
                string[] fields;
                int index = 0;
                double holder;
                int total = 0;
                int dataVersion = 0;
                try
                {
                    TotalStationSetup totalStation = null;
                    // The list order is the order in which GetFiles returns the files.
                    for (index = 0; index < fileList.Length; index++)
                    {
                        file = new StreamReader(fileList[index]);
                        int rowIndex = 0;
                        // rowIndex goes through the file sections in order. default sets -1 to end
                        // the loop.
                        while (rowIndex >= 0 && String.IsNullOrEmpty(error))
                        {
                            switch (rowIndex)
                            {
                                case 0: // Read version
                                    line = Utility.ReadValue(file, "VERSION");
                                    if (line != null)
                                    {
                                        Int32.TryParse(line, out dataVersion);
                                    }
                                    else
                                    {
                                        // Without a VERSION line this is an old file. Reading goes
                                        // back to the start so the UNITS search sees the first
                                        // line.
                                        file.DiscardBufferedData();
                                        file.BaseStream.Seek(0, SeekOrigin.Begin);
                                    }
                                    break;

                                case 1: // Read total station unit and create new total station instance
                                    // UNITS is only checked for presence; its value is not used,
                                    // and coordinates are converted by the project's unit system
                                    // instead.
                                    line = Utility.ReadValue(file, "UNITS");
                                    if (String.IsNullOrEmpty(line))
                                    {
                                        error = "No UNITS property in file exist.";
                                    }
                                    else
                                    {
                                        totalStation = new TotalStationSetup();
                                    }
                                    break;

                                case 2: // Read date
                                    if (dataVersion >= 1)
                                    {
                                        // The DATE row has no key; the whole line is the date and
                                        // time.
                                        line = file.ReadLine();
                                        if (String.IsNullOrEmpty(line))
                                        {
                                            error = "No DATE property in file exist.";
                                        }
                                        else
                                        {
                                            // A date that fails to parse leaves TimeCreated at
                                            // DateTime.MinValue without an error.
                                            DateTime.TryParseExact(line, "yyyy-MM-dd HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.None, out totalStation.TimeCreated);
                                        }
                                    }
                                    else
                                    {
                                        // No date row in old files, use file write time instead
                                        FileInfo fileInfo = new FileInfo(fileList[index]);
                                        totalStation.TimeCreated = fileInfo.LastWriteTime;
                                    }
                                    break;

                                case 3:
                                    // Reads all remaining lines; a line without exactly four
                                    // space-separated fields is passed over.
                                    while (!file.EndOfStream && (line = file.ReadLine()) != null)
                                    {
                                        // Fields are split on single spaces, so two spaces in a
                                        // row give an empty field, five fields in all, and the
                                        // line is skipped.
                                        fields = line.Split(' ');
                                        if (fields != null && fields.Length == 4)
                                        {
                                            TotalStationReferencePoint info = new TotalStationReferencePoint();
                                            if (!Int32.TryParse(fields[0], out total))
                                            {
                                                error += string.Format("Could not read ID value. Read value:{0}\n", fields[0]);
                                            }
                                            else
                                            {
                                                info.ID = total;
                                            }

                                            if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[1], out holder))
                                            {
                                                error += string.Format("Could not read X coordinate value. Read value:{0}\n", fields[1]);
                                            }
                                            else
                                            {
                                                info.X = holder;
                                            }

                                            if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[2], out holder))
                                            {
                                                error += string.Format("Could not read Y coordinate value. Read value:{0}\n", fields[2]);
                                            }
                                            else
                                            {
                                                info.Y = holder;
                                            }
                                            if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[3], out holder))
                                            {
                                                error += string.Format("Could not read Z coordinate value. Read value:{0}\n", fields[3]);
                                            }
                                            else
                                            {
                                                info.Z = holder;
                                            }
                                            if (String.IsNullOrEmpty(error))
                                            {
                                                // Points are only added while this file has no
                                                // error, so after one bad point no later point is
                                                // added and the setup itself is left out of the
                                                // list.
                                                totalStation.Add(info);
                                            }

                                            // In version 0 files X and Y are stored the other way
                                            // round and may be in feet. The swap and conversion
                                            // change the object already added to the setup.
                                            if (dataVersion == 0)
                                            {
                                                holder = info.X;
                                                info.X = info.Y;
                                                info.Y = holder;
                                                if (project.UnitSystemForTotalStation == UnitSystemEnum.Imperial)
                                                {
                                                    info.X = Utility.ConvertToMeterFromMeterOrFeet(project.UnitSystemForTotalStation, info.X);
                                                    info.Y = Utility.ConvertToMeterFromMeterOrFeet(project.UnitSystemForTotalStation, info.Y);
                                                }
                                            }
                                        }
                                    }
                                    break;


                                default:
                                    // Reached after case 3 has read the rest of the file; -1 ends
                                    // the section loop.
                                    rowIndex = -1;
                                    break;
                            }
                            if (rowIndex >= 0)
                                rowIndex++;
                        }

                        if (String.IsNullOrEmpty(error))
                            ret.Add(totalStation);
                    }
                }
                catch (Exception e)
                {
                    error += e.Message;
                    // The file named is the one being read when the exception happened.
                    error = string.Format("In file {1}. Error:{0}", error, fileList[index]);
                }
                finally
                {
                    if (file != null)
                        file.Close();
                }
            }
            return ret;

        }

        /// <summary>
        /// Sends each kind of combined output to its writer. Unknown kinds do nothing and count as
        /// success.
        /// </summary>
        public bool WriteCombinedData(CombinedDataTypeEnum combinedDataType, List<ChannelData> channels, int swath, object combinedDataInfo, double distanceBetweenEachTrace, out string error)
        {
            error = null;

            switch (combinedDataType)
            {
                case CombinedDataTypeEnum.Header:
                    // combinedDataInfo must be a CombinedTraceDataInformation for the header and
                    // trace kinds; any other type throws InvalidCastException.
                    CombinedTraceDataInformation combinedInfo = (CombinedTraceDataInformation) combinedDataInfo; 
                    WriteCombinedHeaderFile(channels, swath, combinedInfo, distanceBetweenEachTrace, out error);
                    break;

                case CombinedDataTypeEnum.TraceData:
                    combinedInfo = (CombinedTraceDataInformation) combinedDataInfo;
                    WriteCombinedTraceData(channels, swath, combinedInfo, out error);
                    break;

                case CombinedDataTypeEnum.TraceAndTimeData:
                    try
                    {
                        // The bare file name is used as a search pattern, so the copy only happens
                        // when the .time file exists.
                        string fileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swath, FilePathTypeEnum.None);
                        // Exactly one match is needed; when the .time file is missing nothing is
                        // copied and no error is set.
                        string[] files = Directory.GetFiles(project.ProjectDirectory, fileName);
                        if (files != null && files.Length == 1)
                        {
                            string source = Path.Combine(project.ProjectDirectory, fileName);
                            string dest = Path.Combine(CombinedDirectory, fileName);
                            // Any older copy in the combined directory is replaced.
                            if (File.Exists(dest))
                                File.Delete(dest);
                            File.Copy(source, dest);
                        }
                    }
                    catch (Exception e)
                    {
                        error = string.Format("Swath {0}: The trace and time information file (*.{1}) could not be copied to the combined directory. Error:{2}", swath, "time", e.Message);
                        Logger.WriteLog(LogLevelEnum.Error, error, e);
                    }
                    break;

                case CombinedDataTypeEnum.ReferencePointsPositionInfo:
                    // Copies every .pos file of the project; the channels, swath and
                    // combinedDataInfo arguments are not used for this kind.
                    CopyTotalStationReferenceFilesToCombinedDirectory(out error);
                    break;

                default:
                    break;
            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes "&lt;name&gt;_&lt;swath&gt;_G&lt;NN&gt;.pos" with "trace X Y Z" rows, numbering
        /// traces from 1 within the swath. For example, a first trace of 501 is written as 1. The
        /// stored setup index is 0-based, so 1 is added for the file name. An empty list returns
        /// true without writing.
        /// </summary>
        public bool WriteCombinedPositionData(int swath, int totalStationPositionIndex, CoordinateTraceInfoListAndProperties coordinateList, string utmZone, out string error)
        {
            error = null;

            if (coordinateList != null && coordinateList.CoordinateTraceList.Count < 1)
                return true;

            uint firstTraceNumber = coordinateList.CoordinateTraceList[0].TraceNumber;

            string writeFileName = ConstructFileName(FileContentTypeEnum.CombinedPosition, swath, FilePathTypeEnum.CombinedDirectory, (totalStationPositionIndex + 1 )); 
            Logger.WriteLog(LogLevelEnum.Info, string.Format("Writing combined position file {0}", writeFileName));
            StreamWriter outFile = null;
            try
            {
                outFile = new StreamWriter(writeFileName);
                // The unit line is always meters, since the position readers already convert
                // imperial total station coordinates when loading.
                outFile.WriteLine("UNITS:m");
                foreach (var coor in coordinateList.CoordinateTraceList)
                {
                    // Columns are trace, X, Y, Z with six decimals; for GPS positions X is the
                    // longitude and Y the latitude.
                    outFile.WriteLine(string.Format("{1}{0}{2}{0}{3}{0}{4}", ' ', coor.TraceNumber - firstTraceNumber + 1, Utility.ConvertToInvariantCultureFormat(coor.LongitudeOrX, "F6"), Utility.ConvertToInvariantCultureFormat(coor.LatitudeOrY, "F6"), Utility.ConvertToInvariantCultureFormat(coor.AltitudeOrZ, "F6")));
                }
                outFile.Close();

                if ( !String.IsNullOrEmpty(utmZone))
                {
                    // Write utm file, overwrite if exists: Use "last" or the first swath to get the UTM zone, that's how the current version works
                    writeFileName = ConstructFileName(FileContentTypeEnum.UtmZone, 0/* swath*/, FilePathTypeEnum.CombinedDirectory); ;
                    outFile = new StreamWriter(writeFileName);
                    // Version 1 layout: a VERSION line followed by "UTMZONE:<zone>".
                    outFile.WriteLine("VERSION:1");
                    outFile.WriteLine(string.Format("UTMZONE:{0}", utmZone));
                    outFile.Close();
                }
            }
            catch (Exception e)
            {
                error = string.Format("Could not write combined position data. Error:{0}", e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            finally
            {
                if (outFile != null && outFile.BaseStream != null && outFile.BaseStream.CanWrite)
                    outFile.Close();
            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Adds one tab-separated row to the open .gps file. Returns false when no GPS file is
        /// open, for example during a total station swath.
        /// </summary>
        public bool WriteGpsData(GpsData gpsData)
        {
            // Write to file
            lock (lockFileWriteLockForGps)
            {
                // The lock keeps rows written from different threads from mixing within the file.
                if (GpsDataFileHandle != null && GpsDataFileHandle.BaseStream.CanWrite)
                {
                    // Longitude comes before latitude here; ReadGpsData reads its 8-field layout
                    // in the same order.
                    GpsDataFileHandle.WriteLine(string.Format("{0}\t{1}\t{2}\t{3}\t{4}\t{5}\t{6}\t{7}",
                            gpsData.Time.ToString("yyyy-MM-dd"),
                            gpsData.Time.ToString("HH:mm:ss:fff"),
                            Utility.ConvertToInvariantCultureFormat(gpsData.Longitude),
                            Utility.ConvertToInvariantCultureFormat(gpsData.Latitude),
                            Utility.ConvertToInvariantCultureFormat(gpsData.Altitude),
                            gpsData.FixQuality,
                            Utility.ConvertToInvariantCultureFormat(gpsData.HorizontalDilution),
                            gpsData.Satellites
                            ));
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Adds a row "trace\t0\t100" for a marker. ReadMarkers keeps the first and third values.
        /// </summary>
        public bool WriteMarkerData(uint traceNumber)
        {
            // Unlike the GPS and trace/time writers, this write takes no lock.
            if (MarkerFileHandle != null && MarkerFileHandle.BaseStream.CanWrite)
            {
                MarkerFileHandle.WriteLine(string.Format("{0}\t{1}\t{2}", traceNumber, 0, 100));
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the map objects to a temporary name with '1' appended and then moves it over the
        /// final name. For project output all objects share one file; for combined output points go
        /// to .pobj and lines to .lobj. Afterwards the feature definition file is merged with the
        /// shared definitions and written next to the output, and the first failure from the object
        /// files is the one returned.
        /// </summary>
        public bool WriteObjectFeatures(MapObjectList objectList, bool forCombinedData, out string error)
        {
            error = null;
            // One pass per MapObjectTypeEnum value; every value other than Point takes the objects
            // with more than one position.
            MapObjectTypeEnum[] types = (MapObjectTypeEnum[])Enum.GetValues(typeof(MapObjectTypeEnum));
            string fileName = null;
            string writingFileName = null;
            List<MapObject> objectsToWrite;

            foreach (MapObjectTypeEnum type in types)
            {
                HashSet<string> featureNames = ProjectInfo.DefinedMapObjects.Where(o => o.MapObjectType == type).Select(o1 => o1.FeatureCode).ToHashSet();

                if (type == MapObjectTypeEnum.Point)
                {
                    // The split is by position count, not by the object's defined type.
                    objectsToWrite = objectList.TheList.Where(o => o.Positions.Count == 1).ToList();
                }
                else
                {
                    objectsToWrite = objectList.TheList.Where(o => o.Positions.Count > 1).ToList();
                }

                if (objectsToWrite != null && objectsToWrite.Count > 0)
                {
                    // For the project file the temporary name is only set once, so points and
                    // lines end up in the same file. For combined output it is reset after each
                    // type.
                    if (writingFileName == null)
                    {
                        // Swath 0 is passed because the object file name depends only on the
                        // project name.
                        fileName = ConstructFileName(FileContentTypeEnum.ObjectFeatures, 0, forCombinedData ? FilePathTypeEnum.CombinedDirectory : FilePathTypeEnum.ProjectPath);
                        if (forCombinedData)
                            fileName = Path.ChangeExtension(fileName, type == MapObjectTypeEnum.Point ? "pobj" : "lobj");
                        // Objects are written to this name with '1' appended, for example
                        // "Site.lobj1", and moved to the final name afterwards.
                        writingFileName = fileName + "1";
                        // A leftover temporary file is removed, so the appending writer below
                        // starts from an empty file.
                        if (File.Exists(writingFileName))
                            File.Delete(writingFileName);
                    }

                    try
                    {
                        StreamWriter handle = new StreamWriter(writingFileName, true, Encoding.UTF8); // Use UTF8 for extended characters
                        // A new file gets the version line. The file is opened for appending, and
                        // for project output the point pass has already written it.
                        if (handle.BaseStream.Position == 0)
                        {
                            handle.WriteLine("VERSION:1");
                        }

                        int i;
                        foreach (MapObject mapObject in objectsToWrite)
                        {
                            if (mapObject.Positions.Count > 0)
                            {
                                // Each object starts with "---", the line ReadMapObjects uses to
                                // tell objects apart.
                                handle.WriteLine("---");
                                handle.WriteLine(string.Format("{1}{0}{2}", '\t', mapObject.FeatureCode, mapObject.ObjectName));
                                // The TS line is only written for project output. ReadMapObjects
                                // expects it there.
                                if (!forCombinedData) // Keep position index information only for project head position
                                    handle.WriteLine(string.Format("TS:{0}", mapObject.TotalStationSetupIndex));
                                for (i = 0; i < mapObject.Positions.Count; i++)
                                {
                                    handle.WriteLine(string.Format("{1}{0}{2}{0}{3}", '\t', Utility.ConvertToInvariantCultureFormat(mapObject.Positions[i].X), Utility.ConvertToInvariantCultureFormat(mapObject.Positions[i].Y), Utility.ConvertToInvariantCultureFormat(mapObject.Positions[i].Z)));
                                }
                            }
                        }
                        handle.Close();
                    }
                    catch (Exception e)
                    {
                        error = string.Format("Object feature save error with file {0}. Error:{1}", writingFileName, e.Message);
                        Logger.WriteLog(LogLevelEnum.Error, error, e);
                    }

                }

                // Write to appropriate definite file name
                if (forCombinedData && writingFileName != null) // Combined directory
                {
                    // The final file is replaced, and the move happens after each pass, so points
                    // and lines end in separate files.
                    if (File.Exists(fileName))
                        File.Delete(fileName);
                    File.Move(writingFileName, fileName);
                    // Cleared so the next pass builds a new file name for its own type.
                    fileName = null;
                    writingFileName = null;
                }
            }
            // For project output the single temporary file is moved once, after all passes;
            // fileName stays null when no objects were written.
            if (!forCombinedData && fileName != null && File.Exists(writingFileName))
            {
                if (File.Exists(fileName))
                    File.Delete(fileName);
                File.Move(writingFileName, fileName);
            }

            string featuresError = error;
            // Definitions are only handled when there are objects to go with them.
            if (objectList != null && objectList.Count > 0)
            {
                try // Ignore errors
                {
                    List<MapObjectDefinition> definitions = null;
                    fileName = ConstructFileName(FileContentTypeEnum.ObjectFeaturesDefinition, 0, FilePathTypeEnum.ProjectPath);
                    if (File.Exists(fileName))
                    {
                        // The definitions are read from the project directory, even when the
                        // output is combined.
                        definitions = ReadMapObjectDefinitions(project.ProjectDirectory, out error);
                        if (definitions.Count > 0)
                        {
                            // Compare existing file for changes
                            var tmp = ProjectInfo.DefinedMapObjects.Where(o => definitions.Any(o1 => o1.FeatureCode == o.FeatureCode) == false).ToList();
                            if (tmp.Count > 0)
                            {
                                // Shared codes missing from the file are appended, so entries
                                // already in the file keep their stored settings.
                                definitions.AddRange(tmp);
                            }

                        }
                    }

                    if (definitions == null || definitions.Count == 0)
                    {
                        // A copy of the shared list, so later changes to definitions do not alter
                        // ProjectInfo.DefinedMapObjects.
                        definitions = new List<MapObjectDefinition>(ProjectInfo.DefinedMapObjects);
                    }

                    if (forCombinedData)
                    {
                        // Put it in the combined directory
                        string combinedDefinitionDataFile = ConstructFileName(FileContentTypeEnum.ObjectFeaturesDefinition, 0, FilePathTypeEnum.CombinedDirectory);
                        if (File.Exists(combinedDefinitionDataFile))
                            File.Delete(combinedDefinitionDataFile);
                        if (definitions != null && definitions.Count > 0)
                        {
                            WriteMapObjectDefinitions(project.CombinedDirectory, definitions, out error);
                        }
                    }
                    else
                    {
                        if (definitions != null && definitions.Count > 0)
                        {
                            WriteMapObjectDefinitions(project.ProjectDirectory, definitions, out error);
                        }
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Error during handling of map object definitions for {0} data:{1}", forCombinedData ? "combined" : "project", e.Message, e));
                }
            }

            // A failure of the features step is kept; the definitions step must not clear it.
            if (!String.IsNullOrEmpty(featuresError))
                error = featuresError;
            return String.IsNullOrEmpty(error);
        }
        
        /// <summary>
        /// Writes the .irp file that ReadProjectSettingsFile reads as version 2.
        /// </summary>
        public bool WriteProjectSettings(out string error)
        {
            error = null;

            // The file is "<project dir>\<name>.irp", which ReadProjectSettings finds with the
            // pattern "<name>*.irp".
            string headerFile = Path.Combine(project.ProjectDirectory, project.Name) + ".irp";
            StreamWriter handle = null;
            try
            {
                handle = new StreamWriter(headerFile);
                handle.WriteLine("VERSION:2");
                // Orientations other than left- and right-handed are written as N/A, which
                // ReadProjectSettingsFile reads back as NA.
                string coordinateOrientatin = "N/A";

                switch (project.CoordinateOrientationForTotalStation)
                {
                    case CoordinateOrientationForTotalStationEnum.LeftHanded:
                        coordinateOrientatin = "lefthanded" ;
                        break;
                    case CoordinateOrientationForTotalStationEnum.RightHanded:
                        coordinateOrientatin = "righthanded";
                        break;
                }

                handle.WriteLine(string.Format("COORDINATE ORIENTATION:{0}", coordinateOrientatin));
                // The enum name is written, for example Imperial; the reader compares it with
                // "imperial" in lower case.
                handle.WriteLine(string.Format("TS UNIT SYSTEM:{0}", project.UnitSystemForTotalStation));
                // An empty value means no configuration; the reader skips empty values and keeps
                // the current configuration.
                handle.WriteLine(string.Format("CHANNEL CONFIG:{0}", project.ChannelConfiguration == null ? "" : project.ChannelConfiguration.Id.ToString()));
            }
            catch (Exception e)
            {
                error = string.Format("Could not write to project setting file. Error:{0}", e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            finally
            {
                if (handle != null && handle.BaseStream.CanWrite)
                    handle.Close();
            }

            return String.IsNullOrEmpty(error);

        }

        /// <summary>
        /// Forwards the trace to the channel at channelIndex; the result is whatever that channel
        /// reports.
        /// </summary>
        public WriteTraceResultEnum WriteTrace(TraceData trace, int channelIndex)
        { 
            return project.GetChannelData(channelIndex).WriteTrace(trace);
        }

        /// <summary>
        /// Adds one row "trace\tX\tY\tZ\tHH:mm:ss:fff\tstatus" to the .tsp file that CreateSwath
        /// opened.
        /// </summary>
        public bool WriteTotalStationInfo(uint traceNumber, TotalStationData totalStationData, out string error)
        {
            error = null;
            try
            {
                // TraceInfoFileHandle must be the .tsp file opened by CreateSwath; when it is null
                // the resulting exception is caught and returned in error. No lock is taken.
                TraceInfoFileHandle.WriteLine(
                    string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}",
                        '\t',
                        traceNumber,
                        Utility.ConvertToInvariantCultureFormat(totalStationData.Position.X, "F6"),
                        Utility.ConvertToInvariantCultureFormat(totalStationData.Position.Y, "F6"),
                        Utility.ConvertToInvariantCultureFormat(totalStationData.Position.Z, "F6"),
                        string.Format("{0:00}:{1:00}:{2:00}:{3:000}", totalStationData.Hour, totalStationData.Minute, totalStationData.Second, totalStationData.Millisecond),
                        totalStationData.Status
                    ));
            }
            catch (Exception e)
            {
                error = "Trace and coordinate file write error:" + e.Message;
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes setups that have no Ref_GNN.pos file yet. A setup's file number is its 1-based
        /// index in the project list, so existing files are never rewritten.
        /// </summary>
        public bool WriteTotalStationSetups(out string error)
        {
            error = null;
            HashSet<int> totalStationSetupsAlreadyExisting = new HashSet<int>();

            if (project.TotalStationSetups != null && project.TotalStationSetups.Count > 0)
            {
                // Get the indexes of the setups already written to storage
                string searchPattern = ConstructFileName(FileContentTypeEnum.TotalStationSetupFileSearchPattern, 0, FilePathTypeEnum.None);
                string[] fileList = Directory.GetFiles(project.ProjectDirectory, searchPattern);
                if (fileList != null && fileList.Length > 0)
                {
                    string fileNameWithoutepExtension;
                    int index;
                    foreach (string file in fileList)
                    {
                        fileNameWithoutepExtension = Path.GetFileNameWithoutExtension(file);
                        // The index number follows the 'Ref_G' prefix
                        if (fileNameWithoutepExtension.Length == 7 && Int32.TryParse(fileNameWithoutepExtension.Substring(5), out index))
                        {
                            totalStationSetupsAlreadyExisting.Add(index);
                        }
                    }
                }

                // The Where index i is the setup's position in the project list, so a setup is
                // written only when "Ref_G" plus i + 1 is missing.
                var totalStationSetupsToWriteToStorage = project.TotalStationSetups.Where((o, i) => !totalStationSetupsAlreadyExisting.Contains(i + 1)).ToList();
                if (totalStationSetupsToWriteToStorage != null && totalStationSetupsToWriteToStorage.Count > 0)
                {
                    string fileName;
                    int index;
                    for (int i = 0; i < totalStationSetupsToWriteToStorage.Count; i++)
                    {
                        index = project.TotalStationSetups.IndexOf(totalStationSetupsToWriteToStorage[i]) + 1; //  The index is fixed, it is the same for all ts & gps files for current project
                        // index is at least 1 here, so ConstructFileName never gets the 0 it
                        // rejects.
                        fileName = ConstructFileName(FileContentTypeEnum.TotalStationSetupFile, 0, FilePathTypeEnum.ProjectPath, index);
                        try
                        {
                            StreamWriter file = new StreamWriter(fileName);
                            file.WriteLine("VERSION:1");
                            file.WriteLine("UNITS:m");
                            // The date line matches the "yyyy-MM-dd HH:mm" format that
                            // ReadTotalStationSetups parses for version 1 files.
                            file.WriteLine(totalStationSetupsToWriteToStorage[i].TimeCreated.ToString("yyyy-MM-dd HH:mm"));
                            for (int rowIndex = 0; rowIndex < totalStationSetupsToWriteToStorage[i].Count; rowIndex++)
                            {
                                // Rows are "ID X Y Z" separated by single spaces, which the reader
                                // splits on.
                                file.WriteLine(string.Format("{1}{0}{2}{0}{3}{0}{4}", ' ', 
                                    totalStationSetupsToWriteToStorage[i][rowIndex].ID,
                                    Utility.ConvertToInvariantCultureFormat(totalStationSetupsToWriteToStorage[i][rowIndex].X, "F6"), 
                                    Utility.ConvertToInvariantCultureFormat(totalStationSetupsToWriteToStorage[i][rowIndex].Y, "F6"),
                                    Utility.ConvertToInvariantCultureFormat(totalStationSetupsToWriteToStorage[i][rowIndex].Z, "F6")));
                            }
                            file.Close();
                        }
                        catch (Exception e)
                        {
                            // Only the last failing file's message is returned; the loop goes on
                            // with the remaining setups.
                            error = string.Format("Total station reference point file: File {0} failed with error {1}", fileName, e.Message);
                            Logger.WriteLog(LogLevelEnum.Error, error, e);
                        }
                    }
                }
            }
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Queues a trace/time row and writes all queued rows once 200 are held or the master
        /// receiver has a stop pending.
        /// </summary>
        public bool WriteTraceNumberAndTime(uint traceNumber, DateTime time)
        {
            if (TraceInfoFileHandle != null && TraceInfoFileHandle.BaseStream.CanWrite)
            {
                lock (lockFileWriteLockForTraceAndTime)
                {
                    cachedTracesNumberAndTimeWritten.Add(new TraceAndTimeInfo() { Time = time, TraceNumber = traceNumber });
                    // The stop check reads the master receiver's status on every call, so
                    // project.Receivers must be set while the file is open.
                    if (cachedTracesNumberAndTimeWritten.Count >= 200 || project.Receivers[project.Receivers.MasterReceiverIndex].Status.StopMeasurePending == true)
                    {
                        for (int i = 0; i < cachedTracesNumberAndTimeWritten.Count; i++)
                        {
                            // Times are written with three fraction digits, which
                            // ReadTraceNumberAndTime parses directly with HH:mm:ss:fff.
                            TraceInfoFileHandle.WriteLine(string.Format("{1}{0}{2}{0}{3}", '\t', cachedTracesNumberAndTimeWritten[i].TraceNumber, cachedTracesNumberAndTimeWritten[i].Time.ToString("yyyy-MM-dd"), cachedTracesNumberAndTimeWritten[i].Time.ToString("HH:mm:ss:fff")));
                        }
                        // Flushing after each block keeps the file on disk up to date every 200
                        // rows.
                        TraceInfoFileHandle.Flush();
                        cachedTracesNumberAndTimeWritten.Clear();
                    }

                }

                // true means the row was queued, not that it is on disk yet.
                return true;
            }

            return false;
        }

        /// <summary>
        /// Replaces a swath's .time file with the given list. The old file is kept once as
        /// .timebak. This is only allowed while no swath is open for writing (TraceInfoFileHandle
        /// is null).
        /// </summary>
        public bool WriteTraceNumberAndTimeList(int swathNumber, List<TraceTimeInfo> traceTimeList, out string error)
        {
            error = null;
            // A non-null handle means a swath is being recorded; then, or with an empty list,
            // nothing is written and true is returned.
            if (TraceInfoFileHandle == null && traceTimeList != null && traceTimeList.Count > 0)
            {
                // Backup of original file
                string fileName = ConstructFileName(FileContentTypeEnum.TraceAndTimeData, swathNumber, FilePathTypeEnum.ProjectPath);
                try
                {
                    if (File.Exists(fileName))
                    {
                        string backupname = Path.ChangeExtension(fileName, "timebak");
                        if (!File.Exists(backupname))
                            File.Move(fileName, backupname);
                        else
                            File.Delete(fileName);
                    }
                }
                catch (Exception e)
                {
                    error = string.Format("Could not make a backup of the time file {0}. Error:{1}", fileName, e.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, e);

                }

                if (String.IsNullOrEmpty(error))
                {
                    try
                    {
                        // The handle field is used so WriteTraceNumberAndTime and FlushData write
                        // into this file.
                        TraceInfoFileHandle = new StreamWriter(fileName);
                        for (int i = 0; i < traceTimeList.Count; i++)
                        {
                            // Rows go through the 200-row cache. FlushData below writes the rows
                            // still held in the cache before the finally block closes the handle.
                            WriteTraceNumberAndTime(traceTimeList[i].TraceNumber, traceTimeList[i].Time);
                        }
                        FlushData();
                    }
                    catch (Exception e)
                    {
                        error = string.Format("Could not write the list of trace and time info to file {0}!Error:{1}", fileName, e.Message);
                        Logger.WriteLog(LogLevelEnum.Error, error, e);
                    }
                    finally
                    {
                        // Reset to null so the handler again counts as having no swath open for
                        // writing.
                        TraceInfoFileHandle.Close();
                        TraceInfoFileHandle = null;
                    }
                }
            }
            return String.IsNullOrEmpty(error);
        }
        #endregion Public methods area

        #region Private methods area

        #region File write area

        /// <summary>
        /// Corrects a time that has crossed the hour boundary against the GPS time. A gap over 3000
        /// s is taken as a wrap and moved by one hour. For example, GPS 3599.5 and trace 0.2 give a
        /// difference of 3599.3, so the trace becomes 3600.2.
        /// </summary>
        private void AdjustGpsTimesToBeComparable(double gpsSeconds, ref double timeToCompare)
        {
            // Any gap over 3000 s of the 3600 s hour is taken as an hour wrap rather than a real
            // difference.
            if (Math.Abs(gpsSeconds - timeToCompare) > 3000)
            {
                // The compared time is moved toward the GPS time: up an hour when below, down when
                // above. For example, GPS 0.3 and trace 3599.8 give 3599.8 − 3600 = −0.2.
                if (timeToCompare < gpsSeconds)
                    timeToCompare += 3600;
                else
                    timeToCompare -= 3600;
            }
        }

        /// <summary>
        /// Builds the file name for a content type, optionally with a directory in front. Returns
        /// null for position files when no positioning system is set.
        /// </summary>
        private string ConstructFileName(FileContentTypeEnum fileContentType, int swathNumber, FilePathTypeEnum pathType, int totalStationRefPoint = 0)
        {
            string fileName = null;
            switch (fileContentType)
            {
                case FileContentTypeEnum.GpsData:
                    // D3 pads to three digits, so swath 7 gives "Site_007.gps"; numbers above 999
                    // get more digits.
                    fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, "gps");
                    break;

                case FileContentTypeEnum.CenterFile:
                    fileName = string.Format("center.{0}", "ccc"); // Not linked to project.Name or swathNumber
                    break;

                case FileContentTypeEnum.CombinedDataFile16bit:
                    fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, "ipr");
                    break;

                case FileContentTypeEnum.CombinedPosition:
                    // For example, "Site_003_G02.pos". totalStationRefPoint is the 1-based setup
                    // number.
                    fileName = string.Format("{0}_{1:D3}_G{2:D2}.{3}", project.Name, swathNumber, totalStationRefPoint, "pos");
                    break;


                case FileContentTypeEnum.CombinedHeader:
                    fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, "iph");
                    break;

                case FileContentTypeEnum.MarkerData:
                    fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, Constants.MarkerFileExtension);
                    break;

                case FileContentTypeEnum.TraceAndTimeData:
                    fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, "time");
                    break;

                case FileContentTypeEnum.CoordinateAndTraceInfo:
                    switch (project.PositioningSystem)
                    {
                        case PositioningSystemEnum.TotalStation:
                            fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, "tsp");
                            break;

                        case PositioningSystemEnum.GPS:
                            fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, "cor");
                            break;

                        default:
                            // Returns at once, so no directory is put in front of a null name.
                            return null;

                    }
                    break;

                case FileContentTypeEnum.ChannelOrderInfo:
                    fileName = string.Format("{0}_{1:D3}.{2}", project.Name, swathNumber, "ord");
                    break;

                case FileContentTypeEnum.TotalStationSetupFile:
                    if (totalStationRefPoint == 0)
                    {
                        // Setup files are numbered from 1, so 0 is rejected to keep Ref_G00 from
                        // being written.
                        throw new Exception("For a total station reference point file, the reference point cannot be 0!");
                    }
                    // The "00" format gives two digits, so setup 3 gives "Ref_G03.pos".
                    fileName = string.Format("Ref_G{0:00}.{1}", totalStationRefPoint, "pos");
                    break;

                case FileContentTypeEnum.TotalStationSetupFileSearchPattern:
                    fileName = string.Format("Ref_G??.{0}", "pos");
                    break;

                case FileContentTypeEnum.ObjectFeatures:
                    fileName = string.Format("{0}.{1}", project.Name, Constants.ObjectFeatureFileExtension);
                    break;

                case FileContentTypeEnum.ObjectFeaturesDefinition:
                    // Fixed name, the same one ReadMapObjectDefinitions and
                    // WriteMapObjectDefinitions use.
                    fileName = "ObjectFeatureDefinitions.cnf";
                    break;

                case FileContentTypeEnum.UtmZone:
                    fileName = string.Format("utmzone.info");
                    break;


            }


            // With None, or with a null name, the name is returned as it is.
            if (fileName != null && pathType != FilePathTypeEnum.None)
            {
                switch (pathType)
                {
                    case FilePathTypeEnum.ProjectPath:
                        fileName = Path.Combine(project.ProjectDirectory, fileName);
                        break;

                    case FilePathTypeEnum.CombinedDirectory:
                        // Goes through the property, so the temporary override in
                        // GetCombinedBinaryDataSize applies here.
                        fileName = Path.Combine(CombinedDirectory, fileName);
                        break;

                    default:
                        break;
                }
            }

            return fileName;
        }

        /// <summary>
        /// Gives "&lt;name&gt;_NNN_ANN", for example "Site_003_A02". Channel 0 gives a pattern
        /// matching all channels of the swath.
        /// </summary>
        private string ConstructSwathFileName(int swathNumber, int channelNumber)
        {
            if (channelNumber == 0)
                return string.Format("{0}_{1:D3}_A*", project.Name, swathNumber);
            else
                return string.Format("{0}_{1:D3}_A{2:D2}", project.Name, swathNumber, channelNumber);
        }

        /// <summary>
        /// Copies Ref*.pos files into the combined directory as Tie*.pos. Other .pos files are
        /// reported and not copied, and the loop goes on with the next file.
        /// </summary>
        private void CopyTotalStationReferenceFilesToCombinedDirectory(out string error)
        {
            error = null;
            try
            {
                if (!Directory.Exists(CombinedDirectory))
                {
                    Directory.CreateDirectory(CombinedDirectory);
                }

                // Every .pos file of the project is checked, so any .pos file not starting with
                // "Ref" sets error.
                string[] fileList = Directory.GetFiles(project.ProjectDirectory, "*.pos");
                if (fileList != null && fileList.Length > 0)
                {

                    string fileName;
                    for (int i = 0; i < fileList.Length; i++)
                    {
                        fileName = Path.GetFileName(fileList[i]);
                        // IndexOf is case-sensitive, so only names that start with "Ref" exactly
                        // are copied.
                        if (fileName.IndexOf("Ref") != 0)
                        {
                            // error keeps only the message of the last such file.
                            error = string.Format("The file {0} doesn't contain {1} at start of its name. It is not transferred to the combined directory!", fileName, "Ref");
                            Logger.WriteLog(LogLevelEnum.Error, error);

                        }
                        else
                        {
                            // Attach prefix Tie, instead of Ref, to not be handled when combining
                            fileName = fileName.Replace("Ref", "Tie");
                            fileName = Path.Combine(CombinedDirectory, fileName);
                            if (File.Exists(fileName))
                                File.Delete(fileName);
                            File.Copy(fileList[i], fileName);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error = string.Format("Error when copying total station reference files to combined directory. Error:{0}", e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

        }

        /// <summary>
        /// Builds the channel list from the headers of channels 1..N of a swath. N is read from
        /// channel 1's header. The offsets of each channel are also stored in the project's channel
        /// configuration, and the .ord file can override them.
        /// </summary>
        private List<ChannelData> CreateChannelDataFromHeaderInformation(int swathNumber, out string error)
        {
            error = null;
            List<ChannelData> ret = null;
            
            // No header, create data from header files
            ushort channelIndex = 1;
            string fileNameWithoutExtenstion = ConstructSwathFileName(swathNumber, channelIndex);
            string filename = Path.Combine(project.ProjectDirectory, fileNameWithoutExtenstion) + "." + Constants.HeaderFileExtension;

            // readDataForChannelOnly is false, so reading channel 1 also writes project values
            // such as bit mode, trigger and positioning into Project.
            ChannelHeaderData channelHeaderData = ReadHeaderFile(filename, false);
            // The status is checked before ChannelData is used, but the channel-1 offsets are
            // still stored in the configuration when there is an error.
            if (channelHeaderData.DataValidationStatus == SuccessEnum.Error)
            {
                error = channelHeaderData.DataValidationStatusMessage;
            }
            int channelCount = channelHeaderData.ChannelCount;
            // File names number channels from 1, while ChannelIndex counts from 0.
            channelHeaderData.ChannelData.ChannelIndex = (ushort)(channelIndex - 1);
            
            // A configuration is created when none exists, so the header offsets have somewhere to
            // be stored.
            if (project.ChannelConfiguration == null)
                project.ChannelConfiguration = new ChannelPositionConfiguration(Guid.Empty, ConfigurationTypeEnum.Reconstructed);
            project.ChannelConfiguration.SetValuesFromChannelData(channelHeaderData.ChannelData.ChannelIndex, channelHeaderData.ChannelData.XOffset, channelHeaderData.ChannelData.YOffset);

            if (String.IsNullOrEmpty(error))
            {
                ret = new List<ChannelData>(channelCount);
                ret.Add(channelHeaderData.ChannelData);

                // channelIndex is 0-based here, and channelIndex + 1 is the number in the file
                // name; the loop stops at the first header that fails.
                for (channelIndex = 1; channelIndex < channelCount && String.IsNullOrEmpty(error); channelIndex++)
                {
                    fileNameWithoutExtenstion = ConstructSwathFileName(swathNumber, channelIndex + 1);
                    filename = Path.Combine(project.ProjectDirectory, fileNameWithoutExtenstion) + "." + Constants.HeaderFileExtension;

                    channelHeaderData = ReadHeaderFile(filename, false);
                    if (channelHeaderData.DataValidationStatus == SuccessEnum.Error)
                    {
                        error = channelHeaderData.DataValidationStatusMessage;
                        continue;
                    }
                    channelHeaderData.ChannelData.ChannelIndex = channelIndex;
                    project.ChannelConfiguration.SetValuesFromChannelData(channelHeaderData.ChannelData.ChannelIndex, channelHeaderData.ChannelData.XOffset, channelHeaderData.ChannelData.YOffset);
                    if (String.IsNullOrEmpty(error))
                        ret.Add(channelHeaderData.ChannelData);
                }

                // Offsets from the .ord file win over those in the headers when the channel counts
                // match.
                ReadChannelOrderFileAndApplyToCurrentChannelConfig(ret, swathNumber, out error);
            }
            return ret;
        }
        /// <summary>
        /// Opens the .tsp file and writes its header. Version 2 is written here, and "$TS Position"
        /// holds the given id.
        /// </summary>
        private bool CreateAndPopulateTraceCoordinateFileForTotalStation(string fileName, int totalStationPositionId, out string error)
        {
            error = null;

            try
            {
                // The handle stays open for WriteTotalStationInfo rows until CloseSwath closes it.
                TraceInfoFileHandle = new StreamWriter(fileName);
                TraceInfoFileHandle.WriteLine("$VERSION:2");
                TraceInfoFileHandle.WriteLine(string.Format("$DATE:{0}",DateTime.Today.ToString("yyyy-MM-dd")));
                // FFFFFF drops trailing zeros of the fraction, so the length of this time value
                // varies.
                TraceInfoFileHandle.WriteLine(string.Format("$Time:{0}",DateTime.Now.ToString("HH:mm:ss:FFFFFF")));
                // OpenCoordinateAndTraceInfo subtracts 1 from this value to get a 0-based setup
                // index.
                TraceInfoFileHandle.WriteLine(string.Format("$TS Position:{0}",totalStationPositionId));
                // Column caption row, which OpenCoordinateAndTraceInfo skips before reading data
                // rows.
                TraceInfoFileHandle.WriteLine("$Trace\tX\tY\tZ\tTime\tStatus");
            }
            catch (Exception e)
            {
                error = string.Format("Error during creation of trace and coordinate file {0} for total station: {1}", fileName, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes the trace/time rows still cached. It must run before the handle is closed.
        /// </summary>
        private void FlushData()
        {
            if (TraceInfoFileHandle != null && TraceInfoFileHandle.BaseStream.CanWrite && cachedTracesNumberAndTimeWritten.Count > 0)
            {
                // The same lock as in WriteTraceNumberAndTime guards the cache while it is written
                // and cleared.
                lock (lockFileWriteLockForTraceAndTime)
                {
                    for (int i = 0; i < cachedTracesNumberAndTimeWritten.Count; i++)
                    {
                        TraceInfoFileHandle.WriteLine(string.Format("{1}{0}{2}{0}{3}", '\t', cachedTracesNumberAndTimeWritten[i].TraceNumber, cachedTracesNumberAndTimeWritten[i].Time.ToString("yyyy-MM-dd"), cachedTracesNumberAndTimeWritten[i].Time.ToString("HH:mm:ss:fff")));
                    }
                    TraceInfoFileHandle.Flush();
                    cachedTracesNumberAndTimeWritten.Clear();
                }
            }
        }

        /// <summary>
        /// Seconds past the start of the hour, from 0 up to below 3600. For example, 14:05:30.5
        /// gives 50730.5 − 50400 = 330.5.
        /// </summary>
        private double GetSecondsInHour(DateTime time)
        {
            return time.TimeOfDay.TotalSeconds - (time.Hour * 3600);
        }

        /// <summary>
        /// Reads the three-digit swath number from a file name using the same rules as
        /// GetNextSwathNumber. Returns 0 and logs a warning when the name does not fit.
        /// </summary>
        private int GetSwathNumberFromFileName(string fileName)
        {
            int swath = 0;

            int projectNameIndex = project.Name.Length;
            int swathNumberEndIndex = project.Name.Length + 4;
            fileName = Path.GetFileNameWithoutExtension(fileName);
            if (fileName.Length >= swathNumberEndIndex)
            {
                string numberString = fileName.Substring(projectNameIndex + 1, 3);
                if (char.IsDigit(fileName[projectNameIndex]) || (fileName.Length > swathNumberEndIndex && char.IsDigit(fileName[swathNumberEndIndex])))
                {
                    Logger.WriteLog(LogLevelEnum.Warning, string.Format("The file name {0} didn't contain a swath number!", fileName));
                }
                else
                {
                    // A value that does not parse leaves swath at 0.
                    Int32.TryParse(numberString, out swath);
                }
            }
            return swath;
        }

        /// <summary>
        /// Reads .ord rows "index X Y active". Reading stops at the first row whose active flag is
        /// not 1, so only the leading active channels are returned. Returns null on a parse error.
        /// </summary>
        private ChannelPositionConfiguration ReadChannelOrderFile(int swathNumber, out string error)
        {
            error = null;

            string fileName = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath);
            // Returned empty when no .ord file exists, which the caller then reports as a channel
            // count mismatch.
            ChannelPositionConfiguration channelPositions = new ChannelPositionConfiguration();
            ChannelPositionInfo info;

            StreamReader fileHandle = null;
            
            try
            {
                if (File.Exists(fileName))
                {
                    fileHandle = new StreamReader(fileName);
                    string line;
                    string[] fields;
                    double x;
                    double y;
                    int activeState;
                    int index = 0;
                    while (String.IsNullOrEmpty(error) && !fileHandle.EndOfStream && (line = fileHandle.ReadLine())!= null)
                    {
                        // WriteChannelOrderFile separates the values with single spaces, so a
                        // valid row splits into four fields.
                        fields = line.Split(' ');
                        if (fields != null && fields.Length == 4)
                        {
                            // The first field, the index, is not read; rows are taken in the order
                            // they stand in the file.
                            if (Utility.TryConvertToDoubleFromInvariantCulture(fields[1], out x) && Utility.TryConvertToDoubleFromInvariantCulture(fields[2], out y))
                            {
                                info = new ChannelPositionInfo(x, y);
                                if (Int32.TryParse(fields[3], out activeState))
                                {
                                    if (activeState != 1)
                                        break;
                                    channelPositions.Add(info);
                                }
                                else
                                {
                                    error = string.Format("Couldn't interpret asctive state for channel {0}. Read value:{1}!\n", index + 1, fields[3]);
                                }

                            }
                            else
                            {
                                error = string.Format("Couldn't interpret coordinate for channel {0}. Read values:{1}, {2}!\n", index + 1, fields[1], fields[2]);
                            }
                        }
                        else
                        {
                            error = string.Format("Channel order row encountered with wrong number of fields ({0})",fields==null ? 0 : fields.Length);
                        }
                        index++; 
                    }

                    fileHandle.Close();
                }

            }
            catch (Exception e)
            {
                error = string.Format("Could not read channel order file. Error:{0}", e.Message);
            }
            finally
            {
                if (fileHandle != null && fileHandle.BaseStream != null && fileHandle.BaseStream.CanRead)
                    fileHandle.Close();
            }

            if ( !String.IsNullOrEmpty(error))
                Logger.WriteLog(LogLevelEnum.Error, error);
            
            if (!String.IsNullOrEmpty(error))
                return null;
            return channelPositions;
        }

        /// <summary>
        /// Applies the .ord offsets to the channels by position in the list. Nothing is applied
        /// unless both counts are equal.
        /// </summary>
        private bool ReadChannelOrderFileAndApplyToCurrentChannelConfig(List<ChannelData> channels, int swathNumber, out string error)
        {
            error = null;

            // A read error is passed on unchanged in error, and nothing is applied.
            ChannelPositionConfiguration positions = ReadChannelOrderFile(swathNumber, out error);
            if (String.IsNullOrEmpty(error))
            {
                if (positions != null && (positions.Count == channels.Count))
                {
                    // Only the presence of a configuration is checked; the offsets go to the
                    // ChannelData objects, not into the configuration.
                    if (project.ChannelConfiguration != null)
                    {
                        ChannelPositionInfo position;
                        for (int i = 0; i < positions.Count; i++)
                        {
                            position = positions[i];
                            // Position i goes to list entry i, so the channel list must be in
                            // channel order.
                            channels[i].XOffset = position.XposRelative;
                            channels[i].YOffset = position.YposRelative;
                        }
                    }
                    else
                    {
                        error = "The project doesn't contain any channel configuration where to apply read channel positions!";
                    }
                }
                else
                {
                    string fileName = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath);
                    error = string.Format("Read channel positions from file {0} contains {1} channels, while the current project contains {2} channels. No positions are applied!", fileName, positions == null ? 0 : positions.Count, channels.Count);

                }
            }

            if ( !String.IsNullOrEmpty(error))
                Logger.WriteLog(LogLevelEnum.Error, error);

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Reads ObjectFeatureDefinitions.cnf version 1 from the folder, or from the default folder
        /// when folder is null. Each row has 7 tab-separated fields: type, group, name, colour,
        /// symbol, size, width. Any error returns an empty list.
        /// </summary>
        public static List<MapObjectDefinition> ReadMapObjectDefinitions(string folder, out string error)
        {
            error = null;
            List<MapObjectDefinition> mapObjectDefinition = new List<MapObjectDefinition>();

            if ( folder == null )
            {
                folder = Constants.FolderForMapObjectDefinitions;
            }
            string fileName = null;
            try
            {
                int version;
                MapObjectDefinition info = null;
                // A missing folder or file gives an empty list without any error.
                if (Directory.Exists(folder))
                {
                    fileName = Path.Combine(folder, "ObjectFeatureDefinitions.cnf");
                    if (File.Exists(fileName))
                    {
                        using (FileStream fileHandle = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            string[] fields;
                            int holder = 1;
                            double width;
                            // Row numbers in messages start at 2, after the VERSION line.
                            int lineStartIndex = 2;
                            MapObjectTypeEnum objectType = MapObjectTypeEnum.Line;
                            bool fileReadfinished = false;
                            StreamReader file = new StreamReader(fileHandle);
                            // A VERSION value that cannot be read leaves error null, and the list
                            // is returned empty.
                            if (Int32.TryParse(Utility.ReadValue(file, "VERSION"), out version))
                            {
                                if ( version == 1)
                                {
                                    // Read first feature line (with feature group identification string)
                                    if (file.EndOfStream)
                                        fileReadfinished = true;

                                    while (!fileReadfinished)
                                    {
                                        info = null; 
                                        // Rows without exactly 7 fields are skipped without an
                                        // error.
                                        fields = file.ReadLine().Split('\t');
                                        if (fields != null && fields.Length == 7)
                                        {
                                            int i = 0;
                                            // Each field is handled in turn by its index; an error
                                            // or an index of -1 ends the row.
                                            while (i != -1 && String.IsNullOrEmpty(error))
                                            {
                                                switch (i)
                                                {
                                                    case 0: // Feature type
                                                        if (Int32.TryParse(fields[i], out holder))
                                                        {
                                                            // 1 means point. Every other value is read as a
                                                            // line.
                                                            objectType = holder == 1 ? MapObjectTypeEnum.Point : MapObjectTypeEnum.Line;
                                                        }
                                                        else
                                                        {
                                                            error += string.Format("Could not interpret feature type at row {0}. Read value:{1}\n", lineStartIndex, fields[i]);
                                                        }
                                                        break;

                                                    case 1: // Feature group
                                                        if (!Int32.TryParse(fields[i], out holder))
                                                        {
                                                            error += string.Format("Could not interpret feature group at row {0}. Read value:{1}\n", lineStartIndex, fields[i]);
                                                        }
                                                        // Rows outside group 1 are skipped without error.
                                                        if (holder != 1) // Use only default (drawing) group for now...
                                                        {
                                                            // -1 ends the row without adding a definition, since
                                                            // info is still null at this point.
                                                            i = -1; // Ok, but continue reading next line
                                                            continue;
                                                        }
                                                        break;

                                                    case 2: // Feature name
                                                        if (!String.IsNullOrEmpty(fields[i]))
                                                        {
                                                            // info is only created here, so the fields after the
                                                            // name fill this object.
                                                            info = new MapObjectDefinition(fields[i], objectType);
                                                        }
                                                        else
                                                        {
                                                            error += string.Format("Feature name is blank at row {0}. Cannot read object\n", lineStartIndex);
                                                        }
                                                        break;

                                                    case 3: // Feature color
                                                        if (Int32.TryParse(fields[i], System.Globalization.NumberStyles.HexNumber, null, out holder))
                                                        {
                                                            // The colour is stored as RRGGBB hex, so full alpha
                                                            // is added. For example, "FF0000" gives opaque red.
                                                            info.ObjectColor = Color.FromArgb(holder | ((int)0xFF << 24));
                                                        }
                                                        else
                                                        {
                                                            error += string.Format("Could not interpret feature type at row {0}. Read value:{1}\n", lineStartIndex, fields[i]);
                                                        }
                                                        break;

                                                    case 4: // We only suppor one character in the map control. Support more in the file structure for future
                                                        if (Int32.TryParse(fields[i], System.Globalization.NumberStyles.HexNumber, null, out holder))
                                                        {
                                                            // The symbol is stored as hex UTF-8 bytes, as
                                                            // WriteMapObjectDefinitions writes them. The int is
                                                            // turned big-endian so the bytes come out in file
                                                            // order. For example, "41" gives 00 00 00 41, and
                                                            // once the nulls are trimmed that is "A".
                                                            byte[] encodeByteArray = BitConverter.GetBytes(holder);
                                                            if (BitConverter.IsLittleEndian)
                                                                Array.Reverse(encodeByteArray, 0, encodeByteArray.Length);

                                                            string str = Encoding.UTF8.GetString(encodeByteArray);
                                                            str = str.Trim('\0');
                                                            // A symbol of up to four UTF-8 bytes fits in the
                                                            // int; only its first character is kept.
                                                            if (str.Length > 0)
                                                                info.Symbol = str[0];
                                                        }
                                                        else
                                                        {
                                                            error += string.Format("Could not interpret symbol code at row {0}. Read value:{1}\n", lineStartIndex, fields[i]);
                                                        }
                                                        break;

                                                    case 5: // Point symbol size
                                                        // The size column is only read for points; for other
                                                        // types its value is ignored.
                                                        if (info.MapObjectType == MapObjectTypeEnum.Point)
                                                        {
                                                            if (Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out width))
                                                            {
                                                                if (width > 0)
                                                                {
                                                                    // Sizes are stored in thousandths. For example, 250
                                                                    // gives 0.25. Zero or negative values keep the
                                                                    // default.
                                                                    info.SymbolSize = width / 1000;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                error += string.Format("Could not interpret line width at row {0}. Read value:{1}\n", lineStartIndex, fields[i]);
                                                            }
                                                        }
                                                        break;

                                                    case 6: // Line width
                                                        if (info.MapObjectType == MapObjectTypeEnum.Line)
                                                        {
                                                            if (Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out width))
                                                            {
                                                                if (width > 0)
                                                                {
                                                                    info.Width = width / 1000;
                                                                }
                                                            }
                                                            else
                                                            {
                                                                error += string.Format("Could not interpret line width at row {0}. Read value:{1}\n", lineStartIndex, fields[i]);
                                                            }
                                                        }
                                                        break;

                                                    default: // Discard, not supported at the  moment, break loop
                                                        // Index 7 is past the last field, so this ends the
                                                        // row loop after field 6.
                                                        i = -1;
                                                        break;

                                                }

                                                if (String.IsNullOrEmpty(error) && i != -1)
                                                    i++;
                                            } // End while

                                            if (String.IsNullOrEmpty(error) && info != null)
                                            {
                                                mapObjectDefinition.Add(info);
                                            }
                                        } // End data line

                                        lineStartIndex++;
                                        // Reading stops at the end of the file or after the first
                                        // row with an error.
                                        if (file.EndOfStream || !String.IsNullOrEmpty(error))
                                            fileReadfinished = true;
                                    }
                                }
                                else
                                {
                                    error = string.Format("Version {0} of the map object definition file isn't supported! Obtain a new version and try again!", version);
                                }
                            }
                        }
                    }
                    if (!String.IsNullOrEmpty(error))
                    {
                        error = string.Format("Error during opening of map object definition file {0}: {1}", fileName, error);
                    }
                }
            }
            catch (Exception e)
            {
                error = string.Format("Could not open map object definition file {0} for reading.Error:{1}",fileName, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            // On any error the partly filled list is dropped and an empty one returned.
            if (!String.IsNullOrEmpty(error))
                return new List<MapObjectDefinition>();
            return mapObjectDefinition;
        }

        /// <summary>
        /// Reads the project map object file. After VERSION:1, each object starts with "---", then
        /// "code\tname", "TS:n", and then "X\tY\tZ" lines. Any error returns an empty list.
        /// </summary>
        private MapObjectList ReadMapObjects(out string error)
        {
            error = null;

            MapObjectList mapObjectList = new MapObjectList();
            string fileName = null;

            try
            {

                int version;
                MapObject mapObject = null;
                fileName = ConstructFileName(FileContentTypeEnum.ObjectFeatures, 0, FilePathTypeEnum.ProjectPath);
                if (File.Exists(fileName))
                {
                    Position3D position;
                    using (FileStream fileHandle = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    {
                        string line;
                        string[] fields;
                        double zValue = 1;
                        bool fileReadfinished = false;
                        StreamReader file = new StreamReader(fileHandle);
                        line = Utility.ReadValue(file, "VERSION");
                        if ( Int32.TryParse(line, out version))
                        {
                            if (version == 1)
                            {
                                // Everything before the first "---" is skipped.
                                while ( !file.EndOfStream )
                                {
                                    if ( file.ReadLine() == "---")
                                    {
                                        break;
                                    }
                                }

                                if ( file.EndOfStream )
                                    fileReadfinished = true;

                                while (!fileReadfinished)
                                {
                                    line = file.ReadLine();
                                    fields = line.Split('\t');
                                    // Two tab fields are "code\tname"; a single field is a code
                                    // without a name.
                                    if (fields.Length == 2)
                                    {
                                        mapObject = new MapObject(fields[0], fields[1]);
                                    }
                                    else if (fields.Length == 1)
                                    { // Ok, no feature name defined
                                        mapObject = new MapObject(fields[0], null);
                                    }
                                    else
                                    {
                                        // Any other line ends reading; the objects read before it
                                        // are kept.
                                        break;
                                    }

                                    // The TS line is required in project files; without it error
                                    // is set and the whole list comes back empty.
                                    line = Utility.ReadValue(file, "TS");
                                    if ( !String.IsNullOrEmpty(line)) // Only for project based files, not combined...
                                    {
                                        // A TS value that fails to parse gives setup index 0.
                                        Int32.TryParse(line, out mapObject.TotalStationSetupIndex);
                                    }
                                    else
                                    {
                                        error = "Cannot read total station setup index!";
                                    }


                                    bool reverseXAndY = false;
                                    
                                    // Positions are read up to the next "---" or the end of the
                                    // file. Lines without three fields are ignored.
                                    while (!file.EndOfStream && (line = file.ReadLine()) != "---")
                                    {
                                        fields = line.Split('\t');

                                        if (fields != null && fields.Length == 3)
                                        {
                                            position = new Position3D();
                                            if (Utility.TryConvertToDoubleFromInvariantCulture(fields[0], out zValue))
                                            {
                                                position.X = zValue;
                                            }
                                            else
                                            {
                                                error = string.Format("Couldn't interpret coordinate for object {0}. Read value:{1}!\n", mapObject.FeatureCode, fields[0]);
                                            }

                                            if (Utility.TryConvertToDoubleFromInvariantCulture(fields[1], out zValue))
                                            {
                                                position.Y = zValue;
                                            }
                                            else
                                            {
                                                error = string.Format("Couldn't interpret coordinate for object {0}. Read value:{1}!\n", mapObject.FeatureCode, fields[1]);
                                            }

                                            if (Utility.TryConvertToDoubleFromInvariantCulture(fields[2], out zValue))
                                            {
                                                position.Z = zValue;
                                            }
                                            else
                                            {
                                                error = string.Format("Couldn't interpret coordinate for object {0}. Read value:{1}!\n", mapObject.FeatureCode, fields[2]);
                                            }

                                            if (reverseXAndY)
                                            {
                                                position.Z = position.X;
                                                position.X = position.Y;
                                                position.Y = position.Z;
                                                position.Z = 0;
                                            }
                                            mapObject.Positions.Add(position);
                                        }
                                    }

                                    if (file.EndOfStream || !String.IsNullOrEmpty(error))
                                        fileReadfinished = true;  

                                    if (String.IsNullOrEmpty(error))
                                    {
                                        mapObjectList.AddObject(mapObject);
                                    }
                                }
                            }
                            else
                            {
                                error = string.Format("Version {0} of the file isn't supported! Obtain a new version and try again!", version);
                            }

                        }
                    }
                    if (!String.IsNullOrEmpty(error))
                    {
                        error = string.Format("Error during opening of map object file {0}: {1}", fileName, error);
                    }
                }
            }
            catch (Exception e)
            {
                error = string.Format("Could not open map object file {0} for reading.Error:{1}", fileName, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            if (!String.IsNullOrEmpty(error))
                return new MapObjectList();
            return mapObjectList;
        }

        /// <summary>
        /// Reads one GPS row. The 8-field layout is the one WriteGpsData writes: date, time, lon,
        /// lat, alt, fix, HDOP, sats. The 9-field layout has N/S and E/W letters after the values
        /// and the fix in field 8. Returns null at the end of the file or on any error.
        /// </summary>
        private GpsData ReadGpsData(StreamReader gpsDataFile, out string error)
        {
            error = null;
            string line = null;
            GpsData ret = null;

            try
            {
                if (gpsDataFile.EndOfStream)
                    return null;

                line = gpsDataFile.ReadLine();
                string[] fields = line.Split('\t');
                if (fields != null)
                {
                    DateTime today = DateTime.Today;
                    if (fields.Length == 8)
                    {
                        // Fields are parsed in order, and the loop stops at the first error.
                        for (int i = 0; String.IsNullOrEmpty(error) && i < fields.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    DateTime date;
                                    if (!DateTime.TryParseExact(fields[i], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                                    {
                                        error = string.Format("Could not interpret date value from string {0}", fields[i]);
                                    }
                                    else
                                    {
                                        // The current time of day is added to the date here, but
                                        // the time field below replaces `today` and is added as
                                        // well.
                                        date = date.Add(today.TimeOfDay);
                                        ret = new GpsData(date);
                                    }
                                    break;

                                case 1:
                                    if (!DateTime.TryParseExact(fields[i], "HH:mm:ss:fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out today))
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", fields[i]);
                                    }
                                    else
                                        ret.Time = ret.Time.Add(today.TimeOfDay); ;
                                    break;

                                case 2:
                                    // The field order matches WriteGpsData: longitude before
                                    // latitude.
                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out ret.Longitude))
                                    {
                                        error = string.Format("Could not interpret longitude value from string {0}", fields[i]);
                                    }
                                    break;

                                case 3:
                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out ret.Latitude))
                                    {
                                        error = string.Format("Could not interpret latitude value from string {0}", fields[i]);
                                    }
                                    break;

                                case 4:
                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out ret.Altitude))
                                    {
                                        error = string.Format("Could not interpret altitude value from string {0}", fields[i]);
                                    }
                                    break;

                                case 5:
                                    // The fix quality must fit in a byte.
                                    if (!Byte.TryParse(fields[i], out ret.FixQuality))
                                    {
                                        error = string.Format("Could not interpret fix quantity value from string {0}", fields[i]);
                                    }
                                    break;

                                case 6:
                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out ret.HorizontalDilution))
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", fields[i]);
                                    }
                                    break;

                                case 7:
                                    if (!Int32.TryParse(fields[i], out ret.Satellites))
                                    {
                                        error = string.Format("Could not interpret number of satellites value from string {0}", fields[i]);
                                    }
                                    break;

                                default:
                                    break;

                            }
                        }
                    }
                    else if (fields.Length == 9)
                    {
                        for (int i = 0; String.IsNullOrEmpty(error) && i < fields.Length; i++)
                        {
                            switch (i)
                            {
                                case 0:
                                    DateTime date;
                                    if (!DateTime.TryParseExact(fields[i], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                                    {
                                        error = string.Format("Could not interpret date value from string {0}", fields[i]);
                                    }
                                    else
                                    {
                                        date = date.Add(today.TimeOfDay);
                                        ret = new GpsData(date);
                                    }
                                    break;

                                case 1:
                                    if (!DateTime.TryParseExact(fields[i], "HH:mm:ss:fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out today))
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", fields[i]);
                                    }
                                    else
                                        ret.Time = ret.Time.Add(today.TimeOfDay); ;
                                    break;

                                case 2:
                                    // In this layout latitude comes first, followed by its N/S
                                    // letter.
                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out ret.Latitude))
                                    {
                                        error = string.Format("Could not interpret Latitude value from string {0}", fields[i]);
                                    }
                                    break;

                                case 3:
                                    // Values are stored without sign and the letter gives it;
                                    // anything other than N or S is an error.
                                    if (fields[i] == "S")
                                        ret.Latitude = -ret.Latitude;
                                    else if (fields[i] != "N")
                                    {
                                        error = string.Format("Could not interpret Latitude direction value {0}", fields[i]);
                                    }
                                    break;

                                case 4:
                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out ret.Longitude))
                                    {
                                        error = string.Format("Could not interpret Longitude value from string {0}", fields[i]);
                                    }
                                    break;

                                case 5:
                                    if (fields[i] == "W")
                                        ret.Longitude = -ret.Longitude;
                                    else if (fields[i] != "E")
                                    {
                                        error = string.Format("Could not interpret Longitude direction value {0}", fields[i]);
                                    }
                                    break;

                                case 6:
                                    if (!Utility.TryConvertToDoubleFromInvariantCulture(fields[i], out ret.Altitude))
                                    {
                                        error = string.Format("Could not interpret altitude value from string {0}", fields[i]);
                                    }
                                    break;

                                // Field 7 is not read; the fix quality sits in field 8.
                                case 8:
                                    if (!Byte.TryParse(fields[i], out ret.FixQuality))
                                    {
                                        error = string.Format("Could not interpret fix quantity value from string {0}", fields[i]);
                                    }
                                    break;

                                default:
                                    break;

                            }
                        }
                    }
                }
                else
                {
                    error = "The row with text {0} doesn't contain the correct number of fields! (delimited by \t";
                }
            }
            catch (Exception e)
            {
                error = string.Format("Error during reading of gps data file. Read data:{0}; error:{1}", line == null ? "Nothing" : line, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            if (!String.IsNullOrEmpty(error))
                return null;
            return ret;
        }

        /// <summary>
        /// Parses a header file as key:value lines without sections. With readDataForChannelOnly,
        /// only channel data and STOP POSITION are read. Otherwise project fields (bit mode, dates,
        /// trigger, positioning, offsets) are also written into the project. Problems are reported
        /// through DataValidationStatus: Exception for missing fields, Error for a failed read.
        /// </summary>
        private ChannelHeaderData ReadHeaderFile(string fileName, bool readDataForChannelOnly, ProjectInfo project = null)
        {
            ChannelHeaderData info = new ChannelHeaderData();
            ChannelData channelInfo = null;
            string errorMessage = null;

            var parser = new IniParser.Parser.IniDataParser();
            IniParser.Model.IniData data = null;
            try
            {
                // Header files have no sections, so all keys go to the global section.
                parser.Configuration.AllowKeysWithoutSection = true;
                // Lines look like "KEY:value", the layout WriteHeaderFiles writes with ':' and no
                // spacer.
                parser.Configuration.KeyValueAssigmentChar = ':';
                parser.Configuration.NewLineStr = "\n";

                using (FileStream fileHandle = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader file = new StreamReader(fileHandle, Encoding.UTF8))
                    {
                        data = parser.Parse(file.ReadToEnd());
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                // Only I/O errors are caught here; other exceptions from the parser go to the
                // caller.
                errorMessage = e.Message;
            }

            if (String.IsNullOrEmpty(errorMessage) && data != null)
            {
                channelInfo = new ChannelData(null, 16, null, 0);
                // The handler gets the header's path without extension, so a later
                // WriteChannelInfo rewrites this same header.
                channelInfo.ChannelDataManager = new ChannelHandler(null, Path.ChangeExtension(fileName, null));
                // The per-channel keys are read first; an Error result keeps its message in
                // errorMessage, which skips the project part below.
                SuccessEnum channelInfoReadResult = channelInfo.GetChannelInfo(data, out errorMessage);
                info = new ChannelHeaderData() { ChannelData = channelInfo };
                if (channelInfoReadResult == SuccessEnum.Warning || channelInfoReadResult == SuccessEnum.Exception)
                {
                    info.DataValidationStatus = channelInfoReadResult;
                    info.DataValidationStatusMessage = errorMessage;
                    // Warnings from the channel part are kept in the status, and the message is
                    // cleared so later checks still run.
                    errorMessage = null;
                }

                double valueHolder;
                // STOP POSITION is read in both modes; it holds the swath length that
                // WriteHeaderFiles stores.
                if (!data.TryGetKey("STOP POSITION", out string str) || !Utility.TryConvertToDoubleFromInvariantCulture(str, out valueHolder))
                {
                    errorMessage = string.Format("Could not read or interpret stop position value! Value read:{0}\n", str == null ? "Nothing" : str);
                }
                else
                {
                    info.SwathLength = valueHolder;
                }
                
                if ( String.IsNullOrEmpty(errorMessage) && !readDataForChannelOnly)
                {
                    string bitLengthField;
                    ProjectInfo proj = project == null ? Project : project;
                    if (!data.TryGetKey("HEADER VERSION", out str) || !Int32.TryParse(str, out int version ))
                    {
                        errorMessage = "Could not read or interpret header version!\n";
                    }
                    else
                    {
                        // Up to header version 10 the bit length was stored under "DATA VERSION".
                        if ( version <= 10 )
                        {
                            bitLengthField = "DATA VERSION";
                        }
                        else
                        {
                            bitLengthField = "BIT LENGTH";
                        }

                        // The value must fit in a byte, for example 16 or 32.
                        if (!data.TryGetKey(bitLengthField, out str) || !Byte.TryParse(str, out byte value))
                        {
                            errorMessage = string.Format("Could not read bit length of trace data (field {0})!\n", bitLengthField);
                        }
                        else
                        {
                            proj.BitMode = value;
                        }

                        // The date is parsed straight into the project's start time.
                        if (data.TryGetKey("DATE", out str) && DateTime.TryParseExact(str, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out proj.ProjectStatus.StartTime))
                        {
                            // START TIME is optional; when it is missing the start stays at
                            // midnight of DATE and DateCreated is not set.
                            if (data.TryGetKey("START TIME", out str) && DateTime.TryParseExact(str, "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                            {
                                channelInfo.DateCreated = proj.ProjectStatus.StartTime = proj.ProjectStatus.StartTime.AddHours(time.TimeOfDay.TotalHours);
                            }
                        }
                        else
                        {
                            errorMessage = string.Format("Could not read or interpret date value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }

                        if (!data.TryGetKey("ANTENNA SEPARATION", out str) || !Utility.TryConvertToDoubleFromInvariantCulture(str, out proj.AntennaSeparation))
                        {
                            errorMessage = string.Format("Could not read or interpret antenna separation value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }

                        if (data.TryGetKey("TRIG SOURCE", out str))
                        {
                            // Any value other than "wheel", including "unknown", becomes Time.
                            proj.TriggerSourceType = str == "wheel" ? TriggerSourceEnum.Wheel : TriggerSourceEnum.Time;
                        }
                        else
                        {
                            errorMessage = "Could not read trigger source!\n";
                        }

                        double distanceIntervalTime = 0;
                        // Pole height from the header is only used when no channel configuration
                        // exists yet.
                        if (proj.ChannelConfiguration == null && data.TryGetKey("POSITION POLE HEIGHT", out str) && Utility.TryConvertToDoubleFromInvariantCulture(str, out distanceIntervalTime))
                        {
                            proj.PositionPoleHeight = distanceIntervalTime;
                        }
                        if (!data.TryGetKey("SOIL VELOCITY", out str) || !Utility.TryConvertToDoubleFromInvariantCulture(str, out info.SoilVelocity))
                        {
                            errorMessage = string.Format("Could not read or interpret soil velocity value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }

                        if (!data.TryGetKey("TIME INTERVAL", out str) || !Utility.TryConvertToDoubleFromInvariantCulture(str, out distanceIntervalTime))
                        {
                            errorMessage = string.Format("Could not read or interpret time interval value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }
                        else
                        {
                            proj.TriggerIntervalTime = distanceIntervalTime;
                        }

                        if (data.TryGetKey("WHEEL NAME", out str) )
                        {
                            channelInfo.WheelName = str; 
                        }
                        else
                        {
                            errorMessage = string.Format("Could not read or interpret wheel name value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }

                        // The stored calibration includes the wheel direction, since
                        // WriteHeaderFiles multiplies the two.
                        if (!data.TryGetKey("WHEEL CALIBRATION", out str) || !Utility.TryConvertToDoubleFromInvariantCulture(str, out channelInfo.WheelCalibration))
                        {
                            errorMessage = string.Format("Could not read or interpret wheel calibration value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }

                        int positioningSystem = 0;
                        if (!data.TryGetKey("POSITIONING", out str) || !Int32.TryParse(str, out positioningSystem))
                        {
                            errorMessage = string.Format("Could not read or interpret positioning system value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }
                        else
                        {
                            switch (positioningSystem)
                            {
                                // 1 and 2 are the codes written by WriteHeaderFiles as
                                // (int)PositioningSystem.
                                case 1:
                                    proj.PositioningSystem = PositioningSystemEnum.TotalStation;
                                    break;
                                case 2:
                                    proj.PositioningSystem = PositioningSystemEnum.GPS;
                                    break;
                                default:
                                    proj.PositioningSystem = PositioningSystemEnum.None;
                                    break;
                            }
                        }

                        if (data.TryGetKey("CHANNELS", out str))
                        {
                            // A value that is not a number gives 0 channels without an error.
                            Int32.TryParse(str, out info.ChannelCount);
                        }
                        else
                        {
                            errorMessage = "Could not read number of channels!\n";
                        }
                        if (data.TryGetKey("CH_X_OFFSET", out str) && Utility.TryConvertToDoubleFromInvariantCulture(str, out distanceIntervalTime))
                        {
                            channelInfo.XOffset = distanceIntervalTime;
                        }
                        else
                        {
                            errorMessage = string.Format("Could not read or interpret x offset value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }

                        if (data.TryGetKey("CH_Y_OFFSET", out str) && Utility.TryConvertToDoubleFromInvariantCulture(str, out distanceIntervalTime))
                        {
                            channelInfo.YOffset = distanceIntervalTime;
                        }
                        else
                        {
                            errorMessage = string.Format("Could not read or interpret y offset value! Value read:{0}\n", str == null ? "Nothing" : str);
                        }

                        // Taken from the channel's DistanceIntervalFromHeaderFile, the field
                        // AssignChannelInfo fills from DISTANCE INTERVAL.
                        proj.TriggerDistanceInMetersForWheel = channelInfo.DistanceIntervalFromHeaderFile;
                    }

                    // Each failing key overwrites errorMessage, so only the last problem of the
                    // project part is reported.
                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = string.Format("In file {0}:{1}\n", fileName, errorMessage); 
                        info.DataValidationStatus = SuccessEnum.Exception;
                        info.DataValidationStatusMessage = errorMessage;
                    }

                }
            }
            if (!String.IsNullOrEmpty(errorMessage))
            {
                Logger.WriteLog(LogLevelEnum.Error, string.Format("Header file read error for file {0}: {1}", fileName, errorMessage));
            }

            // An error while the status is still Success, such as an I/O failure, becomes Error.
            if (!String.IsNullOrEmpty(errorMessage) && info.DataValidationStatus == SuccessEnum.Success)
            {
                info.DataValidationStatus = SuccessEnum.Error;
            }
            return info;

        }

        /// <summary>
        /// Applies the .irp settings to the handler's project. Version 1 only sets the channel
        /// configuration. Version 2 also sets orientation and unit system. Other versions are
        /// rejected.
        /// </summary>
        private bool ReadProjectSettingsFile(string fileName, out string error)
        {
            error = null;

            StreamReader fileHandle = null;
            try
            {
                fileHandle = new StreamReader(fileName);
                int version;
                if (Int32.TryParse(Utility.ReadValue(fileHandle, "VERSION"), out version))
                {
                    string str;
                    switch (version)
                    {
                        case 1:
                            str = Utility.ReadValue(fileHandle, "CHANNEL CONFIG");
                            if (!String.IsNullOrEmpty(str))
                            {
                                Guid guid; ;
                                if (Guid.TryParse(str, out guid))
                                {
                                    // An id that matches no defined configuration sets the
                                    // project's configuration to null.
                                    ChannelPositionConfiguration config = ProjectInfo.DefinedChannelConfigurations == null ? null : ProjectInfo.DefinedChannelConfigurations.Where(o => (o.Id) == guid).FirstOrDefault();
                                    project.ChannelConfiguration = config;
                                }
                            }

                            str = Utility.ReadValue(fileHandle, "COM SETTINGS");
                            break;

                        case 2:
                            str = Utility.ReadValue(fileHandle, "COORDINATE ORIENTATION");
                            if (!String.IsNullOrEmpty(str))
                            {
                                // Values not recognised become NA. A missing key keeps the current
                                // value.
                                if (str.ToLower() == "lefthanded")
                                    project.CoordinateOrientationForTotalStation = CoordinateOrientationForTotalStationEnum.LeftHanded;
                                else if (str.ToLower() == "righthanded")
                                    project.CoordinateOrientationForTotalStation = CoordinateOrientationForTotalStationEnum.RightHanded;
                                else
                                    project.CoordinateOrientationForTotalStation = CoordinateOrientationForTotalStationEnum.NA;
                            }

                            str = Utility.ReadValue(fileHandle, "TS UNIT SYSTEM");
                            if (!String.IsNullOrEmpty(str))
                            {
                                // Any other non-empty value means Metric.
                                if (str.ToLower() == "imperial")
                                    project.UnitSystemForTotalStation = UnitSystemEnum.Imperial;
                                else
                                    project.UnitSystemForTotalStation = UnitSystemEnum.Metric;
                            }

                            str = Utility.ReadValue(fileHandle, "CHANNEL CONFIG");
                            if (!String.IsNullOrEmpty(str))
                            {
                                Guid guid; ;
                                if (Guid.TryParse(str, out guid))
                                {
                                    ChannelPositionConfiguration config = ProjectInfo.DefinedChannelConfigurations == null ? null : ProjectInfo.DefinedChannelConfigurations.Where(o => (o.Id) == guid).FirstOrDefault();
                                    project.ChannelConfiguration = config;
                                }
                                

                            }
                            break;

                        default:
                            error = string.Format("Project file is of version {0}. This is not supported by current version of the application!", version);
                            break;
                    }
                }
                else
                {
                    error = "Could not interpret file version string in project file!";
                }

            }
            catch (Exception e)
            {
                error = string.Format("Error when reading project settings from file {0}. Error:{1}", fileName, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            finally
            {
                if (fileHandle != null && fileHandle.BaseStream.CanRead)
                    fileHandle.Close();
            }
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Reads one .time row. A time with milliseconds is parsed directly. A 13-character value
        /// such as "12:30:45:1234" takes the part after position 9 as milliseconds. Returns null at
        /// the end of the file or on any error.
        /// </summary>
        private TraceAndTimeInfo ReadTraceNumberAndTime(StreamReader fileHandle, out string error)
        {
            error = null;
            string line = null;
            TraceAndTimeInfo ret = null;

            try
            {
                if (fileHandle.EndOfStream)
                    return null;

                line = fileHandle.ReadLine();
                string[] fields = line.Split('\t');
                if (fields != null && fields.Length == 3)
                {
                    // The date starts as today and is replaced by the row's date field.
                    DateTime date = DateTime.Today;
                    uint traceNumber = 0;
                    for (int i = 0; String.IsNullOrEmpty(error) && i < fields.Length; i++)
                    {
                        switch (i)
                        {
                            case 0:
                                if (!uint.TryParse(fields[i], out traceNumber))
                                {
                                    error = string.Format("Could not interpret trace number value from string {0}", fields[i]);
                                }
                                break;

                            case 1: // 2020-11-06
                                if (!DateTime.TryParseExact(fields[i], "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                                {
                                    error = string.Format("Could not interpret date value from string {0}", fields[i]);
                                }
                                break;


                            case 2: // HH:mm:ss:FFFFFF We read a more accurate time format, first try with milliseconds, else read only seconds...
                                // A time with exactly three fraction digits parses here directly.
                                if (!DateTime.TryParseExact(fields[i], "HH:mm:ss:fff", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime time))
                                {
                                    // Try without milliseconds
                                    if (fields[i].Length == 13)
                                    {
                                        // The first 8 characters give HH:mm:ss; a length of 13
                                        // means four characters follow the third ':'.
                                        if (DateTime.TryParseExact(fields[i].Substring(0, 8), "HH:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out time))
                                        {
                                            int milliSeconds = 0;
                                            if (Int32.TryParse(fields[i].Substring(9), out milliSeconds))
                                            {
                                                time = time.AddMilliseconds(milliSeconds);
                                                date = date.Add(time.TimeOfDay);
                                                ret = new TraceAndTimeInfo() { Time = date, TraceNumber = traceNumber };
                                            }
                                            else
                                            {
                                                error = string.Format("Could not interpret time value from string {0}", fields[i]);
                                            }
                                        }
                                        else
                                        {
                                            error = string.Format("Could not interpret time value from string {0}", fields[i]);
                                        }
                                    }
                                    else
                                    {
                                        error = string.Format("Could not interpret time value from string {0}", fields[i]);
                                    }
                                }
                                else
                                {
                                    date = date.Add(time.TimeOfDay);
                                    ret = new TraceAndTimeInfo() { Time = date, TraceNumber = traceNumber };
                                }
                                break;

                            default:
                                break;

                        }
                    }
                }
                else
                {
                    error = "The row with text {0} doesn't contain the correct number of fields! (delimited by \t";
                }
            }
            catch (Exception e)
            {
                error = string.Format("Error during reading of trace and time data file. Read data:{0}; error:{1}", line == null ? "Nothing" : line, e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            if (!String.IsNullOrEmpty(error))
                return null;
            return ret;

        }

        /// <summary>
        /// Changes one key in a header file and writes it back through the channel's data manager,
        /// which writes to that channel's own header name.
        /// </summary>
        private bool UpdateHeaderFile(string fileName, ChannelData channel, string propertyName, string newValue, out string error)
        {
            error = null;
            IniParser.Parser.IniDataParser dataParser = new IniParser.Parser.IniDataParser();
            IniParser.Model.IniData data = null;

            try
            {
                dataParser.Configuration.AllowKeysWithoutSection = true;
                dataParser.Configuration.KeyValueAssigmentChar = ':';
                dataParser.Configuration.NewLineStr = "\n";

                using (FileStream fileHandle = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    using (StreamReader file = new StreamReader(fileHandle, Encoding.UTF8))
                    {
                        data = dataParser.Parse(file.ReadToEnd());
                    }
                }
            }
            catch (System.IO.IOException e)
            {
                error = e.Message;
            }

            if (String.IsNullOrEmpty(error) && data != null)
            {
                // The key is set in the global section, where all header keys live.
                data.Global[propertyName] = newValue;
                // Without a data manager nothing is written and true is returned.
                if (channel.ChannelDataManager != null)
                {
                    channel.ChannelDataManager.WriteChannelInfo(data, out error);
                }
            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes one .ord row per active channel: "index X Y 1". Channels beyond the configuration
        /// get "0 0 0" and a message, but the file is still written in full.
        /// </summary>
        private bool WriteChannelOrderFile(int swathNumber, out string error)
        {
            error = null;
            string fileName = ConstructFileName(FileContentTypeEnum.ChannelOrderInfo, swathNumber, FilePathTypeEnum.ProjectPath);
            StreamWriter handle = null;
            try
            {
                StringBuilder builder = new StringBuilder();
                // The file is created even when nothing is written below, for example with no
                // channel configuration, which leaves it empty.
                handle = new StreamWriter(fileName);
            
                if (project.ChannelConfiguration != null && project.ChannelCountForCurrentSwath > 0)
                {
                    for (int i = 0; i < project.ChannelCountForCurrentSwath; i++)
                    {
                        // The first value is the 0-based channel index.
                        builder.Append(i).Append(' ');
                        if (i < project.ChannelConfiguration.Count)
                        {
                            // 1 marks the channel active, which ReadChannelOrderFile needs to keep
                            // reading.
                            builder.Append(Utility.ConvertToInvariantCultureFormat(project.ChannelConfiguration[i].XposRelative)).
                                Append(' ').
                                Append(Utility.ConvertToInvariantCultureFormat(project.ChannelConfiguration[i].YposRelative)).
                                Append(' ').
                                Append(1);
                        }
                        else
                        {
                            // 0 in the last field marks the row inactive, so ReadChannelOrderFile
                            // stops reading at it.
                            builder.Append(0).Append(' ').Append(0).Append(' ').Append(0);
                            if (String.IsNullOrEmpty(error))
                                error = string.Format("The number of active channels ({0}) exceeds the number of configured channels ({1}).\nFile is written. Please select which channel configuration to use to have all channel's positions correct!\n", project.ChannelCountForCurrentSwath, project.ChannelConfiguration.Count);
                        }
                        handle.WriteLine(builder.ToString());
                        builder.Clear();
                    }
                }
                
            }
            catch (Exception e)
            {
                error = string.Format("Could not write to project setting file. Error:{0}", e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            finally
            {
                if (handle != null && handle.BaseStream.CanWrite)
                    handle.Close();
            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes the combined .iph header. The first channel supplies date and frequency, and
        /// every channel's offsets are listed separated by spaces. Nothing is written for an empty
        /// channel list.
        /// </summary>
        public bool WriteCombinedHeaderFile(List<ChannelData> channels, int swathNumber, CombinedTraceDataInformation combinedDataInfo, double distanceInterval, out string error)
        {
            error = null;
            Logger.WriteLog(LogLevelEnum.Info, string.Format("{0}: Writing combined header file for swath {1}", project.Name, swathNumber));
            if (channels != null && channels.Count > 0)
            {
                string triggerSource;
                ChannelData channel = channels[0];
                IniData data = new IniData();
                // Combined headers are version 1, with the bit mode stored under DATA VERSION.
                data.Global.AddKey("HEADER VERSION", "1");
                data.Global.AddKey("DATA VERSION", project.BitMode.ToString());
                data.Global.AddKey("DATE", channel.DateCreated.ToString("yyyy-MM-dd"));
                data.Global.AddKey("TIME", channel.DateCreated.ToString("HH:mm"));
                data.Global.AddKey("SAMPLES", combinedDataInfo.Samples.ToString());
                // The frequency is stored in MHz. The long division drops any fraction of a MHz
                // before formatting.
                data.Global.AddKey("FREQUENCY", Utility.ConvertToInvariantCultureFormat(channel.SamplingFrequency / 1000000L, "F6"));

                switch (project.TriggerSourceType)
                {
                    case TriggerSourceEnum.Time:
                        triggerSource = "time";
                        break;

                    case TriggerSourceEnum.Wheel:
                        triggerSource = "wheel";
                        break;

                    default:
                        triggerSource = "unknown";
                        break;
                }

                data.Global.AddKey("TRIG SOURCE", triggerSource);
                data.Global.AddKey("TIME INTERVAL", Utility.ConvertToInvariantCultureFormat(project.TriggerIntervalTime, "F6")); // It is allready converted to be used for local system
                data.Global.AddKey("DISTANCE INTERVAL", Utility.ConvertToInvariantCultureFormat(distanceInterval, "F6"));
                data.Global.AddKey("ANTENNA SEPARATION", Utility.ConvertToInvariantCultureFormat(project.AntennaSeparation, "F3")); // It is allready converted to be used for local system
                data.Global.AddKey("NUMBER_OF_CH", channels.Count.ToString());
                // Placeholders; the real offset lists replace them below.
                data.Global.AddKey("CH_X_OFFSETS", "-");
                data.Global.AddKey("CH_Y_OFFSETS", "-");
                data.Global.AddKey("POSITION POLE HEIGHT",Utility.ConvertToInvariantCultureFormat(project.ChannelConfiguration.HeightOfPositionCentre, "F6")); // It is allready converted to be used for local system

                // Offsets are joined with single spaces in channel order, for example "0.000 0.250
                // 0.500".
                string offsetsValues = string.Join(' '.ToString(), channels.Select(o => Utility.ConvertToInvariantCultureFormat(o.XOffset, "F3")).ToArray());
                data.Global["CH_X_OFFSETS"] = offsetsValues ;
                offsetsValues = string.Join(' '.ToString(), channels.Select(o => Utility.ConvertToInvariantCultureFormat(o.YOffset, "F3")).ToArray());
                data.Global["CH_Y_OFFSETS"] = offsetsValues;

                data.Configuration.AllowKeysWithoutSection = true;
                data.Configuration.KeyValueAssigmentChar = ':';
                // No spacer around ':', so lines read "KEY:value".
                data.Configuration.AssigmentSpacer = "";
                data.Configuration.NewLineStr = "\n";

                try
                {
                    string fileName = ConstructFileName(FileContentTypeEnum.CombinedHeader, swathNumber, FilePathTypeEnum.CombinedDirectory);
                    Logger.WriteLog(LogLevelEnum.Info, string.Format("Writing header file {0}", fileName));
                    new IniParser.FileIniDataParser().WriteFile(fileName, data, null);
                }
                catch (System.IO.IOException ex)
                {
                    error = string.Format("Could not write combined header file for swath {0}: {1}\n", swathNumber, ex.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, ex);
                }
                catch (Exception e)
                {
                    error = string.Format("Could not write combined header file for swath {0}: {1}\n", swathNumber, e.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }

            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes all channels of a swath into one .ipr file, interleaved per trace: trace 1 ch1,
        /// ch2, ..., then trace 2. Traces are read in batches sized to the read limit. When the
        /// combined sample count differs from the project's, each trace is cut to the combined
        /// length, starting at its zero level minus the shared one.
        /// </summary>
        private bool WriteCombinedTraceData(List<ChannelData> channels, int swath, CombinedTraceDataInformation combinedDataInfo, out string error)
        {
            error = null;
            try
            {
                FileStream fileHandle = null;

                try
                {
                    // FileMode.Create replaces any older .ipr file of the swath.
                    fileHandle = new FileStream(ConstructFileName(FileContentTypeEnum.CombinedDataFile16bit, swath, FilePathTypeEnum.CombinedDirectory), FileMode.Create, FileAccess.Write);

                    // At least two channels are needed. With one or none, only an empty file is
                    // left behind.
                    if (channels != null && channels.Count > 1)
                    {
                        int channelIndex, traceIndex;
                        string errorMessage;
                        uint traceNumber;

                        byte bitModeForChannel = channels[0].BitMode;
                        int bytesPerSample = bitModeForChannel / 8; // 2 bytes for 16 bits
                        ushort projectSamples = project.Samples;
                        // Bytes per trace in a channel file, for example 512 samples × 2 bytes =
                        // 1024.
                        int channelDataLength = projectSamples * bytesPerSample;

                        int combinedSamples = (int)combinedDataInfo.Samples;
                        int combinedDataLength = combinedSamples * bytesPerSample;

                        uint traceBatchSize = 10;
                        // The batch size keeps one batch of all channels within the read limit.
                        // Any value under 1 is raised to 1.
                        traceBatchSize = (uint)(Constants.MaximumBytesToReadAtOnceFromPersitentStorage / channels.Count / (channelDataLength));
                        // For example, a limit of 1,048,576 bytes with 4 channels of 1024-byte
                        // traces gives 1,048,576 / 4 / 1024 = 256 traces per batch.
                        if (traceBatchSize <= 0)
                            traceBatchSize = 1;

                        // Per-channel buffers, keyed by channel index and replaced on every batch.
                        Dictionary<int, byte[]> sampleFromChannel = new Dictionary<int, byte[]>();
                        Dictionary<int, byte[]> repackedToCombinedFormatFromChannel = new Dictionary<int, byte[]>();
                        for (channelIndex = 0; channelIndex < channels.Count; channelIndex++)
                        {
                            sampleFromChannel.Add(channelIndex, null);
                            repackedToCombinedFormatFromChannel.Add(channelIndex, null);
                        }

                        // Sized for a full batch; a shorter last batch uses only the front part.
                        byte[] combinedSampleData = new byte[traceBatchSize * combinedDataLength * channels.Count];


                        int combinedSamplesIndex = 0;
                        int startZohIndex = 0;
                        // Trace numbers here are 1-based, and EndTrace is included.
                        traceNumber = combinedDataInfo.StartTrace;
                        while ( traceNumber <= combinedDataInfo.EndTrace)
                        {
                            // The last batch is cut so it ends at EndTrace. For example, traces
                            // 1..250 with batch 100 read 100, 100 and then 50.
                            if (traceNumber + traceBatchSize > combinedDataInfo.EndTrace)
                                traceBatchSize = combinedDataInfo.EndTrace - traceNumber + 1;

                            // Read a batch data from all channels into the sampleFromChannel sample container
                            for ( channelIndex = 0; channelIndex < channels.Count; channelIndex++)
                            {
                                // The reader takes 0-based inclusive indexes, so traces N to N +
                                // batch − 1 become N − 1 to N + batch − 2.
                                sampleFromChannel[channelIndex] = channels[channelIndex].ChannelDataManager.ReadTraceDataAsRawData(
                                    bitModeForChannel, 
                                    (int)traceNumber - 1, 
                                    (int)(traceNumber + traceBatchSize) - 2, 
                                    projectSamples, out errorMessage);
                                if (!String.IsNullOrEmpty(errorMessage))
                                {
                                    error = errorMessage;
                                    // Returns at once; the finally block still closes the combined
                                    // file.
                                    return false;
                                }

                                if ( combinedDataInfo.Samples != project.Samples)
                                {
                                    // For example, zero level 40 with a shared zero level of 25
                                    // starts the copy at sample 15, so all channels line up on the
                                    // shared zero level.
                                    startZohIndex = combinedDataInfo.ZeroLevels.ZeroLevels[channelIndex].ZeroLevel - combinedDataInfo.ZeroLevelForAllChannels;
                                    // Channels whose zero level is below the shared one start at
                                    // sample 0.
                                    if (startZohIndex < 0)
                                        startZohIndex = 0;
                                    repackedToCombinedFormatFromChannel[channelIndex] = new byte[combinedDataLength * traceBatchSize];

                                    for (traceIndex = 0; traceIndex < traceBatchSize; traceIndex++)
                                    {
                                        Buffer.BlockCopy(sampleFromChannel[channelIndex], (startZohIndex * bytesPerSample) + (traceIndex * channelDataLength), repackedToCombinedFormatFromChannel[channelIndex], traceIndex * combinedDataLength, combinedDataLength);
                                    }
                                }
                                else // Length of combined samples is equal to the project samples (no combination is needed)
                                {
                                    repackedToCombinedFormatFromChannel[channelIndex] = sampleFromChannel[channelIndex];
                                }
                                
                            }

                            combinedSamplesIndex = 0;
                            
                            for (traceIndex = 0; traceIndex < traceBatchSize; traceIndex++)
                            {
                                for (channelIndex = 0; channelIndex < channels.Count; channelIndex++)
                                {
                                    // Channel c of trace t goes to t × length × channels + c ×
                                    // length; with 2 channels of 1024 bytes, trace 1 channel 1
                                    // starts at 2048 + 1024 = 3072.
                                    Buffer.BlockCopy(repackedToCombinedFormatFromChannel[channelIndex], (traceIndex * combinedDataLength), combinedSampleData, combinedSamplesIndex + (channelIndex * combinedDataLength), combinedDataLength);
                                }
                                combinedSamplesIndex += (combinedDataLength * channels.Count);
                            }

                            // Only the filled part of the buffer is written, which matters for a
                            // shorter last batch.
                            fileHandle.Write(combinedSampleData, 0, combinedSamplesIndex);
                            
                            // Advances by the batch size; after the shortened last batch this
                            // passes EndTrace and ends the loop.
                            traceNumber += traceBatchSize;
                        }
                    }
                    else
                    {
                        error = string.Format("There is not enough channels in the swath {0} to be able to combine them! (channels:{1}", swath, channels == null ? 0 : channels.Count);
                    }
                    fileHandle.Close();

                }
                catch (Exception e)
                {
                    // Errors here are only stored; the outer catch is the one that writes to the
                    // log.
                    error = string.Format("Error during creation of combined trace file for swath {0}:{1}", swath, e.Message);
                }
                finally
                {
                    if (fileHandle != null && fileHandle.CanWrite)
                        fileHandle.Close();
                }

            }
            catch (Exception e)
            {
                error = string.Format("Error during combined data creation for swath {2}:{0}. Directory:{1}", e.Message, CombinedDirectory, swath);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }

            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes a .cor row of 10 fields: trace, date, time, |lat|, N/S, |lon|, E/W, |alt|, 'M',
        /// fix. OpenCoordinateAndTraceInfo reads exactly this layout.
        /// </summary>
        private bool WriteCoordinateInfo(StreamWriter coordinateInfoFile, uint traceToWrite, GpsData gpsData, out string error)
        {
            error = null;
            try
            {
                // Latitude and longitude get eleven decimals; altitude uses the default invariant
                // format.
                coordinateInfoFile.WriteLine(
                    string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}{0}{8}{0}{9}{0}{10}",
                    '\t',
                    traceToWrite,
                    gpsData.Time.ToString("yyyy-MM-dd"),
                    gpsData.Time.ToString("HH:mm:ss:fff"),
                    Utility.ConvertToInvariantCultureFormat(Math.Abs(gpsData.Latitude), "F11"),
                    gpsData.LatitudeDirection,
                    Utility.ConvertToInvariantCultureFormat(Math.Abs(gpsData.Longitude), "F11"),
                    gpsData.LongitudeDirection, 
                    Utility.ConvertToInvariantCultureFormat(Math.Abs(gpsData.Altitude)), 
                    'M', 
                    gpsData.FixQuality));
            }
            catch (Exception e)
            {
                error = "Coordinate file write error:" + e.Message;
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            return String.IsNullOrEmpty(error);
        }


        /// <summary>
        /// Writes one header per channel. The shared keys are filled once, and the per-channel keys
        /// are overwritten before each write. A failing channel does not stop the others, and only
        /// the first failure message is returned.
        /// </summary>
        private bool WriteHeaderFiles(double soilVelocity, out string error)
        {
            error = null;
            List<ChannelData> channels = project.GetChannels();

            if (channels != null)
            {
                // Keys are added once in this order and later steps only change values, so every
                // channel's header has the same key order.
                IniData data = new IniData();
                data.Global.AddKey("HEADER VERSION", Constants.HeaderFormatVersion.ToString());
                // Version 11 and later store the bit mode under "BIT LENGTH". ReadHeaderFile picks
                // the key by version the same way.
                if ( Constants.HeaderFormatVersion > 10) // Changed name on this property between version 10 and 11
                {
                    data.Global.AddKey("BIT LENGTH", project.BitMode.ToString());
                }
                else
                {
                    data.Global.AddKey("DATA VERSION", project.BitMode.ToString());
                }
                data.Global.AddKey("DATE", project.ProjectStatus.StartTime.ToString("yyyy-MM-dd"));
                data.Global.AddKey("START TIME", project.ProjectStatus.StartTime.ToString("HH:mm:ss"));
                // DateTime.MinValue marks a swath not yet stopped, which is written as "-".
                data.Global.AddKey("STOP TIME", project.ProjectStatus.StopTime == DateTime.MinValue ? "-" : project.ProjectStatus.StopTime.ToString("HH:mm:ss"));
                // The "-" placeholders are filled below from the first receiver and from each
                // channel.
                data.Global.AddKey("ANTENNA", "-");
                data.Global.AddKey("ANTENNA SEPARATION", Utility.ConvertToInvariantCultureFormat(project.AntennaSeparation, "F3"));
                data.Global.AddKey("SAMPLES", "-");
                data.Global.AddKey("SIGNAL POSITION", "-");
                data.Global.AddKey("CLIPPED SAMPLES", "0");
                data.Global.AddKey("RUNS", "-");
                data.Global.AddKey("MAX STACKS", "-");
                data.Global.AddKey("AUTOSTACKS", "-");
                data.Global.AddKey("FREQUENCY", "-");
                data.Global.AddKey("TIMEWINDOW", "-");
                data.Global.AddKey("LAST TRACE", "-");
                string triggerSource;
                switch (project.TriggerSourceType)
                {
                    case TriggerSourceEnum.Time:
                        triggerSource = "time";
                        break;

                    case TriggerSourceEnum.Wheel:
                        triggerSource = "wheel";
                        break;
                    default:
                        triggerSource = "unknown";
                        break;
                }

                data.Global.AddKey("TRIG SOURCE", triggerSource);
                data.Global.AddKey("TIME INTERVAL", project.TriggerIntervalTime.ToString(CultureInfo.InvariantCulture));
                double distanceInterval = project.TriggerDistanceInMetersForWheel;
                if (project.WheelConfiguration != null)
                {
                    // The distance is rounded down to a whole number of wheel calibration steps.
                    // For example, calibration 387.5 and 0.05 m give 19.375, which becomes 19, and
                    // 19 / 387.5 ≈ 0.04903 m.
                    distanceInterval = (Int32)(project.WheelConfiguration.Calibration * distanceInterval);
                    distanceInterval /= project.WheelConfiguration.Calibration;
                }

                data.Global.AddKey("DISTANCE INTERVAL", Utility.ConvertToInvariantCultureFormat(distanceInterval));
                // The interval is also written in the user's unit system; AssignChannelInfo reads
                // it to tell metric from imperial.
                data.Global.AddKey("USER DISTANCE INTERVAL", Utility.ConvertToMeterOrInchFromMeters(project.UnitSystem, project.TriggerDistanceInMetersForWheel).ToString(CultureInfo.InvariantCulture));
                data.Global.AddKey("STOP POSITION", "-");
                data.Global.AddKey("WHEEL NAME", Project.WheelConfiguration == null ? "None": Project.WheelConfiguration.Name);
                // Calibration × direction with 10 decimals, so a reversed wheel stores a negative
                // value; "1.0" when no wheel is used.
                data.Global.AddKey("WHEEL CALIBRATION", project.TriggerSourceType == TriggerSourceEnum.Wheel && Project.WheelConfiguration != null ? Utility.ConvertToInvariantCultureFormat(Project.WheelConfiguration.Calibration * Project.WheelConfiguration.Direction, "F10") : "1.0");
                data.Global.AddKey("ZERO LEVEL", "-");
                data.Global.AddKey("SOIL VELOCITY", Utility.ConvertToInvariantCultureFormat(soilVelocity));
                data.Global.AddKey("PREPROCESSING", "0");
                data.Global.AddKey("OPERATOR COMMENT", "_");
                data.Global.AddKey("ANTENNA F/W", "-");
                data.Global.AddKey("ANTENNA H/W", "-");
                data.Global.AddKey("ANTENNA FPGA", "-");
                data.Global.AddKey("ANTENNA SERIAL", "-");
                // The software version is the entry program's assembly version.
                string softwareVersion = System.Reflection.Assembly.GetEntryAssembly().GetName().Version.ToString();
                data.Global.AddKey("SOFTWARE VERSION", softwareVersion);

                // The enum's numeric value, which ReadHeaderFile maps back: 1 is total station and
                // 2 is GPS.
                data.Global.AddKey("POSITIONING", string.Format("{0}", (int)project.PositioningSystem));
                data.Global.AddKey("CHANNELS", project.ChannelCountForCurrentSwath.ToString());
                data.Global.AddKey("CHANNEL CONFIGURATION", "-");
                data.Global.AddKey("CH_X_OFFSET", "-");
                data.Global.AddKey("CH_Y_OFFSET", "-");
                data.Global.AddKey("POSITION POLE HEIGHT", Utility.ConvertToInvariantCultureFormat(project.ChannelConfiguration == null ? 0 : project.ChannelConfiguration.HeightOfPositionCentre)); 

                // The shared receiver fields are taken from the first receiver.
                ReceiverInfo receiver = project.Receivers[0];
                data.Global["ANTENNA"] = receiver.AntennaFrequencyName;
                data.Global["SAMPLES"] = receiver.SamplesToUse.ToString();
                data.Global["RUNS"] = receiver.Runs.ToString();
                data.Global["AUTOSTACKS"] = receiver.AutoStacks ? "1" : "0";
                data.Global["MAX STACKS"] = receiver.Stacks.ToString();
                // The ADC frequency in MHz times runs gives the effective sampling frequency. The
                // long division drops fractions of a MHz first.
                data.Global["FREQUENCY"] = Utility.ConvertToInvariantCultureFormat((receiver.AdcFrequency / 1000000L) * receiver.Runs, "F3");
                data.Configuration.AllowKeysWithoutSection = true;
                data.Configuration.KeyValueAssigmentChar = ':';
                data.Configuration.AssigmentSpacer = "";
                data.Configuration.NewLineStr = "\n";

                
                bool first = true;
                if (channels != null)
                {
                    foreach (ChannelData channel in channels)
                    {
                        // SIGNAL POSITION and ZERO LEVEL both take the channel's zero level.
                        data.Global["SIGNAL POSITION"] = channel.ZeroLevel.ToString();
                        // Sample spacing in ns times samples. For example, 2 GHz and 512 samples
                        // give 0.5 × 512 = 256.000 ns.
                        data.Global["TIMEWINDOW"] = Utility.ConvertToInvariantCultureFormat(((1.0 / channel.SamplingFrequency) * 1e9) * project.Samples  , "F3");
                        // The count at the time of the call: at swath start this is the value
                        // then, and CloseSwath rewrites it with the final count.
                        data.Global["LAST TRACE"] = channel.TracesReceived.ToString();
                        // Swath length = traces × trigger distance. ReadHeaderFile reads it back
                        // as SwathLength.
                        data.Global["STOP POSITION"] = Utility.ConvertToInvariantCultureFormat(channel.TracesReceived * project.TriggerDistanceInMetersForWheel);
                        data.Global["ZERO LEVEL"] = channel.ZeroLevel.ToString();
                        data.Global["CHANNEL CONFIGURATION"] = channel.ChannelName;

                        if (project.ChannelConfiguration != null && project.TestMode == TestModeEnum.None)
                        {
                            // Offsets are only written outside test mode. Otherwise the "-"
                            // placeholder stays.
                            data.Global["CH_X_OFFSET"] = Utility.ConvertToInvariantCultureFormat(project.ChannelConfiguration[channel.ChannelIndex].XposRelative);
                            data.Global["CH_Y_OFFSET"] = Utility.ConvertToInvariantCultureFormat(project.ChannelConfiguration[channel.ChannelIndex].YposRelative);
                        }

                        // The receiver fields are then replaced with those of the receiver serving
                        // this channel; when none is found, the values from the previous channel
                        // stay.
                        receiver = project.GetReceiverForChannel(channel);
                        if (receiver != null)
                        {
                            // Write information for each channel. Every channel has its own header file
                            data.Global["ANTENNA F/W"] = receiver.FirmwareVersion.ToString("X8");
                            data.Global["ANTENNA H/W"] = receiver.Hardware.ToString();
                            data.Global["ANTENNA FPGA"] = receiver.FPGAversion.ToString("X8");
                            data.Global["ANTENNA SERIAL"] = receiver.SerialNumber;
                        }

                        // WriteChannelInfo writes the header beside the channel's data file, under
                        // the same base name.
                        if (channel.ChannelDataManager != null && !channel.ChannelDataManager.WriteChannelInfo(data, out string message))
                        {
                            if (first) // Return only the first message
                            {
                                first = false;
                                error += message + "\n";
                            }

                        }
                    }
                }
            }
            return String.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Writes ObjectFeatureDefinitions.cnf in the layout ReadMapObjectDefinitions reads: group
        /// 1, colour as RRGGBB, symbol as hex UTF-8, sizes in thousandths. The folder must already
        /// exist.
        /// </summary>
        internal static bool WriteMapObjectDefinitions(string folder, List<MapObjectDefinition> mapObjectDefinitions, out string error)
        {
            error = null;

            StreamWriter writeHandle = null;

            try
            {
                if (Directory.Exists(folder))
                {
                    writeHandle = new StreamWriter(Path.Combine(folder, "ObjectFeatureDefinitions.cnf"));

                    writeHandle.WriteLine("VERSION:1");

                    // One row for every definition
                    string row;
                    foreach (var definition in mapObjectDefinitions)
                    {
                        // For example, a point with colour FF0000, symbol 'A' and size 0.25 gives
                        // "<type>\t1\t<code>\tFF0000\t41\t250\t0".
                        row = string.Format("{1}{0}{2}{0}{3}{0}{4}{0}{5}{0}{6}{0}{7}", '\t',
                           (int)definition.MapObjectType,
                           1,
                           definition.FeatureCode, 
                           (definition.ObjectColor.ToArgb() & 0xFFFFFF).ToString("X6"), 
                           BitConverter.ToString(Encoding.UTF8.GetBytes(definition.Symbol.ToString())).Replace("-", ""), 
                           definition.MapObjectType == MapObjectTypeEnum.Point ? (int) (definition.SymbolSize * 1000) : 0,
                           definition.MapObjectType == MapObjectTypeEnum.Point ? 0 : (int) (definition.Width * 1000));
                        writeHandle.WriteLine(row);
                    }

                    writeHandle.Close();
                }
                else
                {
                    error = string.Format("Directory {0} doesn't exist when writing map object definition file. No file is written!", folder);
                    Logger.WriteLog(LogLevelEnum.Error, error);
                }
            }
            catch (Exception e)
            {
                error = string.Format("Could not save map object definitions. Error:{0}", e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            finally
            {
                if (writeHandle != null && writeHandle.BaseStream != null && writeHandle.BaseStream.CanWrite)
                    writeHandle.Close();
            }

            return String.IsNullOrEmpty(error);
        }

        #endregion File write area

        #endregion Private methods area

        /// <summary>
        /// Per-channel file access. The data file holds raw traces back to back, each samples ×
        /// bitMode/8 bytes long. The header file has the same base name.
        /// </summary>
        private class ChannelHandler : IChannelDataManager
        {
            /// <summary>
            /// Open for writing during a swath; the read methods reopen this field for reading and
            /// close it again.
            /// </summary>
            public FileStream DataFileHandle;
            public ChannelData ChannelData { get; set; }
            public int TracesWritten { get { return tracesWritten; } }

            private string FileNameWithoutExtension;
            /// <summary>
            /// Traces waiting to be written; WriteTrace keeps fewer than 200 here between calls
            /// when no stop is pending.
            /// </summary>
            private List<TraceData> cachedTracesUntilWritten = new List<TraceData>();
            /// <summary>
            /// Reused between writes and only replaced when a larger one is needed.
            /// </summary>
            private byte[] SampleDataBuffer;
            private uint LastWrittenTraceNumber;
            private int next = 1;
            /// <summary>
            /// Counts the traces actually written to the data file; ClearData resets it.
            /// </summary>
            private int tracesWritten;

            public ChannelHandler(ChannelData channelData, string fileNameWithoutExtension)
            {
                ChannelData = channelData;
                FileNameWithoutExtension = fileNameWithoutExtension;
            }

            public void ClearData()
            {
                // Only the counter is reset; cached traces and the data file are left as they are.
                tracesWritten = 0;
            }
            public void Close(bool remove)
            {
                if (DataFileHandle != null && DataFileHandle.CanWrite)
                {
                    DataFileHandle.Close();
                }

                // RemoveFiles deletes both the data file and the header file of this channel.
                if (remove == true)
                    RemoveFiles();
            }

            /// <summary>
            /// Creates the channel's data file and refuses to overwrite an existing one.
            /// </summary>
            public bool CreateDataStorage(out string error)
            {
                error = null;
                
                try
                {
                    string test = FileNameWithoutExtension + "." + Constants.DataFileExtension;
                    if (File.Exists(test))
                    {
                        error = string.Format("Channel {0}: The data file already exist for swath. File name {1}. Could not continue!\n", ChannelData.ChannelIndex + 1, test);
                        Logger.WriteLog(LogLevelEnum.Error, error); 
                    }
                    else
                        DataFileHandle = new FileStream(test, FileMode.Create, FileAccess.Write);
                }
                catch (Exception e)
                {
                    error = string.Format("Could not open data file for writing, for channel {0}\nError message:{1}\n", ChannelData.ChannelIndex + 1, e.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }

                return String.IsNullOrEmpty(error);
            }

            /// <summary>
            /// Writes the cached traces only when they complete the trace count at which a stop was
            /// requested.
            /// </summary>
            public void FlushData()
            {
                // Flush remaining cached traces
                if (ChannelData.StopPendingUntilLastTrace > 0 && cachedTracesUntilWritten.Count > 0)
                {
                    if (LastWrittenTraceNumber + ChannelData.TracesReceived == ChannelData.StopPendingUntilLastTrace )
                    {
                        WriteTraces(cachedTracesUntilWritten);
                        cachedTracesUntilWritten.Clear();
                    }
                }
            }

            /// <summary>
            /// Fills a ChannelData from its header keys in a fixed order. Each step is skipped or
            /// stops the read once an error is set. Returns Error on a failure, Exception when only
            /// warnings came up (the warnings go in error), and Success otherwise.
            /// </summary>
            public SuccessEnum AssignChannelInfo(ChannelData channelData, object data, out string error)
            {
                error = null;
                string warningMessage = null;
                string str;
                int version;
                int value = 0;
                uint valueUint = 0;
                IniParser.Model.IniData info = (IniParser.Model.IniData)data;
                double valueDouble = 0;
                    
                if (!info.TryGetKey("HEADER VERSION", out str) || !int.TryParse(str, out version))
                {
                    error = string.Format("Could not read or interpret header version!\n");
                }
                else
                {
                    int index = 0;
                    // Default used if the bit mode step is not reached.
                    byte bitMode = 16;
                    string warning = null;
                    do
                    {
                        switch (index)
                        {
                            case 0:
                                // The name is read straight into channelData.ChannelName through
                                // the out argument.
                                if (!info.TryGetKey("CHANNEL CONFIGURATION", out channelData.ChannelName))
                                {
                                    error = string.Format("Channel {0}: Could not read or interpret channel name!\n", ChannelData.ChannelIndex);
                                }
                                break;

                            case 1:
                                // In version 10 the bit mode was described as 'data version' 16 || 32, in version 11 it is described as bit length
                                if ( version <= 10)
                                { 
                                    str = "DATA VERSION"; // Reading Bit Length
                                }
                                else
                                {
                                    str = "BIT LENGTH";
                                }

                                if (!String.IsNullOrEmpty(error) || !info.TryGetKey(str, out str) || !byte.TryParse(str, out bitMode))
                                {
                                    error = string.Format("Channel {0}: Could not read or interpret bit mode!\n", ChannelData.ChannelIndex);
                                }
                                break;

                            case 2:
                                if (String.IsNullOrEmpty(error) && info.TryGetKey("SAMPLES", out str) && Int32.TryParse(str, out value))
                                {
                                    channelData.Samples = value;
                                }
                                else
                                {
                                    error = string.Format("Channel {0}: Could not read or interpret samples!\n", ChannelData.ChannelIndex); ;
                                }
                                break;

                            case 3:
                                if (String.IsNullOrEmpty(error))
                                {
                                    // The value is kept in valueDouble and only used in step 4 to
                                    // work out the ADC frequency.
                                    if (!info.TryGetKey("FREQUENCY", out str) || !Utility.TryConvertToDoubleFromInvariantCulture(str, out valueDouble))
                                    {
                                        error = string.Format("Channel {0}: Could not read or interpret sampling frequency!\n", ChannelData.ChannelIndex);
                                    }
                                }
                                break;

                            case 4:
                                if (String.IsNullOrEmpty(error))
                                {
                                    if (!info.TryGetKey("RUNS", out str) || !Int32.TryParse(str, out value))
                                    {
                                        error = string.Format("Channel {0}: Could not read or interpret number of runs! Value read:{1}\n", ChannelData.ChannelIndex, str == null ? "Nothing" : str);
                                        break;
                                    }
                                }
                                if (value > 0)
                                {
                                    channelData.Runs = (ushort) value;
                                }
                                else
                                {
                                    error = string.Format("Channel {0}: Read number of runs is {0}. This is not allowed to be negative\n", ChannelData.ChannelIndex, value);
                                }
                                // ADC frequency = FREQUENCY (MHz) × 1e6 / runs. For example, 4000
                                // MHz with 2 runs gives 2,000,000,000 Hz.
                                channelData.AdcFrequency = (long) ((valueDouble * 1e6) / channelData.Runs ); 

                                break;

                            case 5:
                                if (String.IsNullOrEmpty(error))
                                {
                                    if (!info.TryGetKey("MAX STACKS", out str) || !UInt32.TryParse(str, out valueUint))
                                    {
                                        error = string.Format("Channel {0}: Could not read or max stacks!\n", ChannelData.ChannelIndex);
                                        break;
                                    }
                                }
                                channelData.MaxStacks = valueUint;
                                
                                break;

                            case 6:
                                // The bit mode read in step 1 is stored here, once the steps
                                // before have gone through.
                                channelData.BitMode = bitMode;
                                if (!info.TryGetKey("LAST TRACE", out str) || !int.TryParse(str, out value))
                                {
                                    error = string.Format("Channel {0}: Could not read or interpret last trace received!\n", ChannelData.ChannelIndex);
                                }
                                else
                                {
                                    channelData.TracesReceived = value;
                                }
                                break;

                            case 7:
                                if (!info.TryGetKey("DISTANCE INTERVAL", out str) || !Utility.TryConvertToDoubleFromInvariantCulture(str, out channelData.DistanceIntervalFromHeaderFile))
                                {
                                    error = string.Format("Could not read or interpret distance interval value! Value read:{0}\n", str == null ? "Nothing" : str);
                                }
                                break;

                            case 8: // Used to detect if metric or imperial system was used
                                if (!info.TryGetKey("USER DISTANCE INTERVAL", out str))
                                {
                                    // A missing key is only a warning; a value that cannot be
                                    // parsed is an error.
                                    warning = "User distance interval is missing from the header file. This is used to determine if metric or imperial system was used in the project!.\nPlease review unit system setting.Use <not done yet ändras> to recreate project information!";
                                }
                                else if (!Utility.TryConvertToDoubleFromInvariantCulture(str, out channelData.DistanceIntervalInLocalSystemFromHeaderFile))
                                {
                                    error = string.Format("Could not read or interpret distance interval for local unit system value! Value read:{0}\n", str == null ? "Nothing" : str);
                                }
                                break;

                            case 9:
                                if (String.IsNullOrEmpty(error))
                                {
                                    if (!info.TryGetKey("ZERO LEVEL", out str) || !UInt32.TryParse(str, out valueUint))
                                    {
                                        error = string.Format("Channel {0}: Could not read or interpret zero level!\n", ChannelData.ChannelIndex);
                                        break;
                                    }
                                }
                                channelData.ZeroLevel = valueUint;
                                break;

                            default:
                                index = -1;
                                break;
                        }
                        if (!String.IsNullOrEmpty(error) || index == -1)
                        {
                            index = -1;
                        }
                        else
                            index++;

                        // Warnings are collected one per line and do not stop the loop.
                        if (!String.IsNullOrEmpty(warning))
                        {
                            warningMessage = warningMessage + warning + "\n";
                            warning = null;
                        }
                    } while (index >= 0);

                }


                if (!String.IsNullOrEmpty(error))
                {
                    return SuccessEnum.Error;
                }
                if (String.IsNullOrEmpty(warningMessage))
                { 
                    return SuccessEnum.Success;
                }
                // Exception with a message in error means only warnings came up; Error means a key
                // failed.
                error = warningMessage;
                return SuccessEnum.Exception;
            }

            public bool HasAllTracesBeenWritten(uint maxTrace)
            {
                // Compares only the written count; traces still in the cache do not count.
                return tracesWritten == maxTrace;
            }

            /// <summary>
            /// Reads traces startIndex..endIndex (0-based, inclusive) into separate TraceData
            /// objects. A trace split across two buffer reads is joined through bufferOffset.
            /// </summary>
            public List<TraceData> ReadTraceData(byte bitMode, int startIndex, int endIndex, int samples, out string error)
            {
                error = null;
                List<TraceData> ret = new List<TraceData>();
                string test = FileNameWithoutExtension + "." + Constants.DataFileExtension;
                try
                {
                    // Reuses DataFileHandle for reading, so it must not be called while the swath
                    // is being written.
                    DataFileHandle = new FileStream(test, FileMode.Open, FileAccess.Read);
                    if (startIndex > 0)
                    {
                        // Byte offset of the first trace; for example, index 10 with 512 samples
                        // at 16 bit gives 10 × 1024 = 10,240.
                        DataFileHandle.Seek(startIndex * ((samples * bitMode) / 8), SeekOrigin.Begin);
                    }

                    byte[] buffer = new byte[Constants.MaximumBytesToReadAtOnceFromPersitentStorage];
                    byte moreToRead = 0; // 0 == Terminated, 1 == OK, 2 == OK but wrong end pos given

                    int bytesRead;
                    int samplesBytesCount = (samples * bitMode) / 8;
                    int bufferOffset = 0;
                    TraceData trace = null;
                    do
                    {
                        moreToRead = 0;

                        bytesRead = DataFileHandle.Read(buffer, 0, Constants.MaximumBytesToReadAtOnceFromPersitentStorage);
                        if (bytesRead > 0)
                        {
                            int bufferIndex = 0;
                            while (bytesRead > 0)
                            {


                                // bufferOffset 0 means no trace is half filled, so a new trace
                                // starts here.
                                if (bufferOffset == 0)
                                {
                                    // Past the last wanted trace; 2 ends the outer loop.
                                    if (startIndex > endIndex)
                                    {
                                        moreToRead = 2;
                                        break;
                                    }
                                    trace = new TraceData(bitMode, samples);
                                    ret.Add(trace);
                                    startIndex++;
                                }

                                if (samplesBytesCount > bytesRead)
                                {
                                    trace.CopyDataToTraceArray(buffer, bufferIndex, 0, bytesRead);
                                    bufferOffset = bytesRead;
                                }
                                else if (bufferOffset != 0)
                                {
                                    trace.CopyDataToTraceArray(buffer, bufferIndex, bufferOffset, samplesBytesCount - bufferOffset);
                                    bufferIndex = bufferIndex - bufferOffset;
                                    bytesRead = bytesRead + bufferOffset;
                                    bufferOffset = 0;
                                }
                                else
                                {
                                    trace.CopyDataToTraceArray(buffer, bufferIndex, 0, samplesBytesCount);
                                }

                                bufferIndex += samplesBytesCount;
                                bytesRead = bytesRead - samplesBytesCount;
                            }
                            // A read that has not reached endIndex asks for another read; a read
                            // of 0 bytes leaves moreToRead at 0 and ends the loop.
                            if (moreToRead != 2)
                                moreToRead = 1;
                        }
                    } while (moreToRead == 1);

                }
                catch (Exception e)
                {
                    error = string.Format("Read trace error for channel {0}:{1}", ChannelData.ChannelIndex + 1, e.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }
                finally
                {
                    if (DataFileHandle != null && DataFileHandle.CanRead)
                        DataFileHandle.Close();
                }

                if (!String.IsNullOrEmpty(error))
                    return null;
                return ret;
            }

            /// <summary>
            /// Reads traces startIndex..endIndex (0-based, inclusive) as one byte block. For
            /// example, indexes 0..9 with 512 samples at 16 bit give 10 × 1024 = 10,240 bytes.
            /// </summary>
            public byte[] ReadTraceDataAsRawData(byte bitMode, int startIndex, int endIndex, int samples, out string error)
            {
                error = null;
                byte[] ret = null;
                string test = FileNameWithoutExtension + "." + Constants.DataFileExtension;
                try
                {
                    DataFileHandle = new FileStream(test, FileMode.Open, FileAccess.Read);
                    if (startIndex > 0)
                    {
                        DataFileHandle.Seek(startIndex * ((samples * bitMode) / 8), SeekOrigin.Begin);
                    }

                    BufferedStream buffer = new BufferedStream(DataFileHandle);

                    ret = new byte[(((samples * bitMode) / 8) * ((endIndex - startIndex) + 1))];

                    // Near the end of the file Read may return fewer bytes, and the rest of ret
                    // stays zero.
                    DataFileHandle.Read(ret, 0, ret.Length);
                    
                }
                catch (Exception e)
                {
                    error = string.Format("Read trace error for channel {0}:{1}", ChannelData.ChannelIndex + 1, e.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }
                finally
                {
                    if (DataFileHandle != null && DataFileHandle.CanRead)
                        DataFileHandle.Close();
                }

                if (!String.IsNullOrEmpty(error))
                    return null;
                return ret;
            }

            /// <summary>
            /// Holds traces and writes them in blocks of 200. Once a stop is pending, everything
            /// cached is written as soon as written plus cached reaches the stop count, and
            /// LastTrace is returned.
            /// </summary>
            public WriteTraceResultEnum WriteTrace(TraceData trace)
            {
                WriteTraceResultEnum ret = WriteTraceResultEnum.Success;
                next++;

                cachedTracesUntilWritten.Add(trace);

                // Only write cached traces when < max or if the last trace shall be written or flush has been called (Close, GoToIdle etc)
                if (cachedTracesUntilWritten.Count >= 200 || 
                    (ChannelData.StopPendingUntilLastTrace > 0 && tracesWritten + cachedTracesUntilWritten.Count == ChannelData.StopPendingUntilLastTrace ) )
                {
                    // Without a pending stop exactly 200 are written. With one, the whole cache is
                    // written.
                    int count = ChannelData.StopPendingUntilLastTrace > 0 ? cachedTracesUntilWritten.Count : 200;
                    // GetRange copies the first count traces into a new list for writing.
                    if (WriteTraces(cachedTracesUntilWritten.GetRange(0, count)))
                    {
                        if (ChannelData.StopPendingUntilLastTrace > 0 && tracesWritten == ChannelData.StopPendingUntilLastTrace)
                        {
                            ret = WriteTraceResultEnum.LastTrace;
                        }
                    }
                    else
                    { 
                        if (ChannelData.StopPendingUntilLastTrace > 0 && tracesWritten == ChannelData.StopPendingUntilLastTrace)
                        {
                            ret = WriteTraceResultEnum.FailedAndLastTrace;
                        }
                        else
                        {
                            ret = WriteTraceResultEnum.Failed;
                        }
                    }
                    
                    // The traces written are removed even if the write failed, so the cache never
                    // grows past one block.
                    cachedTracesUntilWritten.RemoveRange(0, count);
                }

                return ret;
            }

            /// <summary>
            /// Writes traces one after another and flushes so the data is on disk. The buffer grows
            /// when needed, and only its filled part is written.
            /// </summary>
            private bool WriteTraces(List<TraceData> traces)
            {
                if (DataFileHandle == null || !DataFileHandle.CanWrite)
                {
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Data file for channel index {0} is not open for writing!", ChannelData.ChannelIndex));
                    return false;
                }
                try
                {

                    // The first trace's length is used for every trace in the list.
                    int length = traces[0].TraceLengthInBytes;
                    if (SampleDataBuffer == null || SampleDataBuffer.Length < length * traces.Count)
                    {
                        SampleDataBuffer = new byte[length * traces.Count];
                    }
                    int index = 0;
                    foreach (TraceData trace in traces)
                    {
                        trace.CopyDataFromTraceArray(0, SampleDataBuffer, index, length);
                        index += length;
                    }
                    // One Write for the whole batch, then the counter is advanced and the data
                    // flushed to disk.
                    DataFileHandle.Write(SampleDataBuffer, 0, index);
                    tracesWritten = tracesWritten + traces.Count;
                    DataFileHandle.Flush();

                }
                catch (IOException e)
                {
                    // Only I/O errors are caught; other exceptions from copying go to the caller.
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Could not write trace to file for channel index {0}. Error:{1}", ChannelData.ChannelIndex, e.Message), e);
                    return false;
                }
                return true;
            }

            public bool WriteChannelInfo(object data, out string error)
            {
                error = null;
                IniParser.Model.IniData info = (IniParser.Model.IniData)data;
                try
                {
                    // The header file shares the data file's base name, for example "Site_003_A01"
                    // plus the header extension.
                    string test = FileNameWithoutExtension + "." + Constants.HeaderFileExtension;
                    new IniParser.FileIniDataParser().WriteFile(test, info, null);
                }
                catch (System.IO.IOException e)
                {
                    error = string.Format("Could not write header file for channel {0}: {1}\n", ChannelData.ChannelIndex + 1, e.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }
                catch (Exception e)
                {
                    error = string.Format("Could not write header file for channel {0}: {1}\n", ChannelData.ChannelIndex + 1, e.Message);
                    Logger.WriteLog(LogLevelEnum.Error, error, e);
                }

                return String.IsNullOrEmpty(error);
            }



            private void RemoveFiles()
            {
                try
                {
                    if (DataFileHandle != null && DataFileHandle.CanWrite)
                    {
                        DataFileHandle.Close();
                    }

                    string test = FileNameWithoutExtension + "." + Constants.DataFileExtension;
                    if (File.Exists(test))
                        File.Delete(test);
                    test = FileNameWithoutExtension + "." + Constants.HeaderFileExtension;
                    if (File.Exists(test))
                        File.Delete(test);
                }
                catch (Exception e)
                {
                    // Errors are only logged.
                    Logger.WriteLog(LogLevelEnum.Error, string.Format("Could not close and remove files for channel index {0}. Error:{1}", ChannelData.ChannelIndex, e.Message), e);
                }
            }
        }
    }
}
