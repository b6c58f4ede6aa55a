/*
 * Two internal attributes for properties, each allowed more than once on one property: one carries
 * an optional identifier and the other a table name, and both only hold those values.
 */
using System;

namespace Torrimex.Client.Model.Internal
{
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    internal class CustomisablePropertyAttribute : Attribute
    {
        public string Identifier { get; set; }

        /// <summary>
        /// Leaves Identifier null.
        /// </summary>
        public CustomisablePropertyAttribute()
        {
        }

        public CustomisablePropertyAttribute(string identifier)
        {
            Identifier = identifier;
        }
    }

    [AttributeUsage(AttributeTargets.Property, AllowMultiple = true)]
    internal class WebTablePropertyAttribute : Attribute
    {
        public string TableName { get; set; }

        public WebTablePropertyAttribute(string tableName)
        {
            TableName = tableName;
        }
    }
}
