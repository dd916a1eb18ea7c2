/*
 * Keeps one channel's recorded data on disk: a binary data file of fixed-size traces and an INI
 * header file, both named from the base name given to the constructor plus extensions from
 * Constants. WriteTraces caches incoming traces and hands whole blocks to WriteTracesToFile, which
 * writes through the handle that CreateDataStorage opened and advances _tracesWritten. A null list
 * passed to WriteTraces forces a flush. AssignChannelInfo parses header keys from an IniData into
 * an IChannelData, and WriteChannelInfo writes an IniData back out as the header file. The two
 * read methods reopen the data file by name, seek to the first wanted trace and return either
 * TraceData objects or one raw byte array; both store their read stream in the shared
 * DataFileHandle and close it before returning.
 */
using QuadaLor.Core;
using Prism.Mvvm;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using IniParser;
using IniParser.Model;

namespace RaptorData
{
    /// <summary>
    /// Holds the per-channel file state: the shared file handle, the cache of unwritten traces, the
    /// reusable write buffer and the count of traces already in the file.
    /// </summary>
    class ChannelDataManager
    {
        #region public members
        /// <summary>
        /// Only stores its arguments; no file is touched until CreateDataStorage or a read method
        /// is called.
        /// </summary>
        public ChannelDataManager(IChannelData channelData, ILogger logger, string fileNameWithoutExtension)
        {
            ChannelData = channelData;
            _logger = logger;
            _fileNameWithoutExtension = fileNameWithoutExtension;
        }

        /// <summary>
        /// Set to a write stream by CreateDataStorage and replaced by a read stream in
        /// ReadTraceData and ReadTraceDataAsRawData. WriteTracesToFile refuses to write unless this
        /// handle is present and writable.
        /// </summary>
        public FileStream DataFileHandle;

     
        public IChannelData ChannelData { get; set; }

        /// <summary>
        /// Counts traces that have reached the data file; it is raised only inside
        /// WriteTracesToFile, after a Write call returns.
        /// </summary>
        public int TracesWritten
        {
            get { return _tracesWritten; }
        }

        /// <summary>
        /// Resets only the written-trace counter; the cached traces and any open file are left as
        /// they are.
        /// </summary>
        public
        void ClearData()
        {
            _tracesWritten = 0;
        }

        /// <summary>
        /// The CanWrite check means only an open write handle is closed here, because the read
        /// methods close their own streams in finally. With remove set, RemoveFiles then deletes
        /// both the data and the header file.
        /// </summary>
        public
        void Close(bool remove)
        {
            if (DataFileHandle != null && DataFileHandle.CanWrite)
                DataFileHandle.Close();

            if (remove)
                RemoveFiles();
        }

