/*
 * Wraps HttpWebRequest for a single call. A caller builds HttpWebRequestInfo, which creates the
 * request from a URI and may attach a non-empty payload; further request settings go on
 * HttpRequest. MakeRequest then writes the payload, if any, reads the whole response body into
 * HttpWebResponseInfo, and returns it along with the response object. A WebException is rethrown
 * unchanged, after the URI and body of any error response have been logged.
 */
using System;
using System.IO;
using System.Net;
using System.Runtime.Serialization.Json;
using System.Text;
using Melvetix.WebApi.Shared.Logging;

namespace Melvetix.WebApi.Shared.Utility
{
    public static class HttpWebRequestHelper
    {
        public static HttpWebResponseInfo MakeRequest(HttpWebRequestInfo requestInfo)
        {
            if (requestInfo == null)
                throw new ArgumentNullException("requestInfo", "Request info may not be null");

            var responseInfo = new HttpWebResponseInfo();

            try
            {
                // The body has to be written to the request stream before GetResponse. With no
                // payload nothing is written, and the request goes out as HttpRequest is
                // configured.
                if (requestInfo.Payload != null)
                    MakeHttpRequest(requestInfo.HttpRequest, requestInfo.Payload);

                var response = (HttpWebResponse)requestInfo.HttpRequest.GetResponse();
                // Reading the text closes the response stream; the response object itself is kept
                // in the result and not disposed here.
                UpdateResponseInfoFromHttpResponse(response, ref responseInfo);
            }
            catch (WebException ex)
            {
                // Only failures that carry a response are read and logged (the body can be read
                // only once, so the log reads it). Timeouts and connection errors go straight up.
                if (ex.Response != null)
                {
                    LogWebException(ex);
                }


                // A bare throw keeps the original stack trace; exceptions other than WebException
                // are not caught at all.
                throw;
            }

            return responseInfo;
        }

        /// <summary>
        /// A StreamReader built this way detects encoding from a byte-order mark and otherwise
        /// reads UTF-8, ignoring any charset in Content-Type.
        /// </summary>
        private static string GetResponseText(HttpWebResponse response)
        {
            string result = null;
            using (Stream stream = response.GetResponseStream())
            using (var reader = new StreamReader(stream))
                result = reader.ReadToEnd();

            return result;
        }

        private static void LogWebException(WebException webEx)
        {
            var errorResponse = webEx.Response as HttpWebResponse;

            string errorResponseBody = null;
            // A failure while reading the error body is swallowed, so the log entry is still
            // written, just without the body.
            try
            {
                errorResponseBody = GetResponseText(errorResponse);
            }
            catch
            {
            }

            var errorDetails = new StringBuilder();
            errorDetails.Append(LogHelper.GetLoggingMessage(webEx));
            errorDetails.AppendLine();
            errorDetails.AppendLine();
            errorDetails.AppendLine(string.Format("HTTP Request Error URI:  {0}.", errorResponse.ResponseUri));

            if (errorResponseBody != null)
            {
                errorDetails.Append("HTTP Request Error Response Body: " + errorResponseBody);
            }

            Logger.Error(errorDetails.ToString());
        }

        private static void MakeHttpRequest(HttpWebRequest webRequest, byte[] data)
        {
            // ContentLength must be set before GetRequestStream is called; it counts bytes.
            webRequest.ContentLength = data.Length;
            using (Stream stream = webRequest.GetRequestStream())
            {
                stream.Write(data, 0, data.Length);
                stream.Flush();
            }
        }

        private static void UpdateResponseInfoFromHttpResponse(HttpWebResponse response, ref HttpWebResponseInfo responseInfo)
        {
            responseInfo.HttpResponse = response;
            responseInfo.ResponseText = GetResponseText(response);
        }
    }

    public class HttpWebRequestInfo
    {
        private const string InvalidPayloadExceptionMessage = @"HTTP payload may not be null or empty.";


        /// <summary>
        /// HttpWebRequest defaults to GET, and GetRequestStream fails for GET, so a payload needs
        /// HttpRequest switched to a method that allows a body, such as POST.
        /// </summary>
        public HttpWebRequestInfo(Uri uri)
        {
            // The cast fails for schemes that WebRequest.Create maps to other request types, such
            // as file:.
            HttpRequest = (HttpWebRequest)WebRequest.Create(uri);
        }

        /// <summary>
        /// new Uri throws UriFormatException for a relative or malformed string.
        /// </summary>
        public HttpWebRequestInfo(string uri)
            : this(new Uri(uri))
        {

        }

        public HttpWebRequest HttpRequest { get; private set; }
        public byte[] Payload { get; private set; }


        /// <summary>
        /// A null or empty payload throws ArgumentException, so Payload stays null only when
        /// nothing was attached, and MakeRequest reads that as no body.
        /// </summary>
        public void AttachPayload(byte[] payload)
        {
            ValidatePayload(payload);
            Payload = payload;
        }

        public void AttachUTF8Payload(string payload)
        {
            ValidatePayload(payload);
            // Stored as UTF-8 bytes, so the later ContentLength counts bytes, not characters: "é"
            // counts as 2.
            Payload = Encoding.UTF8.GetBytes(payload);
        }



        private static void ValidatePayload(string payload)
        {
            if (string.IsNullOrEmpty(payload))
                throw new ArgumentException(InvalidPayloadExceptionMessage);
        }

        private static void ValidatePayload(byte[] payload)
        {
            if (payload == null || payload.Length == 0)
                throw new ArgumentException(InvalidPayloadExceptionMessage);
        }
    }

    public class HttpWebResponseInfo
    {
        public HttpWebResponse HttpResponse { get; set; }
        public string ResponseText { get; set; }
    }
}
