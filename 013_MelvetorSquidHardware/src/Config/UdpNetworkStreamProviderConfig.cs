namespace Melvetor.Squid.Hardware.Config
{
    using Melvetor.Squid.Hardware.Contract.Configs;

    public class UdpNetworkStreamProviderConfig : NetworkStreamProviderConfigBase, IUdpNetworkStreamProviderConfig
    {
        /// <summary>
        /// True to join the multicast group at IpAddress.
        /// </summary>
        public bool MulticastConnection { get; set; }

        /// <summary>
        /// The address, port and multicast flag are stored as given.
        /// </summary>
        public UdpNetworkStreamProviderConfig(string ip, int port, bool multicast)
        {
            IpAddress = ip;
            Port = port;
            MulticastConnection = multicast;
        }
    }
}
