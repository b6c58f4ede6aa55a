/*
 * Carries a generated print job to event handlers together with the FastTag scan it came from and
 * the template used; the constructor sets all three, and they stay writable.
 */
using System;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.EventArgs
{
    public class FastTagPrintJobGeneratedEventArgs : System.EventArgs
    {
        public IPrintJob PrintJob { get; set; }
        public FastTagScan FastTagScan { get; set; }
        public string TemplateUsed { get; set; }

        public FastTagPrintJobGeneratedEventArgs(IPrintJob printJob, FastTagScan fastTagScan, string templateUsed)
        {
            PrintJob = printJob;
            FastTagScan = fastTagScan;
            TemplateUsed = templateUsed;
        }
    }
}
