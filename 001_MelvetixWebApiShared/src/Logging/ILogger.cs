/*
 * Declares a logger with five severity levels, Debug through Fatal, each taking any object as the
 * message and an optional category. Every level has a second overload that also hands back an
 * Enterprise Library LogEntry through an out parameter.
 */
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Melvetix.WebApi.Shared.Logging
{
    public interface ILogger
    {
        void Debug(object message, string category = null);
        void Error(object message, string category = null);
        void Fatal(object message, string category = null);
        void Info(object message, string category = null);
        void Warn(object message, string category = null);

        void Debug(object message, out LogEntry logEntry, string category = null);
        void Error(object message, out LogEntry logEntry, string category = null);
        void Fatal(object message, out LogEntry logEntry, string category = null);
        void Info(object message, out LogEntry logEntry, string category = null);
        void Warn(object message, out LogEntry logEntry, string category = null);
    }
}
