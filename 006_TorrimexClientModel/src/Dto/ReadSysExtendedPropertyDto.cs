using System;
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto
{
    /// <summary>
    /// A system-defined property of an agent, device or portal rule, with its value.
    /// </summary>
    public class ReadSysExtendedPropertyDto
    {
        public Guid Id { get; set; }
        public Guid ExtendedPropertyId { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? DataType { get; set; }

        public bool IsRequired { get; set; }
        public string Value { get; set; }
        public int OrderNo { get; set; }
    }
}
