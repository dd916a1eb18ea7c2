/*
 * Writes the per-swath output files of the project data handler: a multichannel trace file with
 * the channels interleaved trace by trace, tab-separated coordinate lines, header key/value data
 * handed to each channel's data manager, and a short receiver info text file. Paths come from
 * ConstructFileName, which is given one of the two private enums to pick the kind of file and its
 * directory. Failures are reported either through an out error string with a bool result or
 * through an OperationResult. Most failures are also logged. Exceptions are caught and turned into
 * these results rather than rethrown.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using QuadaLor.Core;
using IniParser.Model;

namespace RaptorData
{
    public partial class ProjectFileDataHandler : IProjectDataManager
    {
        /// <summary>
        /// Reads the traces from StartTrace to EndTrace of every channel in batches, optionally
        /// cuts each trace down to combinedDataInfo.Samples samples, and appends them to one file
        /// in which each trace number holds all channels back to back. Returns true only when error
        /// is still null or empty at the end.
        /// </summary>
        private bool WriteCombinedTraceData(List<ChannelData> channels, int swath, CombinedTraceDataInformation combinedDataInfo,out string error)
        {
            error = null;
            try
            {
                FileStream fileStream = null;
                
                try
                {
                    // FileMode.Create truncates an existing combined file, so it is emptied even
                    // when the combine is later refused for too few channels.
                    string file = this.ConstructFileName(FileContentTypeEnum.CombinedDataFile16bit, swath, FilePathTypeEnum.CombinedDirectory, 0);
                    // write combined data
                    fileStream = new FileStream(file, FileMode.Create, FileAccess.Write);
                    // At least two channels are needed; with null or one channel only the error
                    // text is set, and the empty file is still closed.
                    if (channels != null && (channels.Count > 1))
                    {
                        int num = 0;
                        // The bit mode of the first channel is used for all channels, so every
                        // channel is assumed to store samples of the same width.
                        byte bitModeForCurrentSwath = channels[0].BitMode;
                        int bytesPerSample = bitModeForCurrentSwath / 8;
                        ushort samples = this._project.Samples;
                        // Bytes of one stored trace versus bytes of one output trace; e.g. 16-bit
                        // data with 512 project samples and 256 combined samples gives 1024 bytes
                        // read and 512 bytes written per trace.
                        int lengthOfOneTraceToRead = samples * bytesPerSample;
                        int num5 = (combinedDataInfo.Samples * bytesPerSample);
                        uint traceWriteCountAtOnce = 10;
                        // The batch size is chosen so that one batch of all channels stays under
                        // the read limit: the limit is divided by the channel count, then by the
                        // stored trace length. The initial 10 is always replaced here.
                        traceWriteCountAtOnce = (uint)(Constants.MaximumBytesToReadAtOnceFromPersitentStorage / channels.Count / lengthOfOneTraceToRead);

                        // A very long trace or many channels can make the division reach zero; at
                        // least one trace per batch keeps the loop advancing.
                        if (traceWriteCountAtOnce == 0)
                            traceWriteCountAtOnce = 1;

                        // Per-channel buffers keyed by channel position, filled anew in every
                        // batch.
                        Dictionary<int, byte[]> rawData = new Dictionary<int, byte[]>();
                        Dictionary<int, byte[]> resizedData = new Dictionary<int, byte[]>();

                        for (int i = 0; i < channels.Count; i++)
                        {
                            rawData.Add(i, null);
                            resizedData.Add(i, null);
                        }

                        // Sized for a full batch; the last batch can only be smaller, so the
                        // buffer is reused without resizing.
                        byte[] destination = new byte[(long)traceWriteCountAtOnce * num5 * channels.Count];

                        int count = 0;
                        // Trace numbers here are one-based and EndTrace is inclusive. With
                        // StartTrace 1, EndTrace 25 and a batch size of 10 the batches are 1–10,
                        // 11–20 and 21–25.
                        for (uint i = combinedDataInfo.StartTrace; i <= combinedDataInfo.EndTrace; i += traceWriteCountAtOnce)
                        {
                            // Shrinks only the final batch (for i=21: 25-21+1 = 5); the loop then
                            // ends because i passes EndTrace.
                            if (i + traceWriteCountAtOnce > combinedDataInfo.EndTrace)
                                traceWriteCountAtOnce = combinedDataInfo.EndTrace - i + 1;

                            for (int channel = 0; channel < channels.Count; channel++)
                            {
                                string error2;
                                // The range passed is i-1 to i+batch-2, so for i=1 and a batch of
                                // 10 the call receives 0 and 9, one index below the trace numbers.
                                // Any error text from a channel aborts the whole write; the
                                // finally block still closes the file.
                                rawData[channel] = channels[channel]._channelDataManager.ReadTraceDataAsRawData(bitModeForCurrentSwath, (int)(i - 1), (int)(i + traceWriteCountAtOnce - 2), samples, out error2);
                                if (!string.IsNullOrEmpty(error2))
                                {
                                    error = error2;
                                    return false;
                                }

                                // When the output sample count differs, each trace is cut to its
                                // first combinedDataInfo.Samples samples. num stays 0 here, so
                                // copying starts at the beginning of every stored trace.
                                if (combinedDataInfo.Samples != this._project.Samples)
                                {
                                    if (num < 0) num = 0;
                                    resizedData[channel] = new byte[(long)num5 * traceWriteCountAtOnce];
                                    for (int j = 0; j < traceWriteCountAtOnce; j++)
                                        Buffer.BlockCopy(rawData[channel], num * bytesPerSample + j * lengthOfOneTraceToRead, resizedData[channel], j * num5, num5);
                                }
                                else
                                {
                                    // Same sample count: the raw buffer is used directly without
                                    // copying.
                                    resizedData[channel] = rawData[channel];
                                }
                            }

                            // Interleaves per trace: with two channels and 512 output bytes per
                            // trace, trace j occupies bytes j*1024 to j*1024+511 for channel 0 and
                            // the next 512 for channel 1. count ends as the number of bytes to
                            // write.
                            count = 0;
                            for (int j = 0; j < traceWriteCountAtOnce; j++)
                            {
                                for (int channel = 0; channel < channels.Count; channel++)
                                    Buffer.BlockCopy(resizedData[channel], j * num5, destination, count + channel * num5, num5);

                                count += num5 * channels.Count;
                            }

                            // Only count bytes are written, so unused space left in the buffer by
                            // a smaller last batch is not written.
                            fileStream.Write(destination, 0, count);
                        }
                    }
                    else
                    {
                        error = $"There is not enough channels in the swath {swath} to be able to combine them! (channels:{(channels == null ? 0 : channels.Count)}";
                    }
                    // After Close, CanWrite is false, so the finally block does not close the
                    // stream a second time.
                    fileStream.Close();
                }
                catch (Exception exception)
                {
                    // Exceptions inside the file work only set the error text and are not logged;
                    // the outer catch is the one that logs.
                    error = $"Error during creation of combined trace file for swath {swath}:{exception.Message}";
                }
                finally
                {
                    if ((fileStream != null) && fileStream.CanWrite)
                        fileStream.Close();
                }
            }
            catch (Exception exception1)
            {
                error = $"Error during combined data creation for swath {swath}:{exception1.Message}. Directory:{CombinedDirectory}";
                this._logger.WriteLog(LogLevelEnum.Error, error, exception1);
            }
            return string.IsNullOrEmpty(error);
        }
 
        /// <summary>
        /// Appends one tab-separated line for a trace: trace number, date, time with milliseconds,
        /// latitude, its direction, longitude, its direction, altitude, a literal M and the fix
        /// quality. Returns false and logs through the static logger when writing fails.
        /// </summary>
        private static bool WriteCoordinateInfo(StreamWriter coordinateInfoFile, uint traceToWrite,PosData gpsData,out string error)
        {
            error = null;
            try
            {
                // Absolute values are written because the hemisphere is carried by the separate
                // direction fields. Coordinates use 11 decimals and invariant formatting, so the
                // decimal separator does not depend on the machine culture.
                string finalString = $"{traceToWrite}{'\t'}{gpsData.Time:yyyy-MM-dd}{'\t'}{gpsData.Time.ToString("HH:mm:ss:fff", CultureInfo.InvariantCulture)}{'\t'}{Utility.ConvertToInvariantCultureFormat(Math.Abs(gpsData.Latitude), "F11")}{'\t'}{gpsData.LatitudeDirection}{'\t'}" +
                                     $"{Utility.ConvertToInvariantCultureFormat(Math.Abs(gpsData.Longitude), "F11")}{'\t'}{gpsData.LongitudeDirection}{'\t'}{Utility.ConvertToInvariantCultureFormat(Math.Abs(gpsData.Altitude))}{'\t'}{'M'}{'\t'}{gpsData.FixQuality}";

                coordinateInfoFile.WriteLine(finalString);
            }
            catch (Exception exception4)
            {
                error = "Coordinate file write error:" + exception4.Message;
                Logger.WriteLog(LogLevelEnum.Error, error, exception4);
            }
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Fills one IniData object with project-wide keys and then, channel by channel, overwrites
        /// the per-channel keys and passes the object to that channel's data manager to write its
        /// header. The first write error is kept in the result. With a null channel list nothing is
        /// written and the result stays successful.
        /// </summary>
        private OperationResult WriteHeaderFiles(double soilVelocity)
        {
            OperationResult operationStatus = new OperationResult(ErrorCodes.None);
            List<ChannelData> fileChannels = _project.ChannelDataList._innerList;
            if (fileChannels != null)
            {
                // Output is key:value with no spaces and CRLF line ends, with all keys in the
                // global section.
                IniData data = new IniData();
                data.Configuration.AllowKeysWithoutSection = true;
                data.Configuration.KeyValueAssigmentChar = ':';
                data.Configuration.AssigmentSpacer = "";
                data.Configuration.NewLineStr = "\r\n";
                // The header version decides whether the bit mode is stored under BIT LENGTH
                // (versions above 10) or DATA VERSION.
                data.Global.AddKey("HEADER VERSION", Constants.HeaderFormatVersion.ToString());
                if (Constants.HeaderFormatVersion > 10)
                {
                    data.Global.AddKey("BIT LENGTH", _project.BitMode.ToString());
                }
                else
                {
                    data.Global.AddKey("DATA VERSION", _project.BitMode.ToString());
                }
                data.Global.AddKey("DATE", _project.ProjectStatus.StartTimeForCurrentSwath.ToString("yyyy-MM-dd"));
                data.Global.AddKey("START TIME", _project.ProjectStatus.StartTimeForCurrentSwath.ToString("HH:mm:ss"));
                // A stop time still equal to DateTime.MinValue is written as "-".
                data.Global.AddKey("STOP TIME", _project.ProjectStatus.StopTimeForCurrentSwath == DateTime.MinValue ? "-" : _project.ProjectStatus.StopTimeForCurrentSwath.ToString("HH:mm:ss"));
                data.Global.AddKey("ANTENNA", "-");
                data.Global.AddKey("ANTENNA SEPARATION", Utility.ConvertToInvariantCultureFormat(_project.ChannelConfiguration == null ? 0 :_project.ChannelConfiguration.RxTxSeparation, "F3"));
                // Keys set to "-" here are placeholders that are replaced further down, using the
                // first receiver or each channel, so the key order stays fixed.
                data.Global.AddKey("SAMPLES", "-");
                data.Global.AddKey("SIGNAL POSITION", "-");
                data.Global.AddKey("CLIPPED SAMPLES", "0");
                data.Global.AddKey("RUNS", "-");
                data.Global.AddKey("MAX STACKS", "-");
                data.Global.AddKey("AUTOSTACKS", "-");
                data.Global.AddKey("FREQUENCY", "-");
                data.Global.AddKey("TIMEWINDOW", "-");
                data.Global.AddKey("LAST TRACE", "-");
                string str = this._project.TriggerSourceType == TriggerSourceEnum.Time ? "time" : this._project.TriggerSourceType == TriggerSourceEnum.Wheel ? "wheel" : this._project.TriggerSourceType == TriggerSourceEnum.Manual ? "manual" : "unknown";
                data.Global.AddKey("TRIG SOURCE", str);
                data.Global.AddKey("TIME INTERVAL", Math.Round(this._project.TriggerIntervalTime, 3).ToString(CultureInfo.InvariantCulture));
                // With a wheel, the interval is snapped to a whole number of calibration steps:
                // calibration 500 and 0.0512 m gives 25.6, rounded to 26, and 26/500 = 0.052 m.
                // The requested value is kept separately as USER DISTANCE INTERVAL.
                double distanceInterval = _project.TriggerDistanceInMetersForWheel;
                if (_project.WheelConfiguration != null)
                {
                    distanceInterval = (uint)Math.Round(Math.Abs(_project.WheelConfiguration.Calibration) * distanceInterval, 0);
                    distanceInterval = distanceInterval / Math.Abs(_project.WheelConfiguration.Calibration);
                }
                data.Global.AddKey("DISTANCE INTERVAL", Utility.ConvertToInvariantCultureFormat(distanceInterval));
                data.Global.AddKey("USER DISTANCE INTERVAL", this._project.TriggerDistanceInMetersForWheel.ToString(CultureInfo.InvariantCulture));
                data.Global.AddKey("STOP POSITION", "-");
                data.Global.AddKey("WHEEL NAME", Project.WheelConfiguration == null ? "None" : Project.WheelConfiguration.Name);
                // The calibration is signed by the wheel direction only when the trigger is the
                // wheel; otherwise 1.0 is written.
                data.Global.AddKey("WHEEL CALIBRATION", _project.TriggerSourceType == TriggerSourceEnum.Wheel && Project.WheelConfiguration != null ? Utility.ConvertToInvariantCultureFormat(Project.WheelConfiguration.Calibration * Project.WheelConfiguration.Direction, "F10") : "1.0");
                data.Global.AddKey("ZERO LEVEL", "-");
                data.Global.AddKey("SOIL VELOCITY", Utility.ConvertToInvariantCultureFormat(soilVelocity));
                data.Global.AddKey("PREPROCESSING", "0");
                data.Global.AddKey("OPERATOR COMMENT", "_");
                data.Global.AddKey("ANTENNA F/W", "-");
                data.Global.AddKey("ANTENNA H/W", "-");
                data.Global.AddKey("ANTENNA FPGA", "-");
                data.Global.AddKey("ANTENNA SERIAL", "-");
                // The version of the entry assembly's file is written with a T2: prefix.
                string str2 = FileVersionInfo.GetVersionInfo(Assembly.GetEntryAssembly().Location).FileVersion;
                data.Global.AddKey("SOFTWARE VERSION", "T2:" + str2);
                
                data.Global.AddKey("POSITIONING", $"{(int)_project.PositioningSystem}");
                data.Global.AddKey("CHANNELS", _project.ChannelCountForCurrentSwath.ToString());
                data.Global.AddKey("CHANNEL CONFIGURATION", "-");
                data.Global.AddKey("CH_X_OFFSET", "-");
                data.Global.AddKey("CH_Y_OFFSET", "-");
                data.Global.AddKey("POSITION POLE HEIGHT", Utility.ConvertToInvariantCultureFormat(_project.PositionPoleHeight));
                data.Global.AddKey("TEMPERATURE", "-");
                data.Global.AddKey("VOLTAGE", "-");
                data.Global.AddKey("WHEEL MODE", _project.TriggerModeForWheel == TriggerModeForWheelEnum.Normal ? "BI-DIRECTIONAL" : "SINGLE-DIRECTIONAL");

                // Samples, runs, stacks and frequency come from the first receiver only and are
                // the same in every channel's header.
                var firstReceiver = _project.Receivers[0];
                data.Global["SAMPLES"] = firstReceiver.SamplesToUse.ToString();
                data.Global["RUNS"] = firstReceiver.Runs.ToString();
                data.Global["AUTOSTACKS"] = firstReceiver.AutoStacks ? "1" : "0";
                data.Global["MAX STACKS"] = firstReceiver.Stacks.ToString();
                data.Global["FREQUENCY"] = Utility.ConvertToInvariantCultureFormat((double)(firstReceiver.AdcFrequency / 1000000) * firstReceiver.Runs, "F3");
                bool lastChannel = true;
                if (fileChannels != null)
                    foreach (ChannelData channelDat in fileChannels.Cast<ChannelData>())
                    {
                        data.Global["ANTENNA"] = Utility.GetFrequencyString(channelDat.Receiver.Frequency[0]);
                        data.Global["SIGNAL POSITION"] = channelDat.Receiver.SignalPosition.ToString();
                        // Time window = sample period in ns times the project sample count; e.g. a
                        // sampling frequency of 2e9 and 512 samples give 0.5 × 512 = 256.000.
                        data.Global["TIMEWINDOW"] = Utility.ConvertToInvariantCultureFormat((1.0 / channelDat.SamplingFrequency) * 1000000000.0 * _project.Samples, "F3");
                        data.Global["LAST TRACE"] = channelDat.LastTracesNumber.ToString();
                        // Stop position is the last trace number times the snapped distance
                        // interval above.
                        data.Global["STOP POSITION"] = Utility.ConvertToInvariantCultureFormat(channelDat.LastTracesNumber * distanceInterval);
                        data.Global["ZERO LEVEL"] = channelDat.ZeroLevel.ToString();
                        data.Global["CHANNEL CONFIGURATION"] = channelDat.ChannelName;

                        if (channelDat.Receiver != null)
                        {
                            data.Global["CLIPPED SAMPLES"] = channelDat.Receiver.ClippedSamples.ToString();
                        }

                        // Values that are not overwritten for a channel keep whatever the previous
                        // channel set, because the same IniData object is reused across the loop.
                        if (_project.ChannelConfiguration != null)
                        {
                            IChannelPositionsInfo activeChannelPositionInfo = _project.ChannelConfiguration.GetActiveChannel((int)channelDat.ChannelIndex);

                            data.Global["CH_X_OFFSET"] = Utility.ConvertToInvariantCultureFormat(activeChannelPositionInfo == null ? 0 : Math.Round(activeChannelPositionInfo.XposRelative, 5));
                            data.Global["CH_Y_OFFSET"] = Utility.ConvertToInvariantCultureFormat(activeChannelPositionInfo == null ? 0 : Math.Round(activeChannelPositionInfo.YposRelative, 5));
                        }
                        

                        var receiver = Project.GetReceiverForChannel(channelDat.ChannelIndex);
                        if (receiver != null)
                        {
                            uint[] hardwareInfo = receiver.GetHardwareInfo();
                            data.Global["ANTENNA F/W"] = receiver.FirmwareVersion.ToString("X8");
                            data.Global["ANTENNA H/W"] = (hardwareInfo == null) ? "-" : hardwareInfo[0].ToString();
                            data.Global["ANTENNA FPGA"] = receiver.FPGAversion.ToString("X8");
                            data.Global["ANTENNA SERIAL"] = receiver.SerialNumber;
                            data.Global["TEMPERATURE"] = receiver.Status.TemperatureCelsius.ToString();
                            // A battery level of 0, or a converted voltage of 0, is written as NA.
                            double batteryVoltage = receiver.Status.BatteryLevel == 0
                                ? 0
                                : Utility.GetBatteryVoltageFromBatteryLevel(receiver.AntennaID, receiver.Status.BatteryLevel);
                            data.Global["VOLTAGE"] = batteryVoltage == 0 ? "NA" : Utility.ConvertToInvariantCultureFormat(batteryVoltage,"F1");
                        }

                        if (channelDat._channelDataManager != null)
                        {
                            var writeResult = channelDat._channelDataManager.WriteChannelInfo(data);
                            // lastChannel acts as a "no error yet" flag: only the first failing
                            // channel's error is stored, and later failures are ignored.
                            if (writeResult.IsError & lastChannel)
                            {
                                lastChannel = false;
                                operationStatus.SetError(writeResult);
                            }
                        }
                        else
                        {
                            // A missing data manager is only logged and does not make the result
                            // an error.
                            _logger.WriteLog(LogLevelEnum.Error, $"Channel {channelDat.ChannelIndex + 1} has no data manager! This will result in no header file created!");
                        }
                    }
            }

            if (operationStatus.IsSuccess)
            {
                _logger.WriteLog(LogLevelEnum.Info, $"Header files created successfully for swath {_project.ProjectStatus.Swath}.");
            }
            else
            {
                _logger.WriteLog(LogLevelEnum.Error, "Header files created with error: " + operationStatus.Error + ".");
            }
            return operationStatus;
        }

        /// <summary>
        /// Kinds of file that ConstructFileName can build a name for.
        /// </summary>
        private enum FileContentTypeEnum
        {
            GpsData,
            GpsRawData,
            CenterFile,
            CombinedDataFile16bit,
            CombinedPosition,
            CombinedHeader,
            MarkerData,
            TraceAndTimeData,
            CoordinateAndTraceInfo,
            ChannelOrderInfo,
            ObjectFeatures,
            ObjectFeaturesDefinition,
            SingleReceiverModeInfo,
            TotalStationSetupFile,
            TotalStationSetupFileSearchPattern,
            TraceAndWheelTicksData,
            TraceAndBatteryLevelData,
            UtmZone
        }

        /// <summary>
        /// Directory that a constructed file name is placed in.
        /// </summary>
        private enum FilePathTypeEnum
        {
            None,
            ProjectPath,
            CombinedDirectory
        }

        /// <summary>
        /// Writes the name, IP address, formatted firmware, FPGA version, calibration and runs of
        /// the first receiver to the swath's single-receiver-mode info file. An empty file name is
        /// only logged and still returns success. Any exception, including having no receiver,
        /// becomes a FileWriteError.
        /// </summary>
        private OperationResult WriteSingleReceiverModeFile(int swathNumber)
        {
            OperationResult operationResult = new OperationResult(ErrorCodes.None);


            List<IReceiverInfo> commonReceiverInfo = _project.ReceiverList.GetAll();

            string file = ConstructFileName(FileContentTypeEnum.SingleReceiverModeInfo, swathNumber, FilePathTypeEnum.ProjectPath);
            StreamWriter streamWriter = null;

            if (!string.IsNullOrEmpty(file))
            {
                try
                {
                    // FirstOrDefault yields null for an empty list; the member access that follows
                    // then throws, and the catch reports it.
                    IReceiverInfo receiver = commonReceiverInfo.FirstOrDefault();
                    var firmwareVersion = CoreService.GetFirmwareVersionAsFormattedText(receiver.FirmwareVersion, 1342177280);
                    
                    StringBuilder info = new StringBuilder();
                    streamWriter = new StreamWriter(file);
                    info.AppendLine($"Receiver name:" + receiver.Name);
                    info.AppendLine($"IP Address:{receiver.IpEndPoint.Address}");
                    info.AppendLine("Firmware:" + firmwareVersion);
                    info.AppendLine($"Fpga:{receiver.FPGAversion:X4}");
                    info.AppendLine($"Calibration:{receiver.DelayAdjustment}");
                    info.AppendLine($"Runs:{receiver.Runs}");

                    // The builder text already ends with a line break, so WriteLine leaves a
                    // trailing empty line.
                    streamWriter.WriteLine(info.ToString());
                }
                catch (Exception ex)
                {
                    operationResult.SetError(ErrorCodes.FileWriteError, file, ex.Message);
                    _logger.WriteLog(LogLevelEnum.Error, operationResult.Error, ex);
                }
                finally
                {
                    // The writer is closed only here, so it is closed on both success and failure.
                    if ((streamWriter != null) && streamWriter.BaseStream.CanWrite)
                    {
                        streamWriter.Close();
                    }
                }
            }
            else
            {
                _logger.WriteLog(LogLevelEnum.Error, $"Single receiver mode file for swath {swathNumber} has an empty name!");
            }
            return operationResult;
        }


        /// <summary>
        /// Holds a trace number and its time stamp.
        /// </summary>
        private class TraceAndTimeInfo
        {
            public DateTime Time;
            public uint TraceNumber;
        }

        /// <summary>
        /// Holds a trace number and its time stamp, together with a 3D position and an integer
        /// status.
        /// </summary>
        private class TraceTimeAndPositionInfo
        {
            public DateTime Time;
            public uint TraceNumber;
            public Position3D Position;
            public int Status;
        }
    }
}
