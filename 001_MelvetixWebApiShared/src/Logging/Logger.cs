/*
 * Static front end for logging that forwards every level call to a replaceable ILogger, by default
 * a DefaultLogWriter. The overloads with an out LogEntry run on the calling thread and return the
 * entry. The others start the write on a thread-pool thread through the delegate's BeginInvoke and
 * return at once, carrying the caller's HttpContext over so the message can still describe the
 * request.
 */
using System;
using System.Diagnostics;
using System.Web;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace Melvetix.WebApi.Shared.Logging
{
    public class Logger
    {
        #region delagate

        /// <summary>
        /// Matches the non-out level methods of ILogger so they can be bound by method group and
        /// invoked asynchronously.
        /// </summary>
        private delegate void LogDelegate(object message, string category = null);

        #endregion

        // Fields
        private static ILogger _logWriter;

        // Properties
        public static ILogger LogWriter
        {
            get
            {
                // The first read creates a DefaultLogWriter when none was assigned; assigning null
                // makes the next read create a new one.
                if (_logWriter == null)
                {
                    _logWriter = new DefaultLogWriter();
                }
                return _logWriter;
            }
            set
            {
                _logWriter = value;
            }
        }


        #region static public methods

        public static void Debug(object message, out LogEntry logEntry, string category=null)
        {
            LogWriter.Debug(message,out logEntry, category);
        }

        public static void Error(object message, out LogEntry logEntry, string category = null)
        {
            LogWriter.Error(message, out logEntry, category);
        }

        public static void Fatal(object message, out LogEntry logEntry, string category = null)
        {
            LogWriter.Fatal(message, out logEntry, category);
        }

        public static void Info(object message, out LogEntry logEntry, string category = null)
        {
            LogWriter.Info(message, out logEntry, category);
        }

        public static void Warn(object message, out LogEntry logEntry, string category = null)
        {
            LogWriter.Warn(message, out logEntry, category);
        }

        /// <summary>
        /// Receives the wrapper delegate as state; EndInvoke completes the asynchronous call and
        /// rethrows here any exception the writer threw.
        /// </summary>
        private static void LogAsyncComplete(IAsyncResult ar)
        {
            if (ar.AsyncState is LogDelegate)
            {
                ((LogDelegate)ar.AsyncState).EndInvoke(ar);
            }
        }

        // The message is built on a pool thread, where HttpContext.Current is not set, so the
        // caller's request context is handed to it for the call.
        private static LogDelegate WithRequestContext(LogDelegate log)
        {
            HttpContext context = HttpContext.Current;
            return (message, category) =>
            {
                // Setting it on the pool thread lets LogHelper add the request block; the finally
                // resets it to null so later work on that thread does not see this request.
                HttpContext.Current = context;
                try { log(message, category); }
                finally { HttpContext.Current = null; }
            };
        }

        public static void Debug(object message, string category = null)
        {
            // LogWriter is read now, so replacing it later does not affect this write.
            LogDelegate logDelegate = WithRequestContext(Logger.LogWriter.Debug);
            // The wrapper is passed as state so LogAsyncComplete can end the call; nothing waits
            // for the write to finish.
            logDelegate.BeginInvoke(message, category, new AsyncCallback(LogAsyncComplete), logDelegate);
        }

        public static void Error(object message, string category = null)
        {
            LogDelegate logDelegate = WithRequestContext(Logger.LogWriter.Error);
            logDelegate.BeginInvoke(message, category, new AsyncCallback(LogAsyncComplete), logDelegate);
        }

        public static void Fatal(object message, string category = null)
        {
            LogDelegate logDelegate = WithRequestContext(Logger.LogWriter.Fatal);
            logDelegate.BeginInvoke(message, category, new AsyncCallback(LogAsyncComplete), logDelegate);
        }

        public static void Info(object message, string category = null)
        {
            LogDelegate logDelegate = WithRequestContext(Logger.LogWriter.Info);
            logDelegate.BeginInvoke(message, category, new AsyncCallback(LogAsyncComplete), logDelegate);
        }

        public static void Warn(object message, string category = null)
        {
            LogDelegate logDelegate = WithRequestContext(Logger.LogWriter.Warn);
            logDelegate.BeginInvoke(message, category, new AsyncCallback(LogAsyncComplete), logDelegate);
        }


        #endregion
    }
}
