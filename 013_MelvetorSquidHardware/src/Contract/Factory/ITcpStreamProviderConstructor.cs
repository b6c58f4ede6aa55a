namespace Melvetor.Squid.Hardware.Contract.Factory
{
    /// <summary>
    /// Builds TCP stream providers.
    /// </summary>
    public interface ITcpStreamProviderConstructor : IStreamProviderConstructor
    {
    }
}
