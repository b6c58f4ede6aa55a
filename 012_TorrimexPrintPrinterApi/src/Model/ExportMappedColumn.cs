/*
 * Describes one export column: a column name, the flat field it draws values from, and an optional
 * owner category that Json.NET writes as enum text rather than a number. EmptyExportColumn gives a
 * blank column with a fresh id.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;

namespace Torrimex.Print.PrinterApi.Model
{
    public class ExportMappedColumn
    {
        /// <summary>
        /// [JsonProperty] lets Json.NET fill this protected setter when deserializing, so a saved
        /// column keeps its id on reload.
        /// </summary>
        [JsonProperty]
        public Guid ColumnId { get; protected set; }
        public string ColumnName { get; set; }
        public ObjectFlatProperty MappedField { get; set; }
        [JsonConverter(typeof(StringEnumConverter))]
        public ExtendedPropertyBelongsTo? BelongsTo { get; set; }

        public static ExportMappedColumn EmptyExportColumn()
        {
            return new ExportMappedColumn
            {
                ColumnId = Guid.NewGuid(),
                ColumnName = "",
                MappedField = null
            };
        }
    }
}
