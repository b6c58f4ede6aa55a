/*
 * Builds a simulated stream provider only when the config implements the simulated config
 * interface. Any other config yields null, and the caller has to handle that.
 */
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Contract.Provider;
using Melvetor.Squid.Hardware.Provider;

namespace Melvetor.Squid.Hardware.Factory.Constructors
{
    public class SimulatedStreamProviderConstructor : ISimulatedStreamProviderConstructor
    {
        public IDataStreamProvider ConstructProvider(IStreamProviderConfigBase streamProviderConfig)
        {
            if (streamProviderConfig is ISimulatedStreamProviderConfig config)
            {
                return new SimulatedStreamProvider(config);
            }

            return null;
        }
    }
}
