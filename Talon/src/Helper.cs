/*
 * Gathers the application's static helpers. They read and write the colon- and tab-delimited
 * channel configuration files (.chc) and the wheel file (wheels.cnf), derive project names and
 * directories, and look up and persist per-receiver-type depth and point-distance defaults. They
 * also size fonts, images and labels for controls. Both loaders use the private ReadValue, which
 * consumes one "KEY:value" line per call, so the key order in a file must match the order of
 * calls, and the save methods write the keys in that same order. Saving channel configurations
 * also deletes .chc files that are not in the saved list, and the channel loader calls that save
 * itself when it had to replace duplicate IDs.
 */
using DevExpress.Utils;
using DevExpress.XtraEditors;
using QuadaLor.Core;
using RaptorData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Resources;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Windows.Forms;

namespace Talon
{
    public static class Helper
    {
        /// <summary>
        /// Bit masks for a BitVector32. CreateMask() with no argument yields 1, and each call with
        /// the previous mask yields the next power of two, so these four flags are 1, 2, 4 and 8
        /// and combine without overlap.
        /// </summary>
        public static int RadarGramDisabledFlag = System.Collections.Specialized.BitVector32.CreateMask();
        /// <summary>
        /// Each mask is derived from the one above it, so reordering or inserting a flag changes
        /// the value of every flag after it.
        /// </summary>
        public static int MapDisabledFlag = System.Collections.Specialized.BitVector32.CreateMask(RadarGramDisabledFlag);
        public static int NoWheelPosFromTraceFlag = System.Collections.Specialized.BitVector32.CreateMask(MapDisabledFlag);
        public static int WriteTraceAndWheelTicksFlag = System.Collections.Specialized.BitVector32.CreateMask(NoWheelPosFromTraceFlag);

        /// <summary>
        /// Process-wide mode shared by all callers; it starts as MeasureOnly until some caller
        /// assigns another value.
        /// </summary>
        public static ApplicationModeEnum ApplicationMode = ApplicationModeEnum.MeasureOnly;

        /// <summary>
        /// Shared default pixel format: 24 bits per pixel RGB with no alpha channel.
        /// </summary>
        public static System.Drawing.Imaging.PixelFormat PixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;

        /// <summary>
        /// Win32 GetSystemMetrics from user32.dll, used by IsTouchEnabled; the index selects which
        /// system metric is returned.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        /// <summary>
        /// Invoke the object action in the object thread only if we are not in the right thread, for example when the object is a control.
        /// By calling this method we ensure that the action is performed in the object thread.
        /// </summary>
        public static void InvokeIfRequired<T>(this T obj, Action<T> action) where T : ISynchronizeInvoke
        {
            // InvokeRequired is true when the caller runs on a different thread from the one that
            // owns obj, for example a worker thread touching a form control.
            if (obj.InvokeRequired)
            {
                // Invoke is synchronous: the calling thread waits until action has run on the
                // owner thread, with obj passed as its single argument.
                obj.Invoke(action, new object[] { obj });
            }
            else
            {
                // The caller is already on the owner thread, so the action runs directly without
                // marshaling.
                action(obj);
            }
        }


        /// <summary>
        /// Makes a deep copy of an object.
        /// </summary>
        public static T Clone<T>(T source)
        {
            // Round-trips source through BinaryFormatter in memory, so every object in the graph
            // must be marked serializable or Serialize throws; references shared inside the graph
            // stay shared inside the copy.
            using (MemoryStream memoryStream = new MemoryStream())
            {
                BinaryFormatter binaryFormatter = new BinaryFormatter();

                binaryFormatter.Serialize(memoryStream, source);

                // Serialize leaves the position at the end of the stream; without rewinding,
                // Deserialize would start reading at the end and fail.
                memoryStream.Seek(0, SeekOrigin.Begin);

                return (T)binaryFormatter.Deserialize(memoryStream);
            }
        }

        /// <summary>
        /// Derives a project name from the first header file found in directory by dropping the
        /// last two underscore-separated parts of its name. When there is no such file, or its name
        /// has fewer than two underscores, the directory's own last path segment is returned.
        /// </summary>
        public static string GetProjectNameFromDirectory(string directory)
        {
            string[] file = Directory.GetFiles(directory, $"*.{Constants.HeaderFileExtension}");
            if (file != null && file.Length > 0)
            {
                string name = Path.GetFileNameWithoutExtension(file[0]);
                // indexOf_ starts one past the end so that the first search covers the whole name.
                int indexOf_ = name.Length;
                int i = 0;
                // Searches backwards twice, each time starting just before the previous hit. For
                // "Bridge_North_001_07" it finds '_' at 16 and then at 12, so the result is
                // "Bridge_North".
                for (; i < 2 && indexOf_ >= 0; i++)
                    indexOf_ = name.LastIndexOf('_', indexOf_ - 1, indexOf_);

                // i reaches 2 only when both searches ran, and a -1 from either search means too
                // few underscores, which falls through to the directory name.
                if (i == 2 && indexOf_ >= 0)
                    return name.Substring(0, indexOf_);
            }
            return Path.GetFileName(directory);
        }

