namespace Melvetor.Squid.Hardware.Contract.Factory
{
    /// <summary>
    /// Builds serial stream providers.
    /// </summary>
    public interface ISerialStreamProviderConstructor : IStreamProviderConstructor
    {
    }
}
