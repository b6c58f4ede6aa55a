/*
 * Shows and edits the value of one order-SKU extended property, picked by the Guid given to the
 * constructor, from a bound list of such properties. Convert finds the matching property and
 * formats its value according to its data type, with dates shown in day-month-year order.
 * ConvertBack writes edited text back into that same property object and returns it. The two calls
 * share _prop, so ConvertBack depends on a Convert having run first on the same instance.
 */
using Torrimex.Client.Model.Dto.Orders;
using Torrimex.Client.Model.Enums;
using Torrimex.Print.PrinterApi.Model;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class PropConverter : IValueConverter
    {
        /// <summary>
        /// Fixed for the life of the converter; each instance serves a single extended property.
        /// </summary>
        private Guid _propId;
        /// <summary>
        /// Set by each Convert; it is the object that ConvertBack later changes in place.
        /// </summary>
        private OrderSkuExtendedPropertyDto _prop;

        public PropConverter(Guid id)
        {
            _propId = id;
        }
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var list = (List<OrderSkuExtendedPropertyDto>)value;
            // A null list or no matching id leaves _prop null, so the view shows an empty string.
            _prop = list?.FirstOrDefault(p => p.ExtendedPropertyId == _propId);
            return GetExtPropValue(_prop);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SetExtPropValue(_prop, value?.ToString());
            return _prop;
        }

        /// <summary>
        /// Only date types are reformatted; every other type returns the stored value as it is. A
        /// value that does not parse as a date is also returned unchanged.
        /// </summary>
        private string GetExtPropValue(OrderSkuExtendedPropertyDto prop)
        {
            var result = new GetResult();

            if (prop != null)
            {
                switch (prop.DataType)
                {
                    case TemplateDataTypes.DateAndTime:
                        // Format outgoing dates into standard format for printing
                        if (DateTime.TryParse(prop.Value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var d))
                        {
                            // Parsing with AssumeUniversal alone already yields local time, and
                            // the conversion to UTC and back keeps it local. For example, a stored
                            // 10:00 is shown as 11:00 on a machine at UTC+1.
                            d = d.ToUniversalTime();
                            d = d.ToLocalTime();
                            result.PropertyValue = d.ToString("dd-MM-yyyy HH:mm:ss");
                        }
                        else
                            result.PropertyValue = prop.Value;

                        break;
                    case TemplateDataTypes.Date:
                    case TemplateDataTypes.Day:
                    case TemplateDataTypes.Month:
                    case TemplateDataTypes.Year:
                        // Format outgoing dates into standard format for printing
                        if (DateTime.TryParse(prop.Value?.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out var e))
                        {
                            // AdjustToUniversal keeps the parsed value in UTC, so a date-only
                            // value is shown without any shift to local time.
                            e = e.ToUniversalTime();
                            result.PropertyValue = e.ToString("dd-MM-yyyy");
                        }
                        else
                            result.PropertyValue = prop.Value;

                        break;
                    case TemplateDataTypes.Decimal:
                    case TemplateDataTypes.Integer:
                    case TemplateDataTypes.Text:
                    case TemplateDataTypes.Weight:
                    default:
                        result.PropertyValue = prop.Value;
                        break;
                    case TemplateDataTypes.Option:
                    case TemplateDataTypes.Percentage:
                        result.PropertyValue = prop.Value;
                        break;
                }

            }
            else
                result.PropertyValue = string.Empty;
            return result.PropertyValue;
        }

        /// <summary>
        /// Does nothing when prop is null, so a ConvertBack with no matching property writes
        /// nothing and returns null.
        /// </summary>
        private void SetExtPropValue(OrderSkuExtendedPropertyDto prop, string val)
        {
            if (prop != null)
            {
                switch (prop.DataType)
                {
                    case TemplateDataTypes.DateAndTime:
                        // Convert to Date format, note that just date is always 00:00 so any time related functionality should stick to DateAndTime setting
                        if (DateTime.TryParse(val.ToString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeLocal, out var j))
                        {
                            // This reverses the display conversion: text is read as local time and
                            // stored as UTC. Entering 11:00 on a machine at UTC+1 stores 10:00.
                            j = j.ToUniversalTime();
                            prop.Value = j.ToString("dd-MM-yyyy HH:mm:ss");
                        }
                        else
                            prop.Value = val;
                        break;
                    case TemplateDataTypes.Date:
                    case TemplateDataTypes.Day:
                    case TemplateDataTypes.Month:
                    case TemplateDataTypes.Year:
                        // Convert to Date format
                        if (DateTime.TryParseExact(val, "dd-MM-yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                            || DateTime.TryParse(val, CultureInfo.InvariantCulture, DateTimeStyles.None, out d))
                        {
                            prop.Value = d.ToString("dd-MM-yyyy");
                        }
                        else
                            prop.Value = val;
                        break;
                    case TemplateDataTypes.Decimal:
                    case TemplateDataTypes.Integer:
                    case TemplateDataTypes.Text:
                    case TemplateDataTypes.Weight:
                    default:
                        prop.Value = val;
                        break;
                    case TemplateDataTypes.Option:
                    case TemplateDataTypes.Percentage:
                        prop.Value = val;
                        break;
                }
            }
        }
    }
}