        /// <summary>
        /// With AutoProposeProjectName on, builds a new folder name from the optional
        /// ProjectNamePattern and the current local time and places it under ProjectRootPath. With
        /// the setting off, it returns the root path itself.
        /// </summary>
        public static string GetAutoProposedProjectDirectory()
        {
            if (Talon.Properties.Settings.Default.AutoProposeProjectName)
            {
                string name;
                if (string.IsNullOrEmpty(Talon.Properties.Settings.Default.ProjectNamePattern))
                {
                    // DateTime.Now.ToString() uses the current culture, so the timestamp layout
                    // varies by machine; only ':' and '-' are removed here.
                    name = string.Format("{0}", DateTime.Now.ToString().Replace(":", null).Replace("-", null));
                }
                else
                {
                    // The pattern and timestamp are joined with an underscore, so the pattern
                    // "Survey" gives "Survey_" followed by the timestamp.
                    name = string.Format("{0}_{1}", Talon.Properties.Settings.Default.ProjectNamePattern, DateTime.Now.ToString().Replace(":", null).Replace("-", null));
                }

                //Guard against invalid characters
                name = string.Join("_", name.Split(Path.GetInvalidFileNameChars()));
                // By now characters such as a '/' date separator have become underscores, and
                // spaces remain because they are valid. The combined path is only proposed here,
                // not created.
                name = Path.Combine(Talon.Properties.Settings.Default.ProjectRootPath, name);
                return name;
            }
            else
            {
                return Talon.Properties.Settings.Default.ProjectRootPath;
            }
        }


        /// <summary>
        /// Returns the localized name for the GPS fix level under the key "GpsFixState_&lt;enum
        /// name&gt;_Text", followed by its numeric value with no space, as in "...(Level 4)".
        /// </summary>
        public static string GetGpsLevelName(GpsFixLevelsEnum gpsLevel)
        {
            // The "Talon.Resources" set is loaded from the assembly that defines
            // QuadaLor.Language.Resources rather than from this one, and a new ResourceManager is
            // built on each call.
            ResourceManager resourceManager = new ResourceManager("Talon.Resources", Assembly.GetAssembly(typeof(QuadaLor.Language.Resources)));
            // GetString returns null for a missing key, and concatenating null leaves just the
            // "(Level n)" part.
            return resourceManager.GetString(string.Format("GpsFixState_{0}_Text", gpsLevel)) + string.Format("(Level {0})", (int)gpsLevel);
        }

        /// <summary>
        /// Uses the same resource source as GetGpsLevelName with the key "UnitSystem_&lt;enum
        /// name&gt;_Text"; returns null when the key is missing.
        /// </summary>
        public static string GetUnitSystemName(UnitSystemEnum unitSystem)
        {
            ResourceManager resourceManager = new ResourceManager("Talon.Resources", Assembly.GetAssembly(typeof(QuadaLor.Language.Resources)));
            return resourceManager.GetString(string.Format("UnitSystem_{0}_Text", unitSystem));
        }

