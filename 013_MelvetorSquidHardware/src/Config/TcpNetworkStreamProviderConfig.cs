/*
 * Builds a TCP stream provider configuration by copying the given address and port into the
 * inherited IpAddress and Port properties.
 */
using Melvetor.Squid.Hardware.Contract.Configs;

namespace Melvetor.Squid.Hardware.Config
{
    public class TcpNetworkStreamProviderConfig : NetworkStreamProviderConfigBase, ITcpNetworkStreamProviderConfig
    {
        public TcpNetworkStreamProviderConfig(string ip, int port)
        {
            IpAddress = ip;
            Port = port;
        }
    }
}
