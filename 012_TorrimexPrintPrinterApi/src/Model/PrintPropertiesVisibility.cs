/*
 * Declares a two-option enum: show only used print properties, or all.
 */
namespace Torrimex.Print.PrinterApi.Model
{
    public enum PrintPropertiesVisibility
    {
        ShowUsedOnly,
        ShowAll
    }
}
