/*
 * Carries a single flag, set at construction, saying whether a tag was left in the field.
 */
namespace Melvetor.Squid.Hardware.EventArgs.TagBuffer
{
    public class TagLeftInFieldEventArgs : System.EventArgs
    {
        public bool TagLeftInField;
        public TagLeftInFieldEventArgs(bool state)
        {
            TagLeftInField = state;
        }
    }
}
