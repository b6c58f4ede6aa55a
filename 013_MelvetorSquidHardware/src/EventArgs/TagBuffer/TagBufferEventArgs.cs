/*
 * Shared base for tag buffer events, holding the affected tag typed as a BufferTag or a subclass.
 */
using Melvetor.Squid.Hardware.Model;

namespace Melvetor.Squid.Hardware.EventArgs.TagBuffer
{
    public class TagBufferEventArgs<T> : System.EventArgs where T : BufferTag
    {
        public T Tag { get; set; }
        public TagBufferEventArgs(T tag)
        {
            Tag = tag;
        }
    }
}
