/*
 * Posts a token-creation request as JSON to a payment gateway and returns the parsed reply. The
 * endpoint depends on the request's environment type: "P" selects a fixed production address, and
 * any other value builds a host name from the environment value, which must pass a DNS host-name
 * check. Errors while reading the reply are placed in the returned object's ResponseText instead
 * of being thrown, but errors while sending the body propagate. The overload without an
 * authorization value always throws.
 */
using System;
using System.IO;
using System.Net;
using Melvetix.WebApi.Shared.Data;
using CardOnFileProcessor.Objects.CardOnFile;
using Newtonsoft.Json;

namespace CardOnFileProcessor.Data.CardOnFile
{
    public class CardOnFileSource : IDataSource<CreateTokenRequest, CreateTokenResponse>
    {
        public CreateTokenResponse Execute(CreateTokenRequest request, string authorization)
        {
            string CardOnFileObject = JsonConvert.SerializeObject(request);
            string Url;

            // The comparison is an exact string match, so any other value, including null or
            // lowercase "p", takes the non-production branch.
            if (request.EnvironmentType == "P")
            {
                Url = "https://ws.api.melvetix.com/pay/v2/tokens";
            }
            else
            {
                string host = $"gateway{request.Environment}.payments-dev.example";
                // An environment value of "1" gives "gateway1..." and passes. A value containing a
                // space or slash fails the check and throws before any connection is attempted.
                if (Uri.CheckHostName(host) != UriHostNameType.Dns)
                {
                    throw new ArgumentException("The environment value is not valid.", nameof(request));
                }
                Url = $"https://{host}:9467/pay/v2/tokens";
            }
            var webRequest = (HttpWebRequest)WebRequest.Create(Url);

            webRequest.Headers.Add("Authorization", authorization);
            webRequest.Headers.Add("Melvetix-Platform-Key", request.APK);
            webRequest.Headers.Add("Melvetix-Agent", "2.0");

            webRequest.Method = "POST";
            webRequest.Accept = "application/json";
            webRequest.ContentType = "application/json";
            // This sets TLS 1.2 for the whole process, so it affects every later request and not
            // only this one.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            using (Stream stream = webRequest.GetRequestStream())
            using (StreamWriter writer = new StreamWriter(stream))
                writer.Write(CardOnFileObject);

            // The response object is created before the try block so that both catch blocks have
            // an object to write to. On success it is replaced by the deserialized reply.
            CreateTokenResponse response = new CreateTokenResponse();
            try
            {
                using (Stream stream = webRequest.GetResponse().GetResponseStream())
                using (StreamReader reader = new StreamReader(stream))
                {
                    string responseObject = reader.ReadToEnd();
                    response = JsonConvert.DeserializeObject<CreateTokenResponse>(responseObject);

                    return response;
                }
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // The gateway's error body gives the reason; reading it disposes the error response.
                using (WebResponse errorResponse = ex.Response)
                using (StreamReader reader = new StreamReader(errorResponse.GetResponseStream()))
                {
                    response.ResponseText = "Error with card information!! " + reader.ReadToEnd();
                }
            }
            catch (Exception ex)
            {
                // This covers failures with no response body, such as a timeout or malformed JSON.
                // The caller then gets an otherwise empty response carrying the exception message.
                response.ResponseText = "Error with card information!! " + ex.Message;
            }

            return response;
        }

        public CreateTokenResponse Execute(CreateTokenRequest request)
        {
            throw new NotSupportedException("An authorization value is required.");
        }
    }
}
