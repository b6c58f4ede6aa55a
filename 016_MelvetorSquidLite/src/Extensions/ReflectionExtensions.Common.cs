using System;
using System.Collections;
using System.Linq;
using System.Reflection;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class ReflectionExtensions
    {
        /// <summary>
        /// The type of the full name, searched in the given assemblies, or in every loaded one when
        /// none are given; null when no assembly holds it.
        /// </summary>
        public static Type GetType(string typeName, Assembly[] assemblies)
        {
            return Type.GetType(typeName)
                ?? (assemblies ?? AppDomain.CurrentDomain.GetAssemblies())
                    .Select(a => a.GetType(typeName))
                    .FirstOrDefault(t => t != null);
        }

        /// <summary>
        /// True when the object has a public instance property whose name passes the check.
        /// </summary>
        public static bool HasProperty(this object obj, Func<string, bool> isName)
        {
            return obj != null && obj.GetType().GetProperties().Any(p => isName(p.Name));
        }

        /// <summary>
        /// The value of the first public instance property whose name passes the check; null when
        /// there is none.
        /// </summary>
        public static object GetProperty(this object obj, Func<string, bool> isName)
        {
            return obj?.GetType().GetProperties().FirstOrDefault(p => isName(p.Name))?.GetValue(obj);
        }

        /// <summary>
        /// True when the object is a collection other than a string.
        /// </summary>
        public static bool IsNonStringEnumerable(object obj)
        {
            return obj is IEnumerable && !(obj is string);
        }

        /// <summary>
        /// True when an element's named property has the value, compared as text.
        /// </summary>
        public static bool Any(IEnumerable list, string propertyName, object value)
        {
            return FirstOrDefault(list, propertyName, value) != null;
        }

        /// <summary>
        /// The first element whose named property has the value, compared as text; null when none.
        /// </summary>
        public static object FirstOrDefault(IEnumerable list, string propertyName, object value)
        {
            return list?.Cast<object>().FirstOrDefault(item =>
                item != null && Equals(item.GetProperty(p => p == propertyName)?.ToString(), value?.ToString()));
        }

        /// <summary>
        /// A method argument given as text with its type, as written in a format string.
        /// </summary>
        public class InvokeParameter
        {
            public ParameterType Type { get; set; }
            public string Value { get; set; }

            /// <summary>
            /// The .NET type of the argument.
            /// </summary>
            public Type GetParameterType()
            {
                switch (Type)
                {
                    case ParameterType.Int:
                        return typeof(int);
                    case ParameterType.Double:
                        return typeof(double);
                    case ParameterType.Float:
                        return typeof(float);
                    case ParameterType.DateTime:
                        return typeof(DateTime);
                    default:
                        return typeof(string);
                }
            }

            /// <summary>
            /// The argument parsed to its type; a value that fails to parse gives the type's default.
            /// </summary>
            public object GetParamterValue()
            {
                switch (Type)
                {
                    case ParameterType.Int:
                        int.TryParse(Value, out var intValue);
                        return intValue;
                    case ParameterType.Double:
                        double.TryParse(Value, out var doubleValue);
                        return doubleValue;
                    case ParameterType.Float:
                        float.TryParse(Value, out var floatValue);
                        return floatValue;
                    case ParameterType.DateTime:
                        DateTime.TryParse(Value, out var dateValue);
                        return dateValue;
                    default:
                        return Value;
                }
            }
        }

        /// <summary>
        /// The argument types a format string can give.
        /// </summary>
        public enum ParameterType
        {
            String,
            Int,
            Double,
            Float,
            DateTime
        }
    }
}
