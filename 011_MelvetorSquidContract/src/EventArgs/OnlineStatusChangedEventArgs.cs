using System;

namespace Melvetor.Squid.Contract.EventArgs
{
	/// <summary>
	/// Describes an online status change event
	/// </summary>
	public class OnlineStatusChangedEventArgs : System.EventArgs
    {
        /// <summary>
        /// Reflects if the service is online or offline
        /// </summary>
        public bool IsOnline { get; private set; }

        /// <summary>
        /// Creates a new online status changed event
        /// </summary>
        /// <param name="isOnline"></param>
        public OnlineStatusChangedEventArgs(bool isOnline)
        {
            // The value is fixed at construction and has no public setter, so a handler cannot
            // change what other subscribers see.
            IsOnline = isOnline;
        }
    }
}
