/*
 * Serializes and deserializes with Json.NET, using one settings object built once in the static
 * constructor and shared by both methods.
 */
using System;
using Newtonsoft.Json;
using System.Runtime.Serialization.Json;

namespace Melvetix.WebApi.Shared.Utility.Serialization
{
    public class JsonSerializerHelper
    {
        private static JsonSerializerSettings _jsonSettings;

        static JsonSerializerHelper()
        {
            // Dates are written in the "\/Date(ms)\/" form, and date-like strings read into
            // untyped targets such as object become DateTimeOffset rather than DateTime.
            _jsonSettings = new JsonSerializerSettings()
            {
                DateFormatHandling = DateFormatHandling.MicrosoftDateFormat,
                DateParseHandling = DateParseHandling.DateTimeOffset
            };
        }

        public static string SerializeJson<TInputType>(TInputType obj)
        {
            return JsonConvert.SerializeObject(obj, _jsonSettings);
        }

        public static TResultType DeserializeJson<TResultType>(string json)
        {
            object obj = JsonConvert.DeserializeObject(json, typeof(TResultType), _jsonSettings);
            return (TResultType)obj;
        }
    }
}
