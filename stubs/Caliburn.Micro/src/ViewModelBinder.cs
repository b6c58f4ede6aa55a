// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;

namespace Caliburn.Micro
{
    /// <summary>
    /// Binds a view to its view model: DataContext, then the x:Name conventions (a button named as
    /// a method calls it, guarded by a Can&lt;Name&gt; property; a control named as a property binds
    /// its main property to it), then attaches the view to the model.
    /// </summary>
    public static class ViewModelBinder
    {
        // The model a view's conventions were applied for, so a reused view is not hooked twice;
        // Message.Attach finds its target through it.
        internal static readonly DependencyProperty BoundModelProperty = DependencyProperty.RegisterAttached(
            "BoundModel", typeof(object), typeof(ViewModelBinder));

        public static void Bind(object viewModel, DependencyObject view, object context = null)
        {
            if (view is FrameworkElement element)
            {
                element.DataContext = viewModel;
            }
            if (view.GetValue(BoundModelProperty) == viewModel)
            {
                (viewModel as IViewAware)?.AttachView(view, context);
                return;
            }
            view.SetValue(BoundModelProperty, viewModel);
            var modelType = viewModel.GetType();
            foreach (var named in GetNamedElements(view))
            {
                // Only public parameterless methods are matched, and only a ButtonBase is wired,
                // to its Click. Caliburn.Micro also binds methods with parameters and hooks other
                // controls through the default event of their convention.
                var method = modelType.GetMethod(named.Name, BindingFlags.Public | BindingFlags.Instance, null, Type.EmptyTypes, null);
                if (method != null && named is ButtonBase button)
                {
                    BindMethod(viewModel, button, method);
                    continue;
                }
                // The property name must match exactly and as a whole. Caliburn.Micro matches it
                // case-insensitively and reads underscores in the element name as a property path.
                var property = modelType.GetProperty(named.Name, BindingFlags.Public | BindingFlags.Instance);
                if (property != null)
                {
                    BindProperty(named, property, modelType);
                }
            }
            (viewModel as IViewAware)?.AttachView(view, context);
        }

        private static void BindMethod(object viewModel, ButtonBase button, MethodInfo method)
        {
            button.Click += (s, e) => method.Invoke(viewModel, null);
            if (viewModel.GetType().GetProperty("Can" + method.Name) != null)
            {
                button.SetBinding(UIElement.IsEnabledProperty, new Binding("Can" + method.Name));
            }
        }

        private static void BindProperty(FrameworkElement element, PropertyInfo property, Type modelType)
        {
            var path = property.Name;
            switch (element)
            {
                case TextBox _:
                    element.SetBinding(TextBox.TextProperty, new Binding(path) { Mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                    break;
                case TextBlock _:
                    element.SetBinding(TextBlock.TextProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    break;
                case ToggleButton _:
                    element.SetBinding(ToggleButton.IsCheckedProperty, new Binding(path) { Mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay });
                    break;
                case Selector _:
                    element.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    var selected = SelectedPropertyFor(path, modelType);
                    if (selected != null)
                    {
                        element.SetBinding(Selector.SelectedItemProperty, new Binding(selected) { Mode = BindingMode.TwoWay });
                    }
                    break;
                case ItemsControl _:
                    element.SetBinding(ItemsControl.ItemsSourceProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    break;
                case ContentControl _:
                    element.SetBinding(View.ModelProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    break;
                case Image _:
                    element.SetBinding(Image.SourceProperty, new Binding(path) { Mode = BindingMode.OneWay });
                    break;
                case RangeBase _:
                    element.SetBinding(RangeBase.ValueProperty, new Binding(path) { Mode = property.CanWrite ? BindingMode.TwoWay : BindingMode.OneWay });
                    break;
            }
        }

        /// <summary>
        /// Selected/Active/Current + the singular of the collection's name (Items -> SelectedItem).
        /// </summary>
        private static string SelectedPropertyFor(string collectionName, Type modelType)
        {
            var singular = collectionName.EndsWith("ies") ? collectionName.Substring(0, collectionName.Length - 3) + "y"
                : collectionName.EndsWith("s") ? collectionName.Substring(0, collectionName.Length - 1)
                : collectionName.EndsWith("List") ? collectionName.Substring(0, collectionName.Length - 4)
                : collectionName;
            return new[] { "Selected", "Active", "Current" }.Select(p => p + singular)
                .FirstOrDefault(n => modelType.GetProperty(n, BindingFlags.Public | BindingFlags.Instance) != null);
        }

        /// <summary>
        /// The named elements of the view, not entering nested views of other models.
        /// </summary>
        private static IEnumerable<FrameworkElement> GetNamedElements(DependencyObject root)
        {
            var queue = new Queue<DependencyObject>();
            queue.Enqueue(root);
            while (queue.Count > 0)
            {
                var current = queue.Dequeue();
                if (current is FrameworkElement element && !string.IsNullOrEmpty(element.Name) && current != root)
                {
                    yield return element;
                }
                if (current != root && current is UserControl)
                {
                    continue;
                }
                var children = LogicalTreeHelper.GetChildren(current).OfType<DependencyObject>().ToList();
                if (current is Visual && !children.Any())
                {
                    for (var i = 0; i < VisualTreeHelper.GetChildrenCount(current); i++)
                    {
                        children.Add(VisualTreeHelper.GetChild(current, i));
                    }
                }
                foreach (var child in children)
                {
                    queue.Enqueue(child);
                }
            }
        }
    }

    /// <summary>
    /// View.Model: a ContentControl shows the located, bound view of the model it is given.
    /// </summary>
    public static class View
    {
        public static readonly DependencyProperty ModelProperty = DependencyProperty.RegisterAttached(
            "Model", typeof(object), typeof(View), new PropertyMetadata(null, OnModelChanged));

        public static object GetModel(DependencyObject d) => d.GetValue(ModelProperty);

        public static void SetModel(DependencyObject d, object value) => d.SetValue(ModelProperty, value);

        private static void OnModelChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Only a ContentControl host is filled, and no View.Context is used. Caliburn.Micro
            // sets the content of any host through its content property and locates the view with
            // the host and its context.
            if (!(d is ContentControl host))
            {
                return;
            }
            if (e.NewValue == null)
            {
                host.Content = null;
                return;
            }
            var view = ViewLocator.LocateForModel(e.NewValue);
            ViewModelBinder.Bind(e.NewValue, view);
            host.Content = view;
        }
    }
}
