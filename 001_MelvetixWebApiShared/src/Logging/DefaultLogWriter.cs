/*
 * Implements ILogger by turning each call into an Enterprise Library LogEntry and writing it
 * through Logger.Write. Every level method forwards to one Log overload with a TraceEventType; the
 * out variants also hand the built entry back to the caller, while the others discard it. The
 * message text, with request and exception details, comes from LogHelper.GetLoggingMessage.
 */
using System.Diagnostics;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Melvetix.WebApi.Shared.Logging
{
    public class DefaultLogWriter : ILogger
    {
        #region implements ILogger

        /// <summary>
        /// Debug is logged with Information severity, the same as Info, so the two cannot be told
        /// apart by severity or priority.
        /// </summary>
        public void Debug(object message, out LogEntry logEntry, string category = null)
        {
            Log(message, TraceEventType.Information, out logEntry, category);
        }
        public void Error(object message, out LogEntry logEntry, string category = null)
        {
            Log(message, TraceEventType.Error, out logEntry, category);
        }
        public void Fatal(object message, out LogEntry logEntry, string category = null)
        {
            Log(message, TraceEventType.Critical, out logEntry, category);
        }
        public void Info(object message, out LogEntry logEntry, string category = null)
        {
            Log(message, TraceEventType.Information, out logEntry, category);
        }
        public void Warn(object message, out LogEntry logEntry, string category = null)
        {
            Log(message, TraceEventType.Warning, out logEntry, category);
        }

        public void Debug(object message, string category = null)
        {
            Log(message, TraceEventType.Information, category);
        }
        public void Error(object message, string category = null)
        {
            Log(message, TraceEventType.Error, category);
        }
        public void Fatal(object message, string category = null)
        {
            Log(message, TraceEventType.Critical, category);
        }
        public void Info(object message, string category = null)
        {
            Log(message, TraceEventType.Information, category);
        }
        public void Warn(object message, string category = null)
        {
            Log(message, TraceEventType.Warning, category);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Wraps the out overload for callers that do not need the entry.
        /// </summary>
        internal void Log(object message, TraceEventType severity, string category = null, HttpContext context = null)
        {

            LogEntry entry = null;
            Log(message, severity, out entry, category);

        }
        internal void Log(object message, TraceEventType severity, out LogEntry entry, string category = null)
        {

            entry = new LogEntry();
            // Priority is 1 for Information, which covers Debug and Info, and 9 for every other
            // severity, such as Warning, Error and Critical.
            int priority = severity == TraceEventType.Information ? 1 : 9;

            entry.Message = LogHelper.GetLoggingMessage(message, category);
            entry.TimeStamp = System.DateTime.Now;
            entry.Priority = priority;
            entry.Severity = severity;

            if (category != null)
            {
                // Only a non-null category is added to the entry; an empty string is still added.
                entry.Categories.Add(category);
            }

            // Each entry gets a new random ActivityId, so entries from the same request do not
            // share one.
            entry.ActivityId = System.Guid.NewGuid();
            Microsoft.Practices.EnterpriseLibrary.Logging.Logger.Write(entry);
        }
        #endregion
    }
}
