namespace Melvetor.Squid.Hardware.EventArgs.TagBuffer
{
    /// <summary>
    /// Event arg signifying one tag is in the buffer
    /// </summary>
    public class TagInBufferEventArgs : System.EventArgs
    {
        public TagInBufferEventArgs() { }
    }
}
