/*
 * Parses a header such as Accept-Language into its values, ordered by q weight from highest to
 * lowest. Each comma-separated entry is split at ';', and the second part supplies the weight,
 * which defaults to 1 when absent. Entries whose weight fails to parse are dropped.
 * GetPrimaryStringValue takes the first value of that ordering.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;

namespace Melvetix.WebApi.Shared.Utility
{
    /// <summary>
    /// Parses HTTP headers that are represented as strings with "q" optional values for determining priority.
    /// </summary>
    public static class HttpHeaderStringWithQualityParser
    {
        public static IEnumerable<string> ParseStringsWithQualityHeader(NameValueCollection headerCollection, string headerName)
        {
            if (headerCollection == null)
                throw new ArgumentNullException("headerCollection");

            if (string.IsNullOrEmpty(headerName))
                throw new ArgumentException(@"Provided header name may not be null or empty.", "headerName");


            var stringValueQualityPairCollection = new List<KeyValuePair<string, decimal>>();


            string qualityHeaderStringValue = headerCollection[headerName];
            if (!string.IsNullOrEmpty(qualityHeaderStringValue))
            {
                string[] languages = qualityHeaderStringValue.Split(',');
                foreach (var headerValue in languages)
                {
                    string[] inputParts = headerValue.Trim().Split(';');
                    string qParamValuePair = inputParts.ElementAtOrDefault(1);
                    // TrimStart removes leading 'q' and '=' characters rather than the literal
                    // prefix: "q=0.8" gives "0.8", while "level=1" stays as is, fails to parse,
                    // and the entry is dropped. Parts after the second are ignored.
                    string qStr = qParamValuePair != null ? qParamValuePair.Trim().TrimStart("q=".ToCharArray()) : "1";
                    decimal quality;
                    // q values always use a decimal point, so they are parsed with the invariant culture.
                    if (decimal.TryParse(qStr, NumberStyles.Number, CultureInfo.InvariantCulture, out quality))
                    {
                        string key = inputParts[0].Trim();
                        stringValueQualityPairCollection.Add(new KeyValuePair<string, decimal>(key, quality));
                    }
                }
            }

            // OrderByDescending is stable, so equal weights keep header order: "fr;q=0.5,en,de"
            // yields en, de, fr. A missing or empty header yields an empty sequence, and the
            // ordering is evaluated lazily.
            return
                stringValueQualityPairCollection.OrderByDescending(kvp => kvp.Value)
                    .Select(kvp => kvp.Key);
        }

        public static string GetPrimaryStringValue(NameValueCollection headerCollection, string headerName)
        {
            // Returns null when the header is missing or empty, or when every entry was dropped.
            return ParseStringsWithQualityHeader(headerCollection, headerName).FirstOrDefault();
        }

    }
}
