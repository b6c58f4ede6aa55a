using System;

namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// Notification pop-up category
	/// </summary>
	public enum NotificationCategory
	{
		/// <summary>
		/// Alarm for user consumption
		/// </summary>
		Alarm,
		/// <summary>
		/// Error for user consumption
		/// </summary>
		Error,
		/// <summary>
		/// General message for user consumption
		/// </summary>
		Message,
		/// <summary>
		/// Progress message for user consumption
		/// </summary>
		Progress,
		/// <summary>
		/// Status message for user consuption
		/// </summary>
		Status
	}
}
