/*
 * Shared client-side helpers: a lock-guarded random number source, generation of sample
 * extended-property values by template data type, translation of hardware device and antenna
 * states to portal status enums, and a JSON round-trip mapper between types. Each Random here is
 * seeded from the hash code of a new Guid. The mapper serialises the source with Newtonsoft.Json
 * and deserialises the result as the target type, returning the type's default on null input or on
 * any exception.
 */
using Melvetor.Squid.Hardware.Enum;
using System;
using System.Collections.Generic;
using Torrimex.Client.Model.Dto.ExtendedProperties;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;
using ObjectCreationHandling = Newtonsoft.Json.ObjectCreationHandling;

namespace Torrimex.Client.Model.Utilities
{
    public static class TorrimexHelpers
    {
        /// <summary>
        /// Shared generator behind GetRandomNumber, created on first access.
        /// </summary>
        private static Random _ran;
        private static Random _random
        {
            get
            {
                // GetRandomNumber reads this only inside the lock, because a Random instance does
                // not support concurrent use.
                return _ran = _ran ?? new Random(Guid.NewGuid().GetHashCode());
            }
        }

        private static Object _syn;
        private static object _syncLock
        {
            get { return _syn = _syn ?? new object(); }
        }
        /// <summary>
        /// The upper bound is exclusive, so GetRandomNumber(1, 6) returns 1 to 5; equal bounds
        /// return min, and min greater than max throws ArgumentOutOfRangeException.
        /// </summary>
        public static int GetRandomNumber(int min, int max)
        {
            lock(_syncLock)
            { // synchronize
                return _random.Next(min, max);
            }
        }

        /// <summary>
        /// Returns sample value text for a data type; types with no case, and select lists that are
        /// null or empty, give an empty string.
        /// </summary>
        public static string GetRandomExtPropValue(this TemplateDataTypes dataType, IList<EpOptionsDto> epOptions)
        {
            var result = "";

            switch (dataType)
            {
                case TemplateDataTypes.Bool:
                    // Produces "True".
                    result = true.ToString();
                    break;
                case TemplateDataTypes.Date:
                case TemplateDataTypes.DateTime:
                case TemplateDataTypes.ProductionDate:
                case TemplateDataTypes.PackagingDate:
                case TemplateDataTypes.SellByDate:
                case TemplateDataTypes.ExpirationDate:
                    var today = DateTime.UtcNow;
                    // Adds 0 to 9,999 minutes, up to about 6.9 days after the current UTC time,
                    // using its own Random rather than the shared one.
                    today = today.AddMinutes(new Random(Guid.NewGuid().GetHashCode()).Next(0, 10000));
                    // T and Z are not format specifiers here, so they are written as literal
                    // characters.
                    result = today.ToString("yyyy-MM-ddTHH:mm:ssZ");
                    break;
                case TemplateDataTypes.Decimal:
                    // Next() returns 0 to int.MaxValue - 1, and dividing by 10 leaves one decimal
                    // place, for example 12345 gives 1234.5, written with the current culture's
                    // decimal separator.
                    result = (new Random(Guid.NewGuid().GetHashCode()).Next() / 10d).ToString();
                    break;
                case TemplateDataTypes.Number:
                    result = (new Random(Guid.NewGuid().GetHashCode()).Next()).ToString();
                    break;
                case TemplateDataTypes.String:
                case TemplateDataTypes.BatchNumber:
                case TemplateDataTypes.SerialNumber:
                case TemplateDataTypes.LotNumber:
                    // The default Guid format gives 36 characters of hex digits and hyphens.
                    result = Guid.NewGuid().ToString();
                    break;
                case TemplateDataTypes.SelectList:
                    if (epOptions != null && epOptions.Count > 0)
                    {
                        var ran = new Random(Guid.NewGuid().GetHashCode());
                        // The upper bound is exclusive, so the index ranges from 0 to Count - 1,
                        // and each option is equally likely.
                        var i = ran.Next(0, epOptions.Count);
                        result = epOptions[i].Value ?? "";
                    }
                    break;
                default:
                    break;
            }
            return result;
        }

        /// <summary>
        /// Only OPERATING maps to FullyOperating; transitional states such as CONNECTING,
        /// DISCONNECTING and NEW, and also PAUSED and COMMITTING, all report Idle, and unlisted
        /// values report Unknown.
        /// </summary>
        public static PortalDeviceOperationStatus ToPortalDeviceOperationStatus(this DeviceState state)
        {
            switch (state)
            {
                case DeviceState.OFFLINE:
                    return PortalDeviceOperationStatus.Offline;
                case DeviceState.IDLE:
                case DeviceState.DISCONNECTING:
                case DeviceState.CONNECTING:
                case DeviceState.NEW:
                    return PortalDeviceOperationStatus.Idle;
                case DeviceState.OPERATING:
                    return PortalDeviceOperationStatus.FullyOperating;
                case DeviceState.PAUSED:
                case DeviceState.COMMITTING:
                    return PortalDeviceOperationStatus.Idle;
                default:
                    return PortalDeviceOperationStatus.Unknown;
            }
        }

        /// <summary>
        /// Maps each listed antenna state to the matching portal status; any other value maps to
        /// Unknown.
        /// </summary>
        public static PortalAntennaOperationStatus ToPortalAntennaOperationStatus(this AntennaState state)
        {
            switch (state)
            {
                case AntennaState.DISCONNECTED:
                    return PortalAntennaOperationStatus.Disconnected;
                case AntennaState.IDLE:
                    return PortalAntennaOperationStatus.Idle;
                case AntennaState.OPERATING:
                    return PortalAntennaOperationStatus.Operating;
                case AntennaState.DISABLED:
                    return PortalAntennaOperationStatus.Disabled;
                default:
                    return PortalAntennaOperationStatus.Unknown;
            }
        }


        /// <summary>
        /// Converts between types by serialising to JSON and reading the JSON back, so properties
        /// are matched by JSON name rather than by declared type.
        /// </summary>
        public static TDestination MapData<TSource, TDestination>(this TSource source)
        {

            var settings = new JsonSerializerSettings
            {
                ObjectCreationHandling = ObjectCreationHandling.Replace
            };

            if (source == null) return default(TDestination);

            try
            {
                var srcString = "";

                // Only an exact string source is treated as JSON text already, so "{\"A\":1}" is
                // parsed as is, while text that is not valid JSON fails and yields the default.
                if (source.GetType() == typeof(string))
                {
                    srcString = source as string;
                }
                else
                {
                    srcString = JsonConvert.SerializeObject(source);
                }

                return JsonConvert.DeserializeObject<TDestination>(srcString, settings);
            }
            catch
            {
                // Every exception is absorbed here, so a failed conversion returns null for
                // reference types and the zero value for value types.
                return default(TDestination);
            }
        }

    }
}
