using System;
using System.Linq;
using System.IO;

namespace IScreen
{
    /// <summary>
    /// The natural connection point between logging and configuration.
    /// </summary>
    public class CoreLog
    {
        public static readonly String CORE_LOG_FILE = "CoreLogFile";
        public static readonly String CORE_LOG_TRACE = "CoreLogTrace";
        public static readonly String CORE_LOG_SEVERITY = "CoreLogSeverity";
        private StreamWriter log;
        private LogSeverity severity;
        private Boolean trace;
        /// <summary>
        /// The default constructor.
        /// </summary>
        /// <param name="core"></param>
        public CoreLog(CoreSystem core)
        {
            // These three properties must exist with these exact types or the cast or lookup
            // throws, and the core constructor fails.
            severity = (LogSeverity) core.Properties[CORE_LOG_SEVERITY];
            trace = (Boolean) core.Properties[CORE_LOG_TRACE];
            String log = (String) core.Properties[CORE_LOG_FILE];
            try
            {
                // Opens for append so earlier runs are kept; other processes may read but not
                // write the file while it is open.
                FileStream stream = File.Open(log, FileMode.Append, FileAccess.Write, FileShare.Read);
                this.log = new StreamWriter(stream);
            }
            catch(IOException) 
            {
            }
        }
        /// <summary>
        /// Writes a module formatted event to logging facility.
        /// </summary>
        /// <param name="module">Module to format event from.</param>
        /// <param name="severity">Event severity.</param>
        /// <param name="message">Event message.</param>
        public void Log(IModule module, LogSeverity severity, String message)
        {
            if (IsLogged(severity))
            {
                // Null messages or modules are ignored instead of throwing.
                if (message != null && module != null)
                {
                    Append(module, severity, message);
                }
            }
        }
        /// <summary>
        /// Writes an exception to logging facility.
        /// </summary>
        /// <param name="module">Module to format event from.</param>
        /// <param name="severity">Event severity.</param>
        /// <param name="e">Event exception.</param>
        public void Log(IModule module, LogSeverity severity, Exception e)
        {
            if (IsLogged(severity))
            {
                if (e != null && module != null)
                {
                    if (trace)
                    {
                        Append(module, severity, 
                            e.Message + "\r\n" + e.GetType().FullName + "\r\n" + e.StackTrace);
                    }
                    else
                    {
                        Append(module, severity, e.Message);
                    }
                }
            }
        }
        private void Append(IModule module, LogSeverity severity, String message)
        {
            if (log != null)
            {
                // Each line of a multi-line message, such as a stack trace, becomes its own log
                // line with its own prefix; blank lines are dropped.
                String[] lines = message.Split(new String[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    log.Write(DateTime.Now.ToShortDateString());
                    log.Write(":");
                    log.Write(DateTime.Now.ToLongTimeString());
                    log.Write(":");
                    switch (severity)
                    {
                        case LogSeverity.DEBUG:
                            log.Write("DBG");
                            break;
                        case LogSeverity.ERROR:
                            log.Write("ERR");
                            break;
                        case LogSeverity.INFO:
                            log.Write("INF");
                            break;
                    }
                    log.Write(":");
                    log.Write(module.Name);
                    log.Write(" ");
                    log.WriteLine(lines[i]);
                    // Flushed per line so the file is complete even if the process ends without
                    // Close.
                    log.Flush();
                }
            }
        }
        /// <summary>
        /// The configured level is a threshold: DEBUG passes all, INFO passes INFO and ERROR, ERROR
        /// passes only ERROR, and any other value logs nothing.
        /// </summary>
        private Boolean IsLogged(LogSeverity s)
        {
            switch (severity)
            {
                case LogSeverity.DEBUG:
                    return true;
                case LogSeverity.INFO:
                    return s == LogSeverity.INFO || s == LogSeverity.ERROR;
                case LogSeverity.ERROR:
                    return s == LogSeverity.ERROR;
                default:
                    return false;
            }

        }
        /// <summary>
        /// Closes the log.
        /// </summary>
        public void Close()
        {
            if (log != null)
            {
                log.Close();
            }
            // Setting the writer to null makes later Append calls no-ops instead of writing to a
            // closed stream.
            log = null;
        }
    }
    /// <summary>
    /// Log handler.
    /// </summary>
    internal class LogHandler : ILog
    {
        private IModule module;
        private CoreLog log;
        private Boolean closed;
        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="log">Log to wrap.</param>
        /// <param name="module">Module to format logging with.</param>
        public LogHandler(CoreLog log, IModule module)
        {
            this.module = module;
            this.log = log;
        }
        /// <summary>
        /// Exceptions log interface.
        /// </summary>
        /// <param name="severity">Severity to log with.</param>
        /// <param name="e">Exception to log.</param>
        public void Log(LogSeverity severity, Exception e)
        {
            if (!closed)
            {
                log.Log(module, severity, e);
            }
        }
        /// <summary>
        /// Strings log interface.
        /// </summary>
        /// <param name="severity">Severity to log with.</param>
        /// <param name="message">Message to log.</param>
        public void Log(LogSeverity severity, string message)
        {
            if (!closed)
            {
                log.Log(module, severity, message);
            }
        }
        /// <summary>
        /// Releases the log.
        /// </summary>
        public void Close()
        {
            // Only this wrapper stops logging; the shared CoreLog stays open for the core and
            // other extensions.
            closed = true;
        }
    }
}
