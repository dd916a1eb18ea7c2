using System;
using System.ComponentModel;

namespace QuadaLor.Core
{
    /// <summary>
    /// Logger interface
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Raised when logger settings such as the debug level change.
        /// </summary>
        event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Gets or sets the list of currently set log levels which are in use
        /// </summary>
        DebugLoggingLevelsEnum DebugLogLevel { get; set; }

        /// <summary>
        /// Full name of the file the logger currently writes to.
        /// </summary>
        string LogFileName { get; }

        /// <summary>
        /// Returns true if debugoption is set
        /// </summary>
        /// <param name="debugOption"></param>
        /// <returns></returns>
        bool ShallLog(DebugLoggingLevelsEnum debugOption);

        /// <summary>
        /// Method to write log according to log level.
        /// </summary>
        /// <param name="logLevel">Log level</param>
        /// <param name="message">Message string</param>
        /// <param name="ex">An exception if any - if exists, stack trace is put automatically at the end</param>
        void WriteLog(LogLevelEnum logLevel, string message, Exception ex = null);
    }
}
