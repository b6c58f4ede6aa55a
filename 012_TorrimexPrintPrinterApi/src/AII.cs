using Melvetor.Squid.Parsers.Gs1;

namespace Torrimex.Print.PrinterApi
{
    /// <summary>
    /// A GS1 application identifier as the print app keys scanned values by; the parsed AI of
    /// Melvetor.Squid's Gs1BarcodeParser.
    /// </summary>
    public class AII : Gs1AI
    {
        /// <summary>
        /// Wraps an AI returned by Gs1BarcodeParser, keeping the code as scanned.
        /// </summary>
        public AII(Gs1AI ai) : base(ai, ai.ScannedAICode)
        {
        }
    }
}
