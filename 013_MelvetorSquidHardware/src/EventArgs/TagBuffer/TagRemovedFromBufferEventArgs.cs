/*
 * Marks a tag of type T removed from a buffer; the tag is held by the base.
 */
using Melvetor.Squid.Hardware.Model;

namespace Melvetor.Squid.Hardware.EventArgs.TagBuffer
{
    public class TagRemovedFromBufferEventArgs<T> : TagBufferEventArgs<T> where T : BufferTag
    {
        public TagRemovedFromBufferEventArgs(T tag) : base(tag) { }
    }
}
