/*
 * Provides the PropertyChanged event that the bindable models here raise from their setters,
 * passing property names.
 */
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace Torrimex.Print.PrinterApi.Model
{
    public abstract class TorrimexBindableModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// When called from inside a setter with no argument, CallerMemberName supplies the calling
        /// property's name; the models above pass nameof explicitly instead.
        /// </summary>
        public void NotifyPropertyChanged([CallerMemberName] string propertyName = "")
        {
            // The null-conditional call makes raising the event a no-op when nothing is
            // subscribed.
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Reads the member name from a lambda such as () =&gt; Name; a body that is not a member
        /// access raises nothing.
        /// </summary>
        private void NotifyOfPropertyChange<TProperty>(Expression<Func<TProperty>> property)
        {
            if (property.Body is MemberExpression expression)
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(expression.Member.Name));
        }
    }
}
