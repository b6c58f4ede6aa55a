using System.Collections.Generic;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ObjectExtensions
    {
        /// <summary>
        /// True when the value equals its type's default, such as a KeyValuePair that
        /// FirstOrDefault found no match for.
        /// </summary>
        public static bool IsDefault<T>(this T value) => EqualityComparer<T>.Default.Equals(value, default);
    }
}
