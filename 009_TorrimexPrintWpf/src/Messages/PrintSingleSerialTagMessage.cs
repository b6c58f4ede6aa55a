using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.Wpf.Messages
{
    /// <summary>
    /// Asks for one tag to be printed for a scanned serial number.
    /// </summary>
    public class PrintSingleSerialTagMessage
    {
        /// <summary>
        /// The print model (a copy) to print with.
        /// </summary>
        public PrintModel Model { get; set; }

        /// <summary>
        /// The scanned serial number (GS1 AI 21).
        /// </summary>
        public string SerialNumber { get; set; }
    }
}
