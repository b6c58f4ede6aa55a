using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Torrimex.Print.PrinterApi.Printers
{
    /// <summary>
    /// Sends raw printer language (for example ZPL) to a printer installed in the Windows spooler,
    /// and asks the spooler about the printer and its jobs.
    /// </summary>
    public static class RawPrinterHelper
    {
        private const int PRINTER_ATTRIBUTE_WORK_OFFLINE = 0x400;
        private const int PRINTER_STATUS_OFFLINE = 0x80;
        private const int PRINTER_STATUS_ERROR = 0x2;
        private const int PRINTER_STATUS_NOT_AVAILABLE = 0x1000;
        private const int PRINTER_STATUS_SERVER_OFFLINE = 0x1000000;

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private class DOC_INFO_1
        {
            public string pDocName;
            public string pOutputFile;
            public string pDataType;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct PRINTER_INFO_2
        {
            public string pServerName;
            public string pPrinterName;
            public string pShareName;
            public string pPortName;
            public string pDriverName;
            public string pComment;
            public string pLocation;
            public IntPtr pDevMode;
            public string pSepFile;
            public string pPrintProcessor;
            public string pDatatype;
            public string pParameters;
            public IntPtr pSecurityDescriptor;
            public int Attributes;
            public int Priority;
            public int DefaultPriority;
            public int StartTime;
            public int UntilTime;
            public int Status;
            public int cJobs;
            public int AveragePPM;
        }

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool OpenPrinter(string pPrinterName, out IntPtr phPrinter, IntPtr pDefault);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool ClosePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern int StartDocPrinter(IntPtr hPrinter, int level, [In] DOC_INFO_1 di);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndDocPrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool StartPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool EndPagePrinter(IntPtr hPrinter);

        [DllImport("winspool.drv", SetLastError = true)]
        private static extern bool WritePrinter(IntPtr hPrinter, byte[] pBytes, int dwCount, out int dwWritten);

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool GetPrinter(IntPtr hPrinter, int level, IntPtr pPrinter, int cbBuf, out int pcbNeeded);

        [DllImport("winspool.drv", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern bool GetJob(IntPtr hPrinter, int jobId, int level, IntPtr pJob, int cbBuf, out int pcbNeeded);

        /// <summary>
        /// Spools the text as one raw job; throws when the spooler refuses it.
        /// </summary>
        public static void SendStringToPrinter(string printerName, string text)
        {
            SendStringToPrinterGetJobId(printerName, text);
        }

        /// <summary>
        /// Spools the text as one raw job and returns the spooler's job id (0 when it gave none).
        /// </summary>
        public static int SendStringToPrinterGetJobId(string printerName, string text)
        {
            var bytes = Encoding.UTF8.GetBytes(text);
            var printer = Open(printerName);
            try
            {
                var jobId = StartDocPrinter(printer, 1, new DOC_INFO_1 { pDocName = "Torrimex Print raw job", pDataType = "RAW" });
                if (jobId <= 0)
                {
                    throw new Win32Exception(Marshal.GetLastWin32Error());
                }

                try
                {
                    if (!StartPagePrinter(printer) || !WritePrinter(printer, bytes, bytes.Length, out var written) || written != bytes.Length)
                    {
                        throw new Win32Exception(Marshal.GetLastWin32Error());
                    }

                    EndPagePrinter(printer);
                }
                finally
                {
                    EndDocPrinter(printer);
                }

                return jobId;
            }
            finally
            {
                ClosePrinter(printer);
            }
        }

        /// <summary>
        /// Whether the spooler still holds the job.
        /// </summary>
        public static bool IsJobInQueue(string printerName, int jobId)
        {
            var printer = Open(printerName);
            try
            {
                GetJob(printer, jobId, 1, IntPtr.Zero, 0, out var needed);
                return needed > 0;
            }
            finally
            {
                ClosePrinter(printer);
            }
        }

        /// <summary>
        /// Whether the printer can be opened and the spooler reports it neither offline, in error
        /// nor unavailable.
        /// </summary>
        public static bool IsPrinterPhysicallyOnline(string printerName)
        {
            IntPtr printer;
            try
            {
                if (!OpenPrinter(printerName, out printer, IntPtr.Zero))
                {
                    return false;
                }
            }
            catch (Exception ex) when (ex is DllNotFoundException || ex is EntryPointNotFoundException)
            {
                return false;
            }

            var buffer = IntPtr.Zero;
            try
            {
                GetPrinter(printer, 2, IntPtr.Zero, 0, out var needed);
                if (needed <= 0)
                {
                    return false;
                }

                buffer = Marshal.AllocHGlobal(needed);
                if (!GetPrinter(printer, 2, buffer, needed, out needed))
                {
                    return false;
                }

                var info = Marshal.PtrToStructure<PRINTER_INFO_2>(buffer);
                const int offline = PRINTER_STATUS_OFFLINE | PRINTER_STATUS_ERROR | PRINTER_STATUS_NOT_AVAILABLE | PRINTER_STATUS_SERVER_OFFLINE;
                return (info.Attributes & PRINTER_ATTRIBUTE_WORK_OFFLINE) == 0 && (info.Status & offline) == 0;
            }
            finally
            {
                if (buffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(buffer);
                }

                ClosePrinter(printer);
            }
        }

        private static IntPtr Open(string printerName)
        {
            if (!OpenPrinter(printerName, out var printer, IntPtr.Zero))
            {
                throw new Win32Exception(Marshal.GetLastWin32Error(), $"Cannot open printer '{printerName}'");
            }

            return printer;
        }
    }
}
