/*
 * Signals a stream connection change; IsConnected can be set only by the constructor.
 */
namespace Melvetor.Squid.Hardware.EventArgs
{
    public class StreamConnectionChangedEventArgs : System.EventArgs
    {
        public bool IsConnected { get; private set; }

        public StreamConnectionChangedEventArgs(bool state)
        {
            IsConnected = state;
        }
    }
}
