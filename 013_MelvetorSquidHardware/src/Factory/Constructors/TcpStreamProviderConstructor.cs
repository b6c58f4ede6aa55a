/*
 * Builds a TCP network stream provider when the config implements the TCP network config
 * interface. Any other config type returns null rather than throwing.
 */
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Contract.Provider;
using Melvetor.Squid.Hardware.Provider;

namespace Melvetor.Squid.Hardware.Factory.Constructors
{
    public class TcpStreamProviderConstructor : ITcpStreamProviderConstructor
    {
        public IDataStreamProvider ConstructProvider(IStreamProviderConfigBase streamProviderConfig)
        {
            if (streamProviderConfig is ITcpNetworkStreamProviderConfig config)
            {
                return new TcpNetworkStreamProvider(config);
            }

            return null;
        }
    }
}
