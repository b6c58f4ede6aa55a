/*
 * Reads the header line once and splits it into column names. Each later non-blank line is split
 * by the same rules and paired with those names in a DynamicDelimitedFileRow. Splitting works on
 * one line at a time, so a quoted field cannot continue onto the next line.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Melvetor.Squid.Lite.Files
{
    /// <summary>
    /// Reads a delimited text file whose first line names the columns.
    /// </summary>
    public static class DynamicDelimitedFileStream
    {
        /// <summary>
        /// Returns one row per non-empty line after the header line. Fields may be wrapped in
        /// double quotes, with "" standing for a quote inside them, unless ignoreQuotes is true.
        /// </summary>
        public static List<DynamicDelimitedFileRow> Load(StreamReader reader, char delimiter, bool ignoreQuotes = false)
        {
            var rows = new List<DynamicDelimitedFileRow>();
            var headerLine = reader.ReadLine();
            // An empty stream gives an empty list, not an error.
            if (headerLine == null)
            {
                return rows;
            }

            var headers = SplitLine(headerLine, delimiter, ignoreQuotes);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Trim().Length > 0)
                {
                    rows.Add(new DynamicDelimitedFileRow(headers, SplitLine(line, delimiter, ignoreQuotes)));
                }
            }

            return rows;
        }

        private static List<string> SplitLine(string line, char delimiter, bool ignoreQuotes)
        {
            var fields = new List<string>();
            var field = new StringBuilder();
            var quoted = false;
            for (var i = 0; i < line.Length; i++)
            {
                var c = line[i];
                if (quoted)
                {
                    // Inside quotes, a doubled quote adds one quote and skips the second:
                    // a,"b,""c""",d gives a, b,"c" and d.
                    if (c == '"' && i + 1 < line.Length && line[i + 1] == '"')
                    {
                        field.Append('"');
                        i++;
                    }
                    else if (c == '"')
                    {
                        quoted = false;
                    }
                    else
                    {
                        field.Append(c);
                    }
                }
                else if (c == '"' && !ignoreQuotes)
                {
                    quoted = true;
                }
                else if (c == delimiter)
                {
                    // Each field is trimmed after it is built, so spaces at its ends are dropped
                    // even when they were inside quotes.
                    fields.Add(field.ToString().Trim());
                    field.Clear();
                }
                else
                {
                    field.Append(c);
                }
            }

            fields.Add(field.ToString().Trim());
            return fields;
        }
    }
}
