/*
 * A single setting as a key and a string value, with a lock flag, a data type, an optional lookup
 * type and an option list.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto.AppSettings
{
    public class AppSettingPropertyDto
    {
        public string Key { get; set; }
        public string Value { get; set; }
        public bool IsLocked { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public LookupOption? LookupType { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public AppSettingDataType DataType { get; set; }

        /// <summary>
        /// Not initialised, so Options is null unless set or deserialised.
        /// </summary>
        public List<string> Options { get; set; }
    }
}