        /// <summary>
        /// Parses every .chc file in folder through a state machine that reads keys in a fixed
        /// order. It returns the results after a leading EmptyConfiguration entry, which is always
        /// present. positionPoleHeight stays -1 unless a version 1 or 2 file supplies it. Read
        /// errors are logged and the configurations parsed before the error are returned.
        /// Exceptions are logged and rethrown as a new Exception carrying only the message.
        /// </summary>
        public static List<IChannelConfigurationForArray> LoadChannelConfigurations(string folder, out double positionPoleHeight)
        {
            // pidl holds the error text. Once it is non-empty, no later file is parsed or added,
            // although each one is still opened and its VERSION line read.
            string pidl = null;
            positionPoleHeight = -1;
            List<ChannelConfigurationForArray> channelConfigurations = new List<ChannelConfigurationForArray>
            {
                ChannelConfigurationForArray.EmptyConfiguration
            };
            StreamReader sr = null;
            // Set when a duplicate ID had to be replaced, which triggers rewriting all files at
            // the end.
            bool newChannelConfiguration = false;
            try
            {
                if (Directory.Exists(folder))
                {
                    string filter = "*.chc";
                    string[] filePaths = Directory.GetFiles(folder, filter);
                    if (filePaths != null && filePaths.Length > 0)
                    {
                        // IDs seen so far across files, used to detect two files that share one
                        // ID.
                        var guids = new HashSet<Guid>();
                        foreach (var path in filePaths)
                        {
                            var filePath = Path.Combine(folder, path);
                            sr = new StreamReader(filePath);
                            // A VERSION value that is not an integer skips the file silently;
                            // versions 1 to 3 are parsed, and any other number is reported as an
                            // error.
                            var val = ReadValue(sr, "VERSION");
                            if (int.TryParse(val, out var version))
                            {
                                if (version == 1 || version == 2 || version == 3)
                                {
                                    // States: 0 is the ID, 1 CONFIG, 2 RECEIVER, 3 RECEIVER COUNT,
                                    // 4 antenna separation and pole height, 5 channel rows to the
                                    // end of the file; after that the default case ends the loop.
                                    int statemachineIndex = 0;
                                    ChannelConfigurationForArray cc = null;
                                    while (statemachineIndex != -1 && string.IsNullOrEmpty(pidl))
                                    {
                                        switch (statemachineIndex)
                                        {
                                            case 0:
                                                {
                                                    val = ReadValue(sr, Constants.IdWordInConfigFile);
                                                    if (!String.IsNullOrEmpty(val) && Guid.TryParse(val, out var guid))
                                                    {
                                                        if (guid == Guid.Empty)
                                                        {
                                                            // An empty GUID ends parsing of this file with cc
                                                            // still null, so the file adds nothing and raises no
                                                            // error.
                                                            statemachineIndex = -1;
                                                            break;
                                                        }
                                                        else
                                                        {
                                                            // A repeated ID gets a fresh GUID so that each
                                                            // loaded configuration is distinct; the file on disk
                                                            // keeps the old ID until the final save rewrites it.
                                                            if (guids.Contains(guid))
                                                            {
                                                                guid = Guid.NewGuid();
                                                                newChannelConfiguration = true;
                                                            }
                                                            guids.Add(guid);
                                                        }
                                                        // The configuration name comes from the file name,
                                                        // which is also the name SaveChannelConfigurations
                                                        // writes back to.
                                                        cc = new ChannelConfigurationForArray(guid, ConfigurationTypeEnum.FromDefinition)
                                                        {
                                                            Name = Path.GetFileNameWithoutExtension(filePath)
                                                        };
                                                    }
                                                    else
                                                    {
                                                        // pidl starts null, and += on null yields just the
                                                        // new text.
                                                        pidl += string.Format("Could not read channel ID value from file {0}. Read value:{1}.", path, val ?? "null");
                                                    }
                                                    break;
                                                }
                                            case 1:
                                                {
                                                    val = ReadValue(sr, "CONFIG");
                                                    if (!string.IsNullOrEmpty(val) && Enum.TryParse<ArrayPlacementTypeEnum>(val, out var arrangement))
                                                        cc.ArrayPlacementType = arrangement;
                                                    else
                                                    {
                                                        // Without a valid CONFIG line the arrangement
                                                        // defaults to EvenlySpaced. The reader is rewound
                                                        // because ReadValue has already consumed the line
                                                        // that belongs to the RECEIVER state.
                                                        cc.ArrayPlacementType = ArrayPlacementTypeEnum.EvenlySpaced;

                                                        // StreamReader buffers ahead of BaseStream, so the
                                                        // buffer must be discarded before seeking; otherwise
                                                        // the next read would return stale buffered text.
                                                        sr.DiscardBufferedData();
                                                        sr.BaseStream.Seek(0, SeekOrigin.Begin);

                                                        // skip the version line and the channel line
                                                        sr.ReadLine();
                                                        sr.ReadLine();
                                                    }
                                                    break;
                                                }
                                            case 2:
                                                {
                                                    val = ReadValue(sr, "RECEIVER");
                                                    if (!String.IsNullOrEmpty(val) && uint.TryParse(val, out var receiverId))
                                                    {
                                                        cc.ReceiverId = receiverId;
                                                    }
                                                    else
                                                    {
                                                        pidl += string.Format("Could not read receiver ID from file {0}. Read value:{1}.", path, val ?? "null");
                                                    }
                                                    break;
                                                }
                                            case 3:
                                                {
                                                    val = ReadValue(sr, "RECEIVER COUNT");
                                                    if (!String.IsNullOrEmpty(val) && int.TryParse(val, out var numOfChannels))
                                                    {
                                                        cc.ReceiverCount = numOfChannels;
                                                    }
                                                    else
                                                    {
                                                        pidl += string.Format("Could not read receiver count from file {0}. Read value:{1}.", path, val ?? "null");
                                                    }
                                                    break;
                                                }
                                            case 4:
                                                {
                                                    // Version 2 and 3 files carry ANTENNA SEPARATION;
                                                    // version 1 files go straight to the pole height.
                                                    if (version >= 2)
                                                    {
                                                        val = ReadValue(sr, "ANTENNA SEPARATION");
                                                        double separation = 0;
                                                        if (!String.IsNullOrEmpty(val) && CoreService.TryConvertToDoubleFromInvariantCulture(val, out separation))
                                                        {
                                                            cc.RxTxSeparation = separation;
                                                        }
                                                        else
                                                        {
                                                            pidl += string.Format("Could not read antenna separation from file {0}. Read value:{1}.", path, val ?? "null");
                                                        }
                                                    }

                                                    // Version 3 ends the header after the separation, so
                                                    // only versions 1 and 2 read POLE POSITION HEIGHT.
                                                    if (version > 2)
                                                        break;

                                                    val = ReadValue(sr, "POLE POSITION HEIGHT");
                                                    double poleHeight = 0;
                                                    if (!String.IsNullOrEmpty(val) && CoreService.TryConvertToDoubleFromInvariantCulture(val, out poleHeight))
                                                    {
                                                        // This writes the out parameter shared by all files,
                                                        // so a later file's value replaces an earlier one.
                                                        positionPoleHeight = poleHeight;
                                                    }
                                                    else
                                                    {
                                                        pidl += string.Format("Could not read position pole height from file {0}. Read value:{1}.", path, val ?? "null");
                                                    }
                                                    break;
                                                }
                                            case 5:
                                                {
                                                    // Each remaining line is "active TAB x TAB y", with
                                                    // active a byte and x, y invariant-culture numbers.
                                                    // For example, "1\t0.250\t-0.100" adds an active
                                                    // channel at (0.25, -0.1). Lines that do not parse
                                                    // this way are skipped without error.
                                                    while (!sr.EndOfStream)
                                                    {
                                                        val = sr.ReadLine();
                                                        if (val != null)
                                                        {
                                                            var strings = val.Split('\t');
                                                            double x = 0, y = 0;
                                                            if (strings.Length == 3 && byte.TryParse(strings[0], out var active) && CoreService.TryConvertToDoubleFromInvariantCulture(strings[1], out x) && CoreService.TryConvertToDoubleFromInvariantCulture(strings[2], out y))
                                                            {
                                                                ChannelPositionsInfo cp = new ChannelPositionsInfo(x, y)
                                                                {
                                                                    Active = active != 0
                                                                };
                                                                cc.Add(cp);
                                                            }
                                                        }
                                                    }
                                                    // After this state the counter moves to 6, which the
                                                    // default case turns into -1 to end the loop.
                                                    break;
                                                }
                                            default:
                                                {
                                                    statemachineIndex = -1;
                                                    break;
                                                }
                                        }
                                        // The state advances only while no error is recorded, so
                                        // an error leaves the loop at the next condition check.
                                        if (string.IsNullOrEmpty(pidl) && statemachineIndex != -1)
                                            ++statemachineIndex;
                                    }

                                    // A configuration is kept only when every state for this file
                                    // succeeded.
                                    if (cc != null && string.IsNullOrEmpty(pidl))
                                        channelConfigurations.Add(cc);
                                }
                                else
                                {
                                    // This replaces any earlier message instead of appending to
                                    // it, and the file contributes no configuration.
                                    pidl = string.Format("Invalid format of the channel configuration file {0}. File format:{1}", filePath, val);
                                    Logger.WriteLog(LogLevelEnum.Error, pidl);
                                }
                            }
                            sr.Close();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                pidl = string.Format("Could not load channel configurations. Error:{0}", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, pidl, ex);
                // The rethrown exception carries only the message text; the original exception
                // goes to the log and is not attached as an inner exception.
                throw new Exception(pidl);
            }
            finally
            {
                // Closes a reader that an exception left open.
                if (sr != null && sr.BaseStream != null && sr.BaseStream.CanRead)
                    sr.Close();
            }

            // When there is an error, the list holds only the configurations parsed before it, and
            // nothing is saved.
            if (!string.IsNullOrEmpty(pidl))
            {
                Logger.WriteLog(LogLevelEnum.Error, "Error when reading channel configuration files:" + pidl);
            }
            else if (newChannelConfiguration)
            {
                // Rewrites every returned configuration, including the replacement IDs, so the
                // duplicates are gone on the next load; the save result is ignored.
                SaveChannelConfigurations(folder, channelConfigurations.Cast<IChannelConfigurationForArray>().ToList(), out _);
            }

            // Returns a new list typed by the interface, with EmptyConfiguration always at index
            // 0.
            return channelConfigurations.Cast<IChannelConfigurationForArray>().ToList();
        }

        /// <summary>
        /// Loads wheels from the single wheels.cnf in folder, one tab-separated row per wheel after
        /// the VERSION line. A bad field, a wrong version or an exception makes the method return
        /// null, with the message in error. A missing folder or file yields an empty list and a
        /// null error.
        /// </summary>
        public static List<QuadaLor.Core.WheelInfo> LoadWheelConfigurations(string folder, out string error)
        {
            error = null;
            List<QuadaLor.Core.WheelInfo> wheelConfigurations = new List<QuadaLor.Core.WheelInfo>();
            StreamReader sr = null;
            try
            {
                if (Directory.Exists(folder))
                {
                    string filter = "wheels.cnf";
                    string[] filePath = Directory.GetFiles(folder, filter);
                    if (filePath != null && filePath.Length == 1)
                    {
                        var filePathFull = Path.Combine(folder, filePath[0]);
                        sr = new StreamReader(filePathFull);
                        string line;
                        var valueStr = ReadValue(sr, "VERSION");
                        // An unparsable version leaves 0, which is then reported as an invalid
                        // format.
                        int.TryParse(valueStr, out var version);
                        if (version == 1 || version == 2)
                        {
                            // Counting starts at 2 because the VERSION line was row 1; the number
                            // is used only in warnings.
                            int lineNumber = 2;
                            while (!sr.EndOfStream && (line = sr.ReadLine()) != null)
                            {
                                var parts = line.Split('\t');
                                // Rows with 4, 5 or 6 fields are accepted: id, name, calibration,
                                // direction, then an optional single-direction flag and
                                // calibration type. Other rows are logged as warnings and skipped.
                                if (parts != null && (parts.Length >= 4 && parts.Length <= 4 + 2))
                                {
                                    // A row whose first field is not a GUID is skipped without a
                                    // warning or an error.
                                    if (Guid.TryParse(parts[0], out var wheelId))
                                    {
                                        QuadaLor.Core.WheelInfo wi = new QuadaLor.Core.WheelInfo(wheelId, ConfigurationTypeEnum.FromDefinition)
                                        {
                                            Name = parts[1]
                                        };
                                        // Parses straight into the calibration field of the new
                                        // WheelInfo.
                                        if (!CoreService.TryConvertToDoubleFromInvariantCulture(parts[2], out wi.calibration))
                                        {
                                            // This message and the direction message overwrite
                                            // error, while the flag message appends. Any of them
                                            // makes the final result null, though reading
                                            // continues.
                                            error = string.Format("Could not read calibration value for wheel {0}. Read value:{1}", wi.Name, parts[2] ?? "Nothing");
                                        }
                                        if (int.TryParse(parts[3], out var direction))
                                        {
                                            // In the default unchecked context, values outside
                                            // -128..127 wrap, so 300 becomes 44.
                                            wi.Direction = (sbyte)direction;
                                        }
                                        else
                                        {
                                            error = string.Format("Could not read direction value for wheel {0}. Read value:{1}", wi.Name, parts[3] ?? "Nothing");
                                        }

                                        // The fifth field is the single-direction flag in both
                                        // versions. Version 2 files take their calibration type
                                        // from the sixth field, and a missing or unparsable type
                                        // leaves the default.
                                        if (parts.Length > 4)
                                        {
                                            if (bool.TryParse(parts[4], out var directional))
                                            {
                                                wi.OneDirectionalWheel = directional;
                                            }
                                            else
                                            {
                                                error += string.Format("Could not read one directional value for wheel {0}. Read value:{1}", wi.Name, parts[4] ?? "Nothing");
                                            }
                                        }

                                        // The calibration type is taken only from version 2 rows;
                                        // a sixth field in a version 1 row is ignored.
                                        if (version >= 2 && parts.Length > 5 && Enum.TryParse(parts[5], out WheelTriggerResolutionModes calibrationType))
                                        {
                                            wi.CalibrationType = calibrationType;
                                        }

                                        // The wheel is added even when a field failed, but the
                                        // whole list is discarded at the end if error is set.
                                        wheelConfigurations.Add(wi);
                                    }
                                }
                                else
                                {
                                    Logger.WriteLog(LogLevelEnum.Warning, string.Format("In file {0}: at row {1}. Mismatching number of fields. Should be 4!", filePathFull, lineNumber));
                                }
                                lineNumber++;
                            }
                        }
                        else
                        {
                            error = string.Format("Invalid format of the wheel configuration file {0}. File format:{1}", filePathFull, version);
                            Logger.WriteLog(LogLevelEnum.Error, error);
                        }
                    }
                    // Closes the reader on the normal path; sr is null when no single wheels.cnf
                    // was found.
                    sr?.Close();
                }
            }
            catch (Exception ex)
            {
                // Unlike the channel loader, this method does not rethrow; the caller gets null
                // plus this message.
                error = string.Format("Could not load wheel configurations. Error:{0}", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                if (sr != null && sr.BaseStream != null && sr.BaseStream.CanRead)
                    sr.Close();
            }

            if (!string.IsNullOrEmpty(error))
            {
                return null;
            }
            return wheelConfigurations;
        }

        /// <summary>
        /// Returns the measurement depth for a receiver type. The
        /// MeasureDepthInMeterPerReceiverType setting is checked first, then the CoreService
        /// defaults, and 5 is returned when neither applies.
        /// </summary>
        public static double LoadDefaultDepthForReceiverId(uint receiverId)
        {
            if (Talon.Properties.Settings.Default.MeasureDepthInMeterPerReceiverType != null)
            {
                foreach (var item in Talon.Properties.Settings.Default.MeasureDepthInMeterPerReceiverType)
                {
                    // Each entry has the form "id:depth" with an invariant-culture number, so
                    // "12:3.5" gives 3.5 for receiver 12.
                    var parts = item.Split(new char[] { ':' });
                    double depth = 0;
                    if (parts.Length == 2 && uint.TryParse(parts[0], out var id) && id == receiverId)
                    {
                        // If a matching entry's value does not parse, scanning continues, so a
                        // later valid entry for the same id can still win.
                        if (CoreService.TryConvertToDoubleFromInvariantCulture(parts[1], out depth))
                            return depth;
                    }
                }
            }

            var ret = CoreService.GetDefaultsForReceiverType(receiverId);
            if (ret != null)
            {
                return ret.MeasureDepthInMeter;
            }
            else
            {
                // Reached only when neither the setting nor CoreService knows the receiver type.
                return 5;
            }
        }

        /// <summary>
        /// Same lookup order as LoadDefaultDepthForReceiverId, using
        /// PointDistanceInMeterPerReceiverType and MeasurePointDistanceInMeter, with the same
        /// fallback of 5.
        /// </summary>
        public static double LoadDefaultPointDistanceForReceiverId(uint receiverId)
        {
            if (Talon.Properties.Settings.Default.PointDistanceInMeterPerReceiverType != null)
            {
                foreach (var item in Talon.Properties.Settings.Default.PointDistanceInMeterPerReceiverType)
                {
                    var parts = item.Split(new char[] { ':' });
                    double distance = 0;
                    if (parts.Length == 2 && uint.TryParse(parts[0], out var id) && id == receiverId)
                    {
                        if (CoreService.TryConvertToDoubleFromInvariantCulture(parts[1], out distance))
                            return distance;
                    }
                }
            }

            var ret = CoreService.GetDefaultsForReceiverType(receiverId);
            if (ret != null)
            {
                return ret.MeasurePointDistanceInMeter;
            }
            else
            {
                return 5;
            }
        }

        /// <summary>
        /// Stores a new default depth for a receiver type in CoreService's defaults and persists
        /// the depths of all types to the user settings. Receiver 0, an unknown type or an
        /// unchanged value does nothing.
        /// </summary>
        public static void SaveDefaultMeasureDepthForReceiver(uint receiverId, double measureDepth)
        {
            if (receiverId != 0)
            {
                var defaultPerReceiver = CoreService.GetDefaultsForReceiverType(receiverId);
                if ((defaultPerReceiver != null) && (defaultPerReceiver.MeasureDepthInMeter != measureDepth))
                {
                    defaultPerReceiver.MeasureDepthInMeter = measureDepth;
                    var col = new global::System.Collections.Specialized.StringCollection();
                    // Rebuilds the whole setting from every receiver type with a positive depth,
                    // in the "id:depth" form that LoadDefaultDepthForReceiverId parses; types with
                    // zero or negative depth are left out.
                    List<(uint Id, double Depth)> toSave = CoreService.GetDefaultsForAllReceiverTypes().Where(o => o.Value.MeasureDepthInMeter > 0).
                        Select(o1 => (o1.Key, o1.Value.MeasureDepthInMeter)).ToList();
                    col.AddRange(toSave.Select(o => string.Format("{0}:{1}", o.Id, o.Depth.ConvertToInvariantCultureFormat())).ToArray());
                    Talon.Properties.Settings.Default.MeasureDepthInMeterPerReceiverType = col;
                    // Save persists the user settings so the values survive a restart.
                    Talon.Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Mirrors SaveDefaultMeasureDepthForReceiver for point distance;
        /// LoadDefaultPointDistanceForReceiverId reads the result back.
        /// </summary>
        public static void SaveDefaultPointDistanceForReceiver(uint receiverId, double pointDistance)
        {
            if (receiverId != 0)
            {
                var defaultPerReceiver = CoreService.GetDefaultsForReceiverType(receiverId);
                if ((defaultPerReceiver != null) && (defaultPerReceiver.MeasurePointDistanceInMeter != pointDistance))
                {
                    defaultPerReceiver.MeasurePointDistanceInMeter = pointDistance;
                    var col = new global::System.Collections.Specialized.StringCollection();
                    List<(uint Id, double Distance)> toSave = CoreService.GetDefaultsForAllReceiverTypes().Where(o => o.Value.MeasurePointDistanceInMeter > 0).
                        Select(o1 => (o1.Key, o1.Value.MeasurePointDistanceInMeter)).ToList();
                    col.AddRange(toSave.Select(o => string.Format("{0}:{1}", o.Id, o.Distance.ConvertToInvariantCultureFormat())).ToArray());
                    Talon.Properties.Settings.Default.PointDistanceInMeterPerReceiverType = col;
                    Talon.Properties.Settings.Default.Save();
                }
            }
        }


        /// <summary>
        /// Returns a font scaled so that text fills percentageFreeSpace, a fraction such as 0.8, of
        /// the client area left beside an image. The new font belongs to the caller. For empty text
        /// the control's own font is returned instead, and null comes back when no positive scale
        /// exists.
        /// </summary>
        public static Font GetFontToFitControl(Control ctrl, float percentageFreeSpace, string text, int imageWidth)
        {
            Font fontToFit = null;
            if (!string.IsNullOrEmpty(text))
            {
                // With a 200x50 client area, an image 40 wide and a fraction of 0.8, the area is
                // 128x40.
                Size areaSize = new Size((int)(percentageFreeSpace * (ctrl.ClientRectangle.Width - imageWidth)), (int)(percentageFreeSpace * ctrl.ClientRectangle.Height));
                using (var grf = ctrl.CreateGraphics())
                {
                    var currSize = grf.MeasureString(text, ctrl.Font);
                    // The smaller ratio keeps both dimensions inside the area. Text measuring
                    // 64x20 in a 10 pt font against 128x40 gives 2, so the result is a 20 pt font.
                    var zoomFactor = Math.Min(areaSize.Width / (float)currSize.Width, areaSize.Height / (float)currSize.Height);
                    // A zero or negative area, such as an image wider than the client area,
                    // produces no font, and null is returned.
                    if (zoomFactor > 0)
                    {
                        // The style is always Regular, so bold or italic on the control's font is
                        // not carried over.
                        fontToFit = new Font(ctrl.Font.FontFamily, ctrl.Font.Size * zoomFactor, FontStyle.Regular);
                    }
                    grf.Dispose();
                }
            }
            else
            {
                fontToFit = ctrl.Font;
            }
            return fontToFit;
        }

        /// <summary>
        /// Picks an image height from the control height. Above HeightLimitFor48x48Image it is 90%
        /// of the control, so 100 gives 90; below that limit it is 48.
        /// </summary>
        public static int GetImageHeight(int controlHeight)
        {
            // 64 remains when none of the branches below changes it.
            int imageHeight = 64;
            if (controlHeight > Constants.HeightLimitFor48x48Image)
            {
                imageHeight = (int)(0.9 * controlHeight);
            }
            else if (controlHeight < Constants.HeightLimitFor48x48Image)
            {
                imageHeight = 48;
            }
            else if (controlHeight < Constants.HeightLimitFor32x32Image)
            {
                imageHeight = 32;
            }
            else if (controlHeight < Constants.HeightLimitFor16x16Image)
            {
                imageHeight = 16;
            }

            return imageHeight;
        }

        /// <summary>
        /// Reads exactly one line and treats it as "KEY:value". The key is trimmed and upper-cased
        /// before comparison, so the key argument must already be upper case. The line is consumed
        /// even when the key does not match. Null is returned when the line has no colon or more
        /// than one colon, or when there was no line left to read. The value is returned untrimmed.
        /// </summary>
        private static string ReadValue(StreamReader streamReader, string key)
        {
            string ret = null;
            // ReadLine returns null only at the end of the stream, so in practice this loop reads
            // a single line; ret stays null when the stream is already exhausted.
            while (!streamReader.EndOfStream)
            {
                var line = streamReader.ReadLine();
                ret = line;
                if (line != null)
                    break;
            }

            if (ret != null)
            {
                var tmp = ret.Split(':');
                if (tmp.Length == 2)
                {
                    if (tmp[0].Trim().ToUpper() == key)
                    {
                        return tmp[1];
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Writes each configuration with a non-empty ID to "&lt;Name&gt;.chc" in version 3. It
        /// then deletes every .chc in the folder whose name matches no configuration, so the list
        /// replaces the folder's contents. Returns false with error set when anything throws, and
        /// files written before the failure stay on disk.
        /// </summary>
        public static bool SaveChannelConfigurations(string folder, List<IChannelConfigurationForArray> channelConfigurations, out string error)
        {
            error = null;
            StreamWriter sw = null;
            Logger.WriteLog(LogLevelEnum.Info, $"Writing channel configurations:{channelConfigurations.Count}");
            try
            {
                if (folder == null)
                {
                    // Only a null folder means the default folder; an empty string is not replaced
                    // here, unlike in SaveWheelConfigurations.
                    folder = Constants.FolderForChannelConfigurations;
                }
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                // Checked only in debug builds; release builds write whatever configuration types
                // are passed.
                Debug.Assert(channelConfigurations.All(o => o.ConfigurationType == ConfigurationTypeEnum.FromDefinition), "All elements must be quadalor type");
                // The foreach casts each element to the concrete class, so any other
                // implementation of the interface throws InvalidCastException, which ends up as
                // the error message.
                foreach (ChannelConfigurationForArray channelConfiguration in channelConfigurations)
                {
                    if (channelConfiguration.Id != Guid.Empty)
                    {
                        // ChangeExtension replaces anything after the last dot in the name, so a
                        // name containing a dot is written under a shortened file name. An
                        // existing file of that name is overwritten.
                        sw = new StreamWriter(Path.ChangeExtension(Path.Combine(folder, channelConfiguration.Name), "chc"));
                        var sb = new StringBuilder();

                        // The key order matches the loader's states: ID, CONFIG, RECEIVER,
                        // RECEIVER COUNT, ANTENNA SEPARATION, then channel rows. No pole height is
                        // written in version 3.
                        sw.WriteLine("VERSION:3");

                        sb.Clear();
                        sb.Append(Constants.IdWordInConfigFile).Append(':').Append(channelConfiguration.Id);
                        sw.WriteLine(sb.ToString());

                        sb.Clear();
                        sb.Append("CONFIG").Append(':').Append(channelConfiguration.ArrayPlacementType.ToString());
                        sw.WriteLine(sb.ToString());

                        sb.Clear();
                        sb.Append("RECEIVER").Append(':').Append(channelConfiguration.ReceiverId);
                        sw.WriteLine(sb.ToString());

                        sb.Clear();
                        sb.Append("RECEIVER COUNT").Append(':').Append(channelConfiguration.ReceiverCount);
                        sw.WriteLine(sb.ToString());

                        sb.Clear();
                        // Written with three decimals in invariant culture, so 0.25 becomes
                        // "0.250".
                        sb.Append("ANTENNA SEPARATION").Append(':').Append(channelConfiguration.RxTxSeparation.ConvertToInvariantCultureFormat("F3"));
                        sw.WriteLine(sb.ToString());

                        for (int i = 0; i < channelConfiguration.Count; ++i)
                        {
                            sb.Clear();
                            // Each row is "1" or "0", TAB, x, TAB, y, the form the loader's last
                            // state parses back.
                            sb.Append(channelConfiguration[i].Active ? "1" : "0").Append('\t').Append(channelConfiguration[i].XposRelative.ConvertToInvariantCultureFormat("F3")).Append('\t').Append(channelConfiguration[i].YposRelative.ConvertToInvariantCultureFormat("F3"));
                            sw.WriteLine(sb.ToString());
                        }

                        sw.Close();
                    }
                }

                // Runs after writing, so the files just saved are kept and only files of
                // configurations no longer in the list are deleted.
                var chcFiles = Directory.GetFiles(folder, "*.chc");
                if (chcFiles != null && chcFiles.Length > 0)
                {
                    foreach (var file in chcFiles)
                    {
                        // Matching is by Name, so the file of a configuration with an empty ID is
                        // kept even though it was not rewritten.
                        if (!channelConfigurations.Any(o => o.Name == Path.GetFileNameWithoutExtension(file)))
                        {
                            File.Delete(file);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                error = string.Format("Could not save channel configurations. Error:{0}", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                // Closes a writer left open when an exception interrupted a file.
                if (sw != null && sw.BaseStream != null && sw.BaseStream.CanWrite)
                    sw.Close();
            }
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Overwrites "wheels.cnf" in version 2 and keeps only defined (FromDefinition) wheels. The fields are
        /// tab-separated in the order the loader expects, so a wheel name must not contain a tab. A
        /// null or empty folder means the default folder.
        /// </summary>
        public static bool SaveWheelConfigurations(string folder, List<QuadaLor.Core.WheelInfo> wheelConfigurations, out string error)
        {
            error = null;
            StreamWriter sw = null;
            try
            {
                Logger.WriteLog(LogLevelEnum.Info, $"Writing wheel configurations:{wheelConfigurations.Count}");

                if (string.IsNullOrEmpty(folder))
                {
                    folder = Constants.FolderForWheelConfigurations;
                }

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Passing false overwrites the file, so wheels missing from the list disappear
                // from it.
                sw = new StreamWriter(Path.Combine(folder, "wheels.cnf"), false);
                sw.WriteLine("VERSION:2");
                // Rows follow the loader's field order: id, name, calibration, direction,
                // single-direction flag, calibration type. Other configuration types are not
                // written.
                foreach (var wi in wheelConfigurations.Where(x => x.ConfigurationType == ConfigurationTypeEnum.FromDefinition))
                {
                    StringBuilder sb = new StringBuilder();
                    sb.Clear();
                    // Calibration uses six invariant decimals. The bool is written as "True" or
                    // "False" and the enum by name, forms that bool.TryParse and Enum.TryParse
                    // read back.
                    sb.Append(wi.Id)
                        .Append('\t')
                        .Append(wi.Name).Append('\t')
                        .Append(wi.Calibration.ConvertToInvariantCultureFormat("F6"))
                        .Append('\t')
                        .Append(wi.Direction).Append('\t')
                        .Append(wi.OneDirectionalWheel).Append('\t')
                        .Append(wi.CalibrationType);

                    sw.WriteLine(sb.ToString());
                }
                sw.Close();
            }
            catch (Exception e)
            {
                error = string.Format("Could not save wheel configurations. Error:{0}", e.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, e);
            }
            finally
            {
                if (sw != null && sw.BaseStream != null && sw.BaseStream.CanWrite)
                    sw.Close();
            }
            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Applies the size delta, optional bold and optional centering to all four appearance
        /// states, so the label looks the same when disabled, hovered or pressed.
        /// </summary>
        public static void SetLabelStyle(LabelControl label, int fontSizeDelta, bool bold, bool center)
        {
            // The size delta replaces the previous value, while bold is OR-ed in. Passing false
            // therefore never removes existing bold, and center false leaves the alignment
            // unchanged.
            label.Appearance.FontSizeDelta = fontSizeDelta;
            label.AppearanceDisabled.FontSizeDelta = fontSizeDelta;
            label.AppearanceHovered.FontSizeDelta = fontSizeDelta;
            label.AppearancePressed.FontSizeDelta = fontSizeDelta;

            if (bold)
            {
                label.Appearance.FontStyleDelta |= FontStyle.Bold;
                label.AppearanceDisabled.FontStyleDelta |= FontStyle.Bold;
                label.AppearanceHovered.FontStyleDelta |= FontStyle.Bold;
                label.AppearancePressed.FontStyleDelta |= FontStyle.Bold;
            }

            if (center)
            {
                label.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
                label.AppearanceDisabled.TextOptions.HAlignment = HorzAlignment.Center;
                label.AppearanceHovered.TextOptions.HAlignment = HorzAlignment.Center;
                label.AppearancePressed.TextOptions.HAlignment = HorzAlignment.Center;
            }
        }

        public static bool IsTouchEnabled()
        {
            // True when the system metric at index 149 is greater than zero.
            return GetSystemMetrics(149) > 0;
        }

        public static void ForgetTaskResultButNotExceptions(this System.Threading.Tasks.Task task)
        {

        }

        /// <summary>
        /// One "key TAB value" line per entry, the form ConvertStringToDictionary reads back.
        /// </summary>
        public static string ConvertStringDictionaryToString(Dictionary<string, string> dictionary)
        {
            // A key containing a TAB, or a key or value containing '\n', does not survive the
            // round trip, because the reader splits on every newline and then on the first TAB. An
            // empty dictionary gives an empty string.
            return string.Join("\n", dictionary.Select(o => o.Key + "\t" + o.Value));
        }

        /// <summary>
        /// Reads what ConvertStringDictionaryToString wrote; lines without a TAB are skipped and a
        /// repeated key keeps its last value.
        /// </summary>
        public static Dictionary<string, string> ConvertStringToDictionary(string text)
        {
            var dictionary = new Dictionary<string, string>();
            // Splitting only on '\n' and trimming '\r' from values also accepts CRLF text; keys
            // are not trimmed.
            foreach (var line in text.Split('\n'))
            {
                var index = line.IndexOf('\t');
                // An empty input is one empty line with no TAB, so the result is an empty
                // dictionary.
                if (index >= 0)
                    dictionary[line.Substring(0, index)] = line.Substring(index + 1).TrimEnd('\r');
            }
            return dictionary;
        }
    }
}
