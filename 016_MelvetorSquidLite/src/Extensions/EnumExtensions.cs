using System;
using System.ComponentModel;
using System.Reflection;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class EnumExtensions
    {
        /// <summary>
        /// The member's [Description] text, or its name when it has none; null for a null
        /// (nullable) value.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            if (value == null)
            {
                return null;
            }

            var name = value.ToString();
            var field = value.GetType().GetField(name);
            return field?.GetCustomAttribute<DescriptionAttribute>()?.Description ?? name;
        }
    }
}
