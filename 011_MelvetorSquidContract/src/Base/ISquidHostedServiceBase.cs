namespace Melvetor.Squid.Contract.Base
{
	/// <summary>
	/// Describes the basic class for a service
	/// </summary>
	public interface ISquidHostedServiceBase
	{
		/// <summary>
		/// Steps to run the service if detected to be being run in console mode
		/// </summary>
		void ConsoleRun();
	}
}
