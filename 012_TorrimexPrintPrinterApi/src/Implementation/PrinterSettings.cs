/*
 * Holds the list of printer settings; the list property is settable and may be null.
 */
using System.Collections.Generic;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrinterSettings
    {
        public IList<PrinterSetting> Printers { get; set; }
    }
}
