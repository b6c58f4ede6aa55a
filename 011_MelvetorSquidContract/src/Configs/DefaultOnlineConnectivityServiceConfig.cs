namespace Melvetor.Squid.Contract.Configs
{
	/// <summary>
	/// default online connectivity service configuration
	/// </summary>
	public class DefaultOnlineConnectivityServiceConfig : IOnlineConnectivityServiceConfig
	{
		/// <summary>
		/// the default URL to connect to to check online status
		/// </summary>
		public string Url { get; set; }
		/// <summary>
		/// The interval between checking online status while online
		/// </summary>
		public int OnlineCheckIntervalMs { get; set; } = 1800000; // 30 mins
		/// <summary>
		/// The interval between checking online status while offline
		/// </summary>
		public int OfflineCheckIntervalMs { get; set; } = 30000; // 30 secs
		/// <summary>
		/// The interval to send a heartbeat
		/// </summary>
		public int HeartbeatIntervalMs { get; set; } = 20000; // 20 secs
		/// <summary>
		/// if true, when detecting offline status it will verify X number of times before raising the event
		/// </summary>
		public bool DebounceOfflineDetection { get; set; } = true;
		/// <summary>
		/// the number of times to verify an offline status before raising the event
		/// </summary>
		public int OfflineDebounceLimit { get; set; } = 3;
	}
}
