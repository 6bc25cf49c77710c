/*
 * Gets a gateway access token. When EnvironmentType is "P" it posts to the fixed production URL;
 * otherwise it posts to a dev host built from Environment. The body is the whole TokenRequest as
 * JSON, and the reply is deserialized into TokenResponse. A WebException from the request becomes
 * null, which GetTokenOperation treats the same as a reply without a token.
 */
using System;
using System.Net;
using Melvetix.WebApi.Shared.Data;
using Melvetix.WebApi.Shared.Utility;
using CardOnFileProcessor.Objects.Token;
using Newtonsoft.Json;

namespace CardOnFileProcessor.Data.Token
{
    /// <summary>
    /// Posts the client credentials to the gateway's auth token endpoint and returns the access
    /// token response, or null when the gateway refuses them.
    /// </summary>
    public class TokenSource : IDataSource<TokenRequest, TokenResponse>
    {
        public TokenResponse Execute(TokenRequest request)
        {
            string Url;

            if (request.EnvironmentType == "P")
            {
                Url = "https://ws.api.melvetix.com/pay/v2/auth/token";
            }
            else
            {
                string host = $"gateway{request.Environment}.payments-dev.example";
                // Environment goes into the host name, so the result must be a valid DNS name:
                // "01" passes, while a value holding "/" or ":" is rejected with ArgumentException
                // before any request is built.
                if (Uri.CheckHostName(host) != UriHostNameType.Dns)
                {
                    throw new ArgumentException("The environment value is not valid.", nameof(request));
                }
                Url = $"https://{host}:9467/pay/v2/auth/token";
            }
            var requestInfo = new HttpWebRequestInfo(Url);

            requestInfo.HttpRequest.Headers.Add("Melvetix-Agent", "2.0");
            requestInfo.HttpRequest.Method = "POST";
            requestInfo.HttpRequest.Accept = "application/json";
            requestInfo.HttpRequest.ContentType = "application/json";
            // This is a process-wide static setting, so it also applies to every later request in
            // the application.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            requestInfo.AttachUTF8Payload(JsonConvert.SerializeObject(request));

            try
            {
                return JsonConvert.DeserializeObject<TokenResponse>(HttpWebRequestHelper.MakeRequest(requestInfo).ResponseText);
            }
            catch (WebException)
            {
                return null;
            }
        }
    }
}
