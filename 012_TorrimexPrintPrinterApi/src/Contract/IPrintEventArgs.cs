/*
 * Exposes a print event's error string and its event type.
 */
namespace Torrimex.Print.PrinterApi.Contract
{
	public interface IPrintEventArgs
	{
		string GetErrorString();
		PrintEventType GetPrintEventType();
	}
}
