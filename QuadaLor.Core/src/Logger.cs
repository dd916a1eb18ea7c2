/*
 * Static wrapper around NLog that writes to one size-limited log file under the user's local
 * application data folder, named after the entry assembly. Initialize installs the file target,
 * and WriteLog then routes messages by level; the other helpers delete, copy or read the end of
 * that log. DebugLogLevel is a separate flag mask that callers test through ShallLevelBeLogged
 * before preparing costly debug output, and it does not filter WriteLog.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text;

using NLog;
using NLog.Config;
using NLog.Targets;

namespace QuadaLor.Core
{
    public sealed class Logger
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public static DebugLoggingLevelsEnum DebugLogLevel = DebugLoggingLevelsEnum.None;

        /// <summary>
        /// Builds the path from LocalApplicationData, then the entry assembly name, then the "log
        /// files" folder, then log.txt; Initialize, DeleteLogFiles and GetLastLogFile all use this
        /// same path.
        /// </summary>
        private static string FileNameForLogging
        {
            get
            {
                AssemblyName assemblyName = Assembly.GetEntryAssembly().GetName();
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), assemblyName.Name, "log files", "log.txt");
            }
        }


        /// <summary>
        /// Deletes every file directly inside the log folder; subfolders and the folder itself
        /// stay.
        /// </summary>
        public static void DeleteLogFiles()
        {
            string directoryName = Path.GetDirectoryName(FileNameForLogging);
            if (Directory.Exists(directoryName))
            {
                string[] filesToDelete = Directory.GetFiles(directoryName);
                foreach (string fileName in filesToDelete)
                {
                    File.Delete(fileName);
                }
            }
        }
        /// <summary>
        /// Copies the current log into destinationFolder as log.txt. File.Copy does not overwrite,
        /// so an existing log.txt there ends up as the exception message in error. When the log or
        /// the folder is missing nothing is copied and error stays null.
        /// </summary>
        public static void GetLastLogFile(string destinationFolder, out string error)
        {
            error = null;
            string sourceFile = FileNameForLogging;
            if (File.Exists(sourceFile) && Directory.Exists(destinationFolder))
            {
                try
                {
                    string fileDest = Path.Combine(destinationFolder, "log.txt");
                    File.Copy(sourceFile, fileDest);
                }
                catch (Exception ex)
                {
                    error = ex.Message;
                }

            }
        }
        /// <summary>
        /// Check in advance if this level is set for what to log.
        /// If log information is preparing information that is
        /// heavy to read from system information, this can
        /// be skipped if not defined.
        /// </summary>
        /// <param name="level"></param>
        /// <returns></returns>
        public static bool ShallLevelBeLogged(DebugLoggingLevelsEnum level)
        {
            // Treats the levels as bit flags and returns true when any bit of level is also set in
            // DebugLogLevel.
            return (DebugLogLevel & level) != 0;
        }

        /// <summary>
        /// Only Info, Warning and Error are handled; any other LogLevelEnum value writes nothing.
        /// The Is...Enabled checks follow the rules installed by Initialize.
        /// </summary>
        public static void WriteLog(LogLevelEnum logLevel, string message)
        {
            switch (logLevel)
            {
                case LogLevelEnum.Info:
                    if (logger.IsInfoEnabled)
                    {
                        logger.Info(message);
                    }
                    break;

                case LogLevelEnum.Warning:
                    if (logger.IsWarnEnabled)
                    {
                        logger.Warn(message);
                    }
                    break;

                case LogLevelEnum.Error:
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error(message);
                    }
                    break;
            }
        }

        public static void WriteLog(LogLevelEnum logLevel, string description, Exception ex)
        {
            // ex must not be null, since its Message is read unconditionally; the inner exception
            // appears through its ToString form.
            string builtUpMessage = string.Format("{0}\nMessage:{1}. Inner exception:{2}\nStack trace:{3}",
                description ?? "", ex.Message, ex.InnerException, ex.StackTrace);

            switch (logLevel)
            {
                case LogLevelEnum.Info:
                    if (logger.IsInfoEnabled)
                    {
                        logger.Info(builtUpMessage);
                    }
                    break;

                case LogLevelEnum.Warning:
                    if (logger.IsWarnEnabled)
                    {
                        logger.Warn(builtUpMessage);
                    }
                    break;

                case LogLevelEnum.Error:
                    if (logger.IsErrorEnabled)
                    {
                        logger.Error(builtUpMessage);
                    }
                    break;
            }
        }
        /// <summary>
        /// Replaces the whole NLog configuration with one file target that accepts every level; the
        /// file rolls over above 5 MB (1024 * 1024 * 5 = 5,242,880 bytes) and at most five archives
        /// are kept.
        /// </summary>
        public static void Initialize()
        {
            var config = new LoggingConfiguration();

            string filename = FileNameForLogging;
            var target = new FileTarget("TalonLog"){
                FileName = filename,
                Layout = "${longdate} ${level} ${message}  ${exception}",
                ArchiveAboveSize = 1024 * 1024 * 5,
                MaxArchiveFiles = 5
            };
            
            config.AddTarget(target);
            config.AddRuleForAllLevels(target);

            LogManager.Configuration = config;
        }


        /// <summary>
        /// Returns the text after the numberOfTokens-th separator counted from the end of the file,
        /// scanning backwards one character width at a time. Example with UTF-8, a newline
        /// separator, the six-byte file a\nb\nc\n and numberOfTokens 2: offset 5 is the first match
        /// and offset 3 the second. The read leaves the stream at offset 4, so c\n is returned.
        /// Fewer matches return the whole file, and a null or missing path returns null.
        /// </summary>
        public static string ReadEndTokens(string path, long numberOfTokens, Encoding encoding, string tokenSeparator)
        {
            int sizeOfChar = encoding.GetByteCount("\n");
            byte[] buffer = encoding.GetBytes(tokenSeparator);

            if (path != null && File.Exists(path))
            {
                using (FileStream fs = new FileStream(path, FileMode.Open))
                {
                    long tokenCount = 0;
                    // Scanning stops at this bound, a byte offset counted from the end of the
                    // file.
                    long endPos = fs.Length;

                    for (long position = sizeOfChar; position < endPos; position += sizeOfChar)
                    {
                        fs.Seek(-position, SeekOrigin.End);
                        fs.Read(buffer, 0, buffer.Length);

                        if (encoding.GetString(buffer) == tokenSeparator)
                        {
                            tokenCount++;
                            if (tokenCount == numberOfTokens)
                            {
                                byte[] returnBuffer = new byte[fs.Length - fs.Position];
                                fs.Read(returnBuffer, 0, returnBuffer.Length);
                                return encoding.GetString(returnBuffer);
                            }
                        }
                    }

                    // handle case where number of tokens in file is less than numberOfTokens
                    fs.Seek(0, SeekOrigin.Begin);
                    buffer = new byte[fs.Length];
                    fs.Read(buffer, 0, buffer.Length);
                    return encoding.GetString(buffer);
                }
            }

            return null;
        }
    }
}
