/*
 * Carries one UHF tag read, either wrapping an existing UhfTag or building one from raw values.
 * The raw constructor passes tagId and controlCharacters last to UhfTag, not in its own order.
 */
using Melvetor.Squid.Hardware.Model;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class TagEventArgs : System.EventArgs
    {
        public TagEventArgs(string tagNumber, string tagId, string controlCharacters, double rssi, int antenna)
        {
            Tag = new UhfTag(tagNumber, rssi, antenna, tagId, controlCharacters);
        }

        public TagEventArgs(UhfTag tag)
        {
            Tag = tag;
        }

        public UhfTag Tag { get; private set; }
    }
}
