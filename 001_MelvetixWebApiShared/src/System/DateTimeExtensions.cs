using System;

namespace System
{
    /// <summary>
    /// Extension methods for day bounds, Arizona time conversion, UTC kind marking and Unix time.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>Gets the start of day.</summary>
        public static DateTime StartOfDay(this DateTime value)
        {
            return (value.Date);
        }

        /// <summary>Gets the end of day.</summary>
        public static DateTime EndOfDay(this DateTime value)
        {
            // Last tick of the day, 23:59:59.9999999. Use <= with this bound so nothing in the day
            // is missed.
            DateTime d = value.Date;
            return (d.AddDays(1).AddTicks(-1));
        }
        
        /// <summary>Returns a converted datetime from a utc datetime to arizona time</summary>
        public static DateTime UtcToArizonaTime(this DateTime value)
        {
            // Windows zone id with no daylight saving, so the offset is always UTC-7.
            // FindSystemTimeZoneById throws if the id is absent.
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById("US Mountain Standard Time");
            // Kind is overwritten, not converted, so a Local value is read as if it were UTC. This
            // also keeps ConvertTimeFromUtc from rejecting Local input.
            value = DateTime.SpecifyKind(value, DateTimeKind.Utc);
            return (TimeZoneInfo.ConvertTimeFromUtc(value, tzi));
        }

        /// <summary>Returns a converted datetime from an arizona time to utc time</summary>
        public static DateTime ArizonaTimeToUtc(this DateTime value)
        {
            TimeZoneInfo tzi = TimeZoneInfo.FindSystemTimeZoneById("US Mountain Standard Time");
            // ConvertTimeToUtc throws for a Utc or Local kind against this zone, so the kind is
            // cleared first.
            value = DateTime.SpecifyKind(value, DateTimeKind.Unspecified);
            return (TimeZoneInfo.ConvertTimeToUtc(value, tzi));
        }

        /// <summary>Extension method that specifies a DateTime as UTC</summary>
        public static DateTime? SpecifyUtc(this DateTime? value)
        {
            if (value != null)
            {
                return DateTime.SpecifyKind(value.Value, DateTimeKind.Utc);
            }

            return value;
        }

        /// <summary>Extension method that specifies a DateTime as UTC</summary>
        public static DateTime SpecifyUtc(this DateTime value)
        {
            return DateTime.SpecifyKind(value, DateTimeKind.Utc);
        }

        /// <summary>Converts from unix time to DateTime.</summary>
        public static DateTime FromUnixTime(this long value)
        {
            // Whole seconds after the Unix epoch in UTC; 86400 gives midnight of the next day.
            var ret = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            return (ret.AddSeconds(value));
        }
    }
}
