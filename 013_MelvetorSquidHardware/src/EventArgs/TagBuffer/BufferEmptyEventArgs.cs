namespace Melvetor.Squid.Hardware.EventArgs.TagBuffer
{
    /// <summary>
    /// Event arg signifying the buffer has been emptied
    /// </summary>
    public class BufferEmptyEventArgs : System.EventArgs
    {
        public BufferEmptyEventArgs() { }
    }
}
