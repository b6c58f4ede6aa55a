namespace Melvetor.Squid.Hardware.Contract.Factory
{
    using Melvetor.Squid.Hardware.Contract.Configs;
    using Melvetor.Squid.Hardware.Contract.Provider;

    /// <summary>
    /// Builds a data stream provider of a given kind from its settings.
    /// </summary>
    public interface IStreamProviderFactory
    {
        /// <summary>
        /// Returns the provider, or null when the kind is not registered or the config does not fit.
        /// </summary>
        IDataStreamProvider GetStreamProvider(StreamProviderType providerType, IStreamProviderConfigBase config);
    }
}
