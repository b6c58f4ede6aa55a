// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Caliburn.Micro
{
    /// <summary>
    /// An ObservableCollection whose changes are made and raised on the UI thread, with ranges.
    /// </summary>
    public class BindableCollection<T> : ObservableCollection<T>
    {
        /// <summary>
        /// An empty collection.
        /// </summary>
        public BindableCollection()
        {
        }

        /// <summary>
        /// A collection holding the given items.
        /// </summary>
        public BindableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        /// <summary>
        /// When false, changes are made without being raised.
        /// </summary>
        public bool IsNotifying { get; set; } = true;

        /// <summary>
        /// Adds the items and raises one Reset.
        /// </summary>
        public virtual void AddRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var previous = IsNotifying;
                IsNotifying = false;
                foreach (var item in items)
                {
                    InsertItem(Count, item);
                }
                IsNotifying = previous;
                Refresh();
            });
        }

        /// <summary>
        /// Removes the items and raises one Reset.
        /// </summary>
        public virtual void RemoveRange(IEnumerable<T> items)
        {
            Execute.OnUIThread(() =>
            {
                var previous = IsNotifying;
                IsNotifying = false;
                foreach (var item in new List<T>(items))
                {
                    var index = IndexOf(item);
                    if (index >= 0)
                    {
                        RemoveItem(index);
                    }
                }
                IsNotifying = previous;
                Refresh();
            });
        }

        /// <summary>
        /// Raises Count, the indexer and a Reset.
        /// </summary>
        public void Refresh()
        {
            Execute.OnUIThread(() =>
            {
                OnPropertyChanged(new PropertyChangedEventArgs("Count"));
                OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
            });
        }

        protected override void InsertItem(int index, T item) => Execute.OnUIThread(() => base.InsertItem(index, item));

        protected override void SetItem(int index, T item) => Execute.OnUIThread(() => base.SetItem(index, item));

        protected override void RemoveItem(int index) => Execute.OnUIThread(() => base.RemoveItem(index));

        protected override void ClearItems() => Execute.OnUIThread(() => base.ClearItems());

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnCollectionChanged(e);
            }
        }

        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (IsNotifying)
            {
                base.OnPropertyChanged(e);
            }
        }
    }
}
