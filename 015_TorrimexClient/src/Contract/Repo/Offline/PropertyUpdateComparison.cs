namespace Torrimex.Client.Contract.Repo.Offline
{
    /// <summary>
    /// One property of a cached update seen three ways: as it was when the request was queued
    /// (original), as the server holds it now (current) and as the request wants it (update).
    /// </summary>
    public class PropertyUpdateComparison
    {
        public PropertyUpdateComparison(string propertyName, string propertyReference, PropertyUpdateComparisonValue originalValue,
            PropertyUpdateComparisonValue currentValue, PropertyUpdateComparisonValue updateValue)
        {
            PropertyName = propertyName;
            PropertyReference = propertyReference;
            OriginalValue = originalValue;
            CurrentValue = currentValue;
            UpdateValue = updateValue;
        }

        /// <summary>
        /// The display name: the property name, or an extended property's name.
        /// </summary>
        public string PropertyName { get; }

        /// <summary>
        /// The property name, or an extended property's id.
        /// </summary>
        public string PropertyReference { get; }

        public PropertyUpdateComparisonValue OriginalValue { get; }

        public PropertyUpdateComparisonValue CurrentValue { get; }

        public PropertyUpdateComparisonValue UpdateValue { get; }
    }

    /// <summary>
    /// A property value as text, with the text to show for it (a linked entity's name).
    /// </summary>
    public class PropertyUpdateComparisonValue
    {
        public PropertyUpdateComparisonValue()
        {
        }

        public PropertyUpdateComparisonValue(string value, string valueDisplay)
        {
            Value = value;
            ValueDisplay = valueDisplay;
        }

        public string Value { get; set; }

        public string ValueDisplay { get; set; }
    }

    /// <summary>
    /// Decides what a cached update does to a property the server may have changed since.
    /// </summary>
    public static class PropertyUpdateComparisonHelpers
    {
        /// <summary>
        /// True when the server and the update both changed the property, to different values.
        /// </summary>
        public static bool HasConflict(PropertyUpdateComparison comparison)
        {
            return ServerChanged(comparison)
                   && comparison.UpdateValue?.Value != comparison.OriginalValue?.Value
                   && comparison.UpdateValue?.Value != comparison.CurrentValue?.Value;
        }

        /// <summary>
        /// True when only the server changed the property, so the update must take the server's
        /// value instead of writing back the old one.
        /// </summary>
        public static bool RequiresMerge(PropertyUpdateComparison comparison)
        {
            return ServerChanged(comparison) && comparison.UpdateValue?.Value == comparison.OriginalValue?.Value;
        }

        private static bool ServerChanged(PropertyUpdateComparison comparison)
        {
            return comparison.CurrentValue?.Value != comparison.OriginalValue?.Value;
        }
    }
}
