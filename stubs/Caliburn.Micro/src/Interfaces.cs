// Stand-in for Caliburn.Micro 3.x (WPF), which is not served: only what Torrimex Print calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace Caliburn.Micro
{
    /// <summary>
    /// Has a title a window or tab shows.
    /// </summary>
    public interface IHaveDisplayName
    {
        string DisplayName { get; set; }
    }

    /// <summary>
    /// Can be activated.
    /// </summary>
    public interface IActivate
    {
        bool IsActive { get; }

        void Activate();

        event EventHandler<ActivationEventArgs> Activated;
    }

    /// <summary>
    /// Can be deactivated or closed.
    /// </summary>
    public interface IDeactivate
    {
        void Deactivate(bool close);

        event EventHandler<DeactivationEventArgs> Deactivated;
    }

    /// <summary>
    /// Can ask to be closed.
    /// </summary>
    public interface IClose
    {
        void TryClose(bool? dialogResult = null);
    }

    /// <summary>
    /// Can refuse to close.
    /// </summary>
    public interface IGuardClose : IClose
    {
        void CanClose(Action<bool> callback);
    }

    /// <summary>
    /// A screen with a lifecycle.
    /// </summary>
    public interface IScreen : IHaveDisplayName, IActivate, IDeactivate, IGuardClose, INotifyPropertyChanged
    {
    }

    /// <summary>
    /// Knows its conductor.
    /// </summary>
    public interface IChild
    {
        object Parent { get; set; }
    }

    /// <summary>
    /// Has children.
    /// </summary>
    public interface IParent
    {
        IEnumerable GetChildren();
    }

    /// <summary>
    /// Activates, deactivates and closes its items.
    /// </summary>
    public interface IConductor : IParent, INotifyPropertyChanged
    {
        void ActivateItem(object item);

        void DeactivateItem(object item, bool close);
    }

    /// <summary>
    /// Has one item active at a time.
    /// </summary>
    public interface IHaveActiveItem
    {
        object ActiveItem { get; set; }
    }

    /// <summary>
    /// Holds the views attached to it, one per context.
    /// </summary>
    public interface IViewAware
    {
        void AttachView(object view, object context = null);

        object GetView(object context = null);
    }

    /// <summary>
    /// Tells whether an activation was the first.
    /// </summary>
    public class ActivationEventArgs : EventArgs
    {
        public bool WasInitialized { get; set; }
    }

    /// <summary>
    /// Tells whether a deactivation closed.
    /// </summary>
    public class DeactivationEventArgs : EventArgs
    {
        public bool WasClosed { get; set; }
    }
}
