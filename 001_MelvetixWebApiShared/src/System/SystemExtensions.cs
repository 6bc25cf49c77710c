/*
 * Applies an ObjectMapper to any object and returns null for a null source without calling the
 * mapper.
 */
using Melvetix.WebApi.Shared.Utility;

namespace System
{
    public static class SystemExtensions
    {
        public static T Map<T>(this object obj, ObjectMapper<T> visitor) where T : class
        {
            if (obj != null)
                return visitor.Map(obj);

            return default(T);
        }
    }
}
