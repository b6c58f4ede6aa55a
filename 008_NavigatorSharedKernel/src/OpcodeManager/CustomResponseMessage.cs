using Navigator.SharedKernel.Enums;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Navigator.SharedKernel.OpcodeManager
{
    /// <summary>
    /// As we have a custom success response DTO and null python for how to create a failure response dto and I want to set the expectations around all reponses, this will be the base class for the 'Response Codes'.
    /// Use these for both reporting meaning full error codes and for telling the caller its a success.
    /// </summary>
    public class CustomResponseMessage
    {
        /// <summary>
        /// Written to JSON as the enum name rather than its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public CustomResponseCodes ErrorCode { get; private set; }

        public string Message { get; private set; }

        public string Field { get; private set; }

        public CustomResponseMessage(CustomResponseCodes errorCode, string message, string field = null)
        {
            this.ErrorCode = errorCode;
            this.Message = message;
            // Field is never null, so ToString and JSON callers see an empty string instead.
            this.Field = field ?? string.Empty;
        }

        public override string ToString()
        {
            // Gives "Code (Field) => message", leaving out the bracket when there is no field.
            return $"{this.ErrorCode}{(!String.IsNullOrEmpty(this.Field) ? $" ({this.Field})" : "")} => {this.Message}" ;
        }
    }
}
