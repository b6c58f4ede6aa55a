/*
 * Holds the search keys that the advanced-search key classes share: audit fields and generic
 * extended-property value kinds. The class is abstract, so it cannot be created. Because const
 * members are static, each derived class exposes these keys under its own name; for example,
 * AdvancedSearchSkuProperties.DateCreated gives DateCreated.
 */
namespace Navigator.SharedKernel.Constants
{
    public abstract class AdvancedSearchPropertyBase
    {
        public const string DateCreated = "DateCreated";
        public const string CreatedByUserId = "CreatedByUserId";
        public const string DateLastModified = "DateLastModified";
        public const string LastModifiedByUserId = "LastModifiedByUserId";
        public const string ExtendedPropertyId = "ExtendedPropertyId";
        public const string ExtendedPropertyStringValue = "ExtendedPropertyStringValue";
        public const string ExtendedPropertyDateValue = "ExtendedPropertyDateValue";
        public const string ExtendedPropertyDateTimeValue = "ExtendedPropertyDateTimeValue";
        public const string ExtendedPropertyNumberValue = "ExtendedPropertyNumberValue";
        public const string ExtendedPropertyDecimalValue = "ExtendedPropertyDecimalValue";
        public const string ExtendedPropertyBoolValue = "ExtendedPropertyBoolValue";
        public const string ExtendedPropertyOptionValue = "ExtendedPropertyOptionValue";
    }
}
