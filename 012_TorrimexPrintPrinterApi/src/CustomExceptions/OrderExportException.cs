/*
 * Plain Exception subclass with the three usual constructors (none, message, and message with
 * inner exception), adding no members of its own.
 */
using System;

namespace Torrimex.Print.PrinterApi.CustomExceptions
{
    public class OrderExportException : Exception
    {
        public OrderExportException()
        {
        }

        public OrderExportException(string message)
            : base(message)
        {
        }

        public OrderExportException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
