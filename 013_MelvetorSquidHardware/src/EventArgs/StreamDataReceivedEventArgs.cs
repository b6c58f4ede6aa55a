/*
 * Carries text received from a stream; Data is set only by the constructor.
 */
namespace Melvetor.Squid.Hardware.EventArgs
{
    public class StreamDataReceivedEventArgs : System.EventArgs
    {
        public string Data { get; private set; }

        public StreamDataReceivedEventArgs(string data)
        {
            Data = data;
        }
    }
}
