/*
 * An exception tagged with a settable PrintAppErrorType; it has only the default constructor.
 */
using System;
using Torrimex.Print.PrinterApi.Model;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrinterException : Exception
    {
        public PrintAppErrorType ExceptionType { get; set; }
    }
}
