/*
 * Carries one response message with an optional error code and the field it concerns; ToString
 * renders the field and message as a single newline-terminated line.
 */
using Navigator.SharedKernel.Enums;

namespace Torrimex.Client.Model.Responses
{
    public class CustomResponseMessage
    {
        public CustomResponseCodes? ErrorCode { get; set; }
        public string Message { get; set; }
        public string Field { get; set; }

        public override string ToString()
        {
            return "Field: " + Field + " ++++ " + Message + "\n";
        }
    }
}
