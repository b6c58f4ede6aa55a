using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Linq.Dynamic.Core.CustomTypeProviders;
using System.Linq.Expressions;
using Torrimex.Common.Utilities;

namespace Torrimex.Print.PrinterApi.Extensions
{
    /// <summary>
    /// Turns field values into label text.
    /// </summary>
    public static class ValueExtensions
    {
        /// <summary>
        /// Knows the DynamicLinqExtensions helpers the conversions call, whether or not their
        /// assembly was loaded when dynamic LINQ first looked for such types.
        /// </summary>
        private static readonly ParsingConfig _parsingConfig = CreateParsingConfig();

        private static ParsingConfig CreateParsingConfig()
        {
            var config = new ParsingConfig();
            config.CustomTypeProvider = new DefaultDynamicLinqCustomTypeProvider(config, new[] { typeof(DynamicLinqExtensions) }, true);
            return config;
        }

        /// <summary>
        /// The value in the given format (a null format gives its plain text, an enum its name);
        /// null when there is no value.
        /// </summary>
        public static string FormatValue<T>(this T? value, string format) where T : struct
        {
            if (!value.HasValue)
            {
                return null;
            }

            return value.Value is IFormattable formattable ? formattable.ToString(format, null) : value.Value.ToString();
        }

        /// <summary>
        /// Evaluates a dynamic LINQ expression in which each key of the dictionary names its value,
        /// for example Batch.Substring(0, 3) with Batch = "ABC123" gives "ABC".
        /// </summary>
        public static object EvaluatePropertyValue(this Dictionary<string, string> properties, string expression)
        {
            var externals = properties.ToDictionary(p => p.Key, p => (object)p.Value);
            var lambda = DynamicExpressionParser.ParseLambda(_parsingConfig, new ParameterExpression[0], null, expression, externals);
            return lambda.Compile().DynamicInvoke();
        }
    }
}
