/*
 * Event data for printer errors; it adds nothing to EventArgs.
 */
using System;

namespace Torrimex.Print.PrinterApi.EventArgs
{
    public class PrinterErrorEventArgs : System.EventArgs
    {
    }
}
