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
		Verbose,
		/// <summary>
		/// Diagnostic detail
		/// </summary>
		Debug,
		/// <summary>
		/// Informational message
		/// </summary>
		Info,
		/// <summary>
		/// Same as Info
		/// </summary>
		Information = Info,
		/// <summary>
		/// Something unexpected that did not stop the work
		/// </summary>
		Warn,
		/// <summary>
		/// Same as Warn
		/// </summary>
		Warning = Warn,
		/// <summary>
		/// The work failed
		/// </summary>
		Error,
		/// <summary>
		/// The program cannot go on
		/// </summary>
		Fatal,
		/// <summary>
		/// A failed operation
		/// </summary>
		Bad,
		/// <summary>
		/// A successful operation
		/// </summary>
		Success,
		/// <summary>
		/// An exception nothing handled
		/// </summary>
		Unhandled,
		/// <summary>
		/// Same as Debug
		/// </summary>
		DEBUG = Debug,
		/// <summary>
		/// Same as Info
		/// </summary>
		INFO = Info,
		/// <summary>
		/// Same as Warn
		/// </summary>
		WARN = Warn,
		/// <summary>
		/// Same as Error
		/// </summary>
		ERROR = Error,
		/// <summary>
		/// Same as Critical
		/// </summary>
		CRITICAL = Critical
	}
}
