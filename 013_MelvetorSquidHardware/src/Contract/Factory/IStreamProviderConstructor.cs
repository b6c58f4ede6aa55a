namespace Melvetor.Squid.Hardware.Contract.Factory
{
    using Melvetor.Squid.Hardware.Contract.Configs;
    using Melvetor.Squid.Hardware.Contract.Provider;

    /// <summary>
    /// Builds one kind of data stream provider; its marker interfaces (ITcpStreamProviderConstructor and so on) say which kind.
    /// </summary>
    public interface IStreamProviderConstructor
    {
        /// <summary>
        /// Returns the provider, or null when the config is not of this kind.
        /// </summary>
        IDataStreamProvider ConstructProvider(IStreamProviderConfigBase streamProviderConfig);
    }
}
