/*
 * Carries an error string and a print event type, both fixed at construction and read back through
 * getter methods.
 */
using System;
using Torrimex.Print.PrinterApi.Contract;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrintEventArgs : System.EventArgs, IPrintEventArgs
    {
        private readonly string _printErrorString;
        private readonly PrintEventType _printEventType;


        public PrintEventArgs(string printErrorString, PrintEventType printEventType)
        {
            _printErrorString = printErrorString;
            _printEventType = printEventType;
        }

        public string GetErrorString()
        {
            return _printErrorString;
        }

        public PrintEventType GetPrintEventType()
        {
            return _printEventType;
        }
    }
}
