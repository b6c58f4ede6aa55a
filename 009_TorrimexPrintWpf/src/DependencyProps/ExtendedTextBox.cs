/*
 * A TextBox whose NumberOnly flag, once turned on, subscribes a TextChanged handler. From then on,
 * any text containing a character that is not a digit is cleared.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.DependencyProps
{
    public class ExtendedTextBox : TextBox
    {
        private static readonly DependencyProperty NumberOnlyProperty =
           DependencyProperty.Register("NumberOnly", typeof(bool), typeof(ExtendedTextBox), new PropertyMetadata(false, OnValueChanged));

        private static void OnValueChanged(DependencyObject sender, DependencyPropertyChangedEventArgs args)
        {
            var extendedTextBox = (ExtendedTextBox)sender;
            if ((bool)args.NewValue)
            {
                // The subscription happens when the value changes to true. The same static handler
                // then runs on every text change of this box.
                extendedTextBox.TextChanged += TextBox_TextChanged;
            }
        }

        private static void TextBox_TextChanged(object sender, TextChangedEventArgs e)
        {
            TextBox tb = sender as TextBox;

            // Clearing the text below raises TextChanged again. This check ends that second call
            // at once.
            if (string.IsNullOrEmpty(tb.Text))
            {
                return; // Nothing to validate
            }

            // The whole text is checked, not just the last keystroke. For example, "12a" fails on
            // 'a' and becomes "", while "123" is kept. char.IsDigit also accepts Unicode decimal
            // digits from other scripts.
            if (!tb.Text.All(char.IsDigit))
            {
                tb.Text = "";
                return;
            }
        }

        public bool NumberOnly
        {
            get { return (bool)GetValue(NumberOnlyProperty); }
            set { SetValue(NumberOnlyProperty, value); }
        }
    }
}
