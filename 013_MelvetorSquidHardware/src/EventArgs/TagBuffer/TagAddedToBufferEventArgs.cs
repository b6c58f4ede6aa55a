/*
 * Marks a tag of type T added to a buffer; the tag is held by the base.
 */
using Melvetor.Squid.Hardware.Model;

namespace Melvetor.Squid.Hardware.EventArgs.TagBuffer
{
    public class TagAddedToBufferEventArgs<T> : TagBufferEventArgs<T> where T : BufferTag
    {
        public TagAddedToBufferEventArgs(T tag) : base(tag) { }
    }
}
