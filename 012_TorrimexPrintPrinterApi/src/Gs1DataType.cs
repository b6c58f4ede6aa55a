/*
 * Distinguishes numeric from alphanumeric GS1 data.
 */
namespace Torrimex.Print.PrinterApi
{
    public enum Gs1DataType
    {
        Numeric = 0,
        Alphanumeric = 1
    }
}
