/*
 * Static helpers for the Talon UI. They read and write channel-array and wheel configurations as
 * small text files, propose project folders and names, fetch localized labels, keep per-receiver
 * default depth and point distance in user settings, size fonts and images for controls, and hold
 * a few shared flags and modes. LoadChannelConfigurations reads each .chc file one line per field,
 * in a fixed order, through ReadValue. When it has to replace a duplicate id, it calls
 * SaveChannelConfigurations to write the whole set back, and that save also deletes .chc files
 * that are not in the set. The wheel loader and saver share one wheels.cnf file. The two
 * per-receiver defaults are stored in Properties.Settings as string lists of id:value entries. The
 * flag masks, ApplicationMode and PixelFormat are mutable static fields, so every caller reads and
 * writes the same values.
 */
using DevExpress.XtraBars.Docking;
using DevExpress.XtraBars.Docking2010.Views;
using DevExpress.XtraBars.Docking2010.Views.Widget;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using QuadaLor.Core;
using QuadaLor.Language;
using RaptorData;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using ChannelConfigurationForArray = RaptorData.ChannelConfigurationForArray;
using MessageBox = System.Windows.Forms.MessageBox;
using Task = System.Threading.Tasks.Task;

namespace Talon
{
    /// <summary>
    /// Holds no per-call state; the only shared state is the public static fields in the Data
    /// Members region.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Win32 metric query used by IsTouchEnabled; it returns 0 when the requested metric is not
        /// available.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern int GetSystemMetrics(int nIndex);

        #region public methods

        /// <summary>
        /// Runs the action on the thread that owns obj. From another thread, Invoke marshals the
        /// call and blocks the caller until the action has finished on the owner thread. On the
        /// owner thread the action runs directly, which avoids a self-deadlocking Invoke.
        /// </summary>
        public static void InvokeIfRequired<T>(this T obj, Action<T> action) where T : ISynchronizeInvoke
        {
            if (obj.InvokeRequired)
            {
                // The return keeps the action from running a second time on the calling thread
                // after it has already run through Invoke.
                obj.Invoke(action, new object[] { obj });
                return;
            }
            action(obj);
        }

        /// <summary>
        /// Produces a deep copy by serializing the whole object graph to memory and reading it
        /// back. Every type in the graph must be marked serializable, or BinaryFormatter throws.
        /// </summary>
        public static T Clone<T>(T source)
        {
            using (var ms = new MemoryStream())
            {
                var bf = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
                bf.Serialize(ms, source);
                // Serialize leaves the stream positioned at its end, so it must be rewound before
                // Deserialize can read from the start.
                ms.Seek(0, SeekOrigin.Begin);
                return (T)bf.Deserialize(ms);
            }
        }

        /// <summary>
        /// Derives a project name from the first header file found in the directory by cutting off
        /// the last two underscore-separated parts of its name. Example: "Field_A_001_02" finds '_'
        /// at 11, then at 7, and returns "Field_A". With no header file, or with fewer than two
        /// underscores, the directory's own name is returned instead.
        /// </summary>
        public static string GetProjectNameFromDirectory(string directory)
        {
            // GetFiles does not guarantee an order, so when several header files exist, the name
            // comes from whichever one is listed first.
            string[] files = Directory.GetFiles(directory, "*." + Constants.HeaderFileExtension);
            if (files != null && files.Length > 0)
            {
                var name = Path.GetFileNameWithoutExtension(files[0]);
                int ll = name.Length;
                int count = 0;
                // Each pass searches backwards from just before the previous hit, so the second
                // pass finds the second-to-last underscore; a miss sets ll to -1 and ends the
                // loop.
                while (count < 2 && ll >= 0)
                {
                    ll = name.LastIndexOf('_', ll - 1, ll);
                    count++;
                }

                // Both underscores must have been found; for "Field_01" the second search gives
                // -1, and the code falls through to the directory name.
                if (count == 2 && ll >= 0)
                {
                    return name.Substring(0, ll);
                }
            }

            return Path.GetFileName(directory);
        }

        /// <summary>
        /// When auto-proposal is enabled, returns the project root joined with a folder name built
        /// from the optional pattern and the current time; otherwise returns the project root
        /// itself.
        /// </summary>
        public static string GetAutoProposedProjectDirectory()
        {
            if (Properties.Settings.Default.AutoProposeProjectName)
            {
                string projectNamePattern;
                if (string.IsNullOrEmpty(Properties.Settings.Default.ProjectNamePattern))
                {
                    // DateTime.Now.ToString() follows the current culture, so the text depends on
                    // regional settings; only colons and dashes are removed here, and spaces stay
                    // in the name.
                    projectNamePattern = $"{DateTime.Now.ToString().Replace(":", null).Replace("-", null)}";
                }
                else
                {
                    projectNamePattern = $"{Properties.Settings.Default.ProjectNamePattern}_{DateTime.Now.ToString().Replace(":", null).Replace("-", null)}";
                }

                // Splitting on the invalid file-name characters and joining with '_' turns each
                // remaining invalid character into an underscore, such as the slash in a culture
                // that uses it as the date separator.
                projectNamePattern = string.Join("_", projectNamePattern.Split(Path.GetInvalidFileNameChars()));
                // The result is a full path under ProjectRootPath; the folder itself is not
                // created here.
                projectNamePattern = Path.Combine(Properties.Settings.Default.ProjectRootPath, projectNamePattern);
                return projectNamePattern;
            }

            return Properties.Settings.Default.ProjectRootPath;
        }

