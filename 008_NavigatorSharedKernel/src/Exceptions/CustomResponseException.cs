/*
 * Exception that carries a response code and the name of the field it concerns alongside the
 * message.
 */
using System;
using Navigator.SharedKernel.Enums;

namespace Navigator.SharedKernel.Exceptions
{
    public class CustomResponseException : Exception
    {
        public CustomResponseException(CustomResponseCodes responseCode, string field, string message) : base(message)
        {
            ResponseCode = responseCode;
            Field = field;
        }

        /// <summary>
        /// Without a message argument, Message falls back to the default text that Exception
        /// generates for the type.
        /// </summary>
        public CustomResponseException(CustomResponseCodes responseCode, string field)
        {
            ResponseCode = responseCode;
            Field = field;
        }

        public CustomResponseCodes ResponseCode { get; set; }
        public string Field { get; set; }
    }
}
