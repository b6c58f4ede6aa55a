/*
 * Holds one extended property value as text, tagged with a data type name. GetValue turns the text
 * into a typed object, or, for the reference types, returns the linked item, place, person or
 * collection.
 */
using System.Globalization;

namespace Navigator.SharedKernel.Integration.Dto.IntegrationDtos
{
    public class IntegrationExtendedProperty
    {
        public Guid ExtendedPropertyId { get; set; }
        public string ExtendedPropertyName { get; set; }
        public string ExtendedPropertyDataType { get; set; }
        public string? ExtendedPropertyValue { get; set; }
        public string? SelectOptionId { get; set; }
        public ItemIntegrationDto Item { get; set; }
        public PlaceIntegrationDto Place { get; set; }
        public PersonIntegrationDto Person { get; set; }
        public CollectionIntegrationDto Collection { get; set; }


        /// <summary>
        /// Dispatches on an exact, case-sensitive match of ExtendedPropertyDataType. An unknown or
        /// null type name falls through to the final null, and so does text that fails to parse for
        /// its type.
        /// </summary>
        public object? GetValue()
        {
            if (ExtendedPropertyDataType == "Date" || ExtendedPropertyDataType == "DateTime")
            {
                // Parses with the invariant culture; AssumeUniversal treats text without an offset
                // as UTC. ToUniversalTime then returns UTC, e.g. 12:00 with offset +02:00 becomes
                // 10:00 UTC.
                if (DateTime.TryParse(ExtendedPropertyValue, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal, out var date))
                    return date.ToUniversalTime();
            }
            else if (ExtendedPropertyDataType == "String")
            {
                // Returns the text unchanged, null included.
                return ExtendedPropertyValue;
            }
            else if (ExtendedPropertyDataType == "Number")
            {
                // NumberStyles.Integer allows surrounding whitespace and a leading sign but no
                // separators or decimal point, so "12.5" fails and yields null; "-42" yields -42
                // as a boxed long.
                if (long.TryParse(ExtendedPropertyValue, NumberStyles.Integer, CultureInfo.InvariantCulture, out var number))
                    return number;
            }
            else if (ExtendedPropertyDataType == "Decimal")
            {
                // NumberStyles.Number with the invariant culture accepts thousands separators and
                // a decimal point, so "1,234.50" yields 1234.50m.
                if (decimal.TryParse(ExtendedPropertyValue, NumberStyles.Number, CultureInfo.InvariantCulture,
                        out var number))
                    return number;
            }
            else if (ExtendedPropertyDataType == "Bool")
            {
                // bool.TryParse accepts "true" or "false" in any letter case; "1" or "yes" fails
                // and yields null.
                if (bool.TryParse(ExtendedPropertyValue, out var boolValue))
                    return boolValue;
            }
            else if (ExtendedPropertyDataType == "SelectList")
            {
                // Returns the raw value text, not SelectOptionId.
                return ExtendedPropertyValue;
            }
            else if (ExtendedPropertyDataType == "Item")
            {
                // Returns the linked object, which may be null when it was never set.
                return Item;
            }
            else if (ExtendedPropertyDataType == "Place")
            {
                return Place;
            }
            else if (ExtendedPropertyDataType == "Person")
            {
                return Person;
            }
            else if (ExtendedPropertyDataType == "Collection")
            {
                return Collection;
            }


            return null;
        }
    }
}
