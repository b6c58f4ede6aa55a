/*
 * Identifies hardware kinds with fixed values zero through 28. The two simulated types take the
 * lowest values, and Android, AndroidCameraBarcode and Apple name platforms rather than models.
 */
namespace Melvetor.Squid.Hardware.Enum
{
    public enum DeviceType
    {
        SimulatedIoDevice = 0,
        SimulatedUhfReader = 1,
        Chainway4000 = 2,
        ChainwayC4050 = 3,
        ChainwayC72 = 4,
        ChainwayP80 = 5,
        ChainwayURA8 = 6,
        ChainwayC66 = 7,
        ChainwayC5P = 8,
        ChainwayU300 = 9,
        Android = 10,
        AndroidCameraBarcode = 11,
        Apple = 12,
        Tsl = 13,
        SpeedwayRx20 = 14,
        Csl203 = 15,
        ZebraUhf = 16,
        BarionetIo = 17,
        AdvantechIo = 18,
        HidRelayIo = 19,
        Rodinbell = 20,
        CoreIo = 21,
        UsbBarcode = 22,
        NetworkBarcode = 23,
        NmeaDevice = 24,
        ZebraHandheldUhf = 25,
        ZebraBarcodeScanner = 26,
        Keonn = 27,
        /// <summary>
        /// A new member needs a value above 28 so it does not share a number with an existing type.
        /// </summary>
        CipherLab = 28
    }
}
