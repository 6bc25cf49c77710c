using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;
using System.Web.Hosting;
using System.Web.Mvc;
using System.Web.Routing;
using Melvetix.WebApi.Shared.Filter;
using Melvetix.WebApi.Shared.Logging;
using Melvetix.WebApi.Shared.Utility;
using Xunit;

namespace BackEnd.Tests
{
    /// <summary>Collects what the logging stand-in writes to System.Diagnostics.Trace.</summary>
    public sealed class TraceCapture : TraceListener
    {
        /// <summary>
        /// Guarded by a lock because log entries may be written from pool threads while the test
        /// thread reads Text.
        /// </summary>
        readonly StringBuilder _text = new StringBuilder();
        /// <summary>
        /// Registers itself on the process-wide Trace listeners, so every trace write from any code
        /// lands here until Dispose removes it.
        /// </summary>
        public TraceCapture() { Trace.Listeners.Add(this); }
        public override void Write(string message) { lock (_text) _text.Append(message); }
        public override void WriteLine(string message) { lock (_text) _text.AppendLine(message); }
        public string Text { get { lock (_text) return _text.ToString(); } }
        public bool WaitFor(string part)
        {
            // Polls up to 100 times with 50 ms sleeps, about 5 seconds in total, so that
            // asynchronously written entries have time to arrive.
            for (int i = 0; i < 100 && !Text.Contains(part); i++) Thread.Sleep(50);
            // Checks once more after the loop, so a timeout returns false instead of throwing.
            return Text.Contains(part);
        }
        protected override void Dispose(bool disposing) { Trace.Listeners.Remove(this); base.Dispose(disposing); }
    }

    public class WebTests
    {
        /// <summary>A worker request that carries request headers, as IIS would hand them in.</summary>
        class HeaderWorkerRequest : SimpleWorkerRequest
        {
            /// <summary>
            /// The app lives at virtual path "/" in the temp folder, the page is "page" with query
            /// "a=1", and all output is discarded.
            /// </summary>
            public HeaderWorkerRequest() : base("/", Path.GetTempPath(), "page", "a=1", TextWriter.Null) { }
            public override string GetKnownRequestHeader(int index)
            {
                // Answers only the Authorization, Cookie and User-Agent headers; any other index
                // returns null, which reads as an absent header.
                return index == HeaderAuthorization ? "Bearer secret-token" : index == HeaderCookie ? "session=abc" : index == HeaderUserAgent ? "tests" : null;
            }
        }

        [Fact]
        public void LoggerWritesEntriesSyncAndAsync()
        {
            using (var trace = new TraceCapture())
            {
                Microsoft.Practices.EnterpriseLibrary.Logging.LogEntry entry;
                // The test expects Error to set Error severity, priority 9, the given category,
                // and a message that starts with the text passed in.
                Logger.Error("sync message", out entry, "Payments");
                Assert.Equal(TraceEventType.Error, entry.Severity);
                Assert.Equal(9, entry.Priority);
                Assert.Contains("Payments", entry.Categories);
                Assert.StartsWith("sync message", entry.Message);
                // The entry's ActivityId appearing in the trace shows the sync call wrote the
                // entry before returning.
                Assert.Contains(entry.ActivityId.ToString(), trace.Text);

                // Built on a pool thread, the message still describes the caller's request.
                HttpContext.Current = new HttpContext(new HeaderWorkerRequest());
                // The finally resets HttpContext.Current, so later tests on this thread do not see
                // this fake request.
                try
                {
                    Logger.Info("async message");
                    // Waits instead of asserting at once because this entry is written later; the
                    // User-Agent value can only come from the context set above.
                    Assert.True(trace.WaitFor("User-Agent: tests"), trace.Text);
                    Assert.Contains("async message", trace.Text);
                }
                finally { HttpContext.Current = null; }
            }
        }

