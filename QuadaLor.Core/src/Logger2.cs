/*
 * Sets up NLog once per process to write every level to a size-limited log file under the user's
 * local application data folder, then sends Info, Warning and Error messages to it. The static
 * constructor builds the configuration before any instance exists, and each new instance writes a
 * version banner taken from the entry assembly's file version. The debug level is a flag set: it
 * is copied to Logger.DebugLogLevel and announced through PropertyChanged when it changes, and
 * ShallLog tests individual flags against it.
 */
using System.ComponentModel;
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using NLog;
using NLog.Config;
using NLog.Targets;

namespace QuadaLor.Core {
    public class Logger2 : ILogger, INotifyPropertyChanged
    {
        /// <summary>
        /// Runs before the first instance is built, so the file target is already in place when the
        /// logger field on each instance is created.
        /// </summary>
        static Logger2()
        {
            Initialize();
        }

        private readonly NLog.Logger _logger = LogManager.GetCurrentClassLogger();

        private DebugLoggingLevelsEnum _debugLogLevel;

        public Logger2()
        {
            var appEntryAssembly = Assembly.GetEntryAssembly();
            if (appEntryAssembly != null)
            {
                var assemblyPath = appEntryAssembly.Location;
                var assemblyVersion = "< not found >";
                if (File.Exists(assemblyPath))
                {
                    var assemblyInfo = FileVersionInfo.GetVersionInfo(assemblyPath);
                    if (assemblyInfo.FileVersion != null)
                    {
                        assemblyVersion = assemblyInfo.FileVersion;
                    }
                }

                // The blank lines around the banner set each new instance's output apart in the
                // shared log file.
                WriteLog(LogLevelEnum.Info, "");
                WriteLog(LogLevelEnum.Info, "------- version: " + assemblyVersion + " -------");
                WriteLog(LogLevelEnum.Info, "");
            }
        }

        public DebugLoggingLevelsEnum DebugLogLevel
        {
            get => _debugLogLevel;
            set
            {
                // Only a real change updates the field, copies the value to Logger.DebugLogLevel
                // and raises PropertyChanged.
                if (value != _debugLogLevel)
                {
                    _debugLogLevel = value;
                    Logger.DebugLogLevel = value;
                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("DebugLogLevel"));
                }
            }
        }

        private static string _fileName;
        public string LogFileName => _fileName;

        public event PropertyChangedEventHandler PropertyChanged;

        public bool ShallLog(DebugLoggingLevelsEnum debugOption)
        {
            // Bitwise test: if the level holds flags 0b0101, an option of 0b0100 gives a nonzero
            // result and returns true. An option of 0 always returns false.
            return (DebugLogLevel & debugOption) != 0;
        }

        public void WriteLog(LogLevelEnum logLevel, string message, Exception ex = null)
        {
            if (ex != null)
            {
                // Exception details are added to the message text itself, and the inner exception
                // appears through its string form.
                message = $"{message}" + $"\nMessage:{ex.Message}. " + $"Inner exception:{ex.InnerException}" + $"\nStack trace:{ex.StackTrace}";
            }

            // A level without a case here writes nothing.
            switch (logLevel)
            {
                case LogLevelEnum.Info:
                    if (_logger.IsInfoEnabled)
                    {
                        _logger.Info(message);
                    }

                    break;
                case LogLevelEnum.Warning:
                    if (_logger.IsWarnEnabled)
                    {
                        _logger.Warn(message);
                    }

                    break;
                case LogLevelEnum.Error:
                    if (_logger.IsErrorEnabled)
                    {
                        _logger.Error(message);
                    }

                    break;
            }
        }

        private static void Initialize()
        {
            var config = new LoggingConfiguration();

            // Write to a file
            var assembly = Assembly.GetEntryAssembly();
            // With no entry assembly, no configuration is set, and _fileName stays null, so
            // LogFileName returns null.
            if (assembly != null)
            {
                var an = assembly.GetName();
                // Builds the path as local application data, then the assembly name, then "log
                // files" and finally log.txt.
                var fileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), an.Name, "log files", "log.txt");
                var path = Path.GetDirectoryName(fileName);

                // If directory does not exist, create it.
                if (!Directory.Exists(path))
                {
                    Directory.CreateDirectory(path);
                }

                // The file is archived once it grows past 5 MB (5 × 1024 × 1024 = 5,242,880
                // bytes), and at most five archive files are kept.
                var fileTarget = new FileTarget("TalonLog")
                {
                    FileName = fileName,
                    Layout = "${longdate} ${level} ${message}  ${exception}",
                    ArchiveAboveSize = 5 * 1024*1024L, //5MB
                    MaxArchiveFiles = 5

                };
                _fileName = fileName;

                config.AddTarget(fileTarget);
                // Apply config           
                config.AddRuleForAllLevels(fileTarget); // all to file
                // This assignment replaces any configuration NLog held before.
                LogManager.Configuration = config;
            }
        }

      
    }
}
