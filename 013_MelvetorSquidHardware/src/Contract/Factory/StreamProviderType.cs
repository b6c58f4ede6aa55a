namespace Melvetor.Squid.Hardware.Contract.Factory
{
    /// <summary>
    /// The kinds of data stream provider.
    /// </summary>
    public enum StreamProviderType
    {
        TcpStreamProvider = 0,
        UdpStreamProvider = 1,
        UsbStreamProvider = 2,
        SerialStreamProvider = 3,
        SimulatedStreamProvider = 4
    }
}
