/*
 * Pairs a value with its template data type; the type is fixed at construction while the value can
 * be replaced.
 */
using Torrimex.Client.Model.Enums;

namespace Torrimex.Print.PrinterApi.Model
{
    public class SgtinResult
    {
        public TemplateDataTypes DataType { get; }
        public object Value { get; set; }

        public SgtinResult(TemplateDataTypes type, object val)
        {
            DataType = type;
            Value = val;
        }
    }
}
