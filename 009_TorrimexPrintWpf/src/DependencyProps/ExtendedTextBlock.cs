/*
 * A TextBlock with a Required flag. When the flag is set to true, the text turns bold.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.DependencyProps
{
    public class ExtendedTextblock : TextBlock
    {
        public static readonly DependencyProperty RequiredProperty =
              DependencyProperty.Register("Required", typeof(bool), typeof(ExtendedTextblock), new PropertyMetadata(false, OnValueChanged));

        public bool Required
        {
            get { return (bool)GetValue(RequiredProperty); }
            set { SetValue(RequiredProperty, value); }
        }

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var textBlock = (TextBlock)sender;
            // Only a true value does anything. The sender is cast to TextBlock and its FontWeight
            // is set to Bold.
            if ((bool)args.NewValue)
            {
                textBlock.FontWeight = FontWeights.Bold;
            }
        }
    }
}
