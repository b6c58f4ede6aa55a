namespace Melvetor.Squid.Hardware.Contract.Devices
{
    /// <summary>
    /// Marks a UHF reader that is held in the hand.
    /// </summary>
    public interface IHandheldUhfReader : IUhfReader
    {
    }
}
