/*
 * Barcode event that also carries the parsed GS1 identifiers keyed by AI. When it is raised
 * through NonGs1BarcodeEvent, the map is null or empty.
 */
using System.Collections.Generic;
using Melvetor.Squid.Parsers.Gs1;

namespace Melvetor.Squid.Hardware.EventArgs
{
    public class Gs1BarcodeEventArgs : BarcodeEventArgs
    {
        public Gs1BarcodeEventArgs(string barcode, Dictionary<Gs1AI, string> gs1AIs) : base(barcode)
        {
            Gs1AIs = gs1AIs;
        }

        public Dictionary<Gs1AI, string> Gs1AIs { get; set; }
    }
}
