/*
 * Event data for print progress: the count done, the count pending and the elapsed time, fixed
 * when built and read through getter methods.
 */
using Torrimex.Print.PrinterApi.Contract;
using System;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class PrintProgressArgs : System.EventArgs, IPrintProgressArgs
    {
        private readonly int _count;

        private readonly TimeSpan _elapsedTime;

        private readonly int _pending;

        /// <summary>
        /// Takes the values in the order count, pending, then elapsed time.
        /// </summary>
        public PrintProgressArgs(int count, int pending, TimeSpan elapsedTime)
        {
            _count = count;
            _pending = pending;
            _elapsedTime = elapsedTime;
        }

        public int GetCurrentCount()
        {
            return _count;
        }

        public int GetPendingCount()
        {
            return _pending;
        }

        public TimeSpan GetElapsedTime()
        {
            return _elapsedTime;
        }
    }
}
