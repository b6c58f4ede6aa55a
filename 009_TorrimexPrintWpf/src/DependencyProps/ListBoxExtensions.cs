/*
 * An attached flag for ListBox. It adds a SelectionChanged handler that scrolls the newly selected
 * item into view, so a selection made from code stays visible.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.DependencyProps
{
    public static class ListBoxExtensions
    {
        public static readonly DependencyProperty ScrollToSelectedItemProperty =
        DependencyProperty.RegisterAttached("ScrollToSelectedItem", typeof(bool), typeof(ListBoxExtensions), new PropertyMetadata(false, OnScrollToSelectedItemChanged));

        public static bool GetScrollToSelectedItem(DependencyObject obj)
        {
            return (bool)obj.GetValue(ScrollToSelectedItemProperty);
        }

        public static void SetScrollToSelectedItem(DependencyObject obj, bool value)
        {
            obj.SetValue(ScrollToSelectedItemProperty, value);
        }

        /// <summary>
        /// This callback runs on any change of the value, true or false, and each run adds another
        /// anonymous handler. Elements that are not a ListBox are ignored.
        /// </summary>
        private static void OnScrollToSelectedItemChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (d is ListBox listBox)
            {
                listBox.SelectionChanged += delegate (object s, SelectionChangedEventArgs ev)
                {
                    // The selection can become null, for example when it is cleared. In that case
                    // there is nothing to scroll to.
                    if (listBox.SelectedItem != null)
                    {
                        listBox.ScrollIntoView(listBox.SelectedItem);
                    }
                };
            }
        }
    }
}
