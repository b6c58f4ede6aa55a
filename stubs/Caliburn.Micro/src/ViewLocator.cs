// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

namespace Caliburn.Micro
{
    /// <summary>
    /// Finds the view of a view model by name: namespace part "ViewModels" becomes "Views" and the
    /// suffix "ViewModel" becomes "View" (else "View" is dropped from a "...ViewModel" ending).
    /// </summary>
    public static class ViewLocator
    {
        /// <summary>
        /// The view type's full name for a view model type.
        /// </summary>
        public static string ViewTypeNameFor(Type modelType)
        {
            var name = modelType.FullName ?? modelType.Name;
            var tick = name.IndexOf('`');
            if (tick >= 0)
            {
                name = name.Substring(0, tick);
            }
            name = name.Replace(".ViewModels.", ".Views.");
            return name.EndsWith("ViewModel") ? name.Substring(0, name.Length - "Model".Length) : name + "View";
        }

        /// <summary>
        /// The view type, searched in the model's assembly and then in AssemblySource.
        /// </summary>
        public static Type LocateTypeForModelType(Type modelType)
        {
            var viewName = ViewTypeNameFor(modelType);
            return new[] { modelType.Assembly }.Concat(AssemblySource.Instance).Distinct()
                .Select(a => a.GetType(viewName, false))
                .FirstOrDefault(t => t != null && typeof(UIElement).IsAssignableFrom(t));
        }

        /// <summary>
        /// The view for the model: the one it already has for the context when that is not in use
        /// elsewhere (a window only while it has a handle and is not loaded: a closed one cannot
        /// show again), else a new one; a TextBlock telling the missing name when there is none.
        /// </summary>
        public static UIElement LocateForModel(object model, object context = null)
        {
            if (model is IViewAware viewAware && viewAware.GetView(context) is UIElement existing
                && !(existing is Window window && (window.IsLoaded || new WindowInteropHelper(window).Handle == IntPtr.Zero))
                && !(existing is FrameworkElement element && element.Parent != null))
            {
                return existing;
            }
            var viewType = LocateTypeForModelType(model.GetType());
            if (viewType == null)
            {
                return new TextBlock { Text = "Cannot find view for " + model.GetType() + "." };
            }
            return (UIElement)Activator.CreateInstance(viewType);
        }
    }
}
