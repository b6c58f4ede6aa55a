using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using Torrimex.Print.PrinterApi;

namespace Torrimex.Print.Wpf
{
    /// <summary>
    /// Copies sequences into the observable collections the screens bind to.
    /// </summary>
    public static class StaticHelpers
    {
        /// <summary>
        /// A new observable collection holding the items in order.
        /// </summary>
        public static ObservableCollection<T> ToObservableCollection<T>(this IEnumerable<T> items)
        {
            return new ObservableCollection<T>(items);
        }

        /// <summary>
        /// A new collection holding the items in order that also reports their property changes.
        /// </summary>
        public static TrulyObservableCollection<T> ToTrulyObservableCollection<T>(this IEnumerable<T> items)
            where T : INotifyPropertyChanged
        {
            return new TrulyObservableCollection<T>(items);
        }
    }
}
