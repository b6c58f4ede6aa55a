namespace Melvetor.Squid.Hardware.Contract.Devices
{
    /// <summary>
    /// Marks a UHF reader mounted in place, such as a portal reader.
    /// </summary>
    public interface IFixedUhfReader : IUhfReader
    {
    }
}
