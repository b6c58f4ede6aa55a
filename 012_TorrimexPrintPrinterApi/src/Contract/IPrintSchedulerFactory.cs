/*
 * Creates a print manager for a given name.
 */
namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IPrintSchedulerFactory
    {
        IPrintManager Create(string name);
    }
}
