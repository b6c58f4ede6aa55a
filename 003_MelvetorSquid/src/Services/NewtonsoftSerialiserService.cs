using Melvetor.Squid.Contract.Services;
using Melvetor.Squid.Lite.Utilities;

namespace Melvetor.Squid.Services
{
    /// <summary>
    /// JSON serialiser service over the shared Json.NET serialiser.
    /// </summary>
    public class NewtonsoftSerialiserService : ISerialiserService
    {
        /// <summary>
        /// Serialises the object to JSON.
        /// </summary>
        public string Serialise(object obj)
        {
            return NewtonsoftSerialiser.Current.SerializeObject(obj);
        }

        /// <summary>
        /// Deserialises JSON to a T.
        /// </summary>
        public T Deserialise<T>(string json)
        {
            return NewtonsoftSerialiser.Current.DeserializeObject<T>(json);
        }
    }
}
