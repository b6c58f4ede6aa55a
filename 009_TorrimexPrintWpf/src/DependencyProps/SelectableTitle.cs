/*
 * An attached string property, default "", that binds two-way by default. Its change callback
 * takes no action, so the value is only stored and passed along through bindings.
 */
using System.Windows;
using System.Windows.Controls;

namespace Torrimex.Print.Wpf.DependencyProps
{
    public static class SelectableTitle
    {
        /// <summary>
        /// BindsTwoWayByDefault means a binding on this property pushes values back to the source
        /// without Mode=TwoWay in XAML.
        /// </summary>
        public static readonly DependencyProperty SelectableProperty =
            DependencyProperty.RegisterAttached("Selectable", typeof(string), typeof(SelectableTitle),
                new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnSelectionChanged));

        private static void OnSelectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

        }

        public static void SetSelectable(DependencyObject doc, string value) => doc.SetValue(SelectableProperty, value);

        public static string GetSelectable(DependencyObject doc) => (string)doc.GetValue(SelectableProperty);

    }

}
