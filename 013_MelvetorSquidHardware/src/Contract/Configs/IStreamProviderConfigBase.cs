namespace Melvetor.Squid.Hardware.Contract.Configs
{
    /// <summary>
    /// The settings of a data stream provider; each kind of provider has its own.
    /// </summary>
    public interface IStreamProviderConfigBase
    {
    }
}
