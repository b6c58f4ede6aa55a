namespace Melvetor.Squid.Contract.Model
{
	/// <summary>
	/// Toast notification definition
	/// </summary>
	public interface IToastNotification
	{
		/// <summary>
		/// Both strings are read-only here, so an implementation fixes them when the toast is
		/// created.
		/// </summary>
		string Title { get; }
		string Message { get; }
		bool Linger { get; }
	}
}
