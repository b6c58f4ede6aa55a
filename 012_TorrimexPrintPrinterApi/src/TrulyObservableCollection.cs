/*
 * Extends ObservableCollection so that property changes on its items reach subscribers of
 * ItemPropertyChanged and of the hiding PropertyChanged event, with the item as sender. Through
 * CollectionChanged, the collection subscribes to each item as it arrives and unsubscribes it on
 * removal or replacement.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.ComponentModel;
using System;
namespace Torrimex.Print.PrinterApi
{
    public sealed class TrulyObservableCollection<T> : ObservableCollection<T>
       where T : INotifyPropertyChanged
    {
        public TrulyObservableCollection()
        {
            CollectionChanged += FullObservableCollectionCollectionChanged;
        }

        /// <summary>
        /// The chained constructor attaches the CollectionChanged handler first, so each item added
        /// here is subscribed; a null pItems throws.
        /// </summary>
        public TrulyObservableCollection(IEnumerable<T> pItems) : this()
        {
            foreach (var item in pItems)
            {
                this.Add(item);
            }
        }

        private void FullObservableCollectionCollectionChanged(object sender,
            NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                foreach (Object item in e.NewItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged += Element_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (Object item in e.OldItems)
                {
                    ((INotifyPropertyChanged)item).PropertyChanged -= Element_PropertyChanged;
                }
            }
        }

        /// <summary>
        /// Clear raises a Reset with no OldItems, so the handlers are detached here before the base
        /// empties the list.
        /// </summary>
        protected override void ClearItems()
        {
            foreach (T item in this)
            {
                item.PropertyChanged -= Element_PropertyChanged;
            }
            base.ClearItems();
        }

        private void Element_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            ItemPropertyChanged?.Invoke(sender, e);
            PropertyChanged?.Invoke(sender, e);
        }

        /// <summary>
        /// This is a public delegate field rather than an event, so assigning to it with = replaces
        /// any handlers already attached.
        /// </summary>
        public PropertyChangedEventHandler ItemPropertyChanged;

        public new event PropertyChangedEventHandler PropertyChanged;
    }
}
