/*
 * Answers every license check with true, so the device always counts as licensed.
 */
namespace Melvetor.Squid.Hardware.Mocks
{
    using Melvetor.Squid.Hardware.Contract.Services;

    public class MockLicenseService : ILicenseService
    {
        public bool IsDeviceLicensed()
        {
            return true;
        }
    }
}
