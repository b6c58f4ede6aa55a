/*
 * One search condition: a property name, its data type, its value as text, and whether the name
 * refers to an extended property.
 */
using Torrimex.Client.Model.Conversion;
using Torrimex.Client.Model.Enums;
using Newtonsoft.Json;

namespace Torrimex.Client.Model.Dto
{
    public class SearchParameterDto
    {
        public string PropertyName { get; set; }
        [JsonConverter(typeof(TolerantStringEnumConverter))]
        public TemplateDataTypes? DataType { get; set; }
        public string Value { get; set; }
        public bool IsExtendedProperty { get; set; }
    }
}
