namespace Melvetor.Squid.Hardware.Contract.Configs
{
    /// <summary>
    /// A UDP stream: the port to listen on, and the multicast group when joining one.
    /// </summary>
    public interface IUdpNetworkStreamProviderConfig : IStreamProviderConfigBase
    {
        /// <summary>
        /// The multicast group address.
        /// </summary>
        string IpAddress { get; set; }

        /// <summary>
        /// The port to listen on.
        /// </summary>
        int Port { get; set; }

        /// <summary>
        /// True to join the multicast group at IpAddress.
        /// </summary>
        bool MulticastConnection { get; set; }
    }
}
