using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ReflectionExtensions
    {
        /// <summary>
        /// True for list-like properties (any IEnumerable) other than string.
        /// </summary>
        public static bool IsNonStringEnumerable(this PropertyInfo property) =>
            property.PropertyType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(property.PropertyType);

        /// <summary>
        /// The properties declared on the type and on each of its base types, the type's own first.
        /// </summary>
        public static IList<PropertyInfo> GetAllDeclaredProperties(this Type type)
        {
            var properties = new List<PropertyInfo>();
            for (var current = type; current != null; current = current.GetTypeInfo().BaseType)
            {
                properties.AddRange(current.GetTypeInfo().DeclaredProperties);
            }

            return properties;
        }

        /// <summary>
        /// Copies every readable public property of source onto the target's writable public
        /// property of the same name, where the value fits its type. Others are left as they are.
        /// </summary>
        public static void CopyProperties<T>(this T target, object source)
        {
            if (target == null || source == null)
                return;

            var targetProperties = target.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => p.CanWrite && p.GetIndexParameters().Length == 0)
                .GroupBy(p => p.Name)
                .ToDictionary(g => g.Key, g => g.First());

            foreach (var sourceProperty in source.GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!sourceProperty.CanRead || sourceProperty.GetIndexParameters().Length > 0
                    || !targetProperties.TryGetValue(sourceProperty.Name, out var targetProperty)
                    || !targetProperty.PropertyType.IsAssignableFrom(sourceProperty.PropertyType))
                    continue;

                targetProperty.SetValue(target, sourceProperty.GetValue(source));
            }
        }
    }
}
