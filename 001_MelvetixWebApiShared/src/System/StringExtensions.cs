/*
 * Gathers standalone conversion helpers that share no state. They cast boxed database values to a
 * type or to a nullable, parse to a struct with a default fallback, and scale decimals by 100 in
 * either direction. They also round-trip Base64, comma-join int or string lists, and halve an
 * ASCII byte count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace System
{
    public static class StringExtensions
    {
        /// <summary>Converts an object from a database nullable object to a type of T</summary>
        public static T DbTo<T>(this object obj)
        {
            // Convert.ChangeType throws for null or DBNull when T is a value type, and for values
            // that cannot convert; use DbToNullable where the value may be null.
            return (T)Convert.ChangeType(obj, typeof(T));
        }

        /// <summary>Converts an object from a database nullable object to a nullable of type T</summary>
        public static Nullable<T> DbToNullable<T>(this object obj) where T : struct
        {
            // The cast is a direct unboxing, so the boxed value must be exactly T: a boxed int
            // read as long throws InvalidCastException.
            if (obj != null && obj != DBNull.Value)
                return new Nullable<T>((T)obj);

            return null;
        }

        public static T Parse<T>(object value) where T : struct
        {
            try
            {
                // Every conversion failure is swallowed, so a failed parse and a real zero both
                // yield default(T).
                return (T)Convert.ChangeType(value, typeof(T));
            }
            catch {}

            return default(T);
        }

        public static decimal FromPosDecimal(this decimal value)
        {
            // Divides by 100, then rounds through a two-decimal string: 12345 becomes 123.45 and
            // 12345.6 becomes 123.46.
            return (decimal.Parse((value / (decimal)100.00).ToString("0.00")));
        }

        public static decimal ToPosDecimal(this decimal value)
        {
            return (value * 100);
        }

        public static string ToBase64String(this byte[] obj)
        {
            return (Convert.ToBase64String(obj));
        }

        public static byte[] FromBase64String(this string obj)
        {
            return (Convert.FromBase64String(obj));
        }

        public static string CommaSeparate(this IEnumerable<int> intList)
        {
            if (intList == null || !intList.Any()) { return string.Empty; }

            var stb = new System.Text.StringBuilder();
            foreach(var i in intList)
            {
                if (stb.Length > 0) { stb.Append(","); }
                stb.Append(i.ToString());
            }

            return stb.ToString();
        }

        public static int GetHexByteLength(this String val)
        {
            // Counts ASCII bytes and halves them, so "0A1B" gives 2; an odd length rounds down.
            return (new System.Text.ASCIIEncoding().GetBytes(val).Length / 2);
        }

        public static string CommaSeparate(this IEnumerable<string> stringList)
        {
            // Unlike the int overload, a null list here makes string.Join throw instead of
            // returning an empty string.
            return (string.Join(",", stringList));
        }
    }
}
