// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// Message.Attach in the one form the views use: "Method($dataContext)" or "Method(literal)" on
    /// a button. Its Click calls the one-argument method of the model whose view holds the button,
    /// with the button's DataContext or the literal converted to the parameter's type.
    /// </summary>
    public static class Message
    {
        public static readonly DependencyProperty AttachProperty = DependencyProperty.RegisterAttached(
            "Attach", typeof(string), typeof(Message), new PropertyMetadata(null, OnAttachChanged));

        public static string GetAttach(DependencyObject d) => (string)d.GetValue(AttachProperty);

        public static void SetAttach(DependencyObject d, string value) => d.SetValue(AttachProperty, value);

        private static void OnAttachChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (!(d is ButtonBase button))
            {
                throw new NotSupportedException("Message.Attach is only supported on buttons.");
            }
            if (e.OldValue == null)
            {
                button.Click += OnClick;
            }
        }

        private static void OnClick(object sender, RoutedEventArgs e)
        {
            var button = (ButtonBase)sender;
            var text = GetAttach(button);
            var open = text.IndexOf('(');
            var close = text.LastIndexOf(')');
            if (open < 0 || close < open)
            {
                throw new NotSupportedException($"Message.Attach '{text}' is not of the form Method(argument).");
            }
            var name = text.Substring(0, open).Trim();
            var argument = text.Substring(open + 1, close - open - 1).Trim();
            var target = FindTarget(button);
            var method = target?.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance)
                .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 1);
            if (method == null)
            {
                throw new InvalidOperationException($"No target found for method {name}.");
            }
            method.Invoke(target, new[] { ArgumentValue(argument, button, method.GetParameters()[0].ParameterType) });
        }

        /// <summary>
        /// The model of the nearest bound view above the element.
        /// </summary>
        private static object FindTarget(DependencyObject element)
        {
            for (var current = element; current != null;
                current = current is Visual ? VisualTreeHelper.GetParent(current) ?? LogicalTreeHelper.GetParent(current) : LogicalTreeHelper.GetParent(current))
            {
                var model = current.GetValue(ViewModelBinder.BoundModelProperty);
                if (model != null)
                {
                    return model;
                }
            }
            return null;
        }

        private static object ArgumentValue(string argument, FrameworkElement source, Type parameterType)
        {
            if (string.Equals(argument, "$dataContext", StringComparison.OrdinalIgnoreCase))
            {
                return source.DataContext;
            }
            var literal = argument.Trim('\'');
            return parameterType == typeof(string) || parameterType == typeof(object)
                ? literal
                : TypeDescriptor.GetConverter(parameterType).ConvertFromInvariantString(literal);
        }
    }
}
