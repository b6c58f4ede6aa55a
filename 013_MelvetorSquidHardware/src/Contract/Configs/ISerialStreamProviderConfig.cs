/*
 * Declares read-write serial line settings on top of the shared stream provider config, using the
 * System.IO.Ports StopBits and Parity types for framing.
 */
namespace Melvetor.Squid.Hardware.Contract.Configs
{
    using System.IO.Ports;

    public interface ISerialStreamProviderConfig : IStreamProviderConfigBase
    {
        string ComPort { get; set; }
        int BaudRate { get; set; }
        int DataBits { get; set; }
        StopBits StopBits { get; set; }
        Parity Parity { get; set; }
 
    }
}
