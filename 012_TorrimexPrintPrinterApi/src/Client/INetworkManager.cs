/*
 * Declares a reconnect call that reports its outcome as a bool.
 */
namespace Torrimex.Print.PrinterApi.Client
{
    public interface INetworkManager
    {
        bool Reconnect();
    }
}