        public static string GetGpsLevelName(GpsFixLevelsEnum gpsLevel)
        {
            // Looks up the localized name with the key GpsFixState_<enum name>_Text and appends
            // the numeric level. If the key is missing, GetString gives null, and the result is
            // just "(Level n)". A new ResourceManager is built on every call.
            string str = new System.Resources.ResourceManager("QuadaLor.Language.Resources", System.Reflection.Assembly.GetAssembly(typeof(QuadaLor.Language.Resources))).GetString($"GpsFixState_{gpsLevel}_Text") + $"(Level {(int)gpsLevel})";
            return str;
        }

        /// <summary>
        /// Same lookup scheme as GetGpsLevelName with the key UnitSystem_&lt;enum name&gt;_Text,
        /// and without a level suffix; a missing key returns null.
        /// </summary>
        public static string GetUnitSystemName(UnitSystemEnum unitSystem)
        {
            string str = new System.Resources.ResourceManager("QuadaLor.Language.Resources", System.Reflection.Assembly.GetAssembly(typeof(QuadaLor.Language.Resources))).GetString($"UnitSystem_{unitSystem}_Text");
            return str;
        }

        /// <summary>
        /// Reads the next line and returns the text after the colon if the part before it matches
        /// key. Because ReadLine only returns null at end of stream, the loop stops after the first
        /// line, so each call consumes exactly one line whether or not the key matches. Fields
        /// therefore have to appear in the exact order the callers ask for them.
        /// </summary>
        private static string ReadValue(StreamReader streamReader, string key)
        {
            string line = null;
            while (!streamReader.EndOfStream)
            {
                string tmpLine = streamReader.ReadLine();
                line = tmpLine;
                if (tmpLine != null) break;
            }

            if (line != null)
            {
                string[] words = line.Split(':');
                // The file side is upper-cased before comparing, so key must be passed in upper
                // case. A value that itself contains ':' splits into more than two parts and
                // yields null.
                if (words.Length == 2 && words[0].Trim().ToUpper() == key)
                {
                    // The value is returned untrimmed; the callers' TryParse and conversion
                    // helpers must cope with any surrounding spaces.
                    return words[1];
                }
            }

            return null;
        }

