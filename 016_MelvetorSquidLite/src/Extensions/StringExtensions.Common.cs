/*
 * Walks the string once, tracking whether it is inside a backslash-delimited expression, inside
 * double quotes, and how deep it is in brackets. It cuts at a dot only when it is outside all
 * three.
 */
using System.Collections.Generic;
using System.Text;

namespace Melvetor.Squid.Lite.Extensions
{
    public static partial class StringExtensions
    {
        /// <summary>
        /// Splits a property path such as "Sku.\_.Name.ToUpper()\.Length" at its dots, leaving the
        /// dots inside a \expression\, brackets or quotes in place.
        /// </summary>
        public static IEnumerable<string> SplitFormatString(this string formatString)
        {
            var parts = new List<string>();
            var current = new StringBuilder();
            var inExpression = false;
            var inQuotes = false;
            var depth = 0;
            foreach (var c in formatString)
            {
                if (c == '\\')
                    inExpression = !inExpression;
                else if (c == '"')
                    inQuotes = !inQuotes;
                else if (c == '(' || c == '[')
                    depth++;
                else if (c == ')' || c == ']')
                    depth--;

                // The markers stay in the parts: "Sku.\_.Name.ToUpper()\.Length" gives "Sku",
                // "\_.Name.ToUpper()\" and "Length".
                if (c == '.' && !inExpression && !inQuotes && depth == 0)
                {
                    parts.Add(current.ToString());
                    current.Clear();
                }
                else
                {
                    current.Append(c);
                }
            }

            // The last part is always added, so "" gives one empty part and a trailing dot gives a
            // final empty one.
            parts.Add(current.ToString());
            return parts;
        }
    }
}
