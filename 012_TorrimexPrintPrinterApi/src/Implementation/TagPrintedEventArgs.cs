/*
 * Event data pairing the print model with the tag number that was printed; both values are set
 * only through the constructor and cannot be changed from outside.
 */
using System;
using Torrimex.Print.PrinterApi.Contract;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class TagPrintedEventArgs : System.EventArgs, ITagPrintedEventArgs
    {
        public PrintModel PrintModel { get; private set; }
        public string TagNumber { get; private set; }

        public TagPrintedEventArgs(PrintModel model, string tagNo)
        {
            PrintModel = model;
            TagNumber = tagNo;
        }
    }
}
