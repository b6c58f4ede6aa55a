/*
 * Reflection and conversion helpers: whitespace rewriting through one shared Regex, shifting an
 * object's writable DateTime and DateTimeOffset properties into a named time zone, forgiving
 * string-to-enum parsing, enum descriptions from EnumMemberAttribute, type lookup by name across
 * loaded assemblies, a default-value test for structs, and a dictionary builder that drops failing
 * entries. UpdateDateTimePropertiesToTimeZone uses GetAllDateTimeProperties to pick the properties
 * it converts.
 */
using Melvetor.Squid.Lite.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text.RegularExpressions;

namespace Navigator.SharedKernel.GlobalHelpers
{
    public static class GenericExtensions
    {
        /// <summary>
        /// Matches any run of whitespace, so "a   b" with "_" gives "a_b"; null input makes
        /// Regex.Replace throw ArgumentNullException.
        /// </summary>
        static readonly Regex sWhitespace = new Regex(@"\s+");

        public static string ReplaceWhiteSpace(this string input, string replacement)
        {
            return sWhitespace.Replace(input, replacement);
        }

        public static string RemoveWhiteSpace(this string input)
        {
            return sWhitespace.Replace(input, "");
        }

        /// <summary>
        /// DateTime, DateTime?, DateTimeOffset and DateTimeOffset? properties are all matched here.
        /// </summary>
        public static IEnumerable<PropertyInfo> GetAllDateTimeProperties(this Type type)
        {
            return type
                   .GetProperties(BindingFlags.Public | BindingFlags.Instance)
                   .Where(p => p.PropertyType == typeof(DateTime) || p.PropertyType == typeof(DateTime?) || p.PropertyType == typeof(DateTimeOffset) || p.PropertyType == typeof(DateTimeOffset?));
        }

        /// <summary>
        /// Changes the object in place; an id unknown to the system makes FindSystemTimeZoneById
        /// throw TimeZoneNotFoundException, after earlier properties have already been converted.
        /// </summary>
        public static void UpdateDateTimePropertiesToTimeZone(this object a, string timeZone)
        {
            var dateTimeProperties = GetAllDateTimeProperties(a.GetType());
            if (string.IsNullOrEmpty(timeZone))
            {
                timeZone = "AUS Eastern Standard Time";
            }
            foreach (var prop in dateTimeProperties)
            {
                if (prop.CanWrite && prop.CanRead)
                {
                    if (prop.PropertyType == typeof(DateTime) || prop.PropertyType == typeof(DateTime?))
                    {
                        var value = prop.GetValue(a);
                        // A DateTime? holding a value boxes as a plain DateTime, so the cast works
                        // for both types; a null one boxes to null and is skipped.
                        if (value != null)
                        {
                            var dateTimevalue = (DateTime)value;
                            dateTimevalue = string.IsNullOrEmpty(timeZone) ? dateTimevalue.InUtcTime() : TimeZoneInfo.ConvertTime(dateTimevalue.InUtcTime(), TimeZoneInfo.FindSystemTimeZoneById(timeZone));
                            prop.SetValue(a, dateTimevalue);
                        }
                    }
                    else if (prop.PropertyType == typeof(DateTimeOffset) || prop.PropertyType == typeof(DateTimeOffset?))
                    {
                        var value = prop.GetValue(a);
                        if (value != null)
                        {
                            var dateTimevalue = (DateTimeOffset)value;
                            // The instant is kept and only the offset changes: the zone's local
                            // time is found first so GetUtcOffset picks the daylight-saving offset
                            // in force, e.g. 00:00 UTC in a zone at +11 becomes 11:00+11:00.
                            var convertedDateTimeWithOffsetTimeZone = TimeZoneInfo.ConvertTimeFromUtc(dateTimevalue.UtcDateTime, TimeZoneInfo.FindSystemTimeZoneById(timeZone));
                            dateTimevalue = dateTimevalue.ToOffset(TimeZoneInfo.FindSystemTimeZoneById(timeZone).GetUtcOffset(convertedDateTimeWithOffsetTimeZone));
                            prop.SetValue(a, dateTimevalue);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convert string to enum type safe
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="enumStr"></param>
        /// <returns></returns>
        public static T ToEnum<T>(this string enumStr)
        {
            try
            {
                var t = typeof(T);
                if (t.IsGenericType)
                {
                    t = t.GenericTypeArguments[0]; // handle generic type nullables
                }
                // Enum.Parse is case-sensitive and also accepts numeric text; null, an unknown
                // name or a non-enum T lands in the catch, returning null for a nullable T and 0
                // for a plain enum.
                return (T)Enum.Parse(t, enumStr);
            }
            catch
            {
                return default(T);
            }
        }

        /// <summary>
        /// Get enum text description
        /// </summary>
        /// <param name="en"></param>
        /// <returns></returns>
        public static string GetDescription(this Enum en)
        {
            // A combined flags value such as "A, B" matches no single member and falls back to
            // ToString.
            MemberInfo[] memInfo = en.GetType().GetMember(en.ToString());
            if (memInfo != null && memInfo.Length > 0)
            {
                object[] attrs = memInfo[0].GetCustomAttributes(
                    typeof(EnumMemberAttribute), false);
                if (attrs != null && attrs.Length > 0)
                    return ((EnumMemberAttribute)attrs[0]).Value;
            }
            return en.ToString();
        }

        /// <summary>
        /// Create type
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="knownTypeInAssembly"></param>
        /// <returns></returns>
        public static Type CreateType(this string typeName, Type knownTypeInAssembly = null)
        {
            var type = typeName;
            // Without an assembly-qualified name, Type.GetType searches only the currently
            // executing assembly and the core library, hence the wider search below.
            var t = Type.GetType(type); // first try standart way
            if (t != null) return t;

            var assemblies = new List<Assembly>();
            // A known type limits the search to its own assembly; otherwise each loaded assembly
            // is tried in order, the first match wins, and null means none has the type.
            if (knownTypeInAssembly != null) // if we know in which assebkly should look for then check it first
            {
                assemblies.Add(knownTypeInAssembly.Assembly);
            }
            else
            {
                assemblies = AppDomain.CurrentDomain.GetAssemblies().ToList();
            }
            // wandering in assemblies trying to find class definition
            foreach (var assembly in assemblies)
            {
                t = assembly.GetType(type);
                if (t != null) return t;
            }
            return null;
        }

        /// <summary>
        /// Check if value is default. Applicapable to value types only
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        public static bool IsDefault<T>(this T value)
        where T : struct
        {
            return value.Equals(default(T));
        }

        /// <summary>
        /// Never throws for a bad item: null keys are skipped, an exception from either selector
        /// drops only that item, and a repeated key overwrites the earlier element, so keys a, b, a
        /// keep the last a.
        /// </summary>
        public static Dictionary<TKey, TElement> ToSafeDictionary<TSource, TKey, TElement>(
                this IEnumerable<TSource> source,
                Func<TSource, TKey> keySelector,
                Func<TSource, TElement> elementSelector)
        {
            var ret = new Dictionary<TKey, TElement>();
            foreach (var x in source)
            {
                try
                {
                    var key = keySelector(x);
                    // skip entities with null or empty key
                    var strKey = key as string;
                    if (key == null && string.IsNullOrEmpty(strKey))
                    {
                        continue;
                    }
                    ret[key] = elementSelector(x);
                }
                catch (Exception)
                {
                }
            }
            return ret;
        }
    }
}
