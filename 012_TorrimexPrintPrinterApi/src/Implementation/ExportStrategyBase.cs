/*
 * Base for order export strategies that fill an Excel package from an order integration DTO.
 * Subclasses implement ProcessOrderComponentAsync. The helpers use reflection to collect values
 * for mapped columns by property path, collect values from extended properties, and write the
 * collected values into every row of a DataTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;
using Navigator.SharedKernel.Integration.Dto.IntegrationDtos;
using OfficeOpenXml;
using OrderIntegrationDto = Navigator.SharedKernel.Integration.Dto.IntegrationDtos.OrderIntegrationDto;
using System.Data;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public abstract class ExportStrategyBase : IOrderExporterStrategy
    {
        public abstract Task ProcessOrderComponentAsync(ExportModel exportModel, OrderIntegrationDto orderDto, ExcelPackage excelPackage);

        /// <summary>
        /// Walks the public properties of source. Primitive, value-type and string properties are
        /// matched against the column PropertyPath: "Name" at the top level, or "Parent.Name" when
        /// nested. Non-generic reference properties are walked again with only their own name as
        /// the parent, so just one level of prefix is kept. For example, City reached through
        /// Customer.Address is matched as "Address.City". Only the first matching column is used,
        /// null values are still added, and a null source ends that branch.
        /// </summary>
        protected void HydrateCoreModelRecursively(string parentName, IEnumerable<ExportMappedColumn> mappedColumns, object source,
            IList<ExportMappedColumnValue> mappedValues)
        {
            if (source == null)
            {
                return;
            }

            PropertyInfo[] properties = source.GetType().GetTypeInfo().GetProperties();

            for (int i = 0; i < properties.Length; i++)
            {
                PropertyInfo property = properties[i];

                // Nullable<T> and enums count as value types, so they are mapped here even though
                // Nullable is generic.
                if (property.PropertyType.IsPrimitive || property.PropertyType.IsValueType || property.PropertyType == typeof(string))
                {
                    if (string.IsNullOrEmpty(parentName))
                    {
                        ExportMappedColumn selectedColumn = mappedColumns.FirstOrDefault(t => t.MappedField.PropertyPath == property.Name);
                        if (selectedColumn != null)
                        {
                            object val = property.GetValue(source);
                            mappedValues.Add(ExportMappedColumnValue.FromMappedColumn(selectedColumn, val));
                        }
                    }
                    else
                    {
                        ExportMappedColumn selectedColumn = mappedColumns.FirstOrDefault(t => t.MappedField.PropertyPath == parentName + "." + property.Name);
                        if (selectedColumn != null)
                        {
                            object val = property.GetValue(source);
                            mappedValues.Add(ExportMappedColumnValue.FromMappedColumn(selectedColumn, val));
                        }
                    }
                }
                else
                {
                    // Generic reference types, such as lists, are not walked, so values inside
                    // collections are never mapped by this method.
                    if (!property.PropertyType.IsGenericType)
                    {
                        HydrateCoreModelRecursively(property.Name, mappedColumns, property.GetValue(source), mappedValues);
                    }
                }
            }
        }

        protected List<ExportMappedColumnValue> HydrateCoreModel(ExportModel model, OrderIntegrationDto orderIntegrationDto)
        {
            List<ExportMappedColumnValue> mappedValues = new List<ExportMappedColumnValue>();
            HydrateCoreModelRecursively("", model.MappedColumns, orderIntegrationDto, mappedValues);
            return mappedValues;
        }

        protected List<ExportMappedColumnValue> HydrateChildCoreModel(IEnumerable<ExportMappedColumn> sourceColumns, object dataSource)
        {
            List<ExportMappedColumnValue> mappedValues = new List<ExportMappedColumnValue>();
            HydrateCoreModelRecursively("", sourceColumns, dataSource, mappedValues);
            return mappedValues;
        }

        /// <summary>
        /// Writes every non-null value into its named column on each row already in the table. A
        /// null value leaves the cell as it is. An empty or null list does nothing. The DataRow
        /// name indexer throws when the column does not exist.
        /// </summary>
        protected void HydrateSourceTable(DataTable dtSource, IList<ExportMappedColumnValue> mappedModels)
        {
            if (mappedModels != null && mappedModels.Count > 0)
            {
                for (int i = 0; i < dtSource.Rows.Count; i++)
                {
                    foreach (ExportMappedColumnValue mappedModel in mappedModels)
                    {
                        if (mappedModel.Value != null)
                        {
                            dtSource.Rows[i][mappedModel.ColumnName] = mappedModel.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// For each column, finds an extended property whose name matches the column's
        /// PropertyPath, ignoring case through ToLower. Columns with no match, or whose value is
        /// null, are left out of the result.
        /// </summary>
        protected IList<ExportMappedColumnValue> HydrateModelExtendedProperties(IEnumerable<ExportMappedColumn> sourceColumns,
            IList<IntegrationExtendedProperty> extendedProperties)
        {
            IList<ExportMappedColumnValue> mappedValues = new List<ExportMappedColumnValue>();

            foreach (ExportMappedColumn sourceColumn in sourceColumns)
            {
                IntegrationExtendedProperty extendedProperty = extendedProperties.ToList().FirstOrDefault(t => t.ExtendedPropertyName.ToLower() == sourceColumn.MappedField.PropertyPath.ToLower());

                ExportMappedColumnValue mappedFieldValue = ExportMappedColumnValue.FromMappedColumn(sourceColumn, extendedProperty?.GetValue());
                if (mappedFieldValue.Value != null)
                {
                    mappedValues.Add(mappedFieldValue);
                }
            }

            return mappedValues;
        }
    }
}
