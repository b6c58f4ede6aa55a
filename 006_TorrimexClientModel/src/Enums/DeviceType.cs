/*
 * Supported device kinds with explicit values. Simulated devices take negative values and hardware
 * starts at 1, so 0 matches no member.
 */
namespace Torrimex.Client.Model.Enums
{
    public enum DeviceType
    {
        SimulatedIoDevice = -2,
        SimulatedUhfReader = -1,
        SpeedwayR220Reader = 1,
        SpeedwayR420Reader = 2,
        Barionet = 3,
        ZebraMotorolaReader = 4,
        Csl203Reader = 5,
        AdamIo = 6,
        RodinbellReader = 7,
        CoreIo = 8,
        Chainway = 9,
        NmeaDevice = 10,
        HidRelayIo = 11,
        KeonnReader = 12
    }
}
