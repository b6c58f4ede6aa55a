/*
 * Newtonsoft.Json helpers that convert JSON objects and other objects to a runtime type, test
 * whether a JSON object fits a type by a serialize round trip, deep copy through serialization,
 * and compact JSON text. The conversion and type-check helpers register MemoryStreamJsonConverter
 * so streams travel as byte arrays. DeepCopy relies on PrivatePropertyContractResolver to restore
 * private setters. MassTransitUtilities sets enum-as-name JSON for a bus and registers consumers
 * found in Autofac.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using MassTransit;

namespace Navigator.SharedKernel.GlobalHelpers
{
    public static class JsonExtensions
    {
        /// <summary>
        /// Any failure, from malformed content to a type that cannot be built, yields null instead
        /// of an exception.
        /// </summary>
        public static object ToType(this JObject obj, Type type)
        {
            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new MemoryStreamJsonConverter());
                settings.Formatting = Formatting.Indented;
                return JsonConvert.DeserializeObject(obj.ToString(), type, settings);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// JObject.FromObject only accepts values that serialize to a JSON object, so arrays and
        /// primitives land in the catch and give null.
        /// </summary>
        public static object ToType(this object obj, Type type)
        {
            try
            {
                return JObject.FromObject(obj).ToType(type);
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// True only on an exact round trip: obj is deserialized into type, serialized again with
        /// the same indented settings, and the text must equal obj.ToString(). Properties the type
        /// drops, or a different property order, give false.
        /// </summary>
        public static bool IsOfType(this JObject obj, Type type)
        {
            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new MemoryStreamJsonConverter());
                settings.Formatting = Formatting.Indented;

                var data = obj.ToString();
                var value = JsonConvert.DeserializeObject(data, type, settings);
                return JsonConvert.SerializeObject(value, settings) == data;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public static bool IsOfType(this object obj, Type type)
        {
            try
            {
                return JObject.FromObject(obj).IsOfType(type);

            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Applies the same round-trip text check as IsOfType and returns default(T) when it fails
        /// or throws.
        /// </summary>
        public static T TryParse<T>(this JObject obj) where T : new()
        {
            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new MemoryStreamJsonConverter());
                settings.Formatting = Formatting.Indented;

                var data = obj.ToString();
                var value = JsonConvert.DeserializeObject<T>(data, settings);
                return JsonConvert.SerializeObject(value, settings) == data ? value : default(T);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
        public static object TryParse(this JObject obj, Type type)
        {
            try
            {
                var settings = new JsonSerializerSettings();
                settings.Converters.Add(new MemoryStreamJsonConverter());
                settings.Formatting = Formatting.Indented;

                var data = obj.ToString();
                var value = JsonConvert.DeserializeObject(data, type, settings);
                return JsonConvert.SerializeObject(value, settings) == data ? value : null;
            }
            catch (Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// Records type names so runtime subtypes come back as themselves, restores private
        /// setters, and allows non-public parameterless constructors. Members that would loop back
        /// are skipped and keep their default in the copy. On failure the original instance is
        /// returned, not a copy.
        /// </summary>
        public static T DeepCopy<T>(this T obj)
        {
            if (obj == null)
            {
                throw new Exception("The source object must not be null");
            }

            try
            {
                var settings = new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All,
                    ContractResolver = new PrivatePropertyContractResolver(),
                    ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
                    ReferenceLoopHandling = ReferenceLoopHandling.Ignore
                };

                return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(obj, settings), settings);
            }
            catch (Exception)
            {
                return obj;
            }
        }
        
        /// <summary>
        /// Reserializes without indentation, so valid JSON comes back compact, while blank or
        /// unparsable text is returned unchanged.
        /// </summary>
        public static string TryFormatJsonString(this string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return text;
            }

            try
            {
                var value = JsonConvert.DeserializeObject<object>(text);
                return JsonConvert.SerializeObject(value);
            }
            catch (JsonException)
            {
                return text;
            }
        }
    }

    /// <summary>
    /// Makes properties with non-public setters writable, and gives types in the listed OData
    /// namespaces no properties, so those types serialize as empty objects.
    /// </summary>
    public class PrivatePropertyContractResolver : DefaultContractResolver
    {
        private static readonly string[] _ignoredNamespacePrefixes =
        {
            "Microsoft.AspNet.OData.Query",
            "Microsoft.AspNet.OData.Routing",
            "Microsoft.AspNet.OData.Formatter",
            "Microsoft.AspNet.OData.Builder",
            "Microsoft.AspNet.OData.Batch",
            "Microsoft.OData.Edm",
            "Microsoft.OData.UriParser"
        };
        
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var jsonProperty = base.CreateProperty(member, memberSerialization);
            if (!jsonProperty.Writable)
            {
                // If we aren't writable, check to see if we have a private setter. If we do, mark it as writable now
                var propertyInfo = member as PropertyInfo;
                if (propertyInfo != null)
                {
                    // GetSetMethod(true) also finds non-public setters; a get-only property has
                    // none and stays read-only.
                    var shouldBeWritable = propertyInfo.GetSetMethod(true) != null;
                    jsonProperty.Writable = shouldBeWritable;
                }
            }

            return jsonProperty;
        }

        protected override IList<JsonProperty> CreateProperties(Type type, MemberSerialization memberSerialization)
        {
            // A type with no namespace is checked as an empty string, which matches none of the
            // prefixes.
            var typeNamespace = type.Namespace ?? string.Empty;

            for (int i = 0; i < _ignoredNamespacePrefixes.Length; i++)
            {
                if (typeNamespace.StartsWith(_ignoredNamespacePrefixes[i]))
                {
                    return new List<JsonProperty>();
                }
            }

            return base.CreateProperties(type, memberSerialization);
        }
    }

    /// <summary>
    /// Carries a MemoryStream, or any subclass, as its byte array, which Json.NET writes as a
    /// base64 string.
    /// </summary>
    public class MemoryStreamJsonConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return typeof(MemoryStream).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            var data = serializer.Deserialize<byte[]>(reader);
            if (data == null)
            {
                // A JSON null becomes an empty stream rather than null.
                return new MemoryStream();
            }
            
            return new MemoryStream(data);
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // ToArray copies the whole buffer regardless of the stream's current Position.
            var data = ((MemoryStream)value).ToArray();

            serializer.Serialize(writer, data);
        }
    }
    
    public static class MassTransitUtilities
    {
        public static void ConfigureJsonSerializer(this IBusFactoryConfigurator config)
        {
            config.ConfigureJsonSerializer(x =>
            {
                // Inserted first in the list so this converter handles enums ahead of any others;
                // DefaultValueHandling.Include keeps members that hold default values in outgoing
                // messages.
                x.Converters.Insert(0, new Newtonsoft.Json.Converters.StringEnumConverter());
                x.DefaultValueHandling = DefaultValueHandling.Include;
                return x;
            });
            
        }
        
        public static void ConfigureJsonDeserializer(this IBusFactoryConfigurator config)
        {
            config.ConfigureJsonDeserializer(x =>
            {
                // The reading side also gets the enum converter, so enum names in incoming
                // messages parse.
                x.Converters.Insert(0, new Newtonsoft.Json.Converters.StringEnumConverter());
                return x;
            });
        }
        
        /// <summary>
        /// Calls ConfigureConsumer once for each service type in the Autofac registry that
        /// MassTransit treats as a consumer or consumer definition.
        /// </summary>
        public static void ActuallyConfigureConsumers(this IReceiveEndpointConfigurator configurator, IRegistration context)
        {
            context.GetService<Autofac.IComponentContext>().FindTypes(MassTransit.Metadata.TypeMetadataCache.IsConsumerOrDefinition).ToList()
                .ForEach(type => configurator.ConfigureConsumer(context, type));
        }
        
        
        /// <summary>
        /// Flattens each registration into its typed services, keeps those whose type passes
        /// filter, and returns a type once for each matching service.
        /// </summary>
        private static Type[] FindTypes(this Autofac.IComponentContext context, Func<Type,bool> filter)
        {
            return context.ComponentRegistry
                .Registrations.SelectMany(
                    r => r.Services.OfType<Autofac.Core.IServiceWithType>(),
                    (r, s) => new { Registration = r, Service = s })
                .Where(rs => filter(rs.Service.ServiceType))
                .Select(rs => rs.Service.ServiceType).ToArray();
        }
    }
}
