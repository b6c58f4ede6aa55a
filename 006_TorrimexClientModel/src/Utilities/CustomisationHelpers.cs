/*
 * Reflection helpers that read property-level attributes from a type and turn them into small name
 * records. GetCustomisableProperties and GetWebTableProperties scan the type's public properties
 * and build one CustomisableProperty or WebTableProperty per matching attribute instance.
 * CustomisableProperty derives its default identifier from the reflected type's name, falling back
 * on FindFirstUppercase to split it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Torrimex.Client.Model.Internal;
using System;

// ReSharper disable once CheckNamespace
namespace Torrimex.Client.Model.Utilities
{
    public static class CustomisationHelpers
    {
        /// <summary>
        /// Returns true if the class has a <typeparamref name="T"/> attribute.
        /// </summary>
        public static bool HasAttribute<T>(this Type provider) where T : Attribute
        {
            // Passing true also searches the type's base classes.
            var attrs = provider.GetCustomAttributes(typeof(T), true);
            return attrs.Length > 0;
        }

        /// <summary>
        /// Collection of specified attributes for a class.
        /// </summary>
        public static List<T> GetAttributes<T>(this Type provider) where T : Attribute
        {
            // Collects attributes from the public properties only; attributes placed on the type
            // itself are not included.
            var result = provider.GetProperties().SelectMany(x => x.GetCustomAttributes(typeof(T), true));
            return result.Cast<T>().ToList();
        }

        public static List<CustomisableProperty> GetCustomisableProperties(this Type provider)
        {
            var customisableProperties = provider.GetProperties()
                                                .Where(prop => Attribute.IsDefined(prop, typeof(CustomisablePropertyAttribute)));

            // Each attribute instance on a property yields its own entry, so a property carrying
            // the attribute twice appears twice.
            var properties = customisableProperties.SelectMany(x => x.GetCustomAttributes(typeof(CustomisablePropertyAttribute))
                                            .Select(y => new CustomisableProperty(x, y as CustomisablePropertyAttribute)));

            return properties.ToList();
        }

        public static List<WebTableProperty> GetWebTableProperties(this Type provider)
        {
            var customisableProperties = provider.GetProperties()
                                                .Where(prop => Attribute.IsDefined(prop, typeof(WebTablePropertyAttribute)));

            var properties = customisableProperties.SelectMany(x => x.GetCustomAttributes(typeof(WebTablePropertyAttribute))
                                            .Select(y => new WebTableProperty(x, y as WebTablePropertyAttribute)));

            return properties.ToList();
        }

        /// <summary>
        /// Returns the index of the first uppercase letter at or after startAt, or input.Length
        /// when there is none; e.g. "OrderLine" with startAt 1 gives 5.
        /// </summary>
        public static int FindFirstUppercase(this string input, int startAt = 0)
        {
            int index = 0;

            foreach (char letter in input)
            {
                if (char.IsUpper(letter) && index >= startAt)
                    break;

                index++;
            };

            return index;
        }

    }

    public class CustomisableProperty
    {
        public string Identifier { get; set; }
        public string PropertyName { get; set; }

        internal CustomisableProperty(PropertyInfo prop, CustomisablePropertyAttribute attr)
        {
            // Keeps the text after the last dot of the attribute's Identifier, e.g.
            // "Order.Reference" gives "Reference"; without an Identifier the property name is
            // used.
            PropertyName = !string.IsNullOrEmpty(attr.Identifier) ? attr.Identifier.Substring(attr.Identifier.LastIndexOf(".") >= 0 ? attr.Identifier.LastIndexOf(".") + 1 : 0) : prop.Name;
            // The default joins the entity name and the property name, e.g. property Name read
            // from ItemSummaryDto gives "Item.Name".
            Identifier = !string.IsNullOrEmpty(attr.Identifier) ? attr.Identifier : GetEntityName(prop.ReflectedType.Name) + "." + prop.Name;
        }

        private string GetEntityName(string typeName)
        {
            var index = typeName.IndexOf("DetailDto");

            // The index > 0 test skips a match at position 0, so the returned prefix is never
            // empty.
            if (index > 0)
                return typeName.Substring(0, index);

            index = typeName.IndexOf("SummaryDto");

            if (index > 0)
                return typeName.Substring(0, index);

            // Cuts before the second capitalised word, e.g. "OrderLine" gives "Order"; with no
            // later capital the index equals the length and the whole name is kept.
            index = CustomisationHelpers.FindFirstUppercase(typeName, 1);

            if (index > 0)
                return typeName.Substring(0, index);

            return typeName;

        }
    }

    public class WebTableProperty
    {
        public string TableName { get; set; }
        public string PropertyName { get; set; }

        internal WebTableProperty(PropertyInfo prop, WebTablePropertyAttribute attr)
        {
            PropertyName = prop.Name;
            TableName = attr.TableName;
        }
    }
}
