/*
 * Joins dictionary entries into key=value pairs separated by '&', URL-encoding only the values.
 */
using System.Collections.Generic;
using System.Text;

namespace Melvetix.WebApi.Shared.Utility
{
    public static class FormPostDataBuilder
    {
        public static string ToFormPostFormat(Dictionary<string, string> keyValuePairs)
        {
            var stb = new StringBuilder();

            foreach (string key in keyValuePairs.Keys)
            {
                if (stb.Length > 0)
                    stb.Append("&");

                // Keys are appended unencoded, so they must already be valid in a form body; pair
                // order follows dictionary enumeration.
                stb.Append(key);
                stb.Append("=");
                stb.Append(Microsoft.Security.Application.Encoder.UrlEncode(keyValuePairs[key]));
            }

            return stb.ToString();
        }
    }
}
