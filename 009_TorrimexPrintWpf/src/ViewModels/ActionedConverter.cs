/*
 * Turns a boolean into a tick image when true and a cross image when false, both loaded from
 * relative image paths; ConvertBack ignores its input and returns the last boolean that Convert
 * received.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media.Imaging;

namespace Torrimex.Print.Wpf.ViewModels
{
    public class ActionedConverter : IValueConverter
    {
        bool _value;
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            _value = (bool)value;

            if (!_value)
                return new BitmapImage(new Uri("/Images/cross.png", UriKind.Relative));

            return new BitmapImage(new Uri("/Images/tick.png", UriKind.Relative));
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return _value;
        }
    }
}
