/*
 * Picks a stream provider constructor by provider type and hands it the config to build the
 * provider. The constructors are injected as one collection and found by the marker interface each
 * one implements. Matching is therefore by type, not by registration name.
 */
using System.Collections.Generic;
using System.Linq;
using Melvetor.Squid.Contract.Enums;
using Melvetor.Squid.Hardware.Contract.Configs;
using Melvetor.Squid.Hardware.Contract.Factory;
using Melvetor.Squid.Hardware.Contract.Provider;
using Melvetor.Squid.Logging.Contract;
using JetBrains.Annotations;

namespace Melvetor.Squid.Hardware.Factory
{
    public class StreamProviderFactory : IStreamProviderFactory
    {
        /// <summary>
        /// Searched again on every call. When several constructors implement the same marker
        /// interface, the first one in enumeration order wins.
        /// </summary>
        private readonly IEnumerable<IStreamProviderConstructor> _providerConstructors;
        private readonly ILogService _logService;

        public StreamProviderFactory([NotNull] IEnumerable<IStreamProviderConstructor> providerConstructors, ILogService logService)
        {
            _providerConstructors = providerConstructors;
            _logService = logService;
        }

        public IDataStreamProvider GetStreamProvider(StreamProviderType providerType, IStreamProviderConfigBase config)
        {
            IStreamProviderConstructor providerConstructor = null;
            switch (providerType)
            {
                case StreamProviderType.TcpStreamProvider:
                    providerConstructor = _providerConstructors.FirstOrDefault(x => x is ITcpStreamProviderConstructor);
                    break;

                case StreamProviderType.UdpStreamProvider:
                    providerConstructor = _providerConstructors.FirstOrDefault(x => x is IUdpStreamProviderConstructor);
                    break;

                case StreamProviderType.UsbStreamProvider:
                    providerConstructor = _providerConstructors.FirstOrDefault(x => x is IUsbStreamProviderConstructor);
                    break;

                case StreamProviderType.SerialStreamProvider:
                    providerConstructor = _providerConstructors.FirstOrDefault(x => x is ISerialStreamProviderConstructor);
                    break;

                case StreamProviderType.SimulatedStreamProvider:
                    providerConstructor = _providerConstructors.FirstOrDefault(x => x is ISimulatedStreamProviderConstructor);
                    break;

                // An unknown type leaves the constructor null, so the "not registered" message
                // below is logged as well and null is returned.
                default:
                    _logService.LogMessage($"Provider type not yet suported: '{providerType}'", ErrorLevel.ERROR, null);
                    break;
            }

            if (providerConstructor != null)
            {
                // Can still return null when the config does not implement the config interface
                // that constructor expects, as the TCP, UDP and simulated constructors show.
                return providerConstructor.ConstructProvider(config);
            }

            _logService.LogMessage($"Provider constructor not registered: '{providerType}'", ErrorLevel.ERROR, null);

            return null;
        }
    }
}
