namespace Melvetor.Squid.Hardware.Contract.Factory
{
    /// <summary>
    /// Builds USB stream providers.
    /// </summary>
    public interface IUsbStreamProviderConstructor : IStreamProviderConstructor
    {
    }
}