        /// <summary>
        /// Returns true only when error is still null at the end. An existing data file is reported
        /// and left alone instead of being opened, because FileMode.Create would truncate it. For a
        /// new file the write handle is kept in DataFileHandle for later calls to WriteTraces.
        /// </summary>
        public
        bool CreateDataStorage(string folder, out string error)
        {
            error = null;
            try
            {
                var dataFile = Path.Combine(folder, _fileNameWithoutExtension + "." + Constants.DataFileExtension);
                if (File.Exists(dataFile))
                {
                    // The channel number in this message is ChannelIndex plus one, so index 0 is
                    // shown as channel 1.
                    error = $"Channel {ChannelData.ChannelIndex + 1}: The data file already exist for swath. File name {dataFile}. Could not continue!\n";
                     _logger.WriteLog(LogLevelEnum.Error, error);
                }
                else
                    DataFileHandle = new FileStream(dataFile, FileMode.Create, FileAccess.Write);
            }
            catch (Exception ex)
            {
                error = $"Could not open data file for writing, for channel {ChannelData.ChannelIndex + 1}\nError message:{ex.Message}\n";
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Reads the header keys in a fixed order through a step counter that runs from 0 to 9, and
        /// the first step that sets error ends the loop. Bit length and sampling frequency stay in
        /// locals until a later step applies them. The method returns Ok when no error occurred,
        /// Warning when only strError collected text, and Error otherwise.
        /// </summary>
        public
        SuccessEnum AssignChannelInfo(IChannelData channelData, object data, out string error)
        {
            ChannelData = channelData;
            error = null;

            // This is a direct cast, so a data object that is not an IniData throws
            // InvalidCastException, and nothing in this method catches it.
            var info = (IniData)data;

            string strError = null;
            int iTemp = 0;
            ushort uiTemp = 0;
            string sTemp = null;

            string strKey;
            // If the header version is missing or is not an integer, none of the other keys is
            // read and the method returns Error.
            if (!info.TryGetKey("HEADER VERSION", out strKey) || !int.TryParse(strKey, out var headerVersion))
            {
                error = "Could not read or interpret header version!\n";
            }
            else
            {
                int indexOfIteration = 0;
                byte bitLength = 16;
                double samplingFrequency = 0.0;
                do
                {
                    switch (indexOfIteration)
                    {
                        case 0:
                            {
                                var channelName = "";
                                if (!info.TryGetKey("CHANNEL CONFIGURATION", out channelName))
                                    error = $"Could not read or interpret channel name!\n";
                                else
                                    channelData.ChannelName = channelName;
                            }
                            break;
                        case 1:
                        {
                                // The key that holds the bit length depends on the header version:
                                // "DATA VERSION" for version 10 and below, "BIT LENGTH" for
                                // version 11, and any later version is rejected. For example,
                                // version 11 with BIT LENGTH = 32 gives a bitLength of 32.
                                if (headerVersion <= 10)
                                    strKey = "DATA VERSION";
                                else if (headerVersion == 11)
                                    strKey = "BIT LENGTH";
                                else
                                {
                                    error = string.Format(
                                        "Version of header file is not supported! Read header version as:{0}! Supported versions are 10 or 11!",
                                        headerVersion);
                                }

                                // The break also happens when the version error is already set, so
                                // that message is not replaced by the generic bit-mode message
                                // below it.
                                if ((string.IsNullOrEmpty(error) && info.TryGetKey(strKey, out strKey) &&
                                     byte.TryParse(strKey, out bitLength)) ||
                                    !string.IsNullOrEmpty(error))
                                    break;

                                error = $"Could not read or interpret bit mode!\n";
                            }
                            break;
                        case 2:
                            if (string.IsNullOrEmpty(error) && info.TryGetKey("SAMPLES", out strKey) &&
                                int.TryParse(strKey, out iTemp))
                            {
                                channelData.Samples = iTemp;
                                break;
                            }

                            error =
                                $"Channel {ChannelData.ChannelIndex}: Could not read or interpret samples!\n";
                            break;
                        case 3:
                        {
                            // Because && binds tighter than ||, the step ends cleanly either when
                            // an earlier error exists or when FREQUENCY parses as a double under
                            // invariant culture.
                            if (!string.IsNullOrEmpty(error) ||
                                info.TryGetKey("FREQUENCY", out strKey) &&
                                CoreService.TryConvertToDoubleFromInvariantCulture(strKey, out samplingFrequency))
                                break;

                            error =
                                $"Channel {ChannelData.ChannelIndex}: Could not read or interpret sampling frequency!\n";
                            break;
                        }
                        case 4:
                            if (string.IsNullOrEmpty(error))
                            {
                                if (!info.TryGetKey("RUNS", out strKey) || !int.TryParse(strKey, out iTemp))
                                {
                                    error =
                                        $"Channel {ChannelData.ChannelIndex}: Could not read or interpret number of runs! Value read:{strKey ?? "Nothing"}\n";
                                    break;
                                }
                            }

                            // Runs must be above zero before it is stored. AdcFrequency is the
                            // sampling frequency times one million, divided by Runs and truncated
                            // to long. For example, FREQUENCY 2.5 with RUNS 4 gives 2.5 × 1000000
                            // / 4 = 625000.
                            if (iTemp > 0)
                                channelData.Runs = (ushort)iTemp;
                            else
                                error =
                                    $"Channel {ChannelData.ChannelIndex}: Read number of runs is {iTemp}. This is not allowed to be negative\n";
                            
                            // this is how the UI will receive it!
                            channelData.AdcFrequency = (long)(samplingFrequency * 1000000 / channelData.Runs);

                            break;
                        case 5:
                            break;
                        // The bit length from step 1 is applied only here, after the sample,
                        // frequency and runs steps have all passed.
                        case 6: // LAST TRACE
                            channelData.BitMode = bitLength;

                            if (!info.TryGetKey("LAST TRACE", out strKey) || !int.TryParse(strKey, out iTemp))
                            {
                                error =
                                    $"Channel {ChannelData.ChannelIndex}: Could not read or interpret last trace received!\n";
                                break;
                            }

                            channelData.LastTracesNumber = iTemp;
                            break;
                        case 7:
                        {
                            // The distance interval is parsed under invariant culture, so a
                            // decimal point is expected and not a culture-specific separator.
                            if (!info.TryGetKey("DISTANCE INTERVAL", out strKey) ||
                                !CoreService.TryConvertToDoubleFromInvariantCulture(strKey, out var dTemp))
                            {
                                error =
                                    $"Could not read or interpret distance interval value! Value read:{strKey ?? "Nothing"}\n";
                                break;
                            }
                            
                            channelData.RealDistanceIntervalFromHeaderFile = dTemp;
                            break;
                        }
                        case 8:
                            if (info.TryGetKey("USER DISTANCE INTERVAL", out strKey))
                            { }
                            break;
                        case 9:
                            if (string.IsNullOrEmpty(error))
                            {
                                // ZERO LEVEL must parse as a ushort, so only values from 0 to
                                // 65535 are accepted.
                                if (!info.TryGetKey("ZERO LEVEL", out strKey) || !ushort.TryParse(strKey, out uiTemp))
                                { 
                                    error = $"Channel {ChannelData.ChannelIndex}: Could not read or interpret zero level!\n";
                                    break;
                                }
                            }

                            channelData.ZeroLevel = uiTemp;
                            break;

                        default:
                            // This is reached after step 9. Setting the counter to -1 makes the
                            // check below keep it at -1, which ends the do-while loop.
                            indexOfIteration = -1;
                            break;
                    } // End switch

                    // The step counter advances only while error is still empty, so any failure
                    // stops the reading at the step where it happened.
                    if (string.IsNullOrEmpty(error) && indexOfIteration >= 0)
                        indexOfIteration++;
                    else
                        indexOfIteration = -1;

                    if (!string.IsNullOrEmpty(sTemp))
                    {
                        strError += sTemp + "\n";
                        sTemp = null;
                    }

                } while (indexOfIteration >= 0);
            }

            // ===================== END and return ======================
            if (string.IsNullOrEmpty(error))
            {
                // With no hard error, collected warning text turns the result into Warning and is
                // passed back through error.
                if (string.IsNullOrEmpty(strError))
                    return SuccessEnum.Ok;

                error = strError;
                return SuccessEnum.Warning;
            }

            return SuccessEnum.Error;
        } // End Function

        /// <summary>
        /// This is an exact match, so it is false both before maxTrace is reached and after it has
        /// been passed. The int counter is widened to long before it is compared with the uint.
        /// </summary>
        public bool HasAllTracesBeenWritten(uint maxTrace) => _tracesWritten == maxTrace;

        /// <summary>
        /// Opens the data file, seeks to the first trace and reads it in chunks of at most
        /// Constants.MaximumBytesToReadAtOnceFromPersitentStorage bytes. Each chunk is split into
        /// TraceData objects numbered from startIndex + 1. For example, 512 samples at 16 bits make
        /// traceSize 1024 bytes, and a startIndex of 3 seeks to byte 3072. Any error makes the
        /// method return null.
        /// </summary>
        public
        List<TraceData> ReadTraceData(byte bitMode, int startIndex, int endIndex, int samples, out string error)
        {
            error = null;
            var ret = new List<TraceData>();
            var fileName = _fileNameWithoutExtension + "." + Constants.DataFileExtension;
            try
            {
                DataFileHandle = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (startIndex > 0)
                    DataFileHandle.Seek(startIndex * (samples * bitMode / 8), SeekOrigin.Begin);

                var buffer = new byte[Constants.MaximumBytesToReadAtOnceFromPersitentStorage];
                // b works as the loop state: 0 means the last read returned no bytes, 1 means keep
                // reading, and 2 means the next trace would be past endIndex.
                byte b = 0;
                int bufferSize;
                var traceSize = samples * bitMode / 8;
                var remainder = 0;

                TraceData td = null;
                do
                {
                    b = 0;
                    bufferSize = DataFileHandle.Read(buffer, 0,
                        Constants.MaximumBytesToReadAtOnceFromPersitentStorage);
                    if (bufferSize > 0)
                    {
                        var indBufferRead = 0;
                        while (bufferSize > 0)
                        {
                            // When remainder is 0, the next bytes in the chunk begin a new trace,
                            // so a new TraceData is created unless the requested range is already
                            // complete.
                            if (remainder == 0)
                            {
                                if (startIndex > endIndex)
                                {
                                    b = 2;
                                    break;
                                }

                                td = new TraceData(bitMode, samples)
                                {
                                    TraceNumber = (uint) (startIndex + 1)
                                };
                                ret.Add(td);
                                startIndex++;
                            }

                            // If the chunk holds fewer bytes than this trace still needs, the
                            // bytes present are copied and remainder carries the running offset
                            // into the next chunk. The shared step below then brings bufferSize to
                            // zero or less, which ends the inner loop so the next chunk is read.
                            if (traceSize - remainder > bufferSize)
                            {
                                td.CopyDataToTraceArray(buffer, indBufferRead, remainder, bufferSize);
                                remainder += bufferSize;
                            }
                            else
                            {
                                // This completes a trace that was started in the previous chunk.
                                // Shifting the index and size by remainder makes the shared step
                                // below advance by exactly traceSize - remainder. For example,
                                // with traceSize 1024, remainder 300 and a fresh 4096-byte chunk,
                                // 724 bytes are copied and the index ends at 724 with 3372 bytes
                                // left.
                                if (remainder != 0)
                                {
                                    td.CopyDataToTraceArray(buffer, indBufferRead, remainder, traceSize - remainder);
                                    indBufferRead -= remainder;
                                    bufferSize += remainder;
                                    remainder = 0;
                                }
                                else
                                    td.CopyDataToTraceArray(buffer, indBufferRead, 0, traceSize);
                            }

                            indBufferRead += traceSize;
                            bufferSize -= traceSize;
                        }

                        // A chunk that had data keeps the loop going unless the range end was hit.
                        // A zero-byte read leaves b at 0, which ends the loop at end of file.
                        if (b != 2)
                            b = 1;
                    }
                } while (b == 1);

                if (ret.Count < endIndex - startIndex + 1)
                    error += $"Data file {fileName} does not contain enough traces!";
            }
            catch (Exception ex)
            {
                error = $"Read trace error for channel {ChannelData.ChannelIndex + 1}:{ex.Message}";
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                // The read stream is closed on every exit path, including after an exception.
                if (DataFileHandle != null && DataFileHandle.CanRead)
                    DataFileHandle.Close();
            }

            if (!string.IsNullOrEmpty(error))
                return null;
            return ret;
        }

        /// <summary>
        /// Returns the requested traces as one byte array in file order, each trace being samples ×
        /// bitMode / 8 bytes. For example, 256 samples at 16 bits for the range 0 to 9 give 512 ×
        /// 10 = 5120 bytes. The method returns null if the file is short or the read throws.
        /// </summary>
        public
        byte[] ReadTraceDataAsRawData(byte bitMode, int startIndex, int endIndex, int samples, out string error)
        {
            error = null;
            byte[] ret = null;
            var fileName = _fileNameWithoutExtension + "." + Constants.DataFileExtension;
            try
            {
                DataFileHandle = new FileStream(fileName, FileMode.Open, FileAccess.Read);
                if (startIndex > 0)
                    DataFileHandle.Seek(startIndex * (samples * bitMode / 8), SeekOrigin.Begin);

                var fileStream = new BufferedStream(DataFileHandle);

                // The buffer holds endIndex - startIndex + 1 whole traces. Reads repeat until the
                // buffer is full or the file ends, and a short file is reported as an error.
                ret = new byte[samples * bitMode / 8 * (endIndex - startIndex + 1)];

                var totalRead = 0;
                int readNow;
                while (totalRead < ret.Length &&
                       (readNow = DataFileHandle.Read(ret, totalRead, ret.Length - totalRead)) > 0)
                    totalRead += readNow;
                if (totalRead < ret.Length)
                    error = $"Data file {fileName} does not contain enough traces!";
            }
            catch (Exception ex)
            {
                error = $"Read trace error for channel {ChannelData.ChannelIndex + 1}:{ex.Message}";
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                if (DataFileHandle != null && DataFileHandle.CanRead)
                    DataFileHandle.Close();
            }

            if (!string.IsNullOrEmpty(error))
                return null;
            return ret;
        }

        /// <summary>
        /// This function:
        ///     1) Add traces to internal buffer
        ///     2) If enough traces has been added then write to persistant storage
        /// Note that mod 200 is used for compatibility with the instrument maker's software, which may
        /// have problems if this number (200) is changed.
        /// </summary>
        /// <param name="traces"></param>
        /// <returns>The result of writing to persistant storage</returns>
        public
        WriteTraceResultEnum WriteTraces(List<TraceData> traces)
        {
            var ret = WriteTraceResultEnum.Success;
            if (traces != null)
                _cachedTracesUntilWritten.AddRange(traces);

            // A write is triggered when the cache reaches the threshold, when the caller passes
            // null as a flush request, or when a pending stop is set and the written plus cached
            // traces exactly reach that last trace number.
            if (_cachedTracesUntilWritten.Count >= Constants.MaximumTraceCachedBeforeWrite ||
                traces == null ||
                ChannelData.StopPendingUntilLastTrace > 0 &&
                _tracesWritten + _cachedTracesUntilWritten.Count == ChannelData.StopPendingUntilLastTrace)
            {
                int totalTracesToBeWritten = _cachedTracesUntilWritten.Count;

                // Written in multiples of 200 to stay compatible with the instrument maker's software
                int tracesToBeWritten =
                    ChannelData.StopPendingUntilLastTrace > 0
                        ? _cachedTracesUntilWritten.Count
                        : _cachedTracesUntilWritten.Count / Constants.MaximumTraceCachedBeforeWrite * Constants.MaximumTraceCachedBeforeWrite;

                // A flush request writes every cached trace, overriding the rounding above. For
                // example, if the threshold is 200 and 450 traces are cached, a normal call writes
                // 400 and keeps 50, while a null call writes all 450.
                if (traces == null)
                {
                    tracesToBeWritten = totalTracesToBeWritten;
                }

                if (tracesToBeWritten > 0)
                {
                    // GetRange passes the oldest traces in arrival order. WriteTracesToFile raises
                    // _tracesWritten on success, so the last-trace check just after it sees the
                    // updated count.
                    if (WriteTracesToFile(_cachedTracesUntilWritten.GetRange(0, tracesToBeWritten)))
                    {
                        if (ChannelData.StopPendingUntilLastTrace > 0 &&
                            _tracesWritten == ChannelData.StopPendingUntilLastTrace)
                            ret = WriteTraceResultEnum.LastTrace;
                    }
                    else if (ChannelData.StopPendingUntilLastTrace > 0 &&
                             _tracesWritten == ChannelData.StopPendingUntilLastTrace)
                        ret = WriteTraceResultEnum.FailedAndLastTrace;
                    else
                        ret = WriteTraceResultEnum.Failed;
                }

                var remainingTracesInBuffer = _cachedTracesUntilWritten.Count;
                // A failed write keeps its traces for the flush that follows it (null list, which
                // ChannelData sends before it closes the file); that flush removes them whatever
                // its result, so the cache stays bounded once the file is closed.
                if (traces == null || (ret != WriteTraceResultEnum.Failed && ret != WriteTraceResultEnum.FailedAndLastTrace))
                    _cachedTracesUntilWritten.RemoveRange(0, tracesToBeWritten);
            }

            return ret;
        }

        /// <summary>
        /// Serialises the given IniData to the header file next to the data file's base name. Both
        /// catch blocks record FileWriteError with the file name and exception message and log it,
        /// so the caller learns of a failure only from the returned status.
        /// </summary>
        public
        ResultStatus WriteChannelInfo(IniData data)
        {
            OperationResult retVal = new OperationResult(ErrorCodes.None);

            IniData parsedData = data;
            string headerFile = _fileNameWithoutExtension + "." + Constants.HeaderFileExtension;
            try
            {
                FileIniDataParser parser = new FileIniDataParser();
                parser.WriteFile(headerFile, parsedData);
            }
            catch (IOException ioEx)
            {
                retVal.SetError(ErrorCodes.FileWriteError, additionalData: new object[] { headerFile, ioEx.Message });
                var error = $"Could not write header file for channel {ChannelData.ChannelIndex + 1}: {ioEx.Message}\n";
                _logger.WriteLog(LogLevelEnum.Error, error, ioEx);
            }
            catch (Exception ex)
            {
                retVal.SetError(ErrorCodes.FileWriteError,additionalData: new object[] {headerFile, ex.Message });
                var error = $"Could not write header file for channel {ChannelData.ChannelIndex + 1}: {ex.Message}\n";
                _logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            return retVal;
        }
        #endregion

        #region private section
        /// <summary>
        /// Traces that have arrived but are not yet in the file, oldest first; only WriteTraces
        /// adds to or removes from this list.
        /// </summary>
        readonly List<TraceData> _cachedTracesUntilWritten = new List<TraceData>();
        private readonly ILogger _logger;
        private readonly string _fileNameWithoutExtension;
        /// <summary>
        /// A write buffer reused across calls. It is reallocated only when a batch needs more bytes
        /// than it holds, and it never shrinks.
        /// </summary>
        private byte[] _sampleDataBuffer = null;
        private int _tracesWritten;
        private decimal lastCheckSum;

        /// <summary>
        /// Closes an open write handle before deleting, since an open stream would block the
        /// delete. Failures are logged and not rethrown, so Close(true) returns normally even when
        /// a file remains.
        /// </summary>
        private void RemoveFiles()
        {
            try
            {
                if (DataFileHandle != null && DataFileHandle.CanWrite)
                    DataFileHandle.Close();

                var fileName = _fileNameWithoutExtension + "." + Constants.DataFileExtension;
                if (File.Exists(fileName))
                    File.Delete(fileName);

                fileName = _fileNameWithoutExtension + "." + Constants.HeaderFileExtension;
                if (File.Exists(fileName))
                    File.Delete(fileName);
            }
            catch (Exception ex)
            {
                _logger.WriteLog(LogLevelEnum.Error,
                    $"Could not close and remove files for channel index {ChannelData.ChannelIndex}. Error:{ex.Message}",
                    ex);
            }
        }

        /// <summary>
        /// Packs every trace into one contiguous buffer and writes it with a single Write followed
        /// by Flush. It returns false when the handle is not writable or on an IOException. The
        /// length of the first trace is used for all of them, and WriteTraces calls this only with
        /// a non-empty list.
        /// </summary>
        private
        bool WriteTracesToFile(List<TraceData> traces)
        {
            if (DataFileHandle == null || !DataFileHandle.CanWrite)
            {
                    // Unknown state - this should not have happened!
                    _logger.WriteLog(LogLevelEnum.Error,
                        $"Data file for channel index {ChannelData.ChannelIndex} is not open for writing!");
                    return false;
            }

            try
            {
                var traceLength = traces[0].TraceLengthInBytes;
                var dataBufferLength = traceLength * traces.Count;

                if (_sampleDataBuffer == null)
                    _sampleDataBuffer = new byte[dataBufferLength];

                if (_sampleDataBuffer.Length < dataBufferLength)
                    _sampleDataBuffer = new byte[dataBufferLength];

                var indOfDataBuffer = 0;
                foreach (TraceData trace in traces.Cast<TraceData>())
                {
                    trace.CopyDataFromTraceArray(0, _sampleDataBuffer, indOfDataBuffer, traceLength);
                    indOfDataBuffer += traceLength;
                }

                DataFileHandle.Write(_sampleDataBuffer, 0, dataBufferLength);
                // The counter moves only after Write has returned, so a write that throws leaves
                // TracesWritten unchanged.
                _tracesWritten += traces.Count;
                DataFileHandle.Flush();
            }
            catch (IOException ex)
            {
                _logger.WriteLog(LogLevelEnum.Error,
                    $"Could not write trace to file for channel index {ChannelData.ChannelIndex}. Error:{ex.Message}",
                    ex);
                return false;
            }

            return true;
        }

        #endregion
    }
}
