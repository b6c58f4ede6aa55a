/*
 * Marks a serial port event as an insertion or a removal.
 */
namespace Torrimex.Print.PrinterApi
{
    public enum SerialPortEventType
    {
        Insertion = 0,
        Removal = 1
    }
}
