namespace Torrimex.Print.PrinterApi.Messenger
{
    /// <summary>
    /// A message base class that all messages must inherit from.
    /// </summary>
    public class XMessage
    {
        /// <summary>
        /// Public constructor for use in derived classes
        /// </summary>
        public XMessage()
        {
        }
    }
}
