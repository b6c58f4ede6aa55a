/*
 * Shows a number with two decimal places in the current culture, so 3.14159 becomes "3.14";
 * ConvertBack parses the text as a decimal and returns zero when the text is null or does not
 * parse.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class DecimalFormatConverter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            double decimalVal = System.Convert.ToDouble (value);
            return string.Format ("{0:0.00}", value);
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool parsedOk = decimal.TryParse (value?.ToString (),out decimal decimalValue);

            return parsedOk ? decimalValue : (object)0d;
        }
    }
}
