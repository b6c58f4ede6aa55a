/*
 * Pairs a mapped export column with one concrete value. It copies the column's name, field and
 * owner, but gives the copy a new id instead of the source column's id.
 */
namespace Torrimex.Print.PrinterApi.Model
{
    public class ExportMappedColumnValue : ExportMappedColumn
    {
        public object Value { get; set; }

        public static ExportMappedColumnValue FromMappedColumn(ExportMappedColumn mappedCol, object value)
        {
            return new ExportMappedColumnValue
            {
                ColumnId = System.Guid.NewGuid(),
                ColumnName = mappedCol.ColumnName,
                MappedField = mappedCol.MappedField,
                BelongsTo = mappedCol.BelongsTo,
                Value = value
            };
        }
    }
}
