/*
 * Reports a print run's current count, pending count and elapsed time.
 */
using System;

namespace Torrimex.Print.PrinterApi.Contract
{
	public interface IPrintProgressArgs
	{
		int GetCurrentCount();
		int GetPendingCount();
		TimeSpan GetElapsedTime();
	}
}