        [Fact]
        public void LogHelperDescribesExceptionAndRedactsSensitiveHeaders()
        {
            Exception error;
            // Thrown and caught rather than just constructed, so the exception carries a stack
            // trace for the "Stack Trace: " check.
            try { throw new InvalidOperationException("outer", new ArgumentException("inner")); }
            catch (Exception ex) { error = ex; }

            // A current context makes the helper add its HttpContext section with the request
            // headers.
            HttpContext.Current = new HttpContext(new HeaderWorkerRequest());
            try
            {
                string message = LogHelper.GetLoggingMessage(error);
                Assert.Contains("Inner Exception Message: inner", message);
                Assert.Contains("Stack Trace: ", message);
                Assert.Contains(">>>> HttpContext >>>>", message);
                Assert.Contains("User-Agent: tests", message);
                Assert.Contains("Authorization: [redacted]", message);
                Assert.Contains("Cookie: [redacted]", message);
                // Together with the next assertion, this proves the raw header values are left
                // out, not merely followed by a redacted copy.
                Assert.DoesNotContain("secret-token", message);
                Assert.DoesNotContain("session=abc", message);
            }
            finally { HttpContext.Current = null; }
        }

        static HttpResponse RunFilter(string url)
        {
            // The request has an empty file name and query; across the two calls in the HSTS test,
            // only the URL scheme differs.
            var context = new HttpContext(new HttpRequest("", url, ""), new HttpResponse(TextWriter.Null));
            var controllerContext = new ControllerContext(new HttpContextWrapper(context), new RouteData(), new EmptyController());
            // Calls the filter hook directly, with no MVC pipeline; the result is not canceled and
            // carries no exception.
            new HttpHeaderFilter().OnResultExecuted(new ResultExecutedContext(controllerContext, new EmptyResult(), false, null));
            return context.Response;
        }

        class EmptyController : Controller { }

        [Fact]
        public void HttpHeaderFilterAddsStrictTransportSecurityOnHttpsOnly()
        {
            // 31536000 seconds is 365 × 86400, one year.
            Assert.Equal("max-age=31536000", RunFilter("https://example.test/").Headers["Strict-Transport-Security"]);
            Assert.Null(RunFilter("http://example.test/").Headers["Strict-Transport-Security"]);
        }

        static HttpListener Listen(int status, string body, out string url, out Task<string> received)
        {
            // Next's upper bound is exclusive, so the port falls in 20000 to 39999.
            int port = new Random().Next(20000, 40000);
            url = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(url);
            listener.Start();
            // Serves only the first request; the task yields the body that the client sent.
            received = listener.GetContextAsync().ContinueWith(t =>
            {
                var ctx = t.Result;
                string sent = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                byte[] bytes = Encoding.UTF8.GetBytes(body);
                ctx.Response.StatusCode = status;
                ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
                // Closing the response completes it, so the client's read can finish.
                ctx.Response.Close();
                return sent;
            });
            // The caller disposes the listener, which stops it and frees the port.
            return listener;
        }

        [Fact]
        public void MakeRequestPostsPayloadAndReadsResponse()
        {
            string url;
            Task<string> received;
            using (Listen(200, "pong", out url, out received))
            {
                var info = new HttpWebRequestInfo(url);
                info.HttpRequest.Method = "POST";
                info.AttachUTF8Payload("ping");
                Assert.Equal("pong", HttpWebRequestHelper.MakeRequest(info).ResponseText);
                // Result blocks until the listener has read the body and replied.
                Assert.Equal("ping", received.Result);
            }
        }

        [Fact]
        public void MakeRequestRejectsMissingInfoAndEmptyPayload()
        {
            Assert.Throws<ArgumentNullException>(() => HttpWebRequestHelper.MakeRequest(null));
            var info = new HttpWebRequestInfo("http://127.0.0.1/");
            // An empty string and an empty byte array are both rejected as payloads.
            Assert.Throws<ArgumentException>(() => info.AttachUTF8Payload(""));
            Assert.Throws<ArgumentException>(() => info.AttachPayload(new byte[0]));
        }

        [Fact]
        public void MakeRequestLogsAndRethrowsHttpError()
        {
            string url;
            Task<string> received;
            using (var trace = new TraceCapture())
            using (Listen(500, "gateway broke", out url, out received))
            {
                var info = new HttpWebRequestInfo(url);
                info.HttpRequest.Method = "POST";
                info.AttachUTF8Payload("ping");
                // A 500 status surfaces as a WebException that still carries the server's
                // response.
                var error = Assert.Throws<WebException>(() => HttpWebRequestHelper.MakeRequest(info));
                Assert.Equal(HttpStatusCode.InternalServerError, ((HttpWebResponse)error.Response).StatusCode);
                // The log must include the error response body read from the server.
                Assert.True(trace.WaitFor("HTTP Request Error Response Body: gateway broke"), trace.Text);
            }
        }
    }
}
