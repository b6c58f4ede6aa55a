// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System.Collections;
using System.Linq;

namespace Caliburn.Micro
{
    /// <summary>
    /// A screen that conducts items of T: it becomes their parent and passes its activation on.
    /// </summary>
    public abstract class ConductorBase<T> : Screen, IConductor where T : class
    {
        /// <summary>
        /// Activates the item.
        /// </summary>
        public abstract void ActivateItem(T item);

        /// <summary>
        /// Deactivates the item, closing it when close is true.
        /// </summary>
        public abstract void DeactivateItem(T item, bool close);

        /// <summary>
        /// The conducted items.
        /// </summary>
        public abstract IEnumerable GetChildren();

        void IConductor.ActivateItem(object item) => ActivateItem((T)item);

        void IConductor.DeactivateItem(object item, bool close) => DeactivateItem((T)item, close);

        /// <summary>
        /// Makes this conductor the item's parent.
        /// </summary>
        protected virtual T EnsureItem(T newItem)
        {
            if (newItem is IChild child && child.Parent != this)
            {
                child.Parent = this;
            }
            return newItem;
        }
    }

    /// <summary>
    /// A conductor with one active item.
    /// </summary>
    public abstract class ConductorBaseWithActiveItem<T> : ConductorBase<T>, IHaveActiveItem where T : class
    {
        private T _activeItem;

        /// <summary>
        /// The active item; setting it activates it.
        /// </summary>
        public T ActiveItem
        {
            get => _activeItem;
            set => ActivateItem(value);
        }

        object IHaveActiveItem.ActiveItem
        {
            get => ActiveItem;
            set => ActiveItem = (T)value;
        }

        /// <summary>
        /// Deactivates the old item (closing it when asked), then makes the new one active and
        /// activates it when this conductor is active.
        /// </summary>
        protected virtual void ChangeActiveItem(T newItem, bool closePrevious)
        {
            ScreenExtensions.TryDeactivate(_activeItem, closePrevious);
            newItem = EnsureItem(newItem);
            if (IsActive)
            {
                ScreenExtensions.TryActivate(newItem);
            }
            _activeItem = newItem;
            NotifyOfPropertyChange(nameof(ActiveItem));
        }

        protected override void OnActivate() => ScreenExtensions.TryActivate(ActiveItem);

        protected override void OnDeactivate(bool close) => ScreenExtensions.TryDeactivate(ActiveItem, close);
    }

    /// <summary>
    /// Conducts one item at a time; activating another closes the previous one when it may close.
    /// </summary>
    public class Conductor<T> : ConductorBaseWithActiveItem<T> where T : class
    {
        public override void ActivateItem(T item)
        {
            if (item != null && item.Equals(ActiveItem))
            {
                if (IsActive)
                {
                    ScreenExtensions.TryActivate(item);
                }
                return;
            }
            CanCloseItem(ActiveItem, canClose =>
            {
                if (canClose)
                {
                    ChangeActiveItem(item, true);
                }
            });
        }

        public override void DeactivateItem(T item, bool close)
        {
            if (item == null || !item.Equals(ActiveItem))
            {
                return;
            }
            if (!close)
            {
                ScreenExtensions.TryDeactivate(item, false);
                return;
            }
            CanCloseItem(item, canClose =>
            {
                if (canClose)
                {
                    ChangeActiveItem(default(T), true);
                }
            });
        }

        public override IEnumerable GetChildren() => new[] { ActiveItem };

        private static void CanCloseItem(T item, System.Action<bool> callback)
        {
            if (item is IGuardClose guard)
            {
                guard.CanClose(callback);
            }
            else
            {
                callback(true);
            }
        }

        /// <summary>
        /// Conductors of a collection of items.
        /// </summary>
        public class Collection
        {
            /// <summary>
            /// Holds many items with one active: activating adds the item; closing removes it and
            /// activates a neighbour.
            /// </summary>
            public class OneActive : ConductorBaseWithActiveItem<T>
            {
                /// <summary>
                /// The conducted items.
                /// </summary>
                public BindableCollection<T> Items { get; } = new BindableCollection<T>();

                public override IEnumerable GetChildren() => Items;

                public override void ActivateItem(T item)
                {
                    if (item != null && item.Equals(ActiveItem))
                    {
                        if (IsActive)
                        {
                            ScreenExtensions.TryActivate(item);
                        }
                        return;
                    }
                    ChangeActiveItem(item, false);
                }

                public override void DeactivateItem(T item, bool close)
                {
                    if (item == null)
                    {
                        return;
                    }
                    if (!close)
                    {
                        ScreenExtensions.TryDeactivate(item, false);
                        return;
                    }
                    if (item is IGuardClose guard)
                    {
                        guard.CanClose(canClose =>
                        {
                            if (canClose)
                            {
                                CloseItem(item);
                            }
                        });
                    }
                    else
                    {
                        CloseItem(item);
                    }
                }

                protected override T EnsureItem(T newItem)
                {
                    if (newItem != null && !Items.Contains(newItem))
                    {
                        Items.Add(newItem);
                    }
                    return base.EnsureItem(newItem);
                }

                protected override void OnDeactivate(bool close)
                {
                    if (!close)
                    {
                        ScreenExtensions.TryDeactivate(ActiveItem, false);
                        return;
                    }
                    foreach (var item in Items.ToList())
                    {
                        ScreenExtensions.TryDeactivate(item, true);
                    }
                    Items.Clear();
                }

                private void CloseItem(T item)
                {
                    if (item.Equals(ActiveItem))
                    {
                        var index = Items.IndexOf(item);
                        var next = Items.Where(x => !x.Equals(item)).ElementAtOrDefault(index > 0 ? index - 1 : 0);
                        ChangeActiveItem(next, true);
                    }
                    else
                    {
                        ScreenExtensions.TryDeactivate(item, true);
                    }
                    Items.Remove(item);
                }
            }
        }
    }
}
