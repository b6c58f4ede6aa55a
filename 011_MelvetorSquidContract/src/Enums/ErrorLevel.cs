namespace Melvetor.Squid.Contract.Enums
{
	/// <summary>
	/// Error level
	/// </summary>
	public enum ErrorLevel
	{
		/// <summary>
		/// Auto dismiss
		/// </summary>
		Trivial,
		/// <summary>
		/// Could be ignored
		/// </summary>
		Minor,
		/// <summary>
		/// Requires immediate attention, but probably capable of being handled by our scripts
		/// </summary>
		Major,
		/// <summary>
		/// Cannot be continued without help
		/// </summary>
		Critical,
		/// <summary>
		/// Stops the system entirely
		/// </summary>
		ShowStopper,
		/// <summary>
		/// Informational messages for debugging
		/// </summary>
		Verbose
	}
}
