using Newtonsoft.Json;

namespace Melvetor.Squid.Lite.Utilities
{
    /// <summary>
    /// One shared Json.NET serialiser with the settings every Squid part uses.
    /// </summary>
    public class NewtonsoftSerialiser
    {
        private readonly JsonSerializerSettings _settings = new JsonSerializerSettings
        {
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore
        };

        /// <summary>
        /// The shared instance.
        /// </summary>
        public static NewtonsoftSerialiser Current { get; } = new NewtonsoftSerialiser();

        /// <summary>
        /// Serialises the object to JSON.
        /// </summary>
        public string SerializeObject(object value)
        {
            return JsonConvert.SerializeObject(value, _settings);
        }

        /// <summary>
        /// Deserialises JSON to a T.
        /// </summary>
        public T DeserializeObject<T>(string json)
        {
            return JsonConvert.DeserializeObject<T>(json, _settings);
        }
    }
}
