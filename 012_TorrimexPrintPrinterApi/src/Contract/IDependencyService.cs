/*
 * Exposes, as a read-only flag, whether Bartender is installed.
 */
namespace Torrimex.Print.PrinterApi.Contract
{
    public interface IDependencyService
    {
        bool IsBartenderInstalled { get; }
    }
}
