// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace Caliburn.Micro
{
    /// <summary>
    /// Attaches views: one per context, the first loaded one being the default.
    /// </summary>
    public class ViewAware : PropertyChangedBase, IViewAware
    {
        /// <summary>
        /// The context key of a view attached without one.
        /// </summary>
        public static readonly object DefaultContext = new object();

        /// <summary>
        /// The attached views by context.
        /// </summary>
        protected IDictionary<object, object> Views { get; } = new Dictionary<object, object>();

        /// <summary>
        /// Keeps the view and calls OnViewLoaded once it has loaded.
        /// </summary>
        public virtual void AttachView(object view, object context = null)
        {
            Views[context ?? DefaultContext] = view;
            if (view is FrameworkElement element)
            {
                if (element.IsLoaded)
                {
                    OnViewLoaded(view);
                }
                else
                {
                    RoutedEventHandler handler = null;
                    handler = (s, e) =>
                    {
                        element.Loaded -= handler;
                        OnViewLoaded(view);
                    };
                    element.Loaded += handler;
                }
            }
            OnViewAttached(view, context);
        }

        /// <summary>
        /// The view attached for the context, or null.
        /// </summary>
        public virtual object GetView(object context = null)
        {
            Views.TryGetValue(context ?? DefaultContext, out var view);
            return view;
        }

        /// <summary>
        /// Called when a view is attached.
        /// </summary>
        protected virtual void OnViewAttached(object view, object context)
        {
        }

        /// <summary>
        /// Called when an attached view has loaded.
        /// </summary>
        protected virtual void OnViewLoaded(object view)
        {
        }
    }

    /// <summary>
    /// A view model with the 3.x lifecycle: OnInitialize once, then OnActivate and
    /// OnDeactivate(close); TryClose asks the conductor or closes the window.
    /// </summary>
    public class Screen : ViewAware, IScreen, IChild
    {
        private string _displayName;
        private bool _isActive;
        private bool _isInitialized;
        private object _parent;

        /// <summary>
        /// The title; the type's name unless set.
        /// </summary>
        public virtual string DisplayName
        {
            get => _displayName;
            set
            {
                _displayName = value;
                NotifyOfPropertyChange(nameof(DisplayName));
            }
        }

        /// <summary>
        /// A new screen titled with its type's full name.
        /// </summary>
        public Screen()
        {
            _displayName = GetType().FullName;
        }

        /// <summary>
        /// The conductor, when one holds this screen.
        /// </summary>
        public virtual object Parent
        {
            get => _parent;
            set
            {
                _parent = value;
                NotifyOfPropertyChange(nameof(Parent));
            }
        }

        /// <summary>
        /// Between Activate and Deactivate.
        /// </summary>
        public bool IsActive
        {
            get => _isActive;
            private set
            {
                _isActive = value;
                NotifyOfPropertyChange(nameof(IsActive));
            }
        }

        /// <summary>
        /// After the first activation.
        /// </summary>
        public bool IsInitialized
        {
            get => _isInitialized;
            private set
            {
                _isInitialized = value;
                NotifyOfPropertyChange(nameof(IsInitialized));
            }
        }

        public event EventHandler<ActivationEventArgs> Activated;

        public event EventHandler<DeactivationEventArgs> AttemptingDeactivation;

        public event EventHandler<DeactivationEventArgs> Deactivated;

        /// <summary>
        /// Initializes on the first call, then activates; does nothing while active.
        /// </summary>
        public void Activate()
        {
            if (IsActive)
            {
                return;
            }
            var initialized = false;
            if (!IsInitialized)
            {
                IsInitialized = initialized = true;
                OnInitialize();
            }
            IsActive = true;
            OnActivate();
            Activated?.Invoke(this, new ActivationEventArgs { WasInitialized = initialized });
        }

        /// <summary>
        /// Deactivates (when active) and, with close, forgets the attached views.
        /// </summary>
        public void Deactivate(bool close)
        {
            if (IsActive || (IsInitialized && close))
            {
                AttemptingDeactivation?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
                IsActive = false;
                OnDeactivate(close);
                Deactivated?.Invoke(this, new DeactivationEventArgs { WasClosed = close });
                if (close)
                {
                    Views.Clear();
                }
            }
        }

        /// <summary>
        /// Says whether the screen may close; yes unless overridden.
        /// </summary>
        public virtual void CanClose(Action<bool> callback) => callback(true);

        /// <summary>
        /// Closes through the conductor holding this screen, or else closes the window of each
        /// attached view, giving a dialog its result.
        /// </summary>
        public virtual void TryClose(bool? dialogResult = null)
        {
            if (Parent is IConductor conductor)
            {
                Execute.OnUIThread(() => conductor.DeactivateItem(this, true));
                return;
            }
            foreach (var view in Views.Values.ToList())
            {
                Execute.OnUIThread(() => CloseWindowOf(view, dialogResult));
            }
        }

        private static void CloseWindowOf(object view, bool? dialogResult)
        {
            var window = view as Window ?? (view is DependencyObject element ? Window.GetWindow(element) : null);
            if (window == null)
            {
                return;
            }
            if (dialogResult != null)
            {
                try
                {
                    // Closes a window shown with ShowDialog.
                    window.DialogResult = dialogResult;
                    return;
                }
                catch (InvalidOperationException)
                {
                    // Not a dialog: closed below.
                }
            }
            window.Close();
        }

        /// <summary>
        /// Called on the first activation, before OnActivate.
        /// </summary>
        protected virtual void OnInitialize()
        {
        }

        /// <summary>
        /// Called on each activation.
        /// </summary>
        protected virtual void OnActivate()
        {
        }

        /// <summary>
        /// Called on each deactivation; close tells whether the screen is closing.
        /// </summary>
        protected virtual void OnDeactivate(bool close)
        {
        }
    }

    /// <summary>
    /// Activation helpers for objects that may or may not take part in the lifecycle.
    /// </summary>
    public static class ScreenExtensions
    {
        /// <summary>
        /// Activates the object when it can be activated.
        /// </summary>
        public static void TryActivate(object potentialActivatable) => (potentialActivatable as IActivate)?.Activate();

        /// <summary>
        /// Deactivates the object when it can be deactivated.
        /// </summary>
        public static void TryDeactivate(object potentialDeactivatable, bool close) => (potentialDeactivatable as IDeactivate)?.Deactivate(close);
    }
}
