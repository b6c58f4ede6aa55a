/*
 * Describes a scanner that starts asynchronously and raises events for GS1 values keyed by AII,
 * for other strings and for disconnection.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Torrimex.Print.PrinterApi.Contract
{
	public interface IBarcodeScanner
	{
		Task<bool> StartScanner();

		event EventHandler<Dictionary<AII, string>> OnGs1ValuesReceived;

		event EventHandler<string> OnNonGs1StringReceived;

		event EventHandler<string> OnDeviceDisconnected;

		void StopScanner();

		void Cleanup();
	}
}
