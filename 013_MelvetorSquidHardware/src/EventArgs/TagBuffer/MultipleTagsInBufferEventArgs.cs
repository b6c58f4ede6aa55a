namespace Melvetor.Squid.Hardware.EventArgs.TagBuffer
{
    /// <summary>
    /// Event arg signifying that more than one tag is present in the buffer
    /// </summary>
    public class MultipleTagsInBufferEventArgs : System.EventArgs
    {
        public int TagCount { get; set; }

        public MultipleTagsInBufferEventArgs(int tagCount)
        {
            TagCount = tagCount;
        }
    }
}
