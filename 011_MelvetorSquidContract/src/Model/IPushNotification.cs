using Melvetor.Squid.Contract.Enums;
using System;

namespace Melvetor.Squid.Contract.Model
{
	/// <summary>
	/// Push pop-up notification definition
	/// </summary>
	public interface IPushNotification
    {
		/// <summary>
		/// fires when the pop-up is clicked
		/// </summary>
		event EventHandler CompleteEvent;
		/// <summary>
		/// Fires when the progress of a progress notification is updated
		/// </summary>
		event EventHandler ProgressUpdateEvent;

		/// <summary>
		/// A unique id to use to track updates of the notification
		/// </summary>
		Guid NotificationId { get; }

		/// <summary>
		/// the callback action to perform if the notification is clicked
		/// </summary>
		Action ActionCallback { get; }

		/// <summary>
		/// the action to take if the notification is clicked without a specifically defined callback action
		/// </summary>
		Action OnCancelledCallback { get; }

        /// <summary>
        /// the title of the notification pop up
        /// </summary>
        string Title { get; }

        /// <summary>
        /// the message to be displayed in the notification pop up
        /// </summary>
        string Message { get; }

		/// <summary>
		/// the priority of the notification
		/// </summary>
		NotificationPriority Priority { get; }

		/// <summary>
		/// The category of the message to be displayed
		/// </summary>
		NotificationCategory Category { get; }
    }
}
