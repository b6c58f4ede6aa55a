// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Caliburn.Micro
{
    /// <summary>
    /// Raises PropertyChanged on the UI thread.
    /// </summary>
    public class PropertyChangedBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Raised on the UI thread for each notified property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When false, no change is raised.
        /// </summary>
        public bool IsNotifying { get; set; } = true;

        /// <summary>
        /// Raises a change for every property (an empty name).
        /// </summary>
        public virtual void Refresh() => NotifyOfPropertyChange(string.Empty);

        /// <summary>
        /// Raises a change of the named property; the caller's name when left out.
        /// </summary>
        public virtual void NotifyOfPropertyChange([CallerMemberName] string propertyName = null)
        {
            if (IsNotifying && PropertyChanged != null)
            {
                OnUIThread(() => OnPropertyChanged(new PropertyChangedEventArgs(propertyName)));
            }
        }

        /// <summary>
        /// Raises a change of the property the lambda reads, as in NotifyOfPropertyChange(() => Name).
        /// </summary>
        public void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            var body = property.Body is UnaryExpression unary ? unary.Operand : property.Body;
            NotifyOfPropertyChange(((MemberExpression)body).Member.Name);
        }

        /// <summary>
        /// Stores the value and raises its change when it differs; true when it did.
        /// </summary>
        public virtual bool Set<T>(ref T oldValue, T newValue, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                return false;
            }
            oldValue = newValue;
            NotifyOfPropertyChange(propertyName);
            return true;
        }

        /// <summary>
        /// Raises the event on the calling thread.
        /// </summary>
        protected void OnPropertyChanged(PropertyChangedEventArgs e) => PropertyChanged?.Invoke(this, e);

        /// <summary>
        /// Runs the action on the UI thread.
        /// </summary>
        protected virtual void OnUIThread(Action action) => action.OnUIThread();
    }
}