        /// <summary>
        /// Loads every .chc file in the folder into a channel configuration and always puts
        /// EmptyConfiguration first. Each file runs through steps 0 to 5 in order: id, placement
        /// type, receiver id, receiver count, separation or pole height, then channel rows. A step
        /// that fails records an error and stops that file. positionPoleHeight stays -1 unless a
        /// version 1 or 2 file sets it, and the last such file wins.
        /// </summary>
        public static List<IChannelConfigurationForArray> LoadChannelConfigurations(string folder, out double positionPoleHeight)
        {
            string error = null;
            positionPoleHeight = -1;
            // The placeholder entry sits at index 0 of the returned list even when the folder is
            // missing or holds no files.
            var result = new List<ChannelConfigurationForArray> { ChannelConfigurationForArray.EmptyConfiguration };
            StreamReader streamReader = null;
            bool reGenerateConfiguration = false;
            try
            {
                if (Directory.Exists(folder))
                {
                    var filter = "*.chc";
                    string[] files = Directory.GetFiles(folder, filter);
                    if (files != null && files.Length > 0)
                    {
                        string value;
                        // Tracks ids already loaded in this call, so a second file with the same
                        // id gets a fresh one.
                        HashSet<Guid> uniqueGuids = new HashSet<Guid>(); ;
                        foreach (string file in files)
                        {
                            var fullFileNameToRead = Path.Combine(folder, file);
                            streamReader = new StreamReader(fullFileNameToRead);
                            value = ReadValue(streamReader, "VERSION");
                            // A file whose first line does not carry an integer VERSION is skipped
                            // without any error.
                            if (int.TryParse(value, out var version))
                            {
                                // Version decides the layout of step 4: version 1 has only pole
                                // height, version 2 has separation and pole height, and version 3
                                // has only separation.
                                if (version >= 1 && version <= 3)
                                {
                                    int id = 0;
                                    ChannelConfigurationForArray config = null;

                                    // error is shared by all files. Once one file sets it, every
                                    // later file still reads its version line, but no steps run,
                                    // config stays null, and nothing more is added to the result.
                                    while (id != -1 && string.IsNullOrEmpty(error))
                                    {
                                        switch (id)
                                        {
                                            case 0:
                                                value = ReadValue(streamReader, Constants.IdWordInConfigFile);
                                                if (!string.IsNullOrEmpty(value) && Guid.TryParse(value, out var guid))
                                                {
                                                    if (guid == Guid.Empty)
                                                    {
                                                        // An empty id ends the file's steps with config
                                                        // still null, so the file is left out without
                                                        // setting an error.
                                                        id = -1;
                                                    }
                                                    else
                                                    {
                                                        // A duplicate id is replaced in memory, and
                                                        // reGenerateConfiguration later causes the whole set
                                                        // to be saved back so the new id is written to disk.
                                                        if (uniqueGuids.Contains(guid))
                                                        {
                                                            //this means that a duplicate guid is found. Will regenerate it
                                                            guid = Guid.NewGuid();
                                                            reGenerateConfiguration = true;
                                                        }
                                                        uniqueGuids.Add(guid);
                                                        // The configuration's name is the file name without
                                                        // extension; SaveChannelConfigurations uses that
                                                        // name to pick the file to write and to decide which
                                                        // files to delete.
                                                        config = new ChannelConfigurationForArray(guid, ConfigurationTypeEnum.File) { Name = Path.GetFileNameWithoutExtension(fullFileNameToRead) };
                                                    }
                                                }
                                                else
                                                {
                                                    // Setting error stops the step loop for this file,
                                                    // and config is then not added.
                                                    error += string.Format("Could not read channel ID value from file {0}. Read value:{1}.", file, value ?? "null");
                                                }
                                                break;
                                            case 1:
                                                var pos = streamReader.BaseStream.Position;
                                                // Files of the oldest layout have no CONFIG line, so
                                                // this read may consume the RECEIVER line instead.
                                                value = ReadValue(streamReader, "CONFIG");
                                                if (!string.IsNullOrEmpty(value) && Enum.TryParse(value, out ArrayPlacementTypeEnum arrayPlacementTypeEnum))
                                                {
                                                    config.ArrayPlacementType = arrayPlacementTypeEnum;
                                                }
                                                else
                                                {
                                                    config.ArrayPlacementType = ArrayPlacementTypeEnum.Square_4x1x2x2;//backwards compatible for 0.01
                                                    streamReader.DiscardBufferedData();
                                                    streamReader.BaseStream.Seek(0, SeekOrigin.Begin);
                                                    streamReader.ReadLine();
                                                    streamReader.ReadLine();
                                                }
                                                break;
                                            case 2:
                                                value = ReadValue(streamReader, "RECEIVER");
                                                if (!string.IsNullOrEmpty(value) && uint.TryParse(value, out var receiverId))
                                                {
                                                    config.ReceiverId = receiverId;
                                                }
                                                else
                                                {
                                                    error += string.Format("Could not read receiver ID from file {0}. Read value:{1}.", file, value ?? "null");
                                                }
                                                break;
                                            case 3:
                                                value = ReadValue(streamReader, "RECEIVER COUNT");
                                                if (!string.IsNullOrEmpty(value) && int.TryParse(value, out var receiverCount))
                                                {
                                                    config.ReceiverCount = receiverCount;
                                                }
                                                else
                                                {
                                                    error += string.Format("Could not read receiver count from file {0}. Read value:{1}.", file, value ?? "null");
                                                }
                                                break;
                                            case 4:
                                                // Versions 2 and 3 store the antenna separation,
                                                // parsed with the invariant culture, so "0.500"
                                                // reads the same under any regional settings.
                                                if (version >= 2)
                                                {
                                                    value = ReadValue(streamReader, "ANTENNA SEPARATION");
                                                    if (!string.IsNullOrEmpty(value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out var separation))
                                                    {
                                                        config.RxTxSeparation = separation;
                                                    }
                                                    else
                                                    {
                                                        error += string.Format("Could not read antenna separation from file {0}. Read value:{1}.", file, value ?? "null");
                                                    }
                                                }

                                                // Versions 1 and 2 store the pole height here; it is
                                                // reported through the out parameter, not on the
                                                // configuration.
                                                if (version <= 2)
                                                {
                                                    value = ReadValue(streamReader, "POLE POSITION HEIGHT");
                                                    if (!string.IsNullOrEmpty(value) && CoreService.TryConvertToDoubleFromInvariantCulture(value, out var height))
                                                    {
                                                        positionPoleHeight = height;
                                                    }
                                                    else
                                                    {
                                                        error += string.Format("Could not read position pole height from file {0}. Read value:{1}.", file, value ?? "null");
                                                    }
                                                }
                                                break;
                                            case 5:
                                                // Step 5 reads every remaining line as
                                                // active<TAB>x<TAB>y. Rows without exactly three
                                                // fields, or with unparsable numbers, are skipped
                                                // without an error. Any nonzero active byte marks
                                                // the channel active, so "1\t0.250\t-0.100" becomes
                                                // an active channel at (0.25, -0.1).
                                                while (!streamReader.EndOfStream)
                                                {
                                                    value = streamReader.ReadLine();
                                                    if (value != null)
                                                    {
                                                        var words = value.Split('\t');
                                                        if (words.Length == 3 && byte.TryParse(words[0], out var active) && CoreService.TryConvertToDoubleFromInvariantCulture(words[1], out var x) && CoreService.TryConvertToDoubleFromInvariantCulture(words[2], out var y))
                                                        {
                                                            var channelPositionsInfo = new ChannelPositionsInfo(x, y) { Active = active != 0 };
                                                            config.Add(channelPositionsInfo);
                                                        }
                                                    }
                                                }
                                                break;
                                            // After step 5 the index becomes 6 and lands here,
                                            // which ends the loop normally.
                                            default:
                                                id = -1;
                                                break;
                                        }

                                        // The index advances only while there is no error and no
                                        // stop request, so a failed step or an empty id ends the
                                        // file at that step.
                                        if (string.IsNullOrEmpty(error) && id != -1)
                                        {
                                            id++;
                                        }
                                    }

                                    // Only files that finished every step without an error reach
                                    // the result.
                                    if (config != null && string.IsNullOrEmpty(error))
                                    {
                                        result.Add(config);
                                    }
                                }
                                else
                                {
                                    // An out-of-range version overwrites error and is logged here.
                                    // Because error is shared, no later file is loaded either.
                                    error = string.Format("Invalid format of the channel configuration file {0}. File format:{1}", fullFileNameToRead, value);
                                    Logger.WriteLog(LogLevelEnum.Error, error);
                                }
                            }

                            streamReader.Close();
                        }

                        streamReader.Close();
                    }
                }
            }
            catch (Exception ex)
            {
                error = string.Format("Could not load channel configurations. Error:{0}", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
                // Any exception is logged and rethrown as a plain Exception that carries only the
                // message, so callers see the failure instead of a partial list.
                throw new Exception(error);
            }
            finally
            {
                if (streamReader != null && streamReader.BaseStream != null && streamReader.BaseStream.CanRead)
                {
                    streamReader.Close();
                }
            }

            // With an error, the partial result is still returned after logging. Without one, a
            // regenerated id causes a full save back.
            if (!string.IsNullOrEmpty(error))
            {
                Logger.WriteLog(LogLevelEnum.Error, "Error when reading channel configuration files:" + error);
            }
            else
            {
                //if there were IDs that were generated again
                //save back all configurations
                if (reGenerateConfiguration)
                {
                    // That save rewrites every loaded file in the version 3 layout, which has no
                    // pole height line. Its deletion step also removes .chc files that were not
                    // loaded, such as files with an empty id or an unreadable version.
                    SaveChannelConfigurations(folder, result.Cast<IChannelConfigurationForArray>().ToList(), out string _);
                }
            }

            var tmpResult = result.Cast<IChannelConfigurationForArray>().ToList();
            return tmpResult;
        }

        /// <summary>
        /// Reads wheels.cnf from the folder into a list of wheels. Returns an empty list when the
        /// folder or file is absent, and null when any field or format error was recorded or an
        /// exception was caught; error carries the last message.
        /// </summary>
        public static List<WheelInfo> LoadWheelConfigurations(string folder, out string error)
        {
            error = null;
            var result = new List<WheelInfo>();
            StreamReader streamReader = null;
            try
            {
                if (Directory.Exists(folder))
                {
                    var filter = "wheels.cnf";
                    string[] files = Directory.GetFiles(folder, filter);
                    // The file name is fixed, so the list is read only when exactly that one file
                    // matches.
                    if (files != null && files.Length == 1)
                    {
                        var fileName = Path.Combine(folder, files[0]);
                        streamReader = new StreamReader(fileName);
                        var value = ReadValue(streamReader, "VERSION");
                        // Version 1 stores the last field as true/false, and version 2 stores it
                        // as a WheelDirectionalTypes name.
                        if (value == "1" || value == "2")
                        {
                            string line;
                            const int iStartRowInFile = 2;
                            int iRow = iStartRowInFile;
                            while (streamReader.EndOfStream == false && (line = streamReader.ReadLine()) != null)
                            {
                                var words = line.Split('\t');
                                if (words != null && (words.Length == 4 || words.Length == 5))
                                {
                                    // A row with an unreadable id is dropped without a warning and
                                    // without an error.
                                    if (!Guid.TryParse(words[0], out var id))
                                    {
                                        continue;
                                    }

                                    var wheelInfo = new WheelInfo(id, ConfigurationTypeEnum.File) { Name = words[1] };

                                    // Parse failures below overwrite error but still add the
                                    // wheel; the non-empty error then makes the whole method
                                    // return null at the end.
                                    if (!CoreService.TryConvertToDoubleFromInvariantCulture(words[2], out wheelInfo.calibration))
                                    {
                                        error = string.Format("Could not read calibration value for wheel {0}. Read value:{1}", wheelInfo.Name, words[2] ?? "Nothing");
                                    }

                                    if (int.TryParse(words[3], out int tmpdir))
                                    {
                                        wheelInfo.Direction = (sbyte)tmpdir;
                                    }
                                    else
                                    {
                                        error = string.Format("Could not read direction value for wheel {0}. Read value:{1}", wheelInfo.Name, words[3] ?? "Nothing");
                                    }

                                    // The fifth field is optional; a four-field row keeps the
                                    // default for OneDirectionalWheel.
                                    if (words.Length > 4)
                                    {
                                        if (value == "1")
                                        {
                                            if (bool.TryParse(words[4], out bool b))
                                            {
                                                wheelInfo.OneDirectionalWheel = b;
                                            }
                                            else
                                            {
                                                error = string.Format("Could not read one directional value for wheel {0}. Read value:{1}", wheelInfo.Name, words[4] ?? "Nothing");
                                            }
                                        }
                                        else
                                        {
                                            if (Enum.TryParse(words[4], out WheelDirectionalTypes bb))
                                            {
                                                wheelInfo.OneDirectionalWheel = bb == WheelDirectionalTypes.OneDirectionalWheel ? true : false;
                                            }
                                            else
                                            {
                                                error = string.Format("Could not read one directional value for wheel {0}. Read value:{1}", wheelInfo.Name, words[4] ?? "Nothing");
                                            }
                                        }
                                    }

                                    // A wheel is added even when a later field failed; only the
                                    // final error check decides whether the list is returned.
                                    result.Add(wheelInfo);
                                }
                                else
                                {
                                    // Rows with a field count other than 4 or 5 are skipped with a
                                    // warning only, so they do not make the method return null.
                                    var str = string.Format("In file {0}: at row {1}. Mismatching number of fields. Should be 4!", fileName, iRow);
                                    Logger.WriteLog(LogLevelEnum.Warning, str);
                                }

                                iRow++;
                            }
                        }
                        else
                        {
                            error = string.Format("Invalid format of the wheel configuration file {0}. File format:{1}", fileName, value);
                            Logger.WriteLog(LogLevelEnum.Error, error);
                        }
                    }

                    // The reader is null when the file was not found, hence the null-conditional
                    // close.
                    streamReader?.Close();
                }
            }
            catch (Exception ex)
            {
                error = string.Format("Could not load wheel configurations. Error:{0}", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                if (streamReader != null && streamReader.BaseStream != null && streamReader.BaseStream.CanRead)
                {
                    streamReader.Close();
                }
            }

            // Any recorded error discards the whole list, even the wheels that were read
            // correctly.
            if (!string.IsNullOrEmpty(error))
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Looks up the measure depth for a receiver type in this order: the first settings entry
        /// "id:depth" whose id matches and whose value parses, then the CoreService defaults for
        /// that type, then 5. Example: with the entry "3:2.5", receiver 3 gets 2.5.
        /// </summary>
        public static double LoadDefaultDepthForReceiverId(uint receiverId)
        {
            if (Properties.Settings.Default.MeasureDepthInMeterPerReceiverType != null)
            {
                foreach (var item in Properties.Settings.Default.MeasureDepthInMeterPerReceiverType)
                {
                    var words = item.Split(':');
                    // Entries with more than one colon or a non-numeric id are ignored; an entry
                    // with a matching id but an unparsable value is skipped, and the search
                    // continues.
                    if (words.Length == 2 && uint.TryParse(words[0], out var id) && id == receiverId)
                    {
                        if (CoreService.TryConvertToDoubleFromInvariantCulture(words[1], out var depth1))
                        {
                            return depth1;
                        }
                    }
                }
            }

            // This fallback also covers receivers that the settings list does not mention.
            var defaultsPerReceiverId = CoreService.GetDefaultsForReceiverType(receiverId);
            if (defaultsPerReceiverId != null)
            {
                return defaultsPerReceiverId.MeasureDepthInMeter;
            }

            return 5;
        }

        /// <summary>
        /// Same lookup order as LoadDefaultDepthForReceiverId, but for point distance, with its own
        /// settings list and 5 as the final fallback.
        /// </summary>
        public static double LoadDefaultPointDistanceForReceiverId(uint receiverId)
        {
            if (Properties.Settings.Default.PointDistanceInMeterPerReceiverType != null)
            {
                foreach (var item in Properties.Settings.Default.PointDistanceInMeterPerReceiverType)
                {
                    var words = item.Split(':');
                    if (words.Length == 2 && uint.TryParse(words[0], out var id) && id == receiverId)
                    {
                        if (CoreService.TryConvertToDoubleFromInvariantCulture(words[1], out var distance1))
                        {
                            return distance1;
                        }
                    }
                }
            }

            var defaultsPerReceiverId = CoreService.GetDefaultsForReceiverType(receiverId);
            if (defaultsPerReceiverId != null)
            {
                return defaultsPerReceiverId.MeasurePointDistanceInMeter;
            }

            return 5;
        }

        /// <summary>
        /// Updates the shared CoreService defaults object for this receiver type, then rewrites the
        /// whole settings list from all receiver types and saves it. Nothing happens for receiver
        /// 0, for an unknown type, or when the value has not changed.
        /// </summary>
        public static void SaveDefaultMeasureDepthForReceiver(uint receiverId, double measureDepth)
        {
            if (receiverId != 0)
            {
                var defaults = CoreService.GetDefaultsForReceiverType(receiverId);
                if (defaults != null && defaults.MeasureDepthInMeter != measureDepth)
                {
                    defaults.MeasureDepthInMeter = measureDepth;
                    var saveCollection = new System.Collections.Specialized.StringCollection();
                    // Only positive depths are stored. A type with 0 or a negative value has no
                    // entry, and the loader falls back to CoreService for it.
                    var keyValues = CoreService.GetDefaultsForAllReceiverTypes().Where(o => o.Value.MeasureDepthInMeter > 0).Select(o1 => new { Id = o1.Key, Depth = o1.Value.MeasureDepthInMeter }).ToList();
                    // The invariant format keeps a decimal point, for example "3:2.5", which
                    // LoadDefaultDepthForReceiverId parses back the same way.
                    saveCollection.AddRange(keyValues.Select(o => $"{o.Id}:{o.Depth.ConvertToInvariantCultureFormat()}")
                       .ToArray());
                    // The whole collection is replaced, not appended to, so entries for types that
                    // CoreService no longer returns disappear from the settings.
                    Properties.Settings.Default.MeasureDepthInMeterPerReceiverType = saveCollection;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Same flow as SaveDefaultMeasureDepthForReceiver, but for point distance: it skips
        /// receiver 0, unknown types and unchanged values, and stores only positive distances as
        /// id:value strings.
        /// </summary>
        public static void SaveDefaultPointDistanceForReceiver(uint receiverId, double pointDistance)
        {
            if (receiverId != 0)
            {
                var defaults = CoreService.GetDefaultsForReceiverType(receiverId);
                if (defaults != null && defaults.MeasurePointDistanceInMeter != pointDistance)
                {
                    defaults.MeasurePointDistanceInMeter = pointDistance;
                    var saveCollection = new System.Collections.Specialized.StringCollection();
                    var keyValues = CoreService.GetDefaultsForAllReceiverTypes().Where(o => o.Value.MeasurePointDistanceInMeter > 0).Select(o1 => new { Id = o1.Key, Distance = o1.Value.MeasurePointDistanceInMeter }).ToList();
                    saveCollection.AddRange(keyValues.Select(o => $"{o.Id}:{o.Distance.ConvertToInvariantCultureFormat()}")
                       .ToArray());
                    Properties.Settings.Default.PointDistanceInMeterPerReceiverType = saveCollection;
                    Properties.Settings.Default.Save();
                }
            }
        }

        /// <summary>
        /// Scales the control's font so the text fills the given fraction of the client area left
        /// beside the image. Empty text returns the control's own font, and a non-positive scale
        /// returns null.
        /// </summary>
        public static Font GetFontToFitControl(Control ctrl, float percentageFreeSpace, string text, int imageWidth)
        {
            Font retVal = null;
            if (!string.IsNullOrEmpty(text))
            {
                // Example: percentage 0.8 on a client area of 270x60 with an image width of 20
                // gives an available space of 200x48.
                Size maxControlSpace = new Size((int)(percentageFreeSpace * (ctrl.ClientRectangle.Width - imageWidth)), (int)(percentageFreeSpace * ctrl.ClientRectangle.Height));
                using (var gr = ctrl.CreateGraphics())
                {
                    var stringSizeWhenNormalFont = gr.MeasureString(text, ctrl.Font);
                    // The smaller ratio wins so the text fits in both directions. With 200x48
                    // available and text measuring 100x20, the ratios are 2 and 2.4, so a 9pt font
                    // becomes 18pt.
                    var divider = Math.Min(maxControlSpace.Width / stringSizeWhenNormalFont.Width, maxControlSpace.Height / stringSizeWhenNormalFont.Height);
                    // The ratio is zero or negative when the available space collapses, for
                    // example a percentage of 0 or an image wider than the control.
                    if (divider > 0)
                    {
                        retVal = new Font(ctrl.Font.FontFamily, ctrl.Font.Size * divider);
                    }
                    gr.Dispose();
                }
            }
            else
            {
                retVal = ctrl.Font;
            }
            return retVal;
        }

        /// <summary>
        /// Picks an icon size from the control height. Above the 48x48 limit it uses 90 percent of
        /// the height, so a height of 100 gives 90. Below the limit it gives 48, and exactly at the
        /// limit it keeps 64.
        /// </summary>
        public static int GetImageHeight(int controlHeight)
        {
            var imageSize = 64;
            if (controlHeight > Constants.HeightLimitFor48x48Image)
            {
                imageSize = (int)(0.9 * controlHeight);
            }
            else if (controlHeight < Constants.HeightLimitFor48x48Image)
            {
                imageSize = 48;
            }
            else if (controlHeight < Constants.HeightLimitFor32x32Image)
            {
                imageSize = 32;
            }
            else if (controlHeight < Constants.HeightLimitFor16x16Image)
            {
                imageSize = 16;
            }

            return imageSize;
        }

        #endregion public methods

        #region save methods

        /// <summary>
        /// Writes each configuration with a non-empty id to &lt;Name&gt;.chc in the folder, in the
        /// version 3 layout that LoadChannelConfigurations reads step by step. It then deletes
        /// every .chc file whose name matches no configuration in the list. Returns false with a
        /// message in error when an exception occurs.
        /// </summary>
        public static bool SaveChannelConfigurations(string folder, List<IChannelConfigurationForArray> channelConfigurations, out string error)
        {
            error = null;
            StreamWriter streamWriter = null;
            Logger.WriteLog(LogLevelEnum.Info, string.Format("Writing channel configurations:{0}", channelConfigurations.Count));
            try
            {
                // Only null selects the default folder. An empty string goes on to the directory
                // calls, which throw, and the catch turns that into an error.
                if (folder == null)
                {
                    folder = Constants.FolderForChannelConfigurations;
                }

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // Each entry is cast to the concrete class; any other implementation of the
                // interface throws here and ends the save with an error.
                foreach (ChannelConfigurationForArray channelConfiguration in channelConfigurations)
                {
                    // An empty id marks the placeholder entry, and it is never written.
                    if (channelConfiguration.Id != Guid.Empty)
                    {
                        // The file name comes from Name alone, so two configurations with the same
                        // name end up in one file, and the later one wins.
                        streamWriter = new StreamWriter(Path.ChangeExtension(Path.Combine(folder, channelConfiguration.Name), "chc"));
                        var stringBuilder = new StringBuilder();
                        // The line order here must match the step order in
                        // LoadChannelConfigurations, because ReadValue reads exactly one line per
                        // field.
                        streamWriter.WriteLine("VERSION:3");
                        stringBuilder.Clear();
                        stringBuilder.Append(Constants.IdWordInConfigFile).Append(':').Append(channelConfiguration.Id);
                        streamWriter.WriteLine(stringBuilder.ToString());
                        stringBuilder.Clear();
                        stringBuilder.Append("CONFIG").Append(':').Append(channelConfiguration.ArrayPlacementType.ToString());
                        streamWriter.WriteLine(stringBuilder.ToString());
                        stringBuilder.Clear();
                        stringBuilder.Append("RECEIVER").Append(':').Append(channelConfiguration.ReceiverId);
                        streamWriter.WriteLine(stringBuilder.ToString());
                        stringBuilder.Clear();
                        stringBuilder.Append("RECEIVER COUNT").Append(':').Append(channelConfiguration.ReceiverCount);
                        streamWriter.WriteLine(stringBuilder.ToString());
                        stringBuilder.Clear();
                        // Separation and positions are written with three decimals in the
                        // invariant culture, for example "0.500", which the loader parses back
                        // regardless of regional settings.
                        stringBuilder.Append("ANTENNA SEPARATION").Append(':').Append(channelConfiguration.RxTxSeparation.ConvertToInvariantCultureFormat("F3"));
                        streamWriter.WriteLine(stringBuilder.ToString());
                        // One tab-separated row per channel, with the active flag written as 1 or
                        // 0, matching the format read in step 5 of the loader.
                        for (int i = 0; i < channelConfiguration.Count; i++)
                        {
                            stringBuilder.Clear();
                            stringBuilder.Append(channelConfiguration[i].Active ? "1" : "0").Append('\t')
                               .Append(channelConfiguration[i].XposRelative.ConvertToInvariantCultureFormat("F3")).Append('\t')
                               .Append(channelConfiguration[i].YposRelative.ConvertToInvariantCultureFormat("F3"));
                            streamWriter.WriteLine(stringBuilder.ToString());
                        }

                        streamWriter.Close();
                    }
                }

                // Files are matched by name against the list just written, so removing a
                // configuration from the list and saving deletes its file.
                var filesFromFolder = Directory.GetFiles(folder, "*.chc");
                if (filesFromFolder!=null && filesFromFolder.Length>0)
                {
                    foreach (var file in filesFromFolder)
                    {
                        // A file is kept when any entry carries its name, including entries with
                        // an empty id, which are not written themselves.
                        if (!channelConfigurations.Any(o=>o.Name== Path.GetFileNameWithoutExtension(file)))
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
                if (streamWriter != null && streamWriter.BaseStream != null && streamWriter.BaseStream.CanWrite)
                {
                    streamWriter.Close();
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Rewrites wheels.cnf with every wheel whose configuration type is File. Returns false
        /// with a message in error when an exception occurs.
        /// </summary>
        public static bool SaveWheelConfigurations(string folder, List<WheelInfo> wheelConfigurations, out string error)
        {
            error = null;
            StreamWriter streamWriter = null;
            try
            {
                Logger.WriteLog(LogLevelEnum.Info, string.Format("Writing wheel configurations:{0}", wheelConfigurations.Count));
                // Both null and empty select the default folder here.
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Constants.FolderForWheelConfigurations;
                }

                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                // append false truncates the existing file, so wheels left out of the list are
                // removed from it.
                streamWriter = new StreamWriter(Path.Combine(folder, "wheels.cnf"), false);
                // Version 1 matches the last field written below: Append(bool) gives "True" or
                // "False", which the loader's version 1 branch parses with bool.TryParse.
                streamWriter.WriteLine("VERSION:1");
                foreach (var wheelInfo in wheelConfigurations)
                {
                    // Wheels of other configuration types are left out of the file.
                    if (wheelInfo.ConfigurationType == ConfigurationTypeEnum.File)
                    {
                        var stringBuilder = new StringBuilder();
                        stringBuilder.Clear();
                        // The five tab-separated fields follow the loader's order: id, name,
                        // calibration with six decimals in the invariant culture, direction as a
                        // signed number, and the one-direction flag.
                        stringBuilder.Append(wheelInfo.Id).Append('\t')
                           .Append(wheelInfo.Name).Append('\t')
                           .Append(wheelInfo.Calibration.ConvertToInvariantCultureFormat("F6")).Append('\t')
                           .Append(wheelInfo.Direction).Append('\t')
                           .Append(wheelInfo.OneDirectionalWheel);
                        streamWriter.WriteLine(stringBuilder.ToString());
                    }
                }

                streamWriter.Close();
            }
            catch (Exception ex)
            {
                error = string.Format("Could not save wheel configurations. Error:{0}", ex.Message);
                Logger.WriteLog(LogLevelEnum.Error, error, ex);
            }
            finally
            {
                if (streamWriter != null && streamWriter.BaseStream != null && streamWriter.BaseStream.CanWrite)
                {
                    streamWriter.Close();
                }
            }

            return string.IsNullOrEmpty(error);
        }

        /// <summary>
        /// Applies the same size delta, and optionally bold and centering, to the normal, disabled,
        /// hovered and pressed appearances, so the label keeps its look in every state. Passing
        /// false for bold or center leaves those settings as they were.
        /// </summary>
        public static void SetLabelStyle(LabelControl label, int fontSizeDelta, bool bold, bool center)
        {
            label.Appearance.FontSizeDelta = fontSizeDelta;
            label.AppearanceDisabled.FontSizeDelta = fontSizeDelta;
            label.AppearanceHovered.FontSizeDelta = fontSizeDelta;
            label.AppearancePressed.FontSizeDelta = fontSizeDelta;
            if (bold)
            {
                // OR-ing adds Bold while keeping any style flags already set, such as Italic.
                label.Appearance.FontStyleDelta = label.Appearance.FontStyleDelta | FontStyle.Bold;
                label.AppearanceDisabled.FontStyleDelta = label.AppearanceDisabled.FontStyleDelta | FontStyle.Bold;
                label.AppearanceHovered.FontStyleDelta = label.AppearanceHovered.FontStyleDelta | FontStyle.Bold;
                label.AppearancePressed.FontStyleDelta = label.AppearancePressed.FontStyleDelta | FontStyle.Bold;
            }

            if (center)
            {
                label.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                label.AppearanceDisabled.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                label.AppearanceHovered.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
                label.AppearancePressed.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            }
        }

        #endregion save methods

        #region UI Operational Methods

        /// <summary>
        /// Reports touch support when the system metric queried here is positive; GetSystemMetrics
        /// returns 0 when it cannot supply the metric.
        /// </summary>
        public static bool IsTouchEnabled()
        {
            var result = GetSystemMetrics(149) > 0;
            return result;
        }

        #endregion UI Operational Methods

        #region Other

        public static void ForgetTaskResultButNotExceptions(this Task task)
        {
        }

        #endregion

        #region Data Members

        /// <summary>
        /// Static initializers run in textual order, and each mask is built from the previous one:
        /// CreateMask() gives 1, and CreateMask(previous) doubles it, so the four flags are 1, 2, 4
        /// and 8. These are non-readonly fields, so reordering or reassigning them changes the bit
        /// values.
        /// </summary>
        public static int RadarGramDisabledFlag = System.Collections.Specialized.BitVector32.CreateMask();
        public static int MapDisabledFlag = System.Collections.Specialized.BitVector32.CreateMask(RadarGramDisabledFlag);
        public static int NoWheelPosFromTraceFlag = System.Collections.Specialized.BitVector32.CreateMask(MapDisabledFlag);
        public static int WriteTraceAndWheelTicksFlag = System.Collections.Specialized.BitVector32.CreateMask(NoWheelPosFromTraceFlag);
        /// <summary>
        /// Process-wide mode that every caller reads and writes directly; it starts as MeasureOnly.
        /// </summary>
        public static ApplicationModeEnum ApplicationMode = ApplicationModeEnum.MeasureOnly;
        /// <summary>
        /// Shared pixel format, initially 24 bits per pixel RGB, that any code in the process can
        /// read or replace.
        /// </summary>
        public static System.Drawing.Imaging.PixelFormat PixelFormat = System.Drawing.Imaging.PixelFormat.Format24bppRgb;

        #endregion Data Members

    }
}
