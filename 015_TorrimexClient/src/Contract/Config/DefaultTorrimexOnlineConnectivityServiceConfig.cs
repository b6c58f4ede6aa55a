using Melvetor.Squid.Contract.Configs;

namespace Torrimex.Client.Contract.Config
{
    /// <summary>
    /// Connectivity settings for the Torrimex server: the online check calls the server's status
    /// route under the location the IServerLocationService gives.
    /// </summary>
    public class DefaultTorrimexOnlineConnectivityServiceConfig : IOnlineConnectivityServiceConfig
    {
        private const string StatusRoute = "Api/Status";
        private readonly IServerLocationService _serverLocationService;

        /// <summary>
        /// Creates the config over the service that locates the server.
        /// </summary>
        public DefaultTorrimexOnlineConnectivityServiceConfig(IServerLocationService serverLocationService)
        {
            _serverLocationService = serverLocationService;
        }

        /// <summary>
        /// The url checked for connectivity: {server}/Api/Status.
        /// </summary>
        public string Url => (_serverLocationService.GetServerLocation() ?? string.Empty).TrimEnd('/') + "/" + StatusRoute;

        /// <summary>
        /// The interval between checks while online.
        /// </summary>
        public int OnlineCheckIntervalMs { get; set; } = 1800000;

        /// <summary>
        /// The interval between checks while offline.
        /// </summary>
        public int OfflineCheckIntervalMs { get; set; } = 30000;

        /// <summary>
        /// The interval between agent heartbeats.
        /// </summary>
        public int HeartbeatIntervalMs { get; set; } = 20000;

        /// <summary>
        /// When true an offline result is confirmed OfflineDebounceLimit times before it is raised.
        /// </summary>
        public bool DebounceOfflineDetection { get; set; } = true;

        /// <summary>
        /// How many offline results confirm the device is offline.
        /// </summary>
        public int OfflineDebounceLimit { get; set; } = 3;
    }
}
