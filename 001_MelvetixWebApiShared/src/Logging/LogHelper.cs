/*
 * Builds the text of a log entry: the message or, for an exception, its details, then a block
 * describing the current HTTP request when there is one, then the application's base directory.
 * Reads of request data are wrapped in try/catch so a missing or unreadable value drops that part
 * instead of failing the log call. A category only changes layout: with one, the trailing newline
 * and the base directory are left out.
 */
using System;
using System.Collections.Specialized;
using System.Text;
using System.Web;

namespace Melvetix.WebApi.Shared.Logging
{
    public static class LogHelper
    {
        #region Private Constants

        const string NewLine = "\r\n";
        const string TabLine = "\t";

        #endregion

        #region Public Methods

        /// <summary>
        /// message must not be null, since GetType is called on it. Example: an ArgumentException
        /// with no category gives the exception details, a newline, the request block when
        /// HttpContext.Current is set, then "Base Directory: " and the path.
        /// </summary>
        public static string GetLoggingMessage(object message, string category = null)
        {

            HttpContext context = null;
            try
            {
                // Any failure reading HttpContext.Current leaves context null, which just skips
                // the request block.
                context = HttpContext.Current;
            }
            catch
            {

            }
            Type messageType = message.GetType();
            Type exceptionType = typeof(Exception);

            StringBuilder extendedMessage = new StringBuilder();

            // The exact Exception type and every subclass take this branch, so any exception
            // object gets its message, inner message, source, target site and stack trace.
            if (messageType == exceptionType || messageType.IsSubclassOf(exceptionType))
            {
                //output exception-specific information
                extendedMessage.Append(GetExceptionLoggingMessage((Exception)message));
                extendedMessage.Append(NewLine);
            }
            else
            {
                extendedMessage.Append(message);
                // The logging block often adds a new line character at the end of a message.
                // however it leaves out a new line character when it adds category and date details 
                if (string.IsNullOrEmpty(category))
                {
                    extendedMessage.Append(NewLine);
                }
            }

            if (context != null)
            {
                extendedMessage.Append(NewLine);
                extendedMessage.Append(">>>> HttpContext >>>>");
                extendedMessage.Append(NewLine);

                try
                {
                    extendedMessage.Append(GetHttpContextLoggingMessage(context));
                }
                catch (Exception ex)
                {
                    // If collecting request details throws, its message is written between the
                    // markers instead, so the entry is still produced.
                    extendedMessage.Append(ex.Message);
                }
                extendedMessage.Append(NewLine);
                extendedMessage.Append(">>>>>>>>>>>>>>>>>>>>>");
                extendedMessage.Append(NewLine);

            }

            // Only log app-specific values when the app domain is running and a category is not specified
            if (!AppDomain.CurrentDomain.IsFinalizingForUnload() && string.IsNullOrEmpty(category))
            {
                extendedMessage.Append(NewLine);
                extendedMessage.Append("Base Directory: ");
                extendedMessage.Append(AppDomain.CurrentDomain.BaseDirectory);
            }
            return extendedMessage.ToString();
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Only the first inner exception's message is written; deeper inner exceptions and the
        /// inner stack trace are not.
        /// </summary>
        static string GetExceptionLoggingMessage(Exception ex)
        {
            if (ex == null) return "Exception is null. Nothing to log. Fail.";

            StringBuilder sb = new StringBuilder();

            sb.Append(ex.Message);
            sb.Append(NewLine);
            sb.Append(NewLine);

            if (ex.InnerException != null)
            {
                sb.Append("Inner Exception Message: ");
                sb.Append(ex.InnerException.Message);
                sb.Append(NewLine);
            }
            sb.Append("Source: ");
            sb.Append(ex.Source);
            sb.Append(NewLine);
            sb.Append("Target Site: ");
            sb.Append(ex.TargetSite);
            sb.Append(NewLine);

            sb.Append("Stack Trace: ");
            sb.Append(ex.StackTrace);

            return sb.ToString();
        }

        static string GetHttpContextLoggingMessage(HttpContext context)
        {
            if (context == null) return string.Empty;

            StringBuilder sb = new StringBuilder();

            sb.Append("Absolute Uri: ");
            sb.Append(context.Request.Url.AbsoluteUri);
            sb.Append(NewLine);

            sb.Append("HttpMethod: ");
            sb.Append(context.Request.HttpMethod);
            sb.Append(NewLine);

            // The name is written whenever a principal is set, without checking whether it is
            // authenticated.
            if (context.User != null)
            {
                sb.Append("User: ");
                sb.Append(context.User.Identity.Name);
                sb.Append(NewLine);
            }

            string userHostAddress = null;
            try
            {
                userHostAddress = context.Request.UserHostAddress;
            }
            catch
            {

            }
            if (userHostAddress != null)
            {
                sb.Append("User Host Address: ");
                sb.Append(userHostAddress);
                sb.Append(NewLine);
            }

            try
            {
                // The label is appended before the query string is read, so if that read fails the
                // label stays with no value.
                sb.Append("Querystring: ");
                sb.Append(context.Request.QueryString.ToString());
            }
            catch
            {

            }
            try
            {
                NameValueCollection headers = context.Request.Headers;
                if (headers != null)
                {
                    sb.Append(NewLine);
                    sb.Append("Headers: ");

                    // Each header goes on its own tab-indented line as "Name: value"; a null value
                    // leaves just "Name: ".
                    for (int i = 0; i < headers.Count; i++)
                    {
                        sb.Append(NewLine);
                        sb.Append(TabLine);
                        sb.Append(headers.GetKey(i) + ": ");
                        if(headers.Get(i)!=null)
                        {
                            // Authorization and Cookie values are matched without regard to case
                            // and replaced, so "cookie: a=1" is written as "cookie: [redacted]".
                            sb.Append(IsSensitiveHeader(headers.GetKey(i)) ? "[redacted]" : headers.Get(i)); 
                        }
                    }
                }
            }
            catch
            {
                
            }

            return sb.ToString();
        }

        /// <summary>
        /// Only these two names are redacted; every other header value is logged as received.
        /// </summary>
        static bool IsSensitiveHeader(string headerName)
        {
            return string.Equals(headerName, "Authorization", StringComparison.OrdinalIgnoreCase)
                || string.Equals(headerName, "Cookie", StringComparison.OrdinalIgnoreCase);
        }

        #endregion
    }
}
