using Melvetor.Squid.Lite.Utilities;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ReflectionExtensions
    {
        /// <summary>
        /// A copy of the object made by a JSON round trip, so nothing is shared with the original.
        /// </summary>
        public static T DeepCopy<T>(this T source)
        {
            return source == null ? default(T) : NewtonsoftSerialiser.Current.DeserializeObject<T>(NewtonsoftSerialiser.Current.SerializeObject(source));
        }
    }
}
