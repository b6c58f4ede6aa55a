/*
 * Event data that carries a job count, set once through the constructor.
 */
using System;

namespace Torrimex.Print.PrinterApi.Implementation
{
    public class JobListUpdatedEventArgs : System.EventArgs
    {
        public int JobCount { get; set; }

        public JobListUpdatedEventArgs(int count)
        {
            JobCount = count;
        }
    }
}
