// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Data;

namespace Caliburn.Micro
{
    /// <summary>
    /// Shows view models in windows.
    /// </summary>
    public interface IWindowManager
    {
        bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null);

        void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null);
    }

    /// <summary>
    /// Locates and binds the model's view, puts it in a window unless it is one, applies the
    /// settings to the window's properties by name, and ties the window's life to the model's:
    /// opening activates it, closing asks CanClose and then closes it, and closing the model closes
    /// the window.
    /// </summary>
    public class WindowManager : IWindowManager
    {
        public virtual bool? ShowDialog(object rootModel, object context = null, IDictionary<string, object> settings = null)
            => CreateWindow(rootModel, true, context, settings).ShowDialog();

        public virtual void ShowWindow(object rootModel, object context = null, IDictionary<string, object> settings = null)
            => CreateWindow(rootModel, false, context, settings).Show();

        /// <summary>
        /// The bound, conducted window of the model.
        /// </summary>
        protected virtual Window CreateWindow(object rootModel, bool isDialog, object context, IDictionary<string, object> settings)
        {
            var view = ViewLocator.LocateForModel(rootModel, context);
            var window = view as Window ?? new Window
            {
                Content = view,
                SizeToContent = SizeToContent.WidthAndHeight
            };
            ViewModelBinder.Bind(rootModel, view, context);
            if (view != window)
            {
                window.DataContext = rootModel;
            }
            if (rootModel is IHaveDisplayName && BindingOperations.GetBinding(window, Window.TitleProperty) == null)
            {
                window.SetBinding(Window.TitleProperty, new Binding(nameof(IHaveDisplayName.DisplayName)) { Mode = BindingMode.OneWay });
            }
            ApplySettings(window, settings);
            // Only a dialog is given the inferred owner here, so a plain view wrapped in a new
            // window and shown with ShowWindow gets no owner and keeps its default startup
            // location; Caliburn.Micro 3.x gives such a generated window the inferred owner and
            // CenterOwner even when it is not a dialog.
            var owner = InferOwnerOf(window);
            if (owner != null && isDialog)
            {
                window.Owner = owner;
            }
            else if (window.WindowStartupLocation == WindowStartupLocation.CenterOwner)
            {
                window.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            }
            new WindowConductor(rootModel, window);
            return window;
        }

        /// <summary>
        /// The active window of the application, when it is not the new one.
        /// </summary>
        protected virtual Window InferOwnerOf(Window window)
        {
            var application = Application.Current;
            if (application == null)
            {
                return null;
            }
            var active = application.Windows.OfType<Window>().FirstOrDefault(x => x.IsActive)
                ?? (application.MainWindow != null && application.MainWindow.IsVisible ? application.MainWindow : null);
            return active == window ? null : active;
        }

        /// <summary>
        /// Sets each public property of the window named by a key, converting the value to its
        /// type (an int Height becomes a double).
        /// </summary>
        private static void ApplySettings(Window window, IDictionary<string, object> settings)
        {
            if (settings == null)
            {
                return;
            }
            foreach (var pair in settings)
            {
                var property = window.GetType().GetProperty(pair.Key, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !property.CanWrite)
                {
                    continue;
                }
                var value = pair.Value;
                // Caliburn.Micro sets each found property with the raw value, so an int for Height
                // throws there; this stub skips read-only properties and converts IConvertible
                // values, so Height 300 becomes 300.0.
                if (value != null && !property.PropertyType.IsInstanceOfType(value) && value is IConvertible)
                {
                    value = Convert.ChangeType(value, property.PropertyType);
                }
                property.SetValue(window, value, null);
            }
        }

        private class WindowConductor
        {
            private readonly object _model;
            private readonly Window _view;
            private bool _deactivatingFromView;
            private bool _deactivateFromViewModel;
            private bool _actuallyClosing;

            public WindowConductor(object model, Window view)
            {
                _model = model;
                _view = view;
                ScreenExtensions.TryActivate(model);
                if (model is IDeactivate deactivatable)
                {
                    view.Closed += OnViewClosed;
                    deactivatable.Deactivated += OnModelDeactivated;
                }
                if (model is IGuardClose)
                {
                    view.Closing += OnViewClosing;
                }
            }

            private void OnViewClosed(object sender, EventArgs e)
            {
                _view.Closed -= OnViewClosed;
                _view.Closing -= OnViewClosing;
                if (_deactivateFromViewModel)
                {
                    return;
                }
                _deactivatingFromView = true;
                ((IDeactivate)_model).Deactivate(true);
                _deactivatingFromView = false;
            }

            private void OnModelDeactivated(object sender, DeactivationEventArgs e)
            {
                if (!e.WasClosed)
                {
                    return;
                }
                ((IDeactivate)_model).Deactivated -= OnModelDeactivated;
                if (_deactivatingFromView)
                {
                    return;
                }
                _deactivateFromViewModel = true;
                _actuallyClosing = true;
                _view.Close();
                _actuallyClosing = false;
                _deactivateFromViewModel = false;
            }

            private void OnViewClosing(object sender, CancelEventArgs e)
            {
                if (e.Cancel || _actuallyClosing)
                {
                    return;
                }
                var canClose = true;
                ((IGuardClose)_model).CanClose(result => canClose = result);
                e.Cancel = !canClose;
            }
        }
    }
}
