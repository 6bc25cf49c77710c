/*
 * Adds a check that treats a null sequence and an element-free sequence alike as empty.
 */
using System.Collections.Generic;

namespace System.Linq
{
    public static class EnumerationExtensions
    {
        public static bool IsNullOrEmpty<T>(this IEnumerable<T> collection)
        {
            return (collection == null || !collection.Any());
        }
    }
}
