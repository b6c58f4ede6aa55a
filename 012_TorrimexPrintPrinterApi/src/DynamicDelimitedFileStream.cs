using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CsvHelper;
using CsvHelper.Configuration;

namespace Torrimex.Print.PrinterApi
{
    /// <summary>
    /// Reads a delimited text file whose first line names the columns.
    /// </summary>
    public static class DynamicDelimitedFileStream
    {
        /// <summary>
        /// The data rows, in file order. Each row gives its values by column name (row["Sku"])
        /// and its column names through GetHeaderColumns(). Quoted fields follow RFC 4180 unless
        /// ignoreQuotes is true.
        /// </summary>
        public static IEnumerable<DynamicDelimitedRow> Load(StreamReader reader, char delimiter, bool ignoreQuotes)
        {
            var configuration = new Configuration
            {
                Delimiter = delimiter.ToString(),
                IgnoreQuotes = ignoreQuotes,
                HasHeaderRecord = true
            };

            var rows = new List<DynamicDelimitedRow>();
            using (var parser = new CsvParser(reader, configuration, true))
            {
                var header = parser.Read();
                if (header == null)
                {
                    return rows;
                }

                string[] fields;
                while ((fields = parser.Read()) != null)
                {
                    rows.Add(new DynamicDelimitedRow(header, fields));
                }
            }

            return rows;
        }
    }

    /// <summary>
    /// One data row of a delimited file.
    /// </summary>
    public class DynamicDelimitedRow
    {
        private readonly string[] _header;
        private readonly Dictionary<string, string> _values = new Dictionary<string, string>();

        internal DynamicDelimitedRow(string[] header, string[] fields)
        {
            _header = header;
            for (var i = 0; i < header.Length; i++)
            {
                _values[header[i]] = i < fields.Length ? fields[i] : null;
            }
        }

        /// <summary>
        /// The value in the named column; a name the file lacks throws KeyNotFoundException.
        /// </summary>
        public object this[string column]
        {
            get
            {
                if (!_values.TryGetValue(column, out var value))
                {
                    throw new KeyNotFoundException($"The file has no column '{column}'");
                }

                return value;
            }
        }

        /// <summary>
        /// The column names, in file order.
        /// </summary>
        public IEnumerable<string> GetHeaderColumns()
        {
            return _header;
        }
    }
}
