using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using com.renbeNor.aware.domain;
using com.renbeNor.aware.exceptions;

namespace com.renbeNor.aware
{
    /// <summary>Provides logging capabilities for Aware's development and testing.</summary>
    public class Log
    {
        /// <summary>Registers a new instance of Log.</summary>
        private Log()
        {
            // Statics are set up once per instance lifetime. Dispose clears the flag, so the next
            // instance recomputes the path and clears any stale failure text.
            if (!_staticsInitialized)
            {
                // This must run before anything below reads _logFilePath.
                InitializeStatics();
            }

            // logging stays off until the log file is ready
            _logSwitch.Level = TraceLevel.Off;

            // need to know the folder the file will go into, so go ahead and create it
            try
            {
                // CreateDirectory succeeds without change when the folder already exists, so this
                // runs on every construction.
                Directory.CreateDirectory(Path.GetDirectoryName(_logFilePath));
            }
            catch (Exception createException)
            {
                // On any setup failure the constructor returns early. The switch stays Off and
                // _logFile stays null, so writes go only to the diagnostics trace. GetInstance
                // turns this text into the exception.
                _logFailure = "Couldn't create the parent directory for '" + _logFilePath
                    + "'.  No application logging will occur until this "
                    + "problem is fixed.  The operating system reported the following error: "
                    + createException.Message;
                return;
            }

            // setup log file.  first, make sure that there isn't any existing one
            if (File.Exists(_logFilePath))
            {
                try
                {
                    // Each new instance starts a fresh file, so the previous run's log is lost.
                    File.Delete(_logFilePath);
                }
                catch (Exception deleteException)
                {
                    _logFailure = "Couldn't delete the existing log file at '" + _logFilePath
                        + "'.  No application logging will occur until this "
                        + "problem is fixed.  The operating system reported the following error: "
                        + deleteException.Message;
                    return;
                }
            }

            // now create our writable file
            try
            {
                // FileShare.ReadWrite lets other processes open and read the log while this stream
                // holds it.
                _logFile = new FileStream(_logFilePath, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
            }
            catch (Exception createException)
            {
                _logFailure = "Couldn't create a log file at '" + _logFilePath
                    + "'.  No application logging will occur until this "
                    + "problem is fixed.  The operating system reported the following error: "
                    + createException.Message;
                return;
            }

            // determine the tracelevel - default to 'warning'.
            bool invalidLevelFound = false;

            // The level is raised only after the file is open. A missing or unrecognised value
            // keeps the Warning default.
            _logSwitch.Level = DetermineTraceLevel(ref invalidLevelFound);

            if (invalidLevelFound)
            {
                // This is written after the level is set, so it reaches the file at the Warning
                // default.
                LogWarning(ILLEGAL_LOGLEVEL_WARNING);
            }
        }

        /// <summary>Cleans up and destroys the singleton Log instance.</summary>
        public void Dispose()
        {
            // Synchronized instance methods lock on this same object, so no write can run while
            // the file is being closed.
            lock (this)
            {
                if (_logFile != null)
                {
                    _logFile.Close();
                    _logFile = null;
                }

                // ensure that statics get reinitialized
                _staticsInitialized = false;

                // and now the instance is gone
                _instance = null;
            }
        }

        /// <summary>Gets the Singleton instance of Log.</summary>
        /// <returns>the Singleton instance of Log.</returns>
        public static Log GetInstance()
        {
            // This serialises creation, so two first callers cannot build two instances.
            lock (typeof(Log))
            {
                if (_instance == null)
                {
                    // create the log
                    _instance = new Log();

                    // _instance is already assigned, so this exception is thrown only on the first
                    // call. Later calls return the instance, which writes only to the trace.
                    if (_logFailure != null)
                    {
                        // format and throw exception
                        string message = _logFailure;

                        // set member var to null so logger may be reused
                        _logFailure = null;

                        throw new WarningException(message);
                    }
                }

                return _instance;
            }
        }

        /// <summary>Writes a message to the log file at Error level and includes an indented stack trace.</summary>
        /// <param name="message">the message to be logged</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void LogError(string message)
        {
            // parameter sanity
            FatalException.CheckNullArgs(new object[] { message });

            // log the error
            WriteLogMessage(_logSwitch.TraceError, message, ERROR_LOG_LEVEL_TEXT);

            // and now the stack
            StringBuilder stackTrace = new StringBuilder();
            // The true argument asks for file and line details where symbols are available. Frame
            // 0 is LogError itself.
            StackTrace trace = new StackTrace(true);

            int frameCount = trace.FrameCount;
            for (int frameIndex = 0; frameIndex < frameCount; frameIndex++)
            {
                StackFrame frame = trace.GetFrame(frameIndex);
                stackTrace.Append("    ");
                stackTrace.Append(frame.ToString());
            }

            // The stack uses the same Error switch as the line above, so it appears whenever that
            // line does.
            WriteLogFollowOnMessage(_logSwitch.TraceError, stackTrace.ToString());
        }

        /// <summary>Writes a message to the log file at Warning level.</summary>
        /// <param name="message">the message to be logged</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void LogWarning(string message)
        {
            // parameter sanity
            FatalException.CheckNullArgs(new object[] { message });

            // This goes through the Warning switch, so it is written at the Warning, Action and
            // Info levels but not at Error.
            WriteLogMessage(_logSwitch.TraceWarning, message, WARNING_LOG_LEVEL_TEXT);
        }

        /// <summary>Writes a message to the log file at Info level.</summary>
        /// <param name="message">the message to be logged</param>
        /// <param name="indentation">number of spaces to indent the message by.</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void LogInfo(string message, int indentation)
        {
            // parameter sanity
            FatalException.CheckNullArgs(new object[] { message });

            // Info messages use TraceVerbose, so they are written only when the level text is
            // Info.
            WriteLogMessage(_logSwitch.TraceVerbose, message, INFO_LOG_LEVEL_TEXT, indentation);
        }

        /// <summary>Writes a message to the log file at Info level.</summary>
        /// <param name="message">the message to be logged</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void LogInfo(string message)
        {
            // Zero indentation gives a leader with the full date, not just the time.
            LogInfo(message, 0);
        }

        /// <summary>Writes an action description to the log, typically associated with a UI action.</summary>
        /// <param name="message">the message to be logged</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void LogAction(string message)
        {
            // parameter sanity
            FatalException.CheckNullArgs(new object[] { message });

            // Action uses TraceInfo, so it sits between Warning and Info in the filtering order.
            WriteLogMessage(_logSwitch.TraceInfo, message, ACTION_LOG_LEVEL_TEXT);
        }

        /// <summary>Sends a debug-level message to the log.</summary>
        /// <param name="initials">The developer's initials.</param>
        /// <param name="message">the message to be logged</param>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void LogDebug(string initials, string message)
        {
            // parameter sanity
            FatalException.CheckNullArgs(new object[] { initials, message });
        }

        /// <summary>Initializes the static log failure and log file path variables.</summary>
        private void InitializeStatics()
        {
            _logFailure = null;

            // construct the file path in the application's data directory
            _logFilePath = AwareEnvironment.DataDir + System.IO.Path.DirectorySeparatorChar + _logFileName;

            // ... and we're done
            _staticsInitialized = true;
        }

        /// <summary>Writes a single line to the log file.</summary>
        /// <param name="logToFile">whether or not to log to file.</param>
        /// <param name="message">the message to log.</param>
        /// <param name="level">the log level text.</param>
        private void WriteLogMessage(bool logToFile, string message, string level)
        {
            WriteLogMessage(logToFile, message, level, 0);
        }

        /// <summary>Writes a single line to the log file.</summary>
        /// <param name="logToFile">whether or not to log to file.</param>
        /// <param name="message">the message to log.</param>
        /// <param name="level">the log level text.</param>
        /// <param name="indentation">the number of indentation characters to prefix the line.</param>
        private void WriteLogMessage(bool logToFile, string message, string level, int indentation)
        {
            // first, write the message to the diagnostics trace
            System.Diagnostics.Trace.WriteLine((logToFile ? "" : "(not logged) ") + message, level);

            // Filtered messages still reach the trace with a "(not logged)" prefix. When the file
            // never opened, passing messages reach the trace with no marker.
            if (!logToFile || _logFile == null)
            {
                return;
            }

            // next, construct a leader for the message
            StringBuilder leader = new StringBuilder(string.Empty);
            // Each unit of indentation adds one space. Zero or negative values add none.
            for (int indentationCount = 0; indentationCount < indentation; indentationCount++)
            {
                leader.Append(" ");
            }
            // Indented lines drop the date: indentation 2 gives "  HH:mm:ss.fff [Info] text", and
            // 0 gives "MM/dd/yy HH:mm:ss.fff [Info] text".
            string dateText = (indentation <= 0)
                ? System.DateTime.Now.ToString("MM/dd/yy HH:mm:ss.fff")
                : System.DateTime.Now.ToString("HH:mm:ss.fff");

            StreamWriter writer = new StreamWriter(_logFile);
            writer.WriteLine(leader.ToString() + dateText + " [" + level + "] " + message);
            // Flush pushes the line into the file before returning.
            writer.Flush();
        }

        /// <summary>Convenience method to write a string to the log file on its own line.</summary>
        /// <param name="logToFile">whether or not to log to file.</param>
        /// <param name="message">the message to log.</param>
        private void WriteLogFollowOnMessage(bool logToFile, string message)
        {
            // Follow-on text gets no date, level or indentation leader.
            Trace.WriteLine(message);

            if (!logToFile || _logFile == null)
            {
                return;
            }

            StreamWriter writer = new StreamWriter(_logFile);
            writer.WriteLine(message);
            writer.Flush();
        }

        /// <summary>Determines whether or not two string are case-insensitively equal to each other.</summary>
        /// <param name="first">the first string.</param>
        /// <param name="second">the second string.</param>
        /// <returns>whether or not two string are case-insensitively equal to each other</returns>
        private bool CaselessEquals(string first, string second)
        {
            // The true argument ignores case using the current culture's rules.
            return (string.Compare(first, second, true) == 0);
        }

        /// <summary>Determines what the tracelevel should be for the application.</summary>
        /// <param name="invalidLevelFound">an out-parameter indicating a bad TraceLevel was attempted.</param>
        /// <returns>The tracelevel configured for the app on the command-line.</returns>
        private TraceLevel DetermineTraceLevel(ref bool invalidLevelFound)
        {
            TraceLevel retValue = DEFAULT_LOGGING_TRACELEVEL;

            // A null value keeps the default and does not set the invalid flag.
            string commandLineLevel = AwareEnvironment.CommandLine.LogLevel;
            if (commandLineLevel != null)
            {
                if (CaselessEquals(commandLineLevel, ERROR_LOG_LEVEL_TEXT))
                {
                    retValue = TraceLevel.Error;
                }
                else if (CaselessEquals(commandLineLevel, WARNING_LOG_LEVEL_TEXT))
                {
                    retValue = TraceLevel.Warning;
                }
                else if (CaselessEquals(commandLineLevel, ACTION_LOG_LEVEL_TEXT))
                {
                    // Action text maps to TraceLevel.Info, while Info text maps to the more
                    // verbose Verbose level.
                    retValue = TraceLevel.Info;
                }
                else if (CaselessEquals(commandLineLevel, INFO_LOG_LEVEL_TEXT))
                {
                    retValue = TraceLevel.Verbose;
                }
                else if (CaselessEquals(commandLineLevel, DISABLED_LOG_LEVEL_TEXT))
                {
                    retValue = TraceLevel.Off;
                }
                else
                {
                    // This only sets the flag and never clears it. The caller must pass it in as
                    // false.
                    invalidLevelFound = true;
                }
            }

            return retValue;
        }

        #region Constants

        /// <summary>Indicates an Error-level log message.</summary>
        private const string ERROR_LOG_LEVEL_TEXT = "Error";

        /// <summary>Indicates a Warning-level log message.</summary>
        private const string WARNING_LOG_LEVEL_TEXT = "Warning";

        /// <summary>Indicates an Action-level log message.</summary>
        private const string ACTION_LOG_LEVEL_TEXT = "Action";

        /// <summary>Indicates an Info-level log message.</summary>
        private const string INFO_LOG_LEVEL_TEXT = "Info";

        /// <summary>Indicates a disabled log.</summary>
        private const string DISABLED_LOG_LEVEL_TEXT = "Off";

        /// <summary>a warning to be logged if the -log command-line argument is not understood.</summary>
        private const string ILLEGAL_LOGLEVEL_WARNING = "Unrecognized logging level configured.";

        /// <summary>Name of the log file.</summary>
        private static string _logFileName = "aware.log";

        /// <summary>The singleton Log instance.</summary>
        private static Log _instance = null;

        /// <summary>Default logging level.</summary>
        private static TraceLevel DEFAULT_LOGGING_TRACELEVEL = TraceLevel.Warning;

        #endregion

        #region Member variables

        /// <summary>Filtering switch for the Aware log.</summary>
        private TraceSwitch _logSwitch = new TraceSwitch(
            "LogSwitch",
            "Filtering switch for the Aware log.");

        /// <summary>Full path to our log file.</summary>
        private static string _logFilePath;

        /// <summary>Writable log file.</summary>
        private FileStream _logFile = null;

        /// <summary>Indicates that the log failed for some reason - typical case is read-only networked drives.</summary>
        private static string _logFailure = null;

        /// <summary>Indicates that the static variable initialization has been completed.</summary>
        private static bool _staticsInitialized = false;

        #endregion
    }
}
