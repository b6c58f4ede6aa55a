namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// Priority for notification pop-ups
	/// </summary>
	public enum NotificationPriority
	{
		/// <summary>
		/// Needs immediate attention
		/// </summary>
		High,
		/// <summary>
		/// Can be seen at some point, no real rush
		/// </summary>
		Low,
		/// <summary>
		/// Default handling
		/// </summary>
		Default
	}
}
