/*
 * Describes one property of a searchable model by name and value type, with a navigation-property
 * flag. The two-argument constructor always sets the flag false, and the three-argument one takes
 * it from the caller.
 */
using System;

namespace Navigator.SharedKernel
{
    /// <summary>
    /// A child property of a searchable model/entity
    /// </summary>
    public class SearchProperty
    {
        /// <summary>
        /// The Property name
        /// </summary>
        public string Property { get; set; }

        public bool IsNavigationProperty { get; set; }

        public Type PropertyValueType { get; set; }
        public SearchProperty(string prop, Type valueType)
        {
            Property = prop;
            PropertyValueType = valueType;
            IsNavigationProperty = false;
        }

        public SearchProperty(string prop, bool isNavigationProperty, Type valueType)
        {
            Property = prop;
            PropertyValueType = valueType;
            IsNavigationProperty = isNavigationProperty;
        }
    }
}
