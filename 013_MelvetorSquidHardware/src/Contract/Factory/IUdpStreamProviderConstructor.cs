namespace Melvetor.Squid.Hardware.Contract.Factory
{
    /// <summary>
    /// Builds UDP stream providers.
    /// </summary>
    public interface IUdpStreamProviderConstructor : IStreamProviderConstructor
    {
    }
}
