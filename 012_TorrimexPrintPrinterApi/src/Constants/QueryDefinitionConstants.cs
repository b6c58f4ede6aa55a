/*
 * Maps the "~Empty~" token to a real empty string through the Values lookup table.
 */
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Constants
{
    public static class QueryDefinitionConstants
    {
        public const string StringEmpty = "~Empty~";
        public static readonly Dictionary<string, string> Values = new Dictionary<string, string>
        {
            {StringEmpty, string.Empty}
        };
    }
}
