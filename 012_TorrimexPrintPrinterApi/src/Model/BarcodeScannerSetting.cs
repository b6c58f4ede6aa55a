/*
 * Holds a barcode scanner's configuration: its type, which defaults to Wedge, a COM port and a
 * GsKeyMapping.
 */
using Torrimex.Print.PrinterApi.Enums;

namespace Torrimex.Print.PrinterApi.Model
{
    public class BarcodeScannerSetting
    {
        public BarcodeScannerType Type { get; set; } = BarcodeScannerType.Wedge;

        public string ComPort { get; set; }
        public KeyMapping GsKeyMapping { get; set; }
    }
}
