namespace Melvetor.Squid.Hardware.Contract.Factory
{
    /// <summary>
    /// Builds simulated stream providers.
    /// </summary>
    public interface ISimulatedStreamProviderConstructor : IStreamProviderConstructor
    {
    }
}
