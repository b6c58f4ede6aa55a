/*
 * Reports one printer job update: the visible job name, the internal name PrintJobScheduler uses
 * to match in-flight labels, and a success flag.
 */
using System;

namespace Torrimex.Print.PrinterApi.EventArgs
{
    public class PrintJobUpdateEventArgs : System.EventArgs
    {
        public string JobName { get; set; }
        public string InternalJobName { get; set; }
        public bool Success { get; set; }

        public PrintJobUpdateEventArgs(string jobName, string internalName, bool status)
        {
            JobName = jobName;
            InternalJobName = internalName;
            Success = status;
        }
    }
}
