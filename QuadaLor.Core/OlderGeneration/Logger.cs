/*
 * Routes log messages through one static NLog logger. Initialize builds a configuration with a
 * single file target and a rule that sends every level to it; messages written before that follow
 * whatever NLog configuration is already active. WriteLog maps LogLevelEnum to NLog's Info, Warn
 * or Error and writes only when that level is enabled. Its overload folds an exception's message,
 * inner exception and stack trace into the text. LogLevelInformation with ShallLevelBeLogged is a
 * separate switch for optional categories that callers check themselves; it does not affect
 * WriteLog.
 */
using System;
using NLog;
using NLog.Config;
using NLog.Targets;
using System.Reflection;

namespace QuadaLor.Core
{
    /// <summary>
    /// None has no case in WriteLog, so a message at that level is never written.
    /// </summary>
    public enum LogLevelEnum
    {
        None, Info, Warning, Error
    }

    public sealed class Logger
    {
        [Flags]
        public enum LogLevelInformationEnum
        {
          None= 0,
          Basic = 0x00000001,
          WheelCalibrationChanges=0x00000002
        }

        public static LogLevelInformationEnum LogLevelInformation = LogLevelInformationEnum.None;

        private static NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public static bool ShallLevelBeLogged(LogLevelInformationEnum level)
        {
            // Returns true only if at least one requested bit is on. For example, with Basic |
            // WheelCalibrationChanges (3), asking for WheelCalibrationChanges (2) gives 3 & 2 = 2,
            // which is true; asking for None is always false.
            return LogLevelInformation != LogLevelInformationEnum.None && (LogLevelInformation & level) != LogLevelInformationEnum.None;
        }

        public static void WriteLog(LogLevelEnum logLevel, string message)
        {

            switch (logLevel)
            {
                case LogLevelEnum.Info:
                    {
                        if (logger.IsInfoEnabled)
                        {
                            logger.Info(message);
                        }
                        break;
                    }
                case LogLevelEnum.Warning:
                    {
                        if (logger.IsWarnEnabled)
                        {
                            logger.Warn(message);
                        }
                        break;
                    }
                case LogLevelEnum.Error:
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(message);
                        }
                        break;
                    }
            }
        }

        public static void WriteLog(LogLevelEnum logLevel, string description, Exception ex)
        {
            // A null description becomes empty, and a null InnerException formats as empty text,
            // so the layout always keeps its four parts.
            string message = string.Format("{0}\nMessage:{1}. Inner exception:{2}\nStack trace:{3}",
                description ?? "", ex.Message, ex.InnerException, ex.StackTrace);

            switch (logLevel)
            {
                case LogLevelEnum.Info:
                    {
                        if (logger.IsInfoEnabled)
                        {
                            logger.Info(message);
                        }
                        break;
                    }
                case LogLevelEnum.Warning:
                    {
                        if (logger.IsWarnEnabled)
                        {
                            logger.Warn(message);
                        }
                        break;
                    }
                case LogLevelEnum.Error:
                    {
                        if (logger.IsErrorEnabled)
                        {
                            logger.Error(message);
                        }
                        break;
                    }
            }
        }

        public static void Initialize()
        {
          var config = new LoggingConfiguration();
          var applicationAssemblyName= Assembly.GetEntryAssembly().GetName();
            // The file goes to <LocalApplicationData>/<entry assembly name>/log files/log.txt, and
            // each line holds the date, level, message and exception.
            var logfile = new FileTarget("TalonLog")
            {
                FileName=  "${specialfolder:folder=LocalApplicationData}/" +
                           $"{applicationAssemblyName.Name}/log files/log.txt",
                Layout = @"${longdate} ${level} ${message}  ${exception}"
            };
            config.AddTarget(logfile);
            config.AddRuleForAllLevels(logfile);
            // Assigning the configuration replaces any earlier one and reconfigures loggers
            // already created, including the static one above.
            NLog.LogManager.Configuration = config;
        }
    }

}
