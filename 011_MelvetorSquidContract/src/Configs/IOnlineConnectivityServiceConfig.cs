namespace Melvetor.Squid.Contract.Configs
{
	/// <summary>
	/// Describes the base configuration for an online connectivity service
	/// </summary>
	public interface IOnlineConnectivityServiceConfig
	{
		/// <summary>
		/// the default URL to connect to to check online status
		/// </summary>
		string Url { get; }
		/// <summary>
		/// The interval between checking online status while online
		/// </summary>
		int OnlineCheckIntervalMs { get; }
		/// <summary>
		/// The interval between checking online status while offline
		/// </summary>
		int OfflineCheckIntervalMs { get; }
		/// <summary>
		/// The interval to send a heartbeat
		/// </summary>
		int HeartbeatIntervalMs { get; }
		/// <summary>
		/// if true, when detecting offline status it will verify X number of times before raising the event
		/// </summary>
		bool DebounceOfflineDetection { get; }
		/// <summary>
		/// the number of times to verify an offline status before raising the event
		/// </summary>
		int OfflineDebounceLimit { get; }
	}
}
