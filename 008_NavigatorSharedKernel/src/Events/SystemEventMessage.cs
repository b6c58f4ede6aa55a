/*
 * A message for one subscriber that carries an event type, a UTC time and a payload. The payload
 * is either an inline JSON string or MassTransit MessageData for large bodies. The constructors
 * choose the form: a raw string as given, an object serialised to JSON, or a MessageData
 * reference. Each GetPayload overload tries the inline string first, then the large payload. It
 * swallows parse errors and returns null or default when neither yields a value.
 */
using MassTransit;
using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Threading.Tasks;

namespace Navigator.SharedKernel.Events
{
    public class SystemEventMessage
    {
        /// <summary>
        /// JsonProperty lets Json.NET read and write these properties even though their setters are
        /// private.
        /// </summary>
        [JsonProperty]
        public Guid SubscriberId { get; private set; }

        [JsonProperty]
        public Guid? BackgroundTaskId { get; private set; }

        [JsonProperty]
        public DateTimeOffset EventTime { get; private set; }

        [JsonProperty(ItemConverterType = typeof(StringEnumConverter))]
        public SystemEventType EventType { get; private set; }

        [JsonIgnore]
        public bool HasPayload => !string.IsNullOrEmpty(_payload);

        /// <summary>
        /// This private property is marked for serialisation, so the inline payload survives a JSON
        /// round trip without being exposed publicly.
        /// </summary>
        [JsonProperty]
        private string _payload { get; set; }

        public MessageData<string> LargePayload { get; set; }

        [JsonIgnore]
        public bool HasLargePayload => LargePayload != null && LargePayload.HasValue;

        public SystemEventMessage()
        {
            // Set default values
            EventTime = DateTimeOffset.UtcNow;
        }
 
        public SystemEventMessage(Guid subscriberId, SystemEventType eventType, string payload = null)
            : this()
        {
            SubscriberId = subscriberId;
            EventType = eventType;
            // The string is stored as given, with no check that it is valid JSON; bad JSON only
            // shows up later, when GetPayload fails to parse it.
            _payload = payload;
        }

        public SystemEventMessage(Guid subscriberId, SystemEventType eventType, Guid? backgroundTaskId, object payload)
            : this()
        {
            SubscriberId = subscriberId;
            EventType = eventType;
            // A null payload serialises to the four-character text "null", which is not empty.
            // HasPayload is then true, and GetPayload returns null from the inline branch.
            _payload = JsonConvert.SerializeObject(payload);
            BackgroundTaskId = backgroundTaskId;
        }

        public SystemEventMessage(Guid subscriberId, SystemEventType eventType, Guid? backgroundTaskId, MessageData<string> largePayload)
            : this()
        {
            SubscriberId = subscriberId;
            EventType = eventType;
            LargePayload = largePayload;
            BackgroundTaskId = backgroundTaskId;
        }

        public async Task<object> GetPayload()
        {
            // If the inline string fails to parse, control falls through to the large payload
            // instead of returning.
            if (HasPayload)
            {
                try { return JsonConvert.DeserializeObject(_payload); }
                catch (Exception) {/* No-op */ }
            }

            if (HasLargePayload)
            {
                // Awaiting Value loads the stored body from MessageData before it is parsed.
                try { return JsonConvert.DeserializeObject(await LargePayload.Value); }
                catch (Exception) {/* No-op */ }
            }

            return null;
        }

        public async Task<T> GetPayload<T>()
        {
            if (HasPayload)
            {
                // When neither source parses, the result is default(T), for example null for a
                // class or 0 for int.
                try { return JsonConvert.DeserializeObject<T>(_payload); }
                catch (Exception) {/* No-op */ }
            }

            if (HasLargePayload)
            {
                try { return JsonConvert.DeserializeObject<T>(await LargePayload.Value); }
                catch (Exception) {/* No-op */ }
            }

            return default(T);
        }

        public async Task<object> GetPayload(Type type)
        {
            if (HasPayload)
            {
                // Deserialises into the runtime type given, so the result can be cast to that
                // type; it returns null when nothing parses.
                try { return JsonConvert.DeserializeObject(_payload, type); }
                catch (Exception) {/* No-op */ }
            }

            if (HasLargePayload)
            {
                try { return JsonConvert.DeserializeObject(await LargePayload.Value, type); }
                catch (Exception) {/* No-op */ }
            }

            return null;
        }

    }
}
