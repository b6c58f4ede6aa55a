/*
 * Writes enum values to JSON as the text from GetDescription instead of their member names, while
 * reading JSON keeps the inherited StringEnumConverter behaviour.
 */
using System;
using Navigator.SharedKernel.GlobalHelpers;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace Navigator.SharedKernel.Enums
{
    /// <summary>
    /// https://stackoverflow.com/questions/21854706/how-can-i-show-the-friendly-name-of-an-enum-when-serializing-it-with-json-net
    /// </summary>
    public class TorrimexDescriptionEnumConverter : StringEnumConverter
    {
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A value that is not an enum makes this cast throw InvalidCastException.
            var enumValue = (Enum)value;
            writer.WriteValue(enumValue.GetDescription());
        }
    }
}
