namespace Torrimex.Print.PrinterApi.Messenger
{
    public static class XMessageExtension
    {
        /// <summary>
        /// Sends the message via <see cref="XMessenger"/>.
        /// </summary>
        public static void Send(this XMessage message)
        {
            // Always sends through the shared default messenger instance.
            XMessenger.Default.Send(message);
        }
    }
}
